/*
 * Holds build and branding values as compile-time string constants; the private constructor
 * prevents instances, so callers read them only through the type name.
 */
namespace CymeTix
{
    internal sealed class Versioning
    {
        public const string Company = "Ixvoto Systems, Inc.";
        public const string Product = "";
        public const string Copyright = "(c) 2007 Ixvoto Systems, Inc.";
        public const string Trademark = "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";
        public const string Configuration = "Release";
        public const string BuildNumber = "3128";
        public const string BuildMaintenanceNumber = "0162";

        private Versioning()
        {
        }
    }
}
