using System;
using System.Drawing;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Settings of the host window that the elements follow: its background colour.
    /// </summary>
    public class aaAmbientData
    {
        private Color m_windowBkColor = SystemColors.Window;

        /// <summary>Raised when the window background colour changes.</summary>
        public event EventHandler WindowBkColorChanged;

        public Color WindowBkColor
        {
            get { return m_windowBkColor; }
            set
            {
                if (m_windowBkColor != value)
                {
                    m_windowBkColor = value;
                    if (WindowBkColorChanged != null)
                    {
                        WindowBkColorChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Settings the host shares with every graphic it shows: locales, script and scan timing,
    /// blink rates, the hover halo, whether scripts run, and the texts of the messages and
    /// tooltips the elements show. The host creates one and hands it to the containers; the
    /// defaults suit a running graphic.
    /// </summary>
    public class aaSharedAmbientData : aaAmbientData
    {
        /// <summary>Element properties that make up the line style.</summary>
        public string[] m_lineStylePropertyNames = { "LineColor", "LineWeight", "LinePattern", "LineStyle" };
        /// <summary>Element properties that make up the fill.</summary>
        public string[] m_fillPropertyNames = { "FillColor", "FillStyle", "UnfilledColor", "FillBehavior", "FillOrientation",
            "HorizontalPercentFill", "VerticalPercentFill", "HorizontalDirection", "VerticalDirection" };
        /// <summary>Element properties that make up the text style.</summary>
        public string[] m_textStylePropertyNames = { "TextColor", "TextStyle", "Font", "TextFormat", "Alignment" };
        /// <summary>Element properties that exist only at run time.</summary>
        public string[] m_rutimePropertyNames = { "Visible", "Enabled", "Blink" };

        /// <summary>Locales configured for the graphics, with the font of each.</summary>
        public int[] m_lcidList = new int[0];
        public string[] m_fontNameList = new string[0];

        /// <summary>Time a script may run, in milliseconds.</summary>
        public long m_lScriptTimeOut = 5000;

        public Color m_userHoverColor = Color.Yellow;
        public bool m_bShowHalo = true;
        public bool m_bShowHaloForClientControls = true;
        public bool m_bHaloFollowsShape;

        public aaSharedAmbientData()
        {
            DefaultLocaleId = -1;
            CurrentLocaleId = 0;
            LogicRunning = true;
            ScanPeriod = 1000;
            BlinkFreqSlow = 1000;
            BlinkFreqMedium = 500;
            BlinkFreqFast = 250;
        }

        /// <summary>Locale a graphic opens in; -1 for its own primary locale.</summary>
        public int DefaultLocaleId { get; set; }
        /// <summary>Locale shown now; 0 for none chosen.</summary>
        public int CurrentLocaleId { get; set; }

        /// <summary>False while the host stops the graphics' scripts.</summary>
        public bool LogicRunning { get; set; }
        /// <summary>A click on an element with a touch action beeps.</summary>
        public bool BeepOnTouch { get; set; }
        /// <summary>Key scripts run only for the element under the mouse.</summary>
        public bool MouseMustBeOnObjectForOnKeyUp { get; set; }

        /// <summary>Data scan period of the subscriptions, in milliseconds.</summary>
        public long ScanPeriod { get; set; }
        /// <summary>Blink periods, in milliseconds.</summary>
        public long BlinkFreqSlow { get; set; }
        public long BlinkFreqMedium { get; set; }
        public long BlinkFreqFast { get; set; }

        public bool ShowHalo
        {
            get { return m_bShowHalo; }
            set { m_bShowHalo = value; }
        }

        public bool HaloFollowsShape
        {
            get { return m_bHaloFollowsShape; }
            set { m_bHaloFollowsShape = value; }
        }

        private static string Text(string name)
        {
            return aaGraphicLibraryResource.GetString(name);
        }

        public string XRangeArgumentMsg { get { return Text("SharedAmbientData.XRangeArgumentMsg"); } }
        public string YRangeArgumentMsg { get { return Text("SharedAmbientData.YRangeArgumentMsg"); } }
        public string WidthRangeArgumentMsg { get { return Text("SharedAmbientData.WidthRangeArgumentMsg"); } }
        public string HeightRangeArgumentMsg { get { return Text("SharedAmbientData.HeightRangeArgumentMsg"); } }
        public string WidthGreaterThanZeroArgumentMsg { get { return Text("SharedAmbientData.WidthGreaterThanZeroArgumentMsg"); } }
        public string HeightGreaterThanZeroArgumentMsg { get { return Text("SharedAmbientData.HeightGreaterThanZeroArgumentMsg"); } }
        public string LocationXArgumentMsg { get { return Text("SharedAmbientData.LocationXArgumentMsg"); } }
        public string LocationYArgumentMsg { get { return Text("SharedAmbientData.LocationYArgumentMsg"); } }
        public string PercentFillValidRangeMsg { get { return Text("SharedAmbientData.PercentFillValidRangeMsg"); } }
        public string TabOrderValidRangeMsg { get { return Text("SharedAmbientData.TabOrderValidRangeMsg"); } }
        public string OrientationValidRangeMsg { get { return Text("SharedAmbientData.OrientationValidRangeMsg"); } }
        public string GradientCreationErrorInvalidNumberOfColorsMsg { get { return Text("SharedAmbientData.GradientCreationErrorInvalidNumberOfColorsMsg"); } }
        public string GraphicElementNameMsg { get { return Text("SharedAmbientData.GraphicElementNameMsg"); } }
        public string AutoWithNoImageMsg { get { return Text("SharedAmbientData.AutoWithNoImageMsg"); } }

        public string ToolTipTextGraphicMsg { get { return Text("SharedAmbientData.ToolTipTextGraphicMsg"); } }
        public string ToolTipTextEnabledMsg { get { return Text("SharedAmbientData.ToolTipTextEnabledMsg"); } }
        public string ToolTipTextObjectMsg { get { return Text("SharedAmbientData.ToolTipTextObjectMsg"); } }
        public string ToolTipTextAnimationTypeMsg { get { return Text("SharedAmbientData.ToolTipTextAnimationTypeMsg"); } }
        public string ToolTipTextShortcutKeyMsg { get { return Text("SharedAmbientData.ToolTipTextShortcutKeyMsg"); } }
        public string ToolTipTextAttributeTagMsg { get { return Text("SharedAmbientData.ToolTipTextAttributeTagMsg"); } }
        public string ToolTipTextValueMsg { get { return Text("SharedAmbientData.ToolTipTextValueMsg"); } }
        public string ToolTipTextWritePendingValueMsg { get { return Text("SharedAmbientData.ToolTipTextWritePendingValueMsg"); } }
        public string ToolTipTextQualityMsg { get { return Text("SharedAmbientData.ToolTipTextQualityMsg"); } }
        public string ToolTipTextStatusMsg { get { return Text("SharedAmbientData.ToolTipTextStatusMsg"); } }
    }
}
