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
    /// A graphic at run time (issue 8): a runtime display fed by the MX stand-in through the
    /// subscription manager the host hands the library. ProcessData is called directly instead
    /// of waiting for its timer.
    /// </summary>
    public class RuntimeTests : IDisposable
    {
        private readonly MxRuntimeStub m_runtime = new MxRuntimeStub();
        private readonly aaDataSubscriptionManager m_manager;
        private readonly Form m_form = new Form();
        private readonly aaDisplayGraphicContainer m_display;

        public RuntimeTests()
        {
            m_runtime.SetAttribute("Tank1.Level", Int(40), MxRuntimeStub.QualityGood);
            m_runtime.SetAttribute("Counter", Int(0), MxRuntimeStub.QualityGood);
            m_manager = new aaDataSubscriptionManager(50, false, new object(), m_runtime, string.Empty);
            aaGlobalGraphicData.m_subscriptionManager = m_manager;
            m_display = new aaDisplayGraphicContainer(new aaGraphicContainerHost(Path.GetTempPath()), m_form, aaDesignMode.Runtime, new aaSharedAmbientData());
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

        private static MxValueClass Int(int value)
        {
            MxValueClass mx = new MxValueClass();
            mx.PutInteger(value);
            return mx;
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

        private void SetLevel(int value)
        {
            m_runtime.SetAttribute("Tank1.Level", Int(value), MxRuntimeStub.QualityGood);
            Tick();
        }

        [Fact]
        public void AVisibilityAnimationHidesAndShowsTheElementAsTheTagCrossesItsLimit()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var visibility = (aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility);
            visibility.Expression.ExpressionString = "Tank1.Level > 50";
            Start();
            Assert.False(rectangle.Visible);

            SetLevel(60);
            Assert.True(rectangle.Visible);
            SetLevel(45);
            Assert.False(rectangle.Visible);
        }

        [Fact]
        public void AVisibilityAnimationOnAnInTouchTagFollowsTheTagServer()
        {
            UseInTouchApplication();
            TagServer.SetTag("Pump1", TagServer.Integer, "0");
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            ((aaVisibilityAnimation)rectangle.Animations.Add(aaAnimationType.Visibility)).Expression.ExpressionString = "intouch:Pump1";
            Start();
            Assert.True(WaitFor(() => !rectangle.Visible));

            TagServer.SetTag("Pump1", TagServer.Integer, "1");
            Assert.True(WaitFor(() => rectangle.Visible));
        }

        private static void UseInTouchApplication()
        {
            if (Environment.GetEnvironmentVariable("Intouch_ApplicationDirectory") == null)
            {
                Environment.SetEnvironmentVariable("Intouch_ApplicationDirectory", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "intouch-app")).FullName);
            }
        }

        [Fact]
        public void AFillColourFollowsTheBreakpoints_AndBadQualityLeavesItAsItIs()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var fill = (aaColorChangeFillAnimation)rectangle.Animations.Add(aaAnimationType.FillChangeColor);
            fill.Expression.ExpressionString = "Tank1.Level";
            aaFillStyle low = new aaFillStyle(new aaColor(System.Drawing.Color.Green));
            aaFillStyle high = new aaFillStyle(new aaColor(System.Drawing.Color.Red));
            fill.SetBreakPointsAndColors(2, new[] { new aaExpression { ExpressionString = "0" }, new aaExpression { ExpressionString = "50" } },
                new[] { low, high }, new[] { aaBreakpointOperator.GreaterThanEqual, aaBreakpointOperator.GreaterThanEqual }, new bool[2]);
            Start();
            Assert.Equal(low, rectangle.m_fillStyleData.FillStyle);

            SetLevel(60);
            Assert.Equal(high, rectangle.m_fillStyleData.FillStyle);
            m_runtime.SetAttribute("Tank1.Level", Int(10), 0);
            Tick();
            Assert.Equal(high, rectangle.m_fillStyleData.FillStyle);
        }

        private class Changes : IExpressionDataChangeCallback
        {
            public int Count;
            public void OnExpressionDataChange(int userData) { Count += userData; }
        }

        [Fact]
        public void ClientCodeGetsTheChangesOfAnExpressionItSubscribes()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            Start();
            var expression = new aaExpression { ExpressionString = "Tank1.Level * 2" };
            string error;
            Assert.True(expression.Compile(null, rectangle, aaCompileContext.ClientScriptExpresssion, false, null, out error));
            var changes = new Changes();
            int handle;
            var subscription = new aaExpressionSubscription(rectangle);
            subscription.Subscribe(expression, changes, 1, out handle);
            subscription.Activate(handle);
            Tick();
            SetLevel(45);
            Assert.Equal(90, expression.m_expressionValue.Integer);
            Assert.True(changes.Count >= 1);
        }

        [Fact]
        public void DisableAndVerticalLocationFollowTheTag()
        {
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
        public void AnimationSettingsSurviveBinaryAndXmlSaveAndLoad()
        {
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

        private static void Check(aaGraphicElement element)
        {
            Assert.Equal("Tank1.Level > 50", ((aaVisibilityAnimation)element.Animations[aaAnimationType.Visibility]).Expression.ExpressionString);
            var blink = (aaBlinkAnimation)element.Animations[aaAnimationType.Blink];
            Assert.Equal("Alarm1", blink.Expression.ExpressionString);
            Assert.Equal(aaBlinkSpeed.Fast, blink.BlinkSpeed);
            Assert.Equal("Counter = Counter + 1;", ((aaActionScript)element.Animations[aaAnimationType.ActionScript]).GetScriptText(aaScriptType.OnPrimaryDown));
        }

        private class Monitor : IDataChangeCallback
        {
            public readonly System.Collections.Generic.List<bool> Values = new System.Collections.Generic.List<bool>();
            public void OnDataChange(int userData, aaVTQ vtq, ref aaDataStatus status, string description)
            {
                Values.Add(((aaData)vtq.m_value).Boolean);
            }
        }

        [Fact]
        public void AFailOverExpressionTellsItsMonitorEachChangeOfItsInTouchTags()
        {
            UseInTouchApplication();
            TagServer.SetTag("Fail1", TagServer.Integer, "0");
            var monitor = new Monitor();
            var failOver = new aaIntouchFailOverExpressionMgr(m_manager);
            bool constant;
            failOver.AddExpression("Fail1 == 1", monitor, out constant);
            failOver.SubscribeExpression(monitor);
            Assert.True(WaitFor(() => monitor.Values.Count > 0 && !monitor.Values[monitor.Values.Count - 1]));

            TagServer.SetTag("Fail1", TagServer.Integer, "1");
            Assert.True(WaitFor(() => monitor.Values[monitor.Values.Count - 1]));
            failOver.Dispose();
        }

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
        }

        /// <summary>A host whose one client control is a button.</summary>
        private class ButtonHost : IGraphicContainerHost
        {
            private readonly aaGraphicContainerHost m_host = new aaGraphicContainerHost(Path.GetTempPath());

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

            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(control.InnerControl, new object[] { EventArgs.Empty });
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());
            display.ContainerShutdown();
        }

        [Fact]
        public void AMouseDownScriptWritesItsResultBackThroughTheProvider()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var script = (aaActionScript)rectangle.Animations.Add(aaAnimationType.ActionScript);
            script.SetScriptText(aaScriptType.OnPrimaryDown, "Tank1.Level = Tank1.Level + 1;");
            Start();

            script.OnMouseDown(m_display, rectangle, m_form, new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
            Assert.Equal(41, m_runtime.GetAttribute("Tank1.Level").GetInteger());
        }

        [Fact]
        public void AnOnTrueNamedScriptRunsOnceEachTimeItsConditionBecomesTrue()
        {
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
        public void ADataChangeScriptRunsOnChangesBeyondItsDeadband()
        {
            MxValueClass flow = new MxValueClass();
            flow.PutFloat(10f);
            m_runtime.SetAttribute("Flow1", flow, MxRuntimeStub.QualityGood);
            var trigger = new aaExpression { ExpressionString = "Flow1" };
            var script = new aaScript(aaScriptType.DataChange) { ScriptText = "Counter = Counter + 1;" };
            m_display.NamedScripts = new System.Collections.SortedList { { "Flow", new aaNamedScript("Flow", trigger, script, 1) } };
            Start();
            Assert.Equal(1, m_runtime.GetAttribute("Counter").GetInteger());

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
        public void AUserInputWritesTheEnteredValue_AndOnlyValuesOfItsTypeAndRange()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            var input = (aaUserInputAnimation)rectangle.Animations.Add(aaAnimationType.UserInput);
            input.Expression.ExpressionString = "Tank1.Level";
            input.Minimum = 0;
            input.Maximum = 100;
            Start();

            object value;
            Assert.False(input.TryConvertInput("150", out value));
            Assert.False(input.TryConvertInput("full", out value));
            Assert.True(input.TryConvertInput("75", out value));
            Assert.True(input.WriteValue(value));
            Assert.Equal(75, m_runtime.GetAttribute("Tank1.Level").GetInteger());
        }

        [Fact]
        public void CompileSortsTextsIntoConstantsReferencesAndExpressions()
        {
            aaRectangle rectangle = m_display.AddRectangle(10, 10, 100, 50);
            string error;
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
            Assert.Equal(2, expression.m_dataSourceList.Count);
        }
    }
}
