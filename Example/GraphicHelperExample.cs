/*
 * Compiles a two-class Windows Forms assembly into the temp folder at run time, passes its path to
 * ClientControlInfoInternal.GetClientControlInfos and prints each control's name, full name and
 * thumbnail size from the parallel arrays it fills.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using ElleLix.Configuration.GraphicHelper;
using ElleLix.Core;
using Microsoft.CSharp;

namespace Example
{
    /// <summary>
    /// Graphic helper (007): builds a small client control DLL (Gauges.dll, company "Acme Corp")
    /// and lists its controls with their vendor and thumbnail sizes.
    /// </summary>
    public static class GraphicHelperExample
    {
        public static void Run()
        {
            string file = Path.Combine(Path.GetTempPath(), "Gauges.dll"), vendor, error;
            // The output path is given to CompilerParameters, so the DLL lands at file; the source
            // holds one UserControl and one plain Control and sets AssemblyCompany, which comes
            // back as vendor.
            new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll" }, file),
                "[assembly: System.Reflection.AssemblyCompany(\"Acme Corp\")] namespace Gauges { " +
                "public class Dial : System.Windows.Forms.UserControl {} public class Bar : System.Windows.Forms.Control {} }");
            string[] fullNames, names;
            IMxValue[] thumbnails;
            List<string> locations, satellites;
            // names, fullNames and thumbnails are read below by the same index, so they are taken
            // to share length and order.
            new ClientControlInfoInternal().GetClientControlInfos(file, out fullNames, out names, out thumbnails, out locations, out satellites, out vendor, out error);
            // String concatenation turns a null vendor or error into nothing, so the line shows
            // whichever is set.
            Console.WriteLine("Client controls of " + file + ", vendor " + vendor + error);
            for (int i = 0; i < names.Length; i++)
            {
                int id;
                // The thumbnail is cast to MxValue and read as a custom struct, and its Length is
                // printed as the byte count.
                Console.WriteLine("  {0} ({1}), thumbnail {2} bytes", names[i], fullNames[i], ((MxValue)thumbnails[i]).GetCustomStructVB(out id).Length);
            }
        }
    }
}
