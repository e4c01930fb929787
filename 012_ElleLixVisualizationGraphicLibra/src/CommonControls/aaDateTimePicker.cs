using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// aaDateTimePicker repersents a DateTime Picker
    /// </summary>
    public class aaDateTimePicker : aaCommonControl, IKeyFilter
    {
        /// <summary>
        /// Handlers registered through the ValueChanged event. They are invoked only from
        /// OnDateValueChanged, with this element as sender.
        /// </summary>
        private EventHandler m_valueChanged;
        //on ESC close drop down and skip object
        private bool bDropDownClosed = false; 
       
        /// <summary>
        /// Win32 left-button message codes. They are posted to the control so it clicks its own
        /// drop-down arrow from theControl_LostFocus.
        /// </summary>
        const int WM_LBUTTONDOWN = 0x201;
        const int WM_LBUTTONUP = 0x202;
        /// <summary>
        /// PostMessage only queues the message to the control's window and returns at once. The
        /// synthetic click is handled later by the message loop, after the focus handler has
        /// returned.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Only the element type is set here. The WinForms control comes from CreateControl, so
        /// ThisControl can be null until then, and every accessor checks for that.
        /// </summary>
        internal aaDateTimePicker()
        {
            this.m_type = aaGraphicElementType.DateTimePicker;
        }

        /// <summary>
        /// Cleanup function
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// ShowUpDown false gives the calendar drop-down with its arrow button. The DropDown and
        /// CloseUp handlers and the synthetic arrow click in theControl_LostFocus all rely on it.
        /// Long matches what Format reports without a control and its DefaultValue attribute.
        /// </summary>
        protected override Control CreateControl()
        {
            return new System.Windows.Forms.DateTimePicker
            {
                Format = DateTimePickerFormat.Long,
                ShowUpDown = false,
            };
        }

        public override bool Initialize(
            aaGraphicContainer p_parentContainer,
            aaGraphicContainer p_owningContainer,
            aaSharedAmbientData p_sharedAmbientData,
            bool p_UILess)
        {
            var retVal = base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess);
            if (!retVal)
            {
                // If is failes, the control initialization aborted.
                return false;
            }

            System.Windows.Forms.DateTimePicker datetimePickerControl = this.ThisControl;
            // Handlers are attached only at runtime with a live control. In design mode, value
            // changes raise neither ValueChanged nor the runtime "Value" notification.
            if (this.m_container != null && this.m_container.DesignMode == aaDesignMode.Runtime && datetimePickerControl != null)
            {
                datetimePickerControl.ValueChanged += this.OnDateValueChanged;
                datetimePickerControl.DropDown += theControl_DropDown;
                datetimePickerControl.CloseUp += theControl_CloseUp;
                datetimePickerControl.LostFocus += theControl_LostFocus;
                //ESC closes calendar drop down
                datetimePickerControl.GotFocus += theControl_GotFocus;
            }
            
            return retVal;
        }

        /// <summary>
        /// Any focus gain resets the flag to closed. Only a DropDown after it, with no CloseUp yet,
        /// leaves it open when focus is lost.
        /// </summary>
        void theControl_GotFocus(object sender, EventArgs e)
        {
            bDropDownClosed = true; 
        }

        void theControl_DropDown(object sender, EventArgs e)
        {
            bDropDownClosed = false; 
        }

        void theControl_CloseUp(object sender, EventArgs e)
        {
            bDropDownClosed = true; 
        }

        //on ESC close calendar drop down and skip object
        void theControl_LostFocus(object sender, EventArgs e)
        {
            // When focus leaves while the calendar is open, a posted click on the arrow closes it.
            // Otherwise the calendar would stay open on a control that no longer has focus.
            if (!bDropDownClosed)
            {
                // calculate down arrow location
                int width = ThisControl.Width - 10;
                // y is the vertical middle, and x is 10 pixels left of the right edge, where the
                // arrow sits.
                int height = ThisControl.Height / 2;
                // Packs the point as lParam, with x in the low 16 bits and y in the high 16 bits.
                // For a 120 by 21 control, x = 110, y = 10, lParam = 110 + 10 * 65536 = 655470.
                int location = width + height * 65536;

                // simulate mouse button down and up at down arrow location to close drop down
                PostMessage(ThisControl.Handle, WM_LBUTTONDOWN , 1, location);
                // wParam 1 is the MK_LBUTTON key-state flag. The up message follows the down so
                // the control sees a complete click.
                PostMessage(ThisControl.Handle, WM_LBUTTONUP, 1, location);
            }
        }

        public override void Uninitialize()
        {
            System.Windows.Forms.DateTimePicker datetimePickerControl = this.ThisControl;
            // Same condition as in Initialize, so the value handler is removed only where it was
            // added.
            if (this.m_container != null && this.m_container.DesignMode == aaDesignMode.Runtime && datetimePickerControl != null)
            {
                datetimePickerControl.ValueChanged -= this.OnDateValueChanged;
            }

            base.Uninitialize();
        }

        /// <summary>
        /// The aaGraphicElementType value.
        /// </summary>
        public override aaGraphicElementType Type
        {
            get { return aaGraphicElementType.DateTimePicker; }
        }

        /// <summary>
        /// Specifies whether the element supports TextColor property
        /// </summary>
        protected override bool SupportsTextColor
        {
            get { return false; }
        }

        /// <summary>
        /// Specifies whether the element supports FillColor property
        /// </summary>
        protected override bool SupportsFillColor
        {
            get { return false; }
        }

        /// <summary>
        /// aaGraphicElement level property that specifies the TextColor.
        /// This property is exposed using ICustomTypeDescriptor interface.
        /// </summary>
        [Browsable(false)]
        public override aaFillStyle TextColor
        {
            get { return base.TextColor; }
            set { base.TextColor = value; }
        }

        /// <summary>
        /// aaGraphicElement level property that specifies the FillColor.
        /// This property is exposed using ICustomTypeDescriptor interface.
        /// </summary>
        [Browsable(false)]
        public override aaFillStyle FillColor
        {
            get { return base.FillColor; }
            set { base.FillColor = value; }
        }

        /// <summary>
        /// Specifies whether the element can change its height when Editor Resizes it in one direction.
        /// </summary>
        public override bool CanChangeHeight
        {
            // not resizable in the height
            get { return false; }
        }

        /// <summary>
        /// Returns the animation type required by this control.
        /// </summary>
        public override aaAnimationType RequiredAnimation
        {
            get
            {
                return aaAnimationType.DateTimePicker;
            }
        }

        public override aaAnimationType SupportedAnimations
        {
            get
            {
                // Remove certaiun animations from the supported list
                aaAnimationType supportedAnimationTypes = base.SupportedAnimations;
                // Fill, text style and percent-fill animations are dropped, matching
                // SupportsFillColor and SupportsTextColor returning false.
                supportedAnimationTypes = supportedAnimationTypes & ~aaAnimationType.FillStyle;
                supportedAnimationTypes = supportedAnimationTypes & ~aaAnimationType.TextStyle;
                supportedAnimationTypes = supportedAnimationTypes & ~aaAnimationType.PercentFill;
                return supportedAnimationTypes;
            }
        }


        #region  Events
        /// <summary>
        /// ValueChanged event, this is fired when a value is changed in the control
        /// </summary>
        internal override event EventHandler ValueChanged
        {
            // Synchronized on an instance accessor locks this element, so concurrent add and
            // remove on m_valueChanged do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_valueChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_valueChanged -= value;
            }
        }
        #endregion
        #region Interface Methods and Properties

        /// <summary>
        /// Gets or sets the Default value of the element.  This value will be displayed upon open.
        /// </summary>
        public override object Value
        {
            // Reads the control's current value, or MinValue when no control exists.
            get { return DefaultValue; }
            set
            {
                DateTime dt = DateTime.MinValue;

                try
                {   // convert the value to DateTime using UserDefaultCultureInfo
                    // Strings are parsed with aaData.UserDefaultCultureInfo. A null value converts
                    // to DateTime.MinValue, which is below any DateTimePicker MinDate, so
                    // DefaultValue then rejects it with a warning.
                    dt = Convert.ToDateTime(value, aaData.UserDefaultCultureInfo);
                }
                catch
                {
                    Diagnostics.Logger.LogWarning(
                        String.Format("Unable to convert {0} to DateTime in {1}", value, Name));
                    // Unconvertible input is logged and the current value kept; the exception is
                    // not passed on.
                    return;
                }

                // Use DefaultValue setter for validity check
                this.DefaultValue = dt;
            }
        }
      
        /// <summary>
        /// Gets or sets the Date and Time as set in the DatePicker.
        /// </summary>
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("DateTimePicker.DefaultValue")]
        public DateTime DefaultValue
        {
            get
            {
                // If control is null, return MinValue;
                System.Windows.Forms.DateTimePicker control = ThisControl;
                
                if (control == null)
                {
                    return DateTime.MinValue;
                }

                return control.Value;
            }
            set
            {
                System.Windows.Forms.DateTimePicker control = ThisControl;
                // Setting an equal value is a no-op, with no undo record and no property
                // notification.
                if (control != null && control.Value != value)
                {
                    // Values outside MinDate..MaxDate are logged and ignored, so the control's own
                    // out-of-range exception is never reached.
                    if (value >= control.MinDate && value <= control.MaxDate)
                    {
                        // The undo record needs the old value, so control.Value is read before the
                        // assignment below.
                        if ((m_container != null) && (m_container.DesignMode == aaDesignMode.Design))
                        {
                            this.m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.DefaultValue,
                                                                                  value, control.Value);
                        }
                        // At runtime this also raises the control's ValueChanged, which reaches
                        // OnDateValueChanged.
                        control.Value = value;
                        OnPropsChanged();
                    }
                    else
                    {
                        Diagnostics.Logger.LogWarning(
                            String.Format("Attempt to set out of range value for {0}", Name));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the display format of date and time displayed in the control.
        /// Currently Custom format is not supported from the UI(Property grid)
        /// instead it can be set from the server scripts.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("DateTimePicker.Format")]
        [DefaultValue(DateTimePickerFormat.Long)]
        public DateTimePickerFormat Format
        {
            get
            {
                // If control is null, return Long;
                System.Windows.Forms.DateTimePicker control = ThisControl;

                if (control == null)
                {
                    return DateTimePickerFormat.Long;
                }
                else
                {
                    return ThisControl.Format;
                }

            }
            set
            {
                // Convert and validate arguments
                System.Windows.Forms.DateTimePicker control = ThisControl;
                // Unlike DefaultValue, nothing changes when there is no container.
                if (control != null && control.Format != value && this.m_container != null)
                {
                    // Inform the undo/redo manager in design mode
                    if ((m_container.DesignMode == aaDesignMode.Design))
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.Format, value, control.Format);
                    }

                    // Refresh the property grid only when needed, 
                    // because it causes redraw even when there is no changes
                    // made to any properties. Note that it flickers the editor.
                    if (control.Format == DateTimePickerFormat.Custom || value == DateTimePickerFormat.Custom)
                    {
                        // GetCurrentProperties makes CustomFormat read-only or editable depending
                        // on Format. Cached descriptors are therefore dropped only when Custom is
                        // entered or left.
                        this.ClearPropertyDescriptorsCache();
                    }

                    control.Format = value;

                    // if user select custom from property grid, 
                    // then assigned the custom format to the long date pattern.
                    if (control.Format == DateTimePickerFormat.Custom)
                    {
                        // An existing custom pattern is kept. This fill-in is not recorded
                        // separately for undo.
                        if (control.CustomFormat == null || control.CustomFormat == String.Empty)
                            control.CustomFormat = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
                    }

                    this.OnPropsChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the custom display format of date and time displayed in the control.
        /// Custom format is not available from the graphic editor UI, it can be set from the 
        /// user scripts. This property gets activaited only when the Format property is set to 
        /// DateTimePickerFormat.Custom.
        /// </summary>
        [aaLocalizedCategory("Category.Appearance")]
        [aaLocalizedDescription("DateTimePicker.CustomFormat")]
        public string CustomFormat
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = ThisControl;

                // A null pattern is reported as an empty string.
                if (control == null || ThisControl.CustomFormat == null)
                {
                    return String.Empty;
                }
                else
                {
                    return ThisControl.CustomFormat;
                }
            }
            set
            {
                System.Windows.Forms.DateTimePicker control = ThisControl;
                // Needs both a control and a container. An equal value does nothing.
                if ((control != null) && (control.CustomFormat != value) && (m_container != null))
                {
                    if ((m_container.DesignMode == aaDesignMode.Design))
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.CustomFormat, value, control.CustomFormat);
                    }
                    ThisControl.CustomFormat = value;
                    this.OnPropsChanged();
                }
            }
        }

        #endregion
        #region Internal Methods and Properties

        /// <summary>
        /// Gets the DateTime Picker Control, the Control may not be available at the time of construction
        /// </summary>
        [Browsable(false)]
        private DateTimePicker ThisControl
        {
            get
            {
                // Null before CreateControl has produced the control, or when m_control is not a
                // DateTimePicker.
                if (this.m_control != null)
                {
                    return this.m_control as DateTimePicker;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the color used for the monthly background of the month calendar displayed as the 
        /// drop-down portion of the control.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public Color MonthBackColor
        {
           get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                    // Black is only a placeholder when there is no control. The setter then does
                    // nothing, so a value set at that time is not kept.
                    return Color.Black;
                }
                else
                {
                    return control.CalendarMonthBackground;
                }
            }
            set
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null && control.CalendarMonthBackground != value)
                {
                    // Inform the undo/redo manager in design mode
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.MonthBackColor, value, control.CalendarMonthBackground);
                    }

                    control.CalendarMonthBackground = value;
                    this.OnPropsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color used for the text of the days in the month calendar.
        /// that are prior to and after the displayed month dates.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public Color MonthTrailingForeColor
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                    return System.Drawing.Color.Black;
                }
                else
                {
                    return control.CalendarTrailingForeColor;
                }
            }
            set
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null && control.CalendarTrailingForeColor != value)
                {
                    // Inform the undo/redo manager in design mode
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.TrailingForeColor, value, control.CalendarTrailingForeColor);
                    }

                    control.CalendarTrailingForeColor = value;
                    this.OnPropsChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the color used for the month calendar's title background.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public Color TitleBackColor
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                    return System.Drawing.Color.Black;
                }
                else
                {
                    return control.CalendarTitleBackColor;
                }
            }

            set
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null && control.CalendarTitleBackColor != value)
                {
                    // Inform the undo/redo manager in design mode
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.TitleBackColor, value, control.CalendarTitleBackColor);
                    }

                    control.CalendarTitleBackColor = value;
                    this.OnPropsChanged();
                }
            }
        }


        /// <summary>
        /// Gets or sets the color used for the text that is displayed in the month calendar's title.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public Color TitleForeColor
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                   return Color.Black;
                }
                else
                {
                    return control.CalendarTitleForeColor;
                }
            }
            set
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null && control.CalendarTitleForeColor != value)
                {
                    // Inform the undo/redo manager in design mode
                    if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                    {
                        this.m_container.OnGraphicElementPropertyValueChanged(this, 
                            aaPropertyName.TitleForeColor, value, control.CalendarTitleForeColor);
                    }

                    control.CalendarTitleForeColor = value;
                    this.OnPropsChanged();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum allowable date and time selectable in the control.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public DateTime MinDate
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return control.MinDate;
                }
            }

            set
            {

                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null)
                {
                    // No undo record or property notification here. The control throws if the new
                    // MinDate is above MaxDate, so change the bounds in an order that keeps
                    // MinDate <= MaxDate.
                    control.MinDate = value;
                }
                else
                {
                    Diagnostics.Logger.LogError("Cannot set MinDate on the date time picker");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum allowable date and time selectable in the control.
        /// This property is not browsable and cannot be set from the editor at this time.
        /// </summary>
        [Browsable(false)]
        public DateTime MaxDate
        {
            get
            {
                System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control == null)
                {
                    return DateTime.MaxValue;
                }
                else
                {
                    return control.MaxDate;
                }
            }

            set
            {

            System.Windows.Forms.DateTimePicker control = this.ThisControl;
                if (control != null)
                {
                    // A MaxDate below MinDate throws in the control, so widen the range before
                    // narrowing it.
                    control.MaxDate = value;
                }
                else
                {
                    Diagnostics.Logger.LogError("Cannot set MinDate on the date time picker");
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Sets the enable/disable states of custom property on ICustomTypeDescriptor
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns>PropertyDescriptorCollection</returns>
        public override PropertyDescriptorCollection GetCurrentProperties(Attribute[] attributes)
        {
            // The CustomFormat descriptor is replaced at the same index, so the property order in
            // the grid is unchanged.
            PropertyDescriptorCollection propertyDescriptors = base.GetCurrentProperties(attributes);

            // if the format is not custom, then make the CustomFormat property disabled(ReadOnly), so that 
            // the user cannot see the property values using the UI. 
            PropertyDescriptor propertyDescriptor = propertyDescriptors.Find("CustomFormat", false);
            if (propertyDescriptor != null)
            {
                int index = propertyDescriptors.IndexOf(propertyDescriptor);
                propertyDescriptors.Remove(propertyDescriptor);
                
                // Read-only when the container is read-only or Format is anything but Custom. This
                // relies on the Format setter clearing the descriptor cache.
                aaCustomPropertyDescriptor desc = new aaCustomPropertyDescriptor(
                    propertyDescriptor, 
                    m_container.ReadOnly || (Format != DateTimePickerFormat.Custom));
                
                propertyDescriptors.Insert(index, desc);
            }

            return propertyDescriptors;
        }

        #region protected methods



        private void OnDateValueChanged(object sender, EventArgs e)
        {
            // Listeners get this element as sender and EventArgs.Empty, not the WinForms control's
            // arguments.
            if (m_valueChanged != null)
            {
                this.m_valueChanged(this, EventArgs.Empty);
            }

            if (m_container != null)
            {
                if (m_container.DesignMode == aaDesignMode.Runtime)
                {
                    if (HasRuntimePropertyMgr)
                    {
                        // At runtime the runtime property manager is told that "Value" changed,
                        // after the ValueChanged listeners.
                        RuntimePropertyMgr.OnPropertyValueChanged("Value");
                    }
                }
            }
        }

        /// <summary>
        /// Field order here must match LoadControlProperties and LoadControlVersion99 exactly. It
        /// is the format name, then the custom pattern, then five ARGB colours (month background,
        /// calendar fore, title back, title fore, trailing fore), then the value as a 64-bit
        /// ToBinary number.
        /// </summary>
        protected override void SaveControlProperties(BinaryWriter w)
        {
            DateTimePicker dateTimepicker = this.m_control as DateTimePicker;
            w.Write(dateTimepicker.Format.ToString());
            String customFormat = dateTimepicker.CustomFormat;
            if (customFormat == null)
            {
                customFormat = String.Empty;
            }
            // BinaryWriter.Write(string) throws on null, so a missing pattern is stored as an
            // empty string.
            w.Write(customFormat);
            w.Write(dateTimepicker.CalendarMonthBackground.ToArgb());
            // CalendarForeColor is stored and restored even though this element exposes no
            // property for it.
            w.Write(dateTimepicker.CalendarForeColor.ToArgb());
            w.Write(dateTimepicker.CalendarTitleBackColor.ToArgb());
            w.Write(dateTimepicker.CalendarTitleForeColor.ToArgb());
            w.Write(dateTimepicker.CalendarTrailingForeColor.ToArgb());

            // ToBinary keeps the DateTimeKind, which a plain tick count would lose.
            w.Write(dateTimepicker.Value.ToBinary());
        }

        protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
        {
            if (this.m_control != null)
            {
                DateTimePicker dateTimepicker = this.m_control as DateTimePicker;
                // Enum.Parse ignores case here; a name that is not a DateTimePickerFormat member
                // throws.
                dateTimepicker.Format = (DateTimePickerFormat)Enum.Parse(typeof(DateTimePickerFormat), r.ReadString(), true);
                dateTimepicker.CustomFormat = r.ReadString();
                dateTimepicker.CalendarMonthBackground = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarForeColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTitleBackColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTitleForeColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTrailingForeColor = Color.FromArgb(r.ReadInt32());

                dateTimepicker.Value = DateTime.FromBinary(r.ReadInt64());
            }
        }

        /// <summary>
        /// Base data comes first in the stream, so base.LoadControlVersion99 must run before these
        /// reads.
        /// </summary>
        protected override void LoadControlVersion99(BinaryReader r, uint graphicVersion)
        {
            // Load base class properties first
            base.LoadControlVersion99(r, graphicVersion);

            DateTimePicker dateTimepicker = this.m_control as DateTimePicker;
            if (dateTimepicker != null)
            {
                dateTimepicker.Format = (DateTimePickerFormat)Enum.Parse(typeof(DateTimePickerFormat), r.ReadString(), true);
                dateTimepicker.CustomFormat = r.ReadString();
                dateTimepicker.CalendarMonthBackground = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarForeColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTitleBackColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTitleForeColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.CalendarTrailingForeColor = Color.FromArgb(r.ReadInt32());
                dateTimepicker.Value = DateTime.FromBinary(r.ReadInt64());
                
                // Unlike LoadControlProperties, this path reports the change through
                // OnPropsChanged.
                OnPropsChanged();
            }
            else
            {
                // Without a control, the same fields are read and discarded so the reader stays
                // positioned after this element's data.
                r.ReadString();
                r.ReadString();
                r.ReadInt32();
                r.ReadInt32();
                r.ReadInt32();
                r.ReadInt32();
                r.ReadInt32();
                r.ReadInt64();
            }
        }
        #endregion
        /// <summary>
        /// Interface implementation which is called by host to determine if control want to process this key stroke
        /// </summary>
        /// <param name="keydata">key which is pressed</param>
        /// <param name="modifiers">modifier which is used with key, e.g. ctrl, shift</param>
        /// <returns></returns>
        public bool IsInputKey(Keys keydata, Keys modifiers)
        {
            // Of the function keys only F4 is passed to the control.
            if (keydata >= Keys.F1 && keydata <= Keys.F24)
            {
                // F4 is the key that opens the calendar. Every other function key goes to the
                // host.
                return keydata == Keys.F4;
            }
            // Shift combinations go to the host. This is checked before Home and End, so
            // Shift+Home and Shift+End are not taken by the control.
            if ((modifiers & Keys.Shift) == Keys.Shift)
            {
                return false;
            }
            // ControlKey, Home and End go to the control even with Ctrl held, because this switch
            // comes before the Ctrl test.
            switch (keydata)
            {
                case Keys.ControlKey:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            // Any other Ctrl combination goes to the host.
            if ((modifiers & Keys.Control) == Keys.Control)
            {
                return false;
            }
            if (keydata == Keys.Return || keydata == Keys.Space)
            {
                // Return and Space go to the host when this element is not hovered and some
                // element is highlighted. Otherwise the control gets them.
                if (this.m_graphicElementState != aaGraphicElementState.Hover && this.m_container.GetHilightedGraphicElement() != null)
                {
                    return false;
                }
            }                        
            // Returning true hands the key to the control.
            return true;
        } 
    }
}
