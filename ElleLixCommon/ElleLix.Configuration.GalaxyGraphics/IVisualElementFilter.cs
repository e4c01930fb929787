namespace ElleLix.Configuration.GalaxyGraphics
{
    /// <summary>
    /// Filter on the visual elements a graphic browser shows.
    /// </summary>
    public interface IVisualElementFilter
    {
    }
}
