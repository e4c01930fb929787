namespace ElleLix.Core
{
    /// <summary>
    /// A value of the MX runtime, such as an attribute value that a configuration editor site
    /// fills in.
    /// </summary>
    public interface IMxValue
    {
        void PutCustomStructVB(int structId, ref byte[] data);
    }
}
