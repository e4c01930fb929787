/*
 * Localization entries for a text element, keyed by aaTextElementLocalizedTypes. The class narrows
 * the inherited export: the Text entry carries the element font, and a Mask entry is written only
 * when its primary-locale text is non-empty.
 */
using System.Collections.Generic;
using System.Diagnostics;


namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("Text = {m_values[aaTextElementLocalizedTypes.Text].Value}, Mask = {m_values[aaTextElementLocalizedTypes.Mask].Value}")]
    internal class aaTextElementLocalizations : aaLocaleItemMultiValue<aaTextElementLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaTextElementLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaTextElementLocalizations(); }

        internal override string CreateName(aaTextElementLocalizedTypes key) { return ((byte)key).ToString(); }

        /// <summary>
        /// For Text, the base export fetches the element font of both locales and writes it into
        /// the node.
        /// </summary>
        internal override bool AttachElementFont(aaTextElementLocalizedTypes key) { return key == aaTextElementLocalizedTypes.Text; }

        /// <summary>
        /// The base export passes the primary and secondary phrase strings here, so the cast to
        /// string holds. For example, Mask with primary "" returns false and no PhraseItem is
        /// written for it.
        /// </summary>
        internal override bool IsDataValidForExport(aaTextElementLocalizedTypes key, object primaryLocaleValue, object secondaryLocaleValue)
        {
            // Only export form mask values that are non-empty strings.
            if (key == aaTextElementLocalizedTypes.Mask)
            {
                if (primaryLocaleValue != null)
                {
                    string value1 = (string)primaryLocaleValue;
                    if (value1.Length > 0)
                        return true;
                }
                return false;
            }

            return true;
        }

        public override bool HasAssociatedFont(string key) 
        {
            // Compares against "1", the name CreateName gives the key whose numeric value is 1.
            // Every other key reports an associated font.
            return key != 1.ToString();
        }
    }

}
