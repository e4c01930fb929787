/*
 * Builds an autocomplete list for script text. Declarations are parsed first as fields, then the
 * partly typed word is cut off the script's end and the rest is parsed. The parser then returns
 * its completions, drawing attribute names from the ShapeInfo XML through a callback.
 */
using System;
using System.Collections;
using System.Xml;
using ElleLix.QuickScript;

class QuickSense : MarshalByRefObject
{
  /// <summary>
  /// One parser is reused for every call, so declarations parsed before the script stay in effect
  /// for the script parse.
  /// </summary>
  protected Parser Parser = new Parser { IsScript = true };

  /// <summary>
  /// Parses the declarations.
  /// </summary>
  /// <param name="declarationsText">The declarations text.</param>
  protected void ParseDeclarations(string declarationsText)
  {
    if (declarationsText.Length > 0)
    {
      // The flag is set only around this parse, so the later script parse treats declarations
      // normally.
      Parser.DeclarationsAreFields = true;
      Parser.Parse(declarationsText);
      Parser.DeclarationsAreFields = false;
    }
  }
}

class AutoComplete : QuickSense
{
  public string ShapeInfo;

  private IEnumerable GetExternalNames(string qualifier)
  {
    ArrayList names = new ArrayList();
    if (ShapeInfo != null)
    {
      XmlDocument shapeInfo = new XmlDocument();
      shapeInfo.XmlResolver = null;
      shapeInfo.LoadXml(ShapeInfo);

      foreach (XmlNode node in shapeInfo.SelectNodes("/AttributeInfo/Attribute/@Name"))
        names.Add(node.InnerText);
    }
    return names;
  }

  public IEnumerable GetList(string declarationsText, string scriptText)
  {
    ParseDeclarations(declarationsText);

    int length = scriptText.Length;
    // Trailing letters are the word still being typed: for "x = Ta" the length drops from 6 to 4,
    // and only "x = " is parsed.
    while (length > 0 && Char.IsLetter(scriptText[length - 1]))
      --length;

    Parser.Parse(scriptText.Substring(0, length));
    return	Parser.GetAutoCompleteList(new ParserBase.GetExternalNamesFunction(this.GetExternalNames));
  }
}
