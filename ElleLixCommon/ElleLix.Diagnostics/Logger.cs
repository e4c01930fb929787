using System;

namespace ElleLix.Diagnostics
{
    /// <summary>
    /// The product's diagnostic log: one line per message on standard error, with its level.
    /// </summary>
    public class Logger
    {
        public static void LogError(string message) { Write("Error", message); }

        public static void LogWarning(string message) { Write("Warning", message); }

        public static void LogTrace(string message) { Write("Trace", message); }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
        }
    }
}
