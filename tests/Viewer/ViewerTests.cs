/*
 * Runs the viewer's Program.Main on a graphic file and inspects the open ViewerForm from a
 * WinForms timer, since Main blocks in the message loop until the form closes. Each timer handler
 * copies what it needs into locals and then closes the form, so Main returns and the assertions
 * run afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibrary;
using Viewer;
using Xunit;

namespace Tests.Viewer
{
    /// <summary>The start: the viewer's entry point on its sample graphic.</summary>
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
                // Stopping the timer first makes the handler run only once.
                timer.Stop();
                ViewerForm form = Application.OpenForms.OfType<ViewerForm>().First();
                // ProcessData is called by hand so the values given on the command line reach the
                // display before its state is read.
                form.m_subscriptionManager.ProcessData(null, EventArgs.Empty);
                state = form.m_display.m_containerState;
                // Only entries whose handle is not -1 count as subscribed, and names are
                // lower-cased so the check ignores spelling case.
                subscribed = form.m_subscriptionManager.m_subscriptionsByName.Values
                    .Where(s => s.m_subscriptionHandle != -1).Select(s => s.DataSourceTag.ToLowerInvariant()).ToArray();
                visible = form.m_display[0].Visible;
                readOnly = form.m_subscriptionManager.m_readOnlyLicense;
                text = form.m_display[1].TextStyleData.Text;
                form.Close();
            };
            timer.Start();

            // After the file come reference=value pairs, and element 1's text is expected to show
            // the 60 given for Tank1.Level.
            Program.Main(new[] { sample, "Tank1.Level=60", "intouch:Pump1=1" });

            Assert.Equal(aaContainerState.Ready, state);
            Assert.Contains("tank1.level", subscribed);
            Assert.Contains("intouch:pump1", subscribed);
            Assert.True(visible);
            Assert.True(readOnly);
            Assert.Equal("60", text);
        }

        [Fact]
        public void TheViewerShowsTheTooltipOfTheElementUnderTheMouse()
        {
            var graphic = new aaDisplayGraphicContainer();
            ((aaTooltipAnimation)graphic.AddRectangle(0, 0, 80, 40).Animations.Add(aaAnimationType.Tooltip)).Expression.ExpressionString = "\"Pump 1\"";
            // A unique temp name keeps runs apart, and the finally block deletes the file even if
            // Main throws.
            string file = Path.Combine(Path.GetTempPath(), "Tooltip" + Guid.NewGuid().ToString("N") + ".xml");
            graphic.ExportXML(file);
            // OnMouseMove is protected, so reflection calls it to place the mouse at 20,20, inside
            // the rectangle added at 0,0.
            MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
            string tooltip = null;
            bool showAlways = false;
            DateTime end = DateTime.Now.AddSeconds(10);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                ViewerForm form = Application.OpenForms.OfType<ViewerForm>().First();
                mouseMove.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.None, 0, 20, 20, 0) });
                tooltip = form.m_toolTip.GetToolTip(form);
                showAlways = form.m_toolTip.ShowAlways; // the viewer's window is not the active one under Xvfb
                // The handler polls every tick until the tooltip text arrives or ten seconds pass,
                // then closes the form either way.
                if (tooltip == "Pump 1" || DateTime.Now > end)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            try
            {
                Program.Main(new[] { file });
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal("Pump 1", tooltip);
            Assert.True(showAlways);
        }
    }
}
