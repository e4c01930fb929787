namespace ElleLix.Visualization.GraphicLibraryPublic
{
    /// <summary>OPC quality codes; bits 7-6 hold the status (00 bad, 01 uncertain, 11 good).</summary>
    public enum OpcQualityMask : short
    {
        NULL = 0,
        OPCQualityMask_NONE = 0,
        QUALITY_BAD = 0,
        QualityBad = 0,
        Bad = 0,
        QualityUncertain = 0x40,
        QualityGood = 0xC0
    }
}
