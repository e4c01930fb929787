using System;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{    
    /// <summary>
    /// define enumartion of animation names which are appeared in <see cref="ValueAnimationDlg"/>
    /// </summary>
    internal enum aaValueAnimationNameType : short
    {
        /// <summary>
        /// unknown value
        /// </summary>
        Unknown = 0,
        None = Unknown,
        /// <summary>
        /// tagname
        /// </summary>
        Tagname = 1,
        /// <summary>
        /// the symbol attribute is contained by an other external symbol or user define type class
        /// </summary>
        HierarchicalName = 2,
        /// <summary>
        /// the symbol attribute is contained by the symbol which appear in InTouch or OffSpec
        /// </summary>
        ContainedName = 3,
        /// <summary>
        /// the symbol attribute belongs to the "This".   
        /// </summary>
        OwningObjectName = 4,
    }

    /// <summary>
    /// Define element types to be localized
    /// </summary>
    public enum aaLocalizedElementTypes : byte
    {
        /// <summary>
        /// Text string
        /// </summary>
        TextElement,
        /// <summary>
        /// Font object of an element
        /// </summary>
        ElementFont,
        /// <summary>
        /// Value Display Animation
        /// </summary>
        ValueDisplayAnimation,
        /// <summary>
        /// User Input Animation
        /// </summary>
        UserInputAnimation,
        /// <summary>
        /// Tooltip Animation
        /// </summary>
        ToolTipAnimation,
        /// <summary>
        /// Show Symbol Animation
        /// </summary>
        ShowSymbolAnimation,
        /// <summary>
        /// Pushbutton animation
        /// </summary>
        PushButtonAnimation,
        /// <summary>
        /// Radio Button animation
        /// </summary>
        RadioButtonAnimation,
        /// <summary>
        /// Check Box Animation
        /// </summary>
        CheckBoxAnimation,
        /// <summary>
        /// Edit Box animation
        /// </summary>
        EditBoxAnimation,
        /// <summary>
        /// Combo box Animation
        /// </summary>
        ComboBoxAnimation,
        /// <summary>
        /// List box Animation
        /// </summary>
        ListBoxAnimation,
        /// <summary>
        /// Well Known Client Control
        /// </summary>
        WellKnownClientControl,
        /// <summary>
        /// String Substitution
        /// </summary>
        StringSubstitution,
        /// <summary>
        /// Custom Property
        /// </summary>
        CustomProperty,
        /// <summary>
        /// No valid type; never exported
        /// </summary>
        NotValid = 255,
    }

    /// <summary>
    /// define methods of applying UndoGroup action
    /// </summary>
    public delegate void aaGroupUndoEventHandler(aaGroup group);

    /// <summary>
    /// define methods of applying UndoGroup action
    /// </summary>
    public delegate void aaLocaleUndoEventHandler();

    /// <summary>
    /// Information needed to hide a popup symbol.
    /// </summary>
    internal struct aaHidePopupStruct
    {
        /// <summary>
        /// Name of the element that owns the popup
        /// </summary>
        internal string ElementName;

        /// <summary>
        /// Whether the current popup is closed
        /// </summary>
        internal bool CloseCurrent;

        /// <summary>
        /// Unique moniker of the popup symbol
        /// </summary>
        internal string UniqueSymbolMoniker;
    }

    /// <summary>
    /// The application hosting the graphic library.
    /// </summary>
    public enum aaHostingAssembly
    {
        /// <summary>
        /// Unknown host
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Graphic editor
        /// </summary>
        GraphicEditor = 1,
        /// <summary>
        /// Common symbol display package
        /// </summary>
        CommonSymbolDisplayPackage = 2,
        /// <summary>
        /// InTouch
        /// </summary>
        InTouch = 3,
        /// <summary>
        /// Viewer
        /// </summary>
        ElleLixViewer = 4,
    }

    /// <summary>
    /// Initialization state of an element.
    /// </summary>
    public enum aaInitializationMode : byte
    {
        /// <summary>
        /// Initialized
        /// </summary>
        Initialized = 0,
        /// <summary>
        /// Not initialized
        /// </summary>
        Uninitialized = 1,
        // How a container is set up when it is made: a new graphic or a run-time popup, which
        // holds a symbol and loads no background of its own (a display gets its default
        // background), or with the default size and font (also after the element state was loaded).
        New = 2,
        Normal = New,
        CreateDefault = 3,
        After_LoadElementState = CreateDefault,
        Runtime = New,
    }

    /// <summary>
    /// Result of a paste operation.
    /// </summary>
    public enum aaPasteState
    {
        /// <summary>
        /// All elements were pasted
        /// </summary>
        AllElementsWerePasted = 0,
        /// <summary>
        /// Not all elements were pasted
        /// </summary>
        NotAllElementsWerePasted = 1,
    }

    /// <summary>
    /// Edit mode of a path.
    /// </summary>
    public enum aaPathEditMode
    {
        /// <summary>
        /// No editing
        /// </summary>
        NoEdit = 0,
        /// <summary>
        /// Outline editing
        /// </summary>
        OutlineEdit = 1,
        /// <summary>
        /// Full editing
        /// </summary>
        FullEdit = 2,
    }

    /// <summary>
    /// Names of element properties.
    /// </summary>
    public enum aaPropertyName
    {
        /// <summary>
        /// Every member has an explicit number, so renaming or reordering leaves values unchanged,
        /// but renumbering changes what any stored or compared value means. A new property needs an
        /// unused number; 112 is currently the highest. Name = 0 is the default value of the enum.
        /// </summary>
        Name = 0,
        Visible = 1,
        Enabled = 2,
        TabStop = 3,
        TabOrder = 4,
        Locked = 5,
        /// <summary>
        /// Y is numbered before X (6 then 7). Keep these numbers when reordering, because the
        /// value, not the position, identifies the property.
        /// </summary>
        Y = 6,
        X = 7,
        /// <summary>
        /// Location (8) and Size (11) are separate members from X/Y and Width/Height, so code that
        /// switches on one of them does not match the others.
        /// </summary>
        Location = 8,
        Width = 9,
        Height = 10,
        Size = 11,
        FillStyle = 12,
        LineStyle = 13,
        LineColor = 14,
        Rotation = 15,
        RotationOffset = 16,
        LineWeight = 17,
        LinePattern = 18,
        Radius = 19,
        Text = 20,
        WordWrap = 21,
        AutoScaleText = 22,
        ExpandableTextBox = 23,
        ReadingOrder = 24,
        UseParentFont = 25,
        Font = 26,
        Orientation = 27,
        Alignment = 28,
        TextStyle = 29,
        ControlPoints = 30,
        ImageAlignment = 31,
        ImageStyle = 32,
        Image = 33,
        EndCap = 34,
        StartCap = 35,
        EndCapSize = 36,
        StartCapSize = 37,
        End = 38,
        Start = 39,
        Tension = 40,
        DownImage = 41,
        UpImage = 42,
        ButtonState = 43,
        ButtonStyle = 44,
        TransparentColor = 45,
        HasTransparentColor = 46,
        TextFormat = 47,
        RefreshRate = 48,
        GraphicAttributes = 49,
        GraphicAttributeValues = 50,
        TreatAsIcon = 51,
        TreatAsSymbol = 52,
        MaxLength = 53,
        ReadOnly = 54,
        TextAlign = 55,
        Locale = 56,
        /// <summary>
        /// Locale (56) and Locales (57) are distinct members one apart; the single letter is the
        /// only difference in their names.
        /// </summary>
        Locales = 57,
        RelativeOrigin = 58,
        AbsoluteOrigin = 59,
        Scripts = 60,
        FillBehavior = 61,
        UnfilledStyle = 62,
        VerticalDirection = 63,
        HorizontalDirection = 64,
        HorizontalPercentFill = 65,
        VerticalPercentFill = 66,
        FillOrientation = 67,
        StartAngle = 68,
        SweepAngle = 69,
        /// <summary>
        /// From here to 112 the numbers run on without gaps; appending keeps that sequence, while
        /// reusing a number would merge two properties.
        /// </summary>
        MultiplePopupsAllowed = 70,
        LocaleManager = 71,
        Square = 72,
        Smoothing = 73,
        HVLine = 74,
        Transparency = 75,
        Status = 76,
        PathFillMode = 77,
        LineEnds = 78,
        DynamicSizeChange = 79,
        RelativeAnchor = 80,
        AbsoluteAnchor = 81,
        AnchorPoint = 82,
        Layout = 83,
        IntegralHeight = 84,
        Caption = 85,
        Checked = 86,
        Multiline = 87,
        DropDownType = 88,
        MaxDropDownItems = 89,
        DropDownWidth = 90,
        Format = 91,
        ControlText = 92,
        CustomFormat = 93,
        CalendarRows = 94,
        CalendarColumns = 95,
        ShowToday = 96,
        FirstDayOfWeek = 97,
        TrailingForeColor = 98,
        TitleBackColor = 99,
        TitleForeColor = 100,
        ControlStyle = 101,
        DefaultValue = 102,
        ClientControl = 103,
        Description = 104,
        MonthBackColor = 105,
        HorizontalScrollbar = 106,
        AnchorFixedTo = 107,
        Dock = 108,
        AutoSize = 109,
        AutoSizeMode = 110,
        Anchor = 111,
        /// <summary>
        /// Highest value in the enum. A range check that uses the enum's size must be updated when
        /// a member is added after it.
        /// </summary>
        PrimaryHoldsTranslation = 112,
    }

    /// <summary>
    /// Which properties are saved for an embedded symbol.
    /// </summary>
    public enum aaSaveEmbeddedSymbolMode
    {
        /// <summary>
        /// All properties
        /// </summary>
        FullProperties = 0,
        /// <summary>
        /// Common properties only
        /// </summary>
        CommonProperties = 1,
        /// <summary>
        /// InTouch properties
        /// </summary>
        InTouchProperties = 2,
        /// <summary>
        /// InTouch properties with overrides re-applied
        /// </summary>
        InTouchReApplyOverrides = 3,
    }

    /// <summary>
    /// Transitory error state of an element.
    /// </summary>
    public enum aaTransitoryErrorState : byte
    {
        /// <summary>
        /// The underlying type is byte, so values must stay within 0 to 255. None = 0 is the
        /// default value, so a zeroed field reads as no error.
        /// </summary>
        None = 0,
        /// <summary>
        /// Warning (1) is the only non-error level; the error kinds follow from 2 to 6.
        /// </summary>
        Warning = 1,
        SecurityError = 2,
        SoftwareError = 3,
        OperationalError = 4,
        ConfigurationError = 5,
        CommunicationError = 6,
    }

    /// <summary>
    /// How a group is treated.
    /// </summary>
    internal enum aaTreatGroupAs
    {
        /// <summary>
        /// As a cell
        /// </summary>
        Cell = 0,
        /// <summary>
        /// As a symbol
        /// </summary>
        Symbol = 1,
        /// <summary>
        /// As a path
        /// </summary>
        Path = 2,
    }

    /// <summary>
    /// Parts of an element written to XML.
    /// </summary>
    public enum aaXMLFormat
    {
        /// <summary>
        /// Localizable text
        /// </summary>
        LocalizableText = 1,
        /// <summary>
        /// Localizable properties
        /// </summary>
        LocalizableProperties = 2,
        /// <summary>
        /// Non localizable content
        /// </summary>
        NonLocalizable = 4,
        /// <summary>
        /// Everything
        /// </summary>
        All = 7,
    }
}
