namespace ElleLix.Visualization.GraphicLibrary
{
    using System;

    /// <summary>
    /// A two-colour fill description (from and to colour) of a window primitive's text or area.
    /// </summary>
    public class aaFill : IDisposable
    {
        private aaColor m_colorFrom = new aaColor();
        private aaColor m_colorTo = new aaColor();

        public aaColor ColorFrom
        {
            get { return m_colorFrom; }
            set { m_colorFrom = value; }
        }

        public aaColor ColorTo
        {
            get { return m_colorTo; }
            set { m_colorTo = value; }
        }

        public void Dispose()
        {
        }
    }
}
