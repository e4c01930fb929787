/*
 * Holds compile-time string constants for this component's name and version numbers.
 */
namespace CymeTix {
internal sealed class ComponentVersioning
{
	public const string ComponentVersion = "0006";
	public const string ComponentMaintenanceVersion = "0000";
	public const string ComponentName = "ClientControlInterop";
	private ComponentVersioning()
	{
	}
}

}
