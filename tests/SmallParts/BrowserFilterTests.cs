/*
 * Checks the browser's default initial state and the factory chain that builds extension info and
 * view parameters from it, then round-trips FilterFields through XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;
using ElleLix.Core;
using ElleLix.IDE.GalaxyBrowser.Common;
using ElleLix.IDE.GalaxyBrowser.Public;
using Xunit;

namespace Tests.SmallParts
{
    public class BrowserFilterTests
    {
        [Fact]
        public void FiltersKeepDefaultsAndFactoriesSucceed()
        {
            var state = new BrowserInitialState();
            Assert.Equal(CommonParameters.AllExtensionMask, state.BrowserExtensionMask);
            // Each factory reports through out parameters, and success is S_OK with an empty
            // message rather than null.
            var info = state.CreateBrowserExtensionInfo(out ERRORCODE status, out string message);
            Assert.Equal(ERRORCODE.S_OK, status);
            Assert.Equal("", message);

            // The graphic parameters come from the extension info, not from the initial state
            // directly.
            var graphic = info.CreateGraphicInitializeParams(out status, out message);
            Assert.Equal(ERRORCODE.S_OK, status);
            Assert.Equal(4, graphic.ViewsMask);
            Assert.Equal(CommonParameters.DefaultViewType, graphic.DefaultView);
            // The same status and message variables are reused for each call, so only the returned
            // types are checked here.
            Assert.IsType<GraphicCustomFilter>(info.CreateGraphicCustomFilter(out status, out message));
            Assert.IsType<AttributeCustomFilter>(info.CreateAttributeCustomFilter(out status, out message));
            Assert.IsType<AttributeInitializeParams>(info.CreateAttributeInitializeParams(out status, out message));
            Assert.Equal(EBrowseScope.ALL, new ObjectFilter().BrowseScope);
        }

        [Fact]
        public void FilterFieldsSurviveXml()
        {
            var fields = new FilterFields { TagName = "Tank*", Area = "Area1", Category = new[] { "A", "B" } };
            var serializer = new XmlSerializer(typeof(FilterFields));
            var text = new StringWriter();
            serializer.Serialize(text, fields);
            var loaded = (FilterFields)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal("Tank*", loaded.TagName);
            Assert.Equal("Area1", loaded.Area);
            // Host was never set, yet it reads back as an empty string rather than null.
            Assert.Equal("", loaded.Host);
            // The Category array keeps its order through serialization.
            Assert.Equal(new[] { "A", "B" }, loaded.Category);
        }
    }
}
