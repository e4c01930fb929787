namespace ElleLix.Core
{
    /// <summary>The creatable MX reference.</summary>
    public class MxReferenceClass : MxReference
    {
        public string FullReferenceString { get; set; }
        public string Context { get; set; }
    }
}
