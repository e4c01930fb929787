/*
 * Holds an element's line style, line ends and blink colour, and builds GDI+ pens from them on
 * demand. Each style setter reports the change to the container through RecordChange, but only in
 * design mode, then calls StyleChanged, which drops the cached pens and invalidates the element;
 * the next Pen or BlinkLinePen read rebuilds the pen and applies the caps. Binary and XML
 * Save/Load persist the style and line ends, and each Load ends by dropping the pens. Dispose
 * releases the pens, the line style and the blink colour; the finalizer only logs.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Xml;
    using ElleLix.Visualization.GraphicLibraryPublic;

    /// <summary>
    /// The line of a graphic element: its line style (colour, weight, pattern), the line ends of
    /// open shapes and the line blink. It keeps the pen made from the style until the style changes.
    /// </summary>
    public class aaLineStyleData : IDisposable
    {
        /// <summary>
        /// These attribute names are written on the element's own node, not inside the LineStyle
        /// child that aaLineStyle writes.
        /// </summary>
        private const string m_xmlAttr_StartCap = "StartCap";
        private const string m_xmlAttr_EndCap = "EndCap";
        private const string m_xmlAttr_StartCapSize = "StartCapSize";
        private const string m_xmlAttr_EndCapSize = "EndCapSize";

        /// <summary>
        /// The owner builds the pens through CreatePen, is invalidated on changes, and leads to the
        /// container that records them. When it is null, no pen is made and no change is reported.
        /// </summary>
        protected aaGraphicElement m_graphicElement;
        /// <summary>
        /// This object owns the style: the LineStyle setter disposes a replaced style, and Dispose
        /// disposes the current one.
        /// </summary>
        internal aaLineStyle m_lineStyle;
        /// <summary>
        /// Cached pen: null until Pen is first read, and null again after each ResetPen.
        /// </summary>
        protected Pen m_pen;

        // Line ends: only open shapes (lines, polylines, curves, arcs) have them.
        internal bool m_hasLineEnds;
        /// <summary>
        /// Flat caps of Small size are the defaults for a line whose ends were never set or loaded.
        /// </summary>
        internal aaLineCapType m_startCap = aaLineCapType.Flat;
        internal aaLineCapType m_endCap = aaLineCapType.Flat;
        internal aaLineCapSize m_startCapSize = aaLineCapSize.Small;
        internal aaLineCapSize m_endCapSize = aaLineCapSize.Small;

        // Line blink: the blink pen is used while the blink is enabled and in its "on" phase.
        internal bool m_BlinkLineEnable;
        internal bool m_BlinkLineStarted;
        /// <summary>
        /// Owned: it is disposed when a different colour replaces it, and on Dispose.
        /// </summary>
        protected aaFillStyle m_blinkLineColor;
        protected Pen m_blinkLinePen;

        /// <summary>
        /// Without the flag the line has no line ends, so caps are neither applied to pens nor
        /// written to XML.
        /// </summary>
        internal aaLineStyleData(aaGraphicElement ge)
        {
            m_graphicElement = ge;
            m_lineStyle = new aaLineStyle();
        }

        /// <summary>
        /// HasLineEnds has no setter; after construction only binary Load can change the flag.
        /// </summary>
        internal aaLineStyleData(aaGraphicElement ge, bool hasLineEnds) : this(ge)
        {
            m_hasLineEnds = hasLineEnds;
        }

        public aaFillStyle LineColor
        {
            get { return m_lineStyle == null ? null : m_lineStyle.LineColor; }
            set
            {
                // Null and the current instance are ignored. The change is recorded under the
                // LineStyle property name.
                if (value == null || m_lineStyle == null || ReferenceEquals(value, m_lineStyle.LineColor))
                    return;
                RecordChange(aaPropertyName.LineStyle, value, m_lineStyle.LineColor);
                m_lineStyle.LineColor = value;
                StyleChanged();
            }
        }

        public aaLineStyle LineStyle
        {
            get { return m_lineStyle; }
            set
            {
                // The old style is disposed because this object owns it; the new instance is taken
                // over.
                if (value == null || ReferenceEquals(value, m_lineStyle))
                    return;
                RecordChange(aaPropertyName.LineStyle, value, m_lineStyle);
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
                m_lineStyle = value;
                StyleChanged();
            }
        }

        public int LineWeight
        {
            get { return m_lineStyle == null ? 0 : m_lineStyle.Weight; }
            set
            {
                // The equality check comes first, so setting the current weight never throws.
                // Otherwise 0..255 is accepted; for example, 256 throws.
                if (m_lineStyle == null || m_lineStyle.Weight == value)
                    return;
                if (value < 0 || value > 255)
                    throw new ArgumentOutOfRangeException("LineWeight", value, "The line weight must be between 0 and 255");
                RecordChange(aaPropertyName.LineWeight, value, m_lineStyle.Weight);
                m_lineStyle.Weight = value;
                StyleChanged();
            }
        }

        public aaLinePattern LinePattern
        {
            get { return m_lineStyle == null ? aaLinePattern.Undefined : m_lineStyle.LinePattern; }
            set
            {
                if (m_lineStyle == null || m_lineStyle.LinePattern == value)
                    return;
                RecordChange(aaPropertyName.LinePattern, value, m_lineStyle.LinePattern);
                m_lineStyle.LinePattern = value;
                StyleChanged();
            }
        }

        public bool HasLineEnds
        {
            get { return m_hasLineEnds; }
        }

        public aaLineCapType StartCap
        {
            get { return m_startCap; }
            // Caps can be set even on a line without line ends; they are saved in binary form but
            // are neither applied to pens nor written as XML attributes.
            set { SetLineEnd(ref m_startCap, value, aaPropertyName.StartCap); }
        }

        public aaLineCapType EndCap
        {
            get { return m_endCap; }
            set { SetLineEnd(ref m_endCap, value, aaPropertyName.EndCap); }
        }

        public aaLineCapSize StartCapSize
        {
            get { return m_startCapSize; }
            set { SetLineEnd(ref m_startCapSize, value, aaPropertyName.StartCapSize); }
        }

        public aaLineCapSize EndCapSize
        {
            get { return m_endCapSize; }
            set { SetLineEnd(ref m_endCapSize, value, aaPropertyName.EndCapSize); }
        }

        public bool BlinkLineEnable
        {
            get { return m_BlinkLineEnable; }
            set { m_BlinkLineEnable = value; }
        }

        public bool BlinkLineStarted
        {
            get { return m_BlinkLineStarted; }
            set { m_BlinkLineStarted = value; }
        }

        /// <summary>The colour the line takes in the blink's "on" phase.</summary>
        public aaFillStyle BlinkLineColor
        {
            get { return m_blinkLineColor; }
            set
            {
                // Only a different object is disposed, so assigning the same instance again keeps
                // it alive. Only the blink pen is dropped; the main pen stays.
                if (m_blinkLineColor != null && !ReferenceEquals(m_blinkLineColor, value))
                    m_blinkLineColor.Dispose();
                m_blinkLineColor = value;
                DisposePen(ref m_blinkLinePen);
            }
        }

        /// <summary>The pen made from the line style; it is made again after each style change.</summary>
        public Pen Pen
        {
            get
            {
                // When the style or the element is missing, null is returned and creation is tried
                // again on the next read.
                if (m_pen == null && m_lineStyle != null && m_graphicElement != null)
                {
                    m_pen = m_graphicElement.CreatePen(m_lineStyle);
                    if (m_pen != null)
                        ApplyLineCapsToPen(m_pen);
                }
                return m_pen;
            }
        }

        /// <summary>The pen of the blink phase: the blink colour with the line's weight and pattern.</summary>
        public Pen BlinkLinePen
        {
            get
            {
                if (m_blinkLinePen == null)
                {
                    // With no blink colour, the main pen stands in. It is not stored in the blink
                    // cache, so disposing the blink pen leaves the main pen alone.
                    if (m_blinkLineColor == null)
                        return Pen;
                    // The colour is cloned for a temporary style, which is disposed as soon as the
                    // pen has been made.
                    using (aaLineStyle blinkStyle = new aaLineStyle(LinePattern, LineWeight, m_blinkLineColor.Clone()))
                        m_blinkLinePen = m_graphicElement.CreatePen(blinkStyle);
                    if (m_blinkLinePen != null)
                        ApplyLineCapsToPen(m_blinkLinePen);
                }
                return m_blinkLinePen;
            }
        }

        /// <summary>Drops the cached pens, so the next use makes them from the current style.</summary>
        public void ResetPen()
        {
            DisposePen(ref m_pen);
            DisposePen(ref m_blinkLinePen);
        }

        /// <summary>Gives the pen a new brush (a gradient or texture that follows the element's bounds).</summary>
        public void UpdatePenBrush(Brush brush)
        {
            // Reading Pen first ensures m_pen exists. The brush is lost at the next ResetPen,
            // because the pen is rebuilt.
            if (brush != null && Pen != null)
                m_pen.Brush = brush;
        }

        /// <summary>Sets the line ends on the pen; shapes without line ends keep flat caps.</summary>
        public void ApplyLineCapsToPen(Pen pen)
        {
            // A line without line ends keeps whatever caps CreatePen gave the pen.
            if (pen == null || !m_hasLineEnds)
                return;
            // ArrowAnchor gets a custom adjustable arrow sized by the cap size instead of the
            // fixed GDI+ arrow; other types map through LineCapTypeToLineCap.
            if (m_startCap == aaLineCapType.ArrowAnchor)
                pen.CustomStartCap = GetAdjustableArrowCap(m_startCapSize);
            else
                pen.StartCap = LineCapTypeToLineCap(m_startCap);
            if (m_endCap == aaLineCapType.ArrowAnchor)
                pen.CustomEndCap = GetAdjustableArrowCap(m_endCapSize);
            else
                pen.EndCap = LineCapTypeToLineCap(m_endCap);
        }

        /// <summary>An arrow whose size grows with the cap size (XXSmall 2 .. XXLarge 10 times the pen width).</summary>
        private static AdjustableArrowCap GetAdjustableArrowCap(aaLineCapSize size)
        {
            // The scale is 2 plus the size ordinal, in pen widths. For example, ordinal 3 gives a
            // filled arrow 5 by 5 pen widths.
            float scale = 2 + (int)size;
            return new AdjustableArrowCap(scale, scale, true);
        }

        /// <summary>
        /// The arrow of an outline pen that is wider than the line: the arrow keeps the size it
        /// has on the line, so its scale is divided by the outline's thickness ratio.
        /// </summary>
        internal CustomLineCap GetAdjustableArrowCapForOutlinePen(aaLineCapSize size, int lineThickness)
        {
            // A weight of 0 counts as 1, and a thickness of 0 or less gives ratio 1. For example,
            // weight 2 and outline 6 give ratio 1/3: scale 5 becomes 5/3, which is 10 pixels on
            // the 6-wide pen, the same as 5 × 2 on the line.
            float scale = 2 + (int)size;
            int weight = Math.Max(1, LineWeight);
            float ratio = lineThickness > 0 ? (float)weight / lineThickness : 1f;
            return new AdjustableArrowCap(scale * ratio, scale * ratio, true);
        }

        public static LineCap LineCapTypeToLineCap(aaLineCapType capType)
        {
            // Flat and any value not listed give LineCap.Flat.
            switch (capType)
            {
                case aaLineCapType.ArrowAnchor: return LineCap.ArrowAnchor;
                case aaLineCapType.DiamondAnchor: return LineCap.DiamondAnchor;
                case aaLineCapType.Round: return LineCap.Round;
                case aaLineCapType.RoundAnchor: return LineCap.RoundAnchor;
                case aaLineCapType.Square: return LineCap.Square;
                case aaLineCapType.SquareAnchor: return LineCap.SquareAnchor;
                case aaLineCapType.Triangle: return LineCap.Triangle;
                default: return LineCap.Flat;
            }
        }

        private void RecordChange(aaPropertyName property, object newValue, object oldValue)
        {
            // A change is forwarded only when a container exists and is in design mode; at runtime
            // it is applied without being reported.
            if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, property, newValue, oldValue);
        }

        /// <summary>Sets a line end (cap or cap size), records it for undo and renews the pens.</summary>
        private void SetLineEnd<T>(ref T field, T value, aaPropertyName property) where T : struct
        {
            // Equals compares the boxed enum values. An unchanged value returns early, with no
            // record, pen reset or redraw.
            if (field.Equals(value))
                return;
            RecordChange(property, value, field);
            field = value;
            StyleChanged();
        }

        private void StyleChanged()
        {
            // The pens are dropped before the invalidate, so the repaint builds them from the new
            // values.
            ResetPen();
            if (m_graphicElement != null)
                m_graphicElement.Invalidate();
        }

        private static void DisposePen(ref Pen pen)
        {
            // Setting the reference to null makes the cache read as empty, so the pen getters
            // create the pen again.
            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }
        }

        /// <summary>Binary layout: the line style, then the line ends (flag, caps and sizes as bytes).</summary>
        public void Save(BinaryWriter w)
        {
            // A missing style is replaced by a default one, so the stream always holds a style
            // block before the line-end bytes that Load expects.
            if (m_lineStyle == null)
                m_lineStyle = new aaLineStyle();
            m_lineStyle.Save(w);
            // Load reads these fields in the same order. The caps are written even when the flag
            // is false, each enum as a single byte.
            w.Write(m_hasLineEnds);
            w.Write((byte)m_startCap);
            w.Write((byte)m_endCap);
            w.Write((byte)m_startCapSize);
            w.Write((byte)m_endCapSize);
        }

        internal void Load(BinaryReader r, uint graphicVersion)
        {
            // The style is either read into the existing object or created from the stream.
            if (m_lineStyle == null)
                m_lineStyle = new aaLineStyle(r, graphicVersion);
            else
                m_lineStyle.Load(r, graphicVersion);
            // The flag from the stream overrides the one given to the constructor.
            m_hasLineEnds = r.ReadBoolean();
            m_startCap = (aaLineCapType)r.ReadByte();
            m_endCap = (aaLineCapType)r.ReadByte();
            m_startCapSize = (aaLineCapSize)r.ReadByte();
            m_endCapSize = (aaLineCapSize)r.ReadByte();
            // The pens are rebuilt lazily from the loaded values.
            ResetPen();
        }

        /// <summary>Writes a LineStyle child and, for open shapes, the line ends as attributes of the node.</summary>
        public virtual void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            if (doc == null || node == null)
                return;
            if (m_lineStyle != null)
                m_lineStyle.Save(doc, node, eFormat);
            // XML has no flag attribute; Load uses the constructor's flag to decide whether to
            // read these attributes.
            if (m_hasLineEnds)
            {
                SetAttribute(doc, node, m_xmlAttr_StartCap, m_startCap.ToString());
                SetAttribute(doc, node, m_xmlAttr_EndCap, m_endCap.ToString());
                SetAttribute(doc, node, m_xmlAttr_StartCapSize, m_startCapSize.ToString());
                SetAttribute(doc, node, m_xmlAttr_EndCapSize, m_endCapSize.ToString());
            }
        }

        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null)
                return;
            // The child's presence is only tested here; the parent node is passed on to
            // aaLineStyle.Load.
            XmlNode styleNode = node.SelectSingleNode(aaLineStyle.NodeName);
            if (styleNode != null)
            {
                if (m_lineStyle == null)
                    m_lineStyle = new aaLineStyle();
                // aaLineStyle.Load looks for its LineStyle element among the children of the node it is given.
                m_lineStyle.Load(node, graphicVersion);
            }
            // A missing attribute keeps the current value. Enum.Parse ignores case and throws on
            // an unknown name.
            if (m_hasLineEnds && node.Attributes != null)
            {
                XmlAttribute a;
                if ((a = node.Attributes[m_xmlAttr_StartCap]) != null) m_startCap = (aaLineCapType)Enum.Parse(typeof(aaLineCapType), a.Value, true);
                if ((a = node.Attributes[m_xmlAttr_EndCap]) != null) m_endCap = (aaLineCapType)Enum.Parse(typeof(aaLineCapType), a.Value, true);
                if ((a = node.Attributes[m_xmlAttr_StartCapSize]) != null) m_startCapSize = (aaLineCapSize)Enum.Parse(typeof(aaLineCapSize), a.Value, true);
                if ((a = node.Attributes[m_xmlAttr_EndCapSize]) != null) m_endCapSize = (aaLineCapSize)Enum.Parse(typeof(aaLineCapSize), a.Value, true);
            }
            ResetPen();
        }

        private static void SetAttribute(XmlDocument doc, XmlNode node, string name, string value)
        {
            // SetNamedItem replaces an attribute of the same name, so saving twice to one node
            // does not duplicate attributes.
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.SetNamedItem(attribute);
        }

        ~aaLineStyleData()
        {
            // Dispose suppresses finalization, so this runs only for an instance that was never
            // disposed.
            aaVisLogger.LogDisposeError(GetType());
        }

        public void Dispose()
        {
            // After disposal the style is null, so LineWeight reads 0, LinePattern reads Undefined
            // and Pen returns null.
            ResetPen();
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
                m_lineStyle = null;
            }
            if (m_blinkLineColor != null)
            {
                m_blinkLineColor.Dispose();
                m_blinkLineColor = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
