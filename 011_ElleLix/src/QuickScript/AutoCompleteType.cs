/*
 * Kinds of entry an auto-complete list can offer, from members and types to keywords.
 */
namespace ElleLix.QuickScript
{
    public enum AutoCompleteType
    {
        Method = 0,
        Property = 1,
        Field = 2,
        Namespace = 3,
        Struct = 4,
        Class = 5,
        Interface = 6,
        Enumeration = 7,
        EnumValue = 8,
        KeyWord = 9,
        Attribute = 2
    }
}
