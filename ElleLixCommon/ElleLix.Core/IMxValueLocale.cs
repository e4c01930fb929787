namespace ElleLix.Core
{
    /// <summary>An MX value that may hold a locale object, freed once the value is written.</summary>
    public interface IMxValueLocale : IMxValue
    {
        void FreeLocaleObject();
    }
}
