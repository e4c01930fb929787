namespace ElleLix.CommonUI.ThemeColor
{
   /// <summary>
   /// Windows XP colour schemes; Classic when the application is not themed.
   /// </summary>
   public enum EWindowsXpTheme
   {
      ThemeUnknown,
      ThemeBlue,
      ThemeOliveGreen,
      ThemeSilver,
      ThemeClassic
   }
}
