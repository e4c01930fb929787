namespace CymeTix
{
	using System;

	/// <summary>
	/// ComponentVersioning FILE
	/// Version constants are defined here.
	/// </summary>
	internal sealed class ComponentVersioning
	{
		#region Component Versioning
		/// <summary>
		/// Defines the component revision number.
		/// </summary>
		public const String ComponentVersion            = "0002";

		/// <summary>
		/// Defines the component maintenance revision number.
		/// </summary>
		public const String ComponentMaintenanceVersion = "0001";

		/// <summary>
		/// Defines the component name for version identification.
		/// </summary>
		public const String ComponentName               = "GraphicLibraryInternal";
		#endregion

		/// <summary>
		/// Private constructor so the class is only a holder for constants and is never
		/// instantiated.
		/// </summary>
		private ComponentVersioning()
		{
		}
	}
}
