using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of every animation of a graphic element. An animation owns the expressions it shows
    /// (Expressions); the base compiles, subscribes, registers and saves those expressions, routes
    /// the data changes of the subscription manager to them, and leaves Apply to the animation.
    /// </summary>
    public abstract class aaAnimation : ISubscriberClient, IExpressionDataChange, IDisposable, ICloneable
    {
        /// <summary>Value that no expression yields; marks "no value yet".</summary>
        public const int MAX_INT = int.MaxValue;

        private const string m_xmlAttribute_State = "State";

        protected internal aaGraphicElement m_graphicElement;
        protected internal aaAnimationState m_animationState = aaAnimationState.Enabled;
        protected internal aaAnimationDataType m_animationDataType = aaAnimationDataType.Undefined;
        protected internal bool m_hasErrors;
        protected internal Keys m_shortcutKey = Keys.None;
        private bool m_isCloning;

        protected aaAnimation(aaGraphicElement graphicElement)
        {
            m_graphicElement = graphicElement;
        }

        #region Identity
        /// <summary>Creates an unconfigured animation of the same kind for the same element.</summary>
        protected abstract aaAnimation CreateAnimation();

        public abstract aaAnimationType Type { get; }

        public virtual string DisplayName
        {
            get { return Type.ToString(); }
        }

        /// <summary>
        /// First part of the description every animation builds: its display name and whether it
        /// is enabled.
        /// </summary>
        public virtual string DescriptionText
        {
            get
            {
                string state = IsActive ? aaGraphicLibraryResource.GetString("Animation.Enabled")
                                        : aaGraphicLibraryResource.GetString("Animation.Disabled");
                return DisplayName + " (" + state + ").";
            }
        }

        public aaGraphicElement GraphicElement
        {
            get { return m_graphicElement; }
        }

        public aaAnimationState State
        {
            get { return m_animationState; }
            set { m_animationState = value; }
        }

        /// <summary>An animation takes part in compile and runtime only while it is enabled.</summary>
        public bool IsActive
        {
            get { return m_animationState == aaAnimationState.Enabled; }
            set
            {
                if (value)
                {
                    m_animationState = aaAnimationState.Enabled;
                }
                else if (m_animationState == aaAnimationState.Enabled)
                {
                    m_animationState = aaAnimationState.Disabled;
                }
            }
        }

        public aaAnimationDataType AnimationDataType
        {
            get { return m_animationDataType; }
        }

        public Keys ShortcutKey
        {
            get { return m_shortcutKey; }
        }

        /// <summary>Set by the animation list while it loads a copy of an animation.</summary>
        internal bool IsCloning
        {
            get { return m_isCloning; }
            set { m_isCloning = value; }
        }

        public virtual bool HasErrors
        {
            get { return m_hasErrors; }
            set { m_hasErrors = value; }
        }

        /// <summary>
        /// Every expression configured in the animation; never null, null entries are skipped.
        /// </summary>
        public virtual aaExpression[] Expressions
        {
            get { return new aaExpression[0]; }
        }

        /// <summary>Expressions, or none when an animation hands out null.</summary>
        private aaExpression[] ConfiguredExpressions
        {
            get { return Expressions ?? new aaExpression[0]; }
        }

        public virtual bool SupportsMouseEvents { get { return false; } }
        public virtual bool SupportsKeyboardEvents { get { return false; } }
        public virtual bool SupportsMouseDownEvents { get { return false; } }

        /// <summary>Hierarchical name of the owning element, for status texts.</summary>
        internal string HierarchicalName
        {
            get { return m_graphicElement != null ? m_graphicElement.HierarchicalName : string.Empty; }
        }

        /// <summary>Tag name of the object that owns the graphic, for status texts.</summary>
        internal string OwningObjectName
        {
            get
            {
                if (m_graphicElement != null && m_graphicElement.m_container != null)
                {
                    return m_graphicElement.m_container.OwningObjectTagname ?? string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>Design or run mode of the graphic the animation is in.</summary>
        internal aaDesignMode DesignMode
        {
            get
            {
                return m_graphicElement != null && m_graphicElement.m_container != null
                    ? m_graphicElement.m_container.DesignMode
                    : aaDesignMode.Design;
            }
        }

        internal bool IsInPrimaryLocale
        {
            get { return m_graphicElement == null || m_graphicElement.IsInPrimaryLocale; }
        }
        #endregion

        #region Lifetime
        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A copy with the same configuration: the animation is saved and loaded into a new
        /// instance of its own kind.
        /// </summary>
        public virtual object Clone()
        {
            aaAnimation copy = CreateAnimation();
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter w = new BinaryWriter(stream);
                Save(w);
                w.Flush();
                stream.Position = 0;
                copy.IsCloning = true;
                copy.Load(new BinaryReader(stream), aaGraphicVersion.LatestVersion, null);
                copy.IsCloning = false;
            }
            return copy;
        }

        /// <summary>Resets the base state; animations reset their own settings and call this.</summary>
        public virtual void ClearConfigurationAndResetDefaultValues()
        {
            m_animationState = aaAnimationState.Enabled;
            m_hasErrors = false;
        }

        /// <summary>Binds the animation to the given tag; only animations with one expression take it.</summary>
        public virtual void SetupTestCode(string p_tagString)
        {
            m_animationState = aaAnimationState.Enabled;
        }
        #endregion

        #region Compile
        /// <summary>
        /// Compiles every configured expression as an animation expression. Errors go to
        /// compiledData.Errors, each prefixed with the element and animation names.
        /// </summary>
        public virtual bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
        {
            bool ok = true;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression == null)
                {
                    continue;
                }
                string error;
                if (!expression.Compile(compiler, hostingElement, aaCompileContext.Animation, ignoreConstants, compiledData, out error))
                {
                    ok = false;
                    if (!string.IsNullOrEmpty(error))
                    {
                        if (compiledData != null && compiledData.Errors != null)
                        {
                            compiledData.Errors.Add(FormatErrorMessage(error));
                        }
                        else
                        {
                            expression.ErrorString = FormatErrorMessage(error);
                        }
                    }
                }
            }
            m_hasErrors = !ok;
            return ok;
        }

        /// <summary>Animations without client scripts have nothing to compile here.</summary>
        public virtual bool CompileClientScripts(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData)
        {
            return true;
        }

        /// <summary>"Element.Animation: message", the form every compile error is reported in.</summary>
        internal string FormatErrorMessage(string message)
        {
            string elementName = m_graphicElement != null ? m_graphicElement.Name : string.Empty;
            return string.Format("{0}.{1}: {2}", elementName, DisplayName, message);
        }

        internal virtual void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null)
                {
                    expression.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
                }
            }
        }
        #endregion

        #region Runtime
        /// <summary>
        /// Starts every expression; those that read data are subscribed with this animation as
        /// the receiver, constants are evaluated and applied once.
        /// </summary>
        internal virtual void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            if (!IsActive)
            {
                return;
            }
            bool evaluateNow = false;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression == null)
                {
                    continue;
                }
                expression.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
                if (expression.HasExternalDataSources && p_aaSubscriptionManager != null)
                {
                    p_aaSubscriptionManager.SubscribeExpression(expression, p_aaOwningElement, this, this, p_owningObject);
                }
                else
                {
                    evaluateNow = true;
                }
            }
            if (evaluateNow)
            {
                aaDataValueUpdateStatus status = Evaluate();
                if (status != aaDataValueUpdateStatus.NoChange && status != aaDataValueUpdateStatus.Error)
                {
                    Apply();
                }
            }
        }

        /// <summary>Called once the whole graphic has started.</summary>
        internal virtual void Started()
        {
        }

        internal virtual void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (!IsActive || p_aaSubscriptionManager == null)
            {
                return;
            }
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null && expression.HasExternalDataSources)
                {
                    p_aaSubscriptionManager.UnsubscribeExpression(expression, p_aaOwningElement, this);
                }
            }
        }

        internal virtual void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (!IsActive || p_aaSubscriptionManager == null)
            {
                return;
            }
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null && expression.HasExternalDataSources)
                {
                    p_aaSubscriptionManager.RegisterExpression(expression);
                }
            }
        }

        internal virtual void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (!IsActive || p_aaSubscriptionManager == null)
            {
                return;
            }
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null && expression.HasExternalDataSources)
                {
                    p_aaSubscriptionManager.UnregisterExpression(expression);
                }
            }
        }

        /// <summary>
        /// A new value of one data source: every expression that reads that source takes it and
        /// re-evaluates. The result tells the manager whether Evaluate and Apply must follow.
        /// </summary>
        public virtual aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality,
            ref aaDataStatus p_mxStatus, ref string p_description)
        {
            aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null)
                {
                    result |= expression.UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);
                }
            }
            if ((result & aaDataValueUpdateStatus.Updated) != 0)
            {
                return aaDataValueUpdateStatus.Updated;
            }
            return result;
        }

        /// <summary>
        /// Reports Updated when any expression holds a new value with usable data sources.
        /// </summary>
        public virtual aaDataValueUpdateStatus Evaluate()
        {
            aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null && expression.m_expressionValueChanged && expression.ValidateDataSources(Type, false))
                {
                    result = aaDataValueUpdateStatus.Updated;
                }
            }
            return result;
        }

        /// <summary>Shows the evaluated values on the element; the base has none of its own.</summary>
        public virtual void Apply()
        {
        }

        void ISubscriberClient.Register(ref aaExpression p_aaExpression)
        {
        }

        void ISubscriberClient.Unregister(ref aaExpression p_aaExpression)
        {
        }
        #endregion

        #region Status
        internal virtual bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            bool hasError = false;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression == null)
                {
                    continue;
                }
                if (p_simple)
                {
                    hasError |= expression.GetStatus(ref p_aaErrorStatus, p_simple, " ", " ", " ");
                }
                else
                {
                    hasError |= expression.GetStatus(ref p_aaErrorStatus, p_simple, HierarchicalName, OwningObjectName, DisplayName);
                }
            }
            return hasError;
        }

        /// <summary>The worst error state and quality of all expressions.</summary>
        internal virtual bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality)
        {
            bool hasError = false;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null)
                {
                    hasError |= expression.GetStatusSimple(ref p_aaErrorState, ref p_quality);
                }
            }
            return hasError;
        }

        internal virtual bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple)
        {
            bool hasError = false;
            foreach (aaExpression expression in ConfiguredExpressions)
            {
                if (expression != null)
                {
                    hasError |= expression.GetExpressionStatus(ref p_aaExpressionStatus, DisplayName);
                }
            }
            return hasError;
        }
        #endregion

        #region Persistence
        /// <summary>The base writes the animation state; each animation writes its settings after it.</summary>
        public virtual void Save(BinaryWriter w)
        {
            w.Write((short)m_animationState);
        }

        public virtual void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            m_animationState = (aaAnimationState)r.ReadInt16();
        }

        public virtual void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc != null && nodeIn != null && (eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                XmlAttribute attribute = doc.CreateAttribute(m_xmlAttribute_State);
                attribute.Value = m_animationState.ToString();
                nodeIn.Attributes.SetNamedItem(attribute);
            }
        }

        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            if (node != null && node.Attributes != null)
            {
                XmlNode attribute = node.Attributes.GetNamedItem(m_xmlAttribute_State);
                if (attribute != null)
                {
                    m_animationState = (aaAnimationState)Enum.Parse(typeof(aaAnimationState), attribute.Value, true);
                }
            }
        }
        #endregion

        #region Localization
        /// <summary>True when the animation holds text that is translated per locale.</summary>
        internal virtual bool HasLocalizableText
        {
            get { return false; }
        }

        internal virtual bool CheckLocalizedContent(aaLocalizedElementLocale localizedLocale)
        {
            return true;
        }

        internal virtual void ResyncLocale(aaLocalizedElement element)
        {
        }

        internal virtual void GetLocalizedText(aaLocalizedElementLocale translationItem)
        {
        }

        internal virtual void SetLocalizedText(aaLocalizedElementLocale translationItem)
        {
        }
        #endregion

        #region Input
        internal virtual bool OnMouseDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e) { return false; }
        internal virtual bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e) { return false; }
        internal virtual bool OnMouseMove(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e) { return false; }
        internal virtual bool OnMouseHover(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e) { return false; }
        internal virtual bool OnMouseLeave(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e) { return false; }
        internal virtual bool OnDoubleClick(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, EventArgs e) { return false; }
        internal virtual bool OnKeyDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, KeyEventArgs e) { return false; }
        internal virtual bool OnKeyUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, KeyEventArgs e) { return false; }
        #endregion

        #region Helpers
        /// <summary>The text followed by the expression the animation is configured for, or by the note that it has none.</summary>
        protected static string DescribeExpression(string text, aaExpression expression)
        {
            if (expression == null || expression.ExpressionString.Length == 0)
            {
                return text + aaGraphicLibraryResource.GetString("Animation.NoExpression") + ". ";
            }
            return text + aaGraphicLibraryResource.GetString("Animation.ConfgFor") + " \"" + expression.ExpressionString + "\". ";
        }

        /// <summary>
        /// Writes data to the one reference of the expression; false when the expression has not
        /// exactly one data source, that source is not subscribed, or there is no element.
        /// </summary>
        protected bool WriteToReference(aaExpression expression, aaData data)
        {
            if (expression.m_dataSourceList.Count != 1 || m_graphicElement == null)
            {
                return false;
            }
            aaDataSource source = (aaDataSource)expression.m_dataSourceList[0];
            if (source.m_dataSourceID < 0)
            {
                return false;
            }
            aaQuality quality = new aaQuality(OpcQualityMask.QualityGood);
            DateTime time = DateTime.Now;
            return m_graphicElement.WriteData(source.m_dataSourceID, data, ref quality, ref time, m_graphicElement, 0, null);
        }

        /// <summary>
        /// Maps value from [valueLow, valueHigh] onto [outLow, outHigh], clamped to the output
        /// range. A zero-width input range gives outLow.
        /// </summary>
        public static float GetInBoundScaledValue(double value, double valueLow, double valueHigh, double outLow, double outHigh)
        {
            if (valueHigh == valueLow)
            {
                return (float)outLow;
            }
            double fraction = (value - valueLow) / (valueHigh - valueLow);
            if (fraction < 0)
            {
                fraction = 0;
            }
            else if (fraction > 1)
            {
                fraction = 1;
            }
            return (float)(outLow + fraction * (outHigh - outLow));
        }

        /// <summary>
        /// Marks every data source of the expression as bad after its value could not be used.
        /// </summary>
        internal static void SetErrorState(aaExpression expression)
        {
            if (expression == null || expression.DataSourceValueStatus == null)
            {
                return;
            }
            foreach (aaDataValueStatus status in expression.DataSourceValueStatus)
            {
                if (status != null)
                {
                    status.Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                    status.Status.Category = aaDataStatusCategory.DataConversionError;
                }
            }
        }

        /// <summary>
        /// True when the expression holds a new value whose data sources are usable for the
        /// given animation type.
        /// </summary>
        internal static bool ShouldProcessReference(aaExpression expression, aaAnimationType type)
        {
            return expression != null && expression.m_expressionValueChanged && expression.ValidateDataSources(type, false);
        }
        #endregion
    }
}
