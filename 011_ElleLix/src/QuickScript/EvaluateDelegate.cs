/*
 * Lets expression nodes call a static method through a typed delegate instead of reflection.
 * DelegateSeed stores a delegate type name and a MemberInfoSeed, so the pairing can be written to
 * and read from a binary stream, and it builds the delegate lazily on first use. EvaluateDelegate
 * evaluates the argument list and hands the values to a subclass. Each subclass declares one
 * private delegate signature and casts the cached delegate to it. The static MethodInfo of each
 * signature's Invoke is what candidate methods are compared against with Matches.
 */
using System;
using System.IO;
using System.Reflection;
using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
    [Serializable()]
    sealed class DelegateSeed
    {
        /// <summary>
        /// Built on first access to Delegate and not serialized, so a loaded or deserialized seed
        /// creates it once on demand.
        /// </summary>
        [NonSerialized]
        Delegate DelegateProperty;  // Optimization to avoid loading assembly multiple times
        readonly String DelegateType;         // Full name of enclosing type (or possibly closed generic type?)  See Delegate class
        readonly MemberInfoSeed MemberInfoSeed;

        public void Save(BinaryWriter bw)
        {
            MyStringWriter.Write(DelegateType);
            MemberInfoSeed.Save(bw);
        }

        public DelegateSeed(BinaryReader br)
        {
            DelegateType = MyStringReader.Read();
            MemberInfoSeed = MemberInfoSeed.Create(br);
        }


        /// <summary>
        /// Only the full name of the delegate type is kept, so that type must be resolvable again
        /// by Type.GetType from the name alone.
        /// </summary>
        public DelegateSeed(Type delegateType, MemberInfo memberInfo)
        {
            DelegateType = delegateType.FullName;
            MemberInfoSeed = MemberInfoSeed.Create(memberInfo);
        }

        public Delegate Delegate
        {
            get
            {
                // Resolving MethodInfo may load the assembly and search the member the first time.
                // CreateDelegate is given no target, so the method has to be static and match the
                // delegate's signature.
                if (DelegateProperty == null)
                    DelegateProperty = Delegate.CreateDelegate(Type.GetType(DelegateType), MemberInfoSeed.MethodInfo);

                return DelegateProperty;
            }
        }
    }


    [Serializable()]
    abstract class EvaluateDelegate : EvaluateBase
	{
        protected readonly DelegateSeed DelegateSeed;
		/// <summary>
		/// Each entry is either a raw constant value or an IScriptExpression that is evaluated at
		/// call time.
		/// </summary>
		private readonly Object[] Args;

        public EvaluateDelegate(BinaryReader br)
        {
            DelegateSeed = new DelegateSeed(br);
            int argCount = br.ReadInt32();
            Args = new object[argCount];
            for (int i = 0; i < argCount; i++)
            {
                IScriptExpression expr = ExpressionLoader.Load(br);
                // Constant arguments are evaluated once here, with a null runtime, and stored as
                // plain values so that Evaluate does not walk them again.
                Args[i] = expr.IsConstant ? expr.Evaluate(null).Value : expr;
            }
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            DelegateSeed.Save(bw);

            bw.Write(Args.Length);
            foreach (object obj in Args)
            {
                // Raw values are wrapped in an EvaluateConstant so the loader reads every argument
                // back as an expression, which the reading constructor then turns back into a
                // value.
                if (obj is EvaluateBase)
                    ((EvaluateBase)obj).Save(bw);
                else
                    new EvaluateConstant(obj).Save(bw);
            }
        }

        public EvaluateDelegate(MethodInfo mi, object[] args, Type delegateType)
        {
            DelegateSeed = new DelegateSeed(delegateType, mi);
            Args = args;
        }


        /// <summary>
        /// Argument qualities are discarded and only the values are passed on. The result is built
        /// with the single-argument ValueAndQuality constructor.
        /// </summary>
        public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
		{
            // Evaluate all of the args
			Object[] args = new Object[this.Args.Length];
            int i = 0;
            foreach(Object arg in Args)
            {
                args[i++] = (arg is IScriptExpression)
                    ? ((IScriptExpression)arg).Evaluate(rmr).Value
                    : arg;
            }

            return new ValueAndQuality(Evaluate(args));
		}

        protected abstract Object Evaluate(Object[] args);

        #region Helpers
        /// <summary>
        /// Compares the return type and the parameter types position by position; parameter names
        /// are not checked. For example, Math.Sqrt (Double to Double) matches the Invoke of a
        /// Double(Double) delegate but not that of Double(Double, Double).
        /// </summary>
        public static bool Matches(MethodInfo mi1, MethodInfo mi2)
        {
            if (mi1.ReturnType != mi2.ReturnType)
                return false;

            ParameterInfo[] pis1 = mi1.GetParameters();
            ParameterInfo[] pis2 = mi2.GetParameters();

            if (pis1.Length != pis2.Length)
                return false;

            for (int i = 0; i < pis1.Length; i++)
            {
                if (pis1[i].ParameterType != pis2[i].ParameterType)
                    return false;
            }

            return true;
        }

        protected Delegate Function
        {
            get
            {
                return DelegateSeed.Delegate;
            }
        }

        /// <summary>
        /// A delegate's Invoke method carries its signature, giving Matches a MethodInfo to compare
        /// against.
        /// </summary>
        protected static MethodInfo GetMethodInfo( System.Type delegateType)
        {
            return delegateType.GetMethod("Invoke");
        }
        #endregion
	}



    [Serializable()]
    sealed class EvaluateDelegate1 : EvaluateDelegate
    {
        /// <summary>
        /// Signature for parameterless static methods returning int; the argument array is ignored
        /// at call time.
        /// </summary>
        private delegate int MyDelegate();
        public static readonly MethodInfo MethodInfo = GetMethodInfo(typeof(MyDelegate));


        /// <summary>
        /// Initializes a new instance of the EvaluateDelegate1 class.
        /// </summary>
        public EvaluateDelegate1(BinaryReader br)
            : base(br)
        {
        }



        /// <summary>
        /// Initializes a new instance of the EvaluateDelegate1 class.
        /// </summary>
        public EvaluateDelegate1(MethodInfo mi, object[] args)
            : base(mi, args, typeof(MyDelegate))
        {
        }

        protected override object Evaluate(object[] args)
        {
            return ((MyDelegate)Function)();
        }
    }



    [Serializable()]
    sealed class EvaluateDelegate2 : EvaluateDelegate
    {
        private delegate Double MyDelegate();

        public static readonly MethodInfo MethodInfo = GetMethodInfo(typeof(MyDelegate));


        public EvaluateDelegate2(BinaryReader br) : base(br)
        {
        }

        public EvaluateDelegate2(MethodInfo mi, object[] args) : base(mi, args, typeof(MyDelegate))
        {
        }

        protected override object Evaluate(object[] args)
        {
            return ((MyDelegate)Function)();
        }
    }



    [Serializable()]
    sealed class EvaluateDelegate3 : EvaluateDelegate
    {
        private delegate Double MyDelegate(Double arg1);

        public static readonly MethodInfo MethodInfo = GetMethodInfo(typeof(MyDelegate));


        public EvaluateDelegate3(BinaryReader br) : base(br)
        {
        }

        public EvaluateDelegate3(MethodInfo mi, object[] args) : base(mi, args, typeof(MyDelegate))
        {
        }

        protected override object Evaluate(object[] args)
        {
            // args[0] is converted to double at call time, since a stored constant may still be of
            // another numeric type.
            return ((MyDelegate)Function)(QuickConvert.ToDouble(args[0]));
        }
    }



    [Serializable()]
    sealed class EvaluateDelegate4 : EvaluateDelegate
    {
        private delegate Double MyDelegate(Double arg1, Double arg2);

        public static readonly MethodInfo MethodInfo = GetMethodInfo(typeof(MyDelegate));

        public EvaluateDelegate4(BinaryReader br) : base(br)
        {
        }

        public EvaluateDelegate4(MethodInfo mi, object[] args) : base(mi, args, typeof(MyDelegate))
        {
        }

        protected override object Evaluate(object[] args)
        {
            return ((MyDelegate)Function)(QuickConvert.ToDouble(args[0]), QuickConvert.ToDouble(args[1]));
        }
    }



    [Serializable()]
    sealed class EvaluateDelegate5 : EvaluateDelegate
    {
        private delegate int MyDelegate(int arg1, int arg2);

        public static readonly MethodInfo MethodInfo = GetMethodInfo(typeof(MyDelegate));

        /// <summary>
        /// Initializes a new instance of the EvaluateDelegate5 class.
        /// </summary>
        public EvaluateDelegate5(BinaryReader br)
            : base(br)
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the EvaluateDelegate5 class.
        /// </summary>
        public EvaluateDelegate5(MethodInfo mi, object[] args)
            : base(mi, args, typeof(MyDelegate))
        {
        }

        protected override object Evaluate(object[] args)
        {
            // Both arguments are converted to Int32 before the call.
            return ((MyDelegate)Function)(QuickConvert.ToInt32(args[0]), QuickConvert.ToInt32(args[1]));
        }
    }
}
