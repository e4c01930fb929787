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
            ValueAndQuality vq = Host.Expression("2 + 3 * 4", null, out errors).Evaluate(new Host());
            Assert.Empty(errors);
            Assert.Equal(14.0, vq.Value);
            Assert.Equal(DataQuality.Good, vq.Quality);
            Assert.Null(Host.Expression("2 +", null, out errors));
            Assert.Equal("Incomplete expression", ((ErrorInfo)errors[0]).Message);
        }

        [Fact]
        public void ScriptWritesTheSumOfAForLoop()
        {
            var host = new Host();
            host.Script("dim i as integer; dim t as double; t = 0; for i = 1 to 4 t = t + i; next; Tank.Level = t;").Run(host, 0);
            Assert.Equal(new[] { "Tank.Level=10 0" }, host.Writes);
        }
    }
}
