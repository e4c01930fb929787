/*
 * Localization entries for a push-button animation, keyed by aaPushButtonAnimationLocalizedTypes.
 * All storage, lookup, primary-locale fallback and XML export come from the inherited multi-value
 * logic. This class only names items, reports its animation type and declines fonts.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("Value1 = {m_values[aaPushButtonAnimationLocalizedTypes.Value1].Value}, Value2 = {m_values[aaPushButtonAnimationLocalizedTypes.Value2].Value}")]
    internal class aaPushButtonAnimationLocalizations : aaLocaleItemMultiValue<aaPushButtonAnimationLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaPushButtonAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaPushButtonAnimationLocalizations(); }

        /// <summary>
        /// Items are named by the key's numeric value, for example "0".
        /// </summary>
        internal override string CreateName(aaPushButtonAnimationLocalizedTypes key) { return ((byte)key).ToString(); }

        public override aaAnimationType AnimationType { get { return aaAnimationType.PushButton; } }

        /// <summary>
        /// No key of this animation carries a font, whatever string is passed.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
}
