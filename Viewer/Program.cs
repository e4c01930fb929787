using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibrary;
using Stubs;

namespace Viewer
{
    /// <summary>
    /// The start: a window that hosts one graphic of the graphic library at run time, fed by the
    /// MX runtime and tag-server stand-ins. "Reference=value" sets a value in the stand-ins
    /// ("intouch:Name=value" in the tag server, any other in the MX runtime): after the file name
    /// on the command line before the graphic starts, and as a line on standard input while it runs.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string[] values = args.Length > 1 ? args.Skip(1).ToArray() : new string[0];
            // The tag server's callbacks come from this thread's message loop.
            TagServer.StartDelivery();
            using (ViewerForm form = new ViewerForm(args.Length > 0 ? args[0] : string.Empty, values))
            {
                Application.Run(form);
            }
        }
    }

    /// <summary>The host window of a runtime display container.</summary>
    public class ViewerForm : Form
    {
        /// <summary>Data refresh period of the subscription manager, in ms.</summary>
        private const int Interval = 50;

        internal readonly MxRuntimeStub m_mxRuntime = new MxRuntimeStub();
        internal readonly aaDataSubscriptionManager m_subscriptionManager;
        internal readonly aaDisplayGraphicContainer m_display;
        internal readonly ToolTip m_toolTip = new ToolTip { ShowAlways = true };

        public ViewerForm(string file, string[] values)
        {
            Text = Path.GetFileName(file);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

            // No licence: the subscription manager is read-only. The MX stand-in is both the
            // access manager and the user connection.
            m_subscriptionManager = new aaDataSubscriptionManager(Interval, true, m_mxRuntime, m_mxRuntime, string.Empty);
            aaGlobalGraphicData.m_subscriptionManager = m_subscriptionManager;

            // The graphic's folder holds the graphics it refers to (none: the current folder).
            string folder = file.Length > 0 ? Path.GetDirectoryName(Path.GetFullPath(file)) : null;
            m_display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(folder), this, aaDesignMode.Runtime, new aaSharedAmbientData());
            try
            {
                if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    m_display.ImportXML(file);
                else
                    m_display.Load(File.ReadAllBytes(file));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException || ex is ArgumentException)
            {
                ElleLix.Diagnostics.Logger.LogError("Viewer: " + file + ": " + ex.Message);
            }
            if (m_display.Width > 0 && m_display.Height > 0)
                ClientSize = new System.Drawing.Size(m_display.Width, m_display.Height);

            // The stand-ins' tables: a tag server advises only tags it has.
            foreach (string value in values)
                SetValue(value);
            m_display.ContainerInitialize(null, Guid.Empty, string.Empty, Interval, true);
            m_display.ContainerStartup();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_display.ContainerOnShow(true);
            Thread input = new Thread(ReadValues) { IsBackground = true };
            input.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_display.ContainerOnHide(true);
            m_display.ContainerShutdown();
            aaGlobalGraphicData.m_subscriptionManager = null;
            m_subscriptionManager.Dispose();
            base.OnFormClosed(e);
        }

        private void ReadValues()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string value = line;
                BeginInvoke((Action)(() => SetValue(value)));
            }
        }

        /// <summary>Sets "Reference=value" in the stand-in that serves the reference.</summary>
        internal void SetValue(string line)
        {
            int equals = line.IndexOf('=');
            if (equals <= 0)
                return;
            string name = line.Substring(0, equals).Trim();
            string text = line.Substring(equals + 1).Trim();
            MxValueClass value = new MxValueClass();
            int type;
            bool flag;
            int integer;
            double real;
            if (bool.TryParse(text, out flag))
            {
                value.PutBoolean(flag);
                type = TagServer.Discrete;
                text = flag ? "1" : "0";
            }
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                value.PutInteger(integer);
                type = TagServer.Integer;
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                value.PutDouble(real);
                type = TagServer.Real;
            }
            else
            {
                value.PutString(text);
                type = TagServer.String;
            }
            if (name.StartsWith("intouch:", StringComparison.OrdinalIgnoreCase))
                TagServer.SetTag(name.Substring("intouch:".Length), type, text);
            else
                m_mxRuntime.SetAttribute(name, value, MxRuntimeStub.QualityGood);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            m_display.DrawBackground(e.Graphics, 0, 0, ClientSize.Width, ClientSize.Height);
            m_display.Draw(e.Graphics);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            string tooltip = m_display.ContainerOnMouseMove(this, e);
            if (tooltip != m_toolTip.GetToolTip(this))
                m_toolTip.SetToolTip(this, tooltip);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_display.ContainerOnMouseDown(this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_display.ContainerOnMouseUp(this, e);
        }
    }
}
