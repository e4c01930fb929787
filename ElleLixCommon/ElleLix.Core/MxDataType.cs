/*
 * Lists the MX value types. MxUnknown is another name for MxDataTypeUnknown, and MxBoolean onward
 * count up from 1.
 */
namespace ElleLix.Core
{
    /// <summary>The type of an MX value.</summary>
    public enum MxDataType
    {
        MxDataTypeUnknown = -1,
        MxUnknown = MxDataTypeUnknown,
        MxNoData = 0,
        MxBoolean,
        MxInteger,
        MxFloat,
        MxDouble,
        MxString,
        MxTime,
        MxElapsedTime,
        MxEnum,
        MxCustomStruct
    }
}
