namespace ElleLix.Core
{
    /// <summary>
    /// Status that configuration and browser calls return.
    /// </summary>
    public enum ERRORCODE
    {
        S_OK = 0,
        ERRORCODE_SUCCESS = S_OK,
        ERRORCODE_FAILURE = 1
    }
}
