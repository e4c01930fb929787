/*
 * A resolved .NET method call whose expression type is the MethodInfo's return type. Create
 * resolves static or instance methods by name and argument types through Binder. It then checks
 * that each by-reference parameter receives a variable. The shorter constructors all funnel into
 * the first one; a null instance means a static call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to a method call
    /// </summary>
    public sealed class Method : Expression
    {
        public readonly Expression Instance;
        public readonly MethodInfo MethodInfo;
        public readonly IList Arguments;

        public Method(Expression instance, MethodInfo mi, IList arguments)
            : base(mi.ReturnType)
        {
            Instance = instance;
            Arguments = arguments;
            MethodInfo = mi;
        }

        internal Method(Expression instance, MethodInfo mi, params Expression[] arguments)
            : this(instance, mi, (IList)arguments) { }

        internal Method(Expression instance, MethodInfo mi)
            : this(instance, mi, new Expression[0]) { }

        internal Method(MethodInfo mi, IList arguments)
            : this(null, mi, arguments) { }

        internal Method(MethodInfo mi, params Expression[] arguments)
            : this(null, mi, arguments) { }

        public static Method Create(Expression instance, Type type,
            string methodName, IList arguments)
        {
            // A null instance searches static methods only; any instance searches instance methods
            // only.
            BindingFlags flags = instance == null ? BindingFlags.Static : BindingFlags.Instance;
            MethodInfo mi = Binder.GetMethodInfo(type, flags, methodName, GetTypes(arguments));
            if (mi != null)
            {
                Method result = new Method(instance, mi, arguments);
                int i = 0;
                foreach (ParameterInfo pi in mi.GetParameters())
                {
                    // The i < Count test skips parameters that have no matching argument.
                    if (pi.ParameterType.IsByRef && i < arguments.Count)
                    {
                        Expression arg = (Expression)arguments[i];
                        bool check = false;
                        // Any non-Variable argument, such as a literal or an a[i] Element, reports
                        // an error, yet the Method is still returned.
                        if (!(arg is Variable))
                            check = true;
                            
                        if (check)
                            arg.Error("Parameter is by reference. Argument must be a declared {0}", Types.ToQuickScriptType(pi.ParameterType));
                    }
                    i += 1;
                }
                return result;
            }
            // No matching overload yields null rather than an error.
            return null;
        }

        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            // Static calls have no instance, so that subtree is skipped.
            if (Instance != null)
                Instance.GetAllExpressions(list);
            foreach (Expression expression in Arguments)
                expression.GetAllExpressions(list);
        }

        public override Assembly GetReferencedAssembly()
        {
            return MethodInfo.DeclaringType.Assembly;
        }

        public ParameterInfo[] Parameters {
            get { return MethodInfo.GetParameters(); }
        }
    }
}
