using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The frame an embedded client control sits in: it holds the client control as its only
    /// child (Controls[0]), filling it, so the element moves and sizes the frame alone.
    /// </summary>
    public class aaOuterControl : UserControl
    {
        public aaOuterControl()
        {
        }

        public aaOuterControl(Control innerControl)
        {
            if (innerControl != null)
            {
                innerControl.Dock = DockStyle.Fill;
                Controls.Add(innerControl);
            }
        }

        /// <summary>
        /// The client control, or null.
        /// </summary>
        public Control InnerControl
        {
            get { return Controls.Count > 0 ? Controls[0] : null; }
        }
    }
}
