using System;
using System.Collections.Generic;
using System.Xml;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The quality status configuration shared by every running graphic: for each data state, how
    /// elements show it. It is read from the runtime host's XML, else from the host's quality
    /// status reader, whose file changes reload it. The XML is a QualityStatus root, with optional
    /// Enabled and Timeout (milliseconds of a transitory state) attributes, holding StatusInfo
    /// nodes (see StatusInfo.Load).
    /// </summary>
    public class GlobalQualityStatusInfo
    {
        private const string XML_ROOT = "QualityStatus";
        private const string XML_ENABLED = "Enabled";
        private const string XML_TIMEOUT = "Timeout";
        private const int DefaultTimeout = 3000;

        private Dictionary<int, aaStatusInfoHolder> m_statusInfoList = new Dictionary<int, aaStatusInfoHolder>();
        /// <summary>
        /// True once a configuration with at least one state is loaded and not switched off.
        /// </summary>
        internal bool m_qualityStatusEnabled;
        private int m_timeout = DefaultTimeout;
        private string m_loadedXml;
        private IaaQualityStatusInfoReader m_reader;

        /// <summary>
        /// Raised after the reader's file changed and the configuration was read again.
        /// </summary>
        public event FileChangedEventHandler OnFileChanged;

        public bool QualityStatusEnabled
        {
            get { return m_qualityStatusEnabled; }
        }

        /// <summary>
        /// How long a transitory state shows, in milliseconds.
        /// </summary>
        public int QualityStatusTimeout
        {
            get { return m_timeout; }
        }

        /// <summary>
        /// The holders by StatusInfo.MakeKey.
        /// </summary>
        public Dictionary<int, aaStatusInfoHolder> StatusInfoList
        {
            get { return m_statusInfoList; }
        }

        /// <summary>
        /// Loads the host's XML, or the reader's when the host gives none, and follows the
        /// reader's file changes.
        /// </summary>
        public void InitializeStatusInfoHolderList(IaaQualityStatusInfoReader reader, string qualityStatusInfoXML)
        {
            if (!ReferenceEquals(reader, m_reader))
            {
                if (m_reader != null)
                {
                    m_reader.OnFileChanged -= Reader_OnFileChanged;
                }
                m_reader = reader;
                if (m_reader != null)
                {
                    m_reader.OnFileChanged += Reader_OnFileChanged;
                }
            }

            string xml = qualityStatusInfoXML;
            if (string.IsNullOrEmpty(xml) && m_reader != null)
            {
                xml = m_reader.StatusInfo;
            }
            if (xml != m_loadedXml)
            {
                Load(xml);
            }
        }

        private void Reader_OnFileChanged(object sender, EventArgs args)
        {
            try
            {
                m_reader.RefreshData();
                Load(m_reader.StatusInfo);
            }
            catch (Exception ex)
            {
                Logger.LogError("Reloading the quality status configuration failed: " + ex.ToString());
            }
            FileChangedEventHandler handler = OnFileChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Replaces the configuration with the one in the XML; empty or unreadable XML leaves
        /// none, so no state is shown.
        /// </summary>
        public void Load(string xml)
        {
            Clear();
            m_loadedXml = xml;
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement root = doc.DocumentElement;
                if (root == null || root.Name != XML_ROOT)
                {
                    Logger.LogWarning("The quality status configuration has no " + XML_ROOT + " root.");
                    return;
                }
                bool enabled = !string.Equals(root.GetAttribute(XML_ENABLED).Trim(), "false", StringComparison.OrdinalIgnoreCase);
                int timeout;
                if (int.TryParse(root.GetAttribute(XML_TIMEOUT), System.Globalization.NumberStyles.Integer,
                    System.Globalization.CultureInfo.InvariantCulture, out timeout) && timeout > 0)
                {
                    m_timeout = timeout;
                }
                foreach (XmlNode node in root.ChildNodes)
                {
                    StatusInfo statusInfo = new StatusInfo();
                    try
                    {
                        if (statusInfo.Load(node))
                        {
                            aaStatusInfoHolder previous;
                            if (m_statusInfoList.TryGetValue(statusInfo.Key, out previous))
                            {
                                previous.Dispose();
                            }
                            m_statusInfoList[statusInfo.Key] = new aaStatusInfoHolder(statusInfo);
                        }
                    }
                    finally
                    {
                        statusInfo.Dispose();
                    }
                }
                m_qualityStatusEnabled = enabled && m_statusInfoList.Count > 0;
            }
            catch (XmlException ex)
            {
                Logger.LogError("The quality status configuration could not be read: " + ex.Message);
                Clear();
            }
        }

        private void Clear()
        {
            foreach (aaStatusInfoHolder holder in m_statusInfoList.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
            m_statusInfoList.Clear();
            m_qualityStatusEnabled = false;
            m_timeout = DefaultTimeout;
        }

        /// <summary>
        /// The holder for a state, or the closest one configured: the error state must match;
        /// then the pending write, the transitory state and the quality are given up in turn.
        /// Null when the error state has no entry.
        /// </summary>
        public aaStatusInfoHolder GetStatusInfoHolder(aaErrorState errorState, aaTransitoryErrorState transitoryState,
            bool writePending, aaDataQuality quality)
        {
            aaStatusInfoHolder holder;
            int[] candidates = new int[]
            {
                StatusInfo.MakeKey(errorState, transitoryState, writePending, quality),
                StatusInfo.MakeKey(errorState, transitoryState, false, quality),
                StatusInfo.MakeKey(errorState, aaTransitoryErrorState.None, writePending, quality),
                StatusInfo.MakeKey(errorState, aaTransitoryErrorState.None, false, quality),
            };
            foreach (int key in candidates)
            {
                if (m_statusInfoList.TryGetValue(key, out holder) && holder != null)
                {
                    return holder;
                }
            }
            foreach (aaDataQuality anyQuality in Enum.GetValues(typeof(aaDataQuality)))
            {
                if (m_statusInfoList.TryGetValue(StatusInfo.MakeKey(errorState, aaTransitoryErrorState.None, false, anyQuality), out holder) && holder != null)
                {
                    return holder;
                }
            }
            return null;
        }
    }
}
