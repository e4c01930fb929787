/*
 * Builds the tooltip text for a graphic element from the error status of each of its animations,
 * and toggles its blink and visibility animations on and off. It keeps a de-duplicated list of
 * status objects and clears a transitory error state when a timer fires. It caches the property
 * descriptors and graphic attribute properties that a property grid reads, and drops those caches
 * so they are rebuilt on the next read. It sets graphic attribute values through a copied
 * attribute manager, recording an undo command first. Most ICustomTypeDescriptor members are
 * answered by the default TypeDescriptor; GetProperties serves a cached collection.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel.Design;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// 
    /// The base class for ElleLix symbols. 
    /// 
    public abstract partial class aaGraphicElement : ICloneable, IDisposable,
                                                ICustomTypeDescriptor, IScriptable2, IScriptable, IArrangedElement
    {
        /// 
        /// Constructs a ToolTip string for this aaGraphicElement.
        /// 
        /// Mouse Event Arguments with X - Y screen coordinates. 
        /// 
        /// string.Empty if the OwningContainer's DisplayToolTip is set to false otherwise
        /// creates a formatted string containing the ToolTip for the element.
        /// 
        protected String GetTooltipText_Internal(MouseEventArgs mouseEventArgs)
        {
            // The tooltip is built up by appending to this string; each appended line after the
            // first starts with "\n".
            String retVal = String.Empty;

            // When the owning container has tooltips turned off, nothing is built and the caller
            // gets an empty string.
            if (!m_owningContainer.DisplayTooltip)
            {
                return String.Empty;
            }

            if (m_animations != null)
            {
                int iCount = m_animations.Count;

                // A graphic element may support one or more animations.
                // For each of those animation construct error status.
                // Error status contains information like animation type
                // shortcut key, analog input connection, data type, quality
                // and value.
                foreach (aaAnimation curAnimation in m_animations.ValueArray)
                {
                    if (curAnimation != null)
                    {
                        // A fresh status object is built for each animation and disposed once its
                        // descriptors have been read, so no status data carries over from one
                        // animation to the next.
                        aaErrorStatus animError = new aaErrorStatus(true);
                        //Get the list of all errors for this animation.
                        curAnimation.GetStatus(ref animError, false);

                        if (animError.m_statusList != null)
                        {
                            int i, iTotal;
                            // The index i matters as well as the item: the first descriptor of
                            // each animation adds a header, and later descriptors are separated by
                            // a newline.
                            for (i = 0, iTotal = animError.m_statusList.Count; i < iTotal;
                                                                                    i++)
                            {
                                // Descriptors that are not aaErrorDescriptor come back as null
                                // from the as-cast.
                                aaErrorDescriptor aaEr =
                                      animError.m_statusList[i] as aaErrorDescriptor;

                                // Represent two kinds of infos.
                                // 1. Animation infos 2. Feedback/RefTag Mapping errors.
                                if (aaEr != null)
                                {
                                    // ErrorDescriptors for Animations.

                                    if (i > 0)
                                    {
                                        retVal += "\n";
                                    }
                                    // The header is written once per animation: graphic name,
                                    // Enabled state, the automation object name when there is one,
                                    // then a blank line before the per-descriptor details.
                                    if (i == 0)
                                    {
                                        // m_sharedAmbientData holds the label prefixes; without it
                                        // each line falls back to an empty prefix and only the
                                        // bare value is shown.
                                        if (m_sharedAmbientData != null)
                                        {
                                            retVal += String.Format("{0}{1}", m_sharedAmbientData.ToolTipTextGraphicMsg,
                                                                                        aaEr.GraphicName);

                                            retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextEnabledMsg,
                                                                                            this.Enabled.ToString());
                                        }
                                        else
                                        {
                                            retVal += String.Format("{0}{1}", String.Empty,
                                                                                        aaEr.GraphicName);
                                            retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                              this.Enabled.ToString());
                                        }


                                        // The object line appears only when the descriptor's
                                        // owning object name is non-empty.
                                        if (aaEr.m_owningObjectName.Length > 0)
                                        {
                                            if (m_sharedAmbientData != null)
                                            {
                                                retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextObjectMsg,
                                                                                            aaEr.AutomationObjectName);
                                            }
                                            else
                                            {
                                                retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                            aaEr.AutomationObjectName);
                                            }
                                        }
                                        //Suffix with a new empty line.
                                        retVal += "\n";
                                    }

                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextAnimationTypeMsg,
                                                                                        aaEr.AnimationType);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                        aaEr.AnimationType);
                                    }

                                    // Animations that do not support keyboard events always report
                                    // Keys.None here, whatever shortcut they hold.
                                    Keys key = Keys.None;
                                    if (curAnimation.SupportsKeyboardEvents)
                                    {
                                        key = curAnimation.ShortcutKey;
                                    }
                                    // The original value is kept so that a real shortcut can be
                                    // shown together with its modifiers.
                                    Keys oriKeyValue = key;
                                    // Removing Control, Alt and Shift shows whether a real key is
                                    // left. For example, Control alone becomes None and is shown
                                    // as "None", while Control|F5 leaves F5 and the original value
                                    // is shown, which the Keys flags enum formats as "F5,
                                    // Control".
                                    key &= ~Keys.Control;
                                    key &= ~Keys.Alt;
                                    key &= ~Keys.Shift;
                                    if (key == Keys.None)
                                    {
                                        if (m_sharedAmbientData != null)
                                        {
                                            retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextShortcutKeyMsg,
                                                                                         key.ToString());
                                        }
                                        else
                                        {
                                            retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                         key.ToString());
                                        }
                                    }
                                    else
                                    {
                                        if (m_sharedAmbientData != null)
                                        {
                                            retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextShortcutKeyMsg,
                                                                                         oriKeyValue.ToString());
                                        }
                                        else
                                        {
                                            retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                         oriKeyValue.ToString());
                                        }
                                    }
                                }
                                else if (aaEr.m_dataSourceMxValueStatus.IsFlagged() ||
                                    (curAnimation.Type == aaAnimationType.UserInput &&
                                    m_writePendingValue != string.Empty))
                                {
                                    // ErrorDescriptors for Feedback/RefTag Mapping errors.

                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextAttributeTagMsg,
                                                                                        aaEr.AttributeTag);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                        aaEr.AttributeTag);
                                    }

                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextValueMsg,
                                                                                         aaEr.ReferenceMxValue);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                         aaEr.ReferenceMxValue);
                                    }

                                    // We want an input user animation to display its current Write Pending value if any exist
                                    if (curAnimation.Type == aaAnimationType.UserInput &&
                                        m_writePendingValue != String.Empty)
                                    {
                                        if (m_sharedAmbientData != null)
                                        {
                                            retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextWritePendingValueMsg,
                                                                                        m_writePendingValue);
                                        }
                                        else
                                        {
                                            retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                        m_writePendingValue);
                                        }
                                    }

                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextQualityMsg,
                                                                                         aaEr.Quality);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                         aaEr.Quality);
                                    }

                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextStatusMsg,
                                                                                         aaEr.Status);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                         aaEr.Status);
                                    }

                                }
                                else
                                {
                                    if (m_sharedAmbientData != null)
                                    {
                                        retVal += String.Format("\n{0}{1}", m_sharedAmbientData.ToolTipTextAttributeTagMsg,
                                                                                        aaEr.AttributeTag);
                                    }
                                    else
                                    {
                                        retVal += String.Format("\n{0}{1}", String.Empty,
                                                                                        aaEr.AttributeTag);
                                    }
                                }
                                aaEr = null;
                            }
                        }

                        animError.Dispose();
                        animError = null;
                    }
                }
            }
            // An element with no animations, or whose animations report no descriptors, yields an
            // empty string.
            return retVal;
        }
    
        /// <summary>
        /// Empty virtual hook; derived elements override it to react to a runtime button state.
        /// </summary>
        public virtual void RuntimeButtonState(aaState BtnState)
        {
        }


        /// <summary>
        /// The list is created on first use; null entries and entries the list already contains by
        /// Equals are ignored, so each status appears at most once.
        /// </summary>
        protected internal void AddStatus(aaStatus ge)
        {
            if (m_aaStatusList == null)
            {
                m_aaStatusList = new ArrayList();
            }

            if ((m_aaStatusList != null) && (ge != null)
                && (!m_aaStatusList.Contains(ge)))
            {
                m_aaStatusList.Add(ge);
            }
        }

        /// <summary>
        /// Does nothing when the list was never created, the argument is null, or the status is not
        /// in the list.
        /// </summary>
        protected internal void RemoveStatus(aaStatus ge)
        {
            if ((m_aaStatusList != null) && (ge != null)
                && m_aaStatusList.Contains(ge))
            {
                m_aaStatusList.Remove(ge);
            }
        }

        /// <summary>
        /// Empty virtual hook that derived elements can override to respond to a change in their
        /// container's state.
        /// </summary>
        protected internal virtual void OnContainerStateChanged()
        {
        }

        /// <summary>
        /// In the base class only blink and visibility animations are switched on; derived elements
        /// can override to enable more.
        /// </summary>
        internal virtual void EnableAnimations()
        {
            enableBlinkAndVisibleAnimations();
        }

        /// <summary>
        /// Mirror of EnableAnimations: the base class switches off only blink and visibility
        /// animations.
        /// </summary>
        internal virtual void DisableAnimations()
        {
            disableBlinkAndVisibleAnimations();
        }

        /// <summary>
        /// Only the Blink and Visibility entries are touched. An entry whose object is not the
        /// expected animation class fails the as-cast and is left alone.
        /// </summary>
        protected void enableBlinkAndVisibleAnimations()
        {
            if (m_animations != null)
            {
                if (m_animations.ContainsKey(aaAnimationType.Blink))
                {
                    aaBlinkAnimation blinkAni =
                                m_animations[aaAnimationType.Blink] as aaBlinkAnimation;
                    if (blinkAni != null)
                    {
                        blinkAni.DisableAnimation = false;
                    }
                }

                if (m_animations.ContainsKey(aaAnimationType.Visibility))
                {
                    aaVisibilityAnimation visibleAni =
                             m_animations[aaAnimationType.Visibility] as
                                                                aaVisibilityAnimation;
                    if (visibleAni != null)
                    {
                        visibleAni.DisableAnimation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as enableBlinkAndVisibleAnimations, setting DisableAnimation to true instead
        /// of false.
        /// </summary>
        protected void disableBlinkAndVisibleAnimations()
        {
            if (m_animations != null)
            {
                if (m_animations.ContainsKey(aaAnimationType.Blink))
                {
                    aaBlinkAnimation blinkAni =
                                m_animations[aaAnimationType.Blink] as aaBlinkAnimation;
                    if (blinkAni != null)
                    {
                        blinkAni.DisableAnimation = true;
                    }
                }

                if (m_animations.ContainsKey(aaAnimationType.Visibility))
                {
                    aaVisibilityAnimation visibleAni =
                             m_animations[aaAnimationType.Visibility] as
                                                                aaVisibilityAnimation;
                    if (visibleAni != null)
                    {
                        visibleAni.DisableAnimation = true;
                    }
                }
            }
        }

        /// <summary>
        /// The timer is stopped first so the tick acts only once. The transitory error state is
        /// then reset, the status is marked dirty so it is recomputed, and Invalidate asks for a
        /// repaint that shows the cleared state.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (m_showTransStateTimer != null)
            {
                m_showTransStateTimer.Stop();
            }

            m_transErrorState = aaTransitoryErrorState.None;
            m_statusDirty = true;

            Invalidate();
        }

        /// 
        /// Clear propertyDescriptor Cache.
        /// Updates PropertyGrid 1st time when asked of properties by forcing 
        /// a cache refresh.
        /// 
        public virtual void ClearPropertyDescriptorsCache()
        {
            // Setting the cache to null, not just emptying it, is what makes the next
            // GetProperties call rebuild it through GetCurrentProperties.
            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }
        }

        /// <summary>
        /// Drops the descriptor cache and then refreshes the grid, so the grid asks for properties
        /// again and gets a rebuilt collection.
        /// </summary>
        public void UpdateProperties()
        {
            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }
            // An element with no parent container that is itself a container uses its own property
            // grid.
            aaGraphicContainer container = this.ParentContainer;
            if (container == null && this is aaGraphicContainer)
            {
                container = this as aaGraphicContainer;
            }
            PropertyGrid propertyGrid = null;
            if (container != null)
            {
                propertyGrid = container.ContainerPropertyGrid;
            }
            // Without a container or a grid there is nothing to refresh; the cache is still
            // cleared.
            if (propertyGrid != null)
            {
                propertyGrid.Refresh();
            }
           
        }

        /// <summary>
        /// Unlike UpdateProperties, the descriptor cache is kept, so the grid only re-reads values
        /// from the same set of properties.
        /// </summary>
        internal void RefreshPropertyGrid()
        {
            aaGraphicContainer container = this.ParentContainer;
            if (container == null && this is aaGraphicContainer)
            {
                container = this as aaGraphicContainer;
            }
            PropertyGrid propertyGrid = null;
            if (container != null)
            {
                propertyGrid = container.ContainerPropertyGrid;
            }
            if (propertyGrid != null)
            {
                propertyGrid.Refresh();
            }
        }

        /// <summary>
        /// Only raises the flag that asks for the attribute list to be rebuilt; the attribute list
        /// itself is not cleared here, only the descriptor cache is.
        /// </summary>
        internal virtual void UpdateGraphicAttributeProperties()
        {
            m_updateGraphicAttributeList = true;

            //Clear Base PropertyDescriptor List cache.
            //This will auto refresh when property grid
            //interface accesses m_propertyDescriptors
            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }

        }

        /// <summary>
        /// Clears both caches so that the attribute properties and the descriptors built from them
        /// are created again on the next read.
        /// </summary>
        public virtual void ClearGraphicAttributePropertiesCache()
        {
            if (m_graphicAttributePropertiesList != null)
            {
                m_graphicAttributePropertiesList.Clear();
                m_graphicAttributePropertiesList = null;
            }
            //Clear Base PropertyDescriptor List cache.
            //This will auto refresh when property grid
            //interface accesses m_propertyDescriptors
            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }
        }

        /// <summary>
        /// The list is reused when it exists, otherwise created. With no attribute manager it stays
        /// empty.
        /// </summary>
        protected virtual void CacheGraphicAttributePropertiesIntoMember()
        {
            if (m_graphicAttributePropertiesList != null)
            {
                m_graphicAttributePropertiesList.Clear();
            }
            else if (m_graphicAttributePropertiesList == null)
            {
                m_graphicAttributePropertiesList =
                                new List<aaGraphicAttributeCustomProperty>();
            }

            if (m_graphicAttributeManager != null)
            {
                aaGraphicAttributeArray allAttrs =
                                    m_graphicAttributeManager.GetAllAttributes();

                if (allAttrs != null)
                {
                    for (int i = 0; i < allAttrs.Count; i++)
                    {
                        aaGraphicAttribute graphicAttr =
                                                            allAttrs[i];
                        // One custom property is made per attribute, named by its scoped
                        // hierarchical name relative to the manager's parent element and flagged
                        // with whether that attribute is overridden.
                        aaGraphicAttributeCustomProperty gacp =
                                                            new aaGraphicAttributeCustomProperty(
                                                            graphicAttr,
                                                            graphicAttr.ScopedHierarchicalName(
                                                            m_graphicAttributeManager.m_parentElement),
                                                            true, m_graphicAttributeManager.IsOverridden(graphicAttr));

                        m_graphicAttributePropertiesList.Add(gacp);
                    }

                    // The array from GetAllAttributes is disposed once its entries have been
                    // wrapped.
                    allAttrs.Dispose();
                    allAttrs = null;
                }
            }
        }

        /// <summary>
        /// Sets one named graphic attribute value as an undoable edit.
        /// </summary>
        internal virtual void SetGraphicAttributeValue(string name, object objValue)
        {
            String description = String.Format(aaGraphicLibraryResource.GetString("GraphicAttributeUndoString"), name);

            // The undo command is made before any change, so it holds the state to return to.
            aaGraphicAttributeCommand undoCmd = new aaGraphicAttributeCommand(this, description);

            aaGraphicContainer parentContainer = this.ParentContainer;

            if(parentContainer == null && this is aaGraphicContainer)
            {
                parentContainer = this as aaGraphicContainer;
            }
            if(parentContainer != null)
            {
                // When the undo manager refuses the command, no one owns it, so it is disposed
                // here.
                if(!parentContainer.UndoManager.Add(undoCmd))
                {
                    undoCmd.Dispose();
                }
                undoCmd = null;
            }

            // The edit is made on a copy of the manager, and the copy is then assigned through the
            // property setter. objValue must be a string or null, or the cast below throws
            // InvalidCastException.
            aaGraphicAttributeManager mgr = (aaGraphicAttributeManager)this.GraphicAttributeMgr.Clone();

            if (mgr != null)
            {
                aaGraphicAttribute gAttr = mgr.Get(name);
                if (gAttr != null)
                {
                    gAttr.Value = (String)objValue;
                }

                // The flag is cleared around the assignment and set back afterwards; it is read as
                // m_processCustomPropertiesOnPropertySet while the setter runs.
                m_processCustomPropertiesOnPropertySet = false;
                this.GraphicAttributeMgr = (aaGraphicAttributeManager)mgr.Clone();
                m_processCustomPropertiesOnPropertySet = true;

                // The working copy is disposed because the property was given a copy of it.
                mgr.Dispose();
                mgr = null;
            }
            // The container is marked modified, with or without an attribute matching name.
            if (parentContainer != null)
            {
                parentContainer.IsModified = true;
            }
        }

        /// <summary>
        /// Returns null when there is no attribute manager or no attribute of that name.
        /// </summary>
        internal virtual object GetGraphicAttributeValue(string name)
        {
            object objValue = null;

            if (m_graphicAttributeManager != null)
            {
                aaGraphicAttribute gAttr = this.m_graphicAttributeManager.Get(name);

                if (gAttr != null)
                {
                    objValue = gAttr.Value;
                }
            }

            return objValue;
        }

        /// <summary>
        /// Finds the outermost embedded symbol among the element's owning containers, or null if
        /// there is none.
        /// </summary>
        protected internal aaGraphicContainer GetTopMostParentEmbbededSymbol()
        {
            if (m_owningContainer != null)
            {
                aaGraphicContainer g = m_owningContainer;

                // Containers are pushed from the nearest up to the root, so popping visits them
                // from the root down. For example, owner A inside B inside C pushes A, B, C and
                // pops C, B, A; if A and B are both embedded symbols, B is returned.
                Stack s = new Stack();

                while (g != null)
                {
                    s.Push(g);

                    g = g.OwningContainer;
                }

                while (s.Count > 0)
                {
                    g = s.Pop() as aaGraphicContainer;

                    if (g != null)
                    {
                        if (g is aaEmbeddedSymbol)
                        {
                            return g;
                        }
                    }
                }
            }
            return null;
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Each ICustomTypeDescriptor member below passes true for noCustomTypeDesc, so
        /// TypeDescriptor uses the default type information and does not call back into this
        /// element.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(System.Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// 
        /// Override of the GetProperties method of the ICustomTypeDescriptor
        /// interface. Can be used to conditionally return invalid properties,
        /// etc.
        /// 
        /// The attributes.
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The collection is built only on the first call after the cache is cleared. Later
            // calls return the cached collection whatever attributes filter they pass.
            if (m_propertyDescriptors == null)
            {
                m_propertyDescriptors = GetCurrentProperties(attributes);
            }

            return m_propertyDescriptors;
        }
        #endregion ICustomTypeDescriptor Members
    }
}
