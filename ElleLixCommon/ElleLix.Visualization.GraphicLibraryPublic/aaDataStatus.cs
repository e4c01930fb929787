namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The status of a value or a write, field for field the MX status.</summary>
    public struct aaDataStatus
    {
        public aaDataStatusCategory Category;
        public int detail;
        public aaDataStatusSource detectedBy;
        public int success;
    }
}
