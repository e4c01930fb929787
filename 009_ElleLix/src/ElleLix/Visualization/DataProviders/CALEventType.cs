/*
 * Event kinds numbered from 1, each member one above the previous, so COMMAND_RESPN is 12.
 */
namespace ElleLix.Visualization.DataProviders
{
    public enum CALEventType
    {
        DISCONNECTED = 1,
        CONNECTED = DISCONNECTED + 1,
        DATA = CONNECTED + 1,
        ADVACK = DATA + 1,
        ADVNAK = ADVACK + 1,
        UNADVACK = ADVNAK + 1,
        UNADVNAK = UNADVACK + 1,
        WRITEACK = UNADVNAK + 1,
        WRITENAK = WRITEACK + 1,
        REQACK = WRITENAK + 1,
        REQNAK = REQACK + 1,
        COMMAND_RESPN = REQNAK + 1,
        /// <summary>
        /// Set explicitly to 16, so values 13 to 15 are unused.
        /// </summary>
        STATUS = 16
    }
}
