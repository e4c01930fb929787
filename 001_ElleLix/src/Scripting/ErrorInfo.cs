namespace ElleLix.Scripting {
  using System;

  /// <summary>
  /// This class is used by code generation and should therfore
  /// not be changed without changing the code generator accordingly. 
  /// </summary>
  [Serializable]
  public sealed class ErrorInfo {
    public readonly string Message;
    public readonly int Line;
    public readonly int Column;
    public readonly int EndLine;
    public readonly int EndColumn;

    /// <summary>
    /// Represents an error in a script.
    /// </summary>
    /// <param name="message">A discription about the error.</param>
    /// <param name="line">The line number.</param>
    /// <param name="column">The column number.</param>
    /// <param name="endLine">The end line number of the code region being validated.</param>
    /// <param name="endColumn">The end column number of the code region being validated.</param>
    public ErrorInfo (string message, int line, int column, int endLine, int endColumn) {
      // Arguments are stored as given with no checks, so a null message and any line or column
      // values are accepted; readonly fields keep the instance unchanged after construction.
      Message = message;
      Line = line;
      Column = column;
      EndLine = endLine;
      EndColumn = endColumn;
    }
  }
}
