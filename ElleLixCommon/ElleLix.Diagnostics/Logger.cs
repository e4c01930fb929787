using System;

namespace ElleLix.Diagnostics
{
    /// <summary>
    /// The product's diagnostic log: one line per message on standard error, with its level and
    /// the identity name set by LogSetIdentityName.
    /// </summary>
    public class Logger
    {
        private static string s_identityName = "";

        public static void LogSetIdentityName(string name) { s_identityName = name ?? ""; }

        public static void LogError(string message) { Write("Error", message); }

        public static void LogWarning(string message) { Write("Warning", message); }

        public static void LogInfo(string message) { Write("Info", message); }

        public static void LogTrace(string message) { Write("Trace", message); }

        /// <summary>
        /// Logging never throws: a finalizer that reports an undisposed object at process exit,
        /// when the error stream is already closed, must not end the process.
        /// </summary>
        private static void Write(string level, string message)
        {
            try
            {
                Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, s_identityName, message);
            }
            catch (Exception e) when (e is System.IO.IOException || e is NotSupportedException || e is ObjectDisposedException)
            {
            }
        }
    }
}
