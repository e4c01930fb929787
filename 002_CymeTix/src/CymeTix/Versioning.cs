namespace CymeTix {
internal sealed class Versioning
{
	public const string Company = "Ixvoto Systems, Inc.";
	public const string Product = "";
	public const string Copyright = "(c) 2008 Ixvoto Systems, Inc.";
	public const string Trademark = "Galleto and ElleLix are trademarks of Ixvoto Systems, Inc.";

	public const string Configuration = "Release";
	
	public const string BuildNumber = "3009";
	public const string BuildMaintenanceNumber = "0";
	
	/// <summary>
	/// The private constructor keeps this constants-only class from being instantiated.
	/// </summary>
	private Versioning()
	{
	}
}

}
