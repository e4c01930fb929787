/*
 * Reads the per-state display records of a status definition from XML: GraphicPrimitiveInfo
 * collects fill, line and text style overrides, StatusPrimitiveInfo holds the status indicator's
 * image, fill and line, and OutlineInfo holds an outline with its blink. Each Load first checks
 * the node name and returns false, changing nothing, on a mismatch; otherwise it returns true. The
 * InfoXml readers take the current value as their fallback, so a missing or unreadable attribute
 * keeps what the record already held. Each record owns the styles, images and blink it loads, and
 * it disposes the ones it replaces as well as its current ones in Dispose.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The part of a StatusInfo that overrides an element's own styles in a data state: a fill,
    /// line and text style record, read from a GraphicPrimitive node.
    /// </summary>
    public class GraphicPrimitiveInfo : IDisposable
    {
        private const string XML_NODE = "GraphicPrimitive";

        /// <summary>
        /// Each of these stays null until a matching child element loads.
        /// </summary>
        private FillStyleInfo m_fillStyle;
        private LineStyleInfo m_lineStyle;
        private TextStyleInfo m_textStyle;

        public FillStyleInfo FillStyle { get { return m_fillStyle; } }

        public LineStyleInfo LineStyle { get { return m_lineStyle; } }

        public TextStyleInfo TextStyle { get { return m_textStyle; } }

        /// <summary>Loads from a GraphicPrimitive node; false if the node is not one.</summary>
        public bool Load(XmlNode node)
        {
            if (node == null || node.Name != XML_NODE)
                return false;
            // Each element child is offered to a fill style, then a line style, then a text style,
            // and the first whose Load accepts it wins. A later child of the same kind replaces
            // the earlier one and disposes it, and a child that none accepts is skipped.
            foreach (XmlNode child in node.ChildNodes)
            {
                // Text, whitespace and comment nodes are skipped.
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                FillStyleInfo fill = new FillStyleInfo();
                if (fill.Load(child))
                {
                    if (m_fillStyle != null) m_fillStyle.Dispose();
                    m_fillStyle = fill;
                    continue;
                }
                // A candidate that rejected the child is disposed before the next kind is tried.
                fill.Dispose();
                LineStyleInfo line = new LineStyleInfo();
                if (line.Load(child))
                {
                    if (m_lineStyle != null) m_lineStyle.Dispose();
                    m_lineStyle = line;
                    continue;
                }
                line.Dispose();
                TextStyleInfo text = new TextStyleInfo();
                if (text.Load(child))
                {
                    if (m_textStyle != null) m_textStyle.Dispose();
                    m_textStyle = text;
                    continue;
                }
                text.Dispose();
            }
            // Returns true even when no child matched, leaving the styles null.
            return true;
        }

        public void Dispose()
        {
            // Each field is nulled after disposal, so a second Dispose does nothing.
            if (m_fillStyle != null) { m_fillStyle.Dispose(); m_fillStyle = null; }
            if (m_lineStyle != null) { m_lineStyle.Dispose(); m_lineStyle = null; }
            if (m_textStyle != null) { m_textStyle.Dispose(); m_textStyle = null; }
        }
    }

    /// <summary>
    /// How the status indicator (aaStatus) shows a data state: an image, a fill and a line, each
    /// switched on separately. Read from a StatusPrimitive node.
    /// </summary>
    public class StatusPrimitiveInfo : IDisposable
    {
        private const string XML_NODE = "StatusPrimitive";
        private const string XML_IMAGE_ENABLED = "ImageEnabled";
        private const string XML_FILL_ENABLED = "FillEnabled";
        private const string XML_LINE_ENABLED = "LineEnabled";
        private const string XML_LINE_PATTERN = "LinePattern";
        private const string XML_LINE_WEIGHT = "LineWeight";
        private const string XML_IMAGE_ALIGNMENT = "ImageAlignment";
        private const string XML_IMAGE_STYLE = "ImageStyle";
        private const string XML_TRANSPARENT_COLOR = "TransparentColor";
        private const string XML_FILL_COLOR = "FillColor";
        private const string XML_LINE_COLOR = "LineColor";
        private const string XML_IMAGE = "Image";

        /// <summary>
        /// Public fields. Their initial values are the defaults kept when the matching attribute is
        /// absent.
        /// </summary>
        public bool ImageEnabled;
        public bool FillEnabled;
        public bool LineEnabled;
        public aaFillStyle FillColor;
        public aaFillStyle LineColor;
        public aaLinePattern LinePattern = aaLinePattern.Solid;
        public uint LineWeight = 1;
        public Image Image;
        public aaAlignment ImageAlignment = aaAlignment.Centers;
        public aaImageStyle ImageStyle;
        public Color TransparentColor = Color.Black;

        /// <summary>Loads from a StatusPrimitive node (the image as base64 text); false if the node is not one.</summary>
        public bool Load(XmlNode node)
        {
            if (node == null || node.Name != XML_NODE)
                return false;
            // bool.TryParse accepts "true" or "false" in any case, with surrounding spaces
            // trimmed. Text such as "1" or "yes" keeps the current value.
            ImageEnabled = InfoXml.ReadBool(node, XML_IMAGE_ENABLED, ImageEnabled);
            FillEnabled = InfoXml.ReadBool(node, XML_FILL_ENABLED, FillEnabled);
            LineEnabled = InfoXml.ReadBool(node, XML_LINE_ENABLED, LineEnabled);
            LinePattern = InfoXml.ReadEnum(node, XML_LINE_PATTERN, LinePattern);
            // The int is cast to uint, so an attribute of -1 wraps to 4294967295 under the default
            // unchecked context.
            LineWeight = (uint)InfoXml.ReadInt(node, XML_LINE_WEIGHT, (int)LineWeight);
            ImageAlignment = InfoXml.ReadEnum(node, XML_IMAGE_ALIGNMENT, ImageAlignment);
            ImageStyle = InfoXml.ReadEnum(node, XML_IMAGE_STYLE, ImageStyle);
            XmlAttribute color = node.Attributes[XML_TRANSPARENT_COLOR];
            // ColorTranslator.FromHtml accepts forms such as "#FF0000" or a colour name;
            // unreadable text throws here instead of falling back.
            if (color != null)
                TransparentColor = ColorTranslator.FromHtml(color.Value);
            // FillColor, LineColor and Image are child elements, not attributes. ReadFillStyle
            // disposes the style it replaces.
            XmlNode child = node.SelectSingleNode(XML_FILL_COLOR);
            if (child != null)
                FillColor = InfoXml.ReadFillStyle(child, FillColor);
            child = node.SelectSingleNode(XML_LINE_COLOR);
            if (child != null)
                LineColor = InfoXml.ReadFillStyle(child, LineColor);
            child = node.SelectSingleNode(XML_IMAGE);
            // A missing element, or one holding only whitespace, keeps the current image.
            if (child != null && child.InnerText.Trim().Length > 0)
            {
                if (Image != null) Image.Dispose();
                // The image is decoded from base64 and copied into a Bitmap, so the copy no longer
                // depends on the stream that is disposed here.
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(child.InnerText.Trim())))
                using (Image loaded = Image.FromStream(ms))
                    Image = new Bitmap(loaded);
            }
            return true;
        }

        public void Dispose()
        {
            // Each field is nulled after disposal, so a second Dispose does nothing.
            if (FillColor != null) { FillColor.Dispose(); FillColor = null; }
            if (LineColor != null) { LineColor.Dispose(); LineColor = null; }
            if (Image != null) { Image.Dispose(); Image = null; }
        }
    }

    /// <summary>
    /// The outline drawn around an element in a data state: line colour, pattern, weight and a
    /// blink. Read from an Outline node.
    /// </summary>
    public class OutlineInfo : IDisposable
    {
        private const string XML_NODE = "Outline";
        private const string XML_ENABLED = "Enabled";
        private const string XML_LINE_PATTERN = "LinePattern";
        private const string XML_LINE_WEIGHT = "LineWeight";
        private const string XML_LINE_COLOR = "LineColor";

        public bool Enabled;
        public aaFillStyle LineColor;
        public aaLinePattern LinePattern = aaLinePattern.Solid;
        public uint LineWeight = 1;
        /// <summary>
        /// Starts as a default BlinkInfo, so the BlinkInfo property is non-null until Dispose.
        /// </summary>
        private BlinkInfo m_blinkInfo = new BlinkInfo();

        public BlinkInfo BlinkInfo { get { return m_blinkInfo; } }

        /// <summary>Loads from an Outline node; false if the node is not one.</summary>
        public bool Load(XmlNode node)
        {
            if (node == null || node.Name != XML_NODE)
                return false;
            Enabled = InfoXml.ReadBool(node, XML_ENABLED, Enabled);
            LinePattern = InfoXml.ReadEnum(node, XML_LINE_PATTERN, LinePattern);
            LineWeight = (uint)InfoXml.ReadInt(node, XML_LINE_WEIGHT, (int)LineWeight);
            // A LineColor element becomes the line colour. Any other element is offered to
            // BlinkInfo.Load, and each one it accepts replaces the previous blink, which is then
            // disposed.
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                    continue;
                if (child.Name == XML_LINE_COLOR)
                {
                    LineColor = InfoXml.ReadFillStyle(child, LineColor);
                    continue;
                }
                BlinkInfo blink = new BlinkInfo();
                if (blink.Load(child))
                {
                    m_blinkInfo.Dispose();
                    m_blinkInfo = blink;
                }
                else
                    blink.Dispose();
            }
            return true;
        }

        public void Dispose()
        {
            if (LineColor != null) { LineColor.Dispose(); LineColor = null; }
            // After Dispose the BlinkInfo property returns null.
            if (m_blinkInfo != null) { m_blinkInfo.Dispose(); m_blinkInfo = null; }
        }
    }

    /// <summary>Attribute readers shared by the status info records.</summary>
    internal static class InfoXml
    {
        public static bool ReadBool(XmlNode node, string name, bool fallback)
        {
            XmlAttribute a = node.Attributes[name];
            bool value;
            // The value is trimmed first, so " True " gives true. A missing attribute or
            // unreadable text gives the fallback.
            return a != null && bool.TryParse(a.Value.Trim(), out value) ? value : fallback;
        }

        public static int ReadInt(XmlNode node, string name, int fallback)
        {
            XmlAttribute a = node.Attributes[name];
            int value;
            // Invariant culture with NumberStyles.Integer allows a sign and surrounding spaces
            // only. "1,000", or a value beyond the Int32 range, gives the fallback.
            return a != null && int.TryParse(a.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        public static T ReadEnum<T>(XmlNode node, string name, T fallback) where T : struct
        {
            XmlAttribute a = node.Attributes[name];
            T value;
            // Names match regardless of case, so "solid" gives aaLinePattern.Solid. Enum.TryParse
            // also accepts numeric text, even a number that matches no named member.
            return a != null && Enum.TryParse<T>(a.Value.Trim(), true, out value) ? value : fallback;
        }

        /// <summary>A fill style saved in the node (replacing the previous one).</summary>
        public static aaFillStyle ReadFillStyle(XmlNode node, aaFillStyle previous)
        {
            // The previous style is disposed before the new one is read, so the caller must store
            // the returned style in its place.
            if (previous != null)
                previous.Dispose();
            aaFillStyle style = new aaFillStyle();
            // The fill style is always read with graphicVersion 1.
            style.Load(node, 1);
            return style;
        }
    }
}
