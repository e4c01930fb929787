using ElleLix.QuickScript.Model;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace ElleLix.QuickScript.Emit
{
    /// <summary>
    /// This class holds all variables.
    /// Note: Attribute name is case insensitive.
    /// </summary>
    public sealed class Variables
    {
        // local variables are the variables declared in Model.Variables. 
        // These variables can be cleared after a compile run.
        private readonly Dictionary<string, object> Locals = new Dictionary<string, object>();

        // fields are variable that cannot be cleared.
        private readonly Dictionary<string, object> Fields = new Dictionary<string, object>();

        public void ClearLocals()
        {
            Locals.Clear();
        }

        /// <summary>
        /// Names are lowercased on both read and write, so "MM" and "mm" name the same variable.
        /// </summary>
        public object this[string name]
        {
            get 
            {
                string lname = name.ToLower();
                
                object obj = null;
                // A local hides a field of the same name; null means neither holds it.
                if (!Locals.TryGetValue(lname, out obj) && !Fields.TryGetValue(lname, out obj))
                {
                    return null;
                }
                else
                {
                    return obj;
                }
            }
            set
            {
                // Only LocalBuilder values go to Locals; anything else becomes a field that
                // ClearLocals keeps.
                if (value is LocalBuilder)
                {
                    Locals[name.ToLower()] = value;
                }
                else
                {
                    Fields[name.ToLower()] = value;
                }
            }
        }

        /// <summary>
        /// Only locals are removed; a field with this name stays in place.
        /// </summary>
        public void Remove(string name)
        {
            Locals.Remove(name.ToLower());
        }

    }
}
