/*
 * Draws a placeholder for a client control that could not be shown: a white area with a red
 * border, a red cross from corner to corner and a centered black message. The message comes from
 * the resource whose ID is passed to the constructor, with the ClientControlNotFound resource as
 * fallback. The brush, pen and font are created once in the constructor and released in Dispose.
 */
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;



namespace ElleLix.Visualization.GraphicLibrary
{
    public class ErrorControl : Control
    {
        #region Fields
        // Error brush
        protected Brush m_errorBrush;
        // Error pen
        protected Pen m_errorPen;
        // Error font
        protected aaFont m_errorFont;
        // Error string
        protected string m_ClientControlNotFoundMsg;
        private System.ComponentModel.Container components;
        #endregion
        #region Methods
        public ErrorControl(string errorMsgID)
        {
            InitializeComponent();
            // A null or empty ID falls back to the ClientControlNotFound resource.
            if (errorMsgID == null || errorMsgID == string.Empty)
            {
                errorMsgID = "ClientControlNotFound";
            }
            m_ClientControlNotFoundMsg = aaGraphicLibraryResource.GetString(errorMsgID);
            // A lookup that yields null or empty text also falls back to the default message.
            if (m_ClientControlNotFoundMsg == null || m_ClientControlNotFoundMsg == string.Empty)
            {
                m_ClientControlNotFoundMsg = aaGraphicLibraryResource.GetString("ClientControlNotFound");
            }
            m_errorBrush = new SolidBrush(Color.White);
            m_errorPen = new Pen(Color.Red);
            m_errorFont = new aaFont("Tahoma", 8);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (m_errorBrush != null)
                {
                    m_errorBrush.Dispose();
                    // Fields are nulled after disposal so a repeated Dispose skips them.
                    m_errorBrush = null;
                }

                if (m_errorPen != null)
                {
                    m_errorPen.Dispose();
                    m_errorPen = null;
                }

                if (m_errorFont != null)
                {
                    m_errorFont.Dispose();
                    m_errorFont = null;
                }
            }
                
            base.Dispose(disposing);
        }

        #region Control Initialization
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion Control Initialization

        /// <summary>
        /// Resize control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(System.EventArgs e)
        {
            // Refresh the display
            Refresh();
            // Refresh has just repainted the whole control, which is needed because the border and
            // the cross corners depend on the size; the base then raises Resize.
            base.OnResize(e);
        }

        /// <summary>
        /// Paint the control
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.FillRectangle(m_errorBrush, this.ClientRectangle);

            // Adjust size for the outer rectangle
            aaRectangleStruct adjustRect = new aaRectangleStruct(ClientRectangle);
            // DrawRectangle covers width + 1 by height + 1 pixels, so both are shrunk by one to
            // keep the border inside: a 100 x 50 client area gives a border from (0,0) to (99,49).
            adjustRect.Width -= 1;
            adjustRect.Height -= 1;

            pe.Graphics.DrawRectangle(m_errorPen,
                adjustRect.X, adjustRect.Y,
                adjustRect.Width, adjustRect.Height);

            // Points run clockwise from the top left: p1 top left, p2 top right, p3 bottom right,
            // p4 bottom left.
            PointF p1 = adjustRect.Location;
            PointF p2 = new PointF(
                adjustRect.Right,
                adjustRect.Y);
            PointF p3 = new PointF(
                adjustRect.Right,
                adjustRect.Bottom);
            PointF p4 = new PointF(
                adjustRect.X,
                adjustRect.Bottom);

            // Draw a cross
            pe.Graphics.DrawLine(m_errorPen, p1, p3);
            // p1 to p3 and p4 to p2 are the two diagonals forming the cross.
            pe.Graphics.DrawLine(m_errorPen, p4, p2);

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            // Centering both ways places the message in the middle of the full client area, over
            // the cross.
            sf.LineAlignment = StringAlignment.Center;

            using (SolidBrush sBrush = new SolidBrush(Color.Black))
            {
                // render the string
                pe.Graphics.DrawString(m_ClientControlNotFoundMsg, m_errorFont.Font,
                                        sBrush, this.ClientRectangle, sf);
            }
            base.OnPaint(pe);
        }
        #endregion Methods
    }
}
