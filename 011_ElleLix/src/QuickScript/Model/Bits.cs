/*
 * Operator nodes on the Expression hierarchy. ShiftLeft hands QuickBits.ShiftLeft to its Bitwise
 * base through one shared static delegate. Logical sets a bool result type and checks at
 * construction that both operands convert to bool. Complement sets an int result type, checks that
 * its operand converts to int, and truncates the operand's double before inverting its bits, so
 * 5.7 becomes 5 and yields -6.
 */
namespace ElleLix.QuickScript.Model
{
    using System;
	using ElleLix.QuickScript.Runtime;
	using ElleLix.Scripting;

    #region ShiftLeft

    public sealed class ShiftLeft : Bitwise
    {
		static readonly BitwiseFunction	Func = new BitwiseFunction(QuickBits.ShiftLeft);

        public ShiftLeft(Expression leftOperand, Expression rightOperand) : base(leftOperand, rightOperand)
        {}

		public override BitwiseFunction Function
		{ get { return Func; } }
    }
    
    #endregion
    #region class Logical

    public abstract class Logical : Binary
    {
        public Logical(Expression leftOperand, Expression rightOperand)
            : base(leftOperand, rightOperand, typeof(bool))
        {
            leftOperand.CheckConvertTo(typeof(bool));
            rightOperand.CheckConvertTo(typeof(bool));
        }
    }

    #endregion
    #region Complement

    public sealed class Complement : Unary
    {
        public Complement(Expression expression) : base(expression, typeof(int))
        {
            expression.CheckConvertTo(typeof(int));
        }

        public override double GetDouble()
        {
            return ~(int)Expression.GetDouble();
        }
    }
    
    #endregion
}
