/*
 * Records a delete of graphic elements so it can be undone: either constructor captures, at
 * construction, each element's owning container and index, grouped per container by hierarchical
 * name in aaContainerObject entries, together with the element's translations from the container's
 * locale manager. Do puts the elements back at their recorded indices, merges the saved
 * translations, reselects the elements and registers an aaAddCommand with the undo manager as the
 * opposite step. After Do the fields are released by ClearFields, while Dispose instead disposes
 * the captured elements, translations and container entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace ElleLix.Visualization.GraphicLibrary
{
    public class aaDeleteCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// Elements to reselect and hand to the add command; the list constructor also keeps null
        /// entries and elements without a container.
        /// </summary>
        List<aaGraphicElement> m_graphicElementList;
        /// <summary>
        /// One entry per owning container, keyed by its HierarchicalName, holding that container's
        /// elements by their original index.
        /// </summary>
        Dictionary<String, aaContainerObject> m_containerObjectList;        
        /// <summary>
        /// Translations captured per element from its container's locale manager, merged back in
        /// Do.
        /// </summary>
        List<aaLocalizedElementList> m_localizedElementList;
        String m_actionDescription;
        ISelectionService m_selectionService = null;
        
        /// <summary>
        /// Builds the record from the current selection; with a null service every list stays null,
        /// and Do then only returns true.
        /// </summary>
        public aaDeleteCommand(ISelectionService selectionService, String description)
            :base(description)
        {
            m_selectionService = selectionService;

            if (m_selectionService != null)
            {
                m_graphicElementList = new List<aaGraphicElement>();
                m_localizedElementList = new List<aaLocalizedElementList>();

                System.Collections.ICollection selectedObjects = m_selectionService.GetSelectedComponents();                

                m_containerObjectList = new Dictionary<string, aaContainerObject>();

                // The foreach casts each selected component to aaGraphicElement, and only elements
                // that have an owning container are recorded.
                foreach (aaGraphicElement selectedElement in selectedObjects)
                {
                    if (selectedElement != null)
                    {
                        aaGraphicContainer owningContainer = selectedElement.OwningContainer;
                        if (owningContainer != null)
                        {
                            // The index is read now, while the element is still in its container,
                            // and Do passes it back when reinserting.
                            int index = owningContainer.IndexOf(selectedElement);
                            // For example, elements at indices 5 and 2 of one container end up in
                            // a single entry whose sorted keys are 2, 5.
                            if (!m_containerObjectList.ContainsKey(owningContainer.HierarchicalName))
                            {
                                aaContainerObject containerObject = new aaContainerObject();
                                containerObject.Container = owningContainer;
                                containerObject.SortedGraphicList.Add(index, selectedElement);
                                m_containerObjectList.Add(selectedElement.OwningContainer.HierarchicalName, containerObject);
                            }
                            else
                            {
                                aaContainerObject containerObject = m_containerObjectList[owningContainer.HierarchicalName];
                                containerObject.SortedGraphicList.Add(index, selectedElement);
                            }

                            m_graphicElementList.Add(selectedElement);
                            aaLocaleManager localeManager = owningContainer.LocaleManager;
                            if (localeManager != null)
                            {
                                m_localizedElementList.Add(localeManager.GetTranslationsForElement(selectedElement));
                            }
                        }
                    }
                }                
            }
            m_actionDescription = description;
        }

        /// <summary>
        /// Records the given elements instead of the selection; a null or empty list throws
        /// ArgumentException, and the service, which may be null, is used in Do only for
        /// reselection and for the add command.
        /// </summary>
        public aaDeleteCommand(List<aaGraphicElement> graphicElementList, ISelectionService selectionService, String description)
            : base(description)
        {
            if (graphicElementList == null || graphicElementList.Count == 0)
            {
                throw new ArgumentException("graphicElementList cannot be null");
            }

            m_graphicElementList = new List<aaGraphicElement>();
            m_localizedElementList = new List<aaLocalizedElementList>();

            // Every entry is copied, so elements without a container, skipped by the grouping loop
            // below, still reach the add command in Do.
            foreach (aaGraphicElement element in graphicElementList)
            {
                m_graphicElementList.Add(element);
            }
            m_containerObjectList = new Dictionary<string, aaContainerObject>();
            
            foreach (aaGraphicElement selectedElement in graphicElementList)
            {
                if (selectedElement != null)
                {
                    aaGraphicContainer owningContainer = selectedElement.OwningContainer;
                    if (owningContainer != null)
                    {
                        int index = owningContainer.IndexOf(selectedElement);
                        if (!m_containerObjectList.ContainsKey(owningContainer.HierarchicalName))
                        {
                            aaContainerObject containerObject = new aaContainerObject();
                            containerObject.Container = owningContainer;
                            containerObject.SortedGraphicList.Add(index, selectedElement);
                            m_containerObjectList.Add(selectedElement.OwningContainer.HierarchicalName, containerObject);
                        }
                        else
                        {
                            aaContainerObject containerObject = m_containerObjectList[owningContainer.HierarchicalName];
                            containerObject.SortedGraphicList.Add(index, selectedElement);
                        }

                        aaLocaleManager localeManager = owningContainer.LocaleManager;
                        if (localeManager != null)
                        {
                            m_localizedElementList.Add(localeManager.GetTranslationsForElement(selectedElement));
                        }
                    }
                }
            }
            m_selectionService = selectionService;
            m_actionDescription = description;
        }

        /// <summary>
        /// Drops references after Do without disposing the graphic elements or container entries,
        /// since those elements are back in their containers; only the translation lists are
        /// cleared and disposed, their content having been merged.
        /// </summary>
        private void ClearFields()
        {
            // clearing all the fields in the Undo Unit..            
            if (m_graphicElementList != null)
            {
                m_graphicElementList.Clear();
                m_graphicElementList = null;
            }

            if (m_localizedElementList != null)
            {
                foreach (aaLocalizedElementList element in m_localizedElementList)
                {
                    element.Clear();
                    element.Dispose();
                }
                m_localizedElementList.Clear();
                m_localizedElementList = null;
            }

            if (m_containerObjectList != null)
            {
                m_containerObjectList.Clear();
                m_containerObjectList = null;
            }            
        }

        /// <summary>
        /// Unlike ClearFields, this disposes each held element, each translation list and each
        /// container entry before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            m_selectionService = null;
            if (m_graphicElementList != null)
            {
                foreach (aaGraphicElement element in m_graphicElementList)
                {
                    if (element != null)
                        element.Dispose();
                }
                m_graphicElementList.Clear();
                m_graphicElementList = null;
            }

            if (m_localizedElementList != null)
            {
                foreach (aaLocalizedElementList element in m_localizedElementList)
                {
                    element.Dispose();
                }
                m_localizedElementList.Clear();
                m_localizedElementList = null;
            }

            if (m_containerObjectList != null)
            {
                System.Collections.IDictionaryEnumerator containerEnumerator = (System.Collections.IDictionaryEnumerator)m_containerObjectList.GetEnumerator();
                while (containerEnumerator.MoveNext())
                {
                    aaContainerObject containerObject = containerEnumerator.Value as aaContainerObject;
                    if (containerObject != null)
                    {
                        containerObject.Dispose();
                    }
                }
                m_containerObjectList.Clear();
                m_containerObjectList = null;
            }

            base.Dispose();
        }

        // for Undo
        public override bool Do(aaUndoManager pUndoManager)
        {
            // first restore undone elements... The container map is null if the command was
            // built with a null selection service or Do already ran: then there is nothing to restore.
            if (pUndoManager != null && m_containerObjectList != null)
            {
                // restore localized elements..
                aaLocaleManager localeManager = null;
                System.Collections.IDictionaryEnumerator containerEnumerator = (System.Collections.IDictionaryEnumerator)m_containerObjectList.GetEnumerator();
                while (containerEnumerator.MoveNext())
                {
                    aaContainerObject containerObject = containerEnumerator.Value as aaContainerObject;

                    aaGraphicContainer container = containerObject.Container;

                    // The first non-null locale manager met across the containers is used for all
                    // saved translations.
                    if (localeManager == null)
                    {
                        localeManager = container.LocaleManager;
                    }
                    // Elements are restored with or without a selection service; only the
                    // selection below needs one.
                    if (container != null && m_graphicElementList != null)
                    {
                        // SortedList keys ascend, so within a container elements are reinserted
                        // from the lowest recorded index up; with keys 2 and 5, index 2 is passed
                        // before 5, matching the order the indices had before deletion.
                        for (int i = 0, j = containerObject.SortedGraphicList.Count; i < j; i++)
                        {
                            aaGraphicElement graphicElement = containerObject.SortedGraphicList.Values[i];
                            int itemIndex = containerObject.SortedGraphicList.Keys[i];
                            container.AddGraphicElement(graphicElement, itemIndex, false);
                            // The invalidate rectangle is recalculated before Invalidate so the
                            // repaint covers the element's current bounds.
                            graphicElement.RecalcuateInvalidateRect();
                            graphicElement.Invalidate();
                            aaPath pPath = graphicElement as aaPath;
                            if (pPath != null)
                            {
                                // Restored paths come back out of edit mode.
                                pPath.EditMode = aaPathEditMode.NoEdit;
                            }
                        }
                    }
                }

                if (localeManager != null)
                {
                    foreach (aaLocalizedElementList localizedElement in m_localizedElementList)
                    {
                        localeManager.MergeTranslations(localizedElement);
                    }
                }

                // Now do the inverse..i.e., Add the deleted elements to selection service..
                if (m_graphicElementList != null && m_graphicElementList.Count > 0)
                {
                    object[] items = m_graphicElementList.ToArray();
                    if (m_selectionService != null)
                    {
                        // Replace makes the restored elements the whole selection rather than
                        // adding them to it.
                        m_selectionService.SetSelectedComponents(items, SelectionTypes.Replace);
                    }

                    // The add command is the redo step for this undo and reuses the same
                    // description.
                    aaAddCommand addCommand = new aaAddCommand(m_graphicElementList, m_selectionService, m_actionDescription);
                    if (addCommand != null)
                    {
                        // If the undo manager refuses the command, nothing else holds it, so it is
                        // disposed here.
                        if (!pUndoManager.Add(addCommand))
                        {
                            addCommand.Dispose();
                        }
                        addCommand = null;
                    }
                }

                // Runs only inside the undo manager check, so a call with a null manager leaves
                // the record intact for a later call.
                ClearFields();
            }
            // Returns true whether or not anything was restored.
            return true;
        }
    }
}
