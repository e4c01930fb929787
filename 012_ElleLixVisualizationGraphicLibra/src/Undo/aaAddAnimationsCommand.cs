/*
 * Reverses an animation add as one step of an undo manager. Do strips each animation type in the
 * recorded flag mask from the element, drops that element's translations for those types and tells
 * the parent container the new animation state. It then hands the manager an
 * aaRemoveAnimationsCommand that can put them back, so the two units take turns, with the manager
 * owning whichever one it accepts.
 */
using System;
using System.ComponentModel.Design;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Undo unit that records animations added to one element; running it takes them off again
    /// (with their translations) and queues the matching aaRemoveAnimationsCommand, which holds
    /// copies of them so the step can be reversed.
    /// </summary>
    internal class aaAddAnimationsCommand : aaBaseUndoUnit
    {
        private aaGraphicElement m_graphicElement;
        private ISelectionService m_selectionService;
        private aaAnimationType m_animationTypes;

        internal aaAddAnimationsCommand(aaGraphicElement graphicElement,
                                        ISelectionService selectionService,
                                        aaAnimationType animationTypes,
                                        string description) : base(description)
        {
            // Only the element is required; a null selection service is kept and passed on to the
            // reverse unit.
            if (graphicElement == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            m_selectionService = selectionService;
            m_animationTypes = animationTypes;
        }

        ~aaAddAnimationsCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        public override void Dispose()
        {
            // After Dispose the element is null, so a later Do does nothing and returns true.
            m_graphicElement = null;
            m_selectionService = null;
            base.Dispose();
        }

        public override bool Do(aaUndoManager pUndoManager)
        {
            if (m_graphicElement == null || m_graphicElement.Animations == null)
            {
                return true;
            }

            // Built first: its constructor copies the animations and translations still on the
            // element.
            aaRemoveAnimationsCommand removeCommand =
                new aaRemoveAnimationsCommand(m_graphicElement, m_selectionService, m_animationTypes, m_description);

            foreach (aaAnimationType type in Enum.GetValues(typeof(aaAnimationType)))
            {
                // Flag test: with a mask holding two types, both are removed; a zero-valued
                // member, if the enum has one, never passes.
                if (0 != (m_animationTypes & type))
                {
                    m_graphicElement.Animations.Remove(type);
                }
            }

            aaGraphicContainer owningContainer = m_graphicElement.OwningContainer;
            if (owningContainer != null && owningContainer.LocaleManager != null)
            {
                owningContainer.LocaleManager.ClearTranslations(m_graphicElement, m_animationTypes);
            }

            aaGraphicContainer parentContainer = m_graphicElement.ParentContainer;
            if (parentContainer != null)
            {
                parentContainer.OnGraphicElementAnimationStateChanged(m_graphicElement, m_graphicElement.Animations.State);
            }

            // A unit the manager does not accept, or any unit when no manager is given, is
            // disposed here since nothing else holds it.
            if (pUndoManager == null || !pUndoManager.Add(removeCommand))
            {
                removeCommand.Dispose();
            }
            return true;
        }
    }
}
