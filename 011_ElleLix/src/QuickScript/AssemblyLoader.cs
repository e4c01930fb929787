using System;
using System.Reflection;

namespace ElleLix.QuickScript
{
   class AssemblyLoader
   {
       /// <summary>
       /// Returns an assembly already loaded in the current AppDomain whose full name matches
       /// exactly. Otherwise it asks the runtime to load the assembly by name.
       /// </summary>
       public static Assembly Load(string name)
       {
           // Compare with loaded assemblies
           foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
           {
               if (name == assembly.FullName) return assembly;
           }

           // Try to load directly
           try
           {
               return Assembly.Load(name);
           }

           catch (Exception e)
           {
               // Don't know why, but when loading from within addin, cannot find the scriptfx assembly ?!
               // To fix the problem, we add the scriptfx assembly smewhere..
               if (name == "ScriptFx, Version=2.0.0.0, Culture=neutral, PublicKeyToken=23106a86e706d0ae")
               {
                   // When loading fails for this one exact name, the assembly that defines
                   // IScriptExchange is returned instead. Any other load failure is rethrown.
                   return typeof(ElleLix.Scripting.IScriptExchange).Assembly;
               }

               throw e;
           }
       }
   }
}
