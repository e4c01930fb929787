/*
 * Keeps an element's cached geometry in step with its base rectangle and its rotate/flip matrix
 * m_rft. Rotate, flip, SetRotateFlipTransform and the container transform entry points each change
 * m_baseRect or m_rft. They then run BoundsChanged, RecalculateBounds, RecalculateAngle and
 * ResetBrushes in that order, so the bounding rect, origin, angle and repaint area follow.
 * RecalculateBounds disposes cached paths and borders, rebuilds bounds through
 * RecalculateBounds_Internal and invalidates the union of the old and new repaint areas. Design
 * mode edits m_rft directly, while runtime recomputes transformations or works through the local
 * angle. The file also clones elements through a save/load round trip and counts property-change
 * suspensions.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using ElleLix.Visualization.GraphicLibrary.Common;


namespace ElleLix.Visualization.GraphicLibrary
{
    /// -------------------------------------------------------------------------
    /// <summary>
    /// Abstract base class for all graphic elements in a graphic. Events 
    /// and other functionality shared by all elements is implemented by this 
    /// class.
    /// </summary>
    /// -------------------------------------------------------------------------
    public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor, ElleLix.Scripting.IScriptable2, IArrangedElement
    {
        /// <summary>
        /// Rebuilds everything derived from m_baseRect and m_rft. Cached paths are disposed first,
        /// so later users must rebuild them from the new geometry. recalculateBaseBounds is only
        /// forwarded to RecalculateBounds_Internal, and recalculateOrigin decides whether the
        /// origin follows the new bounds. m_relativeBoundsDirty is set on every route, so the next
        /// RecalculateRelativeBounds recomputes the owner-relative rectangle.
        /// </summary>
        internal void RecalculateBounds(bool recalculateBaseBounds, bool recalculateOrigin)
        {
            if (m_transformedPath != null)
            {
                m_transformedPath.Dispose();
                m_transformedPath = null;
            }
            if (m_transformedOutlinePath != null)
            {
                m_transformedOutlinePath.Dispose();
                m_transformedOutlinePath = null;
            }
            if (m_visualPath != null)
            {
                m_visualPath.Dispose();
                m_visualPath = null;
            }

            // Nulling the buffer makes RecalculatePathPoints allocate a fresh four-point array on
            // its next call.
            m_flattenControlPoints = null;

            // A path child at runtime takes a short route: its bounds are rebuilt, but its status
            // and highlight borders are kept, the origin is not recalculated, and no invalidate
            // rect is computed or sent to the container.
            if (m_isPathChild && m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                RecalculateBounds_Internal(recalculateBaseBounds);
                m_relativeBoundsDirty = true;
                return;
            }
            else
            {
                // In every other case the status and highlight borders are disposed and left null,
                // so nothing holds borders built from the previous bounds.
                if (m_statusBorder != null)
                {
                    m_statusBorder.Dispose();
                    m_statusBorder = null;
                }
                if (m_highlightBorder != null)
                {
                    m_highlightBorder.Dispose();
                    m_highlightBorder = null;
                }
            }
            RecalculateBounds_Internal(recalculateBaseBounds);
            if (recalculateOrigin)
            {
                RecalculateOrigin();
            }

            // The old invalidate rect is copied before RecalcuateInvalidateRect overwrites it, so
            // the union repaints both where the element was and where it is now. For example, an
            // old (0,0,50,50) and a new (100,0,50,50) invalidate (0,0,150,50). When invalidation
            // is suspended or there is no container, the rect is still refreshed, so a later
            // repaint starts from current values.
            if (m_container != null && !m_container.IsInvalidateSuspended)
            {
                aaRectangleStruct currInvalBounds = m_invalidateRect;
                RecalcuateInvalidateRect();
                currInvalBounds.Union(ref m_invalidateRect);
                m_container.InvalidateRect(ref currInvalBounds);
            }
            else
            {
                RecalcuateInvalidateRect();
            }
            m_relativeBoundsDirty = true;
        }

        /// <summary>
        /// Takes the four corners of m_baseRect into m_boundingPoints, maps them through m_rft when
        /// it exists, and keeps their axis-aligned bounds. A 10x10 square turned 45 degrees gets a
        /// box about 14.1 wide and high. In this class the visual bounds equal the geometric ones,
        /// and recalculateBaseBounds is not read.
        /// </summary>
        protected virtual void RecalculateBounds_Internal(bool recalculateBaseBounds)
        {
            m_baseRect.GetCornerPoints(m_boundingPoints);
            if (m_rft == null)
            {
                m_boundingRect = m_baseRect;
            }
            else
            {
                m_rft.TransformPoints(m_boundingPoints);
                m_boundingRect = aaMath.GetBounds(m_boundingPoints);
            }

            // m_boundingPoints stays filled after this call; RecalculateAngle and the design-mode
            // invalidate rect both read it, so it must be rebuilt before they run.
            m_visualBounds = m_boundingRect;
            m_baseVisualBounds = m_baseRect;
        }

        /// <summary>
        /// Fills the four-point buffer m_flattenControlPoints with untransformed base-space
        /// corners. It allocates the buffer only when the buffer is null. lineUpdate chooses
        /// m_baseVisualBounds instead of m_baseRect.
        /// </summary>
        protected virtual void RecalculatePathPoints(bool lineUpdate)
        {
            if (m_flattenControlPoints == null)
            {
                m_flattenControlPoints = new PointF[4];
            }

            if (lineUpdate)
            {
                m_baseVisualBounds.GetCornerPoints_PointF(m_flattenControlPoints);
            }
            else
            {
                m_baseRect.GetCornerPoints_PointF(m_flattenControlPoints);
            }
        }

        /// <summary>
        /// Gives the same result as the base RecalculateBounds_Internal, but it always goes through
        /// aaMath.GetBounds, even without m_rft. It also drops the flatten control points so they
        /// are rebuilt.
        /// </summary>
        protected void SetBoundsForZeroSize()
        {
            m_baseVisualBounds = m_baseRect;
            m_baseRect.GetCornerPoints(m_boundingPoints);
            m_flattenControlPoints = null;
            if (m_rft != null)
            {
                m_rft.TransformPoints(m_boundingPoints);
            }

            m_boundingRect = aaMath.GetBounds(m_boundingPoints);
            m_visualBounds = m_boundingRect;
        }

        /// <summary>
        /// Stores visibility and invalidates in every mode. At runtime, the property manager is
        /// notified under the current method's name, which is SetVisibility.
        /// </summary>
        internal virtual void SetVisibility(bool value)
        {
            m_visible = value;

            if (m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                }

                // Status elements receive this element's error, transitory error and pending-write
                // states only while it is visible. Hiding sends None, None and false under the
                // same name, so a hidden element reports cleared states.
                if (m_aaStatusList != null && m_aaStatusList.Count > 0)
                {
                    aaErrorState errorState = aaErrorState.None;
                    aaTransitoryErrorState transErrorState = aaTransitoryErrorState.None;
                    bool isInUserInputPending = false;

                    if (m_visible == true)
                    {
                        errorState = m_errorState;
                        transErrorState = m_transErrorState;
                        isInUserInputPending = m_userInputWritePending;
                    }

                    foreach (aaStatus statusElement in m_aaStatusList)
                    {
                        statusElement.SetErrorState(errorState, m_name);
                        statusElement.SetTransitoryErrorState(transErrorState, m_name);
                        statusElement.SetPendingState(isInUserInputPending, m_name);
                    }
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Only marks the cached relative bounds stale; the next RecalculateRelativeBounds call
        /// recomputes them.
        /// </summary>
        internal void ResetBoundsRelativeToOwningContainer()
        {
            m_relativeBoundsDirty = true;
        }

        /// <summary>
        /// Expresses the element's box in the space of a container whose transform is rft. The
        /// corners go through the element's own m_rft and then back through the inverse of rft. A
        /// null rft returns the cached m_boundingRect. Each call overwrites the shared
        /// m_tempCornerPoints buffer.
        /// </summary>
        internal virtual aaRectangleStruct GetRelativeBounds(aaMatrix rft)
        {
            if (rft == null)
            {
                return m_boundingRect;
            }

            m_baseRect.GetCornerPoints(m_tempCornerPoints);
            if (m_rft != null)
            {
                m_rft.TransformPoints(m_tempCornerPoints);
            }
            rft.InvertTransformPoints(m_tempCornerPoints);

            return aaMath.GetBounds(m_tempCornerPoints);
        }

        /// <summary>
        /// Works like GetRelativeBounds but starts from m_baseVisualBounds, so any visual area
        /// beyond the base rect is included. A null rft returns m_visualBounds.
        /// </summary>
        internal virtual aaRectangleStruct GetRelativeVisualBounds(aaMatrix rft)
        {
            if (rft == null)
            {
                return m_visualBounds;
            }

            m_baseVisualBounds.GetCornerPoints(m_tempCornerPoints);
            if (m_rft != null)
            {
                m_rft.TransformPoints(m_tempCornerPoints);
            }
            rft.InvertTransformPoints(m_tempCornerPoints);

            return aaMath.GetBounds(m_tempCornerPoints);
        }

        /// <summary>
        /// Starts from m_baseRectLocal and undoes the owning container's m_rft, which gives bounds
        /// in that container's untransformed space. With no owner, or an owner without a transform,
        /// only the element's own m_rft applies.
        /// </summary>
        internal virtual aaRectangleStruct GetLocalBoundingRect()
        {
            m_baseRectLocal.GetCornerPoints(m_tempCornerPoints);
            if (m_rft != null)
            {
                m_rft.TransformPoints(m_tempCornerPoints);
            }
            if (m_owningContainer != null && m_owningContainer.m_rft != null)
            {
                m_owningContainer.m_rft.InvertTransformPoints(m_tempCornerPoints);
            }

            return aaMath.GetBounds(m_tempCornerPoints);
        }

        /// <summary>
        /// Leaves the invalidate rect untouched when there is no container, because nothing could
        /// use it.
        /// </summary>
        protected internal virtual void RecalcuateInvalidateRect()
        {
            if (m_container == null)
            {
                return;
            }

            // Design mode unions the bounding corners, the visual bounds and a 1x1 rect at the
            // absolute origin, so the origin point lies inside the repaint area. It then scales
            // the result by the container zoom. Runtime uses the visual bounds alone, unscaled.
            if (m_container.DesignMode == aaDesignMode.Design)
            {
                m_invalidateRect = aaMath.GetBounds(m_boundingPoints);
                m_invalidateRect.Union(ref m_visualBounds);
                m_invalidateRect.Union(new aaRectangleStruct(m_absoluteOrigin.X, m_absoluteOrigin.Y, 1, 1));
                m_invalidateRect.Scale(m_container.m_zoomScale);
            }
            else
            {
                m_invalidateRect = m_visualBounds;
            }

            // The padding is 20 units on each side, so width and height each grow by 40:
            // (10,10,30,30) becomes (-10,-10,70,70). It is added after zoom scaling, so the margin
            // itself is not zoomed.
            m_invalidateRect.X = m_invalidateRect.X - 20;
            m_invalidateRect.Y = m_invalidateRect.Y - 20;
            m_invalidateRect.Width = m_invalidateRect.Width + 40;
            m_invalidateRect.Height = m_invalidateRect.Height + 40;
        }

        /// <summary>
        /// Order matters: RecalculateBounds fills m_boundingPoints and the origin before
        /// RecalculateAngle reads them. The local origin and local angle then follow, and the local
        /// angle at this point is saved as m_angleLocalOriginal.
        /// </summary>
        internal void InitializeCalculatedGeometry()
        {
            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            RecalculateAbsoluteOrigin_Local();
            RecalculateAngle_Local();
            m_angleLocalOriginal = m_angleLocal;
        }

        /// <summary>
        /// Design mode rebuilds the base rect from the parent's location/size and rotate/flip
        /// matrices, while runtime rebuilds it from RecalculateBaseRect alone. Either way, the
        /// standard refresh sequence follows.
        /// </summary>
        internal virtual void ApplyContainerLocationSizeTransform(
            aaMatrix parentLST, aaMatrix parentRFT)
        {
            if (m_container.DesignMode == aaDesignMode.Design)
            {
                RecalculateBaseRectDesignTime(parentLST, parentRFT);
            }
            else
            {
                RecalculateBaseRect();
            }
            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            ResetBrushes();
        }

        /// <summary>
        /// A null parent matrix does nothing. Design mode appends the parent matrix to m_rft,
        /// creating m_rft first if needed, so the parent's rotation or flip acts after the
        /// element's own. Runtime recomputes its transformations instead.
        /// </summary>
        internal virtual void ApplyContainerRotateFlipTransform(aaMatrix parentTransformMatrix)
        {
            if (parentTransformMatrix == null)
            {
                return;
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                if (m_rft == null)
                {
                    m_rft = new aaMatrix();
                }

                m_rft.Multiply(parentTransformMatrix, MatrixOrder.Append);
            }
            else
            {
                RecalculateRuntimeTransformations();
            }

            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            ResetBrushes();
        }

        /// <summary>
        /// Applies the parent transform and then runs the same refresh sequence as the container
        /// transform methods above.
        /// </summary>
        internal virtual void ApplyTransform(aaMatrix parentLST, aaMatrix parentRFT)
        {
            ApplyTransform_Internal(parentLST, parentRFT);
            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            ResetBrushes();
        }

        /// <summary>
        /// In design mode the parent rotate/flip is folded into m_rft before the base rect is
        /// rebuilt, and the base rect is rebuilt even when parentRFT is null. Runtime, and an
        /// element with no container, take the other branch: first recompute transformations, then
        /// the base rect.
        /// </summary>
        protected void ApplyTransform_Internal(aaMatrix parentLST, aaMatrix parentRFT)
        {
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                if (parentRFT != null)
                {
                    if (m_rft == null)
                    {
                        m_rft = new aaMatrix();
                    }

                    m_rft.Multiply(parentRFT, MatrixOrder.Append);
                }
                RecalculateBaseRectDesignTime(parentLST, parentRFT);
            }
            else
            {
                RecalculateRuntimeTransformations();
                RecalculateBaseRect();
            }
        }

        /// <summary>
        /// Moves relative to the current bounding rect's top-left, not m_baseRect. For example,
        /// (10,20) offset by (5,-5) calls SetLocation(15,15).
        /// </summary>
        public virtual void OffsetLocation(PointF offset)
        {
            SetLocation(m_boundingRect.X + offset.X, m_boundingRect.Y + offset.Y);
        }

        /// <summary>
        /// References are gathered only when the request includes the Tag flag. Animations are
        /// asked first, then the graphic attribute manager if one exists.
        /// </summary>
        internal virtual void GetConfiguredReferences(ref aaReferenceList ReferenceList)
        {
            if ((ReferenceList.RequestType & TextSubstitutionRequestType.Tag) != 0)
            {
                if (m_animations != null)
                {
                    m_animations.GetConfiguredReferences(ref ReferenceList);
                }

                m_graphicAttributeManager?.GetConfiguredReferences(ref ReferenceList);
            }
        }

        /// <summary>
        /// An empty hook that every transform path calls before RecalculateBounds, so overrides run
        /// while the old derived geometry is still cached.
        /// </summary>
        protected virtual void BoundsChanged()
        {
        }

        /// <summary>
        /// Without m_rft the angle is 0. Otherwise it comes from the transformed direction of
        /// corner 0 to corner 3: atan2 gives that vector's angle, and 90 is subtracted so an
        /// untransformed downward edge reads 0. For example, a vector (0,5) gives atan2 of 90
        /// degrees and orient 0.
        /// </summary>
        protected virtual void RecalculateAngle()
        {
            float orient = 0;

            if (m_rft != null)
            {
                aaPointF[] points;
                // For a rect 5 units high or less, the top-left and a point 5 units below it are
                // transformed here, so the direction vector keeps a usable length even for a flat
                // or zero-height rect.
                if (m_baseRect.Height > 5)
                {
                    points = new aaPointF[2] { m_boundingPoints[0], m_boundingPoints[3] };
                }
                else
                {
                    points = new aaPointF[2] { m_baseRect.Location_aaPointF, new aaPointF(m_baseRect.X, m_baseRect.Y + 5) };
                    m_rft.TransformPoints(points);
                }
            
                orient = (float)(Math.Atan2(points[1].Y - points[0].Y, 
                    points[1].X - points[0].X) * 180 / Math.PI) - 90f;                
                orient = aaMath.NormalizeAngle(orient);
            }

            m_angle = orient;
        }

        /// <summary>
        /// The origin is stored as m_originOffsetRatio, in units of half the width and height from
        /// the centre. Ratio (1,0) on a 100x40 rect at (0,0) gives centre (50,20), offset (50,0)
        /// and absolute origin (100,20). With m_rft, both the centre and the origin point are
        /// transformed, so the offset becomes the transformed vector.
        /// </summary>
        protected virtual void RecalculateOrigin()
        {
            // Width and height below 1 are clamped to 1 only for the offset, so a zero-size rect
            // still gets a non-zero offset of ratio times 0.5. The centre itself uses the true
            // size.
            float width = (m_baseRect.Width < 1) ? 1 : m_baseRect.Width;
            float height = (m_baseRect.Height < 1) ? 1 : m_baseRect.Height;

            aaPointF pt = new aaPointF(m_baseRect.X + m_baseRect.Width * 0.5f, 
                m_baseRect.Y + m_baseRect.Height * 0.5f);

            if (m_rft != null)
            {
                aaPointF[] points = new aaPointF[2];
                points[0] = pt;
                points[1] = new aaPointF(points[0].X + m_originOffsetRatio.X * width * 0.5f,
                    points[0].Y + m_originOffsetRatio.Y * height * 0.5f);

                m_rft.TransformPoints(points);

                m_originOffset.X = points[1].X - points[0].X;
                m_originOffset.Y = points[1].Y - points[0].Y;
                m_absoluteOrigin = (PointF)points[1];
            }
            else
            {
                m_originOffset.X = m_originOffsetRatio.X * width * 0.5f;
                m_originOffset.Y = m_originOffsetRatio.Y * height * 0.5f;
                m_absoluteOrigin.X = pt.X + m_originOffset.X;
                m_absoluteOrigin.Y = pt.Y + m_originOffset.Y;
            }
        }

        /// <summary>
        /// Does the same work as RecalculateOrigin but updates only m_originOffset and leaves
        /// m_absoluteOrigin as it is. Rotate(float) uses this because rotating about the absolute
        /// origin does not move that point, but does turn the offset vector.
        /// </summary>
        protected void RecalculateRelativeOrigin()
        {
            float width = (m_baseRect.Width < 1) ? 1 : m_baseRect.Width;
            float height = (m_baseRect.Height < 1) ? 1 : m_baseRect.Height;

            if (m_rft != null)
            {
                aaPointF[] points = new aaPointF[2];
                points[0] = new aaPointF(m_baseRect.X + m_baseRect.Width * 0.5f,
                    m_baseRect.Y + m_baseRect.Height * 0.5f);
                points[1] = new aaPointF(points[0].X + m_originOffsetRatio.X * width * 0.5f,
                    points[0].Y + m_originOffsetRatio.Y * height * 0.5f);

                m_rft.TransformPoints(points);

                m_originOffset.X = points[1].X - points[0].X;
                m_originOffset.Y = points[1].Y - points[0].Y;
            }
            else
            {
                m_originOffset.X = m_originOffsetRatio.X * width * 0.5f;
                m_originOffset.Y = m_originOffsetRatio.Y * height * 0.5f;
            }
        }

        /// <summary>
        /// Does the reverse of RecalculateOrigin: it takes an offset in transformed space and
        /// derives m_originOffsetRatio from it. Without m_rft, an offset of (25,0) on a 100-wide
        /// rect gives a ratio of 25/100*2 = 0.5.
        /// </summary>
        protected void SetOriginOffset(float offsetX, float offsetY)
        {
            m_originOffsetRatio.X = 0;
            m_originOffsetRatio.Y = 0;

            float width = (m_baseRect.Width < 1) ? 1 : m_baseRect.Width;
            float height = (m_baseRect.Height < 1) ? 1 : m_baseRect.Height;

            m_absoluteOrigin = new PointF(m_baseRect.X + m_baseRect.Width * 0.5f,
                m_baseRect.Y + m_baseRect.Height * 0.5f);

            if (m_rft != null)
            {
                m_rft.TransformPoint(ref m_absoluteOrigin);

                aaPointF[] points = new aaPointF[2];
                points[0] = new aaPointF(m_baseRect.X + m_baseRect.Width * 0.5f,
                    m_baseRect.Y + m_baseRect.Height * 0.5f);
                points[1] = new aaPointF(0, 0);
                m_rft.TransformPoints(points);
                // With m_rft, the offset is added to the transformed centre, and both points are
                // mapped back. The ratio is then measured in base space, where width and height
                // apply.
                points[1] = new aaPointF(points[0].X + offsetX, points[0].Y + offsetY);
                m_rft.InvertTransformPoints(points);
                m_originOffsetRatio.X = (points[1].X - points[0].X) / width * 2;
                m_originOffsetRatio.Y = (points[1].Y - points[0].Y) / height * 2;
            }
            else
            {
                m_originOffsetRatio.X = offsetX / width * 2;
                m_originOffsetRatio.Y = offsetY / height * 2;
            }

            m_originOffset.X = offsetX;
            m_originOffset.Y = offsetY;
            m_absoluteOrigin.X += m_originOffset.X;
            m_absoluteOrigin.Y += m_originOffset.Y;
        }        

        /// <summary>
        /// Replaces m_rft with a matrix built from the array after disposing the old one; a null
        /// array leaves the element with no transform. After the geometry refresh, the owning
        /// container is told that its dimensions changed.
        /// </summary>
        public virtual void SetRotateFlipTransform(float[] transform)
        {
            if (m_rft != null)
            {
                m_rft.Dispose();
                m_rft = null;
            }

            if (transform != null)
            {
                m_rft = new aaMatrix(transform);
            }

            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            NotifyDimensionChangeToOwningContainer();
            ResetBrushes();
        }

        /// <summary>
        /// Rotates about the current absolute origin without recomputing that point, then refreshes
        /// the offset vector that the rotation turned.
        /// </summary>
        public void Rotate(float rotateByAngle)
        {
            Rotate_Internal(rotateByAngle, m_absoluteOrigin, false);
            RecalculateRelativeOrigin();
        }

        /// <summary>
        /// Rotates about any point and passes true, so in design mode RecalculateBounds recomputes
        /// the origin from the stored ratio, and the origin moves with the element.
        /// </summary>
        public void Rotate(float rotateByAngle, PointF origin)
        {
            Rotate_Internal(rotateByAngle, origin, true);
        }

        /// <summary>
        /// A zero angle does nothing. In design mode a locked element is left unchanged. Otherwise
        /// the rotation about origin is appended to m_rft, the container is marked modified, and
        /// the local base rect and geometry are rebuilt.
        /// </summary>
        internal virtual void Rotate_Internal(float rotateByAngle, PointF origin, bool recalculateOrigin)
        {
            if (rotateByAngle == 0)
            {
                return;
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                if (m_locked)
                { 
                    return;
                }

                if (m_rft == null)
                {
                    m_rft = new aaMatrix();
                }

                m_rft.RotateAt(rotateByAngle, origin, MatrixOrder.Append);
                m_container.IsModified = true;
                RecalculateBaseRect_Local();
                BoundsChanged();
                RecalculateBounds(false, recalculateOrigin);
                RecalculateAngle();
                // Embedded container elements skip the dimension notification to their owning
                // container; every other element sends it.
                if (!(this is aaEmbeddedContainerElement))
                {
                    NotifyDimensionChangeToOwningContainer();
                }
                ResetBrushes();
            }
            else
            {
                // Outside design mode, including when there is no container, the absolute origin
                // is converted to local coordinates, and the element is turned by setting the
                // local angle to its current value plus the delta. The origin argument is not read
                // on this path.
                m_absoluteOriginLocal = AbsoluteToLocal(m_absoluteOrigin);
                SetAngle_Local(m_angleLocal + rotateByAngle);
            }
        }

        /// <summary>
        /// Flips about the rectangle's centre; for example, (0,0,100,40) gives the pivot (50,20).
        /// </summary>
        public void Flip(aaFlipDirection flipDirection, aaRectangleStruct flipRectangle)
        {
            PointF flipAboutPt = new PointF(flipRectangle.X + flipRectangle.Width / 2, flipRectangle.Y + flipRectangle.Height / 2);
            Flip(flipDirection, flipAboutPt);
        }

        /// <summary>
        /// Flips about the current absolute origin.
        /// </summary>
        public void Flip(aaFlipDirection flipDirection)
        {
            Flip(flipDirection, m_absoluteOrigin);
        }

        /// <summary>
        /// Locked elements are skipped in every mode, and m_rft is edited directly in any mode.
        /// Both steps are appended, so they act after the existing transform. The owning container
        /// is notified last, after brushes are reset.
        /// </summary>
        public virtual void Flip(aaFlipDirection flipDirection, PointF flipAboutPt)
        {
            if (m_locked)
            {
                return;
            }

            if (m_rft == null)
            {
                m_rft = new aaMatrix();
            }

            if (flipDirection == aaFlipDirection.Horizontal)
            {
                // Horizontal mirrors the Y coordinate. Scale(1,-1) maps y to -y, and the
                // translation by twice the pivot gives 2p - y; with a pivot y of 20, a point at 30
                // goes to 10. Vertical does the same for X.
                m_rft.Scale(1, -1, MatrixOrder.Append);
                m_rft.Translate(0, 2 * flipAboutPt.Y, MatrixOrder.Append);
            }
            else
            {
                m_rft.Scale(-1, 1, MatrixOrder.Append);
                m_rft.Translate(2 * flipAboutPt.X, 0, MatrixOrder.Append);
            }

            RecalculateBaseRect_Local();
            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            ResetBrushes();
            NotifyDimensionChangeToOwningContainer();
        }

        /// <summary>
        /// If the endpoints were swapped and a path is cached, reversing the path again restores
        /// its original direction. The flag is cleared even when no path is cached.
        /// </summary>
        internal void ResetSwappedEndPoints()
        {
            if (m_endPointsSwapped == true && m_transformedPath != null)
            {
                m_transformedPath.Reverse(); //Invert the path back to original.
            }

            m_endPointsSwapped = false;
        }

        /// <summary>
        /// Toggles the flag and reverses any cached path so the two stay in step; swapping twice
        /// returns to the start. An owning aaPath is rebuilt so it picks up the new direction.
        /// </summary>
        public void SwapEndPoints()
        {
            m_endPointsSwapped = !m_endPointsSwapped;

            if (m_transformedPath != null)
            {
                m_transformedPath.Reverse(); //Invert the path.
            }

            if (m_owningContainer != null && m_owningContainer is aaPath)
            {
                aaPath path = m_owningContainer as aaPath;
                path.RecalculatePath();
            }
        }

        /// <summary>
        /// Caches the bounds in the owning container's space, or the absolute bounds when there is
        /// no owner. It then clears the dirty flag that RecalculateBounds and
        /// ResetBoundsRelativeToOwningContainer set.
        /// </summary>
        internal void RecalculateRelativeBounds()
        {
            aaGraphicContainer owner = OwningContainer;
            if (owner != null)
            {
                m_boundsRelativeToOwningContainer = GetRelativeBounds(owner.m_rft);
            }
            else
            {
                m_boundsRelativeToOwningContainer = m_boundingRect;
            }

            m_relativeBoundsDirty = false;
        }

        /// <summary>
        /// Accepts 0 to 360 inclusive and throws for anything else. It rotates by the difference
        /// from the current angle about the absolute origin; going from 30 to 90 rotates by 60.
        /// </summary>
        private void SetAngle(float value)
        {
            if (value >= 0 && value <= 360)
            {
                // Design mode reports the change before rotating, passing null as the new value
                // and the current m_rft elements as the old one, so the prior transform is
                // recorded.
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    float[] rft = null;
                    if (m_rft != null)
                    {
                        rft = m_rft.Elements;
                    }
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Rotation, null, rft);
                }

                Rotate(value - m_angle);

                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged("Angle");
                }
            }
            else
            {
                throw new System.ArgumentOutOfRangeException("Angle", aaGraphicLibraryResource.GetString("AngleValidRange"));
            }
        }

        /// <summary>
        /// Ignored for locked elements and for dock styles other than Top, Bottom and None. The
        /// range check of 0 to MAX_ELEMENT_VALUE runs only when a container exists and the host is
        /// not InTouch.
        /// </summary>
        private void SetHeight(float value)
        {
            if (m_locked ||
                (m_dock != DockStyle.Top && m_dock != DockStyle.Bottom && m_dock != DockStyle.None))
            {
                return;
            }

            if (m_container != null &&
                m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (value < 0 || value > MAX_ELEMENT_VALUE)
                {
                    string msg = string.Format(SharedAmbientData.HeightRangeArgumentMsg, MAX_ELEMENT_VALUE);
                    throw new System.ArgumentOutOfRangeException(m_xmlAttr_Height, value, msg);
                }
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Height, value, m_baseRect.Height);
            }

            // The bounding rect's top-left and the base width are kept, so only the height
            // changes.
            SetDimension_Internal(m_boundingRect.X, m_boundingRect.Y, m_baseRect.Width, value);

            // At runtime, a text colour animation on any element other than a group refreshes its
            // default fonts after the height change.
            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime) && !(this is aaGroup) &&
                (Animations != null) && (Animations.Count > 0))
            {
                aaColorChangeTextAnimation textColorAnimation = Animations[aaAnimationType.TextChangeColor] as aaColorChangeTextAnimation;

                if (textColorAnimation != null)
                {
                    textColorAnimation.UpdateDefaultFonts();
                }
            }

            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
            {
                #region RUNTIME_PROPERTY_START

                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged(m_xmlAttr_Height);
                }

                // Text elements recompute their base auto-scale and stop using the locale font
                // height once their height is set at runtime.
                aaText text = this as aaText;
                if (text != null)
                {
                    text.RecalculateBaseAutoScaleX();
                    text.m_isOKToUseLocaleFontHeight = false;
                }
                #region RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_START


            }

        }

        /// <summary>
        /// Mirrors SetHeight for width, with Left, Right and None as the accepted dock styles.
        /// There is no animation font refresh, and no text handling.
        /// </summary>
        private void SetWidth_Internal(float value)
        {
            if (m_locked || (m_dock != DockStyle.Left && m_dock != DockStyle.Right && m_dock != DockStyle.None))
            {
                return;
            }

            if (m_container != null &&
                m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (value < 0 || value > MAX_ELEMENT_VALUE)
                {
                    string msg = string.Format(SharedAmbientData.WidthRangeArgumentMsg,
                        MAX_ELEMENT_VALUE);
                    throw new System.ArgumentOutOfRangeException(m_xmlAttr_Width, value, msg);
                }
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Width, value, m_baseRect.Width);
            }

            SetDimension_Internal(m_boundingRect.X, m_boundingRect.Y, value, m_baseRect.Height);

            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
            {
                #region RUNTIME_PROPERTY_START

                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged(m_xmlAttr_Width);
                }

                #region RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_START

            }

        }

        /// <summary>
        /// Position setters run only for unlocked, undocked elements and accept MIN_ELEMENT_VALUE
        /// to MAX_ELEMENT_VALUE. Design mode reports the old bounding-rect Y. The new Y is passed
        /// on with the current X and the base size.
        /// </summary>
        private void SetY_Internal(float value)
        {
            if (m_locked || m_dock != DockStyle.None)
            {
                return;
            }

            if (m_container != null &&
                m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (value < MIN_ELEMENT_VALUE || value > MAX_ELEMENT_VALUE)
                {
                    string msg = string.Format(m_sharedAmbientData.LocationYArgumentMsg,
                        MIN_ELEMENT_VALUE, MAX_ELEMENT_VALUE);

                    throw new System.ArgumentOutOfRangeException("Y", value, msg);
                }
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Y, value, m_boundingRect.Y);
            }

            SetDimension_Internal(m_boundingRect.X, value, m_baseRect.Width, m_baseRect.Height);

            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
            {
                #region RUNTIME_PROPERTY_START
                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged("Y");
                }
                #region RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_START



            }
        }

        /// <summary>
        /// Works like SetY_Internal for the X coordinate; the new X is passed on with the current Y
        /// and the base size.
        /// </summary>
        private void SetX_Internal(float value)
        {
            if (m_locked || m_dock != DockStyle.None)
            {
                return;
            }

            if (m_container != null &&
                m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (value < MIN_ELEMENT_VALUE || value > MAX_ELEMENT_VALUE)
                {
                    string msg = string.Format(m_sharedAmbientData.LocationXArgumentMsg,
                        MIN_ELEMENT_VALUE, MAX_ELEMENT_VALUE);

                    throw new System.ArgumentOutOfRangeException("X", value, msg);
                }
            }

            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.X, value, m_boundingRect.X);
            }

            SetDimension_Internal(value, m_boundingRect.Y, m_baseRect.Width, m_baseRect.Height);

            if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Runtime))
            {
                #region RUNTIME_PROPERTY_START
                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged("X");
                }
                #region RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_END
                #endregion RUNTIME_PROPERTY_START


            }
        }

        /// <summary>
        /// Joins the owner's hierarchical name and this name with a dot: owner Group1 and name
        /// Rect1 give Group1.Rect1. With no owner, or an owner whose name is empty, it is just the
        /// name. recursive is not read in this class.
        /// </summary>
        internal virtual void RecalculateHierarchicalName(bool recursive)
        {
            if (m_owningContainer != null && m_owningContainer.m_hierarchicalName.Length > 0)
            {
                m_hierarchicalName = m_owningContainer.m_hierarchicalName + "." + m_name;
            }
            else
            {
                m_hierarchicalName = m_name;
            }
        }

        internal virtual bool RecalculateTextBounds(bool resetTextSize)
        {
            return false;
        }

        /// <summary>
        /// Does nothing without both a container and an owning container. Graphic attributes are
        /// unregistered before the rename and registered again afterwards only if unregistering
        /// returned true.
        /// </summary>
        public void CreateUniqueElementName()
        {
            if (m_container == null || m_owningContainer == null)
            {
                return;
            }

            bool unregisteredGraphicProperty = false;

            if( m_graphicAttributeManager != null)
            {
                unregisteredGraphicProperty = m_graphicAttributeManager.UnregisterGraphicAttributes(this);
            }

            // A type-based name comes first; embedded symbols may replace it with a name built
            // from their symbol reference.
            m_name = m_owningContainer.CreateName(this.GetType());

            if (this is aaEmbeddedSymbol)
            {
                string symbolReference = ((aaEmbeddedSymbol)this).SymbolReference;

                int i = 0;
                if (symbolReference != null && symbolReference.Length > 0)
                {
                    string instanceName = string.Empty;

                    // i is the index just past the first colon. i > 1 requires at least one
                    // character before the colon, and i < Length requires at least one after it.
                    // Without a colon, i is 0 and the type-based name stays.
                    i = symbolReference.IndexOf(":") + 1;

                    if (i > 1 && i < symbolReference.Length)
                    {
                        instanceName = symbolReference.Substring(i);
                    }

                    if (instanceName != string.Empty)
                    {
                        // Dots are replaced by underscores; a reference ending in Pump.Main after
                        // the colon yields Pump_Main as the name base.
                        instanceName = instanceName.Replace('.', '_');

                        if (m_owningContainer != null)
                        {
                            m_name = m_owningContainer.CreateName(instanceName);
                        }

                    }
                }
            }

            // The hierarchical name follows the new name, and in design mode the container is told
            // about the rename.
            RecalculateHierarchicalName(true);
            if (m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnRenameElement(this);
            }

            if (unregisteredGraphicProperty) {
                m_graphicAttributeManager?.RegisterGraphicAttributes(this);
            }
        }

        protected virtual void InitializeStyles()
        {            
        }

        internal virtual void OnLocaleChanged(int iLocaleId)
        {            
        }

        /// <summary>
        /// Copies the element by saving it to a memory stream and loading that data into a fresh
        /// CreateElement instance as the latest version, with IsCloning set during the load. The
        /// finally block closes whatever the success path left open and clears IsCloning even when
        /// loading fails. A null CreateElement result throws. Cloned then runs with IsCloning
        /// already false.
        /// </summary>
        public object Clone()
        {
            MemoryStream ms = null;
            BinaryWriter bw = null;
            BinaryReader br = null;
            aaGraphicElement destElement = null;

            try
            {
                ms = new MemoryStream();
                bw = new BinaryWriter(ms);
                Save(bw);

                destElement = CreateElement();

                if (destElement != null)
                {
                    destElement.IsCloning = true;
                    // The stream is rewound so the reader starts at the first byte Save wrote.
                    ms.Position = 0;
                    br = new BinaryReader(ms);
                    destElement.Load(br, aaGraphicVersion.LatestVersion);
                    bw.Close();
                    bw = null;
                    br.Close();
                    br = null;
                    ms.Close();
                    ms = null;
                }
            }
            finally
            {
                if (bw != null)
                {
                    bw.Close();
                }
                if (br != null)
                {
                    br.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (destElement != null)
                {
                    destElement.IsCloning = false;
                }
            }

            if (destElement == null)
            {
                throw new System.Exception("aaGraphicElement.Clone::Base type does not override CreateElement.");
            }

            if (destElement != null)
            {
                Cloned(destElement);
                destElement.IsCloning = false;
            }
            return destElement;
        }

        /// <summary>
        /// Connects the parent container, owning container and shared ambient data, and returns
        /// true in this class. m_container decides the design/runtime branch in most methods of
        /// this file.
        /// </summary>
        public virtual bool Initialize(aaGraphicContainer p_parentContainer,
            aaGraphicContainer p_owningContainer,
            aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
        {
            m_container = p_parentContainer;
            m_owningContainer = p_owningContainer;
            m_sharedAmbientData = p_sharedAmbientData;
            return true;
        }

        /// <summary>
        /// Clears those links. Afterwards the container checks in this file see no container, and
        /// the runtime-style branches are taken.
        /// </summary>
        public virtual void Uninitialize()
        {
            m_container = null;
            m_owningContainer = null;
            m_sharedAmbientData = null;
        }

        /// <summary>
        /// With a container, suspension is counted on the container. Without one, a local counter
        /// is incremented and the flag is set, so each suspend needs a matching resume.
        /// </summary>
        public void SuspendPropertyChangeEvents()
        {
            if (m_container != null)
            {
                m_container.SuspendPropertyChangeEvents();
            }
            else
            {
                m_suspendPropertyChangeEventCount++;
                if (m_suspendPropertyChangeEventCount > 0)
                {
                    m_suspendPropertyChangeEvents = true;
                }
            }
        }

        /// <summary>
        /// The local counter never drops below zero, and the flag clears only when the counter
        /// reaches zero. After two suspends and one resume, events stay suspended.
        /// </summary>
        public void ResumePropertyChangeEvents()
        {
            if (m_container != null)
            {
                m_container.ResumePropertyChangeEvents();
            }
            else
            {
                if (m_suspendPropertyChangeEventCount > 0)
                {
                    m_suspendPropertyChangeEventCount--;
                }
                if (m_suspendPropertyChangeEventCount == 0)
                {
                    m_suspendPropertyChangeEvents = false;
                }
            }
        }

        /// <summary>
        /// Adds an animation to this elements Animations collection.
        /// </summary>
        /// <param name="animationType">The ElleLix.aaGraphicLibrary.aaAnimationType animation to add</param>
        /// <param name="initializeDefaultValues">A flag should be set to True to initialize the new
        /// animation with default values for the type of animation being created.  This will bind the
        /// new animation to this animation's ToggleTag property if it exists.</param>
        /// <returns>The newly created animation object.</returns>
        /// <example>
        /// The following example adds an animation to the graphic called TestRectangle.
        /// The following code example is written in JScript. To view code examples written in other 
        /// scripting languages, use the User Code Samples buttons. 
        /// If you have a rectangle named Rectangle1 on a graphic called ExampleGraphic run this 
        /// script to add an on/off animation to the rectangle.
        ///     <code>test_Background = ExampleGraphic.GetObjectByName("Rectangle1");
        ///     test_Background.AddAnimation(ElleLix.GraphicLibrary.aaAnimationType.OnOff, true);</code>
        /// </example>
        public aaAnimation AddAnimation(aaAnimationType animationType, bool initializeDefaultValues)
        {
            return Animations.Add(animationType, initializeDefaultValues);
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// The given function renders the error text needed while rendering an element with 
        /// an inavlid tag  
        /// </summary>
        /// <param name="g"></param>
        /// <param name="p_errorText"></param>
        /// <param name="p_font">Font to be used to draw info with</param>
        /// <param name="p_brush">Brush to draw the info with</param>
        /// -------------------------------------------------------------------------
        protected void DrawErrorText(Graphics g, string p_errorText, Font p_font, Brush p_brush)
        {
            // Renders the error text upright relative to the element. Turning the corners by
            // -m_angle about the midpoint of corners 0 and 2 gives an unrotated box. The inverse
            // of that rotation is then prepended to the Graphics transform, so text laid out in
            // that box turns with the element. The previous transform is saved and restored after
            // drawing.
            Matrix matrix2 = null;
            aaRectangleStruct tempBounds = m_baseRect;
            using (aaMatrix matrix = new aaMatrix())
            {
                matrix.RotateAt(-m_angle,
                    (PointF)aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]), MatrixOrder.Prepend);

                aaPointF[] corners = new aaPointF[m_boundingPoints.Length];
                m_boundingPoints.CopyTo(corners, 0);
                matrix.TransformPoints(corners);

                tempBounds = aaMath.GetBounds(corners);
                matrix.Invert();
                matrix2 = g.Transform;
                g.MultiplyTransform(matrix.m_matrix, MatrixOrder.Prepend);
            }
            using (System.Drawing.StringFormat format = new System.Drawing.StringFormat())
            {
                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Center;

                g.DrawString(p_errorText, p_font, p_brush, (RectangleF)tempBounds, format);
            }

            if (matrix2 != null)
            {
                g.Transform = matrix2;
            }
        }

        /// -------------------------------------------------------------------------
        /// <summary>
        /// Sets the quality status update state on all objects. This only sets it 
        /// one way, with the intention that it is reset somewhere else. 
        /// </summary>
        /// -------------------------------------------------------------------------
        internal virtual void SetQualityStatusUpdatedState()
        {
            // Only ever sets the flag to true; clearing it is left to other code.
            m_qualityStatusInfoUpdated = true;
        }

        /// <summary>
        /// Draws nothing in this class.
        /// </summary>
        internal virtual void Draw(Graphics g, Pen pen, Brush fillBrush, Brush textBrush,
            Font font, aaDrawOptions drawoptions)
        {

        }

        internal virtual void DrawPrimitive(Graphics g, Pen pen, Brush fillBrush,
            Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
        }

    }
}
