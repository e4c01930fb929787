/*
 * Keeps a per-thread table from a variable's slot to the indirect reference index that
 * ExternalReferences.AddIndirect reserved for it. The table is null on each thread until Clear
 * runs, and Add resolves the name through VariableIndexes, so that must be ready too.
 */
using System;
using System.Collections;

namespace ElleLix.QuickScript
{
    internal class Indirects
    {
        [ThreadStatic]
        static Hashtable	Hashtable;

        public static int Add(string variableName)
        {
            int		variableIndex = VariableIndexes.GetIndex(variableName);

            Hashtable[variableIndex] = ExternalReferences.AddIndirect();

            return (int)Hashtable[variableIndex];
        }

        public static int GetReferenceIndex(int variableIndex)
        {
            return (int)Hashtable[variableIndex];
        }

        public static void Clear()
        {
            Hashtable = new Hashtable();
        }
    }
}
