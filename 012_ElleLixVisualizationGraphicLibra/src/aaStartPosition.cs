using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Defines the start location of a symbol
    /// </summary>
    public enum aaStartPosition : byte
    {
        /// <summary>
        /// The symbol appears at specific coordinates on the screen
        /// </summary>
        Custom = 0,

        /// <summary>
        /// The symbol appears in the center of the distributed screen.
        /// </summary>
        CenterScreen = 1,

        /// <summary>
        /// The symbol appears in the center of the parent symbol.
        /// </summary>
        CenterParent = 2,

        /// <summary>
        ///  The symbol appears in the center of the client area, wherever it is looking.
        /// </summary>
        CenterViewer = 3,
    }
}
