/*
 * Colours a box by the combined data state of a set of sibling elements it watches by name. The
 * Set methods record one state per name and invalidate the shape; ErrorState, TransitoryErrorState
 * and PendingState combine those records, and DrawPrimitive picks a brush from them.
 * UpdateElementsList and SubscribeToNameChange look each name up in the owning container, falling
 * back to the plain container, and the rename handler moves every record to the new name. The name
 * list is persisted after the base shape in binary and XML, and Dispose detaches the rename
 * handlers.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A status indicator: a box that shows the worst data state of the elements it watches
    /// (error, transitory error, pending write). It keeps the watched elements' names, which follow
    /// renames, and one state per watched element.
    /// </summary>
    public class aaStatus : aaBoxShape, IRectangularShape
    {
        /// <summary>
        /// In XML each watched name becomes one child element of this tag, holding the name in the
        /// attribute below.
        /// </summary>
        private const string m_xmlElement_Watched = "WatchedElement";
        private const string m_xmlAttr_WatchedName = "Name";

        /// <summary>
        /// Not readonly because both Load overloads replace the whole list.
        /// </summary>
        private ArrayList m_graphicElements = new ArrayList();
        /// <summary>
        /// These three maps are keyed by element name, with a null name stored under the empty
        /// string.
        /// </summary>
        private readonly Dictionary<string, aaErrorState> m_errorStates = new Dictionary<string, aaErrorState>();
        private readonly Dictionary<string, aaTransitoryErrorState> m_transErrorStates = new Dictionary<string, aaTransitoryErrorState>();
        private readonly Dictionary<string, bool> m_pendingStates = new Dictionary<string, bool>();
        /// <summary>
        /// Elements that currently hold OnWatchedElementRenamed, kept so the handler can be
        /// detached from exactly those elements.
        /// </summary>
        private readonly List<aaGraphicElement> m_subscribed = new List<aaGraphicElement>();

        public aaStatus() { m_type = aaGraphicElementType.Status; }

        public aaStatus(float x, float y, float width, float height) : base(x, y, width, height)
        {
            m_type = aaGraphicElementType.Status;
        }

        public override aaGraphicElementType Type { get { return aaGraphicElementType.Status; } }

        protected override aaGraphicElement CreateElement() { return new aaStatus(); }

        protected override void AddShape(GraphicsPath path, RectangleF rect) { path.AddRectangle(rect); }

        /// <summary>The names of the watched elements.</summary>
        public ArrayList GraphicElements
        {
            get { return m_graphicElements; }
        }

        public void SetErrorState(aaErrorState errorState, string elementName)
        {
            // Dictionary keys cannot be null, hence the substitution; a second call for the same
            // name overwrites the first, and Invalidate makes the new colour show.
            m_errorStates[elementName ?? string.Empty] = errorState;
            Invalidate();
        }

        public void SetTransitoryErrorState(aaTransitoryErrorState errorState, string elementName)
        {
            m_transErrorStates[elementName ?? string.Empty] = errorState;
            Invalidate();
        }

        public void SetPendingState(bool pending, string elementName)
        {
            m_pendingStates[elementName ?? string.Empty] = pending;
            Invalidate();
        }

        /// <summary>The worst error state among the watched elements.</summary>
        public aaErrorState ErrorState
        {
            get { return Worst(m_errorStates.Values); }
        }

        public aaTransitoryErrorState TransitoryErrorState
        {
            get { return Worst(m_transErrorStates.Values); }
        }

        /// <summary>The highest of the states; None (0) when there are none.</summary>
        private static T Worst<T>(IEnumerable<T> states)
        {
            // A state replaces the running value only when it compares strictly greater, so an
            // empty map yields default(T) and, for example, states 0, 2, 1 give 2.
            T worst = default(T);
            foreach (T state in states)
                if (Comparer<T>.Default.Compare(state, worst) > 0)
                    worst = state;
            return worst;
        }

        public bool PendingState
        {
            // False when no state has been set.
            get { return m_pendingStates.ContainsValue(true); }
        }

        /// <summary>Registers this indicator with each watched element of its container.</summary>
        public void UpdateElementsList()
        {
            // Names with no matching sibling are passed over silently.
            aaGraphicContainer container = m_owningContainer ?? m_container;
            if (container == null)
                return;
            foreach (string name in m_graphicElements)
            {
                aaGraphicElement element = FindSibling(container, name);
                if (element != null)
                    element.AddStatus(this);
            }
        }

        /// <summary>Follows renames of the watched elements, so the names stay valid.</summary>
        public void SubscribeToNameChange()
        {
            aaGraphicContainer container = m_owningContainer ?? m_container;
            if (container == null)
                return;
            // Detaching first keeps repeated calls from stacking a second handler on the same
            // element.
            UnsubscribeNameChange();
            foreach (string name in m_graphicElements)
            {
                // FindSibling returns the first element with that name, so only it is followed
                // when names repeat.
                aaGraphicElement element = FindSibling(container, name);
                if (element != null)
                {
                    element.GraphicElementNameChangedEvent += OnWatchedElementRenamed;
                    m_subscribed.Add(element);
                }
            }
        }

        private void UnsubscribeNameChange()
        {
            foreach (aaGraphicElement element in m_subscribed)
                element.GraphicElementNameChangedEvent -= OnWatchedElementRenamed;
            m_subscribed.Clear();
        }

        private void OnWatchedElementRenamed(string oldName, string newName)
        {
            // Only the first matching name in the list is replaced.
            int index = m_graphicElements.IndexOf(oldName);
            if (index >= 0)
                m_graphicElements[index] = newName;
            Rename(m_errorStates, oldName, newName);
            Rename(m_transErrorStates, oldName, newName);
            Rename(m_pendingStates, oldName, newName);
        }

        private static void Rename<T>(Dictionary<string, T> states, string oldName, string newName)
        {
            T value;
            // Null names are skipped because they cannot be keys. For example, {"A": s} renamed A
            // to B becomes {"B": s}, overwriting any record already held under B.
            if (oldName != null && newName != null && states.TryGetValue(oldName, out value))
            {
                states.Remove(oldName);
                states[newName] = value;
            }
        }

        private static aaGraphicElement FindSibling(aaGraphicContainer container, string name)
        {
            // Reads the container's list directly and skips null entries; names are matched by
            // exact string equality.
            foreach (aaGraphicElement element in container.m_graphicElementList)
                if (element != null && element.Name == name)
                    return element;
            return null;
        }

        /// <summary>
        /// Draws the box in the colour of the worst state: red for an error, orange for a
        /// transitory error, yellow for a pending write, the own fill otherwise.
        /// </summary>
        internal override void DrawPrimitive(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            // Priority is error, then transitory error, then pending. A transitory error at or
            // below Warning leaves the normal fill; with no error, a transitory error above
            // Warning and a pending write, the box is orange.
            Color? stateColor = null;
            if (ErrorState != aaErrorState.None)
                stateColor = Color.Red;
            else if (TransitoryErrorState > aaTransitoryErrorState.Warning)
                stateColor = Color.Orange;
            else if (PendingState)
                stateColor = Color.Yellow;
            if (stateColor.HasValue)
            {
                // The temporary brush is disposed once the base has drawn; the caller's fillBrush
                // is left alone.
                using (Brush stateBrush = new SolidBrush(stateColor.Value))
                    base.DrawPrimitive(g, pen, stateBrush, textBrush, font, drawoptions);
            }
            else
                base.DrawPrimitive(g, pen, fillBrush, textBrush, font, drawoptions);
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // Layout is an Int32 count followed by one string per name, which is the order Load
            // reads back. Null names are written as empty strings and return as "".
            w.Write(m_graphicElements.Count);
            foreach (string name in m_graphicElements)
                w.Write(name ?? string.Empty);
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            int count = r.ReadInt32();
            // Replaces any names set before loading.
            m_graphicElements = new ArrayList(count);
            for (int i = 0; i < count; i++)
                m_graphicElements.Add(r.ReadString());
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            // The node passed in is reused when it already carries this shape's element name;
            // otherwise a new child element is appended.
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
            // Watched names are written only when the format includes the NonLocalizable flag.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                foreach (string name in m_graphicElements)
                {
                    XmlNode watched = doc.CreateElement(m_xmlElement_Watched);
                    SetXmlAttribute(doc, watched, m_xmlAttr_WatchedName, name);
                    node.AppendChild(watched);
                }
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            if (node == null)
                return;
            XmlNodeList watched = node.SelectNodes(m_xmlElement_Watched);
            // The current list is kept when the node has no WatchedElement children, so a node
            // saved without that flag does not clear it.
            if (watched.Count > 0)
            {
                m_graphicElements = new ArrayList();
                foreach (XmlNode w in watched)
                    m_graphicElements.Add(GetXmlAttribute(w, m_xmlAttr_WatchedName));
            }
        }

        public override void Dispose()
        {
            // Detaching before base disposal stops watched elements from keeping this object
            // reachable through their rename events.
            UnsubscribeNameChange();
            base.Dispose();
        }
    }
}
