namespace ElleLix.Visualization.GraphicLibrary
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using ElleLix.Diagnostics;
	using ElleLix.MessageExchange;
	using ElleLix.Scripting;
	using ElleLix.Visualization.GraphicLibrary.Common;
	using ElleLix.Visualization.GraphicLibraryInternal;
	using ElleLix.Visualization.GraphicLibraryPublic;

	#region aaGraphicElement class

	#region aaGraphicElement class
	/// <summary>
	/// aaGraphicElement is a base class for all graphic objects. 
	/// Collection of graphic elements represent arbitrary drawing.
	/// </summary>
	public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor, IScriptable2, IScriptable, IArrangedElement
	{
		#region Runtime Properties

        /// <summary>
        /// Used to update the fillstlye or line colors. Apply the new gradient 
        /// </summary>
        /// <param name="p_brush">existing linear brush to update specific to this element</param>
        /// <param name="p_brushType">brushtype for this fillstyle</param>
        /// <param name="p_gradientFill">this will have the new changes applied on the brush</param>
        internal void UpdateGradientBrush(Brush p_brush, aaBrushType p_brushType, aaGradientFill p_gradientFill)
        {
            if (p_brush == null || p_gradientFill == null)
                return;

            Brush l_brush = p_brush;

            bool l_IsLineGradient = (p_brushType == aaBrushType.LineBrush);
            bool l_IsTextGradient = (p_brushType == aaBrushType.TextBrush ||
                p_brushType == aaBrushType.StatusTextBrush || p_brushType == aaBrushType.StatusBlinkTextBrush);

            aaRectangleStruct baseRect = m_baseRect;
            if (l_IsLineGradient)
            {
                baseRect = m_baseVisualBounds;
                // Line gradients work on a clone, so the caller's brush keeps its transform. The
                // clone reaches the pen only through UpdatePenBrush below, so leaving out that
                // call drops the update.
                l_brush = p_brush.Clone() as Brush;
            }

            // Assure that gradient is applied appropriately.
            // Arc OBJ base rect is for the entire ellipse, not the arc
            // treat it as special case
            if (this is aaArc)
            {
                if (p_gradientFill.m_gradientType == aaGradientType.Radial ||
                    p_gradientFill.m_gradientType == aaGradientType.PointBased)
                {
                    baseRect = (this as aaArc).DrawingRect;
                }
            }
            
            if (l_IsTextGradient)
            {
                // -----------------------------------------
                // Add in support for assuring that gradient is appropriately applied to rotated text
                // -----------------------------------------
                // If we aren't rotated then we don't need to do any further recalculations
                aaRectangleStruct localBaseRect = m_baseRect;
                if (m_rft != null)
                {
                    using (aaMatrix rotMatrix = new aaMatrix())
                    {
                        // rotate by inverse of current rotation
                        rotMatrix.RotateAt(m_angle * -1, aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]), MatrixOrder.Prepend);
                        // The bounding points are cloned because TransformPoints rewrites the
                        // array in place. Passing m_boundingPoints directly would corrupt the
                        // element's own geometry.
                        aaPointF[] localboundingPoints = m_boundingPoints.Clone() as aaPointF[];
                        rotMatrix.TransformPoints(localboundingPoints);
                        localBaseRect = aaMath.GetBounds(localboundingPoints);
                    }
                }
                // apply any transformations for the text.
                baseRect = ApplyAdditionalTextRectTransformations(localBaseRect);
                // -----------------------------------------
            }

            if (!l_IsLineGradient && !l_IsTextGradient)
            {
                if (m_fillStyleData != null && 
                    m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds &&
                    !l_IsTextGradient && p_gradientFill.m_gradientType != aaGradientType.PointBased)
                {
                    baseRect = m_boundingRect;
                }
            }


            if (l_IsLineGradient)
            {
                // Line gradients grow by one pixel on every side, so the gradient also covers the
                // outer half of the pen stroke.
                baseRect.X = baseRect.X - 1;
                baseRect.Y = baseRect.Y - 1;
                baseRect.Width = baseRect.Width + 2;
                baseRect.Height = baseRect.Height + 2;
            }
            else
            {
                // Fill and text gradients grow asymmetrically, by two pixels left, one right and
                // one top and bottom. Any change here shifts where gradient stops land on every
                // filled shape.
                baseRect.X = baseRect.X - (float)2.0;
                baseRect.Y = baseRect.Y - 1;
                baseRect.Width = baseRect.Width + (float)3.0;
                baseRect.Height = baseRect.Height + (float)2.0;
            }

            if (l_brush is LinearGradientBrush)
            {
                LinearGradientBrush brush = l_brush as LinearGradientBrush;
                if (brush != null)
                {
                    // The transform is reset first because this method runs repeatedly on the same
                    // brush. Without the reset, each call would stack onto the transforms of
                    // earlier calls.
                    brush.ResetTransform();
                    if (!l_IsLineGradient && !l_IsTextGradient &&
                        m_fillStyleData != null && 
                        m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds &&
                        m_rft != null)
                            brush.MultiplyTransform(m_rft.InvertedMatrix);

                    RectangleF rfBaseRect = brush.Rectangle;
                    // Ratio between the target rect and the rect the brush was built on. A
                    // zero-width brush rectangle gives an infinite scale.
                    float fScaleX = baseRect.Width/rfBaseRect.Width;
                    float fScaleY = baseRect.Height/rfBaseRect.Height;

                    brush.TranslateTransform(baseRect.X - rfBaseRect.X, baseRect.Y - rfBaseRect.Y);
                    // The integer offset cancels the shift the scale applies to the brush's own
                    // origin. Example: origin X 10 with scale 2 lands at 20, so the brush is moved
                    // back by 10 before scaling.
                    int iOldPenOffsetX = (int) (rfBaseRect.X*fScaleX - rfBaseRect.X);
                    int iOldPenOffsetY = (int) (rfBaseRect.Y*fScaleY - rfBaseRect.Y);
                    brush.TranslateTransform(-iOldPenOffsetX, -iOldPenOffsetY);

                    brush.ScaleTransform(fScaleX, fScaleY);
                    // The transform captured when the brush was created, such as the gradient
                    // direction rotation, is applied last, so it acts in the brush's original
                    // space.
                    if (p_gradientFill.m_initialTransform != null)
                    {
                        brush.MultiplyTransform(p_gradientFill.m_initialTransform);
                    }

                    // update linepen, if necessary
                    if (p_brushType == aaBrushType.LineBrush)
                    {
                        if (m_lineStyleData != null)
                        {
                            m_lineStyleData.UpdatePenBrush(brush);
                        }
                    }
                }
            }
            else if (l_brush is PathGradientBrush)
            {
                PathGradientBrush brush = l_brush as PathGradientBrush;
                if (brush != null)
                {
                    brush.ResetTransform();

                    // account for rotation
                    if (!l_IsLineGradient && !l_IsTextGradient && 
                        m_fillStyleData != null && 
                        m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds &&
                        !l_IsTextGradient && p_gradientFill.m_gradientType != aaGradientType.PointBased && m_rft != null)
                            brush.MultiplyTransform(m_rft.InvertedMatrix);

                    // GE assumes that the gradient is to be drawn from smallest dimension, however we are applying on (-45) longest dimension side. 
                    // calculate width and height for a radial and adjust accordingly.

                    // radial and point based gradients require some recalculation of the baseRect, so that 
                    // they begin and start with the brush appropriately with respect to object.
                    if (p_gradientFill.m_gradientType == aaGradientType.Radial || this is aaEllipse || this is aaArc)
                    {
                        if (l_IsLineGradient || l_IsTextGradient)
                        {
                            if (!(this is aaEllipse) && !(this is aaArc))
                            {
                                // The side of the square is the diagonal of the bounds, so the
                                // circular gradient reaches the corners. Example: a 30 x 40 rect
                                // gives a 50 x 50 square, moved by -10 in X and -5 in Y so it
                                // stays centred.
                                float maxLength = (float)Math.Sqrt(Math.Pow(baseRect.Width, 2) + Math.Pow(baseRect.Height, 2));
                                float radX = baseRect.X - (maxLength - baseRect.Width)/2;
                                float radY = baseRect.Y - (maxLength - baseRect.Height)/2;

                                baseRect = new aaRectangleStruct(radX, radY, maxLength, maxLength);
                            }
                        }
                        // start adjusting radial brushes, that are on non ellipses (because ellipses draw it as needed)
                        else if ((!(this is aaEllipse) && !(this is aaArc))
                            || (m_fillStyleData == null || 
                            m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds))
                        {
                            // find the hypotenuse which will account for the possibility of crossing the corner.

                            float maxLength = (float)Math.Sqrt(Math.Pow(baseRect.Width, 2) + Math.Pow(baseRect.Height, 2));
                            float radX = baseRect.X - (maxLength - baseRect.Width)/2;
                            float radY = baseRect.Y - (maxLength - baseRect.Height)/2;

                            baseRect = new aaRectangleStruct(radX, radY, maxLength, maxLength);
                        }
                    }
                    else if (p_gradientFill.m_gradientType == aaGradientType.PointBased)
                    {
                        // make sure m_flattenControlPoints is not empty
                        if (m_flattenControlPoints == null)
                        {
                            // Flattened control points are built on demand, so the point-based
                            // check below sees the current path.
                            RecalculatePathPoints(l_IsLineGradient);
                        }
                        
                        if (!l_IsTextGradient)
                        {
                            // If the flatten control points are empty then we must account for what type we're talking about.
                            if (m_flattenControlPoints == null || m_flattenControlPoints.Length <= 0)
                            {
                                // start adjusting radial brushes, that are on non ellipses
                                if ((!(this is aaEllipse) && !(this is aaArc))
                                    || (m_fillStyleData == null || 
                                    m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds))
                                {
                                    // find the hypotenuse which will account for the possibility of crossing the corner.
                                    float maxLength = (float)Math.Sqrt(Math.Pow(baseRect.Width, 2) + Math.Pow(baseRect.Height, 2));
                                    float radX = baseRect.X - (maxLength - baseRect.Width)/2;
                                    float radY = baseRect.Y - (maxLength - baseRect.Height)/2;

                                    baseRect = new aaRectangleStruct(radX, radY, maxLength, maxLength);
                                }
                            }
                        }
                    }

                    // update the transform so that the gradient takes on the look of the original.

                    // -------------
                    // get original resting rect
                    // -------------
                    RectangleF rfBaseRect = brush.Rectangle;
                    float fScaleX = baseRect.Width/rfBaseRect.Width;
                    float fScaleY = baseRect.Height/rfBaseRect.Height;

                    brush.TranslateTransform(baseRect.X - rfBaseRect.X, baseRect.Y - rfBaseRect.Y);
                    // Same origin correction as the linear case. The offset is truncated to whole
                    // pixels by the int cast, so fractional drift under one pixel can remain.
                    int iOldPenOffsetX = (int) (rfBaseRect.X*fScaleX - rfBaseRect.X);
                    int iOldPenOffsetY = (int) (rfBaseRect.Y*fScaleY - rfBaseRect.Y);
                    brush.TranslateTransform(-iOldPenOffsetX, -iOldPenOffsetY);

                    brush.ScaleTransform(fScaleX, fScaleY);
                    if (p_gradientFill.m_initialTransform != null)
                    {
                        brush.MultiplyTransform(p_gradientFill.m_initialTransform);
                    }

                    // update linepen, if necessary
                    if (p_brushType == aaBrushType.LineBrush)
                    {
                        if (m_lineStyleData != null)
                        {
                            m_lineStyleData.UpdatePenBrush(brush);
                        }
                    }
                }
            }
        }

        internal void UpdateTextureBrush(Brush p_brush, aaBrushType p_brushType)
        {
            if (p_brush == null)
                return;

            Brush l_brush = p_brush;

            if (p_brushType == aaBrushType.LineBrush)
            {
                l_brush = p_brush.Clone() as Brush;
            }

            TextureBrush textureBrush = null;
            if (l_brush is TextureBrush)
            {
                textureBrush = l_brush as TextureBrush;
            }

            if (textureBrush != null)
            {
                // Need to reset the transform since there can be several
                // transforms on this object.
                textureBrush.ResetTransform();

                // texture stretches to fill entire shape
                if (m_fillStyleData != null && m_fillStyleData.m_fillOrientation == aaFillOrientation.WithObjectBounds)
                {
                    if (p_brushType == aaBrushType.FillBrush || p_brushType == aaBrushType.UnfillBrush ||
                        p_brushType == aaBrushType.StatusFillBrush || p_brushType == aaBrushType.StatusBlinkFillBrush)
                    {
                        // account for rotation
                        if (m_rft != null)
                            textureBrush.MultiplyTransform(m_rft.InvertedMatrix);

                        // A clamped texture is stretched once over the bounding rect, while a
                        // tiled texture is only anchored at its corner and keeps its native size.
                        if (textureBrush.WrapMode == WrapMode.Clamp)
                        {
                            textureBrush.TranslateTransform(m_boundingRect.X, m_boundingRect.Y);
                            textureBrush.ScaleTransform(m_boundingRect.Width/textureBrush.Image.Width,
                                                        m_boundingRect.Height/textureBrush.Image.Height);
                        }
                        else
                            textureBrush.TranslateTransform(m_boundingRect.X, m_boundingRect.Y);

                        // exit now, since we've transformed the brush.
                        return;
                    }
                }

                // proceed with assessing how to transform the brush.
                aaRectangleStruct localBaseRect = m_baseRect;

                // as appropriate adjust for text scrolling.
                switch (p_brushType)
                {
                    case aaBrushType.TextBrush:
                    case aaBrushType.StatusTextBrush:
                    case aaBrushType.StatusBlinkTextBrush:
                        // account for rotation
                        if (m_rft != null)
                        {
                            // -----------------------------------------
                            // Add in support for assuring that gradient is appropriately applied to rotated text
                            // -----------------------------------------
                            using (aaMatrix rotMatrix = new aaMatrix())
                            {
                                // rotate by inverse of current rotation
                                rotMatrix.RotateAt(-m_angle, aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]), MatrixOrder.Prepend);
                                aaPointF[] localboundingPoints = m_boundingPoints.Clone() as aaPointF[];
                                rotMatrix.TransformPoints(localboundingPoints);
                                localBaseRect = aaMath.GetBounds(localboundingPoints);
                            }
                        }
                        // apply specialized transformations.
                        localBaseRect = ApplyAdditionalTextRectTransformations(localBaseRect);
                        break;
                }

                if (textureBrush.WrapMode == WrapMode.Clamp)
                {
                    int iPenWidth = 0;
					float scaleX = localBaseRect.Width/textureBrush.Image.Width;
					float scaleY = localBaseRect.Height/textureBrush.Image.Height;
                    // For line brushes, the pen weight widens the clamp scale and moves the origin
                    // back by half the weight, so the stretched image covers the stroke centred on
                    // the path. Example: weight 4 over a 100-wide rect scales to 104 pixels,
                    // starting 2 pixels to the left.
                    if (p_brushType == aaBrushType.LineBrush && m_lineStyleData != null && m_lineStyleData.LineColor != null)
                    {
                        iPenWidth = m_lineStyleData.LineWeight;

                        // Fix rounding issues by expanding the scale so that it extends out one
                        // more pixel at the extremes of the clamps.
                        scaleX = (localBaseRect.Width + iPenWidth)/textureBrush.Image.Width;
                        scaleY = (localBaseRect.Height + iPenWidth)/textureBrush.Image.Height;

                        // use half the pen width, so that a 1 pixel wide rect lays directly in the middle of the path
                        // and not offset.
                        textureBrush.TranslateTransform(localBaseRect.X - (iPenWidth/2),
                                                        localBaseRect.Y - (iPenWidth/2));
                    }
                    else
                        textureBrush.TranslateTransform(localBaseRect.X, localBaseRect.Y);

                    // the texture per-se is already defined in a separate rectangle, so scale
                    // that to the new width, height and offset.
                    textureBrush.ScaleTransform(scaleX, scaleY);
                }
                else
                {
                    if (p_brushType == aaBrushType.LineBrush && m_lineStyleData != null && m_lineStyleData.LineColor != null)
                    {
                        int iPenWidth = m_lineStyleData.LineWeight;
                        // Integer division: an odd weight such as 3 offsets the texture by only 1
                        // pixel.
                        textureBrush.TranslateTransform(localBaseRect.X - iPenWidth/2, 
                                                        localBaseRect.Y - iPenWidth/2);
                    }
                    else
                        textureBrush.TranslateTransform(localBaseRect.X, localBaseRect.Y);
                }

                // update linepen, if necessary
                if (p_brushType == aaBrushType.LineBrush &&
                    m_lineStyleData != null)
                {
                    m_lineStyleData.UpdatePenBrush(textureBrush);
                }
            }
        }

		#region Create/Update Pens

		/// <summary>
		/// Returns null when lineStyle is null, when its fill type is unknown, or when building the
		/// pen throws. Every exception is swallowed, so callers must handle a null pen.
		/// </summary>
		internal virtual System.Drawing.Pen CreatePen(aaLineStyle lineStyle)
		{
			System.Drawing.Pen localPen = null;

			try
			{
				if (lineStyle != null)
				{
					switch (lineStyle.FillType)
					{
						case aaFillType.Solid:
							localPen = CreateSolidFillPen(lineStyle);
							break;

						case aaFillType.Gradient:
							localPen = CreateGradientFillPen(lineStyle);
							break;

						case aaFillType.Texture:
							localPen = CreateTextureFillPen(lineStyle);
							break;

						case aaFillType.Pattern:
							localPen = CreatePatternFillPen(lineStyle);
							break;
					}

					if (localPen != null)
					{
						switch (lineStyle.LinePattern)
						{
							case aaLinePattern.Solid:
								localPen.DashStyle = DashStyle.Solid;
								break;

							case aaLinePattern.Dots:
								localPen.DashStyle = DashStyle.Dot;
								break;

							case aaLinePattern.DashDotDash:
								localPen.DashStyle = DashStyle.DashDot;
								break;

							case aaLinePattern.DashDotDotDash:
								localPen.DashStyle = DashStyle.DashDotDot;
								break;

							case aaLinePattern.LongDash:
								localPen.DashStyle = DashStyle.Custom;
								// Custom dash of 5 units drawn and 1 unit of gap. Dash pattern
								// values are multiples of the pen width.
								localPen.DashPattern = new Single[] {5, 1};
								break;

							case aaLinePattern.ShortDash:
								localPen.DashStyle = DashStyle.Dash;
								break;
						}
					}
				}
			}
			catch
			{}

			return localPen;
		}

		/// <summary>
		/// Mirrors the dash mapping in CreatePen. Keep the two switches in step, or runtime
		/// overrides will draw different dashes than design time. Unknown patterns leave the pen
		/// unchanged.
		/// </summary>
		public static void UpdatePenDashStyle(aaLinePattern linePattern, ref System.Drawing.Pen pen)
		{
			if (pen != null)
			{
				switch (linePattern)
				{
					case aaLinePattern.Solid:
						pen.DashStyle = DashStyle.Solid;
						break;

					case aaLinePattern.Dots:
						pen.DashStyle = DashStyle.Dot;
						break;

					case aaLinePattern.DashDotDash:
						pen.DashStyle = DashStyle.DashDot;
						break;

					case aaLinePattern.DashDotDotDash:
						pen.DashStyle = DashStyle.DashDotDot;
						break;

					case aaLinePattern.LongDash:
						pen.DashStyle = DashStyle.Custom;
						pen.DashPattern = new Single[] {5, 1};
						break;

					case aaLinePattern.ShortDash:
						pen.DashStyle = DashStyle.Dash;
						break;
				}
			}
		}

		/// <summary>
		/// Only acts in runtime design mode; elsewhere every ref argument is returned untouched.
		/// Precedence is: blink brush or pen first, then the parent override, then the element's
		/// own style. A caller's pen or brush is replaced only when the matching UseChild flag is
		/// set or it is null.
		/// </summary>
		internal void UpdatePensAndBrushes(Graphics g, ref aaDrawOptions drawOptions, ref System.Drawing.Pen pen, ref System.Drawing.Brush textBrush, ref System.Drawing.Brush fillBrush)
		{
			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
			{
				try
				{
					if (m_lineStyleData != null)
					{
						if (m_lineStyleData.m_BlinkLineEnable && m_lineStyleData.m_BlinkLineStarted)
						{
							// The blink pen is used even when the caller asked to keep its own
							// pen. Its width, colour and pattern may still be overwritten further
							// down.
							pen = m_lineStyleData.BlinkLinePen;
						}
						else if (((drawOptions & aaDrawOptions.UseChildPen) != 0) || (pen == null))
						{
							if (m_useParentLineColor)
							{
								// if UDA is configured for linecolor, it must create a new linepen in UpdateRunTimeLineColor
								pen = m_parentLineColor;
							}
							else
							{
								pen = m_lineStyleData.Pen;
							}
						}

						// pen width
						if (pen != null)
						{
							if ((drawOptions & aaDrawOptions.UseChildPenWidth) != 0)
							{
								if (m_useParentLineWeight)
								{
									// The element may not own the pen being changed here, since it
									// can be the parent's pen or the style's cached pen. Setting
									// Width on it changes that shared object.
									pen.Width = m_parentLineWeight;
								}
								else
								{
									//update pen Width at runtime to support blink with no UDA
									pen.Width = m_lineStyleData.LineWeight;
								}
							}

							// Line Color
							if ((drawOptions & aaDrawOptions.UseChildPenColor) != 0)
							{
								//The parent colors should override the element's fill line color.  If the line gradient is used, any
								//of the parent property settings will invalidate the attribute naming 'LineGradient'.
								if (m_useParentLineColor && m_parentLineColor != null)
								{
									pen.Color = m_parentLineColor.Color;
								}
								else if (m_lineStyleData.Pen != null)
								{
									try
									{
										pen.Color = m_lineStyleData.Pen.Color;
									}
									catch
									{}
								}
							}

							// Pattern
							if ((drawOptions & aaDrawOptions.UseChildPenPattern) != 0)
							{
								if (m_useParentLinePattern)
								{
									UpdatePenDashStyle(m_parentLinePattern, ref pen);
								}
								else
								{
									UpdatePenDashStyle(m_lineStyleData.LinePattern, ref pen);
								}
							}

							if ((drawOptions & aaDrawOptions.UseChildPenCaps) != 0)
							{
								m_lineStyleData.ApplyLineCapsToPen(pen);
							}
						}
					}

					if (m_textStyleData != null)
					{
						if (m_textStyleData.m_TextBlinkEnable && m_textStyleData.m_TextBlinkStarted)
						{
							textBrush = m_textStyleData.BlinkTextBrush;
						}
						else if (((drawOptions & aaDrawOptions.UseChildTextBrush) != 0) || (textBrush == null))
						{
							// Pick up text color here
							if (m_useParentTextColor)
							{
								// if UDA is configured for textcolor, it must create a new textBrush in UpdateRunTimeTextColor
								textBrush = m_parentTextColor;
							}
							else
							{
								textBrush = m_textStyleData.TextBrush;
							}
						}
					}

					if (m_fillStyleData != null)
					{
						// Fill blink wins regardless of draw options, including while the unfilled
						// area is being drawn.
						if (m_fillStyleData.m_fillblink)
						{
							fillBrush = m_fillStyleData.BlinkFillBrush;
						}
						else if ((drawOptions & aaDrawOptions.DrawingUnfilledArea) == 0)
						{
							// Get fill here and draw it
							if (((drawOptions & aaDrawOptions.UseChildFillBrush) != 0) ||
								((fillBrush == null) && ((drawOptions & aaDrawOptions.UseNullFillBrush) == 0)))
							{
								if (m_useParentFillColor)
								{
									// if UDA is configured for fillcolor, it must create a new brush in UpdateRunTimeFillColor
									fillBrush = m_parentFillColor;
								}
								else
								{
									fillBrush = m_fillStyleData.FillBrush;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					Logger.LogError("ERROR: Failed in DrawOutlinesAndUpdateDrawingTools(g, ) " + ex.ToString());
				}
			}
		}

		#endregion

		public void UpdatePenBrush(System.Drawing.Brush brush)
		{
			if (m_lineStyleData != null)
			{
				m_lineStyleData.UpdatePenBrush(brush);
			}
		}

		#region Create Pens

		internal System.Drawing.Pen CreateSolidFillPen(aaLineStyle lineStyle)
		{
			// The style's own transparency is blended with the element's transparency before being
			// turned into alpha.
			byte transparency = GetBlendedTransparency((byte) lineStyle.SolidFill.Transparency);
			System.Drawing.Color alphaColor = lineStyle.SolidFill.Color.GetColorWithTransparency(transparency);
			return new System.Drawing.Pen(alphaColor, (float)lineStyle.Weight);
		}

		internal virtual System.Drawing.Pen CreateGradientFillPen(aaLineStyle lineStyle)
		{
			System.Drawing.Brush brush = null;
			aaGradientFill gradientFill = null;
			aaGradientType gradientType = aaGradientType.Horizontal;

			if (lineStyle != null)
			{
				gradientFill = lineStyle.GradientFill;
				if (gradientFill != null)
				{
					gradientType = gradientFill.m_gradientType;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}

			// Fewer than two colours cannot make a gradient, so this throws. The message comes
			// from ambient data and is empty when none is set.
			if (gradientFill.ColorBlend.Colors.GetLength(0) < 2)
            {
                string errorMessage;
                if (m_sharedAmbientData != null)
                {
                    errorMessage = m_sharedAmbientData.GradientCreationErrorInvalidNumberOfColorsMsg;
                }
                else
                {
                    errorMessage = string.Empty;
                }
                throw new Exception(errorMessage);
            }

			// NOTE that ellipse brush draws to the edges slightly, whereas others draw
			// to  the inner pen centerline (no lines show)
			aaRectangleStruct baseRect;

			//Arc OBJ base rect is for the entire ellipse, not the arc
			//treat it as special case
			if (this is aaArc && ((gradientType 	== aaGradientType.Radial) || 
				(gradientType == aaGradientType.PointBased)) 	)
			{
				baseRect = (this as aaArc).DrawingRect;
			}
			else
			{
				baseRect = m_baseVisualBounds;
			}
			// Grows by one pixel on every side, so the gradient reaches the outer edge of the
			// stroke.
			baseRect.Inflate(1, 1);

			aaGradientStop[]	gradientStops	= gradientFill.GradientStops;

			if (gradientStops.Length < 2)
			{
                // With fewer than two stops, brush is still null here.
                return new System.Drawing.Pen(brush, (float)lineStyle.Weight);
			}
            else 
			{
				byte	globalTrans			= GetBlendedTransparency(gradientFill.Transparency);

				//Need to apply both local color transparency, and overall gradient transparency
				gradientFill.BlendedTransparency = globalTrans;

				int			firstColorTrans		= (int)(((255 - gradientStops[0].Color.RGBAColor.A) / 255.0) * 100.0);
				// Combines the overall and per-colour transparency percentages multiplicatively.
				// Example: global 50 and colour 40 give 50 + 0.5 x 40 = 70.
				int			finalTrans1			= globalTrans + (int)((1f - globalTrans / 100f) * firstColorTrans);

				int			secondColorTrans	= (int)(((255 - gradientStops[1].Color.RGBAColor.A) / 255.0) * 100.0);
				int			finalTrans2			= globalTrans + (int)((1f - globalTrans / 100f) * secondColorTrans);

				System.Drawing.Color alphaColor1  = System.Drawing.Color.FromArgb(aaColor.TransparencyToAlphaTransparency(finalTrans1), gradientStops[0].Color.RGBColor);
				System.Drawing.Color alphaColor2  = System.Drawing.Color.FromArgb(aaColor.TransparencyToAlphaTransparency(finalTrans2), gradientStops[1].Color.RGBColor);
            

				//Check for Reverse direction switch
				if (gradientFill.GradientVariant == aaGradientVariant.Normal)
				{	// Reverse
					System.Drawing.Color temp = alphaColor1;
					alphaColor1 = alphaColor2;
					alphaColor2 = temp;
				}

				if (gradientType == aaGradientType.Horizontal ||
					gradientType == aaGradientType.Vertical ||
					gradientType == aaGradientType.Custom)
				{
					LinearGradientBrush brush1 = new LinearGradientBrush(baseRect, alphaColor1,
						alphaColor2, (float)gradientFill.Direction);

					// Store the initial transform into the gradient fill. This will be reapplied after each transformation.
					gradientFill.m_initialTransform = brush1.Transform;

					// Bell and triangle shapes and gamma apply only to two-stop gradients. Three
					// or more stops use the colour blend instead, which replaces any blend shape.
					if (gradientStops.Length < 3)
					{
						if (gradientFill.GradientShape == aaGradientShape.Bell)
						{
							brush1.SetSigmaBellShape(gradientFill.PeakPosition, gradientFill.FallOffRate);                    
						}
						else if (gradientFill.GradientShape == aaGradientShape.Triangle)
						{
							brush1.SetBlendTriangularShape(gradientFill.PeakPosition, gradientFill.FallOffRate);
						} 
						brush1.GammaCorrection = gradientFill.GammaCorrection;
					}
					else
					{
						brush1.InterpolationColors =  gradientFill.ColorBlend;
					}
					brush = brush1;
				}

					// Only Radial Gradients are supported for Ellipses. This is because the path drawn by the brush is also reflected. And the brush
					// fills up the area of the ellipse as well. Thus, always add GP for a radial (circle) no matter what the ellipse shape.
				else
				{
					PathGradientBrush brush1 = null;
					GraphicsPath gp = new GraphicsPath();

					if (gradientType == aaGradientType.Radial || this is aaEllipse || this is aaArc)
					{
						if (this is aaEllipse || this is aaArc)
						{
							// Ellipses and arcs use their own bounds as the path, so the gradient
							// follows their outline.
							gp.AddEllipse(baseRect.X, baseRect.Y, baseRect.Width, baseRect.Height);
						}
						else
						{
							// find the hypotenuse which will account for the possibility of crossing the corner.
							float	maxLength = (float) Math.Sqrt(Math.Pow(baseRect.Width, 2) + Math.Pow(baseRect.Height, 2));
							float	fcentX = baseRect.X - ((maxLength - baseRect.Width)/2);
							float	fcentY = baseRect.Y - ((maxLength - baseRect.Height)/2);

							aaRectangleStruct circ = new aaRectangleStruct(fcentX, fcentY, maxLength, maxLength);

							gp.AddEllipse(circ.X, circ.Y, circ.Width, circ.Height);
						}

						brush1 = new PathGradientBrush(gp);
						if (gp != null)
						{
							gp.Dispose();
							gp = null;
						}
					}
					else
					{
						if (m_flattenControlPoints == null)
						{
							RecalculatePathPoints(true);
						}

						if ((m_flattenControlPoints != null) && (m_flattenControlPoints.Length > 0))
						{
							GraphicsPath	flattenPath = new GraphicsPath();

							// Create a path from the flatten control points
							flattenPath.AddPolygon(m_flattenControlPoints);

							brush1 = new PathGradientBrush(flattenPath);

							flattenPath.Dispose();
						}
						else
						{
							if (this is aaEllipse || this is aaArc)
							{
								gp.AddEllipse(baseRect.X, baseRect.Y, baseRect.Width, baseRect.Height);
							}
							else
							{
								// find the hypotenuse which will account for the possibility of crossing the corner.
								float	maxLength = (float) Math.Sqrt(Math.Pow(baseRect.Width, 2) + Math.Pow(baseRect.Height, 2));
								float	fcentX = baseRect.X - ((maxLength - baseRect.Width)/2);
								float	fcentY = baseRect.Y - ((maxLength - baseRect.Height)/2);

								aaRectangleStruct circ = new aaRectangleStruct(fcentX, fcentY, maxLength, maxLength);

								gp.AddEllipse(circ.X, circ.Y, circ.Width, circ.Height);
							}

							brush1 = new PathGradientBrush(gp);
							if (gp != null)
							{
								gp.Dispose();
								gp = null;
							}
						}
					}

					if (brush1 != null)
					{
						// CenterPoint holds fractions of width and height measured from the rect's
						// middle. Example: X 0.25 on a 100-wide rect moves the centre 25 pixels
						// right of the middle.
						brush1.CenterPoint = new PointF(((baseRect.X + baseRect.Right) / 2) + gradientFill.CenterPoint.X * baseRect.Width, ((baseRect.Y + baseRect.Bottom) / 2) + gradientFill.CenterPoint.Y * baseRect.Height);
                        
						// Use interpolationColors if more than 2 gradient nodes exist
						if ( gradientStops.Length > 2 )
						{
							brush1.InterpolationColors = gradientFill.ColorBlend;
						}
						else
						{
							// and the first color is the beginning color, and the last color is the ending color.
							brush1.CenterColor = alphaColor2;
							brush1.SurroundColors = new Color[]{alphaColor1};

							if (gradientFill.GradientShape == aaGradientShape.Bell)
							{
								brush1.SetSigmaBellShape(gradientFill.PeakPosition, gradientFill.FallOffRate);                    
							}
							else if (gradientFill.GradientShape == aaGradientShape.Triangle)
							{
								brush1.SetBlendTriangularShape(gradientFill.PeakPosition, gradientFill.FallOffRate);
							}
						}

						brush1.FocusScales = gradientFill.FocusScale;
					}

					brush = brush1;

					//We need to dispose of the gp here as well,
					//since we only need it for the Radial brush
					if (gp != null)
					{
						gp.Dispose();
						gp = null;
					}
				}

				return new System.Drawing.Pen(brush, (float)lineStyle.Weight);
			}
		}

		internal System.Drawing.Pen CreateTextureFillPen(aaLineStyle lineStyle)
		{
			System.Drawing.Pen localPen = null;

			try
			{
				if ((lineStyle != null) && (lineStyle.TextureFill != null))
				{
					Image image = lineStyle.TextureFill.Image;

					if (image != null)
					{
						//AA has three enum settings for WrapMode, check to see which it has - Tile is OK
						//if it has, else use Clamp as a default - right now, only Tile and Clamp enums exist
						WrapMode wrapType = lineStyle.TextureFill.WrapMode == aaWrapMode.Tile? WrapMode.Tile: WrapMode.Clamp;

						byte	transparency	= this.GetBlendedTransparency(lineStyle.TextureFill.Transparency);
						// Transparency is a percentage and becomes the alpha multiplier in the
						// colour matrix. Example: 30 gives 0.7.
						float	alphaTrans1		= 1f - transparency / 100f;

						float[][]	ptsArray ={	new float[] {1, 0, 0, 0, 0},
							new float[] {0, 1, 0, 0, 0},
							new float[] {0, 0, 1, 0, 0},
							new float[] {0, 0, 0, alphaTrans1, 0},
							new float[] {0, 0, 0, 0, 1}};

						ColorMatrix clrMatrix = new ColorMatrix(ptsArray);

						ImageAttributes imgAttributes = new ImageAttributes();
						imgAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

						System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);

						//Have to use transparent version of the image rather Image.MakeTransparent()
						//since when brush is applied, it will handle multiple transparent colors in
						//the source image and apply them where needed
						System.Drawing.TextureBrush textureBrush = new System.Drawing.TextureBrush(image, rect, imgAttributes);
						textureBrush.WrapMode = wrapType;

						// use half the pen width, so that a 1 pixel wide rect lays directly in the middle of the path 
						// and not offset.
						float penWidth = (float)lineStyle.Weight;
						textureBrush.ResetTransform();
						// The texture is anchored half a pen width outside the base rect, so a
						// clamped image spans the full stroke.
						textureBrush.TranslateTransform(
							m_baseRect.X - (penWidth/2), m_baseRect.Y - (penWidth/2));

						if (textureBrush.WrapMode == WrapMode.Clamp)
						{
							int imgWidth = textureBrush.Image.Width;
							int imgHeight =  textureBrush.Image.Height;

							// The clamp scale includes the pen width, so the image covers both
							// half-strokes. Example: a 100-wide rect, a 4-wide pen and a 52-pixel
							// image give a scale of 2.
							float scaleX = (m_baseRect.Width+penWidth)/imgWidth;
							float scaleY = (m_baseRect.Height+penWidth)/imgHeight;

							textureBrush.ScaleTransform( scaleX, scaleY );
						}
							
						imgAttributes.Dispose();

						localPen = new System.Drawing.Pen(textureBrush, (float)lineStyle.Weight);
					}
				}
			}
			catch
			{
				localPen = null;
			}

			return localPen;
		}

		internal System.Drawing.Pen CreatePatternFillPen(aaLineStyle lineStyle)
		{
			byte	transparency	= this.GetBlendedTransparency((byte)lineStyle.PatternFill.Transparency);

			int		forefinalTrans	= (int)(((255 - lineStyle.PatternFill.ForeColor.RGBAColor.A) / 255.0) * 100.0);
			// Same multiplicative blend of transparencies as the gradient pen, done separately for
			// the foreground and background hatch colours.
			int		foreTrans		= transparency + (int)((1f - transparency / 100f) * forefinalTrans);

			int		backfinalTrans	= (int)(((255 - lineStyle.PatternFill.BackColor.RGBAColor.A) / 255.0) * 100.0);
			int		backTrans		= transparency + (int)((1f - transparency / 100f) * backfinalTrans);

			System.Drawing.Color color1 = System.Drawing.Color.FromArgb(aaColor.TransparencyToAlphaTransparency(foreTrans), lineStyle.PatternFill.ForeColor.RGBColor);
			System.Drawing.Color color2 = System.Drawing.Color.FromArgb(aaColor.TransparencyToAlphaTransparency(backTrans), lineStyle.PatternFill.BackColor.RGBColor);

			HatchBrush	patBrush	= new HatchBrush(lineStyle.PatternFill.PatternType, color1, color2);

			return new Pen(patBrush, (float)lineStyle.Weight);
		}
		#endregion

		#region Update Runtime methods	(UDAs)


		/// <summary>
		/// Invalidates only when the flag or the pen reference changes. Pens are compared by
		/// reference, so a changed pen passed as the same object does not trigger a repaint.
		/// </summary>
		internal virtual void UpdateRuntimeLineColor(bool p_useParentLineColor,
			System.Drawing.Pen p_parentLineColor)
		{
			if ((m_useParentLineColor != p_useParentLineColor) ||
				(m_parentLineColor != p_parentLineColor))
			{
				m_useParentLineColor = p_useParentLineColor;
				m_parentLineColor = p_parentLineColor;
				Invalidate();
			}
		}

		internal virtual void UpdateRuntimeLinePattern(bool p_useParentLinePattern,
			aaLinePattern p_parentLinePattern)
		{
			if ((m_useParentLinePattern != p_useParentLinePattern) ||
				(m_parentLinePattern != p_parentLinePattern))
			{
				m_useParentLinePattern = p_useParentLinePattern;
				m_parentLinePattern = p_parentLinePattern;
				Invalidate();
			}
		}

		internal virtual void UpdateRuntimeLineWeight(bool p_useParentLineWeight,
			int p_parentLineWeight) 
		{
			if ((m_useParentLineWeight != p_useParentLineWeight) ||
				(m_parentLineWeight != p_parentLineWeight))
			{
				m_useParentLineWeight = p_useParentLineWeight;
				m_parentLineWeight = p_parentLineWeight;
				// A new weight can change the drawn extent, so bounds are recalculated before
				// repainting.
				RecalculateBounds(false, false);
				Invalidate();
			}
		}

		internal virtual void UpdateRuntimeFillColor(bool p_useParentFillColor,
			System.Drawing.Brush p_parentFillColor)
		{
			if ((m_parentFillColor != p_parentFillColor) ||
				(m_useParentFillColor != p_useParentFillColor))
			{
				m_parentFillColor = p_parentFillColor;
				m_useParentFillColor = p_useParentFillColor;
				Invalidate();
			}
		}

		internal virtual void UpdateRuntimeTextColor(bool p_useParentTextColor,
			System.Drawing.Brush p_parentTextColor)
		{
			if ((m_parentTextColor != p_parentTextColor) ||
				(m_useParentTextColor != p_useParentTextColor))
			{
				m_parentTextColor = p_parentTextColor;
				m_useParentTextColor = p_useParentTextColor;

				Invalidate();

			}
		}

		/// <summary>
		/// Stores the parent text without invalidating. When the parent override is turned off, the
		/// value or user-input animation refreshes the text itself.
		/// </summary>
		internal virtual void UpdateRuntimeText(bool p_useParentText,
			string p_parentTextFormat)
		{
			m_parentTextFormat = p_parentTextFormat;
			m_useParentText = p_useParentText;
			if (!m_useParentText)
			{
				if (m_animations != null)
				{
					if (m_animations.ContainsKey(aaAnimationType.ValueDisplay)
						|| m_animations.ContainsKey(aaAnimationType.UserInput))
					{
						// The indexer is used after checking only that one of the two keys exists.
						// Value display is tried first, then user input.
						aaValueDisplayAnimation valDisplayAnim =
							m_animations[aaAnimationType.ValueDisplay] as aaValueDisplayAnimation;

						if (valDisplayAnim == null)
						{
							valDisplayAnim = m_animations[aaAnimationType.UserInput] as aaValueDisplayAnimation;
						}

						if (valDisplayAnim != null)
						{
							valDisplayAnim.UpdateText();
						}
					}
				}
			}
		}

		internal virtual void UpdateRuntimeTextFont(bool p_useParentTextFont,
			System.Drawing.Font p_parentTextFont)
		{

			bool m_toBeInvalidated = false;

			if (this is aaText)
			{
				aaText txtElement = this as aaText;
				if (txtElement != null)
				{
					if (p_parentTextFont != null && (m_parentTextFont != p_parentTextFont))
					{
						// The font change type is set only while the text bounds are recalculated
						// for the parent font, then cleared again.
						txtElement.m_fontChangeType = aaFontChangeType.ParentFont;
						m_parentTextFont = p_parentTextFont;
						txtElement.RecalculateTextBounds(true);
						txtElement.m_fontChangeType = aaFontChangeType.None;
						m_toBeInvalidated = true;
					}
					else if (p_parentTextFont == null)
					{
						//UDA is to set back to use the text font, dispose of the scaled font, 
						//and give back the bounds of the text
						if (txtElement.m_scaledParentFont != null)
						{
							txtElement.m_scaledParentFont.Dispose();
							txtElement.m_scaledParentFont = null;
						}

						if (m_parentTextFont != null)
						{
							m_parentTextFont = p_parentTextFont;
							txtElement.RecalculateTextBounds(true);
							m_toBeInvalidated = true;
						}
					}
				}
			}
			else
			{				
				if(m_parentTextFont != p_parentTextFont)
				{
					m_parentTextFont = p_parentTextFont;
					m_toBeInvalidated = true;
				}
			}

			if(m_useParentTextFont != p_useParentTextFont)
			{
				m_useParentTextFont = p_useParentTextFont;
				m_toBeInvalidated = true;
			}

			if (m_toBeInvalidated)
			{
				Invalidate();
			}
		}

		#endregion
		#endregion 
	}
	#endregion
	#endregion
}
