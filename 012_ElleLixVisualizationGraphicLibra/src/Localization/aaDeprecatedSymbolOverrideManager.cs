using System;
using System.Collections;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A text that an older embedded symbol overrode on one of its elements.
    /// </summary>
    public class aaOverridedTextValue
    {
        private string m_value;

        public aaOverridedTextValue(string value)
        {
            m_value = value;
        }

        public string GetValue()
        {
            return m_value;
        }
    }

    /// <summary>
    /// The text overrides an embedded symbol of an older graphic version kept, by the old
    /// hierarchical id of the element; the locale manager migrates them into string
    /// substitutions (MigrateOverrideManager).
    /// </summary>
    public class aaDeprecatedSymbolOverrideManager : IDisposable
    {
        private SortedList m_overridedValueTable = new SortedList();

        public SortedList OverridedValueTable
        {
            get { return m_overridedValueTable; }
        }

        public void Dispose()
        {
            m_overridedValueTable.Clear();
        }
    }
}
