/*
 * Animations driven by one expression (blink, tooltip, push button, data binding) share a base
 * that compiles, evaluates and serializes that expression, and a separate status animation polls
 * other elements on a timer. Evaluate checks the expression's data sources and keeps a clone of
 * its value in m_value with m_qualityOk, and each subclass's Apply or mouse handler works from
 * what the last Evaluate stored. Every Save writes the base's fields first and then the subclass's
 * own, and each Load must read them back in that same order. The blink animation also reads the
 * blink switches of the element's container, so it changes only as those switches change between
 * calls to Apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the animations driven by one expression: it is compiled, subscribed and saved by
    /// the base, and its last usable value is kept for Apply.
    /// </summary>
    internal abstract class aaSingleExpressionAnimation : aaAnimation
    {
        /// <summary>
        /// Owned by this animation: it is disposed when a different expression is assigned and on
        /// Dispose.
        /// </summary>
        protected aaExpression m_expression;
        /// <summary>
        /// Last usable value; a later Evaluate with bad quality does not clear it, so subclasses
        /// check m_qualityOk before using it.
        /// </summary>
        protected aaData m_value;
        protected bool m_qualityOk;
        /// <summary>
        /// XML element name that NodeFor looks for or creates.
        /// </summary>
        private readonly string m_nodeName;
        /// <summary>
        /// Resource id that DisplayName passes to aaGraphicLibraryResource.
        /// </summary>
        private readonly string m_displayNameId;

        protected aaSingleExpressionAnimation(aaGraphicElement graphicElement, string nodeName, string displayNameId)
            : base(graphicElement)
        {
            m_nodeName = nodeName;
            m_displayNameId = displayNameId;
            m_expression = new aaExpression();
            m_expression.ExpectedExpressionOrReference = true;
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString(m_displayNameId); }
        }

        public aaExpression Expression
        {
            get { return m_expression; }
            set
            {
                // Assigning the same instance again keeps it alive; only a replaced expression is
                // disposed.
                if (m_expression != null && !object.ReferenceEquals(m_expression, value))
                {
                    m_expression.Dispose();
                }
                m_expression = value;
            }
        }

        public override aaExpression[] Expressions
        {
            // A new one-element array on each read.
            get { return new aaExpression[] { m_expression }; }
        }

        public override void SetupTestCode(string p_tagString)
        {
            base.SetupTestCode(p_tagString);
            m_expression.ExpressionString = p_tagString;
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();
            m_expression.ExpressionString = string.Empty;
            // Clearing the value leaves Apply and the push-button arithmetic with nothing to read
            // until the next good Evaluate.
            m_value = null;
        }

        public override void Dispose()
        {
            if (m_expression != null)
            {
                m_expression.Dispose();
                // Set to null so a second Dispose skips the expression and a later Evaluate
                // reports status only.
                m_expression = null;
            }
            base.Dispose();
        }

        public override aaDataValueUpdateStatus Evaluate()
        {
            // The value is usable only when the expression exists, its data sources validate for
            // this animation's type, and it holds a non-empty value.
            m_qualityOk = m_expression != null && m_expression.ValidateDataSources(Type, false) && m_expression.m_expressionValue != null && !m_expression.m_expressionValue.IsEmpty;
            if (!m_qualityOk)
            {
                // A status-only result leaves m_value as it was, so subclasses that act only on
                // Updated keep their previous state.
                return aaDataValueUpdateStatus.UpdatedStatus;
            }
            m_value = m_expression.m_expressionValue.Clone();
            return aaDataValueUpdateStatus.Updated;
        }

        /// <summary>The value as true or false; false when it cannot be read so.</summary>
        protected bool BoolValue
        {
            get
            {
                try
                {
                    // A null value reads as false; a conversion that fails with either exception
                    // below reads as false too, and any other exception propagates.
                    return m_value != null && m_value.Boolean;
                }
                catch (InvalidCastException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        public override void Save(BinaryWriter w)
        {
            // The expression follows the base fields; Load reads them in this same order.
            base.Save(w);
            m_expression.Save(w);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_expression.Load(r, graphicVersion, compiledBinaries);
        }

        protected XmlElement NodeFor(XmlDocument doc, XmlNode nodeIn)
        {
            // Reuses nodeIn when it already has this animation's element name, otherwise appends a
            // new child with that name under it and returns the child.
            return (XmlElement)(nodeIn.Name == m_nodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(m_nodeName)));
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlElement node = NodeFor(doc, nodeIn);
            base.Save(doc, node, eFormat);
            // The expression text is written only when the format includes the NonLocalizable
            // flag.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                XmlElement expression = doc.CreateElement("Expression");
                expression.InnerText = m_expression.ExpressionString;
                node.AppendChild(expression);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            // A null node or a missing Expression child keeps the current expression string.
            XmlNode expression = node != null ? node.SelectSingleNode("Expression") : null;
            if (expression != null)
            {
                m_expression.ExpressionString = expression.InnerText;
            }
        }
    }

    /// <summary>
    /// Makes the element blink while its expression is true, at the container's slow, medium
    /// or fast rate: it disappears, or shows its blink fill colour, every other tick.
    /// </summary>
    internal class aaBlinkAnimation : aaSingleExpressionAnimation
    {
        /// <summary>
        /// Picks which of the container's three blink switches drives the phase.
        /// </summary>
        private aaBlinkSpeed m_blinkSpeed = aaBlinkSpeed.Medium;
        private bool m_blinkInvisible = true;
        private bool m_disableAnimation;
        private aaFillStyle m_blinkFillColor = new aaFillStyle(new aaColor(Color.Red));
        /// <summary>
        /// The fill in place before the blink colour was applied, restored by ShowNormal.
        /// </summary>
        private aaFillStyle m_originalFill;
        /// <summary>
        /// Whether the last usable value was true.
        /// </summary>
        private bool m_blinking;
        /// <summary>
        /// Whether the off phase is showing now; it makes ShowOff and ShowNormal act only once per
        /// phase change.
        /// </summary>
        private bool m_shownOff;

        internal aaBlinkAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "Blink", "BlinkAnimation")
        {
            m_animationDataType = aaAnimationDataType.Discrete;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaBlinkAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Blink; }
        }

        internal aaBlinkSpeed BlinkSpeed
        {
            get { return m_blinkSpeed; }
            set { m_blinkSpeed = value; }
        }

        /// <summary>True: the element disappears every other tick; false: it shows the blink colour.</summary>
        internal bool BlinkInvisible
        {
            get { return m_blinkInvisible; }
            set { m_blinkInvisible = value; }
        }

        internal aaFillStyle BlinkFillColor
        {
            get { return m_blinkFillColor; }
            set { m_blinkFillColor = value; }
        }

        /// <summary>Set while the element is disabled: it stops blinking.</summary>
        internal bool DisableAnimation
        {
            set
            {
                m_disableAnimation = value;
                if (value)
                {
                    // Disabling restores the normal look at once instead of waiting for the next
                    // Apply.
                    ShowNormal();
                }
            }
        }

        public override aaDataValueUpdateStatus Evaluate()
        {
            aaDataValueUpdateStatus status = base.Evaluate();
            if (status == aaDataValueUpdateStatus.Updated)
            {
                // Only an Updated result changes the blink state, so a bad-quality read keeps the
                // element blinking or still as before.
                m_blinking = BoolValue;
            }
            return status;
        }

        /// <summary>The phase of the container's blink timer for this animation's rate.</summary>
        private bool PhaseOn
        {
            get
            {
                // Without a container the phase is always off, so the element stays normal.
                aaGraphicContainer container = m_graphicElement != null ? m_graphicElement.m_container : null;
                if (container == null)
                {
                    return false;
                }
                switch (m_blinkSpeed)
                {
                    case aaBlinkSpeed.Fast: return container.m_fastBlinkSwitch;
                    case aaBlinkSpeed.Medium: return container.m_mediumBlinkSwitch;
                    // Slow and any other speed value use the slow switch.
                    default: return container.m_slowBlinkSwitch;
                }
            }
        }

        /// <summary>Called on each data change and each blink tick.</summary>
        public override void Apply()
        {
            if (m_graphicElement == null)
            {
                return;
            }
            // Not blinking, or disabled: undo any off phase that is showing.
            if (!m_blinking || m_disableAnimation)
            {
                ShowNormal();
                return;
            }
            // The element is off while the chosen switch is true and normal while it is false, so
            // one blink spans one true and one false switch state.
            if (PhaseOn)
            {
                ShowOff();
            }
            else
            {
                ShowNormal();
            }
        }

        private void ShowOff()
        {
            // Without this guard a second tick in the same phase would save the blink colour as
            // the original fill and lose the real one.
            if (m_shownOff)
            {
                return;
            }
            m_shownOff = true;
            // Invisible mode hides the element; colour mode needs both a fill on the element and a
            // blink colour, otherwise only m_shownOff changes.
            if (m_blinkInvisible)
            {
                m_graphicElement.SetVisibility(false);
            }
            else if (m_graphicElement.m_fillStyleData != null && m_blinkFillColor != null)
            {
                // A clone of the current fill is kept, and the element gets a clone of the blink
                // colour rather than the instance itself.
                m_originalFill = m_graphicElement.m_fillStyleData.FillStyle != null ? m_graphicElement.m_fillStyleData.FillStyle.Clone() : null;
                m_graphicElement.m_fillStyleData.FillStyle = m_blinkFillColor.Clone();
                m_graphicElement.Invalidate();
            }
        }

        private void ShowNormal()
        {
            // Only undoes what ShowOff did; called while already normal it changes nothing.
            if (!m_shownOff || m_graphicElement == null)
            {
                return;
            }
            m_shownOff = false;
            if (m_blinkInvisible)
            {
                m_graphicElement.SetVisibility(true);
            }
            else if (m_originalFill != null && m_graphicElement.m_fillStyleData != null)
            {
                m_graphicElement.m_fillStyleData.FillStyle = m_originalFill;
                m_originalFill = null;
                m_graphicElement.Invalidate();
            }
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            // Restores the normal look before shutting down so the element is not left hidden or
            // recoloured.
            ShowNormal();
            base.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // Binary layout after the base: speed as int, invisibility flag, a presence flag, then
            // the fill if present; Load reads the same sequence.
            w.Write((int)m_blinkSpeed);
            w.Write(m_blinkInvisible);
            w.Write(m_blinkFillColor != null);
            if (m_blinkFillColor != null)
            {
                m_blinkFillColor.Save(w);
            }
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_blinkSpeed = (aaBlinkSpeed)r.ReadInt32();
            m_blinkInvisible = r.ReadBoolean();
            // A false presence flag loads no blink colour, so colour mode then changes nothing
            // visible.
            m_blinkFillColor = r.ReadBoolean() ? new aaFillStyle(r, graphicVersion) : null;
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, nodeIn, eFormat);
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlElement node = NodeFor(doc, nodeIn);
            // XML holds the speed and invisibility only; the blink fill colour is written in the
            // binary form alone.
            node.SetAttribute("BlinkSpeed", m_blinkSpeed.ToString());
            node.SetAttribute("BlinkInvisible", m_blinkInvisible.ToString());
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return;
            }
            if (element.HasAttribute("BlinkSpeed"))
            {
                // Parsed ignoring case; a name that is not a speed makes Enum.Parse throw.
                m_blinkSpeed = (aaBlinkSpeed)Enum.Parse(typeof(aaBlinkSpeed), element.GetAttribute("BlinkSpeed"), true);
            }
            bool flag;
            // A missing or unreadable attribute keeps the current setting.
            if (bool.TryParse(element.GetAttribute("BlinkInvisible"), out flag))
            {
                m_blinkInvisible = flag;
            }
        }
    }

    /// <summary>The element's tooltip follows the value of its expression.</summary>
    internal class aaTooltipAnimation : aaSingleExpressionAnimation
    {
        private string m_text = string.Empty;

        internal aaTooltipAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "Tooltip", "TooltipAnimation")
        {
            // The expression is expected to give text.
            m_animationDataType = aaAnimationDataType.String;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaTooltipAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Tooltip; }
        }

        /// <summary>The text shown as the element's tooltip.</summary>
        internal string TooltipText
        {
            get { return m_text; }
        }

        internal override bool HasLocalizableText
        {
            // Localizable only when the expression is a non-empty constant.
            get { return m_expression.IsConstant && m_expression.ExpressionString.Length > 0; }
        }

        public override void Apply()
        {
            // On bad quality or no value the previous tooltip text stays.
            if (m_qualityOk && m_value != null)
            {
                m_text = m_value.String;
            }
        }
    }

    /// <summary>
    /// Writes to its reference when the element is clicked: the value itself (direct,
    /// reverse), a fixed value (set, reset), the opposite (toggle), or the current value
    /// changed by Value (increment, decrement, multiply, divide).
    /// </summary>
    internal class aaPushButtonAnimation : aaSingleExpressionAnimation
    {
        /// <summary>
        /// Chooses what ValueOnDown and ValueOnUp write.
        /// </summary>
        private aaPushButtonAction m_action = aaPushButtonAction.Direct;
        /// <summary>
        /// Operand of the arithmetic actions; 1 unless set or loaded.
        /// </summary>
        private double m_value1 = 1;

        internal aaPushButtonAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "PushButton", "PushButtonAnimation")
        {
            m_animationDataType = aaAnimationDataType.Discrete;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaPushButtonAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.PushButton; }
        }

        internal aaPushButtonAction Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        /// <summary>Operand of increment, decrement, multiply and divide.</summary>
        internal double Value
        {
            get { return m_value1; }
            set { m_value1 = value; }
        }

        public override bool SupportsMouseEvents
        {
            get { return true; }
        }

        public override bool SupportsMouseDownEvents
        {
            get { return true; }
        }

        /// <summary>
        /// Nothing to draw: the button acts only through the mouse handlers, using the value kept
        /// by Evaluate for toggle and arithmetic.
        /// </summary>
        public override void Apply()
        {
        }

        /// <summary>The value written when the button goes down; null when none is.</summary>
        internal object ValueOnDown()
        {
            // Without a value the arithmetic starts from 0; a value that cannot be read as a
            // number also gives 0, but a FormatException is not caught here.
            double current = 0;
            try
            {
                current = m_value != null ? m_value.Double : 0;
            }
            catch (InvalidCastException)
            {
            }
            switch (m_action)
            {
                // Direct and Set write true on press; Reverse and Reset write false.
                case aaPushButtonAction.Direct:
                case aaPushButtonAction.Set: return true;
                case aaPushButtonAction.Reverse:
                case aaPushButtonAction.Reset: return false;
                // Toggle writes the opposite of BoolValue, so an unreadable value makes it write
                // true.
                case aaPushButtonAction.Toggle: return !BoolValue;
                // With a current value of 10 and Value 2: increment writes 12, decrement 8,
                // multiply 20, divide 5.
                case aaPushButtonAction.Increment: return current + m_value1;
                case aaPushButtonAction.Decrement: return current - m_value1;
                case aaPushButtonAction.Multiply: return current * m_value1;
                // Division by a zero operand gives null, which Write turns into no write.
                case aaPushButtonAction.Divide: return m_value1 != 0 ? current / m_value1 : (object)null;
                default: return null;
            }
        }

        /// <summary>Direct and reverse buttons write back when released.</summary>
        internal object ValueOnUp()
        {
            // Direct writes true on press and false on release, Reverse the opposite; every other
            // action writes nothing on release.
            switch (m_action)
            {
                case aaPushButtonAction.Direct: return false;
                case aaPushButtonAction.Reverse: return true;
                default: return null;
            }
        }

        internal override bool OnMouseDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            // Short-circuits: an inactive animation or a button other than the left one writes
            // nothing and returns false.
            return IsActive && e.Button == MouseButtons.Left && Write(ValueOnDown());
        }

        internal override bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            // Release follows the same checks as press, writing the ValueOnUp result.
            return IsActive && e.Button == MouseButtons.Left && Write(ValueOnUp());
        }

        internal bool Write(object value)
        {
            // Null means no write and false; otherwise the result of writing to the expression's
            // reference is returned.
            return value != null && WriteToReference(m_expression, new aaData(value));
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write((int)m_action);
            // Action as int, then the operand; Load reads them in this order.
            w.Write(m_value1);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_action = (aaPushButtonAction)r.ReadInt32();
            m_value1 = r.ReadDouble();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, nodeIn, eFormat);
            if (doc != null && nodeIn != null)
            {
                XmlElement node = NodeFor(doc, nodeIn);
                node.SetAttribute("Action", m_action.ToString());
                // Round-trip format with the invariant culture, so Load parses the same double in
                // any locale.
                node.SetAttribute("Value", m_value1.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return;
            }
            if (element.HasAttribute("Action"))
            {
                // Parsed ignoring case; an unknown action name makes Enum.Parse throw.
                m_action = (aaPushButtonAction)Enum.Parse(typeof(aaPushButtonAction), element.GetAttribute("Action"), true);
            }
            if (element.HasAttribute("Value"))
            {
                // Text that is not a number in the invariant culture makes double.Parse throw.
                m_value1 = double.Parse(element.GetAttribute("Value"), System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Sets a property of the element to the value of its expression, converted to the
    /// property's type.
    /// </summary>
    internal class aaDataBindingAnimation : aaSingleExpressionAnimation
    {
        /// <summary>
        /// Name of the element property to set; never null, an empty name turns Apply off.
        /// </summary>
        private string m_propertyName = string.Empty;

        internal aaDataBindingAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "DataBinding", "DataBindingAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaDataBindingAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.DataBinding; }
        }

        internal string PropertyName
        {
            get { return m_propertyName; }
            set { m_propertyName = value ?? string.Empty; }
        }

        public override void Apply()
        {
            // Nothing is set without a usable value, an element or a property name.
            if (!m_qualityOk || m_value == null || m_graphicElement == null || m_propertyName.Length == 0)
            {
                return;
            }
            // The property lookup is outside the try, so an exception from it reaches the caller.
            aaRuntimeProperty property = m_graphicElement.RuntimePropertyMgr.GetProperty(m_propertyName);
            try
            {
                // A missing property or a SetValue that returns false only logs a warning.
                if (property == null || !property.SetValue(m_value))
                {
                    Logger.LogWarning(string.Format("'{0}' has no writable property '{1}'.", m_graphicElement.Name, m_propertyName));
                }
            }
            catch (Exception ex)
            {
                // A failed conversion or assignment is logged with the value and message and not
                // rethrown, so the next update tries again.
                Logger.LogWarning(string.Format("'{0}.{1}' cannot take the value '{2}': {3}", m_graphicElement.Name, m_propertyName, m_value, ex.Message));
            }
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // The property name follows the base fields; Load reads it in the same place.
            w.Write(m_propertyName);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_propertyName = r.ReadString();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, nodeIn, eFormat);
            if (doc != null && nodeIn != null)
            {
                NodeFor(doc, nodeIn).SetAttribute("Property", m_propertyName);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element != null)
            {
                // GetAttribute returns an empty string for a missing attribute, so a missing
                // Property clears the name.
                m_propertyName = element.GetAttribute("Property");
            }
        }
    }

    /// <summary>
    /// The animation of a status element: it shows the worst data state of the elements it
    /// watches, checked each scan period while the graphic runs.
    /// </summary>
    internal class aaDataStatusAnimation : aaAnimation
    {
        /// <summary>
        /// Names kept as objects and turned into strings when saved.
        /// </summary>
        private ArrayList m_associatedGraphicElements = new ArrayList();
        /// <summary>
        /// Keys compare ignoring case; Apply reports each entry under its key.
        /// </summary>
        private readonly Dictionary<string, aaGraphicElement> m_graphicList = new Dictionary<string, aaGraphicElement>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// A Windows Forms timer, so Apply runs on the UI thread at each tick.
        /// </summary>
        private Timer m_timer;

        internal aaDataStatusAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaDataStatusAnimation(m_graphicElement, false);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.DataStatus; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("DataStatusAnimation"); }
        }

        /// <summary>Names of the elements watched.</summary>
        internal ArrayList AssociatedGraphicElements
        {
            get { return m_associatedGraphicElements; }
        }

        /// <summary>The watched elements found by name.</summary>
        internal Dictionary<string, aaGraphicElement> GraphicList
        {
            get { return m_graphicList; }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // An inactive animation starts no timer.
            if (!IsActive)
            {
                return;
            }
            // One second unless the shared ambient data gives a positive scan period; a period of
            // 500 gives a 500 ms interval.
            int period = 1000;
            if (m_graphicElement != null && m_graphicElement.SharedAmbientData != null && m_graphicElement.SharedAmbientData.ScanPeriod > 0)
            {
                period = (int)m_graphicElement.SharedAmbientData.ScanPeriod;
            }
            // Stops any earlier timer so a repeated Startup does not leave two timers calling
            // Apply.
            StopTimer();
            m_timer = new Timer();
            m_timer.Interval = period;
            m_timer.Tick += delegate { Apply(); };
            m_timer.Start();
            // Runs once now so the status shows without waiting a full period.
            Apply();
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            StopTimer();
        }

        private void StopTimer()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Dispose();
                m_timer = null;
            }
        }

        public override aaDataValueUpdateStatus Evaluate()
        {
            // There is no expression to read; the work is done by the timer-driven Apply.
            return aaDataValueUpdateStatus.Updated;
        }

        /// <summary>Gives the status element the state of each watched element.</summary>
        public override void Apply()
        {
            // Only a status element can show the states.
            aaStatus status = m_graphicElement as aaStatus;
            if (status == null)
            {
                return;
            }
            foreach (KeyValuePair<string, aaGraphicElement> entry in m_graphicList)
            {
                // An entry without an element reports no error and good quality.
                aaErrorState state = aaErrorState.None;
                aaQuality quality = new aaQuality(OpcQualityMask.QualityGood);
                if (entry.Value != null)
                {
                    entry.Value.GetStatusSimple(ref state, ref quality);
                }
                // Each watched element's state is set under its name, then the status element is
                // redrawn once for all of them.
                status.SetErrorState(state, entry.Key);
            }
            status.Invalidate();
        }

        public override void Dispose()
        {
            StopTimer();
            base.Dispose();
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // Count first, then each name; Load reads the count and then that many strings.
            w.Write(m_associatedGraphicElements.Count);
            foreach (object name in m_associatedGraphicElements)
            {
                w.Write(Convert.ToString(name));
            }
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            // Loading replaces the list instead of adding to it.
            m_associatedGraphicElements = new ArrayList();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                m_associatedGraphicElements.Add(r.ReadString());
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Same reuse-or-append rule as NodeFor, with the fixed name DataStatus.
            XmlNode node = nodeIn.Name == "DataStatus" ? nodeIn : nodeIn.AppendChild(doc.CreateElement("DataStatus"));
            base.Save(doc, node, eFormat);
            foreach (object name in m_associatedGraphicElements)
            {
                XmlElement element = doc.CreateElement("Element");
                element.InnerText = Convert.ToString(name);
                node.AppendChild(element);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            // A null node keeps the current list.
            if (node == null)
            {
                return;
            }
            m_associatedGraphicElements = new ArrayList();
            // Each Element child's text becomes one watched name, in document order.
            foreach (XmlNode element in node.SelectNodes("Element"))
            {
                m_associatedGraphicElements.Add(element.InnerText);
            }
        }
    }
}
