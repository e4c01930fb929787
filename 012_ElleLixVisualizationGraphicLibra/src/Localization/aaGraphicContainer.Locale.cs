namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer
    {
        /// <summary>
        /// The locale a root graphic shows is its locale manager's current one; setting it switches
        /// the texts to that locale. In the editor the texts shown so far are kept as the old
        /// locale's translations first. Nested containers follow their root.
        /// </summary>
        public override int LocaleID
        {
            get
            {
                if (m_container == null && m_localeManager != null && m_localeManager.CurrentLCID != 0)
                {
                    return m_localeManager.CurrentLCID;
                }
                return base.LocaleID;
            }
            set
            {
                if (m_container == null && m_localeManager != null)
                {
                    if (value != m_localeManager.CurrentLCID)
                    {
                        m_localeManager.SwitchLocales(value, DesignMode == aaDesignMode.Design);
                        SwitchEmbeddedSymbolLocale(value);
                        Invalidate();
                    }
                    return;
                }
                base.LocaleID = value;
            }
        }
    }
}
