using System.Xml;

namespace ObjectDesignServer
{
    /// <summary>
    /// Wraps one PrimitiveInstance element: its ExternalName, its AttributeOverrides and the
    /// PrimitiveDefinition it holds. The root instance of an object wraps the ObjectDefinition
    /// element itself.
    /// </summary>
    public class PrimitiveInstance : ObjectDesignServerInterop.PrimitiveInstance
    {
        private readonly XmlNode m_Node;
        private readonly XmlNode m_AttributeOverridesNode;
        private AttributeInstances m_Attributes;

        internal PrimitiveInstance(XmlNode Node, PrimitiveDefinition Definition)
        {
            m_Node = Node;
            this.Definition = Definition;
            externalName = Node.SelectSingleNode("ExternalName")?.InnerText ?? "";
            // Every instance has an AttributeOverrides element, which the override search reads.
            m_AttributeOverridesNode = Node.SelectSingleNode("AttributeOverrides")
                ?? Node.AppendChild(ObjectDesign.Doc.CreateElement("AttributeOverrides"));
        }

        public string externalName { get; }
        public XmlNode PrimitiveInstanceNode => m_Node;
        public PrimitiveDefinition Definition { get; }
        internal XmlNode AttributeOverridesNode => m_AttributeOverridesNode;
        internal AttributeInstances Attributes => m_Attributes;

        /// <summary>Same rule as the definition's extra data: an empty value removes the element.</summary>
        public void set_ExtraData(string Name, string Value)
        {
            XmlNode TheNode = m_Node.SelectSingleNode("ExtraData" + Name);
            if (Value == "")
            {
                if (TheNode != null) m_Node.RemoveChild(TheNode);
            }
            else
                (TheNode ?? m_Node.AppendChild(ObjectDesign.Doc.CreateElement("ExtraData" + Name))).InnerText = Value;
            ObjectDesign.DesignEvent.SetDirty();
        }

        internal void InitializeAttributes()
        {
            m_Attributes = new AttributeInstances();
            m_Attributes.Initialize(m_AttributeOverridesNode, this, externalName);
            Definition.CollectAttributes(m_Attributes, "");
        }

        internal void InitializeAttributeOverrides()
        {
            m_Attributes.InitializeAttributeOverrides(m_AttributeOverridesNode);
        }

        internal void Destruct()
        {
            m_Attributes.Destruct();
            Definition.Destruct();
        }
    }
}
