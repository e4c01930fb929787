/*
 * Models a loop statement as the statements given to the constructor, stored as the params array
 * itself, in order.
 */
using System.Collections;
namespace ElleLix.QuickScript.Digest
{
    /// <summary>
    /// Represents a Loop statement
    /// </summary>
    public class Loop : ElleLix.QuickScript.Model.Statement
    {
        public readonly IEnumerable Statements;

        public Loop(params Model.Statement[] statements)
        {
            Statements = statements;
        }
    }
}
