/*
 * Keeps a shared set of I/O server connections, reusing an existing one for each access name and
 * one for local requests, and attaches a failover monitor when an access name defines a secondary
 * data source. A connection request searches m_CalConnections first and only connects anew on a
 * miss. Forced-failover requests find the live connection by access name, switch its source, and
 * record the outcome in m_dataSourceList, which GetDataSource decodes. Access-name redirects are
 * queued and applied later from a 50 ms Windows Forms timer, with the new primary endpoint kept in
 * m_IOSetAccessNameCache. Dispose shuts down the monitors before the connections they watch.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.DataProviders
{
    public class aaCalConnectionManager : IDisposable
    {
        /// <summary>
        /// Only connections whose Connect succeeded are added here; the lookups below match entries
        /// by access name, ignoring case.
        /// </summary>
        ArrayList m_CalConnections;

        /// <summary>
        /// Resolves reference strings and access-name definitions; it receives this manager in the
        /// constructor.
        /// </summary>
        aaIntouchTagService m_IntouchTagService;

        /// <summary>
        /// Monitors created for connections with a secondary data source, kept so
        /// RemoveCalConnObject and Dispose can shut them down.
        /// </summary>
        ArrayList m_FailOverMonitorList;

        /// <summary>
        /// Maps an access name to the last node, application and topic set through IOSetAccessName,
        /// with the data source they apply to; keys use the default Hashtable comparer, so they
        /// match by exact case.
        /// </summary>
        Hashtable   m_IOSetAccessNameCache;

        /// <summary>
        /// Maps an access name to a boxed int that packs the data source and the forced-switch
        /// flag; see SetDataSource.
        /// </summary>
        Hashtable m_dataSourceList;

        internal bool m_readOnlyLicense;

        /// <summary>
        /// Created on first use in IOSetAccessName; it is read and written under m_IOQueueLock.
        /// </summary>
        Queue m_IOFunctionToProcess;
        readonly object m_IOQueueLock = new object();
        /// <summary>
        /// Windows Forms timer, created lazily, that drains m_IOFunctionToProcess and then stops
        /// itself.
        /// </summary>
        Timer m_ProcessIntouchIOFunctionTimer;

        // thread id of the thread, which the window is created
        internal int    m_threadIdPrimary = -1;
        /// <summary>
        /// CreateControl forces the control's window handle onto the constructing thread, whose id
        /// is stored next to it; neither is read in this file.
        /// </summary>
        internal Control  m_ctrlForCallback;


        /// <summary>
        /// One queued IOSetAccessName request; empty strings mean "leave this part unchanged".
        /// </summary>
        class aaIOParam
        {
            public string   AccessName;
            public string   NodeName;
            public string   AppName;
            public string   TopicName;
        }

        /// <summary>
        /// Cache entry for an access-name redirect; GetIOSetAccessName only returns it when its
        /// datasource matches the one asked for.
        /// </summary>
        class DataSourceCache
        {
            public string       nodename;
            public string       appname;
            public string       topic;
            public DATASOURCE   datasource;
        }
        
        public aaCalConnectionManager()
        {
            m_CalConnections = new ArrayList();
            m_IntouchTagService = new aaIntouchTagService(this);
            m_FailOverMonitorList = new ArrayList();
            m_IOSetAccessNameCache = new Hashtable();
            m_dataSourceList = new Hashtable();
            m_ctrlForCallback = new System.Windows.Forms.Control();
            m_ctrlForCallback.CreateControl();
            m_threadIdPrimary = Win32.GetCurrentThreadId();
        }

        /// <summary>
        /// This function takes in the connection information and returns an 
        /// aaCalConnection for accessing an Intouch I/O server
        /// </summary>
        /// <param name="DataChangeCallBack">The callback interface for the data change processing</param>
        /// <param name="FailOverExprCallBack">The callback interface for the failover expression processing</param>
        /// <param name="DataFactory">The Data factory that is doing the connection management</param>
        /// <param name="ConnInfo">The node, application, topic and access name that this connection is for</param>
        /// <returns>The connection, or null if it could not be connected</returns>
        public aaCalConnection GetCalConnection(IDataChangeCallback DataChangeCallBack, IIntouchFailoverExpressionMgr FailOverExprCallBack, IDataCreator DataFactory, CalConnectionInfo ConnInfo, bool bRunningInTSMode)
        {
            // Any exception is logged and the method falls through to return null.
            try
            {
                aaCalConnection TempConnection = null;
                for (int i = 0; i < this.m_CalConnections.Count; i++)
                {
                    TempConnection = m_CalConnections[i] as aaCalConnection;
                    // If we already have this connection, just return it and don't create a new one
                    if (TempConnection != null)
                    {
                        //it's possible that non-intouch local tag has ConnectNode = true and EllelixNode="" (as empty)
                        //When this is the cate, we don't want to create yet another Intouch Data Connection
                        if (ConnInfo.isLocalConnection)
                        {
                            if (!TempConnection.isLocalConnection)
                            {
                                continue;
                            }
                            return TempConnection;
                        }
                        // A remote request never matches a local connection; it matches a remote
                        // one by access name, ignoring case through ToUpper.
                        if (!TempConnection.isLocalConnection)
                        {
                            if (ConnInfo.accessname.AccName.ToUpper() == TempConnection.accessname.AccName.ToUpper())
                            {
                                return TempConnection;
                            }
                        }
                    }
                }

                CONNECTIONTYPE ConnectionType = ConnInfo.ConnType;
                // Local requests always get CT_ELLELIX_GRAPHIC_LOCAL, overriding
                // ConnInfo.ConnType.
                if (ConnInfo.isLocalConnection)
                {
                    // We always want to treat I/O tags to the local scripting process 
                    // a little differently, so we force it in here!
                    ConnectionType = CONNECTIONTYPE.CT_ELLELIX_GRAPHIC_LOCAL;
                }
                // If we don't already have a connection with this information, we create a new one
                TempConnection = new aaCalConnection(ConnectionType,
                    ConnInfo.Node,
                    ConnInfo.Application,
                    ConnInfo.Topic,
                    DataChangeCallBack,
                    DataFactory, 
                    ConnInfo.isLocalConnection,
                    ConnInfo.accessname,
                    this);

                aaFailOverMonitor       failoverMonitor;

                // Connect to the Access Path
                if(TempConnection.Connect())
                {
                    m_CalConnections.Add(TempConnection);

                    if (!ConnInfo.isLocalConnection)
                    {
                        // Only access names with a secondary data source get a monitor, and it is
                        // stored on the connection so RemoveCalConnObject can find it.
                        if (ConnInfo.accessname.IsSecondaryDataSource)
                        {
                            failoverMonitor = new aaFailOverMonitor(ConnInfo.accessname, TempConnection, this);
                            failoverMonitor.Startup(FailOverExprCallBack);
                            TempConnection.failovermonitor = failoverMonitor;

                            m_FailOverMonitorList.Add(failoverMonitor);
                        }
                        // FailOverEnable is read from the access-name definition here, so a change
                        // made by IODisableFailover before any connection exists takes effect at
                        // this point.
                        if(!ConnInfo.accessname.FailOverEnable)
                        {
                            TempConnection.EnableFailover(false, false);
                        }
                    }

                    return TempConnection;
                }
            }
            catch(Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }

            return null;
        }

        internal bool IOForceFailover(string strAccessname)
        {
            try
            {
                // this function is also used by TS to query the force failover for different TagSource
                if(strAccessname.Split(':').Length == 2)
                {
                    string[] temp;
                    temp = strAccessname.Split(':');
                    for (int i = 0; i < m_CalConnections.Count; i++)
                    {
                        aaCalConnection calConnection = m_CalConnections[i] as aaCalConnection;
                        if (calConnection != null && calConnection.accessname != null && string.Compare(temp[0], calConnection.accessname.AccName, true) == 0)
                        {
                            // With a live connection the flag part is ignored and the source is
                            // toggled: from primary to secondary, which is recorded as forced, or
                            // otherwise back to primary, recorded as not forced.
                            if (calConnection.currentdatasource == DATASOURCE.Primary)
                            {
                                aaFailOverMonitor failovermonitor = calConnection.failovermonitor;
                                if (failovermonitor != null)
                                {
                                    // The monitor for the source being switched to is disabled
                                    // first, so it does not act on the manual switch.
                                    failovermonitor.DisableSecDataSourceMonitor();
                                }
                                bool result = calConnection.SwitchToSecondaryDataSource();
                                if (result)
                                {
                                    calConnection.accessname.ForcedSwitch = true;
                                }
                                // The record is written whether or not the switch succeeded; only
                                // ForcedSwitch depends on the result.
                                SetDataSource(temp[0], DATASOURCE.Secondary, true);
                                return result;
                            }
                            aaFailOverMonitor failovermonitor2 = calConnection.failovermonitor;
                            if (failovermonitor2 != null)
                            {
                                failovermonitor2.DisablePrimaryDataSourceMonitor();
                            }
                            bool result2 = calConnection.SwitchToPrimaryDataSource();
                            if (result2)
                            {
                                calConnection.accessname.ForcedSwitch = false;
                            }
                            SetDataSource(temp[0], DATASOURCE.Primary, false);
                            return result2;
                        }
                    }
                    // With no live connection only the intent is recorded: "AN1:0" stores Primary,
                    // and "AN1:1" or any other flag stores Secondary, both marked forced, and the
                    // method returns true.
                    if (temp[1] == "0")
                    {
                        SetDataSource(temp[0], DATASOURCE.Primary, true);
                    }
                    else
                    {
                        SetDataSource(temp[0], DATASOURCE.Secondary, true);
                    }
                    return true;
                }
            }
            catch(Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError("Failed to call IOForceFailover for the reason "
                                                      + ex.Message);
            }
            return false;
        }

        internal bool IODisableFailover(string strAccessname, bool enable)
        {
            aaAccessName accessName;
            try
            {
                for (int i = 0; i < m_CalConnections.Count; i++)
                {
                    aaCalConnection calConnection = m_CalConnections[i] as aaCalConnection;

                    // Only the first connection matching the name, ignoring case, is changed, and
                    // true is returned.
                    if (calConnection != null && calConnection.accessname != null && string.Compare(strAccessname, calConnection.accessname.AccName, true) == 0)
                    {
                        calConnection.EnableFailover(enable, true);
                        return true;
                    }
                }

                // With no live connection the access-name definition is updated instead, so a
                // later GetCalConnection picks it up; this path returns false.
                if (m_IntouchTagService != null)
                {
                    accessName = m_IntouchTagService.GetAccessName(strAccessname);
                    if (accessName != null)
                    {
                        accessName.FailOverEnable = enable;
                    }
                }
            }
            catch(Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError("Failed to call IODisableFailover for the reason "
                                                      + ex.Message);
            }

            return false;
        }

        public bool isIntouchTag(string ReferenceString, out CalConnectionInfo ConnInfo)
        {
            return  m_IntouchTagService.ResolveIntouchTag(ReferenceString, out ConnInfo);
        }

        public void IOReinitialize(int nDefault)
        {
            // Passes nDefault to each connection in turn; the direct cast expects every list entry
            // to be an aaCalConnection.
            for (int i = 0; i < m_CalConnections.Count; i++)
            {
                aaCalConnection TempConnection = (aaCalConnection)m_CalConnections[i];
                if (TempConnection != null)
                {
                    TempConnection.IOReinitialize(nDefault);
                }
            }
        }

        public bool IOReinitAccessName(string strAccessname, int nDefault)
        {
            try
            {
                for (int i = 0; i < m_CalConnections.Count; i++)
                {
                    aaCalConnection TempConnection = (aaCalConnection)m_CalConnections[i];
                    if (TempConnection != null)
                    {
                        if (TempConnection.accessname != null)
                        {
                            // Culture-aware, case-insensitive name match; the first match's own
                            // IOReinitialize result is returned, and false if none matches or an
                            // exception is thrown.
                            if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(TempConnection.accessname.AccName,strAccessname,System.Globalization.CompareOptions.IgnoreCase) == 0)
                            {
                                return TempConnection.IOReinitialize(nDefault);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError("Failed to call IOReinitAccessName for the reason "
                                                      + ex.Message);
            }

            return false;
        }

        public bool IOSetAccessName(string strAccessname, string strNode, string strApp, string strTopic)
        {
            try
            {
                // The request is only queued here and applied later by IOFunctionTimerHandler, so
                // true means "queued", not "applied".
                aaIOParam ioParam = new aaIOParam();
                ioParam.AccessName = strAccessname;
                ioParam.NodeName = strNode;
                ioParam.AppName = strApp;
                ioParam.TopicName = strTopic;
                lock (m_IOQueueLock)
                {
                    if (m_IOFunctionToProcess == null)
                    {
                        m_IOFunctionToProcess = new Queue();
                    }
                    m_IOFunctionToProcess.Enqueue(ioParam);
                }

                if (m_ProcessIntouchIOFunctionTimer == null)
                {
                    // A Windows Forms timer raises Tick through a message loop rather than inside
                    // this call; the 50 ms interval sets how soon queued requests are applied.
                    m_ProcessIntouchIOFunctionTimer = new Timer();
                    m_ProcessIntouchIOFunctionTimer.Tick += new EventHandler(this.IOFunctionTimerHandler);
                    m_ProcessIntouchIOFunctionTimer.Interval = 50;
                }

                // Calling Start on each request keeps the timer running until the handler empties
                // the queue and stops it.
                m_ProcessIntouchIOFunctionTimer.Start();

                return true;
            }
            catch
            {
                ElleLix.Diagnostics.Logger.LogError("Failed to call IOSetAccessName");
            }

            return false;
        }

        // Added to handle I/O set functions called on thread other than the message pump thread
        private void IOFunctionTimerHandler(Object sender, EventArgs e)
        {
            try
            {
                if (m_IOFunctionToProcess != null)
                {
                    // Items are dequeued one at a time under the lock, so requests queued while
                    // this loop runs are also handled before the timer stops.
                    while (m_IOFunctionToProcess.Count > 0)
                    {
                        aaIOParam ioParam;
                        lock (m_IOQueueLock)
                        {
                            ioParam = m_IOFunctionToProcess.Dequeue() as aaIOParam;
                        }
                        if (ioParam != null)
                        {
                            IOSetAccessNameInternal(ioParam.AccessName, ioParam.NodeName, ioParam.AppName, ioParam.TopicName);
                        }
                    }
                }

                m_ProcessIntouchIOFunctionTimer.Stop();
            }
            catch
            {
                // The timer is stopped on failure too; any requests still queued wait for the next
                // IOSetAccessName to restart it.
                m_ProcessIntouchIOFunctionTimer.Stop();
                ElleLix.Diagnostics.Logger.LogError("Failed to call IOSetFunction");
            }
        }

        private bool IOSetAccessNameInternal(string strAccessname, string strNode, string strApp, string strTopic)
        {
            // Get the primary datasource info of the corresponding access name
            string nodeName = string.Empty;
            string appName = string.Empty;
            string topicName = string.Empty;
            bool bUpdateData = false;
            // Without a tag service nothing is cached and bUpdateData stays false, so the
            // connection loop below changes nothing.
            if (m_IntouchTagService != null)
            {
                aaAccessName accessName = m_IntouchTagService.GetAccessName(strAccessname);
                if (accessName != null)
                {
                    // Unchanged parts default to the access name's primary data source, not to the
                    // connection's current endpoint.
                    nodeName = accessName.PrimaryDataSource.NodeName;
                    appName = accessName.PrimaryDataSource.ApplicationName;
                    topicName = accessName.PrimaryDataSource.TopicName;
                }

                //we want to use node name in primary datasource. (and now toggle back to primary datasource)
                //Here node name from the IOSetAccessName is saved for the later use, when IO server failover to its primary state,
                //we need to replace this value with the original value.
                if (strNode != string.Empty)
                {
                    // An empty string means "keep", so a single space is how a caller asks for an
                    // empty node name; for example (" ", "", "T2") yields node "", the primary
                    // application and topic "T2".
                    if (strNode == " ")
                    {
                        nodeName = "";
                    }
                    else
                    {
                        nodeName = strNode;
                    }

                    bUpdateData = true;
                }
                if (strApp != string.Empty)
                {
                    appName = strApp;
                    bUpdateData = true;
                }
                if (strTopic != string.Empty)
                {
                    topicName = strTopic;
                    bUpdateData = true;
                }

                if (bUpdateData)
                {
                    // The merged endpoint is cached as the primary source so it can be applied
                    // later.
                    CacheIOSetAccessName(strAccessname, nodeName, appName, topicName, DATASOURCE.Primary);
                }
            }

            for (int i = 0; i < m_CalConnections.Count; i++)
            {
                aaCalConnection calConnection = m_CalConnections[i] as aaCalConnection;
                if (calConnection != null && calConnection.accessname != null && string.Compare(strAccessname, calConnection.accessname.AccName, true) == 0)
                {
                    if (bUpdateData)
                    {
                        //only reset connection when the primary datasource is down
                        if (calConnection.currentdatasource == DATASOURCE.Primary)
                        {
                            calConnection.Node = nodeName;
                            calConnection.Application = appName;
                            calConnection.Topic = topicName;
                            // The new node, application and topic are assigned before
                            // ResetConnection, which is called only when at least one part was
                            // given.
                            calConnection.ResetConnection();
                        }
                    }
                }
            }

            return false;
        }

        public void CacheIOSetAccessName(string accessname, string nodename, string appname, string topicname, DATASOURCE datasource)
        {
            // Overwrites an existing entry in place, otherwise adds one, so each access name keeps
            // a single entry.
            if (m_IOSetAccessNameCache.Contains(accessname))
            {
                DataSourceCache dataSource = m_IOSetAccessNameCache[accessname] as DataSourceCache;
                dataSource.nodename = nodename;
                dataSource.appname = appname;
                dataSource.topic = topicname;
                dataSource.datasource = datasource;
            }
            else
            {
                DataSourceCache dataSource = new DataSourceCache();
                dataSource.nodename = nodename;
                dataSource.appname = appname;
                dataSource.topic = topicname;
                dataSource.datasource = datasource;
                m_IOSetAccessNameCache.Add(accessname, dataSource);
            }

        }

        public void GetIOSetAccessName(string accessname, DATASOURCE datasource, ref string nodename, ref string appname, ref string topicname)
        {
            if (m_IOSetAccessNameCache != null && m_IOSetAccessNameCache.Contains(accessname))
            {
                DataSourceCache dataSource = (DataSourceCache)(m_IOSetAccessNameCache[accessname]);
                // The ref arguments keep the caller's values when there is no entry or the cached
                // source differs from the requested one.
                if (dataSource.datasource == datasource)
                {
                    nodename = dataSource.nodename;
                    appname = dataSource.appname;
                    topicname = dataSource.topic;
                }
            }
        }

        public void RemoveIOSetAccessNameCache(string accessname)
        {
            if (m_IOSetAccessNameCache != null && m_IOSetAccessNameCache.Contains(accessname))
            {
                m_IOSetAccessNameCache.Remove(accessname);
            }
        }

        public void SetDataSource(string accessName, DATASOURCE p_dataSource, bool forcedSwitch)
        {
            // Packs the two values into one int: an enum value of 1 with forcedSwitch true gives
            // 1*10+1 = 11, and GetDataSource splits it back with %10 and /10.
            int dataSource = ((int)p_dataSource) * 10 + (forcedSwitch?1:0);
            bool bContains = m_dataSourceList.ContainsKey(accessName);
            if (bContains == false)
            {
                m_dataSourceList.Add(accessName, dataSource);
            }
            else
            {
                m_dataSourceList[accessName] = dataSource;
            }
        }

        public void GetDataSource(string accessName, out DATASOURCE dataSource, out bool forcedSwitch)
        {
            // An access name with no record reads as Primary and not forced.
            dataSource = DATASOURCE.Primary;
            forcedSwitch = false;
            bool bContains = m_dataSourceList.ContainsKey(accessName);
            if (bContains == true)
            {
                int ds = (int)m_dataSourceList[accessName];
                forcedSwitch = ((ds % 10) == 1) ? true : false;
                dataSource = (DATASOURCE)(ds/10);
            }
        }

        public void RemoveCalConnObject(aaCalConnection ObjCalConn)
        {
            if(ObjCalConn != null)
            {
                // Only remote connections can carry a monitor, since GetCalConnection creates
                // monitors only for them.
                if(!ObjCalConn.isLocalConnection)
                {                    
                    // free monitor
                    aaFailOverMonitor failoverMonitor = ObjCalConn.failovermonitor;
                    if(failoverMonitor != null)
                    {
                        // The monitor is shut down and unlisted before the connection it watches
                        // is disposed.
                        failoverMonitor.Shutdown();
                        m_FailOverMonitorList.Remove(failoverMonitor);
                        failoverMonitor.Dispose();
                    }
                }
                m_CalConnections.Remove(ObjCalConn);

                ObjCalConn.Dispose();
            }
        }

        public void Dispose()
        {
            // Monitors go first so none is still running against a connection that the next loop
            // disposes.
            for (int i = 0; i < m_FailOverMonitorList.Count; i++)
            {
                aaFailOverMonitor item = (aaFailOverMonitor)m_FailOverMonitorList[i];
                if (item != null)
                {
                    item.Shutdown();
                    item.Dispose();
                    item = null;
                }
            }
            m_FailOverMonitorList.Clear();
            
            for (int i = 0; i < m_CalConnections.Count; i++)
            {
                aaCalConnection item = (aaCalConnection)m_CalConnections[i];
                if (item != null)
                {
                    item.Dispose();
                    item = null;
                }
            }
            m_CalConnections.Clear();

            if (m_IntouchTagService != null)
            {
                m_IntouchTagService.Dispose();
            }

            if (m_ProcessIntouchIOFunctionTimer != null)
            {
                m_ProcessIntouchIOFunctionTimer.Stop();
                // The handler is removed before disposal so a tick already queued cannot run
                // against the cleared queue.
                m_ProcessIntouchIOFunctionTimer.Tick -= new EventHandler(this.IOFunctionTimerHandler);
                m_ProcessIntouchIOFunctionTimer.Dispose();
                m_ProcessIntouchIOFunctionTimer = null;
            }

            if (m_IOFunctionToProcess != null)
            {
                m_IOFunctionToProcess.Clear();
                m_IOFunctionToProcess = null;
            }
            if (m_IOSetAccessNameCache != null)
            {
                m_IOSetAccessNameCache.Clear();
                m_IOSetAccessNameCache = null;
            }
            if (m_dataSourceList != null)
            {
                m_dataSourceList.Clear();
                m_dataSourceList = null;
            }

            // The callback control is disposed last, after everything else has been released.
            if (m_ctrlForCallback != null)
            {
                m_ctrlForCallback.Dispose();
                m_ctrlForCallback = null;
            }
        }
    }
}
