/*
 * Covers QuickScript features that need a live environment. One test lets a WinForms event run a
 * compiled script through ControlEventHandler. Another checks rules of the runtime library's
 * arithmetic, bit, quality, time and reflection helpers. The rest show a QuickEditBox on a real
 * form and check its colouring, error indicators, completion list, method-help box and error
 * tooltips.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ElleLix.QuickScript.Edit;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using Xunit;

namespace Tests.QuickScript
{
    public class HostedTests
    {
        [Fact]
        public void EventScriptRunsWithTheEventArguments()
        {
            var host = new Host();
            // Registering sender as a parameter lets the script compile with sender as a known
            // name.
            host.Parameters["sender"] = null;
            IClientScript script = host.Script("Out.Text = sender.Text;");
            var box = new TextBox();
            // The handler binds the event's two arguments to the names Sender and e and runs the
            // script on TextChanged.
            new ElleLix.Scripting.ControlEventHandler(box, "TextChanged", new[] { "Sender", "e" }, host, script, 0);
            // Setting Text raises TextChanged, which runs the script before the assertion, so the
            // copied text is already written with quality 0.
            box.Text = "hello";
            Assert.Equal(new[] { "Out.Text=hello 0" }, host.Writes);
        }

        [Fact]
        public void RuntimeLibraryFollowsItsRules()
        {
            // Adding a number to a TimeSpan adds seconds: one minute plus 30 gives 90 seconds.
            Assert.Equal(TimeSpan.FromSeconds(90), QuickMath.Add(TimeSpan.FromMinutes(1), 30));
            Assert.Equal("a1", QuickMath.Add("a", 1));
            Assert.Equal("b", QuickMath.Add(null, "b"));
            // A null operand in subtraction gives NaN, while in addition with a string it gives
            // the string.
            Assert.Equal(double.NaN, QuickMath.Subtract(null, 1));
            // A negative base with a fractional exponent gives 0 rather than NaN.
            Assert.Equal(0.0, QuickMath.Pow(-8, 0.5));
            Assert.Throws<DivideByZeroException>(() => QuickMath.Divide(1, 0));
            Assert.Throws<OverflowException>(() => QuickMath.Multiply(double.MaxValue, 2));
            Assert.Equal(8, QuickBits.ShiftLeft(1, 3));
            // The combined quality follows the operand that decides the result: true OR anything
            // takes the true side's Bad, and false AND anything takes the false side's Good.
            Assert.Equal(DataQuality.Bad, QuickQuality.OrQuality(true, DataQuality.Bad, false, DataQuality.Good));
            Assert.Equal(DataQuality.Good, QuickQuality.AndQuality(false, DataQuality.Good, true, DataQuality.Bad));
            // DateTime.MinValue maps to file time 0 instead of throwing.
            Assert.Equal(0L, QuickTime.ToFileTime(DateTime.MinValue));
            // Reads a property by name at run time, here the string's Length.
            Assert.Equal(3, QuickInvoke.InvokeGetProperty("abc", "Length"));
        }

        [Fact]
        public void EditBoxShowsTextAndAsksForColoursAndSquiggles()
        {
            using (var form = new Form())
            {
                var box = new QuickEditBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                box.Text = "if x then\n  y = ;\nendif;";
                // Lets the form process pending messages so the box can colour the text and mark
                // errors.
                Application.DoEvents();
                Assert.Equal("if x then\n  y = ;\nendif;", box.Text);
                // Each byte holds a character's style in its low five bits and indicator bits in
                // its top three.
                byte[] styles = SciLexer.Get(box.Handle).Styles;
                // The first character, the start of the if keyword, has style 1.
                Assert.Equal(1, styles[0] & 0x1F);
                // The first semicolon, where y = has no value, carries indicator bit 0x20.
                Assert.Equal(0x20, styles[box.Text.IndexOf(';')] & 0xE0);
                // The x at index 3 carries no indicator bit.
                Assert.Equal(0, styles[3] & 0xE0);
                box.Text = "dim s as string; s = Math.Max(1, ";
                box.SelectionStart = box.TextLength;
                // Replacing the selection at the end acts as typing, so the trailing dot opens the
                // completion list with the string member Length.
                box.SelectedText = "2); s.";
                Assert.Contains(form.Controls.OfType<ListBox>(), list => list.Visible && list.Items.Contains("Length"));
            }
        }

        [Fact]
        public void EditBoxShowsTheMethodHelpBoxAfterAComma()
        {
            using (var form = new Form())
            {
                var box = new QuickEditBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                box.Text = "Math.Max(1";
                box.SelectionStart = box.TextLength;
                // Typing a comma inside an open call shows the method-help box.
                box.SelectedText = ",";
                Assert.Contains(form.Controls.OfType<ParamsHelperBox>(), helper => helper.Visible);
            }
        }

        [Fact]
        public void EditBoxShowsAnErrorsMessageUnderTheMouse()
        {
            using (var form = new Form())
            {
                var box = new QuickEditBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                box.Text = "x = 1;\ny = 2 2;";
                Application.DoEvents();
                // Points at the second 2 of y = 2 2, the token the parser does not expect.
                var at = box.GetPositionFromCharIndex(box.Text.LastIndexOf('2'));
                // OnMouseMove is protected, so reflection is used to feed the box a move; the
                // small offset lands the point inside the character rather than on its edge.
                typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X + 1, at.Y + 2, 0) });
                Assert.Contains(form.Controls.OfType<IntelliTip>(), tip => tip.Visible && tip.Text == "Not expecting '2'");
            }
        }

        [Fact]
        public void EditBoxTakesTheMouseWhileEmpty()
        {
            using (var form = new Form())
            {
                var box = new QuickEditBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                // With no text and no errors, a mouse move must show no tooltip.
                typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0) });
                Assert.DoesNotContain(form.Controls.OfType<IntelliTip>(), tip => tip.Visible);
            }
        }
    }
}
