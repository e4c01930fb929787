/*
 * Binds a common control's value to a reference expression in both directions, and supplies the
 * check box, edit box, combo box, list box and radio button group animations built on it. Startup
 * starts the expression, subscribes it when it has external data sources, and hooks the control's
 * ValueChanged event. Evaluate caches the expression's new value. Apply then shows that value in
 * the control while a guard flag is set, so the event this raises is not written back. A value the
 * user enters flows through OnControlValueChanged and WriteValue into the graphic element's
 * WriteData. Binary persistence writes the data type ahead of the expression, and the subclasses
 * place their XML under a node named by their animation type.
 */
using System;
using System.IO;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the animations of the common controls. It binds the control's value to a
    /// reference (m_exprValue): a new value of the reference is shown by the control, and a value
    /// the user enters in the control is written to the reference.
    /// </summary>
    internal abstract class aaCommonControlAnimation : aaAnimation
    {
        /// <summary>
        /// XML names used by the XML Save and Load below; both sides must use the same names so a
        /// saved graphic reads back.
        /// </summary>
        private const string m_xmlElement_Value = "ValueReference";
        private const string m_xmlAttribute_DataType = "DataType";

        /// <summary>
        /// The animation owns this expression: the ValueExpression setter,
        /// ClearConfigurationAndResetDefaultValues and Dispose dispose it. It is null after
        /// Dispose, which is why most members test for null.
        /// </summary>
        protected aaExpression m_exprValue;
        /// <summary>
        /// Last value Evaluate took from the expression; Apply pushes it into the control.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Apply does nothing until Evaluate has taken a value, and
        /// ClearConfigurationAndResetDefaultValues resets this flag.
        /// </summary>
        private bool m_hasValue;
        /// <summary>
        /// Set only while Apply writes into the control, so the ValueChanged event this raises is
        /// ignored instead of being written back to the reference.
        /// </summary>
        private bool m_applying;
        /// <summary>
        /// The control whose ValueChanged event is hooked; it is kept so DetachControl unhooks the
        /// same instance.
        /// </summary>
        private aaCommonControl m_boundControl;
        private aaDataSubscriptionManager m_subscriptionManager;

        protected aaCommonControlAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            m_exprValue = new aaExpression();
            m_exprValue.AllowEmpty = true;
        }

        /// <summary>The reference the control's value is bound to.</summary>
        internal aaExpression ValueExpression
        {
            get { return m_exprValue; }
            set
            {
                // Assigning the expression already held keeps it alive; any other assignment
                // disposes the old expression first.
                if (m_exprValue != null && !object.ReferenceEquals(m_exprValue, value))
                {
                    m_exprValue.Dispose();
                }
                m_exprValue = value;
            }
        }

        public override aaExpression[] Expressions
        {
            // Always a one-element array; after Dispose that element is null.
            get { return new aaExpression[] { m_exprValue }; }
        }

        public override string DescriptionText
        {
            get
            {
                string text = base.DescriptionText;
                // Text is appended only for a non-empty reference, e.g. base text + " <resource
                // text> \"Tank.Level\"."
                if (m_exprValue != null && m_exprValue.ExpressionString.Length > 0)
                {
                    text += " " + aaGraphicLibraryResource.GetString("Animation.ConfgFor") + " \"" + m_exprValue.ExpressionString + "\".";
                }
                return text;
            }
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();
            if (m_exprValue != null)
            {
                m_exprValue.Dispose();
            }
            // A fresh empty-allowed expression replaces the disposed one, and the cleared flag
            // stops Apply from showing a value of the old binding.
            m_exprValue = new aaExpression();
            m_exprValue.AllowEmpty = true;
            m_hasValue = false;
        }

        public override void Dispose()
        {
            // Detached first so later control events cannot reach a disposed animation.
            DetachControl();
            if (m_exprValue != null)
            {
                m_exprValue.Dispose();
                m_exprValue = null;
            }
            base.Dispose();
        }

        #region Runtime
        /// <summary>Subscribes the value reference and follows the control's value changes.</summary>
        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // An inactive animation, or one whose expression was disposed, neither subscribes nor
            // hooks the control.
            if (!IsActive || m_exprValue == null)
            {
                return;
            }
            m_subscriptionManager = p_aaSubscriptionManager;
            m_exprValue.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
            // Only an expression with external data sources is subscribed, and only when a manager
            // is given; this animation is passed twice to the subscription call.
            if (m_exprValue.HasExternalDataSources && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.SubscribeExpression(m_exprValue, p_aaOwningElement, this, this, p_owningObject);
            }
            // When the element is not a common control, the cast yields null and no event is
            // hooked, but Evaluate still runs.
            AttachControl(m_graphicElement as aaCommonControl);
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            // Detaching is unconditional. Unsubscribing repeats the conditions Startup used to
            // subscribe.
            DetachControl();
            if (IsActive && m_exprValue != null && m_exprValue.HasExternalDataSources && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.UnsubscribeExpression(m_exprValue, p_aaOwningElement, this);
            }
            m_subscriptionManager = null;
        }

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // Same conditions as the subscription in Startup; OnHide undoes this registration.
            if (IsActive && m_exprValue != null && m_exprValue.HasExternalDataSources && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.RegisterExpression(m_exprValue);
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (IsActive && m_exprValue != null && m_exprValue.HasExternalDataSources && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.UnregisterExpression(m_exprValue);
            }
        }

        private void AttachControl(aaCommonControl control)
        {
            // Detaching first keeps a second Startup from hooking the handler twice.
            DetachControl();
            m_boundControl = control;
            if (m_boundControl != null)
            {
                m_boundControl.ValueChanged += OnControlValueChanged;
            }
        }

        private void DetachControl()
        {
            if (m_boundControl != null)
            {
                m_boundControl.ValueChanged -= OnControlValueChanged;
                m_boundControl = null;
            }
        }

        /// <summary>The user changed the control: the value goes to the bound reference.</summary>
        private void OnControlValueChanged(object sender, EventArgs e)
        {
            // Events raised by Apply are skipped. Only a Reference expression is written, because
            // other expression types give no source to write to.
            if (m_applying || m_boundControl == null || m_exprValue == null || m_exprValue.ExpressionType != aaExpressionType.Reference)
            {
                return;
            }
            WriteValue(m_boundControl.Value);
        }

        /// <summary>Writes a value to the bound reference; false when it cannot be written.</summary>
        internal bool WriteValue(object value)
        {
            // Exactly one data source is needed; an expression with none or with several is
            // refused with false.
            if (m_exprValue == null || m_exprValue.m_dataSourceList.Count != 1)
            {
                return false;
            }
            aaDataSource source = (aaDataSource)m_exprValue.m_dataSourceList[0];
            // A negative source id, or a missing element, is also refused.
            if (source.m_dataSourceID < 0 || m_graphicElement == null)
            {
                return false;
            }
            aaData data = new aaData(value);
            // The written value is stamped with good quality and the local current time.
            aaQuality quality = new aaQuality(OpcQualityMask.QualityGood);
            DateTime time = DateTime.Now;
            try
            {
                // The write goes through the graphic element, which also receives itself as an
                // argument.
                return m_graphicElement.WriteData(source.m_dataSourceID, data, ref quality, ref time, m_graphicElement, 0, null);
            }
            catch (Exception ex)
            {
                // A failing write is logged with the source tag and turned into false, so the
                // exception does not escape into the control's event handler.
                Logger.LogError(string.Format("Error: '{0}' could not write '{1}': {2}", GetType().FullName, source.m_dataSourceTag, ex.Message));
                return false;
            }
        }

        /// <summary>Takes a new value of the bound reference.</summary>
        public override aaDataValueUpdateStatus Evaluate()
        {
            // Stays NoChange unless ShouldProcessReference accepts the expression; only then is
            // its value cached and Updated returned.
            aaDataValueUpdateStatus status = aaDataValueUpdateStatus.NoChange;
            try
            {
                if (ShouldProcessReference(m_exprValue, Type))
                {
                    m_value = m_exprValue.m_expressionValue.Value;
                    m_hasValue = true;
                    status = aaDataValueUpdateStatus.Updated;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                // On an exception the expression is put into the error state and the cached value
                // is left as it was.
                SetErrorState(m_exprValue);
            }
            finally
            {
                if (m_exprValue != null)
                {
                    // The change flag is cleared on every path, including after an exception.
                    m_exprValue.m_expressionValueChanged = false;
                }
            }
            return status;
        }

        /// <summary>Shows the bound value in the control, without writing it back.</summary>
        public override void Apply()
        {
            // Uses the graphic element rather than the bound control, so Apply works even when
            // Startup has not attached one.
            aaCommonControl control = m_graphicElement as aaCommonControl;
            if (!m_hasValue || control == null)
            {
                return;
            }
            // The flag covers the setter, and finally clears it even if the setter throws; a
            // throwing setter is only logged as a warning.
            m_applying = true;
            try
            {
                control.Value = m_value;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("'{0}' cannot show the value '{1}': {2}", control.Name, m_value, ex.Message));
            }
            finally
            {
                m_applying = false;
            }
        }
        #endregion

        #region Persistence
        // The kind of data (a list's static, array or enum items) goes first: the list
        // animations read their items by it.
        public override void Save(BinaryWriter w)
        {
            // Field order here must match binary Load: base data, then the data type as a 16-bit
            // value, then the expression. Needs a live expression, which is null after Dispose.
            base.Save(w);
            w.Write((short)m_animationDataType);
            m_exprValue.Save(w);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            // Read as Int16 to match the short written by Save.
            m_animationDataType = (aaAnimationDataType)r.ReadInt16();
            // A disposed expression is recreated, and AllowEmpty is set again after loading.
            if (m_exprValue == null)
            {
                m_exprValue = new aaExpression();
            }
            m_exprValue.Load(r, graphicVersion, compiledBinaries);
            m_exprValue.AllowEmpty = true;
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, nodeIn, eFormat);
            // Data type and reference are written only when the NonLocalizable flag bit is set;
            // otherwise only the base data goes out.
            if (doc != null && nodeIn != null && (eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                XmlAttribute dataType = doc.CreateAttribute(m_xmlAttribute_DataType);
                dataType.Value = m_animationDataType.ToString();
                // SetNamedItem replaces an existing DataType attribute, while AppendChild adds
                // another ValueReference element on each call.
                nodeIn.Attributes.SetNamedItem(dataType);
                XmlElement element = doc.CreateElement(m_xmlElement_Value);
                element.InnerText = m_exprValue.ExpressionString;
                nodeIn.AppendChild(element);
            }
        }

        /// <summary>
        /// The node of this animation, named by its type as the animation list reads it back.
        /// </summary>
        protected XmlNode OwnNode(XmlDocument doc, XmlNode nodeIn)
        {
            // For a check box, a node already named "CheckBox" is reused; otherwise a new
            // "CheckBox" element is appended under nodeIn and returned. A null document or node is
            // returned unchanged.
            string name = Type.ToString();
            if (doc == null || nodeIn == null || nodeIn.Name == name)
            {
                return nodeIn;
            }
            return nodeIn.AppendChild(doc.CreateElement(name));
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            // The attribute is optional; without it the current data type stays.
            XmlNode dataType = node != null && node.Attributes != null ? node.Attributes.GetNamedItem(m_xmlAttribute_DataType) : null;
            if (dataType != null)
            {
                // Parsing ignores case, and a name that is not an aaAnimationDataType makes
                // Enum.Parse throw ArgumentException.
                m_animationDataType = (aaAnimationDataType)Enum.Parse(typeof(aaAnimationDataType), dataType.Value, true);
            }
            // Only the first ValueReference child is read; without one the expression keeps its
            // string.
            XmlNode element = node != null ? node.SelectSingleNode(m_xmlElement_Value) : null;
            if (element != null)
            {
                m_exprValue.ExpressionString = element.InnerText;
            }
        }
        #endregion
    }

    /// <summary>Items and bound value of a combo box.</summary>
    internal class aaComboBoxAnimation : aaListAnimation
    {
        internal aaComboBoxAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            // Creates a fresh animation of the same kind for the same graphic element.
            return new aaComboBoxAnimation(m_graphicElement, false);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.ComboBox; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("ComboBoxAnimation"); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            // The base data is written under this animation's own type-named node; the list box,
            // radio button group, check box and edit box Save do the same.
            base.Save(doc, OwnNode(doc, nodeIn), eFormat);
        }
    }

    /// <summary>Items and bound value of a list box.</summary>
    internal class aaListBoxAnimation : aaListAnimation
    {
        internal aaListBoxAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaListBoxAnimation(m_graphicElement, false);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.ListBox; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("ListBoxAnimation"); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, OwnNode(doc, nodeIn), eFormat);
        }
    }

    /// <summary>Buttons and bound value of a radio button group.</summary>
    internal class aaRadioButtonGroupAnimation : aaListAnimation
    {
        internal aaRadioButtonGroupAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaRadioButtonGroupAnimation(m_graphicElement, false);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.RadioButtonGroup; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("RadioButtonGroupAnimation"); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, OwnNode(doc, nodeIn), eFormat);
        }
    }

    /// <summary>Bound value of a check box: checked is true.</summary>
    internal class aaCheckBoxAnimation : aaCommonControlAnimation
    {
        internal aaCheckBoxAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // A check box binds a discrete value.
            m_animationDataType = aaAnimationDataType.Discrete;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaCheckBoxAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.CheckBox; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("CheckBoxAnimation"); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, OwnNode(doc, nodeIn), eFormat);
        }
    }

    /// <summary>Bound value of an edit box: its text.</summary>
    internal class aaEditBoxAnimation : aaCommonControlAnimation
    {
        internal aaEditBoxAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // An edit box binds a string value.
            m_animationDataType = aaAnimationDataType.String;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaEditBoxAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.EditBox; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("EditBoxAnimation"); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, OwnNode(doc, nodeIn), eFormat);
        }
    }
}
