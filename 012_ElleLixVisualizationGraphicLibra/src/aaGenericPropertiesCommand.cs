/*
 * Restores one named property of either an embedded client control or a graphic element, and
 * queues its own reverse. For an embedded control, every property goes through GetPropertyValue
 * and SetPropertyValue except "Animation". For "Animation" the stored value is a BinaryWriter
 * whose stream holds an Int32 count followed by the saved animations. For a graphic element only
 * "Animation", "Smoothing" and "RefreshRate" are handled. Each Do captures the current value
 * before writing the stored one, then wraps the captured value in a new command of this class for
 * the undo manager, so undo and redo alternate.
 */
using System;
using System.Collections;
using System.IO;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Generic properties command for undo and redo operations
    /// </summary>
    internal class aaGenericPropertiesCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// Do tests for aaEmbeddedClientControl first and then for aaGraphicElement; an object of
        /// any other type leaves Do without effect.
        /// </summary>
        object m_element;       // graphic element or embedded object
        /// <summary>
        /// Value that Do writes back. For "Animation" it is a BinaryWriter over saved animations,
        /// for "Smoothing" a bool and for "RefreshRate" an int.
        /// </summary>
        public object m_originialValue;
        object m_propertyName;  // name of the property

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="element"></param>
        /// <param name="oldVal"></param>
        /// <param name="propertyName"></param>
        /// <param name="description"></param>
        internal aaGenericPropertiesCommand(object element, object oldVal, object propertyName,  string description): base(description)
        {
            // Construction fails only when element, old value and property name are all null.
            if (element == null && oldVal == null && propertyName == null)
            {
                throw new System.ArgumentException("all types cannot be null");
            }
            else
            {
                m_element      = element;
                m_originialValue= oldVal;
                m_propertyName = propertyName;
            }
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~aaGenericPropertiesCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            //Dispose the binary writer being used to Save Animations
            //before they were deleted 
            if ((m_element is aaGraphicElement) && (((string)m_propertyName) == "Animation"))
            {
                // The Animation snapshot is a BinaryWriter built in Do; closing the writer also
                // closes its MemoryStream.
                BinaryWriter bw = m_originialValue as BinaryWriter;
                if (bw != null)
                {
                    bw.Close();
                    bw = null;
                }
            }
            m_element = null;
            m_originialValue = null;
            m_propertyName = null;
            base.Dispose();
        }

        /// <summary>
        /// Do implementation - in case of graphic element or embedded object
        /// </summary>
        /// <param name="pUndoManager"></param>
        /// <returns></returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // The result is always true.
            bool ok = true;
            // undo preparations
            Object reundo = null;

            if (m_element != null)
            {
                // Embedded controls are tested before aaGraphicElement, so an object that is both
                // takes this branch.
                if (m_element is aaEmbeddedClientControl)
                {
                    // Without a property name or a stored value, nothing is changed and no reverse
                    // command is queued.
                    if (m_propertyName != null && m_originialValue != null)
                    {
                        // store in the undo 
                        reundo = ((aaEmbeddedClientControl)m_element).GetPropertyValue((string)m_propertyName);
                        // For "Animation", the value read just above is replaced by a stream
                        // snapshot of the animations.
                        if ((string)m_propertyName == "Animation")
                        {
                            //Need to Store the current Animations 
                            //before undoing 

                            //Prepare the animations to be stored as reundo action 
                            aaEmbeddedClientControl ece = m_element as aaEmbeddedClientControl;
                            // The snapshot layout is an Int32 count followed by the animations'
                            // own saved data. The reload below reads the count first and passes it
                            // to Load.
                            Stream ms = new MemoryStream();
                            BinaryWriter bw = new BinaryWriter(ms);

                            bw.Write(ece.Animations.Count);
                            ece.Animations.Save(bw);
                            reundo = bw;

                            //Undo by setting the animations within the element 
                            ms = (m_originialValue as BinaryWriter).BaseStream;
                            // After writing, the stored writer's stream sits at its end, so it is
                            // rewound to position 0 before the count is read back.
                            ms.Seek(0, SeekOrigin.Begin);

                            BinaryReader br = new BinaryReader((m_originialValue as BinaryWriter).BaseStream);
                            int count = br.ReadInt32();

                            // The current animations are cleared so that Load starts from an empty
                            // collection; they were already captured in the new snapshot above.
                            ece.Animations.ClearAllAnimations();
                            // Load gets the count just read and the latest graphic version,
                            // because the snapshot was written by the current Save.
                            ece.Animations.Load(br, aaGraphicVersion.LatestVersion, count, false, null);
                            //Update the TagCollectionObjectList for each TagSubstCommands 
                            ArrayList undoTSCommands = pUndoManager.FindTagSubstCommandUndoRedoUnits();
                            foreach (aaTagSubstCommand tc in undoTSCommands)
                            {
                                tc.UpdateReplacementObjectList(m_element as aaEmbeddedClientControl);
                            }

                            //In case of an embedded, also notify the parent graphic about the animation state transition
                            aaEmbeddedClientControl ecNotify = m_element as aaEmbeddedClientControl;
                            if (ecNotify != null)
                            {
								// The new animation state is reported only when the control has a
								// parent container.
								aaGraphicContainer parentGO = ecNotify.ParentContainer;
                                if (parentGO != null)
                                {
                                    parentGO.OnGraphicElementAnimationStateChanged(ecNotify, ecNotify.Animations.State);
                                }
                            }
                        }
                        else
                        {
                            ((aaEmbeddedClientControl)m_element).SetPropertyValue((string)m_propertyName, m_originialValue);
                        }

                        // undo preparations
                        if (pUndoManager != null)
                        {
                            // reundo is null when GetPropertyValue returned null for a
                            // non-animation property, and then no redo unit is queued.
                            if (reundo != null)
                            {
                                // The new command holds the value just replaced, so running it
                                // later restores that value and queues yet another command.
                                aaGenericPropertiesCommand cmd = new aaGenericPropertiesCommand(m_element, reundo, m_propertyName, m_description);

                                if (cmd != null)
                                {
                                    if (!pUndoManager.Add(cmd))
                                        cmd.Dispose();

                                    cmd = null;
                                }
                            }
                        }
                    }
                }
                else if (m_element is aaGraphicElement)
                {
                    // Only three property names are handled for graphic elements; any other name
                    // changes nothing and queues nothing.
                    if (((string)m_propertyName) == "Animation")
                    {
                        // With no stored snapshot, this branch does nothing and queues nothing.
                        if (m_originialValue != null)
                        {
                            aaGraphicElement gele = m_element as aaGraphicElement;
                            Stream ms = new MemoryStream();
                            BinaryWriter bw = new BinaryWriter(ms);

                            //First Store the Animations in the binary writer
                            //To be used for redo operation
                            bw.Write(gele.Animations.Count);
                            // The current animations are streamed before the clear below, so they
                            // remain available as the redo snapshot.
                            gele.Animations.Save(bw);
                            reundo = bw;

                            //Undo by setting the animations within the element 
                            ms = (m_originialValue as BinaryWriter).BaseStream;
                            ms.Seek(0, SeekOrigin.Begin);

                            BinaryReader br = new BinaryReader((m_originialValue as BinaryWriter).BaseStream);
                            int count = br.ReadInt32();

                            // This branch calls Clear, where the embedded-control branch calls
                            // ClearAllAnimations.
                            gele.Animations.Clear();
                            gele.Animations.Load(br, aaGraphicVersion.LatestVersion, count, false, null);

                            //Update the TagCollectionObjectList for each TagSubstCommands 
                            ArrayList undoTSCommands = pUndoManager.FindTagSubstCommandUndoRedoUnits();

                            foreach (aaTagSubstCommand tc in undoTSCommands)
                            {
                                tc.UpdateReplacementObjectList(m_element as aaGraphicElement);
                            }
                            //In case of an embedded, also notify the parent graphic about the animation state transition
                            aaGraphicElement geNotify = m_element as aaGraphicElement;
                            if (geNotify != null)
                            {
                                aaGraphicContainer parentGO = geNotify.ParentContainer;
                                if (parentGO != null)
                                {
                                    parentGO.OnGraphicElementAnimationStateChanged(geNotify, geNotify.Animations.State);
                                }
                            }
                        }
                    }
                    else if ((string)m_propertyName == "Smoothing")
                    {
                        // The element is cast to aaSymbolDisplayContainerBase here and to
                        // aaDisplayGraphicContainer for RefreshRate. The stored value is unboxed
                        // to bool or int to match.
                        reundo = (m_element as aaSymbolDisplayContainerBase).Smoothing;
                        (m_element as aaSymbolDisplayContainerBase).Smoothing = (bool)m_originialValue;
                    }
                    else if ((string)m_propertyName == "RefreshRate")
                    {
                        reundo = (m_element as aaDisplayGraphicContainer).RefreshRate;
                        (m_element as aaDisplayGraphicContainer).RefreshRate = (int)m_originialValue;
                    }

                    // undo preparations
                    if (pUndoManager != null)
                    {
                        // reundo is null here only when the name matched no handled property or no
                        // Animation snapshot was stored.
                        if (reundo != null)
                        {
                            aaGenericPropertiesCommand cmd = new aaGenericPropertiesCommand(m_element, reundo, m_propertyName, m_description);

                            if (cmd != null)
                            {
                                // A command the manager does not accept is disposed at once; for
                                // "Animation" that also closes its snapshot writer.
                                if (!pUndoManager.Add(cmd))
                                    cmd.Dispose();

                                cmd = null;
                            }
                        }
                    }

                    
                }
            }
            return ok;
        }
    } // aaGenericPropertiesCommand
}
