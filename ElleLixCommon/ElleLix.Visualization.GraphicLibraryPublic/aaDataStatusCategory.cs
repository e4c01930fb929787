/*
 * Values for aaDataStatus.Category: aaCATEGORY_COMM_OK is 0, the rest 1 to 7.
 */
namespace ElleLix.Visualization.GraphicLibraryPublic
{
    public enum aaDataStatusCategory
    {
        aaCATEGORY_COMM_OK = 0,
        Unspecified,
        Uninitialized,
        Unknown,
        COMMFAILURE,
        aaCATEGORY_NO_GOOD,
        DataConversionError,
        MinorError
    }
}
