using System;
using System.Collections;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// For Next Statement
    /// <example>
    /// <code>
    /// DESCENDING = .FALSE.
    /// WRITE CHANGELIST LINE (G_SOH+" Sorting Array Function             "+G_STX)
    /// WRITE CHANGELIST LINE ("Sorting Temperature Array")
    /// IF(DESCENDING) THEN
    /// 	WRITE CHANGELIST LINE ("Sorting in Descending order")
    /// ELSE
    /// 	WRITE CHANGELIST LINE ("Sorting in Ascending order")
    /// ENDIF
    /// WRITE CHANGELIST LINE (G_SOH+G_STX)
    /// WRITE CHANGELIST LINE ("Initial values of Temperature Array")
    /// ASORTLISTSIZE = 10
    /// FOR MM=1 TO ASORTLISTSIZE ! Initialize data
    /// 	Temperature(MM) = ASORTLISTSIZE-MM
    /// ENDFOR
    /// FOR MM=1 TO ASORTLISTSIZE
    /// 	WRITE CHANGELIST LINE ("Temperature("+MM+")="+Temperature(MM))
    /// ENDFOR
    /// </code>		
    /// </example>
    /// </summary>
    public sealed class ForNext : Statement
    {
        public readonly Variable Variable;
        public readonly Expression Start;
        public readonly Expression End;
        public readonly Expression Step;
        public readonly IList Statements;

        public ForNext(Variable variable, Expression start, Expression end, Expression step, IList statements)
        {
            Variable = variable;
            Start = start;
            End = end;
            Step = step;
            Statements = statements;

            // Step is optional; an ExternalReference step is let through because its type is only
            // known at run time.
            if (step != null && !Binder.IsNumber(step.Type) && step.Type != typeof(ExternalReference))
            {
                Error(step, "Value must be numeric");
            }

            // Start and end must convert to double, so every loop bound is compared as a floating
            // value.
            start.CheckConvertTo(typeof(double));
            end.CheckConvertTo(typeof(double));
        }

        /// <summary>
        /// The loop itself goes in before its body, giving the list outer-to-inner order.
        /// </summary>
        public override void GetAllStatements(IList list)
        {
            list.Add(this);
            GetAllStatements(list, Statements);
        }

        /// <summary>
        /// Expressions are gathered in the order start, end, step, then body; a null step adds
        /// nothing.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            Start.GetAllExpressions(list);
            End.GetAllExpressions(list);
            if (Step != null)
            {
                Step.GetAllExpressions(list);
            }
            GetAllExpressions(Statements, list);
        }

    }
}
