namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>A value of the graphic library, readable as each plain type.</summary>
    public interface IData
    {
        aaDataType DataType { get; }
        bool Boolean { get; }
        int Integer { get; }
        float Float { get; }
        string String { get; }

        /// <summary>The value (or its element arrayIndex) as an MX value, or null.</summary>
        object GetMxValue(int arrayIndex);
    }
}
