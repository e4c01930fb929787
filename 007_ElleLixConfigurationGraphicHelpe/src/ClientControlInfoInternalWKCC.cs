/*
 * Finds which public control types in an assembly file count as well known client controls. The
 * public method loads the file and collects every qualifying control type name with the toolbox
 * check turned off. It then passes those names to a helper object created from a separately loaded
 * library, which decides for each type and supplies a toolbox info string. Any exception is logged
 * and reported through errorMessage with a false result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using ElleLix.Core;
using ElleLix.Diagnostics;

namespace ElleLix.Configuration.GraphicHelper
{
    /// <summary>
    /// This class runs in the client control app domain
    /// </summary>
    internal class ClientControlInfoInternalWKCC : ClientControlInfoInternal
    {
        internal bool GetWellKnownClientControlInfos(string primaryFilePath, out string[] controlFullNames, out string[] toolboxInfos, out string errorMessage)
        {
            toolboxInfos = null;
            controlFullNames = null;
            errorMessage = String.Empty;
            try
            {
                string[] controlTypeNames = null;
                Assembly asm = Assembly.LoadFrom(primaryFilePath);

                // Passing true skips the ToolboxItem attribute test, so types hidden from the
                // toolbox are still offered to the helper; the returned short names are discarded
                // and only the full names are used.
                GetClientControlNames(asm, out controlTypeNames, true);
                // If GetTypes gives null, the outputs stay null and the method still returns true.
                if (controlTypeNames != null)
                {
                    GetWellKnownClientControlInfos(asm, controlTypeNames, out controlFullNames, out toolboxInfos);
                }
            }
            catch(Exception ex)
            {
                Logger.LogTrace("Exception when finding WKCC. " + ex);
                errorMessage = ex.Message;
                return false;
            }
            return true;
        }

        private void GetWellKnownClientControlInfos(Assembly asm, string[] controltypeFullNames, out string[] wellknownControlNames, out string[] toolBoxInfos)
        {
            Assembly wkccAssembly = Assembly.Load("ElleLix.Visualization.GraphicLibrary,Version=3.0.0.0,Culture=neutral,PublicKeyToken=23106a86e706d0ae");
            Type wkccType = wkccAssembly.GetType("ElleLix.Visualization.GraphicLibrary.aaWKCCHelper");
            IWKCCHelper wkcc = Activator.CreateInstance(wkccType) as IWKCCHelper;

            List<string> wellknownControls = new List<string>();
            List<string> toolboxInfoStrings = new List<string>();

            foreach (string controlTypeFullName in controltypeFullNames)
            {
                Type controlType = asm.GetType(controlTypeFullName);
                string toolBoxInfo = null;
                if (wkcc.IsWellKnownControl(controlType, out toolBoxInfo))
                {
                    wellknownControls.Add(controlTypeFullName);
                    toolboxInfoStrings.Add(toolBoxInfo);
                }
            }
            wellknownControlNames = wellknownControls.ToArray();
            toolBoxInfos = toolboxInfoStrings.ToArray();
        }
    }
}
