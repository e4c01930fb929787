/*
 * Holds an image, a wrap mode and a byte transparency for a texture fill, and converts them to a
 * binary stream or an XML TextureFill element. Both forms carry the image as PNG bytes, written by
 * ImageBytes and read back through ImageFromBytes. The fill owns its image: the Image setter
 * disposes the image it replaces, and Dispose and both loaders assign through that setter. Equals
 * checks the wrap mode and transparency first, then compares the images by reference or by their
 * encoded PNG content.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A fill with an image, tiled or stretched, and a transparency in percent. The image is saved
    /// as PNG bytes (binary: length then bytes; XML: base64 text).
    /// </summary>
    public class aaTextureFill : IDisposable
    {
        public const string NodeName = "TextureFill";
        const string m_xmlElement_Transparency = "Transparency";
        const string m_xmlElement_WrapMode = "WrapMode";
        const string m_xmlElement_Image = "Image";

        /// <summary>
        /// Null means no image: the binary form then stores length 0 and the XML form has no Image
        /// element.
        /// </summary>
        protected Image m_image;
        protected aaWrapMode m_wrapMode = aaWrapMode.Tile;
        /// <summary>
        /// A byte cannot be negative, so the setter checks only the upper limit of 100.
        /// </summary>
        protected byte m_transparency;

        public aaTextureFill()
        {
        }

        /// <summary>The fill takes ownership of the image.</summary>
        public aaTextureFill(Image image, aaWrapMode wrapMode, byte transparency)
        {
            // The image is taken as given, without a copy, so the caller must not dispose it
            // afterwards.
            m_image = image;
            m_wrapMode = wrapMode;
            m_transparency = transparency;
        }

        public aaTextureFill(BinaryReader r, uint graphicVersion)
        {
            // m_image is still null here, so the setter called inside Load has nothing to dispose.
            Load(r, graphicVersion);
        }

        public Image Image
        {
            get { return m_image; }
            set
            {
                // Assigning the image already held must not dispose it, because that would leave a
                // disposed image in use.
                if (m_image != null && !ReferenceEquals(m_image, value))
                    m_image.Dispose();
                m_image = value;
            }
        }

        public aaWrapMode WrapMode
        {
            get { return m_wrapMode; }
            set { m_wrapMode = value; }
        }

        public byte Transparency
        {
            get { return m_transparency; }
            set
            {
                if (value > 100)
                    throw new ArgumentOutOfRangeException("Transparency", value, "Transparency value must be between 0 and 100");
                m_transparency = value;
            }
        }

        public aaTextureFill Clone()
        {
            // Image.Clone makes a separate GDI+ image, so the copy and the original can be
            // disposed independently.
            return new aaTextureFill(m_image == null ? null : (Image)m_image.Clone(), m_wrapMode, m_transparency);
        }

        public override bool Equals(object o)
        {
            aaTextureFill other = o as aaTextureFill;
            // The cheap fields are compared first; the image comparison encodes both images and
            // costs much more.
            if (other == null || other.m_wrapMode != m_wrapMode || other.m_transparency != m_transparency)
                return false;
            if (m_image == null || other.m_image == null)
                return m_image == null && other.m_image == null;
            // The same instance is equal without encoding. Otherwise both images are encoded to
            // PNG, and identical bytes make the fills equal even when they are separate objects.
            return ReferenceEquals(m_image, other.m_image) || Convert.ToBase64String(ImageBytes(m_image)) == Convert.ToBase64String(ImageBytes(other.m_image));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static bool operator ==(aaTextureFill x, aaTextureFill y)
        {
            return object.Equals(x, y);
        }

        public static bool operator !=(aaTextureFill x, aaTextureFill y)
        {
            return !(x == y);
        }

        private static byte[] ImageBytes(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Whatever format the image was loaded from, it is always re-encoded as PNG.
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        private static Image ImageFromBytes(byte[] bytes)
        {
            // GDI+ needs the stream for the image's lifetime, so the bitmap is copied out.
            using (MemoryStream ms = new MemoryStream(bytes))
            using (Image loaded = Image.FromStream(ms))
                return new Bitmap(loaded);
        }

        /// <summary>Binary layout: byte transparency, Int32 wrap mode, Int32 image length (0: none), image bytes.</summary>
        public void Save(BinaryWriter w)
        {
            // The order must match the binary Load. For example, a fill without an image writes 1
            // + 4 + 4 = 9 bytes.
            w.Write(m_transparency);
            w.Write((int)m_wrapMode);
            byte[] bytes = m_image == null ? new byte[0] : ImageBytes(m_image);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            m_transparency = r.ReadByte();
            // The wrap mode is cast from the stored Int32 without checking it.
            m_wrapMode = (aaWrapMode)r.ReadInt32();
            int length = r.ReadInt32();
            // A length of 0 or less clears the image. Going through the setter disposes the image
            // held before.
            Image = length > 0 ? ImageFromBytes(r.ReadBytes(length)) : null;
        }

        public void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn;
            if (nodeIn.Name != NodeName)
                node = nodeIn.AppendChild(doc.CreateElement(NodeName));
            XmlNode subNode = doc.CreateElement(m_xmlElement_Transparency);
            // Invariant culture, so that Load's byte.Parse reads the same digits on any machine.
            subNode.InnerText = m_transparency.ToString(CultureInfo.InvariantCulture);
            node.AppendChild(subNode);
            subNode = doc.CreateElement(m_xmlElement_WrapMode);
            // Written as the enum name; Load parses it regardless of case.
            subNode.InnerText = m_wrapMode.ToString();
            node.AppendChild(subNode);
            // A fill without an image writes no Image element, and Load then clears the image.
            if (m_image != null)
            {
                subNode = doc.CreateElement(m_xmlElement_Image);
                subNode.InnerText = Convert.ToBase64String(ImageBytes(m_image));
                node.AppendChild(subNode);
            }
        }

        /// <summary>Loads from the TextureFill element itself.</summary>
        public void Load(XmlNode node, uint graphicVersion)
        {
            // Load needs the TextureFill element itself, whereas Save also accepts a parent node.
            if (node == null || node.Name != NodeName)
                return;
            XmlNode subNode = node.SelectSingleNode(m_xmlElement_Transparency);
            if (subNode != null)
                m_transparency = byte.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
            subNode = node.SelectSingleNode(m_xmlElement_WrapMode);
            if (subNode != null)
                m_wrapMode = (aaWrapMode)Enum.Parse(typeof(aaWrapMode), subNode.InnerText, true);
            subNode = node.SelectSingleNode(m_xmlElement_Image);
            // A missing or empty Image element clears the image, and the old one is disposed
            // through the setter.
            Image = subNode != null && subNode.InnerText.Length > 0 ? ImageFromBytes(Convert.FromBase64String(subNode.InnerText)) : null;
        }

        public void Dispose()
        {
            // Goes through the setter, which disposes the image and leaves it null, so a second
            // Dispose does nothing.
            Image = null;
        }
    }
}
