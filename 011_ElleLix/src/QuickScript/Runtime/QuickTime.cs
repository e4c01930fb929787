using System;
namespace ElleLix.QuickScript.Runtime
{
    /// <summary>
    /// Hosts time related functions.  All members are thread-safe (reentrant). 
    /// </summary>
    public class QuickTime
    {
        /// <summary>
        /// Return the later of time1 and time2.
        /// </summary>
        public static DateTime LaterTime(DateTime time1, DateTime time2) { return time1 < time2 ? time2 : time1; }

        /// <summary>
        /// Return the time since the beginning of 1601, measured in 100 nanoseconds.
        /// </summary>
        public static long ToFileTime(DateTime time) { return time == DateTime.MinValue ? 0 : time.ToFileTime(); }
    }
}
