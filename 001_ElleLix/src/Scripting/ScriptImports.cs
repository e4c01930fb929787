/*
 * Gives each galaxy name its own AppDomain, shared by every ScriptImports instance initialized
 * with that name and kept in a static table under a lock. The first initialization for a name
 * creates the domain and a remoted ScriptImportsInternal inside it. That object loads
 * QuickScriptLibrary.dll, a few framework assemblies and the vendor DLLs described by XML files in
 * the library folder. Later initializations reuse the domain. A reset count reaching ten, or a
 * newer write time on the library folder, unloads and rebuilds it. Each initialization bumps a
 * usage count that Dispose lowers, and Unload waits for that count to reach zero.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Threading;
using System.Xml;
using System.IO;

namespace ElleLix.Scripting
{
  [Guid("9253797D-2F0E-456d-81E0-F722BFD70174")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class ScriptImports : IDisposable
  {
    /// <summary>
    /// Maps galaxy name to AppDomainInfo for all instances; every read and change of the table
    /// happens under its SyncRoot.
    /// </summary>
    private static readonly Hashtable AppDomains = new Hashtable();
    private ScriptImportsInternal Internal = null;
    /// <summary>
    /// Shared entry for this instance's galaxy; it is null before Initialize and after Unload.
    /// </summary>
    private AppDomainInfo AppDomainInfo;

    public AppDomain AppDomain { get {
      return AppDomainInfo.AppDomain;
    }}

    public void Initialize(string galaxyName, string libraryPath, string repositoryPath)
    {
      InternalInitialize(galaxyName, libraryPath, repositoryPath, false);
    }

    public void InitializeAndBumpResetCount(string galaxyName, string libraryPath, string repositoryPath)
    {
      InternalInitialize(galaxyName, libraryPath, repositoryPath, true);
    }

    private void InternalInitialize(string galaxyName, string libraryPath, string repositoryPath, bool bumpResetCount)
    {
      lock (AppDomains.SyncRoot)
      {
        AppDomainInfo = AppDomains.ContainsKey(galaxyName) ? (AppDomainInfo)AppDomains[galaxyName] : null;

        if (NeedToUnload(libraryPath))
        {
          // Unload also clears AppDomainInfo, so the branch below builds a fresh domain. The
          // nested lock is the same Monitor this thread already holds, so it re-enters without
          // blocking.
          Unload(galaxyName);
        }

        if (AppDomainInfo == null)
        {
          AppDomainInfo = new AppDomainInfo(galaxyName, libraryPath, repositoryPath);
          AppDomains[galaxyName] = AppDomainInfo;
        }
        if (bumpResetCount)
        {
            // Only InitializeAndBumpResetCount raises this count; a rebuilt AppDomainInfo starts
            // again at 0.
            AppDomainInfo.ResetCount++;
        }

        // Interlocked because Dispose lowers the count outside the lock. Each initialization needs
        // one matching Dispose, or Unload for this galaxy keeps waiting.
        Interlocked.Increment(ref AppDomainInfo.Count);
        Internal = AppDomainInfo.ScriptImportsInternal;
      }
    }

    private bool NeedToUnload(string libraryPath)
    {
      if (AppDomainInfo != null)
      {
        // Exact match: after ten bumping initializations the count is 10, and the next
        // initialization of either kind reloads the domain.
        if (AppDomainInfo.ResetCount == 10)
        {
          return true;
        }

        // If the folder was missing when the domain was built, LastWriteTime is still MinValue, so
        // a folder that appears later always counts as newer and forces a reload.
        if (AppDomainInfo.LastWriteTime > DateTime.MinValue || Directory.Exists(libraryPath))
        {
          if (Directory.GetLastWriteTimeUtc(libraryPath) > AppDomainInfo.LastWriteTime)
          {
            return true;
          }
        }
      }

      return false;
    }

    public void Unload(string galaxyName)
    {
      lock (AppDomains.SyncRoot)
      {
        AppDomainInfo = AppDomains.ContainsKey(galaxyName) ? (AppDomainInfo)AppDomains[galaxyName] : null;

        if (AppDomainInfo != null)
        {
          // Polls every 10 ms until all instances using this domain are disposed; the lock stays
          // held throughout, so other initializations wait as well.
          while (AppDomainInfo.Count > 0)
          {
            Thread.Sleep(10);
          }
          // The AppDomain property reads AppDomainInfo, so the unload has to happen before that
          // field is cleared below.
          AppDomain.Unload(AppDomain);
          AppDomains.Remove(galaxyName);
          AppDomainInfo = null;
        }
      }
    }

    public void Dispose()
    {
      if (AppDomainInfo != null)
       {
         Interlocked.Decrement(ref AppDomainInfo.Count);
       }
    }

    public bool DoesLibraryVersionExist(string fullLibraryName)
    {
      return Internal.DoesLibraryVersionExist(fullLibraryName);
    }

    public string GetFullLibraryName(string libraryName)
    {
      return Internal.GetFullLibraryName(libraryName);
    }

    /// <summary>
    /// Reads the calling domain's data, so it returns the loaded list only when called inside a
    /// galaxy domain; elsewhere GetData returns null unless that domain set the key.
    /// </summary>
    public static IList Assemblies
    {
      get
      {
        return (IList)AppDomain.CurrentDomain.GetData("Assemblies");
      }
    }
  }

  /// <summary>
  /// Lives inside the galaxy domain; deriving from MarshalByRefObject lets the default domain call
  /// it through a proxy.
  /// </summary>
  class ScriptImportsInternal:MarshalByRefObject
  {
    public readonly IList Assemblies = new ArrayList();
    private readonly Hashtable Libraries = new Hashtable();
    private static readonly string ExePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
    private static readonly string QuickScriptLibraryPath = Path.Combine(ExePath, "QuickScriptLibrary.dll");

    public void LoadImportedLibraries(string libraryPath, string repositoryPath)
    {
      if (File.Exists(QuickScriptLibraryPath))
      {
        Assemblies.Add(Assembly.LoadFrom(QuickScriptLibraryPath));
      }

      // One type from each framework assembly, so that those assemblies are added to the list.
      Type[] dotNetType = new Type[] {typeof(int), typeof(System.Timers.Timer), typeof(System.Data.DataSet), typeof(System.Xml.XmlDocument), typeof(System.Web.HttpRequest), typeof(System.Web.Services.WebService)};
      foreach (Type type in dotNetType)
      {
        Assemblies.Add(type.Assembly);
      }

      if (Directory.Exists(libraryPath))
      {
        // A file contributes only if it has a scriptLibrary root with both name and vendor
        // children.
        foreach (string aaslib in Directory.GetFiles(libraryPath, "*.xml"))
        {
          XmlDocument doc = new XmlDocument();
          // With no resolver, external entities and DTDs referenced by the XML are not fetched.
          doc.XmlResolver = null;
          doc.Load(aaslib);
          XmlNode root = doc.SelectSingleNode("/scriptLibrary");
          if (root != null)
          {
            XmlNode nameNode = root["name"];
            if (nameNode != null)
            {
              XmlNode vendorNode = root["vendor"];
              if (vendorNode != null)
              {
                string libraryName = nameNode.InnerText;
                string aaslibPath = Path.Combine(libraryPath, Path.GetFileNameWithoutExtension(aaslib) + ".aaslib");
                // The .aaslib file with the same base name supplies the version timestamp, kept in
                // UTC.
                DateTime libraryWriteTime = File.GetLastWriteTime(aaslibPath).ToUniversalTime();
                // Builds repositoryPath\vendor\name.dll from the vendor text and the library name.
                string dllPath = String.Format(@"{0}\{1}\{2}.dll", repositoryPath, vendorNode.InnerText, libraryName);
                try
                {
                  Assemblies.Add(Assembly.LoadFrom(dllPath));
                  // Recorded only after the load succeeds; a DLL that fails to load leaves no
                  // entry, so DoesLibraryVersionExist reports false for it.
                  Libraries[libraryName] = libraryWriteTime;
                }
                catch
                {
                }
              }
            }
          }
        }
      }

      // Published as domain data so the static ScriptImports.Assemblies can read it from inside
      // this domain.
      AppDomain.CurrentDomain.SetData("Assemblies", Assemblies);
    }

    public bool DoesLibraryVersionExist(string fullLibraryName)
    {
      // Everything before the first comma is the library name, so "Pumps,..." looks up "Pumps".
      string libraryName = fullLibraryName.Split(',')[0];
      return Libraries.Contains(libraryName) && GetFullLibraryName(libraryName) == fullLibraryName;
    }

    public string GetFullLibraryName(string libraryName)
    {
      // Name, a comma, then the recorded write time; the '/' is the current culture's date
      // separator, and an unknown name yields just "name,".
      return String.Format("{0},{1:M/d/yyyy HH:mm:ss}", libraryName, Libraries[libraryName]);
    }
  }

  class AppDomainInfo
  {
    public readonly AppDomain AppDomain;
    public readonly ScriptImportsInternal ScriptImportsInternal;
    public int ResetCount;
    public int Count;
    public DateTime LastWriteTime = DateTime.MinValue;

    public AppDomainInfo(string galaxyName, string libraryPath, string repositoryPath)
    {
      AppDomain = AppDomain.CreateDomain(galaxyName);
      // Creates the object inside the new domain and returns a proxy to it.
      ScriptImportsInternal = (ScriptImportsInternal) AppDomain.CreateInstanceAndUnwrap(typeof(ScriptImportsInternal).Assembly.GetName().FullName, typeof(ScriptImportsInternal).FullName);
      ((ILease)RemotingServices.GetLifetimeService(ScriptImportsInternal)).Renew(TimeSpan.FromDays(20 * 365));
      ScriptImportsInternal.LoadImportedLibraries(libraryPath, repositoryPath);
      if (Directory.Exists(libraryPath))
      {
        // Taken after loading, and compared by NeedToUnload on later initializations.
        LastWriteTime = Directory.GetLastWriteTimeUtc(libraryPath);
      }
    }
  }
}
