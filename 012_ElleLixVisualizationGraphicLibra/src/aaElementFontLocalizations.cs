/*
 * Holds an element's font as three separately localizable entries (name, size and a style byte) in
 * the inherited key-to-item dictionary, and rebuilds an aaFont from them when asked. GetValue
 * reads each entry through the base GetValue, which defers to the primary locale's item when the
 * entry says the primary holds the translation. SetValue splits an aaFont into the three wrapped
 * parts and stores each through the base SetValue. The export hooks let only the name entry reach
 * the translation XML, and suppress even that for some parent locales. Load and Save append an
 * override flag after the base data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using System.IO;
using System.Drawing;

using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerDisplayAttribute("FontName = {m_values[aaElementFontLocalizedTypes.FontName].Value}, FontSize = {m_values[aaElementFontLocalizedTypes.FontSize].Value}")]
    internal class aaElementFontLocalizations : aaLocaleItemMultiValue<aaElementFontLocalizedTypes, byte, aaByteType>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaElementFontLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values { get { return m_values; } }

        /// <summary>
        /// Written by Save and read by Load; nothing else in this class reads it.
        /// </summary>
        private bool m_isFontOverridden = false;
        internal bool isFontOverridden { get { return m_isFontOverridden; } set { m_isFontOverridden = value; } }

        internal override aaGenericBase Create() { return new aaElementFontLocalizations(); }

        /// <summary>
        /// Returns null unless all three parts are found and non-empty. For example, name "Arial",
        /// size 10 and style byte 1 give an Arial 10-point font with FontStyle value 1 (Bold); an
        /// empty size alone yields null.
        /// </summary>
        internal aaFontType GetValue()
        {
            aaStringType name = GetValue(aaElementFontLocalizedTypes.FontName) as aaStringType;
            aaFloatType size = GetValue(aaElementFontLocalizedTypes.FontSize) as aaFloatType;
            // The style is kept as a byte, and the cast back to FontStyle mirrors the byte cast in
            // SetValue. The FontStyle flags (1, 2, 4, 8) all fit in a byte.
            aaByteType font = GetValue(aaElementFontLocalizedTypes.FontStyle) as aaByteType;

            aaFontType aafontType = null;
            if (name != null && !name.IsEmpty() &&
                size != null && !size.IsEmpty() &&
                font != null && !font.IsEmpty())
            {
                // GraphicsUnit.Point is passed here, so the stored size is read as points whatever
                // unit the source font used.
                aaFont aafont = new aaFont(name.Value, size.Value, (FontStyle)font.Value, GraphicsUnit.Point, (byte)0, false);
                aafontType = new aaFontType(aafont);
            }
            return aafontType;
        }

        /// <summary>
        /// Each part goes through the two-argument base SetValue, so bPrimaryHoldsTranslation is
        /// false for all three. The wrappers are disposed only after all three calls.
        /// </summary>
        internal void SetValue(aaFont font)
        {
            // First convert all base font properties data types being saved to aaType variables.
            aaStringType fontName = new aaStringType(font.Name);
            aaFloatType fontSize = new aaFloatType(font.Size);
            aaByteType fontStyle = new aaByteType((byte)font.Style);

            // Save the converted values as aaType. 
            if (fontName != null && fontSize != null && fontStyle != null)
            {
                SetValue(aaElementFontLocalizedTypes.FontName, fontName);
                SetValue(aaElementFontLocalizedTypes.FontSize, fontSize);
                SetValue(aaElementFontLocalizedTypes.FontStyle, fontStyle);
            }

            if (fontName != null)
            {
                fontName.Dispose();
                fontName = null;
            }
            if (fontSize != null)
            {
                fontSize.Dispose();
                fontSize = null;
            }
            if (fontStyle != null)
            {
                fontStyle.Dispose();
                fontStyle = null;
            }
        }

        /// <summary>
        /// Names each item by the key's numeric value, so a key whose value is 2 is named "2".
        /// </summary>
        internal override string CreateName(aaElementFontLocalizedTypes key) { return ((byte)key).ToString(); }

        /// <summary>
        /// The wrapper type per key matches the cast in GetValue. An unlisted key gets null.
        /// </summary>
        internal override aaGenericBase CreateSubType(aaElementFontLocalizedTypes key)
        {
            switch (key)
            {
                case aaElementFontLocalizedTypes.Font:
                    return new aaFontType();
                case aaElementFontLocalizedTypes.FontName:
                    return new aaStringType();
                case aaElementFontLocalizedTypes.FontSize:
                    return new aaFloatType();
                case aaElementFontLocalizedTypes.FontStyle:
                    return new aaByteType();
            }
            return null;
        }

        /// <summary>
        /// Reports the name entry as "Font" so the exported friendly name reads as the whole font;
        /// other keys keep their enum names.
        /// </summary>
        internal override string CreateFriendlyName(aaElementFontLocalizedTypes key)
        {
            if (key == aaElementFontLocalizedTypes.FontName)
                key = aaElementFontLocalizedTypes.Font;
            return key.ToString();
        }

        /// <summary>
        /// In the base export this makes the name entry's phrase "Only translate font" and its
        /// translation "Do not edit", and it attaches both locales' element fonts to the node.
        /// </summary>
        internal override bool IsFontOnlyTranslation(aaElementFontLocalizedTypes key)
        {
            return key == aaElementFontLocalizedTypes.FontName;
        }

        /// <summary>
        /// Size and style are never exported on their own. The name is exported when there is no
        /// parent locale. It is suppressed when the parent locale also holds a text element, edit
        /// box, check box or well-known client control entry.
        /// </summary>
        internal override bool IsValidForExport(aaElementFontLocalizedTypes key)
        {
            if (key == aaElementFontLocalizedTypes.FontSize || key == aaElementFontLocalizedTypes.FontStyle)
                return false;

            aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale;
            if (localizedElementLocale == null)
                return true;
            if (localizedElementLocale.Values.Keys.Contains(aaLocalizedElementTypes.TextElement)||
                localizedElementLocale.Values.Keys.Contains(aaLocalizedElementTypes.EditBoxAnimation) ||
                localizedElementLocale.Values.Keys.Contains(aaLocalizedElementTypes.CheckBoxAnimation) ||
                localizedElementLocale.Values.Keys.Contains(aaLocalizedElementTypes.WellKnownClientControl))            // text on a well known client in place of the label
                return false;

            return true;
        }

        /// <summary>
        /// A graphic saved before version 132 has no flag to read, so m_isFontOverridden keeps its
        /// default of false.
        /// </summary>
        public override void Load(System.IO.BinaryReader r, UInt32 graphicVersion)
        {
            base.Load(r, graphicVersion);
            if (graphicVersion >= 132)
                m_isFontOverridden = r.ReadBoolean();
        }

        public override void Save(System.IO.BinaryWriter w)
        {
            base.Save(w);
            // Written after the base data, matching the order Load reads it in.
            w.Write(m_isFontOverridden);
        }
    }
}
