/*
 * Picks, among methods, properties and constructors found by reflection, the one whose parameters
 * best fit a list of argument types, and decides which conversions the script language allows. The
 * Get methods gather candidates whose names match without regard to case. Match scores each
 * candidate argument by argument through Score, and the highest total wins. CanConvertTo is the
 * rule behind both Score and Expression.CheckConvertTo. A null argument type stands for the null
 * literal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ElleLix.QuickScript.Runtime;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Member lookup with the language's implicit conversions. Names ignore case. An overload is
    /// chosen by the sum of its argument scores: the same type 3, a base type 2, a conversion 1.
    /// </summary>
    public static class Binder
    {
        /// <summary>
        /// Eleven numeric types; through IsScalar they convert freely among themselves and to and
        /// from bool, string and enums.
        /// </summary>
        private static readonly Type[] Numbers =
        {
            typeof(int), typeof(double), typeof(float), typeof(long), typeof(short), typeof(byte),
            typeof(sbyte), typeof(uint), typeof(ushort), typeof(ulong), typeof(decimal)
        };

        public static bool IsNumber(Type type)
        {
            return Array.IndexOf(Numbers, type) >= 0;
        }

        private static bool IsScalar(Type type)
        {
            return IsNumber(type) || type == typeof(bool) || type == typeof(string) || type.IsEnum;
        }

        public static bool CanConvertTo(Type from, Type to)
        {
            // A null target accepts anything. A null source is the null literal, which fits only
            // reference types: null to string passes, null to int fails.
            if (to == null)
                return true;
            if (from == null)
                return !to.IsValueType;
            // A by-ref parameter is judged by the type it refers to, so an int argument fits a ref
            // int parameter.
            if (to.IsByRef)
                to = to.GetElementType();
            if (from == to || to.IsAssignableFrom(from) || to == typeof(object) || from == typeof(object)
                || from == typeof(ExternalReference) || to == typeof(string))
                return true;
            // Any pair of numbers, bool, string and enums converts, e.g. string to double or bool
            // to int.
            if (IsScalar(from) && IsScalar(to))
                return true;
            // TimeSpan accepts a string or a number and DateTime only a string; every other pair
            // fails.
            if (to == typeof(TimeSpan))
                return from == typeof(string) || IsNumber(from);
            return to == typeof(DateTime) && from == typeof(string);
        }

        /// <summary>
        /// Scores one argument: 3 for the identical type, 2 when the parameter type is a base or
        /// interface of it (or any reference type for the null literal), 1 when CanConvertTo allows
        /// it, and -1 when it cannot be passed. Example: an int argument scores 3 against int, 2
        /// against object and 1 against double.
        /// </summary>
        private static int Score(Type from, Type to)
        {
            if (to.IsByRef)
                to = to.GetElementType();
            if (from == to)
                return 3;
            if (from == null ? !to.IsValueType : to.IsAssignableFrom(from))
                return 2;
            return CanConvertTo(from, to) ? 1 : -1;
        }

        /// <summary>The best match of the members for the argument types, or null.</summary>
        internal static MethodBase Best(IEnumerable members, Type[] types)
        {
            MethodBase best = null;
            // Starting at -1 rejects every candidate that Match refuses. The strict comparison
            // keeps the first of equally scored candidates, and null comes back when none fits.
            int bestScore = -1;
            foreach (MethodBase mb in members)
            {
                int score = Match(mb.GetParameters(), types);
                if (score > bestScore)
                {
                    best = mb;
                    bestScore = score;
                }
            }
            return best;
        }

        /// <summary>
        /// Sums the argument scores, or gives -1 when the count does not fit: without a params
        /// array the counts must be equal, and with one, any count from one less than the
        /// parameters upwards is allowed.
        /// </summary>
        private static int Match(ParameterInfo[] parameters, Type[] types)
        {
            int count = parameters.Length;
            bool isParams = count > 0 && parameters[count - 1].IsDefined(typeof(ParamArrayAttribute), false);
            if (types.Length != count && !(isParams && types.Length >= count - 1))
                return -1;
            int total = 0;
            for (int i = 0; i < types.Length; i++)
            {
                // Arguments past the last parameter have no declared type and can only go into the
                // params array.
                Type to = i < count ? parameters[i].ParameterType : null;
                int score = to == null ? -1 : Score(types[i], to);
                // In the params slot, an argument that does not fit the array type, or any
                // argument of an expanded call, is scored against the element type less one, so
                // passing the array itself ranks higher. Example: f(int a, params int[] b) called
                // with three ints scores 3 + 2 + 2 = 7.
                if (isParams && i >= count - 1 && (score < 0 || types.Length != count))
                    score = Score(types[i], parameters[count - 1].ParameterType.GetElementType()) - 1;
                if (score < 0)
                    return -1;
                total += score;
            }
            return total;
        }

        /// <summary>
        /// GetMethods and GetProperties on an interface do not return members of the interfaces it
        /// inherits, so those are searched too; classes get inherited members through
        /// FlattenHierarchy.
        /// </summary>
        private static IEnumerable<Type> Hierarchy(Type type)
        {
            yield return type;
            if (type.IsInterface)
                foreach (Type inherited in type.GetInterfaces())
                    yield return inherited;
        }

        /// <summary>
        /// Public is always added to the flags. Generic method definitions are skipped because
        /// their type parameters are still open.
        /// </summary>
        public static MethodInfo GetMethodInfo(Type type, BindingFlags flags, string name, Type[] types)
        {
            ArrayList members = new ArrayList();
            foreach (Type t in Hierarchy(type))
                foreach (MethodInfo mi in t.GetMethods(flags | BindingFlags.Public | BindingFlags.FlattenHierarchy))
                    if (string.Compare(mi.Name, name, true) == 0 && !mi.IsGenericMethodDefinition)
                        members.Add(mi);
            return Best(members, types) as MethodInfo;
        }

        public static PropertyInfo GetPropertyInfo(Type type, BindingFlags flags, string name)
        {
            // With no argument types, a property without index parameters scores 0, and an indexer
            // that needs an index is rejected.
            return GetPropertyInfo(type, flags, name, new Type[0]);
        }

        public static PropertyInfo GetPropertyInfo(Type type, BindingFlags flags, string name, Type[] types)
        {
            // The same selection as Best, repeated here because PropertyInfo is not a MethodBase;
            // an indexer's index parameters are what is scored.
            PropertyInfo best = null;
            int bestScore = -1;
            foreach (Type t in Hierarchy(type))
                foreach (PropertyInfo pi in t.GetProperties(flags | BindingFlags.Public | BindingFlags.FlattenHierarchy))
                {
                    if (string.Compare(pi.Name, name, true) != 0)
                        continue;
                    int score = Match(pi.GetIndexParameters(), types);
                    if (score > bestScore)
                    {
                        best = pi;
                        bestScore = score;
                    }
                }
            return best;
        }

        public static ConstructorInfo GetConstructorInfo(Type type, Type[] types)
        {
            // GetConstructors without flags returns only the public instance constructors.
            return Best(type.GetConstructors(), types) as ConstructorInfo;
        }
    }
}
