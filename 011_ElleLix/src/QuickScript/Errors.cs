using ElleLix.QuickScript.Model;
using ElleLix.Scripting;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Adds a compile error, as an ErrorInfo at the given code span, to the parser running on this
    /// thread; with no parse running the error is dropped.
    /// </summary>
    public static class Errors
    {
        public static void Add(ICodeSpan codeSpan, string message, params object[] args)
        {
            ParserBase parser = ParserBase.TheParser;
            if (parser == null)
                return;
            CodeSpan span = (codeSpan == null ? null : codeSpan.CodeSpan) ?? CodeSpan.Unknown;
            string text = args == null || args.Length == 0 ? message : string.Format(message, args);
            parser.Errors.Add(new ErrorInfo(text, span.Start.Line, span.Start.Column, span.End.Line, span.End.Column));
        }
    }
}
