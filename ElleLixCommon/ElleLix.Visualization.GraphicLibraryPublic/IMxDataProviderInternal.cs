namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Hands the MX provider the host's access manager and user connection.</summary>
    public interface IMxDataProviderInternal
    {
        void InitializeLMX(object accessManager, object mxUserConnection);
    }
}
