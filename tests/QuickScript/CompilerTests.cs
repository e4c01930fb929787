/*
 * These tests compile QuickScript expressions and scripts through a Host object and check the
 * values, qualities, writes and error messages that result. Host.Expression turns text into a tree
 * that Evaluate reads against a Host. Host.Script builds a script that Run executes, and each tag
 * assignment appears in host.Writes as one string. Tags supplies a value and quality for each
 * name. The binary tests save trees to a stream and read them back with the loaders, and check
 * that a failed save or load does not spoil the next one.
 */
using System.Collections;
using ElleLix.Scripting;
using Xunit;

namespace Tests.QuickScript
{
    public class CompilerTests
    {
        [Fact]
        public void ExpressionEvaluatesWithPrecedenceAndReportsSyntaxErrors()
        {
            IList errors;
            // Multiplication binds first, so 3 * 4 = 12 and then 2 + 12 = 14. Left-to-right
            // evaluation would give 20. Numbers come back as doubles.
            ValueAndQuality vq = Host.Expression("2 + 3 * 4", null, out errors).Evaluate(new Host());
            Assert.Empty(errors);
            Assert.Equal(14.0, vq.Value);
            Assert.Equal(DataQuality.Good, vq.Quality);
            // On a syntax error, Expression returns null instead of a tree and puts the reasons in
            // the out list.
            Assert.Null(Host.Expression("2 +", null, out errors));
            Assert.Equal("Incomplete expression", ((ErrorInfo)errors[0]).Message);
        }

        /// <summary>
        /// Each script holds one fault, and the first error's message must match the text exactly.
        /// </summary>
        [Theory]
        [InlineData("dim i as integer; for i = 1 to 3 x = 1;", "Expected NEXT")]
        [InlineData("if a x = 1; endif;", "Expected THEN")]
        [InlineData("x = (1 + 2;", "Expected ')'")]
        [InlineData("x = \"abc;", "String not closed: expected '\"'")]
        [InlineData("return 1;", "'return' is a reserved word")]
        [InlineData("x = 1 y = 2;", "Not expecting 'y'")]
        [InlineData("x = 1; { open", "Comment not closed: expected '}'")]
        public void SyntaxErrorsSayWhatIsWrong(string script, string message)
        {
            var parser = new ElleLix.QuickScript.Parser();
            // Parse does not throw here; the test reads the result from parser.Errors afterwards.
            parser.Parse(script);
            Assert.Equal(message, ((ErrorInfo)parser.Errors[0]).Message);
        }

        [Fact]
        public void AnAccessNameReferenceIsReadInAnExpression()
        {
            var host = new Host();
            host.Tags["intouch:PRESS:Level"] = new ValueAndQuality(12);
            IList errors;
            // The colons stay inside one name, so the whole access-name path is read as a single
            // tag: 12 > 10 gives true.
            Assert.Equal(true, Host.Expression("intouch:PRESS:Level > 10", host, out errors).Evaluate(host).Value);
            // Names holds exactly that one reference, not its parts.
            Assert.Equal(new[] { "intouch:PRESS:Level" }, host.Names);
        }

        [Fact]
        public void ScriptWritesTheSumOfAForLoop()
        {
            var host = new Host();
            // The loop adds 1 + 2 + 3 + 4 = 10 into t before writing it to the tag.
            host.Script("dim i as integer; dim t as double; t = 0; for i = 1 to 4 t = t + i; next; Tank.Level = t;").Run(host, 0);
            Assert.Equal(new[] { "Tank.Level=10 0" }, host.Writes);
            // Unlike Expression, Script throws when the closing ';' is missing.
            Assert.Equal("Expected ';'", Assert.ThrowsAny<System.Exception>(() => host.Script("Tank.Level = 1")).Message);
        }
    }
}

namespace Tests.QuickScript
{
    public class RuntimeRuleTests
    {
        [Fact]
        public void BranchesAndLoopsTakeTheirPaths()
        {
            var host = new Host();
            host.Script(@"dim i as integer; dim n as integer; n = 0;
                if n > 0 then Out.A = 1; elseif n == 0 then Out.A = 2; else Out.A = 3; endif;
                while n < 3 n = n + 1; endwhile; Out.B = n;
                for i = 1 to 10 if i == 4 then exit for; endif; next; Out.C = i; { a comment }
                dim a[3] as integer; a[1] = 5; a[3] = 7; n = 0; for each i in a[] n = n + i; next; Out.D = n;
                Out.E = -2 ** 2 + 7 mod 4 + (1 shl 2) + (6 & 3);").Run(host, 0);
            // exit for leaves i at 4. The unset a[2] adds nothing, so 5 + 7 = 12. ** binds tighter
            // than unary minus: -(2 ** 2) = -4, and -4 + 3 + 4 + 2 = 5.
            Assert.Equal(new[] { "Out.A=2 0", "Out.B=3 0", "Out.C=4 0", "Out.D=12 0", "Out.E=5 0" }, host.Writes);
        }

        [Fact]
        public void QualityRulesAndTimeout()
        {
            var host = new Host();
            host.Tags["A"] = new ValueAndQuality(5, DataQuality.Uncertain);
            host.Tags["B"] = new ValueAndQuality(1, DataQuality.Bad);
            IList errors;
            // 5 + 1 = 6; the result's quality is the worse of Uncertain and Bad.
            ValueAndQuality sum = Host.Expression("A + B", host, out errors).Evaluate(host);
            Assert.Equal(6.0, sum.Value);
            Assert.Equal(DataQuality.Bad, sum.Quality);
            // A comparison with a Bad operand gives false even though 1 < 10.
            Assert.Equal(false, Host.Expression("B < 10", host, out errors).Evaluate(host).Value);
            // An Uncertain operand still compares by its value.
            Assert.Equal(true, Host.Expression("A > 1", host, out errors).Evaluate(host).Value);
            // A name that Tags lacks evaluates with NotUsable quality.
            Assert.Equal(DataQuality.NotUsable, Host.Expression("Missing", host, out errors).Evaluate(host).Quality);
            // A Bad condition does not take the then branch, so nothing is written.
            host.Script("if B then Out.X = 1; endif;").Run(host, 0);
            Assert.Empty(host.Writes);
            // The loop never ends, so the 50 passed to Run makes it throw ScriptTimeoutException.
            Assert.Throws<ScriptTimeoutException>(() => host.Script("while true endwhile;").Run(host, 50));
        }

        [Theory]
        [InlineData("A * B")]
        [InlineData("A / B")]
        [InlineData("A mod B")]
        [InlineData("A ** B")]
        [InlineData("-B")]
        [InlineData("A & B")]
        [InlineData("A | B")]
        [InlineData("A ^ B")]
        [InlineData("~B")]
        [InlineData("A shl B")]
        [InlineData("A shr B")]
        [InlineData("~(B + 1) * 2")]
        public void ArithmeticAndBitwiseOperatorsTakeTheWorseQuality(string text)
        {
            var host = new Host();
            host.Tags["A"] = new ValueAndQuality(5, DataQuality.Uncertain);
            host.Tags["B"] = new ValueAndQuality(1, DataQuality.Bad);
            IList errors;
            Assert.Equal(DataQuality.Bad, Host.Expression(text, host, out errors).Evaluate(host).Quality);
            // Swapping B for A leaves only Uncertain inputs, so the result is Uncertain; "~(B + 1)
            // * 2" becomes "~(A + 1) * 2".
            Assert.Equal(DataQuality.Uncertain, Host.Expression(text.Replace("B", "A"), host, out errors).Evaluate(host).Quality);
        }

        [Fact]
        public void SavedTreesLoadAndRunTheSame()
        {
            var host = new Host();
            host.Tags["A"] = new ValueAndQuality(2.5);
            IList errors;
            var stream = new System.IO.MemoryStream();
            // 2.5 * 2 + Math.Max(1, 3) = 5 + 3 = 8.
            Host.Expression("A * 2 + Math.Max(1, 3)", host, out errors).Save(new System.IO.BinaryWriter(stream));
            // Both trees go into one stream in order and must be loaded in the same order.
            host.Script("dim s as string; s = \"x\" + A; Out.S = s;").Save(new System.IO.BinaryWriter(stream));
            stream.Position = 0;
            var reader = new System.IO.BinaryReader(stream);
            Assert.Equal(8.0, ExpressionLoader.Load(reader).Evaluate(host).Value);
            ClientScriptLoader.Load(reader).Run(host, 0);
            // The string join turns 2.5 into text, giving "x2.5".
            Assert.Equal(new[] { "Out.S=x2.5 0" }, host.Writes);
            // This full display name resolves to the assembly that defines IScriptExchange.
            Assert.Same(typeof(IScriptExchange).Assembly, ElleLix.QuickScript.AssemblyLoader.Load("ScriptFx, Version=2.0.0.0, Culture=neutral, PublicKeyToken=23106a86e706d0ae"));
        }

        [Fact]
        public void ASaveThatFailsLeavesTheNextSaveWhole()
        {
            var host = new Host();
            host.Tags["A"] = new ValueAndQuality(2.5);
            IList errors;
            IScriptExpression expression = Host.Expression("A * 2 + Math.Max(1, 3)", host, out errors);
            // A full buffer: the header fits, the node's identifier does not.
            Assert.Throws<System.NotSupportedException>(() => expression.Save(new System.IO.BinaryWriter(new System.IO.MemoryStream(new byte[6]))));
            var stream = new System.IO.MemoryStream();
            // The same expression saved again into a growable stream must load and give 8, so the
            // failed save left nothing half-written.
            expression.Save(new System.IO.BinaryWriter(stream));
            stream.Position = 0;
            Assert.Equal(8.0, ExpressionLoader.Load(new System.IO.BinaryReader(stream)).Evaluate(host).Value);
        }

        [Fact]
        public void ALoadThatFailsLeavesTheNextLoadWhole()
        {
            var host = new Host();
            host.Tags["A"] = new ValueAndQuality(2.5);
            IList errors;
            var stream = new System.IO.MemoryStream();
            Host.Expression("A * 2 + Math.Max(1, 3)", host, out errors).Save(new System.IO.BinaryWriter(stream));
            byte[] bytes = stream.ToArray();
            // A truncated stream: the header and the first identifier only.
            Assert.Throws<System.IO.EndOfStreamException>(() => ExpressionLoader.Load(new System.IO.BinaryReader(new System.IO.MemoryStream(bytes, 0, 8))));
            // A fresh load of all the bytes still gives 8, so the failed load left nothing behind
            // that affects this one.
            Assert.Equal(8.0, ExpressionLoader.Load(new System.IO.BinaryReader(new System.IO.MemoryStream(bytes))).Evaluate(host).Value);
        }
    }
}
