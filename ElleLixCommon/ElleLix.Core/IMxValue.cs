namespace ElleLix.Core
{
    /// <summary>A value of the MX runtime.</summary>
    public interface IMxValue
    {
        void PutCustomStructVB(int structId, ref byte[] data);
    }
}
