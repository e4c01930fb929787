namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Receives the outcome of a write issued through IDataProvider.SetValue.</summary>
    public interface ISetDataResultsCallback
    {
        void OnSetDataResult(int handle, ref aaDataStatus status, string description);
    }
}
