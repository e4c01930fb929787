namespace ElleLix.Core
{
    /// <summary>
    /// How a galaxy object is taken from the package system.
    /// </summary>
    public enum EPACKAGEPROP
    {
        EGET_OBJECT_SECURITY_SESSION
    }
}
