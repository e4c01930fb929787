using System.Xml;

namespace ObjectDesignServer
{
    /// <summary>One Attributes/Attribute element of a primitive definition.</summary>
    public class AttributeDefinition : ObjectDesignServerInterop.AttributeDefinition
    {
        private readonly XmlElement m_Node;

        internal AttributeDefinition(XmlNode Node, PrimitiveDefinition ContainedBy)
        {
            m_Node = (XmlElement)Node;
            this.ContainedBy = ContainedBy;
        }

        public string Name => m_Node.GetAttribute("Name");
        public PrimitiveDefinition ContainedBy { get; }

        /// <summary>The IO tag number, kept in the element's ID attribute.</summary>
        internal short ID { set => m_Node.SetAttribute("ID", value.ToString()); }
    }

    /// <summary>
    /// An attribute as seen from an instance: its explicit override node and, per override
    /// property, the default value found deeper in the primitive tree.
    /// </summary>
    public class AttributeInstance : ObjectDesignServerInterop.AttributeInstance
    {
        private readonly XmlNode[] m_DefaultValues = new XmlNode[ObjectDesign.AttributeOverridePropertyNames.Length];

        internal AttributeInstance(string Name, AttributeDefinition Definition)
        {
            this.Name = Name;
            this.Definition = Definition;
        }

        public string Name { get; }
        public AttributeDefinition Definition { get; }
        internal XmlNode AttributeOverrideNode { get; set; }

        public bool IsDefaultAttrPropertyOverridden(ObjectDesign.AttributeOverridePropertyNameEnum Property)
        {
            return m_DefaultValues[(int)Property] != null;
        }

        public void DefaultAttributeOverrideValue(ObjectDesign.AttributeOverridePropertyNameEnum Property, XmlNode Value)
        {
            m_DefaultValues[(int)Property] = Value;
        }
    }
}
