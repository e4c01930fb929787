using ElleLix.Core;

namespace ElleLix.MessageExchange
{
    /// <summary>The MX runtime reports a finished asynchronous operation through this.</summary>
    public interface IMxCallback2
    {
        void OperationComplete(int lCallbackId, ref MxStatus pMxStatus, string pStatusDescription);
    }
}
