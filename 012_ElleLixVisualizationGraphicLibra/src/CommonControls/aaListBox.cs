using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;


namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
	/// <summary>
	/// aaListBox
	/// </summary>
	public class aaListBox : aaCommonControl, IaaItemListControl, IKeyFilter
	{
		#region aaScrollListBox

		//New scrolllist box to expose VScroll event on listbox
		class aaScrollListBox : System.Windows.Forms.ListBox
		{
			/// <summary>
			/// Win32 vertical scroll message.
			/// </summary>
			private const int WM_VSCROLL = 0x115;

			public event EventHandler OnVScroll;
			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				// Base handling runs first, so TopIndex already reflects the scroll when
				// subscribers are notified.
				base.WndProc(ref m);
				if (m.Msg == WM_VSCROLL && OnVScroll != null)
					OnVScroll(this, EventArgs.Empty);
			}
		}
		#endregion

		protected static readonly DateTime MIN_DATETIME = new DateTime(1899, 12, 30, 0, 0, 0);

		private aaListBoxAnimation m_animationDefault = null;
		private EventHandler ValueChangedEvent;

		internal aaListBox()
		{
			m_type = aaGraphicElementType.ListBox;
		}

		#region Properties
		/// <summary>
		/// Used to determine whether a horizontal scroll bar is displayed in the
		/// list box.
		/// </summary>
		/// <returns>true if a horizontal scroll bar was specified on the list box.
		/// </returns>
		[aaLocalizedCategory("Category.Appearance"),
		DefaultValue(false),
		aaLocalizedDescription("ListBox.HorizontalScrollbar")
		]
		public bool HorizontalScrollbar
		{
			// With no control, this reports false regardless of the default value.
			get { return m_control != null && ((ListBox)m_control).HorizontalScrollbar; }
			set
			{
				if (m_control != null)
				{
					bool oldValue = ((ListBox)m_control).HorizontalScrollbar;
					// Returning on an unchanged value avoids a spurious change notification and
					// layout refresh.
					if (value == oldValue)
						return;

					// At runtime the container is told the old and new values before the control
					// is changed.
					if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
						m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.HorizontalScrollbar, value, oldValue);
					
					((ListBox)m_control).HorizontalScrollbar = value;
					OnPropsChanged();
				}
			}
		}

        /// <summary>
        /// Retrieves whether the height of the list box control is adjusted to not
		/// display partial items.
        /// </summary>
        /// <value>
		/// true if the height of the control adjusts so that a partial item is not
		/// shown, otherwise false.
        /// </value>
		[DefaultValue(true),
		aaLocalizedCategory("Category.Appearance"),
		aaLocalizedDescription("ListBox.IntegralHeight")
		]
		public bool IntegralHeight
		{
			get { return m_control != null && ((ListBox)m_control).IntegralHeight; }
			set
			{
				if (m_control != null)
				{
					bool oldValue = ((ListBox)m_control).IntegralHeight;
					if (value == oldValue)
						return;

					if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
						m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.IntegralHeight, value, oldValue);
					
					((ListBox)m_control).IntegralHeight = value;
					OnPropsChanged();
				}
			}
		}		

		/// <summary>
		/// Returns the number of items int the list
		/// </summary>
		[aaRuntimeProperty(true)]
		[Browsable(false)]
		[aaLocalizedDescription("GraphicElement.ListBox.CountDescription")]
		public int Count
		{
			get
			{
				if (m_control == null)
					return 0;

				return ((ListBox)m_control).Items.Count;
			}
		}

		[Browsable(false)]
		[aaRuntimeProperty(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.TopIndexDescription")]
		public int TopIndex
		{
			get
			{
				if (m_control == null)
					return -1;

				return ((ListBox)m_control).TopIndex;
			}
		}

		[aaRuntimeProperty(true)]
		[Browsable(false)]
		[aaLocalizedDescription("GraphicElement.ListBox.NewIndexDescription")]
		public int NewIndex
		{
			get { return m_animationDefault.NewIndex; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Adds an item at the end of the list
		/// </summary>
		[aaLocalizedDescription("GraphicElement.ListBox.AddItemDescription")]
		[aaRuntimeMethod(true)]
		public int AddItem(string caption)
		{
			if (m_control == null)
				return -1;

			int index = -1;
			// Failures are logged and swallowed, so scripts receive -1 instead of an exception.
			try
			{
				// Items are added through the animation, not the ListBox. An index of -1 means
				// nothing was added, and the selection moves only on success.
				index = m_animationDefault.AddItem(caption);
				if (index != -1)
					((ListBox)m_control).SelectedIndex = index;
			}
			catch(Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error adding item {0} to listbox {1} -{2}",caption,Name,exc));
			}

			return index;
		}
		
		/// <summary>
		/// Clears the list of items
		/// </summary>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.ClearDescription")]
		public void Clear()
		{
			try
			{
				m_animationDefault.Clear();
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error clearing items in listbox {0} -{1}", Name,exc));
			}
		}

		/// <summary>
		/// Deletes an item from the list
		/// </summary>
		/// <param name="index"></param>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.DeleteItemDescription")]
		public void DeleteItem(int index)
		{
			try
			{
				m_animationDefault.DeleteItem(index);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error deleting item at index {0} in listbox {1} -{2}",index,Name,exc));
			}
		}

		/// <summary>
		/// Deletes the currently selected item in the list
		/// </summary>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.DeleteSelectionDescription")]
		public void DeleteSelection()
		{
			if (m_control == null)
				return;

			try
			{
				// This is -1 when nothing is selected. The value is passed through unchanged.
				int index = ((ListBox)m_control).SelectedIndex;
				m_animationDefault.DeleteItem(index);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error deleting selected item in listbox {0} -{1}",Name,exc));
			}
		}

		/// <summary>
		/// Finds an item in the list
		/// </summary>
		[aaLocalizedDescription("GraphicElement.ListBox.FindItemDescription")]
		[aaRuntimeMethod(true)]
		public int FindItem(string caption, bool bIgnoreCase)
		{
			if (m_control == null)
				return -1;

			try
			{
				return m_animationDefault.FindItem(caption,bIgnoreCase);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error finding item {0} in listbox {1} -{2}",caption,Name,exc));
			}

			return -1;
		}

		/// <summary>
		/// Gets an item from the list
		/// </summary>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.GetItemDescription")]
		public string GetItem(int index)
		{
			if (m_control == null)
				return null;

			try
			{
				return m_animationDefault.GetItem(index);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error getting item at index {0} in listbox {1} -{2}",index, Name, exc));
			}

			// A failed lookup returns an empty string, but a missing control returns null.
			return string.Empty;
		}

		/// <summary>
		/// Inserts an item at the current selected position.
		/// </summary>
		[aaLocalizedDescription("GraphicElement.ListBox.InsertItemDescription")]
		[aaRuntimeMethod(true)]
		public int InsertItem(string caption)
		{
			if (m_control == null)
				return -1;

			int newIndex = -1;
			try
			{
				// The new item goes at the selected position, which is -1 when nothing is
				// selected.
				int copyIndex = ((ListBox)m_control).SelectedIndex;

				newIndex = m_animationDefault.InsertItem(copyIndex,caption);
				
				if (newIndex != -1)
					((ListBox)m_control).SelectedIndex = newIndex;
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error inserting item {0} in listbox {1} -{2}",caption,Name,exc));
			}

			return newIndex;
		}

		/// <summary>
		/// Gets the data associated with the passed in index
		/// </summary>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.GetItemDataDescription")]
		public object GetItemData(int index)
		{
			if (m_control == null)
				return null;

			try
			{
				return m_animationDefault.GetItemData(index);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error getting item data at index {0} in listbox {1} -{2}",index, Name, exc));
			}

			// A failed lookup yields an empty string, not null, even though the return type is
			// object.
			return string.Empty;
		}

		/// <summary>
		/// Sets the data associated with the index
		/// </summary>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.SetItemDataDescription")]
		public void SetItemData(int index, object data)
		{
			if (m_control == null)
				return;

			try
			{
				m_animationDefault.SetItemData(index,data);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error setting item data at index {0} in listbox {1} -{2}",index, Name, exc));
			}
		}

		/// <summary>
		/// Loads all items from an xml file
		/// </summary>
		/// <param name="filename"></param>
		[aaLocalizedDescription("GraphicElement.ListBox.LoadListDescription")]
		[aaRuntimeMethod(true)]
		public void LoadList(string filename)
		{
			if (m_control == null)
				return;

			try
			{
				m_animationDefault.LoadList(filename);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error loading list from file {0} in listbox {1} -{2}",filename, Name, exc));
			}
		}

		/// <summary>
		/// Saves the items to an xml file
		/// </summary>
		/// <param name="filename"></param>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.SaveListDescription")]
		public void SaveList(string filename)
		{
			if (m_control == null)
				return;

			try
			{
				m_animationDefault.SaveList(filename);
			}
			catch (Exception exc)
			{
				Diagnostics.Logger.LogError(string.Format("Error saving list to file {0} in listbox {1} -{2}",filename, Name, exc));
			}
		}
		#endregion Methods

		#region Overrides

		/// <summary>
		/// Initialize casts this control to aaScrollListBox, so it must stay that subclass. These
		/// starting values match the DefaultValue attributes.
		/// </summary>
		protected override Control CreateControl()
		{
			ListBox ctrl = new aaScrollListBox();
			ctrl.IntegralHeight = true;
			ctrl.HorizontalScrollbar = false;

			return ctrl;
		}

		public override aaGraphicElementType Type
		{
			get { return aaGraphicElementType.ListBox; }
		}

		internal override event EventHandler ValueChanged
		{
			// Synchronized accessors lock on this instance while the handler list is changed.
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				ValueChangedEvent += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				ValueChangedEvent -= value;
			}
		}

		public override aaAnimationType RequiredAnimation
		{
			get
			{
				return aaAnimationType.ListBox;
			}
		}

		[aaRuntimeProperty(true)]
		[Browsable(false)]
		public override object Value
		{
			get { return SelectedValue; }
			set { SelectedValue = value; }
		}

		[Browsable(false)]
		[aaLocalizedDescription("GraphicElement.ListBox.SelectedValueDescription")]
		[aaRuntimeProperty(true)]
		public object SelectedValue
		{
			get
			{
				if (m_control != null)
				{
					// Items that are not aaListItem give a null value.
					aaListItem item = ((ListBox)m_control).SelectedItem as aaListItem;

					if (item != null)
						return item.Value;
				}

				return null;
			}
			set
			{
				if (m_control == null)
					return;

				aaListItem newItem = null;
				aaListItem oldItem = ((ListBox)m_control).SelectedItem as aaListItem;

				// The scan is linear and the first matching value wins when values repeat. Every
				// item must be an aaListItem or the cast throws. With no match, newItem stays null
				// and the selection is cleared.
				foreach (aaListItem item in ((ListBox)m_control).Items)
				{
					if (aaWinCCTypeConverter.CompareDotNetValues(item.Value, value) == true)
					{
						newItem = item;
						break;
					}
				}

				// Assigning only on a real change avoids raising SelectedIndexChanged again for
				// the same item.
				if (oldItem != newItem)
					((ListBox)m_control).SelectedItem = newItem;
			}
		}

		[Browsable(false)]
		[aaRuntimeProperty(true)]
		[aaLocalizedDescription("GraphicElement.ListBox.SelectedIndexDescription")]
		public int SelectedIndex
		{
			get
			{
				if (m_control == null)
					return -1;

				return ((ListBox)m_control).SelectedIndex;
			}
			set
			{
				if (m_control == null)
					return;

				try
				{
					((ListBox)m_control).SelectedIndex = value;
				}
				catch
				{
					// An out-of-range index is logged as a warning, and the selection stays as it
					// was.
					Diagnostics.Logger.LogWarning(string.Format("Control - {0}.SelectedIndex Error: Invalid Index value of {1}.  Number of items={2}", Name, value, ((ListBox)m_control).Items.Count));
				}
			}
		}

		public override bool Initialize(aaGraphicContainer p_parentContainer, aaGraphicContainer p_owningContainer, aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
		{
			if (base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess) == false)
				return false;

			// The list shows each item's Caption property.
			if (m_control != null)
				((ListBox)m_control).DisplayMember = "Caption";

			// This is null if the required animation is missing or of another type.
			m_animationDefault = Animations[RequiredAnimation] as aaListBoxAnimation;

			if (m_control != null)
			{
				// At runtime the control reports selection, scroll and size changes. Outside
				// runtime the element instead mirrors the animation's item list.
				if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
				{
					((ListBox)m_control).SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
					((aaScrollListBox)m_control).OnVScroll += OnControlVScroll;
					m_control.SizeChanged += OnControlSizeChanged;
				}
				else
				{
					ParentContainer.GraphicElementAnimationStateChanged += new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
					SetupListChangeEvent();
				}
			}

			return true;
		}
		 
		public override void Uninitialize()
		{
			if (m_control != null)
			{
				if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
				{
					((ListBox)m_control).SelectedIndexChanged -= new EventHandler(OnSelectedIndexChanged);
				}
				else
				{
					// Detaching uses a new delegate of the same target and method, which delegate
					// equality treats as the one attached.
					ParentContainer.GraphicElementAnimationStateChanged -= new aaGraphicElementAnimationStateChangedEventHandler(OnGraphicElementAnimationStateChanged);
					RemoveListChangedEvent();
				}
			}

			base.Uninitialize();
		}
		#endregion Overrides

		#region Persistence

		/// <summary>
		/// The write order must match LoadControlProperties: IntegralHeight, then
		/// HorizontalScrollbar.
		/// </summary>
		protected override void SaveControlProperties(BinaryWriter w)
		{
			w.Write(((ListBox)m_control).IntegralHeight);
			w.Write(((ListBox)m_control).HorizontalScrollbar);
		}

		protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
		{
			if (m_control != null)
			{
				((ListBox)m_control).IntegralHeight = r.ReadBoolean();
				((ListBox)m_control).HorizontalScrollbar = r.ReadBoolean();
			}
		}

		#endregion

		#region Legacy Persistence

		/// <summary>
		/// Version 98 and later stores two flags, and versions 1 to 97 store only IntegralHeight.
		/// Version 0 reads nothing at all, including no base data.
		/// </summary>
		protected override void LoadControlVersion99(BinaryReader r, uint graphicVersion)
		{
			if (graphicVersion >= 98)
			{
				LoadVersion99(r, graphicVersion);
			}
			else if (graphicVersion >= 1)
			{
				LoadVersion1(r, graphicVersion);
			}
		}

		private void LoadVersion1(BinaryReader r, uint graphicVersion)
		{
			// Base data comes first in the stream, so it must be read before this element's own
			// flag.
			base.LoadControlVersion99(r, graphicVersion);

			bool integralheight = r.ReadBoolean();

			if (m_control != null)
			{
				((ListBox)m_control).IntegralHeight = integralheight;
				OnPropsChanged();
			}
		}

		private void LoadVersion99(BinaryReader r, uint graphicVersion)
		{
			base.LoadControlVersion99(r, graphicVersion);

			bool integralheight = r.ReadBoolean();
			bool horzscrollbar = r.ReadBoolean();

			if (m_control != null)
			{
				((ListBox)m_control).IntegralHeight = integralheight;
				((ListBox)m_control).HorizontalScrollbar = horzscrollbar;
				OnPropsChanged();
			}
		}
		#endregion Persistence

		#region public methods

		public void UpdateItems(aaListItem[] items)
		{
			// Clearing Items drops the selection, so the value is captured first and restored by
			// value at runtime.
			object oldValue = Value;

			((ListBox)m_control).Items.Clear();
			if (items != null)
			{
				((ListBox)m_control).Items.AddRange(items);
			}
			
			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
			{
				// If the old value is no longer in the list, the selection stays cleared.
				Value = oldValue;
				
				if (HasRuntimePropertyMgr == true)
				{
					// Rebuilding can change both the item count and the top row, so both are
					// reported.
					RuntimePropertyMgr.OnPropertyValueChanged("Count");
					RuntimePropertyMgr.OnPropertyValueChanged("TopIndex");
				}
			}
			else
				OnPropsChanged();
		}

		#endregion public methods

		#region private methods

		/// <summary>
		/// Internal ValueChanged subscribers run before the runtime property notifications.
		/// </summary>
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (ValueChangedEvent != null)
			{
				ValueChangedEvent(this, EventArgs.Empty);
			}

			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr == true)
			{
				RuntimePropertyMgr.OnPropertyValueChanged("Value");
				RuntimePropertyMgr.OnPropertyValueChanged("SelectedValue");
				RuntimePropertyMgr.OnPropertyValueChanged("SelectedIndex");
			}
		}

		void OnControlVScroll(object sender, EventArgs e)
		{
			NotifyTopIndexChanged();
		}

		void OnControlSizeChanged(object sender, EventArgs e)
		{
			NotifyTopIndexChanged();
		}

		protected override void PostFontChange()
		{
			// Change events are suspended so the temporary values are not reported.
			SuspendPropertyChangeEvents();
			bool oldValue = IntegralHeight;
			// The setter ignores unchanged values. Going false then true forces at least one real
			// change, which makes the control recalculate its height for the new font.
			IntegralHeight = false;// make sure it changes on next line
			IntegralHeight = true;
			// This restores the value the user had.
			IntegralHeight = oldValue;
			ResumePropertyChangeEvents();
		}

		void NotifyTopIndexChanged()
		{
			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr == true)
			{
				RuntimePropertyMgr.OnPropertyValueChanged("TopIndex");
			}
		}

		void OnAnimationItemListChanged(object sender, EventArgs e)
		{
			UpdateItems(((aaListBoxAnimation)sender).SortedItems);
		}

		void SetupListChangeEvent()
		{
			// Detach from the previous animation before refetching, so the handler is never
			// attached twice or left on a replaced animation.
			if (m_animationDefault != null)
				m_animationDefault.ItemListChanged -= OnAnimationItemListChanged;

			m_animationDefault = Animations[RequiredAnimation] as aaListBoxAnimation;
			if (m_animationDefault != null)
			{
				// The list is filled at once, then kept in step through ItemListChanged.
				UpdateItems(m_animationDefault.SortedItems);
				m_animationDefault.ItemListChanged += OnAnimationItemListChanged;
			}
		}

		void RemoveListChangedEvent()
		{
			if (m_animationDefault != null)
			{
				m_animationDefault.ItemListChanged -= OnAnimationItemListChanged;
			}
		}

		private void OnGraphicElementAnimationStateChanged(aaGraphicElement graphicElement, aaAnimationsState newState)
		{
			// The container raises this for every element, so only this element's changes are
			// handled.
			if (graphicElement == this)
				SetupListChangeEvent();
		}
		#endregion private methods

		#region IKeyFilter Members

		//Left/Right arrow keys cause runtime exception because scripts are being run when arrow keys are pressed.
		public bool IsInputKey(Keys keydata, Keys modifiers)
		{
			// If this is a function key, then we do not consume.
			// 112 = minimum value in Keys for function keys
			// 135 = maximum value in Keys for function keys
			if ((int)keydata >= 112 && (int)keydata <= 135)
				return false;

			// If shift is pressed, then we do not consume.
			if ((modifiers & Keys.Shift) == Keys.Shift)
				return false;

			// If control is pressed, then we do not consume.
			if ((modifiers & Keys.Control) == Keys.Control)
				return false;

			// Specifically check for the return key or the space key before consuming.
			// The return key or the space key will invoke the OnClick event.
			if (keydata == Keys.Return || keydata == Keys.Space)
			{
				// FB 35129 - Mouse-up does not fire correctly if the left mouse button is cancelled with the right mouse button.
				// This changes the state of the graphic element and is treated as a click without releasing the mouse button.
				// The container checks for this occurrance and forces a click event when the OnPointMenuClosed event is fired.
				// However, the click event needs to be detected and we should not block it, so we do not consume the event.
				if (m_graphicElementState != aaGraphicElementState.Hover && m_container.GetHilightedGraphicElement() != null)
					return false;
			}

			// Every remaining key, arrows included, is consumed by the list box.
			return true;
		}

		#endregion
	}
}
