namespace CymeTix
{
	/// <summary>
	/// Top level build version information for the product.
	/// </summary>
	public sealed class Versioning
	{
		public const string Company = @"MELNOVO Software, LLC.";
		public const string Product = @"ElleLix common";
		public const string Copyright = @"© 2002-2024 MELNOVO Group Limited or its subsidiaries. All rights reserved.";
		public const string Trademark = @"Refer to: https://www.melnovo.example/en/legal/trademarks";
		public const string Configuration = @"Release";
		public const string BuildNumber = "3660";
		public const string BuildMaintenanceNumber = "4870";
		public const string BldRevision = "2";

	    /// <summary>
	    /// Private constructor stops instances from being created; the class only carries
	    /// constants, which compile into each referencing assembly, so changing a value needs those
	    /// assemblies rebuilt.
	    /// </summary>
	    private Versioning() {}
	}

	/// <summary>
	/// Per component build version information for the product.
	/// </summary>
	internal sealed class ComponentVersioning
	{
        /// <summary>
        /// Component numbers are strings, so leading zeros like "0012" are kept as written.
        /// </summary>
        public const string ComponentVersion = "0012";
        public const string ComponentMaintenanceVersion = "0000";
		public const string ComponentName = "ThemeColorProvider";

		private ComponentVersioning() {}
	}
}
