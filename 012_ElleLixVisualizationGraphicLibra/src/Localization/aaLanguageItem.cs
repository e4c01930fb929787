namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A locale configured on a graphic, with the default font of its texts.
    /// </summary>
    public class aaLanguageItem
    {
        private int m_localeID;
        private string m_fontName;
        private bool m_isRemovable = true;

        public aaLanguageItem(int localeID, string fontName)
        {
            m_localeID = localeID;
            m_fontName = fontName;
        }

        public int LocaleID
        {
            get { return m_localeID; }
        }

        public string FontName
        {
            get { return m_fontName; }
        }

        /// <summary>
        /// False for a locale that the galaxy configures, which the graphic may not drop.
        /// </summary>
        public bool IsRemovable
        {
            get { return m_isRemovable; }
            set { m_isRemovable = value; }
        }
    }
}
