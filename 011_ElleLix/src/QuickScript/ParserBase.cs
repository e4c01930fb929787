/*
 * Builds an expression and statement tree for a small scripting language from the tokens of a
 * Scanner, and answers auto-complete and method-help queries from a failed parse. Parse resets
 * per-parse state and installs this object as the thread's current parser. It then runs yyparse on
 * this object viewed as Parser, which pulls tokens through advance, token and value and calls back
 * into CreateDeclaration, CreateAssignment, CreateExpression and CreateConstructor to make nodes.
 * Names are resolved in a fixed order against declared variables, a per-parse ParserCache, the
 * host reference manager's control members, enumerations, imported types and finally external
 * attribute references. When parsing fails, Dangling keeps the parser stack, which
 * GetAutoCompleteList and GetMethodHelpInfo read top-down to decide what the caret position
 * allows.
 */
namespace ElleLix.QuickScript
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	using yyParser;

	using ElleLix.QuickScript.Model;
	using ElleLix.QuickScript.Runtime;
	using ElleLix.Scripting;
	using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

	// ReSharper disable CSharpRedundantBaseConstructorCall
	public class ParserBase : yyInput
	{
		/// <summary>
		/// Used by GetAutoCompleteList, which calls it with the qualifier "me" and lists every
		/// returned name as a field.
		/// </summary>
		public delegate IEnumerable GetExternalNamesFunction(string qualifier);

		/// <summary>
		/// Cleared at the start of each Parse; the Error helper below reports through the static
		/// Errors type.
		/// </summary>
		public readonly IList Errors;
		public readonly IList Warnings;
		/// <summary>
		/// Result of the last successful Parse: a Statements list, an Expression, or another IList
		/// of statements. It stays null when yyparse throws, because it is reset before parsing and
		/// assigned only from the parser's return value.
		/// </summary>
		public object Tree;
		/// <summary>
		/// When true, declarations are stored in Fields instead of Locals, and PostParse rejects
		/// any top-level statement that is not a declaration. Fields is not cleared by Parse, so
		/// field declarations stay visible to later parses of other scripts.
		/// </summary>
		public bool DeclarationsAreFields;

		public Scanner Scanner;
		/// <summary>
		/// Member-info objects taken from the reference manager while building nodes; each one is
		/// cleared and the list emptied in the finally block of Parse.
		/// </summary>
		private readonly List<ScriptMemberInfo> ScriptMemberInfos = new List<ScriptMemberInfo>();

		public delegate void ExpressionHandler(Expression expression);

		/// <summary>
		/// Set at the start of Parse so code running on the same thread can reach the parser that
		/// is active there; each thread sees its own value.
		/// </summary>
		[ThreadStatic] internal static ParserBase TheParser;

		/// <summary>
		/// The parser stack taken from a yyException, with the top of the stack last; null after
		/// Parse unless parsing failed with that exception type. The auto-complete and method-help
		/// code reads it from the top through GetDangling and GetTokenDistance.
		/// </summary>
		public object[] Dangling;
		/// <summary>
		/// Decides the end-of-input message in Parse: "Incomplete expression" when set, otherwise
		/// "Expected ';'".
		/// </summary>
		public bool WantExpression;
		/// <summary>
		/// -1 after a successful parse; otherwise the scanner index reached when the error was
		/// caught.
		/// </summary>
		public int SyntaxErrorIndex;

		/// <summary>
		/// Locals are cleared at each Parse; Fields keep their entries across parses (see
		/// DeclarationsAreFields).
		/// </summary>
		protected readonly Variables Locals = new Variables();
		protected readonly Variables Fields = new Variables();
		private IReferenceManager ReferenceManager;

		/// <summary>
		/// Token id that the very next token must have, or 0 for no requirement. It is set after
		/// ENDIF, NEXT or ENDWHILE (semicolon) and after EXIT (the kind of the innermost loop), and
		/// cleared after one token.
		/// </summary>
		private int NextExpectedToken;
		private int PreviousToken;
		/// <summary>
		/// Number of IF tokens not yet closed by ENDIF; only used to choose error messages.
		/// </summary>
		private int EndIfExpected;
		/// <summary>
		/// Count of '(' tokens not yet matched by ')'.
		/// </summary>
		private int CloseParenExpected;
		/// <summary>
		/// True from an IF token until its THEN, so a failure in between can report "Expected
		/// THEN".
		/// </summary>
		private bool ThenExpected;
		/// <summary>
		/// Word to AutoCompleteInfo map, rebuilt by each GetAutoCompleteList call; Add keeps the
		/// first entry for a word.
		/// </summary>
		private Hashtable AutoCompleteHash;
		/// <summary>
		/// Recreated by each Parse, so lookups cached during one parse are never reused by the
		/// next.
		/// </summary>
		private ParserCache Cache;

		private ExpressionHandler ExpressionLeafHandlers;

		/// <summary>
		/// These ids must match the token numbers the Scanner and the generated parser use; the
		/// semicolon is its character code.
		/// </summary>
		private const int TokenSemicolon = ';';
		private const int TokenExit = 259;
		private const int TokenIf = 263;
		private const int TokenThen = 264;
		private const int TokenEndIf = 267;
		private const int TokenFor = 268;
		private const int TokenNext = 271;
		private const int TokenWhile = 274;
		private const int TokenEndWhile = 275;
		private const int TokenError = 276;

		// ReSharper restore InconsistentNaming

		public ParserBase()
		{
			Scanner = new Scanner();
			Errors = new ArrayList();
			Warnings = new ArrayList();
			// Constructing a parser empties the shared external-reference registry, including
			// write-status entries added by earlier parses.
			ExternalReferences.Clear();
		}

		// ReSharper disable InconsistentNaming

		public event ExpressionHandler ExpressionLeaf
		{
			// The add and remove accessors lock the instance, so concurrent subscriptions do not
			// lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ExpressionLeafHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ExpressionLeafHandlers -= value; }
		}

		/// <summary>
		/// Raised once for each finished expression chain, and for plain names that become external
		/// references because they are indexed.
		/// </summary>
		private void FireExpressionLeaf(Expression expression)
		{
			if (ExpressionLeafHandlers != null)
			{
				ExpressionLeafHandlers(expression);
			}
		}

		/// <summary>
		/// Holds TokenFor or TokenWhile for each open loop, innermost on top; replaced with a new
		/// stack at each Parse.
		/// </summary>
		protected Stack LoopStack;

		/// <summary>
		/// Fixing the decimal separator to "." makes numeric literals such as 1.5 parse the same
		/// under any current culture.
		/// </summary>
		protected static readonly NumberFormatInfo NumberFormatInfo = new NumberFormatInfo();
		/// <summary>
		/// Reflection handles resolved once per process and reused to build Method nodes for the
		/// built-in quality functions; a name that does not exist yields null.
		/// </summary>
		private static readonly MethodInfo SetQuality = typeof(IScriptExchange).GetMethod("SetQuality");
		private static readonly MethodInfo GetWriteStatus = typeof(IScriptExchange).GetMethod("GetWriteStatus");
		private static readonly MethodInfo IsGood = typeof(QuickQuality).GetMethod("AllGood");
		private static readonly MethodInfo IsBad = typeof(QuickQuality).GetMethod("AnyBad");
		private static readonly MethodInfo IsInitializing = typeof(QuickQuality).GetMethod("AnyInitializing");
		private static readonly MethodInfo IsUncertain = typeof(QuickQuality).GetMethod("AllUncertain");
		private static readonly MethodInfo IsUsable = typeof(QuickQuality).GetMethod("AllUsable");
		private static readonly MethodInfo SetCustomPropertyValueAndTime = typeof(IScriptable2).GetMethod("SetCustomPropertyValueAndTime");

		/// <summary>
		/// Static DataQuality fields wrapped as Field nodes, passed as the second argument to
		/// SetQuality by SetGood, SetBad and the rest.
		/// </summary>
		private static readonly Field Good = new Field(null, typeof(DataQuality).GetField("Good"));
		private static readonly Field Bad = new Field(null, typeof(DataQuality).GetField("Bad"));
		private static readonly Field Uncertain = new Field(null, typeof(DataQuality).GetField("Uncertain"));
		private static readonly Field Initializing = new Field(null, typeof(DataQuality).GetField("Initializing"));

		/// <summary>
		/// Offered as keywords wherever AddTypeNames supplies type names.
		/// </summary>
		private static readonly string[] BuiltInTypes =
			{
				"Boolean",
				"Double",
				"ElapsedTime",
				"Float",
				"Indirect",
				"Integer",
				"Object",
				"String",
				"Time",
			};

		static ParserBase()
		{
			NumberFormatInfo.NumberDecimalSeparator = ".";
		}

		// ReSharper restore InconsistentNaming

		public void GetReferencedAssemblies(Hashtable assemblies)
		{
			// Adds to the set every imported assembly the tree refers to. A bare expression tree
			// is wrapped in an ExpressionStatement so one loop handles both shapes; any other tree
			// adds nothing.
			IEnumerable statements = new ArrayList();

			if (Tree is Statements)
			{
				statements = (Tree as Statements).GetAllStatements();
			}
			else if (Tree is Expression)
			{
				((IList)statements).Add(new ExpressionStatement(Tree as Expression));
			}

			foreach (Statement s in statements)
			{
				if (s is Declaration)
				{
					// A declaration contributes only the assembly of its declared type; its
					// expressions are not scanned.
					AddAssembly((s as Declaration).Type.Assembly, assemblies);
					continue;
				}

				IList expressions = new ArrayList();
				s.GetAllExpressions(expressions);

				foreach (Expression e in expressions)
				{
					Assembly a = e.GetReferencedAssembly();

					if (a != null)
					{
						AddAssembly(a, assemblies);
					}
				}
			}
		}

		/// <summary>
		/// Runs after a successful yyparse. In field mode it reports each top-level item that is
		/// not a declaration, then reports any lexical error the scanner recorded without stopping
		/// the grammar.
		/// </summary>
		protected void PostParse()
		{
			if (DeclarationsAreFields)
			{
				if (Tree is Expression)
				{
					Error(Tree as Expression, "Expected declaration");
				}
				else if (Tree is IList)
				{
					foreach (Statement statement in Tree as IList)
					{
						if (!(statement is Declaration))
						{
							Error(statement, "Expected declaration");
						}
					}
				}
			}

			if (Scanner.ErrorText.Length > 0)
			{
				Error(Scanner.CodeSpan, Scanner.ErrorText);
			}
		}

		protected void Error(ICodeSpan codeSpan, string message, params object[] args)
		{
			global::ElleLix.QuickScript.Errors.Add(codeSpan, message, args);
		}

		/// <summary>
		/// Locals win over fields with the same name; both lookups ignore case.
		/// </summary>
		protected Type GetVariableType(string name)
		{
			Type type = Locals.Get(name);
			return type ?? Fields.Get(name);
		}

		private void AddVariable(string name, Type type)
		{
			if (DeclarationsAreFields)
			{
				Fields.Put(name, type);
			}
			else
			{
				Locals.Put(name, type);
			}
		}

		/// <summary>
		/// A name already declared as a local or a field, in any letter case ("x" then "X"), is
		/// reported and replaced by a Nop so parsing goes on. The declared type comes from the type
		/// name or, when there is an initializer, from the value, and is then registered for later
		/// lookups.
		/// </summary>
		private Statement CreateDeclaration(Text variableName, Expression value, Text typeName, IList dimensions)
		{
			if (GetVariableType((string)variableName) != null)
			{
				Error(variableName, "Variable declared more than once: {0}", variableName);
				return new Nop();
			}

			var declaration = value == null
				? new Declaration(variableName, typeName, dimensions)
				: new Declaration(variableName, value);

			AddVariable((string)variableName, declaration.Type);

			return declaration;
		}

		protected Statement CreateDeclaration(Text variableName, Text typeName, IList dimensions)
		{
			return CreateDeclaration(variableName, null, typeName, dimensions);
		}

		protected Statement CreateDeclaration(Text variableName, Expression value)
		{
			return CreateDeclaration(variableName, value, null, null);
		}

		/// <summary>
		/// Checks run in sequence and none stops the others: source convertibility, whether the
		/// target kind can be assigned, null written to an attribute, and read-only properties. An
		/// Assignment is returned even when errors were reported.
		/// </summary>
		protected Assignment CreateAssignment(Expression destination, Expression source)
		{
			// External-reference targets are typed at run time, so no conversion check is made for
			// them.
			if (destination.Type != typeof(ExternalReference))
			{
				if (destination is Element)
				{
					var element = destination as Element;
					// An indexed array checks the source against the element type; an Element over
					// a non-array type gets no conversion check.
					if (element.Instance.Type.IsArray)
					{
						source.CheckConvertTo(element.Instance.Type.GetElementType());
					}
				}
				else
				{
					source.CheckConvertTo(destination.Type);
				}
			}

			// Only these node kinds, or any expression typed as an external reference, can be
			// written to; anything else, such as a Number or a Method result, gets "Cannot assign
			// to a ...".
			if (!(destination is Element)
				&& !(destination is Variable)
				&& !(destination is Field)
				&& destination.Type != typeof(ExternalReference)
				&& !(destination is Property)
				&& !(destination is CustomProperty)
				&& !(destination is ComProperty)
				&& !(destination is ComMethod)
				&& !(destination is Embedded)
				&& !(destination is PlaceHolder))
			{
				Error(CodeSpan.Combine(destination, source), "Cannot assign to a {0}", destination.GetType().Name);
			}

			if (destination is External && source is Null)
			{
				Error(CodeSpan.Combine(destination, source),
					  "Cannot set an attribute to null");
			}

			if (destination is Property)
			{
				var propertyInfo = ((Property)destination).PropertyInfo;

				// GetSetMethod() without arguments returns only a public setter, so a property
				// whose setter is not public is also reported as read only.
				if (propertyInfo.GetSetMethod() == null)
				{
					Error(destination, "Property '{0}' cannot be assigned to -- it is read only",
						  propertyInfo.Name);
				}
			}

			return new Assignment(destination, source);
		}

		/// <summary>
		/// The hashtable is used as a set keyed by assembly; only assemblies that Types reports as
		/// imported are added.
		/// </summary>
		private void AddAssembly(Assembly assembly, Hashtable assemblies)
		{
			if (assemblies.ContainsKey(assembly))
			{
				return;
			}

			if (Types.IsImported(assembly))
			{
				assemblies[assembly] = 1;
			}
		}

		/// <summary>
		/// Folds the chain from left to right, resolving each element against the previous result
		/// held in context. context may be null (start), an Expression, a Type, or a Text that is
		/// still an unresolved dotted name. For example "Sys.Math.PI" may stay Text, then become
		/// the type Sys.Math, then a static Field.
		/// </summary>
		protected Expression CreateExpression(Chain chain)
		{
			object context = null;

			foreach (object o in chain)
			{
				// A constant true, false or null followed by another element is turned back into
				// name text, so "null.x" becomes the dotted name "null.x" rather than member
				// access on a constant.
				if (context is Bool)
				{
					CodeSpan c = (context as Expression).CodeSpan;
					context = new Text((context as Bool).Value ? "true" : "false", c);
				}
				else if (context is Null)
				{
					context = new Text("null", (context as Expression).CodeSpan);
				}

				if (o is Expression)
				{
					context = o as Expression;
				}
				else if (o is Text)
				{
					// The chain length is passed so digits are read as a numeric literal only when
					// the chain has just one element.
					context = CreateExpression(context, o as Text, chain.Count);

					if (context is Embedded)
					{
						ScriptMemberInfos.Add((context as Embedded).ScriptMemberInfo);
					}
				}
				else if (o is Call)
				{
					context = CreateExpression(context, o as Call);
				}
				else if (o is Indexer)
				{
					context = CreateExpression(context, o as Indexer);
				}
			}

			// context is still null when no element produced a node, for example when a failed
			// call resolution located a null instance.
			if (context == null)
			{
				Error(chain, "Invalid expression");

				return new PlaceHolder();
			}

			Expression e = context as Expression;

			if (context is Text)
			{
				// Text left over after the whole chain, a name matching no variable, type or host
				// member, becomes an external attribute reference.
				e = CreateExternal((string)(context as Text), context as Text);
			}

			// e is null when the chain ended on a Type; the error then goes on a throwaway
			// External and this method returns null, which GetAutoCompleteList and
			// GetMethodHelpInfo test for.
			if (e != null)
			{
				e.SetCodeSpan(chain);
			}

			if (e != null)
			{
				FireExpressionLeaf(e);
			}
			else if (context is Type)
			{
				string name = (context as Type).FullName;
				Expression external = new External(name);
				external.SetCodeSpan(chain);
				external.Error("Type name {0} not expected here", name);
				FireExpressionLeaf(external);
			}

			return e;
		}

		/// <summary>
		/// Resolves one name in the chain. Member of an expression or type, extension of dotted
		/// text, number, string, true/false/null, variable, cache entry, host parameter, host
		/// control member, QuickEnums entry and imported type are tried in that order. If nothing
		/// matches, the Text itself is returned.
		/// </summary>
		private object CreateExpression(object context, Text text, int chainCount)
		{
			Type t = null;
			var name = (string)text;

			if (context is Expression)
			{
				Expression e = context as Expression;
				Expression ex = CreateExpression(e, e.Type, text);

				if (ex is PlaceHolder)
				{
					Error(text, "Unknown property: {0}", text);
				}

				return ex;
			}

			if (context is Type)
			{
				Expression e = CreateExpression(null, context as Type, text);

				if (e is PlaceHolder)
				{
					// A static member lookup failed, so the name may be a nested type; that is
					// case-insensitive and public only.
					t = (context as Type).GetNestedType(name, BindingFlags.IgnoreCase | BindingFlags.Public);
					
					if (t != null)
					{
						return t;
					}

					Error(text, "Unknown property: {0}", text);
				}

				return e;
			}

			if (context is Text)
			{
				// For example "Sys" then "Text" gives "Sys.Text"; if no such type exists it stays
				// Text so a later element can complete a longer type name.
				string s = (string)(context as Text) + "." + name;
				t = Types.GetType(s);

				if (t == null)
				{
					return new Text(s, CodeSpan.Combine((ICodeSpan)context, text));
				}

				return t;
			}

			if (char.IsDigit(name[0]) || name[0] == '.')
			{
				// With more than one element in the chain, digits fall through to the name lookups
				// below.
				if (chainCount == 1)
				{
					Expression nf = CreateNumber(text);

					if (nf != null)
					{
						return Locate(nf, text);
					}

					// CreateNumber returns null when a letter comes before any '.', as in "1a";
					// the token is then kept as text.
					return text;
				}
			}

			if (name[0] == '"')
			{
				// Drops the first and last characters (the quotes); no escape sequences are
				// processed here.
				context = new ConstantString(name.Substring(1, name.Length - 2));
			}
			else
			{
				switch (name.ToLower())
				{
					case "true":
						context = new Bool(true);
						break;
					case "false":
						context = new Bool(false);
						break;
					case "null":
						context = new Null();
						break;
				}

				if (context is Expression)
				{
					CodeSpan c = text.CodeSpan;
					// Lets the scanner mark true, false or null as a keyword, using the token's
					// start and end columns.
					Scanner.FireKeyWord(c.Start.Column, c.End.Column);
				}
			}

			if (context is Expression)
			{
				return Locate(context as Expression, text);
			}

			// Variables are checked before the cache, so a declared name always wins over a cached
			// host or type lookup.
			t = GetVariableType(name);

			if (t != null)
			{
				return new Variable(text, t);
			}

			object o;

			// A hit whose value is null is a remembered miss and returns the text unchanged. A
			// builder makes a new node carrying this token's span. Any other value, a Type, is
			// returned as is.
			if (Cache.Get(name, out o))
			{
				if (o == null)
				{
					return text;
				}

				if (o is IExpressionBuilder)
				{
					return (o as IExpressionBuilder).GetExpression(text);
				}

				return o;
			}

			if (ReferenceManager != null)
			{
				// A new member-info object is made for this lookup and cleared in the finally
				// block whether or not a parameter or member is found.
				ScriptMemberInfo scriptMemberInfo = ReferenceManager.CreateScriptMemberInfo();

				try
				{
					// The parameter lookup runs inside a MyAssemblyResolver scope that is disposed
					// as soon as the type is known.
					using (new MyAssemblyResolver(scriptMemberInfo))
					{
						t = ReferenceManager.GetParameterType(name);
					}

					if (t != null)
					{
						object o2 = Locate(new Parameter(name, t), text);
						return o2;

					}

					// The hosted control is typed by the outer control type read once when the
					// cache was built.
					var control = new Hosted(scriptMemberInfo, Cache.OuterControlType);
					ScriptMemberInfos.Add(control.ScriptMemberInfo);
					Expression e = GetControlPropertyOrField(control, name, text);

					if (e != null)
					{
						return Locate(e, text);
					}
				}
				finally
				{
					if (scriptMemberInfo != null)
					{
						scriptMemberInfo.Clear();
					}
				}
			}

			if (QuickEnums.Get(name) != null)
			{
				// The enum value is cached as a FieldBuilder, so each later use of the same name
				// gets a new Field with its own code span.
				Field e = new Field(null, QuickEnums.Get(name));
				Cache.Put(name, new FieldBuilder(e));
				return Locate(e, text);
			}

			t = Types.GetType(name);
			// A miss (null) is cached as well, so the same unknown name later skips the host and
			// enum lookups and is returned as text.
			Cache.Put(name, t);

			if (t != null)
			{
				// Type names are stored in the cache - they are different then null (not found).
				return t;
			}
			return text;
		}

		/// <summary>
		/// Member access on an instance, or on a type when instance is null. An External is
		/// extended by name, a host control member is tried, then a CLR property, a public field, a
		/// late-bound ComProperty when the static type is object, and otherwise a PlaceHolder that
		/// the callers report as unknown.
		/// </summary>
		private Expression CreateExpression(Expression instance, Type type, Text text)
		{
			// If the instance is an external reference, just return a new external reference
			//  with the attribute name added on.  This saves a lot of round trips to get
			//  the attribute's value (if the validity of the attribute name can't be determined
			//  in the script editor).
			if (instance is External)
			{
				External external = instance as External;

				// "tags[2].Quality" is reported, while "tags[].Quality" is allowed.
				if (external.Name.EndsWith("]") && !external.Name.EndsWith("[]"))
				{
					// The instance is already indexed, so don't allow this reference to have
					//  the next indexer element.

					external.Error("Attribute property applies to whole array. Use []");
				}

				string s = external.Name + "." + text;
				instance = CreateExternal(s, text);
				instance.SetCodeSpan(external, text);
				return instance;
			}

			if (ReferenceManager != null)
			{
				// First, try to find the attribute the control's attribute list

				Expression control = GetControlPropertyOrField(instance, (string)text, text);

				if (control != null)
				{
					return control;
				}
			}

			// Now look for a CLR property

			BindingFlags bindingFlags = instance == null ? BindingFlags.Static : BindingFlags.Instance;
			PropertyInfo propertyInfo = Binder.GetPropertyInfo(type, bindingFlags, (string)text);

			if (propertyInfo != null)
			{
				instance = new Property(instance, propertyInfo);
			}
			else
			{
				FieldInfo fieldInfo = type.GetField((string)text, bindingFlags | BindingFlags.Public | BindingFlags.IgnoreCase);

				if (fieldInfo != null)
				{
					instance = new Field(instance, fieldInfo);
				}
				else if (type == typeof(object))
				{
					// With only object as the static type, the member cannot be checked now and is
					// bound by name at run time.
					instance = new ComProperty(instance, (string)text);
				}
				else
				{
					instance = new PlaceHolder();
				}
			}

			return instance;
		}

		/// <summary>
		/// Validates only names that start with one of the two recognized reference prefixes,
		/// ignoring case. From index 7 on there must be at least one character that is not a dot
		/// and is a letter or has a code above 127. The External is returned even when the check
		/// fails.
		/// </summary>
		private External CreateExternal(string referenceString, ICodeSpan codeSpan)
		{
			// Check for proper characters in the external reference

			if (referenceString.StartsWith("galaxy:", true, null)
				|| referenceString.StartsWith("intouch:", true, null))
			{
				bool foundLetter = false;

				for (int i = 7; i < referenceString.Length && !foundLetter; i++)
				{
					char ch = referenceString[i];

					foundLetter = ch != '.' && (char.IsLetter(ch) || ch > 127);
				}

				if (!foundLetter)
				{
					Error(codeSpan, "{0} is not a valid attribute reference", referenceString);
				}
			}

			return new External(referenceString);
		}

		/// <summary>
		/// Tries "0x" hexadecimal (only values that fit in an int), then a general double parse
		/// with the invariant "." separator. A value that equals its int cast and has no '.'
		/// becomes an integer Number: "0x1F" gives 31 and "1e3" gives 1000. Any other value, such
		/// as "3.0", becomes a double Number.
		/// </summary>
		private Expression CreateNumber(Text text)
		{
			double d = double.NaN;
			string s = (string)text;

			if (string.Compare(s, 0, "0x", 0, 2, true) == 0)
			{
				int hexValue;

				if (int.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, NumberFormatInfo, out hexValue))
				{
					d = hexValue;
				}
			}
			else
			{
				d = double.TryParse(s, NumberStyles.Any, NumberFormatInfo, out d) ? d : double.NaN;
			}

			if (!double.IsNaN(d))
			{
				int asInt = (int) d;

				if (asInt == d && s.IndexOf('.') == -1)
				{
					// "007" is reported but still yields Number(7); a lone "0" is allowed.
					if (s[0] == '0' && s.Length > 1 && char.ToLower(s[1]) != 'x')
					{
						Error(text, "Leading zeros not allowed with integer constants");
					}
					return new Number(asInt);
				}
				
				return new Number(d); 
			}

			// After a failed parse, a letter before any '.' means the token is not a number at
			// all, so null is returned and the caller keeps the text. Otherwise the token is a
			// malformed number, an error is reported and a PlaceHolder is returned.
			bool isBadText = true;

			foreach (char c in s)
			{
				if (char.IsLetter(c))
				{
					isBadText = false;
					break;
				}

				if (c == '.')
				{
					break;
				}
			}

			if (isBadText)
			{
				if (s.EndsWith("e") || s.EndsWith("E"))
				{
					CodeSpan codeSpan = text.CodeSpan;
					// For "12e" the error points at a zero-width span just after the token, where
					// the exponent digits were expected.
					codeSpan = new CodeSpan(codeSpan.Start.Line, codeSpan.Start.Column + text.ToString().Length, 0, 0);
					Error(codeSpan, "Expected exponent: {0}", text);
				}
				else
				{
					bool isOverflow = false;

					// The text is parsed again only to tell an OverflowException apart from other
					// parse failures by the exception's type.
					try
					{
						// ReSharper disable ReturnValueOfPureMethodIsNotUsed
						double.Parse((string)text);
						// ReSharper restore ReturnValueOfPureMethodIsNotUsed
					}
					catch (Exception exception)
					{
						isOverflow = exception is OverflowException;
					}

					if (isOverflow)
					{
						Error(text, "Numeric overflow", text);
					}
					else
					{
						Error(text, "Invalid numeric syntax: {0}", text);
					}
				}

				return new PlaceHolder();
			}

			return null;
		}

		/// <summary>
		/// An empty [] on a name gives the whole-array reference "name[]", on a Variable a
		/// WholeArray, and otherwise leaves context unchanged. A single constant index on a name is
		/// folded into the reference string. Any other index wraps the base in an Element carrying
		/// the index arguments.
		/// </summary>
		private object CreateExpression(object context, Indexer indexer)
		{
			External external;
			Expression e;

			// Strings that are indexed become externals
			Text text = context as Text;

			if (indexer.Arguments.Count == 0)
			{
				if (context is Text)
				{
					external = CreateExternal(text.ToString() + "[]", text);
					external.SetCodeSpan(text, indexer);
					return external;
				}
				
				if (context is Variable)
				{
					Variable variable = (Variable) context;
					return new WholeArray(variable.Name, variable.Type);
				}

				return context;
			}

			e = context as Expression;

			if (text != null)
			{
				if (indexer.Arguments.Count == 1
				    && (indexer.Arguments[0] as Expression).CanGetDouble)
				{
					Expression argument = (Expression) indexer.Arguments[0];

					double value = argument.GetDouble();

					// 0, negative and fractional indexes are reported; the reference string still
					// uses the truncated value, so 2.5 becomes "[2]".
					if (value < 1 || value != (int) value)
					{
						argument.Error("Index must be an integer greater or equal to 1 or empty [] to mean the whole array");
					}

					external = CreateExternal(string.Format("{0}[{1}]", text, (int)value), text);
					external.SetCodeSpan(text, indexer);
					return external;
				}

				// A name indexed by a computed value becomes an external reference first, raised
				// as a leaf because the chain will not raise it itself.
				e = CreateExternal((string)text, text);
				e.SetCodeSpan(text);
				FireExpressionLeaf(e);
			}

			e.SetCodeSpan(e, indexer);

			// Add the indexed element into the expression
			return new Element(e, indexer.Arguments);
		}

		/// <summary>
		/// Sets the span on e and returns it, passing null through, so calls can be wrapped around
		/// any lookup result.
		/// </summary>
		private Expression Locate(Expression e, ICodeSpan codeSpan)
		{
			if (e != null)
			{
				e.SetCodeSpan(codeSpan);
			}

			return e;
		}

		/// <summary>
		/// Resolves a call element. With a qualifier it goes to method, constructor or type lookup;
		/// a bare name is tried in order as attribute("..."), the quality helpers, a host control
		/// method, a standalone function, a constructor, array access on a variable, and
		/// SetAttributeVT. If none match, the no-overload error is reported.
		/// </summary>
		private object CreateExpression(object context, Call call)
		{
			if (context is Expression)
			{
				Expression e = context as Expression;

				return CreateExpression(e, e.Type, call);
			}
			
			if (context is Type)
			{
				return CreateExpression(null, context as Type, call);
			}
			
			if (context is Text)
			{
				return CreateExpression(context as Text, call);
			}

			string lowerCaseName = call.Name.ToLower();

			// attribute("Name") turns a quoted constant into an external reference, which allows
			// names that are not valid identifiers.
			if (lowerCaseName == "attribute" && call.Arguments.Count == 1)
			{
				if (call.Arguments[0] is ConstantString)
				{
					return CreateExternal((call.Arguments[0] as ConstantString).Value, call);
				}

				Error(call.Arguments[0] as Expression, "Attribute name must be in quotes");

				return new PlaceHolder();
			}

			MethodInfo methodInfo;

			// With one external-reference argument, SetBad/SetGood/SetInitializing/SetUncertain
			// become SetQuality(index, quality field) on a ScriptExchange, and WriteStatus becomes
			// GetWriteStatus(index).
			if (call.Arguments.Count == 1
				&& (call.Arguments[0] as Expression).Type == typeof(ExternalReference))
			{
				// Check for SetGood, SetUncertain, etc.

				methodInfo = SetQuality;
				Field field = null;

				switch (lowerCaseName)
				{
					case "setbad":
						field = Bad;
						break;
					case "setgood":
						field = Good;
						break;
					case "setinitializing":
						field = Initializing;
						break;
					case "setuncertain":
						field = Uncertain;
						break;
					default:
						methodInfo = null;
						break;
				}

				if (methodInfo != null)
				{
					ArrayList arguments = new ArrayList();
					arguments.Add((call.Arguments[0] as Expression).GetExternalReferenceIndex(false));
					arguments.Add(field);

					return Locate(
						new Method(new ScriptExchange(), methodInfo, arguments),
						call.CodeSpan);
				}

				if (lowerCaseName == "writestatus")
				{
					Expression index = (call.Arguments[0] as Expression).GetExternalReferenceIndex(false);

					// Only a constant reference index is registered for write status; a computed
					// index is passed along without registering.
					if (index is Number)
					{
						ExternalReferences.AddWriteStatus((int)((Number)index).Value);
					}

					ArrayList arguments = new ArrayList();
					arguments.Add(index);

					return Locate(
						new Method(new ScriptExchange(), GetWriteStatus, arguments),
						call.CodeSpan);
				}
			}

			// IsGood(a, b) becomes AllGood(QualityOf(a), QualityOf(b)), and IsUsable wraps with
			// Usable instead. The first argument that is neither an external reference nor a
			// custom property stops it with an error and a PlaceHolder.
			if (call.Arguments.Count >= 1)
			{
				// Handle IsGood, IsBad, IsInitializing, etc. with one or more external references or properties

				methodInfo = null;

				switch (lowerCaseName)
				{
					case "isgood":
						methodInfo = IsGood;
						break;
					case "isbad":
						methodInfo = IsBad;
						break;
					case "isinitializing":
						methodInfo = IsInitializing;
						break;
					case "isuncertain":
						methodInfo = IsUncertain;
						break;
					case "isusable":
						methodInfo = IsUsable;
						break;
				}
				if (methodInfo != null)
				{
					ArrayList arguments = new ArrayList();

					foreach (Expression argument in call.Arguments)
					{
						if (argument.Type == typeof(ExternalReference) || argument is CustomProperty)
						{
							arguments.Add(methodInfo == IsUsable
								? (Expression)new Usable(argument)
								: new QualityOf(argument));
						}
						else
						{
							Error(argument, "Argument must be an attribute reference");
							return new PlaceHolder();
						}
					}

					return Locate(
						new Method(null, methodInfo, arguments),
						call.CodeSpan);
				}
			}

			if (ReferenceManager != null)
			{
				ScriptMemberInfo scriptMemberInfo = ReferenceManager.CreateScriptMemberInfo();

				try
				{
					var control = new Hosted(scriptMemberInfo, Cache.OuterControlType);
					ScriptMemberInfos.Add(control.ScriptMemberInfo);
					Expression e = GetControlMethod(control, call);

					if (e != null)
					{
						return Locate(e, call.CodeSpan);
					}
				}
				finally
				{
					if (scriptMemberInfo != null)
					{
						scriptMemberInfo.Clear();
					}
				}
			}

			// Standalone functions are matched by name and by the static types of the arguments.
			methodInfo = Types.GetStandaloneFunction(call.Name, Expression.GetTypes(call.Arguments));

			if (methodInfo != null)
			{
				return Locate(new Method(null, methodInfo, call.Arguments), call.CodeSpan);
			}

			Type type = Types.GetType(call.Name);
			
			if (type != null)
			{
				// A type name used as a call, such as Foo(1), is tried as a constructor.
				Constructor constructor = Constructor.Create(type, call.Arguments);
			
				if (constructor != null)
				{
					return Locate(constructor, call.CodeSpan);
				}
			}

			// type now holds the variable's type or null, so without such a variable the overload
			// diagnosis below searches standalone functions. A variable used as a call, such as
			// arr(2), becomes an array element.
			type = GetVariableType(call.Name);

			if (type != null)
			{
				Element element = Element.Create(new Variable(call.Name, type), call.Arguments);

				if (element != null)
				{
					return Locate(element, call.CodeSpan);
				}
			}

			if (string.Compare(call.Name, "SetAttributeVT", true) == 0
			    && call.Arguments.Count == 3
			    && call.Arguments[0] is CustomProperty
			    && Binder.CanConvertTo((call.Arguments[2] as Expression).Type, typeof(DateTime)))
			{
				// SetAttributeVT(prop, value, time) on a custom property becomes
				// SetCustomPropertyValueAndTime on the property's owner, with the property name as
				// a string constant; this node is returned without a span being set.
				CustomProperty csp = call.Arguments[0] as CustomProperty;

				return new Method(csp.Instance,
						SetCustomPropertyValueAndTime,
						new ConstantString(csp.Name), call.Arguments[1] as Expression, call.Arguments[2] as Expression);
			}

			ErrorNoOverload(null, type, call);

			return new PlaceHolder();
		}

		/// <summary>
		/// Callers check first that instance is Hosted or Embedded; any other kind has no member
		/// info here.
		/// </summary>
		private ScriptMemberInfo GetScriptMemberInfo(Expression instance)
		{
			return instance is Hosted
					   ? (instance as Hosted).ScriptMemberInfo
					   : (instance as Embedded).ScriptMemberInfo;
		}

		/// <summary>
		/// Looks a name up on a host control or an embedded graphic. It tries a cached embedded
		/// builder, an embedded graphic, a custom property, then public properties and fields of
		/// the outer type, then of the inner type. Members that exist but are not scriptable are
		/// returned after an error so parsing can go on.
		/// </summary>
		private Expression GetControlPropertyOrField(Expression instance, string name, ICodeSpan codeSpan)
		{
			if (ReferenceManager == null || !(instance is Hosted) && !(instance is Embedded))
			{
				return null;
			}

			if (instance is Embedded)
			{
				// Embedded results are cached under "<parent full name>.<name>", the same key used
				// by Cache.Put below.
				string key = (instance as Embedded).FullName + "." + name;
				object o;

				if (Cache.Get(key, out o) && o is IExpressionBuilder)
				{
					return (o as IExpressionBuilder).GetExpression(codeSpan);
				}
			}

			ScriptMemberInfo smi = GetScriptMemberInfo(instance);

			Type type = smi.GetEmbeddedGraphicType(name);

			if (type != null)
			{
				var embedded = new Embedded(name, instance, type, smi);
				// Later accesses through the same parent reach the builder at the top of this
				// method and skip the member-info lookup.
				Cache.Put(embedded.FullName, new EmbeddedBuilder(instance, name, type, smi));

				return embedded;
			}

			type = smi.GetCustomPropertyType(name);

			if (type != null)
			{
				return new CustomProperty(name, instance, type);
			}

			const BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

			Type outerType = null;
			Type innerType = null;

			if (instance is Hosted)
			{
				outerType = Cache.OuterControlType;
				innerType = Cache.InnerControlType;
			}
			else
			{
				outerType = Cache.GetOuterType(smi, instance);
			}

			PropertyInfo propertyInfo = outerType.GetProperty(name, bindingFlags);

			if (propertyInfo != null)
			{
				if (!Cache.IsScriptable(smi, propertyInfo))
				{
					Error(codeSpan, "{0} is not accessible", propertyInfo.Name);
				}

				return new Property(instance, propertyInfo);
			}

			FieldInfo fieldInfo = outerType.GetField(name, bindingFlags);

			if (fieldInfo != null)
			{
				if (!Cache.IsScriptable(smi, fieldInfo))
				{
					Error(codeSpan, "{0} is not accessible", fieldInfo.Name);
				}

				return new Field(instance, fieldInfo);
			}
			
			// A hosted control already has the inner type from the cache's constructor; an
			// embedded graphic looks its inner type up once per full name.
			if (innerType == null)
			{
				// This is an embedded graphic instance

				innerType = Cache.GetInnerType(smi, instance);
			}

			if (innerType != null)
			{
				// Members found on the inner type are reached through an Inner node wrapping the
				// original instance.
				instance = new Inner(instance, innerType);

				// GetProperty throws AmbiguousMatchException when several properties share the
				// name, such as overloaded indexers.
				try
				{
					propertyInfo = innerType.GetProperty(name, bindingFlags);
				}
				catch (AmbiguousMatchException)
				{
					// There can be two properties with the same name and different
					//  signatures, so pick the first one whose name matches.

					foreach (PropertyInfo propertyInfo2 in innerType.GetProperties(bindingFlags))
					{
						if (string.Compare(propertyInfo2.Name, name, true) == 0)
						{
							propertyInfo = propertyInfo2;
							break;
						}
					}
				}

				if (propertyInfo != null)
				{
					if (!Cache.IsScriptable(smi, propertyInfo))
					{
						Error(codeSpan, "{0} is not accessible", propertyInfo.Name);
					}

					return new Property(instance, propertyInfo);
				}
				fieldInfo = innerType.GetField(name, bindingFlags);

				if (fieldInfo != null)
				{
					if (!Cache.IsScriptable(smi, fieldInfo))
					{
						Error(codeSpan, "{0} is not accessible", fieldInfo.Name);
					}

					return new Field(instance, fieldInfo);
				}
			}

			if (instance is Hosted)
			{
				// A remembered miss for hosted names only; CreateExpression(object, Text, int)
				// then returns such names as text without asking the host again.
				Cache.Put(name, null);
			}

			if (smi.RefersToSelf)
			{
				Error(codeSpan, "{0} cannot refer to itself.  Use the property name directly.", name);
			}

			return null;
		}

		/// <summary>
		/// Looks for a scriptable method on the control's own type first. A method that is found
		/// but not scriptable counts as missing, and the lookup is then repeated on the inner type
		/// through an Inner wrapper.
		/// </summary>
		private Expression GetControlMethod(Expression instance, Call call)
		{
			if (ReferenceManager == null || !(instance is Hosted) && !(instance is Embedded))
			{
				return null;
			}

			ScriptMemberInfo smi = GetScriptMemberInfo(instance);

			using (new MyAssemblyResolver(smi))
			{
				Method method = Method.Create(instance, instance.Type, call.Name, call.Arguments);

				if (method != null && !Cache.IsScriptable(smi, method.MethodInfo))
				{
					method = null;
				}

				if (method == null)
				{
					// This is an embedded graphic instance.

					Type innerType = Cache.GetInnerType(smi, instance);

					if (innerType != null)
					{
						instance = new Inner(instance, innerType);
						method = Method.Create(instance, innerType, call.Name, call.Arguments);
					}
				}

				return method;
			}
		}

		/// <summary>
		/// Method call on an instance, or a static call when instance is null. It tries host
		/// control methods, a CLR method, an indexed property, host members, a property or field
		/// indexed with parentheses, and a late-bound ComMethod on object. Otherwise the overload
		/// error is reported.
		/// </summary>
		private Expression CreateExpression(Expression instance, Type type, Call call)
		{
			if (instance != null
			    && (instance.Type == typeof(ExternalReference))
			    && call.Name.ToLower() == "bindto"
			    && call.Arguments.Count == 1)
			{
				// Change call into call to Binder.BindTo(externalReference);

				call = new Call(call.Name, new object[] {new ScriptExchange(), call.Arguments[0]}, call.CodeSpan);
			}

			Expression expression = GetControlMethod(instance, call);

			if (expression != null)
			{
				return Locate(expression, call.CodeSpan);
			}

			Method method = Method.Create(instance, type, call.Name, call.Arguments);

			if (method == null)
			{
				// See if it is a property

				Type[] types = Expression.GetTypes(call.Arguments);
				BindingFlags bindingFlags = instance == null ? BindingFlags.Static : BindingFlags.Instance;
				PropertyInfo propertyInfo = Binder.GetPropertyInfo(type, bindingFlags, call.Name, types);

				if (propertyInfo != null)
				{
					return Locate(new Property(instance, propertyInfo, call.Arguments), call.CodeSpan);
				}
			}

			if (method != null)
			{
				instance = method;
			}
			else if (instance != null)
			{
				Expression e = GetControlPropertyOrField(instance, call.Name, call);

				if (e != null)
				{
					return Locate(e, call.CodeSpan);
				}

				// A call on a property or field of array type, such as obj.Values(2), is read as
				// element access.
				Element element = null;
				PropertyInfo propertyInfo = Binder.GetPropertyInfo(type, BindingFlags.Instance, call.Name);

				if (propertyInfo != null)
				{
					element = Element.Create(new Property(instance, propertyInfo), call.Arguments);
				}
				else
				{
					FieldInfo fieldInfo = type.GetField(call.Name, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);

					if (fieldInfo != null)
					{
						element = Element.Create(new Field(instance, fieldInfo), call.Arguments);
					}
				}

				if (element != null)
				{
					instance = element;
				}
				else if (type == typeof(object))
				{
					instance = new ComMethod(instance, call.Name, call.Arguments);
				}
				else
				{
					ErrorNoOverload(instance, type, call);
				}
			}
			else
			{
				ErrorNoOverload(instance, type, call);
			}

			// After an overload error the instance is returned as the result; it may be null for a
			// static call, and Locate passes null through.
			return Locate(instance, call.CodeSpan);
		}

		/// <summary>
		/// "Ns.Type(args)" is tried as a constructor. If no such type exists, an error is reported
		/// and External(text).ToString() is returned so the tree still has a typed node.
		/// </summary>
		private object CreateExpression(Text text, Call call)
		{
			Type type = Types.GetType(text + "." + call.Name);

			if (type != null)
			{
				Constructor constructor = Constructor.Create(type, call.Arguments);

				if (constructor != null)
				{
					return Locate(constructor, call.CodeSpan);
				}

				ErrorNoOverload(null, type, call);
				
				return new PlaceHolder();
			}

			Error(call.CodeSpan, "Unknown type: {0}", text);

			return Method.Create(Locate(new External((string)text), text), typeof(object), "ToString",
								new ArrayList());
		}

		/// <summary>
		/// A missing overload becomes a PlaceHolder after an error.
		/// </summary>
		private Expression CreateConstructor(Type type, IList arguments, ICodeSpan codeSpan)
		{
			Constructor constructor = Constructor.Create(type, arguments);

			if (constructor == null)
			{
				Error(codeSpan, "Constructor overload not found");
				return new PlaceHolder();
			}

			constructor.SetCodeSpan(codeSpan);
			return constructor;
		}

		protected Expression CreateConstructor(Text typeName, IList arguments, ICodeSpan codeSpan)
		{
			Type type = Types.GetType((string)typeName);

			if (type == null)
			{
				// Falls back to nested-type lookup when the plain name is not a top-level type.
				type = Types.GetNestedType((string)typeName);
			}

			if (type == null)
			{
				Error(typeName, "Type '{0}' not found", typeName.ToString());
				return new PlaceHolder();
			}

			return CreateConstructor(type, arguments, codeSpan);
		}

		/// <summary>
		/// Picks one candidate to explain the failure: the first overload with the same parameter
		/// count, or else the last one listed. A count mismatch gives "requires N arguments".
		/// Otherwise the first argument that cannot convert is checked against its parameter type,
		/// then VtMissing placeholders are reported, and otherwise "Unknown method". Example:
		/// Foo(1,2) with Foo(a) and Foo(a,b,c) gives "'Foo': requires 3 arguments".
		/// </summary>
		private void ErrorNoOverload(Expression instance, Type type, Call call)
		{
			MethodInfo methodInfo = null;

			MemberInfo[] members;

			if (type == null)
			{
				// Search for imported standalone functions

				members = (MethodInfo[])Types.GetStandaloneFunctions(call.Name).ToArray(typeof(MethodInfo));
			}
			else
			{
				BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy
					| BindingFlags.OptionalParamBinding
					| (instance == null ? BindingFlags.Static : BindingFlags.Instance);

				members = type.GetMember(call.Name, MemberTypes.Method, bindingFlags);
			}

			foreach (MethodInfo mi in members)
			{
				methodInfo = mi;

				if (mi.GetParameters().Length == call.Arguments.Count)
				{
					break;
				}
			}

			if (methodInfo != null)
			{
				if (methodInfo.GetParameters().Length != call.Arguments.Count)
				{
					int expecting = methodInfo.GetParameters().Length;

					Error(call.CodeSpan, "'{0}': requires {1} argument{2}", call.Name, expecting, expecting == 1 ? "" : "s");
					return;
				}

				int iArg = 0;

				foreach (ParameterInfo pi in methodInfo.GetParameters())
				{
					// Counts are equal here, so every parameter has an argument at the same
					// position.
					Expression argument = (Expression)call.Arguments[iArg];

					if (!Binder.CanConvertTo(argument.Type, pi.ParameterType))
					{
						Type parameterType = pi.ParameterType;

						// For a params array the argument is checked against the element type, so
						// one bad item in a variable list is reported on that item.
						if (pi.IsDefined(typeof(ParamArrayAttribute), false))
						{
							parameterType = parameterType.GetElementType();
						}

						argument.CheckConvertTo(parameterType);
						return;
					}

					iArg++;
				}

				foreach (Expression param in call.Arguments)
				{
					if (param is VtMissing)
					{
						Error(param.CodeSpan, "Missing parameter");
						return;
					}
				}
			}

			Error(call.CodeSpan, "Unknown method: {0}", call.Name);
		}

		/// <summary>
		/// Resets all per-parse state, chooses the searchable assemblies, builds a new cache from
		/// the current reference manager, and runs the generated parser. On failure it reports one
		/// best-guess error and returns a PlaceHolder. Member-info objects gathered during the
		/// parse are cleared in either case.
		/// </summary>
		public object Parse(string input)
		{
            TheParser = this;
			Scanner.Initialize(input);
			LoopStack = new Stack();
            Dangling = null;
            Locals.Clear();
            Errors.Clear();
            Warnings.Clear();
			Tree = null;
			// An empty or missing import list means every assembly loaded in the AppDomain is
			// searched.
			var assemblies = ScriptImports.Assemblies;
			Types.Assemblies = assemblies == null || assemblies.Count == 0
				? AppDomain.CurrentDomain.GetAssemblies()
				: assemblies;

			NextExpectedToken = 0;
			PreviousToken = 0;
			EndIfExpected = 0;
			CloseParenExpected = 0;
			ThenExpected = false;
            ReferenceManager = ExternalReferences.ReferenceManager;
			Cache = new ParserCache(ReferenceManager);

			try
			{
				Tree = ((Parser)this).yyparse(this);
				PostParse();
				SyntaxErrorIndex = -1;
				return Tree;
			}
			catch (Exception e)
			{
				// The message is chosen by priority: scanner error text, the span of a
				// SyntaxException, unclosed '(', missing THEN, missing ENDIF, innermost open loop,
				// stray ';', end of input, and otherwise the token that was not expected.
				string message = e.Message;
				CodeSpan codeSpan = Scanner.CodeSpan;

				if (e is yyException)
				{
					Dangling = (e as yyException).Dangling;
				}

				if (Scanner.ErrorText.Length > 0)
				{
					message = Scanner.ErrorText;
				}
				else if (e is SyntaxException)
				{
					codeSpan = (e as SyntaxException).CodeSpan;
				}
				else if (CloseParenExpected > 0)
				{
					message = "Expected ')'";
				}
				else if (ThenExpected)
				{
					message = "Expected THEN";
				}
				else if (EndIfExpected > 0)
				{
					message = "Expected ENDIF";
				}
				else if (LoopStack.Count > 0)
				{
					message = (int) LoopStack.Peek() == TokenFor ? "Expected NEXT" : "Expected ENDWHILE";
				}
				else if (Scanner.TokenText == ";")
				{
					message = string.Format("Not expecting ';'");
				}
				else if (Scanner.Eof)
				{
					// At end of input the error is placed one column past the last token, where
					// the missing text would go.
					codeSpan = new CodeSpan(codeSpan.End.Line, codeSpan.End.Column + 1,
											codeSpan.End.Line, codeSpan.End.Column + 1);
					message = WantExpression ? "Incomplete expression" : "Expected ';'";
				}
				else
				{
					message = string.Format("Not expecting '{0}'", Scanner.TokenText);
				}

				Error(codeSpan, message);
				SyntaxErrorIndex = Scanner.Index;
				
				try
				{
					// Reads the remaining input so the scanner ends at the end of the text; any
					// exception from the scanner is ignored.
					while (Scanner.Advance()) {}
				}
				catch
				{
				}

				return new PlaceHolder();
			}
			finally
			{
				foreach (var memberInfo in ScriptMemberInfos)
				{
					if (memberInfo != null)
					{
						memberInfo.Clear();
					}
				}

				ScriptMemberInfos.Clear();
			}
		}

		/// <summary>
		/// Called by the generated parser for each token. It first enforces the single-token
		/// requirement left by the previous token, then updates the IF, loop and parenthesis
		/// counters for the new one. Any rule break throws a SyntaxException, which Parse turns
		/// into the error message.
		/// </summary>
		public bool advance()
		{
			if (!Scanner.Advance())
			{
				return false;
			}

			string errorMessage = string.Empty;

			// For example "ENDIF x" fails with "Expected ';'", and EXIT inside a FOR loop followed
			// by WHILE fails with "Expected FOR after EXIT".
			if (NextExpectedToken != 0 && Scanner.TokenId != NextExpectedToken)
			{
				switch (NextExpectedToken)
				{
					case TokenSemicolon:
						errorMessage = "Expected ';'";
						break;
					case TokenWhile:
						errorMessage = "Expected WHILE after EXIT";
						break;
					case TokenFor:
						errorMessage = "Expected FOR after EXIT";
						break;
				}
			}

			NextExpectedToken = 0;

			if (errorMessage.Length > 0)
			{
				throw new SyntaxException(errorMessage, Scanner.CodeSpan);
			}

			switch (Scanner.TokenId)
			{
				// TokenError marks a reserved word used where it is not allowed.
				case TokenError:
					errorMessage = string.Format("'{0}' is a reserved word", Scanner.TokenText);
					break;
				case TokenIf:
					EndIfExpected++;
					ThenExpected = true;
					break;
				case TokenEndIf:
					if (EndIfExpected == 0)
					{
						errorMessage = "Not expecting ENDIF";
					}
					else
					{
						EndIfExpected--;
						NextExpectedToken = TokenSemicolon;
					}
					break;
				case TokenThen:
					// THEN right after IF means the condition is missing.
					if (PreviousToken == TokenIf)
					{
						errorMessage = "Expected Expression after IF";
					}
					else
					{
						ThenExpected = false;
					}
					break;
				case TokenWhile:
				case TokenFor:
					// The FOR or WHILE in "EXIT FOR" or "EXIT WHILE" names a loop being left, so
					// it must not open a new one.
					if (PreviousToken != TokenExit)
					{
						LoopStack.Push(Scanner.TokenId);
					}
					break;
				case TokenNext:
					// The top is popped even when it does not match, so "WHILE ... NEXT" also
					// removes the WHILE.
					if (LoopStack.Count == 0 || (int)LoopStack.Pop() != TokenFor)
					{
						errorMessage = "Not expecting NEXT";
					}
					else
					{
						NextExpectedToken = TokenSemicolon;
					}
					break;
				case TokenEndWhile:
					if (LoopStack.Count == 0 || (int)LoopStack.Pop() != TokenWhile)
					{
						errorMessage = "Not expecting ENDWHILE";
					}
					else
					{
						NextExpectedToken = TokenSemicolon;
					}
					break;
				case TokenExit:
					if (LoopStack.Count == 0)
					{
						errorMessage = "Not expecting EXIT";
					}
					else
					{
						// EXIT must be followed by the kind of the innermost open loop.
						NextExpectedToken = (int)LoopStack.Peek();
					}
					break;
				case '(':
					CloseParenExpected++;
					break;
				case ')':
					if (CloseParenExpected == 0)
					{
						errorMessage = "Not expecting ')'";
					}
					else
					{
						CloseParenExpected--;
					}
					break;
			    default:
			        break;
			}

			if (errorMessage.Length > 0)
			{
				throw new SyntaxException(errorMessage, Scanner.CodeSpan);
			}

			// Updated only for tokens that passed all checks.
			PreviousToken = Scanner.TokenId;
			return true;
		}

		public int token()
		{
			return Scanner.TokenId;
		}

		public object value()
		{
			// Every token reaches the grammar as Text with its span; chains, names and literals
			// are built from these.
			return new Text(Scanner.TokenText, Scanner.CodeSpan);
		}

		/// <summary>
		/// A type counts only if it is public and every enclosing type, checked recursively, is
		/// public.
		/// </summary>
		private bool IsAccessible(Type type)
		{
			return type.IsPublic
				   && (type.DeclaringType == null || IsAccessible(type.DeclaringType));
		}

		private AutoCompleteType GetAutoCompleteType(Type type)
		{
			// Enums are checked before value types because every enum is also a value type.
			if (type.IsEnum)
			{
				return AutoCompleteType.Enumeration;
			}
			else if (type.IsValueType)
			{
				return AutoCompleteType.Struct;
			}
			else if (type.IsInterface)
			{
				return AutoCompleteType.Interface;
			}

			return AutoCompleteType.Class;
		}

		private AutoCompleteType GetAutoCompleteType(MemberInfo mi)
		{
			if (mi is PropertyInfo)
			{
				return AutoCompleteType.Property;
			}

			if (mi is FieldInfo)
			{
				return mi.DeclaringType.IsEnum ? AutoCompleteType.EnumValue : AutoCompleteType.Field;
			}

			return AutoCompleteType.Method;
		}

		/// <summary>
		/// The first kind registered for a word is kept, so an earlier keyword or field is not
		/// replaced by a later type or method of the same name.
		/// </summary>
		private void Add(string word, AutoCompleteType autoCompleteType)
		{
			if (!AutoCompleteHash.ContainsKey(word))
			{
				AutoCompleteHash[word] = new AutoCompleteInfo(autoCompleteType, word);
			}
		}

		private void AddStandaloneFunctions()
		{
			foreach (MethodInfo methodInfo in Types.GetStandaloneFunctions())
			{
				Add(methodInfo.Name, AutoCompleteType.Method);
			}
		}

		/// <summary>
		/// A type with no namespace is offered by name; any other contributes only its first
		/// namespace segment, so "A.B.C" adds "A" as a namespace.
		/// </summary>
		private void AddTypeNames()
		{
			foreach (string s in BuiltInTypes)
			{
				Add(s, AutoCompleteType.KeyWord);
			}

			foreach (Assembly a in Types.Assemblies)
			{
				foreach (Type t in a.GetTypes())
				{
					if (IsAccessible(t))
					{
						string[] names = t.FullName.Split('.');

						if (names.Length == 1)
						{
							Add(names[0], GetAutoCompleteType(t));
						}
						else if (names.Length > 1)
						{
							Add(names[0], AutoCompleteType.Namespace);
						}
					}
				}
			}
		}

		/// <summary>
		/// Offers field names, then declarations found in Dangling (directly or inside list
		/// entries) after a failed parse, or else the top-level declarations of Tree. The Locals
		/// map itself is not listed.
		/// </summary>
		private void AddVariableNames()
		{
			foreach (string name in Fields.Names)
			{
				Add(name, AutoCompleteType.Field);
			}

			Declaration declaration = null;

			if (Dangling != null)
			{
				for (int i = 0; i < Dangling.Length; i++)
				{
					declaration = Dangling[i] as Declaration;

					if (declaration != null)
					{
						Add(declaration.VariableName, AutoCompleteType.Field);
					}
					else
					{
						var enumerable = Dangling[i] as IEnumerable;

						if (enumerable != null)
						{
							foreach (object o in enumerable)
							{
								declaration = o as Declaration;

								if (declaration != null)
								{
									Add(declaration.VariableName, AutoCompleteType.Field);
								}
							}
						}
					}
				}

				return;
			}
			else if (Tree is Statements)
			{
				foreach (Statement statement in Tree as Statements)
				{
					declaration = statement as Declaration;

					if (declaration != null)
					{
						Add(declaration.VariableName, AutoCompleteType.Field);
					}
				}
			}
		}

		private void AddKeyWord(string word)
		{
			Add(word, AutoCompleteType.KeyWord);
		}

		/// <summary>
		/// Offers words that can start a statement, plus the closer of whichever IF, WHILE or FOR
		/// is nearest the top of Dangling. With "for ... if cond" open, the IF is nearer, so
		/// ElseIf, Else and EndIf are offered rather than Next.
		/// </summary>
		private void AddBeginStatement()
		{
			AddKeyWord("If");
			AddKeyWord("For");
			AddKeyWord("While");
			AddKeyWord("Dim");
			AddKeyWord("New");
			AddKeyWord("Me");

            int distanceIf = GetTokenDistance("if");
			int distanceFor = GetTokenDistance("for");
			int distanceWhile = GetTokenDistance("while");

			// Handle nested if/for/while
			if (distanceIf < distanceFor && distanceIf < distanceWhile)
			{
				AddKeyWord("ElseIf");
				AddKeyWord("Else");
				AddKeyWord("EndIf");
			}
			else if (distanceWhile < distanceFor)
			{
				AddKeyWord("EndWhile");
			}
			else if (distanceFor < int.MaxValue)
			{
				AddKeyWord("Next");
			}

			// EXIT is offered only while some FOR or WHILE token is on the stack.
			if (distanceFor < int.MaxValue || distanceWhile < int.MaxValue)
			{
				AddKeyWord("Exit");
			}

			AddVariableNames();
			AddTypeNames();
			AddStandaloneFunctions();
		}

		/// <summary>
		/// Index 0 is the top of the stack. Out-of-range or null entries return a boxed 0, so
		/// callers can call ToString directly and "0" never matches a keyword.
		/// </summary>
		private object GetDangling(int indexFromTop)
		{
			object result = null;

			if (Dangling != null)
			{
				int index = Dangling.Length - 1 - indexFromTop;

				if (index >= 0 && index < Dangling.Length)
				{
					result = Dangling[index];
				}
			}

			return result ?? 0;
		}

		/// <summary>
		/// Distance from the top (0 = top) of the nearest entry whose text equals s, ignoring case;
		/// int.MaxValue when Dangling is null or has no such entry.
		/// </summary>
		private int GetTokenDistance(string s)
		{
			if (Dangling != null)
			{
				int distance = 0;

				for (int index = Dangling.Length - 1; index >= 0; index--, distance++)
				{
					var o = Dangling[index];

					if (o != null && o.ToString().ToLower() == s)
					{
						return distance;
					}
				}
			}

			return int.MaxValue;
		}

		/// <summary>
		/// Reads the stack left by a failed Parse of the text up to the caret. When the top is ".",
		/// it lists members or namespace children of what comes before the dot. Otherwise it lists
		/// keywords, names and types that fit after the top token.
		/// </summary>
		public IEnumerable GetAutoCompleteList(GetExternalNamesFunction GetExternalNames)
		{
			AutoCompleteHash = new Hashtable();
			object danglingToken = GetDangling(0);
			
			// Inside a comment or string literal nothing is offered.
			if (Scanner.InComment || Scanner.InQuote)
			{
				return AutoCompleteHash.Values;
			}
			
			if (danglingToken.ToString() != ".")
			{
				// Add auto complete words for keywords, functions, types, etc.

				if (danglingToken is Expression)
				{
					AddKeyWord("And");
					AddKeyWord("Or");
					AddKeyWord("Mod");
					AddKeyWord("Shr");
					AddKeyWord("Shl");

					if (GetTokenDistance("while") == 1)
					{
						AddBeginStatement();
					}
					else
					{
						if (GetTokenDistance("for") == 3)
						{
							AddKeyWord("To");
							return AutoCompleteHash.Values;
						}
						
						if (GetTokenDistance("to") == 1)
						{
							AddKeyWord("Step");
							AddBeginStatement();
						}
						else if (GetTokenDistance("if") == 1)
						{
							AddKeyWord("Then");
						}
					}

					return AutoCompleteHash.Values;
				}
				
				// After "FOR EACH name" the only word that fits is In.
				if (GetTokenDistance("each") == 1)
				{
					AddKeyWord("In");
					return AutoCompleteHash.Values;
				}

				switch (danglingToken.ToString().ToLower())
				{
					// A new variable name is expected after DIM, so nothing is offered.
					case "dim":
						return AutoCompleteHash.Values;
					case "as":
					case "new":
						AddTypeNames();
						break;
					case "for":
						AddKeyWord("Each");
						AddVariableNames();
						break;
					case "each":
						AddVariableNames();
						break;
					case "if":
					case "while":
					case "in":
					case "and":
					case "or":
					case "mod":
					case "not":
					case "shr":
					case "shl":
					case "+":
					case "-":
					case "*":
					case "/":
					case ",":
					case "|":
					case "^":
					case "&":
					case "=":
					case "==":
					case "<":
					case "<=":
					case ">":
					case ">=":
					case "~":
					case "<>":
					case "(":
					case "[":
						AddTypeNames();
						AddStandaloneFunctions();
						AddVariableNames();
						AddKeyWord("True");
						AddKeyWord("False");
						AddKeyWord("Null");
						AddKeyWord("Not");
						AddKeyWord("New");
						AddKeyWord("Me");
						break;
					case "exit":
						// EXIT is followed by the innermost loop kind; if neither loop is on the
						// stack both distances are int.MaxValue and While is offered.
						AddKeyWord(GetTokenDistance("for") < GetTokenDistance("while") ? "For" : "While");
						break;
					default:
						// A name right after DIM can only be followed by As.
						if (GetTokenDistance("dim") == 1)
						{
							AddKeyWord("As");
						}
						else
						{
							AddBeginStatement();
						}
						break;
				}

				return AutoCompleteHash.Values;
			}

			// With "." on top, the entry below it is the qualifier. A Chain is resolved normally;
			// if that yields null (for example a type name), its parts are rejoined with dots and
			// treated as an external name.
			danglingToken = GetDangling(1);

			Type type = null;
			bool btStatic = false;

			Expression expression;

			if (danglingToken is Chain)
			{
				expression = CreateExpression(danglingToken as Chain);
				if (expression == null)
				{
					string s = "";

					foreach (object o in danglingToken as Chain)
					{
						if (s.Length > 0)
						{
							s += ".";
						}

						s += o.ToString();
					}

					expression = new External(s);
				}
			}
			else
			{
				expression = new External((string)(danglingToken as Text));
			}

			if (expression is External)
			{
				// The spec contains a list of expression types which can refer to objects
				// Only External is handled because the others are not yet implemented

				string s = ((External)expression).Name.ToLower();

				string s2 = s + ".";

				if (s == "me")
				{
					foreach (string name in GetExternalNames("me"))
					{
						AutoCompleteHash[name] = new AutoCompleteInfo(AutoCompleteType.Field, name);
					}

					return AutoCompleteHash.Values;
				}

				// Scans every accessible type once. An exact match to the named type switches to
				// listing its static members. Otherwise types whose full name starts with
				// "qualifier." contribute their next name segment, with '+' also splitting nested
				// types, and names starting with "_" are skipped.
				Type named = Types.GetType(s);
				foreach (Assembly a in Types.Assemblies)
				{
					foreach (Type t in a.GetTypes())
					{
						if (IsAccessible(t))
						{
							string s3 = t.FullName.ToLower();

							if (t == named)
							{
								type = t;
								btStatic = true;
								// This break leaves only the loop over the current assembly's
								// types; other assemblies are still scanned for namespace
								// children.
								break;
							}

							if (s3.StartsWith(s2))
							{
								string s4 = t.FullName.Substring(s2.Length);
								string[] names = s4.Split('.', '+');
								string firstName = names[0];

								if (!AutoCompleteHash.ContainsKey(firstName) && !firstName.StartsWith("_"))
								{
									AutoCompleteType autoCompleteType =
										names.Length > 1
											? AutoCompleteType.Namespace
											: GetAutoCompleteType(t);

									AutoCompleteHash[firstName] = new AutoCompleteInfo(autoCompleteType, firstName);
								}
							}
						}
					}
				}
			}
			else if (expression != null)
			{
				// A resolved expression offers the instance members of its static type.
				type = expression.Type;
			}

			if (type != null)
			{
				BindingFlags bindingFlags = BindingFlags.Public |
				                            (btStatic ? BindingFlags.Static : BindingFlags.Instance);
				// The spec says this needs to be also IgnoreCase, but it cannot be.  It will generate
				// a "generic argument is missing exception".

				foreach (MemberInfo memberInfo in type.GetMembers(bindingFlags))
				{
					// Accessor and operator methods such as get_X are left out, as their
					// properties and operators are offered by name.
					if (!IsSpecialName(memberInfo))
					{
						if (!AutoCompleteHash.ContainsKey(memberInfo.Name))
						{
							AutoCompleteHash[memberInfo.Name] =
								new AutoCompleteInfo(GetAutoCompleteType(memberInfo), memberInfo.Name);
						}
					}
				}
			}

			return AutoCompleteHash.Values;
		}

		/// <summary>
		/// Checks IsSpecialName on methods and constructors, properties and fields; any other
		/// member kind counts as not special.
		/// </summary>
		private bool IsSpecialName(MemberInfo mi)
		{
			return mi is MethodBase
				? (mi as MethodBase).IsSpecialName
				: mi is PropertyInfo
				? (mi as PropertyInfo).IsSpecialName
				: mi is FieldInfo && (mi as FieldInfo).IsSpecialName;
		}

		/// <summary>
		/// Parses text ending inside a call and reads the stack from the top to find the nearest
		/// "(" preceded by a name. It collects the candidate methods or constructors and returns
		/// each one's display parameter list with its documentation-style member id. The argument
		/// count comes from the list above the "(".
		/// </summary>
		internal MethodHelpInfo GetMethodHelpInfo(string scriptText)
		{
			Parse(scriptText);

			if (Dangling == null)
			{
				// This should never happen, but apparently it does for some extremely
				//  bad inputs to the parser.
				return null;
			}

			Text methodName = null;
			int parameterCount = 0;
			Chain methodChain = null;

			for (int index = 0; index < Dangling.Length; index++)
			{
				// GetDangling counts from the top, so index + 1 is the entry just below "(" (the
				// method name) and index - 1 is the argument list above it.
				if (GetDangling(index).ToString() == "(")
				{
					methodName = GetDangling(index + 1) as Text;

					// A "(" preceded by punctuation, such as a grouping parenthesis after an
					// operator, is skipped and the search goes on downward.
					if (methodName != null && !char.IsPunctuation(methodName.ToString()[0]))
					{
						if (GetDangling(index + 2).ToString() == ".")
						{
							// "obj.Method(" leaves the qualifier chain two entries below the name,
							// separated by ".".
							methodChain = GetDangling(index + 3) as Chain;
						}

						if (index > 0)
						{
							object tokenExpressions = GetDangling(index - 1);

							if (tokenExpressions is IList)
							{
								parameterCount = (tokenExpressions as IList).Count;
							}
						}

						break;
					}
				}
			}

			if (methodName == null)
			{
				return null;
			}

			IList members = new ArrayList();

			string nonStandardMethodStaticString = null;

			if (methodChain != null)
			{
				Expression methodExpression = CreateExpression(methodChain);

				const BindingFlags bindingFlags = BindingFlags.IgnoreCase | BindingFlags.Public |
				                                  BindingFlags.FlattenHierarchy;

				if (methodExpression != null)
				{
					// A resolved qualifier lists instance methods of its type, including inherited
					// ones.
					members = methodExpression.Type.GetMember((string) methodName,
					                                           MemberTypes.Method,
					                                           bindingFlags | BindingFlags.Instance);
				}
				else
				{
					string typeName = "";

					foreach (object o in methodChain)
					{
						if (typeName.Length > 0)
						{
							typeName += ".";
						}

						typeName += o.ToString();
					}

					Type type = Types.GetType(typeName);

					if (type != null)
					{
						members = type.GetMember((string) methodName, MemberTypes.Method, bindingFlags | BindingFlags.Static);
					}
					else
					{
						// The qualifier names neither a value nor a type, so "qualifier.name" is
						// tried below as a type whose constructors are listed.
						nonStandardMethodStaticString = typeName + "." + (string) methodName;
					}
				}
			}
			else
			{
				members = Types.GetStandaloneFunctions((string) methodName);

				if (members.Count == 0)
				{
					nonStandardMethodStaticString = (string) methodName;
				}
			}

			if (nonStandardMethodStaticString != null)
			{
				Type qsType = Types.GetType(nonStandardMethodStaticString);

				if (qsType != null)
				{
					// A type name used like a function lists its constructors, shown under the
					// type's short name.
					members = qsType.GetConstructors();
					methodName = new Text(qsType.Name, CodeSpan.Unknown);
				}
				else
				{
					return null;
				}
			}

			var parameters = new List<string>();
			var signature = new List<string>();
			var assembly = "";

			foreach (MethodBase mi in members)
			{
				if (parameters.Count == 0)
				{
					// The documentation file path is taken from the first member's assembly by
					// swapping ".dll" for ".xml" in its location.
					assembly = mi.DeclaringType.Assembly.Location.Replace(".dll", ".xml");
				}

				// Forms the XML documentation id,
				// "M:Namespace.Type.Method(System.Int32,System.String)", using "#ctor" for
				// constructors; a method with no parameters gets no parentheses.
				string fullSignature = "M:" + mi.DeclaringType.FullName + "." +
									   (mi is MethodInfo ? mi.Name : "#ctor");
				string parameterString = "";

				foreach (ParameterInfo parameterInfo in mi.GetParameters())
				{
					fullSignature += (parameterString.Length == 0 ? "(" : ",")
									 + parameterInfo.ParameterType.ToString();

					parameterString += parameterString.Length == 0 ? "" : ",";
					// The display list shows script type names followed by parameter names, such
					// as "Integer count,String text".
					parameterString += Types.ToQuickScriptType(parameterInfo.ParameterType);
					parameterString += " " + parameterInfo.Name;
				}

				fullSignature += parameterString.Length > 0 ? ")" : "";
				
				parameters.Add(parameterString);
				signature.Add(fullSignature);
			}

			return parameters.Count > 0
					   ? new MethodHelpInfo((string) methodName, parameters, parameterCount, assembly, signature)
					   : null;
		}

		#region Iterator

		/// <summary>
		/// Case-insensitive name to type map that keeps the spelling used when a name was first
		/// added.
		/// </summary>
		protected class Variables
		{
			public void Clear()
			{
				Map.Clear();
			}

			public Type Get(string name)
			{
				Type type;
				Map.TryGetValue(new NameToType.Key(name), out type);
				return type;
			}

			public void Put(string name, Type value)
			{
				// Setting an existing key keeps the original key object, so Names yields the first
				// spelling ("Count" stays even after Put("count", ...)).
				Map[new NameToType.Key(name)] = value;
			}

			public void Remove(string name)
			{
				Map.Remove(new NameToType.Key(name));
			}

			public IEnumerable<string> Names
			{
				get
				{
					foreach (NameToType.Key key in Map.Keys)
					{
						yield return key.Name;
					}
				}
			}

			private readonly NameToType Map = new NameToType();

			private class NameToType : Dictionary<NameToType.Key, Type>
			{
				public class Key
				{
					public readonly string Name;
					private readonly int HashCode;

					public Key(string name)
					{
						Name = name;
						// The hash is computed from the lowercased name so it agrees with the
						// case-insensitive Equals; "Total" and "total" hash and compare equal.
						HashCode = name.ToLower().GetHashCode();
					}

					public override int GetHashCode()
					{
						return HashCode;
					}

					public override bool Equals(object obj)
					{
						var key = obj as Key;
						return string.Compare(key.Name, Name, true) == 0;
					}
				}
			}
		} // class Variables

		/// <summary>
		/// Flattens nested chains on construction, so Chain(Chain(a, b), c) holds a, b, c; its span
		/// runs from the first element to the last, both of which must be ICodeSpan.
		/// </summary>
		protected sealed class Chain : ArrayList, ICodeSpan
		{
			public Chain(object o)
			{
				Add(o);
			}

			public Chain(object first, object second)
			{
				if (first is Chain)
				{
					AddRange(first as Chain);
				}
				else
				{
					Add(first);
				}

				if (second is Chain)
				{
					AddRange(second as Chain);
				}
				else
				{
					Add(second);
				}
			}

			CodeSpan ICodeSpan.CodeSpan
			{
				get { return CodeSpan.Combine(this[0] as ICodeSpan, this[Count - 1] as ICodeSpan); }
			}
		}

		protected sealed class Call : ICodeSpan
		{
			public readonly string Name;
			public CodeSpan CodeSpan;
			public readonly IList Arguments;

			public Call(string name, IList arguments, ICodeSpan codeSpan)
			{
				Name = name;
				Arguments = arguments;
				// The same span is passed as both ends, so the stored span equals codeSpan.
				SetCodeSpan(codeSpan, codeSpan);
			}

			public Call(string name, IList arguments)
				: this (name, arguments, CodeSpan.Unknown)
			{
			}

			CodeSpan ICodeSpan.CodeSpan
			{
				get { return CodeSpan; }
			}

			public void SetCodeSpan(ICodeSpan start, ICodeSpan end)
			{
				CodeSpan = CodeSpan.Combine(start, end);
			}
		} // class Call

        protected sealed class Indexer : ICodeSpan
        {
			/// <summary>
			/// Stays at its default value until SetCodeSpan is called.
			/// </summary>
			public CodeSpan CodeSpan;
			public readonly IList Arguments;

            public Indexer(IList arguments)
            {
                Arguments = arguments;
            }

			CodeSpan ICodeSpan.CodeSpan
			{
				get { return CodeSpan; }
			}

			public void SetCodeSpan(ICodeSpan start, ICodeSpan end)
			{
				CodeSpan = CodeSpan.Combine(start, end);
			}
        }
		#endregion

		#region Caching

		/// <summary>
		/// Stored in the parser cache in place of an Embedded node, so each later use builds a new
		/// Embedded with its own code span while reusing the resolved type and member info.
		/// </summary>
		private class EmbeddedBuilder : IExpressionBuilder
		{
			private readonly Expression Instance;
			private readonly string Name;
			private readonly Type Type;
			private readonly ScriptMemberInfo ScriptMemberInfo;

			public EmbeddedBuilder(Expression instance, string name, Type type, ScriptMemberInfo smi)
			{
				Instance = instance;
				Name = name;
				Type = type;
				ScriptMemberInfo = smi;
			}

			public Expression GetExpression(ICodeSpan codeSpan)
			{
				var embedded = new Embedded(Name, Instance, Type, ScriptMemberInfo);
				embedded.SetCodeSpan(codeSpan);
				return embedded;
			}
		}

		/// <summary>
		/// Cached for QuickEnums values; each use builds a new Field with its own span from the
		/// stored instance and FieldInfo.
		/// </summary>
		private class FieldBuilder : IExpressionBuilder
		{
			private Expression Instance;
			private FieldInfo FieldInfo;

			public FieldBuilder(Field field)
			{
				Instance = field.Instance;
				FieldInfo = field.FieldInfo;
			}

			public Expression GetExpression(ICodeSpan codeSpan)
			{
				var field = new Field(Instance, FieldInfo);
				field.SetCodeSpan(codeSpan);
				return field;
			}
		}

		/// <summary>
		/// Per-parse memo for name lookups and host reflection. The outer and inner control types
		/// are read once from the reference manager and stay null without one. Object keys are
		/// lowercased so lookups ignore case. Embedded types are keyed by lowercased full name, and
		/// scriptability by MemberInfo.
		/// </summary>
		private class ParserCache
		{
			public readonly Type OuterControlType;
			public readonly Type InnerControlType;
			private readonly Dictionary<string, Type> OuterTypes = new Dictionary<string, Type>();
			private readonly Dictionary<string, Type> InnerTypes = new Dictionary<string, Type>();
			private readonly Dictionary<MemberInfo, bool> Scriptables = new Dictionary<MemberInfo, bool>();
			private readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

			public ParserCache(IReferenceManager referenceManager)
			{
				if (referenceManager != null)
				{
					ScriptMemberInfo smi = referenceManager.CreateScriptMemberInfo();

					try
					{
						// The member-info object is used only to read the two control types and is
						// cleared right after.
						OuterControlType = smi.GetOuterType();

						using (new MyAssemblyResolver(smi))
						{
							InnerControlType = smi.GetInnerType();
						}
					}
					finally
					{
						if (smi != null)
						{
							smi.Clear();
						}
					}
				}
			}

			/// <summary>
			/// Returns true with a null value for a remembered miss; callers must treat that
			/// differently from "not cached".
			/// </summary>
			public bool Get(string key, out object o)
			{
				return Objects.TryGetValue(key.ToLower(), out o);
			}

			public void Put(string key, object o)
			{
				Objects[key.ToLower()] = o;
			}

			public Type GetInnerType(ScriptMemberInfo smi, Expression instance)
			{
				if (instance is Hosted)
				{
					return InnerControlType;
				}
				// Any instance that is not Hosted is expected to be Embedded.
				string key = (instance as Embedded).FullName.ToLower();
				Type type;

				if (!InnerTypes.TryGetValue(key, out type))
				{
					using (new MyAssemblyResolver(smi))
					{
						type = smi.GetInnerType();
					}

					InnerTypes[key] = type;
				}

				return type;
			}

			public Type GetOuterType(ScriptMemberInfo smi, Expression instance)
			{
				if (instance is Hosted)
				{
					return OuterControlType;
				}
				string key = (instance as Embedded).FullName.ToLower();
				Type type;

				if (!OuterTypes.TryGetValue(key, out type))
				{
					type = smi.GetOuterType();
					OuterTypes[key] = type;
				}

				return type;
			}

			/// <summary>
			/// The first answer for a member is cached and reused even when a later call passes a
			/// different member-info object.
			/// </summary>
			public bool IsScriptable(ScriptMemberInfo smi, MemberInfo mi)
			{
				bool b = false;

				if (!Scriptables.TryGetValue(mi, out b))
				{
					b = smi.IsScriptable(mi);
					Scriptables[mi] = b;
				}

				return b;
			}
		}

		/// <summary>
		/// Builds a new node for one occurrence, giving it the occurrence's code span.
		/// </summary>
		private interface IExpressionBuilder
		{
			Expression GetExpression(ICodeSpan codeSpan);
		}

		#endregion
	}
}
