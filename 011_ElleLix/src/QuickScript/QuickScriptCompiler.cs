/*
 * Compiles QuickScript expressions and client scripts by handing each request to a
 * QuickScriptCompilerInternal created inside the AppDomain of a freshly initialized ScriptImports.
 * Each Compile call builds its own ScriptImports from the three stored settings, creates the
 * internal compiler there, runs the compile, and disposes the ScriptImports when the call returns
 * or throws, so no compile state carries over between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElleLix.QuickScript;

namespace ElleLix.QuickScript
{
  public sealed class QuickScriptCompiler : MarshalByRefObject, ElleLix.Scripting.IExpressionCompiler, ElleLix.Scripting.IClientScriptCompiler, IDisposable
  {
    /// <summary>
    /// Set once in the constructor and passed unchanged to ScriptImports.Initialize on every
    /// compile.
    /// </summary>
    private readonly string GalaxyName;
    private readonly string LibraryPath;
    private readonly string RepositoryPath;

    public QuickScriptCompiler() :
        this("MyGalaxy", "", "")
    {
    }

    public QuickScriptCompiler(string galaxyName, string libraryPath, string repositoryPath)
    {
      GalaxyName = galaxyName;
      LibraryPath = libraryPath;
      RepositoryPath = repositoryPath;
    }

    /// <summary>
    /// Each compile disposes its own ScriptImports, so the instance holds nothing here to release.
    /// </summary>
    public void Dispose()
    {
    }

    Scripting.IScriptExpression Scripting.IExpressionCompiler.Compile(string expressionText, Scripting.IReferenceManager referenceManager, out Type expressionType, out IList libraries, out IList errors)
    {
        using (Scripting.ScriptImports si = GetScriptImports())
        {
            QuickScriptCompilerInternal qsi = GetInternal(si);

            return qsi.CompileExpression(expressionText, referenceManager, out expressionType, out libraries, out errors);
        }
    }

    Scripting.IClientScript Scripting.IClientScriptCompiler.Compile(string expressionText, List<string> graphicAssemblyLocations, Scripting.IReferenceManager referenceManager, out IList libraries, out IList errors)
    {
        using (Scripting.ScriptImports si = GetScriptImports())
        {
            QuickScriptCompilerInternal qsi = GetInternal(si);

            return qsi.CompileClientScript(expressionText, graphicAssemblyLocations, referenceManager, out libraries, out errors);
        }
    }

    private Scripting.ScriptImports GetScriptImports()
    {
        Scripting.ScriptImports si = new Scripting.ScriptImports();
        si.Initialize(GalaxyName, LibraryPath, RepositoryPath);

        return si;
    }

    /// <summary>
    /// Creates the internal compiler inside si.AppDomain, naming it by its assembly's full name and
    /// its type's full name, and unwraps the result for the cast.
    /// </summary>
    private QuickScriptCompilerInternal GetInternal(Scripting.ScriptImports si)
    {
        Type qsc = typeof(QuickScriptCompilerInternal);
        return (QuickScriptCompilerInternal)si.AppDomain.CreateInstanceAndUnwrap(qsc.Assembly.GetName().FullName, qsc.FullName);

    }
  }
}
