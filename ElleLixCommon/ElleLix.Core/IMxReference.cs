namespace ElleLix.Core
{
    /// <summary>
    /// A resolved reference: the object part and the attribute part.
    /// </summary>
    public interface IMxReference
    {
        string AutomationObjectReferenceString { get; }
        string AttributeReferenceString { get; }
    }
}
