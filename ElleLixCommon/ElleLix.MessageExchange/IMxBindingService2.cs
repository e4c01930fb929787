using ElleLix.Core;

namespace ElleLix.MessageExchange
{
    /// <summary>Prebinds references; the prebind id is -1 when the reference cannot be bound.</summary>
    public interface IMxBindingService2
    {
        void PrebindReferenceEx(MxReference reference, out int prebindId);
        void UnregisterPreboundReference(int prebindId);
    }
}
