/*
 * Shows a group of radio buttons inside an aaRadioPanel whose items come from the element's radio
 * button group animation. Outside runtime mode, Initialize hooks the parent container's animation
 * state event and the animation's ItemListChanged event; each list change makes UpdateItems
 * rebuild the buttons from the sorted items, storing each aaListItem in the button's Tag. Value
 * and SelectedValue read and set the checked button by matching Tag values, and a newly checked
 * button raises ValueChanged and, at runtime, property change notices. Layout and flat style are
 * stored as enum names in the settings block handled by aaCommonControl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;

using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibrary.CommonControls;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    #region aaRadioButtonGroup
    public class aaRadioButtonGroup : aaCommonControl, IaaItemListControl, IKeyFilter
    {
        /// <summary>
        /// Animation whose item list this group currently follows; kept so its handler can be
        /// removed before switching to another animation or on Uninitialize.
        /// </summary>
        private aaRadioButtonGroupAnimation m_animationDefault;

        #region Constructor and Destructor

        internal aaRadioButtonGroup()
        {
            m_type = aaGraphicElementType.RadioButtonGroup;
        }
        #endregion Constructor and Destructor


        #region Properties

        [aaLocalizedDescription("RadioButton.Layout")]
        [aaLocalizedCategory("Category.Appearance")]
        [System.ComponentModel.DefaultValue(aaLayoutStyle.Vertical)]
        public aaLayoutStyle Layout
        {
            get
            {
                if (m_control != null)
                {
                    // Without a control the getter reports Vertical and the setter does nothing.
                    return ((aaRadioPanel)m_control).LayoutStyle;
                }

                return aaLayoutStyle.Vertical;
            }

            set
            {
                if (m_control != null)
                {
                    // Assigning the current value is a no-op: no container notice and no
                    // OnPropsChanged.
                    if (((aaRadioPanel)m_control).LayoutStyle != value)
                    {
                        // In design mode the container receives the new and old values before the
                        // change is applied, while the panel still holds the old layout.
                        if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(
                                this,
                                aaPropertyName.Layout,
                                value,
                                ((aaRadioPanel)m_control).LayoutStyle);
                        }
                            
                        ((aaRadioPanel)m_control).LayoutStyle = value;

                        OnPropsChanged();
                    }
                        
                }
            }
        }
        [aaLocalizedDescription("RadioButton.ControlStyle")]
        [System.ComponentModel.DefaultValue(aaFlatStyle.ThreeD)]
        [aaLocalizedCategory("Category.Appearance")]
        public aaFlatStyle ControlStyle
        {
            get
            {
                if (m_control != null)
                {
                    return aaFlatStyleConverter.ToaaFlatStyle(((aaRadioPanel)m_control).FlatStyle);
                }

                return aaFlatStyle.ThreeD;
            }

            set
            {
                if (m_control != null)
                {
                    // The panel stores a WinForms FlatStyle; the comparison and the design-mode
                    // notice use the aaFlatStyle form produced by the converter.
                    aaFlatStyle flatStyle = aaFlatStyleConverter.ToaaFlatStyle(((aaRadioPanel)m_control).FlatStyle);
                    if (flatStyle != value)
                    {
                        if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(this,
                                aaPropertyName.ControlStyle,
                                value,
                                flatStyle);
                        }
                        
                        ((aaRadioPanel)m_control).FlatStyle = aaFlatStyleConverter.ToFlatStyle(value);

                        OnPropsChanged();
                    }
                }

            }
        }

        
        [Browsable(false)]
        [aaLocalizedDescription("GraphicElement.RadioGroup.CountDescription")]
        [aaRuntimePropertyAttribute(true)]
        public int Count
        {
            get
            {
                if (m_control != null)
                {
                    return m_control.Controls.Count;
                }

                // -1 marks that no control exists, distinct from 0 for a control with no buttons.
                return -1;
            }
        }

        #endregion Properties

        #region Methods

        protected override Control CreateControl()
        {
            // New panels start vertical with the standard WinForms flat style.
            return new aaRadioPanel() { LayoutStyle = aaLayoutStyle.Vertical, FlatStyle = FlatStyle.Standard };
        }

        #endregion Methods

        #region IaaGraphicElement Members


        public override aaGraphicElementType Type
        {
            get
            {
                return aaGraphicElementType.RadioButtonGroup;
            }
        }


        #endregion

        #region IaaCommonControlBase Members

        //Event that fires up when the control's value chagnes
        internal override event EventHandler ValueChanged;

        #endregion


        #region IaaControlBase Members



        public override aaAnimationType RequiredAnimation
        {
            get
            {
                return aaAnimationType.RadioButtonGroup;
            }
        }

        public override object Value
        {
            get
            {
                // Getting and setting both go through SelectedValue, so Value shares its matching
                // rules.
                return (SelectedValue);
            }
            set
            {
                SelectedValue = value;
            }
        }

        [aaRuntimePropertyAttribute(true)]
        [aaLocalizedDescription("GraphicElement.RadioGroup.SelectedValueDescription")]
        [Browsable(false)]
        public object SelectedValue
        {
            get
            {
                if (m_control != null)
                {
                    // Each child is cast to RadioButton and its Tag to aaListItem; the first
                    // checked button supplies the value, and null means none is checked or there
                    // is no control.
                    foreach (System.Windows.Forms.RadioButton button in m_control.Controls)
                    {
                        if (button.Checked)
                        {
                            return ((aaListItem)(button.Tag)).Value;
                        }
                    }
                }
                
                return null;
            }

            set
            {
                if (m_control != null)
                {
                    System.Windows.Forms.RadioButton oldButton = null;
                    System.Windows.Forms.RadioButton newButton = null;

                    foreach (System.Windows.Forms.RadioButton button in m_control.Controls)
                    {
                        if (button.Checked)
                        {
                            oldButton = button;
                        }

                        // Values are compared with CompareDotNetValues rather than Equals; if
                        // several items match, the last one is chosen.
                        if (aaWinCCTypeConverter.CompareDotNetValues(((aaListItem)(button.Tag)).Value, value))
                        {
                            newButton = button;
                        }
                    }

                    // Nothing happens when the requested value already belongs to the checked
                    // button, or when no button is checked and none matches.
                    if (oldButton != newButton)
                    {
                        if (oldButton != null)
                        {
                            // Unchecking fires CheckedChanged, but OnCheckedChanged ignores
                            // buttons that became unchecked.
                            oldButton.Checked = false;
                        }
                        
                        if (newButton != null)
                        {
                            // Checking fires this button's CheckedChanged, which raises the value
                            // change through OnCheckedChanged, so no direct call is needed here.
                            newButton.Checked = true;
                        }
                        else
                        {
                            // No button matches, so the selection was only cleared and no
                            // CheckedChanged with Checked true follows; the change is raised here.
                            // Example: items valued 1 and 2 with 2 checked, setting 5 unchecks 2
                            // and raises one notification.
                            OnSelectedValueChanged();
                        }
                    }
                }
            }
        }
        #endregion


        #region IaaLeafElementClient implementation

        public override bool Initialize(aaGraphicContainer p_parentContainer, aaGraphicContainer p_owningContainer, aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
        {
            if (base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess))
            {
                // Animation handlers are attached only outside runtime mode; at runtime this
                // method attaches none.
                if (m_container != null && m_container.DesignMode != aaDesignMode.Runtime)
                {
                    ParentContainer.GraphicElementAnimationStateChanged += new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
                    SetupListChangeEvent();
                }

                return true;
            }

            return false; 
        }

        public override void Uninitialize()
        {
            if (m_container != null && m_container.DesignMode != aaDesignMode.Runtime)
            {
                // Removing a new delegate instance works because delegates compare by target and
                // method; this mirrors Initialize under the same mode check.
                ParentContainer.GraphicElementAnimationStateChanged -= new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
                RemoveListChangedEvent();
            }

            base.Uninitialize();
        }

        #endregion

        #region Control Event Handler
       
        void OnCheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton button = sender as System.Windows.Forms.RadioButton;
            // Only the newly checked button reports, so one selection change raises one
            // notification even though the previously checked button also fires CheckedChanged.
            if (button.Checked)
            {
                OnSelectedValueChanged();
            }
        }

        void OnSelectedValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }

            // Raise a QS event.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr)
            {
                RuntimePropertyMgr.OnPropertyValueChanged("Value");
                RuntimePropertyMgr.OnPropertyValueChanged("SelectedValue");
            }
        }

        #endregion


        #region Save and Load

        protected override void SaveControlProperties(BinaryWriter w)
        {
            // Enum names are written as strings, and both load paths parse them back by name,
            // ignoring case.
            w.Write(((aaRadioPanel)m_control).LayoutStyle.ToString());
            w.Write(((aaRadioPanel)m_control).FlatStyle.ToString());
        }

        protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
        {
            // With no control nothing is read; the caller hands over a private stream holding only
            // this block, so the outer stream stays aligned.
            if (m_control != null)
            {
                ((aaRadioPanel)m_control).LayoutStyle = (aaLayoutStyle)Enum.Parse(typeof(aaLayoutStyle), r.ReadString(), true);
                ((aaRadioPanel)m_control).FlatStyle = (FlatStyle)Enum.Parse(typeof(FlatStyle), r.ReadString(), true);
            }
        }

        protected override void LoadControlVersion99(BinaryReader r, uint graphicVersion)
        {
            base.LoadControlVersion99(r, graphicVersion);

            // Both strings are read even without a control, because in this format they sit inline
            // in the main stream and skipping them would misalign everything read after.
            String layoutStyle = r.ReadString();
            if (m_control != null)
            {
                ((aaRadioPanel)m_control).LayoutStyle = (aaLayoutStyle)Enum.Parse(typeof(aaLayoutStyle), layoutStyle, true);
            }
                    
            // An unknown name makes Enum.Parse throw, and nothing in this method catches it.
            FlatStyle flatStyle = (FlatStyle)Enum.Parse(typeof(FlatStyle), r.ReadString(), true);  
            if (m_control != null)
            {
                ((aaRadioPanel)m_control).FlatStyle =flatStyle;
            }

            // Local Properties Updated.
            OnPropsChanged();
        }
        
        #endregion Save and Load

        #region Update Control

        public void UpdateItems(aaListItem[] items)
        {
            if (m_control == null)
            {
                return;
            }

            // The selection is captured before the buttons are replaced so it can be restored at
            // runtime.
            object oldValue = this.Value;

            m_control.SuspendLayout();

            // Remove original control.
            Control[] oldControls = new Control[m_control.Controls.Count];
            // Children are copied to an array first, since disposing a control removes it from its
            // parent's Controls collection and would change the collection while it is enumerated.
            m_control.Controls.CopyTo(oldControls, 0);
            foreach (Control c in oldControls)
            {
                if (c != null)
                {
                    c.Dispose();
                }
            }
            m_control.Controls.Clear();

            // Update Radio Buttons.
            if (items != null)
            {
                foreach (aaListItem item in items)
                {
                    System.Windows.Forms.RadioButton button = new System.Windows.Forms.RadioButton();
                    button.Tag = item;
                    string caption = item.Caption;
                    if (caption == null)
                    {
                        caption = string.Empty;
                    }
                    else
                    {
                        // A single ampersand would be taken as a mnemonic marker, so it is doubled
                        // to show literally: R&D becomes R&&D and displays as R&D.
                        caption = caption.Replace("&", "&&");
                    }

                    button.Text = caption ;

                    ((aaRadioPanel)m_control).AddButton(button);

                    // The handler is attached after AddButton, so any CheckedChanged raised while
                    // adding is not seen.
                    button.CheckedChanged += new EventHandler(OnCheckedChanged);
                }
            }

            m_control.ResumeLayout(true);

            // At runtime the old selection is re-applied through the Value setter by matching
            // values among the new items; outside runtime the rebuild is reported as a property
            // change instead.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                this.Value = oldValue;
            }
            else
            {
                // Local Properties Updated.
                OnPropsChanged();
            }
        }

        void OnAnimationItemListChanged(object sender, EventArgs e)
        {
            // The sender is cast to aaRadioButtonGroupAnimation; SetupListChangeEvent subscribes
            // this handler only on such animations.
            UpdateItems(((aaRadioButtonGroupAnimation)sender).SortedItems);
        }

        void SetupListChangeEvent()
        {
            if (m_animationDefault != null)
            {
                // Unsubscribing the previous animation first keeps repeated calls, one per
                // animation state change, from leaving duplicate or stale handlers.
                m_animationDefault.ItemListChanged -= new EventHandler(OnAnimationItemListChanged);
            }

            m_animationDefault = Animations[RequiredAnimation] as aaRadioButtonGroupAnimation;

            if (m_animationDefault != null)
            {
                // Buttons are built from the current items at once, then kept in step through
                // ItemListChanged.
                UpdateItems(m_animationDefault.SortedItems);

                m_animationDefault.ItemListChanged += new EventHandler(OnAnimationItemListChanged);
            }
        }

        void RemoveListChangedEvent()
        {
            if (m_animationDefault != null)
            {
                m_animationDefault.ItemListChanged -= new EventHandler(OnAnimationItemListChanged);
            }
        }

        void OnGraphicElementAnimationStateChanged(aaGraphicElement graphicElement, aaAnimationsState newState)
        {
            // The state event comes from the parent container and can name any element in it, so
            // only changes to this element re-bind the list.
            if (graphicElement == this)
            {
                SetupListChangeEvent();
            }
        }
        #endregion Update Control

        #region IKeyFilter Members

        public bool IsInputKey(Keys keydata, Keys modifiers)
        {
            // Reports false for every key and modifier combination.
            return false;
        }

        #endregion
    }
    #endregion aaRadioButtonGroup
    
}
