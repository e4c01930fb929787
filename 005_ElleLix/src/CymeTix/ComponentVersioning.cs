/*
 * Holds string constants for a component's name and version; the private constructor means members
 * are read only through the class name.
 */
namespace CymeTix {
	public sealed class ComponentVersioning {
		public const string ComponentVersion = "0008";
		public const string ComponentMaintenanceVersion = "0000";
		#region Constructors

		// avoid accidental instantiation
		private  ComponentVersioning()
		{
		}
		#endregion

		#region Public Constants
		public const string ComponentName = "GalaxyBrowser";
		#endregion
	}
}
