/*
 * Wraps the WKCC worker so the well known client control query can be made through a
 * ClientControlInfo set up for a given domain name and file.
 */
using System;
using System.Reflection;

using ElleLix.Core;
using ElleLix.Diagnostics;
using ElleLix.Configuration.GraphicInterOp;

namespace ElleLix.Configuration.GraphicHelper
{
    internal class ClientControlInfoWKCC: ClientControlInfo
    {
        #region Static Methods
        internal static ClientControlInfo CreateClientControlInfoWKCC(
                                                            string strAppDomainName, string PrimaryFilePath,
                                                           out string ErrorMessage)
        {
            // Setup receives this worker type and the executing assembly's full name along with
            // the domain name and file path.
            return ClientControlInfo.SetupClientControlInfo(
                    new ClientControlInfoWKCC(), strAppDomainName,
                    PrimaryFilePath, typeof(ClientControlInfoInternalWKCC),
                    Assembly.GetExecutingAssembly().FullName,
                    out ErrorMessage);
        }
        #endregion
        #region Inherited methods and properties
        internal bool GetWellKnownClientControlInfos(string PrimaryFilePath, out string[] controlFullNames, out string[] ToolBoxInfos, out string errorMessage)
        {
            controlFullNames = null;
            ToolBoxInfos = null;
            errorMessage = String.Empty;
            // With no worker, the outputs stay null, errorMessage stays empty and the result is
            // false.
            if (m_cc!= null)
            {
                // The cast through object is checked only at run time and throws
                // InvalidCastException if m_cc holds another type.
                ClientControlInfoInternalWKCC ccWKCC = (ClientControlInfoInternalWKCC)(object)m_cc;
                return ccWKCC.GetWellKnownClientControlInfos(PrimaryFilePath, out controlFullNames, out ToolBoxInfos, out errorMessage);
            }
            return false;   //client control info is null
        }
        #endregion
    }
}
