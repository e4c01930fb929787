/*
 * Wraps a Windows Forms MonthCalendar as a graphic element, reading and writing its settings
 * directly on that control. In the editor, each property setter reports the old and new values
 * through the container before applying a change, then calls OnPropsChanged. At run time
 * Initialize hooks the calendar's DateChanged, which raises ValueChanged and tells the runtime
 * property manager that "Value" changed; Uninitialize unhooks it. Value, DefaultValue and the
 * control's SelectionStart all refer to one date. SaveControlProperties and LoadControlProperties
 * write and read the settings as a fixed sequence of binary fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// A month calendar element. Its settings live in the wrapped MonthCalendar; editor changes
    /// are reported for undo before they are applied, and at run time a change of the selected
    /// date raises ValueChanged and the runtime "Value" notification.
    /// </summary>
    public class aaCalendarControl : aaCommonControl
    {
        /// <summary>
        /// Backing delegate for ValueChanged. Handlers are added and removed under a lock, and
        /// OnDateChanged invokes it.
        /// </summary>
        private EventHandler m_valueChanged;

        public aaCalendarControl()
        {
            this.m_type = aaGraphicElementType.Calendar;
        }

        protected override Control CreateControl()
        {
            // Only one date can be selected, so SelectionStart alone is the selected value.
            return new MonthCalendar { MaxSelectionCount = 1 };
        }

        private MonthCalendar ThisControl
        {
            // Null when no control exists or it is not a MonthCalendar. Most members below check
            // for this and fall back to a default or do nothing.
            get { return m_control as MonthCalendar; }
        }

        public override aaGraphicElementType Type
        {
            get { return aaGraphicElementType.Calendar; }
        }

        public override aaAnimationType RequiredAnimation
        {
            get { return aaAnimationType.Calendar; }
        }

        public override bool Initialize(aaGraphicContainer p_parentContainer, aaGraphicContainer p_owningContainer,
            aaSharedAmbientData p_sharedAmbientData, bool p_UILess)
        {
            if (!base.Initialize(p_parentContainer, p_owningContainer, p_sharedAmbientData, p_UILess))
            {
                return false;
            }
            // Date changes are forwarded only at run time; in design mode the handler is not
            // attached.
            if (ThisControl != null && m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
            {
                // Removing the handler first keeps a second Initialize from attaching it twice.
                ThisControl.DateChanged -= OnDateChanged;
                ThisControl.DateChanged += OnDateChanged;
            }
            return true;
        }

        public override void Uninitialize()
        {
            if (ThisControl != null)
            {
                // The handler is removed in any mode; removing one that was never added does
                // nothing.
                ThisControl.DateChanged -= OnDateChanged;
            }
            base.Uninitialize();
        }

        internal override event EventHandler ValueChanged
        {
            // Synchronized locks the instance, so handlers added or removed from different threads
            // do not lose each other's changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_valueChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_valueChanged -= value; }
        }

        private void OnDateChanged(object sender, DateRangeEventArgs e)
        {
            // Listeners are called first, then the runtime notification, which needs run-time mode
            // and a property manager.
            if (m_valueChanged != null)
            {
                m_valueChanged(this, EventArgs.Empty);
            }
            if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr)
            {
                RuntimePropertyMgr.OnPropertyValueChanged("Value");
            }
        }

        /// <summary>
        /// The selected date; a value that is no date is logged and ignored.
        /// </summary>
        public override object Value
        {
            // Same as DefaultValue: the control's SelectionStart, or DateTime.MinValue when there
            // is no control.
            get { return DefaultValue; }
            set
            {
                DateTime date;
                try
                {
                    // Strings are parsed in the user's default culture. A value Convert cannot
                    // turn into a date is logged and leaves the date unchanged.
                    date = Convert.ToDateTime(value, aaData.UserDefaultCultureInfo);
                }
                catch
                {
                    ElleLix.Diagnostics.Logger.LogWarning(String.Format("Unable to convert {0} to DateTime in {1}", value, Name));
                    return;
                }
                // The value goes through DefaultValue, so its range check applies here too. Undo
                // is reported only in design mode.
                DefaultValue = date;
            }
        }

        /// <summary>
        /// Reports an editor change for undo, then lets the caller apply it.
        /// </summary>
        private void Record(aaPropertyName name, object newValue, object oldValue)
        {
            // Outside design mode nothing is recorded, so run-time changes leave no undo entries.
            if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
            {
                m_container.OnGraphicElementPropertyValueChanged(this, name, newValue, oldValue);
            }
        }

        /// <summary>
        /// Sets one of the calendar's settings when it differs: reports it for undo, applies it
        /// and redraws.
        /// </summary>
        private void SetCalendar<T>(aaPropertyName name, T value, Func<MonthCalendar, T> get, Action<MonthCalendar, T> set)
        {
            MonthCalendar control = ThisControl;
            // Equals on the boxed value decides. An equal value makes no undo entry and no redraw.
            if (control != null && !get(control).Equals(value))
            {
                // Recorded before set is called, while get still returns the old value.
                Record(name, value, get(control));
                set(control, value);
                OnPropsChanged();
            }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public DateTime DefaultValue
        {
            get { return ThisControl == null ? DateTime.MinValue : ThisControl.SelectionStart; }
            set
            {
                MonthCalendar control = ThisControl;
                if (control != null && control.SelectionStart != value)
                {
                    // A date outside MinDate..MaxDate is logged and dropped instead of being
                    // passed to the control.
                    if (value < control.MinDate || value > control.MaxDate)
                    {
                        ElleLix.Diagnostics.Logger.LogWarning(String.Format("Attempt to set out of range value for {0}", Name));
                        return;
                    }
                    Record(aaPropertyName.DefaultValue, value, control.SelectionStart);
                    control.SetDate(value);
                    OnPropsChanged();
                }
            }
        }

        [Browsable(false)]
        public DateTime MinDate
        {
            // Without a control, the limits fall back to DateTimePicker's minimum and maximum.
            get { return ThisControl == null ? DateTimePicker.MinimumDateTime : ThisControl.MinDate; }
            set
            {
                // A MinDate later than MaxDate is ignored. These limit changes are applied without
                // an undo record.
                if (ThisControl != null && value <= ThisControl.MaxDate)
                {
                    ThisControl.MinDate = value;
                    OnPropsChanged();
                }
            }
        }

        [Browsable(false)]
        public DateTime MaxDate
        {
            get { return ThisControl == null ? DateTimePicker.MaximumDateTime : ThisControl.MaxDate; }
            set
            {
                // Likewise, a MaxDate earlier than MinDate is ignored.
                if (ThisControl != null && value >= ThisControl.MinDate)
                {
                    ThisControl.MaxDate = value;
                    OnPropsChanged();
                }
            }
        }

        [Browsable(false)]
        public DateTime[] BoldedDates
        {
            get { return ThisControl == null ? new DateTime[0] : ThisControl.BoldedDates; }
            set
            {
                if (ThisControl != null)
                {
                    // Null clears the bolded dates.
                    ThisControl.BoldedDates = value ?? new DateTime[0];
                    OnPropsChanged();
                }
            }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public int CalendarRows
        {
            get { return ThisControl == null ? 1 : ThisControl.CalendarDimensions.Height; }
            set
            {
                // Zero or negative counts are ignored. Changing rows keeps the column count: a
                // 2-row, 3-column calendar, Size(3, 2), set to 4 rows becomes Size(3, 4).
                if (value > 0)
                    SetCalendar(aaPropertyName.CalendarRows, value, c => c.CalendarDimensions.Height, (c, v) => c.CalendarDimensions = new Size(c.CalendarDimensions.Width, v));
            }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public int CalendarColumns
        {
            get { return ThisControl == null ? 1 : ThisControl.CalendarDimensions.Width; }
            set
            {
                // Likewise, changing columns keeps the height, which is the row count.
                if (value > 0)
                    SetCalendar(aaPropertyName.CalendarColumns, value, c => c.CalendarDimensions.Width, (c, v) => c.CalendarDimensions = new Size(v, c.CalendarDimensions.Height));
            }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public bool ShowToday
        {
            // These defaults apply only while no control exists.
            get { return ThisControl == null ? true : ThisControl.ShowToday; }
            set { SetCalendar(aaPropertyName.ShowToday, value, c => c.ShowToday, (c, v) => c.ShowToday = v); }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public Day FirstDayOfWeek
        {
            get { return ThisControl == null ? Day.Default : ThisControl.FirstDayOfWeek; }
            set { SetCalendar(aaPropertyName.FirstDayOfWeek, value, c => c.FirstDayOfWeek, (c, v) => c.FirstDayOfWeek = v); }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public Color TitleFillColor
        {
            get { return ThisControl == null ? SystemColors.ActiveCaption : ThisControl.TitleBackColor; }
            set { SetCalendar(aaPropertyName.TitleBackColor, value, c => c.TitleBackColor, (c, v) => c.TitleBackColor = v); }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public Color TitleTextColor
        {
            get { return ThisControl == null ? SystemColors.ActiveCaptionText : ThisControl.TitleForeColor; }
            set { SetCalendar(aaPropertyName.TitleForeColor, value, c => c.TitleForeColor, (c, v) => c.TitleForeColor = v); }
        }

        [aaLocalizedCategory("Category.Appearance")]
        public Color TrailingTextColor
        {
            get { return ThisControl == null ? SystemColors.GrayText : ThisControl.TrailingForeColor; }
            set { SetCalendar(aaPropertyName.TrailingForeColor, value, c => c.TrailingForeColor, (c, v) => c.TrailingForeColor = v); }
        }

        /// <summary>
        /// Field order: rows, columns, show-today, first day, the three colours as ARGB, then the
        /// selected date as ToBinary; LoadControlProperties reads the same order.
        /// </summary>
        protected override void SaveControlProperties(BinaryWriter w)
        {
            MonthCalendar control = ThisControl;
            // Height (rows) is written before Width (columns), and the reader takes them in that
            // order.
            w.Write(control.CalendarDimensions.Height);
            w.Write(control.CalendarDimensions.Width);
            w.Write(control.ShowToday);
            w.Write((int)control.FirstDayOfWeek);
            // Colours are stored as 32-bit ARGB values, and the date as ToBinary, which keeps its
            // DateTimeKind.
            w.Write(control.TitleBackColor.ToArgb());
            w.Write(control.TitleForeColor.ToArgb());
            w.Write(control.TrailingForeColor.ToArgb());
            w.Write(control.SelectionStart.ToBinary());
        }

        protected override void LoadControlProperties(BinaryReader r, uint graphicVersion)
        {
            MonthCalendar control = ThisControl;
            // Without a control, nothing is read from the stream.
            if (control == null)
            {
                return;
            }
            int rows = r.ReadInt32();
            int columns = r.ReadInt32();
            // Size takes columns as width and rows as height. Max(1, ...) turns a stored count of
            // 0 or less into 1.
            control.CalendarDimensions = new Size(Math.Max(1, columns), Math.Max(1, rows));
            control.ShowToday = r.ReadBoolean();
            control.FirstDayOfWeek = (Day)r.ReadInt32();
            control.TitleBackColor = Color.FromArgb(r.ReadInt32());
            control.TitleForeColor = Color.FromArgb(r.ReadInt32());
            control.TrailingForeColor = Color.FromArgb(r.ReadInt32());
            // The date is read even when it is then dropped, so the reader ends up at the end of
            // these fields. A date outside the control's range leaves the selection unchanged.
            DateTime date = DateTime.FromBinary(r.ReadInt64());
            if (date >= control.MinDate && date <= control.MaxDate)
            {
                control.SetDate(date);
            }
            // Redraws once, after all fields are applied.
            OnPropsChanged();
        }
    }
}
