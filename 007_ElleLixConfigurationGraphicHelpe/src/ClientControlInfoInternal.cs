using System;
using System.Reflection;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using ElleLix.Core;
using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.Configuration.GraphicInterOp;
using ElleLix.Diagnostics;


namespace ElleLix.Configuration.GraphicHelper
{
    /// <summary>
    /// This class runs in the client control app domain
    /// </summary>
    public class ClientControlInfoInternal : MarshalByRefObject
    {
        #region Inherited methods and properties

        /// <summary>
        /// Gets the client control info for the given client control
        /// </summary>
        /// <param name="PrimaryFile">Contains the assembly file for which we need the control info</param>
        /// <param name="ControlFullNames">Returns an array of the fullnames of controls in the file</param>
        /// <param name="ControlNames">Returns an array of the names of controls in the file</param>
        /// <param name="ControlThumbnails">Returns the thumbnail info of controls of the file</param>
        /// <param name="asmLocations">Returns an List of asm file locations used by control</param>
        /// <param name="DependentFileSubFolder">Returns the culture sub folders holding satellite assemblies</param>
        /// <param name="vendorName">Returns vendor name retrived from assembly</param>
        /// <param name="errorMessage">Returns the error message, if any</param>
        public void GetClientControlInfos(string PrimaryFile, out string[] ControlFullNames, out string[] ControlNames, out IMxValue[] ControlThumbnails, out List<string> asmLocations, out List<string> DependentFileSubFolder, out string vendorName, out string errorMessage)
        {

            // This list is replaced by the out argument of the next call, so only the lists filled
            // below reach the caller.
            DependentFileSubFolder = new List<string>();
            GetClientControlInfosInternal(PrimaryFile, out ControlFullNames, out ControlNames, out ControlThumbnails, out asmLocations, out DependentFileSubFolder, out vendorName, out errorMessage);

            // Culture names are used to recognise satellite folders next to each library; a folder
            // counts only if its name matches a culture exactly.
            List<string> cultureList = new List<string>();
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                cultureList.Add(ci.Name);
            }

            // asmLocations is null when the primary file could not be loaded, so the satellite
            // search is skipped in that case.
            if (asmLocations != null)
            {
                // GetSatelliteAssemblies can add to asmLocations, so entries added during this
                // loop are enumerated inside it; it ends without adding when each satellite path
                // is already in the list. errorMessage keeps the result of the import.
                foreach (string asmlocation in asmLocations)
                {
                    string satelliteError;
                    GetSatelliteAssemblies(asmlocation, cultureList, DependentFileSubFolder, asmLocations, out satelliteError);
                }
            }
        }

        /// <summary>
        /// Returns the thumbnail for the given client control class 
        /// </summary>
        /// <param name="primaryfile">Original file name or one that carries the specific verison</param>
        /// <param name="ControlTypeName">Class name nfo for the control </param>
        /// <param name="errorMessage">Returns any errors that we encountered</param>
        /// <returns>MxValue - returns type containing the byte array of the thumbnail, otherwise null</returns>
        public MxValue GetThumbNail(string primaryfile, string ControlTypeName, bool loadfromfile, out string errorMessage)
        {
            // Returns null when loading fails or the type is not found; errorMessage then holds
            // the reason.
            byte[] data = GetThumbNailData(primaryfile, ControlTypeName, loadfromfile, out errorMessage);
            if (data != null)
            {
                IMxValue thumbnailMxVal = new MxValue();
                Logger.LogTrace("Thumbnail size:" + data.Length.ToString());
                // The PNG bytes are stored as a custom struct with type id 0 inside the value.
                thumbnailMxVal.PutCustomStructVB(0, ref data);
                return (MxValue) thumbnailMxVal;
            }
            return null;
        }

        /// <summary>
        /// Returns the thumbnail of the control type to the client
        /// </summary>
        /// <param name="PrimaryFile">Original file name or one that carries the specific verison</param>
        /// <param name="ControlTypeName">Class name nfo for the control </param>
        /// <param name="errorMessage">Returns any errors that we encountered</param>
        /// <returns>byte[] containing the thumbnail bits</returns>
        public byte[] GetThumbNailData(string PrimaryFile, string ControlTypeName, bool loadfromfile, out string errorMessage)
        {
            errorMessage = String.Empty;
            try
            {
                Assembly asm = null;
                List<string> asmLocations;
                // errorMessage is filled here and only overwritten below when the type lookup
                // fails or something throws.
                asm = LoadAssembly(PrimaryFile, loadfromfile, out asmLocations, out errorMessage);
                Logger.LogTrace("GetThumbNail: " + errorMessage);
                if (asm != null)
                {
                    // ControlTypeName must be the namespace-qualified name, as produced by
                    // GetClientControlNames.
                    Type clientControlType = asm.GetType(ControlTypeName);
                    if (clientControlType != null)
                    {
                        return GetThumbNailData(clientControlType);
                    }
                    else
                    {
                        errorMessage = "Primary assembly file dosn't have implemented class: " + ControlTypeName;
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to get a thumbnail for client control. Message : " + ex;
            }
            // An empty message means success, so only failures are traced.
            if (errorMessage != String.Empty)
            {
                Logger.LogTrace(errorMessage);
            }
            return null;
        }

        #endregion

        #region Protected methods and properties

        /// <summary>
        /// Gets the client control info for the given client control
        /// </summary>
        /// <param name="PrimaryFile">Contains the assembly file for which we need the control info</param>
        /// <param name="ControlFullNames">Returns an array of the fullnames of controls in the file</param>
        /// <param name="ControlNames">Returns an array of the names of controls in the file</param>
        /// <param name="ControlThumbnails">Returns the thumbnail info of controls of the file</param>
        /// <param name="asmLocations">Returns an List of asm file locations</param>
        /// <param name="errorMessage">Returns the error message, if any</param>
        /// <returns>Assembly - Returns the loaded assembly, otherwise null</returns>
        protected Assembly GetClientControlInfosInternal(string PrimaryFile, out string[] ControlFullNames, out string[] ControlNames, out IMxValue[] ControlThumbnails, out List<string> asmLocations, out List<string> DependentFileSubFolder,  out string vendorName, out string errorMessage)
        {
            Assembly asm = null;
            ControlFullNames = null;
            ControlNames = null;
            ControlThumbnails = null;
            DependentFileSubFolder = null;
            asmLocations = null;
            vendorName = "";
            errorMessage = String.Empty;

            try
            {
                // The library is loaded into the current app domain, so it stays loaded until that
                // domain is unloaded.
                asm = LoadAssembly(PrimaryFile, false, out asmLocations, out errorMessage);

                //Load All Cultures
                List<string> cultureList = new List<string>();
                foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    cultureList.Add(ci.Name);
                }
                DependentFileSubFolder = new List<string>();
                // The loop walks a copy because GetSatelliteAssemblies appends to asmLocations. If
                // loading failed, asmLocations is null and this line throws, which the catch below
                // turns into an import error.
                List<string> tempList = new List<string>(asmLocations);
                foreach (string asmlocation in tempList)
                {
                    string satelliteError;
                    GetSatelliteAssemblies(asmlocation, cultureList, DependentFileSubFolder, asmLocations, out satelliteError);
                }

                if (asm != null)
                {
                    // Retrieve vendor name specified in the assembly.
                    vendorName = GetVendorName(asm);
                    // Set FullName = Vendor Name + "__" + File Name if Vendor Name is not empty.
                    if (vendorName != string.Empty)
                    {
                        FileInfo info = new FileInfo(PrimaryFile);
                        string fileName = info.Name;
                        // Example: a company value "Acme Corp" is cleaned to "Acme_Corp" and, with
                        // file Gauges.dll, becomes "Acme_Corp__Gauges.dll".
                        vendorName = vendorName + "__" + fileName;
                    }

                    string ErrorMessage = string.Empty;
                    // Get client controls info from assembly.
                    ControlNames = GetClientControlNamesAndThumbnails(asm, out ControlFullNames, out ControlThumbnails, out ErrorMessage);
                    // Finding no controls is logged as a warning but is not reported through
                    // errorMessage.
                    if (ControlNames == null || ErrorMessage != string.Empty || ControlNames.Length <= 0)
                    {
                        Logger.LogWarning("Controls not found in " + asm.Location + ". " + ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Failed to import client control. Message : " + ex;
            }
            if (errorMessage != String.Empty)
            {
                Logger.LogWarning(errorMessage);
            }
            // The assembly is returned even if control enumeration failed; it is null only when
            // loading failed.
            return asm;
        }

        /// <summary>
        /// Loads the assembly and returns all the dependent assembly names
        /// </summary>
        /// <param name="PrimaryFile">Fully Qualified Path of the Assembly</param>
        /// <param name="AsmLocations">OUT: Returns a list of the assembly and dependent assembly locations</param>
        /// <param name="ErrorMsg">OUT: Returns the error message, if any</param>
        /// <returns>Reflection.Assembly - returns the asm object</returns>
        protected Assembly LoadAssembly(string PrimaryFile, bool loadfromfile, out List<string> AsmLocations, out string ErrorMsg)
        {
            ErrorMsg = "";
            AsmLocations = null;
            try
            {
                // A null path becomes empty so that File.Exists gives false and the "does not
                // exist" message follows.
                if (PrimaryFile == null)
                {
                    PrimaryFile = String.Empty;
                }

                if (File.Exists(PrimaryFile))
                {
                    Assembly asm = null;
                    if (loadfromfile)
                    {
                        asm = LoadAssemblyFromFile(PrimaryFile);
                    }
                    else
                    {
                        asm = Assembly.LoadFrom(PrimaryFile);
                    }
                    // locations holds assembly full names and is used to avoid visiting an
                    // assembly twice; it starts with the primary assembly so a cycle back to it
                    // stops.
                    List<string> locations = new List<string>();
                    locations.Add(asm.FullName);
                    
                    AsmLocations = new List<string>();
                    // AsmLocations holds file paths, with the primary file always first.
                    AsmLocations.Add(PrimaryFile);
                    GetDependantAssemblies(asm, Path.GetDirectoryName(PrimaryFile), loadfromfile, locations, AsmLocations, out ErrorMsg);
                    // A missing non-system dependency fails the whole load, and null is returned
                    // even though the assembly is already loaded.
                    if (ErrorMsg == String.Empty)
                    {
                        return asm;
                    }
                }
                else
                {
                    ErrorMsg = PrimaryFile + " File does not exist";
                }
            }
            catch (Exception ex)
            {
                ErrorMsg = ex.Message;
            }
            Logger.LogTrace("Failed to retrieve client control's dependent assemblies. Message : " + ErrorMsg);
            return null;
        }

        private Assembly LoadAssemblyFromFile(string asmpath)
        {
            // Loading from file locks the file
            // Hence we are loading the bytes and creating an Assembly
            using (FileStream fs = new FileStream(asmpath, FileMode.Open, FileAccess.Read))
            {
                int size = (int)fs.Length;
                byte[] asmbytes = new byte[size];
                // One Read call is relied on to fill the buffer; files of 2 GB or more overflow
                // the int cast.
                fs.Read(asmbytes, 0, size);
                return Assembly.Load(asmbytes);
            }

        }
        private MxValue GetThumbNail(Type clientControlType)
        {
            byte[] data = GetThumbNailData(clientControlType);
            if (data != null)
            {
                IMxValue thumbnailMxVal = new MxValue();
                Logger.LogTrace("Thumbnail size:" + data.Length.ToString());
                thumbnailMxVal.PutCustomStructVB(0, ref data);
                return (MxValue) thumbnailMxVal;
            }
            return null;
        }

        private byte[] GetThumbNailData(Type clientControlType)
        {
            ToolboxBitmapAttribute toolboxBitmapAttrib = null;
            Image image = null;
            try
            {
                // CustomAttributeData reads attributes without running their constructors; the
                // attribute is then rebuilt by GetCustomAttribute.
                IList<CustomAttributeData> customAttribsList = CustomAttributeData.GetCustomAttributes(clientControlType);
                if (customAttribsList != null)
                {
                    toolboxBitmapAttrib = GetCustomAttribute(customAttribsList, typeof(ToolboxBitmapAttribute)) as ToolboxBitmapAttribute;

                    if (toolboxBitmapAttrib != null)
                    {
                        image = toolboxBitmapAttrib.GetImage(null);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.LogTrace("Failed to load thumbnail. Message: " + ex);
            }
            // The built-in 100x100 bitmap resource is used when the type has no toolbox bitmap or
            // reading it failed.
            if (image == null)
            {
                Logger.LogTrace("Using default thumbnail");
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                Stream resStream = thisAssembly.GetManifestResourceStream("ElleLix.Configuration.GraphicHelper.Clientcontrol_100x100.bmp");
                if (resStream != null)
                {
                    image = new Bitmap(resStream);
                }
                
            }

            if (image != null)
            {
                byte[] archivedBits = null;
                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream(100);
                    image.Save(ms, ImageFormat.Png);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // PNG written, so the array may carry trailing zero bytes.
                    archivedBits = ms.GetBuffer();
                }
                catch (Exception ex)
                {
                    Logger.LogError("Error creating thumbnail: " + ex.Message);
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Close();
                    }
                }
                return archivedBits;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Types are compared by full name rather than identity, so a base type loaded in another
        /// context still matches.
        /// </summary>
        private bool IsDerivedFrom(Type controlType, Type baseType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                if (type.FullName == baseType.FullName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds an attribute by calling its constructor that matches the recorded argument
        /// types. Named arguments are not applied. Returns null when no attribute matches or no
        /// matching constructor exists.
        /// </summary>
        private object GetCustomAttribute(IList<CustomAttributeData> attributes, Type attributeType)
        {
            foreach (CustomAttributeData attribData in attributes)
            {
                if (attribData.Constructor.ReflectedType.FullName == attributeType.FullName)
                {
                    Type[] constructorArgs = Type.EmptyTypes;
                    object[] constructorData = null;

                    if (attribData.ConstructorArguments.Count > 0)
                    {
                        constructorArgs = new Type[attribData.ConstructorArguments.Count];
                        constructorData = new object[attribData.ConstructorArguments.Count];
                        for (int i = 0; i < attribData.ConstructorArguments.Count; i++)
                        {
                            constructorArgs[i] = attribData.ConstructorArguments[i].ArgumentType;
                            constructorData[i] = attribData.ConstructorArguments[i].Value;
                        }
                    }
                    // attributeType comes from this domain, so the attribute is built against this
                    // domain's copy of the type.
                    ConstructorInfo constructor = attributeType.GetConstructor(constructorArgs);
                    if (constructor == null)
                    {
                        break;
                    }
                    object attribute = constructor.Invoke(constructorData);
                    return attribute;
                }
            }
            return null;
        }

        /// <summary>
        /// Filters the recursive result: system assemblies are dropped, and the two lists stay
        /// parallel by index.
        /// </summary>
        private void GetDependantAssemblies(Assembly assembly, string searchdir, bool loadfromfile, List<string> dependentAssemblies, List<string> asmLocations, out string ErrorMessage)
        {
            List<string> locations = new List<string>();
            List<string> fileNames = new List<string>();
            LoadDependantAssemblies(assembly, searchdir, loadfromfile, locations, fileNames, out ErrorMessage);
            for (int i = 0; i < locations.Count; i++)
            {
                if (!ClientControlInfo.IsSystemAssembly(locations[i]))
                {
                    dependentAssemblies.Add(locations[i]);
                    asmLocations.Add(fileNames[i]);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over references. Each one is first looked for beside the primary file,
        /// then through normal binding. A missing non-system reference stops the walk with
        /// ErrorMessage set.
        /// </summary>
        private void LoadDependantAssemblies(Assembly assembly, string searchdir, bool loadfromfile, List<string> dependentAssemblies, List<string> asmLocations, out string ErrorMessage)
        {
            ErrorMessage = "";
            try
            {
                if (assembly != null)
                {
                    AssemblyName[] assemblyNames = assembly.GetReferencedAssemblies();
                    if (assemblyNames != null && assemblyNames.Length > 0)
                    {
                        foreach (AssemblyName assemblyName in assemblyNames)
                        {
                            try
                            {
                                Assembly asm = null;
                                string fileName = "";
                                try
                                {
                                    // Only ".dll" files are looked for beside the primary file;
                                    // other references fall back to Assembly.Load.
                                    fileName = Path.Combine(searchdir, assemblyName.Name) + ".dll";
                                    if (loadfromfile)
                                    {
                                        asm = LoadAssemblyFromFile(fileName);
                                    }
                                    else
                                    {
                                        asm = Assembly.LoadFrom(fileName);
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (asm == null)
                                    {
                                        asm = Assembly.Load(assemblyName.FullName);
                                        // With normal binding the path comes from the loaded
                                        // assembly, not from searchdir.
                                        fileName = asm.Location;
                                    }
                                }
                                catch
                                {
                                }

                                if (asm == null)
                                {
                                    if (ClientControlInfo.IsSystemAssembly(assemblyName.FullName))
                                    {
                                        Logger.LogWarning(assemblyName.FullName + " Dependant File does not exist.");
                                    }
                                    else
                                    {
                                        ErrorMessage = assemblyName.FullName + " Dependant File does not exist.";
                                        return;
                                    }
                                }

                                if (asm != null && !dependentAssemblies.Contains(asm.FullName))
                                {
                                    dependentAssemblies.Add(asm.FullName);
                                    asmLocations.Add(fileName);
                                    // The recursive call overwrites ErrorMessage, so an error
                                    // found deeper can be replaced by a later sibling's empty
                                    // result.
                                    LoadDependantAssemblies(asm, searchdir, loadfromfile, dependentAssemblies, asmLocations, out ErrorMessage);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogTrace("Failed to retrieve client control's dependent assemblies. Message : " + ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to retrieve client control's dependent assemblies. Message : " + ex);
            }
        }

        /// <summary>
        /// Retrieves the control names and thumbnail information from the given asssembly
        /// </summary>
        /// <param name="asm">The asm object containing the control classes</param>
        /// <returns>string[] - Returns the control names found in the assembly or null</returns>
        private string[] GetClientControlNamesAndThumbnails(Assembly asm, out string[] ControlFullName, out IMxValue[] ControlThumbnails, out string strErrorMessage)
        {
            ControlFullName = null;
            ControlThumbnails = null;
            strErrorMessage = string.Empty;

            try
            {
                bool importAllControls = false;

                //Check registry to see if we import all the controls
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ElleLix\\Framework", false))
                {
                    if (regKey != null)
                    {
                        try
                        {
                            // Any non-empty value turns the toolbox filter off; a value that is
                            // not a string throws inside the cast and is ignored, leaving the
                            // filter on.
                            String reg_val = (String)regKey.GetValue("ImportAllClientControls");
                            
                            if (reg_val != null && reg_val != String.Empty)
                            {
                                importAllControls = true;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
               
                //Now get the control names
                string[] ControlNames = GetClientControlNames(asm, out ControlFullName, importAllControls);

                //Now get the thumnail info
                if (ControlFullName != null)
                {
                    // Thumbnails run parallel to the full names, one slot per control; a slot is
                    // null if no image could be produced.
                    ControlThumbnails = new IMxValue[ControlFullName.Length];
                    for (int i = 0; i < ControlThumbnails.Length; i++)
                    {
                        Type type = asm.GetType(ControlFullName[i]);
                        ControlThumbnails[i] = GetThumbNail(type);
                    }
                }

                return ControlNames;

            }
            catch (ReflectionTypeLoadException rte)
            {
                if (rte.LoaderExceptions != null)
                {
                    foreach (Exception ex in rte.LoaderExceptions)
                    {
                        strErrorMessage += "\n" + ex.Message;
                    }
                }
                else
                {
                    strErrorMessage = rte.Message;
                }
            }
            catch (Exception ex)
            {
                strErrorMessage = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the control names found in the dotnet assembly
        /// </summary>
        /// <param name="asm">The dotnet assembly</param>
        /// <returns>string[] - Returns the control names found in the assembly or null</returns>
        protected string[] GetClientControlNames(Assembly asm, out string[] ControlFullNames, bool importAllControls)
        {
            ControlFullNames = null;
            Type[] types = asm.GetTypes();
            if (types != null)
            {
                List<string> fullNames = new List<string>();
                List<string> shortNames = new List<string>();

                foreach (Type type in types)
                {
                    // Only public top-level types qualify; nested public types have IsPublic
                    // false.
                    if (type.IsPublic)
                    {
                        // Must inherit from System.Windows.Forms.Control and cannot inherit from System.Forms.Form 
                        // and hence the check for UserControl or Control or other derived types
                        if (IsDerivedFrom(type, typeof(Control)) && !IsDerivedFrom(type, typeof(Form)))
                        {
                            // Must be non-static and non-abstract
                            if ((type.Attributes & TypeAttributes.Abstract) != TypeAttributes.Abstract)
                            {
                                // Must have a public parameterless constructor
                                ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                                if (constructor != null && constructor.IsPublic)
                                {
                                    //Only check toolbox flags if not ImportAllControls
                                    if (!importAllControls)
                                    {
                                        // Must not have a ToolboxItemAttribute  on the type
                                        IList<CustomAttributeData> customAttribsList = CustomAttributeData.GetCustomAttributes(type);
                                        ToolboxItemAttribute toolboxAttrib = GetCustomAttribute(customAttribsList, typeof(ToolboxItemAttribute)) as ToolboxItemAttribute;

                                        // A ToolboxItem attribute with a null item type, e.g.
                                        // [ToolboxItem(false)], hides the control unless all
                                        // controls are being imported.
                                        if (toolboxAttrib != null && toolboxAttrib.ToolboxItemType == null)
                                        {
                                            continue;
                                        }
                                    }
                                    
                                    // shortNames and fullNames stay parallel by index.
                                    shortNames.Add(type.Name);
                                    fullNames.Add(type.FullName);
                                    
                                }
                            }
                        }
                    }
                }
                ControlFullNames = fullNames.ToArray();
                return shortNames.ToArray();
            }
            return null;
        }

        // Returns the vendor name ( From Company attribute in AssemblyInfo ) used in navigation tree.
        private string GetVendorName(Assembly controlAssembly)
        {
            string vendorName = string.Empty;
            string vendorNameFromAttribute = null;
            try
            {
                IList<CustomAttributeData> assemblyAttributesList = CustomAttributeData.GetCustomAttributes(controlAssembly);
                AssemblyCompanyAttribute companyAttribute = GetCustomAttribute(assemblyAttributesList, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;

                if (companyAttribute != null)
                {
                    vendorNameFromAttribute = companyAttribute.Company;
                }

                if (vendorNameFromAttribute != null && vendorNameFromAttribute != string.Empty)
                {
                    char[] vendorNameChars = vendorNameFromAttribute.ToCharArray();
                    if (vendorNameChars != null && vendorNameChars.Length > 0)
                    {
                        // Make sure vendor name does not contain any special characters.The GUI may have issues.
                        for (int index = 0; index < vendorNameChars.Length; ++index)
                        {
                            // Example: "A&B Inc." becomes "A_B_Inc_", then trimmed to "A_B_Inc".
                            if (!char.IsLetterOrDigit(vendorNameChars[index]))
                            {
                                vendorNameChars[index] = '_';
                            }
                        }
                        vendorNameFromAttribute = new string(vendorNameChars);
                        // Make sure vendor name does not start or end with an underscore.
                        vendorName = vendorNameFromAttribute.Trim(new char[] { '_' });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Unable to retrieve vendor name from assembly {0}. Message: {1}", controlAssembly.FullName, ex));
            }

            Logger.LogTrace("Vendor name:" + vendorName);
            return vendorName;
        }

        public void GetSatelliteAssemblies(string assemblyLocation, List<string> CultureList, List<string> SubFolderNames, List<string> asmLocations, out string ErrorMessage)
        {
            ErrorMessage = "";
            try
            {
                FileInfo fileInfo = new FileInfo(assemblyLocation);
                // Drops the last four characters, assuming a ".dll" extension; "Gauges.dll" gives
                // "Gauges", so "Gauges.resources.dll" is looked for.
                string resourceFileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);

                DirectoryInfo mainDirInfo = fileInfo.Directory;
                foreach (DirectoryInfo subDirInfo in mainDirInfo.GetDirectories())
                {
                    if (CultureList.Contains(subDirInfo.Name))
                    {
                        foreach (FileInfo subDirFileInfo in subDirInfo.GetFiles())
                        {
                            if (subDirFileInfo.Name.Equals(resourceFileName + ".resources.dll"))
                            {
                                if (!SubFolderNames.Contains(subDirInfo.FullName))
                                {
                                    SubFolderNames.Add(subDirInfo.FullName);
                                }

                                // Each culture folder adds a satellite at most once, so repeated
                                // calls leave the lists unchanged.
                                if (asmLocations.Contains(subDirFileInfo.FullName))
                                {
                                    break;
                                }
                                asmLocations.Add(subDirFileInfo.FullName);
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                Logger.LogTrace("GetSatelliteAssemblies Failes for :" + assemblyLocation);
            }
        }
        #endregion
    }
}
