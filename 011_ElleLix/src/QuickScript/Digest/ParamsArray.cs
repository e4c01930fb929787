using System;
using System.Collections;
using ElleLix.QuickScript.Model;

namespace ElleLix.QuickScript.Digest
{
  /// <summary>
  /// Arguments are stored as given, not copied, so later changes to the list are visible here.
  /// </summary>
  public sealed class ParamsArray : Expression
  {
    public readonly IList Arguments;

    public ParamsArray(IList arguments, Type type)
      : base(type)
    {
      // The element or array type comes from the caller and is not derived from Arguments.
      Arguments = arguments;
    }
  }

  /// <summary>
  /// Useful for generating code that passes by reference.
  /// </summary>
  public class ByRef : Unary
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ByRef"/> class. 
    /// </summary>
    /// <param name="expression">The expression.</param>
    public ByRef(Expression expression)
      : base(expression, expression.Type)
    {
    }
  }
}
