using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Security.Permissions;
using System.ComponentModel;
using System.IO;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    public class aaComboBox : aaCommonControl, IaaItemListControl, IKeyFilter
    {
        #region Members
        aaComboBoxAnimation         m_animationDefault;     // Default Combox Animation
        object                      m_objValue;
        #endregion
        #region Construstor/Destructor

        /// <summary>
        /// Default constructor.  Do not use this explicitly.  aaGraphicLibrary.CreateGraphicElement is used to
        /// create all aaGraphicElement instances.
        /// </summary>
        internal aaComboBox()
            : base()
        {
            // Specifies the type of this control
            m_type = aaGraphicElementType.ComboBox;
        }

        /// <summary>
        /// This must be called to remove back-pointers to things that could prevent garbage collection.
        /// </summary>
        public override void Dispose()
        {
            // Remove Graphic events handler
            m_animationDefault = null;

            base.Dispose();
        }

        #endregion
       
        #region Properties

        /// <summary>
        /// Sets/Gets drop down type of combobox
        /// </summary>
        [DefaultValue(ComboBoxStyle.DropDownList)]
        [aaLocalizedDescription("ComboBox.DropDownType")]
        [RefreshProperties(RefreshProperties.All)]
        [aaLocalizedCategory("Category.Appearance")]
        public ComboBoxStyle DropDownType
        {
            get
            {
                if( m_control == null )
                {
                    // Simple is reported when no control exists, even though the declared default
                    // is DropDownList.
                    return ComboBoxStyle.Simple;
                }

                return (m_control as System.Windows.Forms.ComboBox).DropDownStyle;
            }
            set
            {
                // If animation control selction is being inputted via SMI, we must not allow this so that
                // we are in sync with drop down type and animation .
                if (m_animationDefault != null &&
                    m_animationDefault.AnimationDataType == aaAnimationDataType.Enum)
                    return;
                
                // No change and no notification happen without a control, or when the style is
                // unchanged. The container is told with the new value first and the old value
                // second, before the control is changed.
                if( m_control != null &&
                    (m_control as System.Windows.Forms.ComboBox).DropDownStyle != value )
                {
                    // Send notification to container
                    if( m_container != null &&
                        m_container.DesignMode == aaDesignMode.Design )
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.DropDownType, value, (m_control as System.Windows.Forms.ComboBox).DropDownStyle);
                    }

                    ComboBoxStyle oldVal = (m_control as System.Windows.Forms.ComboBox).DropDownStyle;
                    (m_control as System.Windows.Forms.ComboBox).DropDownStyle = value;

                    // If the drop down style is changed between simple(control height is adjustable) and fixed, clear the caches
                    if (oldVal == ComboBoxStyle.Simple ||
                        value == ComboBoxStyle.Simple)
                    {
                        ClearPropertyDescriptorsCache();
                    }
                    //if the drop down style is set to Simple, the DropdownHeight will have no effect;
                    //we need to set it to a reasonable number in that case, say PreferredHeight;
                    if (value == ComboBoxStyle.Simple && m_control.Height == 0)
                        m_control.Height = ((System.Windows.Forms.ComboBox)(m_control)).PreferredHeight;
                    OnPropsChanged();
                }
            }
        }

        /// <summary>
        /// Sets/Gets the width of the drop down portion of combobox
        /// </summary>
        [aaLocalizedDescription("ComboBox.DropDownWidth")]
        [aaLocalizedCategory("Category.Appearance")]
        public int DropDownWidth
        {
            get
            {
                if (m_control == null)
                {
                    return 0;
                }

                return (m_control as System.Windows.Forms.ComboBox).DropDownWidth;
            }
            set
            {
                // Values of zero or less are ignored without notice, as is an unchanged value.
                if (m_control != null &&
                    value > 0 &&
                    (m_control as System.Windows.Forms.ComboBox).DropDownWidth != value)
                {
                    // Send notification to container
                    if (m_container != null &&
                        m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.DropDownWidth, value, (m_control as System.Windows.Forms.ComboBox).DropDownWidth);
                    }

                    (m_control as System.Windows.Forms.ComboBox).DropDownWidth = value;
                }
            }
        }

        /// <summary>
        /// Sets/Gets the maximum number of items to be shown in the drop down portion of the combobox
        /// </summary>
        [DefaultValue(8)]
        [aaLocalizedDescription("ComboBox.MaxDropDownItems")]
        [aaLocalizedCategory("Category.Appearance")]
        public int MaxDropDownItems
        {
            get
            {
                if (m_control == null)
                {
                    return 0;
                }

                return (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems;
            }
            set
            {
                // Only 1 to 100 is accepted. Other values are dropped without notice rather than
                // passed on to the control.
                if (m_control != null &&
                    value > 0 &&
                    value <= 100 &&
                    (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems != value)
                {
                    // Send notification to container
                    if (m_container != null &&
                        m_container.DesignMode == aaDesignMode.Design)
                    {
                        m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.MaxDropDownItems, value, (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems);
                    }

                    (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems = value;
                    OnPropsChanged();
                }
            }
        }

        /// <summary>
        /// Specifies whether the combo box displays a whole number of items or displays partial items.
        /// </summary>
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("ComboBox.IntegralHeight")]
        [DefaultValue(true)]
        public bool IntegralHeight
        {
            get
            {
                // Without a control this reports false, although the declared default is true.
                return m_control == null ? false : (m_control as System.Windows.Forms.ComboBox).IntegralHeight;
            }
            set
            {
                if (m_control != null)
                {
                    bool oldVal = (m_control as System.Windows.Forms.ComboBox).IntegralHeight;
                    if (value != oldVal)
                    {
                        // Send notification to container
                        if (m_container != null &&
                            m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.IntegralHeight, value, oldVal);
                        }

                        (m_control as System.Windows.Forms.ComboBox).IntegralHeight = value;
                        OnPropsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Sets/Gets the maximum number of characters of the combobox
        /// </summary>
        [Browsable(false)]
        public int MaxLength
        {
            get
            {
                if (m_control == null)
                {
                    return 0;
                }

                return (m_control as System.Windows.Forms.ComboBox).MaxLength;
            }
            set
            {
                //If animation control selction is being inputted via SMI, we must not allow this so that
                // we are in sync with drop down type and animation . 
                if (m_animationDefault != null &&
                    m_animationDefault.AnimationDataType == aaAnimationDataType.Enum)
                    return;

                if (m_control != null)
                {
                    int oldVal = (m_control as System.Windows.Forms.ComboBox).MaxLength;
                    if (value != oldVal)
                    {
                        // Send notification to container
                        if (m_container != null &&
                            m_container.DesignMode == aaDesignMode.Design)
                        {
                            m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.MaxLength, value, oldVal);
                        }

                        (m_control as System.Windows.Forms.ComboBox).MaxLength = value;
                        OnPropsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets the selected index of the listbox
        /// </summary>
        [Browsable(false)]
        [aaLocalizedDescription("GraphicElement.ListBox.SelectedIndexDescription")]
        [aaRuntimeProperty(true)]
        public int SelectedIndex
        {
            get
            {
                if (m_control == null)
                {
                    return -1;
                }

                return (m_control as System.Windows.Forms.ComboBox).SelectedIndex;
            }
            set
            {
                try
                {
                    // Setting -1 clears the selection. Out-of-range indexes are rejected by the
                    // control and only logged as a warning, so callers get no exception.
                    if (m_control != null)
                    {
                        (m_control as System.Windows.Forms.ComboBox).SelectedIndex = value;
                    }
                }
                catch
                {
                    Logger.LogWarning(string.Format("Control - {0}.SelectedIndex Error: Invalid Index value of {1}.  Number of items={2}", Name, value, (m_control as System.Windows.Forms.ComboBox).Items.Count));
                }
            }
        }

        /// <summary>
        /// Gets the number of items in the combobox
        /// </summary>
        [aaLocalizedDescription("GraphicElement.ListBox.CountDescription")]
        [aaRuntimeProperty(true)]    
        [Browsable(false)]
        public int Count
        {
            get
            {
                if (m_control == null)
                {
                    return 0;
                }
                // Animation items are sorted but control items are not sorted.  So, they might not match.  Return Items.Count
                return (m_control as System.Windows.Forms.ComboBox).Items.Count;
            }
        }

        /// <summary>
        /// Gets the newly added index if aaGraphicListBox.AddItem, aaGraphicListBox.DeleteItem or 
        /// aaGraphicListBox.InsertItem is called
        /// </summary>
        [Browsable(false)]
        [aaRuntimeProperty(true)]
        [aaLocalizedDescription("GraphicElement.ListBox.NewIndexDescription")]
        public int NewIndex
        {
            get
            {
                // This reads the default animation directly, so it needs Initialize to have found
                // a ComboBox animation.
                return m_animationDefault.NewIndex;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add this string to the current item list
        /// </summary>
        /// <returns> New index value returned if successful, -1 otherwise </returns>
        [aaLocalizedDescription("GraphicElement.ComboBox.AddItemDescription")]
        [aaRuntimeMethod(true)]
        public int AddItem(string caption)
        {
            if (m_control == null)
            {
                return -1;
            }

            // -1 is returned when there is no control or when adding fails. Failures are logged
            // and never rethrown.
            int newIndex = -1;

            try
            {
                // Set combobox animation first. When animation is set then OnAnimationItemListChanged event gets fired
                // which in turn populates the combobox control.
                newIndex = m_animationDefault.AddItem(caption);

                if (newIndex != -1)
                {
                    // The combo box might not have caption in order. So, set SelectedIndex.  
                    (m_control as System.Windows.Forms.ComboBox).SelectedIndex = newIndex;
                }
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error adding item {0} to combobox {1} -{2}", caption ,Name, err));
            }
            return newIndex;
        }

        /// <summary>
        /// Clear the current string list
        /// </summary>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.ClearDescription")]
        public void Clear()
        {
            if (m_control == null)
            {
                return;
            }
            
            try
            {
                m_animationDefault.Clear();
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error clearing items in combobox {0} -{1}", Name, err));
            }
        }

        /// <summary>
        /// Delete the item at the index in the current item list
        /// The NewIndex property will be set to the index as the selection data
        /// sorting will be applied after the operation
        /// </summary>
        /// <param name="index"></param>
        [aaLocalizedDescription("GraphicElement.ComboBox.DeleteItemDescription")]
        [aaRuntimeMethod(true)]
        public void DeleteItem(int index)
        {
            if (m_control == null)
            {
                return;
            }

            try
            {
                // Set combobox animation first. When animation is set then OnAnimationItemListChanged event gets fired
                // which in turn populates the combobox control.
                m_animationDefault.DeleteItem(index);
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error deleting item at index {0} in combobox {1} -{2}", index, Name, err));
            }
        }

        /// <summary>
        /// Delete current selection from the list
        /// The NewIndex property will be set to the currentselection index as the selection data
        /// sorting will be applied after the operation
        /// </summary>
        [aaLocalizedDescription("GraphicElement.ComboBox.DeleteSelectionDescription")]
        [aaRuntimeMethod(true)]
        public void DeleteSelection()
        {
            if (m_control == null)
            {
                return;
            }

            try
            {
                // SelectedIndex is -1 when nothing is selected, and that value is passed to the
                // animation as it is.
                int index = (m_control as System.Windows.Forms.ComboBox).SelectedIndex;

                // Set combobox animation first. When animation is set then OnAnimationItemListChanged event gets fired
                // which in turn populates the combobox control.
                m_animationDefault.DeleteItem(index);
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error deleting selected item in combobox {0} -{1}", Name, err));
            }
        }

        /// <summary>
        /// Find the index of the the item matching the string in the current string list
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="bIgnoreCase"></param>
        [aaLocalizedDescription("GraphicElement.ComboBox.FindItemDescription")]
        [aaRuntimeMethod(true)]
        public int FindItem(string caption, bool bIgnoreCase)
        {
            if (m_control == null)
            {
                return -1;
            }

            try
            {
                int index = m_animationDefault.FindItem(caption, bIgnoreCase);
                return index;
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error finding item {0} in combobox {1} -{2}", caption, Name, err));
            }
            return -1;
        }

        /// <summary>
        /// Find the item matching index in the current string list
        /// </summary>
        /// <param name="index"></param>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.GetItemDescription")]
        public string GetItem(int index)
        {
            if (m_control == null)
            {
                // Callers get null when there is no control, but an empty string when the lookup
                // fails.
                return null;
            }

            try
            {
                string item = m_animationDefault.GetItem(index);
                return item;
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error getting item at index {0} in combobox {1} -{2}", index, Name, err));
            }
            return string.Empty;
        }

        /// <summary>
        /// Insert this string to the file at the index in the current item list
        /// sorting will be applied after the operation
        /// </summary>
        /// <param name="caption"></param>
        [aaLocalizedDescription("GraphicElement.ComboBox.InsertItemDescription")]
        [aaRuntimeMethod(true)]
        public int InsertItem(string caption)
        {
            if (m_control == null)
            {
                return -1;
            }

            int newIndex = -1;

            try
            {
                // Set combobox animation first. When animation is set then OnAnimationItemListChanged event gets fired
                // which in turn populates the combobox control.
                int index = (m_control as System.Windows.Forms.ComboBox).SelectedIndex;
                newIndex = m_animationDefault.InsertItem(index, caption);

                if (newIndex != -1)
                {
                    // The combo box might not have caption in order. So, set SelectedIndex.  
                    (m_control as System.Windows.Forms.ComboBox).SelectedIndex = newIndex;
                }
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error inserting item {0} in combobox {1} -{2}", caption, Name, err));
            }
            return newIndex;
        }

        /// <summary>
        /// Get the customized data at the index in the current item list
        /// </summary>
        /// <param name="index"></param>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.GetItemDataDescription")]
        public object GetItemData(int index)
        {
            if (m_control == null)
            {
                return null;
            }

            try
            {
                object data = m_animationDefault.GetItemData(index);
                return data;
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error getting item data at index {0} in combobox {1} -{2}", index, Name, err));
            }
            // A failed lookup returns an empty string, so callers cannot tell it apart from data
            // that really is an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Set ItemData at the specified index in the current item list
        /// </summary>
        /// <param name="index"></param>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.SetItemDataDescription")]
        public void SetItemData(int index, object data)
        {
            if (m_control == null)
            {
                return;
            }

            try
            {
                m_animationDefault.SetItemData(index, data);
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error setting item data at index {0} in combobox {1} -{2}", index, Name, err));
            }
        }

        /// <summary>
        /// Load a list from the file
        /// </summary>
        /// <param name="filename"></param>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.LoadListDescription")]
        public void LoadList(string filename)
        {
            try
            {
                m_animationDefault.LoadList(filename);
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error loading list from file {0} in combobox {1} -{2}", filename, Name, err));
            }
        }

        /// <summary>
        /// Save the current item list to the file 
        /// </summary>
        /// <param name="filename"></param>
        [aaRuntimeMethod(true)]
        [aaLocalizedDescription("GraphicElement.ComboBox.SaveListDescription")]
        public void SaveList(string filename)
        {
            if (m_control == null)
            {
                return;
            }

            try
            {
                m_animationDefault.SaveList(filename);
            }
            catch (Exception err)
            {
                Logger.LogError(string.Format("Error saving list to file {0} in combobox {1} -{2}", filename, Name, err));
            }
        }
        /// <summary>
        /// Create Control
        /// </summary>
        /// <returns>Control instance</returns>
        protected override Control CreateControl()
        {
            // Create Internal Control
            aaComboBox.aaTransparentComboBox comboBox = new aaComboBox.aaTransparentComboBox();
            // The box starts as DropDownList to match the DefaultValue on DropDownType. A
            // MaxLength of 0 means the control sets no length limit.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.MaxLength = 0;

            return comboBox;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Override function to return the type of this element
        /// </summary>
        public override aaGraphicElementType Type
        {
            get 
            {
                return aaGraphicElementType.ComboBox;
            }
        }

        internal override event EventHandler ValueChanged;

        /// <summary>
        /// Required Animation to set Value
        /// </summary>
        public override aaAnimationType RequiredAnimation
        {
            get 
            { 
                return aaAnimationType.ComboBox;
            }
        }

        /// <summary>
        /// Property which needs to be set by Animation
        /// </summary>
        public override object Value
        {
            get 
            { 
                // The getter returns only what the TextChanged and SelectedIndexChanged handlers
                // last stored. Setting Value reaches this field only through those control events.
                return m_objValue;
            }
            set   
            {
                if (m_control == null)
                {
                    return;
                }

                aaListItem newItem = null;
                aaListItem oldItem = (m_control as System.Windows.Forms.ComboBox).SelectedItem as aaListItem;
                // Every entry is cast to aaListItem, so the list must hold only aaListItem
                // objects. The first entry whose Value compares equal wins, so duplicate values
                // always select the earliest one.
                foreach (aaListItem item in (m_control as System.Windows.Forms.ComboBox).Items)
                {
                    if (aaWinCCTypeConverter.CompareDotNetValues(item.Value, value))
                    {
                        newItem = item;
                        break;
                    }
                }

                // Select Items only when oldItem and newItem are different
                if (oldItem != newItem)
                {
                    (m_control as System.Windows.Forms.ComboBox).SelectedItem = newItem;
                }

                // If no match is found and user input is allowed then set the control text explicitly
                if (newItem == null && 
                    DropDownType != ComboBoxStyle.DropDownList)
                {
                    // A null value is shown as an empty string. The text is only assigned when it
                    // differs, so no extra TextChanged fires for the same text.
                    string val = (value == null) ? string.Empty : value.ToString();
                    if (m_control.Text != val)
                    {
                        m_control.Text = val;
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the control can have different height from the container's height
        /// </summary>
        public override bool CanChangeHeight
        {
            get
            {
                // Only the Simple style can differ in height from the container. Drop-down styles
                // have a height fixed by the control.
                if( m_control != null &&
                    (m_control as System.Windows.Forms.ComboBox).DropDownStyle != ComboBoxStyle.Simple )
                {
                    return false;   // Drop Down Types can't have height change
                }
                else
                {
                    return base.CanChangeHeight;
                }
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="p_parentContainer">Parent Container</param>
        /// <param name="p_owningContainer">Owning Container</param>
        /// <param name="p_sharedAmbientData">Shared Ambient Data</param>
        /// <param name="p_UILess">To initialize non-UI related data only</param>
        /// <returns>true for successfully initialized, false otherwise</returns>
        public override bool Initialize(aaGraphicContainer p_parentContainer, aaGraphicContainer p_owningContainer, aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
        {
            // Base initialization must succeed first, because it creates m_control and the
            // animation set used below.
            if (base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess) == false)
            {
                return false;
            }

            // Register ambient color
            if (m_control != null)
            {
                (m_control as aaComboBox.aaTransparentComboBox).AmbientData = p_sharedAmbientData;
                // Display a list box of the composite Texts
                (m_control as System.Windows.Forms.ComboBox).DisplayMember = "Caption";
            }

            m_animationDefault = Animations[RequiredAnimation] as aaComboBoxAnimation;

            // Register value changed event
            if( m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime )
            {
                SetupValueChangedEvent();
            }
            // Register list changed event
            else
            {
                ParentContainer.GraphicElementAnimationStateChanged += new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
                SetupListChangeEvent();
            }
            return true;
        }

        /// <summary>
        /// Called at the end of schema browsing with the Graphic Document is saved to release
        /// any resources allocated in Initialize/InitializeUILess.
        /// </summary>
        public override void Uninitialize()
        {
            // Remove value changed event
            if( m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime )
            {
                RemoveValueChangedEvent();
            }
            // Remove list changed event
            else
            {
                RemoveListChangedEvent();
                ParentContainer.GraphicElementAnimationStateChanged -= new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
            }
            base.Uninitialize();
        }

        /// <summary>
        /// Gets property descriptors for the specified attributes
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetCurrentProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = base.GetCurrentProperties(attributes);

            // MaxDropDownItems & DropDownWidth are editable when the DropDownType is DropDown & DropDownList
            PropertyDescriptor pd = null;
            foreach (string propName in DropdownOnlyProps)
            {
                pd = pdc.Find(propName, false);
                if (pd != null)
                {
                    // Each descriptor is put back at its old position so the property order in the
                    // editor does not change. m_container must be set here, because its ReadOnly
                    // flag is read.
                    int index = pdc.IndexOf(pd);
                    pdc.Remove(pd);

                    aaCustomPropertyDescriptor pdcust = new aaCustomPropertyDescriptor(pd, DropDownType == ComboBoxStyle.Simple || m_container.ReadOnly);
                    pdc.Insert(index, pdcust);
                }
            }

            // DropDownType is Readonly if the animation data type is enum
            pd = pdc.Find("DropDownType", false);
            if (pd != null)
            {
                int index = pdc.IndexOf(pd);
                pdc.Remove(pd);

                aaCustomPropertyDescriptor pdcust = new aaCustomPropertyDescriptor(pd, m_container.ReadOnly || IsDropDownTypeRO());
                pdc.Insert(index, pdcust);
            }

            // Make IntegralHeight Read Only if the DropDownType is NOT Simple
            pd = pdc.Find("IntegralHeight", false);
            if (pd != null)
            {
                int index = pdc.IndexOf(pd);
                pdc.Remove(pd);

                aaCustomPropertyDescriptor pdcust = new aaCustomPropertyDescriptor(pd, m_container.ReadOnly || DropDownType != ComboBoxStyle.Simple);
                pdc.Insert(index, pdcust);
            }

            return pdc;
        }

        /// <summary>
        /// Load From Graphic File
        /// </summary>
        /// <param name="r">Stream to Read</param>
        /// <param name="graphicVersion">File Version of the Graphic</param>
        internal override void Load(BinaryReader r, uint graphicVersion)
        {
            // Workaround for Win7 combobox autoheight problem
            base.Load(r, graphicVersion);
            System.Windows.Forms.ComboBox cb = m_control as System.Windows.Forms.ComboBox;
            if (cb != null && (cb.DropDownStyle == ComboBoxStyle.Simple) && !cb.IntegralHeight)
            {
                // A Simple box without IntegralHeight can come back from the file at the wrong
                // height. The saved size is captured first, because the style switches below
                // resize the control.
                SizeF sz = this.Size;
                // Width is applied while the box is temporarily a DropDown with IntegralHeight on.
                // Simple is restored before the height is set, so the height is taken by the
                // Simple layout. IntegralHeight is cleared last so the final height is not rounded
                // to whole items. Reordering these steps lets the style change overwrite the saved
                // size.
                cb.DropDownStyle = ComboBoxStyle.DropDown;
                cb.IntegralHeight = true;
                cb.Width = (int)sz.Width;
                cb.DropDownStyle = ComboBoxStyle.Simple;
                cb.Height = (int)sz.Height;
                cb.IntegralHeight = false;
            }
        }

        private bool IsDropDownTypeRO()
        {
            if (m_animationDefault != null &&
                m_animationDefault.AnimationDataType == aaAnimationDataType.Enum)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Save Control Specific Properties to Bin File
        /// </summary>
        /// <param name="w">Stream to write to</param>
        protected override void SaveControlProperties(BinaryWriter w)
        {
            System.Windows.Forms.ComboBox comboBox = m_control as System.Windows.Forms.ComboBox;
            
            // The write order is style name, IntegralHeight, DropDownWidth, MaxDropDownItems,
            // MaxLength. It must match LoadControlProperties exactly. The style is stored as its
            // enum name and parsed back case-insensitively.
            w.Write(comboBox.DropDownStyle.ToString());
            w.Write(comboBox.IntegralHeight);
            w.Write(comboBox.DropDownWidth);
            w.Write(comboBox.MaxDropDownItems);
            w.Write(comboBox.MaxLength);
        }

        /// <summary>
        /// Load Control Specific Properties from Bin File
        /// </summary>
        /// <param name="r">Stream to Read</param>
        protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
        {
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).DropDownStyle = (ComboBoxStyle)Enum.Parse(typeof(ComboBoxStyle), r.ReadString(), true);
                (m_control as System.Windows.Forms.ComboBox).IntegralHeight = r.ReadBoolean();
                int dropDownWidth = r.ReadInt32(); 
                // A stored width of zero or less is ignored, leaving the control's own drop-down
                // width. This is the same rule as the DropDownWidth setter.
                if (dropDownWidth > 0)
                {
                    (m_control as System.Windows.Forms.ComboBox).DropDownWidth = dropDownWidth;
                }
                (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems = r.ReadInt32();
                (m_control as System.Windows.Forms.ComboBox).MaxLength = r.ReadInt32();

                // Register Value Changed Event
                SetupValueChangedEvent();
            }
        }
        /// <summary>
        /// Load Control Specific Properties from Bin File version 99
        /// </summary>
        /// <param name="r">Stream to Read</param>
        protected override void LoadControlVersion99(BinaryReader r, uint graphicVersion)
        {
            // Read the base control not control
            // do not change the order of call to base method and control property read.
            // the style affect the referenced control "TextBox" layout
            base.LoadControlVersion99(r, graphicVersion);
            string dropDownStyle = r.ReadString();
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).DropDownStyle = (ComboBoxStyle)Enum.Parse(typeof(ComboBoxStyle), dropDownStyle, true);
                // Register Value Changed Event
                SetupValueChangedEvent();
            }
            bool integralHeight = r.ReadBoolean();
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).IntegralHeight = integralHeight;
            }
            // Every field is read from the stream whether or not a control exists, so the reader
            // stays aligned for whatever follows. Skipping a read when the control is null would
            // shift all later reads.
            int dropDownWidth = r.ReadInt32();
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).DropDownWidth = dropDownWidth;
            }
            int maxDropDownItems = r.ReadInt32();
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).MaxDropDownItems = maxDropDownItems;
            }
            int maxLength = r.ReadInt32();
            if (m_control != null)
            {
                (m_control as System.Windows.Forms.ComboBox).MaxLength = maxLength;
            }
            OnPropsChanged();
        }
        #region Items Update
        public void UpdateItems(aaListItem[] items)
        {
            if (m_control == null)
            {
                return;
            }

            // Value is captured before the items are cleared, because clearing drops the
            // selection. At runtime it is written back so the matching entry is re-selected in the
            // new list by value, not by position.
            object saveValue = Value;
            (m_control as ComboBox).Items.Clear();
            if (items != null)
            {
                (m_control as ComboBox).Items.AddRange(items);
            }
            if (m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                // If no entry in the new list matches the saved value, a DropDownList box is left
                // with no selection. Editable styles show the value as text instead.
                Value = saveValue;
                if (HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged("Count");
                }
            }
            else
            {
                OnPropsChanged();
            }
        }
        #endregion
        #region Value Changed Event Management
        /// <summary>
        /// Sets up ValueChanged event if the DesignMode is set to runtime
        /// </summary>
        void SetupValueChangedEvent()
        {
            if( m_control != null &&
                m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime )
            {
                (m_control as ComboBox).TextChanged -= OnTextChanged;
                (m_control as ComboBox).SelectedIndexChanged -= OnSelectedIndexChanged;
                // if it is drop down only, then the Text function returns Caption, not Value, 
                // so, we will use the SelectedIndexChanged event instead
                if (DropDownType != ComboBoxStyle.DropDownList)
                {
                    (m_control as ComboBox).TextChanged += OnTextChanged;
                }
                (m_control as ComboBox).SelectedIndexChanged += OnSelectedIndexChanged;
            }
        }

        /// <summary>
        /// Remove value changed event
        /// </summary>
        void RemoveValueChangedEvent()
        {
            if (m_control != null &&
                m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime)
            {
                (m_control as ComboBox).TextChanged -= OnTextChanged;
                (m_control as ComboBox).SelectedIndexChanged -= OnSelectedIndexChanged;
            }
        }
        /// <summary>
        /// When either text changed then set the Value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnTextChanged(object sender, EventArgs e)
        {
            if( m_control != null )
            {
                // For editable styles the value is the raw edit text, not an item's Value. Typed
                // text that matches no entry still becomes the element's value.
                m_objValue = Win32.GetControlText(m_control);
                OnValueChanged();
            }
        }
        /// <summary>
        /// When selected index changed then set the Value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_control == null)
            {
                return;
            }
            // The value is null when nothing is selected, or when the selected entry is not an
            // aaListItem.
            m_objValue = null;
            aaListItem item = ((ComboBox)m_control).SelectedItem as aaListItem;
            if (item != null)
            {
                m_objValue = item.Value;
            }
            OnValueChanged();
        }
        /// <summary>
        /// Trigger ValueChanged Event
        /// </summary>
        void OnValueChanged()
        {
            if( m_control == null )
            {
                return;
            }

            if( ValueChanged != null )
            {
                ValueChanged(this, EventArgs.Empty);
            }

            if( m_container != null &&
                m_container.DesignMode == aaDesignMode.Runtime &&
                HasRuntimePropertyMgr )
            {
                // A selection change alters both Value and SelectedIndex, so runtime subscribers
                // are told about both.
                RuntimePropertyMgr.OnPropertyValueChanged("Value");
                RuntimePropertyMgr.OnPropertyValueChanged("SelectedIndex");
            }
        }
        #endregion
        #region List Changed Event Management
        /// <summary>
        /// Update item list when item list is changed 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAnimationItemListChanged(object sender, EventArgs e)
        {
            // The sender must be the aaComboBoxAnimation that raised ItemListChanged. The sorted
            // list is shown, so indexes in the control match the animation's sorted order.
            UpdateItems((sender as aaComboBoxAnimation).SortedItems);
        }
        /// <summary>
        /// Set list change event
        /// </summary>
        void SetupListChangeEvent()
        {
            // Remove List Changed Event on Previous Animation
            if (m_animationDefault != null)
            {
                // The handler is removed from the previous animation before the field is replaced.
                // Otherwise the old animation would keep updating this control.
                m_animationDefault.ItemListChanged -= OnAnimationItemListChanged;
            }
            // Get New Animation
            m_animationDefault = Animations[RequiredAnimation] as aaComboBoxAnimation;

            // Register list changed event on new animation
            if (m_animationDefault != null)
            {
                // The items are copied once right away, so the control shows the current list
                // before the first change event arrives.
                UpdateItems(m_animationDefault.SortedItems);
                m_animationDefault.ItemListChanged += OnAnimationItemListChanged;
            }
        }
        /// <summary>
        /// Remove list change event
        /// </summary>
        void RemoveListChangedEvent()
        {
            // Remove List Changed Event on Previous Animation
            if (m_animationDefault != null)
            {
                m_animationDefault.ItemListChanged -= OnAnimationItemListChanged;
            }
        }
        /// <summary>
        /// Indicates animation state is changed.  So, get the new animation and set up animation events if any
        /// </summary>
        /// <param name="graphicElement"></param>
        /// <param name="newState">New Animation State</param>
        void OnGraphicElementAnimationStateChanged(aaGraphicElement graphicElement, aaAnimationsState newState)
        {
            // This event is raised on the parent container for every element it holds, so only
            // changes to this element are handled.
            if (graphicElement == this)
            {
                SetupListChangeEvent();

                // The read-only state of DropDownType depends on the animation's data type, so
                // cached descriptors must be rebuilt after the animation changes.
                ClearPropertyDescriptorsCache();
            }
        }
        #endregion
        #endregion
        #region Key Input Support
        /// <summary>
        /// These names must match the property names exactly, because the lookup is case-sensitive.
        /// </summary>
        static string[] DropdownOnlyProps = new string[] { "MaxDropDownItems", "DropDownWidth" };
        /// <summary>
        /// function to determine whether a given character is an input character that's not a standard control character
        /// </summary>
        /// <param name="keydata"></param>
        /// <param name="modifiers"></param>
        /// <returns></returns>
        public bool IsInputKey(Keys keydata, Keys modifiers)
        {
            // Of the function keys only F4 is passed to the control, because it opens the
            // drop-down list. All other function keys are left to the container.
            if (keydata >= Keys.F1 && keydata <= Keys.F24)
            {
                // we accept F4 because it pops up the drop down of the combo
                return (keydata == Keys.F4);
            }
            // With Ctrl held, only clipboard and undo/redo keys and Ctrl itself reach the control.
            if ((modifiers & Keys.Control) == Keys.Control)
            {
                switch (keydata)
                {
                    case Keys.ControlKey:
                    case Keys.C:
                    case Keys.V:
                    case Keys.X:
                    case Keys.Y:
                    case Keys.Z:
                        return true;
                }
                return false;
            }
            if (keydata == Keys.Return || keydata == Keys.Space)
            {
                // only accept return or space if there is no "double animation". 
                // if the 'HotRect' animation is active, skip the return and space
                if (m_graphicElementState != aaGraphicElementState.Hover)
                {
                    if (m_container.GetHilightedGraphicElement() != null)
                        return false;
                }
            }
            return true;
        }
        #endregion
        #region Combobox Backround color support
        private class aaTransparentComboBox : System.Windows.Forms.ComboBox
        {
            aaSharedAmbientData m_ambientData;
            internal aaSharedAmbientData AmbientData
            {
                get
                {
                    return m_ambientData;
                }
                set
                {
                    // The handler is taken off the previous ambient data before the new one is
                    // attached. Replacing the data never leaves two subscriptions, and assigning
                    // null only unsubscribes.
                    if (m_ambientData != null)
                    {
                        m_ambientData.WindowBkColorChanged -= new EventHandler(OnAmbientColorChanged);
                    }
                    m_ambientData = value;
                    if (m_ambientData != null)
                    {
                        m_ambientData.WindowBkColorChanged += new EventHandler(OnAmbientColorChanged);
                    }

                }
            }

            void OnAmbientColorChanged(object sender, EventArgs e)
            {
                Refresh();
            }
            protected override void Dispose(bool disposing)
            {
                // The shared ambient data outlives this control, so the subscription is dropped
                // here to keep it from holding the disposed control.
                if (disposing && m_ambientData != null)
                {
                    m_ambientData.WindowBkColorChanged -= new EventHandler(OnAmbientColorChanged);
                    m_ambientData = null;
                }
                base.Dispose(disposing);
            }
            protected override void WndProc(ref Message m)
            {
                // WM_ERASEBKGND is painted here only for the Simple style with IntegralHeight on,
                // and only once ambient data is set. The fill uses the shared window background
                // colour over the whole client rectangle. The message still goes on to the base
                // procedure afterwards, so default erase handling runs as well.
                if (m.Msg == /*WM_ERASEBKGND */0x0014)
                {
                    if (m_ambientData != null &&

                        DropDownStyle == ComboBoxStyle.Simple &&
                        IntegralHeight)
                    {
                        // Set up a device context
                        using (Graphics g = Graphics.FromHdcInternal(m.WParam))
                        {
                            // The colour is read from the shared ambient data at paint time. A
                            // later WindowBkColorChanged only needs a Refresh, not a stored copy.
                            using (SolidBrush backgroundBrush = new SolidBrush(m_ambientData.WindowBkColor))
                            {
                                // Erase the background
                                g.FillRectangle(backgroundBrush, ClientRectangle);
                            }
                        }
                    }
                }
                base.WndProc(ref m);
            }
        }
        #endregion
    }
}
