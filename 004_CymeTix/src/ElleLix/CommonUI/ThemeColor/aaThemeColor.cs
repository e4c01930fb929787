/*
 * Maps each user-interface part to a drawing color that follows the current Windows visual style.
 * The constructor checks for Windows XP or later and for uxtheme.dll, and asks whether the
 * application is themed. It then calls OpenTheme, which opens a "BUTTON" theme handle, sorts the
 * active color scheme into one of four themes and caches the button-face system color as the
 * fallback. GetColor switches first on the part and then on that theme, returning fixed RGB
 * values, theme or system colors, or those colors recolored by ColorConvertor.AdjustLS on a 0–240
 * lightness and saturation scale. OnThemeChanged rebuilds this state after a system theme change,
 * and Dispose or Close releases the theme handle and the loaded library.
 */
namespace ElleLix.CommonUI.ThemeColor
{
   using System;
   using System.Drawing;
   using System.Text;


   /// <summary>
   /// Internal class for color conversion
   /// </summary>
   class ColorConvertor
   {
      /// <summary>
      /// convert color
      /// </summary>
      internal static void AdjustLS(ref Color color, int newLum, int newSat)
      {
         // Converts the color to hue, saturation and lightness, replaces lightness and/or
         // saturation with the requested values, and converts back into the ref argument. newLum
         // and newSat are on a 0–240 scale, and any value outside that range, such as the -1
         // callers pass, keeps the color's own component. The result is rebuilt from three bytes,
         // so any alpha in the input is dropped and the color comes back opaque.
         byte R = color.R;
         byte G = color.G;
         byte B = color.B;
         byte minimum = Math.Min(R, Math.Min(G, B));
         byte maximum = Math.Max(R, Math.Max(G, B));

         // delta is the spread between the brightest and darkest channel and sum is their total.
         // Both are floats, so the per-channel divisions below are not integer divisions.
         float delta = (Convert.ToSingle(maximum) - Convert.ToSingle(minimum));
         float sum = Convert.ToSingle(maximum) + Convert.ToSingle(minimum);

         // Lightness in 0..1. For (0,0,255), sum is 255, so lum = 255 / 510 = 0.5.
         double lum = sum / (2.0F * 255);
         double sat = 0.0;
         float hue = 0;
         // A gray input, with all channels equal, skips this block, which also avoids dividing by
         // a zero delta. It keeps sat 0 and hue 0, so if a saturation is requested for gray, the
         // conversion below uses hue 0.
         if (maximum != minimum)
         {
            float del_R = (maximum - R) / delta;
            float del_G = (maximum - G) / delta;
            float del_B = (maximum - B) / delta;
            // The saturation formula depends on which half of the lightness range the color is in.
            // For (0,0,255), lum is 0.5, so sat = 255 / 255 = 1.
            sat = lum <= 0.5 ? delta / sum : delta / (2 * 255F - sum);
            // These checks are not exclusive: when two channels tie for the maximum, the later
            // check overwrites hue. Each del_ value is in 0..1, so red-max gives 300..420 before
            // wrapping, green-max 60..180 and blue-max 180..300. For (0,0,255), hue = 60 * (4 + 1
            // - 1) = 240.
            if (R == maximum)
            {
               hue = (60.0F * (6.0F + del_B - del_G));
            }
            if (G == maximum)
            {
               hue = (60.0F * (2.0F + del_R - del_B));
            }
            if (B == maximum)
            {
               hue = (60.0F * (4.0F + del_G - del_R));
            }
            // Folds red-max hues above 360 back into 0..60. Exactly 360 is kept, and ToRGB gives
            // the same three channels for 360 as for 0.
            if (hue > 360.0F)
            {
               hue -= 360.0F;
            }
         }

         // A requested value replaces the computed one only inside 0..240. For newLum 189, lum =
         // 189 / 240 = 0.7875.
         if (newLum >= 0 && newLum <= 240)
         {
            lum = (float)newLum / 240.0;
         }
         if (newSat >= 0 && newSat <= 240)
         {
            sat = (float)newSat / 240.0;
         }

         // Zero saturation means gray: all three channels get the lightness scaled to 0..255 and
         // truncated, so lum 0.7875 gives 200.
         if (sat == 0)
         {
            byte color_1 = (byte)(lum * 255);
            B = G = R = color_1;
         }
         else
         {
            // m2 and m1 are the upper and lower bounds the channels are interpolated between. With
            // lum 0.5 and sat 1, m2 = 1 and m1 = 0.
            float m2, m1;
            if (lum <= 0.5)
            {
               m2 = (float)(lum + lum * sat);
            }
            else
            {
               m2 = (float)(lum + sat - lum * sat);
            }

            m1 = (float)(2 * lum - m2);

            // Each channel samples the same hue curve 120 degrees apart. For hue 240 this asks
            // ToRGB for 360, 240 and 120, which gives 0, 0 and 255 and returns (0,0,255)
            // unchanged.
            R = ToRGB(m1, m2, hue + 120);
            G = ToRGB(m1, m2, hue);
            B = ToRGB(m1, m2, hue - 120);
         }

         // Writes the result back through the ref parameter, replacing the caller's variable.
         color = Color.FromArgb(R, G, B);
      }

      /// <summary>
      /// Convert to RGB
      /// </summary>
      internal static byte ToRGB(float rm1, float rm2, float rh)
      {
         // Wraps the hue once into 0..360. AdjustLS passes at most hue + 120 ≤ 480 and at least
         // hue - 120 ≥ -120, so one step is enough for that caller.
         if (rh > 360)
         {
            rh -= 360;
         }
         else if (rh < 0)
         {
            rh += 360;
         }

         // Piecewise curve: it rises from rm1 to rm2 over 0..60, stays flat at rm2 over 60..180,
         // falls back over 180..240 and stays at rm1 from 240 on. Example: rm1 0, rm2 1 and rh 30
         // give 0.5, which becomes byte 127.
         if (rh < 60f)
         {
            rm1 = rm1 + (rm2 - rm1) * rh / 60f;
         }
         else if (rh < 180f)
         {
            rm1 = rm2;
         }
         else if (rh < 240f)
         {
            rm1 = rm1 + (rm2 - rm1) * (240f - rh) / 60f;
         }

         // Scales 0..1 to 0..255 by truncation, not rounding.
         return (byte)(rm1 * 255);
      }

   }

   /// <summary>
   /// Concrete class implements IThemeColor
   /// </summary>
   public class aaThemeColor : IThemeColor, IDisposable
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public aaThemeColor()
      {
         // IsThemeAvailable is read only when the OS check passes, because && short-circuits.
         // Reading it loads uxtheme.dll into libHandle, which Dispose later frees. If either check
         // fails, isAppThemed stays false and OpenTheme picks the classic theme.
         if (IsWindowsXP 
            && IsThemeAvailable)
         {
            isAppThemed = Win32.IsAppThemed();
         }

         // Runs on every construction, so currentTheme, schemeName and defaultColor are set before
         // any GetColor call.
         OpenTheme();    
      }

      /// <summary>
      /// Destructor
      /// </summary>
      ~aaThemeColor()
      {
         // Passing false means GC.SuppressFinalize is not called from inside the finalizer; only
         // the native handles are released.
         Dispose(false);
      }

      /// <summary>
      /// Open current theme handle
      /// </summary>
      void OpenTheme()
      {
         // Only a themed application opens "BUTTON" theme data. GetAAThemeColor reads colors
         // through this handle, which stays open until OnThemeChanged or Dispose closes it.
         if (isAppThemed)
         {
            // No window handle is passed. If the call fails, themeHandle stays zero and
            // GetAAThemeColor returns black for the blue theme's derived colors.
            themeHandle = Win32.OpenThemeData(
               IntPtr.Zero, "BUTTON");

            // GetCurrentThemeName fills the first buffer with the theme file name and the second
            // with the color scheme name; the size name is not requested (null, 0). Each buffer
            // allows up to 500 characters.
            StringBuilder fileName     = new StringBuilder(500);
            StringBuilder colorSchHome = new StringBuilder(500);

            Win32.GetCurrentThemeName(fileName,      fileName.Capacity, 
                                      colorSchHome,  colorSchHome.Capacity, 
                                      null, 0);
            schemeName = colorSchHome.ToString();

            // Case-insensitive match on the scheme name. "HomeStead" maps to olive green and
            // "Metallic" to silver. Any other name, including an empty buffer left unwritten, maps
            // to blue.
            if (String.Compare(schemeName, "HomeStead", true) == 0)
            {
               currentTheme = EWindowsXpTheme.ThemeOliveGreen;
            }
            else if (String.Compare(schemeName, "Metallic", true) == 0)
            {
               currentTheme = EWindowsXpTheme.ThemeSilver;
            }
            else
            {
               currentTheme = EWindowsXpTheme.ThemeBlue;
            }
         }
         else
         {
                // Non-themed applications use the classic palette and report an empty scheme name
                // rather than null.
                currentTheme = EWindowsXpTheme.ThemeClassic;
                schemeName   = "";
         }

         // The button-face system color is read in both branches and becomes what GetColor returns
         // for any part it does not handle. ColorTranslator.FromWin32 converts the Win32 color
         // value into a Color.
         defaultColor = ColorTranslator.FromWin32(
                            (int)Win32.GetSysColor(
                               (int)Win32ColorTypes.COLOR_BTNFACE));
      }

      /// <summary>
      /// If IsThemeAvailable: uxtheme.dll is available
      /// </summary>
      public bool IsThemeAvailable
      {
         // The flag is reset on each read and set only when this read loads the library. So true
         // comes back just from the call that fills libHandle, and once the library is held later
         // reads return false. The constructor reads it once.
         get
         {
            isThemeDLLfound = false;

            if (libHandle == IntPtr.Zero)  // an uxtheme.dll isn't already loaded
            {
               // The handle is kept in libHandle and released by Dispose through FreeLibrary.
               libHandle = Win32.LoadLibrary("uxtheme.dll");
               if (IntPtr.Zero != libHandle)
               {
                  isThemeDLLfound = true;
               }
            }
            return isThemeDLLfound;    
         }
      }

      /// <summary>
      /// Get color
      /// </summary>
      private Color GetAAThemeColor(Win32ColorTypes id, int lum, int sat)
      {
         // Reads the system color as defined by the open theme. lum and sat use AdjustLS's 0..240
         // scale, where -1 leaves a component unchanged, so with both negative the theme color is
         // returned as read. Without a theme handle the result is black, not defaultColor.
         if (themeHandle != IntPtr.Zero)
         {
            Color theme = ColorTranslator.FromWin32(
                              (int)Win32.GetThemeSysColor(themeHandle, (int) id));

            if (lum >= 0 || sat >= 0)
            {
               ColorConvertor.AdjustLS(ref theme, lum, sat);
            }
            return theme;
         }
         
         return Color.FromArgb(0,0,0);  // invalid: BLACK
      }

      /// <summary>
      /// Get Color
      /// </summary>
      private Color GetAAThemeColor(Win32ColorTypes id, int lum)
      {
         // Lightness-only overload: passing -1 for saturation keeps the theme color's own
         // saturation.
         return GetAAThemeColor(id, lum, -1);
      }

      /// <summary>
      /// Get color
      /// </summary>
      private Color GetAASystemColor(Win32ColorTypes id, int lum, int sat)
      {
         // Same as the theme variant but reads the plain system color, so it works whether or not
         // a theme handle is open.
         Color sysColor = ColorTranslator.FromWin32(
                                           (int)Win32.GetSysColor((int)id));
         if (lum >= 0 || sat >= 0)
         {
            ColorConvertor.AdjustLS(ref sysColor, lum, sat);
         }
         return sysColor;
      }

      /// <summary>
      /// Get color
      /// </summary>
      private Color GetAASystemColor(Win32ColorTypes id, int lum)
      {
         // Passing -1 keeps the saturation. With a lum of -1 as well, the system color is returned
         // unchanged.
         return GetAASystemColor(id, lum, -1);
      }

      /// <summary>
      /// Dispose
      /// </summary>
      private void Dispose(bool bDisposing)
      {
         // Each handle is zeroed after release, so repeated Dispose or Close calls, and a
         // finalizer that still runs, release nothing twice.
         if (themeHandle != IntPtr.Zero)
         {
            Win32.CloseThemeData(themeHandle);
            themeHandle = IntPtr.Zero;
         }
     
         if (libHandle != IntPtr.Zero)
         {
            Win32.FreeLibrary(libHandle);
            libHandle = IntPtr.Zero;
         }

         // Only the explicit path suppresses finalization, because after it the handles are
         // already released.
         if (true == bDisposing)
         {
            GC.SuppressFinalize(this);
         }
      }

      #region IThemeColor implementation

      /// <summary>
      /// Get color
      /// </summary>
      public Color GetColor(EUserInterfacePart epart)
      {
         // Starts from the cached button-face color, so parts with no case here, including Color1
         // to Color4, return it unchanged.
         Color aaThemeColor = defaultColor;
         // The outer switch picks the part and the inner switch picks the theme. OpenTheme always
         // sets one of the four named themes, so ThemeUnknown never reaches an inner switch. In
         // most cases blue derives its color from the open theme, olive green and silver use fixed
         // RGB values, and classic derives from system colors.
         switch (epart)
         {
         case EUserInterfacePart.WindowBackgroundStart:
         case EUserInterfacePart.ThumbnailNormalEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               // The theme's list-box color is recolored to lightness 189/240 ≈ 0.79 and
               // saturation 196/240 ≈ 0.82, keeping its hue. ThumbnailNormalEnd shares this color.
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 189, 196);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(217, 217, 167);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(215, 215, 229);
               break;
            case EWindowsXpTheme.ThemeClassic:
               // Classic uses the same lightness as blue but keeps the button face's own
               // saturation.
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               189);
               break;
            }
            break;

         case EUserInterfacePart.WindowBackgroundEnd:
         case EUserInterfacePart.ChildSideBarEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 210);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(242, 240, 228);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(243, 243, 247);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               210);
               break;
            }
            break;

         case EUserInterfacePart.WindowBackground:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               // All three themed schemes read the scroll-bar color unadjusted (-1), and classic
               // reads the matching system color.
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_SCROLLBAR, -1);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_SCROLLBAR, -1);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_SCROLLBAR, -1);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(
                                 Win32ColorTypes.CTLCOLOR_SCROLLBAR, -1);
               break;
            }
            break;

         case EUserInterfacePart.WindowBackgroundDark:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               // The highlight color is recolored to lightness 149/240 ≈ 0.62 and saturation
               // 42/240 = 0.175.
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 149, 42);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(151, 160, 123);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(155, 154, 179);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE,
                                               149);
               break;
            }
            break;

         case EUserInterfacePart.PanelBackground:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 219);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(230, 234, 208);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(227, 227, 236);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               219);
               break;
            }
            break;

         case EUserInterfacePart.PanelDarkBackground:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               // Here blue derives from the highlight color rather than the list-box color, at
               // lightness 183/240 with the highlight's own saturation.
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 183);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(190, 197, 166);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(193, 193, 201);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               183);
               break;
            }
            break;

         case EUserInterfacePart.SideBarEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 129, 130);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(159, 171, 128);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(162, 162, 181);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               129);
               break;
            }
            break;

         case EUserInterfacePart.OutlookTitleBarStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 143);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(175, 192, 130);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(168, 168, 191);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               143);
               break;
            }
            break;

         case EUserInterfacePart.OutlookBarHighlightStart:
            switch (currentTheme)
            {
            // The three themed schemes share one fixed value, and only classic differs.
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(251, 230, 148);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(251, 230, 148);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(251, 230, 148);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(128, 128, 192);
               break;
            }
            break;

         case EUserInterfacePart.OutlookBarHighlightEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(238, 149, 21);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(238, 149, 21);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(238, 149, 21);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(128, 128, 192);
               break;
            }
            break;

         case EUserInterfacePart.OutlookBarStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 217);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(234, 240, 207);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(225, 225, 236);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               217);
               break;
            }
            break;

         // Four parts share this color, so a change here changes all of them.
         case EUserInterfacePart.OutlookTitleBarEnd:
         case EUserInterfacePart.ToolbarEndpointColor2:
         case EUserInterfacePart.ToolbarShade:
         case EUserInterfacePart.BorderLine:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 69);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(96, 128, 88);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(124, 124, 148);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               69);
               break;
            }
            break;

         // The blue, olive green and silver values here are repeated under ExtensionTitlebarStart,
         // whose classic color is a fixed RGB instead. They must be changed in both places to stay
         // equal.
         case EUserInterfacePart.ToolbarStart:
         case EUserInterfacePart.SideBarStart:
         case EUserInterfacePart.ChildSideBarStart:
         case EUserInterfacePart.PropertyGridBackground:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               // The theme's edit-control color is recolored to lightness 222/240 = 0.925 and
               // saturation 202/240 ≈ 0.84.
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_EDIT, 222, 202);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(244, 247, 222);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(243, 243, 250);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               222);
               break;
            }
            break;

         case EUserInterfacePart.OutlookBarEnd:
         case EUserInterfacePart.ToolbarEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 165, 150);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(183, 198, 145);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(152, 152, 181);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               165);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonSelectionStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(204, 204, 216);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonSelectionEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 174, 85);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 174, 85);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 174, 85);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(204, 204, 216);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonHoverStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 244, 204);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 244, 204);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 244, 204);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(173, 173, 209);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonHoverEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 208, 145);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 208, 145);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 208, 145);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(173, 173, 209);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonSelectedHoverStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 145, 78);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 145, 78);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 145, 78);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(128, 128, 192);
               break;
            }
            break;

         case EUserInterfacePart.ToolbarButtonSelectedHoverEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 211, 142);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 211, 142);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 211, 142);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(128, 128, 192);
               break;
            }
            break;
            
         case EUserInterfacePart.ToolbarEndpointColor1:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_LISTBOX, 170);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(176, 194, 140);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(179, 179, 200);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(
                                 Win32ColorTypes.COLOR_BTNFACE, 170);
               break;
            }
            break;

         // Fixed for every theme, including classic.
         case EUserInterfacePart.ToolbarSeparator:
            aaThemeColor = Color.FromArgb(106, 140, 203);
            break;

         // Pure white for both start parts regardless of theme. ThumbnailNormalEnd takes its color
         // from the WindowBackgroundStart case.
         case EUserInterfacePart.ThumbnailNormalStart:
         case EUserInterfacePart.ThumbnailSelectedStart:
            aaThemeColor = Color.FromArgb(255, 255, 255);
            break;

         case EUserInterfacePart.ThumbnailSelectedEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(255, 213, 140);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               190);
               break;
            }
            break;

         // When themed, the color comes from the "TAB" theme's pane fill-color hint, read through
         // a handle opened and closed within this call, so it does not depend on themeHandle. If
         // that handle cannot be opened, defaultColor is returned. When not themed, the plain
         // button-face system color is used.
         case EUserInterfacePart.TabPageStart:

            if (isAppThemed)
            {
               IntPtr hTHEME = Win32.OpenThemeData(
                                  IntPtr.Zero, "TAB");

               if (hTHEME != IntPtr.Zero)
               {
                  uint color = 0;
                                                 
                  Win32.GetThemeColor(hTHEME, 
                                      (int)Win32TabPartTypes.TABP_PANE, 
                                      (int)Win32TabStateTypes.TIS_NORMAL, 
                                      (int)Win32ColorPropertyTypes.TMT_FILLCOLORHINT, 
                                      out color);

                  aaThemeColor = ColorTranslator.FromWin32((int) color);

                  // Closes the per-call handle right after the read, so repeated GetColor calls do
                  // not leave theme handles open.
                  Win32.CloseThemeData(hTHEME); 
               }
            }
            else
            {
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               -1);
               
            }

            break;

         // Same lookup as TabPageStart but reads the edge-light color. The non-themed fallback is
         // button face at lightness 190/240.
         case EUserInterfacePart.TabPageEnd:
            if (isAppThemed)
            {
               IntPtr hTHEME = Win32.OpenThemeData(
                                     IntPtr.Zero, "TAB");

               if (hTHEME != IntPtr.Zero)
               {
                  uint color = 0;
                                                 
                  Win32.GetThemeColor(hTHEME, 
                                      (int)Win32TabPartTypes.TABP_PANE, 
                                      (int)Win32TabStateTypes.TIS_NORMAL, 
                                      (int)Win32ColorPropertyTypes.TMT_EDGELIGHTCOLOR, 
                                      out color);

                  aaThemeColor = ColorTranslator.FromWin32((int) color);

                  Win32.CloseThemeData(hTHEME); 
               }
            }
            else
            {
               aaThemeColor = GetAASystemColor(Win32ColorTypes.COLOR_BTNFACE, 
                                               190);
            }
            break;

         case EUserInterfacePart.ExtensionTitlebarStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.CTLCOLOR_EDIT, 222, 202);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(244, 247, 222);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(243, 243, 250);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(245, 244, 243);
               break;
            }
            break;

         case EUserInterfacePart.ExtensionTitlebarEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
               aaThemeColor = GetAAThemeColor(
                                 Win32ColorTypes.COLOR_HIGHLIGHT, 165, 150);
               break;
            case EWindowsXpTheme.ThemeOliveGreen:
               aaThemeColor = Color.FromArgb(183, 198, 145);
               break;
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(152, 152, 181);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(220, 217, 210);
               break;
            }
            break;

         case EUserInterfacePart.ExtensionTitlebarFocusStart:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
            case EWindowsXpTheme.ThemeOliveGreen:
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(251, 230, 148);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(212, 213, 217);
               break;
            }
            break;

         case EUserInterfacePart.ExtensionTitlebarFocusEnd:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
            case EWindowsXpTheme.ThemeOliveGreen:
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(238, 149, 21);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(212, 213, 217);
               break;
            }
            break;

         case EUserInterfacePart.ButtonHover:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
            case EWindowsXpTheme.ThemeOliveGreen:
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(251, 230, 148);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(181, 188, 209);
               break;
            }
            break;

         case EUserInterfacePart.ButtonDown:
            switch (currentTheme)
            {
            case EWindowsXpTheme.ThemeBlue:
            case EWindowsXpTheme.ThemeOliveGreen:
            case EWindowsXpTheme.ThemeSilver:
               aaThemeColor = Color.FromArgb(238, 149, 21);
               break;
            case EWindowsXpTheme.ThemeClassic:
               aaThemeColor = Color.FromArgb(132, 145, 180);
               break;
            }
            break;

         // Color1 to Color4 have no color of their own and return defaultColor.
         case EUserInterfacePart.Color1:
            break;

         case EUserInterfacePart.Color2:
            break;

         case EUserInterfacePart.Color3:
            break;

         case EUserInterfacePart.Color4:
            break;
         }

         return aaThemeColor;
      }

      /// <summary>
      /// Called after the OS theme is changed so our implementation 
      /// can update the underlying data
      /// </summary>
      public void OnThemeChanged()
      {
         // The themed state is re-queried only on XP or later; uxtheme.dll availability is not
         // checked again here.
         if (IsWindowsXP)
         {
            isAppThemed = Win32.IsAppThemed();
         }

         // Closes the old "BUTTON" handle before OpenTheme replaces it, so the previous handle is
         // not left open. The library handle stays loaded.
         if (themeHandle != IntPtr.Zero)
         {
            Win32.CloseThemeData(themeHandle);
            themeHandle = IntPtr.Zero;
         }
   
         // Recomputes currentTheme, schemeName and defaultColor from the new system settings.
         OpenTheme();    
      }

      /// <summary>
      /// Returns true if the application is themed
      /// </summary>
      public bool IsApplicationThemed()
      {
         // Returns the value cached by the constructor or the last OnThemeChanged, not a live
         // query.
         return isAppThemed;
      }

      /// <summary>
      /// Returns current theme name
      /// </summary>
      public string GetCurrentThemeName()
      {
         // Empty when not themed, and never null after construction, because the constructor
         // always runs OpenTheme.
         return schemeName;
      }

      /// <summary>
      /// Close handle
      /// </summary>
      public void Close()
      {
         // Identical to Dispose: both release the handles and suppress finalization.
         Dispose(true);
      }

      /// <summary>
      /// Close handle
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
      }

      #endregion

      /// <summary>
      /// Determines if the OS we are running on is windows XP or greater
      /// </summary>
      private bool IsWindowsXP 
      {
         get 
         {
            // True for NT-platform version 5.1 and above: 5.0 gives false, 5.1 and 5.2 give true,
            // and any major version above 5 gives true. Non-NT platforms always give false.
            bool runningOnXP = false;
            
            OperatingSystem os = System.Environment.OSVersion;

            if (PlatformID.Win32NT == os.Platform)
            {
               // Windows NT, 2000 or greater
               if (5 == os.Version.Major)
               {
                  if (1 <= os.Version.Minor)
                  {
                     runningOnXP =  true;
                  }
               }
               else if (5 < os.Version.Major)
               {
                  runningOnXP = true;
               }
            }

            return runningOnXP;
         }
      }

      // private fields
      IntPtr libHandle            = IntPtr.Zero;
      /// <summary>
      /// Theme data for the "BUTTON" class, opened by OpenTheme and closed by OnThemeChanged or
      /// Dispose. Zero means no theme is open.
      /// </summary>
      IntPtr themeHandle          = IntPtr.Zero;
      /// <summary>
      /// Holds ThemeUnknown only until the constructor's OpenTheme call replaces it.
      /// </summary>
      EWindowsXpTheme currentTheme= EWindowsXpTheme.ThemeUnknown;

      /// <summary>
      /// Set from the system only when the OS check passes. It decides between the themed and
      /// classic paths in OpenTheme and GetColor.
      /// </summary>
      bool isAppThemed            = false;
      /// <summary>
      /// Written only by IsThemeAvailable, which resets it on every read.
      /// </summary>
      bool isThemeDLLfound        = false;

      /// <summary>
      /// Filled by OpenTheme with the color scheme name, or an empty string when not themed.
      /// </summary>
      string schemeName           = null;
       
      /// <summary>
      /// Fallback returned by GetColor. OpenTheme overwrites the black initial value with the
      /// button-face system color.
      /// </summary>
      Color defaultColor          = Color.FromArgb(0,0,0);
   }
}
