using ElleLix.Core;

namespace ElleLix.Configuration.GraphicInterOp
{
    /// <summary>
    /// Finds the well-known client controls of a client control assembly (called by the IDE).
    /// </summary>
    public interface IWKCCFinder
    {
        void Initialize(string assemblyPath);

        void Dispose();

        void GetWellKnownClientControls(out string[] controlClassNames, out string[] toolboxInfos, out ERRORCODE status, out string statusMessage);
    }
}
