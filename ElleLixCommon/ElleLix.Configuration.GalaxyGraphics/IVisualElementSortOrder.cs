namespace ElleLix.Configuration.GalaxyGraphics
{
    /// <summary>
    /// Sort order of the visual elements a graphic browser shows.
    /// </summary>
    public interface IVisualElementSortOrder
    {
    }
}
