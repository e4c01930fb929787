namespace ElleLix.MessageExchange
{
    /// <summary>The host's access manager; handed through, no member is called.</summary>
    public interface IAccessManagerHost
    {
    }
}
