namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Values a browser control hands back.
    /// </summary>
    public interface IaaReturnValues
    {
        System.Guid ControlGuid { get; set; }
        object[] ReturnValues { get; set; }
    }
}
