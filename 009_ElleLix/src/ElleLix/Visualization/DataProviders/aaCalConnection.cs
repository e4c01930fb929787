using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.Windows.Forms;


namespace ElleLix.Visualization.DataProviders
{
    public class aaCalConnection : IDisposable
    {
        #region DLL Imports

        [DllImport("IntSpt.dll", EntryPoint = "RDBIsIOTag", CharSet = CharSet.Auto)]
        private static extern int RDBIsIOTag(
            [MarshalAs(UnmanagedType.LPStr)] string tagName);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliConnect", CharSet = CharSet.Auto)]
        private static extern int CliConnect(int nConnType, [MarshalAs(UnmanagedType.LPStr)] string szNode,
    [MarshalAs(UnmanagedType.LPStr)] string szApp, [MarshalAs(UnmanagedType.LPStr)] string szTopic, IntPtr pAppData, CallBackProc Callback);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliDisconnect", CharSet = CharSet.Auto)]
        private static extern bool CliDisconnect(int hConn);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliRegister", CharSet = CharSet.Auto)]
        private static extern bool CliRegister(int hConn, [MarshalAs(UnmanagedType.LPStr)] string szItem, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliUnregister", CharSet = CharSet.Auto)]
        private static extern bool wwCliUnregister(int hConn, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliAdvise", CharSet = CharSet.Auto)]
        private static extern bool CliAdvise(int hConn, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliUnAdvise", CharSet = CharSet.Auto)]
        private static extern bool CliUnAdvise(int hConn, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliAdviseEx", CharSet = CharSet.Auto)]
        private static extern bool CliAdviseEx(int hConn, [MarshalAs(UnmanagedType.LPStr)] string szItem, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliUnAdviseEx", CharSet = CharSet.Auto)]
        private static extern bool CliUnAdviseEx(int hConn, int hItem);

        [DllImport("wwclintf.dll", EntryPoint = "wwCliPoke", CharSet = CharSet.Auto)]
        private static extern bool wwCliPoke(int hConn, int hItem, int ptType, IntPtr ptValue); // for discrete, integer and string

        [DllImport("wwclintf.dll", EntryPoint = "wwCliPoke", CharSet = CharSet.Auto)]
        private static extern bool wwCliPokeFloat(int hConn, int hItem, int ptType, float ptValue); // for real

        [DllImport("wwclintf.dll", EntryPoint = "wwCliRequest", CharSet = CharSet.Auto)]
        private static extern bool wwCliRequest(int hConn, int hItem);

        #endregion

        #region Public Member functions
        public aaCalConnection(CONNECTIONTYPE ConnType, string Node, string Application, string Topic,
            IDataChangeCallback Callback, IDataCreator DataFactory, bool isLocalConnection, aaAccessName accessname, aaCalConnectionManager CalMgr)
        {
            m_ConnectionType = ConnType;
            m_Node = Node;
            m_App = Application;
            m_Topic = Topic;
            m_ConnectionHandle = 0;
            m_ConnectionStatus = ConnectionState.Disconnected;
            m_CallbackObject = Callback;
            // This delegate is kept in a field for the life of the connection. The native library
            // holds a pointer to it, so the delegate must not be garbage collected while the
            // connection can still call back.
            m_CalCallBack = new CallBackProc(CALCallBack);
            // this call back object is used from internal call back function, and it jump back to main thread to handle call back event, it can't error out
            m_SubscriptionCache = new SortedList();
            m_CurrentSubscription = new SortedList();
            m_CalbackCache = new Hashtable();
            m_ReconnectTimer = null;
            m_isLocalConnection = isLocalConnection;
            m_accessname = accessname;
            if (m_accessname != null)
            {
                m_CurrentDataSource = (DATASOURCE)(m_accessname.UsePrimaryDataSource ? (int)DATASOURCE.Primary : (int)DATASOURCE.Secondary);
            }
            else
            {
                m_CurrentDataSource = DATASOURCE.Primary;
            }
            m_failovermonitor = null;
            m_bSwitchingToSecondarySource = false;
            // This is the delegate queued through BeginInvoke to run the handler on the main
            // thread. It is created once so that callbacks do not allocate a new one each time.
            m_delegateCallbackHandler = new CallBackHandlerProc(CALCallBackInternal);
            m_CalManager = CalMgr;
            m_DataFactory = DataFactory;
        }
        #endregion

        #region Public Member properties
        public int CurrentSubscriptionCount
        {
            get { return m_CurrentSubscription.Count; }
        }
        public CONNECTIONTYPE ConnectType
        {
            get { return m_ConnectionType; }
            set { m_ConnectionType = value; }
        }
        public string Node
        {
            get { return m_Node; }
            set { m_Node = value; }
        }
        public string Application
        {
            get { return m_App; }
            set { m_App = value; }
        }
        public string Topic
        {
            get { return m_Topic; }
            set { m_Topic = value; }
        }

        public bool isLocalConnection
        {
            get { return m_isLocalConnection;  }
            set { m_isLocalConnection = value; }
        }
        
        public aaAccessName accessname
        {
            get { return m_accessname; }
            set { m_accessname = value; }
        }
        public DATASOURCE currentdatasource
        {
            get { return m_CurrentDataSource; }
        }
        public ConnectionState connectionstatus
        {
            get { return m_ConnectionStatus; }
        }
        public aaFailOverMonitor failovermonitor
        {
            get { return m_failovermonitor; }
            set { m_failovermonitor = value; }
        }
        #endregion

        /// <summary>
        /// Decides whether a write may go through under a read-only license. On a local connection,
        /// IO tags allow only the ".reference" field and indirect IO tags allow ".name" and
        /// ".reference", compared without regard to case. Memory tags, unknown handles and empty
        /// names are allowed. Remote connections are never allowed.
        /// </summary>
        public bool IsTagWritableWithReadOnlyLicense(int handle)
        {
            if (m_isLocalConnection)
            {
                if (m_CurrentSubscription != null && m_CurrentSubscription.ContainsKey(handle))
                {
                    aaSubscriptionCache scache = m_CurrentSubscription[handle] as aaSubscriptionCache;
                    if (scache != null)
                    {
                        if (scache.ReferenceName != null && scache.ReferenceName.Length > 0)
                        {
                            string refName = scache.ReferenceName;
                            string[] pieces = refName.Split(new char[] { '.' });

                            // An indirect tag's real kind can change at run time, so it is
                            // resolved again on each check. The result replaces the cached
                            // TagType.
                            if (scache.TagType == rdbTagType.IndirectIOTag || scache.TagType == rdbTagType.IndirectMemoryTag)
                            {
                                // call RDBIsIOTag to nail down the tag type
                                if (pieces != null && pieces.Length > 0)
                                {
                                    // The cast assumes RDBIsIOTag returns the numeric values of
                                    // rdbTagType.
                                    scache.TagType = (rdbTagType)RDBIsIOTag(pieces[0]);
                                }

                                if (scache.TagType == rdbTagType.IndirectIOTag)
                                {
                                    if (pieces != null && pieces.Length > 1)
                                    {
                                        // For "X.Name" or "x.REFERENCE" this returns true; a tag
                                        // with no field suffix returns false.
                                        if (string.Compare(pieces[1], "name", true) == 0 || string.Compare(pieces[1], "reference", true) == 0)
                                            return true;
                                    }
                                    return false;
                                }
                            }
                            else if (scache.TagType == rdbTagType.IOTag)
                            {
                                if (pieces != null && pieces.Length > 1)
                                {
                                    if (string.Compare(pieces[1], "reference", true) == 0)
                                        return true;
                                }
                                return false;
                            }
                        }
                    }
                }

                // for memory tag we shouldn't care about the readonly flag
                return true;
            }
            return false;
        }

        /// <summary>
        /// CAL Connection class's connect function
        /// </summary>
        /// <returns>true: successfully</returns>
        public bool Connect()
        {
            // Connect only dials out from the Disconnected state. In any other state it just makes
            // sure the timers exist and returns true, so calling it again is harmless.
            try
            {
                // The reconnect timer is created lazily because Disconnect disposes it and sets it
                // to null. A later Connect call brings it back.
                if (m_ReconnectTimer == null)
                {
                    m_ReconnectTimer = new System.Windows.Forms.Timer();
                    m_ReconnectTimer.Tick += new System.EventHandler(this.TimerEventHandler);
                }
                // for DDE topic, it needs a connection progress timer to connect in more steps
                if (m_ConnectionType == CONNECTIONTYPE.DDE && m_ConnectionProgressTimer == null)
                {
                    m_ConnectionProgressTimer = new System.Windows.Forms.Timer();
                    m_ConnectionProgressTimer.Tick += new System.EventHandler(this.ConnectionProgressTimerEventHandler);
                }
                if (m_ConnectionStatus == ConnectionState.Disconnected)
                {
                    if (m_accessname != null && m_CalManager != null)
                    {
                        // The manager may replace node, application and topic for this access name
                        // and data source before dialing. The overrides are written into the
                        // fields by ref.
                        m_CalManager.GetIOSetAccessName(m_accessname.AccName, m_CurrentDataSource, ref m_Node, ref m_App, ref m_Topic);
                    }
                    m_ConnectionHandle = ClientConnect(m_ConnectionType, m_Node, m_App, m_Topic, IntPtr.Zero, m_CalCallBack);
                    // A handle of 0 means the connect call failed. The attempt is retried every 1
                    // s by the reconnect timer.
                    if (m_ConnectionHandle == 0)
                    {
                        // try to switch to secondary if it failed to connect to primary
                        if (m_accessname != null && m_accessname.FailOverEnable && m_failovermonitor != null &&
                            m_CurrentDataSource == DATASOURCE.Primary && !m_bSwitchingToSecondarySource)
                        {
                            Logger.LogTrace("failed to connect to primary now switch second source");
                            m_bSwitchingToSecondarySource = true;
                            m_failovermonitor.switchtosecondary(true);
                        }
                        m_ReconnectTimer.Interval = 1000;
                        m_ReconnectTimer.Start();
                    }
                    else
                    {
                        // A nonzero handle only means the attempt was accepted. The state becomes
                        // Connected only when the CAL_CONNECT event arrives.
                        m_ConnectionStatus = ConnectionState.ConnectionInProgress;
                        if (m_ConnectionType == CONNECTIONTYPE.DDE)
                        {
                            // DDE gets 2 s to finish connecting. If it is still in progress after
                            // that, ConnectionProgressTimerEventHandler tears the attempt down and
                            // dials again.
                            m_ConnectionProgressTimer.Interval = 2000;
                            m_ConnectionProgressTimer.Start();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// CAL Connection class's Disconnect function
        /// </summary>
        /// <returns>true: successfully disconnect</returns>
        public bool Disconnect()
        {
            // The reconnect timer is disposed and set to null here, so automatic retries stop
            // until Connect is called again. The connection state is left unchanged; callers that
            // reconnect set it to Disconnected themselves.
            if (m_ReconnectTimer != null)
            {
                m_ReconnectTimer.Stop();
                m_ReconnectTimer.Tick -= new System.EventHandler(this.TimerEventHandler);
                m_ReconnectTimer.Dispose();
                m_ReconnectTimer = null;
            }

            // The native disconnect is only issued for a handle that was obtained. Disconnected
            // and Switching states do not call it.
            if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                CliDisconnect(m_ConnectionHandle);

            return true;
        }

        /// <summary>
        /// CAL Connection class's subscribe reference, it will cache all the subscription information inside this
        /// connection class, will only repeat subscribe if reconnected to rebuilt connection (will give more back off time)
        /// </summary>
        /// <param name="ReferenceName">fully qualified reference name</param>
        /// <param name="ReferenceHandle">need to be unique within this connection, this is the global ID handle owned by InTouchDataProvider</param>
        /// <param name="UserData">dataitem's handle owned by InTouchDataProvider to identify this reference string after reference resolution</param>
        /// <returns>true: subscribe successfully</returns>
        public bool SubscribeReference(string ReferenceName, int ReferenceHandle, int UserData)
        {
            try
            {
                // This lock is shared with the re-advise loop in the CAL_CONNECT handler, so a
                // subscription cannot be added while the pending cache is being drained.
                lock (this)
                {
                    //SubscriptionCache
                    //  [ReferenceHandle]  —> SubscriptionContainer. 
                    //  SubscriptionContainer Object will contain reference string, reference handle, dataitem handle, data type
                    aaSubscriptionCache sCache = new aaSubscriptionCache();
                    sCache.ReferenceName = ReferenceName;
                    sCache.ReferenceOrdinal = ReferenceHandle;
                    sCache.DataType = InTouchDatatype.Unknown;
                    sCache.TagType = rdbTagType.MemoryTag;
                    sCache.UserData = UserData;
                    // m_CurrentSubscription holds every live reference, keyed by ReferenceHandle.
                    // A duplicate handle keeps the first entry and its cached state.
                    if (m_CurrentSubscription != null && !m_CurrentSubscription.Contains(ReferenceHandle))
                    {
                        m_CurrentSubscription.Add(ReferenceHandle, sCache);
                    }

                    // While not connected, the reference is queued in m_SubscriptionCache and
                    // registered later by the re-advise in CAL_CONNECT. SortedList.Add throws on a
                    // key that is already queued, which lands in the catch below and returns
                    // false.
                    if (m_ConnectionStatus != ConnectionState.Connected)
                    {
                        m_SubscriptionCache.Add(ReferenceHandle, sCache);
                    }
                    else
                    {
                        // remove quotations
                        string refName = ReferenceName.Trim("\"".ToCharArray());

                        LookUpTagType(sCache, refName);

                        // When connected, the reference is only registered here. Values start
                        // flowing after RegisterReference advises it.
                        CliRegister(m_ConnectionHandle, refName, ReferenceHandle);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
        }

        // if it is local connection, then we need find out the tag type to see if it is a modifiable tag with readonly license
        private void LookUpTagType(aaSubscriptionCache sCache, string refName)
        {
            if (m_CalManager.m_readOnlyLicense && m_isLocalConnection)
            {
                try
                {
                    // Only the part before the first '.' is the tag name passed to
                    // RDBIsIOTag. For "Pump1.Name" that is "Pump1".
                    string[] pieces = refName.Split(new char[] { '.' });
                    if (pieces != null && pieces.Length > 0)
                    {
                        sCache.TagType = (rdbTagType)RDBIsIOTag(pieces[0]);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(string.Format("RDBIsIOTag failed for reference {0}. Error: {1}", refName, ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Remove one reference from this Connection object cache
        /// </summary>
        /// <param name="ReferenceHandle">the id for this reference owned by InTouchDataProvider</param>
        /// <returns>true: successfully unsubscribed</returns>
        public bool UnsubscribeReference(int ReferenceHandle)
        {
            try
            {
                // The reference is removed from both the live and pending tables even when
                // disconnected. The method then returns false, because there is nothing to
                // unregister on the server.
                if (m_CurrentSubscription != null && m_CurrentSubscription.Contains(ReferenceHandle))
                {
                    m_CurrentSubscription.Remove(ReferenceHandle);           
                }
                if (m_SubscriptionCache != null && m_SubscriptionCache.ContainsKey(ReferenceHandle))
                {
                    m_SubscriptionCache.Remove(ReferenceHandle);
                }

                if (m_ConnectionStatus != ConnectionState.Connected)
                    return false;

                wwCliUnregister(m_ConnectionHandle, ReferenceHandle);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Request data for one reference i.e. the DP data item asked for advise of this reference
        /// </summary>
        /// <param name="ReferenceHandle">the ID of the reference owned by InTouchDataProvider</param>
        /// <returns>true: successfully</returns>
        public bool RegisterReference(int ReferenceHandle)
        {
            try
            {
                lock (this)
                {
                    // An advise is only sent for a reference that was subscribed first and only
                    // while Connected. Otherwise the method returns false and the reference is
                    // advised on the next connect.
                    if (m_ConnectionStatus == ConnectionState.Connected && m_CurrentSubscription != null
                        && m_CurrentSubscription.Contains(ReferenceHandle))
                    {
                        CliAdvise(m_ConnectionHandle, ReferenceHandle);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            return false;
        }

        /// <summary>
        /// Function to cancel the advise of one reference i.e. the DP data unsubscribed from the data item with this reference
        /// </summary>
        /// <param name="ReferenceHandle">the ID of the reference owned by InTouchDataProvider</param>
        /// <returns>true: successfully</returns>
        public bool UnregisterReference(int ReferenceHandle)
        {
            try
            {
                if (m_ConnectionStatus == ConnectionState.Connected && m_CurrentSubscription != null
                        && m_CurrentSubscription.Contains(ReferenceHandle))
                {
                    CliUnAdvise(m_ConnectionHandle, ReferenceHandle);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            return false;
        }

        /// <summary>
        /// Wrapper function to CAL wwCliPoke to write data into InTouch
        /// </summary>
        /// <param name="p_dataSourceID">the ID of the reference owned by InTouchDataProvider</param>
        /// <param name="p_Value">the pointer that encapsulate the variant value to be poked</param>
        /// <returns>true: sucessfully</returns>
        public bool WriteData(int p_dataSourceID, IData p_Value, ref aaQuality p_quality, ISetDataResultsCallback CallBack)
        {
            try
            {
                IntPtr dataValue = IntPtr.Zero;
                if (m_ConnectionStatus != ConnectionState.Connected)
                    return false;

                // skip write when the data is initializing or bad
                if (p_quality.IsBadOrInitializing)
                {
                    Logger.LogWarning(string.Format("A write to InTouch was skipped with a value of '{0}' because the data quality was bad or initializing.", p_Value.String));
                    return false;
                }

                if (p_Value.DataType == aaDataType.Boolean)
                {
                    bool tagValue = p_Value.Boolean;
                    // A discrete value is passed by value in the pointer argument as 1 or 0, not
                    // as a pointer to memory.
                    if (tagValue == true) 
                        dataValue = (IntPtr)1L;
                    else 
                        dataValue = (IntPtr)0L;

                    // The result callback is queued before the poke so that a CAL_SETDATARESULT or
                    // CAL_SETDATAERROR event for this handle finds it. Callbacks for one handle
                    // are answered first in, first out.
                    AddCallbackToCache(p_dataSourceID, CallBack);
                    wwCliPoke(m_ConnectionHandle, p_dataSourceID, (int)InTouchDatatype.Discrete, dataValue);
                }
                else if (p_Value.DataType == aaDataType.Integer)
                {
                    // Integers are also passed by value in the pointer argument, widened to the
                    // pointer size.
                    dataValue = (IntPtr)p_Value.Integer;
                    AddCallbackToCache(p_dataSourceID, CallBack);
                    wwCliPoke(m_ConnectionHandle, p_dataSourceID, (int)InTouchDatatype.Integer, dataValue);
                }
                else if (p_Value.DataType == aaDataType.Double || p_Value.DataType == aaDataType.Float)
                {
                    // Double values are narrowed to float because the real poke entry takes a
                    // 32-bit float, so precision beyond float is lost.
                    float floatvalue = p_Value.Float;
                    AddCallbackToCache(p_dataSourceID, CallBack);
                    wwCliPokeFloat(m_ConnectionHandle, p_dataSourceID, (int)InTouchDatatype.Real, floatvalue);
                }
                else
                {
                    // convert to string first
                    string tagValue = p_Value.String;
                    // Any other type is written as its string form in an ANSI buffer that this
                    // code owns. The buffer is freed right after the poke returns.
                    dataValue = Marshal.StringToHGlobalAnsi(tagValue);
                    AddCallbackToCache(p_dataSourceID, CallBack);
                    wwCliPoke(m_ConnectionHandle, p_dataSourceID, (int)InTouchDatatype.String, dataValue);
                    Marshal.FreeHGlobal(dataValue);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
            // true only means the poke was issued. The write outcome arrives later through the
            // result callback.
            return true;
        }

        /// <summary>
        /// Function to get value from InTouch by reference handle directly
        /// </summary>
        /// <param name="p_dataSourceID">the reference's InTouchDataProvider global ID</param>
        /// <param name="vtq">the value could be all kinds of data type, (IData's value encapsulated inside the VTQ class)</param>
        /// <param name="status">data quality of the value, timestamp and quality are encapsulated inside the VTQ class as part of the return value</param>
        /// <param name="description">always returned empty</param>
        public void GetValue(int p_dataSourceID, out aaVTQ vtq, out aaDataStatus status, out string description)
        {
            // vtq stays null and status stays default when the handle is unknown or no value has
            // arrived yet while connected. Callers must handle a null vtq.
            description = string.Empty;
            vtq = null;
            status = new aaDataStatus();
            try
            {
                if (m_ConnectionStatus == ConnectionState.Connected)
                {
                    if (m_CurrentSubscription.Contains(p_dataSourceID))
                    {
                        aaSubscriptionCache sCache = m_CurrentSubscription[p_dataSourceID] as aaSubscriptionCache;
                        if (sCache != null)
                        {
                            // when data type is unknown it indicates no callback yet from this reference
                            if (sCache.DataType != InTouchDatatype.Unknown)
                            {
                                IData data = null;
                                //convert value to type we accepted
                                status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
                                status.success = (int)CATEGORY_COMM_OK_CODE.aaSTAT_COMM_OK;
                                status.detail = 0;
                                // A value is built only when a change callback is also registered.
                                // Otherwise status reports OK but vtq stays null.
                                if (m_CallbackObject != null && m_DataFactory != null)
                                {
                                    if (sCache.DataType == InTouchDatatype.Discrete)
                                        data = m_DataFactory.CreateIData(sCache.Data.disc);
                                    else if (sCache.DataType == InTouchDatatype.Integer)
                                        data = m_DataFactory.CreateIData(sCache.Data.intg);
                                    else if (sCache.DataType == InTouchDatatype.Real)
                                        data = m_DataFactory.CreateIData(sCache.Data.real);
                                    else if (sCache.DataType == InTouchDatatype.String)
                                        data = m_DataFactory.CreateIData(sCache.StringData);
                                    vtq = new aaVTQ(data, sCache.TimeStamp, new aaQuality(sCache.wQuality));
                                }
                            }
                            // if the data type is unknown and the advise of the reference failed,
                            // return an empty value with the stored bad status
                            else if (sCache.Status.Category == aaDataStatusCategory.aaCATEGORY_NO_GOOD)
                            {
                                if (m_DataFactory != null)
                                {
                                    vtq = new aaVTQ(m_DataFactory.CreateIData(), System.DateTime.Now, new aaQuality(sCache.wQuality));
                                    status = sCache.Status;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // if data source is not connected then we return a bad status
                    // advise will take care of the data source connection request
                    if (m_CurrentSubscription.Contains(p_dataSourceID))
                    {
                        aaSubscriptionCache sCache = m_CurrentSubscription[p_dataSourceID] as aaSubscriptionCache;
                        if (sCache != null)
                        {
                            // While not connected, every known reference reports NO_GOOD with an
                            // empty value, stamped with the current time and the last cached
                            // quality.
                            status.Category = aaDataStatusCategory.aaCATEGORY_NO_GOOD;
                            status.success = (int)NO_GOOD_CODE.aaSTAT_NO_GOOD;
                            status.detail = (int)NO_GOOD_REASON_CODE.aaNO_GOOD_CODE_MASK;
                            if (m_DataFactory != null)
                            {
                                vtq = new aaVTQ(m_DataFactory.CreateIData(), System.DateTime.Now, new aaQuality(sCache.wQuality));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Function to switch data source to backup data source defined by the access name
        /// </summary>
        /// <returns>true: successfully switched</returns>
        public bool SwitchToSecondaryDataSource()
        {
            try
            {
                if (m_CurrentDataSource == DATASOURCE.Primary)
                {
                    // unavise all tag items from the primary topic
                    if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                    {
                        // Every advise on the old topic is dropped and its cached type is reset to
                        // Unknown. This makes GetValue stop publishing stale values and lets the
                        // next data change set the type from the new source.
                        for (int i = 0; i < m_CurrentSubscription.Count; i++)
                        {
                            aaSubscriptionCache sCache = m_CurrentSubscription.GetByIndex(i) as aaSubscriptionCache;
                            CliUnAdviseEx(m_ConnectionHandle, sCache.ReferenceOrdinal);
                            sCache.DataType = InTouchDatatype.Unknown;  // to know the data is no longer valid and should not be published
                        }
                    }

                    // re-connect backup data topic at this time
                    m_ConnectionType = m_accessname.SecondaryDataSource.ConnectionType;
                    m_Node = m_accessname.SecondaryDataSource.NodeName;
                    m_App = m_accessname.SecondaryDataSource.ApplicationName;
                    m_Topic = m_accessname.SecondaryDataSource.TopicName;
                    m_CurrentDataSource = DATASOURCE.Secondary;
                    // The status is set to Switching before CliDisconnect so that any disconnect
                    // event raised for this handle does not start failover again. It also stops
                    // the reconnect timer from going back to the source just left.
                    if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                    {
                        // disconnect would trigger call back on disconnect event, so we use a m_switchdatasource to handle it
                        // we don't want to trigger the re-connect timer to connect to primary source again because it is still not valid
                        // to make it easy we just call internal callback, and loop back to re-connect to the backup data source
                        m_ConnectionStatus = ConnectionState.Switching;
                        CliDisconnect(m_ConnectionHandle);
                        // With m_switchingDataSource set, the synthetic disconnect below
                        // reconnects at once through Connect, using the secondary settings just
                        // stored, instead of waiting for the 2 s timer. The flag is cleared right
                        // after because the call is synchronous.
                        m_switchingDataSource = true;
                        // This call is synchronous only when made on the manager's primary thread.
                        // On any other thread it is queued, and the flag would already be cleared
                        // by the time the handler runs.
                        CALCallBack(m_ConnectionHandle, (int)CALLBACKEVENT.CAL_DISCONNECT, IntPtr.Zero, IntPtr.Zero);
                        m_switchingDataSource = false;
                    }
                    else if (m_ReconnectTimer != null)
                    {
                        m_ReconnectTimer.Stop();
                        m_ReconnectTimer.Start();
                    }
                    Logger.LogTrace("switch to secondary is done");
                    // This clears the guard set in Connect, so a later failed connect to primary
                    // can request failover again.
                    m_bSwitchingToSecondarySource = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Switch to primary data source from secondary data source
        /// </summary>
        /// <returns>true: switch succeeded</returns>
        public bool SwitchToPrimaryDataSource()
        {
            try
            {
                if (m_CurrentDataSource == DATASOURCE.Secondary)
                {
                    // unavise all tag items from the secondary topic
                    if (m_ConnectionStatus == ConnectionState.Connected)
                    {
                        for (int i = 0; i < m_CurrentSubscription.Count; i++)
                        {
                            aaSubscriptionCache sCache = m_CurrentSubscription.GetByIndex(i) as aaSubscriptionCache;
                            CliUnAdviseEx(m_ConnectionHandle, sCache.ReferenceOrdinal);
                            sCache.DataType = InTouchDatatype.Unknown;  // to know the data is no longer valid and should not be published
                        }
                    }

                    m_ConnectionType = m_accessname.PrimaryDataSource.ConnectionType;
                    m_Node = m_accessname.PrimaryDataSource.NodeName;
                    m_App = m_accessname.PrimaryDataSource.ApplicationName;
                    m_Topic = m_accessname.PrimaryDataSource.TopicName;

                    m_CurrentDataSource = DATASOURCE.Primary;
                    // Like the switch to secondary, this path reconnects from the Connected and
                    // ConnectionInProgress states.
                    if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                    {
                        // disconnect would trigger call back on disconnect event, so we use a m_switchdatasource to handle it
                        // to make it easy we just call internal callback, and loop back to re-connect to the primary data source
                        m_ConnectionStatus = ConnectionState.Switching;
                        CliDisconnect(m_ConnectionHandle);
                        m_switchingDataSource = true;
                        CALCallBack(m_ConnectionHandle, (int)CALLBACKEVENT.CAL_DISCONNECT, IntPtr.Zero, IntPtr.Zero);
                        m_switchingDataSource = false;
                    }
                    else if (m_ReconnectTimer != null)
                    {
                        m_ReconnectTimer.Stop();
                        m_ReconnectTimer.Start();
                    }
                    Logger.LogTrace("switch to primary is done");

                    // if it is in fail back mode, then the switch to primary data source needs also turn off the flag to 
                    // switch again to the secondary data source
                    if (m_failovermonitor != null && m_accessname.FailOverEnable && m_failovermonitor.StayOnSecondary())
                    {
                        m_failovermonitor.switchtosecondary(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            // This returns true even when an exception was logged.
            return true;
        }

        /// <summary>
        /// enable records the new setting on the access name. When enabling, a pending
        /// stay-on-secondary request is cleared, or failback to primary is started if the
        /// connection is currently on secondary. When disabling, pending switches stop, and if the
        /// call comes from the IO disable function the connection returns to the last source that
        /// actually connected.
        /// </summary>
        public void EnableFailover(bool enable, bool bCallfromIODisableFailoverFunction)
        {
            // keep the access name information
            if (m_accessname != null)
                m_accessname.FailOverEnable = enable;

            if (enable)
            {
                if (m_failovermonitor != null)
                {
                    if (m_failovermonitor.StayOnSecondary())
                    {
                        m_failovermonitor.switchtosecondary(false);
                    }
                    else if (m_CurrentDataSource == DATASOURCE.Secondary)
                    {
                        m_failovermonitor.switchtoprimary(false);
                    }
                }
            }
            else
            {
                if (m_failovermonitor != null)
                {
                    m_failovermonitor.StopDataSourceSwitch();
                    if (bCallfromIODisableFailoverFunction)
                    {
                        if (m_CurrentDataSource != m_LastActiveDataSource)
                        {
                            // m_LastActiveDataSource is only set by a successful CAL_CONNECT.
                            // Before that it holds the enum default and matches neither branch
                            // unless that default is one of the two values.
                            if (m_LastActiveDataSource == DATASOURCE.Primary || m_LastActiveDataSource == DATASOURCE.Secondary)
                            {
                                if (m_LastActiveDataSource == DATASOURCE.Primary)
                                    SwitchToPrimaryDataSource();
                                else
                                    SwitchToSecondaryDataSource();
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Used by outside function to reconnect after IOConfig change
        /// </summary>
        /// <returns>true: successfully called, to know if it successfully reconnected needs to see the connection status</returns>
        public bool IOReinitialize(int nDefault)
        {
            try
            {
                // after IOReinitialize, it has to reconnect to default topic
                if (nDefault == 1 && m_accessname != null)
                {
                    if (m_CurrentDataSource == DATASOURCE.Primary)
                    {
                        m_App = m_accessname.PrimaryDataSource.ApplicationName;
                        m_Node = m_accessname.PrimaryDataSource.NodeName;
                        m_Topic = m_accessname.PrimaryDataSource.TopicName;
                    }
                    else
                    {
                        m_App = m_accessname.SecondaryDataSource.ApplicationName;
                        m_Node = m_accessname.SecondaryDataSource.NodeName;
                        m_Topic = m_accessname.SecondaryDataSource.TopicName;
                    }
                    // it needs to remove the name/reference cache on CALCM for IOReinitialize for access name changes
                    if (m_CalManager != null && m_accessname != null)
                    {
                        m_CalManager.RemoveIOSetAccessNameCache(m_accessname.AccName);
                    }
                }
                // The reset only takes effect from the Connected state. In any other state the new
                // names are used by the next connect attempt.
                ResetConnection();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                return false;
            }
        }

        public bool ResetConnection()
        {
            // it needs to disconnect and reconnect for the updated server/topic names to take effect
            if (m_ConnectionStatus == ConnectionState.Connected)
            {
                // Each live reference is unadvised and queued for re-advise, so CAL_CONNECT on the
                // new connection subscribes it again.
                foreach (aaSubscriptionCache item in m_CurrentSubscription.Values)
                {
                    CliUnAdviseEx(m_ConnectionHandle, item.ReferenceOrdinal);
                    if (m_SubscriptionCache != null)
                    {
                        m_SubscriptionCache.Add(item.ReferenceOrdinal, item);
                    }
                }

                // Disconnect disposes the reconnect timer. The Connect call after it creates a new
                // one, and the state is forced to Disconnected first so that Connect dials out.
                Disconnect();

                // call disconnect to let back up connection function to start connect again
                m_ConnectionStatus = ConnectionState.Disconnected;
                Connect();
            }
            return true;
        }

        #region Private member functions
        internal static int ClientConnect(CONNECTIONTYPE connType,
            string nodeName,
            string appName,
            string topicName,
            IntPtr pAppData,
            CallBackProc callBack)
        {
            // Null node or application names become empty strings before the native call.
            string newNodeName = (nodeName == null) ? string.Empty : nodeName;
            string newAppName = (appName == null) ? string.Empty : appName;

            // upper case all names for SL/SL Thread 
            if (connType == CONNECTIONTYPE.SUITELINK ||
                connType == CONNECTIONTYPE.SUITELINK_THREAD)
            {
                newNodeName = newNodeName.ToUpper();
                newAppName = newAppName.ToUpper();
            }

            return (CliConnect((int)connType, newNodeName, newAppName, topicName, pAppData, callBack));
        }

        /// <summary>
        /// Call back function to CAL, the reason it jumps to thread is due to CAL will call them in its own thread
        /// what we do here is to jump to the main thread to finish, but some information has to be handled here, e.g. the event data has to be copied immediately
        /// </summary>
        internal void CALCallBack(int hConn, int lEvent, IntPtr pEvtData, IntPtr pAppData)
        {
            object data = null;
            string strValue = null;
            switch(lEvent)
            {
                case (int)CALLBACKEVENT.CAL_DATACHANGE:
                    {
                        // pEvtData is dereferenced only for the event kinds listed in this switch.
                        // For connect, disconnect and any other event it is never read, so
                        // IntPtr.Zero is accepted there, as the data source switch methods rely
                        // on.
                        DataInfo dinfo = (DataInfo)Marshal.PtrToStructure(pEvtData, typeof(DataInfo));

                        // we need to create a new dinfo to annotate the new structure, because we need to convert
                        // the string value back into a regular string format, the memory is not persistorable
                        DataInfo temp = new DataInfo();
                        temp.hItem = dinfo.hItem;
                        temp.ptType = dinfo.ptType;
                        temp.ptValue = dinfo.ptValue;
                        temp.TimeStamp = dinfo.TimeStamp;
                        temp.wQuality = dinfo.wQuality;

                        if (temp.ptType == (int)InTouchDatatype.String)  // this is the string type value
                        {
                            strValue = Marshal.PtrToStringAnsi((IntPtr)temp.ptValue.hString);
                            // strip the \r\n character in the value before handling it
                            if (strValue != null && strValue.Length > 0)
                            {
                                // Removes every carriage return and line feed anywhere in the
                                // value, not just at the ends. For "A\r\nB" the result is "AB".
                                char[] oldvalues = strValue.ToCharArray();
                                // The new buffer keeps the original length. Unused slots stay
                                // '\0', so the TrimEnd below also removes the padding left behind
                                // by dropped characters.
                                char[] newvalues = new char[oldvalues.Length];
                                int j = 0;
                                for (int i = 0; i < oldvalues.Length; i++)
                                {
                                    char ch = oldvalues[i];
                                    if (ch != '\r' && ch != '\n')
                                    {
                                        newvalues[j++] = ch;
                                    }
                                }
                                strValue = new string(newvalues);
                                // there maybe a ending '\0' which will give input invalid error there, we need to get rid of it to be safe
                                strValue = strValue.TrimEnd("\0".ToCharArray());
                            }
                        }
                        data = temp;
                    }
                    break;

                case (int)CALLBACKEVENT.CAL_INVALIDITEM:
                case (int)CALLBACKEVENT.CAL_DELETEITEM:
                case (int)CALLBACKEVENT.CAL_NAKADVISE:
                case (int)CALLBACKEVENT.CAL_BADPOKE:
                case (int)CALLBACKEVENT.CAL_REQUESTOK:
                case (int)CALLBACKEVENT.CAL_SETDATARESULT:
                case (int)CALLBACKEVENT.CAL_SETDATAERROR:
                    {
                        // Only ItemHandle is carried over to the main thread. Any other AckNakInfo
                        // fields are left at their defaults.
                        AckNakInfo info = (AckNakInfo)Marshal.PtrToStructure(pEvtData, typeof(AckNakInfo));
                        AckNakInfo newinfo = new AckNakInfo();
                        newinfo.ItemHandle = info.ItemHandle;
                        data = newinfo;
                    }
                    break;

            }

            // If the callback is not on the manager's primary thread, it is queued to that thread
            // with BeginInvoke and this call returns without waiting. Callbacks already on the
            // primary thread are handled synchronously, which is what lets the data source switch
            // methods call this directly.
            if (Win32.GetCurrentThreadId() != m_CalManager.m_threadIdPrimary)
            {
                try
                {
                    // the callback comes from another thread, so it is invoked in the main thread context
                    if (m_CalManager != null && m_CalManager.m_ctrlForCallback != null)
                    {
                        // Redirects the call in the context of the main thread 
                        m_CalManager.m_ctrlForCallback.BeginInvoke(m_delegateCallbackHandler, hConn, lEvent, data, strValue, pAppData);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }
            else
            {
                // directly call the normal method
                CALCallBackInternal(hConn, lEvent, data, strValue, pAppData);
            }
        }

        internal void CALCallBackInternal(int hConn, int lEvent, object evtdata, string strValue, IntPtr pAppData)
        {
            try
            {
                switch (lEvent)
                {
                    case (int)CALLBACKEVENT.CAL_CONNECT:
                        {
                            // Any pending reconnect retry is stopped once the server confirms the
                            // connection.
                            m_ConnectionStatus = ConnectionState.Connected;
                            if (m_ReconnectTimer != null && m_ReconnectTimer.Enabled)
                            {
                                m_ReconnectTimer.Stop();
                            }

                            // stop the fail over/back after we successfully made the connection
                            if (m_failovermonitor != null && m_accessname.FailOverEnable)
                            {
                                // switch back successful, we stop the fail back interval count down if it was force switched to primary
                                if (m_accessname.FailBackEnable && m_CurrentDataSource == DATASOURCE.Secondary)
                                {
                                    // if it is still in switch mode or the current source is in forced mode, we stop the countdown
                                    if (m_failovermonitor.StayOnSecondary() || m_accessname.ForcedSwitch)
                                        m_failovermonitor.StopDataSourceSwitch();
                                }
                                // switch to primary and we succeeded, stop the backup data source interval count down
                                else if (m_CurrentDataSource == DATASOURCE.Primary)
                                {
                                    if (m_failovermonitor.StayOnSecondary() == false)
                                        m_failovermonitor.StopDataSourceSwitch();
                                }
                            }

                            // Advise all references again after connection, this has to be done on main thread
                            lock (this)
                            {
                                // advise all items in SubscriptionCache, if the reconnect was successful
                                if (m_SubscriptionCache.Count > 0)
                                {
                                    for (int cnt = 0; cnt < m_SubscriptionCache.Count; cnt++)
                                    {
                                        aaSubscriptionCache lptemp = m_SubscriptionCache.GetByIndex(cnt) as aaSubscriptionCache;
                                        if (lptemp != null)
                                        {
                                            // remove quotations
                                            string refName = lptemp.ReferenceName.Trim("\"".ToCharArray());
                                            LookUpTagType(lptemp, refName);
                                            CliAdviseEx(m_ConnectionHandle, refName, lptemp.ReferenceOrdinal);
                                        }
                                    }
                                    // The pending cache is emptied once everything in it has been
                                    // advised, so a later reconnect only re-advises what the
                                    // disconnect handler queues again.
                                    m_SubscriptionCache.Clear();
                                }
                            }

                            // this will be used if the last active data source is different with current data source
                            // it will be switched back to active data source
                            m_LastActiveDataSource = m_CurrentDataSource;
                        }
                        break;
                    case (int)CALLBACKEVENT.CAL_DISCONNECT:
                        {
                            // during switching the backup data source without stop failover, it could happen
                            // that switch to backup data source succeeded and then switch back to main data source
                            if (m_ConnectionStatus != ConnectionState.Switching)
                            {
                                // it happens when no connection to Node:App/Topic
                                // notify the failover monitor to switch data source
                                if (m_failovermonitor != null)
                                {
                                    // Failover is only requested when the link was up or being set
                                    // up. A failure while already Disconnected relies on the retry
                                    // timer.
                                    if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                                    {
                                        if (m_CurrentDataSource == DATASOURCE.Primary)
                                        {
                                            Logger.LogTrace("primary disconnected now fail over to secondary");
                                            m_failovermonitor.switchtosecondary(true);
                                        }
                                        else
                                        {
                                            Logger.LogTrace("secondary disconnected now fail back to primary");
                                            m_failovermonitor.switchtoprimary(true);
                                        }
                                    }
                                }
                            }

                            m_ConnectionStatus = ConnectionState.Disconnected;

                            // reconnect back again in some seconds
                            if (m_ReconnectTimer != null)
                            {
                                // this check is to see if we already have reconnect timer working, to avoid the timer
                                // reset when we are just microseconds to reconnect
                                if (!m_ReconnectTimer.Enabled)
                                {
                                    // During a switch the reconnect happens at once. If Connect
                                    // fails by exception, no timer retry is left running.
                                    if (m_switchingDataSource)
                                    {
                                        if (!Connect())
                                        {
                                            if (m_ReconnectTimer.Enabled)
                                            {
                                                m_ReconnectTimer.Stop();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Ordinary drops retry after 2 s.
                                        m_ReconnectTimer.Interval = 2000;
                                        m_ReconnectTimer.Start();
                                    }

                                    // Subscribers see NO_GOOD only on the first disconnect of an
                                    // outage, not on repeats while a retry is pending.
                                    BroadcastErrorToAllSubscription();
                                }

                                // reset subscriptionCache until it is connected and in steady state again
                                for (int i = 0; i < m_CurrentSubscription.Count; i++)
                                {
                                    aaSubscriptionCache sCache = m_CurrentSubscription.GetByIndex(i) as aaSubscriptionCache;
                                    if (!m_SubscriptionCache.ContainsKey(sCache.ReferenceOrdinal))
                                    {
                                        m_SubscriptionCache.Add(sCache.ReferenceOrdinal, sCache);
                                    }
                                }
                            }
                        }
                        break;
                    case (int)CALLBACKEVENT.CAL_DATACHANGE:
                        {
                            if (evtdata != null)
                            {
                                DataInfo dinfo = (DataInfo)evtdata;
                                IData data = null;
                                InTouchDatatype dtype = (InTouchDatatype)dinfo.ptType;

                                if (m_CurrentSubscription == null)
                                    return;

                                // The SortedList indexer returns null for an unknown handle, so
                                // changes for items already unsubscribed are dropped.
                                aaSubscriptionCache sCache = m_CurrentSubscription[dinfo.hItem] as aaSubscriptionCache;
                                if (sCache == null)
                                    return;

                                // Once a reference has a type, changes of a different type are
                                // ignored until the type is reset to Unknown by a source switch.
                                if (sCache.DataType != InTouchDatatype.Unknown && sCache.DataType != dtype)
                                    return;

                                // With no data factory, the change is neither cached nor
                                // forwarded.
                                if (m_DataFactory != null)
                                {
                                    if (dtype == InTouchDatatype.Discrete)
                                    {
                                        data = m_DataFactory.CreateIData(dinfo.ptValue.disc);
                                        sCache.DataType = InTouchDatatype.Discrete;
                                        sCache.Data = dinfo.ptValue;
                                        sCache.wQuality = dinfo.wQuality;
                                        sCache.TimeStamp = FileTime2DateTime(dinfo.TimeStamp);
                                    }
                                    else if (dtype == InTouchDatatype.Integer)
                                    {
                                        data = m_DataFactory.CreateIData(dinfo.ptValue.intg);
                                        sCache.DataType = InTouchDatatype.Integer;
                                        sCache.Data = dinfo.ptValue;
                                        sCache.wQuality = dinfo.wQuality;
                                        sCache.TimeStamp = FileTime2DateTime(dinfo.TimeStamp);
                                    }
                                    else if (dtype == InTouchDatatype.Real)
                                    {
                                        data = m_DataFactory.CreateIData(dinfo.ptValue.real);
                                        sCache.DataType = InTouchDatatype.Real;
                                        sCache.Data = dinfo.ptValue;
                                        sCache.wQuality = dinfo.wQuality;
                                        sCache.TimeStamp = FileTime2DateTime(dinfo.TimeStamp);
                                    }
                                    else if (dtype == InTouchDatatype.String)
                                    {
                                        data = m_DataFactory.CreateIData(strValue);
                                        sCache.DataType = InTouchDatatype.String;
                                        sCache.StringData = strValue;
                                        sCache.wQuality = dinfo.wQuality;
                                        sCache.TimeStamp = FileTime2DateTime(dinfo.TimeStamp);
                                    }
                                    // callback to UI
                                    aaDataStatus status = new aaDataStatus();
                                    status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
                                    status.success = (int)CATEGORY_COMM_OK_CODE.aaSTAT_COMM_OK;
                                    status.detail = 0;
                                    if (m_CallbackObject != null)
                                    {
                                        // The timestamp sent out is the cached one just set by
                                        // this branch. For a type not handled above, data stays
                                        // null and the previous timestamp is sent.
                                        m_CallbackObject.OnDataChange(sCache.UserData, new aaVTQ(data, sCache.TimeStamp,
                                            new aaQuality(dinfo.wQuality)), ref status, string.Empty);
                                    }
                                }
                            }
                        }
                        break;
                        // call back event when failed to call cliPoke
                    case (int)CALLBACKEVENT.CAL_BADPOKE:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                        }
                        break;
                    case (int)CALLBACKEVENT.CAL_DELETEITEM:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                            // good when a delete happened, client cannot advise that item until its graphic subscribed again
                            // could also means this item could be on another node for it is in another graphic, now we just bail out
                        }
                        break;
                        // this one will draw a lot of attention for not working due to spell error
                    case (int)CALLBACKEVENT.CAL_INVALIDITEM:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                            // A rejected item is only logged. Its status and value are not
                            // changed.
                            if (m_CurrentSubscription != null && m_CurrentSubscription.Count > 0)
                            {
                                aaSubscriptionCache sCache = m_CurrentSubscription[info.ItemHandle] as aaSubscriptionCache;
                                if (sCache != null)
                                {
                                    string failedItem = sCache.ReferenceName;
                                    if (m_accessname != null) 
                                    {
                                        Logger.LogInfo(string.Format("Failed to request item \"{0}\" for Access Name \"{1}\"", failedItem, m_accessname.AccName));
                                    }
                                    else 
                                    {
                                        Logger.LogInfo(string.Format("Failed to request item \"{0}\"", failedItem));
                                    }
                                }
                            }
                        }
                        break;
                        // spell error or advise failed somehow
                    case (int)CALLBACKEVENT.CAL_NAKADVISE:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                            aaDataStatus status = new aaDataStatus();
                            status.Category = aaDataStatusCategory.aaCATEGORY_NO_GOOD;
                            // success is set to the literal 1 here instead of the NO_GOOD_CODE
                            // constant used elsewhere.
                            status.success = 1;
                            status.detail = (int)NO_GOOD_REASON_CODE.aaNO_GOOD_CODE_MASK;
                            if (m_CurrentSubscription != null && m_CurrentSubscription.Count > 0)
                            {
                                aaSubscriptionCache sCache = m_CurrentSubscription[info.ItemHandle] as aaSubscriptionCache;
                                if (sCache != null)
                                {
                                    if (m_CallbackObject != null && m_DataFactory != null)
                                    {
                                        // Subscribers get an empty value with quality 0 at once.
                                        // The stored status lets GetValue keep reporting this
                                        // failure until data arrives.
                                        m_CallbackObject.OnDataChange(sCache.UserData, new aaVTQ(m_DataFactory.CreateIData(),
                                            System.DateTime.Now, new aaQuality((short)0)), ref status, string.Empty);
                                    }
                                    sCache.Status = status;
                                    string failedItem = sCache.ReferenceName;
                                    
                                    if (m_accessname != null)
                                    {
                                        Logger.LogInfo(string.Format("Failed to advise item \"{0}\" for Access Name \"{1}\"", failedItem, m_accessname.AccName));
                                    }
                                    else
                                    {
                                        Logger.LogInfo(string.Format("Failed to advise item \"{0}\"", failedItem));
                                    }
                                }
                            }
                        }
                        break;
                        // Callback when request data went through
                    case (int)CALLBACKEVENT.CAL_REQUESTOK:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                        }
                        break;
                    case (int)CALLBACKEVENT.CAL_SETDATARESULT:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                            // Each result completes the oldest pending write callback for that
                            // handle and then removes it, so results are matched to writes in poke
                            // order.
                            ISetDataResultsCallback call = GetCallback(info.ItemHandle);
                            if (call != null)
                            {
                                aaDataStatus status = new aaDataStatus();
                                status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
                                status.success = (int)CATEGORY_COMM_OK_CODE.aaSTAT_COMM_OK;
                                status.detail = 0;
                                call.OnSetDataResult(info.ItemHandle, ref status, string.Empty);
                                RemoveCallbackFromCache(info.ItemHandle, call);
                            }
                        }
                        break;
                    case (int)CALLBACKEVENT.CAL_SETDATAERROR:
                        {
                            AckNakInfo info = (AckNakInfo)evtdata;
                            ISetDataResultsCallback call = GetCallback(info.ItemHandle);
                            if (call != null)
                            {
                                aaDataStatus status = new aaDataStatus();
                                status.Category = aaDataStatusCategory.aaCATEGORY_NO_GOOD;
                                status.success = (int)NO_GOOD_CODE.aaSTAT_NO_GOOD;
                                status.detail = 0;
                                call.OnSetDataResult(info.ItemHandle, ref status, string.Empty);
                                RemoveCallbackFromCache(info.ItemHandle, call);
                            }
                        }
                        break;
                        // this call can end up multiple times if I reconnect to SuiteLink, many times client will connect
                        // to the product under development by mistake
                    case (int)CALLBACKEVENT.CAL_WRONGSOFTWARE:
                        {
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Broadcast poor quality to all items during disconnected time
        /// </summary>
        internal void BroadcastErrorToAllSubscription()
        {
            try
            {
                if (m_CurrentSubscription != null)
                {
                    DateTime dtnow = DateTime.Now;
                    for (int i = 0; i < m_CurrentSubscription.Count; i++)
                    {
                        aaSubscriptionCache sCache = (aaSubscriptionCache)m_CurrentSubscription.GetByIndex(i);
                        aaDataStatus status = new aaDataStatus();
                        status.Category = aaDataStatusCategory.aaCATEGORY_NO_GOOD;
                        status.success = (int)NO_GOOD_CODE.aaSTAT_NO_GOOD;
                        status.detail = (int)NO_GOOD_REASON_CODE.aaNO_GOOD_CODE_MASK;
                        if (m_CallbackObject != null && m_DataFactory != null)
                        {
                            IData v = m_DataFactory.CreateIData();
                            m_CallbackObject.OnDataChange(sCache.UserData, new aaVTQ(v, dtnow, new aaQuality((short)0)), ref status, string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// TimerEventHandler for reconnect timer
        /// </summary>
        /// <param name="sender">Object, the sender set by system, we don't need this</param>
        /// <param name="e">EventArgs, used for od some checks on call propeties, we don't need this</param>
        internal void TimerEventHandler(object sender, EventArgs e)
        {
            // The timer only dials while Disconnected. If Connect fails by exception, retrying
            // stops until something calls Connect again.
            if (m_ConnectionStatus == ConnectionState.Disconnected)
            {
                if (!Connect())
                {
                    m_ReconnectTimer.Stop();
                }
            }
        }
        internal void ConnectionProgressTimerEventHandler(object sender, EventArgs e)
        {
            // A DDE attempt still in progress after the interval is abandoned and dialed again.
            // Disconnect disposes the reconnect timer and Connect creates a new one.
            if (m_ConnectionStatus == ConnectionState.ConnectionInProgress)
            {
                Disconnect();

                // call disconnect to let back up connection function to start connect again
                m_ConnectionStatus = ConnectionState.Disconnected;
                Connect();
            }
            // The progress timer is one-shot for each attempt. Connect starts it again only for a
            // new successful dial.
            m_ConnectionProgressTimer.Stop();
        }

        /// <summary>
        /// if set the callback, we need to caceh it for a while, when even back, we need to pass to callback
        /// </summary>
        private void AddCallbackToCache(int datasourceId, ISetDataResultsCallback callback)
        {
            // Callbacks are queued per data source ID in a list in call order. A null callback is
            // queued too, and GetCallback can then return null, which leaves it in the list.
            List<ISetDataResultsCallback> tempList = m_CalbackCache[datasourceId] as List<ISetDataResultsCallback>;
            if (tempList == null)
            {
                tempList = new List<ISetDataResultsCallback>();
                m_CalbackCache[datasourceId] = tempList;
            }
            if (tempList != null)
            {
                tempList.Add(callback);
            }
        }

        /// <summary>
        /// part of call back, to find a callback object from the cache
        /// </summary>
        /// <returns>the call back object</returns>
        private ISetDataResultsCallback GetCallback(int datasourceId)
        {
            List<ISetDataResultsCallback> tempList = m_CalbackCache[datasourceId] as List<ISetDataResultsCallback>;
            if (tempList != null && tempList.Count > 0)
            {
                // The oldest pending callback is returned. It stays queued until
                // RemoveCallbackFromCache is called.
                return tempList[0];
            }
            return null;
        }

        /// <summary>
        /// remove a call back after it is called back and completed
        /// </summary>
        private void RemoveCallbackFromCache(int datasourceId, ISetDataResultsCallback callback)
        {
            List<ISetDataResultsCallback> tempList = m_CalbackCache[datasourceId] as List<ISetDataResultsCallback>;
            if (tempList != null)
            {
                // List.Remove removes only the first matching entry, so the same callback queued
                // twice is answered twice.
                tempList.Remove(callback);
            }
        }

        #endregion

        #region Static helper functions

        /// <summary>
        /// Builds a DateTime from the two 32-bit halves of a FILETIME. If the value is outside the
        /// range DateTime can hold, it returns DateTime.MinValue instead of throwing.
        /// </summary>
        public static DateTime FileTime2DateTime(System.Runtime.InteropServices.ComTypes.FILETIME time)
        {
            DateTime result = DateTime.MinValue;

            try
            {
                // The low half is cast through uint so that a low word with its top bit set is not
                // sign-extended into the high half. For example, high 1 and low 0xFFFFFFFF combine
                // to 0x1FFFFFFFF and not to 0x0FFFFFFFF.
                long value = (((long)time.dwHighDateTime) << 32) + ((long)(uint)time.dwLowDateTime);
                result = DateTime.FromFileTime(value);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Callers get DateTime.MinValue both when the timestamp is out of range and when
                // the conversion fails.
                result = DateTime.MinValue;
            }

            return result;
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// The native connection is closed before the timers and caches are released. After
        /// Dispose, m_CurrentSubscription and m_CalbackCache are null, and callbacks that touch
        /// them fail into their catch blocks.
        /// </summary>
        public void Dispose()
        {
            if (m_ConnectionStatus == ConnectionState.Connected || m_ConnectionStatus == ConnectionState.ConnectionInProgress)
                CliDisconnect(m_ConnectionHandle);

            if (m_ReconnectTimer != null)
            {
                m_ReconnectTimer.Stop();
                m_ReconnectTimer.Tick -= new System.EventHandler(this.TimerEventHandler);
                m_ReconnectTimer.Dispose();
                m_ReconnectTimer = null;
            }

            if (m_CalbackCache != null)
            {
                foreach (List<ISetDataResultsCallback> item in m_CalbackCache.Values)
                {
                    item.Clear();
                }
                m_CalbackCache.Clear();
                m_CalbackCache = null;
            }

            if (m_CurrentSubscription != null)
            {
                m_CurrentSubscription.Clear();
                m_CurrentSubscription = null;
            }

            if (m_ConnectionProgressTimer != null)
            {
                m_ConnectionProgressTimer.Stop();
                m_ConnectionProgressTimer.Tick -= new EventHandler(ConnectionProgressTimerEventHandler);
                m_ConnectionProgressTimer.Dispose();
                m_ConnectionProgressTimer = null;
            }
        }
        #endregion
        #region Member definitions
        #region Delegate definitions
        internal delegate void CallBackProc(int hConn, int lEvent, IntPtr pEvtData, IntPtr pAppData);

        /// <summary>The connect and disconnect codes of CALLBACKEVENT under the failover monitor's names.</summary>
        internal enum CallBackReasons
        {
            advConnEstablish = CALLBACKEVENT.CAL_CONNECT,
            advConnTerminate = CALLBACKEVENT.CAL_DISCONNECT
        }


        private delegate void CallBackHandlerProc(int hConn, int lEvent, object data, string strValue, IntPtr pAppData);
        #endregion

        private CallBackHandlerProc m_delegateCallbackHandler = null;

        /// <summary>
        /// Set only for the duration of the synthetic disconnect in the switch methods. It makes
        /// the disconnect handler reconnect at once instead of scheduling the timer.
        /// </summary>
        private bool m_switchingDataSource = false;    // used internal callback function to call whether it is a switching disconnection
        private CONNECTIONTYPE m_ConnectionType = 0;
        private string m_Node;
        private string m_App;
        private string m_Topic;
        private int m_ConnectionHandle;
        private ConnectionState m_ConnectionStatus;
        private IDataChangeCallback m_CallbackObject;

        private CallBackProc m_CalCallBack;

        /// <summary>
        /// Holds references waiting to be advised on the next CAL_CONNECT, keyed by reference
        /// handle. It is filled while disconnected and cleared after re-advise.
        /// </summary>
        private SortedList m_SubscriptionCache;
        /// <summary>
        /// Holds every subscribed reference with its last value, type, quality and status, keyed by
        /// reference handle. This is the source of truth for GetValue and data changes.
        /// </summary>
        private SortedList m_CurrentSubscription;

        /// <summary>
        /// Maps a data source ID to the list of pending write result callbacks, oldest first.
        /// </summary>
        private Hashtable m_CalbackCache;
        private System.Windows.Forms.Timer m_ReconnectTimer;

        // for local topic or not
        private bool m_isLocalConnection;

        // configuration information
        private aaAccessName m_accessname;
        private DATASOURCE m_CurrentDataSource;
        private DATASOURCE m_LastActiveDataSource;
        private aaFailOverMonitor m_failovermonitor;
        /// <summary>
        /// Stops a repeated failover request while a switch to secondary is pending.
        /// </summary>
        private bool m_bSwitchingToSecondarySource;

        // for DDE connection
        private System.Windows.Forms.Timer m_ConnectionProgressTimer;

        private aaCalConnectionManager m_CalManager;
        private IDataCreator m_DataFactory;
        #endregion
    }
}
