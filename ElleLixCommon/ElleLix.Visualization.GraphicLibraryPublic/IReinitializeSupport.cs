namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Re-binds a provider's references, all of them or those of one access name.</summary>
    public interface IReinitializeSupport
    {
        void Reinitialize(int nDefault);
        void ReinitializeAccessName(string strAccessname, int nDefault);
    }
}
