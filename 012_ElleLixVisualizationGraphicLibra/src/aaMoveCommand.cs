/*
 * Moves one graphic element back to a stored position and queues the opposite move, so repeated
 * calls to Do alternate between undo and redo. Lines are translated by the offset from their start
 * point, with the end point kept at the same distance, and rectangular shapes get their Location
 * set directly. Property change events are suspended during the move and resumed before the
 * reverse unit is handed to the undo manager. Dispose drops the element reference, and the
 * finalizer only logs through aaVisLogger.
 */
using System;
using System.Drawing;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// class to undo and redo move command
    /// </summary>
    internal class aaMoveCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// the object which contains the property
        /// </summary>
        private object m_graphicElement;
        /// <summary>
        /// The target position: a line's start point or a rectangle's Location, depending on which
        /// shape interface the element implements.
        /// </summary>
        private PointF m_originialPosition;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="graphicElement"></param>
        /// <param name="originalPosition"></param>
        /// <param name="description"></param>
        internal aaMoveCommand(object graphicElement, PointF originalPosition, string description)
            : base(description)
        {
            // A null element is rejected here, so Do can only find a null field after Dispose has
            // cleared it.
            if (null == graphicElement)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }

            m_graphicElement = graphicElement;
            m_originialPosition = originalPosition;

        }

        /// <summary>
        /// destructor
        /// </summary>
        ~aaMoveCommand()
        {
            // Reports this type to aaVisLogger each time the finalizer runs.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose resource
        /// </summary>
        public override void Dispose()
        {
            m_graphicElement = null;
            base.Dispose();
        }

        /// <summary>
        /// Do the undo, which would redo the changes
        /// </summary>
        /// <param name="pUndoManager">The undo manager</param>
        /// <returns>true on success</returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            bool returnValue = true;
            
            // Stays (0,0) if the element is neither an ILineShape nor an IRectangularShape; then
            // nothing moves, but a reverse unit holding (0,0) is still queued.
            PointF currentPosition = new PointF(0,0);
            if ((null != m_graphicElement) && (m_graphicElement is aaGraphicElement))
            {
                aaGraphicElement aaGraphicElement = m_graphicElement as aaGraphicElement;

                if (null != aaGraphicElement)
                {
                    aaGraphicElement.SuspendPropertyChangeEvents();
                    if (aaGraphicElement is ILineShape)
                    {
                        currentPosition = (aaGraphicElement as ILineShape).Start;
                        // Move the line back to the original position
                        aaLine line = aaGraphicElement as aaLine;
                        // Example: target (10,10), start (15,20), end (25,30) gives an offset of
                        // (-5,-10), so the start becomes (10,10) and the end (20,20), and the line
                        // keeps its length and direction.
                        float differenceX = m_originialPosition.X - (aaGraphicElement as ILineShape).Start.X;
                        float differenceY = m_originialPosition.Y - (aaGraphicElement as ILineShape).Start.Y;

                        line.SetStartPoint(new PointF((aaGraphicElement as ILineShape).Start.X + differenceX, (m_graphicElement as ILineShape).Start.Y + differenceY));
                        line.SetEndPoint(new PointF((aaGraphicElement as ILineShape).End.X + differenceX, (m_graphicElement as ILineShape).End.Y + differenceY));
                    }
                    else if (aaGraphicElement is IRectangularShape)
                    {
                        currentPosition = (aaGraphicElement as IRectangularShape).Location;
                        // Move the location back to the original location
                        (aaGraphicElement as IRectangularShape).Location = m_originialPosition;
                    }
                    // Events resume before the reverse unit is added, unlike the anchor commands,
                    // which resume afterwards.
                    aaGraphicElement.ResumePropertyChangeEvents();


                    if (pUndoManager != null)
                    {
                        aaMoveCommand command = new aaMoveCommand(m_graphicElement, currentPosition, m_description);

                        if (command != null)
                            if (!pUndoManager.Add(command))
                            {
                                command.Dispose();
                            }
                        command = null;
                    }
                }
            }
            // Always true, including when the element is not an aaGraphicElement and nothing was
            // changed or queued.
            return returnValue;
        }

    }
}
