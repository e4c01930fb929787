/*
 * Draws hover and selection halos and status outlines around a graphic element, hit-tests points
 * against the element's shape, and applies localized text and fonts to it. All outline geometry
 * starts from the cached m_transformedPath, which GetPath fills on first use. GetWidenedPath and
 * GetWidenedRegion widen that path with round-capped pens, and GetBorderRegion subtracts two
 * widenings to get a ring-shaped region. DrawFocusOutline and DrawStatusOutline cache their rings
 * in m_highlightBorder and m_statusBorder, use them as clips, and record m_invalidateRect for
 * repainting. SetOutlinePen builds the status pens and ClearStatusBrushes releases them;
 * SetLocalizedContent uses isItemTranslated to choose between a locale default font and a stored
 * per-element font.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Security.Cryptography;

using ElleLix.QuickScript;


#endregion

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// Define base class for various visual elements that may contribute towards 
	/// the aaGraphicContainer
	/// </summary>
	public abstract partial class aaGraphicElement : System.ICloneable, System.IDisposable, System.ComponentModel.ICustomTypeDescriptor, ElleLix.Scripting.IScriptable2, ElleLix.Scripting.IScriptable, IArrangedElement
	{
		/// <summary>
		/// Draw outline on selected shapes
		/// </summary>
		/// <param name="g"></param>
	    internal virtual void DrawFocusOutline(Graphics g)
		{
			// The element's internal line weight, passed to GetBorderRegion so the shape-following
			// ring is measured from the edge of the drawn stroke.
			int penWidth = LineWeight_Internal;

			RectangleF invalidRect = RectangleF.Empty;
			// Black is used when there is no shared ambient data; otherwise the user hover color
			// replaces it.
			Color penColor = Color.Black;
			Color outlineColor = Color.Black;

			if (m_sharedAmbientData != null)
				penColor = m_sharedAmbientData.m_userHoverColor;	

			// The thin inner line always contrasts with the wide outer line: white over a black
			// hover color, black over any other color.
			if (penColor == Color.Black)
				outlineColor = Color.White;
			else
				outlineColor = Color.Black;

			bool bShowHalo = false;
			bool bHaloFollowsShape = false;

			// Embedded client controls read their own halo flag and never get a shape-following
			// halo, because bHaloFollowsShape stays false for them.
			if (m_sharedAmbientData != null)
			{
				if (this is aaEmbeddedClientControl)
				{
					bShowHalo = m_sharedAmbientData.m_bShowHaloForClientControls;
				}
				else
				{
					bShowHalo = m_sharedAmbientData.m_bShowHalo;
					bHaloFollowsShape = m_sharedAmbientData.m_bHaloFollowsShape;
				}
			}

			SizeF bounds = m_boundingRect.Size;

			// Empty text has no visible extent to trace, so any halo request is forced to the
			// rectangular halo drawn below.
			if ((this is aaText) &&
				m_textStyleData != null && m_textStyleData.m_formattedText == string.Empty)
			{
				if (bHaloFollowsShape || bShowHalo)
				{
					bHaloFollowsShape = false;
					bShowHalo = true;

					SizeF size;
	                
					if (m_textStyleData.m_font != null && m_textStyleData.m_font.Size > 6)
					{
						size = m_textStyleData.m_font.GetTextSize(m_owningContainer.m_measureStringGraphics, "W", true);
					}
					else
					{
						size = new SizeF(6, 6);
					}
				}
			}


			// The shape-following halo is drawn inside a ring that runs from 4.5 to 8 units beyond
			// half the line weight, built once and cached in m_highlightBorder.
			if (bHaloFollowsShape)
			{
				if (m_highlightBorder == null)
				{
					// GetBorderRegion returns null when building fails, so nothing is drawn and
					// the build is tried again on the next call.
					m_highlightBorder = this.GetBorderRegion(penWidth, 4.5f, 8);

					// invalidRect is only filled when the ring is first built; on later calls that
					// use the cached ring it stays empty.
					if (m_highlightBorder != null)
						invalidRect = m_highlightBorder.GetBounds(g);
				}

                if (m_highlightBorder != null)
                {
                    // The caller's clip is saved and put back in finally, so a failing draw does
                    // not leave the Graphics clipped to the ring.
                    Region oldClip = g.Clip;

                    try
                    {
                        g.Clip = m_highlightBorder;

                        // GetOutlinePath(0) widens by the line weight plus 12, so with equal
                        // weights its edge lies half the weight plus 6 from the path, inside the
                        // 4.5 to 8 ring; only that band shows through the clip.
                        using (GraphicsPath outlinePath = this.GetOutlinePath(0))
                        {
                            // The wide colored stroke goes first and the 1-unit contrasting stroke
                            // is drawn over the same path, so the thin line runs down its middle.
                            using (Pen pen = new Pen(penColor, 3))
                            {
                                g.DrawPath(pen, outlinePath);
                            }

                            using (Pen pen = new Pen(outlineColor, 1))
                            {
                                g.DrawPath(pen, outlinePath);
                            }
                        }
                    }
                    finally
                    {
                        g.Clip = oldClip;
                    }
                }
			}
			else if (bShowHalo)
			{
                // The rectangular halo is the visual bounds grown 5 units on every side; a 100x40
                // bounds at (10,10) gives a halo at (5,5) sized 110x50.
                aaRectangleStruct visualBounds = VisualBounds;
                RectangleF haloRect = new RectangleF(visualBounds.Location, VisualBounds.Size);
                haloRect.Inflate(5, 5);

                using (Pen pen = new Pen(penColor, 3))
                    g.DrawRectangle(pen, haloRect.X, haloRect.Y, haloRect.Width, haloRect.Height);

                using (Pen pen = new Pen(outlineColor, 1))
                    g.DrawRectangle(pen, haloRect.X, haloRect.Y, haloRect.Width, haloRect.Height);
				
                // The extra 2 units cover the half of the 3-unit pen that lies outside the halo
                // rectangle.
                invalidRect = haloRect;
                invalidRect.Inflate(2, 2);
			}

			// This runs when a rectangle was computed above or no cached shape border exists. On the
			// cached path m_invalidateRect keeps the value set when the region was built.
			if ((invalidRect != RectangleF.Empty || m_highlightBorder == null) && (bHaloFollowsShape || bShowHalo))
			{
				// A further 10 units on each side are added before storing the area that the
				// caller repaints.
				m_invalidateRect = new aaRectangleStruct(invalidRect);            
				m_invalidateRect.Inflate(10, 10);
			}
		}



        /// <summary>
        /// Sets the stat and end caps on the border pen for "selected" shapes. (This is used for the rehilight and hottrack outlines).
        /// </summary>
        /// <param name="widerPen"></param>
        /// <param name="lineThickness"></param>
        private void SetEndCapsForBorderPen(Pen widerPen, int lineThickness)
        {
            // Only elements with line ends change the caps; otherwise the round caps set by the
            // caller stay. Arrow anchors become custom arrow caps sized for the widened thickness,
            // and other cap types are applied only when the mapped cap differs from
            // default(LineCap), which is LineCap.Flat, so a flat mapping keeps the round cap.
            if (this.m_lineStyleData != null && m_lineStyleData.m_hasLineEnds)
            {
                // Set the start cap of the outline pen.
                if (this.m_lineStyleData.m_startCap == aaLineCapType.ArrowAnchor)
                {
                    // Since the NonAscii arrow caps are custom line caps, we need to create a Custom one with the bigger size
                    widerPen.StartCap = LineCap.Custom;
                    widerPen.CustomStartCap = m_lineStyleData.GetAdjustableArrowCapForOutlinePen(m_lineStyleData.m_startCapSize, lineThickness);
                }
                else
                {
                    LineCap endCap = aaLineStyleData.LineCapTypeToLineCap(m_lineStyleData.m_startCap);
                    if (endCap != default(LineCap))
                    {
                        widerPen.StartCap = endCap;
                    }
                }

                // Set the end cap of the outline pen.
                if (this.m_lineStyleData.m_endCap == aaLineCapType.ArrowAnchor)
                {
                    // Since the NonAscii arrow caps are custom line caps, we need to create a Custom one with the bigger size
                    widerPen.EndCap = LineCap.Custom;
                    widerPen.CustomEndCap = m_lineStyleData.GetAdjustableArrowCapForOutlinePen(m_lineStyleData.m_endCapSize, lineThickness);
                }
                else
                {
                    LineCap endCap = aaLineStyleData.LineCapTypeToLineCap(m_lineStyleData.m_endCap);
                    if (endCap != default(LineCap))
                    {
                        widerPen.EndCap = endCap;
                    }
                }
            }
        }

        /// <summary>
        /// Gets an outline path by widening a pen and increasing it's size to match the outline width.
        /// </summary>
        /// <param name="statusOutlineThickness"></param>
        /// <returns></returns>
        internal virtual GraphicsPath GetOutlinePath(int statusOutlineThickness)
        {
            // Any exception while cloning or widening is swallowed and the method returns null,
            // which every caller here checks.
            try
            {
                // Get the graphics path for this element
                if (m_transformedPath == null)
                    m_transformedPath = GetPath();

                // The clone belongs to the caller: DrawFocusOutline disposes it right away and
                // DrawStatusOutline keeps it in m_transformedOutlinePath.
                if (m_transformedPath != null)
                {
                    // Clone the path so we don't make any modifications to the origional
                    GraphicsPath outlinePath = m_transformedPath.Clone() as GraphicsPath;

                    // Add the outline thickness to the line weight
                    int lineThickness = 1;
                    // Without line style data the base thickness is 1.
                    if (this.m_lineStyleData != null && this.m_lineStyleData.m_lineStyle != null)
                        lineThickness = this.m_lineStyleData.m_lineStyle.Weight;

                    // For a weight of 2 and a status thickness of 3 the widening pen is 17 units,
                    // so the outline edge lies 8.5 units from the path.
                    lineThickness += 12 + statusOutlineThickness;

                    // Widen the outlinePath
                    using (Pen pen = new Pen(Color.Blue, lineThickness))
                    {
                        // Round joins and caps keep the widened outline smooth around corners and
                        // open ends.
                        pen.LineJoin = LineJoin.Round;
                        pen.EndCap = LineCap.Round;
                        pen.StartCap = LineCap.Round;

                        if (this.m_lineStyleData != null && this.m_lineStyleData.m_hasLineEnds)
                        {
                            // For lines with arrow ends, the outline then follows the arrowheads
                            // instead of stopping in a round cap.
                            this.SetEndCapsForBorderPen(pen, lineThickness);
                        }

                        // Widen replaces the path with the outline of the stroke; the pen color
                        // plays no part.
                        outlinePath.Widen(pen);

                        return outlinePath;
                    }
                }
            }
            catch { }

            return null;
        }

		/// <summary>
		/// Rebuilds each of the four status brushes in place when its fill type is gradient or
		/// texture, each with its own brush type and gradient setting; solid brushes are left
		/// alone.
		/// </summary>
		protected void ResetStatusBrushes()
		{
			// Only brushes that already exist are refreshed; a missing brush is never created
			// here.
			if (m_statusFillBrush!=null)
			{
				if (m_statusFillType == aaFillType.Gradient)
				{
					UpdateGradientBrush(m_statusFillBrush, aaBrushType.StatusFillBrush, m_statusFillGradientFill);
				}
				else if (m_statusFillType == aaFillType.Texture)
				{
					UpdateTextureBrush(m_statusFillBrush, aaBrushType.StatusFillBrush);
				}
			}

			if (m_statusBlinkFillBrush!=null)
			{
				if (m_statusBlinkFillType == aaFillType.Gradient)
				{
					UpdateGradientBrush(m_statusBlinkFillBrush, aaBrushType.StatusBlinkFillBrush, m_statusBlinkFillGradientFill);
				}
				else if (m_statusBlinkFillType == aaFillType.Texture)
				{
					UpdateTextureBrush(m_statusBlinkFillBrush, aaBrushType.StatusBlinkFillBrush);
				}
			}

			if (m_statusTextBrush!=null)
			{
				if (m_statusTextType == aaFillType.Gradient)
				{
					UpdateGradientBrush(m_statusTextBrush, aaBrushType.StatusTextBrush, m_statusTextGradientFill);
				}
				else if (m_statusTextType == aaFillType.Texture)
				{
					UpdateTextureBrush(m_statusTextBrush, aaBrushType.StatusTextBrush);
				}
			}

			if (m_statusBlinkTextBrush!=null)
			{
				if (m_statusBlinkTextType == aaFillType.Gradient)
				{
					UpdateGradientBrush(m_statusBlinkTextBrush, aaBrushType.StatusBlinkTextBrush, m_statusBlinkTextGradientFill);
				}
				else if (m_statusBlinkTextType == aaFillType.Texture)
				{
					UpdateTextureBrush(m_statusBlinkTextBrush, aaBrushType.StatusBlinkTextBrush);
				}
			}
		}

		/// <summary>
		/// Clears the status brushes
		/// </summary>
		internal void ClearStatusBrushes()
		{
			// Each brush and pen is disposed and set to null so the next draw builds fresh ones.
			if (m_statusFillBrush!=null)
			{
				m_statusFillBrush.Dispose();
				m_statusFillBrush = null;
			}
			if (m_statusBlinkFillBrush!=null)
			{
				m_statusBlinkFillBrush.Dispose();
				m_statusBlinkFillBrush = null;
			}
			if (m_statusTextBrush!=null)
			{
				m_statusTextBrush.Dispose();
				m_statusTextBrush = null;
			}
			if (m_statusBlinkTextBrush!=null)
			{
				m_statusBlinkTextBrush.Dispose();
				m_statusBlinkTextBrush = null;
			}

			// Setting the outline pens to null makes DrawStatusOutline call SetOutlinePen again on
			// its next run.
			if(m_statusPen!=null)
			{
				m_statusPen.Dispose();
				m_statusPen = null;
			}

			if (m_statusBlinkPen!=null)
			{
				m_statusBlinkPen.Dispose();
				m_statusBlinkPen = null;
			}

			if (m_outlineBlinkPen!=null)
			{
				m_outlineBlinkPen.Dispose();
				m_outlineBlinkPen = null;
			}

			if (m_outlinePen!=null)
			{
				m_outlinePen.Dispose();
				m_outlinePen = null;
			}
		}

		/// <summary>
		/// Draws an outline around element based on element status outline information
		/// </summary>
		protected virtual void DrawStatusOutline(Graphics g, int lineWeight, aaStatusInfoHolder p_statusInfoHolder)
		{
			// Nothing is drawn when there is no status holder or its outline is turned off.
			if (p_statusInfoHolder!=null && p_statusInfoHolder.OutlineEnabled)
			{
				int penWidth = (int)p_statusInfoHolder.OutlineLineWeight;

                // A changed outline weight disposes the cached ring so it is rebuilt below with
                // offsets for the new width.
                if (penWidth != this.m_oldStatusOutlineThickness)
                {
                    m_oldStatusOutlineThickness = penWidth;

                    if (this.m_statusBorder != null)
                    {
                        this.m_statusBorder.Dispose();
                        this.m_statusBorder = null;
                    }
                }

				if (m_statusBorder == null)
				{
					// The ring spans 5 to 7.5 plus the pen width beyond the stroke; above a width
					// of 2 both edges move in by 0.5, so width 4 gives offsets 5.5 and 11.
					float innerOffset = 5;
					float outerOffset = 7.5f + penWidth;
					if (penWidth>2)
					{
						innerOffset += 0.5f;
						outerOffset -= 0.5f;
					}

					m_statusBorder = GetBorderRegion(lineWeight, innerOffset, outerOffset);
					if (m_statusBorder != null)
					{                    
						// The repaint area is the ring's bounds plus 10 units on every side, and
						// it is only updated when the ring is rebuilt.
						m_invalidateRect = new aaRectangleStruct(m_statusBorder.GetBounds(g));                 
						m_invalidateRect.Inflate(10, 10);
					}
				}
				if (m_statusBorder != null)
				{
					// m_transformedPath is filled by GetBorderRegion, so it is normally set once a
					// ring exists.
					if (m_transformedPath != null)
					{
						Region oldClip = g.Clip;
					
						// Any exception while drawing is swallowed, and finally puts the caller's
						// clip back in either case.
						try
						{
							// Replace mode makes the ring the only drawable area, so just the band
							// of the status pen beyond the shape shows.
							g.SetClip(m_statusBorder, CombineMode.Replace);

							// The widened outline is cached; its edge lies half of weight plus 12
							// plus pen width from the path, and the status pen is centered on that
							// edge.
							if (m_transformedOutlinePath == null)
							{
								m_transformedOutlinePath = GetOutlinePath(penWidth);
							}

                            // Pens are built on first use or after ClearStatusBrushes has nulled
                            // them.
                            if ((p_statusInfoHolder.OutlineEnabled && m_outlinePen == null) || (p_statusInfoHolder.OutlineBlinkEnabled && m_outlineBlinkPen == null))	
							{
                                this.SetOutlinePen(penWidth, p_statusInfoHolder);
							}

							Pen statusPen = m_outlinePen;

							// && binds tighter than ||, so each blink speed is paired with its own
							// container switch; while that switch is on the blink pen is used,
							// otherwise the normal pen.
							if (p_statusInfoHolder.OutlineBlinkEnabled)
							{
								if (m_container.m_slowBlinkSwitch && p_statusInfoHolder.OutlineBlinkSpeed == aaBlinkSpeed.Slow ||
									m_container.m_mediumBlinkSwitch && p_statusInfoHolder.OutlineBlinkSpeed == aaBlinkSpeed.Medium ||
									m_container.m_fastBlinkSwitch && p_statusInfoHolder.OutlineBlinkSpeed == aaBlinkSpeed.Fast)
								{
									statusPen = m_outlineBlinkPen;
								}
							}

							// Either pen can be null, for example when no color was given, and
							// then nothing is drawn.
							if (statusPen != null && m_transformedOutlinePath != null)
							{								
								g.DrawPath(statusPen, m_transformedOutlinePath);
							}
						}
						catch 
						{}
						finally
						{
							g.Clip = oldClip;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reset dock settings
		/// </summary>
		internal void ResetDockSettings ()
		{
			// The current base rectangle is recorded as the original before docking is turned off.
			m_originalBaseRect = m_baseRect;			
            Dock = DockStyle.None;          
		}

		/// <summary>
		/// Gets the border region for selection halo and other features that are outside the
		/// standard boundaries of the element.
		/// </summary>
		/// <param name="lineWeight"></param>
		/// <param name="innerOffset"></param>
		/// <param name="outerOffset"></param>
		/// <returns></returns>
		protected virtual Region GetBorderRegion(int lineWeight, float innerOffset, float outerOffset)
		{
			// The result is the widened region at outerOffset minus the filled body (closed shapes
			// only) minus the widened region at innerOffset; open shapes keep the area around the
			// line inside the inner band out only by the inner widening. The caller owns the
			// region, and null means building failed.
			Region borderRegion = null;

			try
			{
				if (m_transformedPath == null)
					m_transformedPath = GetPath();

				if (m_transformedPath != null)
				{
					borderRegion = GetWidenedRegion(lineWeight, outerOffset);

					if (borderRegion != null)
					{
						if (!m_isOpenShape)
						{
							// Winding mode fills every enclosed area, including self-overlaps, so
							// the whole body is cut out; the original mode is put back because
							// m_transformedPath is shared by other methods.
							FillMode originalFillMode = m_transformedPath.FillMode;
						
							m_transformedPath.FillMode = FillMode.Winding;
							using (Region bodyRegion = new Region(m_transformedPath))
							{
								borderRegion.Exclude(bodyRegion);
							}
							
							m_transformedPath.FillMode = originalFillMode;
						}

						// Removing the inner widening leaves only the band between the two
						// offsets.
						using (Region interiorRegion = GetWidenedRegion(lineWeight, innerOffset))
						{
							if (interiorRegion != null)
								borderRegion.Exclude(interiorRegion);
						}
					}
				}
			}
			catch
			{}
			
			return borderRegion;
		}

		/// <summary>
		/// The default shape is the base rectangle, moved by m_rft's matrix when one is set; the
		/// caller owns the new path.
		/// </summary>
		protected virtual GraphicsPath GetPath()
		{
			GraphicsPath tempPath = new GraphicsPath();

			tempPath.AddRectangle(m_baseRect);

			if (m_rft != null)
			{
				tempPath.Transform(m_rft.m_matrix);
			}

			return tempPath;
		}

		/// <summary>
		/// Turns the widened path into a region, then disposes the temporary path unless
		/// GetWidenedPath fell back to the shared m_transformedPath, which must stay alive. Returns
		/// null on any exception.
		/// </summary>
		internal virtual Region GetWidenedRegion(int lineWeight, float border)
		{
			try
			{
				GraphicsPath widenedPath = GetWidenedPath(lineWeight, border);
				try
				{
					return new Region(widenedPath);
				}
				finally
				{
					if (widenedPath != null && widenedPath != m_transformedPath)
						widenedPath.Dispose();
				}
			}
			catch
			{}

			return null;		
		}

		/// <summary>
		/// Widens a clone of the cached path with a pen of lineWeight plus twice the border,
		/// truncated to an integer; weight 1 and border 4.5 give a 10-unit pen, 5 units on each
		/// side of the path.
		/// </summary>
		internal virtual GraphicsPath GetWidenedPath(int lineWeight, float border)
		{	
			if (m_transformedPath == null)
			{
				m_transformedPath = GetPath();
			}

			if (m_transformedPath != null)
			{
				try
				{
					GraphicsPath widenedPath = m_transformedPath.Clone() as GraphicsPath;

					int penWidth = (int)(lineWeight + 2 * border);
					// Color.Empty is enough because the pen only shapes the path and never draws.
					using (Pen widenPen = new Pen(Color.Empty, penWidth))
					{
						widenPen.LineJoin = LineJoin.Round;
						widenPen.EndCap = LineCap.Round;
						widenPen.StartCap = LineCap.Round;

						if (this.m_lineStyleData != null && this.m_lineStyleData.m_hasLineEnds)
						{
							this.SetEndCapsForBorderPen(widenPen, penWidth);
						}

						widenedPath.Widen(widenPen);

						return widenedPath;
					}
				}
				catch
				{}
			}

			// When widening fails, the shared unwidened path itself is returned, so callers must
			// not dispose it.
			return m_transformedPath;
		}

        /// <summary>
        /// Builds m_outlineBlinkPen and m_outlinePen from the holder's line pattern, the given
        /// width and each color, disposing any previous pen first; the temporary line style is
        /// disposed once the pen exists.
        /// </summary>
        protected void SetOutlinePen(int penWidth, aaStatusInfoHolder p_statusInfoHolder)
		{
			if (p_statusInfoHolder!=null)										
			{
                if (p_statusInfoHolder.OutlineBlinkEnabled && p_statusInfoHolder.OutlineBlinkColor != null)
				{
					if (m_outlineBlinkPen != null)
					{
						m_outlineBlinkPen.Dispose();
						m_outlineBlinkPen = null;
					}

                    aaLineStyle blinkLineStyle = new aaLineStyle(p_statusInfoHolder.OutlineLinePattern, penWidth, p_statusInfoHolder.OutlineBlinkColor);
                    m_outlineBlinkPen = this.CreatePen(blinkLineStyle);
                    blinkLineStyle.Dispose();

					// Dash entries are divided by half the pen width and the array is assigned
					// back; width 4 turns a pattern of 6 and 2 into 3 and 1.
					if (m_outlineBlinkPen != null && m_outlineBlinkPen.DashStyle != DashStyle.Solid)
					{
						float[] pattern = m_outlineBlinkPen.DashPattern;
						if (pattern != null && pattern.Length > 0)
						{
							for (int i = 0; i < pattern.Length; ++i)
							{
								pattern[i] = pattern[i] / (penWidth * 0.5f);
							}

							m_outlineBlinkPen.DashPattern = pattern;
						}
					}
				}

                if (p_statusInfoHolder.OutlineEnabled && p_statusInfoHolder.OutlineLineColor != null)
				{
					if (m_outlinePen != null)
					{
						m_outlinePen.Dispose();
						m_outlinePen = null;
					}

                    aaLineStyle outlineLineStyle = new aaLineStyle(p_statusInfoHolder.OutlineLinePattern, penWidth, p_statusInfoHolder.OutlineLineColor);
                    m_outlinePen = this.CreatePen(outlineLineStyle);
                    outlineLineStyle.Dispose();

					// The normal outline pen gets the same dash scaling as the blink pen.
					if (m_outlinePen != null && m_outlinePen.DashStyle != DashStyle.Solid)
					{
						float[] pattern = m_outlinePen.DashPattern;
						if (pattern != null && pattern.Length > 0)
						{
							for (int i = 0; i < pattern.Length; ++i)
							{
								pattern[i] = pattern[i] / (penWidth * 0.5f);
							}

							m_outlinePen.DashPattern = pattern;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the given point is either within the bounds of the shape or
		/// is closely associated with the shape such as the bounding halo.
		/// drawn for the shape.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public virtual bool HitTest( PointF point)
		{
			// Public hit test that also counts points inside a closed shape's fill.
			return HitTest_Internal( point,true);
		}

		/// <summary>
		/// Determines wheter the given point is either within the bounds of the shape or
		/// is closely associated with the shape such as the bounding halo.
		/// drawn for the shape.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		protected virtual bool HitTest_Internal( PointF point,bool includeFillArea)
		{
			// Nothing is hit without a container; at runtime hidden elements are also skipped,
			// while in design mode they stay hittable.
			if (m_container == null || (m_container.DesignMode == aaDesignMode.Runtime && m_visible == false))
			{
				return false;
			}

			// True when shared data exists and either no halo is shown or the halo follows the
			// shape; false when only the rectangular halo is on or there is no shared data, and
			// then the whole bounds rectangle counts as a hit below.
			bool bBoundingHaloEnabled = (
				m_sharedAmbientData != null && 
				(
				m_sharedAmbientData.ShowHalo == false && 
				m_sharedAmbientData.HaloFollowsShape == false ||
				m_sharedAmbientData.HaloFollowsShape == true)
				);

			// Six screen units converted to drawing units, so at zoom 2 the minimum size is 3.
			float minObjectSize = 6f / m_owningContainer.ZoomScale;

            // Handle the case where a text object is empty, its height is the minimum and its width
            // is zero. In this case, hit testing for the object will fail unless a bounding halo or other
            // status is enabled for the object.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime &&
                (this is aaText) &&
                m_textStyleData != null && m_textStyleData.m_formattedText == string.Empty)
            {
                // At runtime empty text gets a hit box the size of one "W" (or 6x6 for small or
                // missing fonts) at the bounds' location, grown 6 on every side; a 6x6 box becomes
                // 18x18, and a hit also sets the repaint area.
                aaRectangleStruct rect = m_visualBounds;
                if (m_textStyleData.m_font != null && m_textStyleData.m_font.Size > 6)
                {
                    rect.Size = m_textStyleData.m_font.GetTextSize(m_owningContainer.m_measureStringGraphics, "W", true);
                }
                else
                {
                    rect.Size = new SizeF(6, 6);
                }
                rect.Inflate(6, 6);

                if (rect.Contains(point))
                {
                    m_invalidateRect = new aaRectangleStruct((RectangleF)rect);            
				    m_invalidateRect.Inflate(10, 10);
				    return true;
                }
            }

			// Thin elements and the rectangular-halo case test a rectangle whose too-small sides
			// are widened to the minimum around their center; width 2 at X 10 with minimum 6
			// becomes X 8, width 6. A miss here falls through to the path tests rather than
			// returning false.
			if (m_visualBounds.Width < minObjectSize || 
				m_visualBounds.Height < minObjectSize ||
				bBoundingHaloEnabled == false)
			{
				aaRectangleStruct rect = m_visualBounds;

				if (m_visualBounds.Width < minObjectSize)
				{
					rect.X = rect.X + (rect.Width / 2 - minObjectSize/2);
					rect.Width = minObjectSize;
				}

				if (m_visualBounds.Height < minObjectSize)
				{
					rect.Y = rect.Y + (rect.Height / 2 - minObjectSize/2);
					rect.Height = minObjectSize;
				}

				if (rect.Contains(point))
				{
					return true;
				}				
			}
            else if (m_isOpenShape && this.m_lineStyleData != null && this.m_lineStyleData.m_lineStyle != null &&
                m_lineStyleData.m_lineStyle.Weight < minObjectSize)
            {
                // Thin open lines get bounds inflated by the gap between the minimum and the
                // weight; weight 1 with minimum 6 adds 5 on each side, and points outside are
                // rejected early.
                aaRectangleStruct rect = m_visualBounds;
                float incrSize = minObjectSize - m_lineStyleData.m_lineStyle.Weight;
                rect.Inflate(incrSize, incrSize);
                if (!rect.Contains(point))
                {
                    return false;
                }
            }
			else if (!m_visualBounds.Contains(point)) // used by dimensions
			{
				// Other elements reject points outside the visual bounds before the costlier path
				// tests.
				return false;
			}
            
            // Handle case where visualpath is defined, such as dimensions, which may 
			// include more than the plain path defined by rect of this element. If
			// visual path exists use it instead of the current path for the element.
			GraphicsPath visualPath = this.VisualPath;
			// A hit on the visual path is enough; otherwise the test goes on with the element's
			// own path.
			if (visualPath != null && visualPath.IsVisible(point))
			{
				return true;
			}

			GraphicsPath path = this.Path;
			if (path == null)
			{
				return false;
			}

			Region hitRegion;

			// Open shapes are only tested here when their line is thinner than the minimum;
			// thicker open lines that reach this point return false.
			if (m_isOpenShape) 
			{
                if (this.m_lineStyleData != null && this.m_lineStyleData.m_lineStyle != null &&
                    m_lineStyleData.m_lineStyle.Weight < minObjectSize)
                {
                    // For open shapes with thin lines - inflate the size of hottrack area.
				    using (GraphicsPath hitPath = path.Clone() as GraphicsPath)
				    {
                        using (Pen widenPen = new Pen(Color.Empty, minObjectSize))
					    {
						    try
						    {
                                // A failed widening is ignored and the point is then tested
                                // against the unwidened path.
                                hitPath.Widen(widenPen);
						    }
						    catch
						    {}

                            if (hitPath.IsVisible(point))
                            {
                                return true;
                            }
					    }	
				    }	
                }
			}
			else if (includeFillArea)
			{
                // Closed shapes are hit by their fill only when includeFillArea is true; otherwise
                // they return false at this point.
                using(hitRegion = new Region(path))
                {
				    if (hitRegion.IsVisible(point))
				    {
				        return true;
				    }
                }
			}
			
			return false;
		}

		/// <summary>
		/// Tests whether the given point is within a small vicinity of the visual bounds.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		protected virtual bool IsPointInVicinity( PointF point)
		{
			// Only thin bounds are extended: 5 units on the thin sides, so height 2 and width 50
			// become a 12-unit-high box. Bounds at least 5 in both directions always return false,
			// even for a point inside them.
			aaRectangleStruct rect = m_visualBounds;
			if (m_visualBounds.Height<5f && m_visualBounds.Width<5f)
			{
				rect.Inflate(5f, 5f);
				if (rect.Contains(point))
				{
					return true;
				}
			}
			else if (m_visualBounds.Height < 5f)
			{
				rect.Inflate(0,5f);
				if (rect.Contains(point))
				{
					return true;
				}
			}
			else if (m_visualBounds.Width < 5f)
			{
				rect.Inflate(5f,0);
				if (rect.Contains(point))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A text representation of this type of object.
		/// </summary>
		/// <returns></returns>
		public override string ToString() 		
		{
			// With shared data the name gets its message text as a prefix.
			if (m_sharedAmbientData != null)
			{
				return m_sharedAmbientData.GraphicElementNameMsg + m_name;
			}
			return m_name;
		}

		/// <summary>
		/// Gets the line weight of the elemnt.
		/// </summary>
		/// <returns></returns>
		public virtual int GetElementLineWeight()
		{
			// Elements without line style data report a weight of 1.
			if (m_lineStyleData != null)
			{
				return m_lineStyleData.LineWeight;
			}
			return 1;
		}

		/// <summary>
		/// Adds this element to the given list.
		/// </summary>
		/// <param name="list"></param>
		public virtual void GetElements(List<aaGraphicElement> list)
		{
			// Adds only this element to the list.
			list.Add(this);
		}

		internal void ResyncLocaleMgr()
		{
			// Returns without change when there is no locale manager or no entry for this
			// element's ID.
			aaLocaleManager localeMgr = LocaleManager;
			if (localeMgr == null)
				return;

			if (!localeMgr.Values.ContainsKey(this.ElementID))
				return;

			aaLocalizedElement objLocalizedInfo = localeMgr.Values[this.ElementID];
			if (objLocalizedInfo != null && m_animations != null) 
			{
				// Property change events are held while the animations take the localized values.
				SuspendPropertyChangeEvents();
				m_animations.ResyncLocale(objLocalizedInfo);
				ResumePropertyChangeEvents();
			}
		}

		internal virtual void GetLocalizedContainerText(aaLocalizedElementLocale translationItem)
		{
			if (translationItem == null)
				return;
		}

		internal virtual void SetLocalizedContainerText(aaLocalizedElementLocale translationItem)
		{
			if (translationItem == null)
				return;
		}	

		public virtual bool GetSubstitutableStrings(aaSubstitutableStringsList substitutableStrings)
		{
			// Returns false only for a null list; it returns true even when there is no locale
			// manager.
			if(substitutableStrings == null)
			{
				return false;
			}
			aaLocaleManager locManager = this.LocaleManager;
			if (locManager != null)
			{
				locManager.GetSubstitutableStrings(this, substitutableStrings);
				
			}
			return true;
		}


		/// <summary>
		/// Returns true if this object contains text that may be localized. If
		/// the object does not support localized text the return value will be 
		/// false.
		/// </summary>
		[Browsable(false)]
		internal virtual bool HasLocalizableText
		{
			get
			{
				// Font elements always count as localizable; others depend on their animations.
				if (this is IFontElement)
				{
					return true;
				}
				if (m_animations == null)
				{
					return false;
				}
				else
				{
					return  m_animations.HasLocalizableText;
				}
			}
		}
		/// <summary>
		/// Applies localized text to the animations, then, unless scripts are already being
		/// applied, chooses either the locale's default font or the element's stored font, and
		/// finally puts a text box's AutoScale back.
		/// </summary>
		internal virtual void SetLocalizedContent(aaLocalizedElementLocale translationItem)
		{
			if (translationItem == null)
				return;
			
			// Captured before any text or font changes so the end of the method can restore it.
			bool bTextBoxAutoScaleStateOld = false;
			bool bTextBoxObject = false;

			if (this is aaTextBox)
			{	aaTextBox textboxObject = this as aaTextBox;
				
				bTextBoxAutoScaleStateOld = textboxObject.AutoScale;
				bTextBoxObject = true;
			}

            // Read before the animations change; when already set, only animation text is applied
            // and all font handling is skipped.
            bool bAlreadyApplyingScripts = m_applyingSS;

			if (m_animations != null)
			{
				SuspendPropertyChangeEvents();
				m_animations.SetLocalizedText(translationItem);
				ResumePropertyChangeEvents();
			}
           	if (!bAlreadyApplyingScripts)
			{
			IFontElement fontElement = this as IFontElement;
			aaEmbeddedClientControl clientControl = this as aaEmbeddedClientControl;
			// Fonts are handled for font elements other than embedded client controls, and only
			// when the translation holds a font entry.
			if (fontElement != null && clientControl == null)
			{
				aaElementFontLocalizations localFont = translationItem[aaLocalizedElementTypes.ElementFont] 
                                                                            as aaElementFontLocalizations;
				if (localFont != null)
				{
					aaLocaleManager locManager = null;

					bool bFontChangeAnimationNotActive = true;
					bool autoFontSizeNotActive = true;

					// Find the correct locale manager to use for this element.
					if (m_container.DesignMode == aaDesignMode.Runtime)
					{
                        // At runtime the locale manager comes from the topmost embedded symbol's
                        // container; without one locManager stays null, which rules out the
                        // default-font branch below.
                        aaGraphicContainer graphicContainer = this.GetTopMostParentEmbbededSymbol();                                        
						if (graphicContainer != null)
						{
							// Use embedded container
							locManager = graphicContainer.LocaleManager;
						}						
						// Verify that we don't need to change the font for a Font Change animation.
						aaAnimation fontChangeAnimation = this.Animations[aaAnimationType.TextChangeColor];
						// An active TextChangeColor animation blocks every locale font change at
						// runtime.
						if (fontChangeAnimation != null && fontChangeAnimation.IsActive)
						{
							bFontChangeAnimationNotActive = false;
						}

						if (this is aaText)
						{
							if (bFontChangeAnimationNotActive)
							{
								aaText textObject = this as aaText; 
								if (textObject != null)
								{
									// When this flag is false, or a Height animation is active,
									// the font size is later derived from the base rectangle's
									// height.
									autoFontSizeNotActive = textObject.m_isOKToUseLocaleFontHeight;

									if (autoFontSizeNotActive)
									{
										// Verfify that we don't need to change the size for a "Height" animation.
										fontChangeAnimation = this.Animations[aaAnimationType.Height];
										if (fontChangeAnimation != null && fontChangeAnimation.IsActive)
										{
											autoFontSizeNotActive = false;
										}
									}
								}
							}
						}
					}
					else 
					{
						// In design mode the parent container's manager is used, or the element's
						// own when there is no parent.
						if (ParentContainer != null)
							locManager = ParentContainer.LocaleManager;
						else
							locManager = LocaleManager;
					}

					if (bFontChangeAnimationNotActive)
					{
                        // Don't adjust the fonts across locales in these scenarios"
                        // 1. If the secondary locale has a couple of locales with fonts and the top locale does not, then we dont have to change the font.
                        // 2. We have primary language and secondary language with differing font types. In that case, we should not
                        // adjust the font when we are checking the primary. Because this should stay as the primary font
                        int primaryLCID = 0;
                        // primaryLCID comes from locManager first and is replaced by the element's
                        // own manager's value when that exists.
                        if (locManager != null)
                        {
                            primaryLCID = locManager.PrimaryLCID;
                        }
                        if (LocaleManager != null)
                        {
                            primaryLCID = LocaleManager.PrimaryLCID;   
                        }
						// The default-font branch needs a real translation, no per-element font
						// override and a current locale other than the primary one.
						if (isItemTranslated(translationItem) && localFont.isFontOverridden == false &&
                            locManager != null && (locManager.CurrentLCID != primaryLCID))
						{
							aaFont oldRuntimeFont = fontElement.Font;

							float defaultFontSize = oldRuntimeFont.Size;
							FontStyle defaultFontStyle = oldRuntimeFont.Style;
							// The locale's default font name is combined with the size and style
							// of the stored font value when present, otherwise of the current
							// runtime font.
							string defaultFontName = locManager.GetDefaultFont(locManager.CurrentLCID);
							aaFontType oldFont = localFont.GetValue();

							if (oldFont != null && oldFont.Value != null)
							{
								defaultFontSize = oldFont.Value.Size;
								defaultFontStyle = oldFont.Value.Style;
							}

							// Update the default font
							aaFont defaultFont = new aaFont(defaultFontName, 
															defaultFontSize, 
															defaultFontStyle, 
															GraphicsUnit.Point,
															oldRuntimeFont.ScriptCharset,
															oldRuntimeFont.VerticalFont);

							// check whether we should resize the text
							if (!autoFontSizeNotActive)
							{
								// The string type is worked out once and kept in the text style
								// data.
								if (m_textStyleData.m_StringType == aaFontStringType.UNKNOWN)
									m_textStyleData.m_StringType = aaFont.GetStringType(m_textStyleData.m_formattedText);

								// Picks the point size whose text fits the base rectangle's
								// height, and the font is rebuilt at that size.
								float fMaxSize = defaultFont.PixelsToPointSize(m_baseRectLocal.Height,
																				  m_textStyleData.m_StringType);
								defaultFont.Dispose();
								defaultFont = new aaFont(defaultFontName, 
									fMaxSize, defaultFontStyle, GraphicsUnit.Point, oldRuntimeFont.ScriptCharset,
                                    oldRuntimeFont.VerticalFont);
							}

							// Temporarily suspend the events as update of fonts does not mean property changed
							SuspendPropertyChangeEvents();
							// Reset the font
							fontElement.Font = defaultFont;
							ResumePropertyChangeEvents();

                            if (oldFont != null)
                            {
                                oldFont.Dispose();
                                oldFont = null;
                            }
						}						
						else
						{
							// An overridden font uses the element's own stored value; otherwise
							// the primary locale's font entry is used.
							aaFontType runtimeFont = null;
							// Update the font - either to element's highlight for runtime
							if (localFont.isFontOverridden == true)
							{
								runtimeFont = localFont.GetValue();
							}
							else
							{						
								aaLocalizedElementLocale primaryLocale = translationItem.PrimaryLocale;
								aaElementFontLocalizations highlightFontLocalizations = 
                                    primaryLocale[aaLocalizedElementTypes.ElementFont] 
                                    as aaElementFontLocalizations;
								runtimeFont = highlightFontLocalizations.GetValue();
							}
							// Nothing is applied when the font is missing or empty, or the element
							// has no text style data.
							if (runtimeFont != null && !runtimeFont.IsEmpty() &&
									this.m_textStyleData != null && (object)runtimeFont.Value != null &&
                                    runtimeFont.Value.Font != null)
							{								
								// A clone is applied so the disposal of runtimeFont below does not
								// affect the element's new font.
								aaFont newRuntimeFont = runtimeFont.Value.Clone();

								// check whether we should resize the text
								if (!autoFontSizeNotActive)
								{
									if (m_textStyleData.m_StringType == aaFontStringType.UNKNOWN)
										m_textStyleData.m_StringType = aaFont.GetStringType(m_textStyleData.m_formattedText);

									float fMaxSize = newRuntimeFont.PixelsToPointSize(
										m_baseRectLocal.Height,	m_textStyleData.m_StringType);
									newRuntimeFont.Dispose();
									
									newRuntimeFont = new aaFont(runtimeFont.Value.Name, 
												                fMaxSize, runtimeFont.Value.Style, runtimeFont.Value.Unit,
                                                                runtimeFont.Value.Font.GdiCharSet,
                                                                runtimeFont.Value.Font.GdiVerticalFont);
								}

								// Temporarily suspend the events as update of fonts does not mean property changed
								SuspendPropertyChangeEvents();
								// This font value is with highlight
								fontElement.Font = newRuntimeFont;
								ResumePropertyChangeEvents();
							}

                            if (runtimeFont != null)
                            {
                                runtimeFont.Dispose();
                                runtimeFont = null;
                            }
						}
					}
				}
			}
			}
			
                        // Set this back to its old value so we don't have a partial rewrite of the object
			
						if (bTextBoxObject)
						{	
							// Restores the AutoScale value saved at the start, with property
							// change events held.
							aaTextBox textboxObject = this as aaTextBox;
							if (textboxObject != null)
							{
								SuspendPropertyChangeEvents();
								textboxObject.AutoScale = bTextBoxAutoScaleStateOld;
								ResumePropertyChangeEvents();
							}
						}
			
		}

		/// <summary>
		/// Returns true when any relevant localized string holds its own translation instead of the
		/// primary one. Only the first matching kind is checked, in order: radio button, list box
		/// and combo box lists, then checkbox, edit box, value display and user input, and
		/// otherwise the plain text element.
		/// </summary>
		private bool isItemTranslated(aaLocalizedElementLocale translationItem)
		{
			bool isItemLocalized = false;

			aaLocaleItemSingleValue<aaGenericBase> objLocalizedTextInfo = null;
			aaListAnimationLocalizations objLocalListizedInfo = null;

			bool bListAnimationValue = false;

			if (translationItem != null)
			{
				// localized text info is descendent of aaFontType ... but the specific element type member of it alone 
                // will be valid...
				if (translationItem.Contains(aaLocalizedElementTypes.RadioButtonAnimation))
				{
					// For list animations the check looks at every list item below.
					objLocalListizedInfo = translationItem[aaLocalizedElementTypes.RadioButtonAnimation] 
                                                                as aaListAnimationLocalizations;					
					bListAnimationValue = true;
				}
				else if (translationItem.Contains(aaLocalizedElementTypes.ListBoxAnimation))
				{
					objLocalListizedInfo = translationItem[aaLocalizedElementTypes.ListBoxAnimation] 
                                                                as aaListAnimationLocalizations;
					bListAnimationValue = true;
				}
				else if (translationItem.Contains(aaLocalizedElementTypes.ComboBoxAnimation))
				{
					objLocalListizedInfo = translationItem[aaLocalizedElementTypes.ComboBoxAnimation] 
                                                            as aaListAnimationLocalizations;
					bListAnimationValue = true;
				}
				// checkbox animation
				else if (translationItem.Contains(aaLocalizedElementTypes.CheckBoxAnimation))
				{
					aaCheckboxAnimationLocalizations objLocalCheckboxAnimInfo = 
                        translationItem[aaLocalizedElementTypes.CheckBoxAnimation] as aaCheckboxAnimationLocalizations;					
					// Checkbox and edit box animations test only their single string.
					objLocalizedTextInfo = objLocalCheckboxAnimInfo[aaCheckBoxAnimationLocalizedTypes.CheckBoxString];					
				}
				else if (translationItem.Contains(aaLocalizedElementTypes.EditBoxAnimation))
				{
					aaEditboxAnimationLocalizations objEditAnimLocalInfo = 
                        translationItem[aaLocalizedElementTypes.EditBoxAnimation] as aaEditboxAnimationLocalizations;					
					objLocalizedTextInfo = objEditAnimLocalInfo[aaEditBoxAnimationLocalizedTypes.EditBoxString];					
				}
				else if (translationItem.Contains(aaLocalizedElementTypes.ValueDisplayAnimation))
				{
					aaValueDisplayAnimationLocalizations objValueDisplayAnimInfo = 
                        translationItem[aaLocalizedElementTypes.ValueDisplayAnimation] as aaValueDisplayAnimationLocalizations;
					
					if (objValueDisplayAnimInfo.Contains(aaValueDisplayAnimationLocalizedTypes.FalseMessage))
					{
						objLocalizedTextInfo = objValueDisplayAnimInfo[aaValueDisplayAnimationLocalizedTypes.FalseMessage];						
						// A false or true message with its own translation returns true at once;
						// otherwise the element's text entry decides.
						if (objLocalizedTextInfo != null && !objLocalizedTextInfo.PrimaryHoldsTranslation)
							return true;
					}
					if (objValueDisplayAnimInfo.Contains(aaValueDisplayAnimationLocalizedTypes.TrueMessage))
					{
						objLocalizedTextInfo = objValueDisplayAnimInfo[aaValueDisplayAnimationLocalizedTypes.TrueMessage];
						if (objLocalizedTextInfo != null && !objLocalizedTextInfo.PrimaryHoldsTranslation)
							return true;
					}					
					// Without a text element the result is false, even when messages exist but all
					// hold the primary text.
					if (translationItem.Contains(aaLocalizedElementTypes.TextElement) == false)			
						return false;
					
					aaTextElementLocalizations textElementLocalizations = 
                            translationItem[aaLocalizedElementTypes.TextElement] as aaTextElementLocalizations;
					
					if (textElementLocalizations != null)
					{
						objLocalizedTextInfo = textElementLocalizations[aaTextElementLocalizedTypes.Text];
					}
					else
					{
						return false;
					}
				}
				else if (translationItem.Contains(aaLocalizedElementTypes.UserInputAnimation))
				{
					aaUserInputAnimationLocalizations objUserInputAnimInfo = 
                        translationItem[aaLocalizedElementTypes.UserInputAnimation] as
                                                                aaUserInputAnimationLocalizations;
					
					// User input animations follow the same order as value displays: false
					// message, true message, then the element's text.
					if (objUserInputAnimInfo.Contains(aaUserInputAnimationLocalizedTypes.FalseMessage))
					{
						objLocalizedTextInfo = objUserInputAnimInfo[aaUserInputAnimationLocalizedTypes.FalseMessage];						
						if (objLocalizedTextInfo != null && !objLocalizedTextInfo.PrimaryHoldsTranslation)
							return true;
					}
					if (objUserInputAnimInfo.Contains(aaUserInputAnimationLocalizedTypes.TrueMessage))
					{
						objLocalizedTextInfo = objUserInputAnimInfo[aaUserInputAnimationLocalizedTypes.TrueMessage];
						if (objLocalizedTextInfo != null && !objLocalizedTextInfo.PrimaryHoldsTranslation)
							return true;
					}					
					if (translationItem.Contains(aaLocalizedElementTypes.TextElement) == false)
						return false;
					
					aaTextElementLocalizations textElementLocalizations = 
                                                translationItem[aaLocalizedElementTypes.TextElement] 
                                                as aaTextElementLocalizations;

					if (textElementLocalizations != null)
					{
						objLocalizedTextInfo = textElementLocalizations[aaTextElementLocalizedTypes.Text];
					}
					else
					{
						return false;
					}
				}
				else 
				{
					// All other elements are judged only by their text element's Text entry.
					if (translationItem.Contains(aaLocalizedElementTypes.TextElement) == false)
						return false;
					
					aaTextElementLocalizations textElementLocalizations = 
                                                translationItem[aaLocalizedElementTypes.TextElement] 
                                                                                as aaTextElementLocalizations;
					if (textElementLocalizations != null)
					{
						objLocalizedTextInfo = textElementLocalizations[aaTextElementLocalizedTypes.Text];
					}
				}

				if (bListAnimationValue && objLocalListizedInfo != null)
				{
					// One list item with its own translation is enough to count the whole list as
					// translated.
					for (int i=0; i < objLocalListizedInfo.Count; i++)
					{
						if (objLocalListizedInfo[i].PrimaryHoldsTranslation == false)
						{
							isItemLocalized = true;
							break;
						}
					}
				}
				else
				{
					if (objLocalizedTextInfo != null && objLocalizedTextInfo.PrimaryHoldsTranslation == false)
						isItemLocalized = true;
				}
			}

			return isItemLocalized;
		}
	}

}
