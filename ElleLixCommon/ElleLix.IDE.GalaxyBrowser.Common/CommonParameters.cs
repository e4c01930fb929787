namespace ElleLix.IDE.GalaxyBrowser.Common
{
    /// <summary>
    /// Defaults the browser's filter and start-up objects take.
    /// </summary>
    public static class CommonParameters
    {
        /// <summary>
        /// Every extension enabled: all bits set.
        /// </summary>
        public const EBrowserExtensionMask AllExtensionMask = (EBrowserExtensionMask)(-1);

        public const EViewType DefaultViewType = default(EViewType);
    }
}
