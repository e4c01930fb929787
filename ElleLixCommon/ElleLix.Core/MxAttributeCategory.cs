namespace ElleLix.Core
{
    /// <summary>
    /// Category of an attribute of the message-exchange runtime, as the galaxy reports it.
    /// </summary>
    public enum MxAttributeCategory
    {
        AttributeUndefined = 0,
        Engineering,
        TimeStamp,
        QualifiedStatus,
        SecurityStatus,
        SecurityDescription,
    }
}
