namespace ElleLix.Visualization.GraphicLibrary
{
    using System;

    /// <summary>
    /// The reference forms of graphics and tags: a tag relative to the owning object starts with
    /// "me."; a graphic reference relative to its containing graphic starts with ".@." (after an
    /// optional "object:" prefix); display references carry the "Display" type prefix.
    /// </summary>
    internal static class aaPackageSupport
    {
        public const string DisplayTypeName = "Display";
        private const string RelativeTagPrefix = "me.";
        private const string RelativeVisualElementPrefix = ".@.";

        public static bool IsRelativeReference(string reference)
        {
            return reference != null && reference.StartsWith(RelativeTagPrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsRelativeVisualElementReference(string reference)
        {
            if (string.IsNullOrEmpty(reference))
                return false;
            int colon = reference.IndexOf(':');
            string name = colon >= 0 ? reference.Substring(colon + 1) : reference;
            return name.StartsWith(RelativeVisualElementPrefix, StringComparison.Ordinal);
        }
    }
}
