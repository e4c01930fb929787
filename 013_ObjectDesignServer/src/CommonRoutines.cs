using System;
using ObjectDesignServerInterop;

namespace ObjectDesignServer
{
    /// <summary>GUID and name helpers shared by the definitions.</summary>
    public static class CommonRoutines
    {
        /// <summary>Upper-case GUID text, with braces when WithBraces is set.</summary>
        public static string StringFromGUID(VBGUID Value, bool WithBraces)
        {
            return ToGuid(Value).ToString(WithBraces ? "B" : "D").ToUpperInvariant();
        }

        /// <summary>
        /// Parses GUID text with or without braces; both forms are stored in documents, so both are
        /// read whatever the caller expects.
        /// </summary>
        public static VBGUID GuidFromString(string Text, bool WithBraces)
        {
            byte[] b = new Guid(Text.Trim()).ToByteArray();
            VBGUID g = new VBGUID { Data1 = BitConverter.ToInt32(b, 0) };
            g.Data2.Value = BitConverter.ToInt16(b, 4);
            g.Data3.Value = BitConverter.ToInt16(b, 6);
            g.Data4.Value = b[8]; g.Data5.Value = b[9]; g.Data6.Value = b[10]; g.Data7.Value = b[11];
            g.Data8.Value = b[12]; g.Data9.Value = b[13]; g.Data10.Value = b[14]; g.Data11.Value = b[15];
            return g;
        }

        private static Guid ToGuid(VBGUID g)
        {
            return new Guid(g.Data1, g.Data2.Value, g.Data3.Value, g.Data4.Value, g.Data5.Value, g.Data6.Value,
                g.Data7.Value, g.Data8.Value, g.Data9.Value, g.Data10.Value, g.Data11.Value);
        }

        public static VBGUID NULLGuid()
        {
            return default(VBGUID);
        }

        public static bool IsNullGUID(VBGUID Value)
        {
            return ToGuid(Value) == Guid.Empty;
        }

        /// <summary>Text of a new GUID.</summary>
        public static string GuidGen(bool WithBraces)
        {
            return Guid.NewGuid().ToString(WithBraces ? "B" : "D").ToUpperInvariant();
        }

        /// <summary>Attribute names hold no spaces and none of +-*/\=()`~!%^&amp;@[]{}|:;',&lt;&gt;?"</summary>
        public static bool IsValidAttributeName(string Name)
        {
            return Name.IndexOfAny(" +-*/\\=()`~!%^&@[]{}|:;',<>?\"".ToCharArray()) < 0;
        }

        /// <summary>File names hold none of ?"/\&lt;&gt;*|:</summary>
        public static bool IsValidFilename(string Name)
        {
            return Name.IndexOfAny("?\"/\\<>*|:".ToCharArray()) < 0;
        }

        /// <summary>The local path of a document's base URI; empty for a document loaded from text.</summary>
        public static string PathforURL(string URL)
        {
            return string.IsNullOrEmpty(URL) ? "" : new Uri(URL).LocalPath;
        }
    }
}
