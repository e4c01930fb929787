using System;

namespace ElleLix.QuickScript.yyParser
{
    /// <summary>
    /// A syntax error of the parser. Dangling holds the parse stack, bottom first, at the point of
    /// the error.
    /// </summary>
    public class yyException : Exception
    {
        public readonly object[] Dangling;

        public yyException(string message, object[] dangling) : base(message)
        {
            Dangling = dangling;
        }
    }
}
