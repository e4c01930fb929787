/*
 * Assigns per-thread slot numbers to case-insensitive variable names over a stack of scopes. On
 * each thread, Clear and then EnterScope must run before GetIndex, and LeaveScope drops the
 * innermost scope's names.
 */
using System;
using System.Collections.Generic;

namespace ElleLix.QuickScript
{
    internal class VariableIndexes
    {
        [ThreadStatic]
        static List<MapType>	Scope;

        public static void Clear()
        {
            Scope = new List<MapType>();
        }

        public static int GetIndex(string name)
        {
            string	key = name.ToLower();
            bool	found = false;
            int		offset = 0;
            int		index = -1;

            // Searches from the innermost scope outward. A new name gets the total size of all
            // scopes; for example, an outer scope {a:0,b:1} with an empty inner scope gives c slot
            // 2.
            for (int i = Scope.Count; i > 0 && !found; i--)
            {
                found = Scope[i - 1].TryGetValue(key, out index);
                offset += Scope[i - 1].Count;
            }

            if (found)
                return index;

            Scope[Scope.Count - 1][key] = offset;

            return offset;
        }

        public static void EnterScope()
        {
            Scope.Add(new MapType());
        }

        public static void LeaveScope()
        {
            Scope.RemoveAt(Scope.Count - 1);
        }

        class MapType : Dictionary<string, int>
        {
        }
    }
}
