/*
 * Tests a tag-server data provider end to end. The static constructor writes a dde.cfg of access
 * names into a temporary application directory and points the environment variable at it. Each
 * test then sets tags on the tag server, loads the provider through ProviderHost, and drives
 * Subscribe, Activate, SetValue and the fail-over calls. Callbacks reach the host only from the
 * tag server's delivery timer on the thread that called StartDelivery. For that reason every wait
 * goes through ProviderHost.Pump on the test thread rather than a plain sleep.
 */
using System;
using System.IO;
using System.Linq;
using ElleLix.Visualization.GraphicLibraryPublic;
using Stubs;
using Xunit;

namespace Tests.DataProviders
{
    public class InTouchDataProviderTests : IDisposable
    {
        /// <summary>
        /// Shared by every test of the class; the static constructor fills it once, before any test
        /// runs.
        /// </summary>
        private static readonly string s_appDir = Path.Combine(Path.GetTempPath(), "intouch-app");
        /// <summary>
        /// xUnit builds a new class instance per test, so each test starts with empty Changes,
        /// Results and Statuses lists.
        /// </summary>
        private readonly ProviderHost m_host = new ProviderHost();
        /// <summary>
        /// Set by NewProvider; Dispose releases it after the test.
        /// </summary>
        private IDataProvider m_provider;

        static InTouchDataProviderTests()
        {
            // The access names, as the tag-server's configuration tool writes them.
            Directory.CreateDirectory(s_appDir);
            // Four source definitions. PLC1 has only a primary source, with topic T1. FO1, FO2 and
            // FO4 each have a primary topic ending in P and a secondary ending in S. Each FO
            // source also gets a fail-over block, and only FO4's has FAILBACK 1 with a delay of 5,
            // which the last test depends on.
            File.WriteAllText(Path.Combine(s_appDir, "dde.cfg"),
                Source("PLC1", @"\\node1\app1", "T1", null, null) + Source("FO1", @"\\n1\a1", "FO1P", @"\\n2\a2", "FO1S")
                + Source("FO2", @"\\n1\a1", "FO2P", @"\\n2\a2", "FO2S") + Source("FO4", @"\\n1\a1", "FO4P", @"\\n2\a2", "FO4S")
                + "BEGIN FAILOVER INFORMATION\r\nSOURCE NAME: FO1\r\nEXPRESSION:\r\nDELAY: 0\r\nENABLED: 0\r\nFAILBACK: 0\r\nFAILBACK DELAY: 0\r\n"
                + "BEGIN FAILOVER INFORMATION\r\nSOURCE NAME: FO2\r\nEXPRESSION:\r\nDELAY: 0\r\nENABLED: 0\r\nFAILBACK: 0\r\nFAILBACK DELAY: 0\r\n"
                + "BEGIN FAILOVER INFORMATION\r\nSOURCE NAME: FO4\r\nEXPRESSION:\r\nDELAY: 0\r\nENABLED: 0\r\nFAILBACK: 1\r\nFAILBACK DELAY: 5\r\n");
            // Process-wide, so it is already set when a test loads the provider later.
            Environment.SetEnvironmentVariable("Intouch_ApplicationDirectory", s_appDir);
        }

        /// <summary>
        /// Builds one CRLF-separated source block. It always has a primary section and adds a
        /// secondary section only when app2 is not null, in which case topic2 is used as well. For
        /// example, Source("PLC1", @"\\node1\app1", "T1", null, null) gives the BEGIN line, SOURCE
        /// NAME: PLC1, the primary section and the END line, with no SECONDARY part.
        /// </summary>
        private static string Source(string name, string app, string topic, string app2, string topic2)
        {
            string text = "BEGIN DDE SOURCE DEFINITION\r\nSOURCE NAME: " + name + "\r\nPRIMARY DATA SOURCE\r\nAPPLICATION NAME: " + app
                + "\r\nTOPIC NAME: " + topic + "\r\nSUITELINK: 1\r\n";
            if (app2 != null)
                text += "SECONDARY DATA SOURCE\r\nAPPLICATION NAME: " + app2 + "\r\nTOPIC NAME: " + topic2 + "\r\nSUITELINK: 1\r\n";
            return text + "END DDE SOURCE DEFINITION\r\n";
        }

        public void Dispose()
        {
            if (m_provider != null) m_provider.Dispose();
        }

        /// <summary>
        /// Starts callback delivery on this thread first; a repeat call on the same thread does
        /// nothing. It then loads the provider class by assembly and type name and gives the host
        /// to Initialize for both of its first two parameters. readOnly passes straight through,
        /// which the read-only licence tests use.
        /// </summary>
        private IDataProvider NewProvider(bool readOnly = false)
        {
            TagServer.StartDelivery();
            m_provider = ProviderHost.Load("ElleLix.Visualization.InTouchDataProvider", "ElleLix.Visualization.DataProviders.aaInTouchDataProvider");
            m_provider.Initialize(m_host, m_host, readOnly);
            return m_provider;
        }

        /// <summary>Subscribes and activates, then waits for the current value (the connection is up).</summary>
        private int Advise(string reference, int userData)
        {
            int handle;
            m_provider.Subscribe(reference, "", userData, out handle);
            m_provider.Activate(handle);
            // Waits for a change of good quality under this userData, which is how the test knows
            // the connection is up. It fails the test if that takes longer than Pump's 10 s limit.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Any(c => c.Key == userData && c.Value.m_quality.IsGood)));
            return handle;
        }

        private aaSetDataResult Write(int handle, object value)
        {
            Guid user = Guid.Empty, verifier = Guid.Empty;
            aaSetDataResult result;
            // Writes at array index -1 with quality 0xC0 and the current time. The host is also
            // passed as the results callback, so an outcome can show up in m_host.Results later as
            // well as in result.
            m_provider.SetValue(handle, new aaVTQ(new Data(value), DateTime.Now, new aaQuality(0xC0)), -1, ref user, ref verifier, m_host, false, out result);
            return result;
        }

        private static int Connections(string topic) { return TagServer.tsConnections(null, null, topic); }

        [Fact]
        public void Subscribe_LocalTagsShareOneConnection_AccessNameTagsUseDdeCfg()
        {
            int first, second, remote, unknown;
            NewProvider();
            // The two local tags share one connection. Expected handles are 2 and 3 for them, 4
            // for the PLC1 reference, and -1 for the access name that dde.cfg lacks.
            m_provider.Subscribe("intouch:Tank1", "", 5, out first);
            m_provider.Subscribe("intouch:Tank2", "", 6, out second);
            m_provider.Subscribe("intouch:PLC1:Level", "", 7, out remote);
            m_provider.Subscribe("intouch:NoSuchAccess:Level", "", 8, out unknown);

            Assert.Equal(new[] { 2, 3, 4, -1 }, new[] { first, second, remote, unknown });
            // The local tags open one connection to this machine's name, with application View and
            // topic Tagname. PLC1 opens one to the node and application from dde.cfg, in upper
            // case, with topic T1.
            Assert.Equal(1, TagServer.tsConnections(Environment.MachineName, "View", "Tagname"));
            Assert.Equal(1, TagServer.tsConnections("NODE1", "APP1", "T1"));
        }

        [Fact]
        public void ValueChanges_ReachTheHost_AndALostConnectionGivesNoGoodThenReconnects()
        {
            // Tags are set before the provider loads so that Advise receives their value on
            // connect. The text contains CR LF, yet the value reaching the host is AB.
            TagServer.SetTag("Level6", TagServer.Integer, "10");
            TagServer.SetTag("Text6", TagServer.String, "A\r\nB");
            NewProvider();
            int level = Advise("intouch:Level6", 6);
            Advise("intouch:Text6", 16);
            Assert.Equal(10, m_host.Changes.First(c => c.Key == 6).Value.m_value.Integer);
            Assert.Equal("AB", m_host.Changes.Last(c => c.Key == 16).Value.m_value.String);

            TagServer.SetTag("Level6", TagServer.Integer, "11");
            // A change made on the server must reach the host by delivery alone, with no further
            // call from the test.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Last(c => c.Key == 6).Value.m_value.Integer == 11));
            aaVTQ vtq; aaDataStatus status; string description;
            m_provider.GetValue(level, out vtq, out status, out description);
            Assert.Equal(11, vtq.m_value.Integer);
            // The value's time is its time of receipt, accepted from 5 s before now to 1 s after.
            Assert.InRange(vtq.m_time, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(1));

            // Cleared so that the counts below see only what the dropped connections cause.
            m_host.Changes.Clear();
            m_host.Statuses.Clear();
            TagServer.tsDropConnections();
            // Dropping the connections must give exactly one change per advised reference (6 and
            // 16), each with category NO_GOOD. After that, the provider has to reconnect on its
            // own for a good value of 6 to come back.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Count == 2));
            Assert.Equal(new[] { 6, 16 }, m_host.Changes.Select(c => c.Key).OrderBy(k => k));
            Assert.All(m_host.Statuses, s => Assert.Equal(aaDataStatusCategory.aaCATEGORY_NO_GOOD, s.Category));
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Any(c => c.Key == 6 && c.Value.m_quality.IsGood)));
        }

        [Fact]
        public void SetValue_PokesTheTag_ResultAndChangeComeBack()
        {
            // A Real tag: the float 2.5 written below reads back from the server as the string
            // 2.5.
            TagServer.SetTag("Level7", TagServer.Integer, "0");
            TagServer.SetTag("Real7", TagServer.Real, "0");
            NewProvider();
            int level = Advise("intouch:Level7", 7);
            int real = Advise("intouch:Real7", 17);

            // Each write returns Succeeded at once. The two COMM_OK results reach the host only
            // later, through delivery.
            Assert.Equal(aaSetDataResult.Succeeded, Write(level, 50));
            Assert.Equal(aaSetDataResult.Succeeded, Write(real, 2.5f));
            Assert.Equal(new[] { "50", "2.5" }, new[] { TagServer.GetTag("Level7"), TagServer.GetTag("Real7") });
            Assert.True(ProviderHost.Pump(() => m_host.Results.Count(r => r.Category == aaDataStatusCategory.aaCATEGORY_COMM_OK) == 2));
            Assert.Equal(50, m_host.Changes.Last(c => c.Key == 7).Value.m_value.Integer);
        }

        [Fact]
        public void SetValue_UnderReadOnlyLicence_AllowsMemoryTagsAndIOTagReferenceOnly()
        {
            // Mem8 is a memory tag (the default kind), while Pump8 is an I/O tag.
            TagServer.SetTag("Mem8", TagServer.Integer, "0");
            TagServer.SetTag("Pump8", TagServer.Integer, "0", kind: TagServer.IOTag);
            NewProvider(readOnly: true);
            int memory = Advise("intouch:Mem8", 8);
            int io = Advise("intouch:Pump8", 18);

            // Under the read-only licence, the memory tag is written and gives Success. The I/O
            // tag is refused twice: first as a security violation, then as ReadOnlyFailed. Its
            // value on the server stays 0.
            Assert.Equal(aaSetDataResult.Success, Write(memory, 5));
            Assert.Equal(aaSetDataResult.SecurityViolationTag, Write(io, 5));
            Assert.Equal(aaSetDataResult.ReadOnlyFailed, Write(io, 5));
            Assert.Equal("0", TagServer.GetTag("Pump8"));
        }

        [Fact]
        public void SetValue_UnderReadOnlyLicence_RefusesAnIOTagSubscribedBeforeTheConnectionIsUp()
        {
            // The only reference in this test, so it is subscribed before the provider's
            // connection exists.
            TagServer.SetTag("Pump11", TagServer.Integer, "0", kind: TagServer.IOTag);
            NewProvider(readOnly: true);
            int io = Advise("intouch:Pump11", 11); // the first reference: advised again on CAL_CONNECT

            // Even though the reference is advised a second time on connect, the write is still
            // refused and the tag keeps 0.
            Assert.Equal(aaSetDataResult.SecurityViolationTag, Write(io, 1));
            Assert.Equal("0", TagServer.GetTag("Pump11"));
        }

        [Fact]
        public void ForceFailover_TogglesSources_SetAccessName_RedirectsTheConnection()
        {
            TagServer.SetTag("X9", TagServer.Integer, "1");
            NewProvider();
            // The cast throws if the loaded class does not implement the fail-over interface.
            IIntouchDataSupport support = (IIntouchDataSupport)m_provider;
            Advise("intouch:FO1:X9", 9);
            Assert.Equal(1, Connections("FO1P"));

            m_host.Changes.Clear();
            // Each call with the same argument moves FO1 to its other source. The first moves the
            // connection from topic FO1P to FO1S, and the second moves it back.
            Assert.True(support.IOForceFailover("FO1:1"));
            Assert.Equal(new[] { 0, 1 }, new[] { Connections("FO1P"), Connections("FO1S") });
            // Waits for a good value from the secondary before switching back.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Any(c => c.Value.m_quality.IsGood)));
            Assert.True(support.IOForceFailover("FO1:1"));
            Assert.Equal(new[] { 1, 0 }, new[] { Connections("FO1P"), Connections("FO1S") });

            // Since the clear, both switches must each have produced a good change.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Count(c => c.Value.m_quality.IsGood) >= 2));
            // Giving FO1 the new topic FO1N, with empty node and application, makes the provider
            // connect to FO1N and drop FO1P.
            Assert.True(support.IOSetAccessName("FO1", "", "", "FO1N"));
            Assert.True(ProviderHost.Pump(() => Connections("FO1N") == 1 && Connections("FO1P") == 0));
        }

        [Fact]
        public void LostPrimary_FailsOverToSecondary_UnlessFailoverIsDisabled()
        {
            TagServer.SetTag("X10", TagServer.Integer, "1");
            NewProvider();
            IIntouchDataSupport support = (IIntouchDataSupport)m_provider;
            Advise("intouch:FO2:X10", 10);

            // With fail-over disabled for FO2, the dropped connection returns on the primary FO2P
            // and the secondary is never used.
            Assert.True(support.IODisableFailover("FO2", true));
            TagServer.tsDropConnections();
            Assert.True(ProviderHost.Pump(() => Connections("FO2P") == 1));
            Assert.Equal(0, Connections("FO2S"));

            // Waits until the primary gives a good value again before the second drop.
            Assert.True(ProviderHost.Pump(() => m_host.Changes.Last().Value.m_quality.IsGood));
            // Once fail-over is enabled again, the next drop moves FO2 to its secondary.
            Assert.True(support.IODisableFailover("FO2", false));
            TagServer.tsDropConnections();
            Assert.True(ProviderHost.Pump(() => Connections("FO2S") == 1));
            Assert.Equal(0, Connections("FO2P"));
        }

        [Fact]
        public void LostPrimary_FailsOverToSecondary_ThenBackWhenItsProbeReachesThePrimary()
        {
            TagServer.SetTag("X11", TagServer.Integer, "1");
            NewProvider();
            Advise("intouch:FO4:X11", 11);

            // The stand-in takes connections again at once: the fail-over monitor's probe finds the
            // primary back, and the fail-back delay (5 s) lets the reconnect (2 s) reach the secondary first.
            TagServer.tsDropConnections();
            // Each wait is bounded by Pump's 10 s limit, which the 5 s fail-back delay fits
            // within.
            Assert.True(ProviderHost.Pump(() => Connections("FO4S") == 1));
            Assert.True(ProviderHost.Pump(() => Connections("FO4P") == 1 && Connections("FO4S") == 0));
        }
    }
}
