namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Finds the data provider that serves a reference prefix ("" for Galaxy references).</summary>
    public interface IDataProviderService
    {
        IDataProvider GetDataProvider(string prefix);
    }
}
