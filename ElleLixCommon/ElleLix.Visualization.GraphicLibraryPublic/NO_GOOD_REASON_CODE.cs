namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>aaDataStatus.detail of a value that could not be had.</summary>
    public enum NO_GOOD_REASON_CODE
    {
        aaNO_GOOD_CODE_MASK = 1
    }
}
