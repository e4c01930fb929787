using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class GObjectInitializeParams
    /// </summary>
   /// <remarks>
   /// Main Class that represents the parameters for the initial galaxy browser object (Instance / Template)
   /// </remarks>
    public class GObjectInitializeParams : IGObjectInitializeParams
    {
        #region Private Members (2)
        // member variable to specify multi selection
        private bool m_bWantMultiSelection = false;
        // String that specifies the initial selection 
        private string m_strInitialSelection = string.Empty;
        
        #endregion Private Members 
        
        #region Constructors (2) 
        /// <summary>
        /// InitialSelection starts empty and multi selection off, so no object is preselected.
        /// </summary>
        public GObjectInitializeParams()
        {
        }

        // specifies IGObjectInitializeParams corresponding to the passed parameters for initial selection and multi selection
		public GObjectInitializeParams(string strInitSel, bool bMultiSel)
        {
            // Stored as passed, including null, which then replaces the empty-string default.
            m_strInitialSelection = strInitSel;
            m_bWantMultiSelection = bMultiSel;
        }
        #endregion Constructors 
        
        #region Public Methods (2) 
        
        // gets or sets the initial object reference
        public string InitialSelection
        {
            get
            {
                return m_strInitialSelection; 
            }
            set
            {
                m_strInitialSelection = value;
            }
        }
       // gets or sets the flag which specifies multi selection
        public bool WantMultiSelection
        {
            // Independent of InitialSelection; nothing here checks that the two agree.
            get
            {
                return m_bWantMultiSelection;
            }
            set
            {
                m_bWantMultiSelection = value;
            }
        }

       
        #endregion Public Methods 
    }
}
