// The server's side of the tag-server stand-in (TagServer/wwclintf.c): sets and reads the tag
// table and drops the connections, as the server's own clients and the network would.
using System.Runtime.InteropServices;
using System.Text;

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
