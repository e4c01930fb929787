namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Bit mask of the enabled Galaxy Browser extensions.
    /// </summary>
    [System.Flags]
    public enum EBrowserExtensionMask
    {
    }
}
