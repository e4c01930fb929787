namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// An object the browser returns.
    /// </summary>
    public interface IGObjectReference
    {
        string Reference { get; set; }
        int Id { get; set; }
    }
}
