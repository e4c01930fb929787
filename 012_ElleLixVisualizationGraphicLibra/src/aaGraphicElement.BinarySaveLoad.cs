using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// This class serves as the base class for all graphic elements
    /// </summary>
    public abstract partial class aaGraphicElement : System.ICloneable, System.IDisposable, ICustomTypeDescriptor, ElleLix.Scripting.IScriptable2, IArrangedElement
    {
        /// <summary>
        /// Refreshes the status text font that this element takes from its parent. For aaText the
        /// text bounds are recalculated against the new font. The element is invalidated only if
        /// the parent font or the use-parent flag actually changed.
        /// </summary>
        internal virtual void UpdateRuntimeStatusTextFont(bool p_useParentTextFont, System.Drawing.Font p_parentTextFont)
        {
            // Collects whether any branch changed state, so that Invalidate runs at most once at
            // the end.
            bool bShouldInvalidate = false;

            //TextStyleData Font is not updated here Because we are not modifying the font member of the TextStyleData, instead
            //wrapping it in an aaFont object and passing it as an extra parameter to draw loop.

            if (this is aaText)
            {
                aaText graphicElementAsaaText = this as aaText;

                if (graphicElementAsaaText != null)
                {
                    // Fonts are compared by reference, so passing the same Font instance again is
                    // a no-op. A different instance with identical settings still triggers a
                    // recalculation.
                    if (p_parentTextFont != null && m_parentStatusTextFont != p_parentTextFont)
                    {
                        //Enum used to defeat optimization in aaText::RecalculateTextBounds
                        graphicElementAsaaText.m_fontChangeType = aaFontChangeType.ParentStatusFont;
                        // The new font must be stored before RecalculateTextBounds runs, because
                        // the recalculation reads the parent font from this field.
                        m_parentStatusTextFont = p_parentTextFont;

                        //To recalculate text bounds with updated parent font
                        graphicElementAsaaText.RecalculateTextBounds(true);

                        // The change type is reset right after the recalculation, so later
                        // ordinary recalculations are not treated as parent font changes.
                        graphicElementAsaaText.m_fontChangeType = aaFontChangeType.None;

                        bShouldInvalidate = true;
                    }
                    else if (p_parentTextFont == null)
                    {
                        //If the font is being reset then disposing off the runtime font so that aaText::DrawLine will unwrap the 
                        //aaFont and get the original font.

                        if (graphicElementAsaaText.m_scaledParentStatusFont != null)
                        {
                            // The scaled runtime font is owned by the aaText element. It is
                            // disposed and cleared here so it is not used after the parent font
                            // goes away.
                            graphicElementAsaaText.m_scaledParentStatusFont.Dispose();
                            graphicElementAsaaText.m_scaledParentStatusFont = null;
                        }

                        // Bounds are recalculated only if a parent font was set before. Resetting
                        // twice in a row does no further work.
                        if (m_parentStatusTextFont != null)
                        {
                            m_parentStatusTextFont = p_parentTextFont;

                            //To recalculate text bounds with updated parent font
                            graphicElementAsaaText.RecalculateTextBounds(true);

                            bShouldInvalidate = true;
                        }
                    }
                }

            }
            else if (m_parentStatusTextFont != p_parentTextFont)
            {
                // Non-text elements only store the font and repaint; they have no text bounds to
                // recalculate.
                m_parentStatusTextFont = p_parentTextFont;
                bShouldInvalidate = true;
            }

            // The use-parent flag is checked independently of the font, so toggling it alone still
            // repaints.
            if (m_useParentStatusTextFont != p_useParentTextFont)
            {
                m_useParentStatusTextFont = p_useParentTextFont;
                bShouldInvalidate = true;
            }

            if (bShouldInvalidate)
            {
                this.Invalidate();
            }
        }

        /// <summary>
        /// Applies the additional transformation to the rectangle which bounds a text.
        /// Derived class should override this method and apply appropriat translation/transformation on the given text.
        /// </summary>
        /// <param name="currentRectangle">Transformed(by rft) bounding rectangle.</param>
        /// <returns>newly transformed bounding rectangle.</returns>
        /// 
        protected virtual aaRectangleStruct ApplyAdditionalTextRectTransformations(aaRectangleStruct currentRectangle)
        {
            // The default adds no transformation and returns the rectangle unchanged.
            return currentRectangle;
        }

        #region Component Framework Methods

        /// <summary>
        /// Serialization logic - writes out the data for this element to the binary writer
        /// </summary>
        /// <param name="w">The binary writer.</param>
        /// <param name="saveNormalizedGeometry"> </param>
        /// <returns>Nothing</returns>
        /// <comments>
        /// All element classes need to serialize their data by overriding this method and calling the base implementation
        /// </comments>
        internal void Save(System.IO.BinaryWriter w, bool saveNormalizedGeometry)
        {
            // Both branches currently write the same data, so the flag has no effect on the stream
            // at this level.
            if (saveNormalizedGeometry)
            {
                // Note: element specific save implementations should override this method
                Save(w);
            }
            else
            {
                Save(w);
            }
        }

        /// <summary>
        /// Serialization logic - writes out the data for this element to the binary writer.
        /// </summary>
        /// <param name="w">The binary writer.</param>
        /// <returns>None</returns>
        public virtual void Save(System.IO.BinaryWriter w)
        {
            // Note: element specific save implementations should override this method
            SaveCommonProperties(w);
            // Extended properties must follow the common properties, because
            // LoadExtendedProperties is called after LoadCommonProperties and reads in the same
            // order.
            SaveExtendedProperties(w);
        }

        /// <summary>
        /// Writes the current (latest) layout. The field order here must match
        /// LoadCommonPropertiesLatest exactly. Any reordering or added field needs a new graphic
        /// version and a matching read branch.
        /// </summary>
        protected void SaveCommonProperties(System.IO.BinaryWriter w)
        {
            //base rect - keep this for backward compatibility
            w.Write(m_baseRect.X);
            w.Write(m_baseRect.Y);
            w.Write(m_baseRect.Width);
            w.Write(m_baseRect.Height);

            // A presence flag precedes the four corner points, so a null point array round-trips
            // as null rather than as zeros.
            bool bIsBaseRectInitialized = m_baseRectPts != null;
            w.Write(bIsBaseRectInitialized);
            if (bIsBaseRectInitialized)
            {
                // Always exactly four points, each written as X then Y, which is 32 bytes when
                // present.
                for (int i = 0; i < 4; i++)
                {
                    w.Write(m_baseRectPts[i].X);
                    w.Write(m_baseRectPts[i].Y);
                }
            }

            //base rect local
            w.Write(m_baseRectLocal.X);
            w.Write(m_baseRectLocal.Y);
            w.Write(m_baseRectLocal.Width);
            w.Write(m_baseRectLocal.Height);

            bool bIsBaseRectLocalInitialized = m_baseRectLocalPts != null;
            w.Write(bIsBaseRectLocalInitialized);
            if (bIsBaseRectLocalInitialized)
            {
                for (int i = 0; i < 4; i++)
                {
                    w.Write(m_baseRectLocalPts[i].X);
                    w.Write(m_baseRectLocalPts[i].Y);
                }
            }

            // The transform is stored as its six matrix elements, which is 24 bytes when present.
            // A missing transform writes only the false flag.
            bool bIsRFInitialized = m_rft != null;
            w.Write(bIsRFInitialized);
            if (bIsRFInitialized)
            {
                float[] elements = m_rft.Elements;
                w.Write(elements[0]);
                w.Write(elements[1]);
                w.Write(elements[2]);
                w.Write(elements[3]);
                w.Write(elements[4]);
                w.Write(elements[5]);
            }

            // Name and element id are always written, even for embedded symbols that skip them on
            // load. This keeps the byte layout fixed.
            w.Write(m_enabled);
            w.Write(m_locked);
            w.Write(m_name);
            w.Write(m_tabStop);
            w.Write(m_tabOrder);
            w.Write(m_visible);
            w.Write(m_elementId);

            //write the element geometry
            w.Write(m_square);
            // Transparency is a 4-byte int. Streams at version 39 and earlier have no transparency
            // field.
            w.Write(m_transparency);

            //stretch properties
            w.Write((byte)m_dock);

            //auto size
            w.Write(m_autoSize);
            w.Write((byte)m_autoSizeMode);

            //anchor
            w.Write((byte)m_anchor);

            //write the origin offset ratio
            w.Write(m_originOffsetRatio.X);
            w.Write(m_originOffsetRatio.Y);

            //write the fill style
            bool writeFillStyle = (m_fillStyleData != null);
            w.Write(writeFillStyle);
            if (writeFillStyle)
            {
                m_fillStyleData.Save(w);
            }

            //write the line style
            bool writeLineStyle = (m_lineStyleData != null);
            w.Write(writeLineStyle);
            if (writeLineStyle)
            {
                m_lineStyleData.Save(w);
            }

            //write the text style
            bool writeTextStyle = (m_textStyleData != null);
            w.Write(writeTextStyle);
            if (writeTextStyle)
            {
                m_textStyleData.Save(w);
            }

            //write the animations
            int cnt = 0;
            // A count of 0 is written when there are no animations, and then no animation data
            // follows. Load reads animation data only when the count is above 0.
            if (HasAnimations)
            {
                cnt = m_animations.Count;
            }
            w.Write(cnt);
            if (cnt > 0)
            {
                m_animations.Save(w);
            }

            // Written last. Load reads it as the final common field for versions 57 and later.
            w.Write(m_endPointsSwapped);
        }

        protected void SaveExtendedProperties(System.IO.BinaryWriter w)
        {
            //write h-share attribute manager
            bool writeIt = ((m_graphicAttributeManager != null) && (m_graphicAttributeManager.RequiresSave));
            w.Write(writeIt);
            if (writeIt)
            {
                m_graphicAttributeManager.Save(w);
            }

            //write runtime property bindings
            writeIt = (m_runtimePropertyManager != null);
            w.Write(writeIt);
            if (writeIt)
            {
                m_runtimePropertyManager.Save(w);
            }
        }

        /// <summary>
        /// Load from stream using built in aaGraphicVersion.LatestVersion.
        /// </summary>
        /// <param name="r">The BinaryReader from the stream.</param>
        public void Load(System.IO.BinaryReader r)
        {
            // The public overload assumes the stream was written at the latest version. It then
            // derives the calculated geometry, which the versioned overload does not do.
            Load(r, aaGraphicVersion.LatestVersion);
            InitializeCalculatedGeometry();
        }

        /// <summary>
        /// Serialization logic - reads in the data for this element from the binary reader
        /// </summary>
        /// <param name="r">The binary reader</param>
        /// <param name="graphicVersion">The version of the serialized aaGraphic</param>
        /// <returns>Nothing</returns>
        internal virtual void Load(System.IO.BinaryReader r, uint graphicVersion)
        {
            // Versions 39 and later use the split common/extended layout. Lower versions fall
            // through to the monolithic per-version readers. A version of 0 reads nothing.
            if (graphicVersion >= 39u)
            {
                LoadCommonProperties(r, graphicVersion);
                LoadExtendedProperties(r, graphicVersion);

                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && m_animations != null && m_animations.m_animations != null)
                {
                    // The rendering optimization is only ever switched off here, never on. With
                    // zero animations it keeps whatever value it already had.
                    int animCount = m_animations.m_animations.Length;
                    if (animCount == 1)
                    {
                        //If the type of animation is different than specified types, then we shouldn't enable the optimizaion.
                        if (m_animations.m_animations[0].Type != aaAnimationType.HorizontalLocation &&
                            m_animations.m_animations[0].Type != aaAnimationType.VerticalLocation &&
                            m_animations.m_animations[0].Type != aaAnimationType.Orientation &&
                            m_animations.m_animations[0].Type != aaAnimationType.Visibility &&
                            m_animations.m_animations[0].Type != aaAnimationType.Blink)
                        {
                            m_useRenderingOptimization = false;
                        }

                        //Disable optimization in element blink animations are based on visibility
                        //If we enable blink visibility and register element for offscreen buffer, the element item will not blink
                        //When blinking first graphic
                        if (m_animations.m_animations[0].Type == aaAnimationType.Blink)
                        {
                            aaBlinkAnimation blinkAnim = (m_animations.m_animations[0] as aaBlinkAnimation);
                            // A blink that does not blink to invisible disables the optimization.
                            // Only the BlinkInvisible form stays eligible.
                            if (blinkAnim != null && blinkAnim.BlinkInvisible == false)
                            {
                                m_useRenderingOptimization = false;
                            }
                        }

                    }
                    else if (animCount > 1)
                    {
                        // Two or more animations always disable the optimization, whatever their
                        // types.
                        m_useRenderingOptimization = false;
                    }

                }
            }
            else if (graphicVersion >= 26u)
            {
                // Versions 26 to 38 share one reader. It reads animations and then the attribute
                // and runtime managers, with no style data.
                LoadVersion33(r, graphicVersion);
            }
            else if (graphicVersion >= 18u)
            {
                LoadLatestVersion18(r, graphicVersion);
            }
            else if (graphicVersion >= 13u)
            {
                LoadVersion13(r, graphicVersion);
            }
            else if (graphicVersion >= 9u)
            {
                LoadVersion9(r, graphicVersion);
            }
            else if (graphicVersion >= 4u)
            {
                LoadVersion4(r, graphicVersion);
            }
            else if (graphicVersion >= 3u)
            {
                LoadVersion3(r, graphicVersion);
            }
            else if (graphicVersion >= 2u)
            {
                LoadVersion2(r, graphicVersion);
            }
            else if (graphicVersion >= 1u)
            {
                LoadVersion1(r, graphicVersion);
            }

            // Streams before version 9 have no separate base rectangle, so it is taken from the
            // bounding rectangle after loading.
            if (graphicVersion < 9u)
            {
                m_baseRect = m_boundingRect;
            }
        }

        /// <summary>
        /// Picks the reader for the common layout by version range. The ranges are checked from
        /// newest down, so each reader handles every version up to the next boundary.
        /// </summary>
        protected void LoadCommonProperties(System.IO.BinaryReader r, uint graphicVersion)
        {
            // Note: element specific load implementations should override this method
            if (graphicVersion >= 114u)
            {
                LoadCommonPropertiesLatest(r, graphicVersion);
            }
            else if (graphicVersion >= 82u)
            {
                LoadCommonProperties82(r, graphicVersion);
            }
            else if (graphicVersion >= 57u)
            {
                LoadCommonProperties57(r, graphicVersion);
            }
            else if (graphicVersion >= 42u)
            {
                LoadCommonProperties42(r, graphicVersion);
            }
            else if (graphicVersion >= 39u)
            {
                LoadCommonProperties39(r, graphicVersion);
            }
            // The rectangle as loaded is kept as the original, after every version branch, for
            // later comparison or reset.
            m_originalBaseRect = m_baseRect;
        }

        /// <summary>
        /// Reads the layout written by SaveCommonProperties. Dock and auto-size fields are read
        /// conditionally, so older streams in the same range still line up.
        /// </summary>
        private void LoadCommonPropertiesLatest(System.IO.BinaryReader r, uint graphicVersion)
        {
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            bool bIsBaseRectPtsInitialized = r.ReadBoolean();
            if (bIsBaseRectPtsInitialized)
            {
                m_baseRectPts = new aaPointF[4];
                for (int i = 0; i < 4; i++)
                {
                    m_baseRectPts[i].X = r.ReadSingle();
                    m_baseRectPts[i].Y = r.ReadSingle();
                }
            }
            else
            {
                // A false flag clears any points left over from an earlier state, so stale
                // geometry is not kept.
                m_baseRectPts = null;
            }

            m_baseRectLocal.X = r.ReadSingle();
            m_baseRectLocal.Y = r.ReadSingle();
            m_baseRectLocal.Width = r.ReadSingle();
            m_baseRectLocal.Height = r.ReadSingle();

            bool bIsBaseRectLocalPtsInitialized = r.ReadBoolean();
            if (bIsBaseRectLocalPtsInitialized)
            {
                m_baseRectLocalPts = new aaPointF[4];
                for (int i = 0; i < 4; i++)
                {
                    m_baseRectLocalPts[i].X = r.ReadSingle();
                    m_baseRectLocalPts[i].Y = r.ReadSingle();
                }
            }
            else
            {
                m_baseRectLocalPts = null;
            }

            // If the flag is false, m_rftOriginalElements is not cleared. Any array already
            // present is then used to rebuild both matrices below.
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }
            if (m_rftOriginalElements != null)
            {
                // Both matrices are built from the same six elements, so the local and world
                // transforms start out identical.
                m_rftLocal = new aaMatrix(m_rftOriginalElements);
                m_rft = new aaMatrix(m_rftOriginalElements);
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            //since an embedded symbol has its own unique name, we want to keep the name of the whole symbol
            aaEmbeddedSymbol embeddedSym = this as aaEmbeddedSymbol;
            bool m_bSkipNameAndId = false;
            // Embedded symbols flagged to keep their own name and id still consume those fields
            // from the stream without applying them.
            if (embeddedSym != null && embeddedSym.m_bSkipUpdatingNameId)
            {
                m_bSkipNameAndId = true;
            }

            if (!m_bSkipNameAndId)
            {
                m_name = r.ReadString();
            }
            else
            {
                //we have to keep the binary reader in sync, if we don't load the embedded
                //symbol's name, elementId
                r.ReadString();
            }

            // Runs after the name is known, so the hierarchical name reflects either the loaded
            // name or the kept one.
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            if (!m_bSkipNameAndId)
            {
                m_elementId = r.ReadUInt32();
            }
            else
            {
                //we have to keep the binary reader in sync, if we don't load the embedded
                //symbol's name, elementId
                r.ReadUInt32();
            }

            m_square = r.ReadBoolean();
            m_transparency = r.ReadInt32();

            // New Feature: Dock/Stretch properties.
            if (graphicVersion == 114u ||
                graphicVersion >= 118u)
            {
                m_dock = (DockStyle)r.ReadByte();
            }

            // New Feature: AutoSize Enhancements.
            if (graphicVersion >= 123u)
            {
                m_autoSize = r.ReadBoolean();
                m_autoSizeMode = (AutoSizeMode)r.ReadByte();
                m_anchor = (AnchorStyles)r.ReadByte();
            }

            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            bool readGraphicStyle = r.ReadBoolean();
            // When the element has no fill style, the data is still read into a throw-away object
            // and disposed. This advances the reader past the style bytes so the following fields
            // line up.
            if (readGraphicStyle)
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element. In this case the fill style data will be null
                    aaFillStyleData fillStyleData = new aaFillStyleData(this);
                    fillStyleData.Load(r, graphicVersion);
                    fillStyleData.Dispose();
                    fillStyleData = null;
                }
            }

            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaLineStyleData lineStyleData = new aaLineStyleData(this);
                    lineStyleData.Load(r, graphicVersion);
                    lineStyleData.Dispose();
                    lineStyleData = null;
                }
            }

            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_textStyleData != null)
                {
                    m_textStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaTextStyleData textStyleData = new aaTextStyleData(this);
                    textStyleData.Load(r, graphicVersion);
                    textStyleData.Dispose();
                    textStyleData = null;
                }
            }

            // Animations are cleared even when the count is 0, so a reload never keeps animations
            // from an earlier state.
            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                // From version 82 the parent's compiled binaries are passed to the animation
                // loader. Older readers omit them.
                Animations.Load(r, graphicVersion, cnt, m_isCloning, GetParentCompiledBinaries());
            }

            //after animations have been loaded, restore enabled states of animation objects contained within aaGraphicStyleData objects:
            if (m_fillStyleData != null && m_animations != null)
            {
                // The fill flags are only set to true here, never reset. A value left from earlier
                // state stays true when the animation is absent or inactive.
                aaAnimation anim = m_animations[aaAnimationType.HorizontalPercentFill];
                if (anim != null)
                {
                    // we have a horiz fill animation
                    if (anim.IsActive)
                    {
                        // it's enabled - flag this for efficient access later
                        m_fillStyleData.m_hasHorizontalAnimationEnabled = true;
                    }
                }
                anim = m_animations[aaAnimationType.VerticalPercentFill];
                if (anim != null)
                {
                    // we have a vert fill animation
                    if (anim.IsActive)
                    {
                        // it's enabled - flag this for efficient access later
                        m_fillStyleData.m_hasVerticalAnimationEnabled = true;
                    }
                }
            }

            // Format string parsing is enabled only at runtime and only for aaText. It is left
            // unchanged in design mode.
            if (m_textStyleData != null && this is aaText)
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    bool foundValueDisplayAnimation = false;
                    if (m_animations != null)
                    {
                        //now optimize text format string parsing
                        aaAnimation tempAnim = m_animations[aaAnimationType.ValueDisplay];
                        // A value display animation takes precedence. User input is consulted only
                        // when there is no value display animation.
                        if (tempAnim == null)
                        {
                            tempAnim = m_animations[aaAnimationType.UserInput];
                        }
                        if (tempAnim != null && tempAnim.IsActive)
                        {
                            // Only analog and time data types enable format strings. Other types,
                            // or an inactive animation, set the flag to false.
                            if (tempAnim.AnimationDataType == aaAnimationDataType.Analog ||
                               tempAnim.AnimationDataType == aaAnimationDataType.Time)
                            {
                                foundValueDisplayAnimation = true;
                            }
                        }
                    }

                    m_textStyleData.m_bFormatString = foundValueDisplayAnimation;
                }
            }

            // The last common field. Its position must match the final write in
            // SaveCommonProperties.
            m_endPointsSwapped = r.ReadBoolean();
        }

        /// <summary>
        /// Layout for versions 82 to 113. It is the latest layout without dock, auto-size and
        /// anchor, and without the embedded-symbol name skip.
        /// </summary>
        private void LoadCommonProperties82(System.IO.BinaryReader r, uint graphicVersion)
        {
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            bool bIsBaseRectPtsInitialized = r.ReadBoolean();
            if (bIsBaseRectPtsInitialized)
            {
                m_baseRectPts = new aaPointF[4];
                for (int i = 0; i < 4; i++)
                {
                    m_baseRectPts[i].X = r.ReadSingle();
                    m_baseRectPts[i].Y = r.ReadSingle();
                }
            }
            else
            {
                m_baseRectPts = null;
            }

            m_baseRectLocal.X = r.ReadSingle();
            m_baseRectLocal.Y = r.ReadSingle();
            m_baseRectLocal.Width = r.ReadSingle();
            m_baseRectLocal.Height = r.ReadSingle();

            bool bIsBaseRectLocalPtsInitialized = r.ReadBoolean();
            if (bIsBaseRectLocalPtsInitialized)
            {
                m_baseRectLocalPts = new aaPointF[4];
                for (int i = 0; i < 4; i++)
                {
                    m_baseRectLocalPts[i].X = r.ReadSingle();
                    m_baseRectLocalPts[i].Y = r.ReadSingle();
                }
            }
            else
            {
                m_baseRectLocalPts = null;
            }

            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }
            if (m_rftOriginalElements != null)
            {
                m_rftLocal = new aaMatrix(m_rftOriginalElements);
                m_rft = new aaMatrix(m_rftOriginalElements);
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();
            m_square = r.ReadBoolean();
            m_transparency = r.ReadInt32();

            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            bool readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element. In this case the fill style data will be null
                    aaFillStyleData fillStyleData = new aaFillStyleData(this);
                    fillStyleData.Load(r, graphicVersion);
                    fillStyleData.Dispose();
                    fillStyleData = null;
                }
            }

            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaLineStyleData lineStyleData = new aaLineStyleData(this);
                    lineStyleData.Load(r, graphicVersion);
                    lineStyleData.Dispose();
                    lineStyleData = null;
                }
            }

            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_textStyleData != null)
                {
                    m_textStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaTextStyleData textStyleData = new aaTextStyleData(this);
                    textStyleData.Load(r, graphicVersion);
                    textStyleData.Dispose();
                    textStyleData = null;
                }
            }

            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning, GetParentCompiledBinaries());
            }

            //after animations have been loaded, restore enabled states of animation objects contained within aaGraphicStyleData objects:
            if (m_fillStyleData != null && m_animations != null)
            {
                aaAnimation anim = m_animations[aaAnimationType.HorizontalPercentFill];
                if (anim != null)
                {
                    // we have a horiz fill animation
                    if (anim.IsActive)
                    {
                        // it's enabled - flag this for efficient access later
                        m_fillStyleData.m_hasHorizontalAnimationEnabled = true;
                    }
                }
                anim = m_animations[aaAnimationType.VerticalPercentFill];
                if (anim != null)
                {
                    // we have a vert fill animation
                    if (anim.IsActive)
                    {
                        // it's enabled - flag this for efficient access later
                        m_fillStyleData.m_hasVerticalAnimationEnabled = true;
                    }
                }
            }

            if (m_textStyleData != null && this is aaText)
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    bool foundValueDisplayAnimation = false;
                    if (m_animations != null)
                    {
                        //now optimize text format string parsing
                        aaAnimation tempAnim = m_animations[aaAnimationType.ValueDisplay];
                        if (tempAnim == null)
                        {
                            tempAnim = m_animations[aaAnimationType.UserInput];
                        }
                        if (tempAnim != null && tempAnim.IsActive)
                        {
                            if (tempAnim.AnimationDataType == aaAnimationDataType.Analog ||
                               tempAnim.AnimationDataType == aaAnimationDataType.Time)
                            {
                                foundValueDisplayAnimation = true;
                            }
                        }
                    }

                    m_textStyleData.m_bFormatString = foundValueDisplayAnimation;
                }
            }

            m_endPointsSwapped = r.ReadBoolean();
        }

        /// <summary>
        /// Layout for versions 57 to 81. It has no corner points and no local rectangle in the
        /// stream, and animations are loaded without compiled binaries.
        /// </summary>
        protected void LoadCommonProperties57(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load the rectangle structs
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            // No local rectangle is stored at this version, so it starts equal to the base
            // rectangle.
            m_baseRectLocal = m_baseRect;

            //initialize the orientation matrix if it was saved off
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }
            if (m_rftOriginalElements != null)
            {
                m_rftLocal = new aaMatrix(m_rftOriginalElements);
                m_rft = new aaMatrix(m_rftOriginalElements);
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_square = r.ReadBoolean();
            m_transparency = r.ReadInt32();

            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            // Handle the fill style
            bool readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element. In this case the fill style data will be null
                    aaFillStyleData fillStyleData = new aaFillStyleData(this);
                    fillStyleData.Load(r, graphicVersion);
                    fillStyleData.Dispose();
                    fillStyleData = null;
                }
            }

            // Handle the line style
            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaLineStyleData lineStyleData = new aaLineStyleData(this);
                    lineStyleData.Load(r, graphicVersion);
                    lineStyleData.Dispose();
                    lineStyleData = null;
                }
            }

            // Handle the text style
            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_textStyleData != null)
                {
                    m_textStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaTextStyleData textStyleData = new aaTextStyleData(this);
                    textStyleData.Load(r, graphicVersion);
                    textStyleData.Dispose();
                    textStyleData = null;
                }
            }

            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }

            // Versions 57 and later end the common block with the swapped-endpoints flag. Version
            // 42 has no such field.
            m_endPointsSwapped = r.ReadBoolean();
        }

        /// <summary>
        /// Layout for versions 42 to 56. Only m_rft is rebuilt from the stored elements, and there
        /// is no trailing endpoints flag.
        /// </summary>
        protected void LoadCommonProperties42(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load the rectangle structs
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            m_baseRectLocal = m_baseRect;

            //initialize the orientation matrix if it was saved off
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }
            if (m_rftOriginalElements != null)
            {
                m_rft = new aaMatrix(m_rftOriginalElements);
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_square = r.ReadBoolean();
            m_transparency = r.ReadInt32();

            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            // Handle the fill style
            bool readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element. In this case the fill style data will be null
                    aaFillStyleData fillStyleData = new aaFillStyleData(this);
                    fillStyleData.Load(r, graphicVersion);
                    fillStyleData.Dispose();
                    fillStyleData = null;
                }
            }

            // Handle the line style
            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaLineStyleData lineStyleData = new aaLineStyleData(this);
                    lineStyleData.Load(r, graphicVersion);
                    lineStyleData.Dispose();
                    lineStyleData = null;
                }
            }

            // Handle the text style
            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_textStyleData != null)
                {
                    m_textStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaTextStyleData textStyleData = new aaTextStyleData(this);
                    textStyleData.Load(r, graphicVersion);
                    textStyleData.Dispose();
                    textStyleData = null;
                }
            }

            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }


        }

        /// <summary>
        /// Layout for versions 39 to 41. There is no transparency field and no local rectangle, and
        /// no matrix is built from the read elements.
        /// </summary>
        protected void LoadCommonProperties39(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load the rectangle structs
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            //initialize the orientation matrix if it was saved off
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_square = r.ReadBoolean();
            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            bool readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_fillStyleData != null)
                {
                    m_fillStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element. In this case the fill style data will be null
                    aaFillStyleData fillStyleData = new aaFillStyleData(this);
                    fillStyleData.Load(r, graphicVersion);
                    fillStyleData.Dispose();
                    fillStyleData = null;
                }
            }
            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_lineStyleData != null)
                {
                    m_lineStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaLineStyleData lineStyleData = new aaLineStyleData(this);
                    lineStyleData.Load(r, graphicVersion);
                    lineStyleData.Dispose();
                    lineStyleData = null;
                }
            }

            readGraphicStyle = r.ReadBoolean();
            if (readGraphicStyle)
            {
                if (m_textStyleData != null)
                {
                    m_textStyleData.Load(r, graphicVersion);
                }
                else
                {
                    // This is needed when we are loading the complete graphic
                    //element
                    aaTextStyleData textStyleData = new aaTextStyleData(this);
                    textStyleData.Load(r, graphicVersion);
                    textStyleData.Dispose();
                    textStyleData = null;
                }
            }

            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }

        }

        /// <summary>
        /// Load common extended properties.
        /// </summary>
        /// <param name="r">The BinaryReader from the stream.</param>
        /// <param name="graphicVersion">The graphic version to be loaded.</param>
        protected void LoadExtendedProperties(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load h-share attribute manager
            if (m_graphicAttributeManager != null)
            {
                // Any existing manager is disposed before the flag is read. An absent manager in
                // the stream therefore leaves the field null.
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            bool readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);

                // Need to set the Attribute manager main scope which will be
                //used to resolve attribute refereneces with no scoping.
                m_graphicAttributeManager.ScopeContainer = this;

                // Load the Attribute Manager Data
                m_graphicAttributeManager.Load(r, graphicVersion, GetParentCompiledBinaries());

                // Runs only when a manager was loaded, applying its attribute values to the
                // element's properties.
                UpdateGraphicAttributeProperties();
            }

            //load the run-time property bindings
            if (m_runtimePropertyManager != null)
            {
                // As with the attribute manager, an absent flag leaves no runtime property manager
                // behind.
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);

                // Load the Animation Manager Data
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

        }

        /// <summary>
        /// Serialization logic - reads in the data for this element from the binary reader
        /// </summary>
        /// <param name="r">The binary reader</param>
        /// <param name="graphicVersion">The version of the serialized aaGraphic</param>
        /// <returns>Nothing</returns>
        private void LoadVersion33(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load the rectangle structs
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            //initialize the orientation matrix if it was saved off
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_square = r.ReadBoolean();
            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            // Handle the animations
            if (m_animations != null)
            {
                m_animations.Clear();
            }
            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }

            //load h-share attribute manager
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            bool readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);

                // Need to set the Attribute manager main scope which will be
                //used to resolve attribute refereneces with no scoping.
                m_graphicAttributeManager.ScopeContainer = this;

                // Load the Attribute Manager Data
                m_graphicAttributeManager.Load(r, graphicVersion);
                UpdateGraphicAttributeProperties();
            }

            //load the run-time property bindings
            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);

                // Load the Animation Manager Data
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

        }

        /// <summary>
        /// Used to load graphics older version 26.
        /// The IndividualAnimationsVersion.
        /// </summary>
        /// <param name="r">Binary Reader</param>
        /// <param name="graphicVersion">Version of the serialized graphic.</param>
        private void LoadVersion26(System.IO.BinaryReader r, uint graphicVersion)
        {
            //load the rectangle structs
            m_baseRect.X = r.ReadSingle();
            m_baseRect.Y = r.ReadSingle();
            m_baseRect.Width = r.ReadSingle();
            m_baseRect.Height = r.ReadSingle();

            //initialize the orientation matrix if it was saved off
            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_square = r.ReadBoolean();
            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            // Handle the animations
            if (m_animations != null)
            {
                m_animations.Clear();
            }
            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }

            //load h-share attribute manager
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            bool readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);

                // Need to set the Attribute manager main scope which will be
                //used to resolve attribute refereneces with no scoping.
                m_graphicAttributeManager.ScopeContainer = this;

                // Load the Attribute Manager Data
                m_graphicAttributeManager.Load(r, graphicVersion);
                UpdateGraphicAttributeProperties();
            }

            //load the run-time property bindings
            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);

                // Load the Animation Manager Data
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

        }

        /// <summary>
        /// Serialization logic - reads in the data for this element from the binary reader
        /// </summary>
        /// <param name="r">The binary reader</param>
        /// <param name="graphicVersion">The version of the serialized aaGraphic</param>
        /// <returns>Nothing</returns>
        private void LoadLatestVersion18(System.IO.BinaryReader r, uint graphicVersion)
        {
            float x = r.ReadSingle();
            float y = r.ReadSingle();
            float width = r.ReadSingle();
            float height = r.ReadSingle();

            // The rectangle is assigned as a whole new struct rather than field by field. This
            // gives the same result for the stored values.
            m_baseRect = new aaRectangleStruct(x, y, width, height);

            bool initializeRF = r.ReadBoolean();
            if (initializeRF)
            {
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                {
                    m_rftOriginalElements[i] = r.ReadSingle();
                }
            }

            m_enabled = r.ReadBoolean();
            m_locked = r.ReadBoolean();
            m_name = r.ReadString();
            RecalculateHierarchicalName(false);
            m_tabStop = r.ReadBoolean();
            m_tabOrder = r.ReadInt32();
            m_visible = r.ReadBoolean();
            m_elementId = r.ReadUInt32();

            //load the element geometry
            m_originOffsetRatio.X = r.ReadSingle();
            m_originOffsetRatio.Y = r.ReadSingle();

            // Handle the animations
            if (m_animations != null)
            {
                m_animations.Clear();
            }

            int cnt = r.ReadInt32();
            if (cnt > 0)
            {
                Animations.Load(r, graphicVersion, cnt, m_isCloning);
            }


            //load h-share attribute manager
            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }
            bool readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_graphicAttributeManager = new aaGraphicAttributeManager(this);

                // Need to set the Attribute manager main scope which will be
                //used to resolve attribute refereneces with no scoping.
                m_graphicAttributeManager.ScopeContainer = this;

                // Load the Attribute Manager Data
                m_graphicAttributeManager.Load(r, graphicVersion);
                UpdateGraphicAttributeProperties();
            }

            //load the run-time property bindings
            readIt = r.ReadBoolean();
            if (readIt)
            {
                // Create the Graphic Attribute Manager and link it to this
                //aaGraphicElement
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);

                // Load the Animation Manager Data
                m_runtimePropertyManager.Load(r, graphicVersion);
            }
        }
        #endregion
    }
}
