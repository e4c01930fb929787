/*
 * Builds and checks an indexing expression on an array, an indexer property named Item, or an
 * ExternalReference. The element type is worked out before the base constructor runs. The
 * constructor then reports rank and index problems through Error on the offending expression
 * rather than throwing. Create returns null when there are no arguments or when neither an array
 * nor an Item getter fits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using ElleLix.QuickScript.Model;
using ElleLix.QuickScript.Runtime;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// An expression for one or more array indices such as a[i, j]
    /// </summary>
    public sealed class Element : Expression
    {
        public readonly Expression Instance;
        public readonly IList Indices;

        public Element(Expression instance, IList indices)
            : base(GetElementType(instance, indices))
        {
            Instance = instance;
            Indices = indices;

            // Rank check: a 2-D array given one index reports "Array requires 2 indices".
            if (Instance.Type.IsArray)
            {
                int rank = Instance.Type.GetArrayRank();
                if (rank != indices.Count)
                    instance.Error("Array requires {0} {1}", rank, rank > 1 ? "indices" : "index");
                foreach (Expression index in indices)
                {
                    index.CheckConvertTo(typeof(int));
                    // Only constant indices are checked: 0 fails dbl < 1, and 2.5 fails because
                    // (int)2.5 is 2; 1 and 3 pass.
                    if (index.CanGetDouble)
                    {
                        double dbl = index.GetDouble();
                        if (dbl < 1 || dbl != (int)dbl)
                            index.Error("Index must be an integer greater or equal to 1 or empty [] to mean the whole array");
                    }
                }
                
            }
            // An ExternalReference accepts one index; the error is placed on the last index given.
            if (Instance.Type == typeof(ExternalReference) && Indices.Count > 1)
            {
                Expression index = (Expression)Indices[Indices.Count - 1];
                index.Error("Must provide only one index.");                
            }
        }

        public static Element Create(Expression instance, IList arguments)
        {
            // An empty argument list is not an element access, so the caller gets null.
            if (arguments.Count == 0)
                return null;
            else if (instance.Type.IsArray || GetGetMethod(instance, arguments) != null)
                return new Element(instance, arguments);
            else
                return null;
        }

        /// <summary>
        /// Runs before any field is set. If there is no array, ExternalReference or Item getter, it
        /// reports the error and falls back to object so construction can continue.
        /// </summary>
        static Type GetElementType(Expression instance, IList indices)
        {
            if (instance.Type.IsArray)
                return instance.Type.GetElementType();
            if (instance.Type == typeof(ExternalReference))
                return typeof(ExternalReference);
            
            MethodInfo mi = GetGetMethod(instance, indices);
            if (mi == null)
            {
                instance.Error("Not an array or indexer");
                return typeof(object);
            }
            return mi.ReturnType;
        }

        /// <summary>
        /// Looks up an instance Item property whose parameters match the index types. Returns null
        /// if there is none or if it has no public getter.
        /// </summary>
        public static MethodInfo GetGetMethod(Expression instance, IList indices)
        {
            PropertyInfo pi = Binder.GetPropertyInfo(instance.Type, BindingFlags.Instance, "Item", GetTypes(indices));
            return pi == null ? null : pi.GetGetMethod();
        }

        /// <summary>
        /// Pre-order walk: itself, then the instance, then each index subtree.
        /// </summary>
        public override void GetAllExpressions(IList list)
        {
            list.Add(this);
            Instance.GetAllExpressions(list);
            foreach (Expression expression in Indices)
                expression.GetAllExpressions(list);
        }
    }
}
