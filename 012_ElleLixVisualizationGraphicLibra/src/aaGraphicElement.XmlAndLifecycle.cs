/*
 * Saves the common properties of a graphic element as XML attributes and child nodes, reads them
 * back, and supplies the base run-time life cycle, status, font and compiled-script lookups that
 * subclasses extend. Save writes into a node the most-derived class already created, and the
 * format flags decide which groups are written. Load sets only what it finds, then fills style
 * objects and animations that already exist. Floats are written with the round-trip "R" format and
 * joined by commas, so StringToFloats reads back the same values. The life-cycle and status
 * members forward to the animation collection when there is one, and the font and
 * compiled-binaries lookups go to the owning container first, then the outermost one.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The base members that the subclasses override: XML persistence of the common properties,
    /// the run-time life cycle (startup, show, hide, shutdown), status, font and compiled data.
    /// </summary>
    public abstract partial class aaGraphicElement
    {
        /// <summary>
        /// The local rectangle is stored as one comma-joined attribute of four floats, while X, Y,
        /// Width and Height get one attribute each.
        /// </summary>
        internal const string m_xmlAttr_BaseRectLocal = "BaseRectLocal";
        private const string m_xmlAttr_EndPointsSwapped = "EndPointsSwapped";

        /// <summary>
        /// The XML element name of this element: its aaGraphicElementType name, which the
        /// container's loader parses back into the type.
        /// </summary>
        public virtual string RealNodeName
        {
            get { return Type.ToString(); }
        }

        /// <summary>
        /// Writes the common properties into the node it is given. The most-derived class creates
        /// the element node (named RealNodeName) and passes it down, so this never appends a node
        /// of its own for the element. Numbers are written with the invariant culture.
        /// </summary>
        public virtual void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // A null document or node writes nothing and throws nothing.
            if (doc == null || node == null)
                return;

            // The name is written under every format, even one that carries neither of the flags
            // tested below.
            SetXmlAttribute(doc, node, m_xmlAttr_Name, m_name);
            // Identity, geometry, transform and layout are written only with NonLocalizable, so a
            // save with LocalizableProperties alone carries just the name, style data and
            // animations.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                SetXmlAttribute(doc, node, m_xmlAttr_ElementID, m_elementId.ToString(CultureInfo.InvariantCulture));
                // Each coordinate goes through FloatsToString as a one-element array, so 0.1f is
                // written as "0.1" and parses back to the same float.
                SetXmlAttribute(doc, node, m_xmlAttr_X, FloatsToString(new float[] { m_baseRect.X }));
                SetXmlAttribute(doc, node, m_xmlAttr_Y, FloatsToString(new float[] { m_baseRect.Y }));
                SetXmlAttribute(doc, node, m_xmlAttr_Width, FloatsToString(new float[] { m_baseRect.Width }));
                SetXmlAttribute(doc, node, m_xmlAttr_Height, FloatsToString(new float[] { m_baseRect.Height }));
                // Written as, for example, "10,20,100,50" for X, Y, Width, Height; Load needs all
                // four values.
                SetXmlAttribute(doc, node, m_xmlAttr_BaseRectLocal, FloatsToString(new float[] { m_baseRectLocal.X, m_baseRectLocal.Y, m_baseRectLocal.Width, m_baseRectLocal.Height }));
                // bool.ToString gives "True" or "False", which bool.Parse in Load accepts.
                SetXmlAttribute(doc, node, m_xmlAttr_HasTransform, (m_rft != null).ToString());
                if (m_rft != null)
                {
                    // The six values are paired by index with the names Transform_0 to
                    // Transform_5, the order Load reads them back in; Elements must hold at least
                    // six entries.
                    float[] e = m_rft.Elements;
                    string[] names = { m_xmlAttr_Transform_0, m_xmlAttr_Transform_1, m_xmlAttr_Transform_2, m_xmlAttr_Transform_3, m_xmlAttr_Transform_4, m_xmlAttr_Transform_5 };
                    for (int i = 0; i < 6; i++)
                        SetXmlAttribute(doc, node, names[i], FloatsToString(new float[] { e[i] }));
                }
                SetXmlAttribute(doc, node, m_xmlAttr_Enabled, m_enabled.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_Locked, m_locked.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_Visible, m_visible.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_TabStop, m_tabStop.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_TabOrder, m_tabOrder.ToString(CultureInfo.InvariantCulture));
                SetXmlAttribute(doc, node, m_xmlAttr_Square, m_square.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_Transparency, m_transparency.ToString(CultureInfo.InvariantCulture));
                // Dock and AutoSizeMode are written as enum member names, which Load parses
                // without regard to case.
                SetXmlAttribute(doc, node, m_xmlAttr_Dock, m_dock.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_AutoSize, m_autoSize.ToString());
                SetXmlAttribute(doc, node, m_xmlAttr_AutoSizeMode, m_autoSizeMode.ToString());
                // Anchor is a flags value, so it is written as a number: Top (1) plus Left (4) is
                // written as "5" and cast back in Load.
                SetXmlAttribute(doc, node, m_xmlAttr_Anchor, ((int)m_anchor).ToString(CultureInfo.InvariantCulture));
                SetXmlAttribute(doc, node, m_xmlAttr_OriginOffsetRatioX, FloatsToString(new float[] { m_originOffsetRatio.X }));
                SetXmlAttribute(doc, node, m_xmlAttr_OriginOffsetRatioY, FloatsToString(new float[] { m_originOffsetRatio.Y }));
                SetXmlAttribute(doc, node, m_xmlAttr_EndPointsSwapped, m_endPointsSwapped.ToString());
            }

            // Style data is written when either flag is set, since style can hold both fixed and
            // translatable values.
            if ((eFormat & (aaXMLFormat.NonLocalizable | aaXMLFormat.LocalizableProperties)) != 0)
            {
                // A style object that is null passes a null action, so its Has flag is written as
                // "False" and no child node is made.
                SaveStyleData(doc, node, eFormat, m_xmlAttr_HasFillStyleData, m_xmlElement_FillStyleData, m_fillStyleData == null ? null : new Action<XmlDocument, XmlNode, aaXMLFormat>(m_fillStyleData.Save));
                SaveStyleData(doc, node, eFormat, m_xmlAttr_HasLineStyleData, m_xmlElement_LineStyleData, m_lineStyleData == null ? null : new Action<XmlDocument, XmlNode, aaXMLFormat>(m_lineStyleData.Save));
                SaveStyleData(doc, node, eFormat, m_xmlAttr_HasTextStyleData, m_xmlElement_TextStyleData, m_textStyleData == null ? null : new Action<XmlDocument, XmlNode, aaXMLFormat>(m_textStyleData.Save));
            }

            // The count attribute is written even when it is zero, but Load ignores it and looks
            // only for the Animations child node.
            int count = HasAnimations ? m_animations.Count : 0;
            SetXmlAttribute(doc, node, m_xmlAttr_AnimationCount, count.ToString(CultureInfo.InvariantCulture));
            if (count > 0)
            {
                // The animation child node exists only when there is at least one animation.
                XmlNode animNode = doc.CreateElement(m_xmlElement_Animations);
                m_animations.Save(doc, animNode, eFormat);
                node.AppendChild(animNode);
            }
        }

        private static void SaveStyleData(XmlDocument doc, XmlNode node, aaXMLFormat eFormat, string flagName, string elementName, Action<XmlDocument, XmlNode, aaXMLFormat> save)
        {
            // The flag is written before the check, so a missing style is still recorded
            // explicitly as "False".
            SetXmlAttribute(doc, node, flagName, (save != null).ToString());
            if (save == null)
                return;
            XmlNode styleNode = doc.CreateElement(elementName);
            save(doc, styleNode, eFormat);
            node.AppendChild(styleNode);
        }

        /// <summary>
        /// Reads what Save wrote; an attribute that is missing leaves its property as it is.
        /// The caller derives the calculated geometry afterwards (InitializeCalculatedGeometry).
        /// </summary>
        public virtual void Load(XmlNode node, uint graphicVersion)
        {
            // Version 0, or a node with no attribute collection, leaves the element untouched.
            if (node == null || graphicVersion < 1 || node.Attributes == null)
                return;

            string value;
            if ((value = GetXmlAttribute(node, m_xmlAttr_Name)) != null)
            {
                m_name = value;
                // Passes false, where the parameterless overload passes true.
                RecalculateHierarchicalName(false);
            }
            if ((value = GetXmlAttribute(node, m_xmlAttr_ElementID)) != null)
                m_elementId = uint.Parse(value, CultureInfo.InvariantCulture);
            string x = GetXmlAttribute(node, m_xmlAttr_X), y = GetXmlAttribute(node, m_xmlAttr_Y);
            string w = GetXmlAttribute(node, m_xmlAttr_Width), h = GetXmlAttribute(node, m_xmlAttr_Height);
            // The base rectangle is replaced only when all four attributes exist; otherwise the
            // current one stays as it is.
            if (x != null && y != null && w != null && h != null)
            {
                // Only the first value of each attribute is used, so any extra comma-separated
                // values are ignored.
                m_baseRect = new aaRectangleStruct(StringToFloats(x)[0], StringToFloats(y)[0], StringToFloats(w)[0], StringToFloats(h)[0]);
                // The local rectangle starts as a copy of the base one and is overridden just
                // below when BaseRectLocal is present.
                m_baseRectLocal = m_baseRect;
                // The cached point arrays are cleared so they no longer describe the previous
                // rectangle.
                m_baseRectPts = null;
                m_baseRectLocalPts = null;
            }
            if ((value = GetXmlAttribute(node, m_xmlAttr_BaseRectLocal)) != null)
            {
                // The attribute must carry at least four values, or indexing r throws.
                float[] r = StringToFloats(value);
                m_baseRectLocal = new aaRectangleStruct(r[0], r[1], r[2], r[3]);
            }
            // bool.Parse ignores case and surrounding white space, but throws on any text other
            // than true or false.
            if ((value = GetXmlAttribute(node, m_xmlAttr_HasTransform)) != null && bool.Parse(value))
            {
                string[] names = { m_xmlAttr_Transform_0, m_xmlAttr_Transform_1, m_xmlAttr_Transform_2, m_xmlAttr_Transform_3, m_xmlAttr_Transform_4, m_xmlAttr_Transform_5 };
                // All six transform attributes must be present: a missing one reaches
                // StringToFloats as null, and its Split call throws.
                m_rftOriginalElements = new float[6];
                for (int i = 0; i < 6; i++)
                    m_rftOriginalElements[i] = StringToFloats(GetXmlAttribute(node, names[i]))[0];
                // m_rftLocal and m_rft are two separate matrix objects built from the same six
                // values, which m_rftOriginalElements keeps as read.
                m_rftLocal = new aaMatrix(m_rftOriginalElements);
                m_rft = new aaMatrix(m_rftOriginalElements);
            }
            if ((value = GetXmlAttribute(node, m_xmlAttr_Enabled)) != null) m_enabled = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_Locked)) != null) m_locked = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_Visible)) != null) m_visible = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_TabStop)) != null) m_tabStop = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_TabOrder)) != null) m_tabOrder = int.Parse(value, CultureInfo.InvariantCulture);
            if ((value = GetXmlAttribute(node, m_xmlAttr_Square)) != null) m_square = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_Transparency)) != null) m_transparency = int.Parse(value, CultureInfo.InvariantCulture);
            // Enum.Parse with ignoreCase true accepts names in any case and numeric strings as
            // well.
            if ((value = GetXmlAttribute(node, m_xmlAttr_Dock)) != null) m_dock = (DockStyle)Enum.Parse(typeof(DockStyle), value, true);
            if ((value = GetXmlAttribute(node, m_xmlAttr_AutoSize)) != null) m_autoSize = bool.Parse(value);
            if ((value = GetXmlAttribute(node, m_xmlAttr_AutoSizeMode)) != null) m_autoSizeMode = (AutoSizeMode)Enum.Parse(typeof(AutoSizeMode), value, true);
            if ((value = GetXmlAttribute(node, m_xmlAttr_Anchor)) != null) m_anchor = (AnchorStyles)int.Parse(value, CultureInfo.InvariantCulture);
            if ((value = GetXmlAttribute(node, m_xmlAttr_OriginOffsetRatioX)) != null) m_originOffsetRatio.X = StringToFloats(value)[0];
            if ((value = GetXmlAttribute(node, m_xmlAttr_OriginOffsetRatioY)) != null) m_originOffsetRatio.Y = StringToFloats(value)[0];
            if ((value = GetXmlAttribute(node, m_xmlAttr_EndPointsSwapped)) != null) m_endPointsSwapped = bool.Parse(value);
            // Taken after all geometry attributes, so it records the loaded rectangle, or the
            // unchanged one when the attributes were missing.
            m_originalBaseRect = m_baseRect;

            XmlNode styleNode;
            // Style data is loaded only into style objects the element already has; a style node
            // for a style the element lacks is ignored, and none is created.
            if (m_fillStyleData != null && (styleNode = node.SelectSingleNode(m_xmlElement_FillStyleData)) != null)
                m_fillStyleData.Load(styleNode, graphicVersion);
            if (m_lineStyleData != null && (styleNode = node.SelectSingleNode(m_xmlElement_LineStyleData)) != null)
                m_lineStyleData.Load(styleNode, graphicVersion);
            if (m_textStyleData != null && (styleNode = node.SelectSingleNode(m_xmlElement_TextStyleData)) != null)
                m_textStyleData.Load(styleNode, graphicVersion);

            // SelectSingleNode with a plain name matches a direct child element of that name, the
            // one Save appended.
            XmlNode animNode = node.SelectSingleNode(m_xmlElement_Animations);
            // Goes through the Animations property, not the field used in Save.
            if (animNode != null)
                Animations.Load(animNode, graphicVersion);
        }

        internal static void SetXmlAttribute(XmlDocument doc, XmlNode node, string name, string value)
        {
            // SetNamedItem replaces an attribute of the same name, so saving twice into one node
            // overwrites values; a null value is stored as an empty string.
            XmlAttribute attribute = doc.CreateAttribute(name);
            attribute.Value = value ?? string.Empty;
            node.Attributes.SetNamedItem(attribute);
        }

        internal static string GetXmlAttribute(XmlNode node, string name)
        {
            // Returns null for a missing attribute, which Load treats as "keep the current value";
            // an empty attribute returns "".
            XmlNode attribute = node.Attributes == null ? null : node.Attributes.GetNamedItem(name);
            return attribute == null ? null : attribute.Value;
        }

        internal static string FloatsToString(float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            return string.Join(",", parts);
        }

        internal static float[] StringToFloats(string text)
        {
            // The inverse of FloatsToString: "1.5,-2" gives {1.5f, -2f}; null text throws, and an
            // empty string yields one empty part that float.Parse rejects.
            string[] parts = text.Split(',');
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            return values;
        }

        private static string RectToString(aaRectangleStruct r)
        {
            // Values are in the order X, Y, Width, Height, the order StringToRect reads back.
            return FloatsToString(new float[] { r.X, r.Y, r.Width, r.Height });
        }

        private static aaRectangleStruct StringToRect(string text)
        {
            // The text must hold at least four values, or indexing v throws.
            float[] v = StringToFloats(text);
            return new aaRectangleStruct(v[0], v[1], v[2], v[3]);
        }

        /// <summary>
        /// The element's font: the text style's font for elements with text, otherwise the font
        /// of the container it sits in.
        /// </summary>
        public virtual aaFont Font
        {
            get
            {
                // The text style's font wins, and the setter below reaches only that font, so an
                // element without text style ignores an assigned font.
                if (m_textStyleData != null)
                    return m_textStyleData.Font;
                // The owning container comes first, then the outermost one; the reference checks
                // keep an element that is its own container from calling itself.
                if (m_owningContainer != null && !ReferenceEquals(m_owningContainer, this))
                    return m_owningContainer.Font;
                if (m_container != null && !ReferenceEquals(m_container, this))
                    return m_container.Font;
                return null;
            }
            set
            {
                if (m_textStyleData != null)
                    m_textStyleData.Font = value;
            }
        }

        /// <summary>Starts the element's data at run time: its properties, attributes and animations.</summary>
        internal virtual void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer l_aaParentContainer, aaGraphicContainer l_aaOwningContainer)
        {
            // At this level only the animations start; the element itself and its OwningObject are
            // passed so they can bind to it.
            if (m_animations != null)
                m_animations.Startup(p_aaSubscriptionManager, l_aaParentContainer, l_aaOwningContainer, this, OwningObject);
        }

        /// <summary>Called once every element of the graphic has started.</summary>
        public virtual void Started()
        {
        }

        /// <summary>
        /// Shutdown, OnShow and OnHide forward to the animations when there are any, and do nothing
        /// otherwise.
        /// </summary>
        internal virtual void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (m_animations != null)
                m_animations.Shutdown(p_aaSubscriptionManager, this);
        }

        internal virtual void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager, bool runOnShowScript)
        {
            if (m_animations != null)
                m_animations.OnShow(p_aaSubscriptionManager);
        }

        internal virtual void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager, bool runOnHideScript)
        {
            if (m_animations != null)
                m_animations.OnHide(p_aaSubscriptionManager);
        }

        /// <summary>Adds the animations' errors to the status; true when one was found.</summary>
        internal virtual bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            // Without animations this reports nothing found and leaves the status as it was.
            return m_animations != null && m_animations.GetStatus(ref p_aaErrorStatus, p_simple);
        }

        /// <summary>The worst error state and quality of the animations; true when one was found.</summary>
        internal virtual bool GetStatusSimple(ref aaErrorState p_aaErrorState, ref aaQuality p_quality)
        {
            return m_animations != null && m_animations.GetStatusSimple(ref p_aaErrorState, ref p_quality);
        }

        /// <summary>
        /// The properties shown for this element: its supported properties that carry every one of
        /// the given attributes (all of them when none are given).
        /// </summary>
        public virtual System.ComponentModel.PropertyDescriptorCollection GetCurrentProperties(Attribute[] attributes)
        {
            System.ComponentModel.PropertyDescriptorCollection supported = GetSupportedProperties();
            // A null or empty attribute array returns the supported collection itself, not a
            // filtered copy.
            if (attributes == null || attributes.Length == 0 || supported == null)
                return supported;
            System.ComponentModel.PropertyDescriptorCollection result = new System.ComponentModel.PropertyDescriptorCollection(null);
            foreach (System.ComponentModel.PropertyDescriptor pd in supported)
            {
                bool match = true;
                foreach (Attribute attribute in attributes)
                {
                    // Null entries in the array are skipped; AttributeCollection.Contains looks an
                    // attribute up by its type and compares with Equals, using the type's default
                    // when it is missing, so BrowsableAttribute.Yes also matches a property with
                    // no Browsable attribute.
                    if (attribute != null && !pd.Attributes.Contains(attribute))
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                    result.Add(pd);
            }
            return result;
        }

        /// <summary>Custom property access without a caller context (IScriptable).</summary>
        public ElleLix.Scripting.ValueAndQuality GetCustomProperty(string name)
        {
            // The null argument stands for "no caller context"; SetCustomProperty below does the
            // same.
            return GetCustomProperty(name, null);
        }

        public void SetCustomProperty(string name, ElleLix.Scripting.ValueAndQuality valueAndQuality)
        {
            SetCustomProperty(name, valueAndQuality, null);
        }

        /// <summary>Recalculates the bounds from the base rectangle and transform, with the origin.</summary>
        public void RecalculateBounds()
        {
            // Both shorter overloads pass true for the second argument; this one also passes false
            // for the first.
            RecalculateBounds(false, true);
        }

        public void RecalculateBounds(bool recalculateBaseBounds)
        {
            RecalculateBounds(recalculateBaseBounds, true);
        }

        /// <summary>Rebuilds the hierarchical names of this element and everything in it.</summary>
        internal void RecalculateHierarchicalName()
        {
            // true, where Load passes false when only the element's own name has changed.
            RecalculateHierarchicalName(true);
        }

        /// <summary>The outermost container of the graphic this element is in.</summary>
        internal aaGraphicContainer Container
        {
            get { return m_container; }
        }

        // Element formats before version 18 were written by the first releases; their layouts
        // are not known to this library, so such a stream is refused instead of being misread.
        private void LoadVersion13(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }
        private void LoadVersion9(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }
        private void LoadVersion4(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }
        private void LoadVersion3(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }
        private void LoadVersion2(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }
        private void LoadVersion1(System.IO.BinaryReader r, uint graphicVersion) { RefuseOldFormat(graphicVersion); }

        /// <summary>
        /// The InvalidDataException carries the version read, so loading stops at the first such
        /// element.
        /// </summary>
        private static void RefuseOldFormat(uint graphicVersion)
        {
            throw new System.IO.InvalidDataException(string.Format(CultureInfo.InvariantCulture,
                "Graphic element format version {0} is older than the oldest format this library reads (18).", graphicVersion));
        }

        /// <summary>The compiled scripts of the graphic this element belongs to.</summary>
        internal virtual aaCompiledBinaries GetCompiledBinaries()
        {
            // Climbs to the owning container, or else to the outermost one; an element that is its
            // own container ends the climb with null.
            aaGraphicContainer container = m_owningContainer ?? m_container;
            if (container != null && !ReferenceEquals(container, this))
                return container.GetCompiledBinaries();
            return null;
        }

        /// <summary>Only symbols and displays keep a reference map; a plain element has none.</summary>
        public virtual aaVisualElementReference[] EmbeddedVisualElementsIdMap
        {
            get { return null; }
            // The setter drops any value, so a plain element never keeps a map.
            set { }
        }

        /// <summary>A child changed its size or place: the containers up the chain recalculate their child bounds.</summary>
        internal virtual void OnChildElementDimensionChanged()
        {
        }
    }
}
