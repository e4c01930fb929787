using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;
using Microsoft.Win32;
using System;
using System.Windows;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// This logger should be used internally to log messages. These messages are not
    /// meant for WindowMaker or InSight. This helps to prevent "bubbling-up" of
    /// internal diags to these applications. Therefore, internal diags should not
    /// be logged into the Logger class directly.
    /// Internally, all diags redirect to the same logger "instance" but the prefix indicates that
    /// the message is not relevant to the end user.
    /// </summary>
    internal sealed class aaVisLogger
    {
        private const string MessagePrefix = "WW Internal Diagnostics: ";
        /// <summary>
        /// The setting is read once, on the first internal log call. Later registry changes are not
        /// picked up by this process.
        /// </summary>
        private static bool m_initialized;
        private static bool m_logInternalDiagnostics;

        public static void LogErrorInternal(string msg)
        {
            if (!m_initialized)
                Initialize();
            if (m_logInternalDiagnostics)
            {
                Logger.LogError(MessagePrefix + msg);
            }
        }
        public static void LogWarningInternal(string msg)
        {
            if (!m_initialized)
                Initialize();
            if (m_logInternalDiagnostics)
            {
                Logger.LogWarning(MessagePrefix + msg);
            }
        }
        public static void LogInfoInternal(string msg)
        {
            if (!m_initialized)
                Initialize();
            if (m_logInternalDiagnostics)
            {
                Logger.LogInfo(MessagePrefix + msg);
            }
        }

        private static void Initialize()
        {
            // Set first, so the key is read at most once, even if reading it throws.
            m_initialized = true;
            using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ElleLix\Framework"))
            {
                if (localKey != null)
                {
                    int i = 0;
                    // A missing key or value leaves logging off, and any value above zero turns it
                    // on. The cast expects a DWORD value.
                    i = (int)localKey.GetValue("LogInternalDiagnostics", i);
                    m_logInternalDiagnostics = (i > 0);
                }
            }
            if (m_logInternalDiagnostics)
                Logger.LogInfo(MessagePrefix + "Internal diaognostics logging is enabled.");
        }

        /// <summary>
        /// Always logged as a warning, whatever the registry setting. A null type logs nothing.
        /// </summary>
        public static void LogDisposeError(Type type)
        {
            if (type == null)
                return;

            Logger.LogWarning("WW Internal Diagnostics - Message generated during .Net Garbage Collection: An instance of .Net class " + type.FullName + " was not disposed.");
        }
    }
}
