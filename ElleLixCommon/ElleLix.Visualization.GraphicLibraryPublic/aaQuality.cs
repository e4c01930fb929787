/*
 * Holds one OPC quality code and classes it by its two status bits (mask 0xC0), turning it into
 * the graphic library's three-way quality and, through a constructor, back.
 */
namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>
    /// An OPC quality code. Quality and OpcQuality both read and set the whole code.
    /// </summary>
    public class aaQuality
    {
        private const short StatusMask = 0xC0;
        private const short Initializing = 0x20;   // bad, waiting for initial data

        private OpcQualityMask m_quality;

        /// <summary>
        /// The code starts at 0, so a new aaQuality is bad.
        /// </summary>
        public aaQuality() { }

        public aaQuality(short quality) { m_quality = (OpcQualityMask)quality; }

        public aaQuality(OpcQualityMask quality) { m_quality = quality; }

        /// <summary>
        /// Good becomes 0xC0 and Bad 0; Unknown becomes 0x40, uncertain.
        /// </summary>
        public aaQuality(aaDataQuality quality)
        {
            m_quality = quality == aaDataQuality.Good ? OpcQualityMask.QualityGood
                : quality == aaDataQuality.Bad ? OpcQualityMask.QualityBad : OpcQualityMask.QualityUncertain;
        }

        public OpcQualityMask Quality { get { return m_quality; } set { m_quality = value; } }

        public OpcQualityMask OpcQuality { get { return m_quality; } set { m_quality = value; } }

        /// <summary>
        /// Both status bits must be set: 0xD8 &amp; 0xC0 = 0xC0 is good, while 0x40 &amp; 0xC0 =
        /// 0x40 is neither good nor bad.
        /// </summary>
        public bool IsGood { get { return ((short)m_quality & StatusMask) == StatusMask; } }

        public bool IsBad { get { return ((short)m_quality & StatusMask) == 0; } }

        /// <summary>
        /// Mask 0xFC clears only the two low bits, so 0x20 to 0x23 count as initializing and 0x24
        /// does not.
        /// </summary>
        public bool IsInitializing { get { return ((short)m_quality & 0xFC) == Initializing; } }

        public bool IsBadOrInitializing { get { return IsBad || IsInitializing; } }

        public aaDataQuality GraphicLibraryQuality
        {
            // A code that is neither good nor bad, such as 0x40, gives Unknown.
            get { return IsGood ? aaDataQuality.Good : IsBad ? aaDataQuality.Bad : aaDataQuality.Unknown; }
        }
    }
}
