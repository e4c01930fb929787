using System;
using ElleLix.CommonUI.ThemeColor;

namespace Example
{
    /// <summary>
    /// 004: the colours of a few user interface parts in the current theme (Classic off Windows).
    /// </summary>
    static class ThemeColorExample
    {
        public static void Run()
        {
            using (var theme = new aaThemeColor())
            {
                Console.WriteLine("Theme colours (themed: {0})", theme.IsApplicationThemed());
                foreach (var part in new[] { EUserInterfacePart.WindowBackgroundStart, EUserInterfacePart.PanelBackground, EUserInterfacePart.ButtonHover })
                {
                    var color = theme.GetColor(part);
                    Console.WriteLine("  {0,-22} R={1} G={2} B={3}", part, color.R, color.G, color.B);
                }
            }
        }
    }
}
