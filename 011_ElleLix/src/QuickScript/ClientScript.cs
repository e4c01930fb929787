/*
 * Runs a wrapped sequence of script statements against a reference manager under a time limit, and
 * writes them to or reads them from a binary stream. Saving writes a leading int and then the
 * statements. The reading constructor stores that int in the thread-static Version before loading
 * the statements.
 */
using System;
using System.IO;
using System.Resources;

using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
  [Serializable]
  internal sealed class ClientScript: IClientScript
  {
    private readonly IScriptStatement RunStatements;
    [ThreadStatic]
    public static int Version;

    public ClientScript(IScriptStatement[] statements)
    {
      this.RunStatements = new RunStatements(statements);
    }

      public void Run(IReferenceManagerRuntime rmr, int timeoutMilliseconds)
    {
      RuntimeContext rc = new RuntimeContext(rmr, timeoutMilliseconds);
      this.RunStatements.Run(rc);
      // A timeout that elapsed during the run throws ScriptTimeoutException here, once the
      // statements have finished.
      rc.CheckTimeout();
    }

    public void Save(System.IO.BinaryWriter bw)
    {
      Serialization.InProgress = true;
      MyStringWriter.Initialize(bw);
      try
      {
        bw.Write(101);
        RunStatements.Save(bw);
      }
      finally
      {
        // The flag is cleared even when saving throws.
        MyStringWriter.Uninitialize();
        Serialization.InProgress = false;
      }
    }

    public ClientScript(System.IO.BinaryReader br)
    {
      ClientScript.Version = br.ReadInt32();
      RunStatements = ScriptStatementBase.Load(br);
    }
  }
}
