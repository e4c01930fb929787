using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to one object being less than or equal to another.
    /// </summary>
    public class LessThanOrEqual : Comparison
    {
        /// <summary>
        /// Less-than-or-equal; the numeric comparison is done by QuickCompare.LessThanOrEqual.
        /// </summary>
        public LessThanOrEqual(Expression leftOperand, Expression rightOperand)
            : base(leftOperand, rightOperand) 
        { 
        }

        /// <summary>
        /// The shared static delegate avoids allocating one per node.
        /// </summary>
        protected override CompareDoublesFunction CompareDoubles { get { return Func; } }
        static readonly CompareDoublesFunction Func = QuickCompare.LessThanOrEqual;
    }
}
