/*
 * Mouse-driven animations that act when their element is clicked at run time. aaClickAnimation
 * takes the mouse-up, checks that the animation is active, the button is the left one and logic is
 * running, then calls the subclass's Execute. aaShowSymbolAnimation copies its stored popup
 * settings, adds screen geometry from the container's host control and asks the container to show
 * the popup. aaHideSymbolAnimation hands the container a hide request. aaShowDisplayAnimation
 * looks up a display by name through the container's host and asks for a popup carrying only its
 * name. Each animation saves its settings in a fixed binary order and as attributes of its own XML
 * element.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the animations that act when the element is clicked at run time: a left click
    /// (button up over the element) runs Execute.
    /// </summary>
    public abstract class aaClickAnimation : aaAnimation
    {
        protected aaClickAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
        }

        public override bool SupportsMouseEvents
        {
            get { return true; }
        }

        public override bool SupportsMouseDownEvents
        {
            get { return true; }
        }

        /// <summary>
        /// Returns false without acting when the animation is inactive or the button is not the
        /// left one; any other button is ignored.
        /// </summary>
        internal override bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
        {
            if (!IsActive || e.Button != MouseButtons.Left)
            {
                return false;
            }
            // Clicks are ignored while the host has logic stopped. A null element or null ambient
            // data does not block the click.
            if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
            {
                return false;
            }
            return Execute(p_container, ge, parentForm, e.Location);
        }

        /// <summary>Does what a click on the element asks for.</summary>
        internal abstract bool Execute(aaGraphicContainer container, aaGraphicElement element, Form parentForm, Point location);

        /// <summary>The container that shows and hides the popups of the element.</summary>
        protected aaGraphicContainer PopupContainer(aaGraphicContainer container)
        {
            // The container from the event comes first; without one, the element's own container
            // is used, and with neither Execute finds no container and does nothing.
            if (container != null)
            {
                return container;
            }
            return m_graphicElement != null ? m_graphicElement.m_container : null;
        }
    }

    /// <summary>
    /// Shows a symbol in a popup window when the element is clicked; the window's title, place
    /// and size follow the settings.
    /// </summary>
    public class aaShowSymbolAnimation : aaClickAnimation
    {
        /// <summary>
        /// XML element name; Save reuses a node with this name and otherwise appends a child with
        /// it.
        /// </summary>
        internal const string NodeName = "ShowSymbol";

        /// <summary>A screen or client point, as the window functions take it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>Turns a point of a window's client area into a screen point.</summary>
        internal static bool ClientToScreen(IntPtr hWnd, ref POINT point)
        {
            // Only handles of WinForms controls in this process resolve. For any other handle this
            // returns false and leaves the point unchanged.
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return false;
            }
            Point screen = control.PointToScreen(new Point(point.X, point.Y));
            point.X = screen.X;
            point.Y = screen.Y;
            return true;
        }

        /// <summary>
        /// Template of the popup settings; each click works on a copy, so what one popup changes
        /// never reaches this template.
        /// </summary>
        private readonly aaShowPopupInfo m_settings = new aaShowPopupInfo();

        internal aaShowSymbolAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // An empty symbol or title is allowed as configuration, and Execute then treats an
            // empty symbol as nothing to show.
            m_settings.Name.AllowEmpty = true;
            m_settings.TitleText.AllowEmpty = true;
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaShowSymbolAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.ShowSymbol; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("ShowSymbolAnimation"); }
        }

        /// <summary>The symbol shown, as configured.</summary>
        internal string Symbol
        {
            get { return m_settings.Name.ExpressionString; }
            set { m_settings.Name.ExpressionString = value; }
        }

        /// <summary>The window settings (title, place, size, style).</summary>
        internal aaShowPopupInfo Settings
        {
            get { return m_settings; }
        }

        /// <summary>
        /// Only the title is exposed as an expression; the symbol name is not in this array.
        /// </summary>
        public override aaExpression[] Expressions
        {
            get { return new aaExpression[] { m_settings.TitleText }; }
        }

        /// <summary>
        /// Only a non-empty title needs translating.
        /// </summary>
        internal override bool HasLocalizableText
        {
            get { return m_settings.TitleText.ExpressionString.Length > 0; }
        }

        public override string DescriptionText
        {
            // For the symbol Pump1 this appends ` "Pump1".` to the base description.
            get { return base.DescriptionText + " \"" + Symbol + "\"."; }
        }

        /// <summary>Asks the container to show the symbol, with the click's position and the element's bounds.</summary>
        internal override bool Execute(aaGraphicContainer container, aaGraphicElement element, Form parentForm, Point location)
        {
            aaGraphicContainer popupContainer = PopupContainer(container);
            // Without a container or a symbol name the click does nothing and returns false.
            if (popupContainer == null || Symbol.Length == 0)
            {
                return false;
            }
            aaShowPopupInfo info = CopySettings();
            // The moniker joins the element's hierarchical name and the symbol with a dot. For
            // example Group1.Button1 showing Pump gives "Group1.Button1.Pump", and with no element
            // ".Pump".
            info.UniqueSymbolMoniker = (element != null ? element.HierarchicalName : string.Empty) + "." + Symbol;
            // The popup loads the symbol by this reference.
            info.AbsoluteSymbolReference = Symbol;
            // Without a host control the screen fields keep their defaults: zero handle, empty
            // rectangles and point.
            Control host = popupContainer.Host;
            if (host != null)
            {
                Form form = host.FindForm();
                info.ParentHandle = host.Handle;
                info.HasParentForm = form != null;
                // Converts the click, given in the host's client coordinates, to a screen point.
                info.MousePosition = host.PointToScreen(location);
                info.ParentClientAreaRect = host.RectangleToScreen(host.ClientRectangle);
                // Without a form, the window rectangle falls back to the host's client area, which
                // also serves as the symbol rectangle.
                info.ParentRect = form != null ? form.Bounds : info.ParentClientAreaRect;
                info.ParentSymbolRect = info.ParentClientAreaRect;
                if (element != null)
                {
                    // Element bounds are rounded to whole pixels before being converted to screen
                    // coordinates.
                    info.ParentElementRect = host.RectangleToScreen(Rectangle.Round(element.Bounds));
                }
            }
            return popupContainer.RequestShowPopup(info);
        }

        private aaShowPopupInfo CopySettings()
        {
            // Creates the object without running its constructor or field initializers, then
            // copies every public field from the template. The copy is shallow, so Name and
            // TitleText are replaced with clones to keep the template's expressions separate.
            aaShowPopupInfo info = (aaShowPopupInfo)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(aaShowPopupInfo));
            foreach (System.Reflection.FieldInfo field in typeof(aaShowPopupInfo).GetFields())
            {
                field.SetValue(info, field.GetValue(m_settings));
            }
            info.Name = (aaExpression)m_settings.Name.Clone();
            info.TitleText = (aaExpression)m_settings.TitleText.Clone();
            return info;
        }

        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();
            Symbol = string.Empty;
            m_settings.TitleText.ExpressionString = string.Empty;
        }

        /// <summary>
        /// Binary layout after the base: name, title, six flags, start location, relative-to, X, Y,
        /// start size, percentage, width, height. Load reads the same order; fields not listed here
        /// are not persisted.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            m_settings.Name.Save(w);
            m_settings.TitleText.Save(w);
            w.Write(m_settings.HasCaption);
            w.Write(m_settings.UseSymbolNameForTitle);
            w.Write(m_settings.CloseButton);
            w.Write(m_settings.AllowResize);
            w.Write(m_settings.Modal);
            w.Write(m_settings.StretchSymbol);
            w.Write((int)m_settings.StartLocation);
            w.Write((int)m_settings.RelativeTo);
            w.Write(m_settings.RelativeToX);
            w.Write(m_settings.RelativeToY);
            w.Write((int)m_settings.StartSize);
            w.Write(m_settings.StartSizePercentage);
            w.Write(m_settings.StartWidth);
            w.Write(m_settings.StartHeight);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_settings.Name.Load(r, graphicVersion, compiledBinaries);
            m_settings.TitleText.Load(r, graphicVersion, compiledBinaries);
            m_settings.HasCaption = r.ReadBoolean();
            m_settings.UseSymbolNameForTitle = r.ReadBoolean();
            m_settings.CloseButton = r.ReadBoolean();
            m_settings.AllowResize = r.ReadBoolean();
            m_settings.Modal = r.ReadBoolean();
            m_settings.StretchSymbol = r.ReadBoolean();
            m_settings.StartLocation = (aaSymbolStartLocation)r.ReadInt32();
            m_settings.RelativeTo = (aaSymbolRelativeTo)r.ReadInt32();
            m_settings.RelativeToX = r.ReadInt32();
            m_settings.RelativeToY = r.ReadInt32();
            m_settings.StartSize = (aaSymbolWindowSize)r.ReadInt32();
            m_settings.StartSizePercentage = r.ReadInt32();
            m_settings.StartWidth = r.ReadInt32();
            m_settings.StartHeight = r.ReadInt32();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Reuses the node if it is already a ShowSymbol element, so saving into it does not
            // nest another one.
            XmlElement node = (XmlElement)(nodeIn.Name == NodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(NodeName)));
            base.Save(doc, node, eFormat);
            // Settings are written only in the non-localizable format; enum values are written by
            // name and integers through XmlConvert.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                node.SetAttribute("Symbol", Symbol);
                node.SetAttribute("HasCaption", m_settings.HasCaption.ToString());
                node.SetAttribute("UseSymbolNameForTitle", m_settings.UseSymbolNameForTitle.ToString());
                node.SetAttribute("CloseButton", m_settings.CloseButton.ToString());
                node.SetAttribute("AllowResize", m_settings.AllowResize.ToString());
                node.SetAttribute("Modal", m_settings.Modal.ToString());
                node.SetAttribute("StretchSymbol", m_settings.StretchSymbol.ToString());
                node.SetAttribute("StartLocation", m_settings.StartLocation.ToString());
                node.SetAttribute("RelativeTo", m_settings.RelativeTo.ToString());
                node.SetAttribute("RelativeToX", XmlConvert.ToString(m_settings.RelativeToX));
                node.SetAttribute("RelativeToY", XmlConvert.ToString(m_settings.RelativeToY));
                node.SetAttribute("StartSize", m_settings.StartSize.ToString());
                node.SetAttribute("StartSizePercentage", XmlConvert.ToString(m_settings.StartSizePercentage));
                node.SetAttribute("StartWidth", XmlConvert.ToString(m_settings.StartWidth));
                node.SetAttribute("StartHeight", XmlConvert.ToString(m_settings.StartHeight));
            }
            // The title is written in both the localizable and the non-localizable format, as a
            // TitleText child element.
            if ((eFormat & (aaXMLFormat.LocalizableText | aaXMLFormat.NonLocalizable)) != 0)
            {
                XmlElement title = doc.CreateElement("TitleText");
                title.InnerText = m_settings.TitleText.ExpressionString;
                node.AppendChild(title);
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return;
            }
            // A missing Symbol attribute gives an empty string, so loading clears the symbol
            // instead of keeping the old one.
            Symbol = element.GetAttribute("Symbol");
            bool flag;
            // Missing or unparsable flags keep their current values.
            if (bool.TryParse(element.GetAttribute("HasCaption"), out flag)) m_settings.HasCaption = flag;
            if (bool.TryParse(element.GetAttribute("UseSymbolNameForTitle"), out flag)) m_settings.UseSymbolNameForTitle = flag;
            if (bool.TryParse(element.GetAttribute("CloseButton"), out flag)) m_settings.CloseButton = flag;
            if (bool.TryParse(element.GetAttribute("AllowResize"), out flag)) m_settings.AllowResize = flag;
            if (bool.TryParse(element.GetAttribute("Modal"), out flag)) m_settings.Modal = flag;
            if (bool.TryParse(element.GetAttribute("StretchSymbol"), out flag)) m_settings.StretchSymbol = flag;
            // Enum names are matched ignoring case; an unknown name throws from Enum.Parse.
            if (element.HasAttribute("StartLocation")) m_settings.StartLocation = (aaSymbolStartLocation)Enum.Parse(typeof(aaSymbolStartLocation), element.GetAttribute("StartLocation"), true);
            if (element.HasAttribute("RelativeTo")) m_settings.RelativeTo = (aaSymbolRelativeTo)Enum.Parse(typeof(aaSymbolRelativeTo), element.GetAttribute("RelativeTo"), true);
            if (element.HasAttribute("RelativeToX")) m_settings.RelativeToX = XmlConvert.ToInt32(element.GetAttribute("RelativeToX"));
            if (element.HasAttribute("RelativeToY")) m_settings.RelativeToY = XmlConvert.ToInt32(element.GetAttribute("RelativeToY"));
            if (element.HasAttribute("StartSize")) m_settings.StartSize = (aaSymbolWindowSize)Enum.Parse(typeof(aaSymbolWindowSize), element.GetAttribute("StartSize"), true);
            if (element.HasAttribute("StartSizePercentage")) m_settings.StartSizePercentage = XmlConvert.ToInt32(element.GetAttribute("StartSizePercentage"));
            if (element.HasAttribute("StartWidth")) m_settings.StartWidth = XmlConvert.ToInt32(element.GetAttribute("StartWidth"));
            if (element.HasAttribute("StartHeight")) m_settings.StartHeight = XmlConvert.ToInt32(element.GetAttribute("StartHeight"));
            XmlNode title = node.SelectSingleNode("TitleText");
            if (title != null)
            {
                m_settings.TitleText.ExpressionString = title.InnerText;
            }
        }
    }

    /// <summary>Closes a popup symbol when the element is clicked: the named one, or the one it is in.</summary>
    internal class aaHideSymbolAnimation : aaClickAnimation
    {
        /// <summary>
        /// Element whose popup is closed, and whether the popup this graphic is in is closed;
        /// CloseCurrent starts as true.
        /// </summary>
        private string m_elementName = string.Empty;
        private bool m_closeCurrent = true;

        internal aaHideSymbolAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaHideSymbolAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.HideSymbol; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("HideSymbolAnimation"); }
        }

        /// <summary>Name of the element whose popup closes; empty for the popup this graphic is in.</summary>
        internal string ElementName
        {
            get { return m_elementName; }
            set { m_elementName = value ?? string.Empty; }
        }

        internal bool CloseCurrent
        {
            get { return m_closeCurrent; }
            set { m_closeCurrent = value; }
        }

        internal override bool Execute(aaGraphicContainer container, aaGraphicElement element, Form parentForm, Point location)
        {
            aaGraphicContainer popupContainer = PopupContainer(container);
            if (popupContainer == null)
            {
                return false;
            }
            // Returns true whenever a container exists; the container decides which popup, if any,
            // to close.
            aaHidePopupStruct hide = new aaHidePopupStruct();
            hide.ElementName = m_elementName;
            hide.CloseCurrent = m_closeCurrent;
            popupContainer.HidePopup(hide);
            return true;
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            // BinaryWriter length-prefixes the string; the setter and XML Load keep it non-null,
            // as GetAttribute returns empty text for a missing attribute.
            w.Write(m_elementName);
            w.Write(m_closeCurrent);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_elementName = r.ReadString();
            m_closeCurrent = r.ReadBoolean();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            // Same reuse rule as ShowSymbol, with HideSymbol as the element name.
            XmlElement node = (XmlElement)(nodeIn.Name == "HideSymbol" ? nodeIn : nodeIn.AppendChild(doc.CreateElement("HideSymbol")));
            base.Save(doc, node, eFormat);
            node.SetAttribute("ElementName", m_elementName);
            node.SetAttribute("CloseCurrent", m_closeCurrent.ToString());
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element != null)
            {
                m_elementName = element.GetAttribute("ElementName");
                bool flag;
                // An absent or unparsable CloseCurrent keeps its current value.
                if (bool.TryParse(element.GetAttribute("CloseCurrent"), out flag)) m_closeCurrent = flag;
            }
        }
    }

    /// <summary>
    /// Shows another display when the element is clicked (graphics of older versions): the
    /// host finds the display by name, and it opens in a popup window.
    /// </summary>
    internal class aaShowDisplayAnimation : aaClickAnimation
    {
        private string m_display = string.Empty;

        internal aaShowDisplayAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
        }

        protected override aaAnimation CreateAnimation()
        {
            return new aaShowDisplayAnimation(m_graphicElement);
        }

        public override aaAnimationType Type
        {
            get { return aaAnimationType.ShowDisplay; }
        }

        public override string DisplayName
        {
            get { return aaGraphicLibraryResource.GetString("ShowDisplayAnimation"); }
        }

        internal string Display
        {
            get { return m_display; }
            set { m_display = value ?? string.Empty; }
        }

        internal override bool Execute(aaGraphicContainer container, aaGraphicElement element, Form parentForm, Point location)
        {
            aaGraphicContainer popupContainer = PopupContainer(container);
            // Needs a display name and the container's host, which finds displays by name.
            if (popupContainer == null || m_display.Length == 0 || popupContainer.m_graphicContainerHost == null)
            {
                return false;
            }
            aaDisplayHolder holder;
            if (!popupContainer.m_graphicContainerHost.FindDisplayHolder(m_display, out holder) || holder == null)
            {
                // An unknown display is logged as a warning and the click returns false.
                Logger.LogWarning(string.Format("The display '{0}' was not found.", m_display));
                return false;
            }
            // Only the name and moniker are set, so place, size and window style keep
            // aaShowPopupInfo's defaults: centered, with a caption and a close button.
            aaShowPopupInfo info = new aaShowPopupInfo();
            // Uses the holder's display name, or the configured name when the holder has none.
            info.Name.ExpressionString = holder.DisplayName ?? m_display;
            // Same moniker form as ShowSymbol: element hierarchical name, a dot, then the display
            // name as configured.
            info.UniqueSymbolMoniker = (element != null ? element.HierarchicalName : string.Empty) + "." + m_display;
            return popupContainer.RequestShowPopup(info);
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write(m_display);
        }

        public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);
            m_display = r.ReadString();
        }

        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlElement node = (XmlElement)(nodeIn.Name == "ShowDisplay" ? nodeIn : nodeIn.AppendChild(doc.CreateElement("ShowDisplay")));
            base.Save(doc, node, eFormat);
            node.SetAttribute("Display", m_display);
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            XmlElement element = node as XmlElement;
            if (element != null)
            {
                // A missing attribute gives an empty display, and Execute then does nothing.
                m_display = element.GetAttribute("Display");
            }
        }
    }
}
