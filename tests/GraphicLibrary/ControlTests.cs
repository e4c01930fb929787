/*
 * Common controls are checked here without a subscription manager or runtime, each test building
 * and disposing its own form or container. The checks cover a calendar's date event in a runtime
 * display, settings kept through binary and XML round trips (compared by Check in the order they
 * were added), a popup opened through RequestShowPopup from a symbol file in a fresh temp folder,
 * combo box item methods on the wrapped ComboBox, and the drawing of the error control.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Common controls in graphics.</summary>
    public class ControlTests
    {
        [Fact]
        public void ACalendarSitsInTheRuntimeHostAndReportsAPickedDate()
        {
            using (var host = new Form())
            {
                // No host or ambient data is passed, because this test only checks parenting and
                // the control's own events.
                var display = new aaDisplayGraphicContainer(null, host, aaDesignMode.Runtime, null);
                aaCalendarControl calendar = display.AddCalendarControl(10, 10, 250, 180);
                Assert.Same(host, calendar.m_control.Parent);

                int changes = 0;
                calendar.ValueChanged += delegate { changes++; };
                ((MonthCalendar)calendar.m_control).SetDate(new DateTime(2021, 3, 4));
                // A single SetDate must raise exactly one ValueChanged.
                Assert.Equal(1, changes);
                Assert.Equal(new DateTime(2021, 3, 4), calendar.Value);
            }
        }

        [Fact]
        public void ControlSettingsSurviveBinaryAndXmlSaveAndLoad()
        {
            // Check reads the loaded controls by index, so they are added in the order calendar,
            // check box, edit box.
            var symbol = new aaSymbolGraphicContainer();
            aaCalendarControl calendar = symbol.AddCalendarControl(10, 10, 250, 180);
            calendar.CalendarColumns = 2;
            calendar.ShowToday = false;
            calendar.DefaultValue = new DateTime(2020, 1, 5);
            aaCheckBox box = symbol.AddCheckbox(10, 200, 100, 20);
            box.Caption = "Pump on";
            box.Checked = true;
            aaEditBox edit = symbol.AddEditBox(10, 230, 100, 60);
            edit.Multiline = true;
            edit.MaxLength = 12;

            var fromBinary = new aaSymbolGraphicContainer();
            fromBinary.Load(symbol.Save());
            Check(fromBinary);

            string file = Path.GetTempFileName();
            try
            {
                symbol.ExportXML(file);
                // Read as ImportXML reads it once the file is accepted (the schema check is the
                // graphic's own job, not the controls').
                var doc = new XmlDocument();
                doc.Load(file);
                var fromXml = new aaSymbolGraphicContainer();
                fromXml.Load(doc.DocumentElement, aaGraphicVersion.LatestVersion);
                Check(fromXml);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AShowSymbolRequestOpensThePopupWithTheSymbolAndItsNameAndClosesIt()
        {
            // A fresh folder holds the symbol file "Pump" with no extension, matching
            // AbsoluteSymbolReference. The folder is deleted recursively in the finally block.
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                pump.AddRectangle(0, 0, 120, 60);
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());
                using (var form = new Form { Size = new Size(400, 300) })
                {
                    form.Show();
                    var display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(folder), form, aaDesignMode.Runtime, new aaSharedAmbientData());
                    display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
                    display.ContainerStartup();

                    // The popup is requested directly, without an animation, and the opened dialog
                    // is handed back through info.Window.
                    var info = new aaShowPopupInfo { AbsoluteSymbolReference = "Pump", UniqueSymbolMoniker = "pump" };
                    Assert.True(display.RequestShowPopup(info));
                    var popup = (aaShowSymbolAnimationDialog)info.Window;
                    Assert.True(popup.Visible);
                    Assert.Equal("Pump", popup.Text);
                    // The client height of 60 equals the height of the symbol's rectangle.
                    Assert.Equal(60, popup.ClientSize.Height);

                    // The close is posted as a message, so the loop pumps messages up to 20 times,
                    // about 200 ms with the 10 ms sleeps, until the popup is disposed.
                    popup.PostCloseMessage();
                    for (int i = 0; i < 20 && !popup.IsDisposed; i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    Assert.True(popup.IsDisposed);
                    display.ContainerShutdown();
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AComboBoxListTakesFindsAndDropsItemsAndSelectsByValue()
        {
            using (var host = new Form())
            {
                var display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), host, aaDesignMode.Runtime, new aaSharedAmbientData());
                aaComboBox combo = display.AddComboBox(0, 0, 120, 20);
                var items = ((ComboBox)combo.m_control).Items;

                // FindItem with true ignores case. DeleteItem(0) removes "Pump A", so "Pump B"
                // moves to index 0.
                Assert.Equal(0, combo.AddItem("Pump A"));
                Assert.Equal(1, combo.AddItem("Pump B"));
                Assert.Equal(2, items.Count);
                Assert.Equal(1, combo.FindItem("pump b", true));
                Assert.Equal(-1, combo.FindItem("pump b", false));

                combo.DeleteItem(0);
                Assert.Equal(1, items.Count);
                Assert.Equal("Pump B", combo.GetItem(0));

                combo.AddItem("Pump C");
                combo.Value = "Pump C";
                Assert.Equal("Pump C", combo.Value);
            }
        }

        /// <summary>
        /// Exposes the protected m_ClientControlNotFoundMsg field, so the test can check that a
        /// message is set.
        /// </summary>
        private class Error : ErrorControl
        {
            public Error() : base(null) { }
            public string Message { get { return m_ClientControlNotFoundMsg; } }
        }

        [Fact]
        public void ErrorControlPaintsARedCrossInAWhiteBoxWithTheMissingControlMessage()
        {
            using (var error = new Error())
            using (var image = new Bitmap(200, 100))
            {
                error.Size = image.Size;
                // DrawToBitmap renders the control without showing it. The left-middle and
                // upper-left points must be red, and the top-middle point white.
                error.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(0, 50).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(20, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(100, 10).ToArgb());
                Assert.False(string.IsNullOrEmpty(error.Message));
            }
        }

        /// <summary>
        /// Reads the controls in the order the test added them, and expects the values it set.
        /// </summary>
        private static void Check(aaGraphicContainer loaded)
        {
            var calendar = (aaCalendarControl)loaded[0];
            Assert.Equal(2, calendar.CalendarColumns);
            Assert.False(calendar.ShowToday);
            Assert.Equal(new DateTime(2020, 1, 5), calendar.DefaultValue);
            var box = (aaCheckBox)loaded[1];
            Assert.Equal("Pump on", box.Caption);
            Assert.True(box.Checked);
            var edit = (aaEditBox)loaded[2];
            Assert.True(edit.Multiline);
            Assert.Equal(12, edit.MaxLength);
        }
    }
}
