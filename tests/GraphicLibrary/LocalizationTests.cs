using System.Globalization;
using System.IO;
using System.Threading;
using ElleLix.Visualization.GraphicLibrary;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Language names and locale item addresses (issue 9).</summary>
    public class LocalizationTests
    {
        /// <summary>A symbol with one text, "Start" in English (primary) and "Starten" in German.</summary>
        private static aaSymbolGraphicContainer Translated(out ITextElement text)
        {
            var s = new aaSymbolGraphicContainer();
            aaLocaleManager locales = s.LocaleManager;
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            text = s.AddText(0, 0, 80, 20);
            text.Text = "Start";
            locales.AddLocale(1031);
            // The editor way: switch to German, type the German text, switch back.
            locales.SwitchLocales(1031, true);
            text.Text = "Starten";
            locales.SwitchLocales(1033, true);
            return s;
        }

        [Fact]
        public void SwitchingTheLanguageShowsEachLocalesTextAndTheSavedGraphicKeepsThem()
        {
            ITextElement text;
            byte[] bytes = Translated(out text).Save();
            Assert.Equal("Start", text.Text);

            var running = new aaSymbolGraphicContainer(null, null, aaDesignMode.Runtime, null);
            running.Load(bytes);
            var loaded = (ITextElement)running[0];
            Assert.Equal(new[] { 1033, 1031 }, running.LocaleManager.Locales.ToArray());

            // The host hands the locale block of the saved graphic (after its presence flag).
            var stream = new MemoryStream(bytes);
            long localeData;
            Assert.True(new aaSymbolGraphicContainer().LoadLocaleDataOnly(stream, out localeData));
            stream.Position = localeData + 1;
            running.SwitchLocale(new BinaryReader(stream), 1031);
            Assert.Equal("Starten", loaded.Text);
            stream.Position = localeData + 1;
            running.SwitchLocale(new BinaryReader(stream), 1033);
            Assert.Equal("Start", loaded.Text);
        }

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
