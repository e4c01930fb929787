namespace ElleLix.Visualization.GraphicLibrary
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// A container that sits inside a graphic as one element (group, path, embedded symbol). Its
    /// children keep their layout relative to it through the location-size transform m_lst, and it
    /// can be shown as one icon-like unit (TreatAsIcon).
    /// </summary>
    public abstract class aaEmbeddedContainerElement : aaGraphicContainer
    {
        /// <summary>Location-size transform from the children's original bounds to the current ones.</summary>
        internal aaMatrix m_lst;
        /// <summary>The children's bounds when the container was made or loaded.</summary>
        internal aaRectangleStruct m_childBaseBounds;
        /// <summary>The location-size transform the children had before the last resize.</summary>
        internal aaMatrix m_previousLST;
        protected bool m_treatAsIcon;
        /// <summary>Extra area around the visual bounds that a repaint of the container covers.</summary>
        protected aaRectangleStruct m_offsetRect;
        internal bool m_suspendTreatAsIconUpdates;

        protected aaEmbeddedContainerElement()
        {
        }

        /// <summary>
        /// Adds a child at the given index of this container. The embedded index is the place the
        /// child takes in the enclosing graphic's order; this container keeps its own order only.
        /// </summary>
        public virtual void AddGraphicElement(aaGraphicElement graphicElement, int mainZorderIndex, int embeddedZorderIndex, bool bLoading)
        {
            if (graphicElement == null)
                return;
            int index = mainZorderIndex < 0 || mainZorderIndex > m_graphicElementList.Count ? m_graphicElementList.Count : mainZorderIndex;
            AddGraphicElement(graphicElement, index, bLoading);
        }

        /// <summary>When true the children act as one unit: the container's styles and mouse handling apply to all of them.</summary>
        public virtual bool TreatAsIcon
        {
            get { return m_treatAsIcon; }
            set { m_treatAsIcon = value; }
        }

        /// <summary>The rotate-flip transform that this container passes on to its children.</summary>
        internal virtual aaMatrix GetRFT()
        {
            return m_rft;
        }

        /// <summary>
        /// Makes the location-size transform that maps the children's base bounds onto the
        /// container's current base rectangle (scale, then move).
        /// </summary>
        internal void RecalculateLocationSizeTransform()
        {
            if (m_lst != null)
            {
                m_lst.Dispose();
                m_lst = null;
            }
            if (m_childBaseBounds.Width == 0 && m_childBaseBounds.Height == 0)
                return;
            // A flat set of children (only horizontal lines, say) keeps its flat dimension.
            float sx = m_childBaseBounds.Width == 0 ? 1f : m_baseRect.Width / m_childBaseBounds.Width;
            float sy = m_childBaseBounds.Height == 0 ? 1f : m_baseRect.Height / m_childBaseBounds.Height;
            m_lst = new aaMatrix();
            m_lst.Translate(-m_childBaseBounds.X, -m_childBaseBounds.Y, MatrixOrder.Append);
            m_lst.Scale(sx, sy, MatrixOrder.Append);
            m_lst.Translate(m_baseRect.X, m_baseRect.Y, MatrixOrder.Append);
        }

        /// <summary>When the container is moved or sized, its children follow.</summary>
        private bool m_holdChildLayout;

        protected override void BoundsChanged()
        {
            base.BoundsChanged();
            if (m_graphicElementList.Count > 0 && !m_holdChildLayout)
                ApplyLocationSizeTransformToChildren();
        }

        /// <summary>
        /// In design mode a rotation of the container turns its children with it, about the same
        /// origin (each child keeps the turn in its own rotate-flip transform, so it draws, saves
        /// and loads rotated). At run time the base rotates by angle, which the children follow.
        /// </summary>
        internal override void Rotate_Internal(float rotateByAngle, PointF origin, bool recalculateOrigin)
        {
            bool turnChildren = rotateByAngle != 0 && !m_locked && m_container != null && m_container.DesignMode == aaDesignMode.Design;
            if (!turnChildren)
            {
                base.Rotate_Internal(rotateByAngle, origin, recalculateOrigin);
                return;
            }
            // The turn leaves the base rectangle as it is; the children are not laid out again
            // while this container's transform is ahead of theirs.
            m_holdChildLayout = true;
            try { base.Rotate_Internal(rotateByAngle, origin, recalculateOrigin); }
            finally { m_holdChildLayout = false; }
            using (aaMatrix change = new aaMatrix())
            {
                change.RotateAt(rotateByAngle, origin, MatrixOrder.Append);
                ApplyRotateFlipToChildren(change);
            }
        }

        /// <summary>A flip of the container mirrors its children about the same line.</summary>
        public override void Flip(aaFlipDirection flipDirection, PointF flipAboutPt)
        {
            if (m_locked)
                return;
            m_holdChildLayout = true;
            try { base.Flip(flipDirection, flipAboutPt); }
            finally { m_holdChildLayout = false; }
            using (aaMatrix change = new aaMatrix())
            {
                if (flipDirection == aaFlipDirection.Horizontal)
                {
                    change.Scale(1, -1, MatrixOrder.Append);
                    change.Translate(0, 2 * flipAboutPt.Y, MatrixOrder.Append);
                }
                else
                {
                    change.Scale(-1, 1, MatrixOrder.Append);
                    change.Translate(2 * flipAboutPt.X, 0, MatrixOrder.Append);
                }
                ApplyRotateFlipToChildren(change);
            }
        }

        /// <summary>A rotation or flip of an enclosing container reaches this one's children too.</summary>
        internal override void ApplyContainerRotateFlipTransform(aaMatrix parentTransformMatrix)
        {
            base.ApplyContainerRotateFlipTransform(parentTransformMatrix);
            if (parentTransformMatrix != null && m_container != null && m_container.DesignMode == aaDesignMode.Design)
                ApplyRotateFlipToChildren(parentTransformMatrix);
        }

        private void ApplyRotateFlipToChildren(aaMatrix change)
        {
            foreach (aaGraphicElement child in m_graphicElementList)
            {
                if (child == null)
                    continue;
                child.ApplyContainerRotateFlipTransform(change);
                child.RecalculateRelativeBounds();
            }
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
            Invalidate();
        }

        /// <summary>Places every child by the current location-size and rotate-flip transforms.</summary>
        internal void ApplyLocationSizeTransformToChildren()
        {
            RecalculateLocationSizeTransform();
            if (m_lst == null)
                return;
            // In design mode the container's own rotate-flip transform holds its whole turn (its
            // children carry it too); at run time the children take the render transform.
            aaMatrix rft = m_container != null && m_container.DesignMode == aaDesignMode.Design ? m_rft : GetRFT();
            foreach (aaGraphicElement child in m_graphicElementList)
            {
                if (child != null)
                    child.ApplyContainerLocationSizeTransform(m_lst, rft);
            }
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
        }

        /// <summary>
        /// Sets the container's bounds to those of its children: the base rectangle to their
        /// placed bounds and the children's base bounds to their own (local) rectangles.
        /// </summary>
        internal void UpdateMyBounds()
        {
            bool first = true;
            aaRectangleStruct placed = aaRectangleStruct.Empty, local = aaRectangleStruct.Empty;
            // The bounds are taken in this container's own unturned frame (its rotate-flip
            // transform undone), the frame its base rectangle and layout live in.
            aaMatrix frame = m_rft;
            foreach (aaGraphicElement child in m_graphicElementList)
            {
                if (child == null)
                    continue;
                aaRectangleStruct childPlaced = frame == null ? child.BoundingRect : InFrame(child, child.m_baseRect, frame);
                aaRectangleStruct childLocal = frame == null ? child.m_baseRectLocal : InFrame(child, child.m_baseRectLocal, frame);
                if (first)
                {
                    placed = childPlaced;
                    local = childLocal;
                    first = false;
                }
                else
                {
                    placed.Union(childPlaced);
                    local.Union(childLocal);
                }
            }
            if (first)
                return;
            m_baseRect = placed;
            // Inside another embedded container the local rectangle is in that owner's child
            // space (its layout undone); otherwise it is the base rectangle itself.
            RecalculateBaseRect_Local();
            m_childBaseBounds = m_lst == null ? placed : local;
            RecalculateLocationSizeTransform();
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
            RecalculateBounds(false, true);
        }

        /// <summary>
        /// A child left this container's bounds (its callers check that first): the container takes
        /// the bounds of its children again and tells its own owner, unless the events are
        /// suspended (a load or a batch of child changes, which update once at their end).
        /// </summary>
        internal override void OnChildElementDimensionChanged()
        {
            m_childBoundsDirty = true;
            m_childVisualBoundsDirty = true;
            if (m_suspendChildDimensionChangeEvent || m_graphicElementList.Count == 0)
                return;
            aaRectangleStruct before = m_boundingRect;
            UpdateMyBounds();
            OnChildBoundsUpdated();
            if (before.X == m_boundingRect.X && before.Y == m_boundingRect.Y
                && before.Width == m_boundingRect.Width && before.Height == m_boundingRect.Height)
                return;
            NotifyDimensionChangeToOwningContainer();
        }

        /// <summary>After the container took its children's bounds again (a path rebuilds its outline).</summary>
        internal virtual void OnChildBoundsUpdated()
        {
        }

        /// <summary>The bounds of a child's rectangle turned by the child's transform and then taken back out of the frame.</summary>
        private static aaRectangleStruct InFrame(aaGraphicElement child, aaRectangleStruct rect, aaMatrix frame)
        {
            aaPointF[] corners = new aaPointF[4];
            rect.GetCornerPoints(corners);
            if (child.m_rft != null)
                child.m_rft.TransformPoints(corners);
            frame.InvertTransformPoints(corners);
            return ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(corners);
        }

        /// <summary>
        /// Drawing from a cached bitmap of the container is not used: the container is drawn
        /// element by element, so the caller goes on with the normal drawing.
        /// </summary>
        internal bool OptimizeRendering(ref Graphics g, aaDrawOptions drawOptions, out bool usingBlink)
        {
            usingBlink = false;
            m_useRenderingOptimization = false;
            return false;
        }

        /// <summary>The children use their own status font again (false), or the given one (true).</summary>
        internal void UpdateStatusFontOnChildren(bool useParentFont, Font parentFont)
        {
            foreach (aaGraphicElement child in m_graphicElementList)
            {
                if (child == null)
                    continue;
                child.UpdateRuntimeStatusTextFont(useParentFont, parentFont);
                aaEmbeddedContainerElement container = child as aaEmbeddedContainerElement;
                if (container != null)
                    container.UpdateStatusFontOnChildren(useParentFont, parentFont);
            }
        }

        /// <summary>The children's bounds when the container was made or loaded.</summary>
        public aaRectangleStruct ChildBaseBounds
        {
            get { return m_childBaseBounds; }
        }

        /// <summary>Writes this container's own element data (not its children), as LoadEmbeddedContainerElement reads it.</summary>
        internal void SaveEmbeddedContainerElement(System.IO.BinaryWriter w)
        {
            SaveCommonProperties(w);
            SaveExtendedProperties(w);
        }

        internal void LoadEmbeddedContainerElement(System.IO.BinaryReader r, uint graphicVersion)
        {
            LoadCommonProperties(r, graphicVersion);
            LoadExtendedProperties(r, graphicVersion);
        }

        internal void LayoutDockedControls()
        {
            aaLayoutEngine.LayoutDockedControls(this);
        }

        internal void LayoutAnchoredControls()
        {
            aaLayoutEngine.LayoutAnchoredControls(this);
        }

        /// <summary>
        /// The container's draw asks every group or symbol for its focus outlines: it outlines
        /// itself only while the mouse is over it as a whole, and passes the call on to its
        /// groups and symbols and to the element under the mouse.
        /// </summary>
        internal override void DrawFocusOutline(Graphics g)
        {
            if (m_graphicElementState == aaGraphicElementState.Hover)
                base.DrawFocusOutline(g);
            foreach (aaGraphicElement child in m_graphicElementList)
            {
                if (child == null || !child.m_visible)
                    continue;
                if ((child is aaEmbeddedContainerElement && !(child is aaPath)) || child.m_graphicElementState == aaGraphicElementState.Hover)
                    child.DrawFocusOutline(g);
            }
        }

        /// <summary>An embedded container has no background of its own; its children draw everything.</summary>
        public override void DrawBackground(Graphics g)
        {
        }

        public override void Dispose()
        {
            if (m_lst != null)
            {
                m_lst.Dispose();
                m_lst = null;
            }
            if (m_previousLST != null)
            {
                m_previousLST.Dispose();
                m_previousLST = null;
            }
            base.Dispose();
        }
    }
}
