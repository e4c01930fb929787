namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>
    /// Graphic format versions at which a display or symbol's container layout changed, named by
    /// their number; the container loaders pick their reader by them.
    /// </summary>
    public static class Constants
    {
        public const uint EllelixGraphicVersion5 = 5;
        public const uint EllelixGraphicVersion18 = 18;
        public const uint EllelixGraphicVersion21 = 21;
        public const uint EllelixGraphicVersion23 = 23;
        public const uint EllelixGraphicVersion56 = 56;
        public const uint EllelixGraphicVersion87 = 87;
        public const uint EllelixGraphicVersion110 = 110;
        public const uint EllelixGraphicVersion111 = 111;
    }
}
