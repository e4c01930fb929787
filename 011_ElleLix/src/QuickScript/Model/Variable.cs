/*
 * A named variable reference. The Text constructor reports an undeclared name (null type) and
 * falls back to object; the string constructor does neither.
 */
using System;
namespace ElleLix.QuickScript.Model
{
    /// <summary>
    /// Represents an expression evaluating to a single variable
    /// </summary>
    public class Variable : Expression
    {
        public readonly string Name;

        public Variable(Text name, System.Type type)
            : base(type == null ? typeof(object) : type)
        {
            Name = name;
            // The variable takes its source position from the name.
            SetCodeSpan(name);
            if (type == null)
                Error("Variable not declared: {0}", name);
        }

        public Variable(string name, Type type)
            : base(type)
        {
            Name = name;
        }
    }
}
