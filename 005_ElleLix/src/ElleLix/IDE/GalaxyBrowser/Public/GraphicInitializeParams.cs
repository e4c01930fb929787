using System;

using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// Holds the start-up settings for the graphic browser: initial selection, multi selection,
    /// InTouch launch flag, default view and enabled views.
    /// </summary>
    public class GraphicInitializeParams : IGraphicInitializeParams
    {
        #region Private Members (5)
        
        // bool for Multi select
        private bool m_bWantMultiSelection = false;
        // Bool to specify if the Galaxy browser launched from Inyouch of Not
        private bool m_bIsStartedFromIntouch = false;
        // Initial Selected object
        private string m_strInitialSelection = string.Empty;
        // Default View
        private EViewType m_eDefaultViewType = CommonParameters.DefaultViewType;
        // Views needed in the graphic browser 
        private Int32 m_iViewsMask = 4;

        #endregion Private Members 
        #region Constructors (1) 
        /// <summary>
        /// Defaults come from field initializers: DefaultView from CommonParameters and ViewsMask
        /// 4, a single bit set, so one view bit is enabled.
        /// </summary>
        public GraphicInitializeParams()
        {
        }
        #endregion Constructors 
        
        #region Public Methods (5) 

        // gets or sets the flag that specifies multi selection
        public bool WantMultiSelection
        {
            get
            {
                return m_bWantMultiSelection;
            }
            set
            {
                m_bWantMultiSelection = value;
            }
        }
        // gets or sets the flag IsStartedFromIntouch
        public bool IsStartedFromIntouch
        {
            get
            {
                return m_bIsStartedFromIntouch;
            }
            set
            {
                m_bIsStartedFromIntouch = value;
            }
        }
        // gets or sets the initial graphic selection in the token string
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
        // gets or sets the default view in the galaxy browser
        public EViewType DefaultView
        {
            // Nothing ties DefaultView to ViewsMask, so the default view can be one whose bit is
            // not set.
            get
            {
                return m_eDefaultViewType;
            }
            set
            {
                m_eDefaultViewType = value;
            }
        }
        // gets or sets the Bit Mask specifying which tree views to enable in Graphic browser
        public Int32 ViewsMask
        {
            // Treated as a bit mask, so values combine with bitwise OR; for example 4 | 1 gives 5,
            // enabling two views.
            get
            {
                return m_iViewsMask;
            }
            // Stored unchecked; bits with no matching view and 0 are accepted as is.
            set
            {
                m_iViewsMask = value;
            }
        }

        #endregion Public Methods 
    }
}
