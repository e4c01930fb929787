namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A symbol placed in another graphic by reference. Its definition comes from the host
    /// (IGraphicContainerHost.GetGraphic); its elements then act as one unit, as a group's do.
    /// It saves the elements with it, so a saved graphic loads without the host.
    /// </summary>
    public class aaEmbeddedSymbol : aaEmbeddedContainerElement, IRectangularShape
    {
        private const string m_xmlAttr_SymbolReference = "SymbolReference";
        private const string m_xmlAttr_AnchorX = "AnchorX";
        private const string m_xmlAttr_AnchorY = "AnchorY";
        private const string m_xmlAttr_DynamicSizeChange = "DynamicSizeChange";
        private const string m_xmlAttr_TouchLink = "TouchLinkConfigured";

        private string m_symbolReference = string.Empty;
        private int m_visualElementId;
        private aaEmbeddedSymbolLoadState m_loadState = aaEmbeddedSymbolLoadState.NotLoaded;
        private aaLocationType m_symbolLocation = aaLocationType.None;
        private PointF m_anchorPoint;
        private bool m_dynamicSizeChange = true;
        private bool m_touchLinkConfigured;
        private string m_owningObject = string.Empty;

        /// <summary>Set while loading an instance whose own name and id must be kept.</summary>
        internal bool m_bSkipUpdatingNameId;
        internal aaDeprecatedSymbolOverrideManager m_deprecatedOverrideManager;

        /// <summary>Shows the symbol's texts in the given locale, from its own locale data (the
        /// caller, SwitchEmbeddedSymbolLocale, handles the nested symbols).</summary>
        internal void SwitchCurrentLocale(int localeID)
        {
            if (m_localeManager != null)
            {
                m_localeManager.SwitchLocales(localeID, false);
            }
        }

        /// <summary>An empty symbol for loading; container is the root graphic, parent the direct owner.</summary>
        internal aaEmbeddedSymbol(aaGraphicContainer container, aaGraphicContainer parent)
        {
            m_type = aaGraphicElementType.EmbeddedSymbol;
            m_useParentFont = true;
            m_container = container;
            m_owningContainer = parent;
            if (container != null)
            {
                m_graphicContainerHost = container.m_graphicContainerHost;
                DesignMode = container.DesignMode;
                m_hostingAssembly = container.HostingAssembly;
            }
            // Element ids repeat from symbol to symbol, so each symbol keeps its elements' texts.
            m_localeManager = new aaLocaleManager(this);
        }

        /// <summary>Places the symbol with the given reference with its top-left corner at (x, y).</summary>
        public aaEmbeddedSymbol(float x, float y, string symbolReference, aaGraphicContainer container, aaGraphicContainer parent, bool generateUniqueName)
            : this(container, parent)
        {
            m_symbolReference = symbolReference ?? string.Empty;
            LoadDefinition(x, y);
            if (generateUniqueName)
                m_name = string.Empty;
        }

        public aaEmbeddedSymbol(string name, float x, float y, string symbolReference, int visualElementId, aaGraphicContainer container, aaGraphicContainer parent, bool generateUniqueName)
            : this(container, parent)
        {
            m_symbolReference = symbolReference ?? string.Empty;
            m_visualElementId = visualElementId;
            LoadDefinition(x, y);
            m_name = name ?? string.Empty;
        }

        public override aaGraphicElementType Type
        {
            get { return aaGraphicElementType.EmbeddedSymbol; }
        }

        /// <summary>The symbol's own manager, which its elements use too.</summary>
        public override aaLocaleManager LocaleManager
        {
            get { return m_localeManager; }
        }

        public override string RealNodeName
        {
            get { return aaGraphicElementType.EmbeddedSymbol.ToString(); }
        }

        protected override aaGraphicElement CreateElement()
        {
            return new aaEmbeddedSymbol(m_container, m_owningContainer);
        }

        public string SymbolReference
        {
            get { return m_symbolReference; }
        }

        public aaEmbeddedSymbolLoadState EmbeddedSymbolLoadState
        {
            get { return m_loadState; }
        }

        internal aaLocationType SymbolLocation
        {
            get { return m_symbolLocation; }
            set { m_symbolLocation = value; }
        }

        /// <summary>The point the symbol is placed and scaled by, in graphic coordinates.</summary>
        public PointF AnchorPoint
        {
            get { return m_anchorPoint; }
            set
            {
                aaRectangleStruct old = GetAnchorPointInvalidateRect();
                m_anchorPoint = value;
                if (m_container != null)
                {
                    m_container.InvalidateRect(ref old);
                    aaRectangleStruct now = GetAnchorPointInvalidateRect();
                    m_container.InvalidateRect(ref now);
                }
            }
        }

        /// <summary>Whether the symbol follows size changes of its definition.</summary>
        public bool DynamicSizeChange
        {
            get { return m_dynamicSizeChange; }
            set { m_dynamicSizeChange = value; }
        }

        public bool TouchLinkConfigured
        {
            get { return m_touchLinkConfigured; }
            set { m_touchLinkConfigured = value; }
        }

        public SortedList ActivePopupList
        {
            get { return m_activePopupList; }
        }

        public override string OwningObject
        {
            get { return string.IsNullOrEmpty(m_owningObject) ? base.OwningObject : m_owningObject; }
            set { m_owningObject = value ?? string.Empty; }
        }

        public override string OwningObjectTagname
        {
            get { return string.IsNullOrEmpty(m_owningObject) ? base.OwningObjectTagname : m_owningObject; }
        }

        /// <summary>The object the symbol's relative references resolve against at run time.</summary>
        internal void SetOwningObject(string owningObject)
        {
            m_owningObject = owningObject ?? string.Empty;
            RecalculateHierarchicalName(true);
        }

        /// <summary>The area of the anchor point's marker, to repaint when it moves.</summary>
        internal aaRectangleStruct GetAnchorPointInvalidateRect()
        {
            return new aaRectangleStruct(m_anchorPoint.X - 5, m_anchorPoint.Y - 5, 10, 10);
        }

        /// <summary>Version 77 files store the anchor as a ratio of the children's half size from their centre.</summary>
        internal void LoadAnchorPointRatioForVersion77(float x, float y)
        {
            aaRectangleStruct childRect = ChildBoundingRect;
            float halfWidth = 0.5f * childRect.Width;
            float halfHeight = 0.5f * childRect.Height;
            m_anchorPoint = new PointF(childRect.X + halfWidth + halfWidth * x, childRect.Y + halfHeight + halfHeight * y);
        }

        /// <summary>
        /// Asks the host for the definition, takes over its elements and moves them so their
        /// bounds start at (x, y). A symbol that embeds itself further up is not loaded.
        /// </summary>
        private void LoadDefinition(float x, float y)
        {
            m_loadState = aaEmbeddedSymbolLoadState.SymbolNotFound;
            if (IsCircular())
            {
                m_loadState = aaEmbeddedSymbolLoadState.SymbolHasCircularReference;
                return;
            }
            IGraphicContainerHost host = m_graphicContainerHost;
            if (host == null || m_symbolReference.Length == 0)
                return;
            aaVisualElementReference[] embeddedReferences;
            aaSymbolInfo symbolInfo;
            Stream stream = host.GetGraphic(new aaVisualElementReference(m_visualElementId, m_symbolReference, OwningObject), out embeddedReferences, out symbolInfo);
            if (stream == null)
                return;
            using (stream)
            using (aaSymbolGraphicContainer definition = new aaSymbolGraphicContainer(host, null, DesignMode, aaInitializationMode.New, m_sharedAmbientData))
            {
                definition.Load(stream);
                ArrayList elements = new ArrayList(definition.m_graphicElementList);
                AddElementsFromOtherContainer(elements, false);
                // The moved elements, and the elements inside them, still take the definition,
                // disposed here, as their parent container.
                if (m_container != null)
                    SetParentContainer(elements, m_container);
                // The symbol keeps the definition's locale data, every locale of it (a definition
                // loaded for design reads only one): the locale section that Save(Stream) writes.
                stream.Position = 0;
                BinaryReader r = new BinaryReader(stream);
                uint version = aaGraphicVersion.Load(r);
                if (version >= 130u)
                    r.ReadBoolean();
                if (version >= 121u && version <= aaGraphicVersion.LatestVersion)
                {
                    stream.Position = r.ReadInt64();
                    if (r.ReadBoolean())
                        LoadLocales(r, version);
                }
            }
            m_loadState = m_graphicElementList.Count == 0 ? aaEmbeddedSymbolLoadState.SymbolLoadedEmpty : aaEmbeddedSymbolLoadState.SymbolLoaded;
            if (m_graphicElementList.Count > 0)
            {
                UpdateMyBounds();
                PointF offset = new PointF(x - m_baseRect.X, y - m_baseRect.Y);
                foreach (aaGraphicElement element in m_graphicElementList)
                    element.OffsetLocation(offset);
                UpdateMyBounds();
            }
            else
            {
                m_baseRect = new aaRectangleStruct(x, y, 0, 0);
                m_baseRectLocal = m_baseRect;
            }
            m_anchorPoint = new PointF(m_baseRect.X + m_baseRect.Width / 2, m_baseRect.Y + m_baseRect.Height / 2);
        }

        private static void SetParentContainer(ICollection elements, aaGraphicContainer parent)
        {
            foreach (aaGraphicElement element in elements)
            {
                element.ParentContainer = parent;
                aaGraphicContainer container = element as aaGraphicContainer;
                if (container != null)
                    SetParentContainer(container.m_graphicElementList, parent);
            }
        }

        private bool IsCircular()
        {
            for (aaGraphicContainer owner = m_owningContainer; owner != null; owner = owner.OwningContainer)
            {
                aaEmbeddedSymbol symbol = owner as aaEmbeddedSymbol;
                if (symbol != null && string.Equals(symbol.m_symbolReference, m_symbolReference, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (ReferenceEquals(owner.OwningContainer, owner))
                    break;
            }
            return false;
        }

        /// <summary>Takes the symbol's locale data in place of what its manager holds.</summary>
        private void LoadLocales(BinaryReader r, uint graphicVersion)
        {
            m_localeManager.Clear();
            m_localeManager.m_mapElementsToTranslationsComplete = false;
            m_localeManager.Load(r, graphicVersion);
            m_localeManager.MapElementsToTranslations();
        }

        /// <summary>
        /// Binary layout after the element data: reference, location, anchor, the flags, the
        /// children's base bounds, the children, then (from version 204) the symbol's locale data.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write(m_symbolReference);
            w.Write((byte)m_symbolLocation);
            w.Write(m_anchorPoint.X);
            w.Write(m_anchorPoint.Y);
            w.Write(m_dynamicSizeChange);
            w.Write(m_touchLinkConfigured);
            w.Write(m_childBaseBounds.X);
            w.Write(m_childBaseBounds.Y);
            w.Write(m_childBaseBounds.Width);
            w.Write(m_childBaseBounds.Height);
            SaveChildElements(w);
            m_localeManager.Save(w);
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            SuspendChildDimentionChangeEvent();
            try
            {
                base.Load(r, graphicVersion);
                m_symbolReference = r.ReadString();
                m_symbolLocation = (aaLocationType)r.ReadByte();
                m_anchorPoint = new PointF(r.ReadSingle(), r.ReadSingle());
                m_dynamicSizeChange = r.ReadBoolean();
                m_touchLinkConfigured = r.ReadBoolean();
                m_childBaseBounds = new aaRectangleStruct(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                LoadChildElements(r, graphicVersion);
                if (graphicVersion >= 204u)
                    LoadLocales(r, graphicVersion);
                m_localeManager.MapElementsToTranslations();
                m_loadState = m_graphicElementList.Count == 0 ? aaEmbeddedSymbolLoadState.SymbolLoadedEmpty : aaEmbeddedSymbolLoadState.SymbolLoaded;
            }
            finally
            {
                ResumeChildDimentionChangeEvent();
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            SetXmlAttribute(doc, node, m_xmlAttr_SymbolReference, m_symbolReference);
            SetXmlAttribute(doc, node, m_xmlAttr_AnchorX, FloatsToString(new float[] { m_anchorPoint.X }));
            SetXmlAttribute(doc, node, m_xmlAttr_AnchorY, FloatsToString(new float[] { m_anchorPoint.Y }));
            SetXmlAttribute(doc, node, m_xmlAttr_DynamicSizeChange, m_dynamicSizeChange.ToString());
            SetXmlAttribute(doc, node, m_xmlAttr_TouchLink, m_touchLinkConfigured.ToString());
            base.Save(doc, node, eFormat);
            SetXmlAttribute(doc, node, m_xmlAttr_ChildBaseBounds, FloatsToString(new float[] { m_childBaseBounds.X, m_childBaseBounds.Y, m_childBaseBounds.Width, m_childBaseBounds.Height }));
            // The locale data in its binary form.
            using (MemoryStream ms = new MemoryStream())
            {
                m_localeManager.Save(new BinaryWriter(ms));
                node.AppendChild(doc.CreateElement(m_xmlElement_Locales)).InnerText = Convert.ToBase64String(ms.ToArray());
            }
        }

        private const string m_xmlAttr_ChildBaseBounds = "ChildBaseBounds";
        private const string m_xmlElement_Locales = "Locales";

        public override void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null || node.Name != RealNodeName)
                return;
            string value = GetXmlAttribute(node, m_xmlAttr_SymbolReference);
            if (value != null) m_symbolReference = value;
            string ax = GetXmlAttribute(node, m_xmlAttr_AnchorX), ay = GetXmlAttribute(node, m_xmlAttr_AnchorY);
            if (ax != null && ay != null) m_anchorPoint = new PointF(StringToFloats(ax)[0], StringToFloats(ay)[0]);
            if ((value = GetXmlAttribute(node, m_xmlAttr_DynamicSizeChange)) != null) m_dynamicSizeChange = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_TouchLink)) != null) m_touchLinkConfigured = bool.Parse(value);
            base.Load(node, graphicVersion);
            // The children are placed by the layout from their base bounds to the symbol's box
            // (a resized symbol scales them); an older file without those bounds uses theirs.
            if ((value = GetXmlAttribute(node, m_xmlAttr_ChildBaseBounds)) != null)
            {
                float[] bounds = StringToFloats(value);
                m_childBaseBounds = new aaRectangleStruct(bounds[0], bounds[1], bounds[2], bounds[3]);
                if (m_graphicElementList.Count > 0)
                    ApplyLocationSizeTransformToChildren();
            }
            else
                m_childBaseBounds = ChildBoundingRect;
            XmlNode locales = node.SelectSingleNode(m_xmlElement_Locales);
            if (locales != null)
                LoadLocales(new BinaryReader(new MemoryStream(Convert.FromBase64String(locales.InnerText))), graphicVersion);
            m_localeManager.MapElementsToTranslations();
            m_loadState = m_graphicElementList.Count == 0 ? aaEmbeddedSymbolLoadState.SymbolLoadedEmpty : aaEmbeddedSymbolLoadState.SymbolLoaded;
        }

        public override void Dispose()
        {
            if (m_deprecatedOverrideManager != null)
            {
                m_deprecatedOverrideManager.Dispose();
                m_deprecatedOverrideManager = null;
            }
            base.Dispose();
        }
    }
}
