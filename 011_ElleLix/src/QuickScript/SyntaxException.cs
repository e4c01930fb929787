/*
 * An exception carrying its message and the source span where the syntax error lies.
 */
using System;
using ElleLix.QuickScript.Model;
namespace ElleLix.QuickScript
{
    class SyntaxException : Exception
    {
        public readonly CodeSpan CodeSpan;

        public SyntaxException(string message, CodeSpan codeSpan) : base(message)
        {
            CodeSpan = codeSpan;
        }
    }
}
