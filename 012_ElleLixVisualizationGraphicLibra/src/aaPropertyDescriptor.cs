using System;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.ComponentModel;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Represent property descriptor, for every method of Get/SetPropertyValue in groupobject, a property descriptor will be created
    /// </summary>
    public class aaPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// property value provider
        /// </summary>
        private IPropertyValueProvider m_valueProvider;

        /// <summary>
        /// default value
        /// </summary>
        private object m_defaultValue;

        /// <summary>
        /// Type of property
        /// </summary>
        private Type m_propertyType;

        /// <summary>
        /// Default constrtuctor
        /// </summary>
        /// <param name="valueProvider"></param>
        /// <param name="name"></param>
        /// <param name="propertyType"></param>
        /// <param name="attributes"></param>
        public aaPropertyDescriptor(IPropertyValueProvider valueProvider, string name, Type propertyType, Attribute[] attributes) :
            base(name, attributes)
        {
            m_valueProvider = valueProvider;
            m_propertyType = propertyType;
            // Only the first DefaultValueAttribute is used; the method returns as soon as it is
            // found.
            foreach (Attribute attrib in attributes)
            {
                if (attrib is DefaultValueAttribute)
                {
                    m_defaultValue = ((DefaultValueAttribute)attrib).Value;
                    return;
                }
            }
        }

        /// <summary>
        /// Get Value
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override object GetValue(object component)
        {
            // The component argument is ignored; values always come from the provider by property
            // name.
            return m_valueProvider.GetValue(this.Name);
        }

        /// <summary>
        /// Set Value
        /// </summary>
        /// <param name="component"></param>
        /// <param name="value"></param>
        public override void SetValue(object component, object value)
        {
            m_valueProvider.SetValue(this.Name, value);
        }

        /// <summary>
        /// check to see if can reset value.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool CanResetValue(object component)
        {
            // Without a default value the property editor cannot offer Reset.
            if (m_defaultValue == null)
                return false;
            return !object.Equals(this.GetValue(component), m_defaultValue);
        }

        /// <summary>
        /// Reset value
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
            this.SetValue(component, m_defaultValue);
        }

        /// <summary>
        /// should serialize value
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            object val = GetValue(component);
            // With no default, a null value is not serialized but any non-null value is.
            if (m_defaultValue == null && val == null)
                return false;
            return !object.Equals(val, m_defaultValue);
        }

        /// <summary>
        /// Property type
        /// </summary>
        public override Type PropertyType
        {
            get { return m_propertyType; }
        }

        /// <summary>
        /// Get component type
        /// </summary>
        public override Type ComponentType
        {
            // The provider's type stands in as the component type because values are read from the
            // provider, not the component.
            get { return m_valueProvider.GetType(); }
        }

        /// <summary>
        /// Check to see if it is read-only
        /// </summary>
        public override bool IsReadOnly
        {
            get { return Attributes.Matches(ReadOnlyAttribute.Yes); }
        }

    }
}
