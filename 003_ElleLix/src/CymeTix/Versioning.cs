namespace CymeTix
{
	/// <summary>
	/// Holds versioning information for all assemblies.
	/// </summary>
	internal sealed class Versioning
	{
		// The company name that goes into the 'Company' assembly property
		public const string Company = "Ixvoto Systems, Inc.";
		// The product name that goes into the 'Product' assembly property
		public const string Product = "";
		// The copyright message that goes into the 'Copyright' assembly property
		public const string Copyright = "(c) 2007 Ixvoto Systems, Inc.";
		// The trademark message that goes into the 'Trademark' assembly property
		public const string Trademark = "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";
		// The configuration, ie. 'Release', 'Debug', 'CandidateRelease', or empty.
		public const string Configuration = "Release";
		// The build number that goes into each assembly property.  ie. 1.0.<build number>.0
		public const string BuildNumber = "3128";
		// Maintenance Build Version
		public const string BuildMaintenanceNumber = "0162";
		// Disable creation
		private Versioning() {}
	}
}
