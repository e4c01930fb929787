namespace ElleLix.Configuration.GalaxyGraphics
{
    /// <summary>
    /// Category of a visual element (graphic) in the galaxy.
    /// </summary>
    public enum VisualElementCategory
    {
    }
}
