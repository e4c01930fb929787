using System;

using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class GraphicCustomFilter
    /// </summary>
    public class GraphicCustomFilter : IGraphicCustomFilter
    {
        #region Private Members (4)

        // Object Filter
        private IObjectFilter m_IObjectFilter = null;
        // Visual Element Filters
        private IVisualElementFilters m_IVisualElementFilters = null;
        // Filter Identifier string
        private string m_strFilterName = string.Empty;
		/// <summary>
		/// Not set by either constructor; stays null until assigned and, being object, must be cast
		/// by its user.
		/// </summary>
		private object m_GraphicFilter = null;
        #endregion Private Members 

        #region Constructors (2) 
        /// <summary>
        /// All filters start null and FilterName empty.
        /// </summary>
        public GraphicCustomFilter()
        {

        }
        // initializes the GraphicCustomFilter with the passed ObjectFilter, VEFilters and FilterName
        public GraphicCustomFilter(IObjectFilter objFilter, IVisualElementFilters veFilters, string strFilterName)
        {
            // GraphicFilter is left null by this constructor.
            m_IObjectFilter = objFilter;
            m_IVisualElementFilters = veFilters;
            m_strFilterName = strFilterName;
        }
        #endregion Constructors 

        #region Public Methods (4) 

        // gets or sets the Graphic Filter 
        public object GraphicFilter
        {
            get
            {
                return this.m_GraphicFilter;
            }
            set
            {
                this.m_GraphicFilter = value;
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
        // gets or sets the Visual Element filters
        public IVisualElementFilters VEFilters
        {
            get
            {
                return m_IVisualElementFilters;
            }
            // May be null, meaning no visual element filtering or ordering is supplied.
            set
            {
                m_IVisualElementFilters = value;
            }
        }
        // gets or sets the FilterName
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
        #endregion Public Methods 
    }
}
