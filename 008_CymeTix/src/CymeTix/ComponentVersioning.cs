namespace CymeTix
{
	/// <summary>
	/// ComponentVersioning declares constants used for build numbers.
	/// </summary>
	public sealed class ComponentVersioning
	{
		/// <value>
		/// Builder will update ComponentVersion variable for each released build. 
		/// ComponentVersion will be in format "DDDD" where DDDD is R&D build number.
		/// For example, for R&D build 123, ComponentVersion will have the value "0123".
		/// </value>
		public const string ComponentVersion                    = "0071";

		/// <value>
		/// Builder will update ComponentMaintenanceVersion variable for each released build if
		/// customer released build exists. ComponentMaintenanceVersion will be in format "DDDD" where
		/// DDDD is customer build number. For example, for customer build 123, 
		/// ComponentMaintenanceVersion will have the value "0123". If customer build does not 
		/// exist for the released build, ComponentMaintenanceVersion value will be "0".
		/// </value>
		public const string ComponentMaintenanceVersion		= "0004";

		/// <value>
		/// Sets the component name based on build.
		/// Note: This value is used for the build versioning and should not be changed.
		/// </value>
		public const string ComponentName 						= "QuickScript";

		/// <summary>
		/// The only constructor is private, so the class cannot be instantiated from outside and
		/// serves purely as a holder for its const values. Because they are const, each value is
		/// copied into any assembly that references it at compile time, so a change takes effect
		/// only after those assemblies are rebuilt.
		/// </summary>
		private ComponentVersioning() // To prevent creating instances of this class
		{
		}
	} // class
} // namespace
