/*
 * Localization entries for a show-symbol animation. They are keyed by
 * aaShowSymbolAnimationLocalizedTypes and stored, resolved against the primary locale and exported
 * by the inherited multi-value logic.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("WindowTitle = {m_values[aaShowSymbolAnimationLocalizedTypes.WindowTitle].Value}")]
    internal class aaShowSymbolAnimationLocalizations : aaLocaleItemMultiValue<aaShowSymbolAnimationLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaShowSymbolAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaShowSymbolAnimationLocalizations(); }

        /// <summary>
        /// Items are named by the key's numeric value rather than its enum name.
        /// </summary>
        internal override string CreateName(aaShowSymbolAnimationLocalizedTypes key) { return ((byte)key).ToString(); }

        public override aaAnimationType AnimationType { get { return aaAnimationType.ShowSymbol; } }

        /// <summary>
        /// Returns false for every key, so no font is linked to these entries.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
}
