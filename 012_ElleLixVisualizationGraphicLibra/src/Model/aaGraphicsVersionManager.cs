namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Graphic format versions at which the localisation data changed, named by their number.
    /// </summary>
    internal static class aaGraphicsVersionManager
    {
        public const uint GFX_VERSION_1 = 1;
        public const uint GFX_VERSION_126 = 126;
    }
}
