namespace ElleLix.Core
{
    /// <summary>
    /// Code module of a galaxy object that a GetObject call asks for.
    /// </summary>
    public enum ECODEMODULES
    {
        ECODEQS
    }
}
