/*
 * Builds the GDI+ brushes an element paints with, and keeps its font, animations and style flags
 * in step with the rest of the editor. CreateFillBrush and CreateTextBrush pick a creator by fill
 * type: solid, gradient, texture or pattern. The text variant passes textUpdate as true, so
 * gradient and texture brushes are laid over the element's upright text bounds instead of its base
 * or border rectangle. Each creator scales its colors through GetBlendedTransparency, which folds
 * in the transparency of every enclosing group or embedded symbol. The creators read shared
 * geometry (m_baseRect, m_boundingRect, m_boundingPoints, m_angle and m_rft), so that state must
 * be current before a brush is made. UpdateDefaultFont pulls the locale manager's font into the
 * element in design mode, and in one state it first queues undo commands holding the prior state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor, IScriptable2, IArrangedElement
    {
        /// <summary>
        /// Writes the element's font into the locale's ElementFont entry, then lets the animations
        /// add their localized text. The font step runs only when m_applyingSS is false and the
        /// element implements IFontElement without being an aaEmbeddedClientControl. The animation
        /// step runs whenever m_animations exists. The locale is expected to hold an
        /// aaElementFontLocalizations entry under ElementFont, since the cast result is used
        /// without a null check.
        /// </summary>
        internal virtual void GetLocalizedContent(aaLocalizedElementLocale translationItem)
        {
            // A null locale skips both steps, the animations included.
            if (translationItem == null)
            {
                return;
            }

            if (m_applyingSS == false)
            {
                IFontElement fontElement = this as IFontElement;
                //For Embedded Clientcontrol also we want to return empty Font
                aaEmbeddedClientControl embeddedClientControl = this as aaEmbeddedClientControl;
                if (fontElement != null && embeddedClientControl == null)
                {
                    aaElementFontLocalizations fontTranslationItem =
                        translationItem[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;

                    aaFont elementFont = fontElement.Font;

                    if (this is aaText)
                    {
                        // For texts inside a embedded symbol instance, the last resized
                        // font should be taken up for localized content rather than original font element.
                        aaEmbeddedContainerElement eme = m_owningContainer as aaEmbeddedContainerElement;
                        // The last drawing font is used only when three things hold: the owning
                        // container is an aaEmbeddedContainerElement, its m_lst is set, and the
                        // text has a non-null m_lastDrawingFont. Otherwise the Font property read
                        // above stays in place.
                        if (eme != null && eme.m_lst != null
                            && (this as aaText).m_lastDrawingFont != null)
                        {
                            elementFont = (this as aaText).m_lastDrawingFont;
                        }
                    }

                    fontTranslationItem.SetValue(elementFont);
                }
            }

            if (m_animations != null)
            {
                m_animations.GetLocalizedText(translationItem);
            }
        }

        /// <summary>
        /// The base version always reports false; because it is virtual, derived element types can
        /// give their own answer.
        /// </summary>
        internal virtual bool CheckLocalizedContent(aaLocalizedElementLocale localizedLocale)
        {
            return false;
        }

        /// <summary>
        /// Used to set/Sync the elements Font to the current locale being set.
        /// Called from localemanager.SetCurrentLocale(), SharedAmbientData, UndoRedo operations.
        /// </summary>
        public virtual void UpdateDefaultFont()
        {
            // The parameterless overload passes aaRectangleStruct.Empty, so any
            // aaElementPositionCommand queued on this path gets empty original bounds.
            aaRectangleStruct emptyBounds = aaRectangleStruct.Empty;
            UpdateDefaultFont(emptyBounds);
        }

        public virtual void UpdateDefaultFont(aaRectangleStruct originalBounds)
        {
            // Asks the locale manager which font this element should carry for the current locale,
            // and applies it when it differs from the current one. originalBounds is used only by
            // the aaElementPositionCommand queued in the undo branch.
            aaGraphicContainer rootContainer = this.RootContainer;

            // Fonts are only synchronized while the element is being edited.
            if (rootContainer == null || rootContainer.DesignMode != aaDesignMode.Design)
            {
                return;
            }

            // While property-change events are suspended, the update continues only when
            // m_applyingSS is set; otherwise the call returns quietly. With events active,
            // m_applyingSS does not matter at this point.
            if (rootContainer.m_suspendPropertyChangeEvents == true
                && m_applyingSS == false)
            {
                return;
            }

            if (this is IFontElement)
            {
                IFontElement iFontElement = this as IFontElement;
                aaLocaleManager localeManager = LocaleManager;

                // Without a locale manager, nothing on the element changes.
                if (localeManager != null)
                {
                    aaFont elementFont = null;
                    bool fontOverrides;

                    // SetElementContent reports success and hands back two things: the font to use
                    // and whether it counts as an override. On failure the element is left as it
                    // was.
                    bool successful = localeManager.SetElementContent(this, iFontElement.Font, out fontOverrides, out elementFont);
                    if (successful == true)
                    {
                        if (iFontElement.Font != elementFont)
                        {
                            // Undo commands are queued only in this combined state. All three are
                            // added before Font is assigned below, so they are built while the
                            // element still has its previous font and geometry. The order is the
                            // primary-holds-translation command, then the position command, then
                            // the text style command.
                            if (m_applyingSS == true && rootContainer.m_suspendPropertyChangeEvents == true)
                            {
                                // Add the primary column holds translation command to the undo stack.
                                aaPrimaryHoldsTranslationCommand primaryHoldsTranslationCommand
                                    = new aaPrimaryHoldsTranslationCommand(this,
                                    // Not for resize of hosted element & creation of LocaleDataItem
                                        localeManager.CurrentLCID, true, true, "PrimaryHoldsTranslation");

                                if (primaryHoldsTranslationCommand != null)
                                {
                                    // When UndoManager.Add returns false the command was not
                                    // taken, so it is disposed here. On success only the local
                                    // reference is cleared.
                                    if (rootContainer.UndoManager.Add(
                                        primaryHoldsTranslationCommand) == false)
                                    {
                                        primaryHoldsTranslationCommand.Dispose();
                                    }

                                    primaryHoldsTranslationCommand = null;
                                }

                                aaElementPositionCommand positionCommand = new aaElementPositionCommand
                                    (this, originalBounds, "ElementPosition");

                                if (positionCommand != null)
                                {
                                    if (rootContainer.UndoManager.Add(positionCommand) == false)
                                    {
                                        positionCommand.Dispose();
                                    }

                                    positionCommand = null;
                                }

                                // The text style command is made only for elements with text style
                                // data; other font elements get just the first two commands.
                                if (m_textStyleData != null)
                                {
                                    // The command's payload is a two-item list. The first item is
                                    // a clone of the current font, or null when there is none; the
                                    // second is false.
                                    ArrayList temp = new ArrayList(2);
                                    if (iFontElement.Font != null)
                                    {
                                        temp.Add(iFontElement.Font.Clone());
                                    }
                                    else
                                    {
                                        temp.Add(null);
                                    }

                                    temp.Add(false);

                                    aaGraphicElement element = this;
                                    // The rectangle comes from the element's current internal
                                    // position and size, read before the new font is assigned.
                                    aaRectangleStruct autoscrollrect = new
                                        aaRectangleStruct(element.X_Internal, element.Y_Internal,
                                        element.Width_Internal, element.Height_Internal);

                                    aaTextStyleCommand textStyleCommand = new aaTextStyleCommand(this, temp,
                                        m_textStyleData.AutoScale, autoscrollrect, aaPropertyName.Font, "Font");

                                    if (textStyleCommand != null)
                                    {
                                        if (rootContainer.UndoManager.Add(textStyleCommand) == false)
                                        {
                                            textStyleCommand.Dispose();
                                        }

                                        textStyleCommand = null;
                                    }
                                }
                            }

                            // The font is assigned after the undo commands exist. The override
                            // status is recorded only on this branch, where the returned font
                            // differs from the current one.
                            iFontElement.Font = elementFont;
                            localeManager.SetFontOverrideStatus(this, fontOverrides);
                        }
                        else
                        {
                            elementFont.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Elements with no animation collection, or an empty one, add nothing to the compiled
        /// data; otherwise compilation is delegated to the collection.
        /// </summary>
        public virtual void Compile(aaExpressionClientScriptCompiler compiler, aaCompiledData compiledData)
        {
            if (m_animations == null || m_animations.Count < 1)
            {
                return;
            }

            m_animations.Compile(compiler, compiledData);
        }

        protected aaCompiledBinaries GetParentCompiledBinaries()
        {
            // An element with no owning container gets null rather than compiled binaries.
            if (m_owningContainer == null)
            {
                return null;
            }

            return m_owningContainer.GetCompiledBinaries();
        }

        /// <summary>
        /// Empty in the base class; being virtual, it lets derived types react to anchor changes.
        /// </summary>
        internal virtual void UpdateAnchorDistances(System.Windows.Forms.AnchorStyles anchor)
        {
        }

        #region Internal Methods
        #region Color Animations

        /// <summary>
        /// Returns the fill color-change animation only while it is active, otherwise null. Unlike
        /// HasColorFill, this indexes m_animations without a null check, so the collection must
        /// exist when the property is read.
        /// </summary>
        internal aaColorChangeFillAnimation FillColorAnimation
        {
            get
            {
                aaColorChangeFillAnimation ccf = m_animations[aaAnimationType.FillChangeColor] as aaColorChangeFillAnimation;
                if (ccf != null && ccf.IsActive)
                {
                    return ccf;
                }

                return null;
            }
        }

        /// <summary>
        /// Same rule as FillColorAnimation, applied to the line color-change animation: it is
        /// returned while active and null otherwise.
        /// </summary>
        internal aaColorChangeLineAnimation LineColorAnimation
        {
            get
            {
                aaColorChangeLineAnimation ccl =
                    m_animations[aaAnimationType.LineChangeColor] as aaColorChangeLineAnimation;
                if (ccl != null && ccl.IsActive)
                {
                    return ccl;
                }
                return null;
            }
        }

        /// <summary>
        /// Same rule as FillColorAnimation, applied to the text color-change animation.
        /// </summary>
        internal aaColorChangeTextAnimation TextColorAnimation
        {
            get
            {
                aaColorChangeTextAnimation cct =
                    m_animations[aaAnimationType.TextChangeColor] as aaColorChangeTextAnimation;
                if (cct != null && cct.IsActive)
                {
                    return cct;
                }

                return null;
            }
        }

        /// <summary>
        /// m_cachedHasColorFill is a three-state cache: -1 when unknown, 0 or 1 once stored. A
        /// stored value short-circuits the lookup. Otherwise the fill animation is looked up and
        /// kept in m_fillColorAnimation, active or not. The answer is stored only when the
        /// container is in Runtime mode, so in every other mode each call looks again.
        /// </summary>
        internal bool HasColorFill()
        {
            if (m_cachedHasColorFill != -1)
            {
                return m_cachedHasColorFill == 1;
            }

            bool hasColor = false;

            if (m_animations != null)
            {
                m_fillColorAnimation =
                    m_animations[aaAnimationType.FillChangeColor] as aaColorChangeFillAnimation;

                if (m_fillColorAnimation != null && m_fillColorAnimation.IsActive)
                {
                    hasColor = true;
                }
            }

            // Caching of this can be performed only in RunDesigner/RunTime modes.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                m_cachedHasColorFill = hasColor ? 1 : 0;
            }

            return hasColor;
        }

        /// <summary>
        /// Works like HasColorFill for the text color animation, using m_cachedHasColorText and
        /// m_textColorAnimation.
        /// </summary>
        internal bool HasColorText()
        {
            if (m_cachedHasColorText != -1)
            {
                return m_cachedHasColorText == 1;
            }

            bool hasColor = false;

            if (m_animations != null)
            {
                m_textColorAnimation =
                    m_animations[aaAnimationType.TextChangeColor] as aaColorChangeTextAnimation;

                if (m_textColorAnimation != null && m_textColorAnimation.IsActive)
                {
                    hasColor = true;
                }
            }

            // Caching of this can be performed only in RunDesigner/RunTime modes.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                m_cachedHasColorText = hasColor ? 1 : 0;
            }

            return hasColor;
        }

        /// <summary>
        /// Works like HasColorFill for the line color animation, using m_cachedHasColorLine and
        /// m_lineColorAnimation.
        /// </summary>
        internal bool HasColorLine()
        {
            if (m_cachedHasColorLine != -1)
            {
                return m_cachedHasColorLine == 1;
            }

            bool hasColor = false;

            if (m_animations != null)
            {
                m_lineColorAnimation =
                    m_animations[aaAnimationType.LineChangeColor] as aaColorChangeLineAnimation;

                if (m_lineColorAnimation != null && m_lineColorAnimation.IsActive)
                {
                    hasColor = true;
                }
            }

            // Caching of this can be performed only in RunDesigner/RunTime modes.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                m_cachedHasColorLine = hasColor ? 1 : 0;
            }

            return hasColor;
        }
        #endregion

        /// <summary>
        /// Sets the same read-only flag on each style object that exists: the fill style, unfilled
        /// style, line color and text style. Missing style data, or a missing style object, is
        /// skipped.
        /// </summary>
        internal void SetReadOnly(bool readOnly)
        {
            if (m_fillStyleData != null && m_fillStyleData.FillStyle != null)
            {
                m_fillStyleData.FillStyle.ReadOnly = readOnly;
            }

            if (m_fillStyleData != null && m_fillStyleData.UnfilledStyle != null)
            {
                m_fillStyleData.UnfilledStyle.ReadOnly = readOnly;
            }

            if (m_lineStyleData != null && m_lineStyleData.LineColor != null)
            {
                m_lineStyleData.LineColor.ReadOnly = readOnly;
            }

            if (m_textStyleData != null && m_textStyleData.TextStyle != null)
            {
                m_textStyleData.TextStyle.ReadOnly = readOnly;
            }
        }

        /// <summary>
        /// Asks each present style data object to reset its brushes or pen. Status brushes are
        /// reset too, but only when the container is in Runtime mode; with no container, or in
        /// other modes, they are left alone.
        /// </summary>
        internal void ResetBrushes()
        {
            if (m_fillStyleData != null)
            {
                m_fillStyleData.ResetBrushes();
            }

            if (m_lineStyleData != null)
            {
                m_lineStyleData.ResetPen();
            }

            if (m_textStyleData != null)
            {
                m_textStyleData.ResetBrush();
            }

            // Also reset the default status brushes.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                ResetStatusBrushes();
            }
        }

        internal virtual void ResetTransparencyForBrushes()
        {
            // reset the brushes and give it a new Transparency and BrushColor.
            // Note that LineColor and FillStyle need to be updated along with the
            // brushes as they will be compared to the shared Ambient objects
            // to determine if the element if using ambient colors.
            if (m_fillStyleData != null)
            {
                // Only ColorChanged flags are set here and no brush is rebuilt; each style object
                // that exists is flagged and a missing one is skipped.
                if (m_fillStyleData.FillStyle != null)
                {
                    m_fillStyleData.FillStyle.ColorChanged = true;
                }

                if (m_fillStyleData.UnfilledStyle != null)
                {
                    m_fillStyleData.UnfilledStyle.ColorChanged = true;
                }
            }

            if (m_textStyleData != null)
            {
                if (m_textStyleData.TextStyle != null)
                {
                    m_textStyleData.TextStyle.ColorChanged = true;
                }
            }

            if (m_lineStyleData != null)
            {
                if (m_lineStyleData.LineColor != null)
                {
                    m_lineStyleData.LineColor.ColorChanged = true;
                }
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Dispatches on the fill type to one creator and returns its brush. It returns null for a
        /// null style, an unlisted fill type or any exception. A gradient with fewer than two
        /// ColorBlend colors throws inside CreateGradientFillBrush and ends up as null here.
        /// textUpdate is false, so gradients and textures follow the element's shape rectangles.
        /// Each call creates a new disposable brush for the caller.
        /// </summary>
        internal virtual System.Drawing.Brush CreateFillBrush(aaFillStyle fillStyle)
        {
            System.Drawing.Brush fillBrush = null;

            try
            {
                if (fillStyle != null)
                {
                    switch (fillStyle.m_fillType)
                    {
                        case aaFillType.Solid:
                            {
                                fillBrush = CreateSolidFillBrush(fillStyle);
                                break;
                            }
                        case aaFillType.Gradient:
                            {
                                fillBrush = CreateGradientFillBrush(fillStyle, false);
                                break;
                            }
                        case aaFillType.Texture:
                            {
                                fillBrush = CreateTextureFillBrush(fillStyle, false);
                                break;
                            }
                        case aaFillType.Pattern:
                            {
                                fillBrush = CreatePatternFillBrush(fillStyle);
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // Ignore all exceptions here.
            }

            return fillBrush;
        }

        /// <summary>
        /// Gets the "blended transparency" of the current object. If the object belongs to a group (or symbol),
        /// then the transparency is blended with the group's transparency, and the blended value is returned.
        /// </summary>
        /// <param name="transparency">The tranparency of the object.</param>
        /// <returns>The "blended transparency" in case the object is grouped or withing a symbol.</returns>
        protected byte GetBlendedTransparency(byte transparency)
        {
            // Folds the element's own m_transparency with each enclosing Group or EmbeddedSymbol,
            // then with the given value, using a + (1 - a/100) * b on percentages. The recursion
            // stops at the first owner of another type. Example: a group at 50 holding an element
            // at 20 gives 50 + 0.5 * 20 = 60. A fill transparency of 10 then gives 60 + 0.4 * 10 =
            // 64. The result is truncated to a byte.
            byte efTrans = (byte)m_transparency;

            if (m_owningContainer != null)
            {
                if (m_owningContainer.m_type == aaGraphicElementType.Group
                    || m_owningContainer.m_type == aaGraphicElementType.EmbeddedSymbol)
                {
                    efTrans = m_owningContainer.GetBlendedTransparency(efTrans);
                }
            }

            return (byte)(efTrans + (1.0f - (float)efTrans / 100.0f) * transparency);
        }

        /// <summary>
        /// Uses the same dispatch as CreateFillBrush, but gradient and texture brushes get
        /// textUpdate true. They are therefore placed over the element's upright text bounds rather
        /// than its border or base rectangle. Exceptions likewise give null.
        /// </summary>
        internal System.Drawing.Brush CreateTextBrush(aaFillStyle fillStyle)
        {
            System.Drawing.Brush fillBrush = null;

            try
            {
                if (fillStyle != null)
                {
                    switch (fillStyle.m_fillType)
                    {
                        case aaFillType.Solid:
                            {
                                fillBrush = CreateSolidFillBrush(fillStyle);
                                break;
                            }
                        case aaFillType.Gradient:
                            {
                                fillBrush = CreateGradientFillBrush(fillStyle, true);
                                break;
                            }
                        case aaFillType.Texture:
                            {
                                fillBrush = CreateTextureFillBrush(fillStyle, true);
                                break;
                            }
                        case aaFillType.Pattern:
                            {
                                fillBrush = CreatePatternFillBrush(fillStyle);
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // Ignore exceptions here.
            }

            return fillBrush;
        }

        internal System.Drawing.Brush CreateSolidFillBrush(aaFillStyle fillStyle)
        {
            // Makes no null checks, so fillStyle and its SolidFill must exist. A failure
            // propagates to the dispatching method's catch. The solid fill's own transparency is
            // blended with the element and group chain before the color is built.
            byte blendedTransparency = GetBlendedTransparency(
                                        (byte)fillStyle.SolidFill.Transparency);

            System.Drawing.Color fillColor =
                fillStyle.SolidFill.Color.GetColorWithTransparency(blendedTransparency);

            return new System.Drawing.SolidBrush(fillColor);
        }

        public aaRectangleStruct GetGradientRect(bool pointBased)
        {
            // Computes the rectangle a gradient is laid over, without the one-unit inflation and
            // left shift that CreateGradientFillBrush adds. Each later rule overrides the earlier
            // ones: base rectangle, arc drawing rectangle, text bounds, then m_boundingRect for
            // border-relative non-text fills when pointBased is false.
            aaRectangleStruct gradientRect = m_baseRect;

            // For arcs, the gradient should be radial...use drawingRect as gradientRect
            if (this is aaArc)
            {
                // Unlike CreateGradientFillBrush, this picks the arc's DrawingRect for every
                // gradient type.
                gradientRect = (this as aaArc).DrawingRect;
            }

            // Any element with text style data replaces the rectangle chosen so far, an arc's
            // DrawingRect included. Without m_rft, the base rectangle is used as it is.
            if (m_textStyleData != null)
            {
                aaRectangleStruct updatedRect = m_baseRect;
                if (m_rft != null)
                {
                    using (aaMatrix textsMatrix = new aaMatrix())
                    {
                        // Rotating the bounding points by -m_angle about the midpoint of points 0
                        // and 2 undoes the element's rotation, and the bounds of the rotated
                        // points give the upright text rectangle. The rotation is applied to a
                        // clone of m_boundingPoints.
                        textsMatrix.RotateAt(-m_angle,
                        (PointF)aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]),
                        System.Drawing.Drawing2D.MatrixOrder.Prepend);

                        aaPointF[] TextMatrixTransform = (aaPointF[])m_boundingPoints.Clone();
                        textsMatrix.TransformPoints(TextMatrixTransform);

                        updatedRect = aaMath.GetBounds(TextMatrixTransform);
                    }
                }

                gradientRect = updatedRect;
            }

            if (m_fillStyleData != null
                && m_fillStyleData.m_fillOrientation == aaFillOrientation.BorderRelative
                && m_textStyleData == null
                && pointBased == false)
            {
                gradientRect = m_boundingRect;
            }

            // The clamp keeps a collapsed element from giving a zero-size rectangle: a 0 by 20
            // rectangle becomes 1 by 20.
            if (gradientRect.Width < 1f)
            {
                gradientRect.Width = 1f;
            }

            if (gradientRect.Height < 1f)
            {
                gradientRect.Height = 1f;
            }

            return gradientRect;
        }

        /// <summary>
        /// Builds a linear or path gradient brush from the style's gradient fill. It returns null
        /// when the base rectangle is degenerate, there is no gradient fill, fewer than two
        /// gradient stops exist, or no path brush could be made. Fewer than two ColorBlend colors
        /// throw instead. Only stops 0 and 1 give the start and end colors; with more stops, the
        /// ColorBlend drives the colors. It also stores the blended transparency and a linear
        /// brush's initial transform on the gradient fill.
        /// </summary>
        internal System.Drawing.Brush CreateGradientFillBrush(aaFillStyle fillStyle, bool textUpdate)
        {
            System.Drawing.Brush fillBrush = null;
            aaGradientFill gradientFill = null;
            aaGradientType gradientType = aaGradientType.Horizontal;

            // A width or height below 1e-09 gives no brush at all, before the style is even read.
            if (m_baseRect.Width < 1e-09 || m_baseRect.Height < 1e-09)
            {
                return fillBrush;
            }

            if (fillStyle != null)
            {
                gradientFill = fillStyle.m_gradientFill;
            }

            if (gradientFill == null)
            {
                return fillBrush;
            }

            gradientType = gradientFill.m_gradientType;

            // The exception message comes from the shared ambient data, or is empty when there is
            // none. CreateFillBrush and CreateTextBrush catch it and return null.
            if (gradientFill.ColorBlend.Colors.Length < 2)
            {
                String strEx;

                if (m_sharedAmbientData != null)
                {
                    strEx = m_sharedAmbientData.GradientCreationErrorInvalidNumberOfColorsMsg;
                }
                else
                {
                    strEx = string.Empty;
                }

                throw new System.Exception(strEx);
            }

            aaRectangleStruct gradientRect = m_baseRect;

            if (this is aaArc)
            {
                // An arc's DrawingRect is used only for radial and point-based gradients; linear
                // gradients on arcs stay on the base rectangle.
                if (gradientType == aaGradientType.Radial ||
                    gradientType == aaGradientType.PointBased)
                {
                    gradientRect = (this as aaArc).DrawingRect;
                }
            }

            // compensate for rotation
            if (textUpdate == true)
            {
                aaRectangleStruct updatedRect = m_baseRect;
                if (m_rft != null)
                {
                    using (aaMatrix textsMatrix = new aaMatrix())
                    {
                        textsMatrix.RotateAt(-m_angle,
                        (PointF)aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]),
                        System.Drawing.Drawing2D.MatrixOrder.Prepend);

                        aaPointF[] TextMatrixTransform = (aaPointF[])m_boundingPoints.Clone();
                        textsMatrix.TransformPoints(TextMatrixTransform);

                        updatedRect = aaMath.GetBounds(TextMatrixTransform);
                    }
                }
                // On the text path, the upright bounds also pass through
                // ApplyAdditionalTextRectTransformations, a step GetGradientRect does not take.
                // Without m_rft, the base rectangle is passed to it unrotated.
                gradientRect = ApplyAdditionalTextRectTransformations(updatedRect);
            }

            // Border-relative fills that are neither text nor point-based switch to
            // m_boundingRect, overriding an arc's DrawingRect.
            if (m_fillStyleData != null
                && m_fillStyleData.m_fillOrientation == aaFillOrientation.BorderRelative
                && textUpdate == false
                && gradientType != aaGradientType.PointBased)
            {
                gradientRect = m_boundingRect;
            }

            // The minimum-size clamp runs after this inflation and before the left shift below, so
            // the final width is at least 2 and the height at least 1.
            gradientRect.Inflate(1f, 1f);

            // Guarantee a minimum width and height 
            if (gradientRect.Width < 1f)
            {
                gradientRect.Width = 1f;
            }

            if (gradientRect.Height < 1f)
            {
                gradientRect.Height = 1f;
            }

            //Adjusted width and x-pos so that shape will be aligned with the shadow
            gradientRect.X = gradientRect.X - 1f;
            // Together with the X shift before it, this moves the left edge one unit left while
            // the right edge stays put. X 10 and width 100 become X 9 and width 101, ending at 110
            // either way.
            gradientRect.Width = gradientRect.Width + 1f;

            aaGradientStop[] gradientStops = gradientFill.GradientStops;

            // GradientStops is a separate array from the ColorBlend checked above, so both need at
            // least two entries.
            if (gradientStops.Length < 2)
            {
                return fillBrush;
            }

            // The blended value is written back to the gradient fill, so the style object holds
            // the transparency last computed for this element.
            byte blendedTransparency = GetBlendedTransparency(gradientFill.Transparency);

            aaColor colorA = gradientStops[0].Color;
            aaColor colorB = gradientStops[1].Color;

            // Save Alpha values before changing from RGBA to ARGB
            gradientFill.BlendedTransparency = blendedTransparency;

            // Despite its name, startAlpha holds a transparency percentage. The stop's alpha is
            // turned into a percentage, truncated, and blended with the element's value. Example:
            // blended 20 and alpha 128 give (127 / 255) * 100 = 49.8, truncated to 49. Then 0.8 *
            // 49 = 39.2 truncates to 39, so startAlpha is 59.
            int startAlpha = blendedTransparency
                + (int)((1f - (float)blendedTransparency / 100.0f) *
                (int)((double)(255 - colorA.RGBAColor.A) / (double)(255) * 100.0f));

            int endAlpha = blendedTransparency +
                (int)((1f - (float)blendedTransparency / 100.0f) *
                (int)((double)(255 - colorB.RGBAColor.A) / (double)(255) * 100.0f));

            // The percentage is turned back into an alpha byte by scaling what remains of
            // MAX_TRANSPARENCY_VALUE by 2.55 and rounding; the stop's RGB is kept.
            System.Drawing.Color gradientColorStart = System.Drawing.Color.FromArgb(
                aaMath.Round((MAX_TRANSPARENCY_VALUE - startAlpha) * 2.55), colorA.RGBColor);

            System.Drawing.Color gradientColorEnd = System.Drawing.Color.FromArgb(
                aaMath.Round((MAX_TRANSPARENCY_VALUE - endAlpha) * 2.55), colorB.RGBColor);

            //Added switch case to check the desired gradient.
            if (gradientFill.GradientVariant == aaGradientVariant.Spread)
            {
                // Spread swaps the two colors. A linear brush then runs from stop 1 to stop 0, and
                // a two-stop path brush below puts stop 0 at the center and stop 1 on the outline.
                System.Drawing.Color tempColor = gradientColorStart;
                gradientColorStart = gradientColorEnd;
                gradientColorEnd = tempColor;
            }

            // Any custom color blending should be 3 or more color stops (2 or more if we include the end stops)

            // Are We a Linear Gradient type
            if (gradientType == aaGradientType.Horizontal ||
                gradientType == aaGradientType.Vertical ||
                gradientType == aaGradientType.Custom)
            {
                // Horizontal, Vertical and Custom all become a LinearGradientBrush whose angle
                // comes from gradientFill.Direction; the type itself only selects this branch.
                System.Drawing.Drawing2D.LinearGradientBrush linGradBrush =
                    new System.Drawing.Drawing2D.LinearGradientBrush
                    (gradientRect, gradientColorStart, gradientColorEnd,
                    (float)gradientFill.Direction);

                // The brush's starting transform is kept on the gradient fill before any rotation
                // compensation below changes it.
                gradientFill.m_initialTransform = linGradBrush.Transform;

                // Reaching here means at least two stops. With exactly two, the bell or triangular
                // shape and the gamma correction apply. With three or more, InterpolationColors
                // from the ColorBlend replaces the start and end colors, and no shape or gamma
                // setting is made.
                if (gradientStops.Length < 3)
                {
                    // Use these.
                    if (gradientFill.GradientShape == aaGradientShape.Bell)
                    {
                        linGradBrush.SetSigmaBellShape(gradientFill.PeakPosition,
                            gradientFill.FallOffRate);
                    }
                    else if (gradientFill.GradientShape == aaGradientShape.Triangular)
                    {
                        linGradBrush.SetBlendTriangularShape(gradientFill.PeakPosition,
                            gradientFill.FallOffRate);
                    }

                    linGradBrush.GammaCorrection = gradientFill.GammaCorrection;
                }
                else
                {
                    linGradBrush.InterpolationColors = gradientFill.ColorBlend;
                }

                // For border-relative non-text fills on an element with m_rft, the transform is
                // rebuilt from identity by prepending m_rft's inverted matrix, then the saved
                // transform. Points therefore pass through the saved transform first and the
                // inverse second.
                if (m_fillStyleData != null
                    && m_fillStyleData.m_fillOrientation == aaFillOrientation.BorderRelative
                    && textUpdate == false
                    && m_rft != null)
                {
                    System.Drawing.Drawing2D.Matrix linGradBrushMatrix = linGradBrush.Transform;
                    linGradBrush.ResetTransform();

                    linGradBrush.MultiplyTransform(m_rft.InvertedMatrix,
                        System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    linGradBrush.MultiplyTransform(linGradBrushMatrix,
                        System.Drawing.Drawing2D.MatrixOrder.Prepend);
                }

                fillBrush = linGradBrush;
            }
            else if (gradientType == aaGradientType.Radial ||
                gradientType == aaGradientType.PointBased)
            {
                // The path brush's outline comes from one of these shapes. Radial gradients, and
                // point-based ones on ellipses and arcs, get an ellipse or covering circle.
                // Point-based text gets the rectangle outline. Other point-based elements get
                // their flattened outline.
                System.Drawing.Drawing2D.PathGradientBrush pathGradBrush = null;

                // The linear interpolation gave bad results for rotated ellipse
                if (gradientType == aaGradientType.Radial ||
                    this is aaEllipse ||
                    this is aaArc)
                {
                    System.Drawing.Drawing2D.GraphicsPath pathGradientPath = new System.Drawing.Drawing2D.GraphicsPath();

                    if (this is aaEllipse || this is aaArc)
                    {
                        // Ellipses and arcs take the rectangle's own ellipse only when fill style
                        // data exists and is not border-relative. Otherwise, including when
                        // m_fillStyleData is null, they get the covering circle.
                        if (m_fillStyleData != null
                            && m_fillStyleData.m_fillOrientation != aaFillOrientation.BorderRelative)
                        {
                            pathGradientPath.AddEllipse(gradientRect.X, gradientRect.Y,
                                gradientRect.Width, gradientRect.Height);
                        }
                        else
                        {
                            // The circle's diameter is the rectangle's diagonal and it shares the
                            // rectangle's center, so it reaches every corner. Example: a 30 by 40
                            // rectangle at 0,0 gives diag 50, xpos -10 and ypos -5, a circle
                            // centered on 15,20.
                            float diag =
                                (float)
                                Math.Sqrt(Math.Pow(gradientRect.Width, 2) +
                                Math.Pow(gradientRect.Height, 2));

                            float xpos = gradientRect.X - (diag - gradientRect.Width) / 2;
                            float ypos = gradientRect.Y - (diag - gradientRect.Height) / 2;

                            aaRectangleStruct boundingRect = new aaRectangleStruct(xpos, ypos, diag, diag);

                            pathGradientPath.AddEllipse(boundingRect.X, boundingRect.Y, boundingRect.Width,
                                boundingRect.Height);
                        }
                    }
                    else
                    {
                        // Radial gradients on any other element type use the covering circle.
                        float diag =
                            (float)
                            Math.Sqrt(Math.Pow(gradientRect.Width, 2) +
                            Math.Pow(gradientRect.Height, 2));

                        float xpos = gradientRect.X - (diag - gradientRect.Width) / 2;
                        float ypos = gradientRect.Y - (diag - gradientRect.Height) / 2;

                        aaRectangleStruct boundingRect = new aaRectangleStruct(xpos, ypos, diag, diag);

                        pathGradientPath.AddEllipse(boundingRect.X, boundingRect.Y, boundingRect.Width,
                            boundingRect.Height);
                    }

                    pathGradBrush = new System.Drawing.Drawing2D.PathGradientBrush(pathGradientPath);

                    if (pathGradientPath != null)
                    {
                        pathGradientPath.Dispose();
                        pathGradientPath = null;
                    }
                }
                else
                {
                    // This was not happy rotating.
                    if (textUpdate == true)
                    {
                        // Point-based text uses the four corners of the gradient rectangle as its
                        // outline.
                        if (gradientRect.Width > 1e-09 && gradientRect.Height > 1e-09)
                        {
                            System.Drawing.PointF[] rectanglePoints = new System.Drawing.PointF[4];
                            gradientRect.GetCornerPoints_PointF(rectanglePoints);

                            System.Drawing.Drawing2D.GraphicsPath tempPath = new System.Drawing.Drawing2D.GraphicsPath();
                            tempPath.AddPolygon(rectanglePoints);

                            pathGradBrush = new System.Drawing.Drawing2D.PathGradientBrush(tempPath);
                            tempPath.Dispose();
                        }
                    }
                    else
                    {
                        // If we don't have a flatten path somethings bad has happened!  Recalc it here.
                        if (m_flattenControlPoints == null)
                        {
                            // Currently used by path based elements.
                            RecalculatePathPoints(false);
                        }

                        // If RecalculatePathPoints still leaves no flattened points, the code
                        // falls back to the same ellipse or covering-circle choice as the radial
                        // case.
                        if (m_flattenControlPoints != null && m_flattenControlPoints.Length > 0)
                        {
                            System.Drawing.Drawing2D.GraphicsPath pathGradientPath = new System.Drawing.Drawing2D.GraphicsPath();
                            pathGradientPath.AddPolygon(m_flattenControlPoints);
                            pathGradBrush = new System.Drawing.Drawing2D.PathGradientBrush(pathGradientPath);
                            pathGradientPath.Dispose();
                        }
                        else
                        {
                            // This case shouldn't happen...but I've put in the rect handling just to be safe
                            System.Drawing.Drawing2D.GraphicsPath pathGradientPath = new System.Drawing.Drawing2D.GraphicsPath();

                            if (this is aaEllipse || this is aaArc)
                            {
                                if (m_fillStyleData != null
                                    && m_fillStyleData.m_fillOrientation != aaFillOrientation.BorderRelative)
                                {
                                    pathGradientPath.AddEllipse(gradientRect.X, gradientRect.Y,
                                        gradientRect.Width, gradientRect.Height);
                                }
                                else
                                {
                                    float diag =
                                        (float)
                                        Math.Sqrt(Math.Pow(gradientRect.Width, 2) +
                                        Math.Pow(gradientRect.Height, 2));

                                    float xpos = gradientRect.X - (diag - gradientRect.Width) / 2;
                                    float ypos = gradientRect.Y - (diag - gradientRect.Height) / 2;

                                    aaRectangleStruct boundingRect = new aaRectangleStruct(xpos, ypos, diag, diag);

                                    pathGradientPath.AddEllipse(boundingRect.X, boundingRect.Y, boundingRect.Width,
                                        boundingRect.Height);
                                }
                            }
                            else
                            {
                                float diag =
                                    (float)
                                    Math.Sqrt(Math.Pow(gradientRect.Width, 2) +
                                    Math.Pow(gradientRect.Height, 2));

                                float xpos = gradientRect.X - (diag - gradientRect.Width) / 2;
                                float ypos = gradientRect.Y - (diag - gradientRect.Height) / 2;

                                aaRectangleStruct boundingRect = new aaRectangleStruct(xpos, ypos, diag, diag);

                                pathGradientPath.AddEllipse(boundingRect.X, boundingRect.Y, boundingRect.Width,
                                    boundingRect.Height);
                            }

                            pathGradBrush = new System.Drawing.Drawing2D.PathGradientBrush(pathGradientPath);

                            if (pathGradientPath != null)
                            {
                                pathGradientPath.Dispose();
                                pathGradientPath = null;
                            }
                        }
                    }
                }

                // Any branch above can leave pathGradBrush null, and then null is returned.
                if (pathGradBrush != null)
                {
                    // CenterPoint is an offset from the rectangle's center, in fractions of its
                    // size. Example: rectangle 0,0,100,50 with CenterPoint 0.25,-0.1 gives 50 + 25
                    // = 75 and 25 - 5 = 20.
                    pathGradBrush.CenterPoint = new PointF(
                        (gradientRect.X + gradientRect.Right) / 2 + gradientFill.CenterPoint.X * gradientRect.Width,
                        (gradientRect.Y + gradientRect.Bottom) / 2 + gradientFill.CenterPoint.Y * gradientRect.Height);

                    // With more than two stops the ColorBlend is used. With two, the end color
                    // sits at the center and the start color on the outline, and the bell or
                    // triangular shape applies.
                    if (gradientStops.Length > 2)
                    {
                        pathGradBrush.InterpolationColors = gradientFill.ColorBlend;
                    }
                    else
                    {
                        pathGradBrush.CenterColor = gradientColorEnd;
                        System.Drawing.Color[] tempColors = new System.Drawing.Color[1];
                        tempColors[0] = gradientColorStart;
                        pathGradBrush.SurroundColors = tempColors;

                        // Use these.
                        if (gradientFill.GradientShape == aaGradientShape.Bell)
                        {
                            pathGradBrush.SetSigmaBellShape(gradientFill.PeakPosition, gradientFill.FallOffRate);
                        }
                        else if (gradientFill.GradientShape == aaGradientShape.Triangular)
                        {
                            pathGradBrush.SetBlendTriangularShape(gradientFill.PeakPosition, gradientFill.FallOffRate);
                        }
                    }

                    // FocusScales is set whichever color setup was chosen.
                    pathGradBrush.FocusScales = gradientFill.FocusScale;

                    // Uses the same inverse-rotation rebuild as the linear brush, but also skips
                    // it for point-based gradients.
                    if (m_fillStyleData != null
                        && m_fillStyleData.m_fillOrientation == aaFillOrientation.BorderRelative
                        && textUpdate == false
                        && gradientType != aaGradientType.PointBased
                        && m_rft != null)
                    {
                        System.Drawing.Drawing2D.Matrix pathGradBrushMatrix = pathGradBrush.Transform;
                        pathGradBrush.ResetTransform();
                        //remove rotation.
                        pathGradBrush.MultiplyTransform(m_rft.InvertedMatrix,
                            System.Drawing.Drawing2D.MatrixOrder.Prepend);

                        pathGradBrush.MultiplyTransform(pathGradBrushMatrix,
                            System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    }
                }

                // The brush passes to the caller and the local is cleared.
                fillBrush = pathGradBrush;
                pathGradBrush = null;
            }

            return fillBrush;
        }

        /// <summary>
        /// Builds a hatch brush whose fore and back colors each combine the blended transparency
        /// with their own alpha, as in the gradient code. TransparencyToAlphaTransparency then
        /// turns each percentage back into alpha. There is no try block or null check here, so
        /// exceptions reach the dispatching method's catch.
        /// </summary>
        internal System.Drawing.Brush CreatePatternFillBrush(aaFillStyle fillStyle)
        {
            byte blendedTransparency = GetBlendedTransparency((byte)fillStyle.PatternFill.Transparency);

            int foreAlpha = blendedTransparency
                + (int)((1f - (float)blendedTransparency / 100.0f) *
                (int)((double)(255 - fillStyle.PatternFill.ForeColor.RGBAColor.A) / (double)(255) * 100.0f));

            int backAlpha = blendedTransparency
                + (int)((1f - (float)blendedTransparency / 100.0f) *
                 (int)((double)(255 - fillStyle.PatternFill.BackColor.RGBAColor.A) / (double)(255) * 100.0f));

            System.Drawing.Color foreColor = System.Drawing.Color.FromArgb(
                aaColor.TransparencyToAlphaTransparency(foreAlpha), fillStyle.PatternFill.ForeColor.RGBColor);

            System.Drawing.Color backColor = System.Drawing.Color.FromArgb(
                aaColor.TransparencyToAlphaTransparency(backAlpha), fillStyle.PatternFill.BackColor.RGBColor);

            return new System.Drawing.Drawing2D.HatchBrush(fillStyle.PatternFill.PatternType,
                foreColor, backColor);
        }

        /// <summary>
        /// Builds a texture brush from the fill's image, with its alpha scaled by the blended
        /// transparency, then positions it. Border-relative non-text fills sit on m_boundingRect
        /// and undo m_rft's rotation. All others sit on the base rectangle, or on the upright text
        /// rectangle when textUpdate is true. A null style, texture fill or image gives null, and
        /// so does any exception.
        /// </summary>
        internal System.Drawing.Brush CreateTextureFillBrush(aaFillStyle fillStyle, bool textUpdate)
        {
            System.Drawing.Brush fillBrush = null;

            try
            {
                if (fillStyle == null || fillStyle.TextureFill == null)
                {
                    return fillBrush;
                }

                System.Drawing.Image texture = fillStyle.TextureFill.Image;

                if (texture != null)
                {
                    // Only aaWrapMode.Tile maps to Tile; every other value becomes Clamp.
                    System.Drawing.Drawing2D.WrapMode wrapMode =
                        (fillStyle.TextureFill.WrapMode == aaWrapMode.Tile ?
                                (System.Drawing.Drawing2D.WrapMode)
                                System.Drawing.Drawing2D.WrapMode.Tile :
                                (System.Drawing.Drawing2D.WrapMode)
                                System.Drawing.Drawing2D.WrapMode.Clamp);

                    byte blendedTransparency =
                     GetBlendedTransparency(fillStyle.TextureFill.Transparency);

                    // The color matrix is identity apart from the alpha scale. Blended
                    // transparency 25 gives alphaPct 0.75, so every pixel keeps three quarters of
                    // its alpha.
                    float alphaPct = 1.0f - (float)blendedTransparency / 100.0f;

                    float[][] colorMatrixElements =
                        {
                            new float[]{1,  0,  0,  0,  0},
                            new float[]{0,  1,  0,  0,  0},
                            new float[]{0,  0,  1,  0,  0},
                            new float[]{0,  0,  0,	alphaPct,  0},
                            new float[]{0,  0,  0,  0,  1}
                        };
                    System.Drawing.Imaging.ColorMatrix colorMatrix =
                        new System.Drawing.Imaging.ColorMatrix(colorMatrixElements);

                    System.Drawing.Imaging.ImageAttributes imageAttributes =
                        new System.Drawing.Imaging.ImageAttributes();

                    imageAttributes.SetColorMatrix(colorMatrix,
                        System.Drawing.Imaging.ColorMatrixFlag.Default,
                        System.Drawing.Imaging.ColorAdjustType.Bitmap);

                    // The whole image is the brush's source rectangle.
                    System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(
                         0, 0, texture.Width, texture.Height);

                    System.Drawing.TextureBrush textureBrush
                            = new System.Drawing.TextureBrush(texture, destRect, imageAttributes);

                    if (textureBrush != null)
                    {
                        textureBrush.WrapMode = wrapMode;
                        // Starting from identity, each TranslateTransform and ScaleTransform call
                        // below uses GDI+'s default prepend order. Image points are therefore
                        // scaled first, then moved, then passed through any inverted m_rft matrix.
                        textureBrush.ResetTransform();

                        if (m_fillStyleData != null
                            && m_fillStyleData.m_fillOrientation == aaFillOrientation.BorderRelative
                            && textUpdate == false)
                        {
                            if (m_rft != null)
                            {
                                textureBrush.MultiplyTransform(m_rft.InvertedMatrix,
                                    System.Drawing.Drawing2D.MatrixOrder.Prepend);
                            }

                            // For Wrap mode is [Tile], the texture should not stretch when you resize the container.
                            // For Wrap mode is [Clamp], the change of the size of the texture will be adapt to container size.
                            if (textureBrush.WrapMode == System.Drawing.Drawing2D.WrapMode.Clamp)
                            {
                                textureBrush.TranslateTransform(m_boundingRect.X, m_boundingRect.Y);

                                // Clamp stretches the image to the bounding rectangle: a 200 by
                                // 100 image over a 400 by 50 rectangle scales by 2 and 0.5.
                                int width = (int)textureBrush.Image.Width;
                                int height = (int)textureBrush.Image.Height;

                                float wmove = m_boundingRect.Width / width;
                                float hmove = m_boundingRect.Height / height;

                                textureBrush.ScaleTransform(wmove, hmove);
                            }
                            else
                            {
                                // Tile only anchors the image at the rectangle's corner, so tiles
                                // keep the image's own size.
                                textureBrush.TranslateTransform(m_boundingRect.X, m_boundingRect.Y);
                            }
                        }
                        else
                        {
                            // The base rectangle is used unless textUpdate is true. In that case
                            // the upright text bounds, passed through
                            // ApplyAdditionalTextRectTransformations, take its place. No m_rft
                            // inversion applies on this path.
                            aaRectangleStruct updatedRect = m_baseRect;
                            // must have additional rectangle modifications to support rotated
                            // texts applied to a vertical gradient.
                            if (textUpdate == true)
                            {
                                if (m_rft != null)
                                {
                                    using (aaMatrix textsMatrix = new aaMatrix())
                                    {
                                        textsMatrix.RotateAt(-m_angle,
                                        (PointF)aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]),
                                        System.Drawing.Drawing2D.MatrixOrder.Prepend);

                                        aaPointF[] TextMatrixTransform = (aaPointF[])m_boundingPoints.Clone();
                                        textsMatrix.TransformPoints(TextMatrixTransform);

                                        updatedRect = aaMath.GetBounds(TextMatrixTransform);
                                    }
                                }
                                updatedRect = ApplyAdditionalTextRectTransformations(updatedRect);
                            }
                            textureBrush.TranslateTransform(updatedRect.X, updatedRect.Y);

                            // For Wrap mode is [Tile], the texture should not stretch when you resize the container.
                            // For Wrap mode is [Clamp], the change of the size of the texture will be adapt to container size.
                            if (textureBrush.WrapMode == System.Drawing.Drawing2D.WrapMode.Clamp)
                            {
                                textureBrush.ScaleTransform(updatedRect.Width / textureBrush.Image.Width,
                                        updatedRect.Height / textureBrush.Image.Height);
                            }
                        }

                        // The image attributes are disposed on this success path, just before the
                        // brush is handed to the caller.
                        imageAttributes.Dispose();

                        return textureBrush;
                    }
                    else
                    {
                        return fillBrush;
                    }
                }
                else
                {
                    return fillBrush;
                }
            }
            catch
            {
                // Any exception while building or positioning the brush gives null.
                return fillBrush;
            }
        }
        #endregion
    }
}
