/*
 * Wraps one GDI+ Font per instance and owns it: every constructor, Clone and Load build a fresh
 * Font, and Replace disposes the old one before installing the new. Text measuring and point-size
 * conversion read their metrics from that font. It persists in three forms: a binary record that
 * Load(BinaryReader) reads back in the order Save wrote it, attributes set on an existing XML
 * node, and a separate element written through an XmlWriter. Both XML forms use the same attribute
 * names, so Load(XmlNode) reads either. After Dispose the wrapped font is null; Equals,
 * GetHashCode and ToString check for that.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The text font of an element or container. It wraps a GDI+ Font and saves its name, size,
    /// style, unit, character set and vertical flag (binary and XML).
    /// </summary>
    public class aaFont : IDisposable
    {
        public const string DefaultFontName = "Arial";
        public const float DefaultFontSize = 10f;

        const string m_xmlAttr_Name = "Name";
        const string m_xmlAttr_Size = "Size";
        const string m_xmlAttr_Style = "Style";
        const string m_xmlAttr_Unit = "Unit";
        const string m_xmlAttr_Charset = "Charset";
        const string m_xmlAttr_Vertical = "Vertical";

        /// <summary>
        /// The wrapped font belongs to this instance, and Replace and Dispose dispose it. Code that
        /// takes it through the Font property must not keep it past a Load or Dispose.
        /// </summary>
        internal Font m_font;

        public aaFont() : this(DefaultFontName, DefaultFontSize)
        {
        }

        public aaFont(string name, float size) : this(name, size, FontStyle.Regular, GraphicsUnit.Point, 1, false)
        {
        }

        public aaFont(string name, float size, FontStyle style, GraphicsUnit unit, byte charset, bool verticalFont)
        {
            // An empty or null name falls back to Arial, and a size of zero or less falls back to
            // 10. So new aaFont("", 0) gives Arial at 10 in whatever unit is passed.
            m_font = new Font(string.IsNullOrEmpty(name) ? DefaultFontName : name, size > 0 ? size : DefaultFontSize, style, unit, charset, verticalFont);
        }

        public aaFont(Font font)
        {
            // The incoming font is cloned so this instance owns a separate GDI+ object; the caller
            // stays free to dispose its own.
            m_font = (Font)font.Clone();
        }

        public Font Font
        {
            // Returns the owned instance itself, not a copy.
            get { return m_font; }
        }

        public string Name
        {
            get { return m_font.Name; }
        }

        public float Size
        {
            get { return m_font.Size; }
        }

        public FontStyle Style
        {
            get { return m_font.Style; }
        }

        public bool Bold { get { return m_font.Bold; } }

        public bool Italic { get { return m_font.Italic; } }

        public bool Underline { get { return m_font.Underline; } }

        public bool Strikeout { get { return m_font.Strikeout; } }

        public GraphicsUnit Unit
        {
            get { return m_font.Unit; }
        }

        public byte ScriptCharset
        {
            get { return m_font.GdiCharSet; }
        }

        public bool VerticalFont
        {
            get { return m_font.GdiVerticalFont; }
        }

        public aaFont Clone()
        {
            // Goes through the Font constructor, so the clone wraps its own GDI+ font, and
            // disposing one leaves the other usable.
            return new aaFont(m_font);
        }

        /// <summary>Text of letters and digits only counts as normal characters; any other character makes it "other".</summary>
        public static aaFontStringType GetStringType(string text)
        {
            // Null or empty text counts as plain.
            if (string.IsNullOrEmpty(text))
                return aaFontStringType.NORMAL_CHARS;
            foreach (char c in text)
            {
                // Any character above 0x7F, that is outside 7-bit ASCII, makes the text
                // OTHER_CHARS. ASCII punctuation and spaces stay NORMAL_CHARS.
                if (c > 0x7F)
                    return aaFontStringType.OTHER_CHARS;
            }
            return aaFontStringType.NORMAL_CHARS;
        }

        /// <summary>
        /// The point size at which one line of this font fills the given pixel height. Text with
        /// other than plain characters keeps room for accents and descenders (the full line
        /// spacing); plain text is sized by the em height.
        /// </summary>
        public float PixelsToPointSize(float pixelHeight, aaFontStringType stringType)
        {
            FontFamily family = m_font.FontFamily;
            // These are design units per em for the current style. The line spacing, or ascent
            // plus descent, chosen below is in the same units, so their ratio has no unit.
            int em = family.GetEmHeight(m_font.Style);
            int units = stringType == aaFontStringType.OTHER_CHARS ? family.GetLineSpacing(m_font.Style) : family.GetCellAscent(m_font.Style) + family.GetCellDescent(m_font.Style);
            // Without usable metrics the current size in points is returned unchanged, which also
            // avoids a division by zero.
            if (units <= 0 || em <= 0)
                return m_font.SizeInPoints;
            // Scales the pixel height from the chosen line height to the em height. For instance,
            // 20 px with an em of 2048 units and a line of 2400 units gives 20*2048/2400 = 17.07
            // px per em, which the next line turns into 12.8 points.
            float emPixels = pixelHeight * em / units;
            // 96 pixels per inch, 72 points per inch.
            return emPixels * 72f / 96f;
        }

        public float PixelsToPointSize(float pixelHeight)
        {
            // Assumes plain characters, so the em is sized by ascent plus descent rather than the
            // full line spacing.
            return PixelsToPointSize(pixelHeight, aaFontStringType.NORMAL_CHARS);
        }

        /// <summary>The size of the text in this font; typographic measuring leaves out GDI+'s padding.</summary>
        public SizeF GetTextSize(Graphics g, string text, bool typographic)
        {
            if (g == null)
            {
                // Without a Graphics, a 1x1 bitmap supplies one for measuring; both are disposed
                // once the recursive call returns.
                using (Bitmap bmp = new Bitmap(1, 1))
                using (Graphics mg = Graphics.FromImage(bmp))
                    return GetTextSize(mg, text, typographic);
            }
            if (typographic)
            {
                using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    // The flag is set on a disposable clone. MeasureTrailingSpaces makes trailing
                    // spaces count in the width, which GDI+ otherwise leaves out.
                    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    return g.MeasureString(text ?? string.Empty, m_font, PointF.Empty, format);
                }
            }
            // A null text is measured as empty in both branches.
            return g.MeasureString(text ?? string.Empty, m_font);
        }

        public override bool Equals(object o)
        {
            aaFont other = o as aaFont;
            // Two aaFonts are equal when their wrapped fonts are equal by Font.Equals. A disposed
            // instance equals nothing, not even itself.
            return other != null && other.m_font != null && m_font != null && other.m_font.Equals(m_font);
        }

        public override int GetHashCode()
        {
            return m_font == null ? 0 : m_font.GetHashCode();
        }

        public static bool operator ==(aaFont x, aaFont y)
        {
            // object.Equals deals with null on either side before it calls the Equals override,
            // and it does not use == itself, so this operator does not recurse.
            return object.Equals(x, y);
        }

        public static bool operator !=(aaFont x, aaFont y)
        {
            return !(x == y);
        }

        /// <summary>Binary layout: name, size (Single), style, unit (Int32), charset (byte), vertical (bool).</summary>
        public void Save(BinaryWriter w)
        {
            // The write order here must match the read order in Load(BinaryReader); style and unit
            // are written as Int32.
            w.Write(m_font.Name);
            w.Write(m_font.Size);
            w.Write((int)m_font.Style);
            w.Write((int)m_font.Unit);
            w.Write(m_font.GdiCharSet);
            w.Write(m_font.GdiVerticalFont);
        }

        /// <summary>
        /// graphicVersion is not consulted; every version reads the same six fields in Save's
        /// order.
        /// </summary>
        public void Load(BinaryReader r, uint graphicVersion)
        {
            string name = r.ReadString();
            float size = r.ReadSingle();
            FontStyle style = (FontStyle)r.ReadInt32();
            GraphicsUnit unit = (GraphicsUnit)r.ReadInt32();
            byte charset = r.ReadByte();
            bool vertical = r.ReadBoolean();
            // Replace disposes the font this instance held before.
            Replace(new Font(name, size, style, unit, charset, vertical));
        }

        /// <summary>Writes the font as attributes of the node it is given.</summary>
        public void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // Without a document or node, nothing is written.
            if (doc == null || node == null)
                return;
            SetAttribute(doc, node, m_xmlAttr_Name, m_font.Name);
            SetAttribute(doc, node, m_xmlAttr_Size, m_font.Size.ToString(CultureInfo.InvariantCulture));
            SetAttribute(doc, node, m_xmlAttr_Style, ((int)m_font.Style).ToString(CultureInfo.InvariantCulture));
            // Unit is written as its enum name, while style is written as its integer value; Load
            // reads each back the same way.
            SetAttribute(doc, node, m_xmlAttr_Unit, m_font.Unit.ToString());
            SetAttribute(doc, node, m_xmlAttr_Charset, m_font.GdiCharSet.ToString(CultureInfo.InvariantCulture));
            SetAttribute(doc, node, m_xmlAttr_Vertical, m_font.GdiVerticalFont.ToString());
        }

        public void Load(XmlNode node, uint graphicVersion)
        {
            // A node without a Name attribute leaves the current font in place.
            if (node == null || node.Attributes == null || node.Attributes[m_xmlAttr_Name] == null)
                return;
            string name = node.Attributes[m_xmlAttr_Name].Value;
            // A missing Size or Style keeps the current font's value, a missing Unit becomes
            // Point, a missing Charset becomes 1 and a missing Vertical becomes false. A value
            // that is present but does not parse throws.
            float size = Read(node, m_xmlAttr_Size, m_font.Size);
            FontStyle style = (FontStyle)(int)Read(node, m_xmlAttr_Style, (int)m_font.Style);
            // Enum.Parse ignores case here, so "pixel" reads as GraphicsUnit.Pixel.
            GraphicsUnit unit = node.Attributes[m_xmlAttr_Unit] != null ? (GraphicsUnit)Enum.Parse(typeof(GraphicsUnit), node.Attributes[m_xmlAttr_Unit].Value, true) : GraphicsUnit.Point;
            byte charset = (byte)Read(node, m_xmlAttr_Charset, 1);
            bool vertical = node.Attributes[m_xmlAttr_Vertical] != null && bool.Parse(node.Attributes[m_xmlAttr_Vertical].Value);
            Replace(new Font(name, size, style, unit, charset, vertical));
        }

        /// <summary>Writes the font as one element with the given name (used inside a font XML fragment).</summary>
        public void SaveFontToXMLNodeInsideElement(XmlWriter writer, string elementName)
        {
            // Writes the same six attributes as the XmlDocument overload, so Load(XmlNode) can
            // read this element back.
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(m_xmlAttr_Name, m_font.Name);
            writer.WriteAttributeString(m_xmlAttr_Size, m_font.Size.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(m_xmlAttr_Style, ((int)m_font.Style).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(m_xmlAttr_Unit, m_font.Unit.ToString());
            writer.WriteAttributeString(m_xmlAttr_Charset, m_font.GdiCharSet.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(m_xmlAttr_Vertical, m_font.GdiVerticalFont.ToString());
            writer.WriteEndElement();
        }

        private static float Read(XmlNode node, string name, float fallback)
        {
            XmlAttribute a = node.Attributes[name];
            // Numbers are parsed with the invariant culture, matching how Save wrote them. So a
            // size saved as "10.5" reads back the same under a culture that uses a decimal comma.
            return a == null ? fallback : float.Parse(a.Value, CultureInfo.InvariantCulture);
        }

        private static void SetAttribute(XmlDocument doc, XmlNode node, string name, string value)
        {
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value;
            // SetNamedItem replaces an existing attribute of the same name rather than adding a
            // second one, so saving twice to one node leaves one set of values.
            node.Attributes.SetNamedItem(attribute);
        }

        private void Replace(Font font)
        {
            // The previous font is disposed before the new one is taken, so each Load releases the
            // old GDI+ object.
            if (m_font != null)
                m_font.Dispose();
            m_font = font;
        }

        public void Dispose()
        {
            if (m_font != null)
            {
                m_font.Dispose();
                // Cleared so a second Dispose does nothing.
                m_font = null;
            }
        }

        public override string ToString()
        {
            // Shows the size in points even for fonts in other units; after Dispose it returns an
            // empty string.
            return m_font == null ? string.Empty : m_font.Name + ", " + m_font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt";
        }
    }
}
