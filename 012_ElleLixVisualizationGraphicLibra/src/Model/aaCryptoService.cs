namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The stored data-provider configuration is encrypted with the product's own key, which this
    /// library does not hold and does not reproduce. Decrypt therefore yields no configuration,
    /// and the loader falls back to the default data providers.
    /// </summary>
    internal static class aaCryptoService
    {
        public static string Decrypt(string encrypted)
        {
            return string.Empty;
        }
    }
}
