namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The graphic library's own log: objects that were finalized without Dispose, and internal
    /// warnings that are of interest to developers only.
    /// </summary>
    internal static class aaVisLogger
    {
        /// <summary>Logs that an object of the given type reached its finalizer undisposed.</summary>
        public static void LogDisposeError(Type type)
        {
            Trace.WriteLine("Object of type " + (type == null ? "?" : type.FullName) + " was not disposed.", "GraphicLibrary");
        }

        public static void LogWarningInternal(string message)
        {
            Trace.WriteLine(message, "GraphicLibrary warning");
        }
    }
}
