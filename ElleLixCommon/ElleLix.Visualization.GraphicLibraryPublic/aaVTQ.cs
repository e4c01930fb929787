using System;

namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>Value, time and quality of one reference.</summary>
    public class aaVTQ
    {
        public IData m_value;
        public DateTime m_time;
        public aaQuality m_quality;

        public aaVTQ(IData value, DateTime time, aaQuality quality)
        {
            m_value = value;
            m_time = time;
            m_quality = quality;
        }

        /// <summary>A value with no time (DateTime.MinValue).</summary>
        public aaVTQ(IData value, aaQuality quality) : this(value, DateTime.MinValue, quality) { }
    }
}
