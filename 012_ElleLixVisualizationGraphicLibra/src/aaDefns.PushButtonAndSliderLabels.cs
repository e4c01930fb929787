using System;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Defines the state of pushbutton( up or down)
    /// </summary>
    public enum aaState
    {
        /// <summary>
        /// Pushbutton up state.
        /// </summary>
        Up,

        /// <summary>
        /// Pushbutton down state.
        /// </summary>
        Down
    }

    /// <summary>
    /// Defines the state of visual elements
    /// </summary>
    public enum aaVisualElementType
    {
        /// <summary>
        /// Symbol element type.
        /// </summary>
        Symbol,

        /// <summary>
        /// Client control element type.
        /// </summary>
        ClientControl
    }

    /// <summary>
    /// Defines values for locations where the label for a slider can be placed.
    /// </summary>
    public enum aaVerticalTextPosition
    {
        /// <summary>
        /// Label is placed at a position above the bar.
        /// </summary>
        Top,

        /// <summary>
        /// Label is placed at a position closer to the bar.
        /// </summary>
        Center,

        /// <summary>
        /// Label is placed at a position aligned with the LabelPosition 
        /// </summary>
        Line,

        /// <summary>
        /// Label is placed at a position below the bar
        /// </summary>
        Bottom
    }

    /// <summary>
    /// Defines values for locations where the label for a slider can be placed.
    /// </summary>
    public enum aaHorizontalTextPosition
    {
        /// <summary>
        /// Label is placed at a position at close left to the bar.
        /// </summary>
        Left,

        /// <summary>
        /// Label is placed at a position at the center of the bar.
        /// </summary>
        Center,

        /// <summary>
        /// Label is placed at a position at close right to the bar.
        /// </summary>
        Right
    }

    /// <summary>
    /// Defines the the direction of slider movement to decrease when Cursor Movement parameters are selected.
    /// </summary>
    public enum aaVerticalDirection
    {
        /// <summary>
        ///  Slider is set to increase when the cursor moves vertically up.
        /// </summary>
        Up, 

        /// <summary>
        /// Slider is set to increase when the cursor moves vertically down.
        /// </summary>
        Down 
    }

    /// <summary>
    /// Defines the the direction of slider movement to decrease when Cursor Movement parameters are selected.
    /// </summary>
    public enum aaHorizontalDirection
    {
        /// <summary>
        /// Slider is set to increase when the cursor moves horisontally towards right.
        /// </summary>
        Right,
        /// <summary>
        /// Slider is set to increase when the cursor moves horisontally towards left.
        /// </summary>
        Left
    }

    /// <summary>
    /// Defines how the state of a button will be displayed and what the possible values of button states
    /// are.
    /// </summary>
    internal enum aaPushButtonAction
    {
        /// <summary>
        /// The first state is LOW, the second state is HIGH.
        /// </summary>
        Direct,

        /// <summary>
        /// The first state is HIGH, the second state is LOW.
        /// </summary>
        Reverse,

        /// <summary>
        /// The state changes from one to another state.
        /// </summary>
        Toggle,

        /// <summary>
        /// Both states are equal, the second one is the state is reset after the host container is being executed.
        /// It doesn’t matter whatever second state value is set the button state would be reset.
        /// </summary>
        Reset,

        /// <summary>
        /// Second state is set to tag, i.e. the button state is set as the tag pointed in second state.
        /// </summary>
        Set,

        /// <summary>
        /// Button state is incremented by the step specified in Step Option section.
        /// </summary>
        Increment,

        /// <summary>
        /// Button state is decremented by the step specified in Step Option section.
        /// </summary>
        Decrement,

        /// <summary>
        /// Button state is multiplied by the step specified in Step Option section.
        /// </summary>
        Multiply,

        /// <summary>
        /// Button state is divided by  the step specified in Step Option section.
        /// </summary>
        Divide
    }

    /// <summary>
    /// Former data types of a pushbutton.
    /// </summary>
    internal enum aaPushButtonTypeDeprecated
    {
        /// <summary>
        /// No type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Analog value.
        /// </summary>
        Analog = 1,

        /// <summary>
        /// Discrete value.
        /// </summary>
        Discrete = 2,

        /// <summary>
        /// String value.
        /// </summary>
        String = 3,
    }
}
