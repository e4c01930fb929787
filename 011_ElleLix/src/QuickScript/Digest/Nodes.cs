/*
 * Statement and expression nodes for the emitter, with the helpers that wrap nodes in conversions.
 * Coerce.ChangeType looks at the source and target types and decides among five outcomes: the node
 * passes unchanged, it is boxed, it becomes a new constant, it goes through an ExternalReference
 * implicit operator, or it goes through QuickConvert.ChangeType followed by an unbox or a cast.
 * Arguments.Convert applies this to each argument of a call whose member Binder has already
 * chosen. It also builds the params arrays and the by-ref wrappers.
 */
using System;
using System.Collections;
using System.Reflection;
using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript.Digest
{
    /// <summary>Reads or writes the local that a TemporaryDeclaration made.</summary>
    public sealed class TemporaryVariable : Expression
    {
        public readonly TemporaryDeclaration Declaration;

        /// <summary>
        /// The node's type is the declaration's type, fixed when the node is made.
        /// </summary>
        public TemporaryVariable(TemporaryDeclaration declaration) : base(declaration.Type)
        {
            Declaration = declaration;
        }

        /// <summary>
        /// Read from the declaration on each access, so a handle the declaration receives after
        /// this node was built is still seen.
        /// </summary>
        public object Handle
        {
            get { return Declaration.Handle; }
        }
    }

    public sealed class DeclareVariable : Statement
    {
        public readonly string Name;
        public readonly Type Type;

        public DeclareVariable(string name, Type type)
        {
            Name = name;
            Type = type;
        }
    }

    public sealed class CompoundStatement : Statement
    {
        /// <summary>
        /// Statements keep list order: the constructor adds its arguments in the order given, and
        /// Add appends later ones.
        /// </summary>
        public readonly IList Statements = new ArrayList();

        public CompoundStatement(params Statement[] statements)
        {
            foreach (Statement statement in statements)
                Add(statement);
        }

        public void Add(Statement statement)
        {
            Statements.Add(statement);
        }
    }

    public sealed class TryFinally : Statement
    {
        public readonly IList TryStatements;
        public readonly IList FinallyStatements;

        /// <summary>
        /// Keeps the given lists themselves, so statements added to them later belong to this node.
        /// </summary>
        public TryFinally(IList tryStatements, IList finallyStatements)
        {
            TryStatements = tryStatements;
            FinallyStatements = finallyStatements;
        }
    }

    /// <summary>A value the emitter has already pushed.</summary>
    public sealed class OnTheStack : Expression
    {
        /// <summary>
        /// Coerce.ChangeType returns such a node unchanged, so the pushed value must already have
        /// the type its consumer expects.
        /// </summary>
        public OnTheStack(Type type) : base(type) { }
    }

    /// <summary>The start value of a declared Indirect: a reference bound to nothing.</summary>
    public sealed class IndirectInitialValue : Expression
    {
        public IndirectInitialValue() : base(typeof(ExternalReference)) { }
    }

    public sealed class ArrayBuilder : Expression
    {
        public readonly Type ElementType;
        public readonly IList Dimensions;

        /// <summary>
        /// Type is the array type the node yields and ElementType the type of its elements; the
        /// caller gives both.
        /// </summary>
        public ArrayBuilder(Type type, Type elementType, IList dimensions) : base(type)
        {
            ElementType = elementType;
            Dimensions = dimensions;
        }
    }

    /// <summary>An argument of the emitted method; argument 1 is the ScriptTimer.</summary>
    public sealed class ScriptArgument : Expression
    {
        public readonly int Index;

        /// <summary>
        /// Only index 1 is typed ScriptTimer. Every other index is object, so Coerce inserts a
        /// conversion wherever a narrower type is needed.
        /// </summary>
        public ScriptArgument(int index) : base(index == 1 ? typeof(ScriptTimer) : typeof(object))
        {
            Index = index;
        }
    }

    public sealed class Not : Unary
    {
        /// <summary>
        /// The result is bool; the operand is handed to the base as given.
        /// </summary>
        public Not(Expression expression) : base(expression, typeof(bool)) { }
    }

    public class Or : Binary
    {
        /// <summary>
        /// Both operands are converted to bool before the base stores them: an int operand x
        /// becomes Unbox(QuickConvert.ChangeType(Box(x), bool)).
        /// </summary>
        public Or(Expression left, Expression right) :
            base(Coerce.ChangeType(left, typeof(bool)), Coerce.ChangeType(right, typeof(bool)), typeof(bool))
        {
        }
    }

    /// <summary>
    /// Inserts the conversions the emitter needs: boxing to object, the implicit operators of
    /// ExternalReference, and QuickConvert.ChangeType for everything else.
    /// </summary>
    public static class Coerce
    {
        /// <summary>
        /// Found once on QuickConvert by name and used for every fallback conversion.
        /// </summary>
        static readonly MethodInfo ChangeTypeMethod = typeof(QuickConvert).GetMethod("ChangeType");

        public static Expression ChangeType(Expression expression, Type type)
        {
            Type from = expression.Type;
            // No target, the same type, a value already pushed and the null literal all pass
            // unchanged.
            if (type == null || from == type || expression is OnTheStack || expression is Null)
                return expression;
            // Widening: a value type going to object or to one of its interfaces is boxed, while a
            // reference type needs no node.
            if (type.IsAssignableFrom(from))
                return from.IsValueType ? new Box(expression) : expression;
            // A numeric constant bound for int or double becomes a new constant, through an (int)
            // cast for int, so no conversion runs at run time.
            if (expression is Number && (type == typeof(int) || type == typeof(double)))
                return type == typeof(int) ? new Number((int)((Number)expression).Value) : new Number(((Number)expression).Value);
            // An ExternalReference uses its own public static op_Implicit whose return type is
            // exactly the target, when one exists.
            if (from == typeof(ExternalReference))
            {
                foreach (MethodInfo mi in from.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (mi.Name == "op_Implicit" && mi.ReturnType == type)
                        return new Method(mi, expression);
            }
            // Everything else goes through QuickConvert.ChangeType on the value boxed as object;
            // the recursion ends in the assignable case. The result is then unboxed for a value
            // type or cast for a reference type.
            Expression converted = new Method(ChangeTypeMethod, ChangeType(expression, typeof(object)), new TypeExpression(type));
            return type.IsValueType ? (Expression)new Unbox(converted, type) : new Cast(converted, type);
        }
    }

    /// <summary>Matches call arguments to parameters: params arrays, by-ref variables, conversions.</summary>
    public static class Arguments
    {
        /// <summary>
        /// Builds one expression per parameter. Binder.Match has already checked the argument count
        /// for the chosen member, so the loop follows the parameters.
        /// </summary>
        public static IList Convert(IList args, ParameterInfo[] parameters)
        {
            IList result = new ArrayList();
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameter = parameters[i];
                Type type = parameter.ParameterType;
                bool last = i == parameters.Length - 1;
                // A params parameter collects the remaining arguments, each converted to the
                // element type, into a new array. The exception is when exactly one argument
                // stands there and it already has the array type; then it passes as is. Example:
                // params object[] with 1 and "a" gives ParamsArray[Box(1), "a"], and with no
                // argument left the array is empty.
                if (last && parameter.IsDefined(typeof(ParamArrayAttribute), false)
                    && !(args.Count == parameters.Length && type.IsAssignableFrom(((Expression)args[i]).Type)))
                {
                    IList rest = new ArrayList();
                    for (int j = i; j < args.Count; j++)
                        rest.Add(ChangeType((Expression)args[j], type.GetElementType()));
                    result.Add(new ParamsArray(rest, type));
                }
                else if (type.IsByRef)
                    result.Add(new ByRef((Expression)args[i]));
                else
                    result.Add(ChangeType((Expression)args[i], type));
            }
            return result;
        }

        static Expression ChangeType(Expression expression, Type type)
        {
            return Coerce.ChangeType(expression, type);
        }
    }
}
