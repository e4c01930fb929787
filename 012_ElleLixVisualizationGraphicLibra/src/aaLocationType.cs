using System;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    #region Object Types

    /// <summary>
    /// Enumeration identifying Horizontal or Vertical Line types for Line element.
    /// </summary>
    internal enum aaLocationType
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Horizontal.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical.
        /// </summary>
        Vertical
    }
    #endregion Object Types
}
