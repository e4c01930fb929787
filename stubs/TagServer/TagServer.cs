// The server's side of the tag-server stand-in (TagServer/wwclintf.c): sets and reads the tag
// table and drops the connections, as the server's own clients and the network would; and the
// client library's message loop, which hands its callbacks on to the thread that connected.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Stubs
{
    public static class TagServer
    {
        public const int Discrete = 1, Integer = 2, Real = 3, String = 4;
        public const int MemoryTag = 0, IOTag = 1, IndirectMemoryTag = 2, IndirectIOTag = 3;

        [DllImport("wwclintf.dll")]
        private static extern int tsSetTag(string name, int type, int kind, string value, short quality);

        [DllImport("wwclintf.dll")]
        private static extern int tsGetTag(string name, StringBuilder value, int size);

        [DllImport("wwclintf.dll")]
        public static extern int tsConnections(string node, string app, string topic);

        [DllImport("wwclintf.dll")]
        public static extern void tsDropConnections();

        [DllImport("wwclintf.dll")]
        private static extern int tsDeliver();

        [ThreadStatic]
        private static Timer t_delivery;

        /// <summary>
        /// Delivers, from now on and from this thread's message loop, the callbacks of the
        /// connections this thread opens, as the client library does. A host calls it once on its
        /// UI thread (again on the same thread does nothing).
        /// </summary>
        public static void StartDelivery()
        {
            if (t_delivery != null)
                return;
            t_delivery = new Timer { Interval = 10 };
            t_delivery.Tick += delegate { tsDeliver(); };
            t_delivery.Start();
        }

        public static void SetTag(string name, int type, string value, short quality = 0xC0, int kind = MemoryTag)
        {
            tsSetTag(name, type, kind, value, quality);
        }

        public static string GetTag(string name)
        {
            StringBuilder value = new StringBuilder(256);
            return tsGetTag(name, value, value.Capacity) == 0 ? null : value.ToString();
        }
    }
}
