using System;
using ElleLix.Diagnostics;
namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Internal diagnostics are written only when the LogInternalDiagnostics value under HKLM
    /// SOFTWARE\ElleLix\Framework is above zero, read once on first use.
    /// </summary>
    internal sealed  class aaVisLogger
    {
        private const string MessagePrefix = "WW Internal Diagnostics: ";
        private static bool m_initialized = false;
        private static bool m_logInternalDiagnostics = false;


        /// <summary>
        /// Log error messages with a "WW internal diagnostics" prefix.
        /// </summary>
        public static void LogErrorInternal(string msg)
        {
            if (m_initialized == false) {
                Initialize();
            }
            // Messages are silently discarded while the registry switch is off.
            if (m_logInternalDiagnostics == true) {
                Logger.LogError(MessagePrefix + msg);
            }
        }
        /// <summary>
        /// Log warning messages with a "WW internal diagnostics" prefix.
        /// </summary>
        public static void LogWarningInternal(string msg)
        {
            if (m_initialized == false) {
                Initialize();
            }
            if (m_logInternalDiagnostics == true) {
                Logger.LogWarning(MessagePrefix + msg);
            }
        }
        /// <summary>
        /// Log info messages with a "WW internal diagnostics" prefix. 
        /// </summary>
        public static void LogInfoInternal(string msg)
        {
            if (m_initialized == false) {
                Initialize();
            }
            if (m_logInternalDiagnostics == true) {
                Logger.LogInfo(MessagePrefix + msg);
            }
        }
        /// <summary>
        /// Logs information about an instance of a .Net class (object) that 
        /// was not disposed and was being collected by the garbage collector.
        /// </summary>
        /// <remarks>
        /// The result will be a recognizable log entry, that would appear in the Application's log, if the internal diagnostics logging key is enabled.
        /// </remarks>
        /// <param name="type">The object type.</param>
        public static void LogDisposeError(System.Type type)
        {
            if (type == null) {
                return;
            }
            // Always written, whatever the registry switch, unlike the internal log methods.
            Logger.LogWarning("WW Internal Diagnostics - Message generated during .Net Garbage Collection: An instance of .Net class " + type.FullName + " was not disposed.");
        }
        /// <summary>
        /// Initializes internal logging key and enables logging of internal diagnostics if desired.
        /// </summary>
        private static void Initialize()
        {
            // Set before the registry read so a read that throws is not retried on later calls;
            // logging then stays off.
            m_initialized = true; // Assume intializaiton will complete.
            using (Microsoft.Win32.RegistryKey rkFrameworkRoot = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ElleLix\\Framework")) {
                // A missing key leaves internal logging off.
                if (rkFrameworkRoot != null) {
                    int fLog = 0;
                    // An absent value returns the default 0; a value that is not a DWORD makes the
                    // cast throw.
                    fLog = (int)rkFrameworkRoot.GetValue("LogInternalDiagnostics", fLog);
                    m_logInternalDiagnostics = (fLog > 0);
                }
            }
            if (m_logInternalDiagnostics == true) {
                Logger.LogInfo("WW Internal Diagnostics: Internal diaognostics logging is enabled.");
            }
        }
    }
}
