/*
 * Exponent operation whose Function is one shared delegate to QuickMath.Pow; its constructor
 * passes "**" to NoStrings.
 */
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{

	public sealed class Power : MathOperation
	{
		public override MathFunction Function
		{
			get
			{
				return Func;
			}
		}

		private static readonly MathFunction Func = new MathFunction(QuickMath.Pow);
		public Power(Expression leftOperand, Expression rightOperand)
			: base(leftOperand, rightOperand)
		{
			NoStrings("**");
		}
	}
}
