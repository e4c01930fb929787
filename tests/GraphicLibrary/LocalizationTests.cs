/*
 * Checks how symbol containers keep one text per locale: each test builds a graphic through
 * aaSymbolGraphicContainer and its aaLocaleManager, types text while one locale is current, and
 * then reads what the elements show after switching locales, saving, loading, exporting, importing
 * or undoing. The container tests share a set-up order: PrimaryLCID, then AddLocale of that same
 * id, then CurrentLCID, then the texts, then further locales. A translation is entered by
 * switching to a locale, setting the text and switching back, through either SwitchLocales(id,
 * true) or the container's LocaleID. The static name helpers of aaLocaleManager, a single locale
 * item and aaLocaleItemIdentifier are checked on their own at the end, with no graphic around
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using ElleLix.Visualization.GraphicLibrary;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Language names and locale item addresses.</summary>
    public class LocalizationTests
    {
        /// <summary>A symbol with one text, "Start" in English (primary) and "Starten" in German.</summary>
        private static aaSymbolGraphicContainer Translated(out ITextElement text)
        {
            // Built in design state with no host or mode arguments; the container comes back with
            // English current again, so callers see "Start" until they switch.
            var s = new aaSymbolGraphicContainer();
            aaLocaleManager locales = s.LocaleManager;
            // The primary id is set and added before it is made current, and the first text is
            // typed while 1033 is current, so "Start" is the primary-language text.
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            text = s.AddText(0, 0, 80, 20);
            text.Text = "Start";
            // German gets its own default font, whose name the first test expects back after a
            // binary Save and Load.
            locales.AddLocale(1031);
            locales.SetDefaultFont(1031, "Courier New");
            // The editor way: switch to German, type the German text, switch back.
            locales.SwitchLocales(1031, true);
            // Set while 1031 is current, this value goes into the German slot and leaves "Start"
            // for English.
            text.Text = "Starten";
            // Switching back with the same flag puts the English text back into the element, which
            // the first test asserts right after Save.
            locales.SwitchLocales(1033, true);
            return s;
        }

        [Fact]
        public void SwitchingTheLanguageShowsEachLocalesTextAndTheSavedGraphicKeepsThem()
        {
            ITextElement text;
            // Save runs with English current and leaves the element showing "Start".
            byte[] bytes = Translated(out text).Save();
            Assert.Equal("Start", text.Text);

            // A run-time container with no host, parent or ambient data, used only as the target
            // of Load and SwitchLocale.
            var running = new aaSymbolGraphicContainer(null, null, aaDesignMode.Runtime, null);
            running.Load(bytes);
            var loaded = (ITextElement)running[0];
            // The locales come back in the order they were added, primary first.
            Assert.Equal(new[] { 1033, 1031 }, running.LocaleManager.Locales.ToArray());
            Assert.Equal("Courier New", running.LocaleManager.GetDefaultFont(1031));

            // The host hands the locale block of the saved graphic (after its presence flag).
            var stream = new MemoryStream(bytes);
            long localeData;
            // A separate empty container only locates the locale block in the saved bytes;
            // localeData is its offset in that stream.
            Assert.True(new aaSymbolGraphicContainer().LoadLocaleDataOnly(stream, out localeData));
            // The position is set again before each switch because every switch reads from the
            // stream and moves its position on.
            stream.Position = localeData + 1;
            running.SwitchLocale(new BinaryReader(stream), 1031);
            Assert.Equal("Starten", loaded.Text);
            stream.Position = localeData + 1;
            // Switching to 1033 from the same block restores the primary text in the loaded
            // element.
            running.SwitchLocale(new BinaryReader(stream), 1033);
            Assert.Equal("Start", loaded.Text);
        }

        [Fact]
        public void ASwitchDropsTheTranslationsOfAnElementThatNoLongerExists()
        {
            // Two saves of one graphic: the older holds only the "Start" text, the newer adds
            // "Stop" and the German locale.
            var s = new aaSymbolGraphicContainer();
            s.LocaleManager.PrimaryLCID = 1033;
            s.LocaleManager.AddLocale(1033);
            s.LocaleManager.CurrentLCID = 1033;
            ((ITextElement)s.AddText(0, 0, 80, 20)).Text = "Start";
            // Saved before the second text and the 1031 locale exist.
            byte[] older = s.Save();
            aaText stop = s.AddText(0, 30, 80, 20);
            ((ITextElement)stop).Text = "Stop";
            s.LocaleManager.AddLocale(1031);
            // The newer save carries locale data for an element the running copy will not have.
            var stream = new MemoryStream(s.Save());

            // A running copy of the older graphic gets the newer graphic's locale data.
            var running = new aaSymbolGraphicContainer(null, null, aaDesignMode.Runtime, null);
            running.Load(older);
            long localeData;
            Assert.True(new aaSymbolGraphicContainer().LoadLocaleDataOnly(stream, out localeData));
            stream.Position = localeData + 1;
            running.SwitchLocale(new BinaryReader(stream), 1031);
            // running holds only the first text, so after the switch its id is still known to the
            // manager, while the id of "Stop" is not.
            Assert.True(running.LocaleManager.Contains(running[0].ElementID));
            Assert.False(running.LocaleManager.Contains(stop.ElementID));
        }

        [Fact]
        public void AnAnimationsLocalizedTextFollowsTheLanguage()
        {
            ITextElement text;
            aaSymbolGraphicContainer s = Translated(out text);
            // A value display on the translated text; its true message is kept per locale like the
            // text itself.
            var display = (aaValueDisplayAnimation)((aaGraphicElement)text).Animations.Add(aaAnimationType.ValueDisplay);
            display.DataType = aaAnimationDataType.Discrete;
            display.TrueMessage = "Open";
            // LocaleID on the container makes 1031 current, so the next TrueMessage assignment
            // fills the German value.
            s.LocaleID = 1031;
            display.TrueMessage = "Offen";
            s.LocaleID = 1033;
            Assert.Equal("Open", display.TrueMessage);
            // Switching back and forth once more shows that each locale kept its own message.
            s.LocaleID = 1031;
            Assert.Equal("Offen", display.TrueMessage);
        }

        [Fact]
        public void AUserInputsMessagesFollowTheLanguage()
        {
            ITextElement text;
            aaSymbolGraphicContainer s = Translated(out text);
            // A third locale added after German; the French values are typed with 1036 current and
            // read after switching away and back.
            s.LocaleManager.AddLocale(1036);
            var input = (aaUserInputAnimation)((aaGraphicElement)text).Animations.Add(aaAnimationType.UserInput);
            input.DataType = aaAnimationDataType.Discrete;
            input.Message = "Enter level";
            input.TrueMessage = "Open";
            s.LocaleID = 1036;
            input.Message = "Saisir le niveau";
            input.TrueMessage = "Ouvert";
            s.LocaleID = 1033;
            // Both properties are joined into one string so that a swap between Message and
            // TrueMessage shows in the failing value.
            Assert.Equal("Enter level/Open", input.Message + "/" + input.TrueMessage);
            s.LocaleID = 1036;
            Assert.Equal("Saisir le niveau/Ouvert", input.Message + "/" + input.TrueMessage);
        }

        [Fact]
        public void EmbeddedSymbolsShowTheirTextsInTheGraphicsLanguageAlsoAfterASaveAndLoad()
        {
            // A fresh folder per run holds the embedded symbol's file; the finally removes it even
            // when an assert fails.
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The font name comes from the platform's generic monospace family, and the font
            // asserts compare against this name.
            string mono = System.Drawing.FontFamily.GenericMonospace.Name;
            try
            {
                // "Open" is translated into French, "Shut" is not.
                var valve = new aaSymbolGraphicContainer();
                valve.LocaleManager.PrimaryLCID = 1033;
                valve.LocaleManager.AddLocale(1033);
                valve.LocaleManager.CurrentLCID = 1033;
                ITextElement open = valve.AddText(0, 0, 80, 20);
                open.Text = "Open";
                ((ITextElement)valve.AddText(0, 30, 80, 20)).Text = "Shut";
                valve.LocaleManager.AddLocale(1036);
                valve.LocaleManager.SetDefaultFont(1036, mono);
                valve.LocaleManager.SwitchLocales(1036, true);
                open.Text = "Ouvrir";
                valve.LocaleManager.SwitchLocales(1033, true);
                // The file is named "Valve" with no extension, the name AddEmbeddedSymbol uses
                // below to find it in the host folder.
                File.WriteAllBytes(Path.Combine(folder, "Valve"), valve.Save());

                // Design-mode container whose host is rooted at the temporary folder, so embedded
                // symbols are read from there.
                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                s.LocaleManager.PrimaryLCID = 1033;
                s.LocaleManager.AddLocale(1033);
                s.LocaleManager.CurrentLCID = 1033;
                // The outer graphic configures 1036 itself, with the same default font as the
                // symbol.
                s.LocaleManager.AddLocale(1036);
                s.LocaleManager.SetDefaultFont(1036, mono);
                aaEmbeddedSymbol first = s.AddEmbeddedSymbol(10, 10, "Valve");
                aaEmbeddedSymbol second = s.AddEmbeddedSymbol(10, 70, "Valve");
                // Switching the outer graphic's locale reaches both embedded copies, and each
                // shows the symbol's French text.
                s.LocaleID = 1036;
                Assert.Equal("Ouvrir", ((ITextElement)first[0]).Text);
                Assert.Equal("Ouvrir", ((ITextElement)second[0]).Text);
                // Translated by a substitution, "Shut" takes the locale's default font.
                bool committed;
                string error;
                // SubstituteStrings swaps "Shut" for "Fermer" in the first copy only and returns 0
                // here; committed and error are not checked.
                Assert.Equal(0, s.SubstituteStrings(new[] { first }, new[] { "Shut" }, new[] { "Fermer" }, out committed, out error));
                // first[1] is the "Shut" text; after the substitution its font is the 1036
                // default, the monospace family.
                Assert.Equal(mono, ((IFontElement)first[1]).Font.Name);
                s.LocaleID = 1033;
                // Back in English the second copy shows the symbol's original "Open" again.
                Assert.Equal("Open", ((ITextElement)second[0]).Text);

                var running = new aaSymbolGraphicContainer(null, null, aaDesignMode.Runtime, null);
                // The graphic is saved with English current; the run-time copy is switched to
                // French only after Load.
                running.Load(s.Save());
                running.LocaleID = 1036;
                // running[1] is the second embedded copy; after the binary round trip it shows the
                // French text in the locale's default font.
                var loaded = (aaText)((aaEmbeddedSymbol)running[1])[0];
                Assert.Equal("Ouvrir", loaded.Text);
                Assert.Equal(mono, loaded.Font.Name);

                string file = Path.Combine(folder, "Graphic.xml");
                // The XML round trip must keep the embedded copies' translations as well; only the
                // text is checked after the import.
                s.ExportXML(file);
                var imported = new aaSymbolGraphicContainer();
                imported.ImportXML(file);
                imported.LocaleID = 1036;
                Assert.Equal("Ouvrir", ((ITextElement)((aaEmbeddedSymbol)imported[1])[0]).Text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LocaleSwitchesAndConfiguredLocalesUndoThroughTheUndoManager()
        {
            ITextElement text;
            aaSymbolGraphicContainer s = Translated(out text);
            aaLocaleManager locales = s.LocaleManager;

            // Locale is the name form of the current locale; english holds that name for the undo
            // command.
            string english = s.Locale;
            s.Locale = aaLocaleManager.GetLanguageNameFromID(1031);
            Assert.Equal("Starten", text.Text);
            // The command is added after the switch it describes and holds the locale to return
            // to: Undo gives 1033 and "Start", Redo gives "Starten" again.
            s.UndoManager.Add(new aaLocaleSwitchCommand(s, english, "Switch"));
            s.UndoManager.Undo();
            Assert.Equal(1033, s.LocaleID);
            Assert.Equal("Start", text.Text);
            s.UndoManager.Redo();
            Assert.Equal("Starten", text.Text);
            // Returns to English so the locale-list part starts from the primary language.
            s.LocaleID = 1033;

            // The command is built before 1036 is added; Undo then yields the two-locale list and
            // Redo the three-locale one.
            var configured = new aaConfiguredLocalesChangedCommand(locales, "Locales");
            locales.AddLocale(1036);
            s.UndoManager.Add(configured);
            s.UndoManager.Undo();
            Assert.Equal(new[] { 1033, 1031 }, locales.Locales.ToArray());
            s.UndoManager.Redo();
            Assert.Equal(new[] { 1033, 1031, 1036 }, locales.Locales.ToArray());
        }

        [Fact]
        public void ExportedTranslationsImportIntoAFreshCopyOfTheGraphic()
        {
            var s = new aaSymbolGraphicContainer();
            aaLocaleManager locales = s.LocaleManager;
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            var text = (ITextElement)s.AddText(0, 0, 80, 20);
            text.Text = "Start";
            ((ITextElement)s.AddText(0, 30, 80, 20)).Text = "Stop";
            locales.AddLocale(1031);
            // Saved with 1031 configured but with no German text yet; both fresh copies below
            // start from these bytes.
            byte[] untranslated = s.Save();
            // The German text is typed while German is the current language, which an LCID of 0 names.
            locales.SwitchLocales(1031, true);
            // Only the first text gets German; "Stop" stays without a translation.
            text.Text = "Starten";

            string file = Path.GetTempFileName();
            // Standard error is redirected around the import so that exception text written there
            // can be checked; the finally restores it as well in case an assert fails first.
            TextWriter log = Console.Error;
            var errors = new StringWriter();
            try
            {
                // A delta export leaves out what is translated already.
                Assert.Equal(1, s.ExportLocalizedXML(file, 0, true, string.Empty, "Pump", 1, string.Empty, 0));
                Assert.DoesNotContain("Starten", File.ReadAllText(file));
                // Without delta both texts are exported, so the file imported below carries the
                // German "Starten".
                Assert.Equal(2, s.ExportLocalizedXML(file, 0, false, string.Empty, "Pump", 1, string.Empty, 0));
                var copy = new aaSymbolGraphicContainer();
                copy.Load(untranslated);
                Console.SetError(errors);
                // The import into a copy that never had German returns 1 here, and the copy then
                // shows "Starten" once 1031 is current.
                Assert.Equal(1, copy.ImportLocalizedXML(file));
                Console.SetError(log);
                Assert.DoesNotContain("Exception", errors.ToString());
                copy.LocaleID = 1031;
                Assert.Equal("Starten", ((ITextElement)copy[0]).Text);
            }
            finally
            {
                Console.SetError(log);
                File.Delete(file);
            }

            // The same translations handed over as a phrase list.
            var phrases = new List<aaPhraseItem>();
            // The 1033-to-1031 phrases of the first text's element are collected into a list
            // created beforehand and filled through ref.
            locales.GetPhraseItems(1033, 1031, ((aaGraphicElement)text).ElementID, ref phrases);
            var other = new aaSymbolGraphicContainer();
            other.Load(untranslated);
            // The phrase list is applied to a fresh load of the untranslated graphic, with 1033 as
            // the source locale.
            other.LocaleManager.ImportLocalizedPhraseItemList(1033, phrases);
            other.LocaleID = 1031;
            Assert.Equal("Starten", ((ITextElement)other[0]).Text);
        }

        [Fact]
        public void ADeltaExportKeepsAnUntranslatedTextOnceItsElementHasAnimationTexts()
        {
            var s = new aaSymbolGraphicContainer();
            aaLocaleManager locales = s.LocaleManager;
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            var valve = (ITextElement)s.AddText(0, 0, 80, 20);
            valve.Text = "Open valve";
            aaText flow = s.AddText(0, 30, 80, 20);
            ((ITextElement)flow).Text = "Flow";
            // French is added and filled in for the first text only, leaving "Flow" without
            // French.
            locales.AddLocale(1036);
            locales.SwitchLocales(1036, true);
            valve.Text = "Ouvrir la vanne";
            locales.SwitchLocales(1033, true);

            string file = Path.GetTempFileName();
            try
            {
                // The first delta export to 1036 writes one item, the "Flow" text.
                Assert.Equal(1, s.ExportLocalizedXML(file, 1036, true, string.Empty, "Pump", 1, string.Empty, 0));
                // Two discrete messages are added to the element of "Flow" after that first
                // export.
                var display = (aaValueDisplayAnimation)((aaGraphicElement)flow).Animations.Add(aaAnimationType.ValueDisplay);
                display.DataType = aaAnimationDataType.Discrete;
                display.TrueMessage = "Running";
                display.FalseMessage = "Stopped";
                // The text and both messages still wait for their French.
                Assert.Equal(3, s.ExportLocalizedXML(file, 1036, true, string.Empty, "Pump", 1, string.Empty, 0));
                // The second export rewrites the same file, and "Flow" is still in it.
                Assert.Contains("Flow", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ATextInsideAnAddedGroupKeepsATranslationPerLanguage()
        {
            var s = new aaSymbolGraphicContainer();
            aaLocaleManager locales = s.LocaleManager;
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            locales.AddLocale(1031);
            // The text is created outside the container and reaches it only inside a group; its
            // translations still follow the locale switches.
            var text = new aaText(0, 0, 80, 20);
            s.AddGraphicElement(new aaGroup(new object[] { text }), false);
            ((ITextElement)text).Text = "Start";
            locales.SwitchLocales(1031, true);
            ((ITextElement)text).Text = "Starten";
            locales.SwitchLocales(1033, true);
            Assert.Equal("Start", ((ITextElement)text).Text);
            locales.SwitchLocales(1031, true);
            Assert.Equal("Starten", ((ITextElement)text).Text);
        }

        [Fact]
        public void ALocaleManagerGivenToAnElementLeavesItsContainersManagerWhole()
        {
            var s = new aaSymbolGraphicContainer();
            s.LocaleManager.AddLocale(1033);
            // Assigning a new manager to one element must not change the container's locale list,
            // which stays at 1033 alone.
            s.AddRectangle(0, 0, 10, 10).LocaleManager = new aaLocaleManager(s);
            Assert.Equal(new[] { 1033 }, s.LocaleManager.Locales.ToArray());
        }

        [Fact]
        public void AnItemsRequiresTranslationFlagSurvivesSaveAndLoad()
        {
            // A generic locale item saved to and read from a bare stream, with no container
            // involved.
            var item = new aaLocaleItemSingleValue<aaGenericBase>();
            item.RequiresTranslation = true;
            var stream = new MemoryStream();
            item.Save(new BinaryWriter(stream));
            stream.Position = 0;
            var loaded = new aaLocaleItemSingleValue<aaGenericBase>();
            // loaded starts at false, so a true afterwards can only come from the stream.
            loaded.RequiresTranslation = false;
            // LatestVersion tells Load to read the format that Save has just written.
            loaded.Load(new BinaryReader(stream), aaGraphicVersion.LatestVersion);
            Assert.True(loaded.RequiresTranslation);
        }

        [Fact]
        public void LanguageNamesAndIdsRoundTripAndAnUnknownIdFallsBackToTheCurrentCulture()
        {
            // 1033 maps to the short name en-US, and the long name of 1031 maps back to 1031.
            Assert.Equal("en-US", aaLocaleManager.GetShortLanguageNameFromID(1033));
            Assert.Equal(1031, aaLocaleManager.GetLanguageIDFromName(aaLocaleManager.GetLanguageNameFromID(1031)));
            // -5 names no language, so the short name falls back to the current thread culture's
            // name.
            Assert.Equal(Thread.CurrentThread.CurrentCulture.Name, aaLocaleManager.GetShortLanguageNameFromID(-5));
        }

        [Fact]
        public void AnIdentifierStringNamesTheItemPathInTheLocaleManager()
        {
            var identifier = new aaLocaleItemIdentifier();
            // The fields are element id, locale id and a remainder, which
            // IdentifierStringScopeLocalizedElement returns as "0;0".
            identifier.IdentifierString = "12;1031;0;0";
            Assert.Equal(12u, identifier.ElementID);
            Assert.Equal(1031, identifier.LocaleID);
            Assert.Equal("0;0", identifier.IdentifierStringScopeLocalizedElement);

            // A copy is independent, so changing it leaves the original's address alone.
            var font = identifier;
            // ElementFont puts 1 into the third field, as the following assert shows, while the
            // original identifier keeps 0 there.
            font.LocalizedElementID = (int)aaLocalizedElementTypes.ElementFont;
            Assert.Equal("12;1031;1;0", font.IdentifierString);
            Assert.Equal("12;1031;0;0", identifier.IdentifierString);

            // The phrase id of an exported translation names the graphic before the element.
            identifier.IdentifierString = "7:12;1031;0;0";
            // The part before the colon is skipped when the element id is read, so it is still 12.
            Assert.Equal(12u, identifier.ElementID);
        }
    }
}
