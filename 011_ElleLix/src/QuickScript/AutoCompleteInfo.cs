/*
 * Pairs an entry kind with a name and orders entries by name, so sorting a list of them sorts by
 * name.
 */
using System;
namespace ElleLix.QuickScript
{
    [Serializable]
    class AutoCompleteInfo : IComparable
    {
        public readonly AutoCompleteType Type;
        public readonly string Name;

        public AutoCompleteInfo(AutoCompleteType type, string name)
        {
            Type = type;
            Name = name;
        }

        public int CompareTo(Object obj)
        {
            // The argument must be an AutoCompleteInfo, or the cast throws.
            return Name.CompareTo(((AutoCompleteInfo)obj).Name);
        }
    }
}
