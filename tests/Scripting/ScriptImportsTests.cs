/*
 * Builds a throwaway library and repository tree on disk, then checks that ScriptImports shares
 * one application domain per galaxy name. It also checks that library versions come from file
 * write times, and that the domain is replaced once the bumped reset count passes ten.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using ElleLix.Scripting;
using Xunit;

namespace Tests.Scripting
{
    public class ScriptImportsTests
    {
        // lib/L.xml names library L of vendor V; its DLL lies in repo/V/L.dll.
        static (string lib, string repo) Layout(string name)
        {
            // Deleting any earlier tree first keeps a rerun from seeing leftovers.
            string root = Path.Combine(Path.GetTempPath(), "ScriptImportsTests", name);
            if (Directory.Exists(root)) Directory.Delete(root, true);
            string lib = Path.Combine(root, "lib"), repo = Path.Combine(root, "repo");
            Directory.CreateDirectory(lib);
            Directory.CreateDirectory(Path.Combine(repo, "V"));
            File.WriteAllText(Path.Combine(lib, "L.xml"), "<scriptLibrary><name>L</name><vendor>V</vendor></scriptLibrary>");
            File.WriteAllText(Path.Combine(lib, "L.aaslib"), "");
            // This fixed UTC write time of the .aaslib file is what the version text after the
            // comma is built from.
            File.SetLastWriteTimeUtc(Path.Combine(lib, "L.aaslib"), new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc));
            // Copying the scripting assembly gives the repository a real DLL to find under
            // V/L.dll.
            File.Copy(typeof(ExternalReference).Assembly.Location, Path.Combine(repo, "V", "L.dll"));
            Directory.SetLastWriteTimeUtc(lib, DateTime.UtcNow.AddMinutes(-1));
            return (lib, repo);
        }

        [Fact]
        public void OneDomainPerGalaxyFindsItsLibraries()
        {
            var (lib, repo) = Layout("galaxyA");
            var culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture pins the date format in the version string, and the previous
            // culture is put back after the block.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            using (ScriptImports first = new ScriptImports(), second = new ScriptImports(), other = new ScriptImports())
            {
                first.Initialize("GalaxyA", lib, repo);
                second.Initialize("GalaxyA", lib, repo);
                other.Initialize("GalaxyB", lib, repo);
                // Imports for the same galaxy get the very same domain object, while another
                // galaxy gets its own.
                Assert.Same(first.AppDomain, second.AppDomain);
                Assert.NotSame(first.AppDomain, other.AppDomain);
                Assert.Equal("L,3/4/2025 05:06:07", first.GetFullLibraryName("L"));
                Assert.True(first.DoesLibraryVersionExist("L,3/4/2025 05:06:07"));
                // A version one second off is not found, so the match is exact.
                Assert.False(first.DoesLibraryVersionExist("L,3/4/2025 05:06:08"));
            }
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void DomainReloadsAfterTheTenthBumpedReset()
        {
            var (lib, repo) = Layout("galaxyC");
            AppDomain loaded = null;
            // There are eleven passes: the first ten reuse the domain captured on pass one, and
            // the eleventh must see a new one.
            for (int reset = 1; reset <= 11; reset++)
            {
                using (var imports = new ScriptImports())
                {
                    imports.InitializeAndBumpResetCount("GalaxyC", lib, repo);
                    loaded = loaded ?? imports.AppDomain;
                    Assert.Equal(reset <= 10, ReferenceEquals(loaded, imports.AppDomain));
                }
            }
        }
    }
}
