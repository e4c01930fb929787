using System;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// How an element looks in one data state (error state, transitory state, quality, pending
    /// write): the overrides of its line, fill and text, its status indicator and its outline.
    /// Read from a StatusInfo node of the quality status configuration; GlobalQualityStatusInfo
    /// turns each into an aaStatusInfoHolder.
    /// </summary>
    public class StatusInfo : IDisposable
    {
        internal const string XML_NODE = "StatusInfo";
        private const string XML_ERRORSTATE = "ErrorState";
        private const string XML_TRANSITORYSTATE = "TransitoryState";
        private const string XML_QUALITY = "Quality";
        private const string XML_WRITEPENDING = "WritePending";

        public aaErrorState ErrorState;
        public aaTransitoryErrorState TransitoryErrorState;
        public ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality Quality;
        public bool WritePending;

        private GraphicPrimitiveInfo m_graphicPrimitiveInfo;
        private StatusPrimitiveInfo m_statusPrimitiveInfo;
        private OutlineInfo m_outlineInfo;

        public GraphicPrimitiveInfo GraphicPrimitiveInfo
        {
            get { return m_graphicPrimitiveInfo; }
            set { m_graphicPrimitiveInfo = value; }
        }

        public StatusPrimitiveInfo StatusPrimitiveInfo
        {
            get { return m_statusPrimitiveInfo; }
            set { m_statusPrimitiveInfo = value; }
        }

        public OutlineInfo OutlineInfo
        {
            get { return m_outlineInfo; }
            set { m_outlineInfo = value; }
        }

        /// <summary>
        /// The key the elements look their state up with: error state in the thousands,
        /// transitory state in the hundreds, quality in the tens and the pending write in the units.
        /// </summary>
        public static int MakeKey(aaErrorState errorState, aaTransitoryErrorState transitoryState, bool writePending,
            ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality quality)
        {
            return (byte)errorState * 1000 + (byte)transitoryState * aaGraphicElement.MAX_TRANSPARENCY_VALUE + (int)quality * 10 + (writePending ? 1 : 0);
        }

        public int Key
        {
            get { return MakeKey(ErrorState, TransitoryErrorState, WritePending, Quality); }
        }

        /// <summary>
        /// Reads a StatusInfo node: the state from its attributes (enum names or numbers; a missing
        /// one is the first value), the parts from the child nodes they accept.
        /// </summary>
        public bool Load(XmlNode node)
        {
            if (node == null || node.Name != XML_NODE)
            {
                return false;
            }
            ErrorState = ReadEnum<aaErrorState>(node, XML_ERRORSTATE);
            TransitoryErrorState = ReadEnum<aaTransitoryErrorState>(node, XML_TRANSITORYSTATE);
            Quality = ReadEnum<ElleLix.Visualization.GraphicLibraryPublic.aaDataQuality>(node, XML_QUALITY);
            XmlAttribute pending = node.Attributes == null ? null : node.Attributes[XML_WRITEPENDING];
            WritePending = pending != null && string.Equals(pending.Value.Trim(), "true", StringComparison.OrdinalIgnoreCase);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                GraphicPrimitiveInfo graphicInfo = new GraphicPrimitiveInfo();
                if (graphicInfo.Load(child))
                {
                    m_graphicPrimitiveInfo = graphicInfo;
                    continue;
                }
                graphicInfo.Dispose();
                StatusPrimitiveInfo statusInfo = new StatusPrimitiveInfo();
                if (statusInfo.Load(child))
                {
                    m_statusPrimitiveInfo = statusInfo;
                    continue;
                }
                statusInfo.Dispose();
                OutlineInfo outlineInfo = new OutlineInfo();
                if (outlineInfo.Load(child))
                {
                    m_outlineInfo = outlineInfo;
                    continue;
                }
                outlineInfo.Dispose();
            }
            return true;
        }

        private static T ReadEnum<T>(XmlNode node, string name) where T : struct
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            T value;
            if (attribute != null && Enum.TryParse<T>(attribute.Value.Trim(), true, out value))
            {
                return value;
            }
            return default(T);
        }

        public void Dispose()
        {
            if (m_graphicPrimitiveInfo != null)
            {
                m_graphicPrimitiveInfo.Dispose();
                m_graphicPrimitiveInfo = null;
            }
            if (m_statusPrimitiveInfo != null)
            {
                m_statusPrimitiveInfo.Dispose();
                m_statusPrimitiveInfo = null;
            }
            if (m_outlineInfo != null)
            {
                m_outlineInfo.Dispose();
                m_outlineInfo = null;
            }
        }
    }
}
