using System;
using System.IO;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Addresses one locale item in a locale manager: element id, LCID, localized element type and
    /// item id. Its IdentifierString is the item's hierarchical name in the manager
    /// ("ElementID;LCID;LocalizedElementID;LocaleItemID"), the path CreateItem and Find walk.
    /// A value type, so a changed copy leaves the original alone.
    /// </summary>
    public struct aaLocaleItemIdentifier
    {
        private const char Separator = ';';

        public uint ElementID;
        public int LocaleID;
        public int LocalizedElementID;
        public string LocaleItemID;

        /// <summary>
        /// The path from the locale manager down to the item; setting it fills the parts.
        /// </summary>
        public string IdentifierString
        {
            get
            {
                return ElementID.ToString() + Separator + LocaleID.ToString() + Separator + IdentifierStringScopeLocalizedElement;
            }
            set
            {
                string[] parts = (value ?? string.Empty).Split(new char[] { Separator }, 4);
                ElementID = parts.Length > 0 && parts[0].Length > 0 ? UInt32.Parse(parts[0]) : 0;
                LocaleID = parts.Length > 1 ? Int32.Parse(parts[1]) : 0;
                LocalizedElementID = parts.Length > 2 ? Int32.Parse(parts[2]) : 0;
                LocaleItemID = parts.Length > 3 ? parts[3] : string.Empty;
            }
        }

        /// <summary>
        /// The path below the element's locale (aaLocalizedElementLocale): "LocalizedElementID;LocaleItemID".
        /// </summary>
        public string IdentifierStringScopeLocalizedElement
        {
            get
            {
                return LocalizedElementID.ToString() + Separator + (LocaleItemID ?? string.Empty);
            }
        }

        public void Save(BinaryWriter w)
        {
            w.Write(ElementID);
            w.Write(LocaleID);
            w.Write(LocalizedElementID);
            w.Write(LocaleItemID ?? string.Empty);
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            ElementID = r.ReadUInt32();
            LocaleID = r.ReadInt32();
            LocalizedElementID = r.ReadInt32();
            LocaleItemID = r.ReadString();
        }

        public override string ToString()
        {
            return IdentifierString;
        }
    }
}
