/*
 * These tests check the common controls placed in a runtime aaDisplayGraphicContainer hosted on a
 * Form, with attribute values held by an MxRuntimeStub and pulled through an
 * aaDataSubscriptionManager. The constructor seeds Mode, Memo, On and When, then puts the manager
 * in the static aaGlobalGraphicData slot before it builds the display; Dispose undoes these steps
 * in reverse. Each test adds elements and sets their animation expressions before Start, which
 * initialises, starts and shows the container and then runs Tick so the first values arrive. A
 * simulated user change followed by another Tick carries the written value back to the runtime,
 * where Get reads it as a string. OpenPopup saves a symbol under a fresh GUID-based name and
 * clicks a show-symbol animation that opens it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using Stubs;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>
    /// Common controls in a running graphic, their animations, the show-symbol popup, tooltips
    /// and the error display, fed by the MX stand-in as in RuntimeTests.
    /// </summary>
    public class CommonControlTests : IDisposable
    {
        /// <summary>
        /// Holds attribute values keyed by reference string, each with good quality. The tests both
        /// seed it and read back what the controls wrote.
        /// </summary>
        private readonly MxRuntimeStub m_runtime = new MxRuntimeStub();
        /// <summary>
        /// Built in the constructor after the attributes are seeded. Tick calls its ProcessData
        /// directly, so the tests never wait on a timer.
        /// </summary>
        private readonly aaDataSubscriptionManager m_manager;
        private readonly Form m_form = new Form();
        /// <summary>
        /// Rooted at the temp folder, which is the same folder where OpenPopup writes its name +
        /// ".sym" symbol file.
        /// </summary>
        private readonly aaGraphicContainerHost m_host = new aaGraphicContainerHost(Path.GetTempPath());
        private readonly aaDisplayGraphicContainer m_display;
        /// <summary>
        /// Set by each OpenPopup call to the generated symbol name. The popup test uses it as the
        /// ElementName of a hide-symbol animation to close that same popup.
        /// </summary>
        private string m_popupName;

        public CommonControlTests()
        {
            // Seeded before Start so the first Tick delivers them as initial values. For example,
            // Mode "b" becomes the selected item of the list, the radio group and the popup title.
            Set("Mode", "b");
            Set("Memo", "old");
            // On is a boolean rather than a string, because the check box test reads it back with
            // GetBoolean.
            m_runtime.SetAttribute("On", Bool(false), MxRuntimeStub.QualityGood);
            Set("When", "2021-03-04");
            m_manager = new aaDataSubscriptionManager(50, false, new object(), m_runtime, string.Empty);
            // The manager must be in the global slot before the display is built, and Dispose
            // clears it. xUnit makes a new instance for each test, so each test gets its own
            // manager in this shared static field.
            aaGlobalGraphicData.m_subscriptionManager = m_manager;
            m_display = new aaDisplayGraphicContainer(m_host, m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
        }

        public void Dispose()
        {
            // Dispose also runs for tests that never call Start. An InvalidOperationException from
            // shutdown is swallowed so the manager and the form are still disposed.
            try
            {
                m_display.ContainerShutdown();
            }
            catch (InvalidOperationException)
            {
            }
            // The global slot is cleared before the manager is disposed, so it never refers to a
            // disposed manager.
            aaGlobalGraphicData.m_subscriptionManager = null;
            m_manager.Dispose();
            m_form.Dispose();
        }

        /// <summary>
        /// Wraps a string in an MxValueClass with good quality. Dates are stored this way as text,
        /// and the controls read them from that text.
        /// </summary>
        private void Set(string reference, string value)
        {
            MxValueClass mx = new MxValueClass();
            mx.PutString(value);
            m_runtime.SetAttribute(reference, mx, MxRuntimeStub.QualityGood);
        }

        private static MxValueClass Bool(bool value)
        {
            MxValueClass mx = new MxValueClass();
            mx.PutBoolean(value);
            return mx;
        }

        /// <summary>
        /// Reads a written value back as a string. The date tests parse this string with the
        /// invariant culture.
        /// </summary>
        private string Get(string reference)
        {
            return m_runtime.GetAttribute(reference).GetString();
        }

        /// <summary>
        /// The container is initialised, started up and then shown, in that order, and a final Tick
        /// lets the subscriptions deliver the seeded values before any assertion.
        /// </summary>
        private void Start()
        {
            m_display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            m_display.ContainerStartup();
            m_display.ContainerOnShow(false);
            Tick();
        }

        private void Tick()
        {
            // Each round first lets pending window messages run and then has the manager process
            // its data. Three rounds let an effect raised in one round be picked up in a later
            // round.
            for (int i = 0; i < 3; i++)
            {
                Application.DoEvents();
                m_manager.ProcessData(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Looks up the element's animation by type and casts it directly. The cast throws
        /// InvalidCastException if the animation stored under that type is of another class.
        /// </summary>
        private static T Animation<T>(aaGraphicElement element, aaAnimationType type) where T : aaAnimation
        {
            return (T)element.Animations[type];
        }

        // Every control sits in the host window, keeps its settings through binary and XML
        // save and load, and reports a user's change.
        [Fact]
        public void EachControlSitsInTheHostKeepsItsSettingsAndReportsAUsersChange()
        {
            // These controls go into the display, whose host window is m_form, so each wrapped
            // WinForms control must end up parented to it.
            aaControlBase[] controls = AddControls(m_display);
            foreach (aaControlBase control in controls)
            {
                Assert.Same(m_form, control.m_control.Parent);
            }

            // The same controls are added to a separate symbol container to test saving: a binary
            // Save/Load round trip, and an XML export reloaded from the document element.
            var symbol = new aaSymbolGraphicContainer();
            AddControls(symbol);
            var fromBinary = new aaSymbolGraphicContainer();
            fromBinary.Load(symbol.Save());
            string file = Path.GetTempFileName();
            symbol.ExportXML(file);
            var doc = new XmlDocument();
            doc.Load(file);
            File.Delete(file);
            var fromXml = new aaSymbolGraphicContainer();
            fromXml.Load(doc.DocumentElement, aaGraphicVersion.LatestVersion);
            // Both copies are checked by index, which depends on the order in AddControls: combo
            // box, edit box, list, radio group and date-time picker.
            foreach (aaGraphicContainer loaded in new aaGraphicContainer[] { fromBinary, fromXml })
            {
                Assert.Equal(ComboBoxStyle.DropDownList, ((aaComboBox)loaded[0]).DropDownType);
                Assert.False(((aaEditBox)loaded[1]).Multiline);
                Assert.Equal(12, ((aaEditBox)loaded[1]).MaxLength);
                Assert.True(((aaListBox)loaded[2]).HorizontalScrollbar);
                var items = Animation<aaListBoxAnimation>(loaded[2], aaAnimationType.ListBox);
                Assert.Equal(aaAnimationDataType.Array, items.AnimationDataType);
                Assert.Equal("Modes[]", items.ItemExpression.ExpressionString);
                Assert.Equal(aaLayoutStyle.Horizontal, ((aaRadioButtonGroup)loaded[3]).Layout);
                Assert.Equal("yyyy", ((aaDateTimePicker)loaded[4]).CustomFormat);
            }

            // One counter is shared by both controls, so two programmatic changes must add up to
            // exactly two events, one from each control.
            int changes = 0;
            EventHandler count = delegate { changes++; };
            aaEditBox edit = (aaEditBox)controls[1];
            aaDateTimePicker picker = (aaDateTimePicker)controls[4];
            edit.ValueChanged += count;
            picker.ValueChanged += count;
            // The inner control's Text is set directly, as a user's typing would set it, rather
            // than the wrapper's Value.
            edit.m_control.Text = "typed";
            ((DateTimePicker)picker.m_control).Value = new DateTime(2022, 5, 6);
            Assert.Equal(2, changes);
            Assert.Equal("typed", edit.Value);
        }

        /// <summary>
        /// Adds five controls with non-default settings and returns them in the order they were
        /// added. The list animation is switched to the array data type through its
        /// m_animationDataType field and is bound to "Modes[]".
        /// </summary>
        private static aaControlBase[] AddControls(aaGraphicContainer container)
        {
            aaComboBox combo = container.AddComboBox(10, 10, 100, 20);
            combo.DropDownType = ComboBoxStyle.DropDownList;
            aaEditBox edit = container.AddEditBox(10, 40, 100, 60);
            edit.Multiline = false;
            edit.MaxLength = 12;
            aaListBox list = container.AddListBox(10, 110, 100, 60);
            list.HorizontalScrollbar = true;
            var items = Animation<aaListBoxAnimation>(list, aaAnimationType.ListBox);
            items.m_animationDataType = aaAnimationDataType.Array;
            items.ItemExpression.ExpressionString = "Modes[]";
            aaRadioButtonGroup radio = container.AddRadioButtonGroup(120, 10, 100, 60);
            radio.Layout = aaLayoutStyle.Horizontal;
            aaDateTimePicker picker = container.AddDateTimePicker(120, 80, 150, 20);
            // A WinForms DateTimePicker uses CustomFormat only when Format is Custom.
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = "yyyy";
            return new aaControlBase[] { combo, edit, list, radio, picker };
        }

        // A list filled from its animation's static list shows the items, selects by the
        // reference's value and writes the user's choice back.
        [Fact]
        public void AListShowsItsStaticItemsSelectsByValueAndWritesTheChoiceBack()
        {
            // The static items are a, b and c, and the value is bound to Mode, which is seeded as
            // "b". After Start, the list shows three items and its value is "b".
            aaListBox list = m_display.AddListBox(10, 10, 100, 80);
            var animation = Animation<aaListBoxAnimation>(list, aaAnimationType.ListBox);
            animation.AddItem("a");
            animation.AddItem("b");
            animation.AddItem("c");
            animation.ValueExpression.ExpressionString = "Mode";
            Start();
            var box = (ListBox)list.m_control;
            Assert.Equal(3, box.Items.Count);
            Assert.Equal("b", list.Value);

            // Index 2 is "c", the third static item. After a Tick, "c" must be written back to
            // Mode.
            box.SelectedIndex = 2;
            Tick();
            Assert.Equal("c", Get("Mode"));
        }

        // Rules of aaListAnimation's item methods.
        [Fact]
        public void ListItemsFollowTheDuplicateSortAndInsertRules()
        {
            // Traces the item rules step by step. Adding b and d gives indexes 0 and 1. Once
            // duplicates are off, adding b again returns its existing index 0, and NewIndex is -1.
            // InsertItem clamps its index, so -5 puts a at 0 and 7 puts e at the end, index 3,
            // giving a, b, d, e. FindItem with true ignores case, so "B" finds index 1; with false
            // it misses.
            aaComboBox combo = m_display.AddComboBox(10, 10, 100, 20);
            var animation = Animation<aaComboBoxAnimation>(combo, aaAnimationType.ComboBox);
            Assert.Equal(0, animation.AddItem("b"));
            Assert.Equal(1, animation.AddItem("d"));
            animation.AllowDuplicates = false;
            Assert.Equal(0, animation.AddItem("b"));
            Assert.Equal(-1, animation.NewIndex);
            Assert.Equal(0, animation.InsertItem(-5, "a"));
            Assert.Equal(3, animation.InsertItem(7, "e"));
            Assert.Equal(1, animation.FindItem("B", true));
            Assert.Equal(-1, animation.FindItem("B", false));
            // Deleting index 1 removes b and leaves a, d, e.
            animation.DeleteItem(1);
            Assert.Equal(new[] { "a", "d", "e" }, Array.ConvertAll(animation.Items, i => i.Caption));

            // Once Sorted is set, InsertItem is refused with -1. AddItem places "c" in sorted
            // position, index 1, between a and d.
            animation.Sorted = true;
            Assert.Equal(-1, animation.InsertItem(0, "c"));
            Assert.Equal(1, animation.AddItem("c"));
        }

        // A radio group filled from an array attribute of the MX stand-in.
        [Fact]
        public void ARadioGroupTakesItsItemsFromAnArrayReference()
        {
            // The radio group takes its items from the array attribute "Modes[]" and its value
            // from Mode. It must show two buttons with "b" selected.
            aaRadioButtonGroup radio = m_display.AddRadioButtonGroup(10, 10, 100, 80);
            var animation = Animation<aaRadioButtonGroupAnimation>(radio, aaAnimationType.RadioButtonGroup);
            animation.m_animationDataType = aaAnimationDataType.Array;
            animation.ItemExpression.ExpressionString = "Modes[]";
            animation.ValueExpression.ExpressionString = "Mode";
            var modes = new MxValueClass();
            string[] names = { "a", "b" };
            for (int i = 0; i < names.Length; i++)
            {
                var element = new MxValueClass();
                element.PutString(names[i]);
                // Elements are put at 1-based positions, so "a" is element 1 and "b" is element 2.
                modes.PutElement(i + 1, element);
            }
            m_runtime.SetAttribute("Modes[]", modes, MxRuntimeStub.QualityGood);
            Start();
            Assert.Equal(2, radio.Count);
            Assert.Equal("b", radio.Value);
        }

        // The picked time (and the calendar's picked day) is written to the reference.
        [Fact]
        public void ADateTimePickerAndACalendarWriteThePickedTime()
        {
            // When is seeded as a string in the constructor, and Day is set just before Start.
            // Only the date part of the picker's value is compared.
            aaDateTimePicker picker = m_display.AddDateTimePicker(10, 10, 150, 20);
            Animation<aaDateTimePickerAnimation>(picker, aaAnimationType.DateTimePicker).ValueExpression.ExpressionString = "When";
            aaCalendarControl calendar = m_display.AddCalendarControl(10, 40, 250, 180);
            Animation<aaCalendarAnimation>(calendar, aaAnimationType.Calendar).ValueExpression.ExpressionString = "Day";
            Set("Day", "2021-01-02");
            Start();
            Assert.Equal(new DateTime(2021, 3, 4), ((DateTime)picker.Value).Date);

            ((DateTimePicker)picker.m_control).Value = new DateTime(2022, 5, 6);
            ((MonthCalendar)calendar.m_control).SetDate(new DateTime(2023, 7, 8));
            // A single Tick sends both user changes. Each written string is parsed with the
            // invariant culture, and only its date part is compared.
            Tick();
            Assert.Equal(new DateTime(2022, 5, 6), DateTime.Parse(Get("When"), System.Globalization.CultureInfo.InvariantCulture).Date);
            Assert.Equal(new DateTime(2023, 7, 8), DateTime.Parse(Get("Day"), System.Globalization.CultureInfo.InvariantCulture).Date);
        }

        // Fixed limits in the wrong order fail the compile with the min/max error.
        [Fact]
        public void AMinimumTimeAfterTheMaximumFailsTheCompile()
        {
            // Both limits are quoted literals, so they are constant, and the minimum is later than
            // the maximum. No Start is needed, because Compile alone must return false and add the
            // "DateTimeMinMax" resource text to the errors.
            aaDateTimePicker picker = m_display.AddDateTimePicker(10, 10, 150, 20);
            var animation = Animation<aaDateTimePickerAnimation>(picker, aaAnimationType.DateTimePicker);
            animation.MinTime.ExpressionString = "\"2020-01-01\"";
            animation.MaxTime.ExpressionString = "\"2019-01-01\"";
            var compiled = new aaCompiledData(true);
            Assert.False(animation.Compile(null, picker, false, compiled));
            Assert.Contains(compiled.Errors.Cast<string>(), e => e.Contains(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
        }

        // Check box and edit box write their values back.
        [Fact]
        public void ACheckBoxAndAnEditBoxWriteTheirValuesBack()
        {
            aaCheckBox check = m_display.AddCheckbox(10, 10, 100, 20);
            Animation<aaCheckBoxAnimation>(check, aaAnimationType.CheckBox).ValueExpression.ExpressionString = "On";
            aaEditBox edit = m_display.AddEditBox(10, 40, 100, 20);
            Animation<aaEditBoxAnimation>(edit, aaAnimationType.EditBox).ValueExpression.ExpressionString = "Memo";
            Start();
            // Memo is seeded as "old" in the constructor, and On as false.
            Assert.Equal("old", edit.Value);

            ((CheckBox)check.m_control).Checked = true;
            edit.m_control.Text = "new";
            Tick();
            // On becomes true only through the checked box's write-back during the last Tick.
            Assert.True(m_runtime.GetAttribute("On").GetBoolean());
            Assert.Equal("new", Get("Memo"));
        }

        // A click opens the symbol in a popup at the place and size its settings give,
        // titled from the title expression; a hide-symbol click closes it again.
        [Fact]
        public void AShowSymbolAnimationOpensTheSymbolInAPopupAndClosesIt()
        {
            // The symbol holds one rectangle, so the popup's embedded symbol must have one
            // element. The title comes from Mode ("b"), the position is the screen point 100, 120,
            // and the custom height is 300.
            var pump = new aaSymbolGraphicContainer();
            pump.AddRectangle(0, 0, 80, 40);
            aaShowSymbolAnimationDialog popup = OpenPopup(pump, settings =>
            {
                settings.UseSymbolNameForTitle = false;
                settings.TitleText.ExpressionString = "Mode";
                settings.StartLocation = aaSymbolStartLocation.TopLeftParent;
                settings.RelativeTo = aaSymbolRelativeTo.ScreenXY;
                settings.RelativeToX = 100;
                settings.RelativeToY = 120;
                settings.StartSize = aaSymbolWindowSize.CustomWidthHeight;
                settings.StartWidth = 500;
                settings.StartHeight = 300;
            });
            Assert.True(popup.Visible);
            Assert.Equal(1, ((aaEmbeddedSymbol)popup.m_displayContainer[0]).Count);
            Assert.Equal(new Point(100, 120), popup.DesktopLocation);
            // The width is left out: shown, the form widens itself by its font's width against
            // the 5 x 13 it was laid out for, and Mono substitutes a wider font for Tahoma.
            Assert.Equal(300, popup.Height);
            Assert.Equal("b", popup.Text);

            // The click point (15, 45) lies inside this rectangle at 10, 40 with size 50 by 20.
            // Execute must report that it handled the click.
            aaRectangle closer = m_display.AddRectangle(10, 40, 50, 20);
            var hide = (aaHideSymbolAnimation)closer.Animations.Add(aaAnimationType.HideSymbol);
            hide.ElementName = m_popupName;
            Assert.True(hide.Execute(m_display, closer, m_form, new Point(15, 45)));
            Tick();
            // The popup passes if it is either disposed or hidden after the Tick.
            Assert.True(popup.IsDisposed || !popup.Visible);
        }

        // The place, size and stretch settings of a show-symbol animation
        // come back from the XML form, as the viewer loads a graphic.
        [Fact]
        public void AShowSymbolAnimationKeepsItsPlaceAndSizeInXml()
        {
            // Five distinct numbers are used, so a setting that was swapped with another or lost
            // would fail the array comparison. The reload goes through ImportXML rather than a
            // plain XmlDocument.
            var graphic = new aaSymbolGraphicContainer();
            var show = (aaShowSymbolAnimation)graphic.AddRectangle(10, 10, 50, 20).Animations.Add(aaAnimationType.ShowSymbol);
            show.Symbol = "Pump";
            show.Settings.StretchSymbol = true;
            show.Settings.RelativeToX = 100;
            show.Settings.RelativeToY = 120;
            show.Settings.StartSizePercentage = 50;
            show.Settings.StartWidth = 500;
            show.Settings.StartHeight = 300;
            string file = Path.GetTempFileName();
            graphic.ExportXML(file);
            var loaded = new aaSymbolGraphicContainer();
            loaded.ImportXML(file);
            File.Delete(file);
            aaShowPopupInfo settings = Animation<aaShowSymbolAnimation>(loaded[0], aaAnimationType.ShowSymbol).Settings;
            Assert.True(settings.StretchSymbol);
            Assert.Equal(new[] { 100, 120, 50, 500, 300 },
                new[] { settings.RelativeToX, settings.RelativeToY, settings.StartSizePercentage, settings.StartWidth, settings.StartHeight });
        }

        // The popup paints the symbol on its background, as the main window
        // paints its graphic, not black around and between the elements.
        [Fact]
        public void AShowSymbolPopupPaintsItsBackground()
        {
            // The two 20-pixel rectangles sit at x 0 and x 60, leaving a gap between them.
            var pump = new aaSymbolGraphicContainer();
            pump.AddRectangle(0, 0, 20, 20);
            pump.AddRectangle(60, 0, 20, 20);
            aaShowSymbolAnimationDialog popup = OpenPopup(pump, settings => settings.HasCaption = false);
            // OnPaint is protected, so it is reached through reflection and drawn onto a bitmap
            // instead of the screen.
            MethodInfo paint = typeof(aaShowSymbolAnimationDialog).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var image = new Bitmap(popup.ClientSize.Width, popup.ClientSize.Height))
            using (Graphics g = Graphics.FromImage(image))
            {
                // The bitmap is cleared to black first, so any pixel that OnPaint leaves unpainted
                // stays black and fails the white check.
                g.Clear(Color.Black);
                paint.Invoke(popup, new object[] { new PaintEventArgs(g, popup.ClientRectangle) });
                // A new display's default background is white; the symbol sits centred, its two
                // rectangles left and right of the middle.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(image.Width / 2, image.Height / 2).ToArgb());
                // This corner pixel, two pixels in from the edges, lies outside both rectangles.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(image.Width - 2, image.Height - 2).ToArgb());
            }
        }

        // Moving the mouse over an element of the popup shows its tooltip, static or from
        // a reference.
        [Fact]
        public void HoveringAnElementShowsItsTooltip()
        {
            // The first rectangle covers y 0 to 40 and has a literal tooltip. The second covers y
            // 50 to 90 and takes its tooltip from Mode. The mouse points (20, 20) and (20, 70)
            // fall one inside each.
            var pump = new aaSymbolGraphicContainer();
            ((aaTooltipAnimation)pump.AddRectangle(0, 0, 80, 40).Animations.Add(aaAnimationType.Tooltip)).Expression.ExpressionString = "\"Pump 1\"";
            ((aaTooltipAnimation)pump.AddRectangle(0, 50, 80, 40).Animations.Add(aaAnimationType.Tooltip)).Expression.ExpressionString = "Mode";
            aaShowSymbolAnimationDialog popup = OpenPopup(pump, settings => settings.HasCaption = false);
            // The ToolTip is read from the private m_toolTip field. OnMouseMove is invoked through
            // Control's MethodInfo, and the call still reaches the dialog's override by virtual
            // dispatch.
            var tooltip = (ToolTip)typeof(aaShowSymbolAnimationDialog).GetField("m_toolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup);
            MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);

            mouseMove.Invoke(popup, new object[] { new MouseEventArgs(MouseButtons.None, 0, 20, 20, 0) });
            Assert.Equal("Pump 1", tooltip.GetToolTip(popup));
            mouseMove.Invoke(popup, new object[] { new MouseEventArgs(MouseButtons.None, 0, 20, 70, 0) });
            Assert.Equal("b", tooltip.GetToolTip(popup));
        }

        /// <summary>Clicks an element whose show-symbol animation shows the symbol.</summary>
        private aaShowSymbolAnimationDialog OpenPopup(aaSymbolGraphicContainer symbol, Action<aaShowPopupInfo> settings)
        {
            // The name is unique for each call and is also kept in m_popupName. The symbol file is
            // written before Start and deleted in the finally block, even if the click assertion
            // fails.
            string name = m_popupName = "Popup" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetTempPath(), name + ".sym");
            File.WriteAllBytes(file, symbol.Save());
            aaRectangle button = m_display.AddRectangle(10, 10, 50, 20);
            var show = (aaShowSymbolAnimation)button.Animations.Add(aaAnimationType.ShowSymbol);
            show.Symbol = name;
            settings(show.Settings);
            m_form.Show();
            Start();
            try
            {
                // The click point (15, 15) lies inside the button at 10, 10 with size 50 by 20.
                Assert.True(show.Execute(m_display, button, m_form, new Point(15, 15)));
                Tick();
            }
            finally
            {
                File.Delete(file);
            }
            // If more than one show-symbol dialog is open, the last one in Application.OpenForms
            // is taken.
            return Application.OpenForms.OfType<aaShowSymbolAnimationDialog>().Last();
        }

        // A graphic whose client control cannot be had shows the error box in its place.
        [Fact]
        public void AMissingClientControlShowsTheErrorBox()
        {
            // An embedded client control is saved to XML and its node is edited. The assembly
            // becomes this test assembly, and the type becomes a name the test expects not to
            // resolve, so Load must put an ErrorControl in its place.
            var element = new aaEmbeddedClientControl(null) { Size = new SizeF(100, 50) };
            var doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("Elements"));
            element.Save(doc, root, aaXMLFormat.NonLocalizable);
            var node = (XmlElement)root.FirstChild;
            node.SetAttribute("ControlAssembly", typeof(CommonControlTests).Assembly.GetName().Name);
            node.SetAttribute("ControlType", "Ns.Gone");
            var loaded = new aaEmbeddedClientControl(null);
            loaded.Load(node, aaGraphicVersion.LatestVersion);
            Assert.IsType<ErrorControl>(loaded.InnerControl);

            using (var image = new Bitmap(120, 70))
            using (Graphics g = Graphics.FromImage(image))
            {
                loaded.Draw(g);
                Rectangle bounds = Rectangle.Round(loaded.Bounds);
                // The pixel at the left edge, 25 pixels down (half of the height of 50), must be
                // red from the error drawing.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(bounds.X, bounds.Y + 25).ToArgb());
            }
        }
    }
}
