/*
 * Binary script expression nodes. Each node holds a left and a right sub-expression, evaluates
 * both against the runtime reference manager, and combines their values and data qualities.
 * EvaluateBinary supplies the shared evaluation and serialization. Subclasses either override only
 * the value hook Evaluate(object, object), as addition, subtraction and delegate-backed operators
 * do, or replace the whole Evaluate to treat quality differently, as comparisons, And and Or do. A
 * node is rebuilt from a BinaryReader in exactly the order SaveFields writes it: left operand,
 * then right operand, then any subclass fields.
 */
using System;
using System.IO;

using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
	/// <summary>
	/// Base for two-operand nodes; the operands are set once at construction and are never
	/// replaced.
	/// </summary>
	[Serializable()]
	abstract class EvaluateBinary : EvaluateBase
	{
        protected readonly IScriptExpression Left;
        protected readonly IScriptExpression Right;


        /// <summary>
        /// Reads the left operand before the right, matching SaveFields. A subclass that writes
        /// extra fields reads them in its own constructor body, which runs after this one.
        /// </summary>
        public EvaluateBinary(BinaryReader br)
        {
            Left = ExpressionLoader.Load(br);
            Right = ExpressionLoader.Load(br);
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            Left.Save(bw);
            Right.Save(bw);
        }

        public EvaluateBinary(IScriptExpression left, IScriptExpression right)
		{
			Left = left;
			Right = right;
		}


        /// <summary>
        /// Both operands are always evaluated, left then right, with no short circuit. The value
        /// comes from the subclass hook. The quality is the worse of the two qualities, so one poor
        /// operand degrades the whole result.
        /// </summary>
        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality left = Left.Evaluate(rmr);
            ValueAndQuality right = Right.Evaluate(rmr);
            object value = Evaluate(left.Value, right.Value);
            DataQuality quality = QuickQuality.WorseQuality(left.Quality, right.Quality);
            return new ValueAndQuality(value, quality);
		}

		/// <summary>
		/// Default hook returning null; a subclass that relies on the shared Evaluate above must
		/// override it to produce a value.
		/// </summary>
		protected virtual object Evaluate(object left, object right)
		{
			return null;
		}
	}


    [Serializable()]
    sealed class EvaluateAddition : EvaluateBinary
    {
        /// <summary>
        /// Initializes a new instance of the EvaluateAddition class.
        /// </summary>
        public EvaluateAddition(BinaryReader br)
            : base(br)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EvaluateAddition class.
        /// </summary>
        public EvaluateAddition(IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
        }


        protected override object Evaluate(object left, object right)
        {
            return QuickMath.Add(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateSubtraction : EvaluateBinary
    {
        /// <summary>
        /// Initializes a new instance of the EvaluateSubtraction class.
        /// </summary>
        public EvaluateSubtraction(BinaryReader br)
            : base(br)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EvaluateSubtraction class.
        /// </summary>
        public EvaluateSubtraction(IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
        }

        protected override object Evaluate(object left, object right)
        {
            return QuickMath.Subtract(left, right);
        }
    }


    /// <summary>
    /// An arithmetic or bitwise operator (* / MOD ** &amp; | ^ SHL SHR) through its model delegate, whose
    /// operands are converted to double or int at call time.
    /// </summary>
    [Serializable()]
    sealed class EvaluateOperator : EvaluateBinary
    {
        /// <summary>
        /// Names the operator's model method by its delegate type and member, so the node can be
        /// written out and turned back into a callable delegate after loading.
        /// </summary>
        readonly DelegateSeed DelegateSeed;

        public EvaluateOperator(BinaryReader br)
            : base(br)
        {
            // Read after the base operands because SaveFields writes the base fields first.
            DelegateSeed = new DelegateSeed(br);
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            base.SaveFields(bw);
            DelegateSeed.Save(bw);
        }

        public EvaluateOperator(Delegate function, IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
            // Only the delegate's type and method are kept, and the delegate is later rebuilt from
            // the method alone without a target object.
            DelegateSeed = new DelegateSeed(function.GetType(), function.Method);
        }

        protected override object Evaluate(object left, object right)
        {
            // The delegate must be either a MathFunction or a BitwiseFunction, because anything
            // that is not the first is cast to the second. For example, operands 7 and 2 reach a
            // math operation as 7.0 and 2.0 and a bitwise operation as 7 and 2.
            Delegate function = DelegateSeed.Delegate;
            if (function is Model.MathOperation.MathFunction)
                return ((Model.MathOperation.MathFunction)function)(QuickConvert.ToDouble(left), QuickConvert.ToDouble(right));
            return ((Model.Bitwise.BitwiseFunction)function)(QuickConvert.ToInt32(left), QuickConvert.ToInt32(right));
        }
    }


    [Serializable()]
    abstract class EvaluateComparison : EvaluateBinary
    {

        /// <summary>
        /// Initializes a new instance of the EvaluateComparison class.
        /// </summary>
        public EvaluateComparison(BinaryReader br)
            : base(br)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EvaluateComparison class.
        /// </summary>
        public EvaluateComparison(IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
        }

        /// <summary>
        /// The comparison result is forced to false when either operand's quality is not
        /// acceptable. For example, 3 &lt; 5 with a bad-quality right operand yields false. The
        /// reported quality is still the worse of the two, exactly as in the base Evaluate.
        /// </summary>
        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality left = Left.Evaluate(rmr);
            ValueAndQuality right = Right.Evaluate(rmr);
            bool value = Compare(left.Value, right.Value) &&
                QuickQuality.IsAcceptableQuality(left.Quality) &&
                QuickQuality.IsAcceptableQuality(right.Quality);

            DataQuality quality = QuickQuality.WorseQuality(left.Quality, right.Quality);
            return new ValueAndQuality(value, quality);
        }

        /// <summary>
        /// Receives only the raw operand values; quality is handled by Evaluate above.
        /// </summary>
        protected abstract bool Compare(Object left, Object right);
    }

    [Serializable()]
    sealed class EvaluateLessThan : EvaluateComparison
    {
        public EvaluateLessThan(BinaryReader br) : base(br)
        {
        }

        public EvaluateLessThan(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.LessThan(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateGreaterThan : EvaluateComparison
    {
        public EvaluateGreaterThan(BinaryReader br) : base(br)
        {
        }

        public EvaluateGreaterThan(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.GreaterThan(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateLessThanOrEqual : EvaluateComparison
    {
        public EvaluateLessThanOrEqual(BinaryReader br) : base(br)
        {
        }

        public EvaluateLessThanOrEqual(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.LessThanOrEqual(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateGreaterThanOrEqual : EvaluateComparison
    {
        public EvaluateGreaterThanOrEqual(BinaryReader br) : base(br)
        {
        }


        public EvaluateGreaterThanOrEqual(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.GreaterThanOrEqual(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateEqual : EvaluateComparison
    {
        public EvaluateEqual(BinaryReader br) : base(br)
        {
        }


        public EvaluateEqual(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.Equal(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateNotEqual : EvaluateComparison
    {
        public EvaluateNotEqual(BinaryReader br) : base(br)
        {
        }


        public EvaluateNotEqual(IScriptExpression left, IScriptExpression right) : base(left, right)
        {
        }

        protected override bool Compare(object left, object right)
        {
            return QuickCompare.NotEqual(left, right);
        }
    }


    [Serializable()]
    sealed class EvaluateOr : EvaluateBinary
    {
        public EvaluateOr(BinaryReader br)
            : base(br)
        {
        }

        public EvaluateOr(IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
        }

        /// <summary>
        /// The right operand is skipped only when the left is true with Good quality. In every
        /// other case both operands are evaluated, and OrQuality derives the quality from both
        /// values and both qualities.
        /// </summary>
        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality left = Left.Evaluate(rmr);
            // The left value is coerced to boolean, so non-boolean operands follow QuickConvert's
            // conversion rules.
            bool leftValue = QuickConvert.ToBoolean(left.Value);
            DataQuality leftQuality = left.Quality;

            // Optimize short circuit, just one quality to check now
            if (leftValue  &&  leftQuality == DataQuality.Good)
                return new ValueAndQuality(true, DataQuality.Good);

            ValueAndQuality right = Right.Evaluate(rmr);
            bool rightValue = QuickConvert.ToBoolean(right.Value);

            bool value = leftValue || rightValue;
            DataQuality quality = QuickQuality.OrQuality(leftValue, leftQuality, rightValue, right.Quality);
            return new ValueAndQuality(value, quality);
        }
    }


    [Serializable()]
    sealed class EvaluateAnd : EvaluateBinary
    {
        public EvaluateAnd(BinaryReader br)
            : base(br)
        {
        }

        public EvaluateAnd(IScriptExpression left, IScriptExpression right)
            : base(left, right)
        {
        }

        /// <summary>
        /// Mirror of EvaluateOr. A false left operand with Good quality settles the result as
        /// false, with Good quality, without evaluating the right operand at all; any other left
        /// operand leads to both sides being combined by AndQuality.
        /// </summary>
        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
        {
            ValueAndQuality left = Left.Evaluate(rmr);
            bool leftValue = QuickConvert.ToBoolean(left.Value);
            DataQuality leftQuality = left.Quality;

            // Optimize short circuit, just one quality to check now
            if (!leftValue  &&  leftQuality == DataQuality.Good)
                return new ValueAndQuality(false, DataQuality.Good);

            ValueAndQuality right = Right.Evaluate(rmr);
            bool rightValue = QuickConvert.ToBoolean(right.Value);

            bool value = leftValue && rightValue;
            DataQuality quality = QuickQuality.AndQuality(leftValue, leftQuality, rightValue, right.Quality);
            return new ValueAndQuality(value, quality);
        }
    }
}
