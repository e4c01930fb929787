/*
 * Gives scripts late-bound member access through Type.InvokeMember on the runtime type of an
 * object. Each method tries one kind of member first. If that call throws a
 * TargetInvocationException or a missing-member exception, it repeats the call with the same name
 * and arguments as the other kind. A method call falls back to a property get, and a property get
 * or set falls back to a method call. The instance must not be null, since GetType is called on it
 * before any lookup.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Reflection.Emit;
using ElleLix.QuickScript;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript.Runtime {
    public class QuickInvoke
    {
        public static object InvokeMethod(object o, string methodName, params object[] args)
        {
            Type type = o.GetType();
            try
            {
                return type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, o, args);
            }
            catch (TargetInvocationException)
            {
                // Reached when the method was found but threw. The same name is then read as a
                // property, with args serving as index values.
                return type.InvokeMember(methodName, BindingFlags.GetProperty, null, o, args);
            }
            catch (MissingMethodException)
            {
                // No method matched the name and arguments. An exception from this second lookup
                // propagates to the caller.
                return type.InvokeMember(methodName, BindingFlags.GetProperty, null, o, args);
            }
            
        }

        public static object InvokeGetProperty(object o, string propertyName)
        {
            Type type = o.GetType();
            try
            {
                return type.InvokeMember(propertyName, BindingFlags.GetProperty, null, o, new object[0]);
            }
            catch (TargetInvocationException)
            {
                // The fallback is a parameterless method call, so a script can read a
                // zero-argument method as if it were a property.
                return type.InvokeMember(propertyName, BindingFlags.InvokeMethod, null, o, new object[0]);
            }
            catch (MissingMemberException)
            {
                return type.InvokeMember(propertyName, BindingFlags.InvokeMethod, null, o, new object[0]);
            }
        }

        /// <summary>
        /// Sets the specified property to the value passed
        /// </summary>
        /// <param name="o">Instance on which property is written</param>
        /// <param name="propertyName">Name of the property to write</param>
        /// <param name="args">Value to write to the property</param>
        public static void InvokeSetProperty(object o, string propertyName, params object[] args)
        {
            Type type = o.GetType();
            try
            {
                // With SetProperty the value to store travels in args.
                type.InvokeMember(propertyName, BindingFlags.SetProperty, null, o, args);
            }
            catch (TargetInvocationException)
            {
                // The same args are passed as arguments to a method of that name.
                type.InvokeMember(propertyName, BindingFlags.InvokeMethod, null, o, args);
            }
            catch (MissingMemberException)
            {
                type.InvokeMember(propertyName, BindingFlags.InvokeMethod, null, o, args);
            }
        }
    }
}
