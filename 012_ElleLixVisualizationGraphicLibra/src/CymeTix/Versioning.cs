/*
 * Holds build and branding text as compile-time constants on a sealed internal class, so other
 * code in the same assembly reads them through the type name.
 */
#region Using directives
using System.Runtime.CompilerServices;
#endregion

namespace CymeTix
{
	#region Versioning class
	internal sealed class Versioning
	{
		#region Public attributes
		public const string	Company						= "Ixvoto Systems, Inc.";
    
		public const string Product						= "";
    
		public const string Copyright					= "(c) 2007 Ixvoto Systems, Inc.";
    
		public const string Trademark					= "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";
    
		public const string Configuration = "Release";
    
		public const string BuildNumber					= "3128";
    
		public const string BuildMaintenanceNumber		= "0162";
    
		#endregion

		/// <summary>
		/// The private constructor stops any instance from being created, so only the constants are
		/// used.
		/// </summary>
		private Versioning() {}
	}
	#endregion
}
