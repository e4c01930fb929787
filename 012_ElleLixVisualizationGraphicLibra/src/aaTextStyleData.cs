/*
 * Holds the text state of one graphic element: raw and formatted text, fill style and brushes,
 * fonts, layout flags and the GDI+ StringFormat used for drawing. The text setters, including the
 * typed numeric, date-time and time-span ones, recompute m_formattedText from the value and the
 * format. In design mode they report old and new values to the container; at runtime they notify
 * the element's runtime property manager. They then ask the element to recalculate its text
 * bounds. Layout setters funnel into UpdateStringFormat, while TextBrush and GetTextDrawingFont
 * resolve lazily what drawing uses. The instance owns its styles, brushes, fonts and StringFormat,
 * and the binary Save and Load pair must keep the same field order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Globalization;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Each instance is bound to the aaGraphicElement given to the constructor. Most members
    /// dereference m_graphicElement and its m_container, so the element is expected to stay set for
    /// the object's whole life.
    /// </summary>
    public class aaTextStyleData : IDisposable
    {
        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization. It
        /// frees nothing and only logs the type as a missed disposal.
        /// </summary>
        ~aaTextStyleData()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Base day for time-of-day strings. ConvertToDateTime adds a parsed TimeSpan to it, so
        /// "08:15:00" becomes this base day at 08:15.
        /// </summary>
        private static readonly DateTime MIN_DATETIME = new DateTime(1899, 12, 30);
        /// <summary>
        /// Locale identifier that UpdateCultureInfo passes to CultureInfo. Numbers are parsed and
        /// formatted with that fixed culture, while date-times use aaData.UserDefaultCultureInfo.
        /// </summary>
        private static readonly int DEFAULT_FORMATTING_LOCALE = 1033;
        /// <summary>
        /// Name of the child XML element under which the text fill style is saved and looked up.
        /// </summary>
        private const string m_xmlAttribute_TextStyle = "TextStyle";

        protected aaGraphicElement m_graphicElement;

        /// <summary>
        /// Fill of the text, owned here. It is disposed when replaced through TextStyle and on
        /// Dispose, and TextBrush builds m_textBrush from it.
        /// </summary>
        internal aaFillStyle m_textStyle = null;
        /// <summary>
        /// Cached brush that TextBrush builds from m_textStyle. It is dropped when the style is
        /// replaced. Otherwise it is rebuilt or updated in place, depending on ColorChanged and
        /// m_textBrushNeedsUpdate.
        /// </summary>
        protected Brush m_textBrush = null;
        /// <summary>
        /// Brush for the blink style. It is built when BlinkTextStyle is set, or lazily by
        /// BlinkTextBrush.
        /// </summary>
        protected Brush m_BlinkTextBrush = null;
        /// <summary>
        /// Element-owned font. The Font getter uses it only while m_useParentFont is false;
        /// GetTextDrawingFont uses it after both status fonts.
        /// </summary>
        internal aaFont m_font;
        /// <summary>
        /// Font installed by UpdateFont as a clone. While present it takes precedence over m_font
        /// in GetTextDrawingFont.
        /// </summary>
        internal aaFont m_statusFont = null;
        /// <summary>
        /// Scaled status font stored by SetFont. It takes precedence over m_statusFont in
        /// GetTextDrawingFont.
        /// </summary>
        internal aaFont m_scaledStatusFont = null;
        /// <summary>
        /// Created on first need by UpdateCultureInfo and then reused for parsing and formatting
        /// numbers.
        /// </summary>
        protected CultureInfo m_cultureInfo = null;

        /// <summary>
        /// True means the Font getter returns the owning or containing container's font instead of
        /// m_font.
        /// </summary>
        protected bool m_useParentFont = true;
        internal StringAlignment m_horizontalAlignment;
        internal StringAlignment m_verticalAlignment;
        protected bool m_wordWrap = true;
        /// <summary>
        /// Raw text as assigned. The setters derive m_formattedText from it and m_textFormat.
        /// </summary>
        internal string m_text;
        protected ushort m_orientation = 0;
        internal bool m_autoScale = false;
        internal bool m_expandable = false;
        internal aaReadingOrder m_readingOrder = aaReadingOrder.LeftToRight;
        /// <summary>
        /// Text after m_textFormat is applied. It equals m_text when no format applies or
        /// formatting fails.
        /// </summary>
        internal string m_formattedText;
        /// <summary>
        /// Name text that UpdateFomattedText reads from the symbol container while a value-display
        /// name animation is active.
        /// </summary>
        internal string m_symbolNameText;
        /// <summary>
        /// True exactly when m_textFormat is non-empty. Every place here that assigns m_textFormat
        /// recomputes it.
        /// </summary>
        internal bool m_bFormatString = false;
        internal string m_textFormat = string.Empty;
        /// <summary>
        /// Each instance gets its own clone of GenericTypographic, so the flag changes in
        /// UpdateStringFormat never touch the shared static format.
        /// </summary>
        internal StringFormat m_stringFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
        /// <summary>
        /// Chooses in UpdateStringFormat between ellipsis trimming on the reused format and a fresh
        /// untrimmed format.
        /// </summary>
        private bool m_bFitToBorder = false;
        /// <summary>
        /// Nesting counter behind SuspendElementBoundaryChanges; base bounds are recomputed only
        /// when it is zero.
        /// </summary>
        internal int m_suspendElementBoundaryChanges = 0;
        /// <summary>
        /// Set to true only while UpdateFont recalculates text bounds.
        /// </summary>
        protected bool m_suspendInvalidate = false;
        internal bool m_TextBlinkEnable = false;
        internal bool m_TextBlinkStarted = false;
        /// <summary>
        /// Style used while the text blinks. It is owned here and replaced through BlinkTextStyle.
        /// </summary>
        private aaFillStyle m_BlinkTextStyle = null;
        private bool m_bSupportsTextColor = true;
        /// <summary>
        /// When true, TextStyle and both loaders pass incoming fills through
        /// aaFillStyle.ConvertToSolidFill.
        /// </summary>
        private bool m_bSolidFillOnly = false;
        /// <summary>
        /// Set by ResetBrush and cleared on every TextBrush read. While set, the next read
        /// refreshes a gradient or texture brush.
        /// </summary>
        protected bool m_textBrushNeedsUpdate = true;
        /// <summary>
        /// Cached from the element's RuntimePropertyMgr on first runtime use and cleared by
        /// Dispose.
        /// </summary>
        private aaRuntimePropertyManager m_runtimePropertyManager;
        /// <summary>
        /// When false, the Text setter stores the text without applying m_textFormat. Icon-group
        /// forwarding copies it to the child element for a single assignment.
        /// </summary>
        internal bool m_requiresFormatting = true;
        /// <summary>
        /// Set by UpdateFomattedText. While true, the Text setter outside runtime and the
        /// TextFormat setter at runtime skip bounds recalculation.
        /// </summary>
        protected internal bool m_isValueDisplayNameAnimationActive = false;
        internal aaValueAnimationNameType m_valueAnimationNameType = aaValueAnimationNameType.None;
        internal bool m_isCallingFromUndoRedo = false;
        internal bool m_FontOverridden = false;
        /// <summary>
        /// Reset to UNKNOWN by every member here that changes the text or format, or loads them.
        /// </summary>
        internal aaFontStringType m_StringType = aaFontStringType.UNKNOWN;

        /// <summary>
        /// Binds to the element and starts with a default fill. No own font is set, so while
        /// m_useParentFont is true the Font getter falls back to the container's font.
        /// </summary>
        internal aaTextStyleData(aaGraphicElement ge)
        {
            m_graphicElement = ge;
            m_textStyle = new aaFillStyle();
            // A new text draws with the same format a loaded one gets (Load ends in FitToBorder).
            UpdateStringFormat();
        }

        /// <summary>
        /// Releases every owned style, brush, font and StringFormat and nulls the fields, so a
        /// second call finds nothing to release. Only m_font and the status fonts are disposed;
        /// fonts the Font getter returns from a container are not.
        /// </summary>
        public void Dispose()
        {
            this.m_runtimePropertyManager = null;
            if (m_textStyle != null)
            {
                m_textStyle.Dispose();
                m_textStyle = null;
            }
            if (m_textBrush != null)
            {
                m_textBrush.Dispose();
                m_textBrush = null;
            }
            if (m_BlinkTextStyle != null)
            {
                m_BlinkTextStyle.Dispose();
                m_BlinkTextStyle = null;
            }
            if (m_BlinkTextBrush != null)
            {
                m_BlinkTextBrush.Dispose();
                m_BlinkTextBrush = null;
            }
            if (m_font != null)
            {
                m_font.Dispose();
                m_font = null;
            }
            // Both status fonts go through the same routine UpdateFont's callers use, so the field
            // pair is always cleared together.
            this.DisposeStatusFont();
            if (m_stringFormat != null)
            {
                m_stringFormat.Dispose();
                m_stringFormat = null;
            }
            m_cultureInfo = null;

            // Prevents the finalizer from later logging this instance as undisposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the fixed formatting culture. Callers invoke it only when m_cultureInfo is null,
        /// so the culture is built once per instance.
        /// </summary>
        private void UpdateCultureInfo()
        {
            m_cultureInfo = null;
            m_cultureInfo = new CultureInfo(DEFAULT_FORMATTING_LOCALE);
        }

        #region Properties

        [Browsable(false)]
        internal bool BlinkTextStarted
        {
            get
            {
                return m_TextBlinkStarted;
            }
            set
            {
                m_TextBlinkStarted = value;
            }
        }

        [Browsable(false)]
        internal aaFillStyle BlinkTextStyle
        {
            get
            {
                return m_BlinkTextStyle;
            }
            // Takes ownership of the new style. The previous style and brush are disposed, and a
            // brush for the new style is built at once, so BlinkTextBrush needs its lazy path only
            // when no set has happened.
            set
            {
                if (m_BlinkTextStyle != null)
                {
                    m_BlinkTextStyle.Dispose();
                }

                m_BlinkTextStyle = value;

                if (m_BlinkTextBrush != null)
                {
                    m_BlinkTextBrush.Dispose();
                }

                m_BlinkTextBrush = this.m_graphicElement.CreateTextBrush(m_BlinkTextStyle);
            }
        }

        [Browsable(false)]
        internal bool TextBlinkEnable
        {
            get
            {
                return m_TextBlinkEnable;
            }
            set
            {
                m_TextBlinkEnable = value;
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Text.TextDescription")]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue("")]
        public virtual string Text
        {
            get
            {
                return m_text;
            }

            // Stores the text and recomputes m_formattedText. At runtime on an aaGroup nothing is
            // stored here: the value goes to the group's text element when the group is an icon
            // with a value display animation, and is otherwise dropped. Every exception is caught
            // and logged, so callers never see a failure.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                // Copies this instance's m_requiresFormatting to the child for
                                // this one assignment, then resets the child to true. A caller
                                // that cleared the flag on the group therefore suppresses
                                // formatting only once.
                                txtElem.m_textStyleData.m_requiresFormatting = this.m_requiresFormatting;
                                txtElem.m_textStyleData.Text = value;
                                txtElem.m_textStyleData.m_requiresFormatting = true;
                            }
                        }
                        return;
                    }

                    // Without an element or container the text is not stored at all.
                    if (m_graphicElement == null || m_graphicElement.m_container == null)
                    {
                        return;
                    }

                    if (m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                    {
                        // In design mode an aaText refuses an empty string. The element keeps its
                        // previous text and no change is reported.
                        if (m_graphicElement is aaText && value == string.Empty)
                        {
                            return;
                        }
                        // Reports the new and the old text to the container before the field
                        // changes.
                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.Text, value, m_text);
                    }

                    // Null becomes an empty string, so the later Length checks and Save never see
                    // null text.
                    if (value != null)
                    {
                        m_text = value;
                    }
                    else
                    {
                        m_text = string.Empty;
                    }

                    m_StringType = aaFontStringType.UNKNOWN;

                    // Tries a number first, then a date-time. "12.5" parses with m_cultureInfo and
                    // goes to FormatNumber. "12:30:00" fails as a number, becomes MIN_DATETIME
                    // plus 12.5 hours in ConvertToDateTime and goes to FormatDateTime. "abc" fails
                    // every parse, and the outer catch keeps the raw text.
                    if (this.m_bFormatString && this.m_requiresFormatting)
                    {
                        try
                        {
                            if (this.m_cultureInfo == null)
                            {
                                this.UpdateCultureInfo();
                            }

                            try
                            {
                                double dbl = double.Parse(this.m_text, this.m_cultureInfo);
                                this.m_formattedText = aaNumericFormatting.FormatNumber(dbl, this.m_textFormat, this.m_cultureInfo);
                            }
                            catch
                            {
                                DateTime dt = this.ConvertToDateTime(this.m_text);
                                this.m_formattedText = aaNumericFormatting.FormatDateTime(dt, this.m_textFormat, aaData.UserDefaultCultureInfo);
                            }
                        }
                        catch
                        {
                            // On any failure the raw text is shown. The trace is written only at
                            // runtime once the root container is Ready, so failures during loading
                            // stay silent.
                            this.m_formattedText = this.m_text;
                            if (this.m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime && this.m_graphicElement.RootContainer != null &&
                                this.m_graphicElement.RootContainer.m_containerState == aaContainerState.Ready)
                            {
                                // Message formatting fault for property Text
                                if (m_graphicElement.m_switchingLocales)
                                {
                                    Logger.LogTrace(string.Format("Formatting of '{0}' failed during language switching for the following reason: Unable to format value '{1}' using text format '{2}'", "Text property", this.m_text, this.m_textFormat));
                                }
                                else
                                {
                                    Logger.LogTrace(string.Format("Error: '{0}' failed for the following reason: Unable to format value '{1}' using text format '{2}'", "Text property", this.m_text, this.m_textFormat));
                                }
                            }
                        }
                    }
                    else
                    {
                        this.m_formattedText = this.m_text;
                    }

                    // At runtime the manager is fetched once and cached. Both Text and
                    // FormattedText are announced, but only when the manager has a property map.
                    if (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_runtimePropertyManager == null)
                        {
                            m_runtimePropertyManager = m_graphicElement.RuntimePropertyMgr;
                        }

                        if (m_runtimePropertyManager != null && m_runtimePropertyManager.m_mapPropertyNameToData != null)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("Text");
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("FormattedText");
                        }
                        // A false result from RecalculateTextBounds is followed by an explicit
                        // Invalidate. The rendering-optimization bitmap is cleared afterwards in
                        // either case.
                        if (!m_graphicElement.RecalculateTextBounds(false))
                        {
                            m_graphicElement.Invalidate();
                        }
                        m_graphicElement.ClearRenderingOptimizationBitmap();
                    }
                    else
                    {
                        // Outside runtime, bounds are recalculated only while no value-display
                        // name animation is active.
                        if (!m_isValueDisplayNameAnimationActive)
                        {
                            //To avoid recalculation of aaText from the updated size of 
                            //its parent container aaGroup caused by 
                            //the recalculation of the text bounds by apposing the text to
                            //a rectangle that exactly bounded the box.
                            m_graphicElement.m_container.SuspendPropertyChangeEvents();
                            if (!m_graphicElement.RecalculateTextBounds(false))
                            {
                                m_graphicElement.Invalidate();
                            }
                            m_graphicElement.m_container.ResumePropertyChangeEvents();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one inside element or container calls, is logged and
                    // swallowed. By then m_text may already hold the new value.
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Text.TextFormatDescription")]
        [aaRuntimePropertyAttribute(true)]
        public virtual string TextFormat
        {
            get
            {
                return m_textFormat;
            }

            // Stores the format, recomputes m_formattedText from the current m_text and reports
            // the change. Unlike Text, it ignores m_requiresFormatting and has no icon-group
            // forwarding. A null or empty format turns formatting off, leaving m_formattedText
            // equal to m_text.
            set
            {
                try
                {
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.TextFormat, value, m_textFormat);
                    }

                    if (value != null)
                    {
                        // An empty string sets m_bFormatString to false; any format of one or more
                        // characters sets it to true.
                        this.m_bFormatString = value.Length > 0;
                        this.m_textFormat = value;
                    }
                    else
                    {
                        this.m_textFormat = string.Empty;
                        this.m_bFormatString = false;
                    }

                    m_StringType = aaFontStringType.UNKNOWN;
                    
                    // Uses the same number-then-date attempt as the Text setter, applied to the
                    // text already stored.
                    if (this.m_bFormatString)
                    {
                        try
                        {
                            if (this.m_cultureInfo == null)
                            {
                                this.UpdateCultureInfo();
                            }

                            try
                            {
                                double dbl = double.Parse(this.m_text, this.m_cultureInfo);
                                this.m_formattedText = aaNumericFormatting.FormatNumber(dbl, this.m_textFormat, this.m_cultureInfo);
                            }
                            catch
                            {
                                DateTime dt = this.ConvertToDateTime(this.m_text);
                                this.m_formattedText = aaNumericFormatting.FormatDateTime(dt, this.m_textFormat, aaData.UserDefaultCultureInfo);
                            }
                        }
                        catch
                        {
                            this.m_formattedText = this.m_text;
                            if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime && 
                                this.m_graphicElement.RootContainer != null && this.m_graphicElement.RootContainer.m_containerState == aaContainerState.Ready)
                            {
                                // Message formatting fault for property TextFormat
                                if (m_graphicElement.m_switchingLocales)
                                {
                                    Logger.LogTrace(string.Format("Formatting of '{0}' failed during language switching for the following reason: Unable to format value '{1}' using text format '{2}'", "TextFormat property", this.m_text, this.m_textFormat));
                                }
                                else
                                {
                                    Logger.LogTrace(string.Format("Error: '{0}' failed for the following reason: Unable to format value '{1}' using text format '{2}'", "TextFormat property", this.m_text, this.m_textFormat));
                                }
                            }
                        }
                    }
                    else
                    {
                        this.m_formattedText = this.m_text;
                    }

                    // Only the runtime path notifies and recalculates. In design mode the new
                    // format changes m_formattedText, but nothing here recalculates bounds or
                    // invalidates.
                    if (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_runtimePropertyManager == null)
                        {
                            m_runtimePropertyManager = m_graphicElement.RuntimePropertyMgr;
                        }
                        if (m_runtimePropertyManager != null && m_runtimePropertyManager.m_mapPropertyNameToData != null)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("TextFormat");
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("FormattedText");
                        }

                        // Bounds are not recalculated while a value-display name animation is
                        // active; the bitmap is still cleared.
                        if (!m_isValueDisplayNameAnimationActive)
                        {
                            if (!m_graphicElement.RecalculateTextBounds(false))
                            {
                                m_graphicElement.Invalidate();
                            }
                        }
                        m_graphicElement.ClearRenderingOptimizationBitmap();
                    }                                        
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(false)]
        public float FloatText
        {
            // Converts the float to text with m_cultureInfo and passes the value straight to
            // FormatNumber, so no string parsing is involved. On an aaTextBox a non-empty
            // m_parentTextFormat overrides m_textFormat. Exceptions are logged only at runtime.
            set
            {
                try
                {

                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                txtElem.m_textStyleData.FloatText = value;
                            }
                        }
                        return;
                    }

                    if (m_cultureInfo == null)
                    {
                        UpdateCultureInfo();
                    }

                    m_text = value.ToString(m_cultureInfo);

                    // txtControl is null for elements that are not text boxes; then only
                    // m_bFormatString decides whether to format.
                    aaTextBox txtControl = this.m_graphicElement as aaTextBox;

                    m_StringType = aaFontStringType.UNKNOWN;

                    // With m_useParentText true and both formats empty, the format length is 0 and
                    // m_formattedText is just m_text. A non-empty m_parentTextFormat wins over
                    // m_textFormat even when m_bFormatString is true.
                    if (m_bFormatString || (txtControl != null && txtControl.m_useParentText))
                    {
                        string format = this.m_textFormat;
                        if ((txtControl != null) && (txtControl.m_parentTextFormat.Length > 0))
                        {
                            format = txtControl.m_parentTextFormat;
                        }

                        if (format.Length > 0)
                        {
                            m_formattedText = aaNumericFormatting.FormatNumber(value, format, this.m_cultureInfo);
                        }
                        else
                        {
                            m_formattedText = m_text;
                        }
                    }
                    else
                    {
                        this.m_formattedText = this.m_text;
                    }

                    if (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_runtimePropertyManager == null)
                        {
                            m_runtimePropertyManager = m_graphicElement.RuntimePropertyMgr;
                        }
                        if (m_runtimePropertyManager != null && m_runtimePropertyManager.m_mapPropertyNameToData != null)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("Text");
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("FormattedText");
                        }

                        if (!m_graphicElement.RecalculateTextBounds(false))
                        {
                            m_graphicElement.Invalidate();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Falls back to whatever m_text holds, which is already the new value if only
                    // the formatting step failed.
                    m_formattedText = m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property FloatText
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "FloatText property", ex.ToString()));
                    }
                }
                // Reached after success or after a caught exception. It is not reached after the
                // icon-group forwarding returns.
                m_graphicElement.Invalidate();
            }
        }

        [Browsable(false)]
        public double DoubleText
        {
            // Takes the same path as FloatText for a double: culture text, the parent's or own
            // format through FormatNumber, runtime notifications, and a final Invalidate.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                txtElem.m_textStyleData.DoubleText = value;
                            }
                        }
                        return;
                    }

                    if (m_cultureInfo == null)
                    {
                        UpdateCultureInfo();
                    }

                    this.m_text = value.ToString(this.m_cultureInfo);

                    aaTextBox txtControl = this.m_graphicElement as aaTextBox;

                    m_StringType = aaFontStringType.UNKNOWN;
                    
                    if (m_bFormatString || (txtControl != null && txtControl.m_useParentText))
                    {
                        string format = this.m_textFormat;
                        if ((txtControl != null) && (txtControl.m_parentTextFormat.Length > 0))
                        {
                            format = txtControl.m_parentTextFormat;
                        }

                        if (format.Length > 0)
                        {
                            this.m_formattedText = aaNumericFormatting.FormatNumber(value, format,
                                                                                     this.m_cultureInfo);
                        }
                        else
                        {
                            this.m_formattedText = this.m_text;
                        }
                    }
                    else
                    {
                        this.m_formattedText = this.m_text;
                    }

                    if (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_runtimePropertyManager == null)
                        {
                            m_runtimePropertyManager = m_graphicElement.RuntimePropertyMgr;
                        }
                        if (m_runtimePropertyManager != null && m_runtimePropertyManager.m_mapPropertyNameToData != null)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("Text");
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("FormattedText");
                        }
                        if (!m_graphicElement.RecalculateTextBounds(false))
                        {
                            m_graphicElement.Invalidate();
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.m_formattedText = this.m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property DoubleText
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "DoubleText property", ex.ToString()));
                    }
                }
                m_graphicElement.Invalidate();
            }
        }

        [Browsable(false)]
        public int IntText
        {
            // Takes the same path as DoubleText for an int, except that no Invalidate follows the
            // try block. Outside runtime it neither recalculates bounds nor invalidates.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                txtElem.m_textStyleData.IntText = value;
                            }
                        }
                        return;
                    }

                    if (this.m_cultureInfo == null)
                    {
                        this.UpdateCultureInfo();
                    }

                    this.m_text = value.ToString(this.m_cultureInfo);

                    aaTextBox txtControl = this.m_graphicElement as aaTextBox;

                    m_StringType = aaFontStringType.UNKNOWN;
                    
                    if (this.m_bFormatString || (txtControl != null && txtControl.m_useParentText))
                    {
                        string format = this.m_textFormat;
                        if ((txtControl != null) && (txtControl.m_parentTextFormat.Length > 0))
                        {
                            format = txtControl.m_parentTextFormat;
                        }

                        if (format.Length > 0)
                        {
                            this.m_formattedText = aaNumericFormatting.FormatNumber(value, format, this.m_cultureInfo);
                        }
                        else
                        {
                            this.m_formattedText = this.m_text;
                        }
                    }
                    else
                    {
                        this.m_formattedText = this.m_text;
                    }

                    if (this.m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_runtimePropertyManager == null)
                        {
                            m_runtimePropertyManager = m_graphicElement.RuntimePropertyMgr;
                        }
                        if (m_runtimePropertyManager != null && m_runtimePropertyManager.m_mapPropertyNameToData != null)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("Text");
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("FormattedText");
                        }
                        if (!m_graphicElement.RecalculateTextBounds(false))
                        {
                            m_graphicElement.Invalidate();
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.m_formattedText = this.m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property IntText
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "IntText property", ex.ToString()));
                    }
                }
            }
        }
        [Browsable(false)]
        public DateTime DateTimeText
        {
            // Writes the text in aaData.UserDefaultCultureInfo rather than m_cultureInfo and
            // formats through FormatDateTime in that same culture. Unlike the numeric setters it
            // recalculates bounds in every mode and sends no runtime property notifications.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                txtElem.m_textStyleData.DateTimeText = value;
                            }
                        }
                        return;
                    }

                    if (m_cultureInfo == null)
                    {
                        UpdateCultureInfo();
                    }

                    m_text = value.ToString(aaData.UserDefaultCultureInfo);

                    aaTextBox txtControl = this.m_graphicElement as aaTextBox;

                    m_StringType = aaFontStringType.UNKNOWN;
                    if (m_bFormatString || (txtControl != null && txtControl.m_useParentText))
                    {
                        string format = this.m_textFormat;
                        if ((txtControl != null) && (txtControl.m_parentTextFormat.Length > 0))
                        {
                            format = txtControl.m_parentTextFormat;
                        }

                        if (format.Length > 0)
                        {
                            // The format chosen follows the same parent-over-own rule as the
                            // numeric setters.
                            m_formattedText = aaNumericFormatting.FormatDateTime(value, format,aaData.UserDefaultCultureInfo);
                        }
                        else
                        {
                            m_formattedText = m_text;
                        }
                    }
                    else
                    {
                        m_formattedText = m_text;
                    }

                    if (!m_graphicElement.RecalculateTextBounds(false))
                    {
                        m_graphicElement.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    m_formattedText = m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property IntText
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "IntText property", ex.ToString()));
                    }
                }
            }
        }

        [Browsable(false)]
        public TimeSpan TimeSpanText
        {
            // No text format is applied; m_formattedText is the plain TimeSpan string. For
            // example, 1 hour 30 minutes becomes "01:30:00" and 2 days 3 hours becomes
            // "2.03:00:00". Bounds are recalculated in every mode, without runtime notifications.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                        m_graphicElement is aaGroup)
                    {
                        aaGroup group = m_graphicElement as aaGroup;
                        if (group != null && !(group is aaPath) && group.TreatAsIcon && group.m_valueDisplayAnimation != null)
                        {
                            aaTextBox txtElem = group.GetTextElement();
                            if (txtElem != null && txtElem.m_textStyleData != null)
                            {
                                txtElem.m_textStyleData.TimeSpanText = value;
                            }
                        }
                        return;
                    }

                    if (m_cultureInfo == null)
                    {
                        UpdateCultureInfo();
                    }

                    m_StringType = aaFontStringType.UNKNOWN;
                    m_text = value.ToString();
                    m_formattedText = m_text;
                    if (!m_graphicElement.RecalculateTextBounds(false))
                    {
                        m_graphicElement.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    m_formattedText = m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property IntText
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "IntText property", ex.ToString()));
                    }
                }
            }
        }

        [Browsable(false)]
        internal bool HasLocalizableText
        {
            // True when the raw text has at least one character. It reads m_text, not the
            // formatted text.
            get
            {
                return m_text.Length > 0;
            }
        }

        [Browsable(false)]
        [aaLocalizedCategory("Category.Behavior")]
        [aaLocalizedDescription("Text.ExpandableDescription")]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(false)]
        public virtual bool Expandable
        {
            get
            {
                return m_expandable;
            }

            // Reports the change in design mode. At runtime it notifies the property manager under
            // the current method's name and repaints. Exceptions are logged and swallowed.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.ExpandableTextBox, value, m_expandable);
                    }

                    m_expandable = value;

                    if ((m_graphicElement != null) && (m_graphicElement.m_container != null) && (m_graphicElement.m_container != null)
                        && (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime))
                    {
                        if (m_graphicElement.HasRuntimePropertyMgr)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                        }
                        m_graphicElement.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Text")]
        [aaLocalizedDescription("Text.WordWrapDescription")]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(true)]
        public virtual bool WordWrap
        {
            get
            {
                return m_wordWrap;
            }

            // Wrapping and auto-scale exclude each other except on aaText. Enabling wrap clears
            // m_autoScale directly, without AutoScale, so no change report or auto-scale font
            // recalculation follows. UpdateStringFormat then sets or clears NoWrap.
            set
            {
                if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                {
                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.WordWrap, value, m_wordWrap);
                }

                m_wordWrap = value;

                if (m_wordWrap && !(m_graphicElement is aaText))
                {
                    m_autoScale = false;
                }

                this.UpdateStringFormat();

                if ((m_graphicElement != null) && (m_graphicElement.m_container != null) && (m_graphicElement.m_container != null)
                    && (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime))
                {
                    if (m_graphicElement.HasRuntimePropertyMgr)
                    {
                        m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                    }
                    m_graphicElement.Invalidate();
                }
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Text.AutoDescription")]
        [aaRuntimePropertyAttribute(true)]
        [DefaultValue(false)]
        public virtual bool AutoScale
        {
            get
            {
                return m_autoScale;
            }

            // On aaText, auto-scale is forced on whatever value is passed. When it ends up true on
            // an aaTextBox, the auto-scale font is recomputed and m_wordWrap is cleared directly,
            // without a WordWrap change report. Turning auto-scale off does not turn wrapping back
            // on.
            set
            {
                try
                {
                    if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.AutoScaleText, value, m_autoScale);
                    }

                    if (m_graphicElement is aaText)
                    {
                        m_autoScale = true;
                    }
                    else
                    {
                        m_autoScale = value;
                    }
                    if (m_autoScale)
                    {
                        if (m_graphicElement is aaTextBox)
                        {
                            aaTextBox txtElem = m_graphicElement as aaTextBox;
                            if (txtElem != null)
                            {
                                txtElem.RecalculateAutoScaleFont();
                            }
                            m_wordWrap = false;
                        }
                    }

                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        if (m_graphicElement.HasRuntimePropertyMgr)
                        {
                            m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                        }
                        m_graphicElement.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Builds the blink brush on demand when a blink style exists but no brush does. It returns
        /// null when no blink style is set.
        /// </summary>
        internal Brush BlinkTextBrush
        {
            get
            {
                if (m_BlinkTextBrush == null && m_BlinkTextStyle != null)
                {
                    m_BlinkTextBrush = this.m_graphicElement.CreateTextBrush(m_BlinkTextStyle);
                }
                return m_BlinkTextBrush;
            }
        }

        /// <summary>
        /// Returns the cached text brush and creates it on first use. A style with ColorChanged
        /// forces a new brush and clears that flag. Otherwise, only after ResetBrush has set
        /// m_textBrushNeedsUpdate, gradient and texture fills are refreshed; solid fills keep their
        /// brush. Every read clears the update flag, so one ResetBrush yields at most one refresh.
        /// </summary>
        internal Brush TextBrush
        {
            get
            {
                if (m_textBrush == null)
                {
                    this.m_textBrush = this.m_graphicElement.CreateTextBrush(this.m_textStyle);
                }
                else
                {
                    if (m_textStyle.ColorChanged)
                    {
                        this.m_textBrush.Dispose();
                        this.m_textBrush = this.m_graphicElement.CreateTextBrush(this.m_textStyle);
                        this.m_textStyle.ColorChanged = false;
                    }
                    else
                    {
                        if (m_textBrushNeedsUpdate && this.m_textStyle != null)
                        {
                            if (this.m_textStyle.m_fillType == aaFillType.Gradient && this.m_textStyle.m_gradientFill != null)
                            {
                                if (this.m_graphicElement != null)
                                {
                                    if (this.m_graphicElement.m_container != null)
                                    {
                                        if (m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                                        {
                                            // In design mode, point-based and radial gradients are
                                            // rebuilt from scratch below zoom 1 and updated in
                                            // place otherwise. Other gradient types, and all
                                            // runtime cases, are updated in place. A radial
                                            // gradient at m_zoomScale 0.5 is disposed and
                                            // recreated; at 1.0 it goes to UpdateGradientBrush.
                                            if (this.m_textStyle.m_gradientFill.GradientType == aaGradientType.PointBased ||
                                                this.m_textStyle.m_gradientFill.GradientType == aaGradientType.Radial)
                                            {
                                                if (this.m_graphicElement.m_container.m_zoomScale < 1)
                                                {
                                                    this.m_textBrush.Dispose();
                                                    this.m_textBrush = this.m_graphicElement.CreateTextBrush(this.m_textStyle);
                                                }
                                                else
                                                {
                                                    this.m_graphicElement.UpdateGradientBrush(m_textBrush, aaBrushType.TextBrush, this.m_textStyle.m_gradientFill);
                                                }
                                            }
                                            else
                                            {
                                                this.m_graphicElement.UpdateGradientBrush(m_textBrush, aaBrushType.TextBrush, this.m_textStyle.m_gradientFill);
                                            }
                                        }
                                        else
                                        {
                                            this.m_graphicElement.UpdateGradientBrush(m_textBrush, aaBrushType.TextBrush, this.m_textStyle.m_gradientFill);
                                        }
                                    }
                                    else
                                    {
                                        // Without a container, the gradient brush is rebuilt
                                        // instead of updated.
                                        this.m_textBrush.Dispose();
                                        this.m_textBrush = this.m_graphicElement.CreateTextBrush(this.m_textStyle);
                                    }
                                }
                            }
                            else if (this.m_textStyle.m_fillType == aaFillType.Texture)
                            {
                                // Texture brushes are never rebuilt here; they are only updated in
                                // place.
                                this.m_graphicElement.UpdateTextureBrush(m_textBrush, aaBrushType.TextBrush);
                            }
                        }
                    }
                }
                // Cleared on every path, including the first creation and the ColorChanged
                // rebuild.
                m_textBrushNeedsUpdate = false;
                return this.m_textBrush;
            }
        }

        public aaFillStyle TextStyle
        {
            get
            {
                return this.m_textStyle;
            }
            // Takes ownership of the incoming style, and null is ignored. If solid-only conversion
            // fails, the incoming style is disposed and the current one is kept. Otherwise the
            // change is reported in design mode, the old style and its brush are disposed, and
            // m_textBrush stays null until TextBrush rebuilds it.
            set
            {
                if (value != null)
                {
                    if (m_bSolidFillOnly)
                    {
                        if (!aaFillStyle.ConvertToSolidFill(ref value, this.m_graphicElement))
                        {
                            value.Dispose();
                            return;
                        }
                    }

                    if (this.m_graphicElement != null && this.m_graphicElement.m_container != null && this.m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                    {
                        this.m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(this.m_graphicElement, aaPropertyName.TextStyle, value,this.m_textStyle);
                    }

                    if (this.m_textStyle != null)
                    {
                        this.m_textStyle.Dispose();
                        if (this.m_textBrush != null)
                        {
                            this.m_textBrush.Dispose();
                            this.m_textBrush = null;
                        }
                    }
                    this.m_textStyle = value;

                    this.m_graphicElement.Invalidate();
                }
            }
        }

        /// <summary>
        /// Applies a style and a font together through the TextStyle and Font setters, which take
        /// ownership of both. For a runtime aaText, a different font replaces m_originalFont with a
        /// clone, so the element keeps a copy independent of p_font.
        /// </summary>
        internal void UpdateTextColorFont(aaFillStyle p_textStyle, aaFont p_font)
        {
            if (m_graphicElement is aaText &&
                m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
            {
                aaText text = m_graphicElement as aaText;
                if (text.m_originalFont != null && text.m_originalFont != p_font)
                {
                    text.m_originalFont.Dispose();
                    text.m_originalFont = null;
                    if (p_font != null)
                    {
                        text.m_originalFont = p_font.Clone();
                    }
                }
            }

            this.TextStyle = p_textStyle;
            this.Font = p_font;

            //Update graphic element text style for all child elements
            if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                m_graphicElement is aaGroup)
            {
                aaGroup group = m_graphicElement as aaGroup;
                if (group != null)
                {
                    // Runs only for runtime groups, after both setters have run, so the children
                    // see the new style and font.
                    group.UpdateGroupTextStyleOnChildren();
                }
            }
        }

        [Browsable(false)]
        [aaLocalizedCategory("Category.Text")]
        [DefaultValue(aaReadingOrder.LeftToRight)]
        public virtual aaReadingOrder ReadingOrder
        {
            get
            {
                return this.m_readingOrder;
            }

            // Reports the change in design mode and rebuilds the direction flags through
            // UpdateStringFormat. Nothing here requests a repaint.
            set
            {
                if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                {
                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.ReadingOrder, value, m_readingOrder);
                }

                m_readingOrder = value;
                this.UpdateStringFormat();
            }
        }

        [Browsable(false)]
        [aaLocalizedCategory("Category.Text")]
        [aaLocalizedDescription("Text.UseParentFontDescription")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public virtual bool UseParentFont
        {
            get
            {
                return m_useParentFont;
            }

            // Acts only when the value actually changes. Switching to the parent font disposes and
            // drops m_font. Switching away clones the container's font, giving the element a copy
            // it owns. aaTextBox elements then recalculate bounds, and exceptions are logged and
            // swallowed.
            set
            {
                try
                {
                    if (value != m_useParentFont)
                    {
                        if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.UseParentFont , value,m_useParentFont);
                        }

                        if (m_font != null)
                        {
                            m_font.Dispose();
                        }

                        if (value)
                        {
                            this.m_font = null;
                        }
                        else
                        {
                            if (m_graphicElement != null)
                            {
                                aaAmbientData ad = m_graphicElement.SharedAmbientData;
                            }
                            if (m_graphicElement != null && m_graphicElement.m_container != null)
                            {
                                this.m_font = m_graphicElement.m_container.Font.Clone();
                            }
                        }
                        this.m_useParentFont = value;

                        if (m_graphicElement is aaTextBox)
                        {
                            if (!m_graphicElement.RecalculateTextBounds(false))
                            {
                                m_graphicElement.Invalidate();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Text")]
        [aaLocalizedDescription("Text.FontDescription")]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.ColorPicker.aaTypeColorConverter,ElleLix.Visualization.GraphicEditor")]
        [Editor("ElleLix.Visualization.GraphicEditor.aaFontEditor,ElleLix.Visualization.GraphicEditor", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public virtual aaFont Font
        {
            // With m_useParentFont, the owning container's font wins over the direct container's.
            // With neither container, or when the element uses its own font, m_font is returned,
            // and it may be null.
            get
            {
                if (m_useParentFont)
                {
                    if (m_graphicElement.OwningContainer != null)
                    {
                        return m_graphicElement.OwningContainer.Font;
                    }
                    else if (m_graphicElement.m_container != null)
                    {
                        return m_graphicElement.m_container.Font;
                    }
                }
                return m_font;
            }

            // Takes ownership of value: it becomes m_font, m_useParentFont is switched off, and
            // the previous m_font is disposed. Null is ignored. In design mode the change is
            // reported, and the locale manager stores the font for the current LCID unless locales
            // are switching or the element is an embedded client control.
            set
            {
                try
                {
                    if (value == null)
                    {
                        return;
                    }

                    // For text boxes, the font currently drawn is captured before anything
                    // changes. With auto-scale on, it is the old value used for comparison and
                    // reporting.
                    aaFont oldScaledFont = null;
                    aaTextBox txtElem = null;

                    if (m_graphicElement is aaTextBox)
                    {
                        txtElem = m_graphicElement as aaTextBox;
                        if (txtElem != null)
                        {
                            oldScaledFont = this.GetTextDrawingFont();
                        }
                    }

                    // With auto-scale, comparison and undo use the font actually drawn (status or
                    // scaled font) rather than m_font. An equal font is ignored: a copy is
                    // disposed, the same instance is kept.
                    if (m_autoScale && oldScaledFont != null)
                    {
                        if (value == oldScaledFont)
                        {
                            if (!ReferenceEquals(value, oldScaledFont))
                            {
                                value.Dispose();
                                value = null;
                            }
                            return;
                        }

                        if (m_graphicElement.m_container != null)
                        {
                            aaEmbeddedClientControl embeddedClientControl = m_graphicElement as aaEmbeddedClientControl;

                            if (m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                            {
                                aaLocaleManager localeManager = m_graphicElement.LocaleManager;

                                // Reports are sent when property events are not suspended, and
                                // also while m_applyingSS is set even if they are suspended.
                                if (!m_graphicElement.m_container.m_suspendPropertyChangeEvents || m_graphicElement.m_applyingSS)
                                {
                                    if ((localeManager != null) && (!m_graphicElement.m_switchingLocales) && (!m_graphicElement.m_applyingSS) && (embeddedClientControl == null))
                                    {
                                        // PrimaryHoldsTranslation is reported just before the Font
                                        // change. This happens only outside locale switching,
                                        // while m_applyingSS is false, and for elements that are
                                        // not embedded client controls.
                                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.PrimaryHoldsTranslation , true,true);
                                    }
                                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.Font ,value,oldScaledFont);
                                }

                                if ((localeManager != null) && (embeddedClientControl == null) && (m_graphicElement.m_switchingLocales == false))
                                {
                                    localeManager.SetElementFont(m_graphicElement, localeManager.CurrentLCID, value, m_isCallingFromUndoRedo, m_FontOverridden);
                                }
                            }
                        }

                        if (txtElem != null)
                        {
                            // A size change turns auto-scale off on a text box that cannot expand
                            // its bounds and is not aaText. For example, with a drawn 12-point
                            // font, a new 14-point font and ShouldExpandBounds false, m_autoScale
                            // becomes false.
                            if (oldScaledFont.Size != value.Size && !txtElem.ShouldExpandBounds && !(txtElem is aaText))
                            {
                                m_autoScale = false;
                            }
                        }
                    }
                    else
                    {
                        if (value == m_font)
                        {
                            if (value != null && value != m_font)
                            {
                                value.Dispose();
                                value = null;
                            }
                            return;
                        }

                        if (m_graphicElement.m_container != null)
                        {
                            aaEmbeddedClientControl embeddedClientControl = m_graphicElement as aaEmbeddedClientControl;

                            if (m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                            {
                                aaLocaleManager localeManager = m_graphicElement.LocaleManager;

                                if (!m_graphicElement.m_container.m_suspendPropertyChangeEvents || m_graphicElement.m_applyingSS)
                                {
                                    if ((localeManager != null) && (!m_graphicElement.m_switchingLocales) && (!m_graphicElement.m_applyingSS) && (embeddedClientControl == null))
                                    {
                                        m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.PrimaryHoldsTranslation , true,true);
                                    }
                                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.Font ,value,m_font);
                                }

                                if ((localeManager != null) && (embeddedClientControl == null) && (m_graphicElement.m_switchingLocales == false))
                                {
                                    localeManager.SetElementFont(m_graphicElement, localeManager.CurrentLCID, value, m_isCallingFromUndoRedo, m_FontOverridden);
                                }
                            }
                        }
                    }

                    if (m_font != null)
                    {
                        m_font.Dispose();
                    }

                    if (value != null)
                    {
                        // Any font set here makes the element stop using the parent font.
                        this.m_useParentFont = false;
                        this.m_font = value;
                    }
                    else
                    {
                        this.m_useParentFont = true;
                        this.m_font = null;
                    }

                    // Property events are suspended while bounds are recalculated and SetFontEx
                    // runs, then resumed. The recalculation passes true, unlike the text setters.
                    if (m_graphicElement != null && m_graphicElement.m_container != null)
                    {
                        m_graphicElement.m_container.SuspendPropertyChangeEvents();
                    }

                    if (txtElem != null)
                    {
                        if (!txtElem.RecalculateTextBounds(true))
                        {
                            m_graphicElement.Invalidate();
                        }
                        if (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                        {
                            txtElem.ClearRenderingOptimizationBitmap();
                        }
                    }

                    // Elements derived from aaControlBase also get SetFontEx called after the new
                    // font is stored.
                    aaControlBase controlExp = m_graphicElement as aaControlBase;
                    if (controlExp != null)
                    {
                        controlExp.SetFontEx();
                    }

                    if (m_graphicElement != null && m_graphicElement.m_container != null)
                    {
                        m_graphicElement.m_container.ResumePropertyChangeEvents();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(false)]
        public bool SuspendElementBoundaryChanges
        {
            get
            {
                return (this.m_suspendElementBoundaryChanges != 0);
            }

            // Works as a nesting counter: true increments, and false decrements with a floor of
            // zero. Bounds are recomputed whenever the count is zero after the change. Two true
            // sets give 2; the first false gives 1 and does nothing; the second gives 0 and runs
            // RecalculateBaseRect_Local, plus RecalculateBaseAutoScaleX for aaText. A further
            // false stays at 0 and recomputes again.
            set
            {
                try
                {
                    if (value)
                    {
                        this.m_suspendElementBoundaryChanges++;
                    }
                    else
                    {
                        this.m_suspendElementBoundaryChanges--;
                        if (this.m_suspendElementBoundaryChanges < 0)
                        {
                            this.m_suspendElementBoundaryChanges = 0;
                        }
                    }

                    if (this.m_suspendElementBoundaryChanges == 0)
                    {
                        this.m_graphicElement.RecalculateBaseRect_Local();

                        aaText txtElem = this.m_graphicElement as aaText;
                        if (txtElem != null)
                        {
                            txtElem.RecalculateBaseAutoScaleX();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
        }

        [Browsable(false)]
        [DefaultValue(0)]
        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedCategory("Category.Appearance")]
        public ushort Orientation
        {
            get
            {
                return m_orientation;
            }

            // Accepts 0 through 360. A larger value throws ArgumentOutOfRangeException only when
            // the element has SharedAmbientData; without it, a value such as 400 is stored as
            // given.
            set
            {
                if (value < 0 || value > 360)
                {
                    if (m_graphicElement.SharedAmbientData != null)
                    {
                        // Substring(4) strips the "set_" prefix from the setter's method name,
                        // leaving "Orientation" as the parameter name.
                        throw new System.ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_graphicElement.SharedAmbientData.OrientationValidRangeMsg);
                    }
                }

                if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                {
                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.Orientation, value, m_orientation);
                }

                m_orientation = value;

                if ((m_graphicElement != null) && (m_graphicElement.m_container != null) && (m_graphicElement.m_container != null)
                        && (m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime))
                {
                    if (m_graphicElement.HasRuntimePropertyMgr)
                    {
                        m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                    }
                    m_graphicElement.Invalidate();
                }
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Text")]
        [aaLocalizedDescription("Text.AlignmentDescription")]
        [DefaultValue(aaTextAlignment.TopLeft)]
        public virtual aaTextAlignment Alignment
        {
            // Maps the two StringAlignment fields to one of nine values; a horizontal value other
            // than Near or Far selects the centre column. The final Centers return is reached only
            // for a vertical value outside the three named ones.
            get
            {
                if (m_horizontalAlignment == StringAlignment.Near)
                {
                    if (m_verticalAlignment == StringAlignment.Near)
                    {
                        return aaTextAlignment.TopLeft;
                    }
                    else if (m_verticalAlignment == StringAlignment.Center)
                    {
                        return aaTextAlignment.MiddleLeft;
                    }
                    else if (m_verticalAlignment == StringAlignment.Far)
                    {
                        return aaTextAlignment.BottomLeft;
                    }
                }
                else if (m_horizontalAlignment == StringAlignment.Far)
                {
                    if (m_verticalAlignment == StringAlignment.Near)
                    {
                        return aaTextAlignment.TopRight;
                    }
                    else if (m_verticalAlignment == StringAlignment.Center)
                    {
                        return aaTextAlignment.MiddleRight;
                    }
                    else if (m_verticalAlignment == StringAlignment.Far)
                    {
                        return aaTextAlignment.BottomRight;
                    }
                }
                else
                {
                    if (m_verticalAlignment == StringAlignment.Near)
                    {
                        return aaTextAlignment.TopCenter;
                    }
                    else if (m_verticalAlignment == StringAlignment.Center)
                    {
                        return aaTextAlignment.Centers;
                    }
                    else if (m_verticalAlignment == StringAlignment.Far)
                    {
                        return aaTextAlignment.BottomCenter;
                    }
                }
                return aaTextAlignment.Centers;
            }

            // The old value reported is computed from the current fields through the getter. A
            // value not listed in the switch leaves both fields unchanged, but UpdateStringFormat
            // still runs.
            set
            {
                if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Design)
                {
                    m_graphicElement.m_container.OnGraphicElementPropertyValueChanged(m_graphicElement, aaPropertyName.Alignment, value, this.Alignment);
                }

                switch (value)
                {
                    case aaTextAlignment.TopLeft:
                        m_horizontalAlignment = StringAlignment.Near;
                        m_verticalAlignment = StringAlignment.Near;
                        break;
                    case aaTextAlignment.MiddleLeft:
                        m_horizontalAlignment = StringAlignment.Near;
                        m_verticalAlignment = StringAlignment.Center;
                        break;
                    case aaTextAlignment.BottomLeft:
                        m_horizontalAlignment = StringAlignment.Near;
                        m_verticalAlignment = StringAlignment.Far;
                        break;
                    case aaTextAlignment.TopCenter:
                        m_horizontalAlignment = StringAlignment.Center;
                        m_verticalAlignment = StringAlignment.Near;
                        break;
                    case aaTextAlignment.Centers:
                        m_horizontalAlignment = StringAlignment.Center;
                        m_verticalAlignment = StringAlignment.Center;
                        break;
                    case aaTextAlignment.BottomCenter:
                        m_horizontalAlignment = StringAlignment.Center;
                        m_verticalAlignment = StringAlignment.Far;
                        break;
                    case aaTextAlignment.TopRight:
                        m_horizontalAlignment = StringAlignment.Far;
                        m_verticalAlignment = StringAlignment.Near;
                        break;
                    case aaTextAlignment.MiddleRight:
                        m_horizontalAlignment = StringAlignment.Far;
                        m_verticalAlignment = StringAlignment.Center;
                        break;
                    case aaTextAlignment.BottomRight:
                        m_horizontalAlignment = StringAlignment.Far;
                        m_verticalAlignment = StringAlignment.Far;
                        break;
                }

                this.UpdateStringFormat();
            }
        }

        [Browsable(false)]
        public bool FitToBorder
        {
            get
            {
                return m_bFitToBorder;
            }
            // Applies at once through UpdateStringFormat, either ellipsis trimming or a fresh
            // untrimmed format. No change is reported.
            set
            {
                m_bFitToBorder = value;
                this.UpdateStringFormat();
            }
        }

        [Browsable(false)]
        public bool SupportsTextColor
        {
            get
            {
                return m_bSupportsTextColor;
            }
            set
            {
                m_bSupportsTextColor = value;
            }
        }
        [Browsable(false)]
        public bool SolidFillOnly
        {
            get
            {
                return m_bSolidFillOnly;
            }
            // Takes effect on the next TextStyle set or load; the current style is not converted.
            set
            {
                m_bSolidFillOnly = value;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Convert  string representation of a date and time to its DateTime equivalent
        /// </summary>
        /// <param name="value">A string containing a date and time to convert. </param>
        /// <returns>Date time parsed from the string. </returns>
        private DateTime ConvertToDateTime(string value)
        {
            // A TimeSpan string is read as an offset from MIN_DATETIME, so "01:30:00" gives the
            // base day at 01:30. Anything else goes to DateTime.Parse of m_text with the user
            // default culture; every caller here passes m_text as value. That parse throws
            // FormatException on text that is not a date, and the callers catch it.
            TimeSpan ts = new TimeSpan();
            if (TimeSpan.TryParse(value, out ts))
            {
                DateTime dt = MIN_DATETIME;
                dt = dt.Add(ts);
                return dt;
            }
            else
            {
                return DateTime.Parse(this.m_text, aaData.UserDefaultCultureInfo);
            }
        }
      
        #endregion

        #region Internal Methods
        /// <summary>
        /// Sets label-style defaults: no wrap, with auto-scale and expand on. The fields are
        /// written directly, without change reports or an UpdateStringFormat call.
        /// </summary>
        internal void InitializeTextOnly()
        {
            m_wordWrap = false;
            m_autoScale = true;
            m_expandable = true;
        }

        /// <summary>
        /// Installs a clone of font as the status font, so the caller keeps ownership of its
        /// argument. Nothing changes for a null font, or for one that matches by name, size and
        /// style either the font drawn under auto-scale or the current status font. Both old status
        /// fonts are disposed, so drawing uses the new one until SetFont stores a scaled font.
        /// Bounds are then recalculated with m_suspendInvalidate set, and exceptions are logged.
        /// </summary>
        internal void UpdateFont(aaFont font)
        {
            try
            {
                if (font == null || font.m_font == null)
                    return;

                if (this.m_autoScale)
                {
                    aaFont oldScaledFont = this.GetTextDrawingFont();
                    if (oldScaledFont != null && oldScaledFont.m_font != null && font.m_font.Name == oldScaledFont.m_font.Name &&
                        font.m_font.Size == oldScaledFont.m_font.Size && font.m_font.Style == oldScaledFont.m_font.Style)
                    {
                        return;
                    }
                }

                if (this.m_statusFont != null && this.m_statusFont.m_font != null && font.m_font.Name == this.m_statusFont.m_font.Name &&
                    font.m_font.Size == this.m_statusFont.m_font.Size && font.m_font.Style == this.m_statusFont.m_font.Style)
                {
                    return;
                }

                if (this.m_statusFont != null)
                {
                    this.m_statusFont.Dispose();
                    this.m_statusFont = null;
                }

                if (this.m_scaledStatusFont != null)
                {
                    this.m_scaledStatusFont.Dispose();
                    this.m_scaledStatusFont = null;
                }

                this.m_statusFont = font.Clone();

                this.m_suspendInvalidate = true;
                this.m_graphicElement.RecalculateTextBounds(true);
                this.m_suspendInvalidate = false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// Stores a scaled font, takes ownership of newFont and disposes whatever it replaces. On
        /// aaText the slot follows m_fontChangeType: ParentStatusFont fills
        /// m_scaledParentStatusFont and ParentFont fills m_scaledParentFont. Otherwise
        /// m_scaledStatusFont is used when a status font exists, else m_font. m_useParentFont is
        /// not changed.
        /// </summary>
        internal void SetFont(aaFont newFont)
        {
            bool bUpdated = false;
            if (this.m_graphicElement != null && m_graphicElement is aaText)
            {
                aaText text = this.m_graphicElement as aaText;

                if (text.m_fontChangeType == aaFontChangeType.ParentStatusFont)
                {
                    if (text.m_scaledParentStatusFont != null)
                    {
                        text.m_scaledParentStatusFont.Dispose();
                        text.m_scaledParentStatusFont = null;
                    }
                    text.m_scaledParentStatusFont = newFont;
                    bUpdated = true;
                }

                if (!bUpdated)
                {
                    if (text.m_fontChangeType == aaFontChangeType.ParentFont)
                    {
                        if (text.m_scaledParentFont != null)
                        {
                            text.m_scaledParentFont.Dispose();
                            text.m_scaledParentFont = null;
                        }
                        text.m_scaledParentFont = newFont;
                        bUpdated = true;
                    }
                }
            }

            if (!bUpdated)
            {
                if (this.m_statusFont != null)
                {
                    if (this.m_scaledStatusFont != null)
                    {
                        this.m_scaledStatusFont.Dispose();
                        this.m_scaledStatusFont = null;
                    }
                    this.m_scaledStatusFont = newFont;
                }
                else
                {
                    if (this.m_font != null)
                    {
                        this.m_font.Dispose();
                        this.m_font = null;
                    }
                    this.m_font = newFont;
                }
            }
        }

        /// <summary>
        /// Clears both status fonts. GetTextDrawingFont then falls back to m_font or the container
        /// fonts.
        /// </summary>
        internal void DisposeStatusFont()
        {
            if (this.m_statusFont != null)
            {
                this.m_statusFont.Dispose();
                this.m_statusFont = null;
            }

            if (this.m_scaledStatusFont != null)
            {
                this.m_scaledStatusFont.Dispose();
                this.m_scaledStatusFont = null;
            }
        }

        /// <summary>
        /// Assigns every text setting at once, with no change reports, notifications or bounds
        /// recalculation, and takes ownership of font. textFormat must not be null. Only a number
        /// is tried and there is no date fallback. Only FormatException is caught: it is logged at
        /// runtime and the raw text is kept.
        /// </summary>
        internal void SetTextProperties(bool useParentFont,aaFont font, bool wordWrap, bool autoScale, bool expandable,
            aaReadingOrder readingOrder, StringAlignment horizontalAlignment, StringAlignment verticalAlignment,
            string text, ushort orientation, string textFormat, bool fitToBorder)
        {
            m_useParentFont = useParentFont;

            if (m_font != null)
            {
                m_font.Dispose();
            }
            this.m_font = font;
            this.m_wordWrap = wordWrap;
            this.m_autoScale = autoScale;
            this.m_expandable = expandable;
            this.m_readingOrder = readingOrder;
            this.m_horizontalAlignment = horizontalAlignment;
            this.m_verticalAlignment = verticalAlignment;
            this.m_text = text;
            this.m_orientation = orientation;
            this.m_textFormat = textFormat;
            this.m_bFormatString = this.m_textFormat.Length > 0;

            m_StringType = aaFontStringType.UNKNOWN;

            if (this.m_bFormatString)
            {
                try
                {
                    if (this.m_cultureInfo == null)
                    {
                        this.UpdateCultureInfo();
                    }

                    double dbl = double.Parse(this.m_text, this.m_cultureInfo);
                    this.m_formattedText = aaNumericFormatting.FormatNumber(dbl, this.m_textFormat, this.m_cultureInfo);
                }
                catch (FormatException ex)
                {
                    this.m_formattedText = this.m_text;
                    if (m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                    {
                        // Message formatting fault for property Load
                        Logger.LogInfo(string.Format("Error: '{0}' failed for the following reason: '{1}'", "Load", ex.ToString()));
                    }
                }
            }
            else
            {
                this.m_formattedText = this.m_text;
            }
            // The FitToBorder setter rebuilds m_stringFormat from all the settings just assigned.
            this.FitToBorder = fitToBorder;
        }

        /// <summary>
        /// Returns a <see cref="Font"/> which will be used for drawing.
        /// </summary>
        protected internal aaFont GetTextDrawingFont()
        {
            // Returns the stored status or own font instance itself, and returns null when nothing
            // in the chain applies.
            aaFont font = null;
            //Get parent font
            aaGraphicContainer parentContainer = m_graphicElement.OwningContainer;

            // Use the scaled indication status font if it is set, else the
            // indication status font, else the element's own font, else
            // the font of the owning container, else the container's font.
            if (m_scaledStatusFont != null && m_scaledStatusFont.m_font != null)
            {
                font = this.m_scaledStatusFont;
            }
            else if (m_statusFont != null && m_statusFont.m_font != null)
            {
                font = this.m_statusFont;
            }
            else if (m_font != null && m_font.m_font != null)
            {
                font = m_font;
            }
            else if (parentContainer != null)
            {
                font = parentContainer.Font;
            }
            else if (m_graphicElement.m_container != null)
            {
                font = m_graphicElement.m_container.Font;
            }

            return font;
        }

        /// <summary>
        /// Resets every flag this class controls, so the result depends only on the current fields.
        /// Without FitToBorder the existing format is kept and ellipsis trimming is set. With it,
        /// the format is replaced by a fresh GenericTypographic clone with no trimming.
        /// </summary>
        internal void UpdateStringFormat()
        {
            if (!m_bFitToBorder)
            {
                m_stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            }
            else
            {
                if (m_stringFormat != null)
                {
                    m_stringFormat.Dispose();
                    m_stringFormat = null;
                }
                m_stringFormat = StringFormat.GenericTypographic.Clone() as StringFormat;
                m_stringFormat.Trimming = StringTrimming.None;
            }

            // Clearing LineLimit and NoClip lets partially visible lines be laid out and clips
            // drawing to the layout rectangle.
            m_stringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
            m_stringFormat.FormatFlags &= ~StringFormatFlags.NoClip;
            m_stringFormat.LineAlignment = m_verticalAlignment;
            m_stringFormat.Alignment = m_horizontalAlignment;

            // NoWrap mirrors m_wordWrap, so each call both sets and clears it.
            if (!m_wordWrap)
            {
                m_stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
            }
            else
            {
                m_stringFormat.FormatFlags &= ~StringFormatFlags.NoWrap;
            }

            // TopToBottom adds DirectionVertical and RightToLeft adds DirectionRightToLeft;
            // left-to-right clears both.
            if (m_readingOrder == aaReadingOrder.TopToBottom)
            {
                m_stringFormat.FormatFlags |= StringFormatFlags.DirectionVertical;
            }
            else if (m_readingOrder == aaReadingOrder.RightToLeft)
            {
                m_stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            else
            {
                m_stringFormat.FormatFlags &= ~StringFormatFlags.DirectionVertical;
                m_stringFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
            }
        }

        /// <summary>
        /// Only marks an existing brush for refresh on the next TextBrush read. With no brush there
        /// is nothing to mark, since TextBrush creates one anyway.
        /// </summary>
        internal virtual void ResetBrush()
        {
            if (m_textBrush != null && m_textStyle != null)
                m_textBrushNeedsUpdate = true;
        }

        /// <summary>
        /// Records whether a value-display name animation is active and which name it shows. A call
        /// with the same type and state returns without recalculating. Activation with a type other
        /// than None reads m_symbolNameText from the parent symbol container, or the element's
        /// container when there is none. Deactivation leaves m_symbolNameText as it was.
        /// </summary>
        internal void UpdateFomattedText(aaValueAnimationNameType type,bool isActive)
        {
            if (m_graphicElement == null)
                return;
            if (type == m_valueAnimationNameType && m_isValueDisplayNameAnimationActive == isActive)
                return;

            m_isValueDisplayNameAnimationActive = isActive;
            m_valueAnimationNameType = type;
            if (isActive && type != aaValueAnimationNameType.None)
            {
                aaGraphicContainer container = m_graphicElement.ParentSymbolContainer;
                if (container == null)
                    container = m_graphicElement.m_container;

                if (container != null)
                {
                    // Switching from active Tagname to active ContainedName reads
                    // container.m_containedName. A type not listed keeps the previous name text.
                    switch (type)
                    {
                        case aaValueAnimationNameType.Tagname:
                            {
                                m_symbolNameText = container.m_tagName;
                                break;
                            }
                        case aaValueAnimationNameType.HierarchicalName:
                            {
                                m_symbolNameText = container.m_symHierarchicalName;
                                break;
                            }
                        case aaValueAnimationNameType.ContainedName:
                            {
                                m_symbolNameText = container.m_containedName;
                                break;
                            }
                        case aaValueAnimationNameType.OwningObjectName:
                            {
                                m_symbolNameText = container.OwningObjectTagname;
                                break;
                            }
                    }
                }
            }
            if (!m_graphicElement.RecalculateTextBounds(false))
            {
                m_graphicElement.Invalidate();
            }
        }
        #endregion

        #region Save and Load Methods
        /// <summary>
        /// The field order here must match LoadLatestVersion exactly. The font block is written
        /// only when m_useParentFont is false and a font exists. If m_font is null, the flag is
        /// written as true, so the reader does not expect a font after it.
        /// </summary>
        public void Save(BinaryWriter w)
        {
            // The fill style is written first, and LoadLatestVersion reads it first.
            m_textStyle.Save(w);
            // The flag is true whenever no own-font block follows.
            w.Write(m_useParentFont || m_font == null);
            if (!m_useParentFont && m_font != null)
            {
                m_font.Save(w);
            }
            w.Write(this.m_wordWrap);
            w.Write(m_autoScale);
            w.Write(m_expandable);
            w.Write((Int32)m_readingOrder);
            w.Write((Int32)m_horizontalAlignment);
            w.Write((Int32)m_verticalAlignment);

            // BinaryWriter.Write(string) rejects null, so a null text or format is written as an
            // empty string and loads back as empty, not null.
            if (m_text != null)
            {
                w.Write(m_text);
            }
            else 
            {
                w.Write(string.Empty);
            }
            
            // Written as a two-byte unsigned value to match ReadUInt16 in the loader.
            w.Write(m_orientation);
            
            if (m_textFormat != null)
            {
                w.Write(m_textFormat);
            }
            else
            {
                w.Write(string.Empty);
            }
            // FitToBorder comes last, and the loader reads it last through its setter to rebuild
            // the string format.
            w.Write(m_bFitToBorder);
        }

        internal void Load(BinaryReader r, uint graphicVersion)
        {
            // Streams at graphic version 64 or later carry the full layout; older streams carry
            // only the fill style.
            if (graphicVersion >= 64)
            {
                this.LoadLatestVersion(r, graphicVersion);
            }
            else
            {
                this.LoadVersion61(r, graphicVersion);
            }
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            // An existing style is loaded in place; otherwise one is constructed from the stream.
            if (m_textStyle != null)
            {
                m_textStyle.Load(r, graphicVersion);
            }
            else
            {
                m_textStyle = new aaFillStyle(r, graphicVersion);
            }
            
            // If the loaded fill cannot become solid on a solid-only element, a default fill
            // replaces it.
            if (m_bSolidFillOnly)
            {
                if (!aaFillStyle.ConvertToSolidFill(ref m_textStyle, this.m_graphicElement))
                {
                    m_textStyle.Dispose();
                    m_textStyle = new aaFillStyle();
                }
            }
            // When the flag is true, no font block follows and m_font is left as it was. The Font
            // getter ignores it while m_useParentFont is true.
            m_useParentFont = r.ReadBoolean();
            if (!m_useParentFont)
            {
                if (m_font != null)
                {
                    m_font.Dispose();
                }
                // A fresh font is filled from the stream after the previous own font was disposed.
                m_font = new aaFont();
                m_font.Load(r, graphicVersion);
            }
            this.m_wordWrap = r.ReadBoolean();
            m_autoScale = r.ReadBoolean();
            m_expandable = r.ReadBoolean();
            m_readingOrder = (aaReadingOrder)r.ReadInt32();
            m_horizontalAlignment = (StringAlignment)r.ReadInt32();
            m_verticalAlignment = (StringAlignment)r.ReadInt32();
            m_text = r.ReadString();
            m_orientation = r.ReadUInt16();
            m_textFormat = r.ReadString();
            m_bFormatString = m_textFormat.Length > 0;
            
            m_StringType = aaFontStringType.UNKNOWN;
            
            // Uses the same number-then-date formatting as Text. Only FormatException falls back
            // to the raw text; any other exception is rethrown and aborts the load.
            if (m_bFormatString)
            {
                try
                {
                    if (this.m_cultureInfo == null)
                    {
                        this.UpdateCultureInfo();
                    }

                    try
                    {
                        double dbl = double.Parse(this.m_text, this.m_cultureInfo);
                        this.m_formattedText = aaNumericFormatting.FormatNumber(dbl, this.m_textFormat, this.m_cultureInfo);
                    }
                    catch
                    {
                        DateTime dt = this.ConvertToDateTime(this.m_text);
                        this.m_formattedText = aaNumericFormatting.FormatDateTime(dt, this.m_textFormat, aaData.UserDefaultCultureInfo);
                    }
                }
                catch (Exception ex)
                {
                    if (ex is FormatException)
                    {
                        this.m_formattedText = this.m_text;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                this.m_formattedText = this.m_text;
            }

            if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement is aaText && m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
            {
                this.m_textFormat = this.m_text;
            }
            // Recomputed so m_bFormatString matches m_textFormat after the runtime aaText
            // adjustment above.
            this.m_bFormatString = m_textFormat.Length > 0;
            // Reading through the FitToBorder setter rebuilds m_stringFormat from every setting
            // read above.
            this.FitToBorder = r.ReadBoolean();
        }

        private void LoadVersion61(BinaryReader r, uint graphicVersion)
        {
            // Reads only the fill style; every other setting keeps its current value.
            m_textStyle.Load(r, graphicVersion);
        }

        private const string m_xmlAttr_WordWrap = "WordWrap";
        private const string m_xmlAttr_AutoScale = "AutoScale";
        private const string m_xmlAttr_Expandable = "Expandable";
        private const string m_xmlAttr_ReadingOrder = "ReadingOrder";
        private const string m_xmlAttr_HorizontalAlignment = "HorizontalAlignment";
        private const string m_xmlAttr_VerticalAlignment = "VerticalAlignment";
        private const string m_xmlAttr_Orientation = "Orientation";
        private const string m_xmlAttr_TextFormat = "TextFormat";
        private const string m_xmlAttr_FitToBorder = "FitToBorder";

        /// <summary>
        /// Writes the text layout the binary form keeps (wrap, auto-scale, expand, reading order,
        /// alignment, orientation, format, fit to border) as attributes of the element's node.
        /// </summary>
        internal void SaveLayout(XmlDocument doc, XmlNode elementNode)
        {
            if (doc == null || elementNode == null)
                return;
            // bool.ToString writes "True" or "False", which bool.Parse in LoadLayout reads back.
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_WordWrap, m_wordWrap.ToString());
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_AutoScale, m_autoScale.ToString());
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_Expandable, m_expandable.ToString());
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_ReadingOrder, m_readingOrder.ToString());
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_HorizontalAlignment, m_horizontalAlignment.ToString());
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_VerticalAlignment, m_verticalAlignment.ToString());
            // The invariant culture makes the number read back the same under any current culture.
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_Orientation, m_orientation.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // An empty format is not written, so LoadLayout finds no attribute and keeps the
            // current format.
            if (!string.IsNullOrEmpty(m_textFormat))
                aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_TextFormat, m_textFormat);
            aaGraphicElement.SetXmlAttribute(doc, elementNode, m_xmlAttr_FitToBorder, m_bFitToBorder.ToString());
        }

        /// <summary>Reads what SaveLayout wrote; a missing attribute keeps the current setting.</summary>
        internal void LoadLayout(XmlNode elementNode)
        {
            if (elementNode == null)
                return;
            string value;
            // bool.Parse, Enum.Parse and ushort.Parse throw on an attribute that is present but
            // unreadable. Enum names match regardless of case.
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_WordWrap)) != null)
                m_wordWrap = bool.Parse(value);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_AutoScale)) != null)
                m_autoScale = bool.Parse(value);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_Expandable)) != null)
                m_expandable = bool.Parse(value);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_ReadingOrder)) != null)
                m_readingOrder = (aaReadingOrder)Enum.Parse(typeof(aaReadingOrder), value, true);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_HorizontalAlignment)) != null)
                m_horizontalAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), value, true);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_VerticalAlignment)) != null)
                m_verticalAlignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), value, true);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_Orientation)) != null)
                m_orientation = ushort.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_TextFormat)) != null)
            {
                m_textFormat = value;
                m_bFormatString = m_textFormat.Length > 0;
            }
            if ((value = aaGraphicElement.GetXmlAttribute(elementNode, m_xmlAttr_FitToBorder)) != null)
                m_bFitToBorder = bool.Parse(value);
            // As after a binary load: the string format follows the settings just read.
            UpdateStringFormat();
        }

        public virtual void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // Writes only the fill style, as a child element named by m_xmlAttribute_TextStyle.
            // Nothing is written when the node, the document or the style is missing.
            if (doc == null || node == null)
            {
                return;
            }

            if (m_textStyle != null)
            {
                XmlElement elmTextStyle = doc.CreateElement(m_xmlAttribute_TextStyle); 
                m_textStyle.Save(doc, elmTextStyle, eFormat);
                node.AppendChild(elmTextStyle);
            }
        }

        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            // Any graphicVersion of 1 or more uses the same reader; version 0 reads nothing.
            if(graphicVersion>=1)
            {
                this.LoadLatestVersion(node, graphicVersion);
            }
        }

        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }

            // A missing TextStyle child leaves the current style untouched.
            XmlElement elmTextStyle = node.SelectSingleNode(m_xmlAttribute_TextStyle) as XmlElement;
            if (elmTextStyle != null)
            {
                if (m_textStyle == null)
                {
                    m_textStyle = new aaFillStyle();
                }

                if (m_textStyle != null)
                {
                    m_textStyle.Load(elmTextStyle, graphicVersion);
                }

                // Applies the same solid-only conversion as the binary loader, with a default fill
                // if conversion fails.
                if (m_bSolidFillOnly)
                {
                    if (!aaFillStyle.ConvertToSolidFill(ref m_textStyle, this.m_graphicElement))
                    {
                        m_textStyle.Dispose();
                        m_textStyle = new aaFillStyle();
                    }
                }
            }
        }
        #endregion
    }
}
