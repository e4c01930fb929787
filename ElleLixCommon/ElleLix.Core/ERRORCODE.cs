namespace ElleLix.Core
{
    /// <summary>
    /// Status that configuration calls return.
    /// </summary>
    public enum ERRORCODE
    {
        ERRORCODE_SUCCESS = 0,
        ERRORCODE_FAILURE = 1
    }
}
