namespace ElleLix.Core
{
    /// <summary>A reference to an MX attribute: "Object.Attribute" and its context.</summary>
    public interface MxReference
    {
        string FullReferenceString { get; set; }
        string Context { get; set; }
    }
}
