/*
 * Resolves type names written in scripts to .NET types, and finds the static methods scripts may
 * call as standalone functions. GetType tries array suffixes, the Indirect name and the built-in
 * names first. After that it looks in a per-thread dictionary of the public types of the current
 * assembly list, keyed by lowercased full name plus the short names of namespace System. GetNames
 * rebuilds that dictionary whenever the assembly set differs from the one it was built from.
 * Standalone functions come from the assemblies listed in ScriptImports, and ToQuickScriptType
 * maps a type back to its script name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ElleLix.QuickScript.Runtime;
using ElleLix.Scripting;
using ExternalReference = ElleLix.QuickScript.Runtime.ExternalReference;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Type names of the language: the built-in names, full names of the public types in the
    /// assemblies the script may use, and the types of namespace System by their short name.
    /// Standalone functions are the public static methods of imported libraries.
    /// </summary>
    public static class Types
    {
        /// <summary>
        /// Maps a script name to a full .NET name. GetType matches the first column ignoring case,
        /// and ToQuickScriptType matches the second column exactly.
        /// </summary>
        private static readonly string[,] BuiltIn =
        {
            { "Boolean", "System.Boolean" }, { "Double", "System.Double" }, { "ElapsedTime", "System.TimeSpan" },
            { "Float", "System.Single" }, { "Integer", "System.Int32" }, { "Object", "System.Object" },
            { "String", "System.String" }, { "Time", "System.DateTime" },
        };

        /// <summary>
        /// Per-thread state: an assembly list set on one thread is not seen by others, and each
        /// thread builds its own name cache.
        /// </summary>
        [ThreadStatic] private static IList List;
        [ThreadStatic] private static object[] Indexed;
        [ThreadStatic] private static Dictionary<string, Type> Names;

        public static IList Assemblies
        {
            // When no list is set on this thread, every assembly loaded in the current domain is
            // searched.
            get { return List ?? AppDomain.CurrentDomain.GetAssemblies(); }
            set { List = value; }
        }

        public static Type GetType(string name)
        {
            if (name == null)
                return null;
            // Array names are resolved element first: 'Integer[][]' becomes Int32, then Int32[],
            // then Int32[][]. An unknown element type gives null.
            if (name.EndsWith("[]"))
            {
                Type element = GetType(name.Substring(0, name.Length - 2));
                return element == null ? null : element.MakeArrayType();
            }
            if (string.Compare(name, "Indirect", true) == 0)
                return typeof(ExternalReference);
            for (int i = 0; i < BuiltIn.GetLength(0); i++)
                if (string.Compare(name, BuiltIn[i, 0], true) == 0)
                    return Type.GetType(BuiltIn[i, 1]);
            Type type;
            // The name is lowered to match the lowered keys, which makes the lookup
            // case-insensitive. An unknown name leaves type null.
            GetNames().TryGetValue(name.ToLower(), out type);
            return type;
        }

        public static Type GetNestedType(string name)
        {
            // Turns the last '.' into '+', the form reflection uses in a nested type's full name,
            // so 'A.B.Inner' is looked up as 'A.B+Inner'. A name with no dot gives null.
            int dot = name.LastIndexOf('.');
            return dot < 0 ? null : GetType(name.Substring(0, dot) + "+" + name.Substring(dot + 1));
        }

        private static Dictionary<string, Type> GetNames()
        {
            // Copied into an array so it can be compared with the set the cache was built from.
            object[] assemblies = new object[Assemblies.Count];
            Assemblies.CopyTo(assemblies, 0);
            // The cache is reused while the set of assemblies is the same, in any order. An added,
            // removed or replaced assembly makes it rebuild.
            if (Names != null && Indexed.Length == assemblies.Length && Array.TrueForAll(assemblies, a => Array.IndexOf(Indexed, a) >= 0))
                return Names;
            Names = new Dictionary<string, Type>();
            Indexed = assemblies;
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in GetTypes(assembly))
                {
                    // Nulls come from partly loaded assemblies (see GetTypes); non-public types
                    // are skipped.
                    if (type == null || !(type.IsPublic || type.IsNestedPublic) || type.FullName == null)
                        continue;
                    // When a full name occurs in two assemblies, the one met last wins.
                    Names[type.FullName.ToLower()] = type;
                    // Short names such as 'int32' are added only for top-level types of namespace
                    // System, and the first type entered under a key keeps it.
                    if (type.Namespace == "System" && type.IsPublic && !Names.ContainsKey(type.Name.ToLower()))
                        Names[type.Name.ToLower()] = type;
                }
            }
            return Names;
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Returns the types that did load. Entries that failed are null, which GetNames
                // and GetStandaloneFunctions skip.
                return e.Types;
            }
            catch (Exception)
            {
                // Any other failure makes the assembly look empty instead of stopping the scan.
                return new Type[0];
            }
        }

        public static bool IsImported(Assembly assembly)
        {
            IList imported = ScriptImports.Assemblies;
            // Returns false when no import list is set.
            return imported != null && imported.Contains(assembly);
        }

        public static IList GetStandaloneFunctions()
        {
            // The list is rebuilt on every call by reflection over each imported assembly.
            ArrayList list = new ArrayList();
            IList imported = ScriptImports.Assemblies;
            if (imported != null)
                foreach (Assembly assembly in imported)
                    foreach (Type type in GetTypes(assembly))
                        if (type != null && type.IsPublic)
                            foreach (MethodInfo mi in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                                if (!mi.IsSpecialName)
                                    list.Add(mi);
            return list;
        }

        public static ArrayList GetStandaloneFunctions(string name)
        {
            ArrayList list = new ArrayList();
            foreach (MethodInfo mi in GetStandaloneFunctions())
                if (string.Compare(mi.Name, name, true) == 0)
                    list.Add(mi);
            return list;
        }

        public static MethodInfo GetStandaloneFunction(string name, Type[] types)
        {
            // Binder.Best chooses among the same-named methods for the given argument types.
            // Anything it returns that is not a MethodInfo yields null.
            return Binder.Best(GetStandaloneFunctions(name), types) as MethodInfo;
        }

        /// <summary>The script's name of a type: Integer for Int32 and so on.</summary>
        public static string ToQuickScriptType(Type type)
        {
            if (type == null)
                return "Null";
            // A by-ref parameter type is named after its element type.
            if (type.IsByRef)
                type = type.GetElementType();
            if (type.IsArray)
                return ToQuickScriptType(type.GetElementType()) + "[]";
            if (type == typeof(ExternalReference))
                return "Indirect";
            for (int i = 0; i < BuiltIn.GetLength(0); i++)
                if (type.FullName == BuiltIn[i, 1])
                    return BuiltIn[i, 0];
            // Types with no script name are shown by their full .NET name.
            return type.FullName;
        }
    }
}
