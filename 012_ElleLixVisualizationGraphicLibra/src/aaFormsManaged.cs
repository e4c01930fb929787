using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Define the event handler for when the string substitution or other exceptions happen.
    /// </summary>
    /// <param name="expressionerrcount">
    /// number of the animations which have expresion errors 
    /// </param>
    /// <param name="scripterrcount">
    /// number of the animations which have embedded script errors 
    /// The animations which appear in this list:
    ///    TextDisplayWindow, DurationDialog, IntervalDialog, CounterDialog,
    ///    PercentFillDialog, DateInputDialog, NumericInputDialog, AlphaInputDialog,
    ///    MessageWindow,
    /// </param>
    /// <param name="detailerrmsg">
    /// detail error message
    /// </param>
    public delegate void aaTagSubstErrorHandler(int expressionerrcount,
                       int scripterrcount,
                       string detailerrmsg);

    /// <summary>
    /// Errors of one animation found during string substitution.
    /// </summary>
    internal struct aaTagSubstErrorStruct
    {
        /// <summary>
        /// Name of the animation
        /// </summary>
        public string AnimationName;

        /// <summary>
        /// List of errors
        /// </summary>
        public ArrayList Errorlist;
    }

    /// <summary>
    /// Defines the state of the Undo Manager
    /// </summary>
    public enum aaUndoManagerState
    {
        /// <summary>
        /// Indiciates the state of the UndoManager is normal base state
        /// and is ready to handle a new undo or redo command
        /// </summary>
        Base,

        /// <summary>
        /// Represents the state of the UndoManager when doing an Undo operation
        /// </summary>
        Undo,

        /// <summary>
        /// Represents the state of the UndoManager when doing a Redo operation
        /// </summary>
        Redo
    }

    /// <summary>
    /// Possible values of the LocalizedStringType field.  Indicates the 
    /// type of string.
    /// </summary>
    public enum aaLocalizedStringType
    {
        /// <summary>
        /// The string is extracted from a graphic element.
        /// </summary>
        GraphicElement,

        /// <summary>
        /// The string is extracted from a system string.
        /// </summary>
        System,

        /// <summary>
        /// The string is defined by the user.
        /// </summary>
        UserDefined
    }

    /// <summary>
    /// A structure containing all the strings that can be localized for the 
    /// Time User Input dialog
    /// </summary>
    public struct aaLocalizedTimeInputStrings
    {
        /// <summary>
        /// The title localized string
        /// </summary>
        public string Time_User_Input;

        /// <summary>
        /// The Date localized string
        /// </summary>
        public string Date;

        /// <summary>
        /// The Day localized string
        /// </summary>
        public string Day;

        /// <summary>
        /// The Month localized string
        /// </summary>
        public string Month;

        /// <summary>
        /// The Year localized string
        /// </summary>
        public string Year;

        /// <summary>
        /// The Time localized string
        /// </summary>
        public string Time;

        /// <summary>
        /// The Hour localized string
        /// </summary>
        public string Hour;

        /// <summary>
        /// The Minute localized string
        /// </summary>
        public string Minute;

        /// <summary>
        /// The Secondslocalized string
        /// </summary>
        public string Seconds;

        /// <summary>
        /// The ElapsedTimeInput title localized string
        /// </summary>
        public string Elapsed_Time_User_Input;

        /// <summary>
        /// The ElapsedTime Label localized string
        /// </summary>
        public string Elapsed_Time;

        /// <summary>
        /// The Days localized string
        /// </summary>
        public string Days;

        /// <summary>
        /// The Milliseconds element localized string
        /// </summary>
        public string MilliSec;

        /// <summary>
        /// The OK Button localized string
        /// </summary>
        public string OK;

        /// <summary>
        /// The Cancel Button localized string
        /// </summary>
        public string Cancel;
    }

    /// <summary>
    /// Possible start locations for symbol dialogs.
    /// </summary>
    public enum aaSymbolStartLocation
    {
        /// <summary>
        /// Symbol's top left will be placed in center of the client area
        /// </summary>
        Center,

        /// <summary>
        /// Symbol will be just above the parent.
        /// </summary>
        AboveParent,

        /// <summary>
        /// Symbol's bottom right will be at the parent's top left.
        /// </summary>
        TopLeftParent,

        /// <summary>
        /// Symbols bottom will be centered horizontally above the top of the parent.
        /// </summary>
        TopParent,

        /// <summary>
        /// Symbol's bottom left will be at the parent's top right
        /// </summary>
        TopRightParent,

        /// <summary>
        /// Symbol's right edge will be aligned with the parent's left edge.
        /// </summary>
        LeftOfParent,

        /// <summary>
        /// Symbol's right edge will meet the parent's left edge; vertical centers meet.
        /// </summary>
        LeftParent,

        /// <summary>
        /// Symbol's left edge will meet the parent's right edge; symbol's vertical center will meet parent's vertical center.
        /// </summary>
        RightParent,

        /// <summary>
        /// Symbol's left edge will be aligned with the parent's right edge.
        /// </summary>
        RightOfParent,

        /// <summary>
        /// Symbol's top right will be at the parent's bottom left.
        /// </summary>
        BottomLeftParent,

        /// <summary>
        /// Symbols top will be centered horizontally below the bottom of the parent.
        /// </summary>
        BottomParent,

        /// <summary>
        /// Symbol's top left will be at the parent's bottom right
        /// </summary>
        BottomRightParent,

        /// <summary>
        ///Symbol will be just below the parent.
        /// </summary>
        BelowParent
    }

    /// <summary>
    /// Valid Symbol Size values.
    /// </summary>
    public enum aaSymbolWindowSize
    {
        /// <summary>
        /// Window size should be the same size as the symbol.
        /// </summary>
        RelativeToSymbol,
        /// <summary>
        /// Window size should be the same size as the parent.
        /// </summary>
        RelativeToParent,
        /// <summary>
        /// The window size should be a specified width and height.
        /// </summary>
        CustomWidthHeight
    }

    /// <summary>
    /// Valid Symbol Relativity values.  Windows can be opened in place relative to 
    /// one of these elements:
    ///     Symbol
    ///     Element (can be element in symbol or an inner symbol in symbol)
    ///     Mouse
    /// or absolute point on:
    ///     Screen
    ///     Window (a specific symbol window)
    ///     ClientArea
    /// </summary>
    public enum aaSymbolRelativeTo
    {
        /// <summary>
        /// Relative to screen and at a specific screen XY
        /// </summary>
        Screen,

        /// <summary>
        /// Relative to asymbol popup window
        /// </summary>
        Window,

        /// <summary>
        /// Relative to the client area where the containing symbol is running.
        /// </summary>
        ClientArea,

        /// <summary>
        /// Relative to the parent symbol
        /// </summary>
        Symbol,

        /// <summary>
        /// Relative to element in containing symbol
        /// </summary>
        Element,

        /// <summary>
        /// Relative to mouse
        /// </summary>
        Mouse,

        /// <summary>
        /// Relative to screen and at a specific screen XY
        /// </summary>
        ScreenXY,

        /// <summary>
        /// Relative to a specific window's XY.
        /// </summary>
        WindowXY,

        /// <summary>
        /// Relative to the client area where the containing symbol is running at a specific XY.
        /// </summary>
        ClientAreaXY
    }

    /// <summary>
    /// Indicates the reference type of a symbol to base the symbol display on.  This is specified
    /// in the SymbolName property 
    /// </summary>
    public enum aaSymbolReferenceType
    {
        /// <summary>
        /// Reference type not defined
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// The Symbol reference type is a symbol name
        /// </summary>
        SymbolName,

        /// <summary>
        /// The Symbol reference type is a Graphic Attribute (UserList)
        /// </summary>
        GraphicAttribute
    }

    /// <summary>
    /// Describes where the attribute should come from.  Attributes could be all the 
    /// attributes of the external symbol, inner symbol(s), or a subset specified from 
    /// a graphic attribute.
    /// </summary>
    public enum aaGraphicAttributeValues
    {
        /// <summary>
        /// Undefined Value
        /// </summary>
        UndefinedValue = 0,

        /// <summary>
        /// Default Value
        /// </summary>
        DefaultValue,

        /// <summary>
        /// All the available symbol attributes will be shown.
        /// </summary>
        AllAttributes,

        /// <summary>
        /// Graphic Attribute specifies a subset
        /// </summary>
        SubsetAttributes
    }

    /// <summary>
    /// Possible values for the GraphicAttribute setting of a symbol animation
    /// </summary>
    public enum aaGraphicAttributes
    {
        /// <summary>
        /// Undefined value
        /// </summary>
        Undefined = 0,

        /// <summary>
        ///  None graphic attributes button is checked; default behavior.
        /// </summary>
        None,

        /// <summary>
        /// Inherit Parent Attributes graphic attribute button is checked
        /// </summary>
        InheritParent,

        /// <summary>
        /// A specific graphic attribute by name from among the installed set
        ///  - up to 20 characters
        /// </summary>
        UserGraphicAttribute
    }

    /// <summary>
    /// Enumerations for script types in scripts collection.
    /// </summary>
    public enum aaScriptType
    {
        /// <summary>
        /// Mouse Events                .
        /// </summary>
        /// <summary>
        /// Unknown value
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// MouseDown Script
        /// </summary>
        OnPrimaryDown = 1,

        /// <summary>
        ///  While down script 
        /// </summary>
        WhilePrimaryDown,

        /// <summary>
        /// MouseUp Script
        /// </summary>
        OnPrimaryUp,

        /// <summary>
        /// MouseDouble Click Script
        /// </summary>
        PrimaryDoubleClick,

        /// <summary>
        /// Right Click Back         .
        /// </summary>
        /// <summary>
        ///  MouseDown Script
        /// </summary>
        OnSecondaryDown,

        /// <summary>
        /// While down script 
        /// </summary>
        WhileSecondaryDown,

        /// <summary>
        /// MouseUp Script
        /// </summary>
        OnSecondaryUp,

        /// <summary>
        /// MouseDouble Click Script
        /// </summary>
        SecondaryDoubleClick,

        /// <summary>
        /// Middle Mouse Button  .
        /// </summary>
        /// <summary>
        /// MouseDown Script
        /// </summary>
        OnCenterDown,

        /// <summary>
        /// While down script 
        /// </summary>
        WhileCenterDown,

        /// <summary>
        /// MouseUp Script
        /// </summary>
        OnCenterUp,

        /// <summary>
        /// MouseDouble Click Script
        /// </summary>
        CenterDoubleClick,

        /// <summary>
        /// MouseOver Script             
        /// </summary>
        /// <summary>
        /// OnMouseOver Script            
        /// </summary>
        OnMouseOver = 13,

        /// <summary>
        /// WHileMouseOver Script            
        /// </summary>
        WhileMouseOver = 19,

        /// <summary>
        /// OnMouseLeave Script            
        /// </summary>
        OnMouseLeave = 17,

        /// <summary>
        /// Show & Hide scripts          .
        /// </summary>
        /// <summary>
        /// OnShow Script                 
        /// </summary>
        OnShow = 14,

        /// <summary>
        /// WhileShowing Script            
        /// </summary>
        WhileShowing = 15,

        /// <summary>
        /// OnHide Script                 
        /// </summary>
        OnHide = 16,

        /// <summary>
        /// Symbol Instatiate and terminate Scripts
        /// </summary>
        OnStartup = 18,

        /// <summary>
        /// While True Script
        /// </summary>
        WhileTrue = 20,

        /// <summary>
        /// While False Script
        /// </summary>
        WhileFalse = 21,

        /// <summary>
        /// On True Script
        /// </summary>
        OnTrue = 22,

        /// <summary>
        /// On False Script
        /// </summary>
        OnFalse = 23,

        /// <summary>
        /// OnDataChange Script
        /// </summary>
        DataChange = 24,

        /// <summary>
        /// OnValueChange Script
        /// </summary>
        ValueChange = 25,
    }

}
