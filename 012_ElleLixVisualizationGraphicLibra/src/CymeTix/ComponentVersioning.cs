using System;
namespace CymeTix
{
	/// <summary>
	/// Assembly component version 
	/// Maintenance Version is in the form of MMN where M is the major version, N is the service pack version
	/// Example: 020
	/// Minor revision is the build date stamp in the form of YDDD where Y = last digit of the year and DDD = day of the year
	/// </summary>
	internal sealed class ComponentVersioning
	{
		/// <summary>
		/// Component Version
		/// Example: 1000
		/// </summary>
		public const string ComponentVersion = "0536";
		/// <summary>
		/// Maintenance version
		/// <example>
		/// 020
		/// </example>
		/// </summary>
        public const string ComponentMaintenanceVersion = "0050";
		/// <summary>
		/// Component name
		/// </summary>
		public const string ComponentName = "GraphicLibrary";

		/// <summary>
		/// Prevent instantiation of the ComponentVersioning class.
		/// </summary>
		ComponentVersioning ()
		{
		}
	}
}
