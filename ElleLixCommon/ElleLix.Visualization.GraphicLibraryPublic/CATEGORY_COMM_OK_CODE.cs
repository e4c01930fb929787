namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>aaDataStatus.success of a good value (true as a COM boolean).</summary>
    public enum CATEGORY_COMM_OK_CODE
    {
        aaSTAT_COMM_OK = -1
    }
}
