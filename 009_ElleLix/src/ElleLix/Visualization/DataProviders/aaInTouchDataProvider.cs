#region Using directives

using System;
using System.Collections.Generic;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibraryPublic;

#endregion


namespace ElleLix.Visualization.DataProviders
{
    /// <summary>
    /// Maps each handle it gives out to the connection that serves it; every per-handle call looks
    /// the handle up here and does nothing if it is unknown.
    /// </summary>
    public class aaInTouchDataProvider : IDataProvider, IIntouchDataSupport, IReinitializeSupport, IDisposable
    {
        #region Member Variables

        ////Map containing reference handles and CAL connections
        Dictionary<int, aaCalConnection> m_IDToConnectionMap;
        ////CAl Connection Manager
        aaCalConnectionManager m_CalConnectionManager = null;
        ////Data Change Call back class
        IDataChangeCallback m_DataChangeCallBack = null;
        ////Intouch Fail Over Expression Manager
        IIntouchFailoverExpressionMgr m_ExpressionMgrCallBack = null;
        ////FactoryObject Needed For Data
        IDataCreator m_DataFactory = null;
        ////variable used to determine if can run in readony mode
        //// disables a few functions and overrides some conditions 
        bool m_ReadOnly;
        //// Member that maintains Unique Reference handle returned to data-infrastructure
        int m_uniqueDataSourceID = 1;
        //// Member that helps maintain the right reference handle even when integer rolls over.
        bool m_IdRollOver;
        //// Flag on runningInTerminalSession
        bool m_RunningInTSMode;

        #endregion


        #region Constructors/Destructors

        public aaInTouchDataProvider()
        {
            //// creat the CAL connection manager,
            m_CalConnectionManager = new aaCalConnectionManager();

            //// Create a map which has reference id and corresponding calconnection object
            m_IDToConnectionMap = new Dictionary<int, aaCalConnection>();
            // Handles start above 1 because Subscribe increments before use, so the first handle
            // issued is 2.
            m_uniqueDataSourceID = 1;
        }

        //// destructor - used to make sure mgr got disposed - normal way should be
        //// Dispose is called
        ~aaInTouchDataProvider()
        {
            // Reaching the finalizer means Dispose was never called, since Dispose suppresses
            // finalization.
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Do all necessary cleanup
        /// </summary>
        public virtual void Dispose()
        {
            // After Dispose the map is null, so all per-handle calls quietly become no-ops.
            if (m_IDToConnectionMap != null)
            {
                m_IDToConnectionMap.Clear();
                m_IDToConnectionMap = null;
            }
            m_uniqueDataSourceID = 1;
            ////dispose CAL CONNECTION Manager Objects
            if (m_CalConnectionManager != null)
            {
                // Connection objects live in the manager; disposing it closes the connections that
                // handles still point to.
                m_CalConnectionManager.Dispose();
                m_CalConnectionManager = null;
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        #region IDataProvider Members

        /// <summary>
        /// Initialize the Data Provider Once.
        /// This is a Two Way relationship. change notification is done by this Data provider by calling 
        /// methods on IDataChangeCallback interface
        /// Get set values using the Methods on IDataCreatore interface.
        /// </summary>
        /// <param name="dataChangeCallback"></param>
        /// <param name="DataFactory"></param>
        public void Initialize(IDataChangeCallback dataChangeCallback, IDataCreator DataFactory, bool ReadOnly)
        {
            m_DataChangeCallBack = dataChangeCallback;
            m_DataFactory = DataFactory;
            m_ReadOnly = ReadOnly;
            if (m_CalConnectionManager != null)
            {
                // The manager keeps its own copy of the read-only flag, so it must be set here as
                // well as locally.
                m_CalConnectionManager.m_readOnlyLicense = ReadOnly;
            }

        }

        /// <summary>
        /// To be Called when Data Provider has to Subscribe for a data Reference
        /// </summary>
        /// <param name="reference"> String Data Reference Name. In This Case Its FullTag Name</param>
        /// <param name="context"> String Navigation Context.In This Case String Format is ConfigFilePath/PageName/TriggerName</param>
        /// <param name="userData"> Int account for a reservation length or counters associated with 
        /// virtual element reservations. This value is used in the Open System call and 
        /// must be passed opaquely.</param>
        /// <param name="refHandle"> -1 is returned when error occurs</param>
        public void Subscribe(string reference, string context, int userData, out int refHandle)
        {
            ////Dont Know whats the Best to Do
            refHandle = -1;

            // If the manager is null or the reference is not an InTouch tag, refHandle stays -1
            // and nothing is subscribed.
            CalConnectionInfo ciCALConnectionInfoStruct;
            ////Check if reference is a Intouch Tag
            if (m_CalConnectionManager != null && m_CalConnectionManager.isIntouchTag(reference,
                                                                        out ciCALConnectionInfoStruct) == true)
            {
                //// Get a CALConnection Object based on the Connection Parameters.
                aaCalConnection calConnection = m_CalConnectionManager.
                GetCalConnection(m_DataChangeCallBack, m_ExpressionMgrCallBack, m_DataFactory,
                                ciCALConnectionInfoStruct, m_RunningInTSMode);

                if (calConnection == null)
                {
                    Logger.LogError(String.Format("Error: failed to get Cal Connection for " +
                        "the following Tag: '{0}'", reference));
                    // Returns with refHandle still -1 and the ID counter unchanged.
                    return;
                }
                //// Increment the id ;), we need it to increment the ID for Subscribe
                //// Because the refChannel is also used for tracking the individual subscriptions
                //// In case there are more than one subscribe requests on a Tag.

                m_uniqueDataSourceID++;
                ////check if there is Integer roll-over
                if (m_uniqueDataSourceID == int.MaxValue)
                {
                    // Wraps before int.MaxValue is ever issued, so handles stay in 1 to
                    // int.MaxValue - 1 and never reach -1, the error value.
                    m_uniqueDataSourceID = 1;
                    // Once set this flag is never cleared, so every later Subscribe checks the map
                    // for collisions.
                    m_IdRollOver = true;
                }
                ////Skip UniqueIDs that are already exist for certain time, if 
                ////previous Id's are already taken in case there is roll over         
                if (m_IdRollOver == true)
                {
                    int iRolloverCount = 0;
                    // Walks forward past handles still in the map; it gives up after wrapping
                    // twice, that is after the whole range is full.
                    while (m_IDToConnectionMap.ContainsKey(m_uniqueDataSourceID) &&
                        iRolloverCount < 2)
                    {
                        ////step forward and check
                        m_uniqueDataSourceID++;
                        if (m_uniqueDataSourceID == int.MaxValue)
                        {
                            m_uniqueDataSourceID = 1;
                            iRolloverCount++;
                        }
                    }
                    // Even after this error the loop leaves a handle that is already in use, and
                    // it is still returned.
                    if (iRolloverCount >= 2)
                    {
                        Logger.LogError("Error: Intouch Data Provider cannot " +
                            "generate Unique ID");
                    }
                }

                //// Reference Handle we are returning to infrastructure
                refHandle = m_uniqueDataSourceID;

                //// Now SubScribe Reference on this connection Object 
                //// Pass the refchannel which is used to identify this request.
                if (calConnection.SubscribeReference(ciCALConnectionInfoStruct.TagName,
                    refHandle, userData))
                {
                    //// Successfully Subscribed to Data change notification

                    //// Add the ID to Connection Map to map the refHandle to the Connection Object
                    if (m_IDToConnectionMap != null && !m_IDToConnectionMap.ContainsKey(refHandle))
                        m_IDToConnectionMap.Add(refHandle, calConnection);
                }
                else
                {
                    //// Connection is not estabished for some reason 
                    //// or something failed during the subscribe
                    refHandle = -1;
                }
            }
        }

        /// <summary>
        /// Unsubscribe for data change notifications
        /// </summary>
        /// <param name="refHandle"></param>
        public void Unsubscribe(int refHandle)
        {
            //// Get the Connection Object from Map and unsubscribe the reference
            if (m_IDToConnectionMap != null)
            {
                aaCalConnection calConnection;
                // An unknown handle leaves calConnection null, so calls with unknown handles do
                // nothing.
                m_IDToConnectionMap.TryGetValue(refHandle, out calConnection);
                if (calConnection != null)
                {
                    // The handle is removed from the connection before the count below is read, so
                    // the last subscriber brings the count to zero.
                    calConnection.UnsubscribeReference(refHandle);
                    m_IDToConnectionMap.Remove(refHandle);

                    //// Distroy the connectio object if there are no subscriptions.
                    if (calConnection.CurrentSubscriptionCount <= 0 &&
                        m_CalConnectionManager != null)
                    {
                        // The connection object is only dropped once no subscriptions are left on
                        // it.
                        m_CalConnectionManager.RemoveCalConnObject(calConnection);
                    }
                }
            }
        }

        /// <summary>
        /// Activate a Reference
        /// DataProvider Should Subscribe to Reference Notifications (if it has not already to get values)
        /// </summary>
        /// <param name="refHandle"></param>
        public void Activate(int refHandle)
        {
            //// Get the Connection Object from Map and register the reference.
            if (m_IDToConnectionMap != null)
            {
                aaCalConnection calConnection;
                m_IDToConnectionMap.TryGetValue(refHandle, out calConnection);
                if (calConnection != null)
                {
                    // Turns live updates on; the handle stays in the map either way, and Suspend
                    // undoes this.
                    calConnection.RegisterReference(refHandle);
                }
            }
        }

        /// <summary>
        /// Suspend an Active Reference
        /// DataProvider Should remove the  reference Notifications (if it has registered earlier
        /// in activate method)
        /// </summary>
        /// <param name="refHandle"></param>
        public void Suspend(int refHandle)
        {
            //// Get the Connection Object from Map and unregister the reference.
            if (m_IDToConnectionMap != null)
            {
                aaCalConnection calConnection;
                m_IDToConnectionMap.TryGetValue(refHandle, out calConnection);
                if (calConnection != null)
                {
                    // Only stops notifications; the subscription and map entry remain until
                    // Unsubscribe.
                    calConnection.UnregisterReference(refHandle);
                }
            }
        }

        /// <summary>
        /// Set a Value to a Reference.
        /// </summary>
        /// <param name="refHandle"></param>
        /// <param name="vtq"></param>
        /// <param name="arrayIndex"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public void SetValue(int refHandle, aaVTQ vtq, int arrayIndex, ref Guid userId, ref Guid verifierId, ISetDataResultsCallback callback,
            bool isUserVerified, out aaSetDataResult result)
        {
            // Unless a write is accepted the result is CommFailure, including for unknown handles
            // and for failed writes on a read-only license.
            result = aaSetDataResult.CommFailure;
            //// Map reference to connection object and do a writedata casll
            //// For now - Provider Ignores writes to array elements
            if (m_IDToConnectionMap != null)
            {
                aaCalConnection calConnection;
                m_IDToConnectionMap.TryGetValue(refHandle, out calConnection);
                if (calConnection != null)
                {
                    // With a read-only license only tags the connection reports as writable may be
                    // written; others yield SecurityViolationTag without a write.
                    if (m_ReadOnly)
                    {
                        if (calConnection.IsTagWritableWithReadOnlyLicense(refHandle))
                        {
                            // The quality is passed by reference, so WriteData may change the
                            // quality held by the caller's vtq.
                            if ((calConnection.WriteData(refHandle, vtq.m_value, ref vtq.m_quality, callback) == true))
                            {
                                result = aaSetDataResult.Success;
                                return;
                            }
                        }
                        else
                        {
                            result = aaSetDataResult.SecurityViolationTag;
                            return;
                        }
                    }
                    else
                    {
                        // arrayIndex, userId, verifierId and isUserVerified are not passed on;
                        // only value, quality and callback reach the connection.
                        if (calConnection.WriteData(refHandle, vtq.m_value, ref vtq.m_quality, callback) == true)
                        {
                            result = aaSetDataResult.Success;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get Data for a Reference.
        /// </summary>
        /// <param name="refHandle"></param>
        /// <param name="vtq"></param>
        public void GetValue(int refHandle, out aaVTQ vtq, out aaDataStatus status, out string description)
        {
            // For an unknown handle the caller gets a null vtq, an empty description and a default
            // status.
            vtq = null;
            description = string.Empty;
            status = new aaDataStatus();
            //// Map reference to connection object and do a readdata casll
            if (m_IDToConnectionMap != null)
            {
                aaCalConnection calConnection;
                m_IDToConnectionMap.TryGetValue(refHandle, out calConnection);
                if (calConnection != null)
                {
                    calConnection.GetValue(refHandle, out vtq, out status, out description);
                }
            }
        }

        #endregion

        #region IIntouchDataSupport Members

        /// <summary>
        /// Reinitialize all access names that use digital failover to their current Nodes and discard
        /// any OS objects using these access names.
        /// </summary>
        /// <param name="nDefault"></param>
        public void Reinitialize(int nDefault)
        {
            if (m_CalConnectionManager != null)
            {
                // nDefault is passed through unchanged; its meaning belongs to the manager.
                m_CalConnectionManager.IOReinitialize(nDefault);
            }
        }

        /// <summary>
        /// Reinitialize a specific access name and discard any OS objects that use it.
        /// </summary>
        /// <param name="strAccessname"></param>
        /// <param name="nDefault"></param>
        public void ReinitializeAccessName(string strAccessname, int nDefault)
        {
            if (m_CalConnectionManager != null)
            {
                m_CalConnectionManager.IOReinitAccessName(strAccessname, nDefault);
            }
        }

        /// <summary>
        /// In case of terminal server mode , data provider has to make sure it reinforces the
        /// visualization that its safe to use memory mapped files to refresh, as they are visible and writble
        /// by the current process.
        /// </summary>
        /// <param name="mode"></param>
        public void SetTerminalServiceMode(bool mode)
        {
            // Takes effect only for connections obtained by later Subscribe calls, because the
            // flag is read when GetCalConnection runs.
            m_RunningInTSMode = mode;
        }

        /// <summary>
        /// Live Portal Sets a Callback to FailOver Mgr.
        /// </summary>
        /// <param name="mgr"></param>
        public void SetIntouchFailOverExpressionMgr(IIntouchFailoverExpressionMgr mgr)
        {
            // Like the terminal mode flag, this callback is only handed to connections created by
            // later subscriptions.
            m_ExpressionMgrCallBack = mgr;
        }
        /// <summary>
        /// Changes the server to which an access name points. If the specified access name does not exist
        /// it will be created as a local access name and will point to this node. strNode specifies a
        /// dash character to indicate that an existing access name is to be changed to point to the local
        /// node. If either strApp or strTopic begins with a comma or a colon, the rest of the specified
        /// string is used and all references to this access name that use the default value for either App
        /// or Topic will be changed to the newly specified string. If either strApp or strTopic is
        /// specified as two opposing bracket characters, all references to the specified access name that
        /// use the default for either App or Topic will be changed to blank strings. If either strApp or
        /// strTopic contain more than 20 characters, the function will truncate the string to the first 20
        /// characters.
        /// </summary>
        /// <param name="strAccessname"></param>
        /// <param name="strNode"></param>
        /// <param name="strApp"></param>
        /// <param name="strTopic"></param>
        /// <returns></returns>
        public bool IOSetAccessName(string strAccessname, string strNode, string strApp, string strTopic)
        {
            // Returns false if the provider has been disposed.
            bool retVal = false;
            if (m_CalConnectionManager != null)
            {
                retVal = m_CalConnectionManager.IOSetAccessName(strAccessname, strNode, strApp, strTopic);
            }
            return retVal;
        }

        /// <summary>
        /// ForceFailover
        /// </summary>
        /// <param name="strAccessname"></param>
        /// <returns></returns>
        public bool IOForceFailover(string strAccessname)
        {
            // Returns false if the provider has been disposed, without trying a failover.
            bool retVal = false;
            if (m_CalConnectionManager != null)
            {
                retVal = m_CalConnectionManager.IOForceFailover(strAccessname);
            }
            return retVal;
        }

        /// <summary>
        /// Allows access name failover to be disabled or enabled .
        /// True - stops failover
        /// false - enabled failover 
        /// </summary>
        /// <param name="strAccessname"></param>
        /// <param name="bOption"></param>
        /// <returns></returns>
        public bool IODisableFailover(string strAccessname, bool bOption)
        {
            bool retVal = false;
            if (m_CalConnectionManager != null)
            {
                // The flag is inverted here: the manager takes true to mean failover is enabled,
                // while this method takes true to mean failover is disabled.
                retVal = m_CalConnectionManager.IODisableFailover(strAccessname, !bOption);
            }
            return retVal;
        }
       
        #endregion
       
    }
}
