namespace ElleLix.Visualization.GraphicLibrary
{
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A path made of open shapes (lines, polylines, curves, arcs) joined end to start into one
    /// closed outline, filled by its fill mode, so it cuts holes where it overlaps itself. It holds
    /// the shapes as a group does; BreakPath gives them back.
    /// </summary>
    public class aaPath : aaGroup
    {
        private const string m_xmlAttr_FillMode = "FillMode";
        protected FillMode m_fillMode = FillMode.Alternate;
        private GraphicsPath m_combinedPath;

        internal aaPath()
        {
            m_type = aaGraphicElementType.Path;
        }

        public aaPath(ICollection graphicElements) : base(graphicElements)
        {
            m_type = aaGraphicElementType.Path;
            RecalculatePath();
        }

        public override aaGraphicElementType Type
        {
            get { return aaGraphicElementType.Path; }
        }

        public override string RealNodeName
        {
            get { return aaGraphicElementType.Path.ToString(); }
        }

        protected override aaGraphicElement CreateElement()
        {
            return new aaPath();
        }

        private aaPathEditMode m_editMode = aaPathEditMode.NoEdit;

        /// <summary>Whether the path's points are being edited in the editor.</summary>
        public aaPathEditMode EditMode
        {
            get { return m_editMode; }
            set
            {
                m_editMode = value;
                Invalidate();
            }
        }

        /// <summary>How overlapping parts of the outline are filled.</summary>
        public FillMode FillMode
        {
            get { return m_fillMode; }
            set
            {
                m_fillMode = value;
                RecalculatePath();
                Invalidate();
            }
        }

        /// <summary>A path has its own line and fill (black line, white fill), not a group's.</summary>
        protected override void InitializeStyles()
        {
            m_lineStyleData = new aaLineStyleData(this);
            m_fillStyleData = aaBoxShape.CreateWhiteFill(this);
            m_textStyleData = new aaTextStyleData(this);
        }

        /// <summary>
        /// In the editor the path is drawn as one outline with its own styles; at run time the
        /// group's drawing picks the brushes (animations, status) and calls DrawPrimitive.
        /// </summary>
        internal override void Draw(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            if (Container != null && Container.DesignMode == aaDesignMode.Runtime)
            {
                base.Draw(g, pen, fillBrush, textBrush, font, drawoptions);
                return;
            }
            DrawPrimitive(g, m_lineStyleData.Pen, m_fillStyleData.FillBrush, null, font, drawoptions);
        }

        internal override void OnChildBoundsUpdated()
        {
            RecalculatePath();
        }

        /// <summary>Joins the children's outlines again, after one of them changed.</summary>
        internal void RecalculatePath()
        {
            if (m_combinedPath != null)
            {
                m_combinedPath.Dispose();
                m_combinedPath = null;
            }
        }

        private GraphicsPath CombinedPath
        {
            get
            {
                if (m_combinedPath == null)
                {
                    m_combinedPath = new GraphicsPath(m_fillMode);
                    foreach (aaGraphicElement child in m_graphicElementList)
                    {
                        GraphicsPath childPath = child == null ? null : child.Path;
                        if (childPath != null && childPath.PointCount > 0)
                            m_combinedPath.AddPath(childPath, true);
                    }
                    m_combinedPath.CloseFigure();
                }
                return m_combinedPath;
            }
        }

        protected override GraphicsPath GetPath()
        {
            return (GraphicsPath)CombinedPath.Clone();
        }

        internal override void DrawPrimitive(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            GraphicsPath path = CombinedPath;
            if (path.PointCount == 0)
                return;
            if (fillBrush != null)
                g.FillPath(fillBrush, path);
            if (pen != null)
                g.DrawPath(pen, path);
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write((int)m_fillMode);
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            m_fillMode = (FillMode)r.ReadInt32();
            RecalculatePath();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
            SetXmlAttribute(doc, node, m_xmlAttr_FillMode, m_fillMode.ToString());
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            string value = node == null ? null : GetXmlAttribute(node, m_xmlAttr_FillMode);
            if (value != null)
                m_fillMode = (FillMode)System.Enum.Parse(typeof(FillMode), value, true);
            RecalculatePath();
        }

        public override void Dispose()
        {
            RecalculatePath();
            base.Dispose();
        }
    }
}
