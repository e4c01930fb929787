/*
 * While an instance lives, each failed assembly resolution in the current AppDomain is answered by
 * loading the inner-control assembly path from ScriptMemberInfo, whatever name was requested.
 * Dispose removes the handler.
 */
using System;
using System.Reflection;
using ElleLix.Scripting;
namespace ElleLix.QuickScript
{
    class MyAssemblyResolver : IDisposable
    {
        readonly ScriptMemberInfo ScriptMemberInfo;

        public MyAssemblyResolver(ScriptMemberInfo scriptMemberInfo)
        {
            ScriptMemberInfo = scriptMemberInfo;
            AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= MyResolveEventHandler;
        }

        Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            return Assembly.LoadFrom(ScriptMemberInfo.GetInnerControlAssemblyLocation());
        }
    }
}
