namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>
    /// The answer of IDataProvider.SetValue. The providers and the graphic library name the same
    /// results differently; those names share one value.
    /// </summary>
    public enum aaSetDataResult
    {
        Success = 0,
        Succeeded = Success,
        SetDataFailed = 1,
        Failed = SetDataFailed,
        SetDataNoAccess = 2,
        ReadOnlyFailed = SetDataNoAccess,
        SecurityViolationTag = SetDataNoAccess,
        CommFailure = 3
    }
}
