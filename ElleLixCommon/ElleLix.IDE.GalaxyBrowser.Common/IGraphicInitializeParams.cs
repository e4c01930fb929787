namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Start-up settings of the graphic browser.
    /// </summary>
    public interface IGraphicInitializeParams
    {
        bool WantMultiSelection { get; set; }
        bool IsStartedFromIntouch { get; set; }
        string InitialSelection { get; set; }
        EViewType DefaultView { get; set; }
        int ViewsMask { get; set; }
    }
}
