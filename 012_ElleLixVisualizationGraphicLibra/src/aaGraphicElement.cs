using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;

#region Xml namespaces
using System.Xml;
using System.Xml.Schema;
#endregion

using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security.Cryptography;

using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Primary base class for all ElleLix graphic elements. This base class provides methods and members common to all ElleLix graphics
    /// </summary>
    /// <!-- THIS IS A BASE GRAPHIC ELEMENT CLASS -->
    [DefaultProperty("Name")]
    public abstract partial class aaGraphicElement  : ICloneable, IDisposable, ICustomTypeDescriptor, ElleLix.Scripting.IScriptable2, ElleLix.Scripting.IScriptable, IArrangedElement  
    {
        #region Constants
        /// <summary>
        /// Minimum hit test size
        /// </summary>
        internal const int cMinimumHitTestSize = 6;

        /// <summary>
        /// This is the inner offset used for the status border.
        /// </summary>
        protected const int StatusBorderInnerOffset = 4;

        /// <summary>
        /// Minimum element values for setting values
        /// </summary>
        public const float MIN_ELEMENT_VALUE = -2000; 

        /// <summary>
        /// Maximum element values for setting values
        /// </summary>
        public const float MAX_ELEMENT_VALUE = 2000;

        /// <summary>
        /// Minimum element transparency value.
        /// </summary>
        public const int MIN_TRANSPARENCY_VALUE = 0;

        /// <summary>
        /// Maximum element transparency value.
        /// </summary>
        public const int MAX_TRANSPARENCY_VALUE = 100;

        /// <summary>
        /// xml x attribute string
        /// </summary>
        private const string m_xmlAttr_X = "Left";

        /// <summary>
        /// xml y attribute string
        /// </summary>
        private const string m_xmlAttr_Y = "Top";

        /// <summary>
        /// xml Width attribute string
        /// </summary>
        private const string m_xmlAttr_Width = "Width";

        /// <summary>
        /// xml Height attribute string
        /// </summary>
        private const string m_xmlAttr_Height = "Height";

        /// <summary>
        /// xml HasTransform attribute string
        /// </summary>
        private const string m_xmlAttr_HasTransform = "HasTransform";

        /// <summary>
        /// xml Transform_0 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_0 = "Transform_0";

        /// <summary>
        /// xml Transform_1 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_1 = "Transform_1";

        /// <summary>
        /// xml Transform_2 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_2 = "Transform_2";

        /// <summary>
        /// xml Transform_3 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_3 = "Transform_3";

        /// <summary>
        /// xml Transform_4 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_4 = "Transform_4";

        /// <summary>
        /// xml Transform_5 attribute string
        /// </summary>
        private const string m_xmlAttr_Transform_5 = "Transform_5";

        /// <summary>
        /// xml Enabled attribute string
        /// </summary>
        private const string m_xmlAttr_Enabled = "Enabled";

        /// <summary>
        /// xml Locked attribute string
        /// </summary>
        private const string m_xmlAttr_Locked = "Locked";

        /// <summary>
        /// xml Name attribute string
        /// </summary>
        private const string m_xmlAttr_Name = "Name";

        /// <summary>
        /// xml TabStop attribute string
        /// </summary>
        private const string m_xmlAttr_TabStop = "TabStop";
        
        /// <summary>
        /// xml TabOrder attribute string
        /// </summary>
        private const string m_xmlAttr_TabOrder = "TabOrder";

        /// <summary>
        /// xml Visible attribute string
        /// </summary>
        private const string m_xmlAttr_Visible = "Visible";

        /// <summary>
        /// xml ElementID attribute string
        /// </summary>
        private const string m_xmlAttr_ElementID = "ElementID";

        /// <summary>
        /// xml Square attribute string
        /// </summary>
        private const string m_xmlAttr_Square = "Square";

        /// <summary>
        /// xml OriginOffsetRatioX attribute string
        /// </summary>
        private const string m_xmlAttr_OriginOffsetRatioX = "OriginX";

        /// <summary>
        /// xml OriginOffsetRatioX attribute string
        /// </summary>
        private const string m_xmlAttr_OriginOffsetRatioY = "OriginY";

        /// <summary>
        /// xml HasFillStyleData attribute string
        /// </summary>
        private const string m_xmlAttr_HasFillStyleData = "HasFillStyleData";

        /// <summary>
        /// xml HasLineStyleData attribute string
        /// </summary>
        private const string m_xmlAttr_HasLineStyleData = "HasLineStyleData";

        /// <summary>
        /// xml HasTextStyleData attribute string
        /// </summary>
        private const string m_xmlAttr_HasTextStyleData = "HasTextStyleData";

        /// <summary>
        /// xml HasTextStyleData attribute string
        /// </summary>
        private const string m_xmlElement_FillStyleData = "FillStyleData";

        /// <summary>
        /// xml HasTextStyleData attribute string
        /// </summary>
        private const string m_xmlElement_LineStyleData = "LineStyleData";

        /// <summary>
        /// xml HasTextStyleData attribute string
        /// </summary>
        private const string m_xmlElement_TextStyleData = "TextStyleData";

        /// <summary>
        /// xml HasAnimations attribute string
        /// </summary>
        private const string m_xmlAttr_AnimationCount = "AnimationCount";

        /// <summary>
        /// xml Animations element string
        /// </summary>
        private const string m_xmlElement_Animations = "Animations";

        /// <summary>
        /// xml HasPropertyValueData attribute string
        /// </summary>
        private const string m_xmlAttr_HasPropertyValueData = "HasPropertyValueData";

        /// <summary>
        /// xml PropertyValueData element string
        /// </summary>
        private const string m_xmlElement_PropertyValueData = "PropertyValueData";

        /// <summary>
        /// xml Transparency attribute string
        /// </summary>
        private const string m_xmlAttr_Transparency = "Transparency";

        /// <summary>
        /// xml Dock attribute string
        /// </summary>
        private const string m_xmlAttr_Dock = "Dock";

        /// <summary>
        /// xml AutoSize attribute string
        /// </summary>
        private const string m_xmlAttr_AutoSize = "AutoSize";

        /// <summary>
        /// xml AutoSize attribute string
        /// </summary>
        private const string m_xmlAttr_AutoSizeMode = "AutoSizeMode";

        /// <summary>
        /// xml Anchor attribute string
        /// </summary>
        private const string m_xmlAttr_Anchor = "Anchor";
        #endregion Constants

        #region Private and Protected Data Members

        /// <summary>
        /// m_container is null when no container owns the element, so each use of it is guarded by
        /// a null check.
        /// </summary>
        internal aaGraphicContainer m_container; // null if container does not own this element
        protected aaGraphicAttributeManager m_graphicAttributeManager;
        protected aaRuntimePropertyManager m_runtimePropertyManager;
        protected List<aaGraphicAttributeCustomProperty> m_graphicAttributePropertiesList;
        protected Dictionary<string, aaGraphicAttribute> m_resolvedGraphicAttributesCache;
        protected bool m_updateGraphicAttributeList;

        internal aaGraphicElementType m_type;
        protected aaGraphicContainer m_owningContainer;
        protected aaSharedAmbientData m_sharedAmbientData;

        /// <summary> The name of the graphic element </summary>
        protected internal string m_name;
        internal string m_hierarchicalName = string.Empty;
        internal Bitmap m_bmpGradientSnapShot;

        /// <summary>
        /// If the element ID is found to be duplicate of an existing element's ID,
        /// the DuplicateID_NEW is what this element will have
        /// as it will complete the loading rest of the properties
        /// </summary>
        internal uint m_duplicateIDFixup_NEW_ElementID;

        /// <summary>
        /// If the element ID is found to be duplicate of an existing element's ID,
        /// the DuplicateID_OLD is what this element had
        /// at the time when the duplicate element was being loaded
        /// </summary>
        internal uint m_duplicateIDFixup_OLD_ElementID;

        /// <summary>
        /// Little handle that the user grabs to rotate the element.
        /// </summary>
        protected PointF m_rotationGrabHandle = PointF.Empty;

        /// <summary>
        /// Determines if the element will be visible or not. 
        /// </summary>
        internal bool m_visible;

        /// <summary>
        /// Determines whether the element will be enabled or not
        /// </summary>
        protected bool m_enabled;
        /// <summary>
        /// The enabled state inherited from the parent is tracked separately from the element's own
        /// m_enabled.
        /// </summary>
        protected bool m_parentEnabled = true;

        // Populated only when the element is within a composite graphic.
        internal int m_tabOrder;
        protected bool m_tabStop = true;

        // Determines whether the element will be editable or not. Can be changed at runtime!
        protected bool m_locked;

        internal aaAnimationList m_animations;
        internal bool m_suspendPropertyChangeEvents;
        
        /// <summary>
        /// This is a nesting count for suspended property-change events. It pairs with the flag
        /// above.
        /// </summary>
        protected int m_suspendPropertyChangeEventCount;

        protected bool m_processCustomPropertiesOnPropertySet = true;

        // Should be a unique ID
        protected uint m_elementId;

        private aaToolTipWindow m_toolTip;
        
        protected bool m_square;
        protected bool m_maintainAspectRatio;
        protected float m_heightWidthRatio;

        protected bool m_ignoreLocked;
        
        internal DockStyle m_dock;
        internal AnchorStyles m_anchor;
        internal bool m_autoSize;
        /// <summary>
        /// GrowOnly is the default, which matches WinForms AutoSizeMode semantics.
        /// </summary>
        internal AutoSizeMode m_autoSizeMode = AutoSizeMode.GrowOnly;

        /// <summary>Indicates whether the color fill property is configured in the appearance editor</summary>
        private int m_cachedHasColorFill = -1;

        /// <summary>Indicates whether the color line property is configured in the appearance editor</summary>
        private int m_cachedHasColorLine = -1;

        /// <summary>Indicates whether the color text property is configured in the appearance editor</summary>
        private int m_cachedHasColorText = -1;

        //List containing a second copy of the fill data, line data and text data for this element.  
        //This array is used to check to see if styles (besides the current style) are being referenced 
        //and and if so, will help to determine which styles to copy when this element is cloned.
        internal aaFillStyleData m_fillStyleData;
        internal aaLineStyleData m_lineStyleData;
        internal aaTextStyleData m_textStyleData;

        protected int m_transparency;

        protected PropertyDescriptorCollection m_propertyDescriptors;

        /// <summary>
        /// New X offset to calculate delta offset from the previous one
        /// </summary>
        protected float m_newXOffset;

        /// <summary>
        /// New Y offset to calculate delta offset from the previous one
        /// </summary>
        protected float m_newYOffset;

        /// <summary>
        /// New X offset to calculate delta offset from the (0,0) origin coordinate
        /// </summary>
        protected float m_zeroWidthBase;

        /// <summary>
        /// New Y offset to calculate delta offset from the (0,0) origin coordinate
        /// </summary>
        protected float m_zeroHeightBase;

        /// <summary>
        /// Original element height
        /// </summary>
        protected float m_originalHeight;

        /// <summary>
        /// Original element width
        /// </summary>
        protected float m_originalWidth;

        internal bool m_supressAnchorDistanceUpdate;
        internal bool m_supressAnchorLayout;
        internal bool m_drawFlag;
        protected internal bool m_isCloning;
        internal string m_tooltipText = string.Empty;
        internal bool m_hasBlinkAnimation;
        internal bool m_applyingSS;
        internal bool m_switchingLocales;

        #region Graphical attribute variables

        protected int m_oldStatusOutlineThickness;
    
        /// <summary>
        /// Coordinates based on origin location
        /// </summary>
        internal aaRectangleStruct  m_baseRect;

        /// <summary>
        /// Local Coordinates
        /// </summary>
        internal aaRectangleStruct m_baseRectLocal;

        /// <summary>
        /// These are four-corner arrays. Index 0 and index 2 are opposite corners, as the
        /// AbsoluteOrigin centre calculation shows.
        /// </summary>
        protected aaPointF[] m_baseRectPts = new aaPointF[4];

        internal aaPointF[] m_baseRectLocalPts = new aaPointF[4];

        protected aaPointF[] m_boundingPoints = new aaPointF[4];

        protected aaPointF[] m_tempCornerPoints = new aaPointF[4];

        private aaMatrix m_rftLocal;
 
        internal aaMatrix m_rft;

        private float[] m_rftOriginalElements;

        private aaMatrix m_rftOriginalInverse;

        internal aaRectangleStruct m_boundingRect;

        /// <summary>
        /// This is used by classes outside of this hierarchy whose constructors require
        /// flattened bezier curve points. For instance, this could be used by the groups
        /// to form a bounding path for collision detection.
        /// </summary>
        protected PointF[] m_flattenControlPoints;

        protected internal aaRectangleStruct m_visualBounds;

        protected internal aaRectangleStruct m_invalidateRect;             
      
        protected aaRectangleStruct m_originalBaseRect;
		protected aaRectangleStruct m_preDockingBaseRect;
		protected aaRectangleStruct m_baseVisualBounds;

        internal aaRectangleStruct m_boundsRelativeToOwningContainer;

        /// <summary>
        /// When this is set, m_boundsRelativeToOwningContainer is stale and has to be recomputed.
        /// </summary>
        internal bool m_relativeBoundsDirty;

        /// <summary>
        /// Angle of rotation.
        /// </summary>
        internal float m_angle;        
        /// <summary>
        /// Local copy of the angle
        /// </summary>
        internal float m_angleLocal;
        /// <summary>
        /// Local original copy of the angle used in calculating MXdataChangeInfo
        /// </summary>
        internal float m_angleLocalOriginal;

        /// <summary>
        /// Centroid of the Graphic Element's Default Bounds. This is the point used to rotate an object about.
        /// </summary>
        internal PointF m_originOffsetRatio = PointF.Empty;
        protected PointF m_originOffset = PointF.Empty;
        /// <summary>
        /// Absolute (document coordinates) origin.
        /// </summary>
        protected PointF m_absoluteOrigin = PointF.Empty;
        /// <summary>
        /// This is the local-coordinate counterpart of m_absoluteOrigin.
        /// </summary>
        internal PointF m_absoluteOriginLocal;

        /// <summary>
        /// If the shape is open don't draw a closing line.
        /// </summary>
        protected bool m_isOpenShape = false;

        protected bool m_endPointsSwapped;

        protected GraphicsPath m_transformedPath;
        protected GraphicsPath m_transformedOutlinePath;
        private GraphicsPath m_visualPath;

        internal bool m_isPathChild;

        #endregion // Graphical attribute variables

        #region run-time class data members ***********************************

        /// <summary>
        /// These regions are GDI+ objects owned by the element and released in Dispose.
        /// </summary>
        private Region m_statusBorder;
        private Region m_highlightBorder;
        // Flag indicating that a Write User Input has been detected.
        internal bool m_userInputWritePending = false;
        internal bool m_previousUserInputWritePending = false;
        // value of the write pending.
        internal string m_writePendingValue;
        // List of Chnages that are involved with Writes.
        protected List<int> m_listActiveDataWrites;
        // Flag indicating if this object wishes to receive Mouse down notifications at Runtime.
        internal bool m_wantsMouseDownEvents = false;

        /// <summary>Graphic element render state. The element itself doesn't know when it's in 
        /// selected or hover state, only the container does this.</summary>
        internal aaGraphicElementState m_graphicElementState;

        /// <summary>Error state set by the container.</summary>
        internal aaErrorState m_errorState;
        internal aaErrorState m_previousErrorState;

        /// <summary>Transitory error state set by the container.</summary>
        internal aaTransitoryErrorState m_transErrorState;
        internal aaTransitoryErrorState m_previousTransErrorState;
        /// <summary>
        /// This timer is hooked to OnTimerTick. Dispose stops it and unhooks it before disposing.
        /// </summary>
        protected Timer m_showTransStateTimer;

        /// <summary>Data quality set by the container.</summary>
        internal ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality m_dataQuality;
        /// <summary>Previous data quality set by the container.</summary>
        internal ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality m_previousDataQuality;

        /// <summary>Individual attribute quality from the last data change.
        /// This attribute is only set at runtime from the container for items that are not
        /// buffered. It is intended to be used by buffered items to determine actual quality when a new 
        /// value is set by the frameworks from the specified buffer item.</summary>
        protected aaQuality m_runtimeMxDataQuality;

        /// <summary>The elements current state from the last data update from the framework.</summary>
        internal aaState m_state;

        /// <summary>Indicating whether the element is secured write be verified.</summary>
        internal bool m_IsSecuredVerifiedWrite;

        /// <summary>Indicates whether the element is sliding or not</summary>
        internal bool m_IsSliding;

        /// <summary>Cached line color (to use with animations).</summary>
        internal Pen m_parentLineColor;

        /// <summary>Whether to use the cached line color.</summary>
        internal bool m_useParentLineColor;

        internal int m_parentLineWeight;

        internal bool m_useParentLineWeight;

        /// <summary>
        /// Undefined means no parent line pattern override is in effect.
        /// </summary>
        internal aaLinePattern m_parentLinePattern = aaLinePattern.Undefined;

        internal bool m_useParentLinePattern;

        /// <summary>Cached text color (to use with animations).</summary>
        internal Brush m_parentTextColor;

        /// <summary>Whether to use the cached text color.</summary>
        internal bool m_useParentTextColor;

        /// <summary>Cached text font (to use with animations).</summary>
        internal Font m_parentTextFont;

        /// <summary>Whether to use the cached text font.</summary>
        internal bool m_useParentTextFont;

        /// <summary>Cached status text font (to use with animations).</summary>
        internal Font m_parentStatusTextFont;

        /// <summary>Whether to use the cached status text font.</summary>
        internal bool m_useParentStatusTextFont;

        /// <summary>Cached fill brush (to use with animations).</summary>
        internal Brush m_parentFillColor;

        /// <summary>Whether to use the cached fill brush.</summary>
        internal bool m_useParentFillColor;

        /// <summary>
        /// Color change fill animation if the animation has been 
        /// configured and is active.  This is used to determine the color
        /// to entune a particular status for status objects whose status
        /// properties refer to the current fill color.
        /// </summary>
        internal aaColorChangeFillAnimation m_fillColorAnimation = null;

        /// <summary>
        /// Color change line animation if the animation has been 
        /// configured and is active.  This is used to determine the color
        /// to entune a particular status for status objects whose status
        /// properties refer to the current line color.
        /// </summary>
        internal aaColorChangeLineAnimation m_lineColorAnimation = null;

        /// <summary>
        /// Color change text animation if the animation has been 
        /// configured and is active.  This is used to determine the color
        /// to entune a particular status for status objects whose status
        /// properties refer to the current text color.
        /// </summary>
        internal aaColorChangeTextAnimation m_textColorAnimation = null;

        /// <summary>
        /// Use text if parent container animation is turned off.  This is
        /// used to put the status text back on objects when the animations are
        /// turned off.
        /// </summary>
        internal bool m_useParentText = false;

        /// <summary>
        /// Use text formatting if the configuration editor is turned off a
        /// this is used to restore the text formatting for an entire object.
        /// </summary>
        internal bool m_useParentTextFormat = false;
        internal string m_parentTextFormat = string.Empty;

        internal bool m_useRenderingOptimization = true;

        /// <summary>
        /// This starts out true so the status resources are built on the first render.
        /// </summary>
        internal bool m_statusDirty = true;

        // Local resources (optimized for acyclic access)

        // For Brush resources, this is a handle to the final color, insensitive to the
        // current ForeColor of the user control or any other parent. This handle only
        // is changed when the QualityStatus is certain. If the AlarmHistory is undefined
        // or invalid, then we do not change the borderBrush.

        /// <summary> Brush for alarm status fill. </summary>
        internal Brush m_statusFillBrush;
        /// <summary> Brush for alarm status blink fill. </summary>
        internal Brush m_statusBlinkFillBrush;
        /// <summary> Brush for alarm status text. </summary>
        internal Brush m_statusTextBrush;
        /// <summary> Brush for alarm status blink text. </summary>
        internal Brush m_statusBlinkTextBrush;
        /// <summary> Pen for alarm status outline. </summary>
        internal Pen m_statusPen;
        /// <summary> Pen for alarm status blink outline. </summary>
        internal Pen m_statusBlinkPen;
        /// <summary> Pen for alarm blink outline. </summary>
        internal Pen m_outlineBlinkPen;
        /// <summary> Pen for outline. </summary>
        internal Pen m_outlinePen;

        /// <summary> Pixels by which the outer region is extended to form the border region. </summary>
        protected int m_borderFrameThickness;

        // Quality component of StatusQuality -- whether the StatusBrush is up to date
        // because the QualityStatus has changed
        internal protected bool m_qualityStatusInfoUpdated = false;
        
        // The following are member variables that are property of the MxAttributeAlarmHistory
 
        /// <summary> AAFillType for alarm status fill. </summary>
        internal aaFillType m_statusFillType;
        /// <summary> AAFillType for alarm status blink fill. </summary>
        internal aaFillType m_statusBlinkFillType;
        /// <summary> AAFillType for alarm status text. </summary>
        internal aaFillType m_statusTextType;
        /// <summary> AAFillType for alarm status blink text. </summary>
        internal aaFillType m_statusBlinkTextType;

        /// <summary> Gradient fill for alarm status fill. </summary>
        internal aaGradientFill m_statusFillGradientFill;
        /// <summary> Gradient fill for alarm status blink fill. </summary>
        internal aaGradientFill m_statusBlinkFillGradientFill;
        /// <summary> Gradient fill for alarm status text. </summary>
        internal aaGradientFill m_statusTextGradientFill;
        /// <summary> Gradient fill for alarm status blink text. </summary>
        internal aaGradientFill m_statusBlinkTextGradientFill;

        internal aaCompileContext m_runtimeCompileContext;

        /// <summary>Locally cached data information for this element so that it doesn't have
        /// to be retrieved from the container on each redraw. The container should never be slowed down
        /// at redraw time...</summary>
        protected aaData m_dataValue = null;

        /// <summary>
        /// Dispose sets this flag after it has released every resource.
        /// </summary>
        private bool m_disposed;
        
        /// <summary>List containing two string values that correspond to what is being blinked 
        /// on an object. The value represents the property name and the index tells you if the value is in front.
        /// NOTE:This is not necessarily the desired status behavior of objects, but the only way that the checkin
        /// is working right now.
        /// </summary>
        internal ArrayList m_aaStatusList;

        #endregion

        #endregion // Private and Protected Data Members

        #region MessageBeep Support
        
        /// <summary>
        /// The system's beep, played through the managed sound API (no user32 off Windows).
        /// </summary>
        public static bool MessageBeep(int type)
        {
            System.Media.SystemSounds.Beep.Play();
            return true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised when the name of the graphic element changes.
        /// </summary>
        public event aaGraphicElementNameChangedEventHandler GraphicElementNameChangedEvent;

        #endregion // Events

        #region Drawing

        /// <summary>
        /// Draws the element on the given graphics surface.
        /// </summary>
        /// <param name="g">The graphics surface to draw on</param>
        public abstract void Draw(Graphics g);

        #endregion // Drawing
        
        #region Constructor / Destructor

        /// <summary>
        /// default constructor to create an element
        /// </summary>
        public aaGraphicElement()
        {
            // New elements start visible, enabled and unnamed. They stay in Initializing error
            // state with Unknown quality until the container supplies live data.
            m_visible = true;
            m_enabled = true;
            m_name = string.Empty;
            m_graphicElementState = aaGraphicElementState.Normal;
            m_errorState = aaErrorState.Initializing;
            m_transErrorState = aaTransitoryErrorState.None;
            m_previousTransErrorState = aaTransitoryErrorState.None;
            m_previousErrorState = aaErrorState.Initializing;
            m_dataQuality = ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality.Unknown;
            m_writePendingValue = string.Empty;
            m_state = aaState.Up;

            // Style data is initialized last, after the state fields above have their defaults.
            InitializeStyles();
        }

        /// <summary>
        /// Factory method that must be implemented by derived classes. This method should simply
        /// create a new instance of the derived class.
        /// </summary>
        /// <returns>A new instance of the element</returns>
        protected virtual aaGraphicElement CreateElement()
        {
            // This base implementation returns null, so any cloning that depends on CreateElement
            // needs a derived override.
            return null;
        }

        /// <summary>
        /// Allows the derived class to add additional
        /// functionality after cloning. This method is called for every class in the
        /// element hierarchy after the root cloning is complete.
        /// </summary>
        /// <param name="clone">The newly created element</param>
        protected internal virtual void Cloned(aaGraphicElement clone)
        {
            if(clone != null)
            {
                // A clone shares its container and ambient data by reference. They are not copied.
                clone.m_container = m_container;
                clone.m_sharedAmbientData = m_sharedAmbientData;
                // The copy was loaded through the versioned Load, which leaves the derived
                // geometry (bounds, angle, origin) to the caller.
                clone.InitializeCalculatedGeometry();
            }
        }

        ~aaGraphicElement()
        {
            // The finalizer only runs when Dispose was never called, because Dispose suppresses
            // finalization. It logs the element type as a missed disposal and frees nothing.
            aaVisLogger.LogDisposeError(GetType());
        }
        #endregion  // Constructor / Destructor

        #region IDisposable Members
        /// <summary>
        /// Derived classes should release their own resources first and then call this method. It
        /// clears each owned resource and nulls the reference, so a second call finds nothing left
        /// to release.
        /// </summary>
        public virtual void Dispose()
        {
            // base should always be called first - a cleanly derived class should do cleanup during the
            // reverse order of construction, i.e. their own, then call the base class method
            // Protect against possible calls from the derived class
            m_sharedAmbientData = null;
            // Dispose nulls the name, so name-based lookups on a disposed element see null rather
            // than an empty string.
            m_name = null;

            // animations must be disposed at destructor time
            if (m_animations != null)
            {
                // Animations are disposed before the attribute and property managers.
                m_animations.Dispose();
                m_animations = null;
            }

            if (m_resolvedGraphicAttributesCache != null)
            {
                m_resolvedGraphicAttributesCache.Clear();
                m_resolvedGraphicAttributesCache = null;
            }

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.Dispose();
                m_graphicAttributeManager = null;
            }

            if (m_runtimePropertyManager != null)
            {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }

            if (m_rft != null)
            {
                m_rft.Dispose();
                m_rft = null;
            }

            if (m_rftLocal != null)
            {
                m_rftLocal.Dispose();
                m_rftLocal = null;
            }

            if (m_rftOriginalInverse != null)
            {
                m_rftOriginalInverse.Dispose();
                m_rftOriginalInverse = null;
            }

            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }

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

            if (m_statusFillBrush != null)
            {
                m_statusFillBrush.Dispose();
                m_statusFillBrush = null;
            }
            if (m_statusBlinkFillBrush != null)
            {
                m_statusBlinkFillBrush.Dispose();
                m_statusBlinkFillBrush = null;
            }
            if (m_statusTextBrush != null)
            {
                m_statusTextBrush.Dispose();
                m_statusTextBrush = null;
            }
            if (m_statusBlinkTextBrush != null)
            {
                m_statusBlinkTextBrush.Dispose();
                m_statusBlinkTextBrush = null;
            }
            if (m_statusPen != null)
            {
                m_statusPen.Dispose();
                m_statusPen = null;
            }
            if (m_statusBlinkPen != null)
            {
                m_statusBlinkPen.Dispose();
                m_statusBlinkPen = null;
            }
            if (m_outlineBlinkPen != null)
            {
                m_outlineBlinkPen.Dispose();
                m_outlineBlinkPen = null;
            }
            if (m_outlinePen != null)
            {
                m_outlinePen.Dispose();
                m_outlinePen = null;
            }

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

            if (m_fillStyleData != null)
            {
                m_fillStyleData.Dispose();
                m_fillStyleData = null;
            }

            if (m_lineStyleData != null)
            {
                m_lineStyleData.Dispose();
                m_lineStyleData = null;
            }

            if (m_textStyleData != null)
            {
                m_textStyleData.Dispose();
                m_textStyleData = null;
            }

            if (m_showTransStateTimer != null)
            {
                // Do not stop the timer if the element is the root element of the container.
                // This Stop() call may force the timer event to be fired later, causing
                // the previous element to be updated with the transient info from the new root element.
                // RootElement StatusLabel is now configured in design time, so we always stop the timer to save CPU time.
                m_showTransStateTimer.Stop();
                // The timer is stopped and unhooked before it is disposed, so a pending tick
                // cannot reach OnTimerTick on a disposed element.
                m_showTransStateTimer.Tick -= new EventHandler(OnTimerTick);
                m_showTransStateTimer.Dispose();
                m_showTransStateTimer = null;
            }
            if(m_dataValue != null)
            {
                m_dataValue.Dispose();
                m_dataValue = null;
            }

            // Free GDI+ objects that use many memory
            if (m_bmpGradientSnapShot != null)
            {
                m_bmpGradientSnapShot.Dispose();
                m_bmpGradientSnapShot = null;
            }

            if (m_propertyDescriptors != null)
            {
                m_propertyDescriptors.Clear();
                m_propertyDescriptors = null;
            }

            if (m_fillColorAnimation != null)
            {
                // The animation should be detached from the object in the Detach method earlier.
                // Just set the reference to null here to avoid memory leaks.
                m_fillColorAnimation = null;
            }
            if (m_lineColorAnimation != null)
            {
                // The animation should be detached from the object in the Detach method earlier.
                // Just set the reference to null here to avoid memory leaks.
                m_lineColorAnimation = null;
            }
            if (m_textColorAnimation != null)
            {
                // The animation should be detached from the object in the Detach method earlier.
                // Just set the reference to null here to avoid memory leaks.
                m_textColorAnimation = null;
            }
            // The disposed flag is set only after every resource has been released.
            m_disposed = true;

            // The animation should be detached from the object in the Detach method earlier.
            // Just set the reference to null here to avoid memory leaks.
            if (m_fillColorAnimation != null)
            {
                m_fillColorAnimation = null;
            }
            if (m_lineColorAnimation != null)
            {
                m_lineColorAnimation = null;
            }
            if (m_textColorAnimation != null)
            {
                m_textColorAnimation = null;
            }
            // Finalization is suppressed, so the finalizer's disposal log fires only for elements
            // that were never disposed.
            GC.SuppressFinalize(this);
        }
        #endregion // IDisposable Members

        #region Accessors and Mutators

        [Browsable(false)]
        public bool EndPointsSwapped
        {
            get
            {
               return m_endPointsSwapped;
            }
        }

        /// <summary>
        /// Allows a graphic element to have a rotation grab handle. In this case if a element
        /// is selected, rotation handles of the container will not be displayed. Instead a single
        /// rotation grab handle will be displayed on the element itself.
        /// </summary>
        [Browsable(false)]
        public virtual PointF RotationGrabHandle
        {
            get
            {
                return m_rotationGrabHandle;
            }
            set
            {
                m_rotationGrabHandle = value;
            }
        }

        /// <summary>Determines if the angle of the element is oriented in the 
        /// x or y axis.</summary>
        [Browsable(false)]
        public bool IsOrientedInXorYAxis
        {
            get
            {
                // The angle is rounded to whole degrees after taking its absolute value. Because
                // of that, -90 and 89.6 both count as axis-aligned, while 45 and 450 do not.
                int finalAngle = aaMath.Round(Math.Abs(m_angle));
                switch (finalAngle)
                {
                    case 0:
                    case 90:
                    case 180:
                    case 270:
                    case 360: return true;
                    default: return false;
                }
            }
        }

        /// <summary>
        /// Determines the Y coordinate in draw space units (i.e. inches,
        /// millimeters or pixels depending on the current draw units)
        /// </summary>
        [aaRuntimePropertyAttribute(true)]
        [Browsable(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("GraphicElement.YDescription")]                    
        public virtual int Y
        {
            get
            {
                // The int position properties round the bounding rect, but Width and Height round
                // the base rect. Position and size therefore come from different rectangles.
                return aaMath.Round(m_boundingRect.Y);
            }
            set
            {
                SetY_Internal(value);
            }
        }

        /// <summary>
        /// Determines the X coordinate in draw space units (i.e. inches,
        /// millimeters or pixels depending on the current draw units)
        /// </summary>
        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedCategory("Category.Appearance")]              
        [aaLocalizedDescription("GraphicElement.XDescription")]          
        public virtual int X
        {
            get
            {
                return aaMath.Round(m_boundingRect.X);
            }
            set
            {
                SetX_Internal(value);
            }
        }

        [Browsable(false)]
        public virtual float X_Internal  
        {
            get
            {
                return m_boundingRect.X;
            }
            set
            {
                SetX_Internal(value);
            }
        }

        [Browsable(false)]
        public virtual float Y_Internal  
        {
            get
            {
                return m_boundingRect.Y;
            }
            set
            {
                SetY_Internal(value);
            }
        }

        [Browsable(true)]
        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("GraphicElement.WidthDescription")]
        public virtual int Width
        {
            get
            {
                return aaMath.Round(m_baseRect.Width);
            }
            set
            {
                SetWidth_Internal(value);
            }
        }

        [Browsable(false)]
        public virtual float  Width_Internal
        {
            get
            {
                return m_baseRect.Width;
            }
            set
            {
                SetWidth_Internal(value);
            }
        }
        
        [Browsable(true),
        aaRuntimePropertyAttribute(true),
        aaLocalizedCategory("Category.Appearance"),
        aaLocalizedDescription("GraphicElement.HeightDescription")]
        public virtual int Height
        {
            get
            {
                return aaMath.Round(m_baseRect.Height);
            }
            set
            {
                SetHeight(value);
            }
        }
        [Browsable(false)]
        public virtual float Height_Internal
        {
            get
            {
                return m_baseRect.Height;
            }
            set
            {
                SetHeight(value);
            }
        }

        [Browsable(false)]
        public virtual PointF Location
        {
            get
            {
                return m_boundingRect.Location;
            }
            set
            {
                if (m_locked)
                    return;

                // The range check runs after the lock test, so a locked element ignores even
                // out-of-range values and never throws.
                if (value.X < MIN_ELEMENT_VALUE || value.X > MAX_ELEMENT_VALUE)
                {
                    // Location throws if either coordinate is outside -2000..2000, for example
                    // 2000.5 or -2001. Unlike RelativeOrigin and AbsoluteOrigin, it reads
                    // m_sharedAmbientData without a null check.
                    throw new ArgumentOutOfRangeException("X Coordinate", value.X, string.Format(
                        m_sharedAmbientData.XRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                }
                if (value.Y < MIN_ELEMENT_VALUE || value.Y > MAX_ELEMENT_VALUE)
                {
                    throw new ArgumentOutOfRangeException("Y Coordinate", value.Y, string.Format(
                        m_sharedAmbientData.YRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                }              
                
                // The change is reported to a design-mode container before the element moves, so
                // the old location it receives is still the current one.
                if (m_container != null && m_container.DesignMode == aaDesignMode.On)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Location, value, m_boundingRect.Location);
                }
                // Only the location changes. Width and height are taken from the base rect, while
                // X and Y come from the bounding rect.
                SetDimension_Internal(value.X, value.Y, m_baseRect.Width, m_baseRect.Height);
            }
        }   

        [Browsable(false)]
        public virtual SizeF Size
        {
            get
            {
                return m_baseRect.Size;
            }
            set
            {
                if (m_locked)
                    return;

                // A width or height of zero is allowed. Negative values and values above 2000
                // throw.
                if (value.Width < 0 || value.Width > MAX_ELEMENT_VALUE)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Width, value.Width, string.Format(
                        m_sharedAmbientData.WidthRangeArgumentMsg, MAX_ELEMENT_VALUE.ToString()));
                }
                if (value.Height < 0 || value.Height > MAX_ELEMENT_VALUE)
                {
                    throw new ArgumentOutOfRangeException(m_xmlAttr_Height, value.Height, string.Format(
                        m_sharedAmbientData.HeightRangeArgumentMsg, MAX_ELEMENT_VALUE.ToString()));
                }

                if (m_container != null && m_container.DesignMode == aaDesignMode.On)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Size, value, m_baseRect.Size);
                }
                // The new size is applied at the current bounding-rect position, so the top-left
                // corner stays where it is.
                SetDimension_Internal(m_boundingRect.X, m_boundingRect.Y, value.Width, value.Height);
            }
        }   

        [Browsable(false)]
        public virtual SizeF OriginalSize
        {
            get
            {
                // The base class reports an empty original size. Derived elements that track one
                // must override it.
                return SizeF.Empty;
            }
        }

        [Browsable(false)]
        public virtual PointF OriginalLocation
        {
            get
            {
                return PointF.Empty;
            }
            // The base class ignores this setter. Only derived overrides store an original
            // location.
            set
            {
            }
        }

        [Browsable(false)]
        [aaLocalizedCategory("Category.Appearance")]
        [DefaultValue(false)]
        [aaLocalizedDescription("GraphicElement.SquareDescription")]
        public virtual bool Square
        {
            get
            {
                return m_square;
            }
            set
            {
                if (m_locked)
                    return;

                if (m_square != value)
                {
                    if (m_container != null && m_container.DesignMode == aaDesignMode.On)
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Square, value, m_square);
                    }
                    m_square = value;
                }

                // This runs even when the value did not change. Setting Square to true again
                // re-squares the element to its larger side, for example 40x25 becomes 40x40.
                if (m_square)
                {
                    if (m_baseRect.Width > m_baseRect.Height)
                    {
                        // Using the _Internal float setters keeps fractional sizes, which the
                        // rounding int Width and Height properties would lose.
                        Height_Internal = m_baseRect.Width;
                    }
                    else
                    {
                        Width_Internal = m_baseRect.Height;
                    }
                }
            }
        }

        [Browsable(false)]
        public virtual bool MaintainAspectRatio
        {
            get
            {
                return m_maintainAspectRatio;
            }
            set
            {
                if (m_locked)
                    return;

                if (m_maintainAspectRatio != value)
                {
                    // Only the flag changes here. The element is not resized.
                    m_maintainAspectRatio = value;
                }
            }
        }

        [Browsable(false)]
        public virtual float HeightWidthRatio
        {
            get
            {
                return m_heightWidthRatio;
            }
            set
            {
                // No check is made here for zero, negative or otherwise unusable ratios.
                m_heightWidthRatio = value;
            }
        }

        [Browsable(false)]
        public virtual aaRectangleStruct BoundingRect
        {
            get
            {
                return (aaRectangleStruct)m_boundingRect;
            }
        }
        
        [Browsable(false)]
        public aaRectangleStruct BaseRect
        {
            get
            {
                return (aaRectangleStruct)m_baseRect;
            }
            set
            {
                m_baseRect = value;
                // Assigning the base rect directly bypasses the lock, range checks and change
                // notification. It only refreshes the local copy.
                RecalculateBaseRect_Local();
            }
        }

        [Browsable(false)]
        public virtual aaRectangleStruct VisualBounds
        {
            get
            {
                return (aaRectangleStruct)m_visualBounds;
            }
        }

        [Browsable(false)]
        public virtual aaPointF[] BoundingPoints
        {
            get { return m_boundingPoints; }
        }

        /// <summary>The result of transforms done with flips and rotations.</summary>
        [Browsable(false)]
        public bool HasTransform
        {
            get
            {
                // A transform counts as present only when both the wrapper and its inner matrix
                // exist.
                return m_rft != null && m_rft.m_matrix != null;
            }
        }

        /// <summary>The result of transforms done with flips and rotations.</summary>
        [Browsable(false)]
        public Matrix RotateFlipTransform
        {
            get
            {
                if (m_rft != null)
                {
                    return m_rft.m_matrix;
                }
                else
                {
                    return null;
                }
            }
        }

        [Browsable(false)]
        internal Matrix InvertedRotateFlipTransform
        {
            get
            {
                if (m_rft != null)
                {
                    return m_rft.InvertedMatrix;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>The elements that have been accumulated through flipping and rotating.</summary>
        [Browsable(false)]
        public float[] RotateFlipTransformElements
        {
            get
            {
                // Unlike RotateFlipTransform, this getter does not check whether the inner matrix
                // is null before reading its elements.
                return m_rft != null ? m_rft.m_matrix.Elements : null;
            }
        }

        [Browsable(false)]
        public float OriginalWidth
        {
            get
            {
                return m_originalWidth;
            }
        }

        [Browsable(false)]
        public float OriginalHeight
        {
            get
            {
                return m_originalHeight;
            }
        }
        /// <summary>Angle of rotation of the element. 
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        public float Angle_Internal  
        {
            get
            {
                return m_angle;
            }
            set
            {
                SetAngle(value);
            }
        }

        /// <summary>Angle of rotation of the element. 
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("GraphicElement.Angle")]
        public virtual int Angle
        {
            get
            {
                return aaMath.Round(m_angle);
            }
            set
            {
                SetAngle(value);
            }
        }

        /// <summary>
        /// Offset from element center in relative coords (offset above center positive)
        /// </summary>
        /// <remarks> Prefix the type converter string with the full namespace.</remarks>
        [Browsable(false)]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaPointTypeConverter, ElleLix.Visualization.GraphicEditor")]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("GraphicElement.RelativeOriginDescription")]
        public virtual PointF RelativeOrigin
        {
            set
            {
                if (m_locked)
                    return;

                if (value.X < MIN_ELEMENT_VALUE || value.X > MAX_ELEMENT_VALUE)
                {
                    if (m_sharedAmbientData != null)
                    {
                        // The parameter name is the accessor's method name with its first four
                        // characters removed. When m_sharedAmbientData is null, an out-of-range
                        // value is accepted without an exception.
                        throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4), value.X, string.Format(
                            m_sharedAmbientData.XRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                    }
                }
                if (value.Y < MIN_ELEMENT_VALUE || value.Y > MAX_ELEMENT_VALUE)
                {
                    if (m_sharedAmbientData != null)
                    {
                        throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4), value.Y, string.Format(
                            m_sharedAmbientData.YRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                    }
                }
                if (m_container != null && m_container.DesignMode == aaDesignMode.On)
                {
                    // The old offset is reported before SetOriginOffset changes it. The invalidate
                    // rect is then recalculated so the second Invalidate covers the new extent.
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.RelativeOrigin, value, m_originOffset);
                    m_container.IsModified = true;
                    Invalidate();

                    SetOriginOffset(value.X, value.Y);
                    
                    RecalcuateInvalidateRect();
                    Invalidate();
                }
                else
                {
                    SetOriginOffset(value.X, value.Y);                    
                }

            }
            get
            {
                return m_originOffset;
            }
        }

        /// <summary>
        /// Element absolute origin default max value
        /// </summary>
        [Browsable(false)]
        public int AbsoluteOriginMax
        {
            get
            {
                // This is the same ±2000 range that Location and the origin setters enforce.
                return (int)MAX_ELEMENT_VALUE;
            }
        }

        /// <summary>
        /// Element absolute origin default min value
        /// </summary>
        [Browsable(false)]
        public int AbsoluteOriginMin
        {
            get
            {
                return (int) MIN_ELEMENT_VALUE;
            }
        }

        /// <summary>
        /// Element's origin relative to container in absolute coords
        /// </summary>
        /// <remarks> Prefix the type converter string with the full namespace.</remarks>
        [TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaPointTypeConverter, ElleLix.Visualization.GraphicEditor")]
        [aaLocalizedCategory("Category.Appearance")]
        [Browsable(false)]
        [aaLocalizedDescription("GraphicElement.AbsoluteOriginDescription")]
        public virtual PointF AbsoluteOrigin
        {
            set
            {
                if (m_locked)
                    return;

                if (value.X < MIN_ELEMENT_VALUE || value.X > MAX_ELEMENT_VALUE)
                {
                    if (m_sharedAmbientData != null)
                    {
                        throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4), value.X, string.Format(
                            m_sharedAmbientData.XRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                    }
                }
                if (value.Y < MIN_ELEMENT_VALUE || value.Y > MAX_ELEMENT_VALUE)
                {
                    if (m_sharedAmbientData != null)
                    {
                        throw new ArgumentOutOfRangeException(MethodInfo.GetCurrentMethod().Name.Substring(4), value.Y, string.Format(
                            m_sharedAmbientData.YRangeArgumentMsg, MIN_ELEMENT_VALUE.ToString(), MAX_ELEMENT_VALUE.ToString()));
                    }
                }

                // The origin offset is stored relative to the midpoint of bounding points 0 and 2.
                // For example, with corners (10,20) and (50,60) the centre is (30,40), so an
                // absolute origin of (35,40) gives an offset of (5,0).
                PointF center = (PointF)aaMath.MidPoint(m_boundingPoints[0], m_boundingPoints[2]);

                if (m_container != null && m_container.DesignMode == aaDesignMode.On)
                {

                    // In design mode, the change is reported while m_absoluteOrigin still holds
                    // the old value, and the area is invalidated before and after the move. This
                    // repaints both the old and the new origin areas.
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.AbsoluteOrigin, value, m_absoluteOrigin);
                    m_container.IsModified = true;
                    Invalidate();

                    SetOriginOffset(value.X - (float) center.X, value.Y - (float) center.Y);
                    
                    RecalcuateInvalidateRect();
                    Invalidate();
                }
                else
                {
                    SetOriginOffset(value.X - (float) center.X, value.Y - (float) center.Y);                 
                }
            }
            get
            {
                return m_absoluteOrigin;
            }
        }

        /// <summary>
        /// If element is an open shape i.e. Ploy Line we don't want to show a closing line in the graphic editor.
        /// </summary>
        [Browsable(false)]
        public bool IsOpenShape
        {
            get
            {
                return m_isOpenShape;
            }
        }

        /// <summary> Offset used in localization, Width customized by calculations in offset.</summary>
        /// <remarks>The amount of white space in the graphic element is the offeset.</remarks>
        [Browsable(false)]
        public float NewXOffset
        {
            get { return m_newXOffset; }
            set { m_newXOffset = value; }
        }

        /// <summary> Offset used in localization, Height customized by calculations in offset.</summary>
        /// <remarks>The amount of white space in the graphic element is the offeset.</remarks>
        [Browsable(false)]
        public float NewYOffset
        {
            get { return m_newYOffset; }
            set { m_newYOffset = value; }
        }

        /// <summary> Width offset corresponding to Zero Base</summary>
        [Browsable(false)]
        public float ZeroWidthBase
        {
            get { return m_zeroWidthBase; }
            set { m_zeroWidthBase = value; }
        }
        #endregion

    }
}
