namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>aaDataStatus.success of a value that could not be had.</summary>
    public enum NO_GOOD_CODE
    {
        aaSTAT_NO_GOOD = 0
    }
}
