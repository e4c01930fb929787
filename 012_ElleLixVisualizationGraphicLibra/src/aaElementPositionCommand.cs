/*
 * Undo unit that moves a graphic element back to a stored base rectangle. Each Do records the
 * rectangle it replaced as a new command of the same type in the undo manager, so undo and redo
 * swap between the two positions.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;

    /// <summary>
    /// Summary for the aaElementPositionCommand class
    /// </summary>
    internal class aaElementPositionCommand : aaBaseUndoUnit
    {
        #region Member Variables
        private aaGraphicElement m_graphicElement;
        private aaRectangleStruct m_originalPosition;
        #endregion
        #region Constructor
        internal aaElementPositionCommand(aaGraphicElement graphicElement, aaRectangleStruct position, string description)
            : base(description)
        {
            // A null element is rejected up front. Afterwards Do only has to guard against the
            // null that Dispose leaves behind.
            if (graphicElement == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }

            this.m_graphicElement = graphicElement;
            this.m_originalPosition = position;
        }
        #endregion
        #region Destructors
        ~aaElementPositionCommand()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        public override void Dispose()
        {
            this.m_graphicElement = null;
            base.Dispose();
        }
        #endregion
        #region Command Implementation
        /// <summary>
        /// Apply the command
        /// </summary>
        public override bool Do(aaUndoManager pUndoManager)
        {
            bool returnValue = true;
            if (this.m_graphicElement != null)
            {
                aaRectangleStruct currentPosition = aaRectangleStruct.Empty;
                // An Empty stored position moves nothing. currentPosition then stays Empty, so the
                // counterpart command also carries Empty.
                if (this.m_originalPosition != aaRectangleStruct.Empty)
                {
                    currentPosition = this.m_graphicElement.BaseRect;
                    // The setter is skipped when the element already sits at the stored rectangle.
                    // The counterpart still gets recorded.
                    if (currentPosition != this.m_originalPosition)
                    {
                        this.m_graphicElement.SetBaseRect_Local(this.m_originalPosition, aaSizeDirectionType.None);
                    }
                }
                if (pUndoManager != null)
                {
                    // The counterpart targets the rectangle just replaced. For example, moving an
                    // element from A back to B records a command that moves it to A.
                    aaElementPositionCommand subCommand = new aaElementPositionCommand(this.m_graphicElement, currentPosition, this.m_description);

                    if (subCommand != null)
                    {
                        // When the manager refuses the unit, this method still owns it and
                        // disposes it at once.
                        if (pUndoManager.Add(subCommand) == false)
                        {
                            subCommand.Dispose();
                        }
                        subCommand = null;
                    }
                }
            }
            return returnValue;
        }
        #endregion
    }
}
