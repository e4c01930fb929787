using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElleLix.CommonUI.ThemeColor
{
    /// <summary>
    /// Imported Win32 API Functions
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal class Win32
    {
        /// <summary>
        /// Opens the theme data for a window and its associated class.
        /// </summary>
        /// <param name="hWnd">Specifies the handle of the window for which theme data is requested.</param>
        /// <param name="classList">Specifies a pointer to the first character of a string that contains a list of id' separated by semi-colon.</param>
        /// <returns>If the function succeeds, the return value is an HTHEME handle to the requested theme data. </returns>
        [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr OpenThemeData(IntPtr hWnd, string classList);

        /// <summary>
        /// Closes the theme data handle.
        /// </summary>
        /// <param name="hTheme">Handle to an open theme.</param>
        /// <returns>If the function succeeds, the return value is S_OK. </returns>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        internal static extern int CloseThemeData(IntPtr hTheme);

        /// <summary>
        /// Gets the current theme name
        /// 
        /// Remarks:  This just returns an uninterpretted string.  No guarantee is made as to what this return value will 
        /// have when running on a non XP system, or even that it will have a return value at all on an XP system.
        /// </summary>
        /// <param name="stringThemePath">[out] Receives the theme path name.</param>
        /// <param name="lengthThemePath">[in] Count of chars in tszThemeFileName</param>
        /// <param name="stringColorName">[out] Receives the color scheme name.</param>
        /// <param name="lengthColorName">[in] Count of chars in tszColorBuff</param>
        /// <param name="stringSizeName">[out] Receives the theme size. NULL if size n/a.</param>
        /// <param name="lengthSizeName">[in] Count of chars in tszSizeBuff</param>
        [DllImport("uxtheme.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern uint GetCurrentThemeName(
            [Out] StringBuilder stringThemePath,
            int lengthThemePath,
            [Out] StringBuilder stringColorName,
            int lengthColorName,
            [Out] StringBuilder stringSizeName,
            int lengthSizeName);

        /// <summary>
        /// Gets the color from the specified theme enumeration
        /// </summary>
        /// <param name="hTheme">Handle to an open theme.</param>
        /// <param name="iColorId">Specifies the color identifier.  See COLOR_"Thing" in winUser.h </param>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        internal static extern uint GetThemeSysColor(
            IntPtr hTheme,
            int iColorId);

        /// <summary>
        /// Returns a value that indicates whether the application appears to be themed. 
        /// </summary>
        /// <returns>True when themed, false when un-themed</returns>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        internal static extern bool IsAppThemed();

        /// <summary>
        /// Gets the color value from the current theme.
        /// 
        /// Use this to get color information for drawing flat service items.
        /// </summary>
        /// <param name="hTheme">Handle to an open theme.</param>
        /// <param name="iPartId">Specifies the theme part.</param>
        /// <param name="iStateId">Specifies the theme state.</param>
        /// <param name="iPropId">Specifies the property</param>
        /// <param name="pColor">[out] Receives the retrieved color value.</param>
        /// <returns>If the function succeeds, the return value is S_OK; otherwise, the return value is an error code.</returns>
        [DllImport("uxtheme.dll", ExactSpelling = true)]
        internal static extern int GetThemeColor(
            IntPtr hTheme,
            int iPartId,
            int iStateId,
            int iPropId,
            out uint pColor);

        /// <summary>
        /// Loads the specified module into the address space of the calling process.
        /// </summary>
        /// <param name="lpFileName">Name of the module to load</param>
        /// <returns>Handle to the loaded module</returns>
        [DllImport("kernel32")]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Frees the loaded dynamic-link library (DLL) module and, if necessary, decrements its reference count.
        /// 
        /// Attention:  Once we FreeLibrary, we should NOT CloseThemeData!
        /// </summary>
        /// <param name="hModule">handle to loaded library</param>
        /// <returns>True on success, false on failure</returns>
        [DllImport("kernel32", ExactSpelling = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Retrieves the current color of the specified display element.  
        /// 
        /// OS Compatibility:  Windows NT 3.51 and later.
        /// 
        /// Remarks: Display elements are the parts of a window and the display that appear on the system display screen.
        /// 
        /// To enhance the aesthetics of its user interface, an application can call SetSysColors to change the color 
        /// value of a single display element.
        /// </summary>
        /// <param name="nIndex">Specifies the display element whose color is to be retrieved.</param>
        /// <returns>System RGB color code</returns>
        [DllImport("user32", ExactSpelling = true)]
        internal static extern uint GetSysColor(int nIndex);
    }
}
