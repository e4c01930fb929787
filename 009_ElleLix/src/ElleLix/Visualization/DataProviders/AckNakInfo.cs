/*
 * Carries a single integer item handle, the whole content of AckNakInfo.
 */
namespace ElleLix.Visualization.DataProviders
{
    public struct AckNakInfo
    {
        //// Item handle
        public int ItemHandle;
    }
}
