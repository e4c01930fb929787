/*
 * Adds an Initialize and Uninitialize lifetime pair to the service provider contract.
 */
namespace ElleLix.Visualization.GraphicLibraryInternal
{
    public interface IaaServiceManager : IaaServiceProvider
    {
        void Initialize();
        void Uninitialize();
    }
}
