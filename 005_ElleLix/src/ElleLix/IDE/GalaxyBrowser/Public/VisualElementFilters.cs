using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
#region VisualElementFilters

    /// <summary>
    /// Holds the visual element filter and sort order.
    /// </summary>
    public class VisualElementFilters : IVisualElementFilters
    {
        /// <summary>
        /// Visual Element Filter
        /// </summary>
        private IVisualElementFilter m_IVEFilter = null;

        /// <summary>
        /// Visual Element Sort Order
        /// </summary>
        private IVisualElementSortOrder m_IVESortOrder = null;

        /// <summary>
        /// Constructor for VisualElementFilters.
        /// </summary>
        public VisualElementFilters(IVisualElementFilter veFilter, IVisualElementSortOrder veSortOrder)
        {
            // Both are stored by reference and may be null; no check is made here.
            m_IVEFilter = veFilter;
            m_IVESortOrder = veSortOrder;
        }

        /// <summary>
        /// default Constructor for VisualElementFilters
        /// </summary>
        public VisualElementFilters()
        {
        }
        /// <summary>
        /// Visual Element Filter 
        /// Used to store IVisualElementFilter
        /// </summary>
        public IVisualElementFilter VEFilter
        {
            get
            {
                return m_IVEFilter;
            }

            // Filter and sort order are set separately, so either may be null while the other is
            // set.
            set
            {
                m_IVEFilter = value;
            }
        }

        /// <summary>
        /// Visual Element Sort Order
        /// Used to store IVisualElementSortOrder
        /// </summary>
        public IVisualElementSortOrder VESortOrder
        {
            get
            {
                return m_IVESortOrder;
            }

            set
            {
                m_IVESortOrder = value;
            }
        }

    }
#endregion
}
