/*
 * Pairs an integer ordinal with a name, and lets an instance be used implicitly as either an int
 * or a string; ToString gives the name.
 */
using System.Xml.Serialization;

namespace ElleLix.QuickScript.Runtime
{
    public class CustomEnum
    {
        public readonly int Ordinal;
        public readonly string Name;
        public CustomEnum(int ordinal, string name)
        {
            this.Ordinal = ordinal;
            this.Name = name;
        }
        /// <summary>
        /// Both conversions dereference o, so converting a null instance throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(CustomEnum o)
        {
            return o.Ordinal;
        }
        public static implicit operator string(CustomEnum o)
        {
            return o.Name;
        }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
