/*
 * Describes a source region by start and end line and column. Any ICodeSpan can report its region,
 * so two nodes' spans can be merged into one.
 */
using System.Windows.Forms;
namespace ElleLix.QuickScript.Model
{
    public class Location
    {
        public readonly int Line;
        public readonly int Column;

        public Location(int line, int column)
        {
            Line = line;
            Column = column;
        }
    }

    public class CodeSpan : ICodeSpan
    {
        public readonly Location Start;
        public readonly Location End;

        public CodeSpan(int startLine, int startColumn, int endLine, int endColumn)
        {
            Start = new Location(startLine, startColumn);
            End = new Location(endLine, endColumn);
        }

        /// <summary>
        /// A new 1:1–1:1 span is built on every read, so two reads are never the same object.
        /// </summary>
        public static CodeSpan Unknown      { get { return new CodeSpan(1, 1, 1, 1); } }
        CodeSpan ICodeSpan.CodeSpan         { get { return this; } }

        /// <summary>
        /// Takes the start of the first and the end of the second, e.g. 2:5–2:9 and 4:1–4:12 give
        /// 2:5–4:12; order is not checked.
        /// </summary>
        public static CodeSpan Combine(ICodeSpan start, ICodeSpan end)
        {
            return new CodeSpan(start.CodeSpan.Start.Line, start.CodeSpan.Start.Column,
                                end.CodeSpan.End.Line, end.CodeSpan.End.Column);
        }

    }
}
