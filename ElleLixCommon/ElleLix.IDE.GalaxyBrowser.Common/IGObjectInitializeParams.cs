namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Start-up settings of the object browser.
    /// </summary>
    public interface IGObjectInitializeParams
    {
        string InitialSelection { get; set; }
        bool WantMultiSelection { get; set; }
    }
}
