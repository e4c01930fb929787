namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Enumeration defining values for selecting multiple objects to be aligned.
    /// </summary>
    internal enum aaSizeType
    {
        /// <summary>
        /// Neither width nor height
        /// </summary>
        None,

        /// <summary>
        /// Only over all width
        /// </summary>
        Width,

        /// <summary>
        /// Only over all height
        /// </summary>
        Height
    }

    /// <summary>
    /// Direction of slider movement.
    /// </summary>
    internal enum aaSizeDirectionType
    {
        /// <summary>
        /// Undefined value.
        /// </summary>
        None,

        /// <summary>
        /// Align from top.
        /// </summary>
        Top,

        /// <summary>
        /// Align from middle.
        /// </summary>
        Middle,

        /// <summary>
        /// Align from bottom.
        /// </summary>
        Bottom,

        /// <summary>
        /// Align from Left.
        /// </summary>
        Left,

        /// <summary>
        /// Align from Center.
        /// </summary>
        Center,

        /// <summary>
        /// Align from Right.
        /// </summary>
        Right,

        /// <summary>
        /// Align from Origin.
        /// </summary>
        Origin
    }

    /// <summary>
    /// Which dimension is made the same for selected elements.
    /// </summary>
    public enum aaSameSize
    {
        /// <summary>
        /// Width and height
        /// </summary>
        Size = 0,

        /// <summary>
        /// Height only
        /// </summary>
        Height = 1,

        /// <summary>
        /// Width only
        /// </summary>
        Width = 2,
    }

    /// <summary>
    /// Spacing operations for selected elements.
    /// </summary>
    public enum aaSpacingType
    {
        /// <summary>
        /// The horizontal operations (0 to 4) and vertical operations (5 to 9) are in the same
        /// order, offset by 5. For example, MakeHorSpEq = 1 matches MakeVerSpEq = 6, and RemHorSp =
        /// 4 matches RemVerSp = 9. Keep this offset if members are added.
        /// </summary>
        DistributeHor = 0,
        MakeHorSpEq = 1,
        IncHorSp = 2,
        DecHorSp = 3,
        RemHorSp = 4,
        DistributeVer = 5,
        MakeVerSpEq = 6,
        IncVerSp = 7,
        DecVerSp = 8,
        RemVerSp = 9,
        /// <summary>
        /// CenterHor and CenterVer come after both five-member blocks, so they are not part of the
        /// offset-by-5 pairing.
        /// </summary>
        CenterHor = 10,
        CenterVer = 11,
    }
}
