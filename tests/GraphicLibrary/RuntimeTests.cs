/*
 * Exercises the graphic library at run time against an in-memory MX runtime stub and an InTouch
 * tag-server stub, driving animations, scripts, named scripts, data binding, fail-over access
 * names and save/load round trips. xUnit builds a new instance for each test, so every test gets
 * its own runtime stub, form, subscription manager and runtime display, and Dispose tears them
 * down afterwards. The constructor seeds Tank1.Level at 40 and Counter at 0, so most expected
 * numbers start from those values. Tests change a value in the stub and then call Tick, Pump,
 * WaitFor or Sample to push the change through the manager before asserting.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibraryPublic;
using Stubs;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>
    /// A graphic at run time: a runtime display fed by the MX stand-in through the
    /// subscription manager the host hands the library. ProcessData is called directly instead
    /// of waiting for its timer.
    /// </summary>
    public class RuntimeTests : IDisposable
    {
        /// <summary>
        /// Holds the attribute values the displays read and write. Tests seed and change values
        /// with SetAttribute and check script and input writes with GetAttribute.
        /// </summary>
        private readonly MxRuntimeStub m_runtime = new MxRuntimeStub();
        /// <summary>
        /// The subscription manager shared by every display a test builds, because the constructor
        /// places it in aaGlobalGraphicData. The read-only tests swap in their own manager instead.
        /// </summary>
        private readonly aaDataSubscriptionManager m_manager;
        /// <summary>
        /// Owner form passed to every display, and to the mouse and key handlers the tests call
        /// directly.
        /// </summary>
        private readonly Form m_form = new Form();
        /// <summary>
        /// Runtime display most tests draw into. It picks up m_manager because the constructor
        /// assigns the global manager before creating it.
        /// </summary>
        private readonly aaDisplayGraphicContainer m_display;

        /// <summary>
        /// Seeds the stub first, then builds the manager, then publishes it globally, then creates
        /// the display. AContainerWithoutAManagerFromItsHostMakesAReadOnlyOne shows that a display
        /// built with no global manager makes a read-only one instead, so this order matters.
        /// </summary>
        public RuntimeTests()
        {
            // Level 40 is the base for most expected numbers below, for example 40 * 2 = 80 and 40
            // + 2 = 42 in the script tests.
            m_runtime.SetAttribute("Tank1.Level", Int(40), MxRuntimeStub.QualityGood);
            m_runtime.SetAttribute("Counter", Int(0), MxRuntimeStub.QualityGood);
            // The second argument is false here, while the read-only tests build their managers
            // with true.
            m_manager = new aaDataSubscriptionManager(50, false, new object(), m_runtime, string.Empty);
            aaGlobalGraphicData.m_subscriptionManager = m_manager;
            m_display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
        }

        /// <summary>
        /// Runs after every test. It shuts the display down, clears the global manager so no later
        /// display finds a disposed one, and only then disposes the manager and the form.
        /// </summary>
        public void Dispose()
        {
            // Some tests never start m_display, and the InvalidOperationException shutdown can
            // then throw is swallowed so the rest of the teardown still runs.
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

        /// <summary>
        /// Wraps an integer in a new MxValueClass, the form in which the runtime stub takes
        /// attribute values.
        /// </summary>
        private static MxValueClass Int(int value)
        {
            MxValueClass mx = new MxValueClass();
            mx.PutInteger(value);
            return mx;
        }

        /// <summary>
        /// Brings m_display to running state in the order every runtime test uses: initialize,
        /// start up, show. It then ticks so the first values arrive before the first assertion.
        /// </summary>
        private void Start()
        {
            m_display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            m_display.ContainerStartup();
            m_display.ContainerOnShow(false);
            Tick();
        }

        /// <summary>
        /// Three passes rather than one. Each pass lets pending window messages run and then has
        /// the manager process its data, so a change queued by one pass can be handled by the next.
        /// </summary>
        private void Tick()
        {
            for (int i = 0; i < 3; i++)
            {
                Application.DoEvents();
                m_manager.ProcessData(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes a good-quality level and ticks, so the next assertion already sees the display's
        /// reaction.
        /// </summary>
        private void SetLevel(int value)
        {
            m_runtime.SetAttribute("Tank1.Level", Int(value), MxRuntimeStub.QualityGood);
            Tick();
        }

        [Fact]
        public void AVisibilityAnimationHidesAndShowsTheElementAsTheTagCrossesItsLimit()
        {
            // Start level 40 fails "> 50", so the rectangle starts hidden. At 60 it shows.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var visibility = (aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility);
            visibility.Expression.ExpressionString = "Tank1.Level > 50";
            Start();
            Assert.False(rectangle.Visible);

            SetLevel(60);
            Assert.True(rectangle.Visible);
            // Unlike SetLevel, this write is not followed by a Tick. The loop below only pumps
            // messages for up to five seconds, so the rectangle hides only if the manager's own
            // timer delivers the new value.
            m_runtime.SetAttribute("Tank1.Level", Int(45), MxRuntimeStub.QualityGood);
            DateTime end = DateTime.UtcNow.AddSeconds(5);
            while (rectangle.Visible && DateTime.UtcNow < end)
            {
                Application.DoEvents(); // the manager's own timer processes the data
                System.Threading.Thread.Sleep(10);
            }
            Assert.False(rectangle.Visible);
        }

        [Fact]
        public void AVisibilityAnimationOnAnInTouchTagFollowsTheTagServer()
        {
            // Needs the tag server delivering and an InTouch application directory before the
            // display subscribes to an intouch: reference.
            UseInTouchApplication();
            TagServer.SetTag("Pump1", TagServer.Integer, "0");
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "intouch:Pump1";
            Start();
            // The InTouch values arrive asynchronously, so both checks poll through WaitFor
            // instead of relying on a fixed number of ticks. Pump1 = 0 hides the rectangle and
            // Pump1 = 1 shows it.
            Assert.True(WaitFor(() => !rectangle.Visible));

            TagServer.SetTag("Pump1", TagServer.Integer, "1");
            Assert.True(WaitFor(() => rectangle.Visible));
        }

        /// <summary>
        /// Starts tag delivery, then makes sure Intouch_ApplicationDirectory is set. An existing
        /// value is kept, otherwise a fixed folder under the temp path is created. The variable is
        /// process-wide, so later calls reuse whichever directory was picked first.
        /// </summary>
        private static void UseInTouchApplication()
        {
            TagServer.StartDelivery();
            if (Environment.GetEnvironmentVariable("Intouch_ApplicationDirectory") == null)
            {
                Environment.SetEnvironmentVariable("Intouch_ApplicationDirectory", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "intouch-app")).FullName);
            }
        }

        /// <summary>An access name with a primary and a secondary source that fails over on the expression.</summary>
        private static void UseFailOverAccessName(string name, string expression)
        {
            // Writes dde.cfg into the same application directory UseInTouchApplication settled on.
            UseInTouchApplication();
            string config = Path.Combine(Environment.GetEnvironmentVariable("Intouch_ApplicationDirectory"), "dde.cfg");
            // Builds the access-name block. The primary source's topic is the name plus "P" and
            // the secondary's is the name plus "S", which is how the fail-over tests tell the two
            // connections apart, for example FO3P and FO3S. Both have a zero delay.
            string source = "BEGIN DDE SOURCE DEFINITION\r\nSOURCE NAME: " + name + "\r\nPRIMARY DATA SOURCE\r\nAPPLICATION NAME: \\\\n1\\a1\r\nTOPIC NAME: " + name + "P\r\nSUITELINK: 1\r\n"
                + "SECONDARY DATA SOURCE\r\nAPPLICATION NAME: \\\\n2\\a2\r\nTOPIC NAME: " + name + "S\r\nSUITELINK: 1\r\nEND DDE SOURCE DEFINITION\r\n"
                + "BEGIN FAILOVER INFORMATION\r\nSOURCE NAME: " + name + "\r\nEXPRESSION: " + expression + "\r\nDELAY: 0\r\nENABLED: 0\r\nFAILBACK: 0\r\nFAILBACK DELAY: 0\r\n";
            // Appends only when the exact block is not already in the file, so repeated runs and
            // repeated calls in one process do not duplicate an access name.
            if (!File.Exists(config) || !File.ReadAllText(config).Contains(source))
            {
                File.AppendAllText(config, source); // beside the access names of the provider's own tests
            }
        }

        [Fact]
        public void AFillColourFollowsTheBreakpoints_AndBadQualityLeavesItAsItIs()
        {
            // Two breakpoints, both "greater than or equal": at or above 0 is green, and at or
            // above 50 is red.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var fill = (aaColorChangeFillAnimation)rectangle.Animations.Add(aaAnimationType.FillChangeColor);
            fill.Expression.ExpressionString = "Tank1.Level";
            aaFillStyle low = new aaFillStyle(new aaColor(System.Drawing.Color.Green));
            aaFillStyle high = new aaFillStyle(new aaColor(System.Drawing.Color.Red));
            fill.SetBreakPointsAndColors(2, new[] { new aaExpression { ExpressionString = "0" }, new aaExpression { ExpressionString = "50" } },
                new[] { low, high }, new[] { aaBreakpointOperator.GreaterThanEqual, aaBreakpointOperator.GreaterThanEqual }, new bool[2]);
            Start();
            // Level 40 passes only the 0 breakpoint, so the fill is green. SetLevel(60) passes
            // both, so it turns red.
            Assert.Equal(low, rectangle.m_fillStyleData.FillStyle);

            SetLevel(60);
            Assert.Equal(high, rectangle.m_fillStyleData.FillStyle);
            // Quality 0 is the value the quality test below expects to show as Bad. The level
            // drops to 10, yet the fill is expected to stay red because a bad value does not move
            // it.
            m_runtime.SetAttribute("Tank1.Level", Int(10), 0);
            Tick();
            Assert.Equal(high, rectangle.m_fillStyleData.FillStyle);
        }

        [Fact]
        public void LineColourFollowsATrueFalseCondition_AndTextColourItsBreakpoints()
        {
            // One rectangle carries a discrete line colour on "Tank1.Level > 50", and a separate
            // text carries analog text colour breakpoints at 0 and 50. Both are checked at 40,
            // then 60, then 20.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var line = (aaColorChangeLineAnimation)rectangle.Animations.Add(aaAnimationType.LineChangeColor);
            line.Expression.ExpressionString = "Tank1.Level > 50";
            line.ColorChangeType = aaColorChangeType.Discrete;
            aaFillStyle on = new aaFillStyle(new aaColor(System.Drawing.Color.Red));
            aaFillStyle off = new aaFillStyle(new aaColor(System.Drawing.Color.Gray));
            // Only the first two arguments are checked below: on for true and off for false.
            line.SetTrueFalseColors(on, off, false, false);

            aaText text = m_display.AddText(10, 80, 100, 20);
            var textColour = (aaColorChangeTextAnimation)text.Animations.Add(aaAnimationType.TextChangeColor);
            textColour.Expression.ExpressionString = "Tank1.Level";
            textColour.ColorChangeType = aaColorChangeType.Analog;
            aaFillStyle low = new aaFillStyle(new aaColor(System.Drawing.Color.Blue));
            aaFillStyle high = new aaFillStyle(new aaColor(System.Drawing.Color.Orange));
            textColour.SetBreakPointsAndColors(2, new[] { new aaExpression { ExpressionString = "0" }, new aaExpression { ExpressionString = "50" } },
                new[] { low, high }, new[] { aaBreakpointOperator.GreaterThanEqual, aaBreakpointOperator.GreaterThanEqual },
                new[] { new aaFont(), new aaFont() }, new bool[2], new bool[2]);
            Start();
            // At 40 the condition is false, so the line is gray, and the text is below 50, so it
            // is blue. At 60 both flip to red and orange, and at 20 both flip back.
            Assert.Equal(off, rectangle.m_lineStyleData.LineStyle.LineColor);
            Assert.Equal(low, text.m_textStyleData.TextStyle);

            SetLevel(60);
            Assert.Equal(on, rectangle.m_lineStyleData.LineStyle.LineColor);
            Assert.Equal(high, text.m_textStyleData.TextStyle);
            SetLevel(20);
            Assert.Equal(off, rectangle.m_lineStyleData.LineStyle.LineColor);
            Assert.Equal(low, text.m_textStyleData.TextStyle);
        }

        /// <summary>
        /// Callback that adds the user data it receives to Count. Both subscriptions pass 1, so
        /// Count counts notifications.
        /// </summary>
        private class Changes : IExpressionDataChangeCallback
        {
            public int Count;
            public void OnExpressionDataChange(int userData) { Count += userData; }
        }

        [Fact]
        public void ClientCodeGetsTheChangesOfAnExpressionItSubscribes()
        {
            // The display is started before the expression is compiled and subscribed, so the
            // subscription joins a display that is already running.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            Start();
            var expression = new aaExpression { ExpressionString = "Tank1.Level * 2" };
            string error;
            // Compiled against the rectangle in the client script context before subscribing. The
            // assertion also fails the test early if compiling fails.
            Assert.True(expression.Compile(null, rectangle, aaCompileContext.ClientScriptExpresssion, false, null, out error));
            var changes = new Changes();
            int handle;
            var subscription = new aaExpressionSubscription(rectangle);
            subscription.Subscribe(expression, changes, 1, out handle);
            subscription.Activate(handle);
            // A second expression is subscribed and then unsubscribed at once. The assertions
            // below check that this does not disturb the first subscription.
            var other = new aaExpression { ExpressionString = "Tank1.Level" };
            Assert.True(other.Compile(null, rectangle, aaCompileContext.ClientScriptExpresssion, false, null, out error));
            int otherHandle;
            subscription.Subscribe(other, new Changes(), 1, out otherHandle);
            subscription.Unsubscribe(otherHandle);
            Tick();
            SetLevel(45);
            // At level 45, "Tank1.Level * 2" gives 90. Count only needs to be at least 1, because
            // the initial value may also have been reported.
            Assert.Equal(90, expression.m_expressionValue.Integer);
            Assert.True(changes.Count >= 1);
        }

        [Fact]
        public void DisableAndVerticalLocationFollowTheTag()
        {
            // Disable on "> 50" and vertical location on the level itself. The expected Y is the
            // rectangle's top of 10 plus the level: 10 + 40 = 50 at start and 10 + 60 = 70 after
            // the change.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var disable = (aaDisableAnimation)rectangle.Animations.Add(aaAnimationType.Disable);
            disable.Expression.ExpressionString = "Tank1.Level > 50";
            var location = (aaLocationVerticalAnimation)rectangle.Animations.Add(aaAnimationType.VerticalLocation);
            location.Expression.ExpressionString = "Tank1.Level";
            Start();
            Assert.True(rectangle.Enabled);
            Assert.Equal(50f, rectangle.m_baseRectLocal.Y);

            SetLevel(60);
            Assert.False(rectangle.Enabled);
            Assert.Equal(70f, rectangle.m_baseRectLocal.Y);
        }

        [Fact]
        public void ADisablesExpressionIsSavedInTheNonLocalizableXml()
        {
            // Saves only the non-localizable XML into a fresh Animations element and loads it into
            // a new, unconfigured disable animation. The expression must come back from that part
            // alone.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var disable = (aaDisableAnimation)rectangle.Animations.Add(aaAnimationType.Disable);
            disable.Expression.ExpressionString = "Tank1.Level > 50";
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlNode node = doc.AppendChild(doc.CreateElement("Animations"));
            disable.Save(doc, node, aaXMLFormat.NonLocalizable);
            // The second argument is false here, the same value the round-trip test below uses for
            // the animation that receives a load.
            var copy = (aaDisableAnimation)new aaAnimationList(rectangle).CreateAnimation(aaAnimationType.Disable, false);
            copy.Load(node.FirstChild, aaGraphicVersion.LatestVersion);
            Assert.Equal("Tank1.Level > 50", copy.Expression.ExpressionString);
        }

        [Fact]
        public void EveryAnimationReadsBackWhatItWrites()
        {
            // Works through every value of aaAnimationType. Types for which CreateAnimation
            // returns null are skipped.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var list = new aaAnimationList(rectangle);
            foreach (aaAnimationType type in Enum.GetValues(typeof(aaAnimationType)))
            {
                aaAnimation animation = list.CreateAnimation(type, true);
                if (animation == null)
                {
                    continue;
                }
                using (var stream = new MemoryStream())
                {
                    var writer = new BinaryWriter(stream);
                    // Each animation is saved twice and loaded twice. If Load read more or fewer
                    // bytes than Save wrote, the second load would start at the wrong place and
                    // the stream would not end exactly at its length.
                    animation.Save(writer);
                    animation.Save(writer);
                    writer.Flush();
                    stream.Position = 0;
                    var reader = new BinaryReader(stream);
                    aaAnimation copy = list.CreateAnimation(type, false);
                    copy.Load(reader, aaGraphicVersion.LatestVersion, null);
                    copy.Load(reader, aaGraphicVersion.LatestVersion, null);
                    Assert.True(stream.Position == stream.Length, type + " reads back a different length");
                }
                var doc = new System.Xml.XmlDocument();
                System.Xml.XmlNode node = doc.AppendChild(doc.CreateElement("Animations"));
                // The XML pass only has to load without throwing. It uses all three formats
                // together, and falls back to the root element when Save appended no child.
                animation.Save(doc, node, aaXMLFormat.NonLocalizable | aaXMLFormat.LocalizableProperties | aaXMLFormat.LocalizableText);
                list.CreateAnimation(type, false).Load(node.FirstChild ?? node, aaGraphicVersion.LatestVersion);
            }
        }

        [Fact]
        public void ASavedGraphicRunsItsAnimationsWhenLoadedForRunTime()
        {
            // A design-time container, created with no host or form, is used only to build and
            // serialize the graphic.
            var design = new aaSymbolGraphicContainer();
            aaRectangle drawn = design.AddRectangle(10, 10, 100, 50);
            ((aaVisibilityAnimation)drawn.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "Tank1.Level > 50";

            // The runtime container gets the same global manager as m_display, so the ticks and
            // SetLevel below drive it too. It is shut down at the end because the fixture only
            // shuts down m_display.
            var running = new aaSymbolGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
            running.Load(design.Save());
            running.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            running.ContainerStartup();
            running.ContainerOnShow(false);
            Tick();
            // running[0] is the loaded rectangle. It is hidden at level 40 and shown at 60.
            Assert.False(running[0].Visible);

            SetLevel(60);
            Assert.True(running[0].Visible);
            running.ContainerShutdown();
        }

        [Fact]
        public void TagSubstitutionRenamesTheReferenceInAnEmbeddedSymbolsAnimation_AndUndoes()
        {
            // A unique temp folder serves as the symbol library for the host, so the embedded
            // symbol named Pump is resolved from the file written below.
            string folder = Path.Combine(Path.GetTempPath(), "glb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                aaRectangle drawn = pump.AddRectangle(0, 0, 80, 20);
                ((aaVisibilityAnimation)drawn.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "Tank1.Level > 50";
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());

                // Built in design mode with no form, because substitution and undo are design-time
                // operations.
                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(10, 10, "Pump");
                // Reads the visibility animation of the embedded symbol's first element. The same
                // object is checked after substitution, after undo and after redo.
                var visibility = (aaVisibilityAnimation)((aaGraphicElement)embedded[0]).Animations[aaAnimationType.Visibility];

                bool committed;
                string error;
                // Renames Tank1.Level to Tank2.Level in the embedded symbol. A return of 0
                // together with committed set to true is the expected success. The error text is
                // used only as the failure message.
                Assert.Equal(0, s.SubstituteReferenceStrings(new[] { embedded }, new[] { "Tank1.Level" }, new[] { "Tank2.Level" }, out committed, out error));
                Assert.True(committed, error);
                Assert.Equal("Tank2.Level > 50", visibility.Expression.ExpressionString);

                s.UndoManager.Undo();
                Assert.Equal("Tank1.Level > 50", visibility.Expression.ExpressionString);
                s.UndoManager.Redo();
                Assert.Equal("Tank2.Level > 50", visibility.Expression.ExpressionString);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnimationSettingsSurviveBinaryAndXmlSaveAndLoad()
        {
            // Three settings are stored: a visibility expression, a fast blink on Alarm1 and a
            // primary-down action script. Check then verifies them after a binary round trip and
            // after an XML export and load.
            var symbol = new aaSymbolGraphicContainer();
            aaRectangle rectangle = symbol.AddRectangle(10, 10, 100, 50);
            ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "Tank1.Level > 50";
            var blink = (aaBlinkAnimation)rectangle.Animations.Add(aaAnimationType.Blink);
            blink.Expression.ExpressionString = "Alarm1";
            blink.BlinkSpeed = aaBlinkSpeed.Fast;
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnPrimaryDown, "Counter = Counter + 1;");

            var fromBinary = new aaSymbolGraphicContainer();
            fromBinary.Load(symbol.Save());
            Check(fromBinary[0]);

            // Uses a real temp file because ExportXML writes to a path. The finally block deletes
            // it even when Check fails.
            string file = Path.GetTempFileName();
            try
            {
                symbol.ExportXML(file);
                var doc = new System.Xml.XmlDocument();
                doc.Load(file);
                var fromXml = new aaSymbolGraphicContainer();
                fromXml.Load(doc.DocumentElement, aaGraphicVersion.LatestVersion);
                Check(fromXml[0]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Looks up each animation by its type on the loaded element. The cast fails if the wrong
        /// kind of animation was loaded for that type.
        /// </summary>
        private static void Check(aaGraphicElement element)
        {
            Assert.Equal("Tank1.Level > 50", ((aaVisibilityAnimation)element.Animations[aaAnimationType.Visibility]).Expression.ExpressionString);
            var blink = (aaBlinkAnimation)element.Animations[aaAnimationType.Blink];
            Assert.Equal("Alarm1", blink.Expression.ExpressionString);
            Assert.Equal(aaBlinkSpeed.Fast, blink.BlinkSpeed);
            Assert.Equal("Counter = Counter + 1;", ((aaActionScript)element.Animations[aaAnimationType.ActionScript]).GetScriptText(aaScriptType.OnPrimaryDown));
        }

        [Fact]
        public void AFailOverExpressionSwitchesItsAccessNameToTheSecondarySource()
        {
            // FO3 fails over when Fail3 == 1. Starting with Fail3 = 0 keeps it on the primary
            // source.
            UseFailOverAccessName("FO3", "Fail3 == 1");
            TagServer.SetTag("Fail3", TagServer.Integer, "0");
            TagServer.SetTag("X3", TagServer.Integer, "1");
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "intouch:FO3:X3 == 1";
            Start();
            // While on the primary, only topic FO3P has a connection, and X3 = 1 makes the
            // rectangle visible. Setting Fail3 to 1 must then move the single connection to FO3S.
            Assert.True(WaitFor(() => TagServer.tsConnections(null, null, "FO3P") == 1 && rectangle.Visible));

            TagServer.SetTag("Fail3", TagServer.Integer, "1");
            Assert.True(WaitFor(() => TagServer.tsConnections(null, null, "FO3S") == 1 && TagServer.tsConnections(null, null, "FO3P") == 0));
        }

        [Fact]
        public void AConstantFailOverExpressionSwitchesItsAccessNameToTheSecondarySource()
        {
            // A constant "1" fail-over expression is true from the start. The reference,
            // subscribed in lower case, is expected to connect to FO5S and never keep FO5P.
            UseFailOverAccessName("FO5", "1");
            TagServer.SetTag("X5", TagServer.Integer, "1");
            int handle;
            IDataProvider provider;
            // Subscribes directly through the manager's data provider manager rather than through
            // a display, then activates the returned handle on the provider that took it.
            m_manager.m_dataProviderManager.Subscribe("intouch:fo5:x5", string.Empty, 98, out handle, out provider);
            provider.Activate(handle);

            Assert.True(WaitFor(() => TagServer.tsConnections(null, null, "FO5S") == 1 && TagServer.tsConnections(null, null, "FO5P") == 0));
            // The handle is released here because the subscription belongs to no display the
            // fixture shuts down.
            provider.Unsubscribe(handle);
        }

        /// <summary>
        /// Ticks and sleeps until the condition holds or about ten seconds pass. The condition is
        /// evaluated once more at the end, so a timeout returns false and a late success returns
        /// true.
        /// </summary>
        private bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Tick();
                System.Threading.Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>A client control from an assembly of its own (WinForms' own is the runtime's).</summary>
        public class TestButton : Button
        {
            /// <summary>
            /// The static list offers one custom animation type, the one at index 0, which the
            /// custom-animation test then adds.
            /// </summary>
            public static aaAnimationType[] CustomAnimationTypes { get { return new[] { aaCustomAnimation.AnimationTypeFromIndex(0) }; } }
            /// <summary>
            /// Each read returns a new array holding a new Scaling.
            /// </summary>
            public ICustomConfigurationData[] CustomConfigurations { get { return new ICustomConfigurationData[] { new Scaling() }; } }
        }

        /// <summary>A configuration the button offers for its custom animation.</summary>
        public class Scaling : ICustomConfigurationData
        {
            public string DisplayName { get { return "Scaling"; } }
            public string Description { get { return "Scales the button"; } }
            /// <summary>
            /// Always true, and the custom animation test expects the animation to report it as its
            /// own error state.
            /// </summary>
            public bool HasErrors { get { return true; } }
            public System.Drawing.Image SmallIcon { get { return null; } }
            public System.Drawing.Image SmallIcon_Error { get { return null; } }
            public System.Drawing.Image LargeIcon { get { return null; } }
            public System.Drawing.Image LargeIcon_Error { get { return null; } }
            /// <summary>
            /// Every icon and the configuration control are null. The tests read only the name,
            /// description and error flag.
            /// </summary>
            public ICustomConfigurationControl Control { get { return null; } }
        }

        [Fact]
        public void AClientControlsOwnConfigurationIsACustomAnimationOfItsElement()
        {
            // Uses ButtonHost so that embedding "Button" resolves to TestButton. The display
            // shares the global manager.
            var display = new aaDisplayGraphicContainer(new ButtonHost(), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
            var control = (aaEmbeddedClientControl)display.EmbedClientControl("Button", 1);
            var custom = (aaCustomAnimation)control.Animations.Add(aaCustomAnimation.AnimationTypeFromIndex(0));
            // The name and description are expected to come from the button's Scaling
            // configuration.
            Assert.Equal(new[] { "Scaling", "Scales the button" }, new[] { custom.DisplayName, custom.DescriptionText });
            Assert.True(custom.HasErrors);
            display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            display.ContainerStartup();
            display.ContainerOnShow(false);
            Tick();
            // After start-up and a tick, the embedded control is expected to be visible. The
            // display is then shut down, because the fixture only shuts down m_display.
            Assert.True(control.Visible);
            display.ContainerShutdown();
        }

        /// <summary>A host whose one client control is a button.</summary>
        private class ButtonHost : IGraphicContainerHost
        {
            /// <summary>
            /// Every member except GetClientControl forwards to this ordinary file-based host under
            /// the temp path.
            /// </summary>
            private readonly aaGraphicContainerHost m_host = new aaGraphicContainerHost(Path.GetTempPath());

            /// <summary>
            /// Answers every reference with TestButton, whatever the name asked for. The assembly
            /// is given as the test assembly's path without its extension, together with the full
            /// type name, and the vendor is empty.
            /// </summary>
            public bool GetClientControl(aaVisualElementReference reference, out string assembly, out string type, out string vendor)
            {
                assembly = Path.ChangeExtension(typeof(TestButton).Assembly.Location, null);
                type = typeof(TestButton).FullName;
                vendor = string.Empty;
                return true;
            }

            public Stream GetGraphic(aaVisualElementReference reference, out aaVisualElementReference[] embedded, out aaSymbolInfo info) { return m_host.GetGraphic(reference, out embedded, out info); }
            public bool FindDisplayHolder(string name, out aaDisplayHolder holder) { return m_host.FindDisplayHolder(name, out holder); }
            public byte[] GetThumbnail(aaVisualElementReference reference) { return m_host.GetThumbnail(reference); }
            public bool WillEmbedCauseCircularReference(string o1, string v1, string o2, string v2, out string message) { return m_host.WillEmbedCauseCircularReference(o1, v1, o2, v2, out message); }
            public bool RequestShowPopup(aaShowPopupInfo info) { return m_host.RequestShowPopup(info); }
            public ElleLix.Visualization.GraphicLibraryInternal.IaaQualityStatusInfoReader GetQualityStatusInfoReader() { return m_host.GetQualityStatusInfoReader(); }
            public ElleLix.Visualization.GraphicLibraryInternal.IaaServices Services { get { return m_host.Services; } }
        }

        [Fact]
        public void AnEventScriptRunsOnTheControlsDotNetEvent()
        {
            // Adds an Events animation to the embedded button and sets a script only on the event
            // named Click.
            var display = new aaDisplayGraphicContainer(new ButtonHost(), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
            var control = (aaEmbeddedClientControl)display.EmbedClientControl("Button", 1);
            var events = (aaEventAnimation)control.Animations.Add(aaAnimationType.Events);
            foreach (ObjectEvent objectEvent in events.EventInfo.ObjectEvents)
            {
                if (objectEvent.Name == "Click")
                {
                    objectEvent.ScriptText = "Counter = Counter + 1;";
                }
            }
            display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            display.ContainerStartup();
            display.ContainerOnShow(false);
            Tick();

            // Raises Click by invoking the control's protected OnClick through reflection, so no
            // real mouse input is needed. Counter goes from 0 to 1.
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control.InnerControl, new object[] { EventArgs.Empty });
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());
            display.ContainerShutdown();
        }

        [Fact]
        public void AValueDisplayShowsTheValue_OrTheMessageOfATrueFalseValue()
        {
            // One text shows the level as a number. The other shows "High" or "Normal" for
            // "Tank1.Level > 50" as a discrete value.
            aaText level = m_display.AddText(10, 10, 100, 20);
            ((aaValueDisplayAnimation)level.Animations.Add(aaAnimationType.ValueDisplay)).Expression.ExpressionString = "Tank1.Level";
            aaText state = m_display.AddText(10, 40, 100, 20);
            var message = (aaValueDisplayAnimation)state.Animations.Add(aaAnimationType.ValueDisplay);
            message.Expression.ExpressionString = "Tank1.Level > 50";
            message.DataType = aaAnimationDataType.Discrete;
            message.TrueMessage = "High";
            message.FalseMessage = "Normal";
            Start();
            // The expected texts are "40" and "Normal" at start, then "60" and "High" at level 60.
            Assert.Equal(new[] { "40", "Normal" }, new[] { level.Text, state.Text });

            SetLevel(60);
            Assert.Equal(new[] { "60", "High" }, new[] { level.Text, state.Text });
        }

        [Fact]
        public void AMouseDownScriptWritesItsResultBackThroughTheProvider()
        {
            // Calls the script's mouse-down handler directly with a left click. The script writes
            // 40 + 1 = 41 back through the manager to the stub.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnPrimaryDown, "Tank1.Level = Tank1.Level + 1;");
            Start();

            script.OnMouseDown(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
            Assert.Equal(41, m_runtime.GetAttribute("Tank1.Level").GetInteger());
        }

        [Fact]
        public void AStartupScriptRunsOnceItsDataHasCome_AndAKeyRunsTheDownScript()
        {
            // The startup script is expected to run once its data has arrived: Counter = 40 * 2 =
            // 80. Pump gives it up to 1.5 seconds to do so.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnPrimaryDown, "Tank1.Level = Tank1.Level + 1;");
            script.SetScriptText(aaScriptType.OnStartup, "Counter = Tank1.Level * 2;");
            Start();
            Pump(1500);
            Assert.Equal(80, m_runtime.GetAttribute("Counter").GetInteger());

            // Space pressed and released is expected to run the primary-down script once, so the
            // level goes from 40 to 41.
            script.OnKeyDown(m_display, rectangle, m_form, new KeyEventArgs(Keys.Space));
            script.OnKeyUp(m_display, rectangle, m_form, new KeyEventArgs(Keys.Space));
            Assert.Equal(41, m_runtime.GetAttribute("Tank1.Level").GetInteger());
            // After another 700 ms Counter is still 80, not 41 * 2 = 82, so the startup script did
            // not run again.
            Pump(700);
            Assert.Equal(80, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void AStartupScriptSurvivesXmlSaveAndLoad()
        {
            // Saves an OnStartup script by itself through the XML export and reads it back.
            var symbol = new aaSymbolGraphicContainer();
            aaRectangle rectangle = symbol.AddRectangle(10, 10, 100, 50);
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnStartup, "Counter = Tank1.Level * 2;");
            string file = Path.GetTempFileName();
            try
            {
                symbol.ExportXML(file);
                var doc = new System.Xml.XmlDocument();
                doc.Load(file);
                var fromXml = new aaSymbolGraphicContainer();
                fromXml.Load(doc.DocumentElement, aaGraphicVersion.LatestVersion);
                Assert.Equal("Counter = Tank1.Level * 2;", ((aaActionScript)fromXml[0].Animations[aaAnimationType.ActionScript]).GetScriptText(aaScriptType.OnStartup));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AMouseLeaveScriptWithoutAPeriodRunsEachTimeTheMouseLeaves()
        {
            // A mouse-leave script with no period given. Each of the three direct calls is
            // expected to run it, so Counter goes from 0 to 3.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnMouseLeave, "Counter = Counter + 1;");
            Start();
            for (int i = 0; i < 3; i++)
            {
                script.OnMouseLeave(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.None, 0, 200, 200, 0));
            }
            Assert.Equal(3, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void AnAnalogTextColourWithoutBreakpointsKeepsTheAnimationsAfterItReadable()
        {
            // A text colour animation with zero breakpoints, followed by a visibility animation.
            // After a binary save and load, the visibility expression must still read correctly.
            var symbol = new aaSymbolGraphicContainer();
            aaText text = symbol.AddText(10, 10, 100, 20);
            ((aaColorChangeTextAnimation)text.Animations.Add(aaAnimationType.TextChangeColor)).SetBreakPointsAndColors(0,
                new aaExpression[0], new aaFillStyle[0], new aaBreakpointOperator[0], new aaFont[0], new bool[0], new bool[0]);
            ((aaVisibilityAnimation)text.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "Tank1.Level > 50";

            var loaded = new aaSymbolGraphicContainer();
            loaded.Load(symbol.Save());
            Assert.Equal("Tank1.Level > 50", ((aaVisibilityAnimation)loaded[0].Animations[aaAnimationType.Visibility]).Expression.ExpressionString);
        }

        [Fact]
        public void TheDisplaysOnShowScriptRunsWhenItIsShown()
        {
            // The display's OnShow script is set before start-up, and ContainerOnShow(true) is
            // called instead of Start. Counter is expected to become 40 + 2 = 42 within a second.
            m_display.SetScriptText(aaScriptType.OnShow, "Counter = Tank1.Level + 2;");
            m_display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            m_display.ContainerStartup();
            m_display.ContainerOnShow(true);
            Pump(1000);
            Assert.Equal(42, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void TheDisplaysWhileShowingScriptRepeatsUntilItIsHidden()
        {
            // The last argument, 20, is the script's period in milliseconds. 400 ms of pumping
            // must run it at least twice.
            m_display.SetScriptText(aaScriptType.WhileShowing, "Counter = Counter + 1;", 20);
            Start();
            Pump(400);
            Assert.True(m_runtime.GetAttribute("Counter").GetInteger() >= 2);

            // After the display is hidden, Counter is reset to 100. It has to stay 100 while
            // messages keep being pumped, which shows the repeating stopped.
            m_display.ContainerOnHide(true);
            m_runtime.SetAttribute("Counter", Int(100), MxRuntimeStub.QualityGood);
            Pump(300);
            Assert.Equal(100, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void AnOnTrueNamedScriptRunsOnceEachTimeItsConditionBecomesTrue()
        {
            // A named OnTrue script on "Tank1.Level > 50". Levels 60 then 70 make it true once, so
            // it runs once. 40 makes it false and 55 makes it true again, so Counter reaches 2.
            var trigger = new aaExpression { ExpressionString = "Tank1.Level > 50" };
            var script = new aaScript(aaScriptType.OnTrue) { ScriptText = "Counter = Counter + 1;" };
            m_display.NamedScripts = new System.Collections.SortedList { { "Count", new aaNamedScript("Count", trigger, script, 0) } };
            Start();

            SetLevel(60);
            SetLevel(70);
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());
            SetLevel(40);
            SetLevel(55);
            Assert.Equal(2, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void AWhileTrueNamedScriptRunsEachPeriodOnlyWhileItsConditionIsTrue()
        {
            var trigger = new aaExpression { ExpressionString = "Tank1.Level > 50" };
            // WhileTrue with a 20 ms period. Nothing runs while level 40 keeps it false. At 60 it
            // runs at least twice in 400 ms. After 40 the count must not move over the next 300
            // ms.
            var script = new aaScript(aaScriptType.WhileTrue) { ScriptText = "Counter = Counter + 1;", TriggerPeriod = 20 };
            m_display.NamedScripts = new System.Collections.SortedList { { "Repeat", new aaNamedScript("Repeat", trigger, script, 0) } };
            Start();
            Pump(200);
            Assert.Equal(0, m_runtime.GetAttribute("Counter").GetInteger());

            SetLevel(60);
            Pump(400);
            int whileTrue = m_runtime.GetAttribute("Counter").GetInteger();
            Assert.True(whileTrue >= 2, "runs while true: " + whileTrue);

            SetLevel(40);
            // The value is read right after the condition turns false, so any run still in flight
            // before that point is not counted against the stop.
            int atStop = m_runtime.GetAttribute("Counter").GetInteger();
            Pump(300);
            Assert.Equal(atStop, m_runtime.GetAttribute("Counter").GetInteger());
        }

        /// <summary>
        /// Like Tick but bounded by time instead of a count. It keeps pumping messages and
        /// processing data with 5 ms sleeps, so timer-driven scripts get to run.
        /// </summary>
        private void Pump(int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                m_manager.ProcessData(null, EventArgs.Empty);
                System.Threading.Thread.Sleep(5);
            }
        }

        [Fact]
        public void ADataChangeScriptRunsOnChangesBeyondItsDeadband()
        {
            // Flow1 is a float starting at 10. The last argument to aaNamedScript, 1 here, acts as
            // the deadband the test name refers to.
            MxValueClass flow = new MxValueClass();
            flow.PutFloat(10f);
            m_runtime.SetAttribute("Flow1", flow, MxRuntimeStub.QualityGood);
            var trigger = new aaExpression { ExpressionString = "Flow1" };
            var script = new aaScript(aaScriptType.DataChange) { ScriptText = "Counter = Counter + 1;" };
            m_display.NamedScripts = new System.Collections.SortedList { { "Flow", new aaNamedScript("Flow", trigger, script, 1) } };
            Start();
            // Counter is already 1 after start-up, so the script ran once for the first value.
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());

            // 10.6 is within 1 of 10, so nothing runs. 11.2 differs by 1.2 from the 10 last acted
            // on, so it runs and Counter reaches 2. A deadband measured from the previous value,
            // 10.6, would not have fired.
            foreach (float value in new[] { 10.6f, 11.2f })
            {
                flow = new MxValueClass();
                flow.PutFloat(value);
                m_runtime.SetAttribute("Flow1", flow, MxRuntimeStub.QualityGood);
                Tick();
            }
            Assert.Equal(2, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void ADataChangeScriptRunsOnALargeChangeAcrossZero()
        {
            MxValueClass flow = new MxValueClass();
            flow.PutFloat(2f);
            m_runtime.SetAttribute("Flow1", flow, MxRuntimeStub.QualityGood);
            var trigger = new aaExpression { ExpressionString = "Flow1" };
            var script = new aaScript(aaScriptType.DataChange) { ScriptText = "Counter = Counter + 1;" };
            // Deadband 5. Going from 2 to -100 is a change of 102, across zero, and must run the
            // script once more.
            m_display.NamedScripts = new System.Collections.SortedList { { "Flow", new aaNamedScript("Flow", trigger, script, 5) } };
            Start();
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());

            flow = new MxValueClass();
            flow.PutFloat(-100f);
            m_runtime.SetAttribute("Flow1", flow, MxRuntimeStub.QualityGood);
            Tick();
            Assert.Equal(2, m_runtime.GetAttribute("Counter").GetInteger());
        }

        [Fact]
        public void AUserInputWritesTheEnteredValue_AndOnlyValuesOfItsTypeAndRange()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var input = (aaUserInputAnimation)rectangle.Animations.Add(aaAnimationType.UserInput);
            input.Expression.ExpressionString = "Tank1.Level";
            // Range 0 to 100. "150" is rejected as out of range and "full" as not a number, while
            // "75" converts and its write reaches the stub.
            input.Minimum = 0;
            input.Maximum = 100;
            Start();

            object value;
            Assert.False(input.TryConvertInput("150", out value));
            Assert.False(input.TryConvertInput("full", out value));
            Assert.True(input.TryConvertInput("75", out value));
            Assert.True(input.WriteValue(value));
            Assert.Equal(75, m_runtime.GetAttribute("Tank1.Level").GetInteger());
            // The write is expected to complete without leaving a pending-write flag on the
            // element.
            Assert.False(rectangle.m_userInputWritePending);
        }

        [Fact]
        public void ASliderFollowsTheValue_AndADragWritesTheValueOfTheNewPlace()
        {
            // The slider moves the rectangle's X by the value: 10 + 40 = 50 at start.
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 20, 20);
            var slider = (aaSliderHorizontalAnimation)rectangle.Animations.Add(aaAnimationType.HorizontalSlider);
            slider.Expression.ExpressionString = "Tank1.Level";
            Start();
            Assert.Equal(50f, rectangle.m_baseRectLocal.X);

            // Dragging from x = 55 to x = 75 moves the rectangle 20 units to 70. On release the
            // value of that place, 70 - 10 = 60, is written to the stub. SetLevel(25) then puts X
            // at 10 + 25 = 35.
            slider.OnMouseDown(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 1, 55, 20, 0));
            slider.OnMouseMove(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 0, 75, 20, 0));
            Assert.Equal(70f, rectangle.m_baseRectLocal.X);
            slider.OnMouseUp(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 1, 75, 20, 0));
            Assert.Equal(60, m_runtime.GetAttribute("Tank1.Level").GetInteger());

            SetLevel(25);
            Assert.Equal(35f, rectangle.m_baseRectLocal.X);
        }

        [Fact]
        public void HeightPercentFillAndOrientationFollowTheValue()
        {
            // Three rectangles, one each for height, vertical percent fill and orientation, all on
            // the level.
            aaRectangle tall = m_display.AddRectangle(10, 10, 40, 50);
            ((aaSizeHeightAnimation)tall.Animations.Add(aaAnimationType.Height)).Expression.ExpressionString = "Tank1.Level";
            aaRectangle tank = m_display.AddRectangle(100, 10, 40, 50);
            ((aaPercentFillVerticalAnimation)tank.Animations.Add(aaAnimationType.VerticalPercentFill)).Expression.ExpressionString = "Tank1.Level";
            aaRectangle needle = m_display.AddRectangle(200, 10, 40, 10);
            ((aaOrientationAnimation)needle.Animations.Add(aaAnimationType.Orientation)).Expression.ExpressionString = "Tank1.Level";
            Start();
            // At 40 the height is 20 and at 60 it is 30, which is the level taken as a percent of
            // the 50 drawn height. Y stays at 10. Percent fill and angle equal the level, compared
            // to three decimal places.
            Assert.Equal(20f, tall.m_baseRectLocal.Height);
            Assert.Equal(10f, tall.m_baseRectLocal.Y);
            Assert.Equal(40.0, tank.m_fillStyleData.VerticalPercentFill, 3);
            Assert.Equal(40.0, needle.m_angleLocal, 3);

            SetLevel(60);
            Assert.Equal(30f, tall.m_baseRectLocal.Height);
            Assert.Equal(60.0, tank.m_fillStyleData.VerticalPercentFill, 3);
            Assert.Equal(60.0, needle.m_angleLocal, 3);
        }

        [Fact]
        public void ABlinkAnimationBlinksWhileItsConditionIsTrue()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 40, 50);
            var blink = (aaBlinkAnimation)rectangle.Animations.Add(aaAnimationType.Blink);
            blink.Expression.ExpressionString = "Tank1.Level > 50";
            blink.BlinkSpeed = aaBlinkSpeed.Fast;
            Start();
            // Sample returns the distinct visibility states seen, with true first. While the
            // condition is false only true is seen. At 60 both states appear within 1.5 seconds,
            // and at 40 the rectangle stays visible again.
            Assert.Equal(new[] { true }, Sample(() => rectangle.Visible, 800));

            SetLevel(60);
            Assert.Equal(new[] { true, false }, Sample(() => rectangle.Visible, 1500));

            SetLevel(40);
            Assert.Equal(new[] { true }, Sample(() => rectangle.Visible, 800));
        }

        /// <summary>The distinct values a state takes while the messages are pumped.</summary>
        private bool[] Sample(Func<bool> state, int milliseconds)
        {
            // SortedSet orders false before true. Reversing the list yields {true} for steady
            // visibility and {true, false} for blinking.
            var seen = new System.Collections.Generic.SortedSet<bool>();
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < end)
            {
                Application.DoEvents();
                m_manager.ProcessData(null, EventArgs.Empty);
                seen.Add(state());
                System.Threading.Thread.Sleep(5);
            }
            var values = new System.Collections.Generic.List<bool>(seen);
            values.Reverse();
            return values.ToArray();
        }

        [Fact]
        public void TheElementShowsTheQualityOfItsData()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 40, 50);
            ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "Tank1.Level > 0";
            // Each check draws the display into a bitmap before reading the element's quality
            // field.
            Start();
            Draw();
            Assert.Equal(aaDataQuality.Good, rectangle.m_dataQuality);

            // Quality 0 with value 10 is expected to show as Bad, and a later good write of 20 as
            // Good again.
            m_runtime.SetAttribute("Tank1.Level", Int(10), 0);
            Tick();
            Draw();
            Assert.Equal(aaDataQuality.Bad, rectangle.m_dataQuality);

            SetLevel(20);
            Draw();
            Assert.Equal(aaDataQuality.Good, rectangle.m_dataQuality);
        }

        private void Draw()
        {
            // Draws into an off-screen 300 by 200 bitmap, so no window has to be painted.
            using (var bitmap = new System.Drawing.Bitmap(300, 200))
            using (var g = System.Drawing.Graphics.FromImage(bitmap))
            {
                m_display.Draw(g);
            }
        }

        [Fact]
        public void ADataBindingSetsTheBoundPropertyOfAClientControl()
        {
            var display = new aaDisplayGraphicContainer(new ButtonHost(), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
            var control = (aaEmbeddedClientControl)display.EmbedClientControl("Button", 1);
            var binding = (aaDataBindingAnimation)control.Animations.Add(aaAnimationType.DataBinding);
            binding.Expression.ExpressionString = "Tank1.Level";
            // Binds the button's Text property to the level. Text is "40" after start and "65"
            // after SetLevel(65).
            binding.PropertyName = "Text";
            display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            display.ContainerStartup();
            display.ContainerOnShow(false);
            Tick();
            Assert.Equal("40", ((Control)control.InnerControl).Text);

            SetLevel(65);
            Assert.Equal("65", ((Control)control.InnerControl).Text);
            display.ContainerShutdown();
        }

        [Fact]
        public void AReadOnlyRuntimeRefusesWrites()
        {
            // Builds a manager with true as the second argument, makes it the global one for this
            // display only, and disposes it when the block ends. The fixture's Dispose still
            // clears the global reference and disposes m_manager.
            using (var readOnly = new aaDataSubscriptionManager(50, true, new object(), m_runtime, string.Empty))
            {
                aaGlobalGraphicData.m_subscriptionManager = readOnly;
                var display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
                aaRectangle rectangle = display.AddRectangle(10, 10, 100, 50);
                var input = (aaUserInputAnimation)rectangle.Animations.Add(aaAnimationType.UserInput);
                input.Expression.ExpressionString = "Tank1.Level";
                display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
                display.ContainerStartup();
                display.ContainerOnShow(false);
                readOnly.ProcessData(null, EventArgs.Empty);
                // Checks that the input's first data source has a non-negative ID, so the refused
                // write below cannot be put down to an unresolved reference.
                Assert.True(((aaDataSource)input.Expression.m_dataSourceList[0]).m_dataSourceID >= 0);

                // The write of 75 is refused, the stub keeps 40, and no write is left pending.
                Assert.False(input.WriteValue(75));
                Assert.Equal(40, m_runtime.GetAttribute("Tank1.Level").GetInteger());
                Assert.False(rectangle.m_userInputWritePending);
                display.ContainerShutdown();
            }
        }

        [Fact]
        public void AScriptKeepsItsValueWhenTheReadOnlyRuntimeRefusesItsWrite_AndReportsTheWriteError()
        {
            // The InTouch tag Speed1 starts at 0, so the visibility expression "Speed1 <> 0" hides
            // the rectangle once the tag server's value has arrived.
            UseInTouchApplication();
            TagServer.SetTag("Speed1", TagServer.Integer, "0");
            using (var readOnly = new aaDataSubscriptionManager(50, true, new object(), m_runtime, string.Empty))
            {
                aaGlobalGraphicData.m_subscriptionManager = readOnly;
                var display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
                aaRectangle rectangle = display.AddRectangle(10, 10, 100, 50);
                ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "intouch:Speed1 <> 0";
                var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
                // The first statement writes to Tank1.Level through the read-only manager. The
                // second copies Tank1.Level into the InTouch tag.
                script.SetScriptText(aaScriptType.OnPrimaryDown, "Tank1.Level = Tank1.Level + 10; intouch:Speed1 = Tank1.Level;");
                display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
                display.ContainerStartup();
                display.ContainerOnShow(false);
                Assert.True(WaitFor(() => !rectangle.Visible)); // the tag server's connection is up

                script.OnMouseDown(display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
                // Both values are expected to be 40. The refused write leaves the runtime at 40,
                // the script keeps reading 40, and the InTouch write carries that 40. Write index
                // 0 of the primary-down script reports an operational error.
                Assert.Equal(new[] { "40", "40" }, new[] { m_runtime.GetAttribute("Tank1.Level").GetInteger().ToString(), TagServer.GetTag("Speed1") });
                Assert.Equal(ElleLix.Scripting.MxStatus.MxStatusOperationalError, script[aaScriptType.OnPrimaryDown].GetWriteStatus(0));
                display.ContainerShutdown();
            }
        }

        [Fact]
        public void AContainerWithoutAManagerFromItsHostMakesAReadOnlyOne()
        {
            // With no global manager, the display is expected to create its own read-only one
            // during start-up. The test disposes that manager itself, because the fixture only
            // disposes m_manager.
            aaGlobalGraphicData.m_subscriptionManager = null;
            var display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
            display.ContainerInitialize(null, Guid.Empty, string.Empty, 1000, true);
            display.ContainerStartup();
            Assert.True(display.m_aaSubscriptionManager.m_readOnlyLicense);
            display.ContainerShutdown();
            display.m_aaSubscriptionManager.Dispose();
        }

        [Fact]
        public void ANamedScriptReportsWhetherItsScriptCompiled()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var trigger = new aaExpression { ExpressionString = "Tank1.Level > 50" };
            // Both named scripts share one trigger and differ only in script text. "Counter = ;"
            // must fail to compile with a non-empty error, while the good one's error is used only
            // as the failure message.
            var good = new aaNamedScript("Good", trigger, new aaScript(aaScriptType.OnTrue) { ScriptText = "Counter = 1;" }, 0);
            var bad = new aaNamedScript("Bad", trigger, new aaScript(aaScriptType.OnTrue) { ScriptText = "Counter = ;" }, 0);
            string error;
            Assert.True(good.CompileClientScripts(null, rectangle, new aaCompiledData(false), out error), error);
            Assert.False(bad.CompileClientScripts(null, rectangle, new aaCompiledData(false), out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void CompileSortsTextsIntoConstantsReferencesAndExpressions()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            string error;
            // Covers each expression kind: a literal constant, a single reference, an expression
            // over two references, a text that breaks off after an operator, and an empty
            // expression with AllowEmpty turned off.
            var constant = new aaExpression { ExpressionString = "42" };
            var reference = new aaExpression { ExpressionString = "Tank1.Level" };
            var expression = new aaExpression { ExpressionString = "Tank1.Level * 2 > Tank2.Level" };
            var broken = new aaExpression { ExpressionString = "Tank1.Level >" };
            var empty = new aaExpression { AllowEmpty = false };

            Assert.True(constant.Compile(null, rectangle, aaCompileContext.Animation, false, null, out error));
            Assert.True(reference.Compile(null, rectangle, aaCompileContext.Animation, false, null, out error));
            Assert.True(expression.Compile(null, rectangle, aaCompileContext.Animation, false, null, out error));
            Assert.False(broken.Compile(null, rectangle, aaCompileContext.Animation, false, null, out error));
            Assert.NotEmpty(error);
            Assert.False(empty.Compile(null, rectangle, aaCompileContext.Animation, false, null, out error));

            Assert.Equal(aaExpressionType.Constant, constant.ExpressionType);
            Assert.Equal(42, constant.ExpressionValueAsInt32);
            Assert.Equal(aaExpressionType.Reference, reference.ExpressionType);
            Assert.Equal(aaExpressionType.Expression, expression.ExpressionType);
            // "Tank1.Level * 2 > Tank2.Level" yields two data sources, one each for Tank1.Level
            // and Tank2.Level. The constant compiles to the value 42.
            Assert.Equal(2, expression.m_dataSourceList.Count);
        }
    }
}
