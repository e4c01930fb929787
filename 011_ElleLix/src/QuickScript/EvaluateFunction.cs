/*
 * Calls .NET members from script expressions. MemberInfoSeed identifies a member by assembly name,
 * type name and the member's ToString text, keeps one seed per member in a shared dictionary, and
 * resolves the live MemberInfo on demand through AssemblyLoader. EvaluateFunction.Create
 * pre-evaluates constant arguments and routes static methods whose signature matches an
 * EvaluateDelegate subclass to that node. Everything else becomes an EvaluateFunction, which
 * invokes the method by reflection or through IScriptable2 and then writes by-ref results back
 * into script variables.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ElleLix.Scripting;
using ElleLix.QuickScript.Runtime;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;


namespace ElleLix.QuickScript
{
    [Serializable()]
    sealed class MemberInfoSeed
    {
        /// <summary>
        /// Holds the resolved member. It is set by the MemberInfo constructor or by the MemberInfo
        /// getter, and it is not serialized, so it is looked up again after deserialization.
        /// </summary>
        [NonSerialized()]
        MemberInfo MemberInfoProperty; // Optimization, to avoid reading the file multiple times

        readonly string AssemblyName;   // Full name of containing assembly
        readonly string TypeName;       // Full name of Parent type
        /// <summary>
        /// The member's ToString text, for example "Double Sqrt(Double)". It tells overloads apart
        /// by parameter types and is the string the lookup matches against.
        /// </summary>
        readonly string MemberInfoToString;

        public void Save(BinaryWriter bw)
        {
            MyStringWriter.Write(AssemblyName);
            MyStringWriter.Write(TypeName);
            MyStringWriter.Write(MemberInfoToString);
        }


        // Private helper
        static readonly Dictionary<String, MemberInfoSeed> Dictionary = new Dictionary<string,MemberInfoSeed>();

        /// <summary>
        /// Reads the three strings in the order Save writes them. The cache key is the type name
        /// plus the member text, for example "System.Math.Double Sqrt(Double)". The assembly name
        /// is not part of the key, so a later read with the same key returns the seed created
        /// first.
        /// </summary>
        public static MemberInfoSeed Create(BinaryReader br)
        {
            // Read from binary reader
            String assemblyName = MyStringReader.Read();
            String typeName = MyStringReader.Read();
            String memberInfoToString = MyStringReader.Read();

            string key = typeName + "." + memberInfoToString;

            MemberInfoSeed value = null;
            // The dictionary is static and shared across threads, so lookup and insert happen
            // under one lock, keeping a single seed per key.
            lock(((ICollection)Dictionary).SyncRoot)
            {
                if (!Dictionary.TryGetValue(key, out value))
                {
                    value = new MemberInfoSeed(assemblyName, typeName, memberInfoToString);
                    Dictionary[key] = value;
                }
            }
            return value;
        }

        MemberInfoSeed(String assemblyName, String typeName, String memberInfoToString)
        {
            AssemblyName = assemblyName;
            TypeName = typeName;
            MemberInfoToString = memberInfoToString;
        }

        public static MemberInfoSeed Create(MemberInfo mi)
        {
            // Uses the same key format as the reader overload, built from ReflectedType. A seed
            // created from a MemberInfo and one read from a stream for the same member therefore
            // share one entry.
            string key = mi.ReflectedType.FullName + "." + mi.ToString();
            MemberInfoSeed value = null;
            lock(((ICollection)Dictionary).SyncRoot)
            {
                if (!Dictionary.TryGetValue(key, out value))
                {
                    value = new MemberInfoSeed(mi);
                    Dictionary[key] = value;
                }
            }
            return value;
        }

        /// <summary>
        /// Casts the resolved member, so the caller must ask for the kind that was stored or the
        /// cast throws.
        /// </summary>
        public MethodInfo MethodInfo
        {
            get
            {
                return (MethodInfo)MemberInfo;
            }
        }

        public ConstructorInfo ConstructorInfo
        {
            get
            {
                return (ConstructorInfo)MemberInfo;
            }
        }

        public FieldInfo FieldInfo
        {
            get
            {
                return (FieldInfo)MemberInfo;
            }
        }

        MemberInfoSeed(MemberInfo mi)
        {
            Assembly assembly = mi.ReflectedType.Assembly;
            AssemblyName = assembly.GetName().FullName;
            MemberInfoProperty = mi;
            TypeName = mi.ReflectedType.FullName;

            // MemberInfoToString is set only when the member appears among the public members that
            // GetMembers returns for its reflected type.
            MemberInfo[] miAll = mi.ReflectedType.GetMembers();
            foreach (MemberInfo candidate in miAll)
            {
                if (candidate == mi)
                {
                    MemberInfoToString = mi.ToString();
                    return;
                }
            }
        }

        /// <summary>
        /// On first use, loads the assembly through AssemblyLoader, finds the type, and scans the
        /// type's public members for the first one whose ToString equals the stored text, then
        /// caches it. Throws ApplicationException when either the type or the member is not found.
        /// </summary>
        public MemberInfo MemberInfo
        {
            get
            {
                Assembly assembly = null;
                if (MemberInfoProperty == null)
                {
                    assembly = AssemblyLoader.Load(AssemblyName);
                    Type type = assembly.GetType(TypeName);
                    if (type == null)
                        throw new ApplicationException(String.Format("Type {0} not found in script library {1}.", TypeName, assembly.GetName().Name));


                    MemberInfo[] miAll = type.GetMembers();
                    foreach (MemberInfo mi in miAll)
                    {
                        if (MemberInfoToString == mi.ToString())
                        {
                            MemberInfoProperty = mi;
                            break;
                        }
                    }
                }

                if (MemberInfoProperty == null)
                    throw new ApplicationException(String.Format("{0} was not found on type {1} in script library {2}.",
                        MemberInfoToString, TypeName, assembly.GetName().Name));

                return MemberInfoProperty;

            }
        }
    }


	[Serializable()]
	sealed class EvaluateFunction : EvaluateBase
	{
        readonly MemberInfoSeed MemberInfoSeed; // Better be a MethodInfo or FieldInfo or ConstructorInfo
        readonly IScriptExpression Instance;
        readonly object[] Args;
        
        /// <summary>
        /// Initializes a new instance of the EvaluateFunction class.
        /// </summary>
        public EvaluateFunction(BinaryReader br)
        {
            MemberInfoSeed = MemberInfoSeed.Create(br);

            // A true flag means no instance expression follows in the stream, matching what
            // SaveFields writes.
            bool noInstance = br.ReadBoolean();
            Instance = noInstance ? null : ExpressionLoader.Load(br);

            int argCount = br.ReadInt32();
            Args = new object[argCount];
            for (int i = 0; i < argCount; i++)
            {
                IScriptExpression expr = ExpressionLoader.Load(br);
                Args[i] = expr.IsConstant ? expr.Evaluate(null).Value : expr;
            }
        }

        protected override void SaveFields(BinaryWriter bw)
        {
            MemberInfoSeed.Save(bw);

            bool noInstance = (Instance == null);
            bw.Write((bool)noInstance);
            if (!noInstance)
                Instance.Save(bw);

            bw.Write(Args.Length);
            foreach (object obj in Args)
            {
                if (obj is EvaluateBase)
                    ((EvaluateBase)obj).Save(bw);
                else
                    new EvaluateConstant(obj).Save(bw);
            }
        }


		/// <summary>
		/// Static methods are tried against the five delegate signatures in order, and the first
		/// exact match wins; for example, Math.Max(Double, Double) matches EvaluateDelegate4. The
		/// instance is not passed along that path. Instance methods, fields, constructors and
		/// static methods that match no signature fall back to EvaluateFunction.
		/// </summary>
		public static IScriptExpression Create(MemberInfo mi, IScriptExpression instance, IScriptExpression[] args)
		{
            // Optimize constant expressions, which are normally erased during compilation phase
            // (They are purged for user-defined function parameters that reference globals)
            object[] probeArgs = new object[args.Length];
            // Constant arguments become raw values here, so the chosen node receives values and
            // expressions mixed in one array.
            for (int i = 0; i < args.Length; i++)
                probeArgs[i] = args[i].IsConstant ? args[i].Evaluate(null).Value : args[i];

            // Don't specialize constants, because of implicit casting applied during eval, unless we change signature of delegates
            // For now, we only test reference arguments
			if (mi is MethodInfo  &&  ((MethodInfo)mi).IsStatic)
			{
				if (EvaluateDelegate.Matches((MethodInfo)mi, EvaluateDelegate1.MethodInfo))
					return new EvaluateDelegate1((MethodInfo)mi, probeArgs);
				else if (EvaluateDelegate.Matches((MethodInfo)mi, EvaluateDelegate2.MethodInfo))
					return new EvaluateDelegate2((MethodInfo)mi, probeArgs);
				else if (EvaluateDelegate.Matches((MethodInfo)mi, EvaluateDelegate3.MethodInfo))
					return new EvaluateDelegate3((MethodInfo)mi, probeArgs);
				else if (EvaluateDelegate.Matches((MethodInfo)mi, EvaluateDelegate4.MethodInfo))
					return new EvaluateDelegate4((MethodInfo)mi, probeArgs);
				else if (EvaluateDelegate.Matches((MethodInfo)mi, EvaluateDelegate5.MethodInfo))
					return new EvaluateDelegate5((MethodInfo)mi, probeArgs);
			}

            return new EvaluateFunction(mi, instance, probeArgs);
		}


        /// <summary>
        /// Initializes a new instance of the EvaluateFunction class.
        /// </summary>
        private EvaluateFunction(MemberInfo mi, IScriptExpression instance, object[] args)
		{
            // Members called on embedded or hosted instances are first remapped through the
            // reference manager, so the stored seed refers to the remapped member.
            if (instance is EvaluateEmbedded || instance is EvaluateHosted)
            {
                mi = (ExternalReferences.ReferenceManager as IReferenceManager2).FixupMember(mi);
            }

            MemberInfoSeed = MemberInfoSeed.Create(mi);
			Instance=instance;
            // Args and args refer to the same array, so the replacements made in the loop below
            // change the stored arguments.
            Args = args;

            // Special optimization for EvaluateReferenceParam in function calls,
            // because ExternalReference param is passed by ref
            int i2 = 0;
            ParameterInfo[] parameters = (mi as MethodInfo).GetParameters();

            foreach (object arg in Args)
            {
                // A script reference passed to an ExternalReference parameter is swapped for an
                // EvaluateReferenceParam with the same index. The counter i2 steps through every
                // argument, and only positions that fall inside the parameter list are checked.
                if (i2 < parameters.Length
                    &&  parameters[i2].ParameterType == typeof(ExternalReference)
                    &&  arg is EvaluateReference)
                {
                    args[i2] = new EvaluateReferenceParam(((EvaluateReference)arg).Index);
                }
                i2++;
            }
        }


		public override ValueAndQuality Evaluate(IReferenceManagerRuntime rmr)
		{
            object instance = (Instance == null) ? null : Instance.Evaluate(rmr).Value;

            // Evaluate all of the args
			object[] args = new object[Args.Length];
            // The member must be a MethodInfo on this path.
            MethodInfo mi = MemberInfoSeed.MethodInfo;
            int i = 0;
            ArrayList byRefArgs = null;
            ParameterInfo[] parameters = mi.GetParameters();
            foreach(object arg in Args)
            {
                object value = (arg is IScriptExpression)
                    ? ((IScriptExpression)arg).Evaluate(rmr).Value
                    : arg;

                // Only plain script variables in by-ref parameter positions are recorded for
                // write-back. Any other argument passed to a ref parameter does not receive the
                // updated value.
                if (arg is EvaluateVariable  &&  i < parameters.Length  &&  parameters[i].ParameterType.IsByRef)
                {
                    if (byRefArgs == null)
                        byRefArgs = new ArrayList();
                    byRefArgs.Add(new ByRefArg(i, (EvaluateVariable)arg));
                }
                args[i++] = value;
            }


            // Invoke the method
            ValueAndQuality result;
            // Instances implementing IScriptable2 perform the call themselves, given the compile
            // context. All others, including a null instance for static methods, go through
            // MethodInfo.Invoke.
            if (instance is IScriptable2)
            {
                result = new ValueAndQuality(((IScriptable2)instance).InvokeMethod(mi, args, rmr.CompileContext));
            }
            else
            {
                result = new ValueAndQuality(mi.Invoke(instance, args));
            }


            // Check ByRef parameters we got back
            if (byRefArgs != null)
            {
                // MethodInfo.Invoke places ref and out results back into the args array. Each
                // recorded slot is then copied into its script variable by index, which requires
                // rmr to be a RuntimeContext.
                foreach (ByRefArg item in byRefArgs)
                {
                    ((RuntimeContext)rmr).Variables[item.Variable.VariableIndex] = args[item.ArgIndex];
                }
            }

            return result;
		}

        /// <summary>
        /// Pairs an argument position with the script variable that receives that position's by-ref
        /// result.
        /// </summary>
        private class ByRefArg
        {
            public readonly int ArgIndex;
            public readonly EvaluateVariable Variable;

            public ByRefArg(int argIndex, EvaluateVariable variable)
            {
                ArgIndex = argIndex;
                Variable = variable;
            }
        }
	}
}
