using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class GObjectCustomFilter
    /// </summary>
    public class GObjectCustomFilter : IGObjectCustomFilter
    {
        #region Private Members (4)
        // string specifying the main template name for the galaxy browser object filter
        private string m_strTemplateName = string.Empty;
        
        // Filter Identifier string
        private string m_strFilterName = string.Empty;
        
        // Object Filter
        private IObjectFilter m_IObjectFilter = null;
		/// <summary>
		/// Typed as object so any custom filter type can be carried; it is never set by either
		/// constructor and stays null until assigned.
		/// </summary>
		private object m_GObjectFilter=null;
        
        #endregion Private Members 
        
        #region Constructors (2) 
        
        /// <summary>
        /// TemplateName and FilterName stay empty and both filters null until set.
        /// </summary>
        public GObjectCustomFilter()
        {
        }

        // specifies IGObjectCustomFilter corresponding to the passes ObjectFilter and FilterName
        public GObjectCustomFilter(IObjectFilter objFilter,string strFilterName)
        {
            // TemplateName and GObjectFilter are not set here and keep their defaults.
            m_IObjectFilter = objFilter;
            m_strFilterName = strFilterName;
        }
       
        #endregion Constructors 
        
        #region Public Methods (4) 
       // gets or sets the object filter
        public IObjectFilter ObjectFilter
        {
            get
            {
                return m_IObjectFilter;
            }
            set
            {
                m_IObjectFilter = value;
            }
        }
        // gets or set the GObjectFilter set as an object which should be of Galaxy browser custom filter type
        public object GObjectFilter
        {
            // Returned uncast; the caller must know and cast to the expected filter type.
            get
            {
                return m_GObjectFilter;
            }
            set
            {
                m_GObjectFilter = value;
            }
        }
        // gets or sets the filterName
        public string FilterName
        {
            get
            {
                return m_strFilterName;
            }
            set
            {
                m_strFilterName = value;
            }
        }
        // gets or sets the main template name to be used in the filter
        public string TemplateName
        {
            // Empty by default; an empty template name is kept as is, not treated as null.
            get
            {
                return m_strTemplateName;
            }
            set
            {
                m_strTemplateName = value;
            }
        }

       
        #endregion Public Methods 
    }
}
