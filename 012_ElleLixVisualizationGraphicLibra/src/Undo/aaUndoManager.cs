using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Keeps the undo and redo history of a graphic in design mode. Each unit's Do reverts its
    /// edit and hands its own reverse back through Add: while undoing that reverse goes to the
    /// redo stack, while redoing to the undo stack, and otherwise a new edit goes to the undo
    /// stack and ends the redo history.
    /// </summary>
    public class aaUndoManager : IDisposable
    {
        private List<aaBaseUndoUnit> m_undoStack = new List<aaBaseUndoUnit>();
        private List<aaBaseUndoUnit> m_redoStack = new List<aaBaseUndoUnit>();
        private aaUndoManagerState m_state = aaUndoManagerState.Base;

        public bool CanUndo
        {
            get { return m_undoStack != null && m_undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return m_redoStack != null && m_redoStack.Count > 0; }
        }

        public int UndoCount
        {
            get { return m_undoStack == null ? 0 : m_undoStack.Count; }
        }

        public int RedoCount
        {
            get { return m_redoStack == null ? 0 : m_redoStack.Count; }
        }

        /// <summary>
        /// Takes ownership of a unit. Returns false, leaving the unit to the caller, when the unit
        /// is null or the manager is disposed.
        /// </summary>
        public bool Add(aaBaseUndoUnit undoUnit)
        {
            if (undoUnit == null || m_undoStack == null)
            {
                return false;
            }

            switch (m_state)
            {
                case aaUndoManagerState.Undo:
                    m_redoStack.Add(undoUnit);
                    break;
                case aaUndoManagerState.Redo:
                    m_undoStack.Add(undoUnit);
                    break;
                default:
                    // A new edit makes the redo history unreachable.
                    Drop(m_redoStack, false);
                    m_undoStack.Add(undoUnit);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Reverts the last recorded edit; its reverse lands on the redo stack.
        /// </summary>
        public bool Undo()
        {
            return Run(m_undoStack, aaUndoManagerState.Undo);
        }

        /// <summary>
        /// Applies again the last undone edit; its reverse lands on the undo stack.
        /// </summary>
        public bool Redo()
        {
            return Run(m_redoStack, aaUndoManagerState.Redo);
        }

        private bool Run(List<aaBaseUndoUnit> stack, aaUndoManagerState state)
        {
            if (stack == null || stack.Count == 0 || m_state != aaUndoManagerState.Base)
            {
                return false;
            }

            aaBaseUndoUnit unit = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            bool result = false;
            m_state = state;
            try
            {
                result = unit.Do(this);
            }
            finally
            {
                m_state = aaUndoManagerState.Base;
                // The unit has been used up: its reverse, if any, was added during Do. The objects
                // it refers to are back in the graphic, so only the unit itself goes.
                unit.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Every tag substitution unit on the undo and redo stacks, so that callers can point
        /// them at elements that were recreated.
        /// </summary>
        public ArrayList FindTagSubstCommandUndoRedoUnits()
        {
            ArrayList list = new ArrayList();
            foreach (List<aaBaseUndoUnit> stack in new List<aaBaseUndoUnit>[] { m_undoStack, m_redoStack })
            {
                if (stack == null)
                {
                    continue;
                }
                foreach (aaBaseUndoUnit unit in stack)
                {
                    if (unit is aaTagSubstCommand)
                    {
                        list.Add(unit);
                    }
                }
            }
            return list;
        }

        public void Dispose()
        {
            Drop(m_undoStack, true);
            Drop(m_redoStack, true);
            m_undoStack = null;
            m_redoStack = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes units that will never run; they may then release objects that only they hold.
        /// </summary>
        private static void Drop(List<aaBaseUndoUnit> stack, bool disposingMain)
        {
            if (stack == null)
            {
                return;
            }
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                aaBaseUndoUnit unit = stack[i];
                unit.DisposingMain = disposingMain;
                unit.DisposingObjects = true;
                unit.Dispose();
            }
            stack.Clear();
        }
    }
}
