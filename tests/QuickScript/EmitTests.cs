/*
 * Compiles one script two ways and compares their effects. It first runs the script through the
 * normal compiler and interpreter on one Host. It then parses it again, emits IL for the tree into
 * a DynamicMethod and runs that against a second Host that shares the first one's tag indexes. The
 * writes recorded by both hosts must match.
 */
using System;
using System.Collections;
using System.Reflection.Emit;
using ElleLix.QuickScript;
using ElleLix.QuickScript.Emit;
using ElleLix.Scripting;
using Xunit;

namespace Tests.QuickScript
{
    public class EmitTests
    {
        [Fact]
        public void EmittedScriptGivesTheInterpretersResult()
        {
            // t sums 1 to 4, giving 10; 10 > 5 and 10 <> 11, so the script writes 10 * 2 = 20 to
            // Tank.Level.
            const string text = "dim i as integer; dim t as double; t = 0; for i = 1 to 4 step 1 t = t + i; next; if t > 5 and t <> 11 then Tank.Level = t * 2; endif;";
            var host = new Host();
            host.Script(text).Run(host, 0);
            var parser = new Parser();
            // The parser resolves tag names through this static reference manager, so the emitted
            // code uses the indexes the first host already assigned.
            ExternalReferences.ReferenceManager = host;
            parser.Parse(text);
            // The DynamicMethod takes the script object and its timer, and skips visibility checks
            // so the emitted IL can reach non-public members.
            var method = new DynamicMethod("Execute", typeof(void), new[] { typeof(ScriptBase), typeof(ScriptTimer) }, typeof(Parser).Module, true);
            var builder = new ILBuilder { ILGenerator = method.GetILGenerator(), FieldScriptExchange = typeof(ScriptBase).GetField("ScriptExchange"), CheckForTimeout = true };
            builder.Emit((IEnumerable)parser.Tree);
            // The builder emits only the statements, so the method's return is added here.
            builder.ILGenerator.Emit(OpCodes.Ret);
            var emitted = new Host();
            var script = new ScriptBase { ScriptExchange = new RuntimeContext(emitted) };
            // Copying the names gives the second host the same index-to-tag mapping the emitted
            // code was built with.
            emitted.Names.AddRange(host.Names);
            ((Action<ScriptBase, ScriptTimer>)method.CreateDelegate(typeof(Action<ScriptBase, ScriptTimer>)))(script, new ScriptTimer(0));
            Assert.Equal(host.Writes, emitted.Writes);
            // The write reads value 20 and quality 0, in the name=value quality form Host records.
            Assert.Equal(new[] { "Tank.Level=20 0" }, emitted.Writes);
        }
    }
}
