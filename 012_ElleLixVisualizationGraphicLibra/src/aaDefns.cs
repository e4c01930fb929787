using System;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    #region Graphic Element Types

    /// <summary>
    /// Describes the backround style of an element.
    /// </summary>
    public enum eBackgroundStyle
    {
        /// <summary>
        /// there is background style.
        /// </summary>
        None,

        /// <summary>
        /// use solid color.
        /// </summary>
        SolidColor,

        /// <summary>
        ///  use vertical gradient color.
        /// </summary>
        VerticalGradient,

        /// <summary>
        /// use horizontal gradient color.
        /// </summary>
        HorizontalGradient,
    }

    /// <summary>
    ///Describes the border style of an element.
    /// </summary>
    public enum eBorderStyle
    {
        /// <summary>
        /// there is no border style.
        /// </summary>
        None,

        /// <summary>
        /// use FixedSingle style.
        /// </summary>
        FixedSingle,

        /// <summary>
        /// use horizontal line.
        /// </summary>
        HorizontalLine,

        /// <summary>
        /// use vertical line.
        /// </summary>
        VerticalLine,
    }

    namespace CommonControls
    {
        /// <summary>
        /// Describes whether a control is drawn flat or three-dimensional.
        /// </summary>
        public enum aaFlatStyle
        {
            /// <summary>
            /// The first member has the implicit value 0, so Flat is the default value of
            /// aaFlatStyle.
            /// </summary>
            Flat,

            ThreeD
        }

        /// <summary>
        /// Possible values of the Orientation field.
        /// </summary>
        public enum aaLayoutStyle
        {
            /// <summary>
            /// Specifies horizontal orientation (controls are placed adjacent to each other 
            /// in a horizontal manner with all text above the control).
            /// </summary>
            Horizontal,

            /// <summary>
            /// Specifies vertical orientation (controls are placed adjacent to each other 
            /// in a vertical manner with all text to the left of the control).
            /// </summary>
            Vertical
        }
    }

    /// <summary>
    /// Members have implicit values 0, 1, 2 in declaration order. Inserting a member shifts later
    /// values, and DateAndTime is the default value.
    /// </summary>
    public enum eDateTimeDisplayType
    {
        DateAndTime,
        DateOnly,
        TimeOnly,
    }
    /// <summary>
    /// Valid echo character types for an editbox.
    /// </summary>
    public enum eEchoCharacterType
    {
        /// <summary>
        /// No echo character is used.
        /// </summary>
        Yes,

        /// <summary>
        /// A echo char is selected.
        /// </summary>
        No,

        /// <summary>
        /// The format is password (will use asterisk as the echo char).
        /// </summary>
        Password
    }

    /// <summary>
    /// Describes how an image is drawn in an element.
    /// </summary>
    public enum aaImageStyle : byte
    {
        /// <summary>
        /// Stored as byte. Normal, Stretch and Tile use the same numbers as in aaWrapMode, and Auto
        /// (3) exists only here.
        /// </summary>
        Normal = 0,
        Stretch = 1,
        Tile = 2,
        Auto = 3,
    }

    /// <summary>
    /// Size of a line cap.
    /// </summary>
    public enum aaLineCapSize : byte
    {
        /// <summary>
        /// Stored as byte, with sizes numbered 0 to 8 from smallest to largest name. XXSmall = 0 is
        /// the default value.
        /// </summary>
        XXSmall = 0,
        XSmall = 1,
        Small = 2,
        MediumSmall = 3,
        Medium = 4,
        MediumLarge = 5,
        Large = 6,
        XLarge = 7,
        XXLarge = 8,
    }

    /// <summary>
    /// Shape of a line cap.
    /// </summary>
    public enum aaLineCapType : byte
    {
        /// <summary>
        /// Stored as byte. Flat = 0 is the default value, so a zeroed cap field reads as a flat
        /// cap.
        /// </summary>
        Flat = 0,
        ArrowAnchor = 1,
        DiamondAnchor = 2,
        Round = 3,
        RoundAnchor = 4,
        Square = 5,
        SquareAnchor = 6,
        Triangle = 7,
    }

    /// <summary>
    /// Pattern of a line.
    /// </summary>
    public enum aaLinePattern
    {
        /// <summary>
        /// Undefined is -1, so the default value 0 is Solid rather than Undefined. A field that is
        /// never set therefore reads as a solid line.
        /// </summary>
        Undefined = -1,
        Solid = 0,
        LongDash = 1,
        ShortDash = 2,
        Dots = 3,
        DashDotDash = 4,
        DashDotDotDash = 5,
    }

    /// <summary>
    /// Reading order of text.
    /// </summary>
    public enum aaReadingOrder
    {
        /// <summary>
        /// LeftToRight = 0 is the default value. TopToBottom (2) is the only vertical order.
        /// </summary>
        LeftToRight = 0,
        RightToLeft = 1,
        TopToBottom = 2,
    }

    /// <summary>
    /// Alignment of text in an element.
    /// </summary>
    public enum aaTextAlignment
    {
        /// <summary>
        /// The values are not in grid order: 0 to 2 are the left column (middle, top, bottom), 3 to
        /// 5 are the centre column and 6 to 8 are the right column. MiddleLeft = 0 is the default
        /// value, and None = 9 comes after all nine positions.
        /// </summary>
        MiddleLeft = 0,
        TopLeft = 1,
        BottomLeft = 2,
        /// <summary>
        /// The member is named Centers, in the plural.
        /// </summary>
        Centers = 3,
        TopCenter = 4,
        BottomCenter = 5,
        MiddleRight = 6,
        TopRight = 7,
        BottomRight = 8,
        None = 9,
    }

    /// <summary>
    /// Describes how a fill image is wrapped.
    /// </summary>
    public enum aaWrapMode
    {
        /// <summary>
        /// The numbers 0 to 2 are the same as the matching members of aaImageStyle. That enum also
        /// has Auto, which has no counterpart here.
        /// </summary>
        Normal = 0,
        Stretch = 1,
        Tile = 2,
    }

    #endregion Graphic Element Types
}
