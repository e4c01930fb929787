using System;

namespace ElleLix.Visualization.DataProviders
{
    /// <summary>
    /// Parsed description of a tag reference: where the data lives, how to reach it and the bare
    /// tag name to subscribe.
    /// </summary>
    public struct CalConnectionInfo
    {
        ////Node Name
        public string Node;

        ////Application Name
        public string Application;

        //// Topic Name
        public string Topic;

        ////Tag Name
        public string TagName;

        //// Connection Type
        public CONNECTIONTYPE ConnType;

        //// Local Connection or Remote
        public bool isLocalConnection;

        //// Access Name
        public aaAccessName accessname;
    }
}
