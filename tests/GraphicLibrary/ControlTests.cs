using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Common controls in graphics (issue 10, job 1).</summary>
    public class ControlTests
    {
        [Fact]
        public void ACalendarSitsInTheRuntimeHostAndReportsAPickedDate()
        {
            using (var host = new Form())
            {
                var display = new aaDisplayGraphicContainer(null, host, aaDesignMode.Runtime, null);
                aaCalendarControl calendar = display.AddCalendarControl(10, 10, 250, 180);
                Assert.Same(host, calendar.m_control.Parent);

                int changes = 0;
                calendar.ValueChanged += delegate { changes++; };
                ((MonthCalendar)calendar.m_control).SetDate(new DateTime(2021, 3, 4));
                Assert.Equal(1, changes);
                Assert.Equal(new DateTime(2021, 3, 4), calendar.Value);
            }
        }

        [Fact]
        public void ControlSettingsSurviveBinaryAndXmlSaveAndLoad()
        {
            var symbol = new aaSymbolGraphicContainer();
            aaCalendarControl calendar = symbol.AddCalendarControl(10, 10, 250, 180);
            calendar.CalendarColumns = 2;
            calendar.ShowToday = false;
            calendar.DefaultValue = new DateTime(2020, 1, 5);
            aaCheckBox box = symbol.AddCheckbox(10, 200, 100, 20);
            box.Caption = "Pump on";
            box.Checked = true;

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

        private static void Check(aaGraphicContainer loaded)
        {
            var calendar = (aaCalendarControl)loaded[0];
            Assert.Equal(2, calendar.CalendarColumns);
            Assert.False(calendar.ShowToday);
            Assert.Equal(new DateTime(2020, 1, 5), calendar.DefaultValue);
            var box = (aaCheckBox)loaded[1];
            Assert.Equal("Pump on", box.Caption);
            Assert.True(box.Checked);
        }
    }
}
