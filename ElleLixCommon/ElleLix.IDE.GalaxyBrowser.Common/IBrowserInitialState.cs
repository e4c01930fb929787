namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Which Galaxy Browser extensions are enabled and which one opens first.
    /// </summary>
    public interface IBrowserInitialState
    {
        IBrowserExtensionInfo CreateBrowserExtensionInfo(out ElleLix.Core.ERRORCODE status, out string strMsg);
        EBrowserExtensionMask BrowserExtensionMask { get; set; }
        IBrowserExtensionInfo[] ExcludedExtensions { get; set; }
        IBrowserExtensionInfo[] IncludedExtensions { get; set; }
        System.Guid DefaultExtension { get; set; }
    }
}
