/*
 * Types an IData reports in DataType: None is 0, the others 1 to 9.
 */
namespace ElleLix.Visualization.GraphicLibraryPublic
{
    public enum aaDataType
    {
        None = 0,
        Boolean,
        Discrete,
        Integer,
        Float,
        Double,
        String,
        Time,
        ElapsedTime,
        DINTArray
    }
}
