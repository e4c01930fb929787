/*
 * Checks that a ScriptTimer times out only after its positive limit has elapsed; a timer with a
 * limit of zero or a negative limit never times out.
 */
using System.Threading;
using ElleLix.Scripting;
using Xunit;

namespace Tests.Scripting
{
    public class ScriptTimerTests
    {
        [Fact]
        public void TimesOutOnlyPastAPositiveLimit()
        {
            var timer = new ScriptTimer(20);
            var never = new ScriptTimer(0);
            var negative = new ScriptTimer(-1);
            Assert.False(timer.TimedOut);
            Thread.Sleep(60);
            Assert.True(timer.TimedOut);
            Assert.False(never.TimedOut);
            Assert.False(negative.TimedOut);
        }
    }
}
