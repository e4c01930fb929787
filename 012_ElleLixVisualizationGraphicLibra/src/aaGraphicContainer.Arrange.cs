/*
 * Arranges a selection of graphic elements inside the container: it aligns edges, center lines,
 * center points or origins, equalizes or steps the gaps between elements, centers a selection, and
 * copies sizes. It does all of this by writing X_Internal, Y_Internal or SetVisualSize on each
 * element. Each public entry point rejects a null collection, returns early when there are too few
 * elements, and treats the first element its enumerator yields as the primary element that the
 * others are measured against. Spacing and centering first sort the selection with the ordering
 * helpers, then walk the sorted arrays so that each step reads a neighbour placed by the step
 * before. Symbol containers center against the bounds of their unselected elements, and other
 * containers center against m_baseRect. Create binds the container to its host and, after element
 * state is loaded, applies a default size and a fresh font.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ElleLix.Visualization.GraphicLibrary.Common;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
	public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, IDisposable
	{
		#region Public Methods

        /// <summary>
        /// Moves the elements of the collection according to spacingType; only the increase and
        /// decrease cases read spaceAmount. The step cases use the arrays returned by the
        /// Right/Left/Bottom/Top-of-primary helpers. They leave index 0 of the right and bottom
        /// arrays, and the last entry of the left and top arrays, where they are, and count each
        /// element's step from that entry. Distribute, equal-spacing and centering are handed to
        /// the private helpers further down.
        /// </summary>
        public void Space(ICollection graphicElementsCollection, aaSpacingType spacingType, int spaceAmount)
        {
            // A null collection is treated as a caller error rather than a no-op. The message text
            // is fetched from the resource on first use and cached in
            // m_GraphicElementCollectionCannotBeNullErrorMsg, and every public method here shares
            // that cache.
            if (graphicElementsCollection == null)
            {
                if (m_GraphicElementCollectionCannotBeNullErrorMsg == null)
                    m_GraphicElementCollectionCannotBeNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionCannotBeNull.");

                throw new ArgumentException(m_GraphicElementCollectionCannotBeNullErrorMsg);
            }
            // Minimum sizes differ per operation. Centering moves even a single element as a
            // block. Distributing keeps both outer elements fixed, so it needs three before
            // anything can move. Every other operation needs two, because it compares elements
            // with the primary.
            if (spacingType.Equals(aaSpacingType.CenterHor) || spacingType.Equals(aaSpacingType.CenterVer))
            {
                if (graphicElementsCollection.Count < 1)
                    return;
            }
            else if (spacingType.Equals(aaSpacingType.DistributeHor) || spacingType.Equals(aaSpacingType.DistributeVer))
            {
                if (graphicElementsCollection.Count < 3)
                    return;
            }
            else if (graphicElementsCollection.Count < 2)
                return;

            // The enumerator is used only to read the first entry. The primary element is whatever
            // the collection enumerates first, so callers choose the anchor through the order of
            // the collection.
            IEnumerator ie = graphicElementsCollection.GetEnumerator();
            if (ie.MoveNext())
            {
                aaGraphicElement primaryElement = ie.Current as aaGraphicElement;

                // If the first entry is null or not an aaGraphicElement, nothing is arranged, even
                // when every later entry is valid.
                if (primaryElement == null)
                    return;

                switch (spacingType)
                {
                    //spacing operations
                    case aaSpacingType.DistributeHor:
                        DistributeHorizontally(graphicElementsCollection, primaryElement);
                        break;

                    case aaSpacingType.MakeHorSpEq:
                        EquallySpaceHorizontally(graphicElementsCollection, primaryElement);
                        break;

                    // Each element in the right-side run moves right by spaceAmount times its step
                    // count. With spaceAmount 5, index 1 moves 5 and index 2 moves 10, so every
                    // gap in the run grows by 5. A negative spaceAmount narrows the gaps instead,
                    // with no limit.
                    case aaSpacingType.IncHorSp:
                        int rightToleft = 1;
                        int leftToright = 1;
                        aaGraphicElement[] graphicElementsRightofPrimary = GetGraphicElementsRightofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = 1; index < graphicElementsRightofPrimary.Length; index++)
                        {
                            graphicElementsRightofPrimary[index].X_Internal += (spaceAmount * rightToleft);
                            rightToleft++;
                        }

                        // The left-side run is walked from its second-to-last entry down to 0, so
                        // its last entry stays put. Entries further from that last entry move left
                        // by larger multiples: index Length-2 moves spaceAmount, index Length-3
                        // moves twice that, and so on.
                        aaGraphicElement[] graphicElementsLeftofPrimary = GetGraphicElementsLeftofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = graphicElementsLeftofPrimary.Length - 2; index >= 0; index--)
                        {
                            graphicElementsLeftofPrimary[index].X_Internal -= (spaceAmount * leftToright);
                            leftToright++;
                        }
                        break;

                    // This case pulls elements toward the primary element by spaceAmount per step,
                    // and each element is pinned at the primary's X instead of crossing it. The
                    // step counters start at 1 and grow by one per element, as in the increase
                    // case.
                    case aaSpacingType.DecHorSp:
                        int rightToleftTemp = 1;
                        int leftToRightTemp = 1;
                        aaGraphicElement[] graphicElementsRightofPrimaryTemp = GetGraphicElementsRightofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = 1; index < graphicElementsRightofPrimaryTemp.Length; index++)
                        {
                            float X = graphicElementsRightofPrimaryTemp[index].m_boundingRect.X - spaceAmount * rightToleftTemp;

                            // Only a candidate strictly to the right of the primary's X is kept.
                            // Example: with primary X 100 and spaceAmount 20, an element at 150 on
                            // step 1 goes to 130, but on step 3 the candidate 90 is not right of
                            // 100, so the element lands on 100.
                            if (X > primaryElement.m_boundingRect.X)
                            {
                                graphicElementsRightofPrimaryTemp[index].X_Internal = X;
                            }
                            else
                            {
                                graphicElementsRightofPrimaryTemp[index].X_Internal = primaryElement.m_boundingRect.X;
                            }
                            rightToleftTemp++;
                        }

                        aaGraphicElement[] graphicElementsLeftofPrimaryTemp = GetGraphicElementsLeftofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = graphicElementsLeftofPrimaryTemp.Length - 2; index >= 0; index--)
                        {
                            // A left-side element moves right by the step amount only when its
                            // distance to the primary's X is strictly greater than that amount;
                            // otherwise it snaps to the primary's X. Example: primary X 100,
                            // element at 50, spaceAmount 10: step 1 gives 60, while at step 5 the
                            // distance 50 is not greater than 50, so it goes to 100.
                            if ((primaryElement.m_boundingRect.X - graphicElementsLeftofPrimaryTemp[index].m_boundingRect.X) > (spaceAmount * leftToRightTemp))
                            {
                                graphicElementsLeftofPrimaryTemp[index].X_Internal += (spaceAmount * leftToRightTemp);
                            }
                            else
                            {
                                graphicElementsLeftofPrimaryTemp[index].X_Internal = primaryElement.m_boundingRect.X;
                            }
                            leftToRightTemp++;
                        }
                        break;

                    // This case removes horizontal gaps. The right-side run is packed so that each
                    // element starts where its predecessor ends, and the left-side run so that
                    // each element ends where its successor starts.
                    case aaSpacingType.RemHorSp:
                        aaGraphicElement[] arrGraphicElementsRightofPrimary = GetGraphicElementsRightofPrimary(graphicElementsCollection, primaryElement);
                        // The ascending order matters: each element is placed from the X of the
                        // entry before it, which the previous iteration has just assigned, so the
                        // run closes up as one strip from index 0. Example: index 0 at X 100 with
                        // width 40 puts index 1 at 140; if index 1 is 30 wide, index 2 goes to
                        // 170.
                        for (int index = 1; index < arrGraphicElementsRightofPrimary.Length; index++)
                        {
                            arrGraphicElementsRightofPrimary[index].X_Internal = arrGraphicElementsRightofPrimary[index - 1].m_boundingRect.X + arrGraphicElementsRightofPrimary[index - 1].BoundingRect.Width;
                        }
                        aaGraphicElement[] arrGraphicElementsLeftofPrimary = GetGraphicElementsLeftofPrimary(graphicElementsCollection, primaryElement);
                        // The descending order, starting from Length-2, places each element
                        // against its right-hand neighbour after that neighbour has been moved.
                        // The result goes through aaMath.Round. Example: a neighbour at X 200 and
                        // an element 50 wide give X 150.
                        for (int index = arrGraphicElementsLeftofPrimary.Length - 2; index >= 0; index--)
                        {
                            arrGraphicElementsLeftofPrimary[index].X_Internal = aaMath.Round(arrGraphicElementsLeftofPrimary[index + 1].m_boundingRect.X - arrGraphicElementsLeftofPrimary[index].BoundingRect.Width);
                        }
                        break;

                    case aaSpacingType.DistributeVer:
                        DistributeVertically(graphicElementsCollection, primaryElement);
                        break;

                    case aaSpacingType.MakeVerSpEq:
                        EquallySpaceVertically(graphicElementsCollection, primaryElement);
                        break;

                    // This is the vertical counterpart of the horizontal increase. Bottom-side
                    // entries move down by spaceAmount per step counted from index 0. Top-side
                    // entries move up by spaceAmount per step counted back from the last entry, so
                    // every gap in each run grows by spaceAmount.
                    case aaSpacingType.IncVerSp:
                        int topTobottom = 1;
                        int bottomToTop = 1;
                        aaGraphicElement[] graphicElementsBottomofPrimary = GetGraphicElementsBottomofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = 1; index < graphicElementsBottomofPrimary.Length; index++)
                        {
                            graphicElementsBottomofPrimary[index].Y_Internal += (spaceAmount * topTobottom);
                            topTobottom++;
                        }
                        aaGraphicElement[] grephicElementsTopofPrimary = GetGraphicElementsTopofPrimary(graphicElementsCollection, primaryElement);

                        for (int index = grephicElementsTopofPrimary.Length - 2; index >= 0; index--)
                        {
                            grephicElementsTopofPrimary[index].Y_Internal -= (spaceAmount * bottomToTop);
                            bottomToTop++;
                        }
                        break;

                    // This is the vertical counterpart of the horizontal decrease: elements are
                    // pulled toward the primary element's Y by spaceAmount per step and pinned at
                    // that Y instead of crossing it. TempY is declared outside the loop and
                    // overwritten on every pass.
                    case aaSpacingType.DecVerSp:
                        float TempY = 0.0F;
                        int topTobottomTemp = 1;
                        int bottomToTopTemp = 1;
                        aaGraphicElement[] graphicElementsBottomofPrimaryTemp = GetGraphicElementsBottomofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = 1; index < graphicElementsBottomofPrimaryTemp.Length; index++)
                        {
                            TempY = graphicElementsBottomofPrimaryTemp[index].m_boundingRect.Y - (spaceAmount) * topTobottomTemp;

                            // Only a candidate strictly below the primary's Y is kept. Example:
                            // with primary Y 50 and spaceAmount 15, an element at Y 80 on step 1
                            // moves to 65, while on step 3 the candidate 35 is above 50, so the
                            // element is pinned to 50.
                            if (TempY > primaryElement.m_boundingRect.Y)
                            {
                                graphicElementsBottomofPrimaryTemp[index].Y_Internal = TempY;
                            }
                            else
                            {
                                graphicElementsBottomofPrimaryTemp[index].Y_Internal = primaryElement.m_boundingRect.Y;
                            }
                            topTobottomTemp++;
                        }
                        aaGraphicElement[] grephicElementsTopofPrimaryTemp = GetGraphicElementsTopofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = grephicElementsTopofPrimaryTemp.Length - 2; index >= 0; index--)
                        {
                            // A top-side element moves down by the step amount only when its
                            // distance above the primary's Y is strictly greater than that amount.
                            // An equal or smaller distance snaps it straight to the primary's Y.
                            if ((primaryElement.m_boundingRect.Y - grephicElementsTopofPrimaryTemp[index].m_boundingRect.Y) > (spaceAmount * bottomToTopTemp))
                            {
                                grephicElementsTopofPrimaryTemp[index].Y_Internal += (spaceAmount * bottomToTopTemp);
                            }
                            else
                            {
                                grephicElementsTopofPrimaryTemp[index].Y_Internal = primaryElement.m_boundingRect.Y;
                            }
                            bottomToTopTemp++;
                        }
                        break;

                    // This case stacks the bottom-side run so that each element's top meets the
                    // previous element's bottom, and the top-side run so that each element's
                    // bottom meets the next element's top. The loop directions ensure that each
                    // placement reads a neighbour that is already placed.
                    case aaSpacingType.RemVerSp:
                        aaGraphicElement[] arrGraphicElementsBottomofPrimary = GetGraphicElementsBottomofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = 1; index < arrGraphicElementsBottomofPrimary.Length; index++)
                        {
                            arrGraphicElementsBottomofPrimary[index].Y_Internal = arrGraphicElementsBottomofPrimary[index - 1].m_boundingRect.Y + arrGraphicElementsBottomofPrimary[index - 1].BoundingRect.Height;
                        }
                        aaGraphicElement[] arrGrephicElementsTopofPrimary = GetGraphicElementsTopofPrimary(graphicElementsCollection, primaryElement);
                        for (int index = arrGrephicElementsTopofPrimary.Length - 2; index >= 0; index--)
                        {
                            // Example: a neighbour at Y 300 and an element 40 high give Y 260, so
                            // the element's bottom touches the neighbour's top.
                            arrGrephicElementsTopofPrimary[index].Y_Internal = arrGrephicElementsTopofPrimary[index + 1].m_boundingRect.Y - arrGrephicElementsTopofPrimary[index].BoundingRect.Height;
                        }
                        break;

                    // Centering ignores both the primary element and spaceAmount and moves the
                    // whole collection as one block, keeping the elements' relative positions.
                    case aaSpacingType.CenterHor:
                        CenterHorizontally(graphicElementsCollection);
                        break;

                    case aaSpacingType.CenterVer:
                        CenterVertically(graphicElementsCollection);
                        break;
                }
            }
        }

        /// <summary>
        /// Resizes every other element in the collection to the primary element's width, height or
        /// both, as sameSize selects. With fewer than two elements there is nothing to match
        /// against, so it returns. An element whose CanChangeSize, CanChangeHeight or
        /// CanChangeWidth flag is false for the chosen case is left as it is, and the primary
        /// element itself is never resized.
        /// </summary>
        public void MakeSameSize(ICollection graphicElementsCollection, aaSameSize sameSize)
        {
            if (graphicElementsCollection == null)
            {
                if (m_GraphicElementCollectionCannotBeNullErrorMsg == null)
                    m_GraphicElementCollectionCannotBeNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionCannotBeNull.");

                throw new ArgumentException(m_GraphicElementCollectionCannotBeNullErrorMsg);
            }
            if (graphicElementsCollection.Count < 2)
                return;

            IEnumerator ie = graphicElementsCollection.GetEnumerator();
            if (ie.MoveNext())
            {
                // The primary is the first enumerated entry. If that entry is not an
                // aaGraphicElement, nothing is resized.
                aaGraphicElement primaryElement = ie.Current as aaGraphicElement;

                if (primaryElement == null)
                    return;

                switch (sameSize)
                {
                    case aaSameSize.Size:
                        // The foreach casts every entry to aaGraphicElement, so a non-null entry
                        // of another type throws InvalidCastException. A null entry passes the
                        // cast and is skipped by the check below.
                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            // Both dimensions come from the primary's BoundingRect, so an element
                            // of 30 by 20 next to a primary of 80 by 40 becomes 80 by 40. Only
                            // CanChangeSize is tested here, not the separate height and width
                            // flags.
                            if (graphicElement != null && (!ReferenceEquals(graphicElement, primaryElement)) && graphicElement.CanChangeSize)
                                graphicElement.SetVisualSize(primaryElement.BoundingRect.Width, primaryElement.BoundingRect.Height, true, true);
                        }

                        break;

                    case aaSameSize.Height:
                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            // Keeps the element's own width and takes only the primary's height.
                            // The last SetVisualSize argument is false here, whereas the Size case
                            // passes true.
                            if (graphicElement != null && !ReferenceEquals(graphicElement, primaryElement) && graphicElement.CanChangeHeight)
                                graphicElement.SetVisualSize(graphicElement.BoundingRect.Width, primaryElement.BoundingRect.Height, true, false);
                        }

                        break;

                    case aaSameSize.Width:
                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            // Keeps the element's own height and takes only the primary's width,
                            // again passing false as the last argument.
                            if (graphicElement != null && !ReferenceEquals(graphicElement, primaryElement) && graphicElement.CanChangeWidth)
                                graphicElement.SetVisualSize(primaryElement.BoundingRect.Width, graphicElement.BoundingRect.Height, true, false);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Moves every other element so that one edge, center line, center point or origin matches
        /// the primary element; only positions change, never sizes. The first enumerated entry is
        /// the primary, and with fewer than two entries the method returns without change. In six
        /// of the eight cases, totalGraphicElementPoints holds the target coordinate, computed once
        /// from the primary before the loop.
        /// </summary>
        public void Align(ICollection graphicElementsCollection, aaAlignmentType alignmentType)
        {
            //initialize
            float totalGraphicElementPoints = 0.0F;

            if (graphicElementsCollection == null)
            {
                if (m_GraphicElementCollectionCannotBeNullErrorMsg == null)
                    m_GraphicElementCollectionCannotBeNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionCannotBeNull.");

                throw new ArgumentException(m_GraphicElementCollectionCannotBeNullErrorMsg);
            }
            if (graphicElementsCollection.Count < 2)
                return;

            IEnumerator ie = graphicElementsCollection.GetEnumerator();
            if (ie.MoveNext())
            {
                aaGraphicElement primaryElement = ie.Current as aaGraphicElement;

                if (primaryElement == null)
                    return;

                switch (alignmentType)
                {
                    //align operations
                    case aaAlignmentType.Left:
                        // Left: each other element's X becomes the primary's X, so the left edges
                        // line up whatever the widths are.
                        totalGraphicElementPoints = primaryElement.m_boundingRect.X;
                        //align the graphicElements according to the Primary graphicElement

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                graphicElement.X_Internal = totalGraphicElementPoints;
                            }
                        }
                        break;

                    case aaAlignmentType.Center:
                        // Center: the primary's center X is the rounded midpoint of
                        // BoundingPoints[0] and BoundingPoints[2]. Each other element is shifted
                        // by the distance from its own midpoint to that value. Example: primary
                        // points at X 10 and 50 give 30, so an element with points at 100 and 120
                        // has its center at 110 and moves left by 80.
                        totalGraphicElementPoints = aaMath.Round((primaryElement.BoundingPoints[0].X + primaryElement.BoundingPoints[2].X) / 2);

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                float pivot = aaMath.Round((graphicElement.BoundingPoints[0].X + graphicElement.BoundingPoints[2].X) / 2);

                                graphicElement.X_Internal = graphicElement.m_boundingRect.X + (totalGraphicElementPoints - pivot);
                            }
                        }
                        break;

                    case aaAlignmentType.CenterPoints:
                        // CenterPoints performs the Center and Middle shifts together, so each
                        // element's midpoint lands on the primary's midpoint on both axes.
                        float pivotTotalPointsX = aaMath.Round((primaryElement.BoundingPoints[0].X + primaryElement.BoundingPoints[2].X) / 2);

                        float pivotTotalPointsY = aaMath.Round((primaryElement.BoundingPoints[0].Y + primaryElement.BoundingPoints[2].Y) / 2);

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                float pivotX = aaMath.Round((graphicElement.BoundingPoints[0].X + graphicElement.BoundingPoints[2].X) / 2);

                                float pivotY = aaMath.Round((graphicElement.BoundingPoints[0].Y + graphicElement.BoundingPoints[2].Y) / 2);


                                // Each shift is added to the element's current m_boundingRect
                                // position, so the element only translates and keeps its size.
                                graphicElement.X_Internal = graphicElement.m_boundingRect.X + pivotTotalPointsX - pivotX;

                                graphicElement.Y_Internal = graphicElement.m_boundingRect.Y + pivotTotalPointsY - pivotY;
                            }
                        }
                        break;

                    case aaAlignmentType.Middle:
                        // Middle works like Center but on Y, lining up the horizontal center lines
                        // of the elements.
                        totalGraphicElementPoints = aaMath.Round((primaryElement.BoundingPoints[0].Y + primaryElement.BoundingPoints[2].Y) / 2);

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                float pivot = aaMath.Round((graphicElement.BoundingPoints[0].Y + graphicElement.BoundingPoints[2].Y) / 2);

                                graphicElement.Y_Internal = graphicElement.m_boundingRect.Y + totalGraphicElementPoints - pivot;
                            }
                        }
                        break;

                    case aaAlignmentType.Right:
                        // Right: the target is the primary's right edge, its X plus its width, and
                        // each element is placed at that edge minus its own width. Example: a
                        // primary at 100 that is 50 wide gives 150, so an element 20 wide goes to
                        // X 130.
                        totalGraphicElementPoints = primaryElement.m_boundingRect.X + primaryElement.BoundingRect.Width;

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                graphicElement.X_Internal = totalGraphicElementPoints - graphicElement.BoundingRect.Width;
                            }
                        }
                        break;

                    case aaAlignmentType.Top:
                        // Top: each other element's Y becomes the primary's Y, so the top edges
                        // line up.
                        totalGraphicElementPoints = primaryElement.m_boundingRect.Y;

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                graphicElement.Y_Internal = totalGraphicElementPoints;
                            }
                        }
                        break;

                    case aaAlignmentType.Bottom:
                        // Bottom: the target is the primary's Y plus its height, and each
                        // element's Y becomes that value minus its own height, so the bottom edges
                        // coincide.
                        totalGraphicElementPoints = primaryElement.m_boundingRect.Y + primaryElement.BoundingRect.Height;

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                graphicElement.Y_Internal = totalGraphicElementPoints - graphicElement.BoundingRect.Height;
                            }
                        }
                        break;

                    case aaAlignmentType.OriginPoints:
                        // OriginPoints moves each element by the difference between its
                        // AbsoluteOrigin and the primary's, lining up origins rather than bounds.
                        // Example: with a primary origin of (20, 30) and an element origin of (50,
                        // 10), X drops by 30 and Y rises by 20.
                        float primaryOriginX = primaryElement.AbsoluteOrigin.X;
                        float primaryOriginY = primaryElement.AbsoluteOrigin.Y;

                        foreach (aaGraphicElement graphicElement in graphicElementsCollection)
                        {
                            if (!ReferenceEquals(graphicElement, primaryElement))
                            {
                                graphicElement.X_Internal -= graphicElement.AbsoluteOrigin.X - primaryOriginX;
                                graphicElement.Y_Internal -= graphicElement.AbsoluteOrigin.Y - primaryOriginY;
                            }
                        }
                        break;
                }
            }
        }

		#endregion

        #region Private Methods

        #region Private Center Methods

        /// <summary>
        /// Centers the selected graphic elements vertically
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterVertically(ICollection graphicElementsCollection)
        {
            // Symbol containers center the selection within the band covered by their other
            // elements, while every other container centers it within m_baseRect.
            if (this is aaSymbolGraphicContainer)
                CenterSymbolElementsVertically(graphicElementsCollection);
            else
                CenterDisplayElementsVertically(graphicElementsCollection);
        }

        /// <summary>
        /// Centers the selected symbol graphic elements vertically
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterSymbolElementsVertically(ICollection graphicElementsCollection)
        {
            // m_graphicElementList is copied to an array, so the loop below works on a snapshot of
            // the container's elements.
            ICollection collectionOfAllGraphicElements = null;
            ArrayList arrAllGraphicElements = new ArrayList();
            arrAllGraphicElements = this.m_graphicElementList;
            collectionOfAllGraphicElements = arrAllGraphicElements.ToArray();

            ArrayList arrOtherGraphicElementsInSymbol = new ArrayList();

            // Collects every container element that is not in the selection, using Equals; the
            // work grows with the product of the two counts. Insert(0) reverses the order of the
            // collected elements, which has no effect because they are sorted again below.
            foreach (object graphicElement in collectionOfAllGraphicElements)
            {
                bool elementIsInSelection = false;
                foreach (object element in graphicElementsCollection)
                {
                    if (element.Equals(graphicElement))
                    {
                        elementIsInSelection = true;
                        break;
                    }
                }

                if (!elementIsInSelection)
                {
                    arrOtherGraphicElementsInSymbol.Insert(0, graphicElement);
                }
            }

            //If the array is empty, the selected group was the entire group of elements, 
            //and we will not center because there is one centering point not two.
            if (arrOtherGraphicElementsInSymbol.Count == 0)
            {
                return;
            }

            ICollection otherGraphicElements = null;
            otherGraphicElements = arrOtherGraphicElementsInSymbol.ToArray();

            // The unselected elements define the reference band. It runs from the top of the first
            // element in vertical order down to the largest bottom edge, which comes from
            // GetBiggestBottomGraphicElement rather than from the last sorted entry.
            aaGraphicElement[] verticalOrderOtherGraphicElements = GetGraphicElementsInVerticalOrder(otherGraphicElements);

            if (verticalOrderOtherGraphicElements == null)
                return;

            aaGraphicElement topGraphicElement = verticalOrderOtherGraphicElements[0];
            aaGraphicElement bottomGraphicElement = GetBiggestBottomGraphicElement(verticalOrderOtherGraphicElements);

            if ((topGraphicElement == null) || (bottomGraphicElement == null))
                return;

            float containerTop = topGraphicElement.BoundingRect.Y;
            float containerBottom = bottomGraphicElement.BoundingRect.Bottom;
            float containerHeight = containerBottom - containerTop;

            // The selection is measured the same way, giving its own top and overall height.
            aaGraphicElement[] verticalOrderGraphicElements = GetGraphicElementsInVerticalOrder(graphicElementsCollection);

            if (verticalOrderGraphicElements == null)
                return;

            aaGraphicElement top = verticalOrderGraphicElements[0];
            aaGraphicElement bottom = GetBiggestBottomGraphicElement(verticalOrderGraphicElements);

            if ((top == null) || (bottom == null))
                return;

            float graphicElementTop = top.BoundingRect.Y;
            float graphicElementBottom = bottom.BoundingRect.Bottom;
            float totalGraphicElementHeight = graphicElementBottom - graphicElementTop;
            // Places the selection's top so that equal space remains above and below it inside the
            // band. Example: a band from 0 to 100 and a selection from 10 to 30, which is 20 high,
            // give a topPosition of 40.
            float topPosition = containerTop + ((containerHeight - totalGraphicElementHeight) / 2);
            // The offset must be taken from top's Y before top is moved on the next line. Every
            // other element is then shifted by the same offset, keeping their relative positions;
            // in the example the offset is 30, so the selection ends up spanning 40 to 60.
            float topOffset = topPosition - top.m_boundingRect.Y;

            top.Y_Internal = topPosition;
            // Index 0 is top, which was placed directly above, so the loop starts at 1.
            for (int index = 1; index < verticalOrderGraphicElements.Length; index++)
            {
                verticalOrderGraphicElements[index].Y_Internal += topOffset;
            }
        }

        /// <summary>
        /// Centers the selected display graphic elements vertically
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterDisplayElementsVertically(ICollection graphicElementsCollection)
        {
            // Sorts the selection from top to bottom. A null result leaves nothing to center.
            aaGraphicElement[] verticalOrderGraphicElements = GetGraphicElementsInVerticalOrder(graphicElementsCollection);

            if (verticalOrderGraphicElements == null)
                return;

            aaGraphicElement top = verticalOrderGraphicElements[0];
            aaGraphicElement bottom = GetBiggestBottomGraphicElement(verticalOrderGraphicElements);

            if ((top == null) || (bottom == null))
                return;

            float graphicElementTop = top.BoundingRect.Y;
            float graphicElementBottom = bottom.BoundingRect.Bottom;
            float totalGraphicElementHeight = graphicElementBottom - graphicElementTop;
            // Display containers center against m_baseRect.Height measured from Y 0, not from the
            // container's own Y. Example: a base height of 480 and a selection 80 high give a
            // topPosition of 200.
            float topPosition = (m_baseRect.Height - totalGraphicElementHeight) / 2;
            float topOffset = topPosition - top.m_boundingRect.Y;

            top.Y_Internal = topPosition;
            for (int index = 1; index < verticalOrderGraphicElements.Length; index++)
            {
                verticalOrderGraphicElements[index].Y_Internal += topOffset;
            }
        }

        /// <summary>
        /// Centers the selected graphic elements horizontally
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterHorizontally(ICollection graphicElementsCollection)
        {
            // Symbol containers center within the band covered by their other elements, and other
            // containers center within m_baseRect.
            if (this is aaSymbolGraphicContainer)
                CenterSymbolElementsHorizontally(graphicElementsCollection);
            else
                CenterDisplayElementsHorizontally(graphicElementsCollection);
        }

        /// <summary>
        /// Centers the selected symbol graphic elements horizontally
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterSymbolElementsHorizontally(ICollection graphicElementsCollection)
        {
            // Follows the same steps as CenterSymbolElementsVertically on the X axis. The
            // unselected elements span from the leftmost X to the largest right edge, and the
            // selection is shifted so that its left edge sits half of the band width minus the
            // selection width from the band's left.
            ICollection collectionOfAllGraphicElements = null;
            ArrayList arrAllGraphicElements = new ArrayList();
            arrAllGraphicElements = this.m_graphicElementList;
            collectionOfAllGraphicElements = arrAllGraphicElements.ToArray();

            ArrayList arrOtherGraphicElementsInSymbol = new ArrayList();

            // Gathers the container elements that are not part of the selection. Equals decides
            // membership, and their order is irrelevant because they are sorted next.
            foreach (object graphicElement in collectionOfAllGraphicElements)
            {
                bool elementIsInSelection = false;
                foreach (object element in graphicElementsCollection)
                {
                    if (element.Equals(graphicElement))
                    {
                        elementIsInSelection = true;
                        break;
                    }
                }

                if (!elementIsInSelection)
                {
                    arrOtherGraphicElementsInSymbol.Insert(0, graphicElement);
                }
            }

            //If the array is empty, the selected group was the entire group of elements, 
            //and we will not center because there is one centering point not two.
            if (arrOtherGraphicElementsInSymbol.Count == 0)
            {
                return;
            }

            ICollection otherGraphicElements = null;
            otherGraphicElements = arrOtherGraphicElementsInSymbol.ToArray();

            aaGraphicElement[] horizontalOrderOtherGraphicElements = GetGraphicElementsInHorizontalOrder(otherGraphicElements);

            if (horizontalOrderOtherGraphicElements == null)
                return;

            aaGraphicElement leftGraphicElement = horizontalOrderOtherGraphicElements[0];
            aaGraphicElement rightGraphicElement = GetBiggestRightGraphicElement(horizontalOrderOtherGraphicElements);

            if ((leftGraphicElement == null) || (rightGraphicElement == null))
                return;

            float containerLeft = leftGraphicElement.BoundingRect.X;
            float containerRight = rightGraphicElement.BoundingRect.Right;
            float containerWidth = containerRight - containerLeft;

            aaGraphicElement[] horizontalOrderGraphicElements = GetGraphicElementsInHorizontalOrder(graphicElementsCollection);

            if (horizontalOrderGraphicElements == null)
                return;

            aaGraphicElement left = horizontalOrderGraphicElements[0];
            aaGraphicElement right = GetBiggestRightGraphicElement(horizontalOrderGraphicElements);

            if ((left == null) || (right == null))
                return;

            float graphicElementLeft = left.BoundingRect.X;
            float graphicElementRight = right.BoundingRect.Right;
            float totalGraphicElementWidth = graphicElementRight - graphicElementLeft;
            // Example: a band from 50 to 250 and a selection from 60 to 100 give a leftPosition of
            // 130 and a leftOffset of 70, so the selection spans 130 to 170.
            float leftPosition = containerLeft + ((containerWidth - totalGraphicElementWidth) / 2);
            // The offset is read before left is moved, and the rest of the selection is shifted by
            // it from index 1 onward.
            float leftOffset = leftPosition - left.m_boundingRect.X;

            left.X_Internal = leftPosition;
            for (int index = 1; index < horizontalOrderGraphicElements.Length; index++)
            {
                horizontalOrderGraphicElements[index].X_Internal += leftOffset;
            }
        }

        /// <summary>
        /// Centers the selected display graphic elements horizontally
        /// </summary>
        /// <param name="graphicElementsCollection">The graphic elements to center</param>
        private void CenterDisplayElementsHorizontally(ICollection graphicElementsCollection)
        {
            // Sorts the selection from left to right. A null result leaves nothing to center.
            aaGraphicElement[] horizontalOrderGraphicElements = GetGraphicElementsInHorizontalOrder(graphicElementsCollection);

            if (horizontalOrderGraphicElements == null)
                return;

            aaGraphicElement left = horizontalOrderGraphicElements[0];
            aaGraphicElement right = GetBiggestRightGraphicElement(horizontalOrderGraphicElements);

            if ((left == null) || (right == null))
                return;

            float graphicElementLeft = left.BoundingRect.X;
            float graphicElementRight = right.BoundingRect.Right;
            float totalGraphicElementWidth = graphicElementRight - graphicElementLeft;
            // Here the target is offset by the container's own m_boundingRect.X, so the selection
            // is centered across m_baseRect.Width starting at that X. Example: a container X of 0,
            // a base width of 640 and a selection 100 wide give a leftPosition of 270.
            float leftPosition = m_boundingRect.X + ((m_baseRect.Width - totalGraphicElementWidth) / 2);
            float leftOffset = leftPosition - left.m_boundingRect.X;

            left.X_Internal = leftPosition;

            for (int index = 1; index < horizontalOrderGraphicElements.Length; index++)
            {
                horizontalOrderGraphicElements[index].X_Internal += leftOffset;
            }
        }
        #endregion

        #region Space Method Helper Functions

        /// <summary>
        /// Makes the vertical gaps in the selection equal. The gap size is computed over the whole
        /// sorted selection, and then the runs returned by GetGraphicElementsBottomofPrimary and
        /// GetGraphicElementsTopofPrimary are restacked, from their first and last entries
        /// respectively.
        /// </summary>
        private void EquallySpaceVertically(ICollection graphicElementsCollection, aaGraphicElement primaryElement)
        {
            // Get graphicElements arrage in the order from top to down
            aaGraphicElement[] graphicElementsInVerticalOrder = GetGraphicElementsInVerticalOrder(graphicElementsCollection);

            if (graphicElementsInVerticalOrder == null || graphicElementsInVerticalOrder.Length < 2)
            {
                return;
            }

            aaGraphicElement topGraphicElement = graphicElementsInVerticalOrder[0];

            // The lower bound comes from the element with the largest bottom edge, so a tall
            // element sorted earlier still sets the span.
            aaGraphicElement bottomGraphicElement = GetBiggestBottomGraphicElement(graphicElementsInVerticalOrder);

            if ((topGraphicElement == null) || (bottomGraphicElement == null))
            {
                return;
            }

            float spaceYStart = topGraphicElement.BoundingRect.Y;

            float spaceYEnd = bottomGraphicElement.BoundingRect.Bottom;

            // calculate available vertical space
            float totalSpaceOfElements = (spaceYEnd - spaceYStart);

            // get all graphicElements delta
            float totalHeight = 0;
            foreach (aaGraphicElement graphicElement in graphicElementsInVerticalOrder)
            {
                totalHeight += graphicElement.BoundingRect.Height;
            }

            // calculate GraphicElements Avg Height
            int gapCount = graphicElementsInVerticalOrder.Length - 1;
            // Gap = (span minus the sum of the heights) / (count minus 1); the count is at least 2
            // here, so the divisor is never zero. Example: a span from 0 to 100 with heights 10,
            // 20 and 10 gives (100 - 40) / 2 = 30. Overlapping elements can make the gap negative,
            // and SpaceVerticallyBothEnds then clamps each gap to zero.
            float graphicElementsAvgHeight = (totalSpaceOfElements - totalHeight) / gapCount;


            aaGraphicElement[]  graphicElementsBottomOfPrimary = GetGraphicElementsBottomofPrimary(graphicElementsCollection, primaryElement);
            aaGraphicElement[]  graphicElementsTopOfPrimary = GetGraphicElementsTopofPrimary(graphicElementsCollection, primaryElement);
            // The bottom run is built downward from its first entry and the top run upward from
            // its last. Both runs must be non-empty, because SpaceVerticallyBothEnds reads their
            // ends before looping.
            SpaceVerticallyBothEnds(graphicElementsBottomOfPrimary, graphicElementsAvgHeight, true);
            SpaceVerticallyBothEnds(graphicElementsTopOfPrimary, graphicElementsAvgHeight, false);
        }

        /// <summary>
        /// Restacks a run with spacingDelta between neighbours. With isBottomElements true, it
        /// walks forward from index 0 and places each element below the previous one. Otherwise it
        /// walks backward from the last entry and places each element above the next one. The array
        /// needs at least one entry, since both ends are read up front.
        /// </summary>
        private void SpaceVerticallyBothEnds(aaGraphicElement[] graphicElementsInVerticalOrder, float spacingDelta, bool isBottomElements)
        {
            // Get the first element from array
            aaGraphicElement firstElement = graphicElementsInVerticalOrder[0];
            aaGraphicElement lastElement = graphicElementsInVerticalOrder[graphicElementsInVerticalOrder.Length - 1];
            if (isBottomElements)
            {
                aaGraphicElement currentGraphicElement = firstElement;
                for (int index = 1; index < graphicElementsInVerticalOrder.Length; index++)
                {
                    // The next element's top is the previous element's bottom plus the rounded
                    // gap. A negative gap would cause an overlap, so the position then falls back
                    // to the previous Y plus its height. Example: a previous element at Y 100 that
                    // is 40 high, with a gap of 30, puts the next element at 170.
                    float Y = currentGraphicElement.BoundingRect.Bottom + aaMath.Round(spacingDelta);
                    if (Y < currentGraphicElement.m_boundingRect.Y + currentGraphicElement.BoundingRect.Height)
                    {
                        Y = currentGraphicElement.m_boundingRect.Y + currentGraphicElement.BoundingRect.Height;
                    }
                    graphicElementsInVerticalOrder[index].Y_Internal = Y;
                    // Advancing currentGraphicElement makes each placement chain from the element
                    // that was just moved rather than from an old position.
                    currentGraphicElement = graphicElementsInVerticalOrder[index];
                }
            }
            else
            {
                aaGraphicElement currentGraphicElement = lastElement;

                for (int index = graphicElementsInVerticalOrder.Length - 2; index >= 0; index--)
                {
                    // Going upward, the element's bottom sits the rounded gap above current's top,
                    // so its Y also subtracts its own height. A negative gap is clamped to zero.
                    // Example: current at Y 200, a gap of 30 and an element 40 high give Y 130.
                    float Y = currentGraphicElement.m_boundingRect.Y - aaMath.Round(spacingDelta);
                    if (Y > currentGraphicElement.m_boundingRect.Y)
                    {
                        Y = currentGraphicElement.m_boundingRect.Y;
                    }
                    graphicElementsInVerticalOrder[index].Y_Internal = Y - graphicElementsInVerticalOrder[index].BoundingRect.Height;
                    currentGraphicElement = graphicElementsInVerticalOrder[index];
                }
            }
        }

        /// <summary>
        /// Spaces the contents of graphicElements equally horizontally
        /// </summary>
        private void DistributeHorizontally(ICollection graphicElementsCollection, aaGraphicElement primaryElement)
        {
            // Spaces the element centers evenly between the leftmost and rightmost centers, which
            // stay where they are. The whole body runs inside a catch-all, so any exception is
            // swallowed and elements moved before it keep their new positions.
            try
            {
                //Sort the graphic elements horizontally according to their center positions
                aaGraphicElement[] graphicElementsInHorizontalOrder = GetGraphicElementCentersInHorizontalOrder(graphicElementsCollection, primaryElement);

                // A second count check is needed because the sorted array, not the original
                // collection, decides how many elements take part.
                if (graphicElementsInHorizontalOrder == null || graphicElementsInHorizontalOrder.Length < 3)
                {
                    return;
                }

                int graphicElementsInHorizontalOrderCount = graphicElementsInHorizontalOrder.Length;

                aaGraphicElement leftGraphicElement = graphicElementsInHorizontalOrder[0];

                aaGraphicElement rightGraphicElement = graphicElementsInHorizontalOrder[graphicElementsInHorizontalOrderCount - 1];

                if ((leftGraphicElement == null) || (rightGraphicElement == null))
                {
                    return;
                }

                // The start and end are the X midpoints of BoundingPoints[0] and BoundingPoints[2]
                // of the two outer elements.
                float spaceXStart = aaMath.MidPoint(leftGraphicElement.BoundingPoints[0], leftGraphicElement.BoundingPoints[2]).X;
                float spaceXEnd = aaMath.MidPoint(rightGraphicElement.BoundingPoints[0], rightGraphicElement.BoundingPoints[2]).X;

                //calculate available horizontal space
                float totalSpaceOfElements = (spaceXEnd - spaceXStart);

                // calculate graphicElements Avg Width
                int graphicElementCount = graphicElementsInHorizontalOrderCount - 1;
                // The step between centers is the center span divided by (count minus 1). Example:
                // centers at 0, 30 and 100 give a step of 50.
                float graphicElementsAvgWidth = totalSpaceOfElements / graphicElementCount;

                for (int index = 1; index < graphicElementsInHorizontalOrder.Length - 1; index++)
                {
                    float graphicElementCenter = aaMath.MidPoint(graphicElementsInHorizontalOrder[index].BoundingPoints[0], graphicElementsInHorizontalOrder[index].BoundingPoints[2]).X;
                    // Each inner element is shifted so that its center lands at start plus index
                    // times step. In the example, the middle element moves by 0 + 50 - 30 = 20.
                    graphicElementsInHorizontalOrder[index].X_Internal += spaceXStart + index * graphicElementsAvgWidth - graphicElementCenter;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Spaces the contents of graphicElements equally horizontally
        /// </summary>
        private void EquallySpaceHorizontally(ICollection graphicElementsCollection, aaGraphicElement primaryElement)
        {
            // Get graphicElements arrage in the order from left to right
            aaGraphicElement[] graphicElementsInHorizontalOrder = GetGraphicElementsInHorizontalOrder(graphicElementsCollection);

            // Uses the same gap rule as EquallySpaceVertically on the X axis. The right run is
            // then packed rightward from its first entry and the left run leftward from its last
            // entry.
            if (graphicElementsInHorizontalOrder == null || graphicElementsInHorizontalOrder.Length < 2)
            {
                return;
            }
            aaGraphicElement leftGraphicElement = graphicElementsInHorizontalOrder[0];

            // The right bound comes from the element with the largest right edge, so a wide
            // element sorted earlier still sets the span.
            aaGraphicElement rightGraphicElement = GetBiggestRightGraphicElement(graphicElementsInHorizontalOrder);

            if ((leftGraphicElement == null) || (rightGraphicElement == null))
            {
                return;
            }

            float spaceXStart = leftGraphicElement.BoundingRect.X;
            float spaceXEnd = rightGraphicElement.BoundingRect.Right;

            // calculate available horizontal space
            float totalSpaceOfElements = (spaceXEnd - spaceXStart);

            // get all graphicElements delta
            float totalWidth = 0;
            foreach (aaGraphicElement graphicElement in graphicElementsInHorizontalOrder)
            {
                totalWidth += graphicElement.BoundingRect.Width;
            }

            // calculate GraphicElements Avg Width
            int gapCount = graphicElementsInHorizontalOrder.Length - 1;
            // Example: a span from 0 to 200 with widths 40, 40 and 40 gives (200 - 120) / 2 = 40.
            // A negative result from overlapping elements is clamped to zero later.
            float graphicElementsAvgWidth = (totalSpaceOfElements - totalWidth) / gapCount;

            aaGraphicElement[] graphicElementsRightOfPrimary = GetGraphicElementsRightofPrimary(graphicElementsCollection, primaryElement);
            aaGraphicElement[] graphicElementsLeftOfPrimary = GetGraphicElementsLeftofPrimary(graphicElementsCollection, primaryElement);
            SpaceHorizontallyBothEnds(graphicElementsRightOfPrimary, graphicElementsAvgWidth, true);
            SpaceHorizontallyBothEnds(graphicElementsLeftOfPrimary, graphicElementsAvgWidth, false);
        }

        /// <summary>
        /// Restacks a run horizontally with spacingDelta between neighbours. With isRightElements
        /// true, it walks forward from index 0 and places each element right of the previous one.
        /// Otherwise it walks backward from the last entry and places each element left of the next
        /// one. The array must have at least one entry.
        /// </summary>
        private void SpaceHorizontallyBothEnds(aaGraphicElement[] graphicElementsInHorizontalOrder, float spacingDelta, bool isRightElements)
        {
            // Get the first element from array
            aaGraphicElement firstElement = graphicElementsInHorizontalOrder[0];
            aaGraphicElement lastElement = graphicElementsInHorizontalOrder[graphicElementsInHorizontalOrder.Length - 1];
            if (isRightElements)
            {
                aaGraphicElement currentGraphicElement = firstElement;
                for (int index = 1; index < graphicElementsInHorizontalOrder.Length; index++)
                {
                    // The next element's left edge is the previous element's right edge plus the
                    // rounded gap, and a negative gap falls back to touching. Example: a previous
                    // element at X 100 that is 40 wide, with a gap of 30, gives 170.
                    float X = currentGraphicElement.BoundingRect.Right + aaMath.Round(spacingDelta);
                    if (X < currentGraphicElement.m_boundingRect.X + currentGraphicElement.BoundingRect.Width)
                    {
                        X = currentGraphicElement.m_boundingRect.X + currentGraphicElement.BoundingRect.Width;
                    }
                    graphicElementsInHorizontalOrder[index].X_Internal = X;
                    currentGraphicElement = graphicElementsInHorizontalOrder[index];
                }
            }
            else
            {
                aaGraphicElement currentGraphicElement = lastElement;
                for (int index = graphicElementsInHorizontalOrder.Length - 2; index >= 0; index--)
                {
                    // Going leftward, the element's right edge sits the rounded gap left of
                    // current's X, so its own width is subtracted. Example: current at X 300, a
                    // gap of 20 and an element 50 wide give X 230.
                    float X = currentGraphicElement.m_boundingRect.X - aaMath.Round(spacingDelta);
                    if (X > currentGraphicElement.m_boundingRect.X)
                    {
                        X = currentGraphicElement.m_boundingRect.X;
                    }
                    graphicElementsInHorizontalOrder[index].X_Internal = X - graphicElementsInHorizontalOrder[index].BoundingRect.Width;
                    currentGraphicElement = graphicElementsInHorizontalOrder[index];
                }
            }
        }

        private void DistributeVertically(ICollection graphicElementsCollection, aaGraphicElement primaryElement)
        {
            // Spaces the element centers evenly between the topmost and bottommost centers, which
            // stay where they are. Any exception is swallowed, leaving earlier moves in place.
            try
            {
                //Sort the graphic elements vertically according to their center positions
                aaGraphicElement[] graphicElementsInVerticalOrder = GetGraphicElementCentersInVerticalOrder(graphicElementsCollection, primaryElement);

                if (graphicElementsInVerticalOrder == null || graphicElementsInVerticalOrder.Length < 3)
                {
                    return;
                }

                int graphicElementsInVerticalOrderCount = graphicElementsInVerticalOrder.Length;

                aaGraphicElement topGraphicElement = graphicElementsInVerticalOrder[0];

                aaGraphicElement bottomGraphicElement = graphicElementsInVerticalOrder[graphicElementsInVerticalOrderCount - 1];

                if ((topGraphicElement == null) || (bottomGraphicElement == null))
                {
                    return;
                }

                // The start and end are the Y midpoints of BoundingPoints[0] and BoundingPoints[2]
                // of the two outer elements in center order.
                float spaceYStart = aaMath.MidPoint(topGraphicElement.BoundingPoints[0], topGraphicElement.BoundingPoints[2]).Y;

                float spaceYEnd = aaMath.MidPoint(bottomGraphicElement.BoundingPoints[0], bottomGraphicElement.BoundingPoints[2]).Y;

                //calculate available vertical space
                float totalSpaceOfElements = (spaceYEnd - spaceYStart);

                // calculate graphicElements Avg Height
                int graphicElementCount = graphicElementsInVerticalOrderCount - 1;
                // Example: centers at 10, 20 and 110 give a step of 50, so the middle element
                // moves down by 10 + 50 - 20 = 40.
                float graphicElementsAvgHeight = totalSpaceOfElements / graphicElementCount;

                for (int index = 1; index < graphicElementsInVerticalOrder.Length - 1; index++)
                {
                    float graphicElementCenter = aaMath.MidPoint(graphicElementsInVerticalOrder[index].BoundingPoints[0], graphicElementsInVerticalOrder[index].BoundingPoints[2]).Y;
                    graphicElementsInVerticalOrder[index].Y_Internal += spaceYStart + index * graphicElementsAvgHeight - graphicElementCenter;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Spaces the Selected GraphicElements such that their Middles are equidistant 
        /// </summary>
        public void EquallySpaceVerticallyMiddleToMiddle(ICollection graphicElementsCollection)
        {
            // A null collection throws with the same cached resource message as the other public
            // methods.
            if (graphicElementsCollection == null)
            {
                if (m_GraphicElementCollectionCannotBeNullErrorMsg == null)
                    m_GraphicElementCollectionCannotBeNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionCannotBeNull.");

                throw new ArgumentException(m_GraphicElementCollectionCannotBeNullErrorMsg);
            }

            // Get graphicElements arrage in the order from top to down
            aaGraphicElement[] graphicElementsInVerticalOrder = GetGraphicElementsInVerticalOrder(graphicElementsCollection);

            // At least three sorted elements are needed, since the first and last stay fixed and
            // only the elements between them move.
            if (graphicElementsInVerticalOrder == null || graphicElementsInVerticalOrder.Length < 3)
            {
                return;
            }

            aaGraphicElement topGraphicElement = graphicElementsInVerticalOrder[0];

            // The ends are the first and last entries of the sorted array, and the span runs
            // between their middles.
            aaGraphicElement bottomGraphicElement = graphicElementsInVerticalOrder[graphicElementsInVerticalOrder.Length - 1];

            if ((topGraphicElement == null) || (bottomGraphicElement == null))
            {
                return;
            }

            // A middle is Y plus half the height.
            float spaceYStart = topGraphicElement.BoundingRect.Y + topGraphicElement.BoundingRect.Height / 2;

            float spaceYEnd = bottomGraphicElement.BoundingRect.Y + bottomGraphicElement.BoundingRect.Height / 2;

            // calculate available vertical space
            float totalSpaceOfElements = aaMath.Round(spaceYEnd - spaceYStart);

            // calculate desired delta between 2 middles
            int graphicElementCount = graphicElementsCollection.Count - 1;
            // The step between middles is rounded, and the divisor is the collection's Count minus
            // one. Example: middles at 10 and 110 with three elements give a step of 50.
            float heightPerElement = aaMath.Round(totalSpaceOfElements / graphicElementCount);

            float yPosition = spaceYStart;
            // move graphicElement from second to last (exclusive) of the sorted selectedGraphicElements array
            for (int index = 1; index < graphicElementsInVerticalOrder.Length - 1; index++)
            {
                // Each inner element's top is placed half its height above the next target middle,
                // so that its middle lands on the target. In the example, a middle element 20 high
                // gets Y 50, which puts its middle at 60.
                float newPosition = yPosition + heightPerElement - (graphicElementsInVerticalOrder[index].BoundingRect.Height / 2);

                graphicElementsInVerticalOrder[index].Y_Internal = aaMath.Round(newPosition);

                //yPosition acculmulate the new increasing delta
                yPosition = yPosition + heightPerElement;
            }
        }
        #endregion

        #endregion

        #region Initialize Methods

		/// <summary>
		/// Binds the container to its host and design mode, and always returns true. HostHwnd is
		/// read from host.Handle, which makes a WinForms Control create its window handle if it has
		/// none yet; with a null host, HostHwnd is not touched. Only the After_LoadElementState
		/// mode resets the size and font.
		/// </summary>
		internal virtual bool Create(IGraphicContainerHost parent, Control host, aaDesignMode designMode, aaInitializationMode initMode)
		{
			m_graphicContainerHost = parent;
			Host = host;
			if (host != null )
				HostHwnd = host.Handle;
			DesignMode = designMode;

			if (initMode == aaInitializationMode.After_LoadElementState)
			{
				// Embedded symbols keep their current size, while other containers are set to 640
				// by 480.
				if (!(this is aaEmbeddedSymbol))
					SetSize(640, 480);

				// The previous font is disposed before it is replaced, so its resources are
				// released instead of being dropped with the old reference.
				if (m_font != null)
					m_font.Dispose();

				m_font = new aaFont();
			}
			// Focus wrap-around is switched on in every initialization mode, not only after
			// element state is loaded.
			m_focusShouldWrapAround = true;
			return true;
		}
		#endregion
    }
}
