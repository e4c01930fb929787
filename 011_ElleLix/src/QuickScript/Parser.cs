/*
 * Turns QuickScript tokens into the model, either one Expression or a Statements list. yyparse
 * chooses the form, ParseStatement dispatches on statement keywords, and ParseExpression descends
 * one precedence level per ParseLevel call down to ParsePostfix, which builds a Chain that
 * CreateExpression resolves. Each step pushes tokens and finished parts onto Stack and pops them
 * once a larger part is built, so the stack always shows the unfinished construct that Fail copies
 * into the exception. Seed lets a statement reuse an already parsed target as the first operand of
 * an expression. WantExpression is raised where an operand may start and lowered after each
 * postfix.
 */
using System;
using System.Collections;
using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.yyParser;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// The QuickScript grammar, parsed by recursive descent. A text with no ';' that does not start
    /// with a statement keyword is one expression; anything else is a list of statements, each
    /// ended by ';'. Operators, from the loosest to the tightest binding: OR; AND; NOT; the
    /// comparisons = == &lt;&gt; &lt; &lt;= &gt; &gt;=; |; ^; &amp;; SHL SHR; + -; * / MOD;
    /// unary - and ~; ** (right to left); then '.', calls, [indexes] and (parentheses).
    /// The parse stack is kept as an LR parser would keep it (tokens as Text, finished parts as
    /// Expression, Chain, argument lists and statement lists), so that a syntax error hands it to
    /// auto-complete and method help through yyException.Dangling.
    /// </summary>
    public class Parser : ParserBase
    {
        private yyInput Input;
        /// <summary>
        /// The current token, read one ahead; Value is its Text, and null at end of input.
        /// </summary>
        private int Tok;
        private Text Value;
        private readonly ArrayList Stack = new ArrayList();
        /// <summary>
        /// A postfix expression already parsed by ParseSimpleStatement; the next ParsePostfix
        /// returns it instead of reading tokens.
        /// </summary>
        private Expression Seed;
        /// <summary>Set by the editor services: the text is a script's statements, with or without ';'.</summary>
        public bool IsScript;

        public object yyparse(yyInput input)
        {
            Input = input;
            Stack.Clear();
            Seed = null;
            WantExpression = false;
            // Decided before the first token is read: without IsScript and without any ';', the
            // text is one expression. "a + 1" gives an Expression, "a = 1;" a Statements list
            // holding an Assignment, and "a = 1" an Equal comparison.
            bool expressionForm = !IsScript && !HasSemicolon();
            Next();
            // Even without ';', a leading statement keyword or an empty text selects statement
            // form; an empty text then yields an empty Statements.
            if (expressionForm && Tok != Token.Eof && Tok != Token.Dim && Tok != Token.If && Tok != Token.For
                && Tok != Token.While && Tok != Token.Exit)
            {
                Expression expression = ParseExpression();
                // Tokens left after a complete expression, as in "a b", are a syntax error.
                if (Tok != Token.Eof)
                    Fail();
                return expression;
            }
            Statements statements = new Statements();
            // Statements run to end of input, and each must end with ';'.
            ParseStatements(statements, Token.Eof);
            return statements;
        }

        private bool HasSemicolon()
        {
            // A separate Scanner initialized from Scanner.Input does the look-ahead, so Input
            // itself is not advanced.
            Scanner scanner = new Scanner();
            scanner.Initialize(Scanner.Input);
            while (scanner.Advance())
                if (scanner.TokenId == ';')
                    return true;
            return false;
        }

        #region Tokens and the stack

        private void Next()
        {
            if (Input.advance())
            {
                // Every token value is cast to Text.
                Tok = Input.token();
                Value = (Text)Input.value();
            }
            else
            {
                Tok = Token.Eof;
                Value = null;
            }
        }

        private void Fail()
        {
            // The stack is copied, so the exception keeps the partial parse even after the next
            // yyparse clears Stack.
            throw new yyException("syntax error", Stack.ToArray());
        }

        private void Expect(int token)
        {
            if (Tok != token)
                Fail();
        }

        /// <summary>Pushes the current token and moves past it.</summary>
        private Text Shift()
        {
            Text text = Value;
            Stack.Add(text);
            Next();
            return text;
        }

        private object Push(object o)
        {
            Stack.Add(o);
            return o;
        }

        private object Pop()
        {
            object o = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            return o;
        }

        /// <summary>
        /// Discards everything pushed since mark, a Stack.Count taken earlier; mark must not exceed
        /// the current count.
        /// </summary>
        private void PopTo(int mark)
        {
            Stack.RemoveRange(mark, Stack.Count - mark);
        }

        #endregion

        #region Statements

        /// <summary>
        /// End tokens are not consumed; the caller moves past ENDIF, NEXT or ENDWHILE itself.
        /// Reaching end of input when Eof is not an end fails. The list is pushed while it fills,
        /// so an error shows the statements parsed so far.
        /// </summary>
        private void ParseStatements(IList list, params int[] ends)
        {
            if (Tok == Token.Eof && Array.IndexOf(ends, Tok) < 0)
                Fail();
            Push(list);
            while (Array.IndexOf(ends, Tok) < 0)
            {
                if (Tok == Token.Eof)
                    Fail();
                list.Add(ParseStatement());
            }
            Pop();
        }

        private Statement ParseStatement()
        {
            // Everything pushed while this statement is parsed is dropped by PopTo(mark) once its
            // ';' is reached.
            int mark = Stack.Count;
            Text first = Value;
            Statement statement;
            switch (Tok)
            {
                // A lone ';' is an empty statement; nothing has been pushed, so it returns before
                // the span and ';' handling.
                case ';':
                    Next();
                    return new Nop();
                case Token.Dim:
                    statement = ParseDeclaration();
                    break;
                case Token.If:
                    statement = ParseIf();
                    break;
                case Token.For:
                    statement = ParseFor();
                    break;
                case Token.While:
                    Shift();
                    Expression condition = ParseExpression();
                    IList body = new ArrayList();
                    // WHILE condition, body up to ENDWHILE; Next then moves past ENDWHILE.
                    ParseStatements(body, Token.EndWhile);
                    statement = new While(condition, body);
                    Next();
                    break;
                case Token.Exit:
                    Shift();
                    // After EXIT, a FOR token gives ExitFor and any other token ExitWhile; either
                    // way Next consumes that token.
                    statement = Tok == Token.For ? new ExitFor() : (Statement)new ExitWhile();
                    Next();
                    break;
                default:
                    statement = ParseSimpleStatement();
                    break;
            }
            Expect(';');
            // The span runs from the statement's first token to its ';'.
            statement.SetCodeSpan(CodeSpan.Combine(first, Value));
            Next();
            PopTo(mark);
            return statement;
        }

        private Statement ParseDeclaration()
        {
            Shift();
            Expect(Token.Name);
            Text name = Shift();
            IList dimensions = null;
            // "DIM a[2, 3] AS T": the sizes are parsed as an argument list, Next moves past ']',
            // and the list is pushed again because ParseArguments removes what it pushed.
            if (Tok == '[')
            {
                dimensions = ParseArguments(']');
                Next();
                Push(dimensions);
            }
            // "DIM a = value" is allowed only without sizes; "DIM a[3] = 1" goes on to fail at the
            // missing AS.
            if (Tok == '=' && dimensions == null)
            {
                Shift();
                WantExpression = true;
                return CreateDeclaration(name, ParseExpression());
            }
            Expect(Token.As);
            Shift();
            // An AS form without sizes passes an empty list.
            return CreateDeclaration(name, ParseTypeName(), dimensions ?? new ArrayList());
        }

        private Text ParseTypeName()
        {
            Expect(Token.Name);
            Text typeName = Shift();
            // Dotted parts are joined into one Text whose span covers all of them, so
            // "System.Drawing.Color" comes back as a single name.
            while (Tok == '.')
            {
                Shift();
                Expect(Token.Name);
                Text next = Shift();
                typeName = new Text(typeName + "." + next, CodeSpan.Combine(typeName, next));
            }
            return typeName;
        }

        private Statement ParseIf()
        {
            // Also entered on ELSEIF, whose token is shifted just as IF is.
            Shift();
            WantExpression = true;
            Expression condition = ParseExpression();
            Expect(Token.Then);
            Shift();
            IList thenStatements = new ArrayList();
            IList elseStatements = new ArrayList();
            ParseStatements(thenStatements, Token.ElseIf, Token.Else, Token.EndIf);
            // An ELSEIF becomes a nested IfThenElse as the only else statement. The nested call
            // consumes the single ENDIF that closes the whole chain, so this branch returns
            // without another Next.
            if (Tok == Token.ElseIf)
            {
                Text elseIf = Value;
                Statement nested = ParseIf();
                nested.SetCodeSpan(CodeSpan.Combine(elseIf, condition));
                elseStatements.Add(nested);
                return new IfThenElse(condition, thenStatements, elseStatements);
            }
            if (Tok == Token.Else)
            {
                Shift();
                ParseStatements(elseStatements, Token.EndIf);
            }
            // Moves past ENDIF.
            Next();
            return new IfThenElse(condition, thenStatements, elseStatements);
        }

        private Statement ParseFor()
        {
            Shift();
            // "FOR EACH x IN list ... NEXT" or "FOR i = a TO b [STEP s] ... NEXT"; in both forms
            // the loop variable's type comes from GetVariableType.
            bool each = Tok == Token.Each;
            if (each)
                Shift();
            Expect(Token.Name);
            Text name = Value;
            Shift();
            Variable variable = new Variable(name, GetVariableType(name));
            IList body = new ArrayList();
            if (each)
            {
                Expect(Token.In);
                Shift();
                Expression collection = ParseExpression();
                ParseStatements(body, Token.Next);
                Next();
                return new ForEach(variable, collection, body);
            }
            Expect('=');
            Shift();
            Expression start = ParseExpression();
            Expect(Token.To);
            Shift();
            Expression end = ParseExpression();
            // Stays null when STEP is absent.
            Expression step = null;
            if (Tok == Token.Step)
            {
                Shift();
                step = ParseExpression();
            }
            ParseStatements(body, Token.Next);
            Next();
            return new ForNext(variable, start, end, step, body);
        }

        /// <summary>An assignment "target = value" or an expression such as a method call.</summary>
        private Statement ParseSimpleStatement()
        {
            // A statement that does not start with a name can only be an expression.
            if (Tok != Token.Name)
                return new ExpressionStatement(ParseExpression());
            Expression target = ParsePostfix();
            // After the postfix target, '=' means assignment, never comparison, so "a = b;"
            // assigns.
            if (Tok == '=')
            {
                Shift();
                WantExpression = true;
                Expression source = ParseExpression();
                return CreateAssignment(target, source);
            }
            // Otherwise the target is taken off the stack and handed over as Seed, and the
            // expression is parsed again from the loosest level so that operators after it still
            // bind: "x - 1;" becomes Subtraction(x, 1).
            Pop();
            Seed = target;
            return new ExpressionStatement(ParseExpression());
        }

        #endregion

        #region Expressions

        /// <summary>
        /// Precedence levels, loosest first. NotLevel and UnaryLevel hold only prefix operators,
        /// and Level maps each binary token to its level and anything else to -1.
        /// </summary>
        private const int Or = 0, And = 1, NotLevel = 2, Compare = 3, BitOr = 4, Xor = 5, BitAnd = 6,
            Shift_ = 7, Add = 8, Multiply = 9, UnaryLevel = 10, PowerLevel = 11;

        /// <summary>Parses an expression and leaves it on the stack.</summary>
        private Expression ParseExpression()
        {
            WantExpression = true;
            return ParseLevel(Or);
        }

        private int Level(int token)
        {
            switch (token)
            {
                case Token.Or: return Or;
                case Token.And: return And;
                case '=': case Token.Equal: case Token.NotEqual: case '<': case '>':
                case Token.LessThanOrEqual: case Token.GreaterThanOrEqual: return Compare;
                case '|': return BitOr;
                case '^': return Xor;
                case '&': return BitAnd;
                case Token.Shl: case Token.Shr: return Shift_;
                case '+': case '-': return Add;
                case '*': case '/': case Token.Mod: return Multiply;
                case Token.Power: return PowerLevel;
                default: return -1;
            }
        }

        private Expression ParseLevel(int level)
        {
            // Prefix operators apply only when no Seed is waiting; otherwise the '-' in "x - 1;"
            // would be read as a negation. The operand is parsed at the same level, so "NOT NOT a"
            // and "- -a" nest, and "-2 ** 2" is -(2 ** 2).
            if (Seed == null && (level == NotLevel && Tok == Token.Not || level == UnaryLevel && (Tok == '-' || Tok == '~')))
            {
                int op = Tok;
                Text text = Shift();
                WantExpression = true;
                Expression operand = ParseLevel(level);
                // Removes the operand and the operator text, leaving the new node in their place.
                Pop();
                Pop();
                Expression unary = op == Token.Not ? new LogicalNot(operand)
                    : op == '-' ? new Negative(operand) : (Expression)new Complement(operand);
                unary.SetCodeSpan(text, operand);
                return (Expression)Push(unary);
            }
            if (level > PowerLevel)
                return ParsePostfix();
            // No binary operator lives at these levels, so they only descend.
            if (level == NotLevel || level == UnaryLevel)
                return ParseLevel(level + 1);
            Expression left = ParseLevel(level + 1);
            // Looping keeps the operators of one level left-associative: "8 - 3 - 2" is (8 - 3) -
            // 2, which is 3.
            while (Level(Tok) == level)
            {
                int op = Tok;
                Shift();
                WantExpression = true;
                // The right side of ** restarts at UnaryLevel, which makes ** right-associative
                // and allows a sign: "2 ** 3 ** 2" is 2 ** 9, which is 512, and "2 ** -1" parses.
                Expression right = ParseLevel(level == PowerLevel ? UnaryLevel : level + 1);
                // Removes the left operand, the operator and the right operand before the combined
                // node is pushed.
                Pop();
                Pop();
                Pop();
                left = (Expression)Push(CreateBinary(op, left, right));
            }
            return left;
        }

        private static Expression CreateBinary(int op, Expression left, Expression right)
        {
            switch (op)
            {
                case Token.Or: return new LogicalOr(left, right);
                case Token.And: return new LogicalAnd(left, right);
                case '=': case Token.Equal: return new Equal(left, right);
                case Token.NotEqual: return new NotEqual(left, right);
                case '<': return new LessThan(left, right);
                case '>': return new GreaterThan(left, right);
                case Token.LessThanOrEqual: return new LessThanOrEqual(left, right);
                case Token.GreaterThanOrEqual: return new GreaterThanOrEqual(left, right);
                case '|': return new BitwiseOr(left, right);
                case '^': return new ExclusiveOr(left, right);
                case '&': return new BitwiseAnd(left, right);
                case Token.Shl: return new ShiftLeft(left, right);
                case Token.Shr: return new ShiftRight(left, right);
                case '+': return new Addition(left, right);
                case '-': return new Subtraction(left, right);
                case '*': return new Multiplication(left, right);
                case '/': return new Division(left, right);
                case Token.Mod: return new Modulus(left, right);
                // Every other token that Level maps to a level has its own case, so only **
                // reaches here.
                default: return new Power(left, right);
            }
        }

        /// <summary>
        /// A primary with its '.' members, calls and indexes, kept as a Chain until it ends and
        /// ParserBase resolves it.
        /// </summary>
        private Expression ParsePostfix()
        {
            // A seeded target is pushed and returned as it is; no '.', call or index is read after
            // it.
            if (Seed != null)
            {
                Expression seed = Seed;
                Seed = null;
                return (Expression)Push(seed);
            }
            int mark = Stack.Count;
            Chain chain;
            // A parenthesized expression starts a Chain, so "(a).b" can go on with members.
            if (Tok == '(')
            {
                Shift();
                Expression inner = ParseExpression();
                Expect(')');
                Next();
                PopTo(mark);
                chain = new Chain(inner);
            }
            else if (Tok == Token.New)
            {
                // NEW type(arguments) starts a chain whose span runs from NEW to '('.
                Text text = Shift();
                Text typeName = ParseTypeName();
                Expect('(');
                Text open = Value;
                IList arguments = ParseArguments(')');
                Next();
                PopTo(mark);
                chain = new Chain(CreateConstructor(typeName, arguments, CodeSpan.Combine(text, open)));
            }
            else if (Tok == Token.Name)
            {
                Text name = Value;
                Next();
                // A name followed by '(' is a call; otherwise the bare name goes into the chain
                // and is resolved later.
                chain = new Chain(Tok == '(' ? (object)ParseCall(name) : name);
            }
            else
            {
                Fail();
                return null;
            }
            Push(chain);
            while (true)
            {
                // Each '.' member or [index] replaces the chain on the stack with a longer one
                // that wraps it.
                if (Tok == '.')
                {
                    Shift();
                    Expect(Token.Name);
                    Text name = Value;
                    Next();
                    object member = Tok == '(' ? (object)ParseCall(name) : name;
                    Pop();
                    Pop();
                    chain = (Chain)Push(new Chain(chain, member));
                }
                else if (Tok == '[')
                {
                    Text open = Value;
                    IList arguments = ParseArguments(']');
                    Indexer indexer = new Indexer(arguments);
                    indexer.SetCodeSpan(open, Value);
                    Next();
                    Pop();
                    chain = (Chain)Push(new Chain(chain, indexer));
                }
                else
                    break;
            }
            Pop();
            // A null result becomes a PlaceHolder, so callers always receive a node.
            WantExpression = false;
            Expression expression = CreateExpression(chain);
            return (Expression)Push(expression ?? new PlaceHolder());
        }

        /// <summary>name ( arguments ): the stack holds the name, "(", the list and any ",".</summary>
        private Call ParseCall(Text name)
        {
            int mark = Stack.Count;
            Push(name);
            IList arguments = ParseArguments(')');
            Call call = new Call(name, arguments, name);
            // The span runs from the name to ')', which is still the current token.
            call.SetCodeSpan(name, Value);
            Next();
            PopTo(mark);
            return call;
        }

        /// <summary>
        /// Parses "(" or "[" with the arguments up to the closing token, which stays current. An
        /// argument left out between commas is VtMissing.
        /// </summary>
        private IList ParseArguments(int close)
        {
            int mark = Stack.Count;
            Shift();
            IList arguments = new ArrayList();
            Push(arguments);
            WantExpression = true;
            if (Tok != close)
            {
                while (true)
                {
                    // "f(a,,b)" gives a, VtMissing, b; "f(a,)" gives a, VtMissing; "f(,)" two
                    // VtMissing; "f()" an empty list.
                    if (Tok == ',' || Tok == close)
                        arguments.Add(new VtMissing());
                    else
                    {
                        arguments.Add(ParseExpression());
                        Pop();
                    }
                    if (Tok != ',')
                        break;
                    // The previous ',' is dropped before the next one is shifted, so the stack
                    // holds at most one comma at a time.
                    if (Stack[Stack.Count - 1] is Text)
                        Pop();
                    Shift();
                }
            }
            Expect(close);
            // Removes the opening token, the list and any comma; the closing token stays current
            // for the caller's span and Next.
            PopTo(mark);
            return arguments;
        }

        #endregion
    }
}
