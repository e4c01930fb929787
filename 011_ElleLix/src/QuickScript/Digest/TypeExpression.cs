/*
 * An expression node that carries a Type to emit, while its own result type is System.Type.
 */
using System;

namespace ElleLix.QuickScript.Digest
{
    public sealed class TypeExpression : ElleLix.QuickScript.Model.Expression
    {
        public readonly Type TypeToEmit;

        public TypeExpression(Type typeToEmit)
            : base(typeof(Type))
        {
            TypeToEmit = typeToEmit;
        }
    }
}
