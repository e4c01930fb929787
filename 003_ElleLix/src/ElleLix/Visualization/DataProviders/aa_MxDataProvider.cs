/*
 * Connects a visualization host to a message-exchange user connection so that host I/O objects can
 * read, write and watch referenced attributes. The host hands in the connection objects through
 * InitializeLMX and its data callbacks through Initialize. Subscribe prebinds a reference and maps
 * it to a locally issued handle. Activate, Suspend, SetValue, GetValue and Unsubscribe then look
 * that handle up in one shared dictionary to reach the prebind id and the activation handle.
 * Data-change notifications arrive in OnDataChange and are passed on with their userData.
 * Reinitialize rebuilds every binding while keeping the host's handles unchanged.
 */
using System;
using System.Collections.Generic;
using ElleLix.Core;
using ElleLix.Diagnostics;
using ElleLix.MessageExchange;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.DataProviders {
   
   /// <summary>
   /// Provides LMX specific data services to the visualization base library.
   /// </summary>
   /// <b>Implementer Responsibilities</b>
   /// Your object  will subscribe to data changes if the host's GraphicServices object passes
   /// a callback to your object and set the host's isBrowsing flag to false. If you have included 
   /// GraphicsLibrary I/O objects and the user has configured a subscription, data change
   /// callbacks will occur. The callback provides the configured userdata value which the host application
   /// may use to locate the IO object from which the subscription originated. 
   /// 
   /// Your object provides a SetValue and a GetValue method if the host provides
   /// the appropriate framework to make use of it. Your implementation of GetValue
   /// should return the configured reference value in the vType field.
   /// 
   /// When the base library deletes the object, the host's GraphicsServices object will
   /// remove any references to the object. Your object may optionally use the reverse direction
   /// of the bi-directional interface established by the host to accomplish clean-up tasks.
   /// 
   /// Your implemenation must handle any general exceptions that are thrown. 
   /// Exceptions should be handled within the object.
   
    internal class aaMxDataProvider : IMxDataProviderInternal, IMxDataProvider, IDataProvider, IDisposable, IMxCallback, IReinitializeSupport, IMxCallback2
    {
        #region Public

        #region IMxDataProvider methods
        
        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// only logs the missed dispose for this type and releases nothing.
        /// </summary>
        ~aaMxDataProvider()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Releases the lmx references.
        /// </summary>
        public void Dispose()
        {
            // InitializeLMX is the only place that sets the shared flag, so connection objects
            // supplied through it are only dropped here and are not released.
            if (!m_sharedLMX)
            {
                if (null != m_accessManagerHost)
                {
                    // ReleaseComObject returns the remaining reference count, so the loop repeats
                    // until it reaches zero; IsComObject keeps non-COM objects from reaching
                    // ReleaseComObject.
                    while (System.Runtime.InteropServices.Marshal.IsComObject(m_accessManagerHost) && System.Runtime.InteropServices.Marshal.ReleaseComObject(m_accessManagerHost) > 0)
                        ;
                }
                if (null != m_mxUserConnection4)
                {
                    while (System.Runtime.InteropServices.Marshal.IsComObject(m_mxUserConnection4) && System.Runtime.InteropServices.Marshal.ReleaseComObject(m_mxUserConnection4) > 0)
                        ;
                }
            }
            // These references are cleared whether or not they were released above, so later calls
            // see null and skip their connection work.
            m_accessManagerHost = null;
            m_mxUserConnection4 = null;
            m_mxScanOnDemand = null;

            // Any entry still present was never passed to Unsubscribe, so each one is logged by
            // reference before the dictionary is dropped; after that every handle-based method
            // finds a null dictionary and does nothing.
            if (null != m_subscriptionInfoList)
            {
                if (m_subscriptionInfoList.Count > 0)
                {
                    foreach (aaSubscriptionInfo subscriptionInfo in m_subscriptionInfoList.Values)
                    {
                        if (null != subscriptionInfo)
                        {
                            Logger.LogError(String.Format("Reference {0} was not unsubscribed properly.", subscriptionInfo.Reference));
                        }
                    }
                }

                m_subscriptionInfoList.Clear();
                m_subscriptionInfoList = null;
            }

            // Stops the finalizer from logging a dispose error for an object that was disposed
            // correctly.
            GC.SuppressFinalize(this);  
        }

        /// <summary>
        /// Both arguments must be non-null, otherwise no field changes. The second object is cast
        /// to three interfaces; an interface it lacks leaves that field null, and the methods that
        /// need it then skip their work.
        /// </summary>
        public void InitializeLMX(object accessManager, object mxUserConnection4)
        {
            if (null != accessManager && null != mxUserConnection4)
            {
                m_accessManagerHost = accessManager as IAccessManagerHost;
                m_mxUserConnection4 = mxUserConnection4 as IMxUserConnection4;
                m_mxBindingService2 = mxUserConnection4 as IMxBindingService2;
                m_mxScanOnDemand = mxUserConnection4 as IMxScanOnDemand;
                m_sharedLMX = true;
            }
        }

        /// <summary>
        /// Translates a host handle into the prebind id stored for it, or -1 when the handle is
        /// unknown or the provider is disposed; Reinitialize replaces that id, so the result can
        /// change for the same handle.
        /// </summary>
        public int GetLMXReferenceID(int refHandle)
        {
            int lmxReferenceID = -1;
            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle, out subscriptionInfo);

                if (null != subscriptionInfo)
                {
                    lmxReferenceID = subscriptionInfo.RefHandle;
                }
            }
            return lmxReferenceID;
        }

        /// <remarks>
        /// This method is called by the host application when the host desires that the provider
        /// setup the interface to the query data.
        /// </remarks>
        
        public void Initialize(IDataChangeCallback dataChangeCallback,
                                  IDataCreator aaDataCreator,
                                    bool readOnly)
        {
            // The read-only flag is checked first in SetValue, which then reports no access
            // without touching the connection.
            m_aaDataCreator = aaDataCreator;
            m_dataChangeCallback = dataChangeCallback;
            m_readOnly = readOnly;
        }
        
        /// <remarks>
        /// This method is currently called by the host application as data is about
        /// to be gathered. 
        /// </remarks>
        
        
        public void Subscribe(string reference,
                                string context,
                                    int userData,
                                        out int refHandle)
        {
            // Stays -1 whenever no binding service is set, prebinding gives no id, or an exception
            // is caught, so callers can test for -1.
            refHandle = -1;

            try
            {
                // Without the binding service from InitializeLMX nothing can be prebound, and the
                // method returns with refHandle -1.
                if (null != m_mxBindingService2)
                {
                    MxReferenceClass mxRef = new MxReferenceClass();
                    MxReference pMxRef = mxRef as MxReference;

                    if (null != pMxRef)
                    {
                        try
                        {
                            // Entering exactly GobjRef (.Attribute)"Context"

                            pMxRef.FullReferenceString = reference;
                            pMxRef.Context = context;

                            int lPrebindId = -1;

                            // A prebind id of -1 means the reference could not be bound; then no
                            // entry is stored and no local handle is used up.
                            m_mxBindingService2.PrebindReferenceEx(pMxRef, out lPrebindId);

                            if (lPrebindId != -1)
                            {
                                aaSubscriptionInfo subscriptionInfo = new aaSubscriptionInfo(lPrebindId, reference, context, userData);
                                
                                if (null != m_subscriptionInfoList)
                                {
                                    // Local handles are issued in sequence from the last one used;
                                    // the field starts at -1, so the first subscription gets 0 and
                                    // the next gets 1.
                                    m_referenceHandle++;
                                    
                                    //detect and manage rollover
                                    if (m_referenceHandle == Int32.MaxValue) 
                                    {
                                        //reinit to 1 since 0 is invalid.
                                        m_referenceHandle = 1;
                                        // Once the counter has wrapped, handles from before the
                                        // wrap may still be live, so from now on every new handle
                                        // is checked against the dictionary.
                                        m_idRolledOver = true;
                                    }
                                    // Probes forward past keys in use. For example, with handles 1
                                    // and 2 still subscribed after the wrap, the counter moves
                                    // from 1 to 3.
                                    if (m_idRolledOver)
                                    {
                                        // Counts wraps during the probe, so a fully occupied key
                                        // range stops the loop after two wraps instead of spinning
                                        // forever.
                                        int attempts = 0; //track number of times we iterated to eliminate potential deadlock with new connections.
                                            while(m_subscriptionInfoList.ContainsKey(m_referenceHandle) && attempts < 2)
                                            {
                                                m_referenceHandle++;
                                                if (m_referenceHandle == Int32.MaxValue)
                                                {
                                                    m_referenceHandle = 1;
                                                    attempts++;
                                                }
                                            }
                                            if (attempts >= 2)
                                            {
                                                // The loop ended without finding a free key, and the
                                                // handle issued below is one already in the
                                                // dictionary.
                                                Logger.LogError("MxDataProvider can't generate unique id to subscribe data.");
                                            }
                                    }
                                    refHandle = m_referenceHandle;

                                    m_subscriptionInfoList.Add(m_referenceHandle, subscriptionInfo);
                                }
                            }
                            // Releases the interface view once; the loop below then drains the
                            // class reference, and it sits in its own try so it also runs when
                            // prebinding threw.
                            if (System.Runtime.InteropServices.Marshal.IsComObject(pMxRef)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pMxRef);
                        }
                        catch (System.Exception ex)
                        {
                            // A failed prebind or insert is logged and not thrown, so the host
                            // only sees refHandle left at its last assigned value.
                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                        }
                    }
                    pMxRef = null;

                    try
                    {
                        while (System.Runtime.InteropServices.Marshal.IsComObject(mxRef) && System.Runtime.InteropServices.Marshal.ReleaseComObject(mxRef) > 0)
                        {
                            // Do nothing
                        }
                    }
                    catch (System.Exception exp)
                    {
                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exp.ToString()));
                    }
                    mxRef = null;
                }
            }
            catch (System.Exception exc)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
            }
        }

        /// <summary>
        /// Releases in the same order Reinitialize uses: the activation first, if one was
        /// registered, then the prebound reference. The entry is removed only when the binding
        /// service and the entry both exist, so an unknown handle is ignored.
        /// </summary>
        public void Unsubscribe(int refHandle)
        {
            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle, out subscriptionInfo);

                if ((null != m_mxBindingService2) && 
                    (null != subscriptionInfo)) 
                {
                    if (subscriptionInfo.ActivationHandle != -1)
                    {
                        m_mxUserConnection4.UserUnregisterReference(subscriptionInfo.ActivationHandle);
                    }
                    
                    // this below call will handle the case where this reference was never activated for some reason.

                    m_mxBindingService2.UnregisterPreboundReference(subscriptionInfo.RefHandle);

                    m_subscriptionInfoList.Remove(refHandle);
                }
            }
        }
        
        /// <summary>
        /// Activation needs the connection and a known handle. A reference that was never
        /// registered gets an activation handle now, with this object as its callback and the
        /// entry's userData. An Active or Suspended reference is resumed on its existing handle
        /// instead. The returned status is not checked.
        /// </summary>
        public void Activate(int refHandle)
        {
            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle,out subscriptionInfo);

                if ((null != m_mxUserConnection4) &&
                    (null != subscriptionInfo))
                {
                    if (subscriptionInfo.ActivationState == aaActivationState.None)
                    {
                        // Passing this object makes the connection report changes through
                        // OnDataChange with the same userData that the host gave to Subscribe.
                        subscriptionInfo.ActivationHandle = m_mxUserConnection4.UserRegisterPreboundReference(subscriptionInfo.RefHandle, this, subscriptionInfo.UserData);
                    }
                    else
                    {
                        MxStatus lMxStatus;
                        m_mxScanOnDemand.ActivateReference(subscriptionInfo.ActivationHandle, this, out lMxStatus);
                    }
                    // Set after either branch, so a second Activate on an Active reference calls
                    // ActivateReference again and leaves the state Active.
                    subscriptionInfo.ActivationState = aaActivationState.Active;
                }
            }
        }

        /// <summary>
        /// Suspends only an Active reference that has a valid activation handle; a None or
        /// Suspended reference is only traced, so repeated calls are harmless.
        /// </summary>
        public void Suspend(int refHandle)
        {
            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle, out subscriptionInfo);

                if ((null != m_mxScanOnDemand) && 
                    (null != subscriptionInfo))
                {
                    if ((subscriptionInfo.ActivationState == aaActivationState.Active) && (subscriptionInfo.ActivationHandle != -1))
                    {
                        MxStatus mxStatus;
                        m_mxScanOnDemand.SuspendReference(subscriptionInfo.ActivationHandle, this, out mxStatus);
                        subscriptionInfo.ActivationState = aaActivationState.Suspended;
                    }
                    else
                    {
                        Logger.LogTrace(String.Format("Reference {0} was already suspended.", subscriptionInfo.Reference));
                    }
                }
            }
        }

        /// <param name="refHandle">A handle that refers to the indirection/lmx substitution</param>
        /// <param name="vtq">The vtq object constructed in the I/O object</param>
        /// <param name="arrayIndex">The index into the array.  If arrayIndex is -1 then no array element is specified.</param>
        /// <param name="userId">A Guid that identifies the user.  This is returned from aaIUser.GetUserId()</param>
        /// <param name="verifierId">Guid that identifies a user who verified the user identified by userId</param>
        /// <param name="callback">A callback object that the provider can call to send any results from the operation. 
        ///                          Can be null if the caller does not need to know the results of the SetData.</param>
        /// <param name="isUserVerified">true if the user has been either interactively or automatically verified
        ///                               false if the user has not been verified
        ///                               natural connections should pass true</param>
        /// <remarks>
        /// This method is called by the host application as the results of a writeback are
        /// to be placed in the tables.
        /// </remarks>
        
        public void SetValue(int refHandle, 
                               aaVTQ vtq, 
                                int arrayIndex, 
                                ref Guid userId,
                                ref Guid verifierId,
                                ISetDataResultsCallback callback,
                                bool isUserVerified,
                                out aaSetDataResult result)
        {
            // Starts as failed, so every early return below except the read-only one reports
            // SetDataFailed.
            result = aaSetDataResult.SetDataFailed;
            int lActivationHandle = -1;
            string reference = "";

            if (m_readOnly)
            {
                result = aaSetDataResult.SetDataNoAccess;
                return;
            }

            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle, out subscriptionInfo);

                if (null != subscriptionInfo) 
                {
                    // A handle with no entry leaves the activation handle at -1, and a reference
                    // that is not Active returns at once, so writes go only to activated
                    // references.
                    lActivationHandle = subscriptionInfo.ActivationHandle;
                    reference = subscriptionInfo.Reference;
                    if( subscriptionInfo.ActivationState != aaActivationState.Active )
                       return;
                }
            }

            if (-1 == lActivationHandle)
            {
                // nothing to write to
                return;
            }

            if (null == vtq)
                return;

            // The checks run in this order: no VTQ returns silently, then a null value and then
            // bad or initializing quality each log a warning naming the reference, and all of them
            // keep the failed result.
            if (null == vtq.m_value)
            {
                Logger.LogWarning(String.Format("A write was skipped for '{0}' because the VTQ.m_value was null.", reference));
                return;
            }
            else if (vtq.m_quality.IsBadOrInitializing)
            {
                String sValue = vtq.m_value.ToString();

                Logger.LogWarning(String.Format("A write was skipped for '{0}' with a value of '{1}' because the data quality was bad or initializing.", reference, sValue));
                return;
            }

            // The same client name goes with every write call below.
            string clientName = "aaMxDataProvider";

            // When no connection is set, the method falls through with the result still
            // SetDataFailed.
            if (null != m_mxUserConnection4)
            {
                try
                {
                    // Wraps the host's callback so the connection's completion result can reach
                    // it; the result set below only means the write was issued.
                    aaSetValueMxCallback aaMxCallback = new aaSetValueMxCallback(callback);
                    // The value is converted for the given index; when it does not support the
                    // locale interface the write is skipped with a warning.
                    IMxValueLocale mxValue = vtq.m_value.GetMxValue(arrayIndex) as IMxValueLocale;
                    if (null == mxValue)
                    {
                        Logger.LogWarning(String.Format("A write was skipped for '{0}' because the MxValueLocale was null.", reference));
                        return;
                    }
                    // Only positive indexes write one element, so -1 and 0 both write the whole
                    // attribute. For example, arrayIndex 3 sets element 3. The cast to short is
                    // unchecked by default, so 40000 would be passed as -25536.
                    if (arrayIndex > 0)
                    {
                        // DateTime.MinValue means the VTQ has no timestamp, so the plain call is
                        // used; otherwise the variant that also carries the quality and the time
                        // as a FILETIME is used.
                        if (vtq.m_time == DateTime.MinValue)
                        {
                            m_mxUserConnection4.UserSetArrayAttributeByIndex(lActivationHandle,
                                                                                (short)arrayIndex,
                                                                                mxValue as IMxValue,
                                                                                ref userId,
                                                                                ref verifierId,
                                                                                isUserVerified,
                                                                                clientName,
                                                                                aaMxCallback);
                        }
                        else
                        {
                            m_mxUserConnection4.UserSetArrayAttributeByIndex4(lActivationHandle,
                                                                                (short)arrayIndex,
                                                                                mxValue as IMxValue,
                                                                                (short)vtq.m_quality.Quality,
                                                                                aaMxStatusConverter.DateTime2FileTime(vtq.m_time),
                                                                                ref userId,
                                                                                ref verifierId,
                                                                                isUserVerified,
                                                                                clientName,
                                                                                aaMxCallback);
                        }

                        result = aaSetDataResult.Success;
                    }
                    else
                    {
                        // Same timestamp rule as the array branch: MinValue picks the call without
                        // quality and time.
                        if (vtq.m_time == DateTime.MinValue)
                        {
                            m_mxUserConnection4.UserSetAttribute(lActivationHandle,
                                                                    (IMxValue)mxValue,
                                                                    ref userId,
                                                                    ref verifierId,
                                                                    isUserVerified,
                                                                    clientName,
                                                                    aaMxCallback);
                        }
                        else
                        {
                            m_mxUserConnection4.UserSetAttribute4(lActivationHandle,
                                                                    (IMxValue)mxValue,
                                                                    (short)vtq.m_quality.Quality,
                                                                    aaMxStatusConverter.DateTime2FileTime(vtq.m_time),
                                                                    ref userId,
                                                                    ref verifierId,
                                                                    isUserVerified,
                                                                    clientName,
                                                                    aaMxCallback);
                        }

                        result = aaSetDataResult.Success;
                    }

                    // Frees the locale copy, then drains the COM reference count as in Dispose.
                    mxValue.FreeLocaleObject();
                    while (System.Runtime.InteropServices.Marshal.IsComObject(mxValue) && System.Runtime.InteropServices.Marshal.ReleaseComObject(mxValue) > 0)
                          ; //do nothing;
                    mxValue = null;
                }
                catch (System.Exception exc)
                {
                    // Any exception from conversion or the write turns the result back to failed
                    // and is logged, not rethrown.
                    result = aaSetDataResult.SetDataFailed;

                    Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                 }
            }
        }

        /// <remarks>
        /// This method is called by the I/O object to query the provider for 
        /// the current value of the associated indirection / lmx substitution.
        /// The host application must keep it's internal references current 
        /// at all times.
        /// </remarks>

        public void GetValue(int refHandle,
                                out aaVTQ vtq,
                                    out aaDataStatus dataStatus,
                                        out string dataDescription)
        {
            // These defaults are returned unchanged when the handle is unknown, the connection is
            // missing, or the reference was never activated.
            vtq = null;
            dataStatus = new aaDataStatus();
            dataDescription = string.Empty;

            if (null != m_subscriptionInfoList)
            {
                aaSubscriptionInfo subscriptionInfo = null;
                m_subscriptionInfoList.TryGetValue(refHandle, out subscriptionInfo);

                if ((null != m_mxUserConnection4) &&
                    (null != subscriptionInfo))
                {
                    // Suspended references still hold their activation handle and are read
                    // normally, because only the handle is checked here, not the activation state.
                    if (-1 == subscriptionInfo.ActivationHandle)
                    {
                        // nothing to read from
                        return;
                    }

                    short nQuality;
                    _FILETIME timeStamp;
                    MxStatus mxStatus;
                    // One call returns the value together with its quality, timestamp, status and
                    // description; the description goes straight to the caller.
                    IMxValue mxValue = m_mxUserConnection4.UserGetAttribute4(subscriptionInfo.ActivationHandle,
                                                                                out nQuality,
                                                                                out timeStamp, 
                                                                                out mxStatus, 
                                                                                out dataDescription);
                    // The status is converted even when no value came back, so the caller still
                    // learns why the read failed.
                    dataStatus = aaMxStatusConverter.ConvertToDataStatus(ref mxStatus);

                    // A VTQ is built only when there is both a value and a data creator from
                    // Initialize; otherwise vtq stays null.
                    if ((null != mxValue) && 
                        (null != m_aaDataCreator))
                    {
                        DateTime time = aaMxStatusConverter.FileTime2DateTime(timeStamp);
                        IData data = m_aaDataCreator.CreateIData(mxValue);
                        vtq = new aaVTQ(data, time, new aaQuality(nQuality));
                    }
                }
            }
        }

        /// <remarks>
        /// This property will be called by the host application to set up a bi-directional path of communication
        /// if the provider connection supports it. This will normally only occur if the host has set up 
        /// its connection to access other objects such as a data I/O server.
        /// </remarks>

        public object MxUserConnection
        {
            // Null before InitializeLMX succeeds and after Dispose.
            get
            {
                return m_mxUserConnection4;
            }
        }
        
        public object AccessManagerHost
        {
            get
            {
                return m_accessManagerHost;
            }
        }
      
        #endregion

        #region IMxCallback methods
        
        /// <param name="userData"></param>
        /// <remarks>
        /// LMX Callback required by the IMxCallback Interface.
        /// This callback is used to indicate that a data change has 
        /// occurred. 
        /// </remarks>
        ///
        public void OnDataChange(int userData)
        {
            // The connection reports only the userData of the changed reference, so the host gets
            // a null value, an uninitialized status and -1 for detail and success; the value
            // itself stays available through GetValue on the matching handle.
            aaDataStatus dataStatus = new aaDataStatus();

            dataStatus.Category = aaDataStatusCategory.Uninitialized;
            dataStatus.detail = -1;
            dataStatus.detectedBy = aaDataStatusSource.Unknown;
            dataStatus.success = -1;
            
            if (null != m_dataChangeCallback)
            {
                m_dataChangeCallback.OnDataChange(userData, null, ref dataStatus, String.Empty);
            }
        }

        /// <summary>
        /// Write results are not handled here; SetValue hands its writes a separate callback
        /// object.
        /// </summary>
        public void OnSetAttributeResult(int hRef, ref MxStatus pMxStatus, string pStatusDescription, IMxValue pMxValueOut)
        {
            //do nothing
        }

        public void OperationComplete(int lCallbackId, ref MxStatus pMxStatus, String pStatusDescription)
        {
            // do nothing
        }
        #endregion
        #region IReinitializeSupport methods
        /// <summary>
        /// Rebuilds every binding in four passes over the same entries: release activations,
        /// release prebinds, prebind again, then register again. Entries stay under the same local
        /// keys, so the host's handles stay valid while the ids behind them change. The method
        /// needs both connection interfaces and a non-empty dictionary, otherwise it does nothing.
        /// </summary>
        public void Reinitialize(int nDefault)
        {
            if ((null != m_mxUserConnection4) && (null != m_mxBindingService2)
                && (null != m_subscriptionInfoList) && (m_subscriptionInfoList.Count > 0))
            {
                foreach (aaSubscriptionInfo subscriptionInfo in m_subscriptionInfoList.Values)
                {
                    // Activations are released before the prebinds they were registered from, in
                    // the same order as Unsubscribe.
                    if ((null != subscriptionInfo) && (subscriptionInfo.ActivationHandle != -1))
                    {
                        m_mxUserConnection4.UserUnregisterReference(subscriptionInfo.ActivationHandle);
                    }
                }

                foreach (aaSubscriptionInfo subscriptionInfo in m_subscriptionInfoList.Values)
                {
                    if (null != subscriptionInfo)
                    {
                        m_mxBindingService2.UnregisterPreboundReference(subscriptionInfo.RefHandle);
                    }
                }

                // Each entry is prebound again from its stored reference and context; the new id
                // is written straight into the entry.
                foreach (aaSubscriptionInfo subscriptionInfo in m_subscriptionInfoList.Values)
                {
                    if (null != subscriptionInfo)
                    {
                        try
                        {
                            MxReferenceClass mxRef = new MxReferenceClass();
                            MxReference pMxRef = mxRef as MxReference;

                            if (null != pMxRef)
                            {
                                try
                                {
                                    // Entering exactly GobjRef (.Attribute)"Context"

                                    pMxRef.FullReferenceString = subscriptionInfo.Reference;
                                    pMxRef.Context = subscriptionInfo.Context;

                                    // Clears the id released in the previous pass before the call
                                    // fills it with the new one.
                                    subscriptionInfo.RefHandle = -1;

                                    m_mxBindingService2.PrebindReferenceEx(pMxRef, out subscriptionInfo.RefHandle);

                                    if (System.Runtime.InteropServices.Marshal.IsComObject(pMxRef)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pMxRef);
                                }
                                catch (System.Exception ex)
                                {
                                    Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                                }
                            }
                            pMxRef = null;

                            try
                            {
                                while (System.Runtime.InteropServices.Marshal.IsComObject(mxRef) && System.Runtime.InteropServices.Marshal.ReleaseComObject(mxRef) > 0)
                                {
                                    // Do nothing
                                }
                            }
                            catch (System.Exception exp)
                            {
                                // Release failures are logged per entry, so one bad reference does
                                // not stop the others from being rebuilt.
                                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exp.ToString()));
                            }
                            mxRef = null;
                        }
                        catch (System.Exception exc)
                        {
                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                        }
                    }
                }

                // Only Active entries get a new activation handle. Suspended and None entries go
                // back to None with handle -1, so a later Activate registers them from scratch
                // instead of resuming a handle that no longer exists.
                foreach (aaSubscriptionInfo subscriptionInfo in m_subscriptionInfoList.Values)
                {
                    if (null != subscriptionInfo)
                    {
                        if (subscriptionInfo.ActivationState == aaActivationState.Active)
                        {
                            subscriptionInfo.ActivationHandle = m_mxUserConnection4.UserRegisterPreboundReference(subscriptionInfo.RefHandle, this, subscriptionInfo.UserData);
                        }
                        else
                        {
                            subscriptionInfo.ActivationState = aaActivationState.None;
                            subscriptionInfo.ActivationHandle = -1;
                        }
                    }
                }
            }
        }

        public void ReinitializeAccessName(string strAccessname, int nDefault)
        {
            // A case-insensitive comparison, so "Galaxy" or "GALAXY" also triggers a full rebuild;
            // any other access name is ignored.
            if (String.Compare("galaxy", strAccessname, true) == 0)
            {
                Reinitialize(nDefault);
            }
        }
        #endregion
   
        #endregion

        #region Private
        /// <summary>
        /// Keyed by the handle given to the host; each value holds the prebind id, activation
        /// handle, activation state, reference, context and userData. Dispose sets it to null,
        /// after which every handle lookup is skipped.
        /// </summary>
        protected Dictionary<int, aaSubscriptionInfo> m_subscriptionInfoList = new Dictionary<int, aaSubscriptionInfo>();
        IAccessManagerHost m_accessManagerHost = null;
        IMxUserConnection4 m_mxUserConnection4 = null;
        IMxBindingService2 m_mxBindingService2 = null;
        IMxScanOnDemand m_mxScanOnDemand = null;
        /// <summary>
        /// True once InitializeLMX has stored connection objects; then Dispose does not release
        /// them.
        /// </summary>
        bool m_sharedLMX = false;
        private IDataCreator m_aaDataCreator = null;
        private IDataChangeCallback m_dataChangeCallback = null;
        /// <summary>
        /// The last handle issued; Subscribe increments it before each use.
        /// </summary>
        protected int m_referenceHandle = -1;
        private bool m_readOnly = false;
        /// <summary>
        /// Never reset once set, so every Subscribe after the first wrap probes for a free key.
        /// </summary>
        private bool m_idRolledOver = false;
        #endregion
    }

    /// <summary>
    /// None means not registered or reset by Reinitialize, Active means registered and running, and
    /// Suspended means registered but paused through Suspend.
    /// </summary>
    public enum aaActivationState
    {
        None = 0,
        Active = 1,
        Suspended = 2
    }
}
