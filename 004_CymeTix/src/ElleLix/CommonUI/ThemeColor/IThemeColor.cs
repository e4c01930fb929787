namespace ElleLix.CommonUI.ThemeColor
{
   using System.Drawing;

   /// <summary>
   /// Colours of the user interface parts for the current Windows theme.
   /// </summary>
   public interface IThemeColor
   {
      Color GetColor(EUserInterfacePart epart);
      void OnThemeChanged();
      bool IsApplicationThemed();
      string GetCurrentThemeName();
      void Close();
   }
}
