namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Object part of a browser filter.
    /// </summary>
    public interface IObjectFilter
    {
        string ObjectName { get; set; }
        int ContextObjectId { get; set; }
        EBrowseScope BrowseScope { get; set; }
        EDefaultDisplayScope DefaultDisplayScope { get; set; }
    }
}
