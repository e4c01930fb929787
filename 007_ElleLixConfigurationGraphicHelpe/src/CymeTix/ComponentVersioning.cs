namespace CymeTix 
{
  // ComponentVersioning class - single source for all component version information
  // -------------------------------------------------------------------------------
  public sealed class ComponentVersioning
  {
    // The component product version
    public const string ComponentVersion = "0000";

    // The component maintenance version - reset when component version changes
    public const string ComponentMaintenanceVersion = "0000";

	// The component name
    public const string ComponentName = "ElleLix.Configuration.GraphicHelper";
    // -----------------------------------------------------------------------------

    // private constructor to prevent instances of the object being created
    private ComponentVersioning() {}
  }
}
