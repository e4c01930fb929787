/*
 * Localization entries for a value-display animation, keyed by
 * aaValueDisplayAnimationLocalizedTypes, such as its true and false messages. Storage,
 * primary-locale fallback and XML export come from the inherited multi-value logic.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("TrueMessage = {m_values[aaValueDisplayAnimationLocalizedTypes.TrueMessage].Value}, FalseMessage = {m_values[aaValueDisplayAnimationLocalizedTypes.FalseMessage].Value}")]
    internal class aaValueDisplayAnimationLocalizations : aaLocaleItemMultiValue<aaValueDisplayAnimationLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaValueDisplayAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaValueDisplayAnimationLocalizations(); }

        /// <summary>
        /// Items are named by the key's numeric value, for example "0".
        /// </summary>
        internal override string CreateName(aaValueDisplayAnimationLocalizedTypes key) { return ((byte)key).ToString(); }

        public override aaAnimationType AnimationType { get { return aaAnimationType.ValueDisplay; } }

        /// <summary>
        /// No message entry of this animation reports an associated font.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
}
