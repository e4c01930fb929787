/*
 * Addition picks its method by operand types, refuses two DateTime operands and computes through a
 * single shared delegate to QuickMath.Add.
 */
using System;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{
  /// <summary>
  /// Addition operator
  /// </summary>
  public sealed class Addition : AddOrSubtract
  {
    public Addition(Expression leftOperand, Expression rightOperand) :
    base(leftOperand, rightOperand, AddOrSubtract.GetMethod("Add", leftOperand.Type, rightOperand.Type))
    {
      // The check reads the operands stored by the base constructor, after the Add method was
      // already chosen.
      if (LeftOperand.Type == typeof(DateTime) && RightOperand.Type == typeof(DateTime))
      {
        Error("Cannot add Time to a Time");
      }
    }

    /// <summary>
    /// Call ElleLix.QuickScript.Runtime.QuickMath.Add.
    /// </summary>
    /// <value>The function.</value>
    public override MathOperation.MathFunction Function
    {
      get { return Func; }
    }

    /// <summary>
    /// Built once and shared by every instance.
    /// </summary>
    private static readonly MathOperation.MathFunction Func = new MathOperation.MathFunction(QuickMath.Add);
  }
}
