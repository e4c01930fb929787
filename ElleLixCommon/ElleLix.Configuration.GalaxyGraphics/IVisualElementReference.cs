namespace ElleLix.Configuration.GalaxyGraphics
{
    /// <summary>
    /// Reference to a visual element of the Galaxy.
    /// </summary>
    public interface IVisualElementReference
    {
    }
}
