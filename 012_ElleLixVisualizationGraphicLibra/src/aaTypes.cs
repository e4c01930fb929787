using System.Drawing;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Defines the possible type of Undo and Redo Tasks
    /// </summary>
    internal enum aaUndoParentState
    {
        /// <summary>
        /// Implicit values are 0, 1, 2 in declaration order. UAS_NORMAL = 0 is the default value,
        /// so an unset state counts as normal. Inserting a member shifts the later values.
        /// </summary>
        UAS_NORMAL,

        UAS_BLOCKED,

        UAS_NOPARENTENABLE
    }

    /// <summary>
    /// Original data of an element, kept to restore it.
    /// </summary>
    public struct aaOriginalElementData
    {
        /// <summary>
        /// Original z-order
        /// </summary>
        public int ZOrder;

        /// <summary>
        /// Original name
        /// </summary>
        public string Name;

        /// <summary>
        /// The element
        /// </summary>
        public aaGraphicElement Element;

        /// <summary>
        /// Container that originally owned the element
        /// </summary>
        public aaGraphicContainer OriginalOwningContainer;

        /// <summary>
        /// Whether the end points were swapped
        /// </summary>
        public bool EndPointSwapped;

        /// <summary>
        /// Original dock style
        /// </summary>
        public DockStyle Dock;

        /// <summary>
        /// Original bounds
        /// </summary>
        public Rectangle OriginalBounds;
    }
}
