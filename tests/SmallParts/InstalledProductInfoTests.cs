/*
 * Checks that the default InTouch language ID falls back to the current culture's LCID in the test
 * environment.
 */
using System.Globalization;
using ElleLix.Visualization.GraphicLibraryInternal;
using Xunit;

namespace Tests.SmallParts
{
    public class InstalledProductInfoTests
    {
        [Fact]
        public void LanguageFallsBackToTheCurrentCulture()
        {
            Assert.Equal(CultureInfo.CurrentCulture.LCID, aaInstalledProductInfo.GetInTouchDefaultLanguageID());
        }
    }
}
