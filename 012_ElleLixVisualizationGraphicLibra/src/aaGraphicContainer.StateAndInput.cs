using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer
    {
        /// <summary>
        /// What pasting animations did to one target element: its animations before and the ones
        /// that were pasted onto it (kept so the paste can be undone).
        /// </summary>
        public struct PasteAnimationsResultStruct
        {
            public aaGraphicElement Element;
            public aaAnimationType AnimationsBeforePasting;
            public int NumAnimationsBeforePasting;
            public aaAnimationType AnimationsPasted;
            public int NumAnimationsPasted;
        }

        /// <summary>
        /// The container's font: its own, or the enclosing container's when it uses its parent's
        /// font. Setting it takes over the font and disposes the previous one.
        /// </summary>
        public override aaFont Font
        {
            get
            {
                if (!m_useParentFont || m_font != null && m_owningContainer == null && m_container == null)
                    return m_font;
                if (m_owningContainer != null && !ReferenceEquals(m_owningContainer, this))
                    return m_owningContainer.Font;
                if (m_container != null && !ReferenceEquals(m_container, this))
                    return m_container.Font;
                return m_font;
            }
            set
            {
                if ((object)value == (object)m_font)
                    return;
                if (m_font != null)
                    m_font.Dispose();
                m_font = value;
                if (value != null)
                    m_useParentFont = false;
            }
        }

        /// <summary>A child changed size or place: the cached child bounds are rebuilt on next use, up the chain.</summary>
        internal override void OnChildElementDimensionChanged()
        {
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
            if (m_owningContainer != null && !ReferenceEquals(m_owningContainer, this))
                m_owningContainer.OnChildElementDimensionChanged();
        }

        /// <summary>The number of direct children.</summary>
        public int Count
        {
            get { return m_graphicElementList.Count; }
        }

        /// <summary>The child at the given z-order index.</summary>
        public aaGraphicElement this[int index]
        {
            get { return (aaGraphicElement)m_graphicElementList[index]; }
        }

        /// <summary>The child with exactly this name, or null.</summary>
        public aaGraphicElement this[string name]
        {
            get { return GetElement(name, true); }
        }

        /// <summary>Whether the graphic changed since it was loaded or saved.</summary>
        public bool IsModified
        {
            get { return m_isDirty; }
            set
            {
                if (value && m_suspendMarkingDirty)
                    return;
                m_isDirty = value;
            }
        }

        /// <summary>Set when loading had to update the graphic (the loaded data was migrated).</summary>
        public bool IsModifiedDuringLoad
        {
            get { return m_isDirtyOnLoad; }
            set { m_isDirtyOnLoad = value; }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        public bool DisplayTooltip
        {
            get { return m_displayTooltip; }
            set
            {
                m_displayTooltip = value;
                SetEmbeddedSymbolDisplayTooltipSetting(value);
            }
        }

        public bool HostingPopupWindow
        {
            get { return m_hostingPopupWindow; }
            set { m_hostingPopupWindow = value; }
        }

        public bool LoadedFromGraphicPackage
        {
            get { return m_loadedFromGraphicPackage; }
            set { m_loadedFromGraphicPackage = value; }
        }

        public float ZoomScale
        {
            get { return m_zoomScale; }
            set { m_zoomScale = value > 0 ? value : 1f; }
        }

        /// <summary>The undo history; kept in design mode only.</summary>
        public aaUndoManager UndoManager
        {
            get { return m_undoManager; }
        }

        /// <summary>The data subscriptions of the running graphic: this container's, or its root's.</summary>
        internal aaDataSubscriptionManager SubscriptionManager
        {
            get
            {
                if (m_aaSubscriptionManager == null && m_container != null && !ReferenceEquals(m_container, this))
                    return m_container.SubscriptionManager;
                return m_aaSubscriptionManager;
            }
        }

        public Guid UserID
        {
            get { return m_userID; }
        }

        public string UserName
        {
            get { return m_userName; }
        }

        public int ScanPeriod
        {
            get { return m_scanPeriod; }
        }

        public int FastBlinkInterval
        {
            get { return m_FastBlinkInterval; }
            set { m_FastBlinkInterval = value; }
        }

        public int MediumBlinkInterval
        {
            get { return m_MediumBlinkInterval; }
            set { m_MediumBlinkInterval = value; }
        }

        public int SlowBlinkInterval
        {
            get { return m_SlowBlinkInterval; }
            set { m_SlowBlinkInterval = value; }
        }

        /// <summary>The compiler of the graphic's client scripts, made on first use.</summary>
        internal aaExpressionClientScriptCompiler ExpressionClientScriptCompiler
        {
            get
            {
                if (m_ExpressionClientScriptCompiler == null)
                    m_ExpressionClientScriptCompiler = new aaExpressionClientScriptCompiler();
                return m_ExpressionClientScriptCompiler;
            }
        }

        /// <summary>The locale IDs the graphic has translations for.</summary>
        public List<int> Locales
        {
            get
            {
                aaLocaleManager manager = LocaleManager;
                return manager != null && manager.Locales != null ? manager.Locales : new List<int>();
            }
        }

        /// <summary>The current locale's language name; setting it switches the locale.</summary>
        public string Locale
        {
            get { return LocaleManager == null ? string.Empty : aaLocaleManager.GetLanguageNameFromID(LocaleID) ?? string.Empty; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                    LocaleID = aaLocaleManager.GetLanguageIDFromName(value);
            }
        }

        /// <summary>The element under the mouse, or null.</summary>
        public aaGraphicElement GetHilightedGraphicElement()
        {
            return m_hilightedGraphicElement;
        }

        // A running blink animation registers with its container's blink list for its speed.
        internal aaAnimation AddFastBlinkAnimation
        {
            set { AddBlinkAnimation(ref m_fastblinkanimations, value); }
        }

        internal aaAnimation AddMediumBlinkAnimation
        {
            set { AddBlinkAnimation(ref m_mediumblinkanimations, value); }
        }

        internal aaAnimation AddSlowBlinkAnimation
        {
            set { AddBlinkAnimation(ref m_slowblinkanimations, value); }
        }

        private static void AddBlinkAnimation(ref ArrayList list, aaAnimation animation)
        {
            if (animation == null)
                return;
            if (list == null)
                list = new ArrayList();
            if (!list.Contains(animation))
                list.Add(animation);
        }

        // Each blink timer flips its phase, applies the blink animations again and repaints the
        // elements whose status blinks at that speed.
        private void FastBlinkEventHandler(object sender, EventArgs e)
        {
            m_fastBlinkSwitch = !m_fastBlinkSwitch;
            Blink(m_fastblinkanimations, m_fastBlinkGraphicsList);
        }

        private void MediumBlinkEventHandler(object sender, EventArgs e)
        {
            m_mediumBlinkSwitch = !m_mediumBlinkSwitch;
            Blink(m_mediumblinkanimations, m_mediumBlinkGraphicsList);
        }

        private void SlowBlinkEventHandler(object sender, EventArgs e)
        {
            m_slowBlinkSwitch = !m_slowBlinkSwitch;
            Blink(m_slowblinkanimations, m_slowBlinkGraphicsList);
        }

        private static void Blink(ArrayList animations, List<aaGraphicElement> elements)
        {
            if (animations != null)
            {
                foreach (aaAnimation animation in animations.ToArray())
                {
                    if (animation != null && animation.IsActive)
                        animation.Apply();
                }
            }
            if (elements != null)
            {
                foreach (aaGraphicElement element in elements.ToArray())
                    element.Invalidate();
            }
        }

        /// <summary>Runs the queued I/O functions, oldest first.</summary>
        private void IOFunctionTimerHandler(object sender, EventArgs e)
        {
            if (m_IOFunctionToProcess == null)
                return;
            while (m_IOFunctionToProcess.Count > 0)
            {
                Delegate function = m_IOFunctionToProcess.Dequeue() as Delegate;
                if (function != null)
                    function.DynamicInvoke();
            }
        }

        /// <summary>Registers an element to be triggered by a shortcut key.</summary>
        internal void ContainerAddShortcut(Keys shortcut, aaGraphicElement element)
        {
            if (element == null)
                return;
            if (m_shortcutTable == null)
                m_shortcutTable = new SortedList();
            ArrayList list = m_shortcutTable[shortcut] as ArrayList;
            if (list == null)
            {
                list = new ArrayList();
                m_shortcutTable[shortcut] = list;
            }
            if (!list.Contains(element))
                list.Add(element);
        }

        internal void ContainerRemoveShortcut(Keys shortcut, aaGraphicElement element)
        {
            if (m_shortcutTable == null)
                return;
            ArrayList list = m_shortcutTable[shortcut] as ArrayList;
            if (list == null)
                return;
            list.Remove(element);
            if (list.Count == 0)
                m_shortcutTable.Remove(shortcut);
        }

        /// <summary>
        /// A key pressed in the window: the elements registered for it as a shortcut get it as a
        /// key press (down and up). True when one of them handled it.
        /// </summary>
        public bool ContainerProcessCmdKey(Keys keyData)
        {
            if (m_shortcutTable == null)
                return false;
            ArrayList list = m_shortcutTable[keyData] as ArrayList;
            if (list == null)
                return false;
            bool handled = false;
            foreach (aaGraphicElement element in list.ToArray())
            {
                if (element == null || !element.ShouldProcessShortcut())
                    continue;
                KeyEventArgs args = new KeyEventArgs(keyData);
                handled |= element.OnKeyDown(null, args);
                handled |= element.OnKeyUp(null, new KeyEventArgs(keyData));
            }
            return handled;
        }

        /// <summary>Passes a key to the element under the mouse; true when it handled it.</summary>
        public bool ContainerOnKeyDown(Form parentForm, KeyEventArgs e)
        {
            return m_hilightedGraphicElement != null && m_hilightedGraphicElement.OnKeyDown(parentForm, e);
        }

        public bool ContainerOnKeyUp(Form parentForm, KeyEventArgs e)
        {
            return m_hilightedGraphicElement != null && m_hilightedGraphicElement.OnKeyUp(parentForm, e);
        }

        /// <summary>Holds back repaints (nesting count) until the matching ResumeInvalidate.</summary>
        public void SuspendInvalidate()
        {
            m_suspendInvalidate++;
            IsInvalidateSuspended = true;
        }

        /// <summary>The last resume repaints the whole graphic, since changes were not drawn meanwhile.</summary>
        public void ResumeInvalidate()
        {
            if (--m_suspendInvalidate > 0)
                return;
            m_suspendInvalidate = 0;
            IsInvalidateSuspended = false;
            aaRectangleStruct all = BoundingRect;
            InvalidateRect(ref all);
        }

        /// <summary>Asks the host to repaint an area of the graphic (in graphic coordinates).</summary>
        internal void InvalidateRect(ref aaRectangleStruct rect)
        {
            if (IsInvalidateSuspended)
                return;
            if (m_container != null && !ReferenceEquals(m_container, this))
            {
                m_container.InvalidateRect(ref rect);
                return;
            }
            if (m_runtimeContainerHost != null)
            {
                m_runtimeContainerHost.InvalidateRect(ref rect);
                return;
            }
            if (Host != null && Host.IsHandleCreated)
            {
                float zoom = m_zoomScale > 0 ? m_zoomScale : 1f;
                Rectangle area = Rectangle.FromLTRB(aaMath.Round((float)Math.Floor(rect.X * zoom)) - 1, aaMath.Round((float)Math.Floor(rect.Y * zoom)) - 1,
                    aaMath.Round((float)Math.Ceiling((rect.X + rect.Width) * zoom)) + 2, aaMath.Round((float)Math.Ceiling((rect.Y + rect.Height) * zoom)) + 2);
                Host.Invalidate(area);
            }
        }

        /// <summary>Holds back the layout of docked children until ResumeLayout.</summary>
        public void SuspendLayout()
        {
            m_layoutSuspended = true;
        }

        public void ResumeLayout(bool performLayout)
        {
            m_layoutSuspended = false;
            if (performLayout)
                aaLayoutEngine.LayoutDockedControls(this);
        }

        internal bool IsLayoutSuspended
        {
            get { return m_layoutSuspended; }
        }

        /// <summary>Nesting count: child size changes are not processed until the matching resume.</summary>
        internal void SuspendChildDimentionChangeEvent()
        {
            m_suspendChildDimensionChangeEventCount++;
            m_suspendChildDimensionChangeEvent = true;
        }

        internal void ResumeChildDimentionChangeEvent()
        {
            if (--m_suspendChildDimensionChangeEventCount > 0)
                return;
            m_suspendChildDimensionChangeEventCount = 0;
            m_suspendChildDimensionChangeEvent = false;
        }

        /// <summary>An embedded symbol among the children changed size; the container's bounds follow.</summary>
        internal virtual void OnChildEmbeddedSymbolSizeChanged()
        {
            OnChildElementDimensionChanged();
        }

        /// <summary>The controls of the embedded client controls, in the order they were added.</summary>
        internal List<Control> ControlList
        {
            get
            {
                if (m_controlList == null)
                    m_controlList = new List<Control>();
                return m_controlList;
            }
        }

        /// <summary>The locale the graphic was made in.</summary>
        public int PrimaryLocaleID
        {
            get
            {
                aaLocaleManager manager = LocaleManager;
                return manager != null ? manager.PrimaryLCID : LocaleID;
            }
        }

        /// <summary>Evaluates and applies again the graphic attributes queued for a restart when the graphic shows.</summary>
        internal void RestartGraphicAttributes()
        {
            if (m_dctRestartGraphicAttributes == null || m_dctRestartGraphicAttributes.Count == 0)
                return;
            List<aaGraphicAttribute> attributes = new List<aaGraphicAttribute>(m_dctRestartGraphicAttributes.Keys);
            m_dctRestartGraphicAttributes.Clear();
            foreach (aaGraphicAttribute attribute in attributes)
            {
                attribute.Evaluate();
                attribute.Apply();
            }
        }

        /// <summary>The refresh timer's tick: repaints the whole graphic in the host window.</summary>
        protected void InvalidateHostWindow(object sender, EventArgs e)
        {
            aaRectangleStruct all = BoundingRect;
            InvalidateRect(ref all);
        }

        /// <summary>Adds the embedded symbols of this graphic (in groups too, not inside other symbols) to the list.</summary>
        internal void GetEmbeddedVisualElements(ArrayList list)
        {
            foreach (aaGraphicElement element in m_graphicElementList)
            {
                if (element is aaEmbeddedSymbol)
                    list.Add(element);
                else if (element is aaGraphicContainer)
                    ((aaGraphicContainer)element).GetEmbeddedVisualElements(list);
            }
        }

        /// <summary>The graphic's description, kept with it.</summary>
        public string Description
        {
            get { return m_strDescription ?? string.Empty; }
            set
            {
                if (DesignMode == aaDesignMode.Design)
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.Description, value, m_strDescription);
                m_strDescription = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Shows the graphic in the given locale when it has translations for it; false when it
        /// has none, so the caller can switch the embedded symbols itself.
        /// </summary>
        public bool SetLocale(int localeID)
        {
            aaLocaleManager manager = LocaleManager;
            if (manager == null || !manager.LocaleExists(localeID))
                return false;
            manager.CurrentLCID = localeID;
            manager.TranslationsToElements(localeID);
            SwitchEmbeddedSymbolLocale(localeID);
            Invalidate();
            return true;
        }

        // The element last pressed with the mouse; it gets the button release.
        private aaGraphicElement m_mouseDownElement;

        /// <summary>
        /// The mouse moved over the graphic (window coordinates): the element under it becomes the
        /// highlighted one (leave and hover are reported on a change) and gets the move. Returns
        /// the tooltip text at that point.
        /// </summary>
        public string ContainerOnMouseMove(Form parentForm, MouseEventArgs e)
        {
            aaGraphicElement element = FindObjectAtPoint(e.X, e.Y, true);
            if (!ReferenceEquals(element, m_hilightedGraphicElement))
            {
                if (m_hilightedGraphicElement != null)
                    m_hilightedGraphicElement.OnMouseLeave(parentForm, e);
                m_hilightedGraphicElement = element;
                if (element != null)
                    element.OnMouseHover(parentForm, e);
            }
            if (element != null)
                element.OnMouseMove(parentForm, e);
            return GetTooltipText(parentForm, e);
        }

        public void ContainerOnMouseDown(Form parentForm, MouseEventArgs e)
        {
            m_mouseDownElement = FindObjectAtPoint(e.X, e.Y, true);
            if (m_mouseDownElement != null)
                m_mouseDownElement.OnMouseDown(parentForm, e);
        }

        public void ContainerOnMouseUp(Form parentForm, MouseEventArgs e)
        {
            aaGraphicElement element = m_mouseDownElement ?? FindObjectAtPoint(e.X, e.Y, true);
            m_mouseDownElement = null;
            if (element != null)
                element.OnMouseUp(parentForm, e);
        }

        /// <summary>A double click goes to the element under the mouse.</summary>
        public void ContainerOnDoubleClick(Form parentForm, EventArgs e)
        {
            if (m_hilightedGraphicElement != null)
                m_hilightedGraphicElement.OnDoubleClick(parentForm, e);
        }

        /// <summary>
        /// Points the tag references of the graphic's symbols at other data: references through
        /// the access name BaseAccessName go through NewAccessName, and MatchString in a reference
        /// becomes SubstituteString. Mode 0 puts the original references back.
        /// </summary>
        public bool IOSetRemoteReferences(string BaseAccessName, string NewAccessName, string MatchString, string SubstituteString, int Mode)
        {
            List<string> from = new List<string>(), to = new List<string>();
            if (!string.IsNullOrEmpty(BaseAccessName) && !string.IsNullOrEmpty(NewAccessName))
            {
                from.Add(BaseAccessName + ":");
                to.Add(NewAccessName + ":");
            }
            if (!string.IsNullOrEmpty(MatchString))
            {
                from.Add(MatchString);
                to.Add(SubstituteString ?? string.Empty);
            }
            if (from.Count == 0 || m_embeddedSymbolList.Count == 0)
                return false;
            if (Mode == 0)
            {
                List<string> swap = from;
                from = to;
                to = swap;
            }
            bool committed;
            string error;
            int result = SubstituteReferenceStrings(m_embeddedSymbolList.ToArray(), from.ToArray(), to.ToArray(), out committed, out error);
            if (result != (int)aaGraphicErrorCode.eJupiterGraphicNoError)
                ElleLix.Diagnostics.Logger.LogWarning(GetType().FullName + ": IOSetRemoteReferences failed: " + error);
            return result == (int)aaGraphicErrorCode.eJupiterGraphicNoError;
        }
    }
}
