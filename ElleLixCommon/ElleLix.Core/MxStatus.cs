using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Core
{
    /// <summary>The MX runtime's status of a value or an operation (same fields as aaDataStatus).</summary>
    public struct MxStatus
    {
        public aaDataStatusCategory Category;
        public int detail;
        public aaDataStatusSource detectedBy;
        public int success;
    }
}
