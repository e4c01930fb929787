/*
 * Rewrites a script so its references to old tag names use new ones. RenameTags first checks each
 * replacement name and then parses the script. Each external reference, whether direct or as an
 * element's instance, has its code span passed to Replace. Replace copies the untouched text up to
 * that span and writes the new name. If any errors are collected, References is cleared and
 * NewScriptText keeps the original script; otherwise it becomes the rebuilt text.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using ElleLix.QuickScript.Model;

namespace ElleLix.QuickScript
{
  [Serializable]
  public class NameReplacement
  {
    public readonly string OldName;
    public readonly string NewName;

    public NameReplacement(string oldName, string newName)
    {
      // Both names are trimmed here and later compared in lowercase, so matching ignores case.
      OldName = oldName.Trim();
      NewName = newName.Trim();
    }
  }

  public partial class TagRenamerInternal : MarshalByRefObject
  {
    public readonly IList Errors = new ArrayList();
    public readonly IList References = new ArrayList();

    public string NewScriptText;

    private string OldScriptText;
    /// <summary>
    /// Position, Line and Column form one cursor into OldScriptText that only moves forward. Line
    /// and Column start at 1, matching code span positions.
    /// </summary>
    private int Position;
    private int Line;
    private int Column;
    private Hashtable OldNames;
    private Hashtable NewNames;
    private Hashtable NameErrors;
    private StringBuilder StringBuilder;

    /// <summary>
    /// Matches "attribute" followed by optional whitespace and '(' characters. The pattern is
    /// anchored, so on the text from the span start it only matches a span that begins with it.
    /// </summary>
    private static readonly Regex Regex = new Regex(@"^attribute\s*\(*", RegexOptions.IgnoreCase);

    public void RenameTags(string scriptText, IEnumerable nameReplacements)
    {
      Errors.Clear();
      Parser parser = new Parser();

      // STring builder gets lost for some reason
      StringBuilder = new StringBuilder();
      ExternalReferences.Clear();
      References.Clear();

      NewScriptText = scriptText;

      OldNames = new Hashtable();
      NewNames = new Hashtable();
      NameErrors = new Hashtable();

      foreach (NameReplacement replacement in nameReplacements)
      {
        // An empty new name is reported at once and left out of every table.
        if (replacement.NewName.Length == 0)
	{
          Errors.Add("Empty string is not a valid name");
          continue;
	}
        parser.Parse(replacement.NewName);
        string name = replacement.NewName.ToLower();

        // Name errors are keyed by the lowercased new name. They are reported only when Replace
        // writes that name into the script.
        if (parser.Errors.Count > 0)
          NameErrors[name] = replacement.NewName + " is not a valid name";

        Expression newNameExpression = parser.Tree as Expression;
        OldNames[replacement.OldName.ToLower()] = replacement.NewName;

        // Only a new name that parses as an external reference counts as valid. Its first dotted
        // part goes into NewNames so that a declared variable with that name can be flagged below.
        if (newNameExpression is External)
          NewNames[name.Split('.')[0]] = 1;
        else if (newNameExpression != null)
          NameErrors[name] = replacement.NewName + " is a " + newNameExpression.GetType().Name;
	else
          NameErrors[name] = replacement.NewName + " is not a valid name";
      }

      parser.Parse(OldScriptText = scriptText);

      if (parser.Tree == null)
      {
        Errors.Add("Original script does not validate");
        return;
      }

      IEnumerable expressions, statements;
      if (parser.Tree is Statements)
      {
        expressions = (parser.Tree as Statements).GetAllExpressions();
	statements = (parser.Tree as Statements).GetAllStatements();
      }
      else
      {
        expressions = (parser.Tree as Expression).GetAllExpressions();
	statements = new ArrayList();
      }

      Position = 0;
      Line = 1;
      Column = 1;

      Hashtable uniqueNames = new Hashtable();
      foreach (Expression expression in expressions)
      {
        // For an element, its instance expression is the one checked for an external reference.
        Expression expr = (expression is Element) ? (expression as Element).Instance : expression;
        if (expr is External)
        {
          External external = (expr as External);
          string name = external.Name;
          string lcName = name.ToLower();
          // Replace only moves the cursor forward, so the spans have to arrive in source order.
          if (OldNames.Contains(lcName))
          {
            name = OldNames[lcName] as string;
            lcName = name.ToLower();
            Replace(external.CodeSpan, name);
          }
          // do not add 2 of the same name
          if (!uniqueNames.ContainsKey(lcName))
          {
            uniqueNames[lcName] = 1;
            References.Add(name);
          }
        }
      }
      foreach (Statement statement in statements)
      {
        if (statement is Declaration)
	{
	  Declaration declaration = statement as Declaration;
          string name = declaration.VariableName;
          string lcName = name.ToLower();
          // A declared variable whose name equals the first part of a new tag name is reported as
          // an error.
          if (NewNames.Contains(lcName))
	  {
            Errors.Add(name + " is a dimmed variable");
	  }
	}
      }

      // Copies everything after the last replaced span.
      StringBuilder.Append(OldScriptText.Substring(Position));

      // On error, NewScriptText still holds the original script set at the start.
      if (Errors.Count > 0)
      {
        References.Clear();
      }
      else
      {
        NewScriptText = StringBuilder.ToString();
      }
    }

    private void Replace(CodeSpan codeSpan, string replacement)
    {
      bool checkAttribute = false;
      bool copying = true;

      // Loops until the cursor reaches the span's end position. Characters before the span start
      // are copied, and characters inside the span are dropped.
      while (Line != codeSpan.End.Line || Column != codeSpan.End.Column)
      {
        if (Line == codeSpan.Start.Line && Column == codeSpan.Start.Column)
        {
          copying = false;
          checkAttribute = Regex.IsMatch(OldScriptText.Substring(Position));
        }

        char character = OldScriptText[Position++];
        switch (character)
        {
          case '\n':
            ++Line;
            Column = 1;
            break;
          // A carriage return moves neither line nor column, so "\r\n" counts as a single line
          // break.
          case '\r':
            break;
          default:
            ++Column;
            break;
        }
        if (copying)
          StringBuilder.Append(character);
      }
      // The end position is inclusive, so its character is skipped as well. For span (1,5)-(1,7)
      // in "x = abc+1", "x = " is copied, "ab" is dropped in the loop and "c" here, and "+1" stays
      // for later.
      ++Column;
      ++Position;
      // If "attribute" begins at the span start but the new name lacks it, the replacement is
      // wrapped as attribute("name").
      if (checkAttribute && !Regex.IsMatch(replacement))
      {
        StringBuilder.Append("attribute(\"");
        StringBuilder.Append(replacement);
        StringBuilder.Append("\")");
        return;
      }
      StringBuilder.Append(replacement);
      string lcReplacement = replacement.ToLower();
      if (NameErrors.Contains(lcReplacement))
      {
        Errors.Add(NameErrors[lcReplacement]);
        // The entry is removed once reported, so an invalid name written several times produces
        // one error.
        NameErrors.Remove(lcReplacement);
        return;
      }
    }
  }
}
