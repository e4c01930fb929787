/*
 * Checks the graphic model through aaSymbolGraphicContainer and aaDisplayGraphicContainer: tests
 * add shapes with the container's Add methods, change them by moving, resizing, turning, flipping,
 * grouping, joining into paths or styling, and then compare bounding boxes, pixels of a drawn
 * bitmap or thumbnail bytes before and after a binary Save and Load, an XML ExportXML and
 * ImportXML, or a run-time load. The helpers give temporary file names, near-equality of float
 * boxes, a 200 by 200 painting and rounding to three decimals, so that small float differences
 * after turns and measured text do not fail exact comparisons. Tests that change the disk or the
 * thread culture undo that in finally blocks.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using ElleLix.Visualization.GraphicLibrary;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Building, painting, saving and loading graphics through the containers.</summary>
    public class ModelTests
    {
        /// <summary>
        /// Unique path in the temp folder; the file is not created here, and callers write it and
        /// delete it in a finally.
        /// </summary>
        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>A float layout (a text's measured box, say) is compared within a small tolerance.</summary>
        static void AssertNear(RectangleF expected, RectangleF actual)
        {
            // Each of the four fields must lie within 0.01 of the expected one; the message shows
            // both boxes when one does not.
            Assert.True(Math.Abs(expected.X - actual.X) < 0.01f && Math.Abs(expected.Y - actual.Y) < 0.01f
                && Math.Abs(expected.Width - actual.Width) < 0.01f && Math.Abs(expected.Height - actual.Height) < 0.01f,
                string.Format("Expected {0}, got {1}", expected, actual));
        }

        [Fact]
        public void ShapesAddedInCodeHaveTheirPlaceAndUniqueNames()
        {
            // Six shapes of five kinds; the asserts check the count, placement, generated names
            // and lookup by name.
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(10, 10, 100, 50);
            var r2 = s.AddRectangle(0, 0, 5, 5);
            var line = s.AddLine(new PointF(0, 0), new PointF(50, 0));
            var poly = s.AddPolyLine(new[] { new PointF(0, 0), new PointF(20, 10), new PointF(40, 0) });
            s.AddEllipse(20, 70, 30, 20);
            s.AddText(5, 5, 40, 12);

            Assert.Equal(6, s.Count);
            Assert.Equal(new[] { 10, 10, 100, 50 }, new[] { r.X, r.Y, r.Width, r.Height });
            Assert.Equal(50f, line.BoundingRect.Width);
            // The polyline's box spans its points: x from 0 to 40, y from 0 to 10.
            Assert.Equal(new RectangleF(0, 0, 40, 10), (RectangleF)poly.BoundingRect);
            // Two rectangles get distinct generated names, and GetElement finds an element by its
            // name.
            Assert.NotEqual(r.Name, r2.Name);
            Assert.Same(r, s.GetElement(r.Name, true));
        }

        [Fact]
        public void DrawFillsTheInsideAndStrokesTheEdgeAndTheThumbnailIsAPng()
        {
            var s = new aaSymbolGraphicContainer();
            // No styles are set; the asserts show a white inside and a black edge.
            s.AddRectangle(10, 10, 100, 50);
            using (var bmp = new Bitmap(200, 100))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Magenta);
                s.Draw(g);
                // (50,30) lies inside x 10 to 110 and y 10 to 60, (10,30) lies on the left edge,
                // and (150,80) lies outside the shape, where the magenta background stays.
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(50, 30).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(10, 30).ToArgb());
                Assert.Equal(Color.Magenta.ToArgb(), bmp.GetPixel(150, 80).ToArgb());
            }
            // GetThumbnail returns encoded image bytes that Image.FromStream reads, at least as
            // large as the rectangle's 100 by 50.
            using (var png = Image.FromStream(new MemoryStream(s.GetThumbnail())))
                Assert.True(png.Width >= 100 && png.Height >= 50);
        }

        [Fact]
        public void BinarySaveLoadAndCloneKeepElementsAndNewerVersionsAreRefused()
        {
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(10, 10, 100, 50);
            r.Name = "R1";
            // A name and a line weight are set so the loaded copy can be found by name and
            // compared field by field.
            r.LineWeight = 3;
            s.AddCurve(new[] { new PointF(0, 0), new PointF(20, 10), new PointF(40, 0) });
            byte[] bytes = s.Save();
            // The first byte is checked as saved; bytes 1 to 4 hold 204, the same number the XML
            // export writes as GraphicVersion.
            Assert.Equal(0x32, bytes[0]);
            Assert.Equal(204u, BitConverter.ToUInt32(bytes, 1));

            var t = new aaSymbolGraphicContainer();
            t.Load(bytes);
            Assert.Equal(2, t.Count);
            var copy = Assert.IsType<aaRectangle>(t.GetElement("R1", true));
            Assert.Equal(new[] { 10, 10, 100, 50, 3 }, new[] { copy.X, copy.Y, copy.Width, copy.Height, copy.LineWeight });
            Assert.IsType<aaCurve>(t[1]);

            // Clone gives a separate rectangle with the same box.
            var clone = Assert.IsType<aaRectangle>(r.Clone());
            Assert.NotSame(r, clone);
            Assert.Equal(r.BoundingRect, clone.BoundingRect);

            // The copy raises that stored number to 205; Load of it leaves the container with no
            // elements and does not throw.
            byte[] newer = (byte[])bytes.Clone();
            BitConverter.GetBytes(205u).CopyTo(newer, 1);
            var u = new aaSymbolGraphicContainer();
            u.Load(newer);
            Assert.Equal(0, u.Count);
        }

        [Fact]
        public void XmlExportValidatesAndImportsTheSameGraphicWhateverTheCulture()
        {
            var s = new aaSymbolGraphicContainer();
            // The 0.5 coordinates check that a fractional value written under de-DE, whose decimal
            // separator is a comma, reads back the same under the invariant culture.
            var a = s.AddRectangle(0.5f, 0, 10, 10);
            var b = s.AddEllipse(20, 0, 10, 10);
            // The group takes the place of a and b at the top level, so GraphicElements holds two
            // children, the group and the line.
            s.AddGroup(new object[] { a, b });
            s.AddLine(new PointF(0.5f, 40), new PointF(30, 40));
            string file = TempFile(".xml");
            // The thread culture is saved here and restored in the finally so that other tests
            // keep their culture.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                s.ExportXML(file);
                var doc = new XmlDocument();
                doc.Load(file);
                Assert.Equal("aa:Symbol", doc.DocumentElement.Name);
                Assert.Equal("204", doc.DocumentElement.GetAttribute("GraphicVersion"));
                Assert.Equal(2, doc.DocumentElement["GraphicElements"].ChildNodes.Count);
                // The validator must report 0 for the exported file.
                using (var validator = new aaXmlValidator())
                    Assert.Equal(0, validator.Validate(file));

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                var t = new aaSymbolGraphicContainer();
                t.ImportXML(file);
                Assert.Equal(2, t.Count);
                var group = Assert.IsType<aaGroup>(t[0]);
                Assert.Equal(2, group.Count);
                // The union of a (x 0.5 to 10.5) and b (x 20 to 30): x from 0.5, width 29.5,
                // height 10.
                Assert.Equal(new RectangleF(0.5f, 0, 29.5f, 10), (RectangleF)group.BoundingRect);
                Assert.Equal(0.5f, Assert.IsType<aaLine>(t[1]).Start.X);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
                File.Delete(file);
            }
        }

        [Fact]
        public void GroupTakesTheUnionOfItsElementsAndUngroupPutsThemBack()
        {
            // The container starts with three elements; grouping a and b leaves two.
            var s = new aaSymbolGraphicContainer();
            s.AddRectangle(50, 50, 5, 5);
            var a = s.AddRectangle(0, 0, 10, 10);
            var b = s.AddRectangle(20, 0, 10, 10);
            var group = s.AddGroup(new object[] { a, b });
            Assert.Equal(2, s.Count);
            // The union of (0,0,10,10) and (20,0,10,10) is (0,0,30,10).
            Assert.Equal(new RectangleF(0, 0, 30, 10), (RectangleF)group.BoundingRect);
            Assert.Same(a, s.FindObjectAtPoint(5, 5, false) == group ? a : s.FindObjectAtPoint(5, 5, false));

            // Moving the group's corner from (0,0) to (5,5) shifts each element by (5,5): a to
            // (5,5), b from (20,0) to (25,5).
            group.SetLocation(5, 5);
            Assert.Equal(new[] { 5, 5, 25, 5 }, new[] { a.X, a.Y, b.X, b.Y });

            int index = s.IndexOf(group);
            // Ungroup is static; it returns the parts and puts them back at the group's old index,
            // in their order, giving three elements again.
            var parts = aaGraphicContainer.Ungroup(group);
            Assert.Equal(2, parts.Count);
            Assert.Equal(3, s.Count);
            Assert.Same(a, s[index]);
            Assert.Same(b, s[index + 1]);
            Assert.Equal(new RectangleF(25, 5, 10, 10), (RectangleF)b.BoundingRect);
        }

        [Fact]
        public void EveryShapeDrawsTheSameAfterBinaryAndXmlSaveAndLoad()
        {
            // One of each shape kind with turned, flipped and styled variants, so both save
            // formats must carry every kind and setting.
            var s = new aaSymbolGraphicContainer();
            var rect = s.AddRectangle(10, 10, 40, 20);
            rect.FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Red));
            rect.LineStyleData.LineWeight = 3;
            // The 30 degree turn is read back through Angle after the XML import.
            rect.Rotate(30);
            s.AddRoundRectangle(60, 10, 40, 20, 8).FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Blue));
            s.AddEllipse(110, 10, 40, 20).Flip(aaFlipDirection.Horizontal);
            s.AddArc(10, 50, 40, 40, 0, 120);
            s.AddPie(60, 50, 40, 40, 45, 200).FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Green));
            s.AddChord(110, 50, 40, 40, 10, 180);
            s.AddLine(new PointF(10, 100), new PointF(50, 130));
            s.AddHVLine(new PointF(60, 100), new PointF(100, 100));
            s.AddPolyLine(new[] { new PointF(110, 100), new PointF(130, 130), new PointF(150, 100) });
            s.AddPolygon(new[] { new PointF(10, 140), new PointF(30, 170), new PointF(50, 140) });
            s.AddCurve(new[] { new PointF(60, 140), new PointF(80, 170), new PointF(100, 140) });
            s.AddClosedCurve(new[] { new PointF(110, 140), new PointF(130, 170), new PointF(150, 140) });
            var text = s.AddText(10, 180, 40, 20);
            text.Text = "Hi";
            text.Rotate(90);
            s.AddTextBox(60, 180, 60, 20).Text = "Box text";
            var button = s.AddButton(130, 180, 50, 20);
            button.Text = "Go";
            // A new button's text is centred.
            Assert.Equal(aaTextAlignment.Centers, button.TextStyleData.Alignment);
            // A filled path, turned and resized (its lines keep their place in it).
            var path = s.AddPath(new object[] { s.AddLine(new PointF(160, 10), new PointF(200, 10)), s.AddLine(new PointF(200, 10), new PointF(180, 40)), s.AddLine(new PointF(180, 40), new PointF(160, 10)) });
            path.FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Green));
            path.Rotate(90);
            // After the quarter turn SetDimension resizes the path to 80 by 60 at (160,50).
            path.SetDimension(160, 50, 80, 60);
            // Gradient, pattern and texture fills, a dashed line with ends, a styled text box.
            s.AddRectangle(10, 210, 40, 20).FillStyleData.FillStyle = new aaFillStyle(new aaGradientFill(Color.Red, Color.Yellow, aaGradientType.Horizontal, aaGradientVariant.CenterToEdge));
            s.AddEllipse(60, 210, 40, 20).FillStyleData.FillStyle = new aaFillStyle(new aaGradientFill(Color.Blue, Color.White, aaGradientType.Radial, aaGradientVariant.EdgeToCenter));
            s.AddRectangle(110, 210, 40, 20).FillStyleData.FillStyle = new aaFillStyle(new aaPatternFill(System.Drawing.Drawing2D.HatchStyle.Cross, new aaColor(Color.White), new aaColor(Color.Green), 0));
            // The tile bitmap is disposed before GetThumbnail draws the texture fill.
            using (var tile = new Bitmap(8, 8))
            {
                using (var g = Graphics.FromImage(tile))
                {
                    g.Clear(Color.Orange);
                    g.FillRectangle(Brushes.Black, 0, 0, 4, 4);
                }
                s.AddRectangle(160, 210, 40, 20).FillStyleData.FillStyle = new aaFillStyle(new aaTextureFill(tile, aaWrapMode.Tile, 0));
            }
            var dashed = s.AddLine(new PointF(10, 240), new PointF(60, 270));
            dashed.LineStyleData.LinePattern = aaLinePattern.LongDash;
            dashed.LineStyleData.LineWeight = 2;
            dashed.LineStyleData.StartCap = aaLineCapType.ArrowAnchor;
            var styled = s.AddTextBox(70, 240, 100, 40);
            styled.Text = "Right, wrapped at the bottom";
            styled.TextStyleData.Alignment = aaTextAlignment.BottomRight;
            styled.TextStyleData.TextStyle = new aaFillStyle(new aaColor(Color.Red));
            styled.TextStyleData.Font = new aaFont(new Font(FontFamily.GenericSerif, 12, FontStyle.Bold));
            // The thumbnail bytes are the reference: each reload must give identical bytes, which
            // compares every drawn shape at once.
            byte[] thumbnail = s.GetThumbnail();

            var fromBinary = new aaSymbolGraphicContainer();
            fromBinary.Load(s.Save());
            Assert.Equal(s.Count, fromBinary.Count);
            // Index 0 is the turned rectangle with line weight 3.
            Assert.Equal(3, fromBinary[0].LineStyleData.LineWeight);
            Assert.Equal(thumbnail, fromBinary.GetThumbnail());

            string file = TempFile(".xml");
            try
            {
                s.ExportXML(file);
                using (var validator = new aaXmlValidator())
                    Assert.Equal(0, validator.Validate(file));
                var fromXml = new aaSymbolGraphicContainer();
                fromXml.ImportXML(file);
                Assert.Equal(s.Count, fromXml.Count);
                Assert.Equal(3, fromXml[0].LineStyleData.LineWeight);
                Assert.Equal(30, fromXml[0].Angle);
                var styledBack = Assert.IsType<aaTextBox>(fromXml[fromXml.Count - 1]);
                Assert.Equal(aaTextAlignment.BottomRight, styledBack.TextStyleData.Alignment);
                // WordWrap is not set above, yet reads true after the import.
                Assert.True(styledBack.TextStyleData.WordWrap);
                Assert.Equal(thumbnail, fromXml.GetThumbnail());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void GroupsGrowWhenAnElementLeavesThemAndKeepTheirLayoutThroughSaveAndLoad()
        {
            var s = new aaSymbolGraphicContainer();
            var a = s.AddRectangle(0, 0, 10, 10);
            var b = s.AddRectangle(20, 0, 10, 10);
            var c = s.AddEllipse(0, 30, 10, 10);
            var inner = s.AddGroup(new object[] { a, b });
            var outer = s.AddGroup(new object[] { inner, c });
            // Doubling inner from 30 by 10 to 60 by 20 at (0,0) doubles b's offset and size:
            // (20,0,10,10) becomes (40,0,20,20); outer then spans inner and c (0,30,10,10) as
            // (0,0,60,40).
            inner.SetDimension(0, 0, 60, 20);
            Assert.Equal(new RectangleF(40, 0, 20, 20), (RectangleF)b.BoundingRect);
            Assert.Equal(new RectangleF(0, 0, 60, 40), (RectangleF)outer.BoundingRect);

            // An element moved out of its group: the group and the group around it grow to hold it.
            b.X = 100;
            a.Y = 50;
            // b now ends at x 120, and a, 20 high after the resize, ends at y 70, so inner and
            // outer both become (0,0,120,70).
            Assert.Equal(new RectangleF(0, 0, 120, 70), (RectangleF)inner.BoundingRect);
            Assert.Equal(new RectangleF(0, 0, 120, 70), (RectangleF)outer.BoundingRect);
            // Moving the outer group moves everything as it is, sizes unchanged.
            outer.SetLocation(10, 10);
            // The shift is (+10,+10): a from (0,50) to (10,60), b from (100,0) to (110,10), c from
            // (0,30) to (10,40).
            Assert.Equal(new RectangleF(10, 60, 20, 20), (RectangleF)a.BoundingRect);
            Assert.Equal(new RectangleF(110, 10, 20, 20), (RectangleF)b.BoundingRect);
            Assert.Equal(new RectangleF(10, 40, 10, 10), (RectangleF)c.BoundingRect);

            // A resized group with a text: the text's box follows its new text inside the group.
            var text = s.AddText(0, 100, 10, 10);
            text.Text = "Some text";
            var withText = s.AddGroup(new object[] { text, s.AddRectangle(0, 0, 10, 10) });
            // The group is resized before the text changes, so the text's new box is laid out
            // inside a scaled group; that box is kept for comparison after Load.
            withText.SetDimension(0, 0, 300, 420);
            text.Text = "x";
            RectangleF textBox = text.BoundingRect;

            var t = new aaSymbolGraphicContainer();
            t.Load(s.Save());
            var loaded = Assert.IsType<aaGroup>(t[0]);
            // The loaded outer group keeps its moved corner (10,10) and its size 120 by 70.
            Assert.Equal(new RectangleF(10, 10, 120, 70), (RectangleF)loaded.BoundingRect);
            // t[1] is the text group, and its first element is the text.
            AssertNear(textBox, (RectangleF)((aaGroup)t[1])[0].BoundingRect);

            // XML keeps the same layout (the groups' own and their elements' base bounds).
            string file = TempFile(".xml");
            try
            {
                s.ExportXML(file);
                var x = new aaSymbolGraphicContainer();
                x.ImportXML(file);
                // Both groups of the XML copy are compared with the binary copy, element by
                // element, within the float tolerance.
                for (int i = 0; i < 2; i++)
                {
                    var a1 = (aaGroup)t[i];
                    var a2 = Assert.IsType<aaGroup>(x[i]);
                    AssertNear((RectangleF)a1.BoundingRect, (RectangleF)a2.BoundingRect);
                    for (int j = 0; j < a1.Count; j++)
                        AssertNear((RectangleF)a1[j].BoundingRect, (RectangleF)a2[j].BoundingRect);
                }
                // The inner group is found by type rather than by index, so the check does not
                // depend on its place inside the outer group.
                var xInner = (aaGroup)(((aaGroup)x[0])[0] is aaGroup ? ((aaGroup)x[0])[0] : ((aaGroup)x[0])[1]);
                Assert.Equal(new RectangleF(110, 10, 20, 20), (RectangleF)xInner[1].BoundingRect);
            }
            finally
            {
                File.Delete(file);
            }
            // Halving the loaded outer group halves and moves every element in it.
            loaded.SetDimension(10, 10, 60, 35);
            var loadedInner = Assert.IsType<aaGroup>(loaded[0] is aaGroup ? loaded[0] : loaded[1]);
            Assert.Equal(new RectangleF(10, 35, 10, 10), (RectangleF)loadedInner[0].BoundingRect);
            Assert.Equal(new RectangleF(60, 10, 10, 10), (RectangleF)loadedInner[1].BoundingRect);
        }

        [Fact]
        public void ARotatedOrFlippedGroupTurnsItsElementsAndKeepsThemThroughMovesAndSaves()
        {
            var s = new aaSymbolGraphicContainer();
            var a = s.AddEllipse(100, 10, 40, 40);
            var b = s.AddRectangle(110, 40, 20, 20);
            // The group spans (100,10,40,50); SetLocation then moves a to (20,100) and b to
            // (30,130).
            var group = s.AddGroup(new object[] { a, b });
            group.SetLocation(20, 100);
            // A mirror about the group's centre leaves this symmetric pair where it was.
            group.Flip(aaFlipDirection.Vertical);
            // Both elements are centred on x 40, and their boxes are asserted unchanged after the
            // flip.
            Assert.Equal(new RectangleF(20, 100, 40, 40), (RectangleF)a.BoundingRect);
            Assert.Equal(new RectangleF(30, 130, 20, 20), (RectangleF)b.BoundingRect);

            // A quarter turn about the group's centre (40, 125) turns the elements with it.
            group.Rotate(90);
            Assert.Equal(90, a.Angle);
            // Traced: the group's 40 by 50 becomes 50 by 40 around (40,125), giving
            // (15,105,50,40); a's centre (40,120), 5 above the pivot, moves to (45,125), 5 to its
            // right; b's centre (40,140) moves to (25,125).
            Assert.Equal(new RectangleF(15, 105, 50, 40), Round(group.BoundingRect));
            Assert.Equal(new RectangleF(25, 105, 40, 40), Round(a.BoundingRect));
            Assert.Equal(new RectangleF(15, 115, 20, 20), Round(b.BoundingRect));
            // Moving the turned group moves the elements the same way.
            group.SetLocation(0, 0);
            // The group's box moves from (15,105) to (0,0), and each element is shifted by the
            // same (-15,-105).
            Assert.Equal(new RectangleF(10, 0, 40, 40), Round(a.BoundingRect));
            Assert.Equal(new RectangleF(0, 10, 20, 20), Round(b.BoundingRect));

            // Each reload must match the turned layout and draw the same thumbnail.
            var fromBinary = new aaSymbolGraphicContainer();
            fromBinary.Load(s.Save());
            string file = TempFile(".xml");
            try
            {
                s.ExportXML(file);
                var fromXml = new aaSymbolGraphicContainer();
                fromXml.ImportXML(file);
                foreach (var loaded in new[] { fromBinary, fromXml })
                {
                    var g = Assert.IsType<aaGroup>(loaded[0]);
                    Assert.Equal(Round(group.BoundingRect), Round(g.BoundingRect));
                    Assert.Equal(Round(a.BoundingRect), Round(g[0].BoundingRect));
                    Assert.Equal(Round(b.BoundingRect), Round(g[1].BoundingRect));
                    Assert.Equal(s.GetThumbnail(), loaded.GetThumbnail());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AResizedAndTurnedEmbeddedSymbolKeepsItsLayoutThroughBinaryAndXml()
        {
            // A fresh folder holds the embedded symbol's file; the finally deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "gla-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                pump.AddEllipse(0, 0, 40, 40).FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Blue));
                pump.AddRectangle(10, 30, 20, 20);
                // The file is named "Pump" with no extension, the name AddEmbeddedSymbol uses to
                // read it.
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());

                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(100, 10, "Pump");
                // The embed takes the symbol's own bounds (0,0,40,50), placed at (100,10).
                Assert.Equal(new RectangleF(100, 10, 40, 50), (RectangleF)embedded.BoundingRect);
                // Doubling to 80 by 100 doubles the ellipse from 40 by 40 to (100,10,80,80).
                embedded.SetDimension(100, 10, 80, 100);
                Assert.Equal(new RectangleF(100, 10, 80, 80), (RectangleF)embedded[0].BoundingRect);
                embedded.Rotate(90);
                // Turning the embed sets the angle of an element inside it to 90.
                Assert.Equal(90, embedded[1].Angle);
                byte[] thumbnail = s.GetThumbnail();

                // Each reload container gets a host at the same folder so that "Pump" can be read
                // again.
                var fromBinary = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                fromBinary.Load(s.Save());
                string file = Path.Combine(folder, "s.xml");
                s.ExportXML(file);
                var fromXml = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                fromXml.ImportXML(file);
                foreach (var loaded in new[] { fromBinary, fromXml })
                {
                    var symbol = Assert.IsType<aaEmbeddedSymbol>(loaded[0]);
                    for (int i = 0; i < 2; i++)
                        Assert.Equal(Round(embedded[i].BoundingRect), Round(symbol[i].BoundingRect));
                    Assert.Equal(thumbnail, loaded.GetThumbnail());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ASavedGraphicDrawsAtRunTimeAsInTheEditorWithoutOutliningItsGroups()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gla-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                pump.AddEllipse(0, 0, 40, 40).FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Blue));
                pump.AddRectangle(10, 30, 20, 20);
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());

                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                var rect = s.AddRectangle(10, 10, 40, 20);
                rect.FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Red));
                rect.Rotate(30);
                s.AddPie(60, 10, 40, 40, 45, 200);
                s.AddTextBox(60, 60, 60, 20).Text = "Box";
                var group = s.AddGroup(new object[] { s.AddEllipse(10, 100, 40, 40), s.AddRectangle(20, 130, 20, 20) });
                group.SetDimension(10, 100, 80, 50);
                group.Rotate(90);
                s.AddEmbeddedSymbol(120, 100, "Pump").SetDimension(120, 100, 60, 80);
                var path = s.AddPath(new object[] { s.AddLine(new PointF(10, 160), new PointF(50, 160)), s.AddLine(new PointF(50, 160), new PointF(30, 190)), s.AddLine(new PointF(30, 190), new PointF(10, 160)) });
                path.FillStyleData.FillStyle = new aaFillStyle(new aaColor(Color.Green));
                path.Rotate(90);

                using (var form = new System.Windows.Forms.Form())
                {
                    // A run-time container on a form, with the same host so the embed's file is
                    // found.
                    var running = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), form, aaDesignMode.Runtime, new aaSharedAmbientData());
                    // Loaded for run time, not started: no data is subscribed (the other tests'
                    // run-time set-up is shared and stays untouched).
                    running.Load(s.Save());
                    // running[3] is the turned group, the fourth top-level element, and it keeps
                    // its box through the run-time load.
                    Assert.Equal(Round(group.BoundingRect), Round(running[3].BoundingRect));
                    using (var edited = Paint(s))
                    using (var run = Paint(running))
                    {
                        // Every pixel of the two 200 by 200 paintings must agree, so the run-time
                        // drawing adds no outline around the group.
                        for (int x = 0; x < edited.Width; x++)
                            for (int y = 0; y < edited.Height; y++)
                                Assert.Equal(edited.GetPixel(x, y).ToArgb(), run.GetPixel(x, y).ToArgb());
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Paints a container onto a 200 by 200 magenta bitmap; the caller owns the bitmap and
        /// disposes it.
        /// </summary>
        static Bitmap Paint(aaGraphicContainer container)
        {
            var bmp = new Bitmap(200, 200);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Magenta);
                container.Draw(g);
            }
            return bmp;
        }

        [Fact]
        public void ATextsBoxFollowsItsTextKeepingTheSideItIsAlignedTo()
        {
            var s = new aaSymbolGraphicContainer();
            var text = s.AddText(100, 100, 40, 20);
            text.Text = "abc";
            // With the alignment as created, the box starts at the corner it was added at.
            RectangleF left = (RectangleF)text.BoundingRect;
            Assert.Equal(new PointF(100, 100), left.Location);

            // With MiddleRight a longer text widens the box to the left: the right edge stays
            // where it was, to 3 decimals.
            text.TextStyleData.Alignment = aaTextAlignment.MiddleRight;
            text.Text = "abcdefgh";
            RectangleF right = (RectangleF)text.BoundingRect;
            Assert.True(right.Width > left.Width);
            Assert.Equal(left.Right, right.Right, 3);

            // Centers keeps the horizontal centre of the previous box and keeps y at 100.
            text.TextStyleData.Alignment = aaTextAlignment.Centers;
            text.Text = "ab";
            RectangleF centre = (RectangleF)text.BoundingRect;
            Assert.Equal(right.X + right.Width / 2, centre.X + centre.Width / 2, 3);
            Assert.Equal(100f, centre.Y);
        }

        /// <summary>
        /// Rounds each field to 3 decimals so that boxes computed through turns compare equal
        /// despite tiny float differences.
        /// </summary>
        static RectangleF Round(aaRectangleStruct r)
        {
            return new RectangleF((float)Math.Round(r.X, 3), (float)Math.Round(r.Y, 3), (float)Math.Round(r.Width, 3), (float)Math.Round(r.Height, 3));
        }

        [Fact]
        public void ImagesSurviveBinaryAndXmlAndKeepOnlyTheFileName()
        {
            var s = new aaSymbolGraphicContainer();
            string png = TempFile(".png");
            using (var bmp = new Bitmap(32, 32))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                // SetImageData records the file, and SourceImage keeps only its file name.
                s.AddImage(0, 0, 32, 32, bmp).SetImageData(png);
            }
            Assert.Equal(Path.GetFileName(png), ((aaImage)s[0]).SourceImage);
            // The PNG is deleted before Save, so the red pixels read after Load come from the
            // saved graphic itself.
            File.Delete(png);
            var t = new aaSymbolGraphicContainer();
            t.Load(s.Save());
            var loaded = Assert.IsType<aaImage>(t[0]);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)loaded.Image).GetPixel(16, 16).ToArgb());

            string file = TempFile(".xml");
            try
            {
                // Exported from the loaded copy t, whose source file no longer exists on disk.
                t.ExportXML(file);
                var u = new aaSymbolGraphicContainer();
                u.ImportXML(file);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)Assert.IsType<aaImage>(u[0]).Image).GetPixel(16, 16).ToArgb());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AnImageOutsideAnyContainerPaints()
        {
            // The image is drawn on its own, with no container; pixel (4,4) lies inside its 8 by 8
            // red area.
            using (var red = new Bitmap(8, 8))
            using (var bmp = new Bitmap(20, 20))
            using (var g = Graphics.FromImage(bmp))
            {
                using (var rg = Graphics.FromImage(red))
                    rg.Clear(Color.Red);
                g.Clear(Color.Magenta);
                new aaImage(0, 0, 8, 8, red).Draw(g);
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(4, 4).ToArgb());
            }
        }

        [Fact]
        public void ACustomPropertyManagerSetAgainKeepsItsProperties()
        {
            var s = new aaSymbolGraphicContainer();
            aaRectangle r = s.AddRectangle(0, 0, 10, 10);
            // Assigning the manager to itself must keep the "Speed" property added just before.
            r.GraphicAttributeMgr.Add("Speed", ElleLix.Visualization.GraphicLibraryPublic.aaDataType.Integer, "5");
            r.GraphicAttributeMgr = r.GraphicAttributeMgr;
            Assert.NotNull(r.GraphicAttributeMgr.Get("Speed"));
        }

        [Fact]
        public void EditingOperationsMoveOrderAndCopyTheSelection()
        {
            var s = new aaSymbolGraphicContainer();
            var a = s.AddRectangle(0, 0, 10, 10);
            var b = s.AddRectangle(20, 5, 20, 30);
            // Top alignment moves b up to a's top at y 0; MakeSameSize then gives b a's 10 by 10.
            s.Align(new object[] { a, b }, aaAlignmentType.Top);
            Assert.Equal(0, b.Y);
            s.MakeSameSize(new object[] { a, b }, aaSameSize.Size);
            Assert.Equal(new[] { 10, 10 }, new[] { b.Width, b.Height });

            // a starts at index 0; BringToFront moves it after b, and SendBackward moves it one
            // step back.
            s.BringToFront(new object[] { a });
            Assert.Equal(1, s.IndexOf(a));
            s.SendBackward(new object[] { a });
            Assert.Equal(0, s.IndexOf(a));

            // Duplicate with offset 10 places the copy of a at (10,10).
            var copies = s.Duplicate(new object[] { a }, 10, false);
            Assert.Equal(new[] { 10, 10 }, new[] { copies[0].X, copies[0].Y });
            aaPasteState state;
            string error;
            // The copy of b is pasted at (100,100), making four elements; the box from (-1,-1) to
            // (31,31) holds a, b and the duplicate, but not the pasted one.
            var pasted = s.PasteFromClipboard(new PointF(100, 100), s.CopyToClipboard(new object[] { b }), out state, out error);
            Assert.Equal(aaPasteState.AllElementsWerePasted, state);
            Assert.Equal(4, s.Count);
            Assert.Equal(3, s.FindObjectsInBounds(new RectangleF(-1, -1, 32, 32)).Count);
            foreach (aaGraphicElement p in pasted)
                Assert.Equal(100, p.X);
        }

        [Fact]
        public void FillAndLineStylesSurviveSaveAndLoad()
        {
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(0, 0, 10, 10);
            // Transparency 40 goes with the colour and is checked on its own after Load.
            r.FillColor = new aaFillStyle(new aaColor(Color.FromArgb(10, 20, 30)), 40);
            r.LineWeight = 4;
            r.LinePattern = aaLinePattern.Dots;
            var t = new aaSymbolGraphicContainer();
            t.Load(s.Save());
            var copy = (aaRectangle)t[0];
            Assert.True(copy.FillColor == r.FillColor);
            Assert.Equal(40, copy.FillColor.Transparency);
            Assert.Equal(4, copy.LineWeight);
            Assert.Equal(aaLinePattern.Dots, copy.LinePattern);
        }

        [Fact]
        public void FormatPainterCopiesFillLineAndTextStylesButButtonsGiveNoLine()
        {
            var s = new aaSymbolGraphicContainer();
            var source = s.AddRectangle(0, 0, 10, 10);
            source.FillColor = new aaFillStyle(new aaColor(Color.Blue));
            source.LineWeight = 5;
            aaGraphicElement target = s.AddEllipse(20, 0, 10, 10);
            var painter = new aaFormatPainterData();
            // The format is read from the source, then applied through ref, since
            // ApplyFormatPainterDataToGraphic takes its target by reference.
            painter.GetFormatPainterDataFromGraphic(source);
            painter.ApplyFormatPainterDataToGraphic(ref target);
            var ellipse = (aaEllipse)target;
            Assert.True(ellipse.FillColor == source.FillColor);
            Assert.Equal(5, ellipse.LineWeight);
            // Applying the format marks the container as modified.
            Assert.True(s.IsModified);

            var button = s.AddButton(0, 20, 30, 10);
            aaGraphicElement other = s.AddRectangle(40, 0, 10, 10);
            var fromButton = new aaFormatPainterData();
            fromButton.GetFormatPainterDataFromGraphic(button);
            fromButton.ApplyFormatPainterDataToGraphic(ref other);
            // A button's format leaves the rectangle at line weight 1.
            Assert.Equal(1, ((aaRectangle)other).LineWeight);
        }

        [Fact]
        public void APathJoinsOpenShapesIntoOneFilledOutlineAndBreaksBackIntoThem()
        {
            var s = new aaSymbolGraphicContainer();
            var lines = new object[]
            {
                s.AddLine(new PointF(0, 0), new PointF(40, 0)),
                s.AddLine(new PointF(40, 0), new PointF(20, 30)),
                s.AddLine(new PointF(20, 30), new PointF(0, 0)),
            };
            var rect = s.AddRectangle(50, 50, 5, 5);
            // The three lines join into the path while the rectangle stays outside it, so the
            // container holds the path and the rectangle.
            var path = s.AddPath(new object[] { lines[0], lines[1], lines[2], rect });
            Assert.Equal(2, s.Count);
            Assert.Equal(3, path.Count);
            using (var bmp = new Bitmap(60, 60))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Magenta);
                s.Draw(g);
                // (20,10) lies inside the triangle (0,0), (40,0), (20,30) and is filled white.
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(20, 10).ToArgb());
            }
            // BreakPath returns the three lines and puts them back, giving four top-level
            // elements.
            Assert.Equal(3, aaGraphicContainer.BreakPath(path).Count);
            Assert.Equal(4, s.Count);
        }

        [Fact]
        public void ADisplaysBackgroundImageSetInCodeIsSavedWithIt()
        {
            var d = new aaDisplayGraphicContainer();
            using (var bmp = new Bitmap(8, 8))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.Clear(Color.Red);
                // An image set on the display container is saved with it: the reloaded copy's
                // pixel (4,4) is red.
                d.Image = bmp;
                var t = new aaDisplayGraphicContainer();
                t.Load(d.Save());
                Assert.NotNull(t.Image);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)t.Image).GetPixel(4, 4).ToArgb());
            }
        }

        [Fact]
        public void AVerticalPercentMinOfTenKeepsTheFillInsideTheShape()
        {
            var s = new aaSymbolGraphicContainer();
            var rect = s.AddRectangle(0, 0, 100, 100);
            // Vertical percent fill of 50 with a minimum of 10 on a 100 by 100 rectangle.
            rect.FillStyleData.FillBehavior = aaFillBehavior.Vertical;
            rect.FillStyleData.VerticalPercentFill = 50;
            rect.FillStyleData.VerticalPercentMin = 10;
            Assert.True(rect.FillStyleData.HasPercentFill());
            using (Region region = rect.FillStyleData.GetFillRegion())
            using (var bmp = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bmp))
            {
                // Traced: the box runs from -1 to 101, 10.2 plus 45.9 gives 56.1 filled up from
                // 101, so the top is at 44.9.
                RectangleF bounds = region.GetBounds(g);
                // 102 high once inflated: the lowest 10% (10.2) is always filled, half of the
                // remaining 91.8 above it.
                Assert.True(Math.Abs(bounds.Top - 44.9f) < 0.01f && Math.Abs(bounds.Bottom - 101f) < 0.01f, bounds.ToString());
            }
        }

        [Fact]
        public void AGradientsPeakSurvivesXmlWhateverTheCulture()
        {
            var s = new aaSymbolGraphicContainer();
            // A radial gradient with an extra white stop at offset 1; after the import both the
            // peak and that second stop's offset read 0.25.
            var fill = new aaGradientFill(Color.Red, Color.Blue, aaGradientType.Radial, aaGradientVariant.CenterToEdge);
            fill.AddGradientStop(new aaGradientStop(new aaColor(Color.White), 1f));
            fill.PeakPosition = 0.25f;
            s.AddRectangle(0, 0, 40, 20).FillStyleData.FillStyle = new aaFillStyle(fill);
            string file = TempFile(".xml");
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Export and import both run under de-DE, whose decimal separator is a comma, and
                // the fractional peak must still read 0.25.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                s.ExportXML(file);
                var t = new aaSymbolGraphicContainer();
                t.ImportXML(file);
                aaGradientFill back = t[0].FillStyleData.FillStyle.GradientFill;
                Assert.Equal(0.25f, back.PeakPosition);
                Assert.Equal(0.25f, back.GradientStops[1].Offset);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
                File.Delete(file);
            }
        }

        [Fact]
        public void AnAutoScaledTextGivenTheFontItDrawsWithKeepsThatFont()
        {
            var s = new aaSymbolGraphicContainer();
            var box = s.AddTextBox(10, 10, 100, 40);
            box.Text = "Hi";
            // Giving the text box the font it already has, with AutoScale on, must leave the
            // container's font set.
            box.AutoScale = true;
            box.TextStyleData.Font = box.TextStyleData.Font;
            Assert.NotNull(s.Font.Font);
        }

        [Fact]
        public void ATextStyleWithoutParentFontOrOwnFontReadsBackWhatItWrites()
        {
            // A text box outside any container, with the parent font off and no font of its own
            // set.
            var box = new aaTextBox(0, 0, 100, 20);
            box.TextStyleData.UseParentFont = false;
            box.TextStyleData.WordWrap = true;
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryWriter(stream);
                // Only the text style is saved and loaded; the position ending at the stream's
                // length shows that Load read exactly the bytes Save wrote.
                box.TextStyleData.Save(writer);
                writer.Flush();
                stream.Position = 0;
                var copy = new aaTextBox(0, 0, 100, 20);
                copy.TextStyleData.Load(new BinaryReader(stream), aaGraphicVersion.LatestVersion);
                Assert.Equal(stream.Length, stream.Position);
                Assert.True(copy.TextStyleData.WordWrap);
            }
        }
    }
}
