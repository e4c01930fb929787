namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One translatable item in the flat list a locale manager exports and imports
    /// (ExportLocalizedArrayList / ImportLocalizedArrayList).
    /// </summary>
    public class aaLocaleItemDescriptor
    {
        public uint ElementID;
        /// <summary>The item's path in the locale manager.</summary>
        public string PhraseID;
        /// <summary>The text in the primary locale.</summary>
        public string PrimaryText;
        /// <summary>The text in this item's locale.</summary>
        public string Translation;
        public bool RequiresTranslation;
        public aaLocalizedStringType StringType;
        public int LCID;

        public aaLocaleItemDescriptor(uint elementID, string phraseID, string primaryText, string translation,
            bool requiresTranslation, aaLocalizedStringType stringType, int lcid)
        {
            ElementID = elementID;
            PhraseID = phraseID;
            PrimaryText = primaryText;
            Translation = translation;
            RequiresTranslation = requiresTranslation;
            StringType = stringType;
            LCID = lcid;
        }
    }
}
