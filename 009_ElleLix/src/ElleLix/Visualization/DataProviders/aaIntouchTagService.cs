/*
 * Resolves InTouch-style tag references such as "intouch:Tag" or "intouch:Access:Tag" into
 * CalConnectionInfo connection settings. aaIntouchTagService finds the InTouch application
 * directory through profile lookups and loads that directory's dde.cfg into an aaAccessNameList,
 * lazily if no path was given. aaAccessNameList parses the file line by line into aaAccessName
 * entries keyed by upper-cased name, then asks the connection manager which data source each
 * failover-enabled entry currently uses. Remote references copy the node, application, topic and
 * connection type from the chosen source. Finalizers only log a dispose error, so owners must call
 * Dispose.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.DataProviders
{
    internal class Win32
    {
        /// <summary>
        /// P/Invoke declaration of kernel32's GetCurrentThreadId, which returns the calling native
        /// thread's id.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetCurrentThreadId();
    }

    /// <summary>
    /// Entry point for tag resolution. It owns the access name list it builds, but not the
    /// connection manager it is handed.
    /// </summary>
    public class aaIntouchTagService : IDisposable
    {
        /// <summary>
        /// Win32 profile reader, used here as a fallback that reads the InTouch application
        /// directory from an explicit ini file path.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        static extern int GetPrivateProfileString(string AppName, string KeyName, string Default, StringBuilder returnString, int size, string name);

        /// <summary>
        /// Profile reader from ItAppPath.dll, called like GetPrivateProfileString but without a
        /// file name. Its strings are marshalled as ANSI, and the result goes into returnString,
        /// capped at size characters.
        /// </summary>
        [DllImport("ItAppPath.dll", CharSet = CharSet.Auto)]
        private static extern int wwGetProfileString([MarshalAs(UnmanagedType.LPStr)] string AppName, [MarshalAs(UnmanagedType.LPStr)] string KeyName,
            [MarshalAs(UnmanagedType.LPStr)] string Default, [MarshalAs(UnmanagedType.LPStr)] StringBuilder returnString, int size);

        /// <summary>
        /// Stays null until a list is loaded; ResolveRemoteTag and GetAccessName both treat null as
        /// "not loaded yet".
        /// </summary>
        private aaAccessNameList m_AccessNameList = null;
        private aaCalConnectionManager m_CalManager = null;
        /// <summary>
        /// Makes GetAccessName attempt the profile-based load at most once, even when that attempt
        /// fails.
        /// </summary>
        private bool                   m_AlreadyRetrieveFromIntouch=false;
        
        /// <summary>
        /// class constructor
        /// </summary>
        public aaIntouchTagService(aaCalConnectionManager CalMgr)
        {
            // A list is not built here; the first ResolveRemoteTag or GetAccessName call locates
            // the application directory and loads it.
            m_AccessNameList = null;
            m_CalManager = CalMgr;
        }

        public aaIntouchTagService(string IntouchAppPath,
                                   aaCalConnectionManager CalMgr)
        {
            // Loads dde.cfg from the given directory right away.
            m_AccessNameList = new aaAccessNameList(IntouchAppPath, CalMgr);
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// just logs the missed dispose.
        /// </summary>
        ~aaIntouchTagService() { aaVisLogger.LogDisposeError(this.GetType()); }

        /// <summary>
        /// Dispose this service
        /// </summary>
        public void Dispose()
        {
            // Disposing the list disposes every aaAccessName in it, which silences their finalizer
            // logging too. The connection manager is not disposed here.
            if (m_AccessNameList != null) m_AccessNameList.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finds the InTouch application directory and, if one is found, replaces m_AccessNameList
        /// with a freshly parsed list. It returns true whenever a path was found, even if parsing
        /// dde.cfg then failed and left the list empty.
        /// </summary>
        internal bool getAccessNameListFromIntouch()
        {
            bool     ret        = false;
            StringBuilder path  = new StringBuilder(1000);

            // Read intouch app path
            wwGetProfileString("Intouch", "ApplicationDirectory", "", path, 1000);
            // An empty result from the ItAppPath lookup triggers a second attempt that reads the
            // same section and key from %USERPROFILE%\windows\win.ini.
            if (path.Length == 0)
            {
                string delimited = System.Environment.GetEnvironmentVariable("USERPROFILE");
                if (delimited.Length > 0)
                {
                    delimited += @"\windows\win.ini";
                    GetPrivateProfileString("Intouch", "ApplicationDirectory", "", path, 1000, delimited);
                }
            }

            // StringBuilder length reflects the characters the native call wrote, so a length of
            // zero means neither lookup produced a directory.
            if (path.Length > 0)
            {
                m_AccessNameList = new aaAccessNameList(path.ToString(), m_CalManager);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Fills ConnInfo for a reference of the form prefix:AccessName:Tag. Token 1 selects the
        /// access name; tokens from index 2 onward are appended to ConnInfo.TagName, joined with
        /// dots.
        /// </summary>
        internal bool ResolveRemoteTag(string ReferenceString, ref CalConnectionInfo ConnInfo)
        {
            string[] tagTokens = ReferenceString.Split(':');
            bool     ret       = false;
 
            // Unlike GetAccessName, this path retries the directory lookup on every call for as
            // long as the list is still null.
            if ((m_AccessNameList == null) && (!getAccessNameListFromIntouch()))
                return ret;

            if (m_AccessNameList != null)
            {
                // The lookup is case-insensitive because list keys and the search name are both
                // upper-cased.
                aaAccessName accessname = m_AccessNameList.GetAccessNameByName(tagTokens[1]);
                if (accessname != null)
                {
                    // UsePrimaryDataSource defaults to true. It changes only for failover-enabled
                    // names, based on the connection manager's answer during loading.
                    if (accessname.UsePrimaryDataSource)
                    {
                        ConnInfo.Node        = accessname.PrimaryDataSource.NodeName;
                        ConnInfo.Application = accessname.PrimaryDataSource.ApplicationName;
                        ConnInfo.Topic       = accessname.PrimaryDataSource.TopicName;
                        ConnInfo.ConnType    = accessname.PrimaryDataSource.ConnectionType;
                    }
                    else //use secondary data source
                    {
                        ConnInfo.Node        = accessname.SecondaryDataSource.NodeName;
                        ConnInfo.Application = accessname.SecondaryDataSource.ApplicationName;
                        ConnInfo.Topic       = accessname.SecondaryDataSource.TopicName;
                        ConnInfo.ConnType    = accessname.SecondaryDataSource.ConnectionType;
                    }
                   
                    // Keeps a reference to the shared aaAccessName, so later failover state
                    // changes on that object are visible through ConnInfo.
                    ConnInfo.accessname = accessname;

                    // Add the rest as tagname if any
                    for (int i = 2; i < tagTokens.Length; i++)
                    {
                        // Example: "intouch:PLC1:Tank.Level" splits into three tokens, so only
                        // "Tank.Level" is appended and no dot is added. A fourth token would be
                        // joined as "Tank.Level.X".
                        if (i > 2) ConnInfo.TagName = ConnInfo.TagName + ".";
                        ConnInfo.TagName = ConnInfo.TagName + tagTokens[i];
                    }

                    // Success requires only that the access name exists. The chosen source's
                    // fields may still be empty strings when the file omitted them.
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the access name with this name, compared case-insensitively, or null. If nothing
        /// is loaded yet, it tries the profile-based load once for the life of this object.
        /// </summary>
        public aaAccessName GetAccessName(string accessname)
        {
            if (m_AccessNameList != null)
                return m_AccessNameList.GetAccessNameByName(accessname);
            else
            {
                // The flag is set before the attempt, so a failed lookup is not repeated by later
                // calls to this method.
                if (m_AlreadyRetrieveFromIntouch == false)
                {
                    m_AlreadyRetrieveFromIntouch = true;
                    if (getAccessNameListFromIntouch())
                    {
                        if (m_AccessNameList != null)
                            return m_AccessNameList.GetAccessNameByName(accessname);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// ResolveIntouchTag
        /// </summary>
        /// <param name="ReferenceString">reference string</param>
        /// <param name="ConnInfo"></param>
        /// <returns>whether executed sucessful</returns>
        public bool ResolveIntouchTag(string ReferenceString, 
                                      out CalConnectionInfo ConnInfo)
        {
            // ConnInfo is always assigned first, so callers get a fresh object even when the
            // method returns false.
            ConnInfo = new CalConnectionInfo();
            // The prefix is compared in lower case, so "InTouch:Tag" and "INTOUCH:Tag" are both
            // accepted.
            const string aatagpath = "intouch";
            string[] tagTokens = ReferenceString.Split(':');
            try
            {
                // check whether it is special tag
                if ((tagTokens == null) || (tagTokens.Length < 2)) return false;

                // simple tag reference
                if (tagTokens.Length == 2)
                {
                    // Example: "intouch:Level1" becomes a local DDE connection to this machine,
                    // application "View", tag "Level1".
                    if (tagTokens[0].ToLower() != aatagpath) return false;

                    ConnInfo.Node = System.Environment.MachineName;
                    ConnInfo.Application = "View";
                    // The topic depends on the manager's license flag: read-only licenses use a
                    // fixed identifier string, and all others use "Tagname".
                    if (m_CalManager.m_readOnlyLicense == true)
                        ConnInfo.Topic = "6413B6E4-6DA5-4c94-9E20-62A6849375BA";
                    else
                        ConnInfo.Topic = "Tagname";
                    ConnInfo.ConnType = CONNECTIONTYPE.DDE;
                    ConnInfo.isLocalConnection = true;
                    ConnInfo.TagName = tagTokens[1];

                    return true;
                }
                else if (tagTokens.Length == 3)
                {
                    // Exactly three tokens form a remote reference. Four or more are rejected
                    // here, so through this path ResolveRemoteTag only ever sees three tokens.
                    if (tagTokens[0].ToLower() != aatagpath) return false;
                    ConnInfo.isLocalConnection = false;
                    return ResolveRemoteTag(ReferenceString, ref ConnInfo);
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // Any exception during resolution, including ones from loading the list, is logged
                // and turned into a false result.
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, e.ToString()));
                return false;
            }

        }
    }


    /// <summary>
    /// Parses an InTouch dde.cfg into aaAccessName entries. It stores them in a SortedList keyed by
    /// upper-cased access name and owns and disposes those entries.
    /// </summary>
    public class aaAccessNameList : IDisposable
    {
        /// <summary>
        /// The section and field markers are matched as substrings of each upper-cased, trimmed
        /// line, so they must stay upper case.
        /// </summary>
        private const string s_cszKeyBeginDdeSrcDef  = "BEGIN DDE SOURCE DEFINITION";
        private const string s_cszKeyEndDdeSrcDef    = "END DDE SOURCE DEFINITION";
        private const string s_cszKeyAccessName      = "SOURCE NAME:";
        private const string s_cszKeyNodeAppName     = "APPLICATION NAME:";
        private const string s_cszKeyTopicName       = "TOPIC NAME:";
        private const string s_cszKeyProtocol        = "SUITELINK:"; 
        private const string s_cszKeyPrimarySource   = "PRIMARY DATA SOURCE";
        private const string s_cszKeySecondarySource = "SECONDARY DATA SOURCE";
        private const string s_cszKeyFailOverInfo    = "BEGIN FAILOVER INFORMATION";

        private SortedList m_AccessNameList  = null;
        private aaCalConnectionManager m_CalManager = null;
        /// <summary>
        /// aaAccessNameList constructor
        /// </summary>
        public aaAccessNameList(string IntouchAppPath, aaCalConnectionManager CalMgr)
        {
            m_AccessNameList = new SortedList();
            m_CalManager     = CalMgr;
            // A failed parse is only logged. The object is still usable and holds whatever entries
            // were added before the failure.
            if (!getAccessNameListFromIntouchFile(IntouchAppPath))
                Logger.LogWarning("failed to retrieve accessname list from intouch");

        }


		/// <summary>
		/// Disposes each entry before clearing, so that none of them reaches its logging finalizer.
		/// </summary>
		internal bool ClearList()
		{
			if (m_AccessNameList != null)
			{
				for(int i = 0; i < m_AccessNameList.Count; i++)
				{
					aaAccessName tag = (aaAccessName) m_AccessNameList.GetByIndex(i);
					tag.Dispose();
				}
				m_AccessNameList.Clear();
			}
			return true;
		}

        /// <summary>
        /// Reads one entry per BEGIN/END DDE SOURCE DEFINITION block. Within an else-if chain, the
        /// first marker found in a line decides how that line is handled. Returns false on an empty
        /// path or on any exception, such as a missing file, a non-numeric protocol value, or a
        /// duplicate access name.
        /// </summary>
        internal bool getAccessNameListFromIntouchFile(string IntouchAppPath)
        {
            bool        ret = false;
            StreamReader sr = null;
            string strLine  = null;
            bool   isSecondaryDataSource = false;
            aaAccessName accessname = null;

            try
            {
                if (string.IsNullOrEmpty(IntouchAppPath))
                {
                    return ret;
                }
                string fileName = IntouchAppPath + @"\dde.cfg";
                sr = new StreamReader(fileName);
                
                if (sr == null) return ret;

                while ((strLine = sr.ReadLine()) != null)
                {
                    // The upper-cased copy is used only for marker matching. Values are cut from
                    // the original line, so their case is kept.
                    string stroutput = strLine;
                    stroutput = stroutput.ToUpper();
                    stroutput = stroutput.Trim();

                    if (stroutput.IndexOf(s_cszKeyBeginDdeSrcDef) != -1)
                    {
                        // Every field is reset for each block, and the section flag goes back to
                        // primary, so values never carry over from the previous definition.
                        accessname = new aaAccessName();
                        accessname.AccName = "";
                        accessname.FailBackDelay = 0;
                        accessname.FailBackEnable= false;
                        accessname.FailOverDelay = 0;
                        accessname.FailOverEnable = false;
                        accessname.FailOverExpression = "";
                        accessname.PrimaryDataSource.ApplicationName= "";
                        accessname.PrimaryDataSource.ConnectionType = CONNECTIONTYPE.DDE;
                        accessname.PrimaryDataSource.NodeName = "";
                        accessname.PrimaryDataSource.TopicName = "";
                        accessname.SecondaryDataSource.ApplicationName = "";
                        accessname.SecondaryDataSource.ConnectionType = CONNECTIONTYPE.DDE;
                        accessname.SecondaryDataSource.NodeName = "";
                        accessname.SecondaryDataSource.TopicName = "";
                        isSecondaryDataSource = false;
                    }
                    else if (stroutput.IndexOf(s_cszKeyEndDdeSrcDef) != -1)
                    {
                        if (accessname != null)
                        {
                            // Entries are added only at the END marker. SortedList.Add throws on a
                            // duplicate upper-cased name, which aborts the rest of the parse
                            // through the catch below.
                            m_AccessNameList.Add(accessname.AccName.ToUpper(), accessname);
                            accessname = null;
                        }
                    }
                    else if (stroutput.IndexOf(s_cszKeyAccessName) != -1)
                    {
                        if (accessname != null)
                        {
                            int index = strLine.IndexOf(":");
                            // The value is everything after the first ':' on the line, trimmed.
                            accessname.AccName = strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim();
                        }
                    }
                    else if (stroutput.IndexOf(s_cszKeyNodeAppName) != -1)
                    {
                        if (accessname != null)
                        {
                            // Records which section the latest application-name line belonged to,
                            // so after the block it reflects the last such line.
                            accessname.IsSecondaryDataSource = isSecondaryDataSource;
                            int index = strLine.IndexOf(":");

                            // retrieve the node application and topic
                            string strName = strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim();

                            if (strName != null)
                            {
                                // Removes every double backslash, then splits on single
                                // backslashes. Example: "\\NODE1\view" becomes "NODE1\view", which
                                // yields node NODE1 and application view. A bare "view" sets only
                                // the application and leaves the node empty.
                                strName = strName.Replace(@"\\", "");
                                string[] name = strName.Split('\\');
                                if (name.Length == 1)
                                {
                                    if (isSecondaryDataSource)
                                        accessname.SecondaryDataSource.ApplicationName = name[0].Trim();
                                    else
                                        accessname.PrimaryDataSource.ApplicationName = name[0].Trim();
                                }
                                else if (name.Length > 1)
                                {
                                    if (isSecondaryDataSource)
                                    {
                                        accessname.SecondaryDataSource.NodeName = name[0].Trim();
                                        accessname.SecondaryDataSource.ApplicationName = name[1].Trim();
                                    }
                                    else
                                    {
                                        accessname.PrimaryDataSource.NodeName = name[0].Trim();
                                        accessname.PrimaryDataSource.ApplicationName = name[1].Trim();
                                    }
                                }
                            }
                        }
                    }
                    else if (stroutput.IndexOf(s_cszKeyTopicName) != -1)
                    {
                        if (accessname != null)
                        {
                            int index = strLine.IndexOf(":");
                            if (isSecondaryDataSource)
                                accessname.SecondaryDataSource.TopicName = strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim();
                            else
                                accessname.PrimaryDataSource.TopicName = strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim();
                        }
                    }
                    else if (stroutput.IndexOf(s_cszKeyProtocol) != -1)
                    {
                        if (accessname != null)
                        {
                            int     index   = strLine.IndexOf(":");
                            if( index != -1 )
                            {
                                // Convert.ToInt32 throws on a non-numeric value, which ends the
                                // whole parse. The codes map as 0 to DDE, 1 to SUITELINK, 2 to
                                // SUITELINK_THREAD, and any other number to CT_LMX.
                                int connectiontype = Convert.ToInt32(strLine.Substring( index + 1, strLine.Length-(index+1)).Trim() );

                                if (isSecondaryDataSource)
                                {
                                    if (connectiontype == 0)
                                        accessname.SecondaryDataSource.ConnectionType = CONNECTIONTYPE.DDE;
                                    else if (connectiontype == 1)
                                        accessname.SecondaryDataSource.ConnectionType = CONNECTIONTYPE.SUITELINK;
                                    else if (connectiontype == 2)
                                        accessname.SecondaryDataSource.ConnectionType = CONNECTIONTYPE.SUITELINK_THREAD;
                                    else
                                        accessname.SecondaryDataSource.ConnectionType = CONNECTIONTYPE.CT_LMX;
                                }
                                else
                                {
                                    if (connectiontype == 0)
                                        accessname.PrimaryDataSource.ConnectionType = CONNECTIONTYPE.DDE;
                                    else if (connectiontype == 1)
                                        accessname.PrimaryDataSource.ConnectionType = CONNECTIONTYPE.SUITELINK;
                                    else if (connectiontype == 2)
                                        accessname.PrimaryDataSource.ConnectionType = CONNECTIONTYPE.SUITELINK_THREAD;
                                    else
                                        accessname.PrimaryDataSource.ConnectionType = CONNECTIONTYPE.CT_LMX;
                                }
                            }
                        }
                    }
                    else if (stroutput.IndexOf(s_cszKeyPrimarySource) != -1)
                    {
                        ;
                    }
                    else if (stroutput.IndexOf(s_cszKeySecondarySource) != -1)
                    {
                        // Every field line after this marker, up to the next BEGIN marker, is
                        // written to the secondary source.
                        isSecondaryDataSource = true;
                    }
                    else if (stroutput.IndexOf(s_cszKeyFailOverInfo) != -1 )
                    {
                        // Reads the following lines itself, so those lines are never seen by this
                        // loop. The access name it refers to must already be in the list, meaning
                        // its END line must come earlier in the file.
                        getFailOverInfo(sr);
                    }

                } // end of while loop

                // Runs only after the whole file is read, because failover flags are set by
                // sections that may follow many definitions.
                for (int i = 0; i < m_AccessNameList.Count; i++)
                {
                    aaAccessName acc = m_AccessNameList.GetByIndex(i) as aaAccessName;

                    if ((acc != null) && acc.FailOverEnable)
                    {
                        DATASOURCE primary = DATASOURCE.Primary;
                        bool       forced = false;
                        // Without a connection manager, failover-enabled entries fall back to the
                        // primary source, and ForcedSwitch is cleared.
                        if( m_CalManager != null)
                           m_CalManager.GetDataSource( acc.AccName, out primary, out forced );

                        acc.UsePrimaryDataSource = (primary == DATASOURCE.Primary);
                        acc.ForcedSwitch = forced;
                    }
                }

                ret = true;
            }
            catch
            {
                
            }
            finally
            {
                // Closing in finally releases the file handle on both success and failure.
                if (sr != null) sr.Close();
            }


            return ret;
        }

        /// <summary>
        /// Consumes six lines in fixed order after a failover header: the access name, expression,
        /// failover delay, enable flag, failback flag and failback delay. Returns false on any
        /// exception; that includes an access name not already in the list, since the entry is then
        /// null.
        /// </summary>
        internal bool getFailOverInfo(StreamReader sr)
        {
            try
            {
                if (sr == null) return false;

                string strLine = sr.ReadLine();
                if (strLine != null)
                {

                  
                    int index = strLine.IndexOf(":");
                  // Entries are keyed by upper-cased name, so the name taken from the file is
                  // upper-cased before the lookup.
                  aaAccessName accessname = m_AccessNameList[strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim().ToUpper()] as aaAccessName;

                    // failover expression
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        index = strLine.IndexOf(":");
                        accessname.FailOverExpression =
                            strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim();
                    }

                    // failover delay
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        index = strLine.IndexOf(":");
                        accessname.FailOverDelay =
                            Convert.ToInt32(strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim());

                    }

                    // failover enable
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        index = strLine.IndexOf(":");
                        int enabled = Convert.ToInt32(strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim());
                        // Only a stored value of 0 sets FailOverEnable. Any other value leaves it
                        // as it was reset at the block start.
                        if (enabled == 0)
                        {
                            accessname.FailOverEnable = true;
                        }

                    }

                    // failback flag
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        index = strLine.IndexOf(":");
                        int failback = Convert.ToInt32(strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim());
                        // A failback value of 1 enables failback; any other number disables it.
                        if (failback == 1)
                        {
                            accessname.FailBackEnable = true;
                        }
                        else
                        {
                            accessname.FailBackEnable = false;
                        }

                    }

                    // failback delay
                    strLine = sr.ReadLine();
                    if (strLine != null)
                    {
                        index = strLine.IndexOf(":");
                        accessname.FailBackDelay =
                            Convert.ToInt32(strLine.Substring(index + 1, strLine.Length - (index + 1)).Trim());

                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Case-insensitive lookup that returns null for unknown names. A null name throws on
        /// ToUpper.
        /// </summary>
        public aaAccessName GetAccessNameByName(string accessname)
        {
            if (m_AccessNameList != null)
            {
                string upperName = accessname.ToUpper();

                if (m_AccessNameList.Contains(upperName))
                    return (aaAccessName)m_AccessNameList[upperName];
            }
            return null;
        }

		#region "IDisposable Implementation"
		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		public void Dispose()
		{
			ClearList();
		}
        #endregion
	}

    /// <summary>
    /// One parsed access name. It holds primary and secondary source settings plus failover state,
    /// and its connection choice is decided when the list is loaded.
    /// </summary>
    public class aaAccessName : IDisposable
    {        
        public DataSourceInfo PrimaryDataSource = null;
        public DataSourceInfo SecondaryDataSource = null; 
        public bool   FailOverEnable;
        public bool   FailBackEnable;
        public string AccName;
        public int FailOverDelay;
        public int FailBackDelay;
        public string FailOverExpression;
        /// <summary>
        /// Defaults to true; only the failover pass of the list loader ever sets it from the
        /// connection manager.
        /// </summary>
        public bool UsePrimaryDataSource = true;
        public bool ForcedSwitch;
        public bool IsSecondaryDataSource;

        public aaAccessName()
        {
            PrimaryDataSource = new DataSourceInfo();
            SecondaryDataSource = new DataSourceInfo();
        }

        /// <summary>
        /// Logs a dispose error if an entry is collected without ClearList or Dispose having run.
        /// </summary>
        ~aaAccessName() { aaVisLogger.LogDisposeError(this.GetType()); }
        
        #region "IDisposable Implementation"
		/// <summary>
		/// Implementation of IDisposable
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
        #endregion



    }

    /// <summary>
    /// Connection endpoint settings. Fields default to empty strings and DDE, so a source missing
    /// from dde.cfg still reads without nulls.
    /// </summary>
    public class DataSourceInfo
    {
        public string    NodeName = String.Empty;
        public string    ApplicationName = String.Empty;
        public string    TopicName = String.Empty;
        public CONNECTIONTYPE ConnectionType = CONNECTIONTYPE.DDE;
    }
}
