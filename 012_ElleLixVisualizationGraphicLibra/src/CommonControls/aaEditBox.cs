using System;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
	/// <summary>
	/// EditBox Class.
	/// </summary>
	public class aaEditBox : aaCommonControl, ITextElement, IKeyFilter
	{

		/// <summary>
		/// Dispose Medhod inherited from Class aaCommonControl
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}
		/// <summary>
		/// Create UI control contained in the EditBox
		/// </summary>
		/// <returns>Contained Control</returns>
		/// <remarks>
		/// This member overrides <see cref="aaCommonControl.CreateControl"/> .
		/// </remarks>
		protected override Control CreateControl()
		{
			// MaxLength 0 lets the TextBox take text up to its own limit. AutoSize off lets the
			// element's bounds set the height.
			Control control = new TextBox() {AutoSize = false, Multiline = true, MaxLength = 0, ReadOnly = false, ScrollBars = ScrollBars.Both};
			return control;
		}
		/// <summary>
		/// The EditBox Type
		/// </summary>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.Type"/> .
		/// </remarks>
		public override aaGraphicElementType Type 
		{
			get 
			{
				return aaGraphicElementType.Editbox;
			}
		}
		/// <summary>
		/// Get Panel Animation Type Name
		/// </summary>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.RequiredAnimation"/> .
		/// </remarks>
		public override aaAnimationType RequiredAnimation
		{
			get
			{
				return aaAnimationType.EditBox;
			}
		}
		/// <summary>
		/// Setting the Name of EditBox
		/// </summary>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.Name"/> .
		/// </remarks>
		public override string Name 
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				// Only in design mode, and only while the box is empty, a rename copies the name
				// into the text. Existing text is never overwritten.
				if (m_control != null && m_container != null && m_container.DesignMode == aaDesignMode.Design)
				{
					// standard behavior on early rename to set text of elements
					if (m_control.Text == null || m_control.Text.Length == 0)
					{
						m_control.Text = m_strText = base.Name;
						OnPropsChanged();
					}
				}
			}
		}
		/// <summary>
		/// Perform non-UI initialization of the elements
		/// </summary>
		/// <param name="p_parentContainer">Parent Container containing this element</param>
		/// <param name="p_owningContainer">closest ancestor container that this element belongs to.</param>
		/// <param name="p_sharedAmbientData">Shared Ambient Data</param>
		/// <param name="p_UILess">boolean Value indicating UI is present or Not</param>
		/// <returns>Bolean</returns>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.Initialize"/> .
		/// </remarks>
		public override bool Initialize(aaGraphicContainer p_parentContainer, aaGraphicContainer p_owningContainer, aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
		{
			if (!base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess))
			{
				return false;
			}
			
			// Handlers are attached only at runtime, so the design surface gets no text or key
			// tracking.
			if (m_control != null && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
			{
				((TextBox)m_control).TextChanged += new EventHandler(OnTextChanged);
				((TextBox)m_control).KeyDown += new KeyEventHandler(OnKeyDown);
			}
            return true;
		}
		/// <summary>
		/// Un-Initialize the  existing UI 
		/// </summary>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.Uninitialize"/> .
		/// </remarks>
		public override void Uninitialize()
		{
			// The condition must match Initialize. Removing through a new delegate works because
			// delegates compare by target and method.
			if(m_control != null && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
			{
				((TextBox)m_control).TextChanged -= new EventHandler(OnTextChanged);
				((TextBox)m_control).KeyDown -= new KeyEventHandler(OnKeyDown);
			}
			base.Uninitialize();
		}
		/// <summary>
		/// This method has been added to retrieve the configured references for this element
		/// </summary>
		/// <param name="ReferenceList">Computed List of References</param>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.GetConfiguredReferences"/> .
		/// </remarks>
		internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList)
		{
			// RequestType is a flag set, so one request can ask for text strings, tag references,
			// or both.
			if ((ReferenceList.RequestType & TextSubstitutionRequestType.Text) != 0)
			{
				ReferenceList.AddTextString(Text,this);
			}
			if ((ReferenceList.RequestType & TextSubstitutionRequestType.Tag) != 0)
			{
				base.GetConfiguredReferences(ref ReferenceList);
			}
		}
		/// <summary>
		/// Will be always false up until we implement undo for runtime behaviors.
		/// This contract needed by runtime to tell a graphic element that the user
		/// clicked their way out of the dropdown.
		/// </summary>
		/// <remarks>
		/// This member implements <see cref="ITextElement.IsTextValueChanged"/> .
		/// </remarks>
		[System.ComponentModel.Browsable(false)]
		public bool IsTextValueChanged 
		{
			// Always reads false, and assignments are ignored.
			get {return false;}
			set {}
		}
		/// <summary>
		/// Sets or Returns the Text property of the EditBox
		/// </summary>
		[aaLocalizedDescription("EditBox.Text")]
		[aaLocalizedCategory("Category.Text")]
		[aaRuntimePropertyAttribute(true)]
		public string Text
		{
			get
			{
				return m_strText;
			}
			set
			{
				// Before the control exists, the value is only stored and no change is reported.
				if(m_control==null) 
				{
					m_strText = value;
					return;
				}
				// The comparison is against the control's text, so assigning the same value raises
				// nothing.
				if(m_control.Text != value)
				{
					// In design mode the container is told the new value and the old control text
					// before the change is applied.
					if(m_container!=null && m_container.DesignMode == aaDesignMode.Design)m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ControlText, value, m_control.Text);

					TextBox txt = m_control as TextBox;

					if (txt != null) {
						// The selection is captured and restored, so a programmatic update does
						// not move the caret to the start.
						int nSelStart = txt.SelectionStart;
						int nSelLength = txt.SelectionLength;
						// save off so that undo will work
						txt.Text = value;
						m_strText = value;
						//reset the cursor
						txt.Select(nSelStart,nSelLength);
						}

					UpdateDefaultFont();

					OnPropsChanged();
				}
			}
		}
		/// <summary>
		/// Sets or Returns the Multiline property of the EditBox
		/// </summary>
		[System.ComponentModel.DefaultValue(true)]
		[aaLocalizedDescription("EditBox.Multiline")]
		[aaLocalizedCategory("Category.Appearance")]
		public bool Multiline
		{
			get
			{
				return m_control != null && ((TextBoxBase)m_control).Multiline;
			}
			set
			{
				if(m_control!=null)
				{
					if(m_container!=null && m_container.DesignMode == aaDesignMode.Design)m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Multiline, value, ((TextBoxBase)m_control).Multiline);
					((TextBoxBase)m_control).Multiline = value;
					OnPropsChanged();
				}
			}
		}
		/// <summary>
		/// Sets or Returns the ReadOnly property of the EditBox
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[aaLocalizedDescription("EditBox.ReadOnly")]
		[aaLocalizedCategory("Category.Appearance")]
		[aaRuntimePropertyAttribute(true)]
		public bool ReadOnly
		{
			get
			{
				return m_control != null && ((TextBoxBase)m_control).ReadOnly;
			}
			set
			{
				if (m_control != null)
				{
					if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
						m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.ReadOnly, value, ((TextBoxBase)m_control).ReadOnly);
					((TextBoxBase)m_control).ReadOnly = value;
					RuntimePropertyMgr.OnPropertyValueChanged("ReadOnly");
					OnPropsChanged();
				}
			}
		}
		/// <summary>
		/// Sets or Returns the Maximum Length of the Text in the EditBox
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int MaxLength
		{
			get
			{
				return m_control == null ? 0 : ((TextBoxBase)m_control).MaxLength;
			}
			set
			{
				if (m_control != null)
				{
					((TextBoxBase)m_control).MaxLength = value;
				}
			}
		}
		[System.ComponentModel.Browsable(false)]
		internal override bool HasLocalizableText
		{
			get { return base.HasLocalizableText;}
		}
		private EventHandler m_eventValueChanged;
		internal override event EventHandler ValueChanged 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_eventValueChanged+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_eventValueChanged-=value;
			}
		}
		/// <summary>
		/// Sets or Returns the Value property of the EditBox
		/// </summary>
		/// <remarks>
		/// This member overrides <see cref="aaGraphicElement.Value"/> .
		/// </remarks>
		public override object Value
		{
			get
			{
				return Text;
			}
			set
			{
				// Null becomes an empty string. Any other object is stored through ToString, so 42
				// becomes "42".
				Text = value != null ? value.ToString() : string.Empty;
			}
		}


		#region Load & Save of Text
		/// <summary>
		/// Update Text by loading the contents of a specified file
		/// </summary>
		/// <param name="filename"> Name of the file</param>
		[aaRuntimeMethod(true)]
		[aaLocalizedDescription("GraphicElement.EditBox.LoadTextDescription")]
		public void LoadText(string filename)
		{
			try
			{
                // Encoding.Default is the system ANSI code page, but this StreamReader constructor
                // still honours a byte order mark, so UTF-16 files written by SaveText read back
                // correctly. On any error the failure is logged and Text is left unchanged.
                using (StreamReader r = new StreamReader(filename, Encoding.Default))
				{
					Text = r.ReadToEnd();
				}
			}
			catch(Exception e)
			{
				ElleLix.Diagnostics.Logger.LogWarning(String.Format("Error loading text from file {0} in EditBox {1} -{2}", filename, Name, e));
			}
		}
		/// <summary>
		/// Save content to file
		/// </summary>
		/// <param name="filename">Name of the file</param>
		[aaLocalizedDescription("GraphicElement.EditBox.SaveTextDescription")]
		[aaRuntimeMethod(true)]
		public void SaveText(string filename)
		{
			try
			{
				// An existing file is overwritten, not appended to, and written as UTF-16 little
				// endian with a byte order mark.
				using(StreamWriter s = new StreamWriter(filename, false, Encoding.Unicode))
				{
					s.Write(Text);
				}
			}
			catch(Exception e)
			{
				ElleLix.Diagnostics.Logger.LogWarning(String.Format("Error saving text to file {0} in EditBox {1} -{2}", filename, Name, e));
			}
		}
		#endregion

		#region File Load & Save
		/// <summary>
		/// Writes the contents of Control's specific properties to Stream
		/// </summary>
		/// <param name="w">Binary Writer</param>
		/// <remarks>
		///This member overrides <see cref="aaCommonControl.SaveControlProperties(BinaryWriter) "/>.
		/// </remarks>
		protected override void SaveControlProperties(BinaryWriter w)
		{
			// BinaryWriter.Write(string) cannot take null, so an empty string is written instead.
			// The order text, Multiline, ReadOnly, MaxLength must match both loaders.
			if(m_control.Text!=null)w.Write(m_control.Text);
			else w.Write(string.Empty);
			w.Write(((TextBoxBase)m_control).Multiline);
			w.Write(((TextBoxBase)m_control).ReadOnly);
			w.Write(((TextBoxBase)m_control).MaxLength);
		}
		/// <summary>
		/// Loads the state of the Control from binary reader
		/// </summary>
		/// <param name="r">Binary Reader</param>
		/// <param name="graphicVersion">graphic version</param>
		/// <remarks>
		/// This member overrides <see cref="aaCommonControl.LoadControlProperties(BinaryReader, uint) "/>.
		/// </remarks> 
		protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
		{
			// The text is read before the control check, so the stored text is kept even when
			// there is no control.
			m_strText = r.ReadString();
			if(m_control!=null)
			{
				m_control.Text = m_strText;
				((TextBoxBase)m_control).Multiline = r.ReadBoolean();
				((TextBoxBase)m_control).ReadOnly = r.ReadBoolean();
				((TextBoxBase)m_control).MaxLength = r.ReadInt32();
			}
		}
		/// <summary>
		/// Load Control Properties
		/// </summary>
		/// <param name="r">Binary Reader</param>
		/// <param name="graphicVersion">graphic version</param>
		protected override void LoadControlVersion99(BinaryReader r, uint graphicVersion)
		{
			// The base data comes first in the stream, followed by this element's four values.
			base.LoadControlVersion99(r, graphicVersion);

			if(m_control!=null)
			{
				m_control.Text = m_strText = r.ReadString();
				((TextBoxBase)m_control).Multiline = r.ReadBoolean();
				((TextBoxBase)m_control).ReadOnly = r.ReadBoolean();
				((TextBoxBase)m_control).MaxLength = r.ReadInt32();

				OnPropsChanged();
			}
			else
			{
				// burn the data
				r.ReadString();
				// The values are read and dropped in their saved order, so the stream stays
				// positioned for whatever follows.
				r.ReadBoolean();
				r.ReadBoolean();
				r.ReadInt32();
			}
		}
		#endregion File Load & Save
		#region Events
		/// <summary>
		/// EditBox TextChanged event handler
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">event arguments</param>
		private void OnTextChanged(object sender, EventArgs e)
		{
			// Keep m_strText in sync with the Textbox
			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime) {
				m_strText = m_control.Text;
				}
			if (m_eventValueChanged != null) {
				m_eventValueChanged(this, EventArgs.Empty);
				}
			// One change raises two property names, and behaviours may listen to either one.
			if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr) {
				// trigger runtime events for behaviors 
				RuntimePropertyMgr.OnPropertyValueChanged("Value");
				// need to keep for backward compatibility
				RuntimePropertyMgr.OnPropertyValueChanged("Text");
				}
			}
		/// <summary>
		/// Elements keydown is handled by his KeyFilter standard method
		/// </summary>
		/// <param name="sender">source of event</param>
		/// <param name="e">event args</param>
		private void OnKeyDown(object sender,KeyEventArgs e)
		{
			// if isinputkey returns ctrl+A, we should implment it here
			if (e.Control == true && e.KeyCode == Keys.A)
			{
				//select all
				if(m_control != null)
				{
					((TextBox)m_control).SelectAll();
				}
			}
            
		    
		}
		#endregion Events
		#region IKeyFilter Members
		/// <summary>
		/// ElementWindow Forms that are inside aaElement asks element if it claims each key
		/// before using it for standard keys
		/// </summary>
		/// <param name="keydata">keys sent by Elementwindow to check if element claims it</param>
		/// <returns>a bool value indicating key is claimed or not</returns>
		public bool IsInputKey(Keys keydata, Keys modifiers)
		{
			// should let function key bubble up
			if(keydata >= Keys.F1 && keydata <= Keys.F24)
				return false;

            // special handler for the navigation keys
            // will be forwarded to the child control
            // and to its parents
            if (keydata == Keys.Home ||
                keydata == Keys.End ||
                keydata == Keys.PageUp ||
                keydata == Keys.PageDown)
            {
                return true;
            }

            // PTS 29589 - ctrl+shift+ up/down arrows are forwarded to the child control
            // and also to its parents
            if ((modifiers & Keys.Shift) == Keys.Shift)
            {
                // With Shift held, these keys are claimed. Any other shifted key falls through to
                // the Control check and, without Control, is claimed at the end.
                if (keydata == Keys.ControlKey ||
                    keydata == Keys.ShiftKey ||
                    keydata == Keys.Insert ||
                    keydata == Keys.Delete)
                {
                    return true;
                }
            }

			// Function keys were already refused above, so Ctrl with a function key also bubbles.
			// With Control held, only the listed editing keys are claimed and every other Ctrl
			// combination is refused.
			if((modifiers & Keys.Control) == Keys.Control)
			{
				// leave some ctrl+x now to be processed by element				
				if(keydata == Keys.ControlKey ||
					keydata == Keys.ShiftKey ||
					keydata == Keys.C ||
					keydata == Keys.V ||
					keydata == Keys.X ||
					keydata == Keys.Y ||
					keydata == Keys.Z ||
					keydata == Keys.A ||
                    keydata == Keys.Insert ||
                    keydata == Keys.Delete)
				{
					// return true to let the key go into the childcontrol	
					return true;
				}
				
				// should let ctrl modifier bubble up
				return false;
			}			

			if(keydata == Keys.Return || keydata == Keys.Space)
			{
				// Enter and Space are refused only when this box is not hovered and the container
				// has a highlighted element, so that element receives them.
				if (m_graphicElementState != aaGraphicElementState.Hover)
				{
					// comboboxs and listboxs inside editbox do not let user to use Enter key
					// so we need to remove return key in the last condition - OnlyhiglightedElements
					// to grab non-hilighted elements
					if (m_container.GetHilightedGraphicElement()!=null)
					{
						return false;
					}
				}
			}
			
			// Every key not refused above is claimed, including plain letters and arrows.
			return true;
		}
		#endregion

		/// <summary>
		/// Starts empty rather than null, so Text and SaveControlProperties have a string before
		/// any assignment.
		/// </summary>
		private string m_strText = string.Empty;
    }
}
