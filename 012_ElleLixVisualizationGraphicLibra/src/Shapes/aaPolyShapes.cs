namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml;

    /// <summary>
    /// The control-point shapes. Each creates its own XML node (named after its type) before the
    /// common properties and points go into it, and draws itself from its control points, which
    /// are held in the graphic's coordinates.
    /// </summary>
    public abstract class aaControlPointShape : aaPolyShape
    {
        protected aaControlPointShape() { m_isOpenShape = !IsClosed; }

        protected aaControlPointShape(PointF[] points) : base(points) { m_isOpenShape = !IsClosed; }

        /// <summary>Whether the outline is closed and filled.</summary>
        protected abstract bool IsClosed { get; }

        protected override void InitializeStyles()
        {
            m_lineStyleData = new aaLineStyleData(this, !IsClosed);
            if (IsClosed)
                m_fillStyleData = aaBoxShape.CreateWhiteFill(this);
        }

        /// <summary>The base rectangle is the bounds of the unrotated control points.</summary>
        protected override void RecalculateBounds_Internal(bool recalculateBaseBounds)
        {
            if (recalculateBaseBounds && m_baseControlPoints != null && m_baseControlPoints.Length > 0)
            {
                aaPointF[] points = new aaPointF[m_baseControlPoints.Length];
                for (int i = 0; i < points.Length; i++)
                    points[i] = new aaPointF(m_baseControlPoints[i]);
                m_baseRect = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(points);
                m_baseRectPts = null;
                if (m_owningContainer is aaEmbeddedContainerElement)
                    RecalculateBaseRect_Local();
                else
                {
                    m_baseRectLocal = m_baseRect;
                    m_baseRectLocalPts = null;
                }
            }
            base.RecalculateBounds_Internal(recalculateBaseBounds);
        }

        /// <summary>Adds the outline through the points to the path.</summary>
        protected abstract void AddFigure(GraphicsPath path, PointF[] points);

        protected override GraphicsPath GetPath()
        {
            GraphicsPath path = new GraphicsPath();
            if (m_controlPoints != null && m_controlPoints.Length >= 2)
                AddFigure(path, m_controlPoints);
            return path;
        }

        internal override void DrawPrimitive(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            if (m_controlPoints == null || m_controlPoints.Length < 2)
                return;
            using (GraphicsPath path = GetPath())
            {
                if (IsClosed && fillBrush != null)
                    g.FillPath(fillBrush, path);
                if (pen != null)
                {
                    LineJoin join = pen.LineJoin;
                    pen.LineJoin = m_lineJoinStyle;
                    g.DrawPath(pen, path);
                    pen.LineJoin = join;
                }
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null || node.Name != RealNodeName)
                return;
            base.Load(node, graphicVersion);
            // The points just read reset the local rectangle to the placed one; inside a resized
            // group the saved local rectangle (in the group's child space) is the right one.
            string local = GetXmlAttribute(node, m_xmlAttr_BaseRectLocal);
            if (local != null)
            {
                float[] r = StringToFloats(local);
                m_baseRectLocal = new aaRectangleStruct(r[0], r[1], r[2], r[3]);
                m_baseRectLocalPts = null;
            }
        }
    }

    /// <summary>A straight line between two points.</summary>
    public class aaLine : aaControlPointShape, ILineShape
    {
        private bool m_hvLine;

        public aaLine() { m_type = aaGraphicElementType.Line; }

        public aaLine(PointF start, PointF end) : base(new PointF[] { start, end })
        {
            m_type = aaGraphicElementType.Line;
        }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.Line; } }

        protected override aaGraphicElement CreateElement() { return new aaLine(); }

        protected override bool IsClosed { get { return false; } }

        public override int MinimumControlPoints { get { return 2; } }

        /// <summary>A line drawn by the horizontal/vertical line tool: it keeps to one axis when its end points move.</summary>
        public bool HVLine
        {
            get { return m_hvLine; }
            set { m_hvLine = value; }
        }

        protected override void AddFigure(GraphicsPath path, PointF[] points)
        {
            path.AddLine(points[0], points[points.Length - 1]);
        }

        public PointF Start
        {
            get { return m_controlPoints != null && m_controlPoints.Length > 0 ? m_controlPoints[0] : PointF.Empty; }
            set { SetStartPoint(value); }
        }

        public PointF End
        {
            get { return m_controlPoints != null && m_controlPoints.Length > 1 ? m_controlPoints[m_controlPoints.Length - 1] : PointF.Empty; }
            set { SetEndPoint(value); }
        }

        public void SetStartPoint(PointF startPoint)
        {
            SetStartEndPoints(startPoint, End);
        }

        public void SetEndPoint(PointF endPoint)
        {
            SetStartEndPoints(Start, endPoint);
        }

        /// <summary>An axis line keeps the moved end on the start point's row (horizontal) or column (vertical).</summary>
        public void SetStartEndPoints(PointF startPoint, PointF endPoint)
        {
            if (m_hvLine)
            {
                if (Math.Abs(endPoint.X - startPoint.X) >= Math.Abs(endPoint.Y - startPoint.Y))
                    endPoint.Y = startPoint.Y;
                else
                    endPoint.X = startPoint.X;
            }
            ControlPoints = new PointF[] { startPoint, endPoint };
        }

        /// <summary>Square bounds for a line: the changed side sets the other so the line runs at 45 degrees.</summary>
        public void UpdateSquareBounds(bool heightChange)
        {
            PointF s = Start, e = End;
            float dx = e.X - s.X, dy = e.Y - s.Y;
            if (heightChange)
                dx = Math.Sign(dx == 0 ? 1 : dx) * Math.Abs(dy);
            else
                dy = Math.Sign(dy == 0 ? 1 : dy) * Math.Abs(dx);
            SetStartEndPoints(s, new PointF(s.X + dx, s.Y + dy));
        }
    }

    public class aaPolyLine : aaControlPointShape
    {
        public aaPolyLine() { m_type = aaGraphicElementType.PolyLine; }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.PolyLine; } }

        protected override aaGraphicElement CreateElement() { return new aaPolyLine(); }

        protected override bool IsClosed { get { return false; } }

        protected override void AddFigure(GraphicsPath path, PointF[] points) { path.AddLines(points); }
    }

    public class aaPolygon : aaControlPointShape
    {
        public aaPolygon() { m_type = aaGraphicElementType.Polygon; }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.Polygon; } }

        protected override aaGraphicElement CreateElement() { return new aaPolygon(); }

        protected override bool IsClosed { get { return true; } }

        protected override void AddFigure(GraphicsPath path, PointF[] points) { path.AddPolygon(points); }
    }

    /// <summary>A curve through its control points, bent by a tension that both open and closed curves save.</summary>
    public abstract class aaTensionShape : aaControlPointShape
    {
        protected float m_tension = 0.5f;

        /// <summary>How strongly the curve bends between its points (0 gives straight lines).</summary>
        public float Tension
        {
            get { return m_tension; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("Tension", value, "The tension must not be negative");
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Tension, value, m_tension);
                m_tension = value;
                RecalculateBounds(false, false);
            }
        }

        public override void Save(System.IO.BinaryWriter w)
        {
            base.Save(w);
            w.Write(m_tension);
        }

        internal override void Load(System.IO.BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            m_tension = r.ReadSingle();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
            SetXmlAttribute(doc, node, "Tension", FloatsToString(new float[] { m_tension }));
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            string value = node == null ? null : GetXmlAttribute(node, "Tension");
            if (value != null)
                m_tension = StringToFloats(value)[0];
        }
    }

    public class aaCurve : aaTensionShape
    {
        public aaCurve() { m_type = aaGraphicElementType.Curve; }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.Curve; } }

        protected override aaGraphicElement CreateElement() { return new aaCurve(); }

        protected override bool IsClosed { get { return false; } }

        protected override void AddFigure(GraphicsPath path, PointF[] points) { path.AddCurve(points, m_tension); }
    }

    public class aaClosedCurve : aaTensionShape
    {
        public aaClosedCurve() { m_type = aaGraphicElementType.ClosedCurve; }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.ClosedCurve; } }

        protected override aaGraphicElement CreateElement() { return new aaClosedCurve(); }

        protected override bool IsClosed { get { return true; } }

        protected override void AddFigure(GraphicsPath path, PointF[] points)
        {
            if (points.Length >= 3)
                path.AddClosedCurve(points, m_tension);
            else
                path.AddLines(points);
        }
    }
}
