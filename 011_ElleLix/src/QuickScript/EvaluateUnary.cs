/*
 * Single-operand script nodes. EvaluateUnary evaluates its one sub-expression and passes the value
 * to a subclass hook while keeping the operand's quality unchanged; EvaluateComplement uses this
 * for bitwise complement. EvaluateNot derives from EvaluateBase directly so it can fold quality
 * into its boolean result. Both kinds save and load only their single operand expression.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
	[Serializable()]
	abstract class EvaluateUnary : EvaluateBase
	{
        protected readonly IScriptExpression Expression;

        public EvaluateUnary(BinaryReader br)
        {
            Expression = ExpressionLoader.Load(br);
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            Expression.Save(bw);
        }

        public EvaluateUnary(IScriptExpression expression)
        {
            Expression = expression;
        }


		/// <summary>
		/// The quality passes through unchanged; only the value is transformed by the hook.
		/// </summary>
		public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
		{
            ValueAndQuality value = Expression.Evaluate(rmr);
            return new ValueAndQuality(Evaluate(value.Value), value.Quality);
		}

		protected abstract object Evaluate(object o);
	}



    [Serializable()]
    sealed class EvaluateComplement : EvaluateUnary
    {
        /// <summary>
        /// Initializes a new instance of the EvaluateComplement class.
        /// </summary>
        public EvaluateComplement(BinaryReader br)
            : base(br)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EvaluateComplement class.
        /// </summary>
        public EvaluateComplement(IScriptExpression expression)
            : base(expression)
        {
        }


        protected override object Evaluate(object o)
        {
            // The operand must be a boxed int; for example, 5 gives -6 and 0 gives -1.
            return ~(int)o;
        }
    }


    [Serializable()]
    sealed class EvaluateNot : EvaluateBase
    {
        readonly IScriptExpression Expression;

        /// <summary>
        /// Initializes a new instance of the EvaluateNot class.
        /// </summary>
        public EvaluateNot(BinaryReader br)
        {
            Expression = ExpressionLoader.Load(br);
        }


        /// <summary>
        /// Initializes a new instance of the EvaluateNot class.
        /// </summary>
        public EvaluateNot(IScriptExpression expression)
        {
            Expression = expression;
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            Expression.Save(bw);
        }


        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality value = Expression.Evaluate(rmr);
            // The result is true only when the operand's quality is acceptable and its value
            // converts to false. A bad-quality false operand therefore yields false rather than
            // true, and the quality is passed through unchanged.
            return new ValueAndQuality(QuickQuality.IsAcceptableQuality(value.Quality)  &&  !QuickConvert.ToBoolean(value.Value), value.Quality);
        }
    }
}
