/*
 * Wraps a System.Drawing.Color for the style classes, keeping its alpha, and converts it to and
 * from its stored forms: a four-byte ARGB integer in the binary stream, and "#AARRGGBB" or a
 * colour name in XML. Equality, hashing and the == operator all compare that ARGB value.
 * Transparency percentages map onto alpha through TransparencyToAlphaTransparency.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A colour of a fill, line or text style, with its alpha. Saved as one ARGB Int32 (binary) or
    /// as "#AARRGGBB" text (XML).
    /// </summary>
    public class aaColor : IDisposable
    {
        private Color m_color;

        public aaColor()
        {
            m_color = System.Drawing.Color.Black;
        }

        public aaColor(Color color)
        {
            m_color = color;
        }

        public aaColor(BinaryReader r, uint graphicVersion)
        {
            Load(r, graphicVersion);
        }

        /// <summary>
        /// Each get returns a new instance, so a caller who changes it does not alter the colour
        /// others received.
        /// </summary>
        public static aaColor Black
        {
            get { return new aaColor(System.Drawing.Color.Black); }
        }

        public static aaColor White
        {
            get { return new aaColor(System.Drawing.Color.White); }
        }

        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        /// <summary>The colour with its alpha.</summary>
        public Color RGBAColor
        {
            get { return m_color; }
        }

        /// <summary>The colour made opaque.</summary>
        public Color RGBColor
        {
            // Keeps red, green and blue, and sets alpha to 255.
            get { return System.Drawing.Color.FromArgb(255, m_color); }
        }

        /// <summary>Transparency in percent (0 opaque .. 100 clear) to a GDI+ alpha (255 .. 0).</summary>
        public static int TransparencyToAlphaTransparency(int transparency)
        {
            if (transparency < 0) transparency = 0;
            if (transparency > 100) transparency = 100;
            // Example: 40 gives 255 * 60 / 100 = 153; 50 gives 127.5, which rounds away from zero
            // to 128; -5 is clamped to 0 and gives 255.
            return (int)Math.Round(255 * (100 - transparency) / 100.0, MidpointRounding.AwayFromZero);
        }

        /// <summary>The opaque colour with the alpha that the transparency percentage gives.</summary>
        public Color GetColorWithTransparency(int transparency)
        {
            // The stored alpha is replaced, not combined: a half-transparent colour with
            // transparency 0 comes back opaque.
            return System.Drawing.Color.FromArgb(TransparencyToAlphaTransparency(transparency), m_color);
        }

        public void ChangeColorWithNamedColor(Color color)
        {
            m_color = color;
        }

        public void ChangeColorWithNamedColor(string colorName)
        {
            m_color = System.Drawing.Color.FromName(colorName);
        }

        public aaColor Clone()
        {
            return new aaColor(m_color);
        }

        public override bool Equals(object o)
        {
            aaColor other = o as aaColor;
            // Comparing ToArgb values makes a named colour equal its ARGB twin, such as Red and
            // FromArgb(255, 255, 0, 0), which Color's own equality tells apart.
            return other != null && other.m_color.ToArgb() == m_color.ToArgb();
        }

        public override int GetHashCode()
        {
            // This matches Equals: equal ARGB values give equal hashes.
            return m_color.ToArgb();
        }

        public static bool operator ==(aaColor x, aaColor y)
        {
            // object.Equals handles nulls: two nulls are equal, and a null and a non-null are not.
            return object.Equals(x, y);
        }

        public static bool operator !=(aaColor x, aaColor y)
        {
            return !(x == y);
        }

        public void Save(BinaryWriter w)
        {
            // The colour is written as one four-byte Int32, which Load reads back.
            w.Write(m_color.ToArgb());
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            m_color = System.Drawing.Color.FromArgb(r.ReadInt32());
        }

        /// <summary>Writes the colour as the text of the node it is given.</summary>
        public void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // X8 always gives eight hex digits, so opaque red saves as "#FFFF0000"; a null node
            // gets nothing.
            if (node != null)
                node.InnerText = "#" + m_color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
        }

        public void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null)
                return;
            string text = node.InnerText.Trim();
            // Hex parsing into int takes all 32 bits, so "#FFFF0000" becomes -65536, and FromArgb
            // turns that back into opaque red. Text without '#' is read as a colour name, and
            // empty text keeps the current colour.
            if (text.StartsWith("#"))
                m_color = System.Drawing.Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            else if (text.Length > 0)
                m_color = System.Drawing.Color.FromName(text);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return m_color.ToString();
        }
    }
}
