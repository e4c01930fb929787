using System;
using System.Collections;

namespace ElleLix.QuickScript.Model
{
  /// <summary>
  /// Implements expression with a single operand.
  /// </summary>
  public abstract class Unary : Expression
  {
    /// <summary>
    /// The operand of the unary 
    /// </summary>
    public readonly Expression Expression;

    /// <summary>
    /// Initializes a new instance of the <see cref="Unary"/> class.
    /// </summary>
    /// <param name="expression">The operand.</param>
    /// <param name="type">The type of the expression.</param>
    protected Unary(Expression expression, Type type)
      : base(type)
    {
      Expression = expression;
    }

    /// <summary>
    /// true if you can call GetDouble.
    /// </summary>
    /// <value></value>
    public override bool CanGetDouble
    {
      // Delegates to the operand, so a unary wrapper adds no conversion of its own.
      get { return Expression.CanGetDouble; }
    }

    /// <summary>
    /// Gets the list of all expressions.
    /// </summary>
    /// <param name="list">The list.</param>
    public override void GetAllExpressions(IList list)
    {
      // The parent is added before its operand, giving a pre-order list.
      list.Add(this);
      Expression.GetAllExpressions(list);
    }
  }
}
