using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to an shiftRight operation on two integers
    /// </summary>
    public sealed class ShiftRight : Bitwise
    {
        /// <summary>
        /// Shift right on two integer operands; the evaluation lives in QuickBits.ShiftRight.
        /// </summary>
        public ShiftRight(Expression leftOperand, Expression rightOperand)
            : base(leftOperand, rightOperand)
        {
        }

        public override BitwiseFunction Function { get { return Func; } }
        /// <summary>
        /// Cached once per type so every instance hands out the same delegate.
        /// </summary>
        static readonly BitwiseFunction Func = QuickBits.ShiftRight;
    }
}
