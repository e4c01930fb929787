namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Visual element filter and sort order of a graphic filter.
    /// </summary>
    public interface IVisualElementFilters
    {
        ElleLix.Configuration.GalaxyGraphics.IVisualElementFilter VEFilter { get; set; }
        ElleLix.Configuration.GalaxyGraphics.IVisualElementSortOrder VESortOrder { get; set; }
    }
}
