using System;
using System.IO;
using System.Reflection;

using ElleLix.Diagnostics;

namespace ElleLix.Configuration.GraphicHelper
{
    /// <summary>
    /// Holds a worker (a ClientControlInfoInternal) that lives in its own app domain, so the client
    /// control assemblies it loads are released when this object is disposed.
    /// </summary>
    internal class ClientControlInfo : IDisposable
    {
        private AppDomain m_appDomain;
        internal ClientControlInfoInternal m_cc;

        // Public key tokens of the framework's assemblies: .NET's, and those Mono's framework adds.
        private static readonly string[] s_systemTokens = { "b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51", "0738eb9f132ed756" };

        /// <summary>
        /// Creates the app domain and, in it, the worker of internalType from the assembly
        /// assemblyFullName; the domain's base is this assembly's folder, so the worker, its
        /// references and the graphic library resolve there. Returns target, or null with
        /// errorMessage set.
        /// </summary>
        internal static ClientControlInfo SetupClientControlInfo(ClientControlInfo target, string appDomainName, string primaryFilePath, Type internalType, string assemblyFullName, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationBase = Path.GetDirectoryName(internalType.Assembly.Location);
                target.m_appDomain = AppDomain.CreateDomain(appDomainName, null, setup);
                target.m_cc = (ClientControlInfoInternal)target.m_appDomain.CreateInstanceAndUnwrap(assemblyFullName, internalType.FullName);
                return target;
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to set up the client control app domain for " + primaryFilePath + ". Message : " + ex.Message;
                Logger.LogError(errorMessage);
                target.Dispose();
            }
            return null;
        }

        /// <summary>
        /// True for an assembly of the framework, recognised by its public key token.
        /// </summary>
        internal static bool IsSystemAssembly(string assemblyFullName)
        {
            byte[] token = new AssemblyName(assemblyFullName).GetPublicKeyToken();
            if (token == null || token.Length == 0)
            {
                return false;
            }
            return Array.IndexOf(s_systemTokens, BitConverter.ToString(token).Replace("-", "").ToLowerInvariant()) >= 0;
        }

        public void Dispose()
        {
            m_cc = null;
            if (m_appDomain != null)
            {
                AppDomain.Unload(m_appDomain);
                m_appDomain = null;
            }
        }
    }
}
