using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// List of possible states of the control(Only used for ElleLix Controls)
    /// </summary>
    public enum ControlState
    {
        /// <summary>
        /// Control has not been found
        /// </summary>
        NotFound,
        /// <summary>
        /// Control has not yet been created
        /// </summary>
        NotCreated,
        /// <summary>
        /// Control is in invalid state (this means that it could not be created
        /// </summary>
        Invalid,
        /// <summary>
        /// Control is in good state
        /// </summary>
        Good
    }
}
