namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Enumeration identifying types of slider.
    /// </summary>
    internal enum aaSliderType
    {
        /// <summary>
        /// None.
        /// </summary>
        None,

        /// <summary>
        /// Horizontal.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical.
        /// </summary>
        Vertical
    }

    /// <summary>
    /// Defines values for locations where the label for a slider can be placed.
    /// </summary>
    internal enum aaSliderCursorAnchorType
    {
        /// <summary>
        /// Neither Horizontal nor Vertical
        /// </summary>
        None,

        /// <summary>
        /// Anchor from top.
        /// </summary>
        Top,

        /// <summary>
        /// Anchor from middle.
        /// </summary>
        Middle,

        /// <summary>
        /// Anchor from bottom.
        /// </summary>
        Bottom,

        /// <summary>
        /// Anchor from Left.
        /// </summary>
        Left,

        /// <summary>
        /// Anchor from Center.
        /// </summary>
        Center,

        /// <summary>
        /// Anchor from Right.
        /// </summary>
        Right,

        /// <summary>
        /// Anchor from Origin.
        /// </summary>
        Origin
    }

        /// <summary>
        /// Define the behaviour of writing data to tag when position of slider cursor is changed.
        /// </summary>
        internal enum aaSliderWriteDataOption
        {
            /// <summary>
            /// Writes the values to the tagname continuously.
            /// </summary>
            Continuously,

            /// <summary>
            /// Writes the value to the tag only when the primary mouse button is released.
            /// </summary>
            OnMouseRelease
        }
}
