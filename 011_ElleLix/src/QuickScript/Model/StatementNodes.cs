/*
 * Defines the statement nodes of the QuickScript model: assignment, variable declaration,
 * expression statement, IF with its branches, the empty statement and EXIT WHILE. Constructors
 * store their parts, set the source span where they can and check types, reporting an unknown type
 * name or a bad array size. GetAllExpressions gathers a statement's expressions into a list,
 * recursing into branch statement lists. IfThenElse also lists itself and its nested statements
 * through GetAllStatements.
 */
using System;
using System.Collections;

namespace ElleLix.QuickScript.Model
{
    public sealed class Assignment : Statement
    {
        public readonly Expression Destination;
        public readonly Expression Source;

        public Assignment(Expression destination, Expression source)
        {
            Destination = destination;
            Source = source;
            SetCodeSpan(CodeSpan.Combine(destination, source));
        }

        /// <summary>
        /// Unlike an expression node, the statement does not add itself: the list gets the
        /// destination's expressions, then the source's.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            Destination.GetAllExpressions(list);
            Source.GetAllExpressions(list);
        }
    }

    /// <summary>
    /// DIM name AS type, DIM name[d1, d2] AS type (an array; Dimensions holds the constant sizes)
    /// or DIM name = value (the type of the value).
    /// </summary>
    public sealed class Declaration : Statement
    {
        public readonly string VariableName;
        public readonly Type Type;
        public readonly Type ElementType;
        public readonly IList Dimensions;
        public readonly Expression InitialValue;

        /// <summary>
        /// The DIM ... AS form; a null dimensions list is taken as no dimensions, which means a
        /// scalar.
        /// </summary>
        public Declaration(Text variableName, Text typeName, IList dimensions)
        {
            VariableName = variableName;
            Dimensions = dimensions ?? new ArrayList();
            // A plain type name is tried first, then a nested type; the first non-null result
            // wins.
            ElementType = Types.GetType(typeName) ?? Types.GetNestedType(typeName);
            if (ElementType == null)
            {
                Errors.Add(typeName, "Unknown type: {0}", typeName);
                // Falls back to object so Type can still be built after the error.
                ElementType = typeof(object);
            }
            foreach (Expression dimension in Dimensions)
            {
                // Each size must fold to a whole number of at least 1: [3] passes, while [0],
                // [2.5] and [n] with n a variable are reported.
                if (!dimension.CanGetDouble || dimension.GetDouble() < 1 || dimension.GetDouble() != (int)dimension.GetDouble())
                    dimension.Error("Array size must be an integer constant greater or equal to 1");
            }
            // One dimension uses MakeArrayType() for an ordinary T[], since MakeArrayType(1) would
            // give a distinct rank-1 multidimensional array type; two dimensions give T[,].
            Type = Dimensions.Count == 0 ? ElementType
                : Dimensions.Count == 1 ? ElementType.MakeArrayType() : ElementType.MakeArrayType(Dimensions.Count);
            SetCodeSpan(CodeSpan.Combine(variableName, typeName));
        }

        public Declaration(Text variableName, Expression value)
        {
            VariableName = variableName;
            InitialValue = value;
            // The variable takes the value's static type, or object if it has none.
            Type = ElementType = value.Type ?? typeof(object);
            Dimensions = new ArrayList();
            SetCodeSpan(CodeSpan.Combine(variableName, value));
        }

        /// <summary>
        /// Only the initial value is listed; array sizes are not.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            if (InitialValue != null)
                InitialValue.GetAllExpressions(list);
        }
    }

    public sealed class ExpressionStatement : Statement
    {
        public readonly Expression Expression;

        public ExpressionStatement(Expression expression)
        {
            Expression = expression;
            SetCodeSpan(expression);
        }

        public override void GetAllExpressions(IList list)
        {
            Expression.GetAllExpressions(list);
        }
    }

    /// <summary>IF ... THEN ... [ELSE ...] ENDIF; an ELSEIF is an IfThenElse in the else part.</summary>
    public sealed class IfThenElse : Statement
    {
        public readonly Expression Condition;
        public readonly IList ThenStatements;
        public readonly IList ElseStatements;

        public IfThenElse(Expression condition, IList thenStatements, IList elseStatements)
        {
            Condition = condition;
            ThenStatements = thenStatements;
            ElseStatements = elseStatements;
            // The condition must convert to bool; the span is not set here, since the parser sets
            // it for every statement.
            condition.CheckConvertTo(typeof(bool));
        }

        /// <summary>
        /// The IF itself first, then every statement of the THEN part and then of the ELSE part,
        /// through the Statement helpers.
        /// </summary>
        public override void GetAllStatements(IList list)
        {
            list.Add(this);
            GetAllStatements(list, ThenStatements);
            GetAllStatements(list, ElseStatements);
        }

        /// <summary>
        /// The condition first, then the expressions of the THEN and ELSE statements in order.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            Condition.GetAllExpressions(list);
            GetAllExpressions(ThenStatements, list);
            GetAllExpressions(ElseStatements, list);
        }
    }

    /// <summary>
    /// A lone ';' in the text produces one.
    /// </summary>
    public sealed class Nop : Statement
    {
    }

    /// <summary>EXIT WHILE</summary>
    public sealed class ExitWhile : Statement
    {
    }
}
