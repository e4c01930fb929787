/*
 * Builds an undoable command around a graphic element's animations. A constructor records the
 * element, its owning and parent containers, the chosen animations and a clone of their
 * translations. Do puts those animations back on the element, merges the saved translations
 * through the owning container's locale manager, notifies the parent container, refreshes tag
 * substitution commands and registers an add-animations command with the undo manager. Do hands
 * the stored animations to the element, so Dispose only releases what the command still holds.
 */
using System;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Collections;

namespace ElleLix.Visualization.GraphicLibrary
{
    internal class aaRemoveAnimationsCommand : aaBaseUndoUnit
    {
        private aaGraphicElement           m_graphicElement        = null;
        /// <summary>
        /// Its locale manager is read both when the command is built and again in Do.
        /// </summary>
        private aaGraphicContainer         m_orignalOwningContainer = null;
        private aaGraphicContainer m_originalParentContainer        = null;
        private aaAnimationType            m_animationTypes        = aaAnimationType.None;
        /// <summary>
        /// Translations cloned only for the animation types this command covers.
        /// </summary>
        private aaLocalizedElement         m_localizedItems        = null;
        private ISelectionService          m_selectionService      = null;
        private string                     m_actionDescription     = null;
        /// <summary>
        /// Animations owned by the command until Do moves them onto the element.
        /// </summary>
        private ArrayList                  m_animationList         = null;

        /// <summary>
        /// animationTypes is a flag set. For each flag the element currently has an animation of, a
        /// clone is stored, so later edits to the element's animations do not change what Do
        /// restores; with two flags set and only one present, the list holds one clone.
        /// </summary>
        internal aaRemoveAnimationsCommand(aaGraphicElement    graphicElement,
                                           ISelectionService   selectionService,
                                           aaAnimationType     animationTypes,
                                           string              description) : base (description)
        {
            // The assert stops debug builds at the bad call, and the exception guards release
            // builds as well.
            Debug.Assert (null != graphicElement);
            if (null == graphicElement)
            {
                throw new System.ArgumentException ("graphicElement cannot be null");
            }

            m_graphicElement = graphicElement;
            m_orignalOwningContainer = graphicElement.OwningContainer;
            m_originalParentContainer = graphicElement.ParentContainer;
            m_selectionService = selectionService;
            m_animationTypes = animationTypes;
            m_actionDescription = description;

            m_animationList = new ArrayList ();

            // Each enum value is tested against the flags; None gives zero when masked and
            // is skipped.
            foreach (aaAnimationType type in Enum.GetValues (typeof (aaAnimationType)))
            {
                if (0 != (animationTypes & type))
                {
                    // A null result means the element has no animation of this type, so nothing is
                    // stored for it.
                    aaAnimation animation = m_graphicElement.Animations[type];
                    if (null != animation)
                    {
                        m_animationList.Add (animation.Clone ());
                    }
                }
            }

            // Get the cloned localization informaiton if any before removing the animations.
            //
            if (null != m_orignalOwningContainer.LocaleManager)
            {
                // If Find returns null, m_localizedItems stays null and Do skips the translation
                // merge.
                aaLocalizedElement localizedElement = m_orignalOwningContainer.LocaleManager.Find (graphicElement);
                if (null != localizedElement)
                {
                    m_localizedItems = localizedElement.CloneTranslations (animationTypes); 
                }
            }
        }

        //Single animation removal
        public aaRemoveAnimationsCommand(aaGraphicElement    graphicElement,
                                           ISelectionService   selectionService,
                                           aaAnimation     animation,
                                           string              description) : base (description)
        {
            Debug.Assert (null != graphicElement);
            if (null == graphicElement)
            {
                throw new System.ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            m_orignalOwningContainer = graphicElement.OwningContainer;
            m_originalParentContainer = graphicElement.ParentContainer;
            m_selectionService = selectionService;
            // The type set comes from the single animation, so translation cloning and the later
            // add command cover just that type.
            m_animationTypes = animation.Type;
            m_actionDescription = description;
            m_animationList = new System.Collections.ArrayList();
            // Unlike the flag-based constructor, the animation is stored as given, not cloned, so
            // disposing this command before Do disposes the caller's object.
            m_animationList.Add(animation);
            
            if (null != m_orignalOwningContainer.LocaleManager)
            {
                aaLocalizedElement localizedElement = m_orignalOwningContainer.LocaleManager.Find(graphicElement);
                if (null != localizedElement)
                {
                     m_localizedItems = localizedElement.CloneTranslations(m_animationTypes);
                }
            }
        }

        /// <summary>
        /// Reaching the finalizer is treated as an error: it asserts in debug builds and logs the
        /// type.
        /// </summary>
        ~aaRemoveAnimationsCommand ()
        {
            Debug.Assert (false);
            aaVisLogger.LogDisposeError (this.GetType ());
        }

        public override void Dispose ()
        {
            // After Do the list is null, so animations already handed to the element are not
            // disposed here.
            if (null != m_animationList)
            {
                foreach (aaAnimation animation in m_animationList)
                {
                    if (null != animation)
                    {
                        animation.Dispose ();
                    }
                }
                m_animationList.Clear ();
                m_animationList = null;
            }

            if (null != m_localizedItems)
            {
                m_localizedItems.Dispose ();
                m_localizedItems = null;
            }

            m_graphicElement = null;
            m_selectionService = null;
            m_orignalOwningContainer = null;

            base.Dispose ();
        }

        public override bool Do (aaUndoManager pUndoManager)
        {
            if (null != m_graphicElement)
            {
                // Built before the animations are re-added, from the same element, types and
                // description.
                aaAddAnimationsCommand addCommand = 
                        new aaAddAnimationsCommand (m_graphicElement, 
                                                   m_selectionService,
                                                   m_animationTypes,
                                                   m_actionDescription);

                if ((null != m_animationList) && (0 != m_animationList.Count))
                {
                    foreach (aaAnimation animation in m_animationList)
                    {
                        m_graphicElement.Animations.Add (animation);
                    }
                    // Clearing and nulling the list passes ownership to the element, which keeps
                    // Dispose from disposing animations the element now uses.
                    m_animationList.Clear ();
                    m_animationList = null;

                    if (     (null != m_orignalOwningContainer.LocaleManager)
                        &&   (null != m_localizedItems))
                    {
                        // Uses the owning container captured at construction, not whatever
                        // container the element has now.
                        m_orignalOwningContainer.LocaleManager.MergeTranslations (m_graphicElement, m_localizedItems, m_animationTypes);
                    }
                    // Notify the parent as well
                    m_originalParentContainer.OnGraphicElementAnimationStateChanged(m_graphicElement, m_graphicElement.Animations.State);

                    // Ensure that TagSubstCommand objects are always operating on correct objects.  We do this by updating the 
                    // objects in each TagSubstCommand with the newly added objects we have just added if the newly added objects
                    // match the names of objects known to each TagSubstCommand.
                    //
                    ArrayList tagSubstCommands = pUndoManager.FindTagSubstCommandUndoRedoUnits ();
                    foreach (aaTagSubstCommand tagSubstCommand in tagSubstCommands)
                    {
                        tagSubstCommand.UpdateReplacementObjectList (m_graphicElement);
                    }
                }
           
                if (null != addCommand)
                {
                    // If the undo manager refuses the command, nothing else owns it, so it is
                    // disposed here.
                    if (false == pUndoManager.Add(addCommand))
                    {
                        addCommand.Dispose ();
                    }
                    addCommand = null;
                }
            }

            // Reports success whether or not any animations were restored.
            return true;
        }
    }
}
