using ElleLix.Core;

namespace ElleLix.MessageExchange
{
    /// <summary>The MX runtime calls back through this: value changes and write results.</summary>
    public interface IMxCallback
    {
        void OnDataChange(int userData);
        void OnSetAttributeResult(int hRef, ref MxStatus pMxStatus, string pStatusDescription, IMxValue pMxValueOut);
    }
}
