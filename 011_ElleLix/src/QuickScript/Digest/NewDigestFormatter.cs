/*
 * Adds three model nodes: a bare return statement, a constant typed double that holds its value,
 * and a logical And.
 */
namespace ElleLix.QuickScript.Digest
{
    public class Return : Model.Statement {

        public Return() {}
    }

    public class ConstantDouble : Model.Constant {
        public double Value;

        public ConstantDouble( double value ) : base (typeof(double)) {
            Value = value;
        }
    }

    public class And : Model.Binary {
        /// <summary>
        /// Each operand goes through Coerce.ChangeType to bool before it reaches the base Binary
        /// node, whose result type is also bool.
        /// </summary>
        public And( Model.Expression left, Model.Expression right ) : 
            base ( Coerce.ChangeType(left, typeof(bool)), Coerce.ChangeType(right, typeof(bool)), typeof(bool) ) {
        
        }
    }
}
