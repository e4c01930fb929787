namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Which objects the Galaxy Browser searches.
    /// </summary>
    public enum EBrowseScope
    {
        ALL
    }
}
