/*
 * Holds a colour-change animation's configuration, persists it, and evaluates it at run time,
 * leaving the result in fields for derived classes to apply. Configuration arrives through the
 * setters or through the binary or XML Load methods. Startup refreshes the use-default colours
 * from the element's style before base startup runs. Evaluate then records the boolean, or the
 * index of the breakpoint that holds, plus a quality flag. Breakpoint data lives in four parallel
 * arrays indexed together, with a separate count, so most loops are bounded by both the count and
 * each array's Length.
 */
using System;
using System.IO;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the fill, line and text colour animations. Discrete: the expression is true or
    /// false and picks the true or false colour. Analog: the value is compared with each
    /// breakpoint (value operator breakpoint); the last breakpoint that holds picks its colour,
    /// none picks the default. Bad quality leaves the element as it is. A colour marked
    /// use-default follows the element's own style (UpdateDefaults).
    /// </summary>
    internal abstract class aaColorChangeAnimation : aaAnimation
    {
        /// <summary>
        /// Element and attribute names shared by the XML Save and Load, so both sides of the format
        /// stay in step.
        /// </summary>
        private const string m_xmlElement_Expression = "Expression";
        private const string m_xmlAttribute_ColorChangeType = "ColorChangeType";
        private const string m_xmlElement_TrueColor = "TrueColor";
        private const string m_xmlElement_FalseColor = "FalseColor";
        private const string m_xmlElement_TrueColorUseDefault = "TrueColorUseDefault";
        private const string m_xmlElement_FalseColorUseDefault = "FalseColorUseDefault";
        private const string m_xmlElement_BreakPoint = "BreakPoint";
        private const string m_xmlAttribute_Operator = "Operator";
        private const string m_xmlAttribute_UseDefault = "UseDefault";
        private const string m_xmlElement_Color = "Color";

        /// <summary>
        /// Main expression; its value is read as a boolean in discrete mode and as a double in
        /// analog mode. The animation disposes it when it is replaced, cleared or disposed.
        /// </summary>
        protected aaExpression m_expression;
        internal aaColorChangeType m_colorChangeType = aaColorChangeType.Discrete;
        protected aaFillStyle m_trueColor;
        protected aaFillStyle m_falseColor;
        protected bool m_trueColorUseDefault;
        protected bool m_falseColorUseDefault;
        /// <summary>
        /// Kept apart from the array lengths: after SetBreakPointsAndColors the arrays may be
        /// shorter than this count, which is why reads check each Length as well.
        /// </summary>
        protected int m_breakpointCount;
        protected aaExpression[] m_breakpointExpressions = new aaExpression[0];
        protected aaBreakpointOperator[] m_breakpointOperators = new aaBreakpointOperator[0];
        protected aaFillStyle[] m_breakpointColors = new aaFillStyle[0];
        protected bool[] m_breakpointColorsUseDefault = new bool[0];
        /// <summary>
        /// Clone of the element's style captured by UpdateDefaults; it stays null until a style has
        /// been seen at least once.
        /// </summary>
        protected aaFillStyle m_defaultFillStyle;
        /// <summary>
        /// The owning element when it is a group, otherwise null.
        /// </summary>
        protected aaGroup m_groupElement;

        /// <summary>
        /// Results of the last Evaluate: the discrete boolean, the matching breakpoint index (-1
        /// when none holds), and whether the value could be used.
        /// </summary>
        protected bool m_bBoolData;
        protected int m_foundIndex = -1;
        protected bool m_qualityOk;

        /// <summary>
        /// The true colour starts as white and the false colour as black, matching what
        /// ClearConfigurationAndResetDefaultValues restores.
        /// </summary>
        protected aaColorChangeAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement)
        {
            m_groupElement = graphicElement as aaGroup;
            m_expression = new aaExpression();
            // The main expression must be an expression or a reference;
            // ClearConfigurationAndResetDefaultValues sets the same flag on its replacement.
            m_expression.ExpectedExpressionOrReference = true;
            m_trueColor = new aaFillStyle(aaColor.White);
            m_falseColor = new aaFillStyle(aaColor.Black);
        }

        public aaExpression Expression
        {
            get { return m_expression; }
            set
            {
                MarkModified();
                // Disposing only when the reference changes keeps a re-assigned current expression
                // usable; the old one is owned and released here.
                if (m_expression != null && !object.ReferenceEquals(m_expression, value))
                {
                    m_expression.Dispose();
                }
                m_expression = value;
            }
        }

        internal aaColorChangeType ColorChangeType
        {
            get { return m_colorChangeType; }
            set
            {
                MarkModified();
                m_colorChangeType = value;
            }
        }

        /// <summary>
        /// These accessors hand out the live arrays and styles, so edits made through them bypass
        /// MarkModified.
        /// </summary>
        internal aaFillStyle TrueColor { get { return m_trueColor; } }
        internal aaFillStyle FalseColor { get { return m_falseColor; } }
        internal int BreakpointCount { get { return m_breakpointCount; } }
        internal aaExpression[] BreakpointExpressions { get { return m_breakpointExpressions; } }
        internal aaFillStyle[] BreakpointColors { get { return m_breakpointColors; } }
        internal aaBreakpointOperator[] BreakpointOperators { get { return m_breakpointOperators; } }

        /// <summary>
        /// Flags the owning container as changed so an edit is noticed; it does nothing when the
        /// element or its container is absent.
        /// </summary>
        private void MarkModified()
        {
            if (m_graphicElement != null && m_graphicElement.m_container != null)
            {
                m_graphicElement.m_container.IsModified = true;
            }
        }

        /// <summary>Discrete configuration: the colours for true and false.</summary>
        internal void SetTrueFalseColors(aaFillStyle trueColor, aaFillStyle falseColor, bool trueColorUseDefault, bool falseColorUseDefault)
        {
            MarkModified();
            // Setting the colours also switches the mode, so a later Evaluate reads a boolean.
            m_colorChangeType = aaColorChangeType.Discrete;
            m_trueColor = trueColor;
            m_falseColor = falseColor;
            m_trueColorUseDefault = trueColorUseDefault;
            m_falseColorUseDefault = falseColorUseDefault;
        }

        /// <summary>
        /// Analog configuration: the arrays are kept by reference and must each hold
        /// breakpointCount entries.
        /// </summary>
        internal void SetBreakPointsAndColors(int breakpointCount, aaExpression[] breakpointExpressions, aaFillStyle[] breakpointColors,
            aaBreakpointOperator[] breakpointOperators, bool[] breakpointColorsUseDefault)
        {
            MarkModified();
            m_colorChangeType = aaColorChangeType.Analog;
            // The old breakpoint expressions are released before the new ones are stored, because
            // this animation owns them.
            DisposeBreakpointExpressions();
            m_breakpointCount = breakpointCount;
            // Null arrays become empty ones, so indexed reads fall back to their defaults instead
            // of failing. A null use-default array is sized to the count with every entry false.
            m_breakpointExpressions = breakpointExpressions ?? new aaExpression[0];
            m_breakpointColors = breakpointColors ?? new aaFillStyle[0];
            m_breakpointOperators = breakpointOperators ?? new aaBreakpointOperator[0];
            m_breakpointColorsUseDefault = breakpointColorsUseDefault ?? new bool[breakpointCount];
        }

        /// <summary>
        /// Disposes each non-null breakpoint expression and leaves an empty array behind, so a
        /// second call finds nothing to dispose.
        /// </summary>
        private void DisposeBreakpointExpressions()
        {
            foreach (aaExpression expression in m_breakpointExpressions)
            {
                if (expression != null)
                {
                    expression.Dispose();
                }
            }
            m_breakpointExpressions = new aaExpression[0];
        }

        /// <summary>The element style the animation changes (fill, line or text colour).</summary>
        protected abstract aaFillStyle GetElementStyle();

        /// <summary>Colours marked use-default take the element's current style.</summary>
        internal virtual void UpdateDefaults()
        {
            // When the element currently has no style, the previously captured default is kept
            // rather than cleared.
            aaFillStyle style = GetElementStyle();
            if (style != null)
            {
                m_defaultFillStyle = style.Clone();
            }
            if (m_defaultFillStyle == null)
            {
                return;
            }
            if (m_trueColorUseDefault)
            {
                // Each use-default colour gets its own clone, so changing one colour later does
                // not alter the others or the captured default.
                m_trueColor = m_defaultFillStyle.Clone();
            }
            if (m_falseColorUseDefault)
            {
                m_falseColor = m_defaultFillStyle.Clone();
            }
            // Bounded by the count and both array lengths, because SetBreakPointsAndColors does
            // not check that they agree.
            for (int i = 0; i < m_breakpointCount && i < m_breakpointColors.Length && i < m_breakpointColorsUseDefault.Length; i++)
            {
                if (m_breakpointColorsUseDefault[i])
                {
                    m_breakpointColors[i] = m_defaultFillStyle.Clone();
                }
            }
        }

        public override aaExpression[] Expressions
        {
            get
            {
                // Slot 0 always holds the main expression. In analog mode the breakpoint
                // expressions follow in order, nulls included. With two breakpoints the result has
                // length 3; in discrete mode it has length 1 even when breakpoints are stored.
                aaExpression[] expressions = new aaExpression[1 + (m_colorChangeType == aaColorChangeType.Analog ? m_breakpointExpressions.Length : 0)];
                expressions[0] = m_expression;
                if (m_colorChangeType == aaColorChangeType.Analog)
                {
                    Array.Copy(m_breakpointExpressions, 0, expressions, 1, m_breakpointExpressions.Length);
                }
                return expressions;
            }
        }

        public override string DescriptionText
        {
            // The base text, a space, and then the main expression's description.
            get { return DescribeExpression(base.DescriptionText + " ", m_expression); }
        }

        /// <summary>
        /// Returns the animation to its constructed state: discrete mode, white/black colours, no
        /// use-default flags, no breakpoints, and a fresh main expression.
        /// </summary>
        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();
            if (m_expression != null)
            {
                m_expression.Dispose();
            }
            m_expression = new aaExpression();
            m_expression.ExpectedExpressionOrReference = true;
            DisposeBreakpointExpressions();
            m_colorChangeType = aaColorChangeType.Discrete;
            m_breakpointCount = 0;
            m_breakpointColors = new aaFillStyle[0];
            m_breakpointOperators = new aaBreakpointOperator[0];
            m_breakpointColorsUseDefault = new bool[0];
            m_trueColor = new aaFillStyle(aaColor.White);
            m_falseColor = new aaFillStyle(aaColor.Black);
            m_trueColorUseDefault = false;
            m_falseColorUseDefault = false;
        }

        public override void Dispose()
        {
            // Setting the field to null keeps a repeated Dispose from disposing the same
            // expression twice.
            if (m_expression != null)
            {
                m_expression.Dispose();
                m_expression = null;
            }
            DisposeBreakpointExpressions();
            base.Dispose();
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // Defaults are refreshed before base startup, so colours marked use-default follow the
            // element's style at that moment.
            UpdateDefaults();
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        /// <summary>
        /// Reads the expression and, for analog, finds the breakpoint that holds. Updated when
        /// the value could be used; with bad quality m_qualityOk stays false and Apply changes
        /// nothing.
        /// </summary>
        public override aaDataValueUpdateStatus Evaluate()
        {
            // Cleared first, so every early return or failure leaves the quality flag false.
            m_qualityOk = false;
            if (m_expression == null || !m_expression.ValidateDataSources(Type, false))
            {
                // An expression with invalid data sources reports a status-only update, not a
                // value update.
                return aaDataValueUpdateStatus.UpdatedStatus;
            }
            try
            {
                if (m_colorChangeType == aaColorChangeType.Discrete)
                {
                    m_bBoolData = m_expression.m_expressionValue.Boolean;
                }
                else
                {
                    double value = m_expression.m_expressionValue.Double;
                    // Reset only in analog mode; in discrete mode the index keeps its last analog
                    // value.
                    m_foundIndex = -1;
                    // Every breakpoint is tested, and a later match overwrites an earlier one. For
                    // example, with value 75 and breakpoints >= 0, >= 50 and >= 90, indexes 0 and
                    // 1 hold, so m_foundIndex ends at 1.
                    for (int i = 0; i < m_breakpointCount && i < m_breakpointExpressions.Length; i++)
                    {
                        aaExpression breakpoint = m_breakpointExpressions[i];
                        // A breakpoint that is missing or has invalid sources is skipped instead
                        // of failing the whole evaluation.
                        if (breakpoint == null || !breakpoint.ValidateDataSources(Type, false))
                        {
                            continue;
                        }
                        // A missing operator is treated as >= here, although Save writes None for
                        // the same slot.
                        aaBreakpointOperator op = i < m_breakpointOperators.Length ? m_breakpointOperators[i] : aaBreakpointOperator.GreaterThanEqual;
                        if (Holds(value, op, breakpoint.m_expressionValue.Double))
                        {
                            m_foundIndex = i;
                        }
                    }
                }
                m_qualityOk = true;
                return aaDataValueUpdateStatus.Updated;
            }
            catch (Exception e)
            {
                // A value that cannot be read as the needed type lands here. The failure is
                // logged, the expression is put into the error state, and only a status update is
                // reported.
                Logger.LogTrace(string.Format("'{0}': the value of \"{1}\" cannot be used: {2}", GetType().FullName, m_expression.ExpressionString, e.Message));
                SetErrorState(m_expression);
                return aaDataValueUpdateStatus.UpdatedStatus;
            }
        }

        /// <summary>value op breakpoint.</summary>
        internal static bool Holds(double value, aaBreakpointOperator op, double breakpoint)
        {
            switch (op)
            {
                case aaBreakpointOperator.LessThan: return value < breakpoint;
                case aaBreakpointOperator.LessThanEqual: return value <= breakpoint;
                case aaBreakpointOperator.Equal: return value == breakpoint;
                case aaBreakpointOperator.GreaterThan: return value > breakpoint;
                case aaBreakpointOperator.GreaterThanEqual: return value >= breakpoint;
                default: return false;
            }
        }

        #region Persistence
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // Binary layout: mode, main expression, true and false styles, the two use-default
            // flags, the count, and then per breakpoint its expression, operator, colour and flag.
            // Load reads the fields in this same order.
            w.Write((int)m_colorChangeType);
            m_expression.Save(w);
            WriteStyle(w, m_trueColor);
            WriteStyle(w, m_falseColor);
            w.Write(m_trueColorUseDefault);
            w.Write(m_falseColorUseDefault);
            w.Write(m_breakpointCount);
            for (int i = 0; i < m_breakpointCount; i++)
            {
                (i < m_breakpointExpressions.Length && m_breakpointExpressions[i] != null ? m_breakpointExpressions[i] : new aaExpression()).Save(w);
                w.Write((int)(i < m_breakpointOperators.Length ? m_breakpointOperators[i] : aaBreakpointOperator.None));
                WriteStyle(w, i < m_breakpointColors.Length ? m_breakpointColors[i] : null);
                w.Write(i < m_breakpointColorsUseDefault.Length && m_breakpointColorsUseDefault[i]);
            }
        }

        /// <summary>
        /// A leading boolean marks whether a style follows, so a null style round-trips as null.
        /// </summary>
        private static void WriteStyle(BinaryWriter w, aaFillStyle style)
        {
            w.Write(style != null);
            if (style != null)
            {
                style.Save(w);
            }
        }

        private static aaFillStyle ReadStyle(BinaryReader r, uint graphicVersion)
        {
            return r.ReadBoolean() ? new aaFillStyle(r, graphicVersion) : null;
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_colorChangeType = (aaColorChangeType)r.ReadInt32();
            if (m_expression == null)
            {
                m_expression = new aaExpression();
            }
            m_expression.Load(r, graphicVersion, compiledBinaries);
            m_trueColor = ReadStyle(r, graphicVersion);
            m_falseColor = ReadStyle(r, graphicVersion);
            m_trueColorUseDefault = r.ReadBoolean();
            m_falseColorUseDefault = r.ReadBoolean();
            // The arrays are rebuilt at exactly the stored count, so after a load every array
            // length equals m_breakpointCount. A negative count makes the allocation throw.
            DisposeBreakpointExpressions();
            m_breakpointCount = r.ReadInt32();
            m_breakpointExpressions = new aaExpression[m_breakpointCount];
            m_breakpointOperators = new aaBreakpointOperator[m_breakpointCount];
            m_breakpointColors = new aaFillStyle[m_breakpointCount];
            m_breakpointColorsUseDefault = new bool[m_breakpointCount];
            for (int i = 0; i < m_breakpointCount; i++)
            {
                // Each breakpoint expression is constructed directly from the stream, replacing
                // the ones disposed above.
                m_breakpointExpressions[i] = new aaExpression(r, graphicVersion, compiledBinaries);
                m_breakpointOperators[i] = (aaBreakpointOperator)r.ReadInt32();
                m_breakpointColors[i] = ReadStyle(r, graphicVersion);
                m_breakpointColorsUseDefault[i] = r.ReadBoolean();
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            base.Save(doc, nodeIn, eFormat);
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlElement node = (XmlElement)nodeIn;
            // Configuration is written only when the format includes NonLocalizable; otherwise
            // only the base data goes out.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                node.SetAttribute(m_xmlAttribute_ColorChangeType, m_colorChangeType.ToString());
                AppendText(doc, node, m_xmlElement_Expression, m_expression.ExpressionString);
                AppendStyle(doc, node, m_xmlElement_TrueColor, m_trueColor, eFormat);
                AppendStyle(doc, node, m_xmlElement_FalseColor, m_falseColor, eFormat);
                AppendText(doc, node, m_xmlElement_TrueColorUseDefault, m_trueColorUseDefault.ToString());
                AppendText(doc, node, m_xmlElement_FalseColorUseDefault, m_falseColorUseDefault.ToString());
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    XmlElement breakpoint = doc.CreateElement(m_xmlElement_BreakPoint);
                    // Each breakpoint becomes a BreakPoint child with Operator and UseDefault
                    // attributes and Expression and Color children. Short arrays fall back to the
                    // same values as in the binary Save.
                    breakpoint.SetAttribute(m_xmlAttribute_Operator, (i < m_breakpointOperators.Length ? m_breakpointOperators[i] : aaBreakpointOperator.None).ToString());
                    breakpoint.SetAttribute(m_xmlAttribute_UseDefault, (i < m_breakpointColorsUseDefault.Length && m_breakpointColorsUseDefault[i]).ToString());
                    AppendText(doc, breakpoint, m_xmlElement_Expression, i < m_breakpointExpressions.Length && m_breakpointExpressions[i] != null ? m_breakpointExpressions[i].ExpressionString : string.Empty);
                    AppendStyle(doc, breakpoint, m_xmlElement_Color, i < m_breakpointColors.Length ? m_breakpointColors[i] : null, eFormat);
                    node.AppendChild(breakpoint);
                }
            }
        }

        private static void AppendText(XmlDocument doc, XmlNode parent, string name, string text)
        {
            XmlElement element = doc.CreateElement(name);
            element.InnerText = text;
            parent.AppendChild(element);
        }

        /// <summary>
        /// A null style writes no element at all. The XML ReadStyle then returns null, which is how
        /// null round-trips here.
        /// </summary>
        private static void AppendStyle(XmlDocument doc, XmlNode parent, string name, aaFillStyle style, aaXMLFormat eFormat)
        {
            if (style != null)
            {
                XmlElement element = doc.CreateElement(name);
                style.Save(doc, element, eFormat);
                parent.AppendChild(element);
            }
        }

        private static aaFillStyle ReadStyle(XmlNode parent, string name, uint graphicVersion)
        {
            XmlNode element = parent.SelectSingleNode(name);
            if (element == null)
            {
                return null;
            }
            // Starts from black, which the element's stored data then overwrites.
            aaFillStyle style = new aaFillStyle(aaColor.Black);
            style.Load(element, graphicVersion);
            return style;
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            if (node == null)
            {
                return;
            }
            // Without the ColorChangeType attribute nothing beyond the base data is read, and the
            // current configuration stays as it was.
            XmlNode type = node.Attributes.GetNamedItem(m_xmlAttribute_ColorChangeType);
            if (type == null)
            {
                return;
            }
            // Enum names are matched without regard to case, so "analog" and "Analog" both parse.
            m_colorChangeType = (aaColorChangeType)Enum.Parse(typeof(aaColorChangeType), type.Value, true);
            XmlNode expression = node.SelectSingleNode(m_xmlElement_Expression);
            if (expression != null)
            {
                m_expression.ExpressionString = expression.InnerText;
            }
            // An absent TrueColor or FalseColor element keeps the current colour rather than
            // setting it to null.
            m_trueColor = ReadStyle(node, m_xmlElement_TrueColor, graphicVersion) ?? m_trueColor;
            m_falseColor = ReadStyle(node, m_xmlElement_FalseColor, graphicVersion) ?? m_falseColor;
            XmlNode trueDefault = node.SelectSingleNode(m_xmlElement_TrueColorUseDefault);
            if (trueDefault != null)
            {
                m_trueColorUseDefault = bool.Parse(trueDefault.InnerText);
            }
            XmlNode falseDefault = node.SelectSingleNode(m_xmlElement_FalseColorUseDefault);
            if (falseDefault != null)
            {
                m_falseColorUseDefault = bool.Parse(falseDefault.InnerText);
            }
            XmlNodeList breakpoints = node.SelectNodes(m_xmlElement_BreakPoint);
            // Breakpoints are always replaced by those in the node; no BreakPoint children means
            // an empty configuration.
            DisposeBreakpointExpressions();
            m_breakpointCount = breakpoints.Count;
            m_breakpointExpressions = new aaExpression[m_breakpointCount];
            m_breakpointOperators = new aaBreakpointOperator[m_breakpointCount];
            m_breakpointColors = new aaFillStyle[m_breakpointCount];
            m_breakpointColorsUseDefault = new bool[m_breakpointCount];
            for (int i = 0; i < m_breakpointCount; i++)
            {
                XmlElement breakpoint = (XmlElement)breakpoints[i];
                // An absent Operator or UseDefault attribute yields an empty string, which
                // Enum.Parse and bool.Parse reject with an exception.
                m_breakpointOperators[i] = (aaBreakpointOperator)Enum.Parse(typeof(aaBreakpointOperator), breakpoint.GetAttribute(m_xmlAttribute_Operator), true);
                m_breakpointColorsUseDefault[i] = bool.Parse(breakpoint.GetAttribute(m_xmlAttribute_UseDefault));
                m_breakpointExpressions[i] = new aaExpression();
                XmlNode text = breakpoint.SelectSingleNode(m_xmlElement_Expression);
                // Only the expression text is restored here; a missing Expression child gives an
                // empty string.
                m_breakpointExpressions[i].ExpressionString = text != null ? text.InnerText : string.Empty;
                // Unlike the true and false colours, a missing Color child leaves this
                // breakpoint's colour null.
                m_breakpointColors[i] = ReadStyle(breakpoint, m_xmlElement_Color, graphicVersion);
            }
        }
        #endregion
    }
}
