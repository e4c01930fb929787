using System;
using System.Collections;
using System.IO;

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

        public void Add(string oldHierarchicalID, string text)
        {
            m_overridedValueTable[oldHierarchicalID] = new aaOverridedTextValue(text);
        }

        public void Save(BinaryWriter w)
        {
            w.Write(m_overridedValueTable.Count);
            for (int i = 0; i < m_overridedValueTable.Count; i++)
            {
                w.Write((string)m_overridedValueTable.GetKey(i));
                w.Write(((aaOverridedTextValue)m_overridedValueTable.GetByIndex(i)).GetValue() ?? string.Empty);
            }
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            m_overridedValueTable.Clear();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = r.ReadString();
                Add(key, r.ReadString());
            }
        }

        public void Dispose()
        {
            m_overridedValueTable.Clear();
        }
    }
}
