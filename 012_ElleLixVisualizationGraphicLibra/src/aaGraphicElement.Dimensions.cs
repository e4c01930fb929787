/*
 * Keeps an element's geometry consistent across two frames: a local base rectangle and angle held
 * inside an owning embedded container, and a base rectangle in the frame reached after the owner's
 * m_lst and m_rft matrices. Setters validate input and update one frame. They then derive the
 * other frame through RecalculateBaseRect or RecalculateBaseRect_Local, recalculate bounds, reset
 * brushes and notify the owning container, which may relayout docked and anchored children or
 * recompute a path. Point conversions compose the owner's matrices, and optionally the element's
 * own m_rftLocal, in opposite orders for each direction. Separately it builds dotted hierarchical
 * IDs through nested symbols and suspends or resumes anchor layout for batches of elements.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Resources;

using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.Common;

using ElleLix.Visualization.GraphicLibraryPublic;

using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor, IScriptable2, IArrangedElement 
    {
        /// <summary>
        /// Builds a dot-separated ID path from the containers lying between this element and
        /// p_container, ending with this element's own ID. An element with no owning container gets
        /// an empty string.
        /// </summary>
        internal virtual string GetHierarchicalElementIDForSymbol(aaGraphicContainer p_container, bool p_generateUsingNewElementID)
        {
            string hierarchicalID = string.Empty;

            if (this.m_owningContainer == null)
            {
                return hierarchicalID;
            }

            aaGraphicContainer current = this.m_owningContainer;
            // Containers are pushed from the nearest owner outward, so popping later yields the
            // outermost first and the ID reads from outside in.
            Stack containerStack = new Stack();
            while (current != null && current != p_container)
            {
                containerStack.Push(current);
                current = current.OwningContainer;
                // The walk stops before pushing a container that has no owner of its own. A root
                // container therefore never contributes an ID, even when p_container is never
                // reached.
                if (current != null && current.OwningContainer == null)
                {
                    break;
                }
            }
            // IDs are appended only after the first embedded symbol has been popped. That first
            // symbol is itself skipped, groups are always skipped, and other containers before it
            // are dropped. Example: popping Symbol(5), Group, Symbol(7) for an element with ID 9
            // gives "7.9".
            bool switchPending = false;
            while (containerStack.Count > 0)
            {
                // Stack holds objects, so the as-cast is needed. Any entry that is not a container
                // becomes null and is passed over.
                current = containerStack.Pop() as aaGraphicContainer;
                if (current == null)
                {
                    continue;
                }
                if ((switchPending == false) && (current is aaEmbeddedSymbol))
                {
                    switchPending = true;
                    continue;
                }
                else if (current is aaGroup)
                {
                    continue;
                }
                if (switchPending == false)
                {
                    continue;
                }
                // Each contributing container uses one of three IDs. With
                // p_generateUsingNewElementID and a positive new fixup ID, the new ID is used.
                // Otherwise a positive old fixup ID that differs from ElementID is used. Otherwise
                // ElementID itself is used. Example: new 0, old 12, ElementID 4 gives "12".
                if (p_generateUsingNewElementID && current.m_duplicateIDFixup_NEW_ElementID > 0)
                {
                    if (hierarchicalID == string.Empty)
                    {
                        hierarchicalID = current.m_duplicateIDFixup_NEW_ElementID.ToString();
                    }
                    else
                    {
                        hierarchicalID = hierarchicalID + "." + current.m_duplicateIDFixup_NEW_ElementID.ToString();
                    }
                }
                else if (current.m_duplicateIDFixup_OLD_ElementID > 0 && current.m_duplicateIDFixup_OLD_ElementID != current.ElementID)
                {
                    if (hierarchicalID == string.Empty)
                    {
                        hierarchicalID = current.m_duplicateIDFixup_OLD_ElementID.ToString();
                    }
                    else
                    {
                        hierarchicalID = hierarchicalID + "." + current.m_duplicateIDFixup_OLD_ElementID.ToString();
                    }
                }
                else if (hierarchicalID == string.Empty)
                {
                    hierarchicalID = current.ElementID.ToString();
                }
                else
                {
                    hierarchicalID = hierarchicalID + "." + current.ElementID.ToString();
                }
            }

            // The same three-way choice is made for this element, compared against m_elementId.
            // Because this part always appends, the result is non-empty whenever an owner exists.
            if (p_generateUsingNewElementID && this.m_duplicateIDFixup_NEW_ElementID > 0)
            {
                if (hierarchicalID == string.Empty)
                {
                    hierarchicalID += this.m_duplicateIDFixup_NEW_ElementID.ToString();
                }
                else
                {
                    hierarchicalID = hierarchicalID + "." + this.m_duplicateIDFixup_NEW_ElementID.ToString();
                }
            }
            else if (this.m_duplicateIDFixup_OLD_ElementID > 0 && this.m_duplicateIDFixup_OLD_ElementID != this.m_elementId)
            {
                if (hierarchicalID == string.Empty)
                {
                    hierarchicalID += this.m_duplicateIDFixup_OLD_ElementID.ToString();
                }
                else
                {
                    hierarchicalID = hierarchicalID + "." + this.m_duplicateIDFixup_OLD_ElementID.ToString();
                }
            }
            else if (hierarchicalID == string.Empty)
            {
                hierarchicalID += this.m_elementId.ToString();
            }
            else
            {
                hierarchicalID = hierarchicalID + "." + this.m_elementId.ToString();
            }

            return hierarchicalID;
        }
        /// <summary>
        /// Drops the cached gradient snapshot and turns the optimization flag off. When walking up,
        /// each owner is called with recursiveWalkDown false, so the recursion climbs the owner
        /// chain only and never descends into siblings.
        /// </summary>
        internal virtual void DisableRenderingOptimization(bool recursiveWalkUp, bool recursiveWalkDown)
        {
            if (m_bmpGradientSnapShot != null)
            {
                m_bmpGradientSnapShot.Dispose();
                m_bmpGradientSnapShot = null;
            }

            m_useRenderingOptimization = false;
            if (recursiveWalkUp == true && m_owningContainer != null)
            {
                m_owningContainer.DisableRenderingOptimization(recursiveWalkUp, false);
            }
        }

        /// <summary>
        /// Clears only the nearest cached snapshot. If this element holds one, it is disposed and
        /// the walk stops. Otherwise the request passes to the owner, repeating until a snapshot or
        /// the root is reached.
        /// </summary>
        internal virtual void ClearRenderingOptimizationBitmap()
        {
            if (m_bmpGradientSnapShot != null)
            {
                m_bmpGradientSnapShot.Dispose();
                m_bmpGradientSnapShot = null;
            }
            else if (m_owningContainer != null)
            {
                m_owningContainer.ClearRenderingOptimizationBitmap();
            }
        }

        /// <summary>
        /// These four overloads map points in place through the runtime matrix m_rft, or through
        /// its inverse. When m_rft is null, the points are left unchanged rather than treated as an
        /// error.
        /// </summary>
        public void TransformPoints(aaPointF[] pts)
        {
            if (m_rft != null)
            {
                m_rft.TransformPoints(pts);
            }
        }

        public void TransformPoints(System.Drawing.PointF[] pts)
        {
            if (m_rft != null)
            {
                m_rft.TransformPoints(pts);
            }
        }

        public void InverseTransformPoints(aaPointF[] pts)
        {
            if (m_rft != null)
            {
                m_rft.InvertTransformPoints(pts);
            }
        }

        public void InverseTransformPoints(System.Drawing.PointF[] pts)
        {
            if (m_rft != null)
            {
                m_rft.InvertTransformPoints(pts);
            }
        }

        /// <summary>
        /// Only an embedded-container owner changes the point. It undoes the owner's m_rft first,
        /// then m_lst, which is the reverse of LocalToAbsolute (m_lst, then m_rft), so the two
        /// round-trip when both matrices are invertible. The element's own matrices take no part.
        /// </summary>
        internal virtual PointF AbsoluteToLocal(PointF point)
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner == null)
            {
                return point;
            }

            if (owner.m_rft != null)
            {
                owner.m_rft.InvertTransformPoint(ref point);
            }
            if (owner.m_lst != null)
            {
                owner.m_lst.InvertTransformPoint(ref point);
            }
            return point;
        }

        internal virtual PointF LocalToAbsolute(PointF point)
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner == null)
            {
                return point;
            }

            if (owner.m_lst != null)
            {
                owner.m_lst.TransformPoint(ref point);
            }
            if (owner.m_rft != null)
            {
                owner.m_rft.TransformPoint(ref point);
            }
            return point;
        }

        /// <summary>
        /// Does the same owner undo, then maps the point through the inverse of the element's
        /// original matrix built from m_rftOriginalElements. That inverse is cached lazily in
        /// m_rftOriginalInverse, so code that changes the original elements must null the cache or
        /// stale results follow.
        /// </summary>
        internal virtual PointF AbsoluteToLocal_BaseOriginal(PointF point)
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner != null)
            {
                if (owner.m_rft != null)
                {
                    owner.m_rft.InvertTransformPoint(ref point);
                }
                if (owner.m_lst != null)
                {
                    owner.m_lst.InvertTransformPoint(ref point);
                }
            }
            if (m_rftOriginalElements != null)
            {
                if (m_rftOriginalInverse == null)
                {
                    m_rftOriginalInverse = new aaMatrix(m_rftOriginalElements);
                    m_rftOriginalInverse.Invert();
                }
                m_rftOriginalInverse.TransformPoint(ref point);
            }
            return point;
        }

        /// <summary>
        /// Undoes the owner's m_rft and m_lst, then the element's own m_rftLocal. This mirrors
        /// LocalToAbsolute_Base, which applies m_rftLocal first, then the owner's m_lst, then the
        /// owner's m_rft.
        /// </summary>
        internal virtual PointF AbsoluteToLocal_Base(PointF point)
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner != null)
            {
                if (owner.m_rft != null)
                {
                    owner.m_rft.InvertTransformPoint(ref point);
                }
                if (owner.m_lst != null)
                {
                    owner.m_lst.InvertTransformPoint(ref point);
                }
            }
            if (m_rftLocal != null)
            {
                m_rftLocal.InvertTransformPoint(ref point);
            }
            return point;
        }

        internal virtual PointF LocalToAbsolute_Base(PointF point)
        {
            if (m_rftLocal != null)
            {
                m_rftLocal.TransformPoint(ref point);
            }

            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner != null)
            {
                if (owner.m_lst != null)
                {
                    owner.m_lst.TransformPoint(ref point);
                }
                if (owner.m_rft != null)
                {
                    owner.m_rft.TransformPoint(ref point);
                }
            }
            return point;
        }

        /// <summary>
        /// Non-finite components are rejected silently, and an identical rectangle is a no-op, so
        /// repeated sets cause no recalculation or notifications.
        /// </summary>
        internal virtual void SetBaseRect_Local(aaRectangleStruct rect, aaSizeDirectionType anchor)
        {
            if (float.IsNaN(rect.X) == true || float.IsInfinity(rect.X) == true
                || float.IsNaN(rect.Y) == true || float.IsInfinity(rect.Y) == true
                || float.IsNaN(rect.Width) == true || float.IsInfinity(rect.Width) == true
                || float.IsNaN(rect.Height) == true || float.IsInfinity(rect.Height) == true)
            {
                return;
            }
            if (m_baseRectLocal.X == rect.X && m_baseRectLocal.Y == rect.Y 
                && m_baseRectLocal.Width == rect.Width && m_baseRectLocal.Height == rect.Height)
            {
                return;
            }

            // Clearing m_baseRectLocalPts makes RecalculateBaseRect rebuild from the new
            // rectangle's corners rather than refit an older point shape. The origin must be
            // recomputed before bounds because bounds depend on the transformed base rectangle.
            m_baseRectLocal = rect;
            m_baseRectLocalPts = null;
            RecalculateBaseRect();
            RecalculateAbsoluteOrigin_Local();
            BoundsChanged();
            RecalculateBounds(false, true);
            ResetBrushes();
            // Embedded containers skip owner notification here, whereas SetDimension_Internal
            // notifies for every element type.
            if (!(this is aaEmbeddedContainerElement))
            {
                NotifyDimensionChangeToOwningContainer();
            }
        }

        /// <summary>
        /// Uses the same non-finite guard and no-op on an equal angle. Unlike SetBaseRect_Local, it
        /// notifies the owner for containers too, and it resets brushes after notification rather
        /// than before.
        /// </summary>
        internal virtual void SetAngle_Local(float angle)
        {
            if (float.IsNaN(angle) == true || float.IsInfinity(angle) == true)
            {
                return;
            }
            if (angle == m_angleLocal)
            {
                return;
            }
            ApplyAngle_Local(angle);
            BoundsChanged();
            RecalculateBounds(false, true);
            RecalculateAngle();
            NotifyDimensionChangeToOwningContainer();
            ResetBrushes();
        }

        /// <summary>
        /// Rebuilds m_rftLocal from the original matrix, rotated by the difference from the
        /// original angle, so angles replace each other instead of accumulating. Example: with
        /// original angle 0, setting 30 after 20 rotates by 30 in total, not 50. It then shifts the
        /// base rectangle so the pivot point stays put.
        /// </summary>
        protected void ApplyAngle_Local(float angle)
        {
            m_angleLocal = angle;

            // Maps the current absolute origin back through the old matrix, which gives its
            // position in unrotated base coordinates before the change.
            aaPointF oldOrigin = new aaPointF(m_absoluteOriginLocal);
            if (m_rftLocal != null)
            {
                m_rftLocal.InvertTransformPoint(ref oldOrigin);
                m_rftLocal.Dispose();
            }
            
            m_rftLocal = new aaMatrix(m_rftOriginalElements);
            m_rftLocal.RotateAt(angle - m_angleLocalOriginal, m_absoluteOriginLocal, MatrixOrder.Append);
            RecalculateRuntimeTransformations();

            // The same absolute origin is mapped through the new inverse, and the difference moves
            // the base rectangle. Example: old (10,10) and new (12,9) move X by +2 and Y by -1.
            aaPointF newOrigin = new aaPointF(m_absoluteOriginLocal);
            if (m_rftLocal != null)
            {
                m_rftLocal.InvertTransformPoint(ref newOrigin);
            }
            m_baseRectLocal.X += (newOrigin.X - oldOrigin.X);
            m_baseRectLocal.Y += (newOrigin.Y - oldOrigin.Y);
            m_baseRectLocalPts = null;
            RecalculateBaseRect();
        }

        /// <summary>
        /// Composes m_rft as m_rftLocal followed by the owner's runtime matrix, since Append makes
        /// the local step apply first. The existing matrix is reset and reused. With neither local
        /// nor owner matrix, m_rft ends as identity, not null, so later non-null checks still pass.
        /// </summary>
        protected void RecalculateRuntimeTransformations()
        {
            if (m_rft != null)
            {
                m_rft.Reset();
            }
            else
            {
                m_rft = new aaMatrix();
            }
            if (m_rftLocal != null)
            {
                m_rft.Multiply(m_rftLocal, MatrixOrder.Append);
            }
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner != null)
            {
                aaMatrix rft = owner.GetRFT();
                if (rft != null)
                {
                    m_rft.Multiply(rft, MatrixOrder.Append);
                }
            }
        }

        /// <summary>
        /// The origin is the rectangle's centre plus m_originOffsetRatio times half the size. Sizes
        /// below 1 are clamped to 1 for the offset only, so a zero-size element still shifts.
        /// Example: rect (0,0,20,10) with ratio (1,-1) gives centre (10,5) plus (10,-5), which is
        /// (20,0).
        /// </summary>
        internal PointF GetBaseAbsoluteOrigin_Local()
        {
            float width = m_baseRectLocal.Width < 1.0f ? 1.0f : m_baseRectLocal.Width;
            float height = m_baseRectLocal.Height < 1.0f ? 1.0f : m_baseRectLocal.Height;
            PointF origin = new PointF(m_baseRectLocal.X + (m_baseRectLocal.Width * 0.5f),
                m_baseRectLocal.Y + (m_baseRectLocal.Height * 0.5f));
            origin.X += (m_originOffsetRatio.X * width * 0.5f);
            origin.Y += (m_originOffsetRatio.Y * height * 0.5f);
            return origin;
        }

        /// <summary>
        /// Same computation on a caller-supplied rectangle. The ref parameter is read but never
        /// written.
        /// </summary>
        internal PointF GetBaseAbsoluteOrigin_Local(ref aaRectangleStruct baseRectLocal)
        {
            float width = baseRectLocal.Width < 1.0f ? 1.0f : baseRectLocal.Width;
            float height = baseRectLocal.Height < 1.0f ? 1.0f : baseRectLocal.Height;
            PointF origin = new PointF(baseRectLocal.X + (baseRectLocal.Width * 0.5f),
                baseRectLocal.Y + (baseRectLocal.Height * 0.5f));
            origin.X += (m_originOffsetRatio.X * width * 0.5f);
            origin.Y += (m_originOffsetRatio.Y * height * 0.5f);
            return origin;
        }

        /// <summary>
        /// The absolute local origin is the base origin carried through m_rftLocal. Without a local
        /// matrix, the two coincide.
        /// </summary>
        internal void RecalculateAbsoluteOrigin_Local()
        {
            if (m_rftLocal != null)
            {
                aaPointF origin = new aaPointF(GetBaseAbsoluteOrigin_Local());
                m_rftLocal.TransformPoint(ref origin);
                m_absoluteOriginLocal = (PointF)origin;
            }
            else
            {
                m_absoluteOriginLocal = GetBaseAbsoluteOrigin_Local();
            }
        }

        /// <summary>
        /// Derives the angle from how m_rftLocal maps a 5-unit downward segment at the rectangle's
        /// top-left. Atan2 in degrees minus 90 makes an untransformed segment read 0: atan2(5,0) is
        /// 90, and 90 - 90 = 0. NormalizeAngle then wraps the result.
        /// </summary>
        protected void RecalculateAngle_Local()
        {
            aaPointF[] points = new aaPointF[2] {m_baseRectLocal.Location_aaPointF, new aaPointF(m_baseRectLocal.X, m_baseRectLocal.Y + 5)};
            if (m_rftLocal != null)
            {
                m_rftLocal.TransformPoints(points);
            }
            m_angleLocal = ElleLix.Visualization.GraphicLibrary.Common.aaMath.NormalizeAngle(
                (float)((Math.Atan2(points[1].Y - points[0].Y, points[1].X - points[0].X) * 180) / Math.PI) - 90);
        }

		/// <summary>
		/// Does nothing without a parent layout matrix. The corner points move into the runtime
		/// frame through m_rft, leave the parent's runtime frame, take parentLST, re-enter the
		/// parent RFT, then return through the inverse of m_rft. This way the layout acts on the
		/// unrotated parent frame. The bounding box becomes m_baseRect.
		/// </summary>
		protected void RecalculateBaseRectDesignTime(aaMatrix parentLST, aaMatrix parentRFT)
		{
			if (parentLST == null)
			{
				return;
			}

            if (m_baseRectLocalPts != null)
            {
                // The clone keeps the cached local shape untouched while these transforms rewrite
                // m_baseRectPts.
                m_baseRectPts = m_baseRectLocalPts.Clone() as aaPointF[];
            }
            else
            {
                if (m_baseRectPts == null)
                {
                    m_baseRectPts = new aaPointF[4];
                }
                m_baseRectLocal.GetCornerPoints(m_baseRectPts);
            }
			if (m_rft != null)
			{
				m_rft.TransformPoints(m_baseRectPts);
			}
			if (parentRFT != null)
			{
				parentRFT.InvertTransformPoints(m_baseRectPts);			
			}
			parentLST.TransformPoints(m_baseRectPts);
			if (parentRFT != null)
			{
				parentRFT.TransformPoints(m_baseRectPts);
			}
			if (m_rft != null)
			{
				m_rft.InvertTransformPoints(m_baseRectPts);
			}
			m_baseRect = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_baseRectPts);	
		}

        /// <summary>
        /// Without an embedded owner that has a layout matrix, the local and base frames coincide.
        /// The rectangle is copied, and the point cache is dropped so stale corners are not reused.
        /// </summary>
        internal void RecalculateBaseRect()
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner == null || owner.m_lst == null)
            {
                m_baseRect = m_baseRectLocal;
                m_baseRectPts = null;
                return;
            }

            aaPointF[] basePts = null;
            // A cached, non-degenerate local point shape is cloned. If its bounds no longer match
            // m_baseRectLocal, it is refitted with the static aaMatrix.TransformPoints from those
            // bounds onto the current local rectangle, which preserves non-rectangular outlines
            // through resizing.
            if (m_baseRectLocalPts != null)
            {
                aaRectangleStruct baseBounds = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_baseRectLocalPts);
                // Shapes whose bounds are 1e-9 or thinner on either axis, such as a horizontal
                // line's points, fall back to the four corners of the local rectangle.
                if (baseBounds.Width > 0.000000001 && baseBounds.Height > 0.000000001)
                {
                    basePts = m_baseRectLocalPts.Clone() as aaPointF[];
                    if (baseBounds.X != m_baseRectLocal.X || baseBounds.Y != m_baseRectLocal.Y
                        || baseBounds.Width != m_baseRectLocal.Width || baseBounds.Height != m_baseRectLocal.Height)
                    {
                        ElleLix.Visualization.GraphicLibrary.aaMatrix.TransformPoints(ref baseBounds, ref m_baseRectLocal, basePts);
                    }
                }
            }
            if (basePts == null)
            {
                if (m_baseRectPts == null)
                {
                    m_baseRectPts = new aaPointF[4];
                }
                m_baseRectLocal.GetCornerPoints(m_baseRectPts);
            }
            else
            {
                m_baseRectPts = basePts;
            }
            
            // The chain runs in this order: the element's local rotation, then removal of an
            // owning group's original matrix, then the owner's m_lst, then the owner's m_rft, and
            // finally the inverse of this element's m_rft. The result is expressed in this
            // element's unrotated frame before its bounds are taken.
            if (m_rftLocal != null)
            {
                m_rftLocal.TransformPoints(m_baseRectPts);
            }

            aaGroup owningGroup = owner as aaGroup;
            // Only group owners that carry an original matrix add this step. Its inverse is built
            // once and cached on the group.
            if (owningGroup != null && owningGroup.m_rftOriginalElements != null)
            {
                if (owningGroup.m_rftOriginalInverse == null)
                {
                    owningGroup.m_rftOriginalInverse = new aaMatrix(owningGroup.m_rftOriginalElements);
                    owningGroup.m_rftOriginalInverse.Invert();
                }

                owningGroup.m_rftOriginalInverse.TransformPoints(m_baseRectPts);
            }
            
            owner.m_lst.TransformPoints(m_baseRectPts);
        
            if (owner.m_rft != null)
            {
                owner.m_rft.TransformPoints(m_baseRectPts);
            }
            if (m_rft != null)
            {
                m_rft.InvertTransformPoints(m_baseRectPts);
            }
            m_baseRect = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_baseRectPts);
        }

        /// <summary>
        /// Inverse of RecalculateBaseRect: starts from m_baseRect or m_baseRectPts and removes the
        /// owner's layout matrix to obtain m_baseRectLocal. The layout inverse is sandwiched
        /// between the owner's runtime matrix, and this element's m_rft wraps the whole chain.
        /// Unlike RecalculateBaseRect, no group original matrix or m_rftLocal step appears here.
        /// </summary>
        internal void RecalculateBaseRect_Local()
        {
            aaEmbeddedContainerElement owner = m_owningContainer as aaEmbeddedContainerElement;
            if (owner == null || owner.m_lst == null)
            {
                m_baseRectLocal = m_baseRect;
                m_baseRectLocalPts = null;
                return;
            }

            aaPointF[] basePts = null;
            if (m_baseRectPts != null)
            {
                // The same refit-or-corners choice as RecalculateBaseRect, applied to the base
                // point cache against m_baseRect.
                aaRectangleStruct baseBounds = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_baseRectPts);
                if (baseBounds.Width > 0.000000001 && baseBounds.Height > 0.000000001)
                {
                    basePts = m_baseRectPts.Clone() as aaPointF[];
                    if (baseBounds.X != m_baseRect.X || baseBounds.Y != m_baseRect.Y
                        || baseBounds.Width != m_baseRect.Width || baseBounds.Height != m_baseRect.Height)
                    {
                        ElleLix.Visualization.GraphicLibrary.aaMatrix.TransformPoints(ref baseBounds, ref m_baseRect, basePts);
                    }
                }
            }
            if (basePts == null)
            {
                if (m_baseRectLocalPts == null)
                {
                    m_baseRectLocalPts = new aaPointF[4];
                }
                m_baseRect.GetCornerPoints(m_baseRectLocalPts);
            }
            else
            {
                m_baseRectLocalPts = basePts;
            }

            if (m_rft != null)
            {
                m_rft.TransformPoints(m_baseRectLocalPts);
            }
            if (owner.m_rft != null)
            {
                owner.m_rft.InvertTransformPoints(m_baseRectLocalPts);
            }
            
            owner.m_lst.InvertTransformPoints(m_baseRectLocalPts);
            
            if (owner.m_rft != null)
            {
                owner.m_rft.TransformPoints(m_baseRectLocalPts);
            }
            if (m_rft != null)
            {
                m_rft.InvertTransformPoints(m_baseRectLocalPts);
            }

            m_baseRectLocal = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_baseRectLocalPts);
        }

        /// <summary>
        /// Returns, without changing state, the base rectangle location that would place the origin
        /// at the given absolute point. Example: a current origin (10,5) with rect at (0,0), and a
        /// new origin unmapping to (15,5), gives (5,0).
        /// </summary>
        internal PointF GetBaseRectLocalLocationForOrigin_Local(float newOriginX, float newOriginY)
        {
            aaPointF newOrigin = new aaPointF(newOriginX, newOriginY);
            if (m_rftLocal != null)
            {
                m_rftLocal.InvertTransformPoint(ref newOrigin);
            }

            PointF oldOrigin = GetBaseAbsoluteOrigin_Local();
            PointF newLocation = new PointF(m_baseRectLocal.X + (newOrigin.X - oldOrigin.X),
                m_baseRectLocal.Y + (newOrigin.Y - oldOrigin.Y));
            return newLocation;
        }


        /// <summary>
        /// Records the current base size and its height-to-width ratio, using 0 when the width is
        /// not positive. Example: 50 wide by 100 high gives 2.
        /// </summary>
        public void SetHeightWidthRatio()
        {
            m_originalHeight = m_baseRect.Height;
            m_originalWidth = m_baseRect.Width;
            if (m_originalWidth > 0)
            {
                m_heightWidthRatio = m_originalHeight / m_originalWidth;
            }
            else
            {
                m_heightWidthRatio = 0;
            }

        }

        /// <summary>
        /// Invalidates the old area first, then marks bounds changed and recomputes them without
        /// the public RecalculateBounds flags.
        /// </summary>
        protected virtual void RecalculateBoundsOnSizeChange()
        {
            Invalidate();
			BoundsChanged();
            RecalculateBounds_Internal(false);
        }

        /// <summary>
        /// Here left and top are bounding-rectangle coordinates, not base ones. Non-finite input is
        /// ignored. Follow-up work runs only when ChangeElementDimension reports a change: the
        /// local rectangle is derived from the new base rectangle before bounds, brushes and owner
        /// notification.
        /// </summary>
        internal virtual void SetDimension_Internal(float left, float top, float width, float height)
        {
            if (float.IsNaN(left) == true || float.IsInfinity(left) == true
                || float.IsNaN(top) == true || float.IsInfinity(top) == true
                || float.IsNaN(width) == true || float.IsInfinity(width) == true
                || float.IsNaN(height) == true || float.IsInfinity(height) == true)
            {
                return;
            }

            if (ChangeElementDimension(left, top, width, height))
            {
                RecalculateBaseRect_Local();
				BoundsChanged();
				RecalculateBounds(false, true);
                ResetBrushes();
                NotifyDimensionChangeToOwningContainer();
            }

        }
        /// <summary>
        /// Sets both suppression flags on every element in the array and in the list. Callers pair
        /// this with ResumeAllElementAnchorLayout after batch edits.
        /// </summary>
        internal void SupressAllElementAnchorLayout(aaGraphicElement[] elementArray, ArrayList elementList)
        {
            if (elementArray != null)
            {
                foreach (aaGraphicElement anElement in elementArray)
                {
                    anElement.m_supressAnchorDistanceUpdate = true;
                    anElement.m_supressAnchorLayout = true;
                }
            }
            if (elementList != null)
            {
                foreach (aaGraphicElement anElement in elementList)
                {
                    anElement.m_supressAnchorDistanceUpdate = true;
                    anElement.m_supressAnchorLayout = true;
                }
            }
        }

        /// <summary>
        /// Clears both flags on each element before optionally recomputing its anchor distances
        /// from its current Anchor, so the distances reflect the edited positions.
        /// </summary>
        internal void ResumeAllElementAnchorLayout(aaGraphicElement[] elementArray, ArrayList elementList, bool updateAnchorDistanceOnResume)
        {
            if (elementArray != null)
            {
                foreach (aaGraphicElement anElement in elementArray)
                {
                    anElement.m_supressAnchorDistanceUpdate = false;
                    anElement.m_supressAnchorLayout = false;
                    if (updateAnchorDistanceOnResume)
                    {
                        anElement.UpdateAnchorDistances(anElement.Anchor);
                    }
                }
            }
            if (elementList != null)
            {
                foreach (aaGraphicElement anElement in elementList)
                {
                    anElement.m_supressAnchorDistanceUpdate = false;
                    anElement.m_supressAnchorLayout = false;
                    if (updateAnchorDistanceOnResume)
                    {
                        anElement.UpdateAnchorDistances(anElement.Anchor);
                    }
                }
            }
        }

        /// <summary>
        /// For elements that are docked (DockStyle other than None), saves the current base
        /// rectangle as the pre-docking rectangle. Null entries are skipped.
        /// </summary>
        internal void UpdatePreDockingRectangle(aaGraphicElement[] elementArray, ArrayList elementList)
        {
            if (elementArray != null)
            {
                foreach (aaGraphicElement anElement in elementArray)
                {
                    if (anElement != null && anElement.m_dock != System.Windows.Forms.DockStyle.None)
                    {
                        anElement.m_preDockingBaseRect = anElement.m_baseRect;
                    }
                }
            }
            if (elementList != null)
            {
                foreach (aaGraphicElement anElement in elementList)
                {
                    if (anElement != null && anElement.m_dock != System.Windows.Forms.DockStyle.None)
                    {
                        anElement.m_preDockingBaseRect = anElement.m_baseRect;
                    }
                }
            }
        }

        /// <summary>
        /// Size is written straight into m_baseRect. Position is a move of the bounding-rectangle
        /// location, converted into a base-rectangle delta. Returns true if either size or position
        /// changed.
        /// </summary>
        protected bool ChangeElementDimension(float left, float top, float width, float height)
        {
            bool boundsChaned = false;
            bool sizeChanged = false;

            if (m_baseRect.Width != width || m_baseRect.Height != height)
            {
                // In square mode, growing either side makes both sides take the larger requested
                // value, and otherwise both take the smaller. Example: 100x100 asked for 120x90
                // becomes 120x120, and asked for 80x90 becomes 80x80.
                if (m_square == true)
                {
                    if ((height > m_baseRect.Height) || (width > m_baseRect.Width))
                    {
                        if (height > width)
                        {
                            width = height;
                        }
                        else
                        {
                            height = width;
                        }
                    }
                    else
                    {
                        if (height < width)
                        {
                            width = height;
                        }
                        else
                        {
                            height = width;
                        }
                    }
                }
                m_baseRect.Width = width;
                m_baseRect.Height = height;
                // With a runtime matrix present, bounds are recalculated right away, before the
                // position check below reads m_boundingRect.
                if (m_rft != null)
                {
                    RecalculateBoundsOnSizeChange();
                }
                sizeChanged = true;
            }
            if (m_boundingRect.X != left || m_boundingRect.Y != top)
            {
                if (m_rft != null)
                {
                    // Both the current and requested bounding locations are inverse-transformed,
                    // so their difference is a delta in base coordinates. A screen-space move of a
                    // rotated element thus becomes the matching base-space move.
                    aaPointF[] newLocation = new aaPointF[2];
                    newLocation[0] = m_boundingRect.Location_aaPointF;
                    newLocation[1] = new aaPointF(left, top);
                    m_rft.InvertTransformPoints(newLocation);
                    m_baseRect.X += (newLocation[1].X - newLocation[0].X);
                    m_baseRect.Y += (newLocation[1].Y - newLocation[0].Y);
                }
                else
                {
                    m_baseRect.X += (left - m_boundingRect.X);
                    m_baseRect.Y += (top - m_boundingRect.Y);
                }
                boundsChaned = true;
            }

            if (boundsChaned)
            {
                return true;
            }

            return sizeChanged;
        }

        /// <summary>
        /// For an embedded-container owner, a child whose relative bounds were inside the owner's
        /// base rectangle gets them recomputed and rechecked. If it still fits, the owner avoids a
        /// full update: paths recompute their path, and other owners lay out docked then anchored
        /// children. Any other case triggers OnChildElementDimensionChanged. Non-embedded owners
        /// always get that call.
        /// </summary>
        protected void NotifyDimensionChangeToOwningContainer()
        {
            if (m_owningContainer == null)
            {
                return;
            }
            aaEmbeddedContainerElement ownerElement = m_owningContainer as aaEmbeddedContainerElement;
            if (ownerElement != null)
            {
                bool containerNeedUpdate = true;
                // If the old relative bounds already lay outside, recalculation is skipped and the
                // full container update follows.
                if (ownerElement.m_baseRect.IsInside(m_boundsRelativeToOwningContainer))
                {
                    RecalculateRelativeBounds();

                    if (ownerElement.m_baseRect.IsInside(m_boundsRelativeToOwningContainer))
                    {
                        containerNeedUpdate = false;
                    }
                }
                if (containerNeedUpdate)
                {
                    ownerElement.OnChildElementDimensionChanged();
                }
                else if (ownerElement is aaPath)
                {
                    aaPath owningPath = ownerElement as aaPath;
                    owningPath.RecalculatePath();
                }
                else
                {
                    ownerElement.LayoutDockedControls();
                    ownerElement.LayoutAnchoredControls();
                }
                // The owner's snapshot cache is dropped without walking up or down, since its
                // content changed with this child.
                ownerElement.DisableRenderingOptimization(false, false);
            }
            else
            {
                m_owningContainer.OnChildElementDimensionChanged();
            }
        }

        /// <summary>
        /// Coordinates are in the base frame. A dimension the element may not change is forced back
        /// to its current value before the shared update.
        /// </summary>
        public virtual void SetBaseDimension(float left, float top, float width, float height, aaGrabHandle handle)
        {
            if (this.CanChangeHeight == false)
            {
                height = m_baseRect.Height;
            }
            if (this.CanChangeWidth == false)
            {
                width = m_baseRect.Width;
            }
            this.UpdateBaseDimension(left, top, width, height);
        }

        /// <summary>
        /// Like ChangeElementDimension, with the same square rule, except that left and top are the
        /// base rectangle location itself, with no m_rft mapping. Embedded containers again skip
        /// owner notification.
        /// </summary>
        protected void UpdateBaseDimension(float left, float top, float width, float height)
        {
            bool boundsChanged = false;
            bool sizeChanged = false;

            if (m_baseRect.Width != width || m_baseRect.Height != height)
            {
                if (m_square == true)
                {
                    if ((height > m_baseRect.Height) || (width > m_baseRect.Width))
                    {
                        if (height > width)
                        {
                            width = height;
                        }
                        else
                        {
                            height = width;
                        }
                    }
                    else
                    {
                        if (height < width)
                        {
                            width = height;
                        }
                        else
                        {
                            height = width;
                        }
                    }
                }
                m_baseRect.Width = width;
                m_baseRect.Height = height;
                sizeChanged = true;
            }
            if (m_baseRect.X != left || m_baseRect.Y != top)
            {
                m_baseRect.Location = new PointF(left, top);
                boundsChanged = true;
            }

            if (boundsChanged || sizeChanged)
            {
                RecalculateBaseRect_Local();
                BoundsChanged();
                RecalculateBounds(false, true);
                ResetBrushes();
                if (!(this is aaEmbeddedContainerElement))
                {
                    NotifyDimensionChangeToOwningContainer();
                }
            }
        }

        /// <summary>
        /// Locked elements ignore the call. For hosts other than the one exempted by the
        /// HostingAssembly check, a position or size beyond the MIN_ELEMENT_VALUE/MAX_ELEMENT_VALUE
        /// limits returns silently, and width and height are only checked against the maximum.
        /// </summary>
        public virtual void SetDimension(float left, float top, float width, float height, int gridSize)
        {
            if (this.m_locked == true)
            {
                return;
            }
            if (m_container != null && m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (left < MIN_ELEMENT_VALUE || left > MAX_ELEMENT_VALUE || top < MIN_ELEMENT_VALUE || top > MAX_ELEMENT_VALUE
                    || height > MAX_ELEMENT_VALUE || width > MAX_ELEMENT_VALUE)
                {
                    return;
                }
            }
            // In design mode, shrinking a visible size below 1 snaps it to gridSize, so the element
            // does not collapse. Lines are exempt.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !(this is aaLine))
            {
                // Negative sizes throw even in design mode. Snapping applies only when a size at
                // least 1 would drop below 1. Example: width 10 asked for 0.5 with gridSize 8
                // becomes 8, while an element already under 1 keeps the small value.
                if (width < 0)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, aaGraphicLibraryResource.GetString("WidthGreaterThanZero"));
                }
                else if (m_baseRect.Width >= 1f && width < 1f)
                {
                    width = gridSize;
                }
                if (height < 0)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, aaGraphicLibraryResource.GetString("HeightGreaterThanZero"));
                }
                else if (m_baseRect.Height >= 1f && height < 1f)
                {
                    height = gridSize;
                }
            }
            else
            {
                // Outside design mode, or for lines, only negative sizes are rejected, and zero is
                // accepted.
                if (width < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, aaGraphicLibraryResource.GetString("WidthGreaterThanZero"));
                }
                if (height < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, aaGraphicLibraryResource.GetString("HeightGreaterThanZero"));
                }
            }           

            SetDimension_Internal(left, top, width, height);
        }

        /// <summary>
        /// Same checks without grid snapping, so zero or fractional sizes pass through in design
        /// mode. Messages come from shared ambient data rather than resource lookups.
        /// </summary>
        public virtual void SetDimension(float left, float top, float width, float height)
        {
            if (this.m_locked == true)
            {
                return;
            }
            if (m_container != null && m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (left < MIN_ELEMENT_VALUE || left > MAX_ELEMENT_VALUE || top < MIN_ELEMENT_VALUE || top > MAX_ELEMENT_VALUE
                    || height > MAX_ELEMENT_VALUE || width > MAX_ELEMENT_VALUE)
                {
                    return;
                }
            }
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !(this is aaLine))
            {
                if (width < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
                }
                else
                {
                    if (height < 0f)
                    {
                        throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
                    }
                }
            }
            else
            {
                if (width < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
                }
                if (height < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
                }
            }
            SetDimension_Internal(left, top, width, height);
        }

        /// <summary>
        /// Docked elements also ignore moves. The current base size is passed with the new
        /// bounding-space location, so ChangeElementDimension sees only a position change.
        /// </summary>
        public virtual void SetLocation(float left, float top)
        {
            if (m_locked == true || this.m_dock != System.Windows.Forms.DockStyle.None)
            {
                return;
            }
            if (m_container != null && m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (left < MIN_ELEMENT_VALUE || left > MAX_ELEMENT_VALUE || top < MIN_ELEMENT_VALUE || top > MAX_ELEMENT_VALUE)
                {
                    return;
                }
            }
            SetDimension_Internal(left, top, m_baseRect.Width, m_baseRect.Height);
        }

        /// <summary>
        /// Keeps the current bounding-rectangle location and checks the size only against the
        /// maximum, since negative values throw below.
        /// </summary>
        public virtual void SetSize(float width, float height)
        {
            if (this.m_locked == true)
            {
                return;
            }
            if (m_container != null && m_container.HostingAssembly != aaHostingAssembly.InTouch)
            {
                if (height > MAX_ELEMENT_VALUE || width > MAX_ELEMENT_VALUE)
                {
                    return;
                }
            }
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !(this is aaLine))
            {
                if (width < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
                }
                else
                {
                    if (height < 0f)
                    {
                        throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
                    }
                }
            }
            else
            {
                if (width < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, width, m_sharedAmbientData.WidthGreaterThanZeroArgumentMsg);
                }
                if (height < 0f)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, height, m_sharedAmbientData.HeightGreaterThanZeroArgumentMsg);
                }

            }
            SetDimension_Internal(m_boundingRect.X, m_boundingRect.Y, width, height);
        }

        /// <summary>
        /// These overloads only unpack the structs and forward to the float versions, so locking,
        /// range and sign rules are unchanged.
        /// </summary>
        public void SetLocation(PointF location)
        {
            SetLocation(location.X, location.Y);
        }

        public void SetSize(SizeF size)
        {
            SetSize(size.Width, size.Height);
        }


        public void SetDimension(PointF location, SizeF size)
        {
            SetDimension(location.X, location.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Aspect ratio is kept by default, and the axis with the larger relative change drives the
        /// result.
        /// </summary>
        public virtual void SetVisualSize(float width, float height)
        {
            SetVisualSize(width, height, true, false);
        }

        public virtual void SetVisualSize(float width, float height, bool maintainAspect)
        {
            SetVisualSize(width, height, maintainAspect, false);
        }

        /// <summary>
        /// Width and height are the desired visual (bounding) size. For a rotated element, with
        /// m_rft present and m_angle above 0, it converts them into scale ratios, scales the
        /// transformed corners, maps them back and takes their base-frame size. Otherwise the
        /// values become the base size directly. The current bounding location is kept.
        /// </summary>
        internal virtual void SetVisualSize(float width, float height, bool maintainAspect, bool maintainWidth)
        {
            float boundsX = m_boundingRect.X;
            float boundsY = m_boundingRect.Y;
            float finalWidth = m_baseRect.Width;
            float finalHeight = m_baseRect.Height;
            if (m_rft != null && m_angle > 0)
            {
                float scaleWidthRatio = width / this.m_boundingRect.Width;
                float scaleHeightRatio = height / this.m_boundingRect.Height;
                aaEmbeddedSymbol thisEmbeddedSymbol = this as aaEmbeddedSymbol;
                if(thisEmbeddedSymbol != null)
                {
                   
                    // For embedded symbols with this hosting assembly, bounding sides under 0.5
                    // get ratio 1, which leaves that axis unscaled.
                    if (thisEmbeddedSymbol.HostingAssembly == aaHostingAssembly.InTouch)
                    {
                        if (this.m_boundingRect.Width < 0.5)
                        {
                            scaleWidthRatio = 1;
                        }
                        if (this.m_boundingRect.Height < 0.5)
                        {
                            scaleHeightRatio = 1;
                        }
                    }
                }
                // The axis with the larger relative change drives, or width when maintainWidth is
                // set, and the other follows the bounding aspect. Example: bounding 100x50 asked
                // for 150x55 has width change 0.5 against 0.1, so height becomes 75 and both
                // ratios are 1.5.
                if (maintainAspect && IsOrientedInXorYAxis == false)
                {
                    if (maintainWidth || Math.Abs(scaleWidthRatio - 1.0f) > Math.Abs(scaleHeightRatio - 1.0f))
                    {
                        height = (this.m_boundingRect.Height / this.m_boundingRect.Width) * width;
                        scaleHeightRatio = height / this.m_boundingRect.Height;
                    }
                    else
                    {
                        width = (this.m_boundingRect.Width / this.m_boundingRect.Height) * height;
                        scaleWidthRatio = width / this.m_boundingRect.Width;
                    }


                }
                
                // m_tempCornerPoints is a shared scratch buffer. Scaling about the coordinate
                // origin shifts the points, but only the resulting width and height are used, so
                // the element's position is unaffected.
                m_baseRect.GetCornerPoints(m_tempCornerPoints);
                m_rft.TransformPoints(m_tempCornerPoints);
                using (aaMatrix tempTransfrom = new aaMatrix())
                {
                    tempTransfrom.Scale(scaleWidthRatio, scaleHeightRatio, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    tempTransfrom.TransformPoints(m_tempCornerPoints);
                }
                if (m_rft != null)
                {
                    m_rft.InvertTransformPoints(m_tempCornerPoints);
                }
                aaRectangleStruct finalRect = ElleLix.Visualization.GraphicLibrary.Common.aaMath.GetBounds(m_tempCornerPoints);
                finalWidth = finalRect.Width;
                finalHeight = finalRect.Height;
            }
            else
            {
                finalWidth = width;
                finalHeight = height;
            }
            SetDimension_Internal(boundsX, boundsY, finalWidth, finalHeight);
        }

    }
}
