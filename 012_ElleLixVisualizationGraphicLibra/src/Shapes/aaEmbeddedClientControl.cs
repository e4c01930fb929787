/*
 * Creates a WinForms control by reflection, draws it into a graphic, and saves it. The control
 * comes either from LoadClientControlFromAssembly, which asks the host for the assembly and type,
 * or from Restore during a binary or XML load. Both paths end in CreateControl, which loads the
 * assembly, creates the control, wraps it in an aaOuterControl frame and reads the control's
 * static animation list. Saving writes the assembly, the type, the visual element id, and each
 * property from SavedProperties as invariant text. Loading reads the same items back in the same
 * order and applies them after the control is created.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;
    using ElleLix.Visualization.GraphicLibraryPublic;

    /// <summary>
    /// A .NET client control (a WinForms control from an assembly the host names) placed in a
    /// graphic. The control sits in an aaOuterControl frame; the element saves the control's
    /// assembly, type and the values of its public writable properties, and draws the control.
    /// </summary>
    public class aaEmbeddedClientControl : aaGraphicElement, IRectangularShape
    {
        /// <summary>
        /// These are the XML attribute and child element names that the XML Save writes and the XML
        /// Load reads back, so both sides must use the same constants.
        /// </summary>
        private const string m_xmlAttr_Assembly = "ControlAssembly";
        private const string m_xmlAttr_ControlType = "ControlType";
        private const string m_xmlAttr_VisualElementId = "VisualElementId";
        private const string m_xmlElement_Property = "ControlProperty";
        private const string m_xmlAttr_PropertyName = "Name";

        /// <summary>
        /// The host is fixed at construction and passed on to every copy made by CreateElement,
        /// because creating the control through LoadClientControlFromAssembly needs it.
        /// </summary>
        private readonly IGraphicContainerHost m_host;
        private string m_assemblyName = string.Empty;
        private string m_controlTypeName = string.Empty;
        /// <summary>
        /// Stays empty until CreateControl sets it to the short type name, for example "Gauge" for
        /// "Vendor.Controls.Gauge".
        /// </summary>
        private string m_controlDisplayName = string.Empty;
        /// <summary>
        /// Written by both Save methods and read by both Load methods;
        /// LoadClientControlFromAssembly sets it before the host lookup, so the id is kept even
        /// when that lookup throws.
        /// </summary>
        private int m_visualElementId;
        /// <summary>The client control itself.</summary>
        internal Control m_control;
        /// <summary>The frame the control is docked in; it goes into the host window.</summary>
        internal Control m_controlOuter;
        /// <summary>
        /// Null when the control type has no public static CustomAnimationTypes property, or when
        /// that property does not hold an aaAnimationType array.
        /// </summary>
        private aaAnimationType[] m_customAnimationTypes;

        public aaEmbeddedClientControl(IGraphicContainerHost host)
        {
            m_type = aaGraphicElementType.EmbeddedClientControl;
            m_host = host;
        }

        public override aaGraphicElementType Type
        {
            get { return aaGraphicElementType.EmbeddedClientControl; }
        }

        protected override aaGraphicElement CreateElement()
        {
            // The new element shares this host but has no control yet.
            return new aaEmbeddedClientControl(m_host);
        }

        public override bool IsWindowed
        {
            get { return true; }
        }

        public override object InnerControl
        {
            get { return m_control; }
        }

        public override Type InnerControlType
        {
            // Null until a control has been created.
            get { return m_control == null ? null : m_control.GetType(); }
        }

        /// <summary>The name new instances are named after (the control's type name).</summary>
        public string ControlDisplayName
        {
            get { return m_controlDisplayName; }
        }

        /// <summary>The animation types the control asks for (from a public static CustomAnimationTypes member of its type), or null.</summary>
        public aaAnimationType[] CustomAnimationTypes
        {
            get { return m_customAnimationTypes; }
        }

        /// <summary>
        /// A client control takes the animations of its place, size and visibility, its .NET
        /// events, bindings of its properties, and the custom animations it asks for.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                // Fixed base set of animations; the custom types are added to it with OR.
                aaAnimationType animations = aaAnimationType.Visibility | aaAnimationType.Disable | aaAnimationType.VerticalLocation |
                    aaAnimationType.HorizontalLocation | aaAnimationType.Height | aaAnimationType.Width | aaAnimationType.Tooltip |
                    aaAnimationType.ShowSymbol | aaAnimationType.HideSymbol | aaAnimationType.Events | aaAnimationType.DataBinding;
                // With no custom list, the base set is returned unchanged; with a list [X, Y], the
                // result is the base set | X | Y.
                if (m_customAnimationTypes != null)
                {
                    foreach (aaAnimationType custom in m_customAnimationTypes)
                    {
                        animations |= custom;
                    }
                }
                return animations;
            }
        }

        /// <summary>The custom configurations the control offers (its public CustomConfigurations property), or null.</summary>
        public ICustomConfigurationData[] CustomConfigurations
        {
            get
            {
                // Looks up a public instance property by its exact name through reflection. The
                // result is null when there is no control or no such property, or when the value
                // is not an ICustomConfigurationData array.
                PropertyInfo property = m_control == null ? null : m_control.GetType().GetProperty("CustomConfigurations", BindingFlags.Public | BindingFlags.Instance);
                return property == null ? null : property.GetValue(m_control, null) as ICustomConfigurationData[];
            }
        }

        /// <summary>
        /// Asks the host which assembly and type the visual element is, loads the assembly through
        /// the container and creates the control.
        /// </summary>
        public void LoadClientControlFromAssembly(int visualElementId, string visualElementName)
        {
            // The id is stored first, so it survives both of the exceptions below.
            m_visualElementId = visualElementId;
            if (m_host == null)
                throw new InvalidOperationException("No host to ask for the client control '" + visualElementName + "'.");
            string assemblyName, typeName, vendor;
            // The host fills in the assembly and type names; if the lookup fails, this throws and
            // no control is created.
            if (!m_host.GetClientControl(new aaVisualElementReference(visualElementId, visualElementName, OwningObject), out assemblyName, out typeName, out vendor))
                throw new InvalidOperationException("The host knows no client control '" + visualElementName + "'.");
            CreateControl(assemblyName, typeName);
        }

        private void CreateControl(string assemblyName, string typeName)
        {
            // Prefers the owning container over the direct one, so the assembly is loaded through
            // that container's LoadClientControlAssembly. With neither container, Assembly.Load
            // resolves the name.
            aaGraphicContainer container = m_owningContainer ?? m_container;
            Assembly assembly = container != null ? container.LoadClientControlAssembly(assemblyName) : Assembly.Load(assemblyName);
            // GetType with throwOnError true throws when the type is missing, so the null checks
            // here and below only cover a null assembly.
            Type type = assembly == null ? null : assembly.GetType(typeName, true);
            // Activator needs a public parameterless constructor, and the as cast gives null for a
            // type that is not a Control, which the check below turns into an exception.
            Control control = type == null ? null : Activator.CreateInstance(type) as Control;
            if (control == null)
                throw new InvalidOperationException("'" + typeName + "' is not a control.");
            // The fields change only after the control exists, so a throw above leaves the
            // previous control and names in place.
            m_assemblyName = assemblyName;
            m_controlTypeName = typeName;
            m_controlDisplayName = type.Name;
            m_control = control;
            m_controlOuter = new aaOuterControl(control);
            PropertyInfo custom = type.GetProperty("CustomAnimationTypes", BindingFlags.Public | BindingFlags.Static);
            m_customAnimationTypes = custom != null ? custom.GetValue(null, null) as aaAnimationType[] : null;
            // Only an element that has no size yet (0 x 0) takes the control's own size; for
            // example, a 100 x 23 control gives a 100 x 23 element. A 0 x 50 rectangle keeps its
            // size.
            if (m_baseRect.Width == 0 && m_baseRect.Height == 0)
                SetSize(control.Width, control.Height);
        }

        /// <summary>Sets a public property of the control (undo of a property change).</summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            // The collection indexer gives null for an unknown name, so unknown and read-only
            // properties are skipped silently, with no redraw.
            PropertyDescriptor pd = m_control == null ? null : TypeDescriptor.GetProperties(m_control)[propertyName];
            if (pd == null || pd.IsReadOnly)
                return;
            pd.SetValue(m_control, value);
            Invalidate();
        }

        public object GetPropertyValue(string propertyName)
        {
            PropertyDescriptor pd = m_control == null ? null : TypeDescriptor.GetProperties(m_control)[propertyName];
            // Null means either that the property is unknown or that its value is null.
            return pd == null ? null : pd.GetValue(m_control);
        }

        /// <summary>The positions, in the control's property list, of the writable text properties that string substitution may change.</summary>
        public List<int> GetStringsForSubstitution()
        {
            // The indices point into the filtered collection that SavedProperties returns, not
            // into the control's full property list. For saved properties [BackColor, Caption,
            // Enabled], the result is [1].
            List<int> result = new List<int>();
            PropertyDescriptorCollection properties = SavedProperties();
            for (int i = 0; i < properties.Count; i++)
            {
                // Only properties whose type is exactly string qualify.
                if (properties[i].PropertyType == typeof(string))
                    result.Add(i);
            }
            return result;
        }

        /// <summary>The expressions of the control's animations (its data bindings), for tag substitution.</summary>
        public List<IExpression> GetIExpressionFromWKCC()
        {
            List<IExpression> result = new List<IExpression>();
            // Returns an empty list, not null, when there are no animations.
            if (m_animations == null || m_animations.m_animations == null)
                return result;
            foreach (aaAnimation animation in m_animations.m_animations)
            {
                // Null animations and animations without expressions are skipped.
                aaExpression[] expressions = animation == null ? null : animation.Expressions;
                if (expressions == null)
                    continue;
                foreach (aaExpression expression in expressions)
                {
                    if (expression != null)
                        result.Add(expression);
                }
            }
            return result;
        }

        /// <summary>The public, browsable, writable properties whose values convert to and from text.</summary>
        private PropertyDescriptorCollection SavedProperties()
        {
            // With no control the collection is empty, so Save writes a count of 0 and Restore
            // applies nothing.
            PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
            if (m_control == null)
                return result;
            // Only properties marked browsable are considered.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(m_control, new Attribute[] { BrowsableAttribute.Yes }))
            {
                // The descriptor must be writable, must not have Control itself as its
                // ComponentType, and must have a converter that works to and from string. This is
                // the text round trip that both Save methods and Restore depend on.
                if (!pd.IsReadOnly && pd.ComponentType != typeof(Control) && pd.Converter != null
                    && pd.Converter.CanConvertTo(typeof(string)) && pd.Converter.CanConvertFrom(typeof(string)))
                    result.Add(pd);
            }
            return result;
        }

        /// <summary>Draws the control into its bounds (the control itself is shown by the host window at run time).</summary>
        internal override void DrawPrimitive(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            // Zero or negative sizes return early because a Bitmap cannot be created with a zero
            // size.
            Rectangle bounds = (Rectangle)m_baseRect;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            if (m_control == null)
            {
                // Without a control, including after Dispose, only a gray outline marks the
                // element's place.
                g.DrawRectangle(Pens.Gray, bounds);
                return;
            }
            // The live control is resized to the element's bounds so that the snapshot matches
            // them; this changes the control's own Size.
            m_control.Size = bounds.Size;
            // A new bitmap is made and disposed on every draw, and it is drawn unscaled at the top
            // left corner of the bounds.
            using (Bitmap image = new Bitmap(bounds.Width, bounds.Height))
            {
                m_control.DrawToBitmap(image, new Rectangle(Point.Empty, bounds.Size));
                g.DrawImage(image, bounds.Location);
            }
        }

        internal override void Draw(Graphics g, Pen pen, Brush fillBrush, Brush textBrush, Font font, aaDrawOptions drawoptions)
        {
            // Only at run time does a hidden element skip drawing; in design mode, or with no
            // container, it is always drawn.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && !m_visible)
                return;
            DrawPrimitive(g, pen, fillBrush, textBrush, font, drawoptions);
        }

        public override void Draw(Graphics g)
        {
            // The pens, brushes and font can be null because DrawPrimitive does not use them.
            Draw(g, null, null, null, null, aaDrawOptions.UseAllChildOptions);
        }

        /// <summary>Binary layout after the element data: assembly, type, visual element id, then name/value text pairs.</summary>
        public override void Save(BinaryWriter w)
        {
            // The write order (base data, assembly, type, id, count, then name/text pairs) must
            // match the binary Load exactly.
            base.Save(w);
            w.Write(m_assemblyName);
            w.Write(m_controlTypeName);
            w.Write(m_visualElementId);
            PropertyDescriptorCollection properties = SavedProperties();
            w.Write(properties.Count);
            foreach (PropertyDescriptor pd in properties)
            {
                w.Write(pd.Name);
                // A converter that returns null is written as an empty string, because
                // BinaryWriter.Write throws on a null string.
                w.Write(pd.Converter.ConvertToInvariantString(pd.GetValue(m_control)) ?? string.Empty);
            }
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            string assemblyName = r.ReadString();
            string typeName = r.ReadString();
            m_visualElementId = r.ReadInt32();
            // Pairs are read into a dictionary, so if a name appears twice, the later value wins.
            int count = r.ReadInt32();
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < count; i++)
                values[r.ReadString()] = r.ReadString();
            Restore(assemblyName, typeName, values);
        }

        private void Restore(string assemblyName, string typeName, Dictionary<string, string> values)
        {
            // The names are kept even when they are empty or creation fails, so a later Save
            // writes them back unchanged.
            m_assemblyName = assemblyName;
            m_controlTypeName = typeName;
            // An empty assembly or type name, including a missing XML attribute read as null,
            // leaves the element without a new control.
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(typeName))
                return;
            try
            {
                CreateControl(assemblyName, typeName);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and an ErrorControl takes the place of the
                // control. No frame is made, and the saved values are not applied.
                ElleLix.Diagnostics.Logger.LogError(GetType().FullName + ": client control '" + typeName + "' could not be created: " + ex.Message);
                // The graphic shows the error box where the control would be.
                m_control = new ErrorControl(null);
                return;
            }
            // Values are applied only to properties that the new control has among its saved
            // properties. Names the control no longer has are ignored, and properties with no
            // saved value keep the control's defaults.
            foreach (PropertyDescriptor pd in SavedProperties())
            {
                string text;
                if (values.TryGetValue(pd.Name, out text))
                    pd.SetValue(m_control, pd.Converter.ConvertFromInvariantString(text));
            }
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
                return;
            // A node that already has this element's name is filled in; otherwise a new child node
            // is appended.
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
            SetXmlAttribute(doc, node, m_xmlAttr_Assembly, m_assemblyName);
            SetXmlAttribute(doc, node, m_xmlAttr_ControlType, m_controlTypeName);
            // Invariant culture here matches the invariant int.Parse in the XML Load.
            SetXmlAttribute(doc, node, m_xmlAttr_VisualElementId, m_visualElementId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            foreach (PropertyDescriptor pd in SavedProperties())
            {
                // Each saved property becomes one ControlProperty child, with a Name attribute and
                // the value as inner text.
                XmlNode property = doc.CreateElement(m_xmlElement_Property);
                SetXmlAttribute(doc, property, m_xmlAttr_PropertyName, pd.Name);
                property.InnerText = pd.Converter.ConvertToInvariantString(pd.GetValue(m_control)) ?? string.Empty;
                node.AppendChild(property);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            // A node with another name is ignored, and nothing is loaded from it.
            if (node == null || node.Name != RealNodeName)
                return;
            base.Load(node, graphicVersion);
            // A missing id attribute keeps the current id, and a non-numeric one makes int.Parse
            // throw.
            string id = GetXmlAttribute(node, m_xmlAttr_VisualElementId);
            if (id != null)
                m_visualElementId = int.Parse(id, System.Globalization.CultureInfo.InvariantCulture);
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The XPath name selects only direct ControlProperty children; entries without a Name
            // attribute are skipped, and a repeated name keeps its last value.
            foreach (XmlNode property in node.SelectNodes(m_xmlElement_Property))
            {
                string name = GetXmlAttribute(property, m_xmlAttr_PropertyName);
                if (name != null)
                    values[name] = property.InnerText;
            }
            Restore(GetXmlAttribute(node, m_xmlAttr_Assembly), GetXmlAttribute(node, m_xmlAttr_ControlType), values);
        }

        public override void Dispose()
        {
            // Both references are cleared only when a frame exists, so drawing after this shows
            // the gray outline. An ErrorControl, which has no frame, is not disposed here.
            if (m_controlOuter != null)
            {
                m_controlOuter.Dispose();
                m_controlOuter = null;
                m_control = null;
            }
            base.Dispose();
        }
    }
}
