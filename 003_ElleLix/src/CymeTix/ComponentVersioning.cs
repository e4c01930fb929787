/*
 * Holds fixed component name and version strings as constants; the private constructor prevents
 * creating instances.
 */
namespace CymeTix
{
    internal sealed class ComponentVersioning
    {
        public const string ComponentVersion = "0013";
        public const string ComponentMaintenanceVersion = "0002";
        public const string ComponentName = "DataProviders";

        // Disable creation
        private ComponentVersioning() { }
    }
}
