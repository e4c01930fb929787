using System;
using System.Collections;
using ElleLix.QuickScript.Model;


namespace ElleLix.QuickScript.Digest {
    /// <summary>Represents a cast inserted by the type checker</summary>
    public class Cast : Unary {
        /// <summary>
        /// The checker's conversions become explicit nodes, so code generation can emit the
        /// conversion at this point.
        /// </summary>
        public Cast( Expression expression, Type toType ) : base (expression, toType) {}
    }

    /// <summary>Represents an unbox operator inserted by the type checker</summary>
    public class Unbox : Unary {
        public Unbox( Expression expression, Type toType ) : base(expression, toType) {}
    }

    /// <summary>Represents a push expression inserted by the type checker</summary>
    public class PushStatement : Statement {
        public readonly Expression Expression;

        public PushStatement( Expression expression ) {
            Expression = expression;
        }
    }

    /// <summary>
    /// An expression whose statements run before its value is produced. The caller supplies the
    /// resulting type.
    /// </summary>
    public class PushExpression : Expression {
        public readonly IList Statements;

        public PushExpression( IList statements, Type type ) : base(type) {
            Statements = statements;
        }
    }

    public class IIF : Expression {
        public readonly Expression Condition;
        public readonly Expression ThenExpression;
        public readonly Expression ElseExpression;
        
        public IIF( Expression condition, Expression thenExpression, Expression elseExpression, Type type ) : base(type) {
            // Only the condition is coerced to bool. The branches keep their own types, and the
            // caller supplies the type of the whole IIF.
            Condition = Coerce.ChangeType( condition, typeof(bool));
            ThenExpression = thenExpression;
            ElseExpression = elseExpression;
        }
    }

    /// <summary>Insert a call to Clock.CheckForTimeOut( ) in a loop.</summary>
    public class CheckForTimeout : Statement {
    }

}
