/*
 * Every fill property forwards to m_fillStyleData, and every getter and setter first checks it for
 * null. The getters read that object's fields directly, and the setters write through its
 * properties. When there is no fill data, each getter gives a fixed fallback and each setter does
 * nothing, except the style setters, which dispose the style they are given.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System.ComponentModel;
    using ElleLix.Visualization.GraphicLibrary.Common;

    /// <summary>
    /// The fill of the drawing shapes that have one (rectangles, ellipses, closed curves ...):
    /// the fill and unfilled styles, the fill behaviour and the percent fill. Shapes without fill
    /// style data (lines) report the defaults and ignore the setters.
    /// </summary>
    public abstract partial class aaDrawingShape
    {
        /// <summary>
        /// The category and description are resource keys that the localized attributes resolve,
        /// and Browsable(true) lists the property in a property grid.
        /// </summary>
        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillStyleDescription")]
        [Browsable(true)]
        public virtual aaFillStyle FillColor
        {
            // Gives null, not an empty style, when the shape has no fill data, so callers must
            // check for null.
            get { return m_fillStyleData != null ? m_fillStyleData.m_fillStyle : null; }
            set
            {
                // The setter takes ownership of the style object: with nowhere to keep it, the
                // setter disposes it, so the caller must not use the object afterwards.
                if (m_fillStyleData != null)
                    m_fillStyleData.FillStyle = value;
                else if (value != null)
                    value.Dispose();
            }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.UnfilledStyleDescription")]
        [Browsable(true)]
        public virtual aaFillStyle UnfilledColor
        {
            // Like FillColor, this reads the m_unfillStyle field directly and gives null when
            // there is no fill data.
            get { return m_fillStyleData != null ? m_fillStyleData.m_unfillStyle : null; }
            set
            {
                // Ownership works as in FillColor: the setter disposes the style when there is
                // nowhere to store it.
                if (m_fillStyleData != null)
                    m_fillStyleData.UnfilledStyle = value;
                else if (value != null)
                    value.Dispose();
            }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillBehaviorDescription")]
        [Browsable(true)]
        [DefaultValue(aaFillBehavior.Both)]
        public virtual aaFillBehavior FillBehavior
        {
            // The fallback Both matches the DefaultValue above, so a shape without fill data shows
            // as unchanged in a property grid.
            get { return m_fillStyleData != null ? m_fillStyleData.m_fillBehavior : aaFillBehavior.Both; }
            set { if (m_fillStyleData != null) m_fillStyleData.FillBehavior = value; }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.FillOrientationDescription")]
        [Browsable(true)]
        [DefaultValue(aaFillOrientation.RelativeToGraphic)]
        public virtual aaFillOrientation FillOrientation
        {
            get { return m_fillStyleData != null ? m_fillStyleData.m_fillOrientation : aaFillOrientation.RelativeToGraphic; }
            set { if (m_fillStyleData != null) m_fillStyleData.FillOrientation = value; }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalPercentFillDescription")]
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(100)]
        public int VerticalPercentFill
        {
            // The fill data's value goes through aaMath.Round to give an int, and the getter gives
            // 0 when there is no fill data.
            get { return m_fillStyleData != null ? aaMath.Round(m_fillStyleData.VerticalPercentFill) : 0; }
            // The int goes to the fill data unchanged; any range check is left to that object.
            set { if (m_fillStyleData != null) m_fillStyleData.VerticalPercentFill = value; }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalPercentFillDescription")]
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(100)]
        public int HorizontalPercentFill
        {
            get { return m_fillStyleData != null ? aaMath.Round(m_fillStyleData.HorizontalPercentFill) : 0; }
            set { if (m_fillStyleData != null) m_fillStyleData.HorizontalPercentFill = value; }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.VerticalDirectionDescription")]
        [Browsable(true)]
        [DefaultValue(aaVerticalDirection.Up)]
        public virtual aaVerticalDirection VerticalDirection
        {
            // The fallback Up matches the DefaultValue attribute.
            get { return m_fillStyleData != null ? m_fillStyleData.m_verticalDirection : aaVerticalDirection.Up; }
            set { if (m_fillStyleData != null) m_fillStyleData.VerticalDirection = value; }
        }

        [aaLocalizedCategory("Category.Fill"), aaLocalizedDescription("DrawingShape.HorizontalDirectionDescription")]
        [Browsable(true)]
        [DefaultValue(aaHorizontalDirection.Right)]
        public virtual aaHorizontalDirection HorizontalDirection
        {
            // The fallback Right matches the DefaultValue attribute.
            get { return m_fillStyleData != null ? m_fillStyleData.m_horizontalDirection : aaHorizontalDirection.Right; }
            set { if (m_fillStyleData != null) m_fillStyleData.HorizontalDirection = value; }
        }
    }
}
