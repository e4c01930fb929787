/*
 * Values for aaDataStatus.detectedBy; Unknown, 0, is the single member.
 */
namespace ElleLix.Visualization.GraphicLibraryPublic
{
    public enum aaDataStatusSource
    {
        Unknown = 0
    }
}
