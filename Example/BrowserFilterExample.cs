/*
 * Builds the browser's extension info from a default initial state, derives the graphic browser's
 * parameters from it and sets their initial selection, then round-trips a FilterFields through
 * XmlSerializer in memory and prints what came back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ElleLix.Core;
using ElleLix.IDE.GalaxyBrowser.Public;

namespace Example
{
    /// <summary>
    /// 005: a graphic browser's start-up settings and a filter tab saved as XML.
    /// </summary>
    static class BrowserFilterExample
    {
        public static void Run()
        {
            // Both Create calls write into the same status and message, so the printed status is
            // that of the graphic parameters.
            var extension = new BrowserInitialState().CreateBrowserExtensionInfo(out ERRORCODE status, out string message);
            var graphic = extension.CreateGraphicInitializeParams(out status, out message);
            graphic.InitialSelection = "Tank_001";
            Console.WriteLine("Graphic browser: {0}, views mask {1}, selection {2}", status, graphic.ViewsMask, graphic.InitialSelection);

            var filter = new FilterFields { TagName = "Tank*", Area = "Area1" };
            var xml = new StringWriter();
            new XmlSerializer(typeof(FilterFields)).Serialize(xml, filter);
            // XmlSerializer writes only public read-write members, so the loaded copy shows which
            // FilterFields values survive the trip.
            var loaded = (FilterFields)new XmlSerializer(typeof(FilterFields)).Deserialize(new StringReader(xml.ToString()));
            Console.WriteLine("Filter tab saved as {0} characters of XML, loaded back: TagName {1}, Area {2}", xml.ToString().Length, loaded.TagName, loaded.Area);
        }
    }
}
