using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// Only Flat survives a round trip. Popup and System read as ThreeD, and ThreeD writes back as
    /// Standard. For example, Popup becomes ThreeD, which becomes Standard.
    /// </summary>
    internal class aaFlatStyleConverter
    {

        internal static aaFlatStyle ToaaFlatStyle(FlatStyle style)
        {
            if (style == FlatStyle.Flat)
            {
                return aaFlatStyle.Flat;
            }
            return aaFlatStyle.ThreeD;
        }

        internal static FlatStyle ToFlatStyle(aaFlatStyle style)
        {
            if (style == aaFlatStyle.Flat)
            {
                return FlatStyle.Flat;
            }
            return FlatStyle.Standard;
        }

    }

    /// <summary>
    /// Summary description for aaCheckBox.
    /// </summary>
    public class aaCheckBox : aaCommonControl, ITextElement, IKeyFilter
    {
        /// <summary>
        /// While either flag is set, a caption change skips UpdateDefaultFont.
        /// </summary>
        internal bool m_savingGraphicElementData;
        internal bool m_settingLocalizedContent;
        /// <summary>
        /// This holds the caption as given. The control text has each &amp; doubled.
        /// </summary>
        private string m_strCaption = string.Empty;

        #region Public Properties
        /// <summary>
        /// Get the enumerated type of this object, which
        /// can be used to switch through and determine the 
        /// actual type of this object
        /// </summary>
        public override aaGraphicElementType Type { get { return aaGraphicElementType.CheckBox; } }

        /// <summary>
        /// Get the required animation,
        /// Provided by each element so that
        /// on conversion, it can be added to newly
        /// generated element
        /// </summary>
        public override aaAnimationType RequiredAnimation
        {
            get
            {
                return aaAnimationType.CheckBox;
            }
        }

        #endregion

        /// <summary>
        /// Create the actual windows control to be used as the visible 
        /// surface of this virtual control.
        /// </summary>
        /// <returns>Control</returns>
        protected override Control CreateControl()
        {
            // Standard reads back through aaFlatStyleConverter as ThreeD, which matches the
            // ControlStyle default.
            return new CheckBox { FlatStyle = FlatStyle.Standard };
        }



        #region Event overrides

        /// <summary>
        /// Event that gets raised when the value property changes.
        /// </summary>
        internal override event System.EventHandler ValueChanged;

        #endregion

        /// <summary>
        /// Initializes the virtual control and wires up UI events
        /// that need to be fired to the application running in runtime mode.
        /// </summary>
        /// <param name="p_parentContainer"></param>
        /// <param name="p_owningContainer"></param>
        /// <param name="p_sharedAmbientData"></param>
        /// <returns></returns>
        public override bool Initialize(aaGraphicContainer p_parentContainer,
                                        aaGraphicContainer p_owningContainer,
                                        aaSharedAmbientData p_sharedAmbientData,
                                        bool p_UILess)
        {

            // See if the base class needs to do anything first.
            if (!base.Initialize(p_parentContainer,
                                 p_owningContainer,
                                 p_sharedAmbientData,
                                 p_UILess))
            {
                return false;
            }

            // Initialize any stuff for this class and its control.
            // UI Events that need to be fired to the application running in 
            // runtime mode. This prevents unneccessyry events from firing and
            // causing the applicaton from running event handlers in debug/design
            // mode.
            if (m_control != null && m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {

                ((CheckBox)m_control).CheckedChanged += new EventHandler(OnCheckedChanged);

            }

            return true;
        }

        /// <summary>
        /// Unitializes the virtual control and removes any UI eventing related
        /// to this controls application integration when running in runtime mode.
        /// </summary>
        public override void Uninitialize()
        {
            // Unwire any stuff we wired up for this class for runtime when necessary.
            if (m_control != null && m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                ((CheckBox)m_control).CheckedChanged -= new EventHandler(OnCheckedChanged);

            }

            // Handler removal uses the same Runtime test as Initialize, so the two conditions must
            // stay in step.
            base.Uninitialize();
        }

        /// <summary>
        /// Get or Set the name of the control. This name must be unique in that
        /// no other control can contain this value as their name.
        /// </summary>
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;

                // Update the caption property to match the control name
                // when our go is in designmode and dont if the 
                // caption is already set.
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design &&
                    ((m_strCaption == null) || (m_strCaption.Length == 0)))
                {
                    // SetCaption bypasses the Caption setter, so no property-value-changed
                    // notification or UpdateDefaultFont happens here. Only OnPropsChanged is
                    // raised.
                    SetCaption(base.Name);
                    OnPropsChanged();
                }
            }
        }

        private void SetCaption(String caption)
        {
            // Without a control, the caption is not stored at all.
            if (m_control != null)
            {
                m_strCaption = caption;
                // Doubling & makes WinForms show it literally instead of as a mnemonic. For
                // example, "A&B" displays as A&B, not AB with B underlined.
                m_control.Text = (m_strCaption != null) ? m_strCaption.Replace("&", "&&") : String.Empty;
            }
        }

        #region ITextSubstitution Members

        /// <summary>
        /// Gets the references that need substituion when
        /// the ConfigureSystem() method is called base off
        /// the type requested.
        /// </summary>
        /// <param name="ReferenceList"></param>
        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList)
        {
            // Do we need some Text substitutions?
            if ((ReferenceList.RequestType & TextSubstitutionRequestType.Text) != 0)
            {
                // Text returns Caption, so this substitutes the caption string.
                ReferenceList.AddTextString(Text, this);
            }

            if ((ReferenceList.RequestType & TextSubstitutionRequestType.Tag) != 0)
            {
                // Tag references are collected by the base class.
                base.GetConfiguredReferences(ref ReferenceList);
            }

        }

        #endregion

        #region ITextElement Members

        /// <summary>
        /// Get or set the text value of the checkbox caption. This 
        /// property is actually covered by the base Caption property. 
        /// This property simply returns it and provides the correct 
        /// signature which is needed in order to take part in the text 
        /// transformation process. (see TextElementManager::ApplyTextTransform() method
        /// for more details).
        /// </summary>
        [Browsable(false)]
        public String Text
        {
            get
            {
                return Caption;
            }
            set
            {
                Caption = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether this object has had its text itemm
        /// value changed or not.
        /// </summary>
        [Browsable(false)]
        public bool IsTextValueChanged
        {
            get
            {
                // This is always false, and the setter ignores its value.
                return false;
            }
            set
            {

            }
        }

        #endregion

        #region Property Descriptions

        /// <summary>
        /// Gets or sets the checkbos caption
        /// </summary>
        [aaLocalizedDescription("CheckBox.Caption")]
        [aaLocalizedCategory("Category.Text")]
        public String Caption
        {
            get
            {
                return m_strCaption;
            }
            set
            {
                // Without a control, the value is only stored, with no change notification and no
                // font update.
                if (m_control != null)
                {
                    if (m_strCaption != value)
                    {
                        // check for null values
                        if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                        {
                            // Design-mode listeners receive the new value, then the old one,
                            // before the control is updated.
                            m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Caption, value, m_strCaption);
                        }

                        SetCaption(value);
                        if (!m_savingGraphicElementData &&
                            !m_settingLocalizedContent)
                        {
                            UpdateDefaultFont();

                        }
                        OnPropsChanged();
                    }



                }
                else
                    m_strCaption = value;
            }
        }

        /// <summary>
        /// Get or set the flat style setting of the control border
        /// </summary>

        [aaLocalizedCategory("Category.Appearance")]
        [DefaultValue(aaFlatStyle.ThreeD)]
        [aaLocalizedDescription("CheckBox.ControlStyle")]

        public aaFlatStyle ControlStyle
        {

            get
            {
                if (m_control == null)
                {
                    // Without a control, ThreeD is reported, and the setter ignores any value.
                    return aaFlatStyle.ThreeD;
                }

                return aaFlatStyleConverter.ToaaFlatStyle(((ButtonBase)m_control).FlatStyle);
            }

            set
            {
                if (m_control != null)
                {
                    aaFlatStyle oldval = aaFlatStyleConverter.ToaaFlatStyle(((ButtonBase)m_control).FlatStyle);
                    
                    // The comparison is made after conversion. Setting ThreeD while the control is
                    // Popup therefore counts as no change and leaves Popup in place.
                    if (oldval != value)
                    {
                        // check for null values
                        if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ControlStyle, value, oldval);
                        }
                        ((ButtonBase)m_control).FlatStyle = aaFlatStyleConverter.ToFlatStyle(value);
                        OnPropsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the checked state of the checkbox along with
        /// expression is wired to the CheckedProperty of the control automatically 
        /// if one is provided by the end user. This also enables the "Checked" property
        /// to be accessible/allowed to be set for expression in runtime mode.
        /// </summary>
        [aaLocalizedDescription("CheckBox.Checked")]
        [aaLocalizedCategory("Category.Appearance")]
        [aaRuntimeProperty(true)]
        [DefaultValue(false)]
        public Boolean Checked
        {
            get
            {
                if (m_control == null)
                {
                    return false;
                }

                return ((CheckBox)m_control).Checked;
            }
            set
            {
                if (m_control != null)
                {
                    bool currentChecked = ((CheckBox)m_control).Checked;
                    // Setting the current state again raises no notification and no
                    // OnPropsChanged.
                    if (currentChecked != value)
                    {
                        if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Checked, value, currentChecked);
                        }

                        ((CheckBox)m_control).Checked = value;
                        OnPropsChanged();

                    }
                }
            }
        }

        #endregion

        #region Convenience 

        /// <summary>
        /// Get or Set the "value" of the control. This is sometimes needed when 
        /// connecting generic controls to their specific implmentations. 
        /// </summary>
        public override Object Value
        {
            get
            {
                return Checked;
            }
            set
            {
                bool checkedVal = false;
                try
                {
                    // Convert.ToBoolean accepts true, "True", 1 or 0, and null gives false. A
                    // value it cannot convert, such as "yes", is logged and leaves Checked
                    // unchanged.
                    checkedVal = Convert.ToBoolean(value);
                }
                catch
                {
                    Diagnostics.Logger.LogWarning(String.Format("Unable to convert {0} to boolean in {1}", value, Name));
                    return;
                }

                Checked = checkedVal;
            }
        }
        #endregion

        #region Support UI Events

        /// <summary>
        /// Event handler wired to the checked changed event of the underlying control. This
        /// raises the ValueChanged event and, in runtime mode, posts updates of the
        /// Value and Checked properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCheckedChanged(Object sender, EventArgs e)
        {
            // The handler is wired only in runtime mode, so this event does not fire in design
            // mode.
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }

            if (m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                // Value is posted before Checked.
                if (HasRuntimePropertyMgr)
                {
                    // Post an update of the Value properity (updates ObservedValueColor) and the Checked property.
                    RuntimePropertyMgr.OnPropertyValueChanged("Value");
                    RuntimePropertyMgr.OnPropertyValueChanged("Checked");
                }
            }
        }

        #endregion

        #region Saving and Loading

        /// <summary>
        /// Called to save the control specific properties. It's assumed the base
        /// class saving has already taken place.
        /// </summary>
        protected override void SaveControlProperties(System.IO.BinaryWriter w)
        {
            // A null caption is written as an empty string and loads back as "".
            if (m_strCaption != null)
            {
                w.Write(m_strCaption);
            }
            else
            {
                w.Write("");
            }

            // The write order is caption, FlatStyle name (for example "Standard") and then
            // Checked. LoadControlProperties reads in the same order, and both need m_control.
            w.Write(((ButtonBase)m_control).FlatStyle.ToString());
            w.Write(((CheckBox)m_control).Checked);

        }

        /// <summary>
        /// Called to load the control specific properties. It's assumed the 
        /// base class loading has already taken place.
        /// </summary>
        /// <param name="r"></param>
        protected override void LoadControlProperties(System.IO.BinaryReader r, UInt32 graphicVersion)
        {
            // The caption is assigned directly, so it is kept even when there is no control to
            // show it.
            m_strCaption = r.ReadString();
            SetCaption(m_strCaption);

            // With no control, the style and checked values are not read from the stream.
            if (m_control != null)
            {
                ((ButtonBase)m_control).FlatStyle = (FlatStyle)Enum.Parse(typeof(FlatStyle), r.ReadString(), true);
                ((CheckBox)m_control).Checked = r.ReadBoolean();
            }
        }

        /// <summary>
        /// Called to load the control specific properties of version 99.
        /// </summary>
        protected override void LoadControlVersion99(System.IO.BinaryReader r, UInt32 graphicVersion)
        {
            // Unlike LoadControlProperties, all three values are read even without a control, and
            // only applying them depends on m_control.
            base.LoadControlVersion99(r, graphicVersion);

            String caption = r.ReadString();
            if (m_control != null)
            {
                SetCaption(caption);
            }

            // Enum.Parse is case-insensitive here, so "flat" and "Flat" both load as
            // FlatStyle.Flat.
            FlatStyle flatStyle = (FlatStyle)Enum.Parse(typeof(FlatStyle), r.ReadString(), true);
            if (m_control != null)
            {
                ((ButtonBase)m_control).FlatStyle = flatStyle;
            }

            Boolean isChecked = r.ReadBoolean();
            if (m_control != null)
            {
                ((CheckBox)m_control).Checked = isChecked;
            }

            // Listeners are notified once, after all three values are applied.
            OnPropsChanged();

        }
        public bool IsInputKey(Keys keydata, Keys modifiers)
        {
            // in a popup menu this needs to return true if the element has focus within a popup menu or the parent container does not have a 
            // character event.
            if (keydata == Keys.Space)
            {
                // Space is claimed only while the box is hovered or nothing in the container is
                // highlighted. Every other key is left to the container.
                if (m_graphicElementState == aaGraphicElementState.Hover ||
                    m_container.GetHilightedGraphicElement() == null)
                {
                    return true;
                }
            }
            return false;
        }


        #endregion
    }
}
