/*
 * Holds the status-driven display overrides for a graphic's line, fill, text and outline, plus a
 * separate status primitive made of an image, a fill and a line. Most values come with a Boolean
 * flag that says whether the value applies. The StatusInfo constructor fills the holder by reading
 * the line, fill and text styles, the status primitive and the outline, storing Clone results for
 * colors, fonts and the image. Clone copies flags and values into a new holder, taking a value
 * only when its flag is set. Dispose releases the stored colors, font and image and suppresses the
 * finalizer, so the finalizer's dispose-error log runs only for holders that were never disposed.
 */
using System;
using System.Drawing;
using ElleLix.Diagnostics;


namespace ElleLix.Visualization.GraphicLibrary
{
    #region aaStatusInfoHolder

    /// <summary>
    /// This class represents a holder for managing Status setting
    /// </summary>
    public class aaStatusInfoHolder : IDisposable
    {
        #region Private Declarations...

        #region Line Properties
        // Line Properties settings
        internal aaBlinkSpeed LineBlinkSpeed = aaBlinkSpeed.Medium;
        /// <summary>
        /// Applies only when LineColorEnabled is true; the StatusInfo constructor sets both
        /// together, and only when the line style overrides color and supplies a non-null one.
        /// </summary>
        public aaFillStyle LineColor;
        public aaFillStyle LineBlinkColor;
        public aaLinePattern LinePattern;
        /// <summary>
        /// Weight and pattern are value fields, so when their flags are false they keep the type
        /// default rather than null.
        /// </summary>
        public UInt32 LineWeight;
        public Boolean LineBlinkEnabled;
        public Boolean LineColorEnabled;
        public Boolean LinePatternEnabled;
        public Boolean LineWeightEnabled;
        #endregion

        #region Fill Properties
        // Fill Properties settings
        internal aaBlinkSpeed FillBlinkSpeed = aaBlinkSpeed.Medium;
        /// <summary>
        /// Paired with FillColorEnabled in the same way as LineColor; Dispose releases it and sets
        /// it to null.
        /// </summary>
        public aaFillStyle FillColor;
        public aaFillStyle FillBlinkColor;
        public Boolean FillBlinkEnabled;
        public Boolean FillColorEnabled;
        #endregion

        #region Text Properties
        // Text Properties settings
        internal aaBlinkSpeed TextBlinkSpeed = aaBlinkSpeed.Medium;
        public aaFillStyle TextColor;
        public aaFillStyle TextBlinkColor;
        public Boolean TextBlinkEnabled;
        /// <summary>
        /// Stored as a Clone of the source font when TextFontEnabled is set, and disposed in
        /// Dispose alongside the text colors.
        /// </summary>
        public aaFont TextFont;
        public Boolean TextColorEnabled;
        public Boolean TextFontEnabled;
        #endregion

        #region Outline Properties
        // Outline Properties settings
        internal aaBlinkSpeed OutlineBlinkSpeed = aaBlinkSpeed.Medium;
        public aaFillStyle OutlineLineColor;
        public aaFillStyle OutlineBlinkColor;
        public aaLinePattern OutlineLinePattern;
        public UInt32 OutlineLineWeight;
        /// <summary>
        /// Unlike the line, fill and text flags, this flag is copied straight from
        /// OutlineInfo.Enabled, so it can be true even when OutlineLineColor stayed null.
        /// </summary>
        public Boolean OutlineEnabled;
        public Boolean OutlineBlinkEnabled;
        #endregion

        #region Status Properties
        // Status Properties settings
        public Boolean StatusImageEnabled;
        public Boolean StatusFillEnabled;
        public Boolean StatusLineEnabled;
        public aaFillStyle StatusFillColor;
        public aaFillStyle StatusLineColor;
        public aaLinePattern StatusLinePattern;
        public UInt32 StatusLineWeight;
        /// <summary>
        /// Defaults to null; when set it holds a Clone of the source image, which Dispose releases.
        /// </summary>
        public Image StatusImage = null;
        /// <summary>
        /// These defaults, Centers and Black, remain when the source status primitive carries no
        /// image.
        /// </summary>
        public aaAlignment StatusImageAlignment = aaAlignment.Centers;
        public aaImageStyle StatusImageStyle;
        public Color StatusImageTransparentColor = Color.Black;
        #endregion


        /// <summary>
        /// The StatusInfo constructor never assigns these four flags; only Clone carries them
        /// across, copying them unconditionally.
        /// </summary>
        public Boolean IsBlinkEnabled;
        public Boolean IsBlinkSpeedFast;
        public Boolean IsBlinkSpeedMedium;
        public Boolean IsBlinkSpeedSlow;

        #endregion


        #region Public Methods...

        /// <summary>
        /// Default constructor
        /// </summary>
        public aaStatusInfoHolder()
        {
        }

        /// <summary>
        /// Public Clone method
        /// </summary>
        /// <returns>Returns a aaStatusInfoHolder with the same settings </returns>
        public aaStatusInfoHolder Clone()
        {
            // Starts as null so a failure inside the constructor call makes Clone return null; a
            // failure after that returns the partly filled copy instead.
            aaStatusInfoHolder retStatus = null;
            try
            {
                retStatus = new aaStatusInfoHolder();

                if (retStatus != null)
                {
                    // Copied unconditionally, before any of the per-group flags.
                    retStatus.IsBlinkEnabled = this.IsBlinkEnabled;
                    retStatus.IsBlinkSpeedFast = this.IsBlinkSpeedFast;
                    retStatus.IsBlinkSpeedMedium = this.IsBlinkSpeedMedium;
                    retStatus.IsBlinkSpeedSlow = this.IsBlinkSpeedSlow;

                    // Each blink flag is copied first; the color and speed follow only when it is
                    // true, so a disabled fill blink leaves the copy at Medium speed with a null
                    // blink color.
                    retStatus.FillBlinkEnabled = this.FillBlinkEnabled;
                    if (this.FillBlinkEnabled)
                    {
                        if (this.FillBlinkColor != null)
                            retStatus.FillBlinkColor = this.FillBlinkColor.Clone();
                        retStatus.FillBlinkSpeed = this.FillBlinkSpeed;
                    }

                    // A color is cloned only when its flag is set and the source color exists;
                    // with FillColorEnabled true and FillColor null the copy has the flag on and a
                    // null color.
                    retStatus.FillColorEnabled = this.FillColorEnabled;
                    if (this.FillColorEnabled && this.FillColor != null)
                        retStatus.FillColor = this.FillColor.Clone();

                    retStatus.LineBlinkEnabled = this.LineBlinkEnabled;
                    if (this.LineBlinkEnabled)
                    {
                        if (this.LineBlinkColor != null)
                            retStatus.LineBlinkColor = this.LineBlinkColor.Clone();
                        retStatus.LineBlinkSpeed = this.LineBlinkSpeed;
                    }

                    retStatus.LineColorEnabled = this.LineColorEnabled;
                    if (this.LineColorEnabled && this.LineColor != null)
                        retStatus.LineColor = this.LineColor.Clone();

                    // Pattern and weight are copied only when enabled, otherwise the copy keeps
                    // the type default.
                    retStatus.LinePatternEnabled = this.LinePatternEnabled;
                    if (this.LinePatternEnabled)
                        retStatus.LinePattern = this.LinePattern;

                    retStatus.LineWeightEnabled = this.LineWeightEnabled;
                    if (this.LineWeightEnabled)
                        retStatus.LineWeight = this.LineWeight;

                    retStatus.OutlineBlinkEnabled = this.OutlineBlinkEnabled;
                    if (this.OutlineBlinkEnabled)
                    {
                        if (this.OutlineBlinkColor != null)
                            retStatus.OutlineBlinkColor = this.OutlineBlinkColor.Clone();
                        retStatus.OutlineBlinkSpeed = this.OutlineBlinkSpeed;
                    }

                    // Pattern and weight travel with the outline color, and all three are skipped
                    // when OutlineEnabled is false.
                    retStatus.OutlineEnabled = this.OutlineEnabled;
                    if (this.OutlineEnabled)
                    {
                        if (this.OutlineLineColor != null)
                            retStatus.OutlineLineColor = this.OutlineLineColor.Clone();
                        retStatus.OutlineLinePattern = this.OutlineLinePattern;
                        retStatus.OutlineLineWeight = this.OutlineLineWeight;
                    }

                    retStatus.StatusFillEnabled = this.StatusFillEnabled;
                    if (this.StatusFillEnabled && this.StatusFillColor != null)
                        retStatus.StatusFillColor = this.StatusFillColor.Clone();

                    // Alignment, style and transparent color are copied whenever the image flag is
                    // set, even if StatusImage is null.
                    retStatus.StatusImageEnabled = this.StatusImageEnabled;
                    if (this.StatusImageEnabled)
                    {
                        // Image.Clone returns object, and the as cast makes a non-Image result a
                        // null StatusImage rather than an exception.
                        if (this.StatusImage != null)
                            retStatus.StatusImage = this.StatusImage.Clone() as Image;
                        retStatus.StatusImageAlignment = this.StatusImageAlignment;
                        retStatus.StatusImageStyle = this.StatusImageStyle;
                        retStatus.StatusImageTransparentColor = this.StatusImageTransparentColor;
                    }

                    // Follows the same pattern as the outline group, with line color, pattern and
                    // weight gated together by one flag.
                    retStatus.StatusLineEnabled = this.StatusLineEnabled;
                    if (this.StatusLineEnabled)
                    {
                        if (this.StatusLineColor != null)
                            retStatus.StatusLineColor = this.StatusLineColor.Clone();
                        retStatus.StatusLinePattern = this.StatusLinePattern;
                        retStatus.StatusLineWeight = this.StatusLineWeight;
                    }

                    retStatus.TextBlinkEnabled = this.TextBlinkEnabled;
                    if (this.TextBlinkEnabled)
                    {
                        if (this.TextBlinkColor != null)
                            retStatus.TextBlinkColor = this.TextBlinkColor.Clone();
                        retStatus.TextBlinkSpeed = this.TextBlinkSpeed;
                    }

                    retStatus.TextColorEnabled = this.TextColorEnabled;
                    if (this.TextColorEnabled && this.TextColor != null)
                        retStatus.TextColor = this.TextColor.Clone();

                    // The font is cloned only when enabled and present, matching how the
                    // constructor set it.
                    retStatus.TextFontEnabled = this.TextFontEnabled;
                    if (this.TextFontEnabled && this.TextFont != null)
                        retStatus.TextFont = this.TextFont.Clone();

                }
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged, not its message or stack trace.
                Logger.LogError(GetType().FullName + "(" + ex.GetType().Name + "): Failed to clone aaStatusInfoHolder");
            }

            // A null return means the new holder could not be constructed; callers must check for
            // it.
            return retStatus;
        }

        /// <summary>
        /// Contructor for translating the statusinfo into the UI version of status info
        /// </summary>
        public aaStatusInfoHolder(StatusInfo p_statusInfo)
        {
            // A null StatusInfo leaves every field at its default, giving the same empty holder as
            // the default constructor.
            if (p_statusInfo != null)
            {
                GraphicPrimitiveInfo statusGraphicPrimitiveInfo = p_statusInfo.GraphicPrimitiveInfo;
                if (statusGraphicPrimitiveInfo != null)
                {
                    FillStyleInfo fillStyleInfo = statusGraphicPrimitiveInfo.FillStyle;
                    if (fillStyleInfo != null)
                    {
                        // The color is enabled only when the style overrides color and also
                        // supplies one; an override with a null color leaves FillColorEnabled
                        // false.
                        if (fillStyleInfo.OverrideColor && fillStyleInfo.Color != null)
                        {
                            this.FillColor = fillStyleInfo.Color.Clone();
                            this.FillColorEnabled = true;
                        }

                        BlinkInfo fillBlinkInfo = fillStyleInfo.BlinkInfo;
                        // Blink settings are taken only when a blink color exists, so a blink
                        // marked Enabled but without a color stays disabled at Medium speed.
                        if (fillBlinkInfo != null && fillBlinkInfo.Color != null)
                        {
                            this.FillBlinkSpeed = fillBlinkInfo.Speed;
                            this.FillBlinkEnabled = fillBlinkInfo.Enabled;
                            this.FillBlinkColor = fillBlinkInfo.Color.Clone();
                        }
                    }
                    LineStyleInfo lineStyleInfo = statusGraphicPrimitiveInfo.LineStyle;
                    if (lineStyleInfo != null)
                    {
                        if (lineStyleInfo.OverrideColor && lineStyleInfo.Color != null)
                        {
                            this.LineColor = lineStyleInfo.Color.Clone();
                            this.LineColorEnabled = true;
                        }
                        // Pattern and weight need no null check, so the override flag alone
                        // decides whether they apply.
                        if (lineStyleInfo.OverridePattern)
                        {
                            this.LinePattern = lineStyleInfo.Pattern;
                            this.LinePatternEnabled = true;
                        }
                        if (lineStyleInfo.OverrideWeight)
                        {
                            this.LineWeight = lineStyleInfo.Weight;
                            this.LineWeightEnabled = true;
                        }

                        BlinkInfo lineBlinkInfo = lineStyleInfo.BlinkInfo;
                        if (lineBlinkInfo != null && lineBlinkInfo.Color != null)
                        {
                            this.LineBlinkSpeed = lineBlinkInfo.Speed;
                            this.LineBlinkEnabled = lineBlinkInfo.Enabled;
                            this.LineBlinkColor = lineBlinkInfo.Color.Clone();
                        }
                    }

                    // Text handling mirrors fill and line: color and font each need their override
                    // flag plus a non-null value, and blink needs a non-null blink color.
                    TextStyleInfo textStyleInfo = statusGraphicPrimitiveInfo.TextStyle;
                    if (textStyleInfo != null)
                    {
                        if (textStyleInfo.OverrideColor && textStyleInfo.Color != null)
                        {
                            this.TextColor = textStyleInfo.Color.Clone();
                            this.TextColorEnabled = true;
                        }
                        if (textStyleInfo.OverrideFont && textStyleInfo.Font != null)
                        {
                            this.TextFont = textStyleInfo.Font.Clone();
                            this.TextFontEnabled = true;
                        }

                        BlinkInfo textBlinkInfo = textStyleInfo.BlinkInfo;
                        if (textBlinkInfo != null && textBlinkInfo.Color != null)
                        {
                            this.TextBlinkSpeed = textBlinkInfo.Speed;
                            this.TextBlinkEnabled = textBlinkInfo.Enabled;
                            this.TextBlinkColor = textBlinkInfo.Color.Clone();
                        }
                    }
                }

                // The status primitive is read even when GraphicPrimitiveInfo is null, since it
                // hangs directly off the StatusInfo.
                StatusPrimitiveInfo statusPrimitiveInfo = p_statusInfo.StatusPrimitiveInfo;
                if (statusPrimitiveInfo != null)
                {
                    this.StatusImageEnabled = statusPrimitiveInfo.ImageEnabled;
                    this.StatusFillEnabled = statusPrimitiveInfo.FillEnabled;
                    this.StatusLineEnabled = statusPrimitiveInfo.LineEnabled;

                    // Status colors are cloned whenever present, regardless of the FillEnabled and
                    // LineEnabled flags set just above.
                    if (statusPrimitiveInfo.FillColor != null)
                        this.StatusFillColor = statusPrimitiveInfo.FillColor.Clone();
                    if (statusPrimitiveInfo.LineColor != null)
                        this.StatusLineColor = statusPrimitiveInfo.LineColor.Clone();
                    // Pattern and weight are copied unconditionally, so they hold the source
                    // values even when StatusLineEnabled is false.
                    this.StatusLinePattern = statusPrimitiveInfo.LinePattern;
                    this.StatusLineWeight = statusPrimitiveInfo.LineWeight;

                    // Alignment, style and transparent color are taken only together with an
                    // image; without one the field defaults remain.
                    if (statusPrimitiveInfo.Image != null)
                    {
                        this.StatusImage = statusPrimitiveInfo.Image.Clone() as Image;
                        this.StatusImageAlignment = statusPrimitiveInfo.ImageAlignment;
                        this.StatusImageStyle = statusPrimitiveInfo.ImageStyle;
                        this.StatusImageTransparentColor = statusPrimitiveInfo.TransparentColor;
                    }
                }
                OutlineInfo outlineInfo = p_statusInfo.OutlineInfo;
                if (outlineInfo != null)
                {
                    // The outline enabled flag, pattern and weight are copied as given, while the
                    // color is cloned only when present.
                    this.OutlineEnabled = outlineInfo.Enabled;
                    if (outlineInfo.LineColor != null)
                        this.OutlineLineColor = outlineInfo.LineColor.Clone();
                    this.OutlineLinePattern = outlineInfo.LinePattern;
                    this.OutlineLineWeight = outlineInfo.LineWeight;
                    BlinkInfo outlineBlinkInfo = outlineInfo.BlinkInfo;
                    // As with the other blink groups, a missing blink color skips the enabled
                    // flag, speed and color together.
                    if (outlineBlinkInfo != null && outlineBlinkInfo.Color != null)
                    {
                        this.OutlineBlinkEnabled = outlineBlinkInfo.Enabled;
                        this.OutlineBlinkSpeed = outlineBlinkInfo.Speed;
                        this.OutlineBlinkColor = outlineBlinkInfo.Color.Clone();
                    }
                }
            }

        }

        #endregion


        #region Dispose methods
        /// <summary>
        /// destructor
        /// </summary>
        ~aaStatusInfoHolder()
        {
            // This runs only if Dispose was never called, because Dispose suppresses finalization;
            // it logs the type that was not disposed.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// calls the deallocation routine
        /// </summary>
        public void Dispose()
        {
            // dispose unmanaged resources
            if (this.StatusImage != null)
            {
                // Each released member is set to null afterwards, so a second Dispose call skips
                // it rather than disposing it again.
                this.StatusImage.Dispose();
                this.StatusImage = null;

            }

            if (this.StatusFillColor != null)
            {
                this.StatusFillColor.Dispose();
                this.StatusFillColor = null;
            }
            if (this.StatusLineColor != null)
            {
                this.StatusLineColor.Dispose();
                this.StatusLineColor = null;

            }
            if (this.LineColor != null)
            {
                this.LineColor.Dispose();
                this.LineColor = null;

            }
            if (this.LineBlinkColor != null)
            {
                this.LineBlinkColor.Dispose();
                this.LineBlinkColor = null;
            }
            if (this.FillColor != null)
            {
                this.FillColor.Dispose();
                this.FillColor = null;

            }
            if (this.FillBlinkColor != null)
            {
                this.FillBlinkColor.Dispose();
                this.FillBlinkColor = null;
            }

            if (this.TextColor != null)
            {
                this.TextColor.Dispose();
                this.TextColor = null;
            }
            // The font is disposed with the colors because the constructor and Clone store clones
            // of it in this holder.
            if (this.TextFont != null)
            {
                this.TextFont.Dispose();
                this.TextFont = null;

            }
            if (this.TextBlinkColor != null)
            {
                this.TextBlinkColor.Dispose();
                this.TextBlinkColor = null;
            }
            if (this.OutlineBlinkColor != null)
            {
                this.OutlineBlinkColor.Dispose();
                this.OutlineBlinkColor = null;

            }
            if (this.OutlineLineColor != null)
            {
                this.OutlineLineColor.Dispose();
                // The outline line color is the last member released before finalization is
                // suppressed.
                this.OutlineLineColor = null;

            }
            //Suppress finalization since we have already explicitly cleaned up 
            //the garbage collector
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
}
