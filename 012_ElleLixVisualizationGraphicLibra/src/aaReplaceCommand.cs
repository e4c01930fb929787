using System;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Internal class for undoing the replacement of a graphic element
    /// </summary>
    internal class aaReplaceCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// The value stays -1 when the new element has no owning container.
        /// </summary>
        int                    m_zOrder                        = -1;   // -1 represents an invalid zOrder
        aaGraphicElement       m_oldGraphicElement             = null;
        aaGraphicElement       m_newGraphicElement             = null;
        aaGraphicContainer     m_orignalOwningContainer        = null;
        aaLocalizedElementList m_localizedElements             = null;
        string                 m_actionDescription             = "";
        ISelectionService      m_selectionService              = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="oldGraphicElement"></param>
        /// <param name="localizedElements"></param>
        /// <param name="newGraphicElement"></param>
        /// <param name="selectionService"></param>
        /// <param name="description"></param>
        internal aaReplaceCommand(aaGraphicElement       oldGraphicElement, 
                                  aaLocalizedElementList localizedElements, 
                                  aaGraphicElement       newGraphicElement, 
                                  ISelectionService      selectionService,
                                  string                 description)
            : base(description)
        {
            if (oldGraphicElement == null)
                throw new System.ArgumentException("oldGraphicElement cannot be null");

            if (newGraphicElement == null)
                throw new System.ArgumentException("newGraphicElement cannot be null");

            m_oldGraphicElement    = oldGraphicElement;
            m_newGraphicElement    = newGraphicElement;
            // The container is read from the new element. The z-order is the new element's index:
            // the old element takes that place back (the old one is already out of the container,
            // as it is when Do builds the reverse command).
            m_orignalOwningContainer = m_newGraphicElement.OwningContainer;
            m_selectionService     = selectionService;

            if (m_orignalOwningContainer != null)
            {
                m_zOrder = m_orignalOwningContainer.IndexOf(m_newGraphicElement);
            }            

            m_localizedElements    = localizedElements;     
            m_actionDescription    = description;
        }

        /// <summary>
        /// Dispose 
        /// </summary>
        public override void Dispose()
        {
            m_selectionService  = null;

            if (m_localizedElements != null)
            {
                m_localizedElements.Dispose();
                m_localizedElements = null;
            }

            m_newGraphicElement = null;

            // The old element is disposed only when DisposingMain or DisposingObjects is set. The
            // new element is only released, never disposed here.
            if ((DisposingMain) || (DisposingObjects))
            {
                if (m_oldGraphicElement != null)
                {
                    m_oldGraphicElement.Dispose();
                    m_oldGraphicElement = null;
                }
            }

            base.Dispose ();
        }

        /// <summary>
        /// Implements abstract class function DO. Do the removal of the new graphic element as well as bring back the replaced element
        /// and finally adding a redo command to the main graphic's undo manager.
        /// </summary>
        /// <param name="pUndoManager">undo manager associated with main graphic</param>
        /// <returns></returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // If any of these is missing, nothing is restored and no redo unit is queued, but the
            // result is still true.
            if( ( pUndoManager          != null ) &&
                ( m_selectionService    != null ) &&
                ( m_orignalOwningContainer != null ) && 
                ( m_oldGraphicElement   != null) )
            {
                aaLocaleManager usedLocaleManager = null;

                // Property change events are held back until the swap and the translation merge
                // are both done.
                m_orignalOwningContainer.SuspendPropertyChangeEvents();

                aaLocalizedElementList redoList = null;
                usedLocaleManager = m_newGraphicElement.LocaleManager;

                // The new element's translations are read while it is still in the container. They
                // become the localized list of the redo unit.
                if (usedLocaleManager != null)
                    redoList = usedLocaleManager.GetTranslationsForElement(m_newGraphicElement);

                // The name is read before removal and given to the restored element.
                String newName = m_newGraphicElement.Name;

                m_newGraphicElement.Invalidate();
                // The old element is inserted at its recorded z-order before the new one is
                // removed.
                m_orignalOwningContainer.AddGraphicElement(m_oldGraphicElement, m_zOrder, false);
                m_orignalOwningContainer.RemoveGraphicElement(m_newGraphicElement);
                m_oldGraphicElement.Name = newName;


                { // Restore localized elements
                    usedLocaleManager = m_oldGraphicElement.LocaleManager;
                    if ((usedLocaleManager != null) && (m_localizedElements != null))
                    {
                        usedLocaleManager.MergeTranslations(m_localizedElements);
                        // The saved translations are merged once and then released. A second Do
                        // finds the list null and skips this block.
                        m_localizedElements.Clear();
                        m_localizedElements.Dispose();
                        m_localizedElements = null;
                    }
                }

                // Resume property change events
                m_orignalOwningContainer.ResumePropertyChangeEvents();

                // select the restored object
                m_selectionService.SetSelectedComponents(new object[] { m_oldGraphicElement }, SelectionTypes.Replace);

                // Now refresh the display
                m_oldGraphicElement.Invalidate();

                // Now add redo unit
                {
                    // The redo unit is a replace command with the two elements swapped, so
                    // applying it performs the replacement again.
                    aaReplaceCommand cmd = new aaReplaceCommand(m_newGraphicElement, redoList, m_oldGraphicElement, m_selectionService, m_actionDescription);

                    if (cmd != null)
                    {
                        // A unit the undo manager refuses is disposed, because nothing else holds
                        // it.
                        if (!pUndoManager.Add(cmd))
                            cmd.Dispose();

                        cmd = null;
                    }
                }
            }    

            return true;
        }
    } // aaReplaceCommand
}
