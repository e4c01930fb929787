/*
 * Animations that map a value onto a range of the element: horizontal place, height, width,
 * vertical and horizontal percent fill, angle, and horizontal and vertical sliders.
 * aaRangeAnimation.Apply computes the scaled value only while the quality is good and hands it to
 * each subclass's ApplyScaled, logging any exception instead of passing it on. The location, size,
 * orientation and slider animations record the element's geometry at the first Startup that finds
 * them active, and then apply the scaled value relative to that start. Sliders also handle the
 * mouse: a left press starts a drag, moves shift the element within the MoveUp–MoveDown range and
 * can show the value in a tooltip, and the release turns the final position back into a value and
 * writes it to the reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the animations that map a value range onto a range of the element (place,
    /// size, fill, angle): the value between ValueTop and ValueBottom is scaled, clamped,
    /// between MoveUp and MoveDown. Bad quality leaves the element as it is.
    /// </summary>
    internal abstract class aaRangeAnimation : aaLocationAnimationBase
    {
        /// <summary>
        /// The XML element name Save writes under; each subclass passes its own.
        /// </summary>
        private readonly string m_nodeName;
        /// <summary>
        /// The resource key DisplayName looks up.
        /// </summary>
        private readonly string m_displayNameId;

        protected aaRangeAnimation(aaGraphicElement graphicElement, string nodeName, string displayNameId)
            : base(graphicElement)
        {
            m_nodeName = nodeName;
            m_displayNameId = displayNameId;
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString(m_displayNameId); }
        }

        /// <summary>The value scaled into the output range.</summary>
        protected float ScaledValue
        {
            // Computed through the base's GetInBoundScaledValue from the expression value, the
            // Top–Bottom input range and the MoveUp–MoveDown output range.
            get { return GetInBoundScaledValue(m_expressionValue, m_topValue, m_bottomValue, m_moveUpValue, m_moveDownValue); }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // A node that already has this name is written into directly. Otherwise a child
            // element with the name is appended and the base writes into that child.
            XmlNode node = nodeIn.Name == m_nodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(m_nodeName));
            base.Save(doc, node, eFormat);
        }

        public override void Apply()
        {
            // With no element or bad quality, nothing changes and the element keeps its last
            // state.
            if (m_graphicElement == null || !m_qualityOk)
            {
                return;
            }
            try
            {
                ApplyScaled(ScaledValue);
            }
            catch (Exception ex)
            {
                // The exception is logged with the element's name and the animation's type and
                // then swallowed, so it does not reach the caller of Apply.
                Logger.LogTrace(string.Format("'{0}.{1}': the value could not be applied: {2}", m_graphicElement.Name, GetType().FullName, ex.Message));
            }
        }

        protected abstract void ApplyScaled(float value);
    }

    /// <summary>Moves the element left and right with its value.</summary>
    internal class aaLocationHorizontalAnimation : aaRangeAnimation
    {
        /// <summary>
        /// Makes the start position be taken only once; later Startups keep the first X.
        /// </summary>
        private bool m_started;
        private float m_initialX;

        internal aaLocationHorizontalAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "HorizontalLocation", "LocationHorizontalAnimation")
        {
        }

        protected override void SetDefaultValues()
        {
            base.SetDefaultValues();
            m_locationType = aaLocationType.Horizontal;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaLocationHorizontalAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.HorizontalLocation; }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            // The start X is taken before the base Startup runs, and only the first time the
            // animation is active. That way offsets apply to the original position, not to one
            // that was already moved.
            if (IsActive && m_graphicElement != null && !m_started)
            {
                m_initialX = m_graphicElement.m_baseRectLocal.X;
                m_started = true;
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        /// <summary>MoveUp is the move to the left, MoveDown the move to the right.</summary>
        protected override void ApplyScaled(float value)
        {
            // The value is scaled again here with MoveUp negated, so the output runs from -MoveUp
            // to MoveDown. With MoveUp 20 and MoveDown 50, the element ranges from 20 left of its
            // start to 50 right of it.
            float offset = GetInBoundScaledValue(m_expressionValue, m_topValue, m_bottomValue, -m_moveUpValue, m_moveDownValue);
            aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;
            rect.X = m_initialX + offset;
            // Only X changes; the size is kept, and no anchor side is used.
            m_graphicElement.SetBaseRect_Local(rect, aaSizeDirectionType.None);
            if (m_graphicElement.HasRuntimePropertyMgr)
            {
                m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("X");
            }
        }
    }

    /// <summary>
    /// Base of the height and width animations: the scaled value is a percentage of the
    /// element's size at start, anchored on the side Direction names.
    /// </summary>
    internal abstract class aaSizeAnimation : aaRangeAnimation
    {
        /// <summary>
        /// The side that stays fixed while the size changes. It is saved after the base data and
        /// loaded in the same order.
        /// </summary>
        protected aaSizeDirectionType m_direction;
        protected bool m_started;
        protected aaRectangleStruct m_initialRect;

        protected aaSizeAnimation(aaGraphicElement graphicElement, string nodeName, string displayNameId, aaSizeDirectionType direction)
            : base(graphicElement, nodeName, displayNameId)
        {
            m_direction = direction;
        }

        /// <summary>Where the new size starts on one axis: the side Direction names stays in place.</summary>
        protected float AnchoredStart(float start, float size, float newSize, aaSizeDirectionType farSide)
        {
            switch (m_direction)
            {
                case aaSizeDirectionType.Middle:
                case aaSizeDirectionType.Center:
                    // Middle and Center keep the centre fixed. With start 10, size 100 and new
                    // size 40, the start becomes 10 + 30 = 40, so the span is 40 to 80 around the
                    // same centre of 60.
                    return start + (size - newSize) / 2f;
                default:
                    // When Direction is the far side (Bottom for height, Right for width), the far
                    // edge stays fixed: 10 + 100 - 40 = 70, giving 70 to 110. Any other direction
                    // keeps the start edge in place.
                    return m_direction == farSide ? start + size - newSize : start;
            }
        }

        /// <summary>Sets the element's rectangle and tells the runtime properties of the change.</summary>
        protected void SetRect(aaRectangleStruct rect, string propertyName)
        {
            // Direction is passed on as well, so the element's own resizing uses the same anchor.
            m_graphicElement.SetBaseRect_Local(rect, m_direction);
            if (m_graphicElement.HasRuntimePropertyMgr)
            {
                m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(propertyName);
            }
        }

        /// <summary>The side that stays in place while the size changes.</summary>
        internal aaSizeDirectionType Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            if (IsActive && m_graphicElement != null && !m_started)
            {
                // The whole rectangle is taken once, so every later size is a percentage of this
                // first one.
                m_initialRect = m_graphicElement.m_baseRectLocal;
                m_started = true;
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        public override void Save(System.IO.BinaryWriter w)
        {
            base.Save(w);
            w.Write((int)m_direction);
        }

        public override void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_direction = (aaSizeDirectionType)r.ReadInt32();
        }
    }

    internal class aaSizeHeightAnimation : aaSizeAnimation
    {
        /// <summary>
        /// The default anchor is Top, so the height grows and shrinks below the top edge.
        /// </summary>
        internal aaSizeHeightAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "Height", "SizeHeightAnimation", aaSizeDirectionType.Top)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaSizeHeightAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Height; }
        }

        protected override void ApplyScaled(float percent)
        {
            aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;
            // The height is a percentage of the start height and never drops below 1. For example,
            // 80 at 50 percent gives 40, and 0 percent gives 1 rather than 0. X and Width keep
            // their current values.
            float height = Math.Max(m_initialRect.Height * percent / 100f, 1f);
            rect.Y = AnchoredStart(m_initialRect.Y, m_initialRect.Height, height, aaSizeDirectionType.Bottom);
            rect.Height = height;
            SetRect(rect, "Height");
        }
    }

    internal class aaSizeWidthAnimation : aaSizeAnimation
    {
        /// <summary>
        /// The default anchor is Left, so the width grows and shrinks to the right of the left
        /// edge.
        /// </summary>
        internal aaSizeWidthAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "Width", "SizeWidthAnimation", aaSizeDirectionType.Left)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaSizeWidthAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Width; }
        }

        protected override void ApplyScaled(float percent)
        {
            aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;
            float width = Math.Max(m_initialRect.Width * percent / 100f, 1f);
            // Right is the far side here. For example, with start X 0, width 200 and 25 percent,
            // the width becomes 50; with the Right anchor X becomes 150, and with Left it stays 0.
            rect.X = AnchoredStart(m_initialRect.X, m_initialRect.Width, width, aaSizeDirectionType.Right);
            rect.Width = width;
            SetRect(rect, "Width");
        }
    }

    /// <summary>Fills the element from the bottom up with its value, as a percentage.</summary>
    internal class aaPercentFillVerticalAnimation : aaRangeAnimation
    {
        internal aaPercentFillVerticalAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "VerticalPercentFill", "PercentFillVerticalAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaPercentFillVerticalAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.VerticalPercentFill; }
        }

        protected override void ApplyScaled(float percent)
        {
            // Without fill style data nothing happens. The percentage is clamped to 0–100, so 130
            // becomes 100 and -5 becomes 0, and the element is then invalidated so it redraws.
            if (m_graphicElement.m_fillStyleData != null)
            {
                m_graphicElement.m_fillStyleData.VerticalPercentFill = Math.Max(0f, Math.Min(100f, percent));
                m_graphicElement.Invalidate();
            }
        }
    }

    /// <summary>Fills the element from the left with its value, as a percentage.</summary>
    internal class aaPercentFillHorizontalAnimation : aaRangeAnimation
    {
        internal aaPercentFillHorizontalAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "HorizontalPercentFill", "PercentFillHorizontalAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaPercentFillHorizontalAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.HorizontalPercentFill; }
        }

        protected override void ApplyScaled(float percent)
        {
            // The same clamping and redraw as the vertical fill, applied to the horizontal
            // percentage.
            if (m_graphicElement.m_fillStyleData != null)
            {
                m_graphicElement.m_fillStyleData.HorizontalPercentFill = Math.Max(0f, Math.Min(100f, percent));
                m_graphicElement.Invalidate();
            }
        }
    }

    /// <summary>Turns the element with its value; MoveUp and MoveDown are the angles, in degrees.</summary>
    internal class aaOrientationAnimation : aaRangeAnimation
    {
        private bool m_started;
        private float m_initialAngle;

        internal aaOrientationAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "Orientation", "OrientationAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaOrientationAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.Orientation; }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            if (IsActive && m_graphicElement != null && !m_started)
            {
                // The start angle is taken once, and every later angle is that start plus the
                // scaled value.
                m_initialAngle = m_graphicElement.m_angleLocal;
                m_started = true;
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        protected override void ApplyScaled(float angle)
        {
            // For example, a start angle of 30 and a scaled value of 90 give 120.
            m_graphicElement.SetAngle_Local(m_initialAngle + angle);
            m_graphicElement.Invalidate();
        }
    }

    /// <summary>
    /// Base of the sliders: the element moves with its value like a location animation, and
    /// the user can drag it at run time; the dragged position is written to the reference as
    /// the value it stands for.
    /// </summary>
    internal abstract class aaSliderAnimationBase : aaRangeAnimation
    {
        /// <summary>
        /// The tooltip is shown by default.
        /// </summary>
        private bool m_showToolTip = true;
        /// <summary>
        /// True from a left press until the release; it stops value updates from moving the
        /// element.
        /// </summary>
        private bool m_dragging;
        /// <summary>
        /// The mouse position at the press; drag movement is measured from here.
        /// </summary>
        private Point m_dragStart;
        /// <summary>
        /// Set at the first active Startup, so m_initial is taken only once.
        /// </summary>
        protected bool m_started;
        /// <summary>
        /// The position along the axis at the first active Startup, the origin of every offset.
        /// </summary>
        protected float m_initial;
        /// <summary>
        /// The element's offset from m_initial at the press, so a drag continues from where the
        /// element is.
        /// </summary>
        private float m_dragOffset;

        protected aaSliderAnimationBase(aaGraphicElement graphicElement, string nodeName, string displayNameId)
            : base(graphicElement, nodeName, displayNameId)
        {
        }

        /// <summary>The window the value is shown in while dragging; the element hands it in.</summary>
        internal aaToolTipWindow ToolTip { get; set; }

        /// <summary>Shows the value in a tooltip while dragging.</summary>
        internal bool ShowToolTip
        {
            get { return m_showToolTip; }
            set { m_showToolTip = value; }
        }

        public override bool SupportsMouseEvents
        {
            get { return true; }
        }

        public override bool SupportsMouseDownEvents
        {
            get { return true; }
        }

        /// <summary>The element's position along the slider's axis.</summary>
        protected abstract float Position { get; set; }

        /// <summary>The mouse movement along the axis.</summary>
        protected abstract float AxisDelta(Point from, Point to);

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            if (IsActive && m_graphicElement != null && !m_started)
            {
                m_initial = Position;
                m_started = true;
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        protected override void ApplyScaled(float value)
        {
            if (!m_dragging)
            {
                // Incoming values move the element only while no drag is in progress, so data
                // updates do not pull the element away from the user's hand.
                Position = m_initial + value;
            }
        }

        internal override bool OnMouseDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            // Only a left press while the animation is active starts a drag. Returning true
            // reports the event as handled.
            if (!IsActive || e.Button != MouseButtons.Left)
            {
                return false;
            }
            m_dragging = true;
            m_dragStart = e.Location;
            m_dragOffset = Position - m_initial;
            return true;
        }

        internal override bool OnMouseMove(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            if (!m_dragging)
            {
                return false;
            }
            // The offset is the offset at the press plus the mouse travel, limited to the move
            // range. For example, with MoveUp 0, MoveDown 100, an offset of 30 at the press and a
            // move of 90, the result is 120, clamped to 100.
            float offset = Clamp(m_dragOffset + AxisDelta(m_dragStart, e.Location));
            Position = m_initial + offset;
            if (m_showToolTip && ToolTip != null)
            {
                // The tooltip shows the value that offset stands for, formatted with G6 in the
                // user's culture.
                ToolTip.ShowText(ValueAt(offset).ToString("G6", aaData.UserDefaultCultureInfo), e.Location);
            }
            return true;
        }

        internal override bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            if (!m_dragging)
            {
                return false;
            }
            m_dragging = false;
            if (ToolTip != null)
            {
                // The tooltip is hidden on every release, even when ShowToolTip is off.
                ToolTip.HideText();
            }
            // The written value comes from the final position, which OnMouseMove has already kept
            // within the move range.
            WriteValue(ValueAt(Position - m_initial));
            return true;
        }

        private float Clamp(float offset)
        {
            // The bounds do not depend on order, so MoveUp 100 with MoveDown 0 still limits the
            // offset to 0–100.
            float low = (float)Math.Min(m_moveUpValue, m_moveDownValue);
            float high = (float)Math.Max(m_moveUpValue, m_moveDownValue);
            return Math.Max(low, Math.Min(high, offset));
        }

        /// <summary>The value a position stands for: the scaling run backwards.</summary>
        internal double ValueAt(float offset)
        {
            // With equal ends there is no range to turn back into a value, so Top is returned
            // instead of dividing by zero.
            if (m_moveDownValue == m_moveUpValue)
            {
                return m_topValue;
            }
            // For example, with MoveUp 0, MoveDown 200, Top 0 and Bottom 50, an offset of 80 gives
            // a fraction of 0.4 and a value of 20. Offsets outside the range give Top or Bottom.
            double fraction = (offset - m_moveUpValue) / (m_moveDownValue - m_moveUpValue);
            fraction = Math.Max(0, Math.Min(1, fraction));
            return m_topValue + fraction * (m_bottomValue - m_topValue);
        }

        /// <summary>Writes a value to the slider's reference.</summary>
        internal bool WriteValue(double value)
        {
            // Without an expression this returns false. Otherwise the value goes through the
            // base's WriteToReference as an aaData.
            return m_expression != null && WriteToReference(m_expression, new aaData(value));
        }
    }

    internal class aaSliderHorizontalAnimation : aaSliderAnimationBase
    {
        internal aaSliderHorizontalAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "HorizontalSlider", "SliderHorizontalAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaSliderHorizontalAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.HorizontalSlider; }
        }

        protected override float Position
        {
            // A horizontal slider's position is its X; setting it keeps the size and uses no
            // anchor.
            get { return m_graphicElement.m_baseRectLocal.X; }
            set
            {
                aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;
                rect.X = value;
                m_graphicElement.SetBaseRect_Local(rect, aaSizeDirectionType.None);
            }
        }

        protected override float AxisDelta(Point from, Point to)
        {
            // Only horizontal mouse travel moves a horizontal slider.
            return to.X - from.X;
        }
    }

    internal class aaSliderVerticalAnimation : aaSliderAnimationBase
    {
        internal aaSliderVerticalAnimation(aaGraphicElement graphicElement)
            : base(graphicElement, "VerticalSlider", "SliderVerticalAnimation")
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaSliderVerticalAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.VerticalSlider; }
        }

        protected override float Position
        {
            // A vertical slider's position is its Y; setting it keeps the size and uses no anchor.
            get { return m_graphicElement.m_baseRectLocal.Y; }
            set
            {
                aaRectangleStruct rect = m_graphicElement.m_baseRectLocal;
                rect.Y = value;
                m_graphicElement.SetBaseRect_Local(rect, aaSizeDirectionType.None);
            }
        }

        protected override float AxisDelta(Point from, Point to)
        {
            // Only vertical mouse travel moves a vertical slider.
            return to.Y - from.Y;
        }
    }
}
