namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Which objects the Galaxy Browser shows at first.
    /// </summary>
    public enum EDefaultDisplayScope
    {
        ALL
    }
}
