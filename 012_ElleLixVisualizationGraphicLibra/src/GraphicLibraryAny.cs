using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryInternal;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Function signature for compiling an expression
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="compiler">An expression client script compiler object to use </param>
    /// <param name="hostingElement">The element that will be hosting the expression object</param>
    /// <param name="ignoreConstants">Flag indicating whether or not to exercise less rigorous compliation algorithm</param>
    /// <param name="errors">Errors returned from the compilation</param>
    /// <returns>true if successful, false otherwise</returns>
    internal delegate bool CompileExpressionHandler(aaExpression sender,
        aaExpressionClientScriptCompiler compiler, 
        aaGraphicElement hostingElement, 
        bool ignoreConstants,
        out string errors);

    /// <summary>
    /// Delegate raised when the bounds of a container change
    /// </summary>
    public delegate void ContainerBoundsChangedEvent();

    /// <summary>
    /// Kind of dialog being shown
    /// </summary>
    public enum DialogType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a named kind of dialog.
        /// </summary>
        Tag = 1,
        String = 2
    }

    /// <summary>
    /// Contains the enumeration of all the animations available for a graphic element (nAB or QuickScript3).
    /// Enum values can be OR'ed to form a combination 
    /// </summary>
    [Flags()]
    public enum aaAnimationType : ulong
    {
        None = 0x0,
        UserInput = 0x1,
        LineChangeColor = 0x2,
        FillChangeColor = 0x4,
        TextChangeColor = 0x8,
        VerticalPercentFill = 0x10,
        HorizontalPercentFill = 0x20,
        ValueDisplay = 0x40,
        Orientation = 0x80,
        /// <summary>
        /// 0x100 and 0x200 are not assigned to any animation, nor is 0x2000 further down.
        /// </summary>
        Visibility = 0x400,
        Disable = 0x800,
        ShowDisplay = 0x1000,
        VerticalLocation = 0x4000,
        HorizontalLocation = 0x8000,
        Height = 0x10000,
        Width = 0x20000,
        ActionScript = 0x40000,
        VerticalSlider = 0x80000,
        HorizontalSlider = 0x100000,
        ShowSymbol = 0x200000,
        HideSymbol = 0x400000,
        Tooltip = 0x800000,
        PushButton = 0x1000000,
        Blink = 0x2000000,
        DataStatus = 0x4000000,
        RadioButtonGroup = 0x8000000,
        CheckBox = 0x10000000,
        ListBox = 0x20000000,
        EditBox = 0x40000000,
        ComboBox = 0x80000000,
        DateTimePicker = 0x100000000,
        Calendar = 0x200000000,
        DataBinding = 0x400000000,
        Events = 0x800000000,
        /// <summary>
        /// Custom is the highest bit in use.
        /// </summary>
        Custom = 0x1000000000,
        /// <summary>
        /// Names for groups of the animations above: the fill colour, the text colour and both
        /// percent fills.
        /// </summary>
        FillStyle = FillChangeColor,
        TextStyle = TextChangeColor,
        PercentFill = VerticalPercentFill | HorizontalPercentFill
    }

    public enum aaGraphicManagerMode
    {
        Config,
        Runtime
    }

    public enum aaGraphicManagerHost
    {
        Graphic,
        Container
    }

    /// <summary>
    /// These can be OR'ed together to set or retrieve the current drawing options
    /// </summary>
    [Flags()]
    public enum aaDrawOptions
    {
        None = 0,
        UseChildPenWidth = 0x1,
        UseChildFonts = 0x2,
        UseChildPen = 0x4,
        UseChildFillBrush = 0x8,
        UseChildTextBrush = 0x10,
        UseChildPenPattern = 0x20,
        UseChildPenCaps = 0x40,
        DrawingUnfilledArea = 0x80,
        UseChildPenColor = 0x100,
        UseNullFillBrush = 0x200,
        BlinkFill = 0x400,
        /// <summary>
        /// UseAllChildOptions is a bit of its own, not the OR of the UseChild members above it, so
        /// a test for a single UseChild bit does not see it.
        /// </summary>
        UseAllChildOptions = 0x800,
    }


    public enum aaAnimationsState
    {
        /// <summary>
        /// The values are explicit, so adding a member does not move the existing ones.
        /// </summary>
        AnimationsNotConfigured = 0,
        AnimationsWithoutErrors = 1,
        AnimationsWithErrors = 2
    }

    /// <summary>
    /// Delegate for the aaGraphicElementAnimationStateChanged event
    /// </summary>
    /// <param name="graphicElement">graphicElement object whose animation state has changed</param>
    /// <param name="newState">New state of the animation</param>
    public delegate void aaGraphicElementAnimationStateChangedEventHandler(aaGraphicElement graphicElement, aaAnimationsState newState);
    /// <summary>
    /// This is a delegate for the OnGraphicAdded event of the aaGraphicElements object. The owner of the 
    /// aaGraphicElements object should refresh itself.
    /// </summary>
    /// <remarks>
    /// This delegate signature is used instead of the EventHandler signature because the return argument
    /// allows the receiver of the event the opportunity to change the name of an added element or to reject
    /// the add event
    /// </remarks>
    /// <param name="graphicElement">The newly added graphicElement object</param>
    /// <param name="zOrder">Position in the list of children that the newly added children is going to acuire</param>
    public delegate void aaGraphicElementsAddEventHandler(aaGraphicElement graphicElement, int zOrder);
    /// <summary>
    /// This is a delegate for the aaGraphicElementsDelete event of the aaGraphicElements object. The owner
    /// of the aaGraphicElements object should refrsh itself.
    /// </summary>
    /// <remarks>
    /// This delegate signature is used instead of the EventHandler signature because the return argument
    /// allows the receiver of the event the opportunity to reject the operation. Otherwise, the container from
    /// which the elements are deleted would be out-of-sync with the owner of the aaGraphicElements object
    /// </remarks>
    /// <param name="graphicElement">The graphicElement object being deleted</param>
    public delegate void aaGraphicElementsDeleteEventHandler(aaGraphicElement graphicElement);

    public delegate void aaGraphicElementsRenameEventHandler(aaGraphicElement graphicElement);

    public delegate void aaGraphicElementsZOrderEventHandler(ICollection graphicElements);

    /// <summary>
    /// This is a delegate for the aaGraphicElementPropertyValueChanging event of the aaGraphicContainer
    /// object.  It occurs immediately before a property value changes on an aaGraphicElement item that is
    /// contained within the container.  If there is an associated change that should take place on 
    /// the parent container of this child element as a result of the change (for instance, a width
    /// change, this event should fire with the property that is set in the containerPropertyName so,
    /// that the container can respond appropriately by verifying that it is able to support the change
    /// (returning true) or that it is not able to support the change (data source value change,
    /// tree layout active when a size change is being applied (anchoring can not be supported), etc...</summary>
    /// <param name="graphicElement">Graphic element whose property has changed</param>
    /// <param name="propertyName">Name of the property being changed</param>
    /// <param name="propertyNameString">A string representation of the property name</param>
    /// <param name="newValue">The new proposed value or null</param>
    /// <param name="oldValue">The old value or null</param>
    public delegate void aaGraphicElementPropertyValueChangingEventHandler(object graphicElement, aaPropertyName propertyName, string propertyNameString, object newValue, object oldValue);
    /// <summary>
    /// This is a delegate for the aaGraphicElementNameChanged event of the aaGraphicContainer object. It
    /// occurs immediately before the name is changed on a aaGraphicElement object that is contained
    /// within the owning aaGraphicContainer
    /// </summary>
    /// <param name="oldGraphicName">Existing name of the aaGraphicElement object</param>
    /// <param name="newGraphicName">New name of the aaGraphicElement object</param>
    public delegate void aaGraphicElementNameChangedEventHandler(string oldGraphicName, string newGraphicName);
    /// <summary>
    /// This is a delegate for the aaGraphicElementListChanging event of the aaGraphicContainer object. It
    /// occurs immediately before the list of elements contained within the owning aaGraphicContainer changes
    /// </summary>
    public delegate void aaGraphicElementListChangingEventHandler();

    /// <summary>
    /// Graphic attribute type
    /// </summary>
    public enum aaGraphicAttributeType
    {
        /// <summary>
        /// Unknown is 0, so a value that is never assigned reads as Unknown.
        /// </summary>
        Unknown,
        Constant,
        Reference,
        Expression,
        Display
    }


    /// <summary>
    /// Graphic attribute visibility
    /// </summary>
    public enum aaGraphicAttributeVisibility
    {
        Unknown,
        Public,
        Private
    }
    /// <summary>
    /// Undefined is 0 and the rest start at 10: Expression 10, WritableAttribute 11, Display 12.
    /// </summary>
    public enum aaGraphicAttributeDeprecatedType
    {
        Undefined,
        Expression = 10,
        WritableAttribute,
        Display
    }


    /// <summary>
    /// Different data source types that can be obtained from the DataSources property of an Animation object.
    /// </summary>
    public enum aaDataSourceType : byte
    {
        Undefined,
        ExternalReference,
        CustomProperty,
        ElementProperty,
        /// <summary>An attribute of the platform object: an external reference.</summary>
        Attribute = ExternalReference
    }

    /// <summary>
    /// Stored in a byte, so every value must stay at or below 255. 14 is not assigned:
    /// EmbeddedSymbol is 13 and EmbeddedClientControl is set to 15.
    /// </summary>
    public enum aaGraphicElementType : byte
    {
        /// <summary>
        /// The element has not been used in a graphic.  This will not be obtained off a graphic.
        /// </summary>
        None,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Rectangle,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        RoundRectangle,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Line,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Text,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Ellipse,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Curve,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        ClosedCurve,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Button,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Polygon,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        PolyLine,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Group,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Image,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        EmbeddedSymbol,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        EmbeddedClientControl = 15,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        TextBox,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Arc,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Pie,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Chord,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Path,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        Status =  21,

        /// <summary>
        /// Type of aaGraphic object
        /// </summary>
        ErrorControl = 100,

        /// <summary>
        /// The explicit 22 resumes numbering after Status (21); without it the members below would
        /// follow ErrorControl at 101 onward.
        /// </summary>
        CheckBox = 22,

        Editbox,

        ComboBox,

        ListBox,

        RadioButtonGroup,

        Calendar,

        DateTimePicker
    }


    public enum aaGraphicLocation
    {
        Undefined,
        VisualElementLibrary,
        AutomationObject
    }

    public enum aaGraphicLoadMode
    {
        Normal,
        Paste,
        Duplicate
    }

    #region Animation State

    /// <summary>
    /// This is the animation state for an animation. It doesn't matter what the animation itself is.
    /// The following state values are valid. Default is Disabled.
    /// </summary>
    /// <remarks>
    /// Disabled - this animation is not active nor is it required and has no
    ///     user values configured for it. Rare, but possible
    /// Required - this animation is not active but it is required. That
    ///     means this animation is required by other configured, active animations
    /// Enabled - this animation is active
    /// InActive - this animation is inactive because no value has been configured for it
    ///     by the user but the animation is required
    /// </remarks>
    public enum aaAnimationState : short
    {
        /// <summary>
        /// Stored in a short. Values are implicit, so inserting a member changes the number of
        /// every member after it.
        /// </summary>
        Enabled,
        Required,
        Disabled,
        Inactive
    }
    #endregion

    #region grid controls
    /// <summary>
    /// Keeps meta data about the changed state of each text cell in a grid control
    /// </summary>
    public struct LocalchangedValue
    {
        public string oldstring;
        public string newstring;
    }

    /// <summary>
    /// a delegate used as an event handler between a DataGridTextBoxColumn and a 
    /// DataGridExtendedTextArea.  See DataGridEnableEventArgs for more information.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="e">Meta data about the event</param>
    public delegate void EnableCellEventHandler(object sender, DataGridEnableEventArgs e);

    public enum OverrideValueType
    {
        /// <summary>
        /// Text is tied to TextSubstitutionDataType.Undefined (0); changing that member's value
        /// changes this one too.
        /// </summary>
        Text = (int)TextSubstitutionDataType.Undefined,
    }
    #endregion

    /// <summary>
    /// Delegate for the event that handles populating keys in a TextValueTreeView.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="args">Meta data about the node being populated</param>
    internal delegate void PopulateKeyHandler(object sender, PopulateEventArgs args);

    /// <summary>
    /// Left is 0 and the rest follow in order up to OriginPoints at 7.
    /// </summary>
    public enum aaAlignmentType
    {
        Left=0,
        Center,
        Right,
        Top,
        Middle,
        Bottom,
        CenterPoints,
        OriginPoints
    }
    public enum aaFillBehavior
    {
        Both,
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Not marked Flags, but 0, 1, 2 and 4 are distinct bits and can be combined with |; a combined
    /// value such as 3 has no member name.
    /// </summary>
    public enum aaDataValueUpdateStatus
    {
        /// <summary>
        /// No changes were made - data is not new
        /// </summary>
        NoChange = 0,
        /// <summary>
        /// The data changed for this evaluate - data is new
        /// </summary>
        Updated = 1,
        /// <summary>
        /// The status changed for this evaluate
        /// </summary>
        UpdatedStatus = 2,
        /// <summary>
        /// There was a error evaluating the expression
        /// </summary>
        Error = 4,
        /// <summary>
        /// Nothing to apply: the same state as NoChange, which the subscription manager skips.
        /// </summary>
        NotUpdated = NoChange,
        /// <summary>
        /// An event-type receiver took the change; evaluated and applied like Updated.
        /// </summary>
        UpdatedEvents = 8,
        /// <summary>
        /// Only the status changed, and the receiver wants it handled at once.
        /// </summary>
        ImmediateUpdatedStatus = 16
    }

    /// <summary>
    /// This is the possible states that a single emebedded symbol can be in after it
    /// is loaded and parsed
    /// </summary>
    public enum aaEmbeddedSymbolLoadState
    {
        /// <summary>
        /// The symbol could not be found
        /// </summary>
        SymbolNotFound = 0,
        /// <summary>
        /// The symbol was loaded
        /// </summary>
        SymbolLoaded,
        /// <summary>
        /// The symbol was loaded but it was empty (i.e. it had no display elements or animations)
        /// </summary>
        SymbolLoadedEmpty,
        /// <summary>
        /// In order to load the symbol, another symbol had to be loaded.  During the process of trying to
        /// load that symbol, it indicated that trying to load this symbol is not possible because
        /// of circular references.
        /// </summary>
        SymbolHasCircularReference,
        /// <summary>
        /// The symbol's definition has not been asked for yet
        /// </summary>
        NotLoaded
    }

    /// <summary>
    /// This is the different storage and acceptance forms that will be ill be used to
    /// reference symbol names that are a part of an external object's configuration.
    /// In most objects, it is the Display Attribute on the object.  When derived from
    /// qualified graphic.
    /// </summary>
    internal enum aaEmbeddedSymbolReferenceType
    {
        /// <summary>
        /// Unknown is 0, so a default value reads as Unknown.
        /// </summary>
        Unknown=0,
        Library,
        AutomationObjectAbsolute,
        AutomationObjectRelative,
        AutomationObjectRelativeWithContainedName
    }

    internal enum aaBrushType
    {
        FillBrush,
        UnfillBrush,
        TextBrush,
        LineBrush,
        StatusFillBrush,
        StatusBlinkFillBrush,
        StatusTextBrush,
        StatusBlinkTextBrush
    }

    internal enum aaColorChangeType
    {
        None,
        Analog,
        Discrete
    }

    /// <summary>
    /// All the possible contexts for a graphic
    /// </summary>
    public enum aaContainerType : byte
    {
        None,
        Symbol,
        Display
    }

    /// <summary>
    /// Direction that an animation is in
    /// </summary>
    internal enum aaDirectionType
    {
        /// <summary>
        /// None (0) is the default; the four directions follow as 1 to 4.
        /// </summary>
        None = 0,
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }

    public enum aaDisplayReferenceType
    {
        /// <summary>
        /// The string is not a valid format.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// The string was in a proper display name format ([a:b] or $a.b).
        /// </summary>
        DisplayName,
        /// <summary>
        /// The string was in a proper graphic attribute format ($a).
        /// </summary>
        GraphicAttribute,
    }

    public enum aaDisplayType : byte
    {
        Replace,
        Popup,
        Overlay
    }

    /// <summary>
    /// Explicit values 0 to 7, with Unknown as 0.
    /// </summary>
    public enum aaCompileContext
    {
        Unknown = 0,
        Animation = 1,
        ClientScript = 2,
        CustomProperty = 3,
        OverriddenCustomProperty = 4,
        ActionScript = 5,
        ElementSearch = 6,
        ClientScriptExpresssion = 7,
    }

    /// <summary>
    /// Single-bit members so a source can be of several kinds at once; Undefined (0) means none.
    /// </summary>
    [Flags()]
    public enum TextSubstitutionDataType : byte
    {
        Undefined = 0,
        Unknown = Undefined,
        AutomationObjectAttribute = 1,
        GraphicAttribute = 2,
        ElementProperty = 4,
    }

    /// <summary>
    /// Kinds of items requested during a text substitution
    /// </summary>
    [Flags()]
    public enum TextSubstitutionRequestType : ulong
    {
        Tag = 0x1,
        Text = 0x2,
        Property = 0x4,
        AutomationAttribute = 0x8,
        GraphicAttribute = 0x10,
        Undefined = 0x20,
        NoChildrenElements = 0x40,
    }

    /// NB, the analogous struct that exists for data mgmt is in the file aaMxDefinitions and
    /// should be synchronized (the s_qualityToMxTable[] static definition)
    public enum aaErrorState : byte
    {
        None,
        Initializing,
        Uncertain,
        Error,
        Warning,
        SecurityError,
        SoftwareError,
        OperationalError,
        WritePendingWithUpdate,
        WritePending,
        UserInputWritePending,
        ConfigurationError,
        CommunicationError
    };

    public enum aaFlipDirection
    {
        Vertical,
        Horizontal
    }
    public enum aaFontChangeType
    {
        None,
        ParentFont,
        StatusFont,
        TextStyleFont,
        ParentStatusFont
    }

    public enum aaGradientType
    {
        /// <summary>
        /// Five members on one line, numbered from Horizontal 0 to PointBased 4.
        /// </summary>
        Horizontal, Vertical, Custom, Radial, PointBased
    }

    public enum aaGradientShape
    {
        Triangular,
        Bell,
        Triangle = Triangular
    }

    public enum aaGradientVariant
    {
        CenterToEdge,
        EdgeToCenter,
        LeftToRight,
        RightToLeft,
        // The reversed directions under the names the brush code tests: a spread runs from the
        // edge in, a line gradient's reverse switch from right to left.
        Spread = EdgeToCenter,
        Normal = RightToLeft
    }

    /// <remarks>
    /// This is used by nAB-mgmt and jGraphic
    /// </remarks>
    public enum aaGrabHandle
    {
        None,
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Rotation,
        Move,
        Origin,
        StartAngle,
        SweepAngle,
        Anchor
    }

    /// <summary>
    /// If anything is changed/added/deleted from this enum, mgmt.i needs to regenerated
    /// </summary>
    internal enum IDSValues
    {
        /// <summary>
        /// Explicit, consecutive values from 1 to 59; no member is 0.
        /// </summary>
        IDS_Success = 1,
        IDS_OperationPending = 2,
        IDS_Warning = 3,
        IDS_CommunicationError = 4,
        IDS_ConfigurationError = 5,
        IDS_OperationalError = 6,
        IDS_SecurityError = 7,
        IDS_SoftwareError = 8,
        IDS_Error = 9,
        IDS_RequestingLmx = 10,
        IDS_RespondingLmx = 11,
        IDS_RequestingNmx = 12,
        IDS_RespondingNmx = 13,
        IDS_RequestingAutomationObject = 14,
        IDS_RespondingAutomationObject = 15,
        IDS_RequestTimedOut = 16,
        IDS_PlatformCommunicationError = 17,
        IDS_InvalidPlatformId = 18,
        IDS_InvalidEngineId = 19,
        IDS_EngineCommunicationError = 20,
        IDS_InvalidReference = 21,
        IDS_NoGalaxyRepository = 22,
        IDS_InvalidObjectId = 23,
        IDS_ObjectSignatureMismatch = 24,
        IDS_InvalidPrimitiveId = 25,
        IDS_InvalidAttributeId = 26,
        IDS_InvalidPropertyId = 27,
        IDS_IndexOutOfRange = 28,
        IDS_DataOutOfRange = 29,
        IDS_IncorrectDataType = 30,
        IDS_AttributeNotReadable = 31,
        IDS_AttributeNotWriteable = 32,
        IDS_WriteAccessDenied = 33,
        IDS_UnknownError = 34,
        IDS_DetectedBy = 35,
        IDS_WrongDataType = 36,
        IDS_WrongNumberOfDimensions = 37,
        IDS_InvalidIndex = 38,
        IDS_IndexOutOfOrder = 39,
        IDS_DimensionDoesNotExist = 40,
        IDS_ConversionNotSupported = 41,
        IDS_UnableToConvertString = 42,
        IDS_Overflow = 43,
        IDS_AttributeSignatureMismatch = 44,
        IDS_ResolvingAttribute = 45,
        IDS_ResolvingObject = 46,
        IDS_NmxVersionMismatch = 47,
        IDS_NmxInvalidCommand = 48,
        IDS_LmxVersionMismatch = 49,
        IDS_LmxInvalidCommand = 50,
        IDS_OnScanPermission = 51,
        IDS_GalaxyRepositoryBusy = 52,
        IDS_EngineOverloaded = 53,
        IDS_ObjectInitializing = 54,
        IDS_EngineInitializing = 55,
        IDS_SecuredWrite = 56,
        IDS_VerifiedWrite = 57,
        IDS_NoAlarmAckPrivilege = 58,
        IDS_AlarmAckedAlready = 59
    }

    /// <summary>
    /// Data passed along with user input links
    /// </summary>
    internal struct InputLinkData
    {
        internal IntPtr ParentHandle;
        public Point MosueDownPt;
        public Keys KeyData;
        public bool MouseBtnPressed;
        public bool HasParentForm;
    }

    /// <summary>
    /// A special struct that is used in the getting the absolute screen position of the mouse
    /// </summary>

    internal struct POINT
    {
        /// <summary>
        /// Struct fields are laid out in declaration order by default, so X comes before Y;
        /// reordering the fields changes that layout.
        /// </summary>
        internal int X;
        internal int Y;
    }

    public enum RequiredType
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a named type.
        /// </summary>
        ANALOG = 1,
        DISCRETE = 2,
        STRING = 3,
        UNKNOWN = 4,
        TIME = 5
    }

    /// <summary>
    /// Errors that can occur while importing localized text. It is exposed in this manner
    /// to make objects that are marshalled across the process boundaries work correctly
    /// </summary>
    public enum LocaleImportErrors
    {
        /// <summary>
        /// NoError is 0. The later members name actions (continue, ignore, stop) rather than
        /// errors.
        /// </summary>
        NoError = 0,
        GraphicsMatchButIndividualElementsMissing,
        GraphicElementMatchesPhraseMismatch,
        Continue_Translation,
        Ignore_Element,
        Stop_Import,
        No_Enough_Arguments_In_Context
    }

    /// <summary>
    /// Delegate raised when a property of an embedded client control is changing
    /// </summary>
    public delegate void WKCCPropertyChangingEventHandler(aaEmbeddedClientControl controlElement, object property, object value, string description, IUndoRedo undoRedoCallback, bool processingUndo);

    /// <summary>
    /// Alignment of content within an element
    /// </summary>
    public enum aaAlignment : byte
    {
        /// <summary>
        /// Values run by column, left 0 to 2, center 3 to 5, right 6 to 8, with the middle row
        /// first in each column.
        /// </summary>
        MiddleLeft = 0,
        TopLeft = 1,
        BottomLeft = 2,
        Centers = 3,
        TopCenter = 4,
        BottomCenter = 5,
        MiddleRight = 6,
        TopRight = 7,
        BottomRight = 8,
    }

    public enum aaAnchorFixedTo : short
    {
        /// <summary>
        /// Short-sized; Relative is 0 and the default.
        /// </summary>
        Relative = 0,
        Absolute = 1,
    }

    /// <summary>
    /// Data types an animation can be driven by
    /// </summary>
    public enum aaAnimationDataType : short
    {
        /// <summary>
        /// Powers of two stored in a short, not marked Flags; the highest power of two a short can
        /// hold is 16384 (0x4000).
        /// </summary>
        Undefined = 0,
        Discrete = 1,
        Analog = 2,
        String = 4,
        Time = 8,
        Linear = 16,
        TruthTable = 32,
        Array = 64,
        Enum = 128,
        ElapsedTime = 256,
        Static = 512,
        Name = 1024,
    }

    public enum aaBlinkSpeed
    {
        Slow = 0,
        Medium = 1,
        Fast = 2,
    }

    internal enum aaBreakpointOperator
    {
        /// <summary>
        /// None is 0; the comparisons run from 1 to 5, from less-than to greater-than.
        /// </summary>
        None = 0,
        LessThan = 1,
        LessThanEqual = 2,
        Equal = 3,
        GreaterThanEqual = 4,
        GreaterThan = 5,
    }

    public enum aaButtonStyle
    {
        Standard = 0,
        Image = 1,
    }

    internal enum aaCheckBoxAnimationLocalizedTypes : byte
    {
        CheckBoxString = 0,
    }

    /// <summary>
    /// Life cycle states of a container
    /// </summary>
    internal enum aaContainerState
    {
        None = 0,
        Initializing = 1,
        Initialized = 2,
        Starting = 3,
        Ready = 4,
        Loading = 5,
        Loaded = 6,
        Unloading = 7,
        Unloaded = 8,
        Stopping = 9,
        Stopped = 10,
    }

    internal enum aaDataValueExtendedErrors
    {
        /// <summary>
        /// Powers of two, not marked Flags; None is 0.
        /// </summary>
        None = 0,
        Unsubscribed = 1,
        WriteError = 2,
        ReadError = 4,
        ConversionError = 8,
        NoSystemConnection = 16,
        OutOfMemory = 32,
        Exception = 64,
        Subscribing = 128,
    }

    public enum aaDesignMode : byte
    {
        /// <summary>
        /// Byte-sized; DesignTime is 0 and the default.
        /// </summary>
        DesignTime = 0,
        Runtime = 1,
        Test = 2,
        // Other names the files use for the same states: the editor's design mode (drawn by the
        // design branch, changes reported to the editor) and the run-time modes.
        Design = DesignTime,
        EditMode = DesignTime,
        On = DesignTime,
        Configured = DesignTime,
        Off = Runtime,
        RunTimeDesignMode = Runtime,
        // Hosted on an external canvas; no container of this library sets it.
        aaCanvas = 3,
    }

    internal enum aaEditBoxAnimationLocalizedTypes : byte
    {
        EditBoxString = 0,
    }

    public enum aaElementFontLocalizedTypes : byte
    {
        Font = 0,
        FontName = 1,
        FontSize = 2,
        FontStyle = 3,
    }

    /// <summary>
    /// Holds an element together with its original transform
    /// </summary>
    internal struct aaElementTransformData
    {
        /// <summary>
        /// Copying this struct copies the array reference, not the array, so copies share the same
        /// transform values.
        /// </summary>
        internal aaGraphicElement Element;
        internal float[] OriginalTransform;
    }

    public enum aaFillOrientation
    {
        RelativeToScreen = 0,
        RelativeToGraphic = 1,
        // A fill that keeps to the screen's axes is laid out in the element's axis-aligned
        // bounding box; the brush and percent-fill code names it by that box.
        RelativeToBoundingBox = RelativeToScreen,
        BorderRelative = RelativeToScreen,
        WithObjectBounds = RelativeToScreen,
    }

    public enum aaFillType
    {
        /// <summary>
        /// There is no member 0: Undefined is -1 and the others start at 1, so a default value of
        /// this type has no name.
        /// </summary>
        Undefined = -1,
        Solid = 1,
        Gradient = 2,
        Texture = 3,
        Pattern = 4,
        NoFill = 5,
    }

    public enum aaFontStringType : byte
    {
        UNKNOWN = 0,
        NORMAL_CHARS = 1,
        OTHER_CHARS = 2,
    }

    internal enum aaGraphicElementState : byte
    {
        Normal = 0,
        Hover = 1,
    }

    public enum aaGraphicErrorCode
    {
        /// <summary>
        /// 0 means no error; the rest run from 1 to 6.
        /// </summary>
        eJupiterGraphicNoError = 0,
        eJupiterGraphicNotInitialized = 1,
        eJupiterGraphicInvalidParams = 2,
        eJupiterGraphicInvalidSyntax = 3,
        eJupiterGraphicNotFound = 4,
        eJupiterGraphicNotUpdated = 5,
        eJupiterGraphicUndefined = 6,
        eJupiterGraphicNullArgument = eJupiterGraphicInvalidParams,
        eJupiterGraphicGeneralError = eJupiterGraphicUndefined,
    }
}
