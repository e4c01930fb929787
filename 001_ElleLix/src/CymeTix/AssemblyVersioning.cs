using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

//
// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyDescription("Script Fx Assembly")]

//
// This Assembly's component name and version.
//
[assembly: AssemblyTitle("Script Fx")] 
[assembly: AssemblyConfiguration("Release")] 
[assembly: AssemblyVersion("3.1.0.0")]

namespace CymeTix
{
    internal sealed class Versioning
    {
        // Assembly Information
        public const string Company		      = @"Northwind Controls Ltd.";
        public const string Product		      = @"";
        public const string Copyright	      = @"(c) 2003 " + Company;
        public const string Trademark	      = @"Fabrikam and ElleLix are trademarks of " + Company;
        public const string Configuration    = "Release"; 
        /// <summary>
        /// Kept as strings so leading zeros survive, e.g. "0155" stays four digits.
        /// </summary>
        public const string BuildNumber      = "3043";
        public const string BuildMaintenanceNumber = "0155";

        /// <summary>
        /// Only the private constructor exists, so the class holds constants and is never
        /// instantiated.
        /// </summary>
        private Versioning()
        {
        }
    }

    public sealed class ComponentVersioning
    {
        public const string ComponentVersion             = "0028";
        public const string ComponentMaintenanceVersion  = "0000";
        public const string ComponentName                = "ScriptFx";

        private ComponentVersioning()
        {
        }
    }
}
