using System;

namespace CymeTix 
{
	/// <summary>
	/// AutomatedBuildVersioning FILE
	/// </summary>
	internal sealed class Versioning
	{
		#region Build Versioning

		// Company Information
		/// <summary>Company</summary>
		public const String	Company				= "Ixvoto Systems, Inc.";
		/// <summary>Product</summary>
		public const String	Product				= "";
		/// <summary>Copyright</summary>
		public const String	Copyright			= "(c) 2007 Ixvoto Systems, Inc.";
		/// <summary>Trademark</summary>
		public const String	Trademark			= "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";

		/// <summary>Configuration</summary>
		public const String	Configuration		= "Release"; 
		
		/// <summary>BuildNumber</summary>
		public const String	BuildNumber			= "3128";
		/// <summary>BuildMaintenanceNumber</summary>
		public const String	BuildMaintenanceNumber			= "0162";
    	#endregion

		/// <summary>
		/// The private constructor stops instances from being created, leaving only the constants.
		/// </summary>
		private Versioning()
		{
		}
	}
}
