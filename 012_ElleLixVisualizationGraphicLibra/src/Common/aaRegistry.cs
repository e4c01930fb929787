using Microsoft.Win32;
using System;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary.Common
{
    /// <summary>
    /// Contains functionality for reading registry values
    /// </summary>
    public static class aaRegistry
    {
        #region private constants

        /// <summary>
        /// The registry key which contains the values for visualization.
        /// </summary>
        private const string REG_KEY_VIZUALIZATION = @"SOFTWARE\ElleLix\Framework\Visualization";

        /// <summary>
        /// The name of the registry value which determines whether data folding is enabled.
        /// </summary>
        /// <remarks>True if the value of this key is 1, False if the value of this key is 0</remarks>
        private const string REG_VALUE_VIZ_DATA_FOLDING_ENABLED = "DataFoldingEnabled";

        #endregion

        #region private fields

        /// <summary>
        /// This is a cached value since the system can not be restarted when the value
        /// changes anyway, so constantly reading the registry is unnecessary and slows 
        /// everything - however, it can be used in unit tests to read this value multiple 
        /// times (intenionally or not) due to the static-ness of this field - it should 
        /// therefore always be initialized to false before using the value for this key
        /// </summary>
        private static bool m_isDataFoldingEnabled_ValueRead;

        /// <summary>
        /// The value of the key <see cref="IsDataFoldingEnabled"/> which is cached
        /// in <see cref="m_isDataFoldingEnabled_ValueRead"/> , this value is only 
        /// useful in reading the cached state of the registry
        /// </summary>
        private static bool m_isDataFoldingEnabled;

        #endregion

        #region public methods

        /// <summary>
        /// The flag indicating if data folding is enabled for visualization
        /// </summary>
        /// <returns>True if the registry has enabled the data folding for viz controls</returns>
        public static bool IsDataFoldingEnabled()
        {
            // The registry is read once per process; later changes to the value are not seen until
            // restart.
            if (m_isDataFoldingEnabled_ValueRead)
            {
                return m_isDataFoldingEnabled;
            }

            RegistryKey regKeyVizualization = null;
            int valueInt = 0;

            try
            {
                // Opened read-only; a missing key leaves valueInt at 0, which reads as disabled.
                regKeyVizualization = Registry.LocalMachine.OpenSubKey(REG_KEY_VIZUALIZATION, false);

                if (regKeyVizualization != null)
                {
                    // The cast throws InvalidCastException, a SystemException, if the value is
                    // stored as a non-DWORD kind; the catch then leaves valueInt at 0.
                    valueInt = (int) regKeyVizualization.GetValue(REG_VALUE_VIZ_DATA_FOLDING_ENABLED, valueInt);

                }
            }
            catch (SystemException ex)
            {
                // Failures are traced, not thrown, so a failed read is cached as disabled just
                // like a missing value.
                Logger.LogTrace(String.Format("Reading IsDataFoldingEnabled registry key failed for the following reason: '{0}'", ex.ToString()));
            }
            finally
            {
                if (regKeyVizualization != null) { regKeyVizualization.Close(); }
            }

            // The flag is set even after a failure, so a failed read is never retried.
            m_isDataFoldingEnabled_ValueRead = true;
            // Any non-zero value enables folding, e.g. 1 or 2 give true and 0 gives false.
            m_isDataFoldingEnabled = (valueInt != 0) ? true : false;

            return m_isDataFoldingEnabled;


        }

        #endregion

    }
}
