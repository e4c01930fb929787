/*
 * An expression node carrying a Type to emit whose own result type is RuntimeTypeHandle instead of
 * Type.
 */
using System;

namespace ElleLix.QuickScript.Digest
{
    public sealed class TypeHandle : ElleLix.QuickScript.Model.Expression
    {
        public readonly Type TypeToEmit;

        public TypeHandle(Type typeToEmit)
            : base(typeof(System.RuntimeTypeHandle))
        {
            TypeToEmit = typeToEmit;
        }
    }
}
