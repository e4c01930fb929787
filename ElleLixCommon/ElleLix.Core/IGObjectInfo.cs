namespace ElleLix.Core
{
    /// <summary>
    /// A galaxy object found by id or name.
    /// </summary>
    public interface IGObjectInfo
    {
        int Id { get; }
    }
}
