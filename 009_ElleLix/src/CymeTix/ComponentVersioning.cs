using System;

//
// Sets up version numbering for current Component
// 
//

namespace CymeTix
{
    /// <summary>
    /// Holds constants only; the private constructor keeps it from being created.
    /// </summary>
    internal sealed class ComponentVersioning
    {
        //
        // Version of the current component to be incremented as necessary
        //
        public const string ComponentVersion = "0013";       
        /// <summary>
        /// Kept as zero-padded strings, so they compare as text, not as numbers.
        /// </summary>
        public const string ComponentMaintenanceVersion = "0002";
        public const string ComponentName = "DataProviders";

        private ComponentVersioning()
        {
        }
    }
}
