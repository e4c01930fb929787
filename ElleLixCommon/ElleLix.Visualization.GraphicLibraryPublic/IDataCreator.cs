namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>The host's factory for the IData values a provider hands back.</summary>
    public interface IDataCreator
    {
        IData CreateIData();
        IData CreateIData(bool val);
        IData CreateIData(int val);
        IData CreateIData(float val);
        IData CreateIData(string val);
        IData CreateIData(object val);
    }
}
