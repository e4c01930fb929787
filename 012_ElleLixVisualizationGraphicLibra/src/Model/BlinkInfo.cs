/*
 * Keeps one status style's blink settings and announces changes. The Enabled, Speed and Color
 * setters raise PropertyChange, and Enabled then also raises EnabledChange. CopyFrom and Load set
 * the fields directly and raise nothing, so a caller whose listeners must hear of it has to tell
 * them itself. Save writes a Blink node that Load reads back, and Dispose frees the colour and
 * drops every subscriber.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Xml;

    /// <summary>
    /// The blink record of a status style (text, fill or line): whether it blinks, how fast and in
    /// which colour. Changes are reported through EnabledChange and PropertyChange, the way the
    /// style info classes that own it report theirs.
    /// </summary>
    public class BlinkInfo : IDisposable
    {
        private const string XML_NODE = "Blink";
        private const string XML_ENABLED = "Enabled";
        private const string XML_SPEED = "Speed";
        private const string XML_COLOR = "Color";

        private bool m_enabled;
        /// <summary>
        /// A new record is off, at medium speed, with a default fill style as its colour.
        /// </summary>
        private aaBlinkSpeed m_speed = aaBlinkSpeed.Medium;
        private aaFillStyle m_color = new aaFillStyle();
        /// <summary>
        /// The handlers are kept as plain delegates behind explicit add/remove, so Dispose can drop
        /// all subscribers at once by nulling them.
        /// </summary>
        private EventHandler m_eventEnabledChange;
        private EventHandler m_eventPropertyChange;

        public event EventHandler EnabledChange
        {
            add { m_eventEnabledChange += value; }
            remove { m_eventEnabledChange -= value; }
        }

        public event EventHandler PropertyChange
        {
            add { m_eventPropertyChange += value; }
            remove { m_eventPropertyChange -= value; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // There is no comparison with the old value, so assigning the same value still
                // raises both events.
                m_enabled = value;
                OnEnabledChange();
            }
        }

        public aaBlinkSpeed Speed
        {
            get { return m_speed; }
            set
            {
                m_speed = value;
                OnPropertyChange();
            }
        }

        /// <summary>The blink colour; the record owns it.</summary>
        public aaFillStyle Color
        {
            get { return m_color; }
            set
            {
                // The old colour is disposed only when it is a different object, so assigning the
                // current colour again leaves it usable; the record owns the new one, which may be
                // null.
                if (m_color != null && !ReferenceEquals(m_color, value))
                    m_color.Dispose();
                m_color = value;
                OnPropertyChange();
            }
        }

        private void OnEnabledChange()
        {
            // PropertyChange fires before EnabledChange, so a handler on both events sees the
            // general change first.
            OnPropertyChange();
            if (m_eventEnabledChange != null) m_eventEnabledChange(this, EventArgs.Empty);
        }

        private void OnPropertyChange()
        {
            if (m_eventPropertyChange != null) m_eventPropertyChange(this, EventArgs.Empty);
        }

        /// <summary>Copies the other record's values (the colour is cloned); no event is raised.</summary>
        public void CopyFrom(BlinkInfo source)
        {
            if (source == null)
                return;
            m_enabled = source.m_enabled;
            m_speed = source.m_speed;
            // The colour is cloned rather than shared, so disposing either record later cannot
            // break the other's colour.
            if (m_color != null) m_color.Dispose();
            m_color = source.m_color == null ? null : source.m_color.Clone();
        }

        /// <summary>Loads from a Blink node; false if the node is not one.</summary>
        public bool Load(XmlNode node)
        {
            if (node == null || node.Name != XML_NODE)
                return false;
            // A missing attribute keeps the current value; bool.Parse accepts "True" or "False" in
            // any case and throws on other text.
            XmlAttribute a = node.Attributes[XML_ENABLED];
            if (a != null) m_enabled = bool.Parse(a.Value);
            a = node.Attributes[XML_SPEED];
            // Speed names match case-insensitively, and an unknown name throws.
            if (a != null) m_speed = (aaBlinkSpeed)Enum.Parse(typeof(aaBlinkSpeed), a.Value, true);
            XmlNode colorNode = node.SelectSingleNode(XML_COLOR);
            if (colorNode != null)
            {
                // Without a Color child the existing colour stays; with one, it is replaced by a
                // freshly loaded fill style.
                if (m_color != null) m_color.Dispose();
                m_color = new aaFillStyle();
                m_color.Load(colorNode, 1);
            }
            return true;
        }

        /// <summary>Saves a Blink node within the parent node.</summary>
        public bool Save(XmlDocument doc, XmlNode parent)
        {
            XmlNode node = doc.CreateElement(XML_NODE);
            parent.AppendChild(node);
            XmlAttribute a = doc.CreateAttribute(XML_ENABLED);
            // bool.ToString gives "True" or "False", which Load's bool.Parse reads back.
            a.Value = m_enabled.ToString();
            node.Attributes.SetNamedItem(a);
            a = doc.CreateAttribute(XML_SPEED);
            a.Value = m_speed.ToString();
            node.Attributes.SetNamedItem(a);
            // A null colour, as after Dispose or after assigning null, writes no Color child; a
            // record that loads such a node keeps its own colour.
            if (m_color != null)
            {
                XmlNode colorNode = doc.CreateElement(XML_COLOR);
                m_color.Save(doc, colorNode, aaXMLFormat.All);
                node.AppendChild(colorNode);
            }
            return true;
        }

        public void Dispose()
        {
            // Nulling the colour makes a second Dispose harmless.
            if (m_color != null)
            {
                m_color.Dispose();
                m_color = null;
            }
            m_eventEnabledChange = null;
            m_eventPropertyChange = null;
        }
    }
}
