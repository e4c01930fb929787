/*
 * Localization entries for a user-input animation, keyed by aaUserInputAnimationLocalizedTypes.
 * All behaviour comes from the inherited multi-value logic except naming, animation type and the
 * font answer.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    internal class aaUserInputAnimationLocalizations : aaLocaleItemMultiValue<aaUserInputAnimationLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaUserInputAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        internal override aaGenericBase Create() { return new aaUserInputAnimationLocalizations(); }

        /// <summary>
        /// Uses the numeric key value as the item name.
        /// </summary>
        internal override string CreateName(aaUserInputAnimationLocalizedTypes key) { return ((byte)key).ToString(); }

        public override aaAnimationType AnimationType { get { return aaAnimationType.UserInput; } }

        /// <summary>
        /// Returns false for any key.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
}
