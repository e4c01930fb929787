namespace CymeTix
{
	/// <summary>
	/// Versioning declares constants used for generating AssemblyInfo.cs file.
	/// </summary>
	internal sealed class Versioning
	{
		/// <summary>
		/// Sets the company to be used by .NET version
		/// </summary>
		public const string Company = "Ixvoto Systems, Inc.";

		/// <summary>
		/// This value is generated and must be set by the build environment.
		/// </summary>
		public const string Product = "";

		/// <summary>
		/// Sets the copyright to be used by .NET version
		/// </summary>
		public const string Copyright = "(c) 2003 Ixvoto Systems, Inc.";

		/// <summary>
		/// Sets the trademark to be used by .NET version
		/// </summary>
		public const string Trademark = "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";

		/// <summary>
		/// This is level 1 and 2 branch merge accept property
		/// </summary>
		public const string Configuration = "Release";

		/// <summary>
		/// This is level 1 and 2 branch merge accept property
		/// </summary>
		public const string BuildNumber = "3043";

		/// <summary>
		/// This is level 1 and 2 branch merge accept property
		/// </summary>
		public const string BuildMaintenanceNumber = "0155";

		/// <summary>
		/// A private constructor stops instances; every member is const. The class is internal, so
		/// these values are visible only within this assembly, and being const they are fixed into
		/// the code that reads them when it is compiled.
		/// </summary>
		private Versioning() // To prevent creating instances of this class
		{
		}
	} //class
} //namespace
