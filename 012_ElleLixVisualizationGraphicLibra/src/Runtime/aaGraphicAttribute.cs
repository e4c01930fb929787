/*
 * Custom properties of a graphic: each aaGraphicAttribute keeps its configured text in an
 * aaExpression, sorts that text into a constant, a reference to a sibling property, or an
 * expression, and compiles it against the owning element. At runtime Startup subscribes an
 * expression that has external data sources with the attribute itself as receiver. Subscribers
 * record data source IDs through Subscribe, and OnDataChange or Evaluate drops every cached script
 * value and forces the manager to update each recorded ID. Shutdown uses the manager and element
 * stored by Startup. aaGraphicAttributeCustomProperty shows an attribute in a property grid and
 * writes through the element when it can.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A custom property of a graphic: a named value of a data type, given as a constant, a
    /// reference or an expression. Its value is a data source for the graphic's animations and
    /// scripts: each subscription gets a handle, and a new value makes the subscription manager
    /// read it again. An override in an embedded symbol keeps its base attribute.
    /// </summary>
    public class aaGraphicAttribute : IExpressionDataChange, ISubscriberClient, IDisposable
    {
        /// <summary>
        /// Internal and so writable inside the assembly; the constructor turns a null name into an
        /// empty one.
        /// </summary>
        internal string m_name;
        /// <summary>
        /// Holds the configured text behind Value and, once compiled or started, the current value
        /// and quality read by GetValueAndQuality.
        /// </summary>
        private aaExpression m_expression = new aaExpression();
        private aaDataType m_dataType = aaDataType.String;
        private aaGraphicAttributeVisibility m_visibility = aaGraphicAttributeVisibility.Public;
        private string m_description = string.Empty;
        private bool m_locked;
        private bool m_hasErrors;
        private int m_id;
        internal bool m_isOKToSetLocaleString = true;
        internal aaGraphicAttributeManager m_parent;
        /// <summary>
        /// Followed to the end of the chain by BaseAttributeNumericScopedHierarchialName; Save
        /// writes only its name.
        /// </summary>
        private aaGraphicAttribute m_baseAttribute;
        private string m_referenceName = string.Empty;

        /// <summary>
        /// Data source IDs of current subscribers, kept free of repeats by Subscribe; OnDataChange
        /// forces an update for each one.
        /// </summary>
        private readonly List<int> m_dataSourceIDs = new List<int>();
        /// <summary>
        /// Per caller context, the value a script last wrote through CachedScriptData; cleared on
        /// every data change and at shutdown, so a script sees its own write only until the next
        /// change.
        /// </summary>
        private readonly Dictionary<object, aaData> m_cachedScriptData = new Dictionary<object, aaData>();
        private aaDataSubscriptionManager m_subscriptionManager;
        private aaGraphicElement m_runtimeElement;

        public aaGraphicAttribute(string name, aaDataType dataType, string value)
        {
            m_name = name ?? string.Empty;
            m_dataType = dataType;
            // Goes through the Value setter, so a null value becomes empty text.
            Value = value;
        }

        #region Configuration
        public string Name
        {
            get { return m_name; }
        }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public aaDataType DataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        /// <summary>The value as configured: the text of the constant, reference or expression.</summary>
        public string Value
        {
            get { return m_expression.ExpressionString; }
            set { m_expression.ExpressionString = value ?? string.Empty; }
        }

        public aaExpression Expression
        {
            get { return m_expression; }
        }

        public aaGraphicAttributeVisibility Visibility
        {
            get { return m_visibility; }
            set { m_visibility = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value ?? string.Empty; }
        }

        /// <summary>A locked value cannot be overridden in an instance.</summary>
        public bool Locked
        {
            get { return m_locked; }
            set { m_locked = value; }
        }

        public bool HasErrors
        {
            get { return m_hasErrors; }
            set { m_hasErrors = value; }
        }

        public aaGraphicAttributeManager Parent
        {
            get { return m_parent; }
        }

        /// <summary>The attribute of the symbol this one overrides, or null.</summary>
        public aaGraphicAttribute BaseAttribute
        {
            get { return m_baseAttribute; }
            internal set { m_baseAttribute = value; }
        }

        public string ReferenceName
        {
            get { return m_referenceName; }
            set { m_referenceName = value ?? string.Empty; }
        }

        /// <summary>The element whose custom property this is.</summary>
        public aaGraphicElement GraphicElement
        {
            // Null while the attribute belongs to no manager.
            get { return m_parent != null ? m_parent.m_parentElement : null; }
        }

        /// <summary>
        /// Constant, a reference to another custom property of the same graphic, or a
        /// reference or expression over data.
        /// </summary>
        public aaGraphicAttributeType Type
        {
            get
            {
                string value = Value.Trim();
                // A reference needs a manager, non-empty trimmed text and a property that the
                // manager's Get returns for that text; text naming this attribute itself is
                // excluded, so "Speed" with value "Speed" falls through to constant or expression.
                if (m_parent != null && value.Length > 0 && m_parent.Get(value) != null && !string.Equals(value, m_name, StringComparison.OrdinalIgnoreCase))
                {
                    return aaGraphicAttributeType.Reference;
                }
                return IsConstant ? aaGraphicAttributeType.Constant : aaGraphicAttributeType.Expression;
            }
        }

        public bool IsConstant
        {
            // Reads as A || (B && C): constant when compiled as one, or when there are no external
            // data sources and the text is empty or a literal; "12.5" with no sources is constant,
            // "Tank.Level" is not.
            get { return m_expression.ExpressionType == aaExpressionType.Constant || !m_expression.HasExternalDataSources && !IsReferenceText; }
        }

        private bool IsReferenceText
        {
            get
            {
                string value = Value.Trim();
                object dummy;
                // Empty text is never reference text.
                return value.Length > 0 && !LooksConstant(value, out dummy);
            }
        }

        /// <summary>
        /// literal is always left null; callers use only the returned bool.
        /// </summary>
        private static bool LooksConstant(string value, out object literal)
        {
            double number;
            literal = null;
            // Invariant culture with Float style, so "1.5" is a number on every locale while "1,5"
            // is not.
            if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)) return true;
            if (value.StartsWith("\"") && value.EndsWith("\"")) return true;
            // Case-insensitive, so "TRUE" and "False" count as literals.
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "false", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsReferenceOrExpression
        {
            get { return !IsConstant; }
        }

        /// <summary>A reference or expression with no text reads no data.</summary>
        public bool HasEmptyReference
        {
            // Only for non-string types: an empty string-typed value is just an empty constant.
            get { return Value.Trim().Length == 0 && m_dataType != aaDataType.String; }
        }

        public bool HasExternalDataSources
        {
            get { return m_expression.HasExternalDataSources; }
        }

        /// <summary>A value can be written unless the attribute is locked.</summary>
        public bool CanSetValue
        {
            get { return !m_locked; }
        }

        public string LocalizationID
        {
            // Example: the root of the base chain scopes to "Group1.Speed" and this attribute's ID
            // is 7, giving "Group1.Speed|7"; the ID is this attribute's own, not the root's.
            get { return BaseAttributeNumericScopedHierarchialName + "|" + m_id.ToString(); }
        }

        /// <summary>Name of the base attribute, scoped by the element that owns it.</summary>
        public string BaseAttributeNumericScopedHierarchialName
        {
            get
            {
                aaGraphicAttribute root = this;
                // Every override in a chain thus reports the scoped name of the attribute that has
                // no base.
                while (root.m_baseAttribute != null)
                {
                    root = root.m_baseAttribute;
                }
                return root.ScopedHierarchicalName();
            }
        }

        public string ScopedHierarchicalName()
        {
            aaGraphicElement element = GraphicElement;
            // No element, or a top-level container with no parent container, gives the bare name;
            // otherwise the element's hierarchical name is prefixed, as in "Group1.Speed".
            if (element == null || element is aaGraphicContainer && element.ParentContainer == null)
            {
                return m_name;
            }
            return element.HierarchicalName + "." + m_name;
        }

        /// <summary>The name as seen from the given element.</summary>
        public string ScopedHierarchicalName(aaGraphicElement scope)
        {
            aaGraphicElement element = GraphicElement;
            // Only one level is added, using the element's Name rather than its hierarchical name.
            if (element == null || object.ReferenceEquals(element, scope))
            {
                return m_name;
            }
            return element.Name + "." + m_name;
        }
        #endregion

        #region Compile
        /// <summary>Compiles the value against the owning element; a constant keeps its text.</summary>
        public bool Compile(aaCompiledData compiledData)
        {
            string error = string.Empty;
            bool ok;
            // Empty text, and string-typed text that does not look like a reference, become a
            // compiled constant without the compiler; a string value "\"abc\"" stores abc, while a
            // numeric "12" goes to the compiler.
            if (Value.Trim().Length == 0 || m_dataType == aaDataType.String && !IsReferenceText)
            {
                m_expression.SetCompiledConstant(ConvertConstant(Value));
                ok = true;
            }
            else
            {
                m_expression.AllowEmpty = true;
                // The compiler comes from the manager, or is null when the attribute has none.
                ok = m_expression.Compile(m_parent != null ? m_parent.Compiler : null, GraphicElement, aaCompileContext.CustomProperty, false, compiledData, out error);
            }
            // A successful compile still fails when the reference chain loops or the expression
            // reads a source tagged with this attribute's name.
            if (ok && CheckForCircularReference(GraphicElement, out error))
            {
                ok = false;
            }
            // HasErrors reflects only the latest compile.
            m_hasErrors = !ok;
            if (!ok && compiledData != null)
            {
                // Errors are prefixed with the name, as in "Speed: <error>".
                compiledData.AddErrorString(string.Format("{0}: {1}", m_name, error));
            }
            return ok;
        }

        /// <summary>The constant text in the attribute's data type.</summary>
        private object ConvertConstant(string text)
        {
            string value = text.Trim();
            // Length of at least 2 keeps a lone quote intact; one surrounding pair is removed.
            if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
            {
                value = value.Substring(1, value.Length - 2);
            }
            try
            {
                aaData data = new aaData(value);
                // Empty text gives the type's default value; any other text is converted by
                // aaData, and a conversion exception returns the stripped text as it is.
                return value.Length == 0 ? aaData.GetDefaultValueBasedOnType(m_dataType) : data.GetValueBasedOnType(m_dataType);
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>True (with a message) when the value refers back to this attribute.</summary>
        public bool CheckForCircularReference(aaGraphicElement element, out string message)
        {
            message = string.Empty;
            // Visited attributes are listed so a loop is caught: with A → B → A the list holds A
            // and B when A comes up again.
            List<aaGraphicAttribute> seen = new List<aaGraphicAttribute>();
            aaGraphicAttribute current = this;
            while (current != null && current.Type == aaGraphicAttributeType.Reference)
            {
                if (seen.Contains(current))
                {
                    message = string.Format("The custom property {0} refers to itself.", m_name);
                    return true;
                }
                seen.Add(current);
                // current.m_parent is non-null here because Type only returns Reference when a
                // manager exists and its Get found the target.
                current = current.m_parent.Get(current.Value.Trim());
            }
            // Also catches an expression naming this attribute directly: any data source whose tag
            // equals the name, ignoring case.
            foreach (aaDataSource source in m_expression.m_dataSourceList)
            {
                if (string.Equals(source.m_dataSourceTag, m_name, StringComparison.OrdinalIgnoreCase))
                {
                    message = string.Format("The custom property {0} refers to itself.", m_name);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Runtime
        /// <summary>
        /// Starts the value: a reference or expression is subscribed with this attribute as the
        /// receiver of its changes.
        /// </summary>
        internal void Startup(aaDataSubscriptionManager subscriptionManager, aaGraphicContainer parentContainer, aaGraphicContainer owningContainer,
            aaGraphicElement owningElement, object mxCallback, string owningObject)
        {
            // Kept for Shutdown and OnDataChange.
            m_subscriptionManager = subscriptionManager;
            m_runtimeElement = owningElement ?? GraphicElement;
            // A value that has no external sources and is not yet a constant is compiled here
            // without collected data, so only HasErrors records a failure.
            if (!m_expression.HasExternalDataSources && m_expression.ExpressionType != aaExpressionType.Constant)
            {
                Compile(null);
            }
            m_expression.Startup(subscriptionManager, parentContainer, owningContainer, m_runtimeElement, owningObject);
            if (subscriptionManager != null && m_expression.HasExternalDataSources && m_runtimeElement != null)
            {
                // The attribute is both change receiver and subscriber client; OnDataChangeValue
                // passes incoming values into the expression.
                subscriptionManager.SubscribeExpression(m_expression, m_runtimeElement, this, this, owningObject);
            }
        }

        internal void OnShow(aaDataSubscriptionManager subscriptionManager)
        {
            if (subscriptionManager != null && m_expression.HasExternalDataSources)
            {
                // Show and hide only register or unregister the expression; the subscription made
                // at Startup stays.
                subscriptionManager.RegisterExpression(m_expression);
            }
        }

        internal void OnHide(aaDataSubscriptionManager subscriptionManager)
        {
            if (subscriptionManager != null && m_expression.HasExternalDataSources)
            {
                subscriptionManager.UnregisterExpression(m_expression);
            }
        }

        internal void Shutdown()
        {
            if (m_subscriptionManager != null && m_expression.HasExternalDataSources)
            {
                // Uses the manager and element stored by Startup, so before Startup nothing is
                // unsubscribed; cached script values are dropped in every case.
                m_subscriptionManager.UnsubscribeExpression(m_expression, m_runtimeElement, this);
            }
            m_cachedScriptData.Clear();
        }

        /// <summary>A subscription to the value; the handle is the subscription's data source.</summary>
        internal int Subscribe(int dataSourceID, out string tag)
        {
            // The tag is the scoped name and the handle is the given ID itself; a repeated ID is
            // recorded once.
            tag = ScopedHierarchicalName();
            if (!m_dataSourceIDs.Contains(dataSourceID))
            {
                m_dataSourceIDs.Add(dataSourceID);
            }
            return dataSourceID;
        }

        internal bool IsSubscribedBy(int handle)
        {
            return m_dataSourceIDs.Contains(handle);
        }

        internal bool Unsubscribe(int dataSourceID)
        {
            // False when the handle was not subscribed.
            return m_dataSourceIDs.Remove(dataSourceID);
        }

        /// <summary>Every subscription reads the value again on the next data update.</summary>
        internal void OnDataChange()
        {
            m_cachedScriptData.Clear();
            aaDataSubscriptionManager manager = m_subscriptionManager;
            // Before Startup the manager is taken from the element's container, when there is one.
            if (manager == null && GraphicElement != null && GraphicElement.m_container != null)
            {
                manager = GraphicElement.m_container.SubscriptionManager;
            }
            if (manager == null)
            {
                return;
            }
            // Iterates over a copy so the loop is unaffected if the list changes during an update.
            foreach (int dataSourceID in m_dataSourceIDs.ToArray())
            {
                manager.ForceDataUpdate(dataSourceID);
            }
        }

        /// <summary>A constant's new value reaches the subscriptions.</summary>
        internal void Evaluate()
        {
            // The expression is flagged as changed before subscribers are forced to read it.
            m_expression.m_expressionValueChanged = true;
            OnDataChange();
        }

        /// <summary>
        /// The value a script sees: its own last write when it made one, else the current value.
        /// True when the value is present and of good quality.
        /// </summary>
        internal bool GetValueAndQuality(object callerContext, out aaData value, out aaQuality quality)
        {
            quality = new aaQuality();
            aaData cached;
            // A cached write is returned only for a non-null context and is always reported as
            // good quality.
            if (callerContext != null && m_cachedScriptData.TryGetValue(callerContext, out cached))
            {
                value = cached;
                quality.Quality = OpcQualityMask.QualityGood;
                return true;
            }
            // A constant with no value or an empty one is rebuilt from its text, so reading works
            // before any compile.
            if (m_expression.ExpressionType == aaExpressionType.Constant && (m_expression.m_expressionValue == null || m_expression.m_expressionValue.IsEmpty))
            {
                m_expression.SetCompiledConstant(ConvertConstant(Value));
            }
            value = m_expression.m_expressionValue;
            if (IsConstant)
            {
                quality.Quality = OpcQualityMask.QualityGood;
            }
            else
            {
                m_expression.GetQuality(ref quality);
            }
            // True only for a non-null, non-empty value of good quality.
            return value != null && !value.IsEmpty && quality.IsGood;
        }

        internal void CachedScriptData(object callerContext, aaData value)
        {
            if (callerContext != null && value != null)
            {
                // A null context or value is ignored; a new write replaces the previous entry for
                // that context.
                m_cachedScriptData[callerContext] = value.Clone();
            }
        }

        public aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality, ref aaDataStatus p_mxStatus, ref string p_description)
        {
            return m_expression.UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);
        }

        aaDataValueUpdateStatus IExpressionDataChange.Evaluate()
        {
            // Always reports Updated.
            return aaDataValueUpdateStatus.Updated;
        }

        public void Apply()
        {
            OnDataChange();
        }

        /// <summary>
        /// Nothing to do on register or unregister.
        /// </summary>
        void ISubscriberClient.Register(ref aaExpression p_aaExpression)
        {
        }

        void ISubscriberClient.Unregister(ref aaExpression p_aaExpression)
        {
        }
        #endregion

        #region Status
        internal bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            // True when the expression reports a status or the last compile failed; the label is
            // the animation type followed by the name.
            return m_expression.GetStatus(ref p_aaErrorStatus, p_simple, hierarchicalName, owningObjectName, animationType + " " + m_name) || m_hasErrors;
        }

        internal bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, string animationType)
        {
            return m_expression.GetExpressionStatus(ref p_aaExpressionStatus, animationType + " " + m_name);
        }
        #endregion

        #region Persistence and copies
        internal void Save(BinaryWriter w)
        {
            // Load reads these fields in the same order; the base attribute is stored by name
            // only, empty when there is none.
            w.Write(m_name);
            w.Write((int)m_dataType);
            w.Write(Value);
            w.Write((int)m_visibility);
            w.Write(m_description);
            w.Write(m_locked);
            w.Write(m_id);
            w.Write(m_referenceName);
            w.Write(m_baseAttribute != null ? m_baseAttribute.m_name : string.Empty);
        }

        /// <summary>
        /// graphicVersion is not read here; baseName is handed back for the caller to resolve into
        /// BaseAttribute.
        /// </summary>
        internal static aaGraphicAttribute Load(BinaryReader r, uint graphicVersion, out string baseName)
        {
            string name = r.ReadString();
            aaDataType type = (aaDataType)r.ReadInt32();
            aaGraphicAttribute attribute = new aaGraphicAttribute(name, type, r.ReadString());
            attribute.m_visibility = (aaGraphicAttributeVisibility)r.ReadInt32();
            attribute.m_description = r.ReadString();
            attribute.m_locked = r.ReadBoolean();
            attribute.m_id = r.ReadInt32();
            attribute.m_referenceName = r.ReadString();
            baseName = r.ReadString();
            return attribute;
        }

        public aaGraphicAttribute Clone()
        {
            // Built from the text, so the copy has a fresh expression with no compiled value,
            // subscriptions or cached script data; the base attribute is shared.
            aaGraphicAttribute copy = new aaGraphicAttribute(m_name, m_dataType, Value);
            copy.m_visibility = m_visibility;
            copy.m_description = m_description;
            copy.m_locked = m_locked;
            copy.m_id = m_id;
            copy.m_referenceName = m_referenceName;
            copy.m_baseAttribute = m_baseAttribute;
            copy.m_isOKToSetLocaleString = m_isOKToSetLocaleString;
            return copy;
        }

        public void Dispose()
        {
            if (m_expression != null)
            {
                m_expression.Dispose();
            }
            m_dataSourceIDs.Clear();
            m_cachedScriptData.Clear();
        }

        public override string ToString()
        {
            // Example: "Speed = 10".
            return m_name + " = " + Value;
        }
        #endregion
    }

    /// <summary>A list of custom properties handed out by a manager.</summary>
    public class aaGraphicAttributeArray : IDisposable, IEnumerable
    {
        /// <summary>
        /// Dispose clears only this list.
        /// </summary>
        private readonly List<aaGraphicAttribute> m_items = new List<aaGraphicAttribute>();

        public int Count
        {
            get { return m_items.Count; }
        }

        public aaGraphicAttribute this[int index]
        {
            get { return m_items[index]; }
        }

        internal void Add(aaGraphicAttribute attribute)
        {
            // No null or duplicate checks.
            m_items.Add(attribute);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        /// <summary>The list is released; the attributes stay with their manager.</summary>
        public void Dispose()
        {
            m_items.Clear();
        }
    }

    /// <summary>
    /// A custom property as a property of the element, for the property grid: its scoped name,
    /// its value as text, and whether it overrides the symbol's own value.
    /// </summary>
    public class aaGraphicAttributeCustomProperty : PropertyDescriptor
    {
        private readonly aaGraphicAttribute m_attribute;
        private readonly bool m_browsable;
        private readonly bool m_overridden;

        /// <summary>
        /// The scoped name becomes the descriptor's Name, which SetValue passes to the element; the
        /// category label comes from the library resources.
        /// </summary>
        public aaGraphicAttributeCustomProperty(aaGraphicAttribute attribute, string scopedName, bool browsable, bool overridden)
            : base(scopedName, new Attribute[] { new CategoryAttribute(aaGraphicLibraryResource.GetString("Category.CustomProperties")) })
        {
            m_attribute = attribute;
            m_browsable = browsable;
            m_overridden = overridden;
        }

        public aaGraphicAttribute GraphicAttribute { get { return m_attribute; } }
        public bool IsOverridden { get { return m_overridden; } }
        public override bool IsBrowsable { get { return m_browsable; } }
        public override Type ComponentType { get { return typeof(aaGraphicElement); } }
        /// <summary>
        /// A locked attribute is read-only in the grid.
        /// </summary>
        public override bool IsReadOnly { get { return m_attribute.Locked; } }
        public override Type PropertyType { get { return typeof(string); } }
        public override string Description { get { return m_attribute.Description; } }
        /// <summary>
        /// Reset and serialization apply only to an overriding value.
        /// </summary>
        public override bool CanResetValue(object component) { return m_overridden; }
        public override bool ShouldSerializeValue(object component) { return m_overridden; }

        public override object GetValue(object component)
        {
            return m_attribute.Value;
        }

        public override void SetValue(object component, object value)
        {
            aaGraphicElement element = component as aaGraphicElement;
            if (element != null)
            {
                // With an element the write goes through it by the descriptor's Name; otherwise
                // the text is set on the attribute directly.
                element.SetGraphicAttributeValue(Name, value);
            }
            else
            {
                m_attribute.Value = Convert.ToString(value);
            }
        }

        public override void ResetValue(object component)
        {
            if (m_attribute.BaseAttribute != null)
            {
                // Reset copies the base attribute's text; without a base nothing changes.
                SetValue(component, m_attribute.BaseAttribute.Value);
            }
        }
    }
}
