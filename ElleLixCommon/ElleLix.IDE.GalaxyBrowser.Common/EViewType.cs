namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Tree view of the graphic browser.
    /// </summary>
    public enum EViewType
    {
    }
}
