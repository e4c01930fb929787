using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class AttributeCustomFilter
    /// </summary>
    public class AttributeCustomFilter : IAttributeCustomFilter
    {
        #region Private Members (3)
        
        // Object Filter
        private IObjectFilter m_IObjectFilter;
        
        // Attribute filter
        private object m_AttrFilter;
        
        // Filter Identifier string
        private string m_strFilterName = string.Empty;
        #endregion Private Members 
        
        #region Constructors (2) 
        
        /// <summary>
        /// Leaves ObjectFilter and AttrFilter null and FilterName empty; consumers must handle a
        /// filter with no object or attribute part.
        /// </summary>
        public AttributeCustomFilter()
        {
        }
               
        /// <summary>
        /// Constructor for Main standard custom filter class 
        /// that has filters for Object, Attribute and Object Filters.
        /// </summary>
        public AttributeCustomFilter(IObjectFilter objFilter,object attrFilter,string strFilterName)
        {
            // All three values are stored without checks, so null filters or a null name pass
            // straight through.
            m_IObjectFilter = objFilter;
            m_AttrFilter = attrFilter;
            m_strFilterName = strFilterName;
        }
        #endregion Constructors 
        
        #region Public Methods (3) 

        /// <summary>
        /// Gets or sets the Attribute Filter
        /// </summary>
        public object AttrFilter
        {
            // Typed as object so any attribute filter shape can be carried; the consumer must cast
            // it to the type it expects.
            get
            {
                return m_AttrFilter;
            }
            set
            {
                m_AttrFilter = value;
            }
        }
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

        // gets or sets the FilterName
        public string FilterName
        {
            get
            {
                return m_strFilterName;
            }
            // Setting null replaces the empty-string default, so FilterName is not guaranteed
            // non-null.
            set
            {
                m_strFilterName = value;
            }
        }

        #endregion Public Methods 
    }
}
