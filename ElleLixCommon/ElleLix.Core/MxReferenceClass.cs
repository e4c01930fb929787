/*
 * Holds a settable reference string and context, and builds a read-only reference to an
 * enumeration's strings from the enum data stored in an MxValueClass.
 */
namespace ElleLix.Core
{
    /// <summary>The creatable MX reference.</summary>
    public class MxReferenceClass : MxReference
    {
        public string FullReferenceString { get; set; }
        public string Context { get; set; }

        /// <summary>The reference of the strings of the enumeration a value belongs to.</summary>
        public IMxReference GenerateEnumStringsReference(MxValueClass value)
        {
            string objectName;
            short enumAttributeId, primitiveId, attributeId;
            value.GetCustomEnum(out objectName, out enumAttributeId, out primitiveId, out attributeId);
            // The object part is the value's object name, and the attribute part is
            // "primitiveId.attributeId.EnumStrings", so ids 2 and 5 give "2.5.EnumStrings".
            return new EnumStringsReference(objectName, string.Format("{0}.{1}.EnumStrings", primitiveId, attributeId));
        }

        private class EnumStringsReference : IMxReference
        {
            public EnumStringsReference(string objectName, string attribute)
            {
                AutomationObjectReferenceString = objectName;
                AttributeReferenceString = attribute;
            }

            public string AutomationObjectReferenceString { get; private set; }
            public string AttributeReferenceString { get; private set; }
        }
    }
}
