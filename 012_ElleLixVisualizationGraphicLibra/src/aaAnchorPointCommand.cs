/*
 * Two undo units, for the absolute and the relative anchor point of an aaSymbolGraphicContainer,
 * each hold a target anchor value and fixed-to mode. Do writes them onto the container while
 * property change events are suspended. It then gives the undo manager a new unit of the same
 * class that holds the container's previous values, so undo and redo alternate by each Do creating
 * its opposite. A null container makes Do return false without changing anything.
 */
using System.Drawing;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// class to undo and redo the anchor point change command
    /// </summary>
    internal class aaAbsoluteAnchorPointCommand : aaBaseUndoUnit
    {
        private aaSymbolGraphicContainer m_container;
        /// <summary>
        /// The point and mode that Do writes; in a reverse unit built by Do, these are the
        /// container's values from before the previous step.
        /// </summary>
        private PointF m_anchorPointOriginal;
        private aaAnchorFixedTo m_anchorFixedToOriginal;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="anchorPt"></param>
        /// <param name="anchorFixedTo"></param>
        /// <param name="description"></param>
        internal aaAbsoluteAnchorPointCommand(aaSymbolGraphicContainer container, PointF anchorPt, aaAnchorFixedTo anchorFixedTo, string description) : base(description)
        {
            m_container = container;
            m_anchorPointOriginal = anchorPt;
            m_anchorFixedToOriginal = anchorFixedTo;
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            if (m_container == null)
            {
                return false;
            }

            m_container.SuspendPropertyChangeEvents();
            // The current values are read before the assignments below, so the reverse unit
            // records the old state; read afterwards, it would hold the new state and undoing
            // would change nothing.
            PointF originalPoint = m_container.AbsoluteAnchor;
            aaAnchorFixedTo originalFixed = m_container.AnchorFixedTo;
            m_container.AbsoluteAnchor = m_anchorPointOriginal;
            m_container.AnchorFixedTo = m_anchorFixedToOriginal;

            if (pUndoManager != null)
            {
                // The reverse unit keeps the same description, so the manager shows one label for
                // both directions.
                aaAbsoluteAnchorPointCommand command = new aaAbsoluteAnchorPointCommand(m_container, originalPoint, originalFixed, m_description);
                if (!pUndoManager.Add(command))
                {
                    // The manager did not take the unit, so it is disposed here instead of being
                    // left alive.
                    command.Dispose();
                }
            }
            // Events resume only after the reverse unit is queued, so listeners are notified once
            // the whole swap is done.
            m_container.ResumePropertyChangeEvents();

            return true;
        }

    }

    /// <summary>
    /// class to undo and redo the anchor point change command
    /// </summary>
    public class aaRelativeAnchorPointCommand : aaBaseUndoUnit
    {
        private aaSymbolGraphicContainer m_container;
        private PointF m_anchorPointOriginal;
        private aaAnchorFixedTo m_anchorFixedToOriginal;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="container"></param>
        /// <param name="anchorPt"></param>
        /// <param name="anchorFixedTo"></param>
        /// <param name="description"></param>
        public aaRelativeAnchorPointCommand(aaSymbolGraphicContainer container, PointF anchorPt, aaAnchorFixedTo anchorFixedTo, string description) : base(description)
        {
            m_container = container;
            m_anchorPointOriginal = anchorPt;
            m_anchorFixedToOriginal = anchorFixedTo;
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            if (m_container == null)
            {
                return false;
            }

            m_container.SuspendPropertyChangeEvents();
            // Same capture-then-assign order as the absolute variant, applied to RelativeAnchor
            // instead of AbsoluteAnchor.
            PointF originalPoint = m_container.RelativeAnchor;
            aaAnchorFixedTo originalFixed = m_container.AnchorFixedTo;
            m_container.RelativeAnchor = m_anchorPointOriginal;
            m_container.AnchorFixedTo = m_anchorFixedToOriginal;

            if (pUndoManager != null)
            {
                aaRelativeAnchorPointCommand command = new aaRelativeAnchorPointCommand(m_container, originalPoint, originalFixed, m_description);
                if (!pUndoManager.Add(command))
                {
                    command.Dispose();
                }
            }
            m_container.ResumePropertyChangeEvents();
            return true;
        }

    }
}
