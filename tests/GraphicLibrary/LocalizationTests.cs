using System.Globalization;
using System.Threading;
using ElleLix.Visualization.GraphicLibrary;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Language names and locale item addresses (issue 9).</summary>
    public class LocalizationTests
    {
        [Fact]
        public void LanguageNamesAndIdsRoundTripAndAnUnknownIdFallsBackToTheCurrentCulture()
        {
            Assert.Equal("en-US", aaLocaleManager.GetShortLanguageNameFromID(1033));
            Assert.Equal(1031, aaLocaleManager.GetLanguageIDFromName(aaLocaleManager.GetLanguageNameFromID(1031)));
            Assert.Equal(Thread.CurrentThread.CurrentCulture.Name, aaLocaleManager.GetShortLanguageNameFromID(-5));
        }

        [Fact]
        public void AnIdentifierStringNamesTheItemPathInTheLocaleManager()
        {
            var identifier = new aaLocaleItemIdentifier();
            identifier.IdentifierString = "12;1031;0;0";
            Assert.Equal(12u, identifier.ElementID);
            Assert.Equal(1031, identifier.LocaleID);
            Assert.Equal("0;0", identifier.IdentifierStringScopeLocalizedElement);

            // A copy is independent, so changing it leaves the original's address alone.
            var font = identifier;
            font.LocalizedElementID = (int)aaLocalizedElementTypes.ElementFont;
            Assert.Equal("12;1031;1;0", font.IdentifierString);
            Assert.Equal("12;1031;0;0", identifier.IdentifierString);
        }
    }
}
