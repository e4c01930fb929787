/*
 * Keeps a shape defined by an ordered list of control points and holds three views of it in step:
 * the transformed points, the untransformed base points, and each point's ratio within the base
 * rectangle. Every edit builds a new array and passes it to ApplyControlPoints, which notifies the
 * design container, rebuilds base points, bounds and ratios in ControlPointsChanged, then informs
 * the owning container and resets brushes. When the bounds change, BoundsChanged works the other
 * way and rebuilds the points from the ratios. Binary persistence stores only the ratios, read by
 * graphic version, while XML stores absolute points and rebuilds the ratios on load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base class for shapes that are defined by a list of control points.
    /// </summary>
    public abstract class aaPolyShape : aaDrawingShape, IControlPointShape, IRectangularShape
    {
        #region Members

        /// <summary>
        /// Element and attribute names for XML save and load; renaming any of them stops previously
        /// saved documents from loading their points or join style.
        /// </summary>
        private const string m_xmlNode_ControlPoint = "Point";
        private const string m_xmlAttr_ControlPointX = "X";
        private const string m_xmlAttr_ControlPointY = "Y";
        private const string m_xmlAttr_LineJoinStyle = "LineJoinStyle";

        /// <summary>
        /// Position of each control point relative to the base bounds.
        /// </summary>
        internal PointF[] m_controlPointsRatio;
        /// <summary>
        /// Current points after the transform m_rft, as returned by ControlPoints and used for
        /// editing.
        /// </summary>
        protected PointF[] m_controlPoints;
        /// <summary>
        /// The same points with m_rft inverted, so they lie in the coordinate space of m_baseRect;
        /// always rebuilt together with m_controlPoints.
        /// </summary>
        protected PointF[] m_baseControlPoints;
        /// <summary>
        /// Set by DetermineWhetherHeightAndWidthCanBeChanged; false when every ratio on that axis
        /// is zero.
        /// </summary>
        protected bool m_canChangeWidth;
        protected bool m_canChangeHeight;
        /// <summary>
        /// Message fields are loaded from resources on first use and then reused.
        /// </summary>
        protected string m_controlPointArgumentMsg;
        protected string m_ControlPointsNotNullMsg;
        protected string m_ControlPointsMinPointsMsg;
        protected string m_ControlPointsIndexNotInRangeMsg;
        /// <summary>
        /// Written to and read from both binary and XML; Round stays in place when a load finds no
        /// stored value.
        /// </summary>
        protected LineJoin m_lineJoinStyle = LineJoin.Round;

        #endregion

        #region Constructors

        public aaPolyShape()
        {
        }

        /// <summary>
        /// If assigning the points throws, the half-built object is disposed before the exception
        /// is rethrown.
        /// </summary>
        public aaPolyShape(PointF[] controlPoints)
        {
            try
            {
                ControlPoints = controlPoints;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Clearing the array after disposal makes PointCount and the editing methods unusable on
        /// this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            m_controlPoints = null;
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public LineJoin LineJoinStyle
        {
            get { return m_lineJoinStyle; }
            set { m_lineJoinStyle = value; }
        }

        public override bool CanChangeWidth
        {
            // Both this shape's geometry and the base class must allow resizing; a shape whose
            // base width is zero cannot be stretched horizontally.
            get { return m_canChangeWidth && base.CanChangeWidth; }
        }

        public override bool CanChangeHeight
        {
            get { return m_canChangeHeight && base.CanChangeHeight; }
        }

        [Browsable(false)]
        public int PointCount
        {
            get { return m_controlPoints.Length; }
        }

        [Browsable(false)]
        public virtual PointF[] ControlPoints
        {
            // Returns the stored array itself, so changes should go through the setter or the
            // editing methods to keep ratios and bounds in step.
            get
            {
                return m_controlPoints;
            }
            set
            {
                // Checks run in order: null throws, then an out-of-range point in a non-InTouch
                // container silently drops the whole assignment, then too few points throws, and a
                // locked element ignores the value without error.
                if (value == null)
                {
                    if (m_ControlPointsNotNullMsg == null)
                    {
                        m_ControlPointsNotNullMsg = aaGraphicLibraryResource.GetString("ControlPointsNotNull");
                    }
                    throw new ArgumentException(m_ControlPointsNotNullMsg, "controlPoints");
                }
                if (m_container != null && m_container.HostingAssembly != aaHostingAssembly.InTouch)
                {
                    foreach (PointF point in value)
                    {
                        if (point.X < MIN_ELEMENT_VALUE || point.X > MAX_ELEMENT_VALUE || point.Y < MIN_ELEMENT_VALUE || point.Y > MAX_ELEMENT_VALUE)
                        {
                            return;
                        }
                    }
                }
                if (value.Length < MinimumControlPoints)
                {
                    if (m_ControlPointsMinPointsMsg == null)
                    {
                        m_ControlPointsMinPointsMsg = aaGraphicLibraryResource.GetString("ControlPointsMinPoints");
                    }
                    throw new ArgumentException(string.Format(m_ControlPointsMinPointsMsg, MinimumControlPoints));
                }
                if (!base.Locked)
                {
                    ApplyControlPoints(value);
                }
            }
        }

        [Browsable(false)]
        public virtual int MinimumControlPoints
        {
            get { return 2; }
        }

        [Browsable(false)]
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                aaAnimationType animations = aaAnimationType.UserInput | aaAnimationType.LineChangeColor | aaAnimationType.Orientation | aaAnimationType.Visibility | aaAnimationType.Disable | aaAnimationType.VerticalLocation | aaAnimationType.HorizontalLocation | aaAnimationType.Height | aaAnimationType.Width | aaAnimationType.ActionScript | aaAnimationType.VerticalSlider | aaAnimationType.HorizontalSlider | aaAnimationType.ShowSymbol | aaAnimationType.HideSymbol | aaAnimationType.Tooltip | aaAnimationType.PushButton | aaAnimationType.Blink;
                // Graphics saved before version 36 keep the ShowDisplay animation in addition to
                // the common set.
                if (OwningContainer != null && OwningContainer.m_graphicVersion < 36u)
                {
                    animations |= aaAnimationType.ShowDisplay;
                }
                return animations;
            }
        }

        [DefaultValue(false)]
        [Browsable(false)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("GraphicElement.SquareDescription")]
        public override bool Square
        {
            // Only the getter is overridden, so the base value is kept while the attributes hide
            // the property from the property browser.
            get { return base.Square; }
        }

        #endregion

        #region Point editing

        internal override Pen CreatePen(aaLineStyle p_lineStyle)
        {
            // The base pen may be null; the join style is applied only when a pen exists.
            Pen pen = base.CreatePen(p_lineStyle);
            if (pen != null)
            {
                pen.LineJoin = m_lineJoinStyle;
            }
            return pen;
        }

        public virtual bool LineHitTest(PointF point)
        {
            return HitTest_Internal(point, false);
        }

        public void ClearPoints()
        {
            // Goes straight to ApplyControlPoints, so neither the minimum point count nor the lock
            // is checked here.
            ApplyControlPoints(new PointF[0]);
        }

        public int AddPoint(PointF point)
        {
            // Returns -1 and leaves the shape unchanged for an out-of-range point; otherwise
            // returns the index of the appended point, e.g. 3 for a shape that had 3 points.
            if (!IsPointInRange(point))
            {
                return -1;
            }
            PointF[] newPoints = new PointF[m_controlPoints.Length + 1];
            for (int i = 0; i < m_controlPoints.Length; i++)
            {
                newPoints[i] = m_controlPoints[i];
            }
            int newIndex = m_controlPoints.Length;
            newPoints[m_controlPoints.Length] = point;
            ApplyControlPoints(newPoints);
            return newIndex;
        }

        public void DeletePoint(int index)
        {
            // Valid indexes are 0 to Length-1; deleting index 1 from A,B,C gives A,C. The minimum
            // point count is not enforced.
            CheckIndex(index, m_controlPoints.Length - 1);
            PointF[] newPoints = new PointF[m_controlPoints.Length - 1];
            for (int i = 0; i < index; i++)
            {
                newPoints[i] = m_controlPoints[i];
            }
            for (int i = index + 1; i < m_controlPoints.Length; i++)
            {
                newPoints[i - 1] = m_controlPoints[i];
            }
            ApplyControlPoints(newPoints);
        }

        public void SetPoint(int index, PointF point)
        {
            // A bad index throws, while a point out of range returns quietly without any change.
            CheckIndex(index, m_controlPoints.Length - 1);
            if (!IsPointInRange(point))
            {
                return;
            }
            PointF[] newPoints = new PointF[m_controlPoints.Length];
            for (int i = 0; i < m_controlPoints.Length; i++)
            {
                newPoints[i] = m_controlPoints[i];
            }
            newPoints[index] = point;
            ApplyControlPoints(newPoints);
        }

        public PointF GetPoint(int index)
        {
            CheckIndex(index, m_controlPoints.Length - 1);
            return m_controlPoints[index];
        }

        public bool AreControlPointsCollinear()
        {
            // Sums the cross products of consecutive triples and stops at the first nonzero
            // running sum. For (0,0),(1,1),(2,2) the term is 1*2-1*2=0, giving true; for
            // (0,0),(1,0),(0,1) it is 1*1-0*0=1, giving false. Fewer than three points always
            // count as collinear. The float comparison is exact, with no tolerance.
            float area = 0f;
            if (m_controlPoints.Length > 2)
            {
                for (int i = 0; i < m_controlPoints.Length - 2; i++)
                {
                    area += (m_controlPoints[i + 1].X - m_controlPoints[i].X) * (m_controlPoints[i + 2].Y - m_controlPoints[i].Y) - (m_controlPoints[i + 1].Y - m_controlPoints[i].Y) * (m_controlPoints[i + 2].X - m_controlPoints[i].X);
                    if (area != 0f)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void InsertPoint(int index, PointF point)
        {
            // The upper bound is Length rather than Length-1, so inserting at Length appends;
            // inserting P at 1 into A,B gives A,P,B.
            CheckIndex(index, m_controlPoints.Length);
            if (!IsPointInRange(point))
            {
                return;
            }
            PointF[] newPoints = new PointF[m_controlPoints.Length + 1];
            for (int i = 0; i < index; i++)
            {
                newPoints[i] = m_controlPoints[i];
            }
            newPoints[index] = point;
            for (int i = index + 1; i < m_controlPoints.Length + 1; i++)
            {
                newPoints[i] = m_controlPoints[i - 1];
            }
            ApplyControlPoints(newPoints);
        }

        /// <summary>
        /// Notifies the container, stores the new points and updates the derived data.
        /// </summary>
        private void ApplyControlPoints(PointF[] newPoints)
        {
            // The container is told before the field is replaced, so it receives both the new
            // array and the previous one.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ControlPoints, newPoints, m_controlPoints);
            }
            m_controlPoints = newPoints;
            // Recomputes base points, bounds and ratios before the owning container is told about
            // the new dimensions, so it sees up-to-date values.
            ControlPointsChanged();
            if (m_owningContainer != null)
            {
                m_owningContainer.OnChildElementDimensionChanged();
            }
            ResetBrushes();
        }

        private void CheckIndex(int index, int maxIndex)
        {
            // maxIndex is inclusive; callers pass Length-1 to address an existing point and Length
            // to insert.
            if (index < 0 || index > maxIndex)
            {
                if (m_ControlPointsIndexNotInRangeMsg == null)
                {
                    m_ControlPointsIndexNotInRangeMsg = aaGraphicLibraryResource.GetString("ControlPointsIndexNotInRange");
                }
                throw new ArgumentOutOfRangeException("index", index, m_ControlPointsIndexNotInRangeMsg);
            }
        }

        private bool IsPointInRange(PointF point)
        {
            if (point.X < MIN_ELEMENT_VALUE || point.X > MAX_ELEMENT_VALUE)
            {
                return false;
            }
            if (point.Y < MIN_ELEMENT_VALUE || point.Y > MAX_ELEMENT_VALUE)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Geometry

        protected virtual void ControlPointsChanged()
        {
            // Works on a clone so that inverting the transform does not alter m_controlPoints.
            PointF[] basePoints = m_controlPoints.Clone() as PointF[];
            if (m_rft != null)
            {
                m_rft.InvertTransformPoints(basePoints);
            }
            m_baseControlPoints = basePoints;
            RecalculateBounds(true, true);
            // The ratio array is reused when its length matches and replaced otherwise, so it
            // always has one entry per control point.
            if (m_controlPointsRatio == null || m_controlPointsRatio.Length != m_controlPoints.Length)
            {
                m_controlPointsRatio = new PointF[m_controlPoints.Length];
            }
            for (int i = 0; i < m_controlPoints.Length; i++)
            {
                // A ratio is the point's offset within the base rectangle divided by that
                // rectangle's size, e.g. X=15 with rect X=10 and Width=20 gives 0.25. A zero-size
                // axis yields 0 rather than a division by zero.
                float ratioX = m_baseRect.Width == 0f ? 0f : (m_baseControlPoints[i].X - m_baseRect.X) / m_baseRect.Width;
                float ratioY = m_baseRect.Height == 0f ? 0f : (m_baseControlPoints[i].Y - m_baseRect.Y) / m_baseRect.Height;
                m_controlPointsRatio[i] = new PointF(ratioX, ratioY);
            }
            DetermineWhetherHeightAndWidthCanBeChanged();
        }

        protected void DetermineWhetherHeightAndWidthCanBeChanged()
        {
            bool canChangeWidth = false;
            for (int i = 0; i < m_controlPointsRatio.Length; i++)
            {
                if (m_controlPointsRatio[i].X != 0f)
                {
                    canChangeWidth = true;
                    break;
                }
            }
            bool canChangeHeight = false;
            for (int i = 0; i < m_controlPointsRatio.Length; i++)
            {
                if (m_controlPointsRatio[i].Y != 0f)
                {
                    canChangeHeight = true;
                    break;
                }
            }
            // UpdateProperties runs only when a flag actually changes, in design mode, and while
            // invalidation is not suspended.
            if (canChangeWidth != m_canChangeWidth || canChangeHeight != m_canChangeHeight)
            {
                m_canChangeWidth = canChangeWidth;
                m_canChangeHeight = canChangeHeight;
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !m_container.IsInvalidateSuspended)
                {
                    UpdateProperties();
                }
            }
        }

        protected override void BoundsChanged()
        {
            if (m_controlPoints != null)
            {
                for (int i = 0; i < m_controlPoints.Length; i++)
                {
                    // The reverse of the ratio step: ratio 0.25 in a rect with X=0 and Width=40
                    // gives x=10. Relies on the ratio and base arrays having the same length as
                    // m_controlPoints.
                    float x = m_baseRect.X + m_controlPointsRatio[i].X * m_baseRect.Width;
                    float y = m_baseRect.Y + m_controlPointsRatio[i].Y * m_baseRect.Height;
                    m_baseControlPoints[i] = new PointF(x, y);
                    m_controlPoints[i] = new PointF(x, y);
                }
                // Base points stay untransformed, and only the working points get the forward
                // transform.
                if (m_rft != null)
                {
                    m_rft.TransformPoints(m_controlPoints);
                }
                DetermineWhetherHeightAndWidthCanBeChanged();
            }
        }

        #endregion

        #region Binary persistence

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // Only ratios are written, not absolute points; the count comes first and each point
            // takes two floats. The field order here must match LoadLatestVersion.
            int count = m_controlPointsRatio.Length;
            w.Write(count);
            for (int i = 0; i < count; i++)
            {
                PointF ratio = m_controlPointsRatio[i];
                w.Write(ratio.X);
                w.Write(ratio.Y);
            }
            w.Write((byte)m_lineJoinStyle);
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            // Version 35 and later use the current layout, versions 2 to 34 may carry fill style
            // data, and older data has a leading byte and no join style.
            if (graphicVersion >= 35u)
            {
                LoadLatestVersion(r, graphicVersion);
            }
            else if (graphicVersion >= 2u)
            {
                LoadVersion2(r, graphicVersion);
            }
            else
            {
                LoadVersion1(r, graphicVersion);
            }
            // Both arrays hold zeros of the same length as the ratios; real coordinates come only
            // when BoundsChanged rebuilds them from the ratios and m_baseRect.
            m_controlPoints = new PointF[m_controlPointsRatio.Length];
            m_baseControlPoints = new PointF[m_controlPointsRatio.Length];
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            ReadControlPointsRatio(r);
            m_lineJoinStyle = (LineJoin)r.ReadByte();
        }

        private void LoadVersion2(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            // In this older layout, closed curves and polygons keep their fill style data between
            // the base data and the ratios.
            if (this is aaClosedCurve || this is aaPolygon)
            {
                m_fillStyleData.Load(r, graphicVersion);
            }
            ReadControlPointsRatio(r);
            m_lineJoinStyle = (LineJoin)r.ReadByte();
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // Skips one leading byte that comes before the base data in the oldest layout; no join
            // style follows the ratios, so the default remains.
            r.ReadByte();
            base.Load(r, graphicVersion);
            ReadControlPointsRatio(r);
        }

        private void ReadControlPointsRatio(BinaryReader r)
        {
            int count = r.ReadInt32();
            // A negative count means corrupt data; the next check also rejects a count larger than
            // the rest of the stream can hold, before any allocation.
            if (count < 0)
            {
                throw new InvalidDataException();
            }
            Stream stream = r.BaseStream;
            // Each point needs 8 bytes, so 80 remaining bytes allow at most 10 points.
            if (stream != null && stream.CanSeek && count > (stream.Length - stream.Position) / (2 * sizeof(float)))
            {
                throw new EndOfStreamException();
            }
            m_controlPointsRatio = new PointF[count];
            for (int i = 0; i < count; i++)
            {
                float x = r.ReadSingle();
                float y = r.ReadSingle();
                m_controlPointsRatio[i] = new PointF(x, y);
            }
        }

        #endregion

        #region XML persistence

        public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // With a null document or node nothing is written, not even the base data.
            if (doc == null || node == null)
            {
                return;
            }
            base.Save(doc, node, eFormat);
            // Points and join style are written only when the NonLocalizable flag is set; unlike
            // the binary format, the values written are absolute transformed points, not ratios.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                XmlNode pointNode = null;
                XmlAttribute attribute = null;
                foreach (PointF point in m_controlPoints)
                {
                    pointNode = doc.CreateElement(m_xmlNode_ControlPoint);
                    attribute = doc.CreateAttribute(m_xmlAttr_ControlPointX);
                    // Written and read with the invariant culture, so the points load under
                    // any regional settings.
                    attribute.Value = point.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    pointNode.Attributes.SetNamedItem(attribute);
                    attribute = doc.CreateAttribute(m_xmlAttr_ControlPointY);
                    attribute.Value = point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    pointNode.Attributes.SetNamedItem(attribute);
                    node.AppendChild(pointNode);
                }
                attribute = doc.CreateAttribute(m_xmlAttr_LineJoinStyle);
                // Stored as the enum name, read back by a case-insensitive Enum.Parse.
                attribute.Value = m_lineJoinStyle.ToString();
                node.Attributes.SetNamedItem(attribute);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            // Data of version 0 is skipped entirely, including the base class data.
            if (graphicVersion >= 1u)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }

        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }
            XmlNode pointNode = null;
            XmlNode attribute = null;
            XmlNodeList pointNodes = null;
            base.Load(node, graphicVersion);
            pointNodes = node.SelectNodes(m_xmlNode_ControlPoint);
            // With no Point children the existing points are kept and the ratios are not
            // recomputed; the setter's count, range and lock checks are not applied here.
            if (pointNodes.Count > 0)
            {
                m_controlPoints = new PointF[pointNodes.Count];
                for (int i = 0; i < pointNodes.Count; i++)
                {
                    pointNode = pointNodes[i];
                    attribute = pointNode.Attributes.GetNamedItem(m_xmlAttr_ControlPointX);
                    // A missing X or Y attribute leaves that coordinate at 0, while text that does
                    // not parse as a float throws a FormatException.
                    if (attribute != null)
                    {
                        m_controlPoints[i].X = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    attribute = pointNode.Attributes.GetNamedItem(m_xmlAttr_ControlPointY);
                    if (attribute != null)
                    {
                        m_controlPoints[i].Y = float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                // Rebuilds base points, bounds and ratios from the loaded absolute points, but
                // skips the container notifications that ApplyControlPoints sends.
                ControlPointsChanged();
            }
            attribute = node.Attributes.GetNamedItem(m_xmlAttr_LineJoinStyle);
            if (attribute != null)
            {
                // A name that is not a LineJoin member throws an ArgumentException from
                // Enum.Parse.
                m_lineJoinStyle = (LineJoin)Enum.Parse(typeof(LineJoin), attribute.Value, true);
            }
        }

        #endregion
    }
}
