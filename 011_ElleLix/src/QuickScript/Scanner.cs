/*
 * Turns script text into tokens, one per call to Advance, after Initialize has set the text and
 * reset position, line and column. Advance skips whitespace and brace comments, then reads a word,
 * number, string or operator. It leaves the token's id, text, start offset and CodeSpan in the
 * public fields for the caller to read. Only the first error is kept in ErrorText and scanning
 * goes on, so a caller has to check ErrorText as well as the return value. Position, Line and
 * Column move together through Skip, and PreviousTokenId carries the last id into the next call.
 */
using System;
using System.Collections.Generic;
using ElleLix.QuickScript.Model;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Splits script text into tokens. Names, numbers and strings are all Token.Name; keywords
    /// (case-insensitive, except right after a '.') have their own ids, as do the two-character
    /// operators; other characters are their own code. Strings keep their quotes ("" inside a
    /// string is a quote). A comment runs from '{' to '}' and may span lines. Lines and columns
    /// count from 1, and the end column is the last character of the token.
    /// </summary>
    public class Scanner
    {
        /// <summary>
        /// Takes the start and end columns of a word, as FireKeyWord passes them through.
        /// </summary>
        public delegate void KeyWordHandler(int startColumn, int endColumn);

        /// <summary>Raised for words the parser finds to be literals: true, false and null.</summary>
        public event KeyWordHandler KeyWord;

        public string Input = "";
        public int TokenId;
        public string TokenText = "";
        public CodeSpan CodeSpan = CodeSpan.Unknown;
        /// <summary>
        /// Offset in Input of the current token's first character.
        /// </summary>
        public int Index;
        public bool Eof;
        /// <summary>
        /// Holds the first error only: every place that sets it first checks that it is still
        /// empty.
        /// </summary>
        public string ErrorText = "";
        /// <summary>
        /// These stay true when the text ends inside a comment or a string, which is how Advance
        /// detects an unclosed one.
        /// </summary>
        public bool InComment;
        public bool InQuote;

        private int Position;
        private int Line;
        private int Column;
        /// <summary>
        /// The id of the token read last. A word read right after a '.' token is never taken as a
        /// keyword, so a member such as obj.Next stays a Name.
        /// </summary>
        private int PreviousTokenId;

        /// <summary>
        /// Keyword lookup ignores case. Several words map to Token.Reserved, so they cannot be used
        /// as names but share one id.
        /// </summary>
        private static readonly Dictionary<string, int> KeyWords = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "dim", Token.Dim }, { "as", Token.As }, { "exit", Token.Exit }, { "new", Token.New },
            { "not", Token.Not }, { "mod", Token.Mod }, { "if", Token.If }, { "then", Token.Then },
            { "elseif", Token.ElseIf }, { "else", Token.Else }, { "endif", Token.EndIf }, { "for", Token.For },
            { "to", Token.To }, { "step", Token.Step }, { "next", Token.Next }, { "each", Token.Each },
            { "in", Token.In }, { "while", Token.While }, { "endwhile", Token.EndWhile }, { "and", Token.And },
            { "or", Token.Or }, { "shl", Token.Shl }, { "shr", Token.Shr },
            { "do", Token.Reserved }, { "loop", Token.Reserved }, { "return", Token.Reserved },
            { "select", Token.Reserved }, { "case", Token.Reserved }, { "function", Token.Reserved },
        };

        /// <summary>
        /// The order must match Token.Equal onwards, because the index found is added to
        /// Token.Equal: '&lt;=' at index 2 gives 282 + 2 = 284, LessThanOrEqual.
        /// </summary>
        private static readonly string[] Operators = { "==", "<>", "<=", ">=", "**" };

        public void Initialize(string input)
        {
            Input = input ?? "";
            Position = 0;
            Line = 1;
            Column = 1;
            TokenId = 0;
            PreviousTokenId = 0;
            TokenText = "";
            CodeSpan = new CodeSpan(1, 0, 1, 0);
            Index = 0;
            Eof = false;
            ErrorText = "";
            InComment = false;
            InQuote = false;
        }

        public void FireKeyWord(int startColumn, int endColumn)
        {
            if (KeyWord != null)
                KeyWord(startColumn, endColumn);
        }

        /// <summary>
        /// Returns '\0' past the end of the input, so the scanning loops can look ahead without a
        /// bounds check. Peek(-1) reads the character before Position.
        /// </summary>
        private char Peek(int offset)
        {
            return Position + offset < Input.Length ? Input[Position + offset] : '\0';
        }

        /// <summary>
        /// Moves one character on and keeps Line and Column in step. A '\n' starts a new line at
        /// column 1, and a '\r' is not counted, so a CRLF pair ends one line without shifting the
        /// columns.
        /// </summary>
        private void Skip()
        {
            if (Input[Position++] == '\n')
            {
                Line++;
                Column = 1;
            }
            else if (Input[Position - 1] != '\r')
                Column++;
        }

        public bool Advance()
        {
            while (Position < Input.Length)
            {
                if (char.IsWhiteSpace(Input[Position]))
                    Skip();
                else if (Input[Position] == '{')
                {
                    InComment = true;
                    // A one-character span at the '{', left as the position of a comment that is
                    // never closed.
                    CodeSpan = new CodeSpan(Line, Column, Line, Column);
                    while (Position < Input.Length && Input[Position] != '}')
                        Skip();
                    // The text ended inside the comment. InComment stays true so the check below
                    // records the error.
                    if (Position == Input.Length)
                        break;
                    Skip();
                    InComment = false;
                }
                else
                    break;
            }
            if (Position >= Input.Length)
            {
                Eof = true;
                // Reports an unclosed comment at the end of input. At a plain end no error is set,
                // and false tells the caller there is no token.
                if (InComment && ErrorText.Length == 0)
                    ErrorText = "Comment not closed: expected '}'";
                return false;
            }

            int start = Position, startLine = Line, startColumn = Column;
            char c = Input[Position];
            int id;
            if (char.IsLetter(c) || c == '_')
            {
                // A ':' joins the word only after a prefix IsPrefix accepts. In
                // 'intouch:node:tag', 'intouch' and then 'intouch:node' pass, so both colons are
                // taken; a further ':' after 'intouch:node:tag' would end the word.
                while (Position < Input.Length && (char.IsLetterOrDigit(Input[Position]) || Input[Position] == '_'
                       || Input[Position] == ':' && IsPrefix(Input.Substring(start, Position - start))))
                    Skip();
                string word = Input.Substring(start, Position - start);
                if (PreviousTokenId == '.' || !KeyWords.TryGetValue(word, out id))
                    id = Token.Name;
            }
            else if (char.IsDigit(c) || c == '.' && char.IsDigit(Peek(1)))
            {
                // Letters, digits and dots are all taken, so '12ab' or '1.2.3' is a single Name
                // token. A sign is taken only right after 'e' or 'E', before a digit, and not in
                // text starting with '0x': '1.5e-3' is one token, but '0x1e+2' stops at '+'.
                while (Position < Input.Length && (char.IsLetterOrDigit(Input[Position]) || Input[Position] == '.'
                       || (Input[Position] == '+' || Input[Position] == '-') && (Peek(-1) == 'e' || Peek(-1) == 'E')
                          && char.IsDigit(Peek(1)) && !Input.Substring(start, Position - start).StartsWith("0x", StringComparison.OrdinalIgnoreCase)))
                    Skip();
                id = Token.Name;
            }
            else if (c == '"')
            {
                InQuote = true;
                Skip();
                while (Position < Input.Length)
                {
                    // Two quotes in a row are an escaped quote and do not end the string.
                    if (Input[Position] == '"' && Peek(1) == '"')
                    {
                        Skip();
                        Skip();
                    }
                    else if (Input[Position] == '"')
                    {
                        Skip();
                        InQuote = false;
                        break;
                    }
                    else
                        Skip();
                }
                // An unclosed string runs to the end of the input and still comes back as a token,
                // with the error noted.
                if (InQuote && ErrorText.Length == 0)
                    ErrorText = "String not closed: expected '\"'";
                id = Token.Name;
            }
            else
            {
                // Any other character also comes back as a token, with its own code as the id;
                // only ErrorText marks it as invalid.
                id = c;
                // Two characters are tried first so that '<=' is not read as '<' then '='. At the
                // last character the empty string matches no operator.
                string two = Position + 1 < Input.Length ? Input.Substring(Position, 2) : "";
                int op = Array.IndexOf(Operators, two);
                if (op >= 0)
                {
                    id = Token.Equal + op;
                    Skip();
                }
                else if ("+-*/=<>|^&~;()[],.".IndexOf(c) < 0 && ErrorText.Length == 0)
                    ErrorText = string.Format("Invalid character: '{0}'", c);
                Skip();
            }

            TokenId = id;
            PreviousTokenId = id;
            TokenText = Input.Substring(start, Position - start);
            Index = start;
            // The end column is one before Column, which is the last character read. When that
            // last character is a line break, Column is back at 1, and Math.Max keeps the end
            // column at the start column instead of 0.
            CodeSpan = new CodeSpan(startLine, startColumn, Line, Math.Max(startColumn, Column - 1));
            return true;
        }

        /// <summary>A word that a ':' continues: galaxy or intouch, and intouch:node (an access name).</summary>
        private static bool IsPrefix(string word)
        {
            // 'intouch:' followed by a node name with no further ':' also counts as a prefix, so
            // exactly one more ':' can follow it.
            return string.Compare(word, "galaxy", true) == 0 || string.Compare(word, "intouch", true) == 0
                || word.Length > 8 && word.StartsWith("intouch:", StringComparison.OrdinalIgnoreCase) && word.IndexOf(':', 8) < 0;
        }
    }

    /// <summary>Token ids; the ones ParserBase names keep its numbers.</summary>
    public static class Token
    {
        public const int Eof = 0;
        /// <summary>
        /// Ids start at 257, above the codes of the single characters Advance accepts as tokens.
        /// Equal to Power follow the order of Scanner.Operators.
        /// </summary>
        public const int Dim = 257, As = 258, Exit = 259, New = 260, Not = 261, Mod = 262, If = 263,
            Then = 264, ElseIf = 265, Else = 266, EndIf = 267, For = 268, To = 269, Step = 270,
            Next = 271, Each = 272, In = 273, While = 274, EndWhile = 275, Reserved = 276, And = 277,
            Or = 278, Shl = 279, Shr = 280, Name = 281, Equal = 282, NotEqual = 283,
            LessThanOrEqual = 284, GreaterThanOrEqual = 285, Power = 286;
    }
}
