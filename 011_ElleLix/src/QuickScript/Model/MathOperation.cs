namespace ElleLix.QuickScript.Model
{
  public abstract class MathOperation : Binary
  {
    /// <summary>
    /// A delegate for calculating mathematical operations.
    /// </summary>
    public delegate double MathFunction(double left, double right);

    /// <summary>
    /// Initializes a new instance of the <see cref="MathOperation"/> class.
    /// </summary>
    /// <param name="leftOperand">The left operand.</param>
    /// <param name="rightOperand">The right operand.</param>
    public MathOperation(Expression leftOperand, Expression rightOperand)
      : base(leftOperand, rightOperand, typeof(double))
    {
      // Both operands must be convertible to double, because the result is always computed as
      // double regardless of the operand types.
      leftOperand.CheckConvertTo(typeof(double));
      rightOperand.CheckConvertTo(typeof(double));
    }

    /// <summary>
    /// Gets the function that calculates the operation.
    /// </summary>
    /// <value>The function.</value>
    public abstract MathFunction Function { get; }

    /// <summary>
    /// Calculates the specified operation.
    /// </summary>
    /// <returns>
    /// the result of the operation as a double.
    /// </returns>
    public override double GetDouble()
    {
      // The left operand is evaluated before the right.
      return Function(LeftOperand.GetDouble(), RightOperand.GetDouble());
    }
  }
}
