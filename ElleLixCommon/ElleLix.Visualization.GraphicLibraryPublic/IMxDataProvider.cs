namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The Galaxy (MX) data provider: it exposes the MX connection it works on.</summary>
    public interface IMxDataProvider : IDataProvider
    {
        object MxUserConnection { get; }
        object AccessManagerHost { get; }
    }
}
