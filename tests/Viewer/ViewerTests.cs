using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibrary;
using Viewer;
using Xunit;

namespace Tests.Viewer
{
    /// <summary>The start (issue 12): the viewer's entry point on its sample graphic.</summary>
    public class ViewerTests
    {
        [Fact]
        public void TheViewerStartsTheSampleAndSubscribesItsReferences()
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.xml");
            aaContainerState state = aaContainerState.None;
            string[] subscribed = null;
            bool visible = false, readOnly = false;
            string text = null;
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                timer.Stop();
                ViewerForm form = Application.OpenForms.OfType<ViewerForm>().First();
                form.m_subscriptionManager.ProcessData(null, EventArgs.Empty);
                state = form.m_display.m_containerState;
                subscribed = form.m_subscriptionManager.m_subscriptionsByName.Values
                    .Where(s => s.m_subscriptionHandle != -1).Select(s => s.DataSourceTag.ToLowerInvariant()).ToArray();
                visible = form.m_display[0].Visible;
                readOnly = form.m_subscriptionManager.m_readOnlyLicense;
                text = form.m_display[1].TextStyleData.Text;
                form.Close();
            };
            timer.Start();

            Program.Main(new[] { sample, "Tank1.Level=60", "intouch:Pump1=1" });

            Assert.Equal(aaContainerState.Ready, state);
            Assert.Contains("tank1.level", subscribed);
            Assert.Contains("intouch:pump1", subscribed);
            Assert.True(visible);
            Assert.True(readOnly);
            Assert.Equal("60", text);
        }
    }
}
