namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Category attribute whose name is looked up in the string resources, the way
    /// aaLocalizedDescriptionAttribute looks up its description.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class aaLocalizedCategoryAttribute : CategoryAttribute
    {
        public aaLocalizedCategoryAttribute(string categoryStringID)
            : base(categoryStringID)
        {
        }

        /// <summary>
        /// Returns the localized category text, or the id itself when no resource holds it.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            string text = aaGraphicLibraryResource.GetString(value);
            return string.IsNullOrEmpty(text) ? value : text;
        }
    }

    /// <summary>
    /// Marks a method that scripts may call at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true)]
    public class aaRuntimeMethodAttribute : Attribute
    {
        private readonly bool m_enabled;

        public aaRuntimeMethodAttribute(bool enabled)
        {
            m_enabled = enabled;
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }
    }

    /// <summary>
    /// Marks whether a run-time method is shown to the user when browsing methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true)]
    public class aaBrowseableRuntimeMethodAttribute : Attribute
    {
        private readonly bool m_enabled;

        public aaBrowseableRuntimeMethodAttribute(bool enabled)
        {
            m_enabled = enabled;
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }
    }
}
