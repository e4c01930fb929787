using System;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{
  public abstract class Comparison : Binary
  {
    protected delegate bool CompareDoublesFunction(double left, double right);

    /// <summary>
    /// Initializes a new instance of the <see cref="Comparison"/> class.
    /// </summary>
    /// <param name="leftOperand">The left operand.</param>
    /// <param name="rightOperand">The right operand.</param>
    public Comparison(Expression leftOperand, Expression rightOperand)
      : base(leftOperand, rightOperand, typeof(bool))
    {
    }

    /// <summary>
    /// Subclasses supply only the double comparison, while GetDouble stays sealed.
    /// </summary>
    protected abstract CompareDoublesFunction CompareDoubles { get; }

    /// <summary>
    /// Gets the double value of the expression.
    /// </summary>
    /// <returns>the double;</returns>
    public sealed override double GetDouble()
    {
      // Maps the boolean result to 1 or 0, so comparisons can take part in numeric expressions.
      return CompareDoubles(LeftOperand.GetDouble(), RightOperand.GetDouble()) ? 1 : 0;
    }
  }

  public class Equal : Comparison
  {
    public Equal(Expression leftOperand, Expression rightOperand)
      : base(leftOperand, rightOperand)
    {
    }

    protected override CompareDoublesFunction CompareDoubles
    {
      get { return Func; }
    }

    /// <summary>
    /// A shared delegate, so no allocation happens per instance.
    /// </summary>
    private static readonly CompareDoublesFunction Func = new CompareDoublesFunction(QuickCompare.Equal);
  }
}
