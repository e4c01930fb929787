/*
 * Multiplication checks its operands and computes through one shared delegate to
 * QuickMath.Multiply, which the base GetDouble applies to both operand values.
 */
using System;
using ElleLix.QuickScript.Digest;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{
  /// <summary>
  /// Multiplication operator
  /// </summary>
  public sealed class Multiplication : MathOperation
  {
    public Multiplication(Expression leftOperand, Expression rightOperand)
      : base(leftOperand, rightOperand)
    {
      // This runs after the base constructor has checked that both operands convert to double.
      NoStrings("*");
    }

    /// <summary>
    /// Call ElleLix.QuickScript.Runtime.QuickMath.Multiply.
    /// </summary>
    /// <value>The function.</value>
    public override MathFunction Function
    {
      get { return Func; }
    }

    private static readonly MathFunction Func = new MathFunction(QuickMath.Multiply);
  }
}
