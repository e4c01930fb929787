/*
 * Carries out a set of Win32 window, message and region calls on WinForms controls found through
 * Control.FromHandle. A window-handle call returns false, zero or IntPtr.Zero when the handle is
 * not a control of this process. Message names get ids from a shared per-process table. Posted
 * messages run on the control's own thread, where its protected WndProc is invoked by reflection.
 * Region handles are turned back into Region objects for hit tests and invalidation, and
 * GetUpdateRgn alone reaches native code, taking GDI+ or user32 by platform.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The window and region calls the library makes, done with WinForms and GDI+ so they work
    /// where user32 is not there (Mono on Linux). Window handles are those of WinForms controls;
    /// region handles are those Region.GetHrgn hands out.
    /// </summary>
    internal static class Win32
    {
        private const int GW_HWNDFIRST = 0;
        private const int GW_HWNDLAST = 1;
        private const int GW_HWNDNEXT = 2;
        private const int GW_HWNDPREV = 3;
        private const int GW_CHILD = 5;
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TRANSPARENT = 0x20;
        private const uint SWP_NOSIZE = 0x1;
        private const uint SWP_NOMOVE = 0x2;
        private const int SIMPLEREGION = 2;

        /// <summary>
        /// This table is shared by all threads, so RegisterWindowMessage locks it; its ids hold
        /// only for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, int> s_messages = new Dictionary<string, int>();
        /// <summary>
        /// WndProc is protected on Control, so PostMessage can reach it only through this looked-up
        /// method.
        /// </summary>
        private static readonly MethodInfo s_wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Right and Bottom are exclusive edges: RECT(10, 20, 110, 70) becomes a Rectangle at (10,
        /// 20) with width 100 and height 50.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(Left, Top, Right, Bottom);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [DllImport("gdiplus.dll")]
        private static extern int GdipSetInfinite(IntPtr region);

        [DllImport("user32.dll", EntryPoint = "GetUpdateRgn")]
        private static extern int NativeGetUpdateRgn(IntPtr hWnd, IntPtr hRgn, bool erase);

        /// <summary>
        /// This flag decides GetUpdateRgn's path: true takes the GDI+ fallback instead of user32.
        /// </summary>
        private static bool IsUnix
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX; }
        }

        /// <summary>An id for the thread, the same each time it asks.</summary>
        public static int GetCurrentThreadId()
        {
            // This is the managed thread id, not the operating system's, so it only compares with
            // other values from this method.
            return Thread.CurrentThread.ManagedThreadId;
        }

        public static bool IsWindow(IntPtr hWnd)
        {
            // The zero check skips the lookup; a handle that belongs to no control of this process
            // counts as no window.
            return hWnd != IntPtr.Zero && Control.FromHandle(hWnd) != null;
        }

        /// <summary>Frees a region handle that Region.GetHrgn made.</summary>
        public static bool DeleteObject(IntPtr hObject)
        {
            // Any nonzero handle is accepted and reported as freed; the temporary Region serves
            // only to call ReleaseHrgn.
            if (hObject == IntPtr.Zero)
                return false;
            using (Region region = new Region())
                region.ReleaseHrgn(hObject);
            return true;
        }

        public static bool BringWindowToTop(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // BringToFront moves the control to index 0 of its parent's controls, the top of the
            // z-order that GetWindow reads; a form is also activated.
            control.BringToFront();
            Form form = control as Form;
            if (form != null)
                form.Activate();
            return true;
        }

        public static string GetControlText(Control control)
        {
            return control == null ? string.Empty : control.Text;
        }

        /// <summary>A message id per name, from 0xC000 up, as registered window messages are.</summary>
        public static int RegisterWindowMessage(string name)
        {
            // The first name gets 0xC000 and the next new name 0xC001; asking for a known name
            // again returns its first id.
            lock (s_messages)
            {
                int id;
                if (!s_messages.TryGetValue(name, out id))
                {
                    id = 0xC000 + s_messages.Count;
                    s_messages.Add(name, id);
                }
                return id;
            }
        }

        /// <summary>Queues the message to the control's window procedure on its own thread.</summary>
        public static bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || control.IsDisposed)
                return false;
            // The message is built now, with wParam and lParam widened to IntPtr; a true result
            // means only that it was queued, not that it was handled.
            Message message = Message.Create(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
            control.BeginInvoke((MethodInvoker)delegate
            {
                // This is checked again inside the delegate because the control can be disposed
                // between queuing and running.
                if (!control.IsDisposed)
                    s_wndProc.Invoke(control, new object[] { message });
            });
            return true;
        }

        /// <summary>
        /// Only the NOMOVE and NOSIZE bits are read. The position goes to Location, in the parent's
        /// client coordinates, and with both bits set nothing changes.
        /// </summary>
        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            if ((flags & SWP_NOMOVE) == 0)
                control.Location = new Point(x, y);
            if ((flags & SWP_NOSIZE) == 0)
                control.Size = new Size(cx, cy);
            return true;
        }

        /// <summary>Child and sibling windows in z-order: the first child is the topmost.</summary>
        public static IntPtr GetWindow(IntPtr hWnd, int command)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            if (command == GW_CHILD)
                return control.Controls.Count > 0 ? control.Controls[0].Handle : IntPtr.Zero;
            Control parent = control.Parent;
            if (parent == null)
                return IntPtr.Zero;
            Control.ControlCollection siblings = parent.Controls;
            // With siblings [A, B, C] and B given, FIRST is A, LAST is C, NEXT is C and PREV is A;
            // from C, NEXT is zero. A control with no parent answers only GW_CHILD.
            int index = siblings.GetChildIndex(control);
            switch (command)
            {
                case GW_HWNDFIRST: return siblings[0].Handle;
                case GW_HWNDLAST: return siblings[siblings.Count - 1].Handle;
                case GW_HWNDNEXT: return index + 1 < siblings.Count ? siblings[index + 1].Handle : IntPtr.Zero;
                case GW_HWNDPREV: return index > 0 ? siblings[index - 1].Handle : IntPtr.Zero;
                default: return IntPtr.Zero;
            }
        }

        /// <summary>The window's rectangle in screen coordinates.</summary>
        public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // A top-level control's bounds are already in screen coordinates; a child's bounds are
            // in its parent's client area, so the parent maps them.
            Rectangle r = control.Parent == null ? control.Bounds : control.Parent.RectangleToScreen(control.Bounds);
            rect = new RECT(r.Left, r.Top, r.Right, r.Bottom);
            return true;
        }

        /// <summary>The extended style; a control with a see-through back colour counts as transparent.</summary>
        public static int GetWindowLong(int hWnd, int index)
        {
            Control control = Control.FromHandle(new IntPtr(hWnd));
            if (control == null || index != GWL_EXSTYLE)
                return 0;
            // A back colour with alpha 128 yields WS_EX_TRANSPARENT, and an opaque one yields 0.
            return control.BackColor.A < 255 ? WS_EX_TRANSPARENT : 0;
        }

        public static int RectInRegion(IntPtr hRgn, ref RECT rect)
        {
            // IsVisible needs a Graphics, which the 1x1 bitmap supplies; the result is 1 when any
            // part of the rectangle lies in the region.
            using (Region region = Region.FromHrgn(hRgn))
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
                return region.IsVisible(rect.ToRectangle(), g) ? 1 : 0;
        }

        public static bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // The rectangle, region and flags are not read: the whole control and all its children
            // are invalidated.
            control.Invalidate(true);
            return true;
        }

        public static bool InvalidateRect(IntPtr hWnd, ref RECT rect, bool erase)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // Only this control is invalidated, not its children.
            control.Invalidate(rect.ToRectangle());
            return true;
        }

        public static bool InvalidateRgn(IntPtr hWnd, IntPtr hRgn, bool erase)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            // A zero region invalidates the whole control; otherwise a Region built from the
            // handle is used and then disposed, while the handle stays the caller's to free.
            if (hRgn == IntPtr.Zero)
                control.Invalidate();
            else
                using (Region region = Region.FromHrgn(hRgn))
                    control.Invalidate(region);
            return true;
        }

        /// <summary>
        /// Fills the region with the area to repaint. Where the window system's update region
        /// cannot be read (no user32), the whole window is repainted.
        /// </summary>
        public static int GetUpdateRgn(IntPtr hWnd, IntPtr hRgn, bool erase)
        {
            // With no region handle, 0 is returned and nothing is touched.
            if (hRgn == IntPtr.Zero)
                return 0;
            if (IsUnix)
            {
                // Marking the caller's region infinite makes the paint code treat everything as
                // needing repaint; SIMPLEREGION reports it as a simple, non-empty region.
                GdipSetInfinite(hRgn);
                return SIMPLEREGION;
            }
            // On Windows the system's own update region is copied into the handle.
            return NativeGetUpdateRgn(hWnd, hRgn, erase);
        }
    }
}
