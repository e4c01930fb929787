using ElleLix.Core;

namespace ElleLix.MessageExchange
{
    /// <summary>Resumes and suspends the scanning of a registered reference.</summary>
    public interface IMxScanOnDemand
    {
        void ActivateReference(int hRef, IMxCallback callback, out MxStatus status);
        void SuspendReference(int hRef, IMxCallback callback, out MxStatus status);
    }
}
