/*
 * Attributes of older graphic files: each has a name checked against an identifier pattern, a
 * kind, an index and a default-value aaExpression. It reads and writes itself as binary and as
 * XML, and Compile checks the name before compiling the default value. At runtime Startup
 * subscribes and registers the default value with the subscription manager when it has external
 * data sources, and Shutdown undoes both in reverse order. Clone copies only the configuration.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ElleLix.MessageExchange;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A graphic attribute of the older file versions: a name, a kind and a default value
    /// expression. New graphics use aaGraphicAttribute; these are read from older files and
    /// behave as an expression over the graphic's data.
    /// </summary>
    public class aaGraphicAttributeDeprecated : IDisposable
    {
        private const string m_xmlAttribute_Name = "Name";
        private const string m_xmlAttribute_Type = "Type";
        private const string m_xmlAttribute_InternalId = "InternalId";
        private const string m_xmlElement_DefaultValue = "DefaultValue";
        /// <summary>
        /// Anchored at both ends: "_a1" matches, while "1a" and "a-b" do not.
        /// </summary>
        private static readonly Regex s_namePattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        private string m_name = string.Empty;
        private aaGraphicAttributeDeprecatedType m_type = aaGraphicAttributeDeprecatedType.Expression;
        private aaExpression m_defaultValue = new aaExpression();
        private int m_internalId = -1;
        private aaDataSubscriptionManager m_subscriptionManager;
        private aaGraphicElement m_owningElement;

        public string Name
        {
            get { return m_name; }
            set { m_name = value ?? string.Empty; }
        }

        public aaGraphicAttributeDeprecatedType AttributeType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public aaExpression DefaultValue
        {
            get { return m_defaultValue; }
        }

        /// <summary>Index of a display reference in the graphic's reference list; -1 for none.</summary>
        public int InternalId
        {
            get { return m_internalId; }
            set { m_internalId = value; }
        }

        /// <summary>The attribute as an XML fragment.</summary>
        public string GraphicAttributesXML
        {
            get
            {
                // SecurityElement.Escape turns characters such as & and < into entities so names
                // and expression text stay valid XML; unlike the XML Save, InternalId is not
                // written.
                return string.Format("<GraphicAttribute Name=\"{0}\" Type=\"{1}\"><DefaultValue>{2}</DefaultValue></GraphicAttribute>",
                    System.Security.SecurityElement.Escape(m_name), m_type, System.Security.SecurityElement.Escape(m_defaultValue.ExpressionString));
            }
        }

        /// <summary>A name is a letter or underscore followed by letters, digits and underscores.</summary>
        public static bool IsValidName(string name, aaExpressionClientScriptCompiler compiler, out string errorMsg)
        {
            errorMsg = string.Empty;
            // Null or empty fails before the pattern is tried; "1a" yields "'1a' is not a valid
            // name."
            if (string.IsNullOrEmpty(name) || !s_namePattern.IsMatch(name))
            {
                errorMsg = string.Format("'{0}' is not a valid name.", name);
                return false;
            }
            return true;
        }

        /// <summary>Checks the name and compiles the default value; the name goes into attributes when it compiles.</summary>
        public bool Compile(bool isObjectSymbolConfiguration, aaGraphicAttributesDeprecated attributes, aaGraphicAttributesDeprecated containerGraphicAttributes,
            aaExpressionClientScriptCompiler compiler, ArrayList attributeNames, out string msg)
        {
            if (!IsValidName(m_name, compiler, out msg))
            {
                return false;
            }
            m_defaultValue.AllowEmpty = true;
            // Compiled without an element or collected data; an error is prefixed with the name.
            if (!m_defaultValue.Compile(compiler, null, aaCompileContext.CustomProperty, false, null, out msg))
            {
                msg = m_name + ": " + msg;
                return false;
            }
            // A name is added to attributeNames once, and only after both checks pass.
            if (attributeNames != null && !attributeNames.Contains(m_name))
            {
                attributeNames.Add(m_name);
            }
            return true;
        }

        internal void Startup(aaDataSubscriptionManager subscriptionManager, aaGraphicContainer parentContainer, aaGraphicContainer owningContainer,
            aaGraphicElement owningElement, IMxCallback mxCallback, string owningObject)
        {
            m_subscriptionManager = subscriptionManager;
            m_owningElement = owningElement;
            m_defaultValue.Startup(subscriptionManager, parentContainer, owningContainer, owningElement, owningObject);
            // With external sources the expression is both subscribed and registered at once, as
            // its own change receiver.
            if (subscriptionManager != null && owningElement != null && m_defaultValue.HasExternalDataSources)
            {
                subscriptionManager.SubscribeExpression(m_defaultValue, owningElement, m_defaultValue, m_defaultValue, owningObject);
                subscriptionManager.RegisterExpression(m_defaultValue);
            }
        }

        internal void Shutdown(aaDataSubscriptionManager subscriptionManager)
        {
            if (subscriptionManager != null && m_defaultValue.HasExternalDataSources)
            {
                // Unregisters before unsubscribing, the reverse of Startup, using the element kept
                // by Startup.
                subscriptionManager.UnregisterExpression(m_defaultValue);
                subscriptionManager.UnsubscribeExpression(m_defaultValue, m_owningElement, m_defaultValue);
            }
        }

        internal bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            return m_defaultValue.GetStatus(ref p_aaErrorStatus, p_simple, hierarchicalName, owningObjectName, animationType);
        }

        internal bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            // The status label is only the animation type.
            return m_defaultValue.GetExpressionStatus(ref p_aaExpressionStatus, animationType);
        }

        public void Save(BinaryWriter w)
        {
            // Binary Load reads name, kind and index in this order, then the expression in its own
            // format.
            w.Write(m_name);
            w.Write((int)m_type);
            w.Write(m_internalId);
            m_defaultValue.Save(w);
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            m_name = r.ReadString();
            m_type = (aaGraphicAttributeDeprecatedType)r.ReadInt32();
            m_internalId = r.ReadInt32();
            // graphicVersion is passed on to the expression's Load.
            m_defaultValue.Load(r, graphicVersion, null);
        }

        public void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // The node must be an XmlElement or the cast throws InvalidCastException.
            XmlElement element = (XmlElement)node;
            element.SetAttribute(m_xmlAttribute_Name, m_name);
            element.SetAttribute(m_xmlAttribute_Type, m_type.ToString());
            element.SetAttribute(m_xmlAttribute_InternalId, m_internalId.ToString());
            XmlElement value = doc.CreateElement(m_xmlElement_DefaultValue);
            // Setting InnerText lets XmlDocument escape the expression text.
            value.InnerText = m_defaultValue.ExpressionString;
            element.AppendChild(value);
        }

        public void Load(XmlNode node, uint graphicVersion)
        {
            XmlElement element = (XmlElement)node;
            m_name = element.GetAttribute(m_xmlAttribute_Name);
            string type = element.GetAttribute(m_xmlAttribute_Type);
            // A missing Type keeps the current kind; the name is parsed ignoring case, and an
            // unknown one throws ArgumentException.
            if (type.Length > 0)
            {
                m_type = (aaGraphicAttributeDeprecatedType)Enum.Parse(typeof(aaGraphicAttributeDeprecatedType), type, true);
            }
            string id = element.GetAttribute(m_xmlAttribute_InternalId);
            // A missing id gives -1; non-numeric text throws FormatException.
            m_internalId = id.Length > 0 ? int.Parse(id) : -1;
            XmlNode value = node.SelectSingleNode(m_xmlElement_DefaultValue);
            // A missing DefaultValue child leaves empty text.
            m_defaultValue.ExpressionString = value != null ? value.InnerText : string.Empty;
        }

        public aaGraphicAttributeDeprecated Clone()
        {
            aaGraphicAttributeDeprecated copy = new aaGraphicAttributeDeprecated();
            copy.m_name = m_name;
            copy.m_type = m_type;
            copy.m_internalId = m_internalId;
            // Only the text is copied, so the copy needs its own compile and Startup.
            copy.m_defaultValue.ExpressionString = m_defaultValue.ExpressionString;
            return copy;
        }

        public void Dispose()
        {
            m_defaultValue.Dispose();
        }
    }
}
