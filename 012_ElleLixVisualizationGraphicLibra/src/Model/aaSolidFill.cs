/*
 * Holds one colour and a transparency percentage for a solid fill, and moves them to and from a
 * binary stream or an XML SolidFill element that has Transparency and Color children. The fill
 * owns its aaColor: the Color setter and Dispose dispose the colour they drop, and both loaders
 * create a colour when none is held and then fill it in. The == and != operators go through
 * object.Equals, so null on either side compares without throwing, and Equals decides the rest.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A solid fill: one colour and a transparency in percent (0 opaque .. 100 clear).
    /// </summary>
    public class aaSolidFill : IDisposable
    {
        /// <summary>
        /// Save writes into nodeIn when it already has this name and otherwise appends a new child
        /// with it; Load accepts only a node with this name.
        /// </summary>
        public const string NodeName = "SolidFill";
        const string m_xmlElement_Transparency = "Transparency";
        const string m_xmlElement_Color = "Color";

        /// <summary>
        /// Owned by the fill. It is null only after Dispose, and the loaders create a new colour
        /// when they find it null.
        /// </summary>
        protected aaColor m_color;
        protected int m_transparency;

        /// <summary>A black fill, the colour of new lines and texts.</summary>
        public aaSolidFill()
        {
            m_color = new aaColor(System.Drawing.Color.Black);
        }

        public aaSolidFill(aaColor color) : this(color, 0)
        {
        }

        /// <summary>The fill takes ownership of the colour.</summary>
        public aaSolidFill(aaColor color, int transparency)
        {
            // A null colour becomes white, while the parameterless constructor uses black.
            m_color = color ?? new aaColor(System.Drawing.Color.White);
            // Unlike the Transparency setter, this does not check the 0..100 range, so a value
            // such as 150 is kept as given.
            m_transparency = transparency;
        }

        public aaSolidFill(Color color) : this(new aaColor(color), 0)
        {
        }

        public aaSolidFill(BinaryReader r, uint graphicVersion)
        {
            // m_color is still null here, so Load creates a fresh colour before reading into it.
            Load(r, graphicVersion);
        }

        public aaColor Color
        {
            get { return m_color; }
            set
            {
                // Assigning the colour already held must not dispose it, because that would leave
                // a disposed colour in use. The fill takes ownership of the new value.
                if (m_color != null && !ReferenceEquals(m_color, value))
                    m_color.Dispose();
                m_color = value;
            }
        }

        public int Transparency
        {
            get { return m_transparency; }
            set
            {
                // Both ends are allowed: 0 and 100 pass, while -1 and 101 throw.
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException("Transparency", value, "Transparency value must be between 0 and 100");
                m_transparency = value;
            }
        }

        public aaSolidFill Clone()
        {
            // A fill without a colour passes null, and the constructor turns that into white.
            return new aaSolidFill(m_color == null ? null : m_color.Clone(), m_transparency);
        }

        public override bool Equals(object o)
        {
            aaSolidFill other = o as aaSolidFill;
            // The colours are compared with aaColor's == operator.
            return other != null && other.m_transparency == m_transparency && other.m_color == m_color;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(aaSolidFill x, aaSolidFill y)
        {
            // Both null gives true, one null gives false, and otherwise x.Equals(y) decides.
            return object.Equals(x, y);
        }

        public static bool operator !=(aaSolidFill x, aaSolidFill y)
        {
            return !(x == y);
        }

        /// <summary>Binary layout: Int32 transparency, then the colour.</summary>
        public void Save(BinaryWriter w)
        {
            // The order must match the binary Load: Int32 transparency first, then the colour's
            // own bytes.
            w.Write(m_transparency);
            m_color.Save(w);
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            m_transparency = r.ReadInt32();
            if (m_color == null)
                m_color = new aaColor();
            // graphicVersion is passed on so the colour can read its own layout for that version.
            m_color.Load(r, graphicVersion);
        }

        public void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn;
            if (nodeIn.Name != NodeName)
                node = nodeIn.AppendChild(doc.CreateElement(NodeName));
            XmlNode subNode = doc.CreateElement(m_xmlElement_Transparency);
            // Invariant culture, so that Load's int.Parse reads the same digits on any machine.
            subNode.InnerText = m_transparency.ToString(CultureInfo.InvariantCulture);
            node.AppendChild(subNode);
            subNode = doc.CreateElement(m_xmlElement_Color);
            m_color.Save(doc, subNode, eFormat);
            node.AppendChild(subNode);
        }

        /// <summary>Loads from the SolidFill element itself.</summary>
        public void Load(XmlNode node, uint graphicVersion)
        {
            // Load needs the SolidFill element itself, whereas Save also accepts a parent node. A
            // missing child leaves the current value unchanged.
            if (node == null || node.Name != NodeName)
                return;
            XmlNode subNode = node.SelectSingleNode(m_xmlElement_Transparency);
            if (subNode != null)
                m_transparency = int.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
            subNode = node.SelectSingleNode(m_xmlElement_Color);
            if (subNode != null)
            {
                if (m_color == null)
                    m_color = new aaColor();
                m_color.Load(subNode, graphicVersion);
            }
        }

        public void Dispose()
        {
            if (m_color != null)
            {
                m_color.Dispose();
                // Cleared after disposal so that a second Dispose does nothing.
                m_color = null;
            }
        }
    }
}
