using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class AttributeInitializeParams
    /// </summary>
   /// <remarks>
   /// Main Class that represents the parameters for the initial attribute
    /// (Instance / Attribute) A reference to get another Galaxy browser attribute
    /// when it gets the control
   /// </remarks>
    public class AttributeInitializeParams : IAttributeInitializeParams
    {
        #region Private Members (3)

        private bool m_bWantMultiSelection = false;
        private bool m_bIsStartedFromIntouch = false;
        // String that specifies the initial selection 
        private string m_strInitialSelection = string.Empty;
        
        #endregion Private Members 
        
        #region Constructors (2) 
        /// <summary>
        /// Parameterless construction leaves InitialSelection empty, both flags false, so the
        /// browser opens with no preselection and single selection.
        /// </summary>
        public AttributeInitializeParams()
        {
        }

        // specifies CAttributeInitializeParams corresponding to the passed parameters for initial selection and multi selection
		public AttributeInitializeParams(string strInitSel, bool bMultiSel)
        {
            // Stored as passed; a null here is not replaced by the empty default, so readers of
            // InitialSelection must allow for null.
            m_strInitialSelection = strInitSel;
            m_bWantMultiSelection = bMultiSel;
        }
        #endregion Constructors 
        
        #region Public Methods (3)
        
        // gets or sets the IsStartedFromIntouch
        public bool IsStartedFromIntouch
        {
            // Defaults to false and nothing in this class sets it, so only a caller can mark the
            // launch as coming from InTouch.
            get
            {
                return m_bIsStartedFromIntouch;
            }
            set
            {
                m_bIsStartedFromIntouch = value;
            }
        }

        // gets or sets the initial attribute reference
        public string InitialSelection
        {
            // Returns the stored string as is: empty when never set, null if a caller set or
            // passed null.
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
            get
            {
                return m_bWantMultiSelection;
            }
            // Plain flag with no check against InitialSelection; a single initial selection is
            // allowed with multi selection on.
            set
            {
                m_bWantMultiSelection = value;
            }
        }

       
        #endregion Public Methods 
    }
}
