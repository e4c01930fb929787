using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class Object Filter
    /// </summary>
    public class ObjectFilter : IObjectFilter
    {
        #region Private Member Variables (4)
        
        // Object Name
        private string m_strObjectName = string.Empty;		
        // Context Object Id
        private int m_iContextObjectId = 0;
        // Browse Scope
        private EBrowseScope m_eBrowseScope = EBrowseScope.ALL;
        // Default Display Scope
        private EDefaultDisplayScope m_eDefaultDisplayScope = EDefaultDisplayScope.ALL;
        #endregion    Private Member Variables
        
        #region Constructors (2) 
        
        /// <summary>
        /// Defaults are empty name, context id 0 and ALL for both scopes, so an unconfigured filter
        /// narrows nothing by scope.
        /// </summary>
        public ObjectFilter()
        {
        }

        // constructor for the ObjectFilter class
		public ObjectFilter( string objName, EBrowseScope browseScope, EDefaultDisplayScope defaultScope)
        {
            // ContextObjectId is not set by this constructor and stays 0; set it through the
            // property when a context object is needed.
            m_strObjectName = objName;
            m_eBrowseScope = browseScope;
            m_eDefaultDisplayScope = defaultScope;
        }
        #endregion Constructors 
        
        #region Public Methods (4) 
        // gets the object name from the filter
        public string ObjectName
        {
            get
            {
                return m_strObjectName;
            }
            set
            {
                m_strObjectName = value;
            }
        }
        
        // Gets the Object ID
        public int ContextObjectId
        {
            get
            {
                return m_iContextObjectId;
            }
            // Setter as well as getter despite the comment above; any int is accepted unchecked.
            set
            {
                m_iContextObjectId = value;
            }
        }

        // Gets the Browse Scope.
        public EBrowseScope BrowseScope
        {
            get
            {
                return m_eBrowseScope;
            }
            // No check that BrowseScope and DefaultDisplayScope agree; each is stored as given.
            set
            {
                m_eBrowseScope = value;
            }
        }

        // Gets the Default Display Scope.
        public EDefaultDisplayScope DefaultDisplayScope
        {
            get
            {
                return m_eDefaultDisplayScope;
            }
            set
            {
                m_eDefaultDisplayScope = value;
            }
        }
        #endregion Public Methods 
    }
}
