using System;
using System.Drawing;
using System.IO;
using System.Linq;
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
    /// and the error display (issue 10), fed by the MX stand-in as in RuntimeTests.
    /// </summary>
    public class CommonControlTests : IDisposable
    {
        private readonly MxRuntimeStub m_runtime = new MxRuntimeStub();
        private readonly aaDataSubscriptionManager m_manager;
        private readonly Form m_form = new Form();
        private readonly aaGraphicContainerHost m_host = new aaGraphicContainerHost(Path.GetTempPath());
        private readonly aaDisplayGraphicContainer m_display;

        public CommonControlTests()
        {
            Set("Mode", "b");
            Set("Memo", "old");
            m_runtime.SetAttribute("On", Bool(false), MxRuntimeStub.QualityGood);
            Set("When", "2021-03-04");
            m_manager = new aaDataSubscriptionManager(50, false, new object(), m_runtime, string.Empty);
            aaGlobalGraphicData.m_subscriptionManager = m_manager;
            m_display = new aaDisplayGraphicContainer(m_host, m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
        }

        public void Dispose()
        {
            try
            {
                m_display.ContainerShutdown();
            }
            catch (InvalidOperationException)
            {
            }
            aaGlobalGraphicData.m_subscriptionManager = null;
            m_manager.Dispose();
            m_form.Dispose();
        }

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

        private string Get(string reference)
        {
            return m_runtime.GetAttribute(reference).GetString();
        }

        private void Start()
        {
            m_display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            m_display.ContainerStartup();
            m_display.ContainerOnShow(false);
            Tick();
        }

        private void Tick()
        {
            for (int i = 0; i < 3; i++)
            {
                Application.DoEvents();
                m_manager.ProcessData(null, EventArgs.Empty);
            }
        }

        private static T Animation<T>(aaGraphicElement element, aaAnimationType type) where T : aaAnimation
        {
            return (T)element.Animations[type];
        }

        // Job 1: every control sits in the host window, keeps its settings through binary and XML
        // save and load, and reports a user's change.
        [Fact]
        public void EachControlSitsInTheHostKeepsItsSettingsAndReportsAUsersChange()
        {
            aaControlBase[] controls = AddControls(m_display);
            foreach (aaControlBase control in controls)
            {
                Assert.Same(m_form, control.m_control.Parent);
            }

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
            foreach (aaGraphicContainer loaded in new aaGraphicContainer[] { fromBinary, fromXml })
            {
                Assert.Equal(ComboBoxStyle.DropDownList, ((aaComboBox)loaded[0]).DropDownType);
                Assert.False(((aaEditBox)loaded[1]).Multiline);
                Assert.Equal(12, ((aaEditBox)loaded[1]).MaxLength);
                Assert.True(((aaListBox)loaded[2]).HorizontalScrollbar);
                Assert.Equal(aaLayoutStyle.Horizontal, ((aaRadioButtonGroup)loaded[3]).Layout);
                Assert.Equal("yyyy", ((aaDateTimePicker)loaded[4]).CustomFormat);
            }

            int changes = 0;
            EventHandler count = delegate { changes++; };
            aaEditBox edit = (aaEditBox)controls[1];
            aaDateTimePicker picker = (aaDateTimePicker)controls[4];
            edit.ValueChanged += count;
            picker.ValueChanged += count;
            edit.m_control.Text = "typed";
            ((DateTimePicker)picker.m_control).Value = new DateTime(2022, 5, 6);
            Assert.Equal(2, changes);
            Assert.Equal("typed", edit.Value);
        }

        private static aaControlBase[] AddControls(aaGraphicContainer container)
        {
            aaComboBox combo = container.AddComboBox(10, 10, 100, 20);
            combo.DropDownType = ComboBoxStyle.DropDownList;
            aaEditBox edit = container.AddEditBox(10, 40, 100, 60);
            edit.Multiline = false;
            edit.MaxLength = 12;
            aaListBox list = container.AddListBox(10, 110, 100, 60);
            list.HorizontalScrollbar = true;
            aaRadioButtonGroup radio = container.AddRadioButtonGroup(120, 10, 100, 60);
            radio.Layout = aaLayoutStyle.Horizontal;
            aaDateTimePicker picker = container.AddDateTimePicker(120, 80, 150, 20);
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = "yyyy";
            return new aaControlBase[] { combo, edit, list, radio, picker };
        }

        // Job 2: a list filled from its animation's static list shows the items, selects by the
        // reference's value and writes the user's choice back.
        [Fact]
        public void AListShowsItsStaticItemsSelectsByValueAndWritesTheChoiceBack()
        {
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

            box.SelectedIndex = 2;
            Tick();
            Assert.Equal("c", Get("Mode"));
        }

        // Job 2, rules of aaListAnimation's item methods.
        [Fact]
        public void ListItemsFollowTheDuplicateSortAndInsertRules()
        {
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
            animation.DeleteItem(1);
            Assert.Equal(new[] { "a", "d", "e" }, Array.ConvertAll(animation.Items, i => i.Caption));

            animation.Sorted = true;
            Assert.Equal(-1, animation.InsertItem(0, "c"));
            Assert.Equal(1, animation.AddItem("c"));
        }

        // Job 2: a radio group filled from an array reference.
        [Fact]
        public void ARadioGroupTakesItsItemsFromAnArrayReference()
        {
            aaRadioButtonGroup radio = m_display.AddRadioButtonGroup(10, 10, 100, 80);
            var animation = Animation<aaRadioButtonGroupAnimation>(radio, aaAnimationType.RadioButtonGroup);
            animation.m_animationDataType = aaAnimationDataType.Array;
            animation.ItemExpression.ExpressionString = "Modes[]";
            animation.ValueExpression.ExpressionString = "Mode";
            Set("Modes[]", "a");
            Start();
            // The MX stand-in holds single values only: the array arrives as the provider would hand it on.
            animation.ItemExpression.m_expressionValue = new aaData(new object[] { "a", "b" });
            animation.ItemExpression.m_expressionValueChanged = true;
            animation.Evaluate();
            animation.Apply();
            Assert.Equal(2, radio.Count);
            Assert.Equal("b", radio.Value);
        }

        // Job 3: the picked time is written to the reference.
        [Fact]
        public void ADateTimePickerWritesThePickedTime()
        {
            aaDateTimePicker picker = m_display.AddDateTimePicker(10, 10, 150, 20);
            Animation<aaDateTimePickerAnimation>(picker, aaAnimationType.DateTimePicker).ValueExpression.ExpressionString = "When";
            Start();
            Assert.Equal(new DateTime(2021, 3, 4), ((DateTime)picker.Value).Date);

            ((DateTimePicker)picker.m_control).Value = new DateTime(2022, 5, 6);
            Tick();
            Assert.Equal(new DateTime(2022, 5, 6), DateTime.Parse(Get("When"), System.Globalization.CultureInfo.InvariantCulture).Date);
        }

        // Job 3: fixed limits in the wrong order fail the compile with the min/max error.
        [Fact]
        public void AMinimumTimeAfterTheMaximumFailsTheCompile()
        {
            aaDateTimePicker picker = m_display.AddDateTimePicker(10, 10, 150, 20);
            var animation = Animation<aaDateTimePickerAnimation>(picker, aaAnimationType.DateTimePicker);
            animation.MinTime.ExpressionString = "\"2020-01-01\"";
            animation.MaxTime.ExpressionString = "\"2019-01-01\"";
            var compiled = new aaCompiledData(true);
            Assert.False(animation.Compile(null, picker, false, compiled));
            Assert.Contains(compiled.Errors.Cast<string>(), e => e.Contains(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
        }

        // Job 4: check box and edit box write their values back.
        [Fact]
        public void ACheckBoxAndAnEditBoxWriteTheirValuesBack()
        {
            aaCheckBox check = m_display.AddCheckbox(10, 10, 100, 20);
            Animation<aaCheckBoxAnimation>(check, aaAnimationType.CheckBox).ValueExpression.ExpressionString = "On";
            aaEditBox edit = m_display.AddEditBox(10, 40, 100, 20);
            Animation<aaEditBoxAnimation>(edit, aaAnimationType.EditBox).ValueExpression.ExpressionString = "Memo";
            Start();
            Assert.Equal("old", edit.Value);

            ((CheckBox)check.m_control).Checked = true;
            edit.m_control.Text = "new";
            Tick();
            Assert.True(m_runtime.GetAttribute("On").GetBoolean());
            Assert.Equal("new", Get("Memo"));
        }
    }
}
