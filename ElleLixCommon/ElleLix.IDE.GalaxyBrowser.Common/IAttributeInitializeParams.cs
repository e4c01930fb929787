namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Start-up settings of the attribute browser.
    /// </summary>
    public interface IAttributeInitializeParams
    {
        string InitialSelection { get; set; }
        bool WantMultiSelection { get; set; }
        bool IsStartedFromIntouch { get; set; }
    }
}
