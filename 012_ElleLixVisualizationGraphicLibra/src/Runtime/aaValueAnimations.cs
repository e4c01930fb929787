/*
 * Animations that drive a graphic element from an expression's value at run time: a fill colour
 * change, a value display that shows the value as the element's text, and a user input that also
 * lets a click write a typed value back to the reference. They follow the subscription's cycle:
 * Evaluate takes the expression's value and decides whether quality is ok, then Apply puts the
 * colour or text on the element and asks it to repaint. The display's data type decides both how a
 * value is formatted for showing and how typed text is converted back, and the input prompt is
 * pre-filled with the same formatting. Each type saves and loads in binary and XML form, with a
 * subclass writing its own fields after the base's. The true and false messages, and the prompt,
 * are exchanged with the localization items.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Changes the fill colour of the element with its value, discrete or by breakpoints.
    /// </summary>
    internal class aaColorChangeFillAnimation : aaColorChangeAnimation
    {
        /// <summary>
        /// Name of the XML element this animation is stored under; Save reuses a node that already
        /// has this name instead of nesting a second one.
        /// </summary>
        internal const string NodeName = "FillChangeColor";

        /// <summary>True while the element's own fill colour is shown.</summary>
        internal bool m_useDefaultFillColor;

        internal aaColorChangeFillAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement, initializeDefaultValues)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            // Passes false so the new instance does not initialize default values.
            return new aaColorChangeFillAnimation(m_graphicElement, false);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.FillChangeColor; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("FillColorAnimation"); }
        }

        protected override aaFillStyle GetElementStyle()
        {
            // Null when the element or its fill style data is missing, so callers must handle a
            // missing style.
            return m_graphicElement != null && m_graphicElement.m_fillStyleData != null ? m_graphicElement.m_fillStyleData.FillStyle : null;
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Writes into nodeIn itself when the caller already created the FillChangeColor node,
            // otherwise appends one, so the base's fields always land inside a node of this name.
            XmlNode node = nodeIn.Name == NodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(NodeName));
            base.Save(doc, node, eFormat);
        }

        /// <summary>
        /// Picks the true/false or breakpoint colour (bad quality changes nothing) and gives it
        /// to the element's fill; in a group the children follow the group.
        /// </summary>
        public override void Apply()
        {
            // With bad quality the fill keeps whatever it showed last; m_qualityOk is not set in
            // this method.
            if (!m_qualityOk || m_graphicElement == null || m_graphicElement.m_fillStyleData == null)
            {
                return;
            }
            aaFillStyle style = null;
            // Discrete: the boolean value picks the true or false colour and its use-default flag;
            // an unset colour falls back to white for true and black for false.
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                m_useDefaultFillColor = m_bBoolData ? m_trueColorUseDefault : m_falseColorUseDefault;
                aaFillStyle chosen = m_bBoolData ? m_trueColor : m_falseColor;
                style = chosen != null ? chosen.Clone() : new aaFillStyle(m_bBoolData ? aaColor.White : aaColor.Black);
            }
            else if (m_foundIndex >= 0 && m_foundIndex < m_breakpointColors.Length)
            {
                // Breakpoints: m_foundIndex is the breakpoint the value fell in, so index 2 with
                // three breakpoint colours uses the third colour; its use-default flag counts as
                // false when that flag array is shorter.
                m_useDefaultFillColor = m_foundIndex < m_breakpointColorsUseDefault.Length && m_breakpointColorsUseDefault[m_foundIndex];
                style = m_breakpointColors[m_foundIndex] != null ? m_breakpointColors[m_foundIndex].Clone() : null;
            }
            else
            {
                // No breakpoint matched (index -1 or past the end), so the element's default fill
                // style is shown and the flag records that.
                m_useDefaultFillColor = true;
                style = m_defaultFillStyle != null ? m_defaultFillStyle.Clone() : null;
            }
            // A null style (unset breakpoint colour or no default style) leaves the current fill
            // in place, but the group update and repaint still run.
            if (style != null)
            {
                // The fill style data takes ownership of the clone.
                m_graphicElement.m_fillStyleData.FillStyle = style;
            }
            // For a group, the children take their fill from the group after the group's own style
            // is set.
            if (m_groupElement != null)
            {
                m_groupElement.UpdateGroupFillStyleOnChildren();
            }
            m_graphicElement.Invalidate();
        }
    }

    /// <summary>
    /// Shows the value of its expression as the element's text: true or false messages for a
    /// discrete value, the number or time through the text format, the text itself for a
    /// string, or a name of the symbol.
    /// </summary>
    internal class aaValueDisplayAnimation : aaAnimation
    {
        internal const string NodeName = "ValueDisplay";
        private const string m_xmlElement_Expression = "Expression";
        private const string m_xmlAttribute_DataType = "DataType";
        private const string m_xmlAttribute_NameType = "NameType";
        private const string m_xmlElement_TrueMessage = "TrueMessage";
        private const string m_xmlElement_FalseMessage = "FalseMessage";
        private const string m_xmlElement_TextFormat = "TextFormat";

        /// <summary>
        /// The expression whose value is shown; the Expression setter,
        /// ClearConfigurationAndResetDefaultValues and Dispose dispose the instance they replace or
        /// drop.
        /// </summary>
        protected aaExpression m_expression;
        /// <summary>
        /// Default messages for a discrete value; ClearConfigurationAndResetDefaultValues restores
        /// the same ones.
        /// </summary>
        protected string m_trueMessage = "On";
        protected string m_falseMessage = "Off";
        protected string m_textFormat = string.Empty;
        /// <summary>
        /// Used only when the data type is Name.
        /// </summary>
        private aaValueAnimationNameType m_nameType = aaValueAnimationNameType.Unknown;
        /// <summary>
        /// Last good value taken in Evaluate and shown by UpdateText; together with m_qualityOk it
        /// decides whether anything is shown.
        /// </summary>
        private aaData m_value;
        private bool m_qualityOk;

        internal aaValueDisplayAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // A new display starts analog, with an empty expression that accepts either an
            // expression or a reference.
            m_expression = new aaExpression();
            m_expression.ExpectedExpressionOrReference = true;
            m_animationDataType = aaAnimationDataType.Analog;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaValueDisplayAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.ValueDisplay; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("ValueDisplayAnimation"); }
        }

        /// <summary>
        /// The XML element name Save creates; a subclass overrides it so the base Save writes under
        /// the subclass's own name.
        /// </summary>
        protected virtual string XmlNodeName
        {
            get { return NodeName; }
        }

        /// <summary>
        /// Key into the locale item for this animation's texts; a subclass uses its own key.
        /// </summary>
        protected virtual aaLocalizedElementTypes LocalizedType
        {
            get { return aaLocalizedElementTypes.ValueDisplayAnimation; }
        }

        public aaExpression Expression
        {
            get { return m_expression; }
            set
            {
                // The old expression is disposed only when a different one replaces it, so
                // assigning the same instance again keeps it usable.
                if (m_expression != null && !object.ReferenceEquals(m_expression, value))
                {
                    m_expression.Dispose();
                }
                m_expression = value;
            }
        }

        internal aaAnimationDataType DataType
        {
            get { return m_animationDataType; }
            set { m_animationDataType = value; }
        }

        internal string TrueMessage
        {
            get { return m_trueMessage; }
            set { m_trueMessage = value ?? string.Empty; }
        }

        internal string FalseMessage
        {
            get { return m_falseMessage; }
            set { m_falseMessage = value ?? string.Empty; }
        }

        /// <summary>Format of a number or time; empty shows the value as it is.</summary>
        internal string TextFormat
        {
            get { return m_textFormat; }
            set { m_textFormat = value ?? string.Empty; }
        }

        /// <summary>The name shown when the animation shows a name of the symbol.</summary>
        internal aaValueAnimationNameType ValueAnimationNameType
        {
            get { return m_nameType; }
            set { m_nameType = value; }
        }

        public override aaExpression[] Expressions
        {
            // A name display reads no expression, so none is reported for it; every other data
            // type reports its one expression.
            get { return m_animationDataType == aaAnimationDataType.Name ? new aaExpression[0] : new aaExpression[] { m_expression }; }
        }

        public override string DescriptionText
        {
            get { return DescribeExpression(base.DescriptionText + " ", m_expression); }
        }

        internal override bool HasLocalizableText
        {
            // Only the true and false messages are localizable, and they are shown only for a
            // discrete value.
            get { return m_animationDataType == aaAnimationDataType.Discrete; }
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {
            // Resets to the same state the constructor builds, disposing the old expression first.
            base.ClearConfigurationAndResetDefaultValues();
            if (m_expression != null)
            {
                m_expression.Dispose();
            }
            m_expression = new aaExpression();
            m_expression.ExpectedExpressionOrReference = true;
            m_animationDataType = aaAnimationDataType.Analog;
            m_trueMessage = "On";
            m_falseMessage = "Off";
            m_textFormat = string.Empty;
            m_nameType = aaValueAnimationNameType.Unknown;
        }

        public override void Dispose()
        {
            // Set to null so a second Dispose does not dispose the expression again.
            if (m_expression != null)
            {
                m_expression.Dispose();
                m_expression = null;
            }
            base.Dispose();
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // An active name display needs no data: it shows the name at once and skips the base
            // startup entirely.
            if (IsActive && m_animationDataType == aaAnimationDataType.Name)
            {
                UpdateText();
                return;
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        public override aaDataValueUpdateStatus Evaluate()
        {
            // Quality is cleared first, so a failed validation leaves nothing to show until the
            // next good evaluation.
            m_qualityOk = false;
            if (m_expression == null || !m_expression.ValidateDataSources(Type, false))
            {
                // UpdatedStatus is neither NoChange nor Error, so the subscription still calls
                // Apply, and UpdateText then keeps the old text.
                return aaDataValueUpdateStatus.UpdatedStatus;
            }
            // Takes a Clone of the expression's value; a null value reports UpdatedStatus rather
            // than Updated.
            m_value = m_expression.m_expressionValue != null ? m_expression.m_expressionValue.Clone() : null;
            m_qualityOk = m_value != null;
            return m_qualityOk ? aaDataValueUpdateStatus.Updated : aaDataValueUpdateStatus.UpdatedStatus;
        }

        public override void Apply()
        {
            UpdateText();
        }

        /// <summary>The text the last value shows, by the animation's data type.</summary>
        internal string FormatValue(aaData value)
        {
            // Numbers and times use the user's default culture, so the same value can show with a
            // comma or a point as the decimal separator.
            CultureInfo culture = aaData.UserDefaultCultureInfo;
            switch (m_animationDataType)
            {
                case aaAnimationDataType.Discrete:
                    return value.Boolean ? m_trueMessage : m_falseMessage;
                case aaAnimationDataType.Analog:
                    // An empty format uses the plain ToString; for example 3.14159 with the format
                    // "F2" shows as 3.14.
                    return m_textFormat.Length > 0 ? value.Double.ToString(m_textFormat, culture) : value.Double.ToString(culture);
                case aaAnimationDataType.Time:
                    return m_textFormat.Length > 0 ? value.Time.ToString(m_textFormat, culture) : value.Time.ToString(culture);
                case aaAnimationDataType.ElapsedTime:
                    // Elapsed time ignores the text format.
                    return value.ElapsedTime.ToString();
                default:
                    // String, Name and any other type show the value's string; UpdateText handles
                    // Name before it gets here.
                    return value.String;
            }
        }

        /// <summary>Shows the last value (or the symbol's name) as the element's text again.</summary>
        internal void UpdateText()
        {
            // An inactive animation, or an element without text style data, changes nothing.
            if (!IsActive || m_graphicElement == null || m_graphicElement.m_textStyleData == null)
            {
                return;
            }
            if (m_animationDataType == aaAnimationDataType.Name)
            {
                // A name display refreshes from the symbol's name of the chosen kind, whatever the
                // data value.
                m_graphicElement.m_textStyleData.UpdateFomattedText(m_nameType, true);
                return;
            }
            // A bad or missing value leaves the previous text unchanged.
            if (!m_qualityOk || m_value == null)
            {
                return;
            }
            // Formatting can throw, for instance with a text format that does not fit the value;
            // the failure is traced and the old text stays.
            try
            {
                m_graphicElement.m_textStyleData.Text = FormatValue(m_value);
                m_graphicElement.Invalidate();
            }
            catch (Exception ex)
            {
                Logger.LogTrace(string.Format("'{0}.{1}': the value '{2}' cannot be shown: {3}", m_graphicElement.Name, GetType().FullName, m_value, ex.Message));
            }
        }

        #region Persistence
        public override void Save(BinaryWriter w)
        {
            // Binary order after the base is expression, data type, true message, false message,
            // text format, name type; Load reads in the same order, and subclasses append after
            // it.
            base.Save(w);
            m_expression.Save(w);
            w.Write((short)m_animationDataType);
            w.Write(m_trueMessage);
            w.Write(m_falseMessage);
            w.Write(m_textFormat);
            w.Write((short)m_nameType);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_expression.Load(r, graphicVersion, compiledBinaries);
            // Enumerations are stored as 16-bit integers and cast back without checking that the
            // value is defined.
            m_animationDataType = (aaAnimationDataType)r.ReadInt16();
            m_trueMessage = r.ReadString();
            m_falseMessage = r.ReadString();
            m_textFormat = r.ReadString();
            m_nameType = (aaValueAnimationNameType)r.ReadInt16();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Writes into nodeIn when it already has this animation's name, otherwise into a new
            // child of that name.
            XmlElement node = (XmlElement)(nodeIn.Name == XmlNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(XmlNodeName)));
            base.Save(doc, node, eFormat);
            // A non-localizable save carries the configuration, while a localizable-only save
            // carries just the messages below, since the second test admits either flag.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                node.SetAttribute(m_xmlAttribute_DataType, m_animationDataType.ToString());
                node.SetAttribute(m_xmlAttribute_NameType, m_nameType.ToString());
                AppendText(doc, node, m_xmlElement_Expression, m_expression.ExpressionString);
                AppendText(doc, node, m_xmlElement_TextFormat, m_textFormat);
            }
            if ((eFormat & (aaXMLFormat.LocalizableText | aaXMLFormat.NonLocalizable)) != 0)
            {
                AppendText(doc, node, m_xmlElement_TrueMessage, m_trueMessage);
                AppendText(doc, node, m_xmlElement_FalseMessage, m_falseMessage);
            }
        }

        protected static void AppendText(XmlDocument doc, XmlNode parent, string name, string text)
        {
            // Always appends a new child, even when the text is empty.
            XmlElement element = doc.CreateElement(name);
            element.InnerText = text;
            parent.AppendChild(element);
        }

        protected static string ReadText(XmlNode parent, string name, string current)
        {
            // A missing child keeps the current value, so XML without some children loads with the
            // present values intact.
            XmlNode element = parent.SelectSingleNode(name);
            return element != null ? element.InnerText : current;
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            if (node == null)
            {
                return;
            }
            XmlElement element = (XmlElement)node;
            // An empty attribute keeps the current type; Enum.Parse ignores case and throws on a
            // name it does not know.
            string dataType = element.GetAttribute(m_xmlAttribute_DataType);
            if (dataType.Length > 0)
            {
                m_animationDataType = (aaAnimationDataType)Enum.Parse(typeof(aaAnimationDataType), dataType, true);
            }
            string nameType = element.GetAttribute(m_xmlAttribute_NameType);
            if (nameType.Length > 0)
            {
                m_nameType = (aaValueAnimationNameType)Enum.Parse(typeof(aaValueAnimationNameType), nameType, true);
            }
            m_expression.ExpressionString = ReadText(node, m_xmlElement_Expression, m_expression.ExpressionString);
            m_textFormat = ReadText(node, m_xmlElement_TextFormat, m_textFormat);
            m_trueMessage = ReadText(node, m_xmlElement_TrueMessage, m_trueMessage);
            m_falseMessage = ReadText(node, m_xmlElement_FalseMessage, m_falseMessage);
        }
        #endregion

        #region Localization
        internal override void GetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            // The locale item for this type; null when the translation item has none or it is of
            // another kind.
            aaLocaleItemMultiValue<aaValueDisplayAnimationLocalizedTypes, byte, aaByteType> texts =
                translationItem != null ? translationItem[LocalizedType] as aaLocaleItemMultiValue<aaValueDisplayAnimationLocalizedTypes, byte, aaByteType> : null;
            // Texts are handed out only for a discrete display, as HasLocalizableText says.
            if (texts != null && HasLocalizableText)
            {
                texts.SetValue(aaValueDisplayAnimationLocalizedTypes.TrueMessage, m_trueMessage);
                texts.SetValue(aaValueDisplayAnimationLocalizedTypes.FalseMessage, m_falseMessage);
                // The other locales get the messages too (as the list animations' texts), so
                // GetLocalizedElementLocale finds no type missing and copies no primary items over theirs.
                texts.ConsolidateListItems();
            }
        }

        internal override void SetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            aaLocaleItemMultiValue<aaValueDisplayAnimationLocalizedTypes, byte, aaByteType> texts =
                translationItem != null ? translationItem[LocalizedType] as aaLocaleItemMultiValue<aaValueDisplayAnimationLocalizedTypes, byte, aaByteType> : null;
            if (texts == null)
            {
                return;
            }
            // A key missing from the locale keeps the current message; the shown text is then
            // refreshed with the new messages.
            m_trueMessage = LocalizedText(texts, aaValueDisplayAnimationLocalizedTypes.TrueMessage, m_trueMessage);
            m_falseMessage = LocalizedText(texts, aaValueDisplayAnimationLocalizedTypes.FalseMessage, m_falseMessage);
            UpdateText();
        }

        /// <summary>The text stored under the key, or the current text when none is.</summary>
        internal static string LocalizedText<K>(aaLocaleItemMultiValue<K, byte, aaByteType> texts, K key, string current)
        {
            // A missing key, or a value that is not a string, keeps the current text.
            aaStringType text = texts.GetValue(key) as aaStringType;
            return text != null ? text.Value : current;
        }
        #endregion
    }

    /// <summary>
    /// A value display whose element, when clicked at run time, asks the user for a new value
    /// and writes it to the reference.
    /// </summary>
    internal class aaUserInputAnimation : aaValueDisplayAnimation
    {
        /// <summary>
        /// Hides the base name; the XmlNodeName override returns it, so the base Save creates a
        /// UserInput node.
        /// </summary>
        internal new const string NodeName = "UserInput";
        private string m_message = string.Empty;
        /// <summary>
        /// The defaults span every finite double, so with no range set any finite number typed is
        /// accepted.
        /// </summary>
        private double m_minimum = double.MinValue;
        private double m_maximum = double.MaxValue;

        internal aaUserInputAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaUserInputAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.UserInput; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("UserInputAnimation"); }
        }

        protected override string XmlNodeName
        {
            get { return NodeName; }
        }

        protected override aaLocalizedElementTypes LocalizedType
        {
            get { return aaLocalizedElementTypes.UserInputAnimation; }
        }

        /// <summary>Text of the prompt.</summary>
        internal string Message
        {
            get { return m_message; }
            set { m_message = value ?? string.Empty; }
        }

        /// <summary>Range an analog value must lie in.</summary>
        internal double Minimum
        {
            get { return m_minimum; }
            set { m_minimum = value; }
        }

        internal double Maximum
        {
            get { return m_maximum; }
            set { m_maximum = value; }
        }

        /// <summary>
        /// Both mouse flags report true, since the prompt opens on a click.
        /// </summary>
        public override bool SupportsMouseEvents
        {
            get { return true; }
        }

        public override bool SupportsMouseDownEvents
        {
            get { return true; }
        }

        /// <summary>
        /// The text the user typed, converted to the animation's data type: the true or false
        /// message (or true/false), a number in range, a time, or the text itself. False when
        /// it does not convert.
        /// </summary>
        internal bool TryConvertInput(string text, out object value)
        {
            value = null;
            // Surrounding spaces are trimmed, and null counts as empty.
            text = (text ?? string.Empty).Trim();
            CultureInfo culture = aaData.UserDefaultCultureInfo;
            switch (m_animationDataType)
            {
                case aaAnimationDataType.Discrete:
                    bool flag;
                    // The configured messages are matched first, ignoring case, so with "On" and
                    // "Off" typing "on" gives true; after that "true" or "false" are read by
                    // bool.TryParse.
                    if (string.Equals(text, m_trueMessage, StringComparison.CurrentCultureIgnoreCase)) value = true;
                    else if (string.Equals(text, m_falseMessage, StringComparison.CurrentCultureIgnoreCase)) value = false;
                    else if (bool.TryParse(text, out flag)) value = flag;
                    break;
                case aaAnimationDataType.Analog:
                    double number;
                    // The range is inclusive: with minimum 0 and maximum 100, 100 passes and 100.5
                    // fails; NaN fails both comparisons and is rejected.
                    if (double.TryParse(text, NumberStyles.Float, culture, out number) && number >= m_minimum && number <= m_maximum) value = number;
                    break;
                case aaAnimationDataType.Time:
                    DateTime time;
                    if (DateTime.TryParse(text, culture, DateTimeStyles.None, out time)) value = time;
                    break;
                case aaAnimationDataType.ElapsedTime:
                    TimeSpan span;
                    if (TimeSpan.TryParse(text, culture, out span)) value = span;
                    break;
                default:
                    // Any other type takes the trimmed text as it is, so even an empty entry
                    // converts.
                    value = text;
                    break;
            }
            return value != null;
        }

        /// <summary>Writes a value the user entered to the reference; false when it cannot be written.</summary>
        internal bool WriteValue(object value)
        {
            // Wraps the value in aaData; false when there is no expression or the reference write
            // reports failure.
            return m_expression != null && WriteToReference(m_expression, new aaData(value));
        }

        /// <summary>A click with the left button asks for the value.</summary>
        internal override bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            // Only an active animation bound to a plain reference reacts, and only to the left
            // button; in every other case false is returned.
            if (!IsActive || e.Button != MouseButtons.Left || m_expression == null || m_expression.ExpressionType != aaExpressionType.Reference)
            {
                return false;
            }
            string text = PromptForValue(parentForm);
            object value;
            if (text != null && TryConvertInput(text, out value))
            {
                WriteValue(value);
            }
            // The click counts as handled once the prompt has opened, whether the user cancelled,
            // typed something that does not convert, or the write failed.
            return true;
        }

        /// <summary>A small modal window with the message and a text box; null when cancelled.</summary>
        private string PromptForValue(Form parentForm)
        {
            // Every control is disposed when the dialog closes; the typed text is read before that
            // happens.
            using (Form form = new Form())
            using (TextBox box = new TextBox())
            using (Label label = new Label())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                form.Text = DisplayName;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(280, 100);
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                label.Text = m_message;
                label.SetBounds(10, 10, 260, 20);
                // The box starts with the reference's current value, formatted as the display
                // shows it, or empty when there is none.
                box.Text = m_expression.m_expressionValue != null && !m_expression.m_expressionValue.IsEmpty ? FormatValue(m_expression.m_expressionValue) : string.Empty;
                box.SetBounds(10, 35, 260, 20);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(110, 65, 75, 25);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(195, 65, 75, 25);
                form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                // Enter confirms and Escape cancels, through the accept and cancel buttons.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // ShowDialog with the parent form as owner blocks until the dialog closes; only OK
                // returns the text.
                return form.ShowDialog(parentForm) == DialogResult.OK ? box.Text : null;
            }
        }

        public override void Save(BinaryWriter w)
        {
            // These fields follow all base fields; Load must read message, minimum and maximum in
            // this same order.
            base.Save(w);
            w.Write(m_message);
            w.Write(m_minimum);
            w.Write(m_maximum);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_message = r.ReadString();
            m_minimum = r.ReadDouble();
            m_maximum = r.ReadDouble();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            // The base Save creates or reuses the UserInput node; this method then finds it to add
            // its own children.
            base.Save(doc, nodeIn, eFormat);
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Either nodeIn is that node, or the base appended it as a child, which is found here
            // by name.
            XmlNode node = nodeIn.Name == NodeName ? nodeIn : nodeIn.SelectSingleNode(NodeName);
            if (node != null && (eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                AppendText(doc, node, "Message", m_message);
                // Round-trip format in the invariant culture, so a bound reads back exactly on any
                // locale; double.MinValue is written as -1.7976931348623157E+308.
                AppendText(doc, node, "Minimum", m_minimum.ToString("R", CultureInfo.InvariantCulture));
                AppendText(doc, node, "Maximum", m_maximum.ToString("R", CultureInfo.InvariantCulture));
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            if (node == null)
            {
                return;
            }
            m_message = ReadText(node, "Message", m_message);
            // A missing child parses the current bound back; text that is not a number makes
            // double.Parse throw.
            m_minimum = double.Parse(ReadText(node, "Minimum", m_minimum.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            m_maximum = double.Parse(ReadText(node, "Maximum", m_maximum.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        /// <summary>The messages and the prompt, under the user input's own keys.</summary>
        internal override void GetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            aaUserInputAnimationLocalizations texts = translationItem != null ? translationItem[LocalizedType] as aaUserInputAnimationLocalizations : null;
            // As in the base, texts are handed out only for a discrete display, so the prompt
            // message reaches localization only then as well.
            if (texts != null && HasLocalizableText)
            {
                texts.SetValue(aaUserInputAnimationLocalizedTypes.TrueMessage, m_trueMessage);
                texts.SetValue(aaUserInputAnimationLocalizedTypes.FalseMessage, m_falseMessage);
                texts.SetValue(aaUserInputAnimationLocalizedTypes.Message, m_message);
                texts.ConsolidateListItems();
            }
        }

        internal override void SetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            aaUserInputAnimationLocalizations texts = translationItem != null ? translationItem[LocalizedType] as aaUserInputAnimationLocalizations : null;
            if (texts != null)
            {
                // Each missing key keeps its current text, and the shown text is refreshed
                // afterwards.
                m_trueMessage = LocalizedText(texts, aaUserInputAnimationLocalizedTypes.TrueMessage, m_trueMessage);
                m_falseMessage = LocalizedText(texts, aaUserInputAnimationLocalizedTypes.FalseMessage, m_falseMessage);
                m_message = LocalizedText(texts, aaUserInputAnimationLocalizedTypes.Message, m_message);
                UpdateText();
            }
        }
    }
}
