/*
 * Measures milliseconds since construction against a limit; a limit of zero or less, or an
 * attached debugger, means it never reports a timeout.
 */
using System;

namespace ElleLix.Scripting
{
  public class ScriptTimer
  {
    private readonly int TimeLimit;
    private readonly int StartTime;

    public ScriptTimer(int timeOutMilliseconds)
    {
      this.StartTime = Environment.TickCount;
      this.TimeLimit = timeOutMilliseconds;
    }

    public bool TimedOut
    {
      get { return Environment.TickCount - StartTime > TimeLimit && TimeLimit > 0 && !System.Diagnostics.Debugger.IsAttached; }
    }
  }
}
