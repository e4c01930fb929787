/*
 * Marks a property with one enabled flag, read through Enabled; the attribute may appear once per
 * property and is inherited by overriding properties.
 */
using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class aaRuntimePropertyAttribute : Attribute
    {
        protected internal bool m_bEnabled;

        public aaRuntimePropertyAttribute(bool bEnabled)
        {
            m_bEnabled = bEnabled;
        }

        public bool Enabled
        {
            get { return m_bEnabled; }
        }
    }
}
