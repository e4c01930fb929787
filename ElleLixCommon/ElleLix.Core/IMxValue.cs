namespace ElleLix.Core
{
    /// <summary>
    /// Attribute value that a configuration editor site fills in.
    /// </summary>
    public interface IMxValue
    {
    }
}
