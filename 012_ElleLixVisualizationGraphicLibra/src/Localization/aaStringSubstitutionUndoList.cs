using System;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Copies of the localized elements of one locale manager, by element id, as they were
    /// before a string substitution.
    /// </summary>
    public class aaStringSubstitutionUndoItem : Dictionary<UInt32, aaLocalizedElement>
    {
    }

    /// <summary>
    /// Undo records of a string substitution, per locale manager. Add keeps a copy of an element's
    /// translations the first time the element is seen; Merge hands the copies back to their
    /// managers and shows them on the elements again.
    /// </summary>
    public class aaStringSubstitutionUndoList : Dictionary<aaLocaleManager, aaStringSubstitutionUndoItem>
    {
        /// <summary>
        /// The number of element records over all managers.
        /// </summary>
        public new int Count
        {
            get
            {
                int count = 0;
                foreach (aaStringSubstitutionUndoItem item in Values)
                {
                    count += item.Count;
                }
                return count;
            }
        }

        public void Add(aaLocaleManager localeManager, aaLocalizedElement localizedElement)
        {
            if (localeManager == null || localizedElement == null)
            {
                return;
            }
            aaStringSubstitutionUndoItem item;
            if (!TryGetValue(localeManager, out item))
            {
                item = new aaStringSubstitutionUndoItem();
                base.Add(localeManager, item);
            }
            // The first record of an element holds its state before any change.
            if (!item.ContainsKey(localizedElement.ElementID))
            {
                item.Add(localizedElement.ElementID, localizedElement.Clone() as aaLocalizedElement);
            }
        }

        /// <summary>
        /// Puts the recorded translations back; the managers then own the copies.
        /// </summary>
        public void Merge()
        {
            foreach (KeyValuePair<aaLocaleManager, aaStringSubstitutionUndoItem> pair in this)
            {
                aaLocalizedElementList list = new aaLocalizedElementList();
                list.AddRange(pair.Value.Values);
                pair.Key.MergeTranslations(list);
                list.Clear();
                GC.SuppressFinalize(list);
                foreach (uint elementID in pair.Value.Keys)
                {
                    pair.Key.TranslationsToElement(elementID);
                }
            }
        }

        /// <summary>
        /// Empties the list; disposeRecords also disposes the copies (false once Merge gave them away).
        /// </summary>
        public void Dispose(bool disposeRecords)
        {
            foreach (aaStringSubstitutionUndoItem item in Values)
            {
                if (disposeRecords)
                {
                    foreach (aaLocalizedElement element in item.Values)
                    {
                        element.Dispose();
                    }
                }
                item.Clear();
            }
            Clear();
        }
    }
}
