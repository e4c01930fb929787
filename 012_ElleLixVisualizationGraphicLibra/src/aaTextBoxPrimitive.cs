using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml;

using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.QuickScript.QuickScriptCompiler;
using ElleLix.QuickScript.QuickScriptCompiler.Tokens;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// TextBox primitive
    /// </summary>
    public class aaTextBoxPrimitive : aaWindowBasePrimitive, ITextElement, IFontElement, IElementContextMenu, IElementTooltip, IElementBlink
    {
        #region internal variables
        internal aaColor m_textColor;
        internal aaColor m_fillColor;
        internal aaColor m_lineColor;

        internal aaFill m_textFill;
        internal aaFill m_fillArea;
        internal aaLineJustify m_linePos;
        internal aaFont m_aaFont;
        internal aaLineType m_dashStyle;
        internal string m_text;
        /// <summary>
        /// Starts false here, but SetDefaultValues sets it to true; see the note there.
        /// </summary>
        internal bool m_textValueChanged = false;

        internal aaBlinkSpeed m_blinkSpeed;

        internal bool m_hasElementContextMenu = false;
        internal bool m_showElementContextMenu;
        internal string m_elementContextMenu;
        internal bool m_hasElementTooltip = false;
        internal string m_elementTooltip;

        internal Color m_defaultTextColor;
        internal Color m_defaultFillColor;
        internal Color m_defaultLineColor;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public aaTextBoxPrimitive()
            : base()
        {
            // Every default, including size, colours and font, comes from SetDefaultValues.
            SetDefaultValues();
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Deserialize the aaTextBoxPrimtive element
        /// </summary>
        /// <param name="element">Xml element</param>
        /// <param name="strXmlFilePath">The path to the Xml file to relative the path</param>
        /// <param name="generateNewIds">Boolean to indicate if new Ids should be created for the element and its animations</param>
        /// <returns>aaGraphicTextBoxPrimitive primitive</returns>
        public static aaTextBoxPrimitive ConstructFromXmlElement(XmlElement element, string strXmlFilePath,
                                                                                            bool generateNewIds)
        {
            aaTextBoxPrimitive primitive = new aaTextBoxPrimitive();

            // The new primitive starts from the defaults and is then overwritten by what the XML
            // holds.
            primitive.LoadElementFromXmlElement(element, strXmlFilePath, generateNewIds);

            return primitive;
        }

        #endregion

        

        #region ICopy

        /// <summary>
        /// Copies a text primitive.
        /// </summary>
        /// <returns>a copy of the original text primitive</returns>
        public override aaPrimitive Copy()
        {
            aaTextBoxPrimitive textBox = new aaTextBoxPrimitive();
            textBox.CopyFields(this);
            textBox.m_aaFont = m_aaFont;
            textBox.m_syncToText = m_syncToText;
            textBox.m_text = m_text;
            textBox.m_hasElementContextMenu = m_hasElementContextMenu;
            textBox.m_showElementContextMenu = m_showElementContextMenu;
            // string.Clone returns the same instance. The menu text is copied only when the source
            // has a context menu; otherwise the copy gets null even if the source still holds
            // text.
            if (HasElementContextMenu)
                textBox.m_elementContextMenu = (string)m_elementContextMenu.Clone();
            else
                textBox.m_elementContextMenu = null;
            textBox.m_hasElementTooltip = m_hasElementTooltip;
            // Same rule as the context menu: without the tooltip flag the copy gets no tooltip
            // text.
            if (HasElementTooltip)
                textBox.m_elementTooltip = (string)m_elementTooltip.Clone();
            else
                textBox.m_elementTooltip = null;
            
            textBox.m_blinkSpeed = m_blinkSpeed;

            textBox.m_defaultTextColor = m_defaultTextColor;
            textBox.m_defaultFillColor = m_defaultFillColor;
            textBox.m_defaultLineColor = m_defaultLineColor;

            return textBox;
        }
        #endregion



        #region ITextElement interface
        /// <summary>
        /// This property provides a way yo identify what element this is
        /// </summary>
        public aaGraphicElementType Type
        {
            get { return aaGraphicElementType.TextBox; }
        }

        /// <summary>
        /// This routine is used for determining where the text is positioned based upon the
        /// paragraph of a multi-line edit at runtime (or in the editor)
        /// </summary>
        public List<aaLocaleItem> GetZ {get{return null;}}

        /// <summary>
        /// This routine is used as a part of the interface for the text element property (which is basically a static element
        /// at runtime
        /// </summary>
        public string Text
        {
            set
            {
                //If we are in configure mode, don't send update to animation mode
                //Only send updates when controls are moved via animations
                {
                    if (aaUtil.UpdateString(ref m_text, value))
                    {
                        // Any change of text refits the height to PreferredHeight.
                        Height = PreferredHeight;
                        m_textValueChanged = true;
                    }
                }
            }
            get { return m_text; }
        }

        public bool IsTextValueChanged
        {
            get { return m_textValueChanged; }
            set { m_textValueChanged = value; }
        }

        /// <summary>
        /// Hierarchical element id for this primitive
        /// </summary>
        public string HierarchicalElementIDFromTopMostSymbol
        {
            get { return m_hierarchicalElementIDFromTopMostSymbol; }
        }
        #endregion
        

        /// <summary>
        /// Serializes the aaGraphicTextBoxPrimitive object to an XmlElement
        /// </summary>
        /// <param name="graphicXmlDocument">XmlDocument the we are saving to</param>
        /// <param name="strXmlFilePath">Path to the graphic where the animation will be persisted</param>
        /// <returns>graphic primitive as an XmlElement</returns>
        public override XmlElement SaveVisualElementToXmlElement(XmlDocument graphicXmlDocument, string strXmlFilePath)
        {
            XmlElement textBoxPrimitiveElement = base.SaveVisualElementToXmlElement(graphicXmlDocument, strXmlFilePath);

			// Invariant culture keeps numbers in the font XML independent of the machine's
			// regional settings.
			StringWriter strWriter = new StringWriter(CultureInfo.InvariantCulture);

            using (XmlTextWriter writer = new XmlTextWriter(strWriter))
            {
                writer.Namespaces = false;
                writer.Formatting = Formatting.Indented;
                writer.IndentChar = ' ';
                // The font is written as a complete XML fragment and then stored as the text of
                // the Font node, so it is escaped text, not child elements; loading reads it back
                // through InnerText.
                this.m_aaFont.SaveFontToXMLNodeInsideElement(writer, "cFont");
            }

            XmlNode fontStorageNode = graphicXmlDocument.CreateElement("Font");
            fontStorageNode.InnerText = strWriter.ToString();

            textBoxPrimitiveElement.AppendChild(fontStorageNode);

            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "Text", m_text);
            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "IsTextValueChanged", m_textValueChanged);

            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "HasElementContextMenu", m_hasElementContextMenu);
            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "ShowElementContextMenu", m_showElementContextMenu);
            // ElementContextMenu is written only when the flag is set; loading reads it under the
            // same condition.
            if (HasElementContextMenu)
                aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "ElementContextMenu", m_elementContextMenu);

            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "HasElementTooltip", m_hasElementTooltip);
            if (HasElementTooltip)
                aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "ElementTooltip", m_elementTooltip);

            aaXml.aaXmlCreateFormattedElement(graphicXmlDocument, textBoxPrimitiveElement, "BlinkSpeed", m_blinkSpeed);

            return textBoxPrimitiveElement;
        }

        /// <summary>
        /// Loads data into this object from XML support
        /// </summary>
        /// <param name="element">XML element to load relevant data from</param>
        /// <param name="strXmlFilePath">Path to the graphic where the animation will be persisted</param>
        /// <param name="generateNewIds">bool flag to indicate if new Ids should be generated, in case of paste, copy</param>
        /// <returns></returns>
        public override bool LoadElementFromXmlElement(XmlElement element, string strXmlFilePath, bool generateNewIds)
        {
            // If the base load fails, nothing of this element is read and false is returned.
            if (!base.LoadElementFromXmlElement(element, strXmlFilePath, generateNewIds))
                return false;
            
            // The stored font text is wrapped back into a Font element so it parses as one XML
            // fragment.
            String fontNodeString = "\n<Font>";
            try{
                //Make sure that we have a Font child node in the element being loaded.
                fontNodeString = fontNodeString + ((element.SelectNodes("Font")).Item(0)).InnerText;
            }
            catch{
                //If the Font child node is not found, create a new one with the default
                //font attributes.  Needed to handle graphics generated with R84 and 
                //earlier releases.
                aaFont newFont = new aaFont();
                // The default font is written with the same writer settings as Save, so the
                // fragment parses the same way.
                String xml = "";
                StringWriter fontWriter = new StringWriter(CultureInfo.InvariantCulture);
                using (XmlTextWriter writer = new XmlTextWriter(fontWriter))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.IndentChar = ' ';
                    writer.Namespaces = false;
                    newFont.SaveFontToXMLNodeInsideElement(writer, "cFont");
                }
                xml = fontWriter.ToString();

                fontNodeString = fontNodeString + xml;
            }

            fontNodeString = fontNodeString + "\n</Font>";
            LoadFontFromFontXML(fontNodeString);

            aaXml.aaXmlReadFormattedElement(element, "Text", ref m_text);
            
            // Element context menu and tooltip are case sensitive - guarded to work around FS issue AA-9582
            aaXml.aaXmlReadFormattedElement(element, "HasElementContextMenu", ref m_hasElementContextMenu);
            // The flags are read before the texts because each text is read only when its flag is
            // set.
            aaXml.aaXmlReadFormattedElement(element, "ShowElementContextMenu", ref m_showElementContextMenu);
            if (HasElementContextMenu)
                aaXml.aaXmlReadFormattedElement(element, "ElementContextMenu", ref m_elementContextMenu);

            aaXml.aaXmlReadFormattedElement(element, "HasElementTooltip", ref m_hasElementTooltip);
            if (HasElementTooltip)
                aaXml.aaXmlReadFormattedElement(element, "ElementTooltip", ref m_elementTooltip);

            aaXml.aaXmlReadFormattedElement(element, "BlinkSpeed", ref m_blinkSpeed);

            // SyncToText is read only when this check passes and the sync flag is on while the
            // sync operation did not succeed; the flag is cleared first and then read from the
            // XML.
            if (ElleLix.Utilities.AssemblyHelper.IsCarbideAssemblyV2Valid(false))
            {
                if (this.m_syncToText == true && this.IsSyncToTextOperationSuccess == false)
                {
                    this.m_syncToText = false;
                    aaXml.aaXmlReadFormattedElement(element, "SyncToText", ref m_syncToText);
                }
            }

            return true;
        }

        /// <summary>
        /// Sets default values for a new textbox instance.
        /// </summary>
        protected override void SetDefaultValues()
        {
            // m_textValueChanged must be set to true in order to force graphic refresh when
            //  the empty textbox string gets updated when the translation import is done after
            //  inserting the textbox in the graphic.
            m_textValueChanged = true;
            m_fillStyle = aaFillStyle.HatchFill;
            base.SetDefaultValues();
            // The default size is 40 units times the auto-size multiplier in each direction; a
            // multiplier of 2 gives an 80 by 80 box.
            Width = 40 * aaOptions.AutoSizeMultiplier;
            Height = 40 * aaOptions.AutoSizeMultiplier;

            m_fillColor.ChangeColorWithNamedColor(aaOptions.GraphicConfigurationDefaults.DefaultWindowFill);
            m_lineColor.ChangeColorWithNamedColor(aaOptions.GraphicConfigurationDefaults.DefaultWindowLine);
            m_textColor.ChangeColorWithNamedColor(aaOptions.GraphicConfigurationDefaults.DefaultWindowText);;

            // The defaults are captured after the named colours are applied, so they hold the
            // configured window colours.
            m_defaultFillColor = m_fillColor.Color;
            m_defaultLineColor = m_lineColor.Color;
            m_defaultTextColor = m_textColor.Color;

            // From and To get the same colour, so both fills start solid in the default colour.
            m_textFill.ColorFrom.Color = m_defaultTextColor;
            m_textFill.ColorTo.Color = m_defaultTextColor;

            m_fillArea.ColorFrom.Color = m_defaultFillColor;
            m_fillArea.ColorTo.Color = m_defaultFillColor;
            m_syncToText = false;
            m_blinkSpeed = aaBlinkSpeed.Slow;

            m_linePos = aaLineJustify.Inside;
            m_aaFont = aaOptions.GraphicConfigurationDefaults.DefaultFont;
            m_boundingRectsNeedUpdate = true;
        }

        /// <summary>
        /// Verifies the animation is allowed for textbox object.
        /// </summary>
        /// <returns>True if valid animation.</returns>
        protected override bool ValidateAnimation(aaGraphicElement p_graphicElement,
                                                aaAnimation p_animation,
                                                string p_strInvalidDirectionMsg)
        {
            bool bRet;

            // Width and Height animations are refused with the supplied message; every other
            // animation type is accepted.
            switch (p_animation.Type)
            {
                case aaAnimationType.Width:
                case aaAnimationType.Height:
                    aaAnimationsMessages.Instance.SetMessage(p_strInvalidDirectionMsg);
                    bRet = false;
                    break;
                default:
                    bRet = true;
                    break;
            }

            return bRet;
        }

        #region IFontElement interface

        /// <summary>
        /// This is used for determinine if the parents settings should override this elements settings
        /// during a DrawShape activity
        /// </summary>
        bool IFontElement.UseParentFont
        {
            // Explicit interface implementation, reachable only through an IFontElement reference.
            get { return m_useParentFont; }
            set { m_useParentFont = value; }
        }

        aaFont IFontElement.Font
        {
            get { return m_aaFont; }
            set { m_aaFont = value; }
        }
        #endregion



        #region IElementContextMenu Members

        /// <summary>
        /// Indicates whether or not the context menu attached to the element should
        /// mask the browser context menu when the element is right-clicked.
        /// </summary>
        public bool ShowElementContextMenu
        {
            get { return m_showElementContextMenu; }
            set { m_showElementContextMenu = value; }
        }

        /// <summary>
        /// Context menu handle.  Currently not used.
        /// </summary>
        public string ElementContextMenu
        {
            get { return m_elementContextMenu; }
            set { m_elementContextMenu = value; }
        }

        #endregion

        #region IElementTooltip Members

        /// <summary>
        /// Tooltip string
        /// </summary>
        public string Tooltip
        {
            get { return m_elementTooltip; }
            set { m_elementTooltip = value; }
        }

        #endregion

        #region IElementBlink Members

        /// <summary>
        /// Blinkspeed of element
        /// </summary>
        public aaBlinkSpeed BlinkSpeed
        {
            get { return m_blinkSpeed; }
            set { m_blinkSpeed = value; }
        }

        #endregion
    }
}
