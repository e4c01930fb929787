namespace ElleLix.Core
{
    /// <summary>
    /// Namespace a galaxy object name is looked up in.
    /// </summary>
    public enum Namespace
    {
        ValidNamespace
    }
}
