/*
 * Tests the helpers that list and describe client controls found in compiled assemblies.
 * Gauges.dll is compiled from source at run time into a fresh temporary folder, next to an empty
 * satellite file in a de subfolder. It is then listed through ClientControlInfo and used to make
 * thumbnails. Other tests cover a missing dependency, the well-known-control finder, the byte
 * layout of a visual element definition, and a thumbnail made from a saved symbol in a second
 * locale.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLix.Configuration.GraphicHelper;
using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.Configuration.GraphicInterOp;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibrary;
using Microsoft.CSharp;
using Xunit;

namespace Tests.GraphicHelper
{
    public class GraphicHelperTests
    {
        /// <summary>
        /// The first four bytes of the PNG signature; tests compare only this much of each
        /// thumbnail.
        /// </summary>
        static readonly byte[] Png = { 0x89, (byte)'P', (byte)'N', (byte)'G' };
        /// <summary>
        /// Built on first use and shared by the tests that need it, so the compile runs at most
        /// once per test run.
        /// </summary>
        static readonly Lazy<string> Gauges = new Lazy<string>(BuildGauges);

        // Gauges.dll (company "Acme Corp") with one listable control, an abstract one and a Form,
        // plus a German satellite beside it.
        static string BuildGauges()
        {
            // A new Guid-named folder per build, so no file from an earlier run is reused.
            string dir = Path.Combine(Path.GetTempPath(), "gh-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "de"));
            File.WriteAllBytes(Path.Combine(dir, "de", "Gauges.resources.dll"), new byte[0]);
            var options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, Path.Combine(dir, "Gauges.dll"));
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "[assembly: System.Reflection.AssemblyCompany(\"Acme Corp\")] namespace Ns { " +
                "public class Dial : System.Windows.Forms.UserControl {} " +
                "public abstract class Knob : System.Windows.Forms.UserControl {} " +
                "public class Panel : System.Windows.Forms.Form {} }");
            // A compile error fails whichever test first touches Gauges.
            Assert.False(results.Errors.HasErrors);
            return options.OutputAssembly;
        }

        [Fact]
        public void ListsTheControlsOfADllInTheClientControlDomain()
        {
            string file = Gauges.Value, dir = Path.GetDirectoryName(file), error;
            string[] fullNames, names;
            IMxValue[] thumbnails;
            List<string> locations, satellites;
            string vendor;
            Type worker = typeof(ClientControlInfoInternal);
            using (ClientControlInfo info = ClientControlInfo.SetupClientControlInfo(new ClientControlInfo(), "ClientControl AppDomain", file, worker, worker.Assembly.FullName, out error))
            {
                // Of the three types, only the concrete UserControl Dial is listed; the abstract
                // Knob and the Form Panel are left out. The vendor is the company attribute with
                // its space made an underscore, followed by two underscores and the file name.
                info.m_cc.GetClientControlInfos(file, out fullNames, out names, out thumbnails, out locations, out satellites, out vendor, out error);
            }
            Assert.Equal(new[] { "Dial" }, names);
            Assert.Equal(new[] { "Ns.Dial" }, fullNames);
            Assert.Equal("Acme_Corp__Gauges.dll", vendor);
            // Locations give the assembly followed by its satellite file, while satellites give
            // folders.
            Assert.Equal(new[] { file, Path.Combine(dir, "de", "Gauges.resources.dll") }, locations);
            Assert.Equal(new[] { Path.Combine(dir, "de") }, satellites);
            int id;
            // Thumbnails come back as a runtime value holding a custom struct, whose bytes must
            // start like a PNG.
            Assert.Equal(Png, ((MxValue)thumbnails.Single()).GetCustomStructVB(out id).Take(4));
        }

        [Fact]
        public void ImportOfADllWithAMissingDependencyReportsIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gh-" + Guid.NewGuid().ToString("N")), error, vendor;
            Directory.CreateDirectory(dir);
            // The dependency gets a unique name so that no assembly loaded earlier under that name
            // can satisfy the reference.
            string dep = Path.Combine(dir, "Dep" + Guid.NewGuid().ToString("N") + ".dll"), file = Path.Combine(dir, "Meters.dll");
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new[] { "System.dll" }, dep), "public class Base {}").Errors.HasErrors);
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new[] { "System.dll", dep }, file), "public class Meter : Base {}").Errors.HasErrors);
            // Deleting it after both compiles leaves Meters.dll referring to a file that no longer
            // exists.
            File.Delete(dep);
            string[] fullNames, names;
            IMxValue[] thumbnails;
            List<string> locations, satellites;
            Type worker = typeof(ClientControlInfoInternal);
            using (ClientControlInfo info = ClientControlInfo.SetupClientControlInfo(new ClientControlInfo(), "ClientControl AppDomain", file, worker, worker.Assembly.FullName, out error))
            {
                info.m_cc.GetClientControlInfos(file, out fullNames, out names, out thumbnails, out locations, out satellites, out vendor, out error);
            }
            // The whole listing fails: names is null and the error reports the missing dependent
            // file.
            Assert.Null(names);
            Assert.Contains("Dependant File does not exist", error);
        }

        [Fact]
        public void ThumbnailDataIsPngOrNullWithTheError()
        {
            var cc = new ClientControlInfoInternal();
            string error;
            Assert.Equal(Png, cc.GetThumbNailData(Gauges.Value, "Ns.Dial", true, out error).Take(4));
            // An unknown type gives null, together with an error that names the type.
            Assert.Null(cc.GetThumbNailData(Gauges.Value, "Ns.Gone", true, out error));
            Assert.Contains("Ns.Gone", error);
        }

        [Fact]
        public void WellKnownFinderNeedsAPathAndFailsOnAMissingFile()
        {
            // A null path is rejected at once, whereas a missing file is reported only when the
            // controls are asked for, as FAILURE with a message and null names.
            Assert.Throws<ArgumentNullException>(() => new WKCCFinder().Initialize(null));
            var finder = new WKCCFinder();
            finder.Initialize(Path.Combine(Path.GetTempPath(), "gone-" + Guid.NewGuid().ToString("N") + ".dll"));
            string[] names, toolboxInfos;
            ERRORCODE status;
            string message;
            finder.GetWellKnownClientControls(out names, out toolboxInfos, out status, out message);
            Assert.Equal(ERRORCODE.ERRORCODE_FAILURE, status);
            Assert.NotEmpty(message);
            Assert.Null(names);
        }

        [Fact]
        public void WellKnownControlsAreThoseTheGraphicLibraryHosts()
        {
            // Placed beside Gauges.dll, so this test forces Gauges to be built first.
            string file = Path.Combine(Path.GetDirectoryName(Gauges.Value), "Entries.dll");
            var options = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }, file);
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, "namespace Ns { " +
                "public class Entry : System.Windows.Forms.TextBox {} public class Dial : System.Windows.Forms.UserControl {} }").Errors.HasErrors);
            var finder = new WKCCFinder();
            finder.Initialize(file);
            string[] names, toolboxInfos;
            ERRORCODE status;
            string message;
            finder.GetWellKnownClientControls(out names, out toolboxInfos, out status, out message);
            Assert.Equal(ERRORCODE.ERRORCODE_SUCCESS, status);
            // Only the TextBox subclass counts as well-known, reported with toolbox info Editbox;
            // the UserControl is left out.
            Assert.Equal(new[] { "Ns.Entry" }, names);
            Assert.Equal(new[] { "Editbox" }, toolboxInfos);
        }

        [Fact]
        public void DefinitionSavesVersion1AndLoadsBack()
        {
            byte[] bytes;
            new aaClientControlVisualElementDefinition("Gauges.dll", "Ns.Dial", "Acme", "").Save(out bytes);
            // Version 1 comes first as four little-endian bytes. Each of the four fields follows
            // as a one-byte length and then its ASCII bytes, so the empty error message is a
            // single 0.
            byte[] expected = new byte[] { 1, 0, 0, 0 }.Concat(new[] { "Gauges.dll", "Ns.Dial", "Acme", "" }
                .SelectMany(f => new[] { (byte)f.Length }.Concat(System.Text.Encoding.ASCII.GetBytes(f)))).ToArray();
            Assert.Equal(expected, bytes);
            var loaded = new aaClientControlVisualElementDefinition(bytes);
            Assert.Equal(new[] { "Gauges.dll", "Ns.Dial", "Acme", "" }, new[] { loaded.AssemblyName, loaded.ControlTypeName, loaded.VendorName, loaded.ErrorMessage });
        }

        [Fact]
        public void DefinitionShortBufferLeavesFieldsEmptyAndNullFieldSavesNothing()
        {
            // One byte is too short even for the four-byte version, yet loading still succeeds and
            // leaves every field empty.
            var empty = new aaClientControlVisualElementDefinition(new byte[] { 1 });
            Assert.Equal(new[] { "", "", "", "" }, new[] { empty.AssemblyName, empty.ControlTypeName, empty.VendorName, empty.ErrorMessage });
            byte[] bytes;
            // A null type name makes Save return null bytes.
            new aaClientControlVisualElementDefinition("Gauges.dll", null, "Acme", "").Save(out bytes);
            Assert.Null(bytes);
        }
    
        /// <summary>
        /// Only VisualElementData carries anything here; both reference properties give null and
        /// Dispose does nothing.
        /// </summary>
        class MetaData : IThumbnailMetaData
        {
            public byte[] VisualElementData { get; set; }
            public IVisualElementReference VisualElementReference { get { return null; } }
            public IVisualElementReference[] VisualElementReferences { get { return null; } }
            public void Dispose() { }
        }

        [Fact]
        public void TheLibrarysCreatorMakesAPngOfTheGraphicInTheAskedLocale()
        {
            var symbol = new aaSymbolGraphicContainer();
            aaLocaleManager locales = symbol.LocaleManager;
            // Locale 1033 is made primary and current before the text is added, so Start belongs
            // to it. After switching to 1031, Starten replaces the text for that locale only.
            locales.PrimaryLCID = 1033;
            locales.AddLocale(1033);
            locales.CurrentLCID = 1033;
            ITextElement text = symbol.AddText(0, 0, 80, 20);
            text.Text = "Start";
            locales.AddLocale(1031);
            locales.SwitchLocales(1031, true);
            text.Text = "Starten";
            byte[] german = symbol.GetThumbnail();
            // Switching back leaves 1033 current in the saved symbol.
            locales.SwitchLocales(1033, true);

            // IsType fails unless the factory returns an aaThumbnailCreator.
            var creator = Assert.IsType<aaThumbnailCreator>(new aaThumbnailCreatorFactory().CreateInstance());
            creator.Initialize(new IThumbnailMetaData[] { new MetaData { VisualElementData = symbol.Save() } });
            // With no locale given, the creator draws the saved current locale and matches the
            // symbol's own thumbnail byte for byte. Given 1031, it matches the German thumbnail,
            // which differs.
            byte[] english = creator.CreateThumbnail();
            Assert.Equal(symbol.GetThumbnail(), english);
            Assert.Equal(Png, english.Take(4));
            Assert.Equal(german, creator.CreateThumbnail(1031));
            Assert.NotEqual(english, german);
        }
    }
}
