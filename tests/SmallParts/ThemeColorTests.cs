using System.Drawing;
using ElleLix.CommonUI.ThemeColor;
using Xunit;

namespace Tests.SmallParts
{
    // Off Windows the theme is Classic; colours come from the GetSysColor stand-in (button face 192,192,192).
    public class ThemeColorTests
    {
        [Fact]
        public void ClassicColoursAdjustTheButtonFace()
        {
            using (var theme = new aaThemeColor())
            {
                Assert.False(theme.IsApplicationThemed());
                Assert.Equal("", theme.GetCurrentThemeName());
                // A grey keeps zero saturation; lightness 189/240 = 0.7875 gives 200.8, stored as 200.
                Assert.Equal(Color.FromArgb(200, 200, 200).ToArgb(), theme.GetColor(EUserInterfacePart.WindowBackgroundStart).ToArgb());
                Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), theme.GetColor(EUserInterfacePart.WindowBackground).ToArgb());
                Assert.Equal(Color.FromArgb(128, 128, 192).ToArgb(), theme.GetColor(EUserInterfacePart.OutlookBarHighlightStart).ToArgb());
                Assert.Equal(Color.FromArgb(192, 192, 192).ToArgb(), theme.GetColor(EUserInterfacePart.Color1).ToArgb());
            }
        }
    }
}
