/*
 * Localization entries for a tooltip animation, keyed by aaTooltipAnimationLocalizedTypes. The
 * inherited multi-value logic handles storage, primary-locale fallback and export.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("Tooltip = {m_values[aaTooltipAnimationLocalizedTypes.TooltipString].Value}")]
    internal class aaTooltipAnimationLocalizations : aaLocaleItemMultiValue<aaTooltipAnimationLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaTooltipAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaTooltipAnimationLocalizations(); }

        /// <summary>
        /// Items are named by the key's numeric value, not its enum name.
        /// </summary>
        internal override string CreateName(aaTooltipAnimationLocalizedTypes key) { return ((byte)key).ToString(); }

        public override aaAnimationType AnimationType { get { return aaAnimationType.Tooltip; } }

        /// <summary>
        /// Tooltip entries never report an associated font.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
}
