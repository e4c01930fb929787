/*
 * Checks a bare ScriptBase through IScriptObject before and after Startup, and checks how
 * ExternalReferenceCollection matches names and combines reference flags.
 */
using System.Runtime.InteropServices;
using ElleLix.Scripting;
using Xunit;

namespace Tests.Scripting
{
    public class ScriptBaseTests
    {
        [Fact]
        public void DefaultLifecycle()
        {
            IScriptObject script = new ScriptBase();
            script.Expression(out object value, out int quality);
            Assert.Equal(0, value);
            Assert.Equal(0, quality);

            var exchange = new MxClient(201);
            script.Startup(exchange);
            Assert.Same(exchange, ((ScriptBase)script).ScriptExchange);

            // A script with no body fails Execute with a COMException, and the exact error code is
            // checked; a limit of 0 means the timer never times out.
            var error = Assert.Throws<COMException>(() => script.Execute(new ScriptTimer(0)));
            Assert.Equal(unchecked((int)0x80040201), error.ErrorCode);
        }

        [Fact]
        public void ExternalReferencesIgnoreCase()
        {
            var references = new ExternalReferenceCollection();
            // Add returns the entry's index, and a name that differs only in case reuses index 0,
            // so Pump.Speed gets 1.
            Assert.Equal(0, references.Add("Tank.Level"));
            Assert.Equal(0, references.Add("TANK.LEVEL"));
            Assert.Equal(1, references.Add("Pump.Speed"));
            Assert.Null(references.Get(-1));
            Assert.Null(references.Get("nope"));

            var reference = references.Get("tank.level");
            reference.Subscribe = reference.NeedWriteStatus = reference.IsAlias = true;
            // With all three set, Flags is 3, and clearing Subscribe drops it to 2, so Subscribe
            // adds 1.
            Assert.Equal(3, reference.Flags);
            reference.Subscribe = false;
            Assert.Equal(2, reference.Flags);
        }
    }
}
