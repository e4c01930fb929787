/*
 * Finds the language of an installed product through msi.dll and caches it in a static field.
 * GetInTouchDefaultLanguageID is the entry point: while the cache is -1 it runs the private
 * lookup, which searches for products under one hard-coded upgrade code, tries a second code if
 * the first finds none, then opens the first match with installer UI turned off and reads its
 * language. The lookup returns 6 when nothing is found. In that case the caller gets the current
 * culture's LCID and the cache stays -1.
 */
using System; 
using System.Text; 
using System.Runtime.InteropServices; 
using System.Globalization; 
using System.Threading;

namespace ElleLix.Visualization.GraphicLibraryInternal
{
    /// <summary>
    /// Only NONE is used, to stop installer dialogs from appearing.
    /// </summary>
    enum aaInstallUILevel : int
    {
        INSTALLUILEVEL_NONE = 2,
        INSTALLUILEVEL_BASIC = 3,
        INSTALLUILEVEL_REDUCED = 4,
        INSTALLUILEVEL_FULL = 5,
    }

    enum aaWin32ErrorCode : short
    {
        ERROR_BAD_CONFIGURATION = 1610,
        ERROR_INVALID_PARAMETER = 87,
        ERROR_NO_MORE_ITEMS = 259,
        ERROR_NOT_ENOUGH_MEMORY = 8,
        ERROR_SUCCESS = 0,
        ERROR_INVALID_HANDLE = 6
    }

    public class aaInstalledProductInfo
    {
        /// <summary>
        /// Writes the product code at iProductIndex into lpProductBuf, which needs room for a
        /// braced GUID and a terminator.
        /// </summary>
        [DllImport("Msi.dll")]
        static extern UInt32 MsiEnumRelatedProductsW(
            [MarshalAs(UnmanagedType.LPWStr)]
                    string lpUpgradeCode,
            int dwReserved,
            int iProductIndex,
            [MarshalAs(UnmanagedType.LPWStr)]
                    StringBuilder lpProductBuf);
        
        [DllImport("msi.dll", SetLastError = true)]
        static extern int MsiSetInternalUI(int dwUILevel, ref IntPtr phWnd);

        [DllImport("msi.dll")]
        static extern int MsiOpenProduct(string szProduct, out IntPtr hProduct);

        [DllImport("Msi.dll")]
        static extern short MsiGetLanguage(IntPtr hInstall);

        [DllImport("Msi.dll")]
        static extern uint MsiCloseHandle(IntPtr hInstall);

        private aaInstalledProductInfo()
        { 
        }

        /// <summary>
        /// Example: if the lookup returns 1033, both the cache and the result become 1033. If it
        /// returns 6, the current culture's LCID is returned and the cache stays -1, so the next
        /// call repeats the lookup.
        /// </summary>
        public static int GetInTouchDefaultLanguageID()
        {
            int localeID = 0;
            short localeID1 = m_InTouchInstalledLanguageID;
            if (m_InTouchInstalledLanguageID == -1)
            {
                aaInstalledProductInfo instprodinfo = new aaInstalledProductInfo();
                localeID1 = instprodinfo.GetInTouchInstalledLanguageID();
            }

            if (localeID1 != 6)
            {
                // The chained assignment stores the value in the cache and returns it. Because 6
                // is never stored, a cached value is never 6.
                localeID = m_InTouchInstalledLanguageID = localeID1;
            }
            else
            {
                localeID = CultureInfo.CurrentCulture.LCID;
            }

            return localeID;
        }

        private short GetInTouchInstalledLanguageID()
        {
            Monitor.Enter(this);
            // This default is returned when no product is found, when opening the product fails,
            // or when an exception is swallowed.
            short localeID = 6;
            string curProductCode = "{7F57F728-B11A-44D8-B095-B989DA2FD4F2}";
            int upgradeCodeBufLen = 0;
            int index = 0;

            // The capacity of 39 fits a 38-character braced GUID plus its terminator.
            StringBuilder sbProductCode = new StringBuilder(39);

            try
            {
                //MsiEnumRelatedProducts and MsiSetInternalUI needs Windows NT 4/2000 or above
                UInt32 msiReturn = MsiEnumRelatedProductsW(
                                                           curProductCode,
                                                           upgradeCodeBufLen,
                                                           index,
                                                           sbProductCode);

                // Only ERROR_NO_MORE_ITEMS, meaning the first upgrade code has no related product,
                // leads to the second code. Any other failure skips the fallback.
                if ((msiReturn != (UInt32)aaWin32ErrorCode.ERROR_SUCCESS) &&
                   ((aaWin32ErrorCode.ERROR_NO_MORE_ITEMS) == (aaWin32ErrorCode)msiReturn))
                {
                    curProductCode = "{77B2B5FF-DEDE-47D9-A23C-F813327A11C0}";
                    msiReturn = MsiEnumRelatedProductsW(
                           curProductCode,
                           upgradeCodeBufLen,
                           index,
                           sbProductCode);
                }

                // The buffer is non-empty only after an enumeration wrote a code. With index 0,
                // only the first related product is considered.
                if (sbProductCode != null && sbProductCode.Length > 0)
                {
                    IntPtr installUI = IntPtr.Zero;
                    // The UI level is set to NONE before MsiOpenProduct so that opening the
                    // product shows no installer UI.
                    MsiSetInternalUI((int)aaInstallUILevel.INSTALLUILEVEL_NONE, ref installUI);
                    string prodCode = sbProductCode.ToString();

                    IntPtr hProduct;
                    msiReturn = (UInt32)MsiOpenProduct(prodCode, out hProduct);
                    if (msiReturn == (UInt32)aaWin32ErrorCode.ERROR_SUCCESS)
                    {
                        // The product handle is closed right after its language is read. If
                        // MsiOpenProduct failed, localeID keeps its default.
                        localeID = MsiGetLanguage(hProduct);
                        MsiCloseHandle(hProduct);
                    }
                }
            }
            catch
            {
                //do nothing. just try and give it a default value
            }

            Monitor.Exit(this);
            return localeID;
        }

        /// <summary>
        /// Shared by all callers. The value -1 means no language has been cached yet.
        /// </summary>
        private static short m_InTouchInstalledLanguageID = -1;
    }
}
