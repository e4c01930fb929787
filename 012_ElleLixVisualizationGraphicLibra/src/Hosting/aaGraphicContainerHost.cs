using System;
using System.Collections.Generic;
using System.IO;
using ElleLix.Visualization.GraphicLibraryInternal;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The host of a stand-alone application (no galaxy): graphics are files in one folder, found
    /// by name with or without their extension; a reference may carry a "Symbol:" prefix. Each
    /// graphic name gets a visual element id the first time it is asked for.
    /// </summary>
    public class aaGraphicContainerHost : IGraphicContainerHost2
    {
        private const string SymbolPrefix = "Symbol:";

        private readonly string m_folder;
        private readonly IaaQualityStatusInfoReader m_qualityStatusInfoReader;
        private readonly IaaServices m_services;
        private readonly Dictionary<string, int> m_visualElementIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, byte[]> m_loadedGraphics = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public aaGraphicContainerHost(string graphicFolder)
            : this(graphicFolder, null, null)
        {
        }

        public aaGraphicContainerHost(string graphicFolder, IaaQualityStatusInfoReader qualityStatusInfoReader, IaaServices services)
        {
            m_folder = string.IsNullOrEmpty(graphicFolder) ? Directory.GetCurrentDirectory() : graphicFolder;
            m_qualityStatusInfoReader = qualityStatusInfoReader;
            m_services = services;
        }

        /// <summary>
        /// Asked when a graphic wants a popup, instead of showing it; the result says whether it
        /// was shown.
        /// </summary>
        public event Func<aaShowPopupInfo, bool> PopupRequested;

        public string GraphicFolder
        {
            get { return m_folder; }
        }

        /// <summary>
        /// The graphic's name: the reference without its "Symbol:" prefix.
        /// </summary>
        internal static string GraphicName(string reference)
        {
            if (reference == null)
            {
                return string.Empty;
            }
            reference = reference.Trim();
            if (reference.StartsWith(SymbolPrefix, StringComparison.OrdinalIgnoreCase))
            {
                reference = reference.Substring(SymbolPrefix.Length);
            }
            return reference;
        }

        /// <summary>
        /// The file of a graphic, or null: the name as given, else the first file whose name
        /// without extension matches.
        /// </summary>
        public string FindGraphicFile(string reference)
        {
            string name = GraphicName(reference);
            if (name.Length == 0 || !Directory.Exists(m_folder) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }
            string path = Path.Combine(m_folder, name);
            if (File.Exists(path))
            {
                return path;
            }
            foreach (string file in Directory.GetFiles(m_folder))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        /// <summary>
        /// The id of a graphic, given the first time its name is asked for (from 1 up).
        /// </summary>
        public int GetVisualElementID(aaVisualElementReference visualElementReference)
        {
            if (visualElementReference == null)
            {
                return 0;
            }
            if (visualElementReference.VisualElementId != 0)
            {
                return visualElementReference.VisualElementId;
            }
            string name = GraphicName(visualElementReference.VisualElementReference);
            int id;
            if (!m_visualElementIds.TryGetValue(name, out id))
            {
                id = m_visualElementIds.Count + 1;
                m_visualElementIds.Add(name, id);
            }
            return id;
        }

        public Stream GetGraphic(aaVisualElementReference visualElementReference, out aaVisualElementReference[] embeddedVisualElementReferences, out aaSymbolInfo symbolInfo)
        {
            embeddedVisualElementReferences = new aaVisualElementReference[0];
            string name = visualElementReference == null ? string.Empty : GraphicName(visualElementReference.VisualElementReference);
            symbolInfo = new aaSymbolInfo(visualElementReference == null ? string.Empty : visualElementReference.ContextGObject, name, name, name);

            byte[] bytes;
            if (!m_loadedGraphics.TryGetValue(name, out bytes))
            {
                string file = FindGraphicFile(name);
                if (file == null)
                {
                    return null;
                }
                bytes = File.ReadAllBytes(file);
                m_loadedGraphics[name] = bytes;
            }
            return new MemoryStream(bytes, false);
        }

        public bool FindDisplayHolder(string displayName, out aaDisplayHolder displayHolder)
        {
            displayHolder = null;
            string file = FindGraphicFile(displayName);
            if (file == null)
            {
                return false;
            }
            displayHolder = new aaDisplayHolder();
            displayHolder.DisplayName = GraphicName(displayName);
            displayHolder.VisualElementReference = new aaVisualElementReference(displayHolder.DisplayName, string.Empty);
            return true;
        }

        /// <summary>
        /// A stand-alone host knows no client controls: the reference itself is handed back.
        /// </summary>
        public bool GetClientControl(aaVisualElementReference visualElementReference, out string clientControlAssembly, out string clientControlType, out string clientControlVendor)
        {
            string reference = visualElementReference == null ? string.Empty : visualElementReference.VisualElementReference;
            clientControlAssembly = reference;
            clientControlType = reference;
            clientControlVendor = reference;
            return false;
        }

        /// <summary>
        /// No thumbnails are stored beside the graphic files.
        /// </summary>
        public byte[] GetThumbnail(aaVisualElementReference visualElementReference)
        {
            return null;
        }

        /// <summary>
        /// With graphics as plain files, embedding a graphic into itself is the one circle this
        /// host can see.
        /// </summary>
        public bool WillEmbedCauseCircularReference(string visualElement1ContextObject, string visualElement1, string visualElement2ContextObject, string visualElement2, out string message)
        {
            bool circular = string.Equals(GraphicName(visualElement1), GraphicName(visualElement2), StringComparison.OrdinalIgnoreCase)
                && string.Equals(visualElement1ContextObject ?? string.Empty, visualElement2ContextObject ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            message = circular ? string.Format("'{0}' cannot be embedded in itself.", GraphicName(visualElement2)) : string.Empty;
            return circular;
        }

        /// <summary>
        /// A popup is shown by the graphic that asks for it, owned by the form that hosts that
        /// graphic, unless a PopupRequested handler takes the request.
        /// </summary>
        public bool RequestShowPopup(aaShowPopupInfo sPopupName)
        {
            Func<aaShowPopupInfo, bool> handler = PopupRequested;
            if (handler != null)
            {
                return handler(sPopupName);
            }
            aaGraphicContainer client = sPopupName == null ? null : sPopupName.Client;
            if (client == null)
            {
                return false;
            }
            aaGraphicContainer root = client.RootContainer ?? client;
            System.Windows.Forms.Control host = root.Host ?? client.Host;
            System.Windows.Forms.IWin32Window owner = host == null ? null : (host.FindForm() ?? host);
            return owner != null && client.ShowPopup(owner, sPopupName);
        }

        public IaaQualityStatusInfoReader GetQualityStatusInfoReader()
        {
            return m_qualityStatusInfoReader;
        }

        public IaaServices Services
        {
            get { return m_services; }
        }

        /// <summary>
        /// Forgets the graphics read so far, so changed files are read again.
        /// </summary>
        public void PurgeSymbols()
        {
            m_loadedGraphics.Clear();
        }
    }
}
