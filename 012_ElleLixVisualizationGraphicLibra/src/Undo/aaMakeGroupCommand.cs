/*
 * Undoes an ungroup by rebuilding the group. Do lifts the saved children out of their container
 * and puts the group back at its clamped z-order. It swaps each child's name, bounds and dock with
 * the saved values and adds the children to the group in saved order. It then rebuilds the group's
 * bounds and hands the manager an aaUnGroupCommand built from the same data. Property change
 * events on the root container are suspended during the rebuild, and the selection then moves to
 * the group.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Undo unit that records an ungroup: running it gathers the children back into the group,
    /// puts the group at its old z-order and queues the matching aaUnGroupCommand.
    /// </summary>
    internal class aaMakeGroupCommand : aaBaseUndoUnit
    {
        private aaGroup m_editingGroup;
        private aaGroup m_group;
        private aaGraphicContainer m_graphicContainer;
        private aaGraphicContainer m_rootContainer;
        private ISelectionService m_selectionService;
        private int m_zOrder;
        private aaOriginalElementData[] m_childData;

        internal aaMakeGroupCommand(aaGroup group, aaOriginalElementData[] childData,
            aaGraphicContainer container, aaGraphicContainer rootContainer,
            ISelectionService selectionService, aaGroup editingGroup, int zOrder, string description) : base(description)
        {
            // Group, container, root container and child data are required; the selection service
            // and editing group may be null.
            if ((group == null) || (container == null) || (rootContainer == null) || (childData == null))
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_editingGroup = editingGroup;
            m_group = group;
            m_rootContainer = rootContainer;
            m_graphicContainer = container;
            m_selectionService = selectionService;
            m_zOrder = zOrder;
            m_childData = childData;
        }

        ~aaMakeGroupCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        public override void Dispose()
        {
            m_selectionService = null;
            // Do must not run after Dispose: it uses the container and group without a null check.
            m_graphicContainer = null;
            m_group = null;
            base.Dispose();
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            m_rootContainer.SuspendPropertyChangeEvents();

            object[] children = new object[m_childData.Length];
            for (int i = 0; i < m_childData.Length; i++)
            {
                children[i] = m_childData[i].Element;
            }
            // The children leave the container first so they can be re-added under the group
            // below.
            m_graphicContainer.ReomoveElementsFromCollection(children);

            // The group takes its old slot before the children come back, so their bounds are made
            // relative to it.
            m_group.OwningContainer = m_graphicContainer;
            // The z-order is clamped to the list length: with 4 elements left, a saved 7 becomes 4
            // (the end) and -1 becomes 0.
            m_graphicContainer.AddGraphicElement(m_group, Math.Min(Math.Max(m_zOrder, 0), m_graphicContainer.m_graphicElementList.Count), false);

            for (int i = 0; i < m_childData.Length; i++)
            {
                aaGraphicElement element = m_childData[i].Element;
                // Name, bounds and dock are swapped with the saved data, as aaUnGroupCommand does,
                // so the saved data then holds the ungrouped values again.
                string tempName = element.Name;
                element.Name = m_childData[i].Name;
                m_childData[i].Name = tempName;

                Rectangle tempRect = element.OriginalBounds;
                element.OriginalBounds = m_childData[i].OriginalBounds;
                m_childData[i].OriginalBounds = tempRect;

                DockStyle tempDock = element.Dock;
                element.Dock = m_childData[i].Dock;
                m_childData[i].Dock = tempDock;

                // Each child goes in at index i, so the group keeps the order of the saved data.
                m_group.AddGraphicElement(element, i, false);
            }
            // Bounds are recalculated only after every child is in; then the root container is
            // told of the group undo.
            m_group.RecalculateBounds();
            m_group.RecalculateBaseRect_Local();
            m_rootContainer.OnGroupUndo(m_group);
            m_group.Invalidate();

            if (pUndoManager != null)
            {
                // The reverse unit receives the same m_childData array, which now holds the
                // ungrouped values it will swap back.
                aaUnGroupCommand ungroupCommand = new aaUnGroupCommand(m_group, m_childData, m_graphicContainer,
                    m_rootContainer, m_selectionService, m_editingGroup, m_zOrder, m_description);
                if (!pUndoManager.Add(ungroupCommand))
                {
                    ungroupCommand.Dispose();
                }
            }
            m_rootContainer.ResumePropertyChangeEvents();

            if (m_selectionService != null)
            {
                // The selection becomes the group alone, since the children now sit inside it.
                m_selectionService.SetSelectedComponents(new object[] { m_group }, SelectionTypes.Replace);
            }
            return true;
        }
    }
}
