namespace CymeTix {
	/// <summary>
	/// Holds build metadata as compile-time constants; const values are copied into referencing
	/// assemblies when they compile.
	/// </summary>
	public sealed class Versioning {
		public const string Company = "Ixvoto Systems, Inc.";

		public const string Product = "";

		public const string Copyright = "(c) 2003 Ixvoto Systems, Inc.";

		public const string Trademark = "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";

		public const string Configuration = "Release";

		/// <summary>
		/// Fixed four-digit string; changing it only affects assemblies rebuilt against this one.
		/// </summary>
		public const string BuildNumber = "0648";

		// Build used as "maintenance" component of version #.
		// Value of this constant is filled in by MSBuild during the creation of the build
		public const string BuildMaintenanceNumber = "0153";

		#region Constructors

		// avoid accidental instantiation
		private  Versioning()
		{
		}
		#endregion

	}
}
