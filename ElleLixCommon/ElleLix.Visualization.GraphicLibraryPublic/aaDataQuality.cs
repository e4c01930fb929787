namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The graphic library's three-way quality.</summary>
    public enum aaDataQuality
    {
        Good,
        Unknown,
        Bad
    }
}
