namespace ElleLix.CommonUI.ThemeColor
{
   /// <summary>
   /// Colour indexes as GetSysColor and GetThemeSysColor take them (winuser.h).
   /// </summary>
   internal enum Win32ColorTypes
   {
      CTLCOLOR_EDIT      = 1,
      CTLCOLOR_LISTBOX   = 2,
      CTLCOLOR_SCROLLBAR = 5,
      COLOR_HIGHLIGHT    = 13,
      COLOR_BTNFACE      = 15
   }

   /// <summary>
   /// Theme colour properties as GetThemeColor takes them (tmschema.h).
   /// </summary>
   internal enum Win32ColorPropertyTypes
   {
      TMT_EDGELIGHTCOLOR = 3804,
      TMT_FILLCOLORHINT  = 3821
   }

   /// <summary>
   /// Tab control parts (tmschema.h).
   /// </summary>
   internal enum Win32TabPartTypes
   {
      TABP_PANE = 9
   }

   /// <summary>
   /// Tab item states (tmschema.h).
   /// </summary>
   internal enum Win32TabStateTypes
   {
      TIS_NORMAL = 1
   }
}
