using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Base of the elements that wrap a WinForms control (the common controls). The element keeps
    /// the control: at run time the control sits in the host window at the element's place and
    /// takes the input; in the editor it stays off screen and the element paints its image. Text
    /// colour, fill colour and font are the element's own style data, so the base save and load
    /// keep them; they are handed on to the control whenever they change.
    /// </summary>
    public abstract class aaControlBase : aaGraphicElement
    {
        /// <summary>
        /// The wrapped control; created by InitializeControl through CreateControl.
        /// </summary>
        protected internal Control m_control;

        /// <summary>
        /// The control's image as painted in the editor; dropped whenever a property changes.
        /// </summary>
        private Bitmap m_controlImage;

        protected override void InitializeStyles()
        {
            base.InitializeStyles();
            m_fillStyleData = new aaFillStyleData(this);
            m_fillStyleData.FillStyle = new aaFillStyle(new aaColor(SystemColors.Window));
            m_textStyleData = new aaTextStyleData(this);
            m_textStyleData.TextStyle = new aaFillStyle(new aaColor(SystemColors.ControlText));
        }

        /// <summary>
        /// A clone is made by saving and loading (Clone): the new element gets its control first,
        /// so the loaded settings reach it.
        /// </summary>
        protected override aaGraphicElement CreateElement()
        {
            aaControlBase clone = (aaControlBase)Activator.CreateInstance(GetType(), true);
            clone.InitializeControl(false);
            return clone;
        }

        /// <summary>
        /// Creates the control this element wraps.
        /// </summary>
        protected abstract Control CreateControl();

        /// <summary>
        /// A control takes its own animation (RequiredAnimation), the colour and percent-fill
        /// animations of its fill and text, and those that place, size, show, enable or explain
        /// an element.
        /// </summary>
        public override aaAnimationType SupportedAnimations
        {
            get
            {
                return RequiredAnimation | aaAnimationType.FillStyle | aaAnimationType.TextStyle | aaAnimationType.PercentFill |
                    aaAnimationType.Visibility | aaAnimationType.Disable | aaAnimationType.VerticalLocation |
                    aaAnimationType.HorizontalLocation | aaAnimationType.Height | aaAnimationType.Width |
                    aaAnimationType.Tooltip | aaAnimationType.ShowSymbol | aaAnimationType.HideSymbol | aaAnimationType.Events;
            }
        }

        protected virtual bool SupportsTextColor
        {
            get { return true; }
        }

        protected virtual bool SupportsFillColor
        {
            get { return true; }
        }

        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("Text.TextStyleDescription")]
        public virtual aaFillStyle TextColor
        {
            get { return m_textStyleData == null ? null : m_textStyleData.TextStyle; }
            set
            {
                if (m_textStyleData != null && value != null)
                {
                    m_textStyleData.TextStyle = value;
                    ApplyStyles();
                    OnPropsChanged();
                }
            }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public virtual aaFillStyle FillColor
        {
            get { return m_fillStyleData == null ? null : m_fillStyleData.FillStyle; }
            set
            {
                if (m_fillStyleData != null && value != null)
                {
                    m_fillStyleData.FillStyle = value;
                    ApplyStyles();
                    OnPropsChanged();
                }
            }
        }

        /// <summary>
        /// Creates the control (again, when recreate is set), gives it the element's bounds and
        /// styles, and at run time puts it into the host window.
        /// </summary>
        internal bool InitializeControl(bool recreate)
        {
            if (m_control != null)
            {
                if (!recreate)
                {
                    return true;
                }
                RemoveControlFromHost();
                m_control.Dispose();
                m_control = null;
            }

            try
            {
                m_control = CreateControl();
            }
            catch (Exception ex)
            {
                Logger.LogError("Unable to create the control of " + this.Name + "-" + ex.ToString());
                m_control = null;
            }
            if (m_control == null)
            {
                return false;
            }

            UpdateControlBounds();
            m_control.Enabled = m_enabled;
            ApplyStyles();
            ApplyFont();

            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && m_container.Host != null)
            {
                m_control.Visible = m_visible;
                m_container.Host.Controls.Add(m_control);
            }
            OnPropsChanged();
            return true;
        }

        public override void Uninitialize()
        {
            RemoveControlFromHost();
            base.Uninitialize();
        }

        public override void Dispose()
        {
            if (m_control != null)
            {
                RemoveControlFromHost();
                m_control.Dispose();
                m_control = null;
            }
            DropImage();
            base.Dispose();
        }

        private void RemoveControlFromHost()
        {
            if (m_control != null && m_control.Parent != null)
            {
                m_control.Parent.Controls.Remove(m_control);
            }
        }

        /// <summary>
        /// A property of the control changed: its image in the editor is painted again.
        /// </summary>
        protected void OnPropsChanged()
        {
            DropImage();
            if (m_container != null)
            {
                Invalidate();
            }
        }

        private void DropImage()
        {
            if (m_controlImage != null)
            {
                m_controlImage.Dispose();
                m_controlImage = null;
            }
        }

        /// <summary>
        /// The element's font changed (aaTextStyleData.Font): hands it to the control.
        /// </summary>
        internal void SetFontEx()
        {
            ApplyFont();
            PostFontChange();
            OnPropsChanged();
        }

        /// <summary>
        /// Lets a control adjust itself once it has a new font.
        /// </summary>
        protected virtual void PostFontChange()
        {
        }

        private void ApplyFont()
        {
            aaFont font = Font;
            if (m_control != null && font != null && font.Font != null)
            {
                m_control.Font = font.Font;
            }
        }

        private void ApplyStyles()
        {
            if (m_control == null)
            {
                return;
            }
            aaFillStyle text = TextColor;
            if (SupportsTextColor && text != null && !text.Color1.IsEmpty)
            {
                m_control.ForeColor = Color.FromArgb(255, text.Color1);
            }
            aaFillStyle fill = FillColor;
            if (SupportsFillColor && fill != null && !fill.Color1.IsEmpty)
            {
                m_control.BackColor = Color.FromArgb(255, fill.Color1);
            }
        }

        private void UpdateControlBounds()
        {
            if (m_control != null)
            {
                m_control.Bounds = new Rectangle((int)Math.Round(m_boundingRect.X), (int)Math.Round(m_boundingRect.Y),
                    Math.Max(1, (int)Math.Round(m_boundingRect.Width)), Math.Max(1, (int)Math.Round(m_boundingRect.Height)));
            }
        }

        protected override void RecalculateBounds_Internal(bool recalculateBaseBounds)
        {
            base.RecalculateBounds_Internal(recalculateBaseBounds);
            if (m_control != null && m_control.Bounds.Size != System.Drawing.Size.Round(new SizeF(m_boundingRect.Width, m_boundingRect.Height)))
            {
                DropImage();
            }
            UpdateControlBounds();
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                if (m_control != null && m_control.Parent != null)
                {
                    m_control.Visible = value;
                }
            }
        }

        /// <summary>
        /// A disabled element's control takes no input and looks disabled.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                if (m_control != null && m_control.Enabled != value)
                {
                    m_control.Enabled = value;
                    OnPropsChanged();
                }
            }
        }

        /// <summary>
        /// Reads what this class keeps after the element data: the styles are the element's own,
        /// so nothing more is read; they are handed to the control.
        /// </summary>
        protected virtual void LoadControl(BinaryReader binReader, uint graphicVersion)
        {
            ApplyStyles();
            ApplyFont();
            OnPropsChanged();
        }

        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            LoadControl(r, graphicVersion);
        }

        private const string XML_CONTROLSETTINGS = "ControlSettings";

        /// <summary>
        /// Writes the wrapped control's own settings; the same bytes as its binary block.
        /// </summary>
        protected virtual void SaveControlSettings(BinaryWriter w)
        {
        }

        /// <summary>
        /// Reads what SaveControlSettings wrote.
        /// </summary>
        protected virtual void LoadControlSettings(BinaryReader r, uint graphicVersion)
        {
        }

        /// <summary>
        /// The element node holds the common properties and, in a ControlSettings child, the
        /// control's own settings as the base64 text of their binary block.
        /// </summary>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlNode node = nodeIn.Name == RealNodeName ? nodeIn : nodeIn.AppendChild(doc.CreateElement(RealNodeName));
            base.Save(doc, node, eFormat);
            if ((eFormat & aaXMLFormat.NonLocalizable) == 0 || m_control == null)
            {
                return;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter w = new BinaryWriter(ms))
                {
                    SaveControlSettings(w);
                    w.Flush();
                    XmlNode settings = doc.CreateElement(XML_CONTROLSETTINGS);
                    settings.InnerText = Convert.ToBase64String(ms.ToArray());
                    node.AppendChild(settings);
                }
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            if (node == null || node.Name != RealNodeName)
            {
                return;
            }
            base.Load(node, graphicVersion);
            XmlNode settings = node.SelectSingleNode(XML_CONTROLSETTINGS);
            if (settings != null && m_control != null && settings.InnerText.Length > 0)
            {
                try
                {
                    using (BinaryReader r = new BinaryReader(new MemoryStream(Convert.FromBase64String(settings.InnerText))))
                    {
                        LoadControlSettings(r, graphicVersion);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Unable to load properties of control " + this.Name + "-" + ex.ToString());
                }
            }
            ApplyStyles();
            ApplyFont();
            OnPropsChanged();
        }

        /// <summary>
        /// Paints the control's image; at run time the control paints itself in the host.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && m_control != null && m_control.Parent != null)
            {
                return;
            }
            if (!m_visible && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                return;
            }

            Rectangle bounds = new Rectangle((int)Math.Round(m_boundingRect.X), (int)Math.Round(m_boundingRect.Y),
                Math.Max(1, (int)Math.Round(m_boundingRect.Width)), Math.Max(1, (int)Math.Round(m_boundingRect.Height)));
            if (m_control != null)
            {
                if (m_controlImage == null || m_controlImage.Size != bounds.Size)
                {
                    DropImage();
                    try
                    {
                        m_control.Size = bounds.Size;
                        m_controlImage = new Bitmap(bounds.Width, bounds.Height);
                        m_control.DrawToBitmap(m_controlImage, new Rectangle(Point.Empty, bounds.Size));
                    }
                    catch (Exception ex)
                    {
                        Logger.LogTrace("Unable to paint the control of " + this.Name + "-" + ex.Message);
                        DropImage();
                    }
                }
                if (m_controlImage != null)
                {
                    g.DrawImage(m_controlImage, bounds.Location);
                    return;
                }
            }

            // Without a control image the element shows its box in its fill colour.
            aaFillStyle fill = FillColor;
            using (Brush brush = new SolidBrush(fill != null && !fill.Color1.IsEmpty ? fill.Color1 : SystemColors.Window))
            {
                g.FillRectangle(brush, bounds);
            }
            g.DrawRectangle(SystemPens.ControlDark, bounds);
        }
    }
}
