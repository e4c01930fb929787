namespace ElleLix.Core
{
    /// <summary>A Windows FILETIME: 100 ns ticks since 1601 UTC, in two 32-bit halves.</summary>
    public struct _FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
