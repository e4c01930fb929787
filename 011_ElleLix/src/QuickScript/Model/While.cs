/*
 * A while-loop node whose condition is checked at construction for conversion to bool.
 */
using System.Collections;

namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents a While statement
    /// </summary>
    public sealed class While : Statement
    {
        public readonly Expression Condition;
        public readonly IList Statements;

        public While(Expression condition, IList statements)
        {
            Condition = condition;
            Statements = statements;
            condition.CheckConvertTo(typeof(bool));
        }

        /// <summary>
        /// Adds itself, then the body's nested statements.
        /// </summary>
        public override void GetAllStatements(IList list)
        {
            list.Add(this);
            GetAllStatements(list, Statements);
        }

        /// <summary>
        /// Does not add itself: it adds only the condition's expressions, then the body's.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            Condition.GetAllExpressions(list);
            Statement.GetAllExpressions(Statements, list);
        }
    }
}
