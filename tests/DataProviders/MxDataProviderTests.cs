/*
 * Tests the provider that works against a runtime object. NewProvider loads it by name and, unless
 * connected is false, hands it an MxRuntimeStub through the internal interface; it then
 * initializes the provider with the ProviderHost. Tests change attributes on the runtime and check
 * the host's Changes and Results lists straight afterwards. No test pumps messages, because every
 * assert relies on a change arriving within SetAttribute's own call.
 */
using System;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibraryPublic;
using Stubs;
using Xunit;

namespace Tests.DataProviders
{
    public class MxDataProviderTests
    {
        /// <summary>
        /// One host and one runtime per test instance. Providers created in the same test share
        /// both, so a read-only provider sees the same attributes.
        /// </summary>
        private readonly ProviderHost m_host = new ProviderHost();
        private readonly MxRuntimeStub m_runtime = new MxRuntimeStub();

        private IDataProvider NewProvider(bool readOnly = false, bool connected = true)
        {
            IDataProvider provider = ProviderHost.Load("ElleLix.Visualization.MxDataProvider", "ElleLix.Visualization.DataProviders.aaMxDataProvider");
            // Without this call the provider has no runtime, and Subscribe then gives handle -1.
            if (connected)
                ((IMxDataProviderInternal)provider).InitializeLMX(new object(), m_runtime);
            provider.Initialize(m_host, m_host, readOnly);
            return provider;
        }

        private static MxValueClass Int(int value)
        {
            MxValueClass mx = new MxValueClass();
            mx.PutInteger(value);
            return mx;
        }

        /// <summary>
        /// The time is MinValue. Quality defaults to 0xC0, and a test passes 0 to get a refused
        /// write.
        /// </summary>
        private static aaVTQ Vtq(object value, short quality = 0xC0)
        {
            return new aaVTQ(new Data(value), DateTime.MinValue, new aaQuality(quality));
        }

        private aaSetDataResult Write(IDataProvider provider, int handle, aaVTQ vtq, int arrayIndex = -1)
        {
            Guid user = Guid.Empty, verifier = Guid.Empty;
            aaSetDataResult result;
            // Index -1 writes the attribute itself. Index 2, for example, writes Tank1.Level[2] on
            // the runtime.
            provider.SetValue(handle, vtq, arrayIndex, ref user, ref verifier, m_host, false, out result);
            return result;
        }

        [Fact]
        public void Subscribe_GivesHandlesFromZero_OrMinusOneWithoutConnection()
        {
            int first, second, none;
            IDataProvider provider = NewProvider();
            provider.Subscribe("Tank1.Level", "", 7, out first);
            provider.Subscribe("Tank1.Temp", "", 8, out second);
            NewProvider(connected: false).Subscribe("Tank1.Level", "", 7, out none);
            // Handles count from 0 within each provider, and the unconnected provider gives -1.
            Assert.Equal(new[] { 0, 1, -1 }, new[] { first, second, none });
        }

        [Fact]
        public void ActiveReference_ReceivesChanges_AndGetValueReadsThem_UntilSuspended()
        {
            int handle;
            IDataProvider provider = NewProvider();
            provider.Subscribe("Tank1.Level", "", 7, out handle);
            provider.Activate(handle);
            // Lower bound of the accepted time range for the change, placed 1 s before now.
            DateTime before = DateTime.Now.AddSeconds(-1);
            m_runtime.SetAttribute("Tank1.Level", Int(42), 0xC0);

            // The change arrives during SetAttribute, keyed by the userData 7 that was given to
            // Subscribe.
            Assert.Equal(7, Assert.Single(m_host.Changes).Key);
            aaVTQ vtq; aaDataStatus status; string description;
            provider.GetValue(handle, out vtq, out status, out description);
            Assert.Equal(42, vtq.m_value.Integer);
            Assert.True(vtq.m_quality.IsGood);
            Assert.InRange(vtq.m_time, before, DateTime.Now.AddSeconds(1));
            Assert.Equal(aaDataStatusCategory.aaCATEGORY_COMM_OK, status.Category);

            // A suspended reference receives nothing. Activating it again restores delivery,
            // giving 2 changes in all.
            provider.Suspend(handle);
            m_runtime.SetAttribute("Tank1.Level", Int(43), 0xC0);
            Assert.Single(m_host.Changes);
            provider.Activate(handle);
            m_runtime.SetAttribute("Tank1.Level", Int(44), 0xC0);
            Assert.Equal(2, m_host.Changes.Count);
        }

        [Fact]
        public void SetValue_WritesAndReportsThroughCallback()
        {
            int handle;
            IDataProvider provider = NewProvider();
            provider.Subscribe("Tank1.Level", "", 7, out handle);
            provider.Activate(handle);

            // A plain write gives Succeeded and one result whose success field is -1. A write at
            // index 2 gives Success instead.
            Assert.Equal(aaSetDataResult.Succeeded, Write(provider, handle, Vtq(50)));
            Assert.Equal(50, m_runtime.GetAttribute("Tank1.Level").GetInteger());
            Assert.Equal(-1, Assert.Single(m_host.Results).success);

            Assert.Equal(aaSetDataResult.Success, Write(provider, handle, Vtq(3), 2));
            Assert.Equal(3, m_runtime.GetAttribute("Tank1.Level[2]").GetInteger());
        }

        [Fact]
        public void SetValue_Refused_WhenReadOnlyBadQualityOrSuspended()
        {
            int handle, readOnlyHandle;
            IDataProvider provider = NewProvider();
            provider.Subscribe("Tank1.Level", "", 7, out handle);
            provider.Activate(handle);
            IDataProvider readOnly = NewProvider(readOnly: true);
            readOnly.Subscribe("Tank1.Level", "", 7, out readOnlyHandle);
            readOnly.Activate(readOnlyHandle);

            // Each refusal leaves no trace: ReadOnlyFailed for the read-only provider, Failed for
            // quality 0, and Failed for a suspended handle. The runtime attribute stays null and
            // no result reaches the host.
            Assert.Equal(aaSetDataResult.ReadOnlyFailed, Write(readOnly, readOnlyHandle, Vtq(50)));
            Assert.Equal(aaSetDataResult.Failed, Write(provider, handle, Vtq(50, 0)));
            provider.Suspend(handle);
            Assert.Equal(aaSetDataResult.Failed, Write(provider, handle, Vtq(50)));
            Assert.Null(m_runtime.GetAttribute("Tank1.Level"));
            Assert.Empty(m_host.Results);
        }

        [Fact]
        public void Reinitialize_KeepsHandles_ActiveStayRegistered_SuspendedGoBackToNone_UnsubscribeStops()
        {
            int active, suspended;
            IDataProvider provider = NewProvider();
            provider.Subscribe("Tank1.Level", "", 7, out active);
            provider.Subscribe("Tank1.Temp", "", 8, out suspended);
            provider.Activate(active);
            provider.Activate(suspended);
            provider.Suspend(suspended);

            ((IReinitializeSupport)provider).ReinitializeAccessName("Galaxy", 0);
            // After reinitializing, only the active reference (userData 7) still receives changes.
            // The suspended one stays silent.
            m_runtime.SetAttribute("Tank1.Level", Int(1), 0xC0);
            m_runtime.SetAttribute("Tank1.Temp", Int(2), 0xC0);
            Assert.Equal(new[] { 7 }, m_host.Changes.ConvertAll(c => c.Key));

            // Activating it again delivers its current value (userData 8) at once.
            provider.Activate(suspended);   // registered afresh
            Assert.Equal(new[] { 7, 8 }, m_host.Changes.ConvertAll(c => c.Key));

            // After Unsubscribe, GetValue gives a null value and changes stop reaching the host.
            provider.Unsubscribe(active);
            m_runtime.SetAttribute("Tank1.Level", Int(3), 0xC0);
            aaVTQ vtq; aaDataStatus status; string description;
            provider.GetValue(active, out vtq, out status, out description);
            Assert.Null(vtq);
            Assert.Equal(2, m_host.Changes.Count);
            provider.Dispose();
        }

        [Fact]
        public void FileTime2DateTime_GivesMinValueOutOfRange()
        {
            // Reached through reflection by assembly-qualified name. FileTime2DateTime must be
            // public and static so that GetMethod and Invoke(null, ...) can find and call it.
            Type converter = Type.GetType("ElleLix.Visualization.DataProviders.aaMxStatusConverter, ElleLix.Visualization.MxDataProvider");
            // With both halves all ones this FILETIME lies beyond DateTime's range, so the
            // expected result is MinValue.
            _FILETIME huge = new _FILETIME { dwHighDateTime = 0xFFFFFFFF, dwLowDateTime = 0xFFFFFFFF };
            Assert.Equal(DateTime.MinValue, converter.GetMethod("FileTime2DateTime").Invoke(null, new object[] { huge }));
        }
    }
}
