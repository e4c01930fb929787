/*
 * COM-visible entry point for the well known control query. Initialize must be called first to
 * store the assembly path. GetWellKnownClientControls then creates a worker for that path, runs
 * the query through it and disposes it afterwards, turning the boolean outcome into an ERRORCODE.
 */
using System;
using System.Runtime.InteropServices;

using ElleLix.Core;
using ElleLix.Configuration.GraphicInterOp;

namespace ElleLix.Configuration.GraphicHelper
{
    [ComVisible(true)]
    [Guid("C596E723-E574-42a4-B2AE-8B863B9FB3DF")]
    public class WKCCFinder : IWKCCFinder
    {
        private string m_strAssemblyPath;

        public void Initialize(string assemblyPath)
        {
            // Null and empty paths are both rejected, so any path stored here is non-empty.
            if (string.IsNullOrEmpty(assemblyPath))
            {
                throw new ArgumentNullException();
            }
            m_strAssemblyPath = assemblyPath;
        }

        public void Dispose()
        {
        }

        //finds, in the client control app domain, which controls are well known client controls
        public void GetWellKnownClientControls(out string[] controlClassNames, out string[] toolboxInfos, out ERRORCODE status, out string statusMessage)
        {
            controlClassNames = null;
            toolboxInfos = null;
            statusMessage = string.Empty;
            // Status starts as failure and changes only when the query returns true; a failed
            // creation leaves whatever message the creator set.
            status = ERRORCODE.ERRORCODE_FAILURE;

            ClientControlInfoWKCC clientControlInfo = ClientControlInfoWKCC.CreateClientControlInfoWKCC("ClientControl AppDomain", m_strAssemblyPath, out statusMessage) as ClientControlInfoWKCC;
            if (clientControlInfo != null)
            {
                try
                {
                    if (clientControlInfo.GetWellKnownClientControlInfos(m_strAssemblyPath, out controlClassNames, out toolboxInfos, out statusMessage))
                    {
                        status = ERRORCODE.ERRORCODE_SUCCESS;
                    }
                }
                finally
                {
                    // Dispose runs even if the query throws, so the worker is released on every
                    // path past creation.
                    clientControlInfo.Dispose();
                }
            }
        }
    }
}
