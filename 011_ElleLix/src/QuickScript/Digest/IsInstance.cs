/*
 * Expression node that stores an operand expression and a Type, and passes bool to its base as the
 * node's result type; it has no evaluation logic of its own.
 */
namespace ElleLix.QuickScript.Digest
{
	using System;
	using ElleLix.QuickScript.Model;
	using ElleLix.QuickScript.Runtime;

    #region class IsInstance

    public class IsInstance : Expression
    {
        public readonly Expression	Expression;
        public readonly Type		BaseType;

        public IsInstance(Expression expression, Type baseType) : base(typeof(bool))
        {
            Expression = expression;
            BaseType = baseType;
        }
    }

    #endregion
}
