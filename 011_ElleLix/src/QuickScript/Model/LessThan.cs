using System;
using ElleLix.QuickScript.Runtime;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to one object being less than another 
    /// </summary>
    public class LessThan : Comparison
    {
        /// <summary>
        /// Strict less-than via QuickCompare.LessThan.
        /// </summary>
        public LessThan(Expression leftOperand, Expression rightOperand) : base(leftOperand, rightOperand) { }

        protected override Comparison.CompareDoublesFunction CompareDoubles { get { return Func; } }
        static readonly CompareDoublesFunction Func = QuickCompare.LessThan;
    }
}
