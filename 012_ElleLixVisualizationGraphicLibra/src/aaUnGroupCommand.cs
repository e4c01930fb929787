/*
 * Undo unit that dissolves a group. It removes the group from its container, empties it, and
 * re-adds each child to that container at the child's recorded z-order. Name, original bounds and
 * dock are swapped between each element and its child-data record rather than copied, so after Do
 * the records hold the values the elements had inside the group. The same array is then handed to
 * an aaMakeGroupCommand recorded in the undo manager, which can rebuild the group. Finally the
 * freed children, or the root container, become the selection.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using System.Drawing;

    /// <summary>
    /// Summary for the aaUnGroupCommand class
    /// </summary>
    internal class aaUnGroupCommand : aaBaseUndoUnit
    {
        #region Member Variables
        private aaGroup m_editingGroup;
        private aaGroup m_group;
        private aaGraphicContainer m_graphicContainer;
        private aaGraphicContainer m_rootContainer;
        private ISelectionService m_selectionService;
        private int m_zOrder;
        /// <summary>
        /// One record per child. Before Do it holds the values to restore; after Do it holds the
        /// values that were replaced.
        /// </summary>
        private aaOriginalElementData[] m_childData;
        private int m_childCount;
        #endregion
        #region Constructor
        internal aaUnGroupCommand(aaGroup group, aaOriginalElementData[] childData,
            aaGraphicContainer container, aaGraphicContainer rootContainer, 
            ISelectionService selectionService, aaGroup editingGroup, int zOrder,string description) : base(description)
        {
            // editingGroup and childData are not checked here. A null childData array fails when
            // its Length is read.
            if((group == null) || (container == null) || (rootContainer == null) || (selectionService == null))
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            this.m_editingGroup = editingGroup;
            this.m_group = group;
            this.m_rootContainer = rootContainer;
            this.m_graphicContainer = container;
            this.m_selectionService = selectionService;
            this.m_zOrder = zOrder;
            this.m_childData = childData;
            this.m_childCount = this.m_childData.Length;
        }
        #endregion

        #region Destructors
        public override void Dispose()
        {
            // The group is disposed only when it is no longer a child of the root container and
            // one of the base dispose flags is set. A group still in the root container is left
            // alone.
            if ((this.m_graphicContainer != null) && (this.m_group != null) &&
                (this.m_rootContainer.IsChildElement(this.m_group) == false))
            {
                if (this.DisposingMain || this.DisposingObjects == true)
                {
                    this.m_group.Dispose();
                    this.m_group = null;
                }
            }
            this.m_selectionService = null;
            this.m_graphicContainer = null;
            base.Dispose();
        }
        #endregion
        #region Command Implementation
        /// <summary>
        /// Apply the command
        /// </summary>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // Property-change events on the root container stay suspended for the whole ungroup.
            // They resume only after the regroup command has been recorded.
            this.m_rootContainer.SuspendPropertyChangeEvents();
            this.m_rootContainer.OnGroupUndo(this.m_group);
            this.m_group.Invalidate();
            // The group is taken out of its container and emptied before its children are re-added
            // directly to that container.
            this.m_graphicContainer.ReomoveElementsFromCollection((new object[] { this.m_group }));
            this.m_group.ReomoveAllElementsFromCollection();

            object[] listDelectedComponents = new Object[this.m_childCount];
            for (int i = 0; i < this.m_childCount; i++)
            {
                // Each of the three properties is swapped, so the record ends up holding the
                // element's in-group value.
                aaGraphicElement element = this.m_childData[i].Element;
                element.OwningContainer = this.m_graphicContainer;
                string tempName = element.Name;
                element.Name = this.m_childData[i].Name;
                this.m_childData[i].Name = tempName;

                Rectangle tempRect = element.OriginalBounds;
                element.OriginalBounds = this.m_childData[i].OriginalBounds;
                this.m_childData[i].OriginalBounds = tempRect;

                DockStyle tempDock = element.Dock;
                element.Dock = this.m_childData[i].Dock;
                this.m_childData[i].Dock = tempDock;

                // The base rectangle is recalculated only after the swapped bounds and dock are in
                // place.
                element.RecalculateBaseRect_Local();

                this.m_graphicContainer.AddGraphicElement(element, this.m_childData[i].ZOrder, false);
                listDelectedComponents[i] = element;

                // Only children of a group whose type is Path get their property descriptor cache
                // cleared.
                if (this.m_group.Type == aaGraphicElementType.Path)
                {
                    element.ClearPropertyDescriptorsCache();
                }
            }
            if (pUndoManager != null)
            {
                // The regroup command receives the same childData array, which now holds the
                // swapped values.
                aaMakeGroupCommand tempCommand = new aaMakeGroupCommand(this.m_group,
                    this.m_childData, this.m_graphicContainer, this.m_rootContainer, 
                    this.m_selectionService, this.m_editingGroup, this.m_zOrder,this.m_description);

                if (tempCommand != null)
                {
                    if (pUndoManager.Add(tempCommand) == false)
                    {
                        tempCommand.Dispose();
                    }
                    tempCommand = null;
                }
            }
            this.m_rootContainer.ResumePropertyChangeEvents();
            // Only the first child is inspected, so childData needs at least one entry. The
            // children are selected when they landed in the root container or in the editing
            // group. Otherwise the root container itself becomes the selection.
            if ((this.m_childData[0].Element.OwningContainer == this.m_rootContainer) ||
                ((this.m_editingGroup != null) && (this.m_childData[0].Element.OwningContainer == this.m_editingGroup)))
            {
                this.m_selectionService.SetSelectedComponents(listDelectedComponents, SelectionTypes.Replace);
            }
            else
            {
                this.m_selectionService.SetSelectedComponents(new object[] { this.m_rootContainer }, SelectionTypes.Replace);
            }

            return true;
        }
        #endregion
    }
}
