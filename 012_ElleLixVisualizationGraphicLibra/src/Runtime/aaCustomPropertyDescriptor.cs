using System;
using System.ComponentModel;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A property of an element as the property grid shows it, with its read-only state set by
    /// the element (for instance read-only while the graphic is read-only). Everything else is
    /// the wrapped property's.
    /// </summary>
    public class aaCustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor m_descriptor;
        private readonly bool m_readOnly;

        public aaCustomPropertyDescriptor(PropertyDescriptor descriptor, bool readOnly)
            : base(descriptor)
        {
            m_descriptor = descriptor;
            m_readOnly = readOnly;
        }

        public override bool IsReadOnly { get { return m_readOnly || m_descriptor.IsReadOnly; } }
        public override Type ComponentType { get { return m_descriptor.ComponentType; } }
        public override Type PropertyType { get { return m_descriptor.PropertyType; } }
        public override bool CanResetValue(object component) { return !IsReadOnly && m_descriptor.CanResetValue(component); }
        public override object GetValue(object component) { return m_descriptor.GetValue(component); }
        public override void ResetValue(object component) { m_descriptor.ResetValue(component); }
        public override bool ShouldSerializeValue(object component) { return m_descriptor.ShouldSerializeValue(component); }

        public override void SetValue(object component, object value)
        {
            if (!IsReadOnly)
            {
                m_descriptor.SetValue(component, value);
            }
        }
    }
}
