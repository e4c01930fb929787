using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One place where a substitutable string shows: the locale whose value a substitution
    /// changes (BaseElementLocale), the element's locale it was found in, and the item's address.
    /// </summary>
    public class aaStringSubstitutionItem
    {
        private aaLocalizedElementLocale m_baseElementLocale;
        private aaLocalizedElementLocale m_elementLocale;
        private aaLocaleItemIdentifier m_identifier;
        private string m_oldString;

        public aaStringSubstitutionItem(aaLocalizedElementLocale baseElementLocale, aaLocalizedElementLocale elementLocale,
            aaLocaleItemIdentifier identifier, string oldString)
        {
            m_baseElementLocale = baseElementLocale;
            m_elementLocale = elementLocale;
            m_identifier = identifier;
            m_oldString = oldString;
        }

        public aaLocalizedElementLocale BaseElementLocale
        {
            get { return m_baseElementLocale; }
        }

        public aaLocalizedElementLocale ElementLocale
        {
            get { return m_elementLocale; }
        }

        public aaLocaleItemIdentifier LocaleItemIdentifier
        {
            get { return m_identifier; }
        }

        /// <summary>
        /// The text as found, which a substitution replaces.
        /// </summary>
        public string OldString
        {
            get { return m_oldString; }
        }
    }

    /// <summary>
    /// Every place one substitutable string shows.
    /// </summary>
    public class aaStringSubstitutionItemList : List<aaStringSubstitutionItem>
    {
    }

    /// <summary>
    /// The substitutable strings of a graphic, each text with the places it shows.
    /// </summary>
    public class aaSubstitutableStringsList : Dictionary<string, aaStringSubstitutionItemList>, System.IDisposable
    {
        public void Dispose()
        {
            foreach (aaStringSubstitutionItemList list in Values)
            {
                list.Clear();
            }
            Clear();
        }
    }
}
