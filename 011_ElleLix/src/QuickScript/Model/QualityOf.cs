using System.Collections;
using ElleLix.Scripting;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to the quality of an ExternalReference.
    /// </summary>
    public sealed class QualityOf : Expression
    {
        public readonly Expression Expression;

        /// <summary>
        /// Always typed DataQuality, whatever the operand type.
        /// </summary>
        public QualityOf(Expression expression)
            : base(typeof(DataQuality))
        {
            Expression = expression;
        }

        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            Expression.GetAllExpressions(list);
        }
    }
}
