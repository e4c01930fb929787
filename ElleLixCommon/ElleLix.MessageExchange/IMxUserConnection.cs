namespace ElleLix.MessageExchange
{
    /// <summary>A user's connection to the MX runtime.</summary>
    public interface IMxUserConnection
    {
    }
}
