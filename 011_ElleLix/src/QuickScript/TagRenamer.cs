/*
 * Renames tag references in a script. The work runs in a TagRenamerInternal created inside the
 * AppDomain of a ScriptImports that is set up from three paths. Its errors and new text are then
 * copied back, and each reference is reduced to a bare tag name.
 */
using System;
using System.Collections;
using ElleLix.Scripting;

namespace ElleLix.QuickScript
{
  public sealed class TagRenamer : MarshalByRefObject, IDisposable
  {
    private readonly string GalaxyName;
    private readonly string LibraryPath;
    private readonly string RepositoryPath;

    public IList Errors;
    public string NewScriptText;
    public IList ExternalReferences;

    /// <summary>
    /// Initializes a new instance of the <see cref="TagRenamer"/> class.
    /// </summary>
    public TagRenamer(string galaxyName, string libraryPath, string repositoryPath)
    {
      GalaxyName = galaxyName;
      LibraryPath = libraryPath;
      RepositoryPath = repositoryPath;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Renames the tags, returning a new script.
    /// </summary>
    /// <param name="scriptText">The script text.</param>
    /// <param name="nameReplacements">The name replacements.</param>
    public void RenameTags(string scriptText, IEnumerable nameReplacements)
    {
      // The imports are disposed when the block ends, so all calls on the renamer happen inside
      // it.
      using (ScriptImports imports = GetScriptImports())
      {
	TagRenamerInternal renamer = GetInternal(imports);

        renamer.RenameTags(scriptText, nameReplacements);
	Errors = renamer.Errors;
	NewScriptText = renamer.NewScriptText;

        // This stays empty whenever the rename reported errors.
        ExternalReferences = new ArrayList();
        if (Errors.Count == 0)
        {
	  foreach (string reference in renamer.References)
	  {
	    string tagName = reference;
	    // This keeps the text between the first and last double quote. For a"b.c", firstQuote is 2
	    // and lastQuote is 5, which gives b.c. With no quote, lastQuote is -1 and the name stays
	    // whole.
	    int firstQuote = tagName.IndexOf('"') + 1;
	    if (firstQuote >= 0)
	    {
	      int lastQuote = tagName.LastIndexOf('"');
	      if (lastQuote > firstQuote)
		tagName = tagName.Substring(firstQuote, lastQuote-firstQuote);
	    }
	    ExternalReferences.Add(tagName);
	  }
        }
      }
    }

    private ScriptImports GetScriptImports()
    {
      ScriptImports scriptImports = new ScriptImports();
      scriptImports.Initialize(GalaxyName, LibraryPath, RepositoryPath);
      return scriptImports;
    }

    private TagRenamerInternal GetInternal(ScriptImports si)
    {
      Type t = typeof(TagRenamerInternal);

      // The object is created by assembly and type name inside the other domain. The cast works on
      // the returned proxy because the class derives from MarshalByRefObject.
      return (TagRenamerInternal)si.AppDomain.CreateInstanceAndUnwrap(t.Assembly.GetName().FullName, t.FullName);
    }
  }
}
