namespace ElleLix.Visualization.GraphicLibrary
{
	#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using ElleLix.Visualization.GraphicLibraryPublic;

#endregion

/// <summary>
/// This class is responsible for any data retrieval, subscriptions, or outgoing writes that
/// are requested of the primary runtime display.
/// </summary>
internal class aaDataSubscriptionManager : IDisposable, IDataChangeCallback, ILocalDataChangeCallback
{
  // Local Members
  private const int DefaultTimerInterval = 50; // 50 ms for data updates.
  internal Dictionary<string, aaSubscription> m_subscriptionsByName = null;
  private Dictionary<int, aaSubscription> m_subscriptionsByRefID = null;
  private Dictionary<int, object> m_checkpointedSubScription = null;
  internal aaDataProviderManager m_dataProviderManager = null;
  private int m_processTimerInterval = 0;
  private Timer m_processDataTimer = null;


  #region Delay Based Queued Data Refresh Logic
  // NOTE: For Delay Based Data Queueing we have 1 Main bucket + 1 Pending, That way we are always populating one bucket while we process the other.
  // This will allow us to minimize leaving the sub thread and let the Main thread do the heavy lifting of the data updates.
  // m_incomingDataBucketState = false indicates that bucket 0 is currently being populated, true indicates that bucket 0 is currently being processing.
  private bool m_incomingDataBucketState = false; // This is the initial state of the incoming data buckets.
  private Dictionary<int, aaIncomingDataItem> m_incomingDataBucket0Dictionary = null;
  private int[] m_incomingDataBucket0DataSourceArray = null;
  private aaIncomingDataItem[] m_incomingDataBucket0ItemArray = null;

  private Dictionary<int, aaIncomingDataItem> m_incomingDataBucket1Dictionary = null;
  private int[] m_incomingDataBucket1DataSourceArray = null;
  private aaIncomingDataItem[] m_incomingDataBucket1ItemArray = null;

  // Dirty Subscription holder.
  private Dictionary<aaSubscriptionClient, int> m_dirtySubscriptionDictionary = null;
  private aaSubscriptionClient[] m_dirtySubscriptionHolders = null;
  private int m_dirtySubscriptionHoldersCount = 0;
  #endregion
  protected int m_uniqueDataSourceID = 1; // This is the unique identifier used to make ELLELIX links to the attributes in an Object being displayed.
  protected int m_uniqueExpressionID = (int)Math.Pow(2, 31) - 1; // This is the unique identifier used to make Expression links. Value is Int32.MaxValue
  protected int m_nSubscriptionArrayInitialSize = 128; // Starting array size for subscriptions.

  #region Outgoing Data Write Locals
  protected bool m_licenseInitialized = false;
  protected uint m_uniqueOutgoingDataWriteID = 0; // This is the unique identifier given for each outbound write that is requested.
  protected uint MAX_UNIQUE_WRITE_ID = (uint)Math.Pow(2, 32) - 1; // This is the max number of unique identifiers allowed for any active outbound write that it requested.
  private Dictionary<uint, aaSetDataCallback> m_outgoingDataWrites = null;
  #endregion

  internal bool m_readOnlyLicense = false;
  internal bool m_isRunningInTSMode = false; // Denotes whether we are running in TS mode or not.
  internal Control m_ctrlForCallback = null; // Need a controller for the Textbox to Writecallback.
  internal int m_threadIdPrimary = -1; // This will hold onto the ID of the primary thread.

  #region Property Sources
  private List<IaaRuntimePropertyProvider> m_lstPropertySources = new List<IaaRuntimePropertyProvider>();
  #endregion
  private aaQuality m_cachedDataQuality = new aaQuality();

	#region "Constructors & Destructors"
	/// <summary>
	/// public default contructor. Without a licence from the host the providers are read-only.
	/// </summary>
	public aaDataSubscriptionManager()
      : this(DefaultTimerInterval, true, false, null, null, string.Empty)
	{
	}

  public aaDataSubscriptionManager(int timerInterval, bool readOnly, object accessManager, object mxUserConnection2, string encryptedDataProviders)
      : this(timerInterval, readOnly, false, accessManager, mxUserConnection2, encryptedDataProviders)
  {
  }

  /// <summary>
	/// public contructor.
	/// </summary>
	public aaDataSubscriptionManager(int timerInterval, bool readOnly, bool isRunningInTSMode, object accessManager, object mxUserConnection2, string encryptedDataProviders)
	{
		// Initialize the Subscription Holding Structure.
		this.m_readOnlyLicense = readOnly;
    this.m_isRunningInTSMode = isRunningInTSMode;
    // The control is created on the constructing thread, and its handle is made at once so
    // callbacks can be marshalled to this thread.
    m_ctrlForCallback = new Control();
    m_ctrlForCallback.CreateControl();
    m_threadIdPrimary = Win32.GetCurrentThreadId(); // Retrieve the thred ID of the creating thread.
    
    this.m_subscriptionsByName = new Dictionary<string,aaSubscription>( StringComparer.Create( CultureInfo.CurrentCulture, true ));
		this.m_subscriptionsByRefID = new Dictionary<int,aaSubscription>();
    this.m_checkpointedSubScription = null; // Only initialized during an active Subscription checkpoint.

    // Initialize the Dirty Subscriptions Array.
    m_dirtySubscriptionDictionary = new Dictionary<aaSubscriptionClient, int>();
    ExpandDirtySubscriptionHolderArray(m_nSubscriptionArrayInitialSize);

    #region Delay Based Queued Data Refresh Array Initialization.
    // Create the the Bucket 0 Data source array
    m_incomingDataBucket0Dictionary = new Dictionary<int, aaIncomingDataItem>();
    m_incomingDataBucket1Dictionary = new Dictionary<int, aaIncomingDataItem>();
    // Initiaize the main data buckets.
    ExpandDataBucketArray(m_nSubscriptionArrayInitialSize);
    #endregion
		this.m_uniqueDataSourceID = 1;
	
    this.m_uniqueExpressionID = (int)Math.Pow(2, 31) - 1;

		// Allocate the outgoing write data structures.
		this.m_outgoingDataWrites = new Dictionary<uint, aaSetDataCallback>();
		
    // Save off the timer settings for starting and stopping later.
    this.m_processTimerInterval = timerInterval;
    m_dataProviderManager = new aaDataProviderManager(this, accessManager, mxUserConnection2, encryptedDataProviders);

    aaClientControlSite controlSite = aaClientControlSite.CLInstance;
    if (controlSite != null)
    {
        controlSite.Startup(this);
    }

    // The timer is a Windows Forms timer, so ProcessData runs on the UI thread that created this
    // instance.
    this.InitializeRuntimeDataRefreshTimer();
  }
  
  /// <summary>
	/// public destructor.
	/// </summary>
  ~aaDataSubscriptionManager()
	{
		// Reaching the finalizer means Dispose was never called; Dispose suppresses finalization.
		aaVisLogger.LogDisposeError(this.GetType());
	}

	public virtual void Dispose()
	{
      aaClientControlSite controlSite = aaClientControlSite.CLInstance;
      if (controlSite != null)
      {
          controlSite.Shutdown(this);
          controlSite.Dispose();
      }

      // Stop the Data Refresher.
      if (m_processDataTimer != null)
      {
          m_processDataTimer.Stop();
          // The handler is unhooked before the timer is disposed, so no tick can run against the
          // cleared maps below.
          m_processDataTimer.Tick -= new EventHandler(this.ProcessData);
          m_processDataTimer.Dispose();
          m_processDataTimer = null;
      }

		// Dispose our Local members.
		if (this.m_subscriptionsByName != null)
		{
			this.m_subscriptionsByName.Clear();
			this.m_subscriptionsByName = null;
		}
		if (this.m_subscriptionsByRefID != null)
		{
			foreach (aaSubscription data in this.m_subscriptionsByRefID.Values)
			{
				try
				{
					// One failed dispose is logged without stopping the rest of the teardown.
					data.Dispose();
				}
				catch (Exception exc)
				{
                    ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));				
				}
			}
			this.m_subscriptionsByRefID.Clear();
			this.m_subscriptionsByRefID = null;
		}

        // Dispose of the Ctrl of the callback.
        if (m_ctrlForCallback != null)
        {
            m_ctrlForCallback.Dispose();
            m_ctrlForCallback = null;
        }

		#region Delay Based Queued Data Refresh Disposal
        // Pending items still own their aaData, so both are disposed here.
        if (this.m_incomingDataBucket0Dictionary != null)
		{
			foreach(aaIncomingDataItem dataItem in this.m_incomingDataBucket0Dictionary.Values )
			{
              if (dataItem != null)
              {
                  aaData cleanDataItem = dataItem.Data;
                  if (cleanDataItem != null)
                  {
                      cleanDataItem.Dispose();
                  }
              }
              if (dataItem != null)dataItem.Dispose();
			}
			this.m_incomingDataBucket0Dictionary.Clear();
			this.m_incomingDataBucket0Dictionary = null;
		}
		if (this.m_incomingDataBucket1Dictionary != null)
		{
			foreach(aaIncomingDataItem dataItem in this.m_incomingDataBucket1Dictionary.Values )
			{
              if (dataItem != null)
              {
                  aaData cleanDataItem = dataItem.Data;
                  if (cleanDataItem != null)
                  {
                      cleanDataItem.Dispose();
                  }
              }
              if (dataItem != null) dataItem.Dispose();
			}
			this.m_incomingDataBucket1Dictionary.Clear();
			this.m_incomingDataBucket1Dictionary = null;
		}
		// Destroy the array containers.
		if (this.m_incomingDataBucket0DataSourceArray != null)
		{
			this.m_incomingDataBucket0DataSourceArray = null;
		}
        if (this.m_incomingDataBucket0ItemArray != null)
		{
			this.m_incomingDataBucket0ItemArray = null;
		}
		if (this.m_incomingDataBucket1DataSourceArray != null)
		{
			this.m_incomingDataBucket1DataSourceArray = null;
		}
        if (this.m_incomingDataBucket1ItemArray != null)
		{
			this.m_incomingDataBucket1ItemArray = null;
		}
		// Destroy the references shared in both the buckets.
		if (this.m_dirtySubscriptionDictionary != null)
		{
			this.m_dirtySubscriptionDictionary.Clear();
			this.m_dirtySubscriptionDictionary = null;
		}
		if (this.m_dirtySubscriptionHolders != null)
		{
			this.m_dirtySubscriptionHolders = null;
		}
		#endregion

	    #region Manual Data Write Disposal
	    if (this.m_outgoingDataWrites != null)
		{
			foreach(aaSetDataCallback setDataCallback in this.m_outgoingDataWrites.Values)
			{
			    setDataCallback.Dispose();
			}
			this.m_outgoingDataWrites.Clear();
			this.m_outgoingDataWrites = null;
		}
		#endregion

		#region Clean up the Data Provider Manager
		if (m_dataProviderManager != null)
		{
			m_dataProviderManager.Dispose();
			m_dataProviderManager = null;
		}
	    #endregion

		// Suppress the Garbage collector
		System.GC.SuppressFinalize(this);
	}
	#endregion

	#region "Methods"
	/// <summary>
	/// This method house the timer and is responsible for updating the aaGraphicAttributes of the <see cref="IaaPrimaryRuntimeWindow">
	/// IaaPrimaryRuntimeWindow </see> or standalone Graphic Viewer.
	/// </summary>
	internal void InitializeRuntimeDataRefreshTimer()
	{
        // First Check to see if we need to initialize.
        if (m_processDataTimer == null)
        {
            // Now Initialize the timer.
            this.m_processDataTimer = new System.Windows.Forms.Timer();
            m_processDataTimer.Tick += new EventHandler(this.ProcessData);
            m_processDataTimer.Interval = m_processTimerInterval;
            m_processDataTimer.Start();
        }
	}

	/// <summary>
	/// This method adds to an existing Dirty expression evaluating DataChange holder.
	/// </summary>
	private void AddToExistingSubscriptionHolder(aaSubscription l_subscriptionClient,
												 aaExpression p_aaExpression,
												 Int32 p_ordinalPosition,
                                                 IExpressionDataChange p_dataChangeCallback)
	{
		// The status is initialised to Good only when it is newly created; its extended error is
		// then set for every reuse.
		if (l_subscriptionClient != null)
		{
			// Update the datasources current valid data source ID.
			aaDataSource l_aaDataSource = p_aaExpression.m_dataSourceList[p_ordinalPosition] as aaDataSource;
			l_aaDataSource.m_dataSourceID = l_subscriptionClient.DataSourceID;

			// Update the expression which holds onto the ID in case we need to unsubscribe.
			if (p_aaExpression.DataSourceReferenceIDs != null)
			{
				p_aaExpression.DataSourceReferenceIDs[p_ordinalPosition] = l_subscriptionClient.m_subscriptionHandle;
			}

			// Now Update the status of the Expression.
			if (p_aaExpression.DataSourceValueStatus != null)
			{
				if (p_aaExpression.DataSourceValueStatus[p_ordinalPosition] == null)
				{
					p_aaExpression.DataSourceValueStatus[p_ordinalPosition] = new aaDataValueStatus();
					p_aaExpression.DataSourceValueStatus[p_ordinalPosition].Quality.OpcQuality = OpcQualityMask.QualityGood;
				}
				p_aaExpression.DataSourceValueStatus[p_ordinalPosition].m_extendedErrors = aaDataValueExtendedErrors.Subscribing;
			}
			// Now add the expression as a subscriber of the data.
			l_subscriptionClient.AddSubscriber(p_aaExpression, p_dataChangeCallback);
		}
	}

	protected void ExpandDirtySubscriptionHolderArray(Int32 nRequestedPosition)
	{
		Int32 nNewArraySize = nRequestedPosition;

		if(this.m_dirtySubscriptionHolders != null)
		{
			// The array is not resized while the requested position is still below Length-1.
			if(nRequestedPosition < this.m_dirtySubscriptionHolders.Length -1)
			{ // no points in re-expanding the data.
				return;
			}
			else if((nRequestedPosition - this.m_dirtySubscriptionHolders.Length - 1) < this.m_dirtySubscriptionHolders.Length * 2)
			{ // Size the array to 2 times existing size.
				nNewArraySize = this.m_dirtySubscriptionHolders.Length * 2;
			}
		}

		// Create a new array for the Destination List.
        aaSubscriptionClient[] newDirtySubscriptionHolders = new aaSubscriptionClient[nNewArraySize];
		if(this.m_dirtySubscriptionHolders != null)
		{ // We have existing Array data. Lets copy it to the new data source.
			this.m_dirtySubscriptionHolders.CopyTo(newDirtySubscriptionHolders, 0);
		}
		// Save off the new array.
		this.m_dirtySubscriptionHolders = newDirtySubscriptionHolders;
	}

	/// <summary>
	/// Both buckets are sized from bucket 0's length and always resized together. The fill code in
	/// OnDataChange relies on whichever bucket is active having the same capacity.
	/// </summary>
	protected void ExpandDataBucketArray(Int32 nRequestedPosition)
	{
		Int32 nNewArraySize = nRequestedPosition;

		if(this.m_incomingDataBucket0DataSourceArray != null)
		{
			if(nRequestedPosition < this.m_incomingDataBucket0DataSourceArray.Length -1)
			{ // no points in re-expanding the data.
				return;
			}
			else if((nRequestedPosition - this.m_incomingDataBucket0DataSourceArray.Length - 1) < this.m_incomingDataBucket0DataSourceArray.Length * 2)
			{ // Size the array to 2 times existing size.
				nNewArraySize = this.m_incomingDataBucket0DataSourceArray.Length * 2;
			}
		}
        // First Expand Bucket 0

		{ // Create a new array for the Destination List.
			int[] newIncomingDataBucket0DataSourceArray = new int[nNewArraySize];
			if(this.m_incomingDataBucket0DataSourceArray != null)
			{ // We have existing Array data. Lets copy it to the new data source.
				this.m_incomingDataBucket0DataSourceArray.CopyTo(newIncomingDataBucket0DataSourceArray,0);
			}
			// Save off the new array.
			this.m_incomingDataBucket0DataSourceArray = newIncomingDataBucket0DataSourceArray;
		}

        { // Create a new array for the Destination List.
            aaIncomingDataItem[] newIncomingDataBucket0ItemArray = new aaIncomingDataItem[nNewArraySize];
            if (this.m_incomingDataBucket0ItemArray != null)
            { // We have existing Array data. Lets copy it to the new data source.
                this.m_incomingDataBucket0ItemArray.CopyTo(newIncomingDataBucket0ItemArray, 0);
            }
            // Save off the new array.
            this.m_incomingDataBucket0ItemArray = newIncomingDataBucket0ItemArray;
        }

        // Then Bucket 1
        { // Create a new array for the Destination List.
            int[] newIncomingDataBucket1DataSourceArray = new int[nNewArraySize];
            if (this.m_incomingDataBucket1DataSourceArray != null)
            { // We have existing Array data. Lets copy it to the new data source.
                this.m_incomingDataBucket1DataSourceArray.CopyTo(newIncomingDataBucket1DataSourceArray, 0);
            }
            // Save off the new array.
            this.m_incomingDataBucket1DataSourceArray = newIncomingDataBucket1DataSourceArray;
        }

        { // Create a new array for the Destination List.
            aaIncomingDataItem[] newIncomingDataBucket1ItemArray = new aaIncomingDataItem[nNewArraySize];
            if (this.m_incomingDataBucket1ItemArray != null)
            { // We have existing Array data. Lets copy it to the new data source.
                this.m_incomingDataBucket1ItemArray.CopyTo(newIncomingDataBucket1ItemArray, 0);
            }
            // Save off the new array.
            this.m_incomingDataBucket1ItemArray = newIncomingDataBucket1ItemArray;
        }

	}

	internal aaSubscription GetDataChangeObject(int dataSourceID)
	{
		aaSubscription dataChangeObject = null;
		if (m_subscriptionsByRefID != null)
		{
			m_subscriptionsByRefID.TryGetValue(dataSourceID, out dataChangeObject);
		}
		return dataChangeObject;
	}
    internal void RegisterPropertySource(IaaRuntimePropertyProvider source)
    {
        if (!m_lstPropertySources.Contains(source))
        {
            m_lstPropertySources.Add(source);
        }
    }

    internal void UnregisterPropertySource(IaaRuntimePropertyProvider source)
    {
        m_lstPropertySources.Remove(source);
    }

    private void PollForPropertyChanges()
    {
        try
        {
            foreach (IaaRuntimePropertyProvider source in m_lstPropertySources)
            {
                source.CheckForPropertyChanges();
            }
        }
        catch (Exception ex)
        {
            ElleLix.Diagnostics.Logger.LogError("Error polling for Client Control Property changes - " + ex);
        }
    }

	/// <summary>
	/// This method updates the default state of all the data used in graphic attributes.
	/// mentioned in a particular graphic element.
	/// </summary>
	public virtual void ForceDataUpdate()
	{
        // A full refresh is suppressed while a checkpoint is active. Custom properties that have
        // external sources are skipped, since they update through those sources.
        if (m_checkpointedSubScription == null)
        {
			bool bCustom = false;
            // It represents the Runtime State and we need to query for the State.
            foreach(aaSubscription subscription in m_subscriptionsByRefID.Values)
            {
                if (subscription != null)
                {
                    bCustom = subscription.DataSourceType == aaDataSourceType.CustomProperty
						      && subscription.HasExernalDataSources;
                    if (!bCustom)
                        ForceDataUpdate(subscription.DataSourceID);
                }
            }
        }
    }

	public virtual void ForceDataUpdate(Int32 p_dataSourceID)
	{
		aaSubscription dataChangeClient = null;
		m_subscriptionsByRefID.TryGetValue(p_dataSourceID, out dataChangeClient);
		// Only sources with active clients are refreshed. The null vtq queues a marker that makes
		// the next tick pull the value.
		if (dataChangeClient != null && 
			dataChangeClient.m_activeClientCount > 0)
		{
			// This method is typically only called on external data sources.
			aaDataStatus notUsed; notUsed = new aaDataStatus();
			OnDataChange(p_dataSourceID, null, ref notUsed,string.Empty);
		}
	}	

	public virtual void ForceDataUpdate( List<Int32> dataSourceIDslist )
	{
        if (dataSourceIDslist != null)
        {
			bool bCustom = false;
            aaSubscription dataChangeClient;

            foreach( Int32 current in dataSourceIDslist )
            {
                dataChangeClient = null;
                m_subscriptionsByRefID.TryGetValue( current, out dataChangeClient );
                if ( dataChangeClient != null )
                {
                    bCustom = dataChangeClient.DataSourceType == aaDataSourceType.CustomProperty
							  && dataChangeClient.HasExernalDataSources;
                    if (!bCustom)
                        ForceDataUpdate(dataChangeClient.DataSourceID );
                }
            }

            // The caller's list is emptied.
            dataSourceIDslist.Clear();
            dataSourceIDslist = null;
        }
    }

    #region Subscription Oriented Methods.

    /// <summary>
	/// Subscribe an expression for data change events.
	/// </summary>
	/// <param name="p_aaExpression">what expression requires the data change callback.</param>
    /// <param name="p_aaOwningElement">the elemennt requesting the subscription.</param>
    /// <param name="p_dataChangeCallback">the callback to invoke when data changes.</param>
	internal virtual void SubscribeExpression(aaExpression p_aaExpression,
		                                      aaGraphicElement p_aaOwningElement,
                                              ISubscriberClient p_subscriberClient,
                                              IExpressionDataChange p_dataChangeCallback,
                                              string p_owningObject)
	{
        if (p_aaExpression == null || p_aaOwningElement == null)
        {
            // Failed to subscribe, notify the users
            if (p_aaExpression != null && p_aaExpression.DataSourceValueStatus != null)
            {
                if (p_aaExpression.DataSourceValueStatus[0] == null)
                {
                    p_aaExpression.DataSourceValueStatus[0] = new aaDataValueStatus();
                }
                p_aaExpression.DataSourceValueStatus[0].m_extendedErrors = aaDataValueExtendedErrors.OutOfMemory;
            }
            return;
        }

        // Expression IDs count down from Int32.MaxValue. The separate range keeps them from
        // colliding with the ascending data source IDs.
        if (p_aaExpression.ID == -1)
        {
            // Assign a unique ID
            p_aaExpression.ID = this.m_uniqueExpressionID--;
        }
        // Process the DataSourceList.
        if (p_aaExpression.m_dataSourceList != null)
        {
            aaDataSource aaDataSource;
            int nCounter = 0;
            int nTotalSources = p_aaExpression.m_dataSourceList.Count;

            for (nCounter = 0; nCounter < nTotalSources; nCounter++)
            {
                try
                {
                    aaDataSource = p_aaExpression.m_dataSourceList[nCounter] as aaDataSource;
                    if (aaDataSource != null)
                    {
                        // Empty or dynamically bound tags are not subscribed here. An empty tag
                        // gets ID -1, so the attribute falls back to its type's default value.
                        if (aaDataSource.DataSourceTag == "" || aaDataSource.isDynamiclyBinded)
                        {
                            // Since it is an invalid tag, we need to make sure that if the tag is empty, we reset the dataSourceID. 
                            // This way the attribute mgr will return proper default value rather than the default value of validator marked for an error.
                            // The attribute would show more appropriate data if datatype is string instead of an invalid value for the string datatype. 
                            if (aaDataSource.m_dataSourceTag == "")
                            {
                                aaDataSource.DataSourceID = -1;
                            }
                            continue;
                        }

                        // Property sources used in action or client scripts are skipped. The same
                        // test appears in Unsubscribe, Register and UnregisterExpression, so it
                        // must stay identical in all four.
                        if ((aaDataSource.m_dataSourceType == aaDataSourceType.CustomProperty ||
                             aaDataSource.m_dataSourceType == aaDataSourceType.ElementProperty) &&
                            (p_aaExpression.CompilerContext == aaCompileContext.ActionScript ||
                             p_aaExpression.CompilerContext == aaCompileContext.ClientScript))
                        {
                            continue;
                        }

                        aaSubscription l_dataChangObj = null;
                        if (aaDataSource.m_dataSourceType == aaDataSourceType.ExternalReference)
                        {
                            // Retrieve the names lowered to accent for TOP Provider compliance.
                            if (aaPackageSupport.IsRelativeReference(aaDataSource.m_dataSourceTag))
                            {
                                m_subscriptionsByName.TryGetValue(p_owningObject + ":" + aaDataSource.m_dataSourceTag, out l_dataChangObj);
                            }
                            else
                            {
                                // Retrieve the names lowered to accent for TOP Provider compliance.
                                m_subscriptionsByName.TryGetValue(aaDataSource.m_dataSourceTag, out l_dataChangObj);
                            }
                        }
                        // Add the ability to use this utility for array Data setting which requires OCC attribute getting and setting.
                        if (l_dataChangObj != null &&
                            l_dataChangObj.DataSourceType != aaDataSourceType.CustomProperty)
                        {
                            this.AddToExistingSubscriptionHolder(l_dataChangObj, p_aaExpression, nCounter, p_dataChangeCallback);
                            // Need to make sure we clean this data up once we are out of a checkpointed state.
                            // This means there is a subscriber that is trying to query for Subscriptions
                            if (m_checkpointedSubScription != null && !m_checkpointedSubScription.ContainsKey(l_dataChangObj.DataSourceID))
                            {
                                m_checkpointedSubScription.Add(l_dataChangObj.DataSourceID, null);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Handle datasource binding, create a new subscription client.
                                l_dataChangObj = new aaSubscription();
                                // Need to retrieve a unique ID we will be using to track the subscriptions it in the dictionaries.
                                do
                                {
                                    m_uniqueDataSourceID++;
                                    if (m_uniqueDataSourceID == Int32.MaxValue)
                                    {
                                        m_uniqueDataSourceID = 1;
                                    }
                                }
                                while (m_subscriptionsByRefID.ContainsKey(m_uniqueDataSourceID));
                                l_dataChangObj.DataSourceID = this.m_uniqueDataSourceID;

                                if (aaDataSource.m_dataSourceType == aaDataSourceType.CustomProperty)
                                {
                                    // A true result means an existing subscription was reused and
                                    // the ID was already given back, so this new object must not
                                    // be registered.
                                    if (this.SubscribeCustomProperty(l_dataChangObj, p_aaOwningElement, p_aaExpression, aaDataSource, p_dataChangeCallback, nCounter))
                                        continue;// Processed as a custom property bail out and continue to the next datasource.
                                }
                                else if (aaDataSource.m_dataSourceType == aaDataSourceType.ElementProperty)
                                {
                                    // We are subscribing to Runtime Object Property.
                                    if (this.SubscribeRuntimeProperty(l_dataChangObj, p_aaOwningElement, p_aaExpression, aaDataSource, p_dataChangeCallback, nCounter))
                                        continue;// Processed as a runtime property bail out and continue to the next datasource.
                                }
                                else
                                {
                                    // We will be coming from the External Repository and need to route this subscription call to the Data Provider.
                                    l_dataChangObj.DataSourceType = aaDataSourceType.ExternalReference;
                                    l_dataChangObj.HasExernalDataSources = true;
                                    l_dataChangObj.OwningObject = p_owningObject;
                                    l_dataChangObj.DataSourceTag = aaDataSource.m_dataSourceTag;

                                    m_dataProviderManager.Subscribe(
                                        aaDataSource.m_dataSourceTag,
                                        p_owningObject,
                                        this.m_uniqueDataSourceID,
                                        out l_dataChangObj.m_subscriptionHandle, out l_dataChangObj.m_dataProvider);
                                }
                                // A handle of -1 means the subscribe failed. The ID is handed back
                                // by decrementing, which is only correct because no other ID was
                                // taken after it.
                                if (l_dataChangObj.m_subscriptionHandle != -1)
                                {
                                    // Update the expression which holds onto the ID in case we need to unsubscribe.
                                    if (p_aaExpression.DataSourceReferenceIDs != null)
                                    {
                                        p_aaExpression.DataSourceReferenceIDs[nCounter] = l_dataChangObj.m_subscriptionHandle;
                                    }

                                    // Now store the datasourceID.
                                    aaDataSource.m_dataSourceID = l_dataChangObj.DataSourceID;

                                    // Now Update the status of the Expression.
                                    if (p_aaExpression.DataSourceValueStatus != null)
                                    {
                                        if (p_aaExpression.DataSourceValueStatus[nCounter] == null)
                                        {
                                            p_aaExpression.DataSourceValueStatus[nCounter] = new aaDataValueStatus();
                                        }
                                        p_aaExpression.DataSourceValueStatus[nCounter].Quality.OpcQuality = OpcQualityMask.QualityGood;
                                        p_aaExpression.DataSourceValueStatus[nCounter].m_extendedErrors = aaDataValueExtendedErrors.Subscribing;
                                    }

                                    // Now add the subscriber to the subscription holder.
                                    l_dataChangObj.AddSubscriber(p_aaExpression, p_dataChangeCallback);

                                    // Retrieve the names lowered to accent for TOP Provider compliance.
                                    String lowerSubscriptionTag = l_dataChangObj.DataSourceTag.ToLower();
                                    if (aaPackageSupport.IsRelativeReference(lowerSubscriptionTag))
                                    {
                                        lowerSubscriptionTag = p_owningObject.ToLower() + ":" + lowerSubscriptionTag;
                                        // Save off the new Subscription to a dictionary for later query.
                                        if (!m_subscriptionsByName.ContainsKey(lowerSubscriptionTag))
                                        {
                                            m_subscriptionsByName.Add(lowerSubscriptionTag, l_dataChangObj);
                                        }
                                    }
                                    else
                                    {
                                        // Save off the new Subscription to a dictionary for later query.
                                        if (!m_subscriptionsByName.ContainsKey(lowerSubscriptionTag))
                                        {
                                            m_subscriptionsByName.Add(lowerSubscriptionTag, l_dataChangObj);
                                        }
                                    }

                                    m_subscriptionsByRefID.Add(l_dataChangObj.DataSourceID, l_dataChangObj);

                                    // Need to make sure we clean this data up once we are out of a checkpointed state.
                                    // This means there is a subscriber that is trying to query for Subscriptions
                                    if (m_checkpointedSubScription != null &&
                                        l_dataChangObj.DataSourceType != aaDataSourceType.ExternalReference &&
                                        !m_checkpointedSubScription.ContainsKey(l_dataChangObj.DataSourceID))
                                    {
                                        m_checkpointedSubScription.Add(l_dataChangObj.DataSourceID, null);
                                    }
                                }
                                else
                                {
                                    // Failed to subscribe, notify the users
                                    if (p_aaExpression.DataSourceValueStatus != null)
                                    {
                                        if (p_aaExpression.DataSourceValueStatus[nCounter] == null)
                                        {
                                            p_aaExpression.DataSourceValueStatus[nCounter] = new aaDataValueStatus();
                                        }
                                        p_aaExpression.DataSourceValueStatus[nCounter].m_extendedErrors = aaDataValueExtendedErrors.Unsubscribed;
                                    }
                                    // Failed to Subscribe, then let's retrograde the Unique Identifier
                                    // Which holds the place of the next dictionary entry. Otherwise this ID would be dumped.
                                    l_dataChangObj.Dispose();
                                    m_uniqueDataSourceID--;
                                }

                                // Clean the Reference
                                l_dataChangObj = null;
                            }
                            catch (Exception exc)
                            {
                                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                                // This does not exist, so zero it out so the screen does not crash
                                p_aaExpression.DataSourceReferenceIDs[nCounter] = -1;
                            }
                        }
                    }
                    else if (p_aaExpression != null && p_aaExpression.DataSourceValueStatus != null)
                    {
                        if (p_aaExpression.DataSourceValueStatus[nCounter] == null)
                        {
                            p_aaExpression.DataSourceValueStatus[nCounter] = new aaDataValueStatus();
                        }
                        p_aaExpression.DataSourceValueStatus[nCounter].m_extendedErrors = aaDataValueExtendedErrors.OutOfMemory;
                    }
                }
                catch (Exception exc)
                {
                    ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                    // This does not exist, so zero it out so the screen does not crash
                    p_aaExpression.DataSourceReferenceIDs[nCounter] = -1;

                    // Failed to subscribe, notify the users
                    if (p_aaExpression != null && p_aaExpression.DataSourceValueStatus != null)
                    {
                        if (p_aaExpression.DataSourceValueStatus[nCounter] == null)
                        {
                            p_aaExpression.DataSourceValueStatus[nCounter] = new aaDataValueStatus();
                        }
                        p_aaExpression.DataSourceValueStatus[nCounter].m_extendedErrors = aaDataValueExtendedErrors.Exception;
                    }
                }
            }
        }
        else
        {
			// Failed to subscribe, notify the users
            if (p_aaExpression != null && p_aaExpression.DataSourceValueStatus != null)
			{
				if (p_aaExpression.DataSourceValueStatus[0] == null)
				{
					p_aaExpression.DataSourceValueStatus[0] = new aaDataValueStatus();
				}
				p_aaExpression.DataSourceValueStatus[0].m_extendedErrors = aaDataValueExtendedErrors.OutOfMemory;
			}
        }

        // This fills status slot 0 only when no subscribe status was set for it.
        if (p_aaExpression != null && p_aaExpression.DataSourceValueStatus != null)
        {
            if (p_aaExpression.DataSourceValueStatus[0] == null)
            {
                p_aaExpression.DataSourceValueStatus[0] = new aaDataValueStatus();
                p_aaExpression.DataSourceValueStatus[0].m_extendedErrors = aaDataValueExtendedErrors.NoSystemConnection;
            }
        }

        if (p_subscriberClient != null)
        {
            // Let make sure the this client is up to date with the Active Data Subscription Count.
            p_subscriberClient.Register(ref p_aaExpression);
        }
	}

	/// <summary>
	/// Unsubscribe an expression for data change events.
	/// </summary>
	/// <param name="p_aaExpression">what expression requires the data change callback.</param>
    /// <param name="p_aaOwningElement">the elemennt requesting the subscription.</param>
	internal virtual void UnsubscribeExpression(aaExpression p_aaExpression,
		                                          aaGraphicElement p_aaOwningElement,
                                                  ISubscriberClient p_subscriberClient)
	{
		if (p_aaExpression == null || m_subscriptionsByRefID == null)
        {
           return;
        }

        if (p_subscriberClient != null)
        {
            p_subscriberClient.Unregister(ref p_aaExpression);
        }

        // Process the DataSourceList.
        if (p_aaExpression.m_dataSourceList == null)
        {
            return;
        }

        {
            long nTotalSources = p_aaExpression.m_dataSourceList.Count;
            for (int i = 0; i < nTotalSources; i++)
            {
                aaDataSource aaDataSource = p_aaExpression.m_dataSourceList[i] as aaDataSource;
                if (aaDataSource != null && aaDataSource.DataSourceID >= 0 && !aaDataSource.isDynamiclyBinded)
                {
                    if ((aaDataSource.m_dataSourceType == aaDataSourceType.CustomProperty ||
                         aaDataSource.m_dataSourceType == aaDataSourceType.ElementProperty) &&
                        (p_aaExpression.CompilerContext == aaCompileContext.ActionScript ||
                         p_aaExpression.CompilerContext == aaCompileContext.ClientScript))
                    {
                        continue;
                    }

                    // Retrieve the Subscription
                    aaSubscription subscription = null;
                    m_subscriptionsByRefID.TryGetValue(aaDataSource.m_dataSourceID, out subscription);
                    if (subscription == null)
                    {
                        continue;
                    }

                    // Now Remove the Subscriber from the Subscription list.
                    subscription.RemoveSubscriber(p_aaExpression.ID);

                    // Remove the active subscription if no body is subscribing to the data source.
                    if (subscription.NumberOfSubscribers <= 0)
                    {
                        if (aaDataSource.m_dataSourceType == aaDataSourceType.ExternalReference)
                        {
                            if (subscription.m_dataProvider != null)
                            {
                                try
                                {
                                    subscription.m_dataProvider.Unsubscribe(subscription.m_subscriptionHandle);
                                }
                                catch (Exception exc)
                                {
                                    ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                                }
                            }
                        }
                        else
                        {
                            if (subscription.GraphicElement != null)
                            {
                                if (!subscription.GraphicElement.Unsubscribe(aaDataSource))
                                {
                                    ElleLix.Diagnostics.Logger.LogWarning(String.Format("Could not unsubscribe {0} '{1}' with ID of '{2}' from '{3}'.", aaDataSource.m_dataSourceType.ToString(), aaDataSource.m_dataSourceTag, aaDataSource.m_dataSourceID, subscription.GraphicElement.m_hierarchicalName));
                                }
                            }
                        }
                        string lowerSubscriptionTag = subscription.DataSourceTag;
                        if (lowerSubscriptionTag != string.Empty)
                        {
                            if (aaPackageSupport.IsRelativeReference(lowerSubscriptionTag))
                            {
                                lowerSubscriptionTag = subscription.OwningObject + ":" + lowerSubscriptionTag;
                                this.m_subscriptionsByName.Remove(lowerSubscriptionTag.ToLower());
                            }
                            else
                            {
                                this.m_subscriptionsByName.Remove(lowerSubscriptionTag.ToLower());
                            }
                        }
                        m_subscriptionsByRefID.Remove(subscription.DataSourceID);
                        if (m_outgoingDataWrites != null && m_outgoingDataWrites.Count > 0)
                        {                        
                            // Clean any outgoing writes that may be bound to this subscription.
                            List<uint> removeKeyList = null;
                            foreach (KeyValuePair<uint, aaSetDataCallback> keyValuePair in m_outgoingDataWrites)
                            {
                                if (keyValuePair.Value != null && keyValuePair.Value.DataSourceID == subscription.DataSourceID)
                                {
                                    if (removeKeyList == null) removeKeyList = new List<uint>();
                                    removeKeyList.Add(keyValuePair.Key);
                                }
                            }
                            if (removeKeyList != null)
                            {
                                aaSetDataCallback outboundWrite;
                                foreach (uint key in removeKeyList)
                                {
                                    outboundWrite = m_outgoingDataWrites[key];
                                    if (outboundWrite != null)
                                        outboundWrite.CleanupOutboundWrite();
                                    m_outgoingDataWrites.Remove(key);
                                }
                                removeKeyList.Clear();
                                removeKeyList = null;
                            }
                        }

                        subscription.Dispose();
                    }
                    // The ID is reset to -1 even while others still subscribe, so this
                    // expression's later Register and Unregister calls skip the source.
                    aaDataSource.m_dataSourceID = -1;
                }
                if (p_aaExpression.DataSourceReferenceIDs != null && p_aaExpression.DataSourceReferenceIDs.Length > 0)
                    p_aaExpression.DataSourceReferenceIDs[i] = -1;
            }
        }
		// Clean the Expressions Data Source References and unsubscribe events.
		p_aaExpression.DisposeReferences();
	}

    internal virtual void RegisterExpression(aaExpression p_aaExpression)
    {
        if (p_aaExpression == null || p_aaExpression.m_dataSourceList == null || m_subscriptionsByRefID == null)
        {
            return;
        }

        long nTotalSources = p_aaExpression.m_dataSourceList.Count;
        for (int i = 0; i < nTotalSources; i++)
        {
            aaDataSource aaDataSource = p_aaExpression.m_dataSourceList[i] as aaDataSource;
            if (aaDataSource != null && aaDataSource.DataSourceID >= 0 && !aaDataSource.isDynamiclyBinded)
            {
                if ((aaDataSource.m_dataSourceType == aaDataSourceType.CustomProperty ||
                     aaDataSource.m_dataSourceType == aaDataSourceType.ElementProperty) &&
                    (p_aaExpression.CompilerContext == aaCompileContext.ActionScript ||
                     p_aaExpression.CompilerContext == aaCompileContext.ClientScript))
                {
                    continue;
                }

                // Retrieve the Subscription
                aaSubscription subscription = null;
                m_subscriptionsByRefID.TryGetValue(aaDataSource.m_dataSourceID, out subscription);
                if (subscription != null)
                {
                    // Activation happens only on the first active client. The count is incremented
                    // for every source type, but only external sources are activated or suspended.
                    if(subscription.m_activeClientCount<=0)
                    {
                        if (aaDataSource.m_dataSourceType == aaDataSourceType.ExternalReference)
                        {
                            try
                            {
                                // We will be coming from the External Repository and need to route this subscription call to the Data Provider.
                                if (subscription.m_dataProvider != null)
                                    subscription.m_dataProvider.Activate(subscription.m_subscriptionHandle);
                            }
                            catch (Exception exc)
                            {
                              ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                            }
                        }
                    }
                    subscription.m_activeClientCount++;
                }     
            }
        }
    }

    internal virtual void UnregisterExpression(aaExpression p_aaExpression)
    {
        if (p_aaExpression == null || p_aaExpression.m_dataSourceList == null || m_subscriptionsByRefID == null)
        {
            return;
        }

        long nTotalSources = p_aaExpression.m_dataSourceList.Count;
        for (int i = 0; i < nTotalSources; i++)
        {
            aaDataSource aaDataSource = p_aaExpression.m_dataSourceList[i] as aaDataSource;
            if (aaDataSource != null && aaDataSource.m_dataSourceID >= 0 && !aaDataSource.isDynamiclyBinded)
            {
                if ((aaDataSource.m_dataSourceType == aaDataSourceType.CustomProperty ||
                     aaDataSource.m_dataSourceType == aaDataSourceType.ElementProperty) &&
                    (p_aaExpression.CompilerContext == aaCompileContext.ActionScript ||
                     p_aaExpression.CompilerContext == aaCompileContext.ClientScript))
                {
                    continue;
                }

                // Retrieve the Subscription
                aaSubscription subscription = null;
                m_subscriptionsByRefID.TryGetValue(aaDataSource.m_dataSourceID, out subscription);
                if (subscription != null)
                {
                    // The count can go below zero if Unregister is called more times than
                    // Register. Suspend is called again whenever the count is at or below zero.
                    subscription.m_activeClientCount--;
                    if (aaDataSource.m_dataSourceType == aaDataSourceType.ExternalReference && subscription.m_activeClientCount<=0)
                    {
                        try
                        {
                            if (subscription.m_dataProvider != null)
                                subscription.m_dataProvider.Suspend(subscription.m_subscriptionHandle);
                        }
                        catch (Exception exc)
                        {
                            ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This routine takes data from a aaRenderContext and sets it through to the appropriate attribute.
    /// NOTE: It is up to the GraphicElement to Dispose the Data Value.
    /// </summary>
    /// <param name="p_userID">represents the user doing the write.</param>
    /// <param name="p_dataSourceID">represents the datasources ID being requested to be sent out.</param>
    /// <param name="p_Value">represents then Value being set.</param>
    /// <param name="p_quality">represents the quality being set.</param>
    /// <param name="p_timeStamp">represents the time stamp being set.</param>
    /// <param name="ge">represents the input element setting the value.</param>
    /// <param name="elementindex">Used for sending back the error code to the object when an invalid password is entered.</param>
    /// <param name="setDataCallback">represents the input element setting the value.</param>
    /// <returns>true if the value was set successfully.</returns>
    internal bool WriteData(Guid p_userID, Int32 p_dataSourceID, aaData p_Value, ref aaQuality p_quality, ref DateTime p_timeStamp, aaGraphicElement ge, Int32 elementindex, aaSetDataCallback setDataCallback, out bool readOnlyFailed )
    {
      bool setDataSucceeded = false;
      readOnlyFailed = false;
      // Writes lock on this instance, but the tick and incoming-data paths in this class take no
      // lock.
      lock (this)
      {
        try
        {
          // Used to Set Data for the attribute.
            aaSubscription dataSource = null;
            m_subscriptionsByRefID.TryGetValue(p_dataSourceID, out dataSource);
            if (dataSource != null)
            {
                // Dirty the element to redraw the attribute after to-the-server write.
                if (ge != null)
                {
                    ge.m_userInputWritePending = true;
                    ge.Invalidate();
                }
                if (dataSource.DataSourceType == aaDataSourceType.ExternalReference)
                {
                    // We will be coming from the External Repository and need to route this subscription call to the Data Provider.
                    if (setDataCallback == null)
                    {
                        setDataCallback = new aaSetDataCallback();
                    }
                    Guid myGuid = Guid.Empty;
                    // The write ID is post-incremented as a uint and wraps to 0 after the maximum.
                    // Any pending write that still holds a reused ID is disposed and replaced just
                    // below.
                    setDataCallback.Initialize(this.m_uniqueOutgoingDataWriteID++,
                      ge.RootContainer,
                      dataSource.m_dataProvider,
                      p_Value,
                      (short)p_quality.Quality,
                      p_timeStamp,
                      p_userID,
                      myGuid,
                      dataSource,
                      this, ge);
                    if (m_outgoingDataWrites.ContainsKey(setDataCallback.UniqueWriteID))
                    {
                        aaSetDataCallback callback = m_outgoingDataWrites[setDataCallback.UniqueWriteID];
                        if (callback != null)
                            callback.Dispose();
                        m_outgoingDataWrites.Remove(setDataCallback.UniqueWriteID);
                    }
                    // Save off the outgoing data write
                    m_outgoingDataWrites.Add(setDataCallback.UniqueWriteID, setDataCallback);

                    if (p_Value != null)
                    {
                        // The write ID is stamped on the value, so a later check with
                        // IsWriteCompleted can tell when this particular write has finished.
                        p_Value.OutstandingWriteID = setDataCallback.UniqueWriteID;
                    }
                    aaSetDataResult setDataResult = aaSetDataResult.Failed;
                    if (dataSource.m_dataProvider != null)
                    {
                      aaVTQ vtq = new aaVTQ(p_Value, p_timeStamp, p_quality);
                      dataSource.m_dataProvider.SetValue(dataSource.m_subscriptionHandle,
                        vtq,
                        elementindex,
                        ref p_userID,
                        ref myGuid,
                        setDataCallback,
                        false,
                        out setDataResult);
                    }
                    setDataSucceeded = setDataResult == aaSetDataResult.Succeeded;
                    readOnlyFailed = setDataResult == aaSetDataResult.ReadOnlyFailed;
                    // A write the provider did not accept is removed from the pending table at
                    // once, and its element no longer waits for it. Only accepted writes wait
                    // for ContainerWriteDataComplete.
                    if (!setDataSucceeded && setDataCallback != null)
                    {
                        // It did not succeed so lets dispose of the outgoing write callback.
                        if (m_outgoingDataWrites != null)
                        {
                            m_outgoingDataWrites.Remove(setDataCallback.UniqueWriteID);
                        }
                        setDataCallback.Dispose();
                        WritePendingEnded(ge);
                    }
                }
                else
                {
                    aaGraphicElement geSource = dataSource.GraphicElement;
                    if (geSource != null)
                    {
                        try
                        {
                            setDataSucceeded = geSource.WriteData(p_dataSourceID, p_Value, ref p_quality, ref p_timeStamp, ge, 0, setDataCallback);
                        }
                        catch (Exception exc)
                        {
                            setDataSucceeded = false;
                            ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
                        }
                        // For element writes the callback is kept only when the property has
                        // external data sources and the write succeeded, so completion arrives
                        // later from the external path.
                        if (setDataCallback != null && (!dataSource.HasExernalDataSources || !setDataSucceeded))
                        {
                            // It did not succeed so lets dispose of the outgoing write callback.
                            setDataCallback.Dispose();
                            setDataCallback = null;
                        }
                        // A write to a property with nothing external behind it is done now.
                        if (setDataCallback == null)
                        {
                            WritePendingEnded(ge);
                        }
                    }
                }
            }
            else
            {
                if (setDataCallback != null)
                {
                    // It did not succeed so lets dispose of the outgoing write callback.
                    setDataCallback.Dispose();
                }
            }
        }
        catch (Exception exc)
        {
            // Value Change Event Failed
          setDataSucceeded = false;
          ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString()));
        }
      }
      return setDataSucceeded;
    }

    /// <summary>
    /// The provider answered a write: it no longer waits, and its element stops showing a pending
    /// write once none of its writes waits any more. The answer may come on the provider's
    /// thread; the element is then redrawn on the thread that created this manager.
    /// </summary>
    internal void ContainerWriteDataComplete(aaSetDataCallback callback)
    {
        if (callback != null)
        {
            this.m_outgoingDataWrites.Remove(callback.UniqueWriteID);
            WritePendingEnded(callback.Element);
            callback.Dispose();
        }
    }

    /// <summary>
    /// The element that shows a client's data reads its quality and error state again before it
    /// is next drawn; a change of status alone also asks for that drawing.
    /// </summary>
    private static void StatusChanged(aaSubscriptionClient client)
    {
        aaAnimation animation = client.IDataChange as aaAnimation;
        aaGraphicElement element = animation != null ? animation.m_graphicElement : client.IDataChange as aaGraphicElement;
        if (element == null)
        {
            return;
        }
        element.m_statusDirty = true;
        if (client.DataValueUpdateStatus == aaDataValueUpdateStatus.UpdatedStatus)
        {
            element.Invalidate();
        }
    }

    private void WritePendingEnded(aaGraphicElement element)
    {
        if (element == null)
        {
            return;
        }
        foreach (aaSetDataCallback pending in m_outgoingDataWrites.Values)
        {
            if (pending != null && ReferenceEquals(pending.Element, element))
            {
                return;
            }
        }
        element.m_userInputWritePending = false;
        Control control = m_ctrlForCallback;
        if (control != null && control.IsHandleCreated && control.InvokeRequired)
        {
            control.BeginInvoke(new MethodInvoker(element.Invalidate));
        }
        else
        {
            element.Invalidate();
        }
    }

    /// <summary>
    /// An unknown ID counts as completed, which includes writes that were never stored or were
    /// already cleaned up.
    /// </summary>
    public bool IsWriteCompleted(uint writeid )
    {
        bool result = true;
        if (m_outgoingDataWrites != null)
        {
            result = !m_outgoingDataWrites.ContainsKey( writeid );
        }
        return result;
    }

    /// <summary>
    /// This method is responsible for subscribing to custom properties.
    /// </summary>
    /// <param name="subscription">the subscription obj provided.</param>
    /// <param name="owningElement">the element requesting the subscription.</param>
    /// <param name="expression">the expression which needs the subscription.</param>
    /// <param name="dataSource">the datasource to be subscribed for.</param>
    /// <param name="p_dataChangeCallback">the callback used when data change occurs.</param>
    /// <param name="count">the number of expressions.</param>
    /// <returns>true if an existing subscription was reused, otherwise false.</returns>
    private bool SubscribeCustomProperty(aaSubscription subscription,
                                         aaGraphicElement owningElement,
                                         aaExpression expression,
                                         aaDataSource dataSource,
                                         IExpressionDataChange p_dataChangeCallback,
                                         int count)
    {
        subscription.DataSourceType = aaDataSourceType.CustomProperty;
        int handle = -1;
        string tag = string.Empty;
        // A property that is found but cannot be addressed from this scope returns false. That
        // leaves the handle at -1, and the caller then marks the source Unsubscribed.
        aaGraphicAttribute customProperty = aaGraphicAttributeManager.ResolveScopedGraphicAttribute(owningElement, dataSource.m_dataSourceTag);
        if (customProperty != null && owningElement != null
            && !aaGraphicAttributeManager.HasAddressableScope( owningElement,
                                                               expression.CompilerContext,
                                                               customProperty))
        {
            return false;
        }

        // SUBSCRIBE to the CUSTOM PROPERTY
        if (customProperty != null)
        {
            handle = customProperty.Subscribe(subscription.DataSourceID, out tag);

            if (handle != -1)
            {
                subscription.DataSourceTag = tag;
            }
            aaSubscription existingSubscription = null;
            // The reuse lookup uses the tag exactly as the property returns it. On reuse, the new
            // subscription is disposed and its ID handed back.
            if (this.m_subscriptionsByName.TryGetValue(tag, out existingSubscription))
            {
                subscription.Dispose();
                subscription = null;
                this.m_uniqueDataSourceID--;
                this.AddToExistingSubscriptionHolder(existingSubscription, expression, count, p_dataChangeCallback);
                return true; // Processed as a custom property bail out and continue to the next datasource.
            }
            else
            {
                subscription.HasExernalDataSources = customProperty.HasExternalDataSources;
                subscription.GraphicElement = customProperty.GraphicElement;
                subscription.m_subscriptionHandle = handle;
            }
        }
        else
            if (dataSource != null)
                ElleLix.Diagnostics.Logger.LogWarning(String.Format("Invalid Reference: The custom property {0} does not exist or is not public", dataSource.m_dataSourceTag));

        return false;
    }

    /// <summary>
    /// This method is responsible for subscribing to an element's runtime attribute.
    /// </summary>
    /// <param name="subscription">the subscription object provided.</param>
    /// <param name="owningElement">the element requesting the subscription.</param>
    /// <param name="expression">the expression which needs the subscription.</param>
    /// <param name="dataSource">the datasource to be subscribed for.</param>
    /// <param name="p_dataChangeCallback">the callback used when data change occurs.</param>
    /// <param name="count">the number of expressions.</param>
    /// <returns>true if an existing subscription was reused, otherwise false.</returns>
    private bool SubscribeRuntimeProperty(aaSubscription subscription,
                                          aaGraphicElement owningElement,
                                          aaExpression expression,
                                          aaDataSource dataSource,
                                          IExpressionDataChange p_dataChangeCallback,
                                          int count)
    {
        subscription.DataSourceType = aaDataSourceType.ElementProperty;
        // Element properties never count as having external sources, so writes to them dispose
        // their callback right away.
        subscription.HasExernalDataSources = false; // Element Scripted properties dont have external data sources.
        int handle = -1;
        string tag = string.Empty;

        // For special cases such as switch node or A:Parent, the property resolution has to happen at runtime
        // so that we know the appropriate object 
        aaRuntimeProperty runtimeProperty = aaRuntimePropertyManager.ResolveScopedRuntimeProperty(owningElement, dataSource.m_dataSourceTag, expression.CompilerContext);
        if (runtimeProperty != null)
        {
            // The tag returned here becomes the subscription's name key, and it is what gets
            // checked for reuse below.
            handle = runtimeProperty.Subscribe(subscription.DataSourceID, out tag);
            if (handle != -1)
            {
                subscription.DataSourceTag = tag;
            }

            aaSubscription existingSubscription = null;
            // This returns true when the resolved tag already has a subscription, so the caller
            // skips registering the new one.
            if (this.m_subscriptionsByName.TryGetValue(tag, out existingSubscription))
            {
                subscription.Dispose();
                subscription = null;
                this.m_uniqueDataSourceID--;
                this.AddToExistingSubscriptionHolder(existingSubscription, expression, count, p_dataChangeCallback);
                return true; // Processed as a runtime property bail out and continue to the next datasource.
            }
            else
            {
                subscription.GraphicElement = runtimeProperty.GraphicElement;
                subscription.m_subscriptionHandle = handle;
            }
        }
        return false;
    }

	/// <summary>
	/// This method is usually driven by a timer that gets current data from the Server. 
	/// </summary>
    public void ProcessData(object sender, EventArgs eventArgs)
	{
        if (this.m_subscriptionsByRefID == null)
        {
          return;
        }

        // Used to Handle Snapshot Updates. 
        this.PollForPropertyChanges();

        #region Single Threaded Data Update For Standalone Clients.
        {
            // Bucket 0 is processed first for now.
            bool bCurrentBucketState = this.m_incomingDataBucketState;
            // The bucket flag picks the bucket that OnDataChange has been filling. It is flipped
            // below before any items are read, so data that arrives during this pass goes into the
            // other bucket and is not lost when this one is cleared.
            Dictionary<int, aaIncomingDataItem> currentIncomingDataBucketDictionary = bCurrentBucketState ? m_incomingDataBucket1Dictionary : m_incomingDataBucket0Dictionary;
            int[] currentIncomingDataBucketDataSourceArray = bCurrentBucketState ? m_incomingDataBucket1DataSourceArray : m_incomingDataBucket0DataSourceArray;
            aaIncomingDataItem[] currentIncomingDataBucketItemDataArray = bCurrentBucketState ? m_incomingDataBucket1ItemArray : m_incomingDataBucket0ItemArray;

            if (currentIncomingDataBucketDictionary == null || currentIncomingDataBucketDictionary.Count == 0)
            {
                // An empty bucket returns before the flag is flipped, so an idle tick keeps
                // filling the same bucket. It also skips both evaluation passes, because nothing
                // can be dirty.
                return;
            }

            // Now Toggle the bucket for new incoming data...
            m_incomingDataBucketState = !m_incomingDataBucketState;

            // The count is captured before Clear(), because the parallel arrays are indexed
            // 0..count-1 in arrival order. The dictionary is cleared right away, so the next time
            // this bucket fills it starts writing at slot 0 again.
            int currentBucketDictionaryCount = currentIncomingDataBucketDictionary.Count;
            currentIncomingDataBucketDictionary.Clear();
            this.m_dirtySubscriptionDictionary.Clear();
            this.m_dirtySubscriptionHoldersCount = 0;

            // Data Items from the Bucket.
            int data_BucketDataSourceID;
            aaData data_WorkingData = null;
            
            // Declared local to optimimze prods.
            aaDataStatus mxStatus;
            string mxDescription;
            bool bSuccessfulRequest;
            // Items are processed in the order they arrived. Each slot is nulled at the end of its
            // iteration, so the bucket arrays never keep references into a later fill.
            for(int data_BucketArrayIndex = 0; data_BucketArrayIndex<currentBucketDictionaryCount; data_BucketArrayIndex++)
            {
                // Data Step 1 - Retrieve the Cached data or retrieve the data stored away in the data source.
              data_BucketDataSourceID = currentIncomingDataBucketDataSourceArray[data_BucketArrayIndex];
              bSuccessfulRequest = false;
              aaSubscription subscription = null;
              m_subscriptionsByRefID.TryGetValue(data_BucketDataSourceID, out subscription);
              if (subscription != null)
              {
                // A null item is a "force refresh" marker, either from OnDataChange(int) or from a
                // null vtq. In that case the current value is pulled from the provider or the
                // attribute instead of using pushed data.
                aaIncomingDataItem incomingItem = currentIncomingDataBucketItemDataArray[data_BucketArrayIndex];
                if (incomingItem != null)
                {
                  // We need to transfer data into our lcoal caches first.
                  data_WorkingData = incomingItem.Data;
                  m_cachedDataQuality.Quality = incomingItem.Quality.OpcQuality;
                  mxStatus = incomingItem.Status;
                  mxDescription = incomingItem.Description;
                  // The incoming wrapper is disposed as soon as its fields are copied. The aaData
                  // it held is now owned by data_WorkingData and is released in Step 3 unless it
                  // is a cached value.
                  incomingItem.Dispose();
                  bSuccessfulRequest = true;
                }
                else
                {
                  mxStatus.Category = aaDataStatusCategory.Unspecified;
                  mxStatus.detail = -1;
                  mxStatus.detectedBy = aaDataStatusSource.Unknown;
                  mxStatus.success = -1;
                  m_cachedDataQuality.OpcQuality = OpcQualityMask.QualityBad;
                  mxDescription = string.Empty;
                  if (subscription.DataSourceType == aaDataSourceType.ExternalReference)
                  {
                      // External sources with no active clients (suspended by
                      // UnregisterExpression) are skipped without a provider read. The continue
                      // still has to null the slot first, because it jumps past the cleanup at the
                      // end of the loop.
                      if (subscription.m_activeClientCount <= 0)
                      {
                          currentIncomingDataBucketItemDataArray[data_BucketArrayIndex] = null;
                          continue;
                      }  
                      if (subscription.m_dataProvider != null)
                      {
                          aaVTQ vtq;
                          subscription.m_dataProvider.GetValue(subscription.m_subscriptionHandle, out vtq, out mxStatus, out mxDescription);
                          if (vtq != null)
                          {
                            data_WorkingData = vtq.m_value as aaData;
                            data_WorkingData.TimeStamp = vtq.m_time;
                            m_cachedDataQuality.Quality = vtq.m_quality.Quality;
                            bSuccessfulRequest = true;
                          }
                      }

                      // Post a warning to detect issues
                      if (mxStatus.detail == 6 || // Subscribing Failed, Node Does not exist
                          mxStatus.detail == 8 || // Subscribing Failed, Bad InputType
                          mxStatus.detail == 1003) // Subscribing Failed, General Failure
                      {
                          if (mxDescription != string.Empty)
                          {
                              ElleLix.Diagnostics.Logger.LogWarning(mxDescription + " - " + subscription.DataSourceTag + " does not exist.");
                          }
                      }
                  }
                  else
                  {
                    data_WorkingData = subscription.UserGetAttribute(subscription.m_subscriptionHandle, ref m_cachedDataQuality, ref mxStatus, ref mxDescription);
                    if (data_WorkingData != null)
                      bSuccessfulRequest = true;
                  }
                }

                // Data Step 2 - If we have elements bound to this attribute lets notify all the subscriptions attached to this Attribute.
                List<aaSubscriptionClient> dataChangeSubscriberHolders = subscription.m_subscriptionClients;
                // Subscribers are only notified when a value was actually obtained. A failed read
                // leaves the expressions' last good value in place.
                if (bSuccessfulRequest &&
                    dataChangeSubscriberHolders != null)
                {
                  aaSubscriptionClient dataChangeSubscriberHolder = null;
                  Int32 nSubscriberHolders = dataChangeSubscriberHolders.Count;
                  for (Int32 i = 0; i < nSubscriberHolders; i++)
                  {
                    dataChangeSubscriberHolder = dataChangeSubscriberHolders[i];

                    if (dataChangeSubscriberHolder != null && dataChangeSubscriberHolder.IDataChange != null)
                    {
                      try
                      {
                        // Now loop thru the data holders for this datasource ID and invoke the OnDataChange event.
                        dataChangeSubscriberHolder.DataValueUpdateStatus = dataChangeSubscriberHolder.IDataChange.OnDataChangeValue(ref data_BucketDataSourceID,
												                                                                                   ref data_WorkingData,
																				                                                                           ref m_cachedDataQuality,
                                                                                                   ref mxStatus,
                                                                                                   ref mxDescription);

                        // Handle the post processing of the datachange object.
                        if (dataChangeSubscriberHolder.DataValueUpdateStatus == aaDataValueUpdateStatus.Updated      ||
                            dataChangeSubscriberHolder.DataValueUpdateStatus == aaDataValueUpdateStatus.UpdatedStatus ||
                            dataChangeSubscriberHolder.DataValueUpdateStatus == aaDataValueUpdateStatus.UpdatedEvents)
                        {
                          StatusChanged(dataChangeSubscriberHolder);
                          // The dictionary de-duplicates clients. A client that is bound to
                          // several sources changing in the same tick is evaluated and applied
                          // only once in passes 3 and 4.
                          if (!this.m_dirtySubscriptionDictionary.ContainsKey(dataChangeSubscriberHolder))
                          {
                            this.m_dirtySubscriptionDictionary[dataChangeSubscriberHolder] = 0;
                            this.m_dirtySubscriptionHolders[this.m_dirtySubscriptionHoldersCount] = dataChangeSubscriberHolder;
                            this.m_dirtySubscriptionHoldersCount++;

                            // The array grows once the count reaches Length-1, so the next store
                            // at m_dirtySubscriptionHoldersCount always has room. For example,
                            // with 128 slots it grows to 256 when the count hits 127.
                            if (this.m_dirtySubscriptionHoldersCount >= m_dirtySubscriptionHolders.Length - 1)
                            {
                              // Dynamically ExpandDataSource Warehouse size.
                              ExpandDirtySubscriptionHolderArray(this.m_dirtySubscriptionHoldersCount);
                            }
                          }
                        }
                      }
                      catch (Exception exc)
                      {
                        string errorMessage = String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, exc.ToString());
                        ElleLix.Diagnostics.Logger.LogError(errorMessage);
                      }
                    }
                  }
                  // Make sure the clean the local dictionary out because we are done with it.
                  this.m_dirtySubscriptionDictionary.Clear();
                }

                // Data Step3 - Clean up any leftover unused references.
                if (data_WorkingData != null && data_WorkingData.IsCachedValue == false)
                {
                  // Make sure to clean up the data we are processing and then set the reference to null for our working incoming value.
                  data_WorkingData.Dispose();
                  data_WorkingData = null;
                }
              }
              else
              {
                // The source was unsubscribed after its data was queued. The pushed value is still
                // disposed so it does not leak.
                aaIncomingDataItem incomingItem = currentIncomingDataBucketItemDataArray[data_BucketArrayIndex];
                if (incomingItem != null)
                {
                  data_WorkingData = incomingItem.Data;
                  incomingItem.Dispose();
                }
                if (data_WorkingData != null && data_WorkingData.IsCachedValue == false)
                {
                  // Lets discard any Data which we are not using now.
                  data_WorkingData.Dispose();
                  data_WorkingData = null;
                }
              }

              // Clean the temporary structures.
              currentIncomingDataBucketItemDataArray[data_BucketArrayIndex] = null;
            }
        }
        #endregion

        #region Expression Evaluation Section
        try
        {
        #region Pass 3 Evaluate Dirty Expressions.
        // All dirty clients are evaluated before any is applied, so every expression sees this
        // tick's complete set of inputs before any element changes. An exception stops the
        // remaining evaluations, but pass 4 still runs.
        for(int nDirtySubscriptionCounter = 0; nDirtySubscriptionCounter < this.m_dirtySubscriptionHoldersCount; nDirtySubscriptionCounter++)
        {
            if (this.m_dirtySubscriptionHolders[nDirtySubscriptionCounter] == null || m_dirtySubscriptionHolders[nDirtySubscriptionCounter].IDataChange == null )
            {
                continue;
            }
			// Evaluate the expression...
            this.m_dirtySubscriptionHolders[nDirtySubscriptionCounter].DataValueUpdateStatus = this.m_dirtySubscriptionHolders[nDirtySubscriptionCounter].IDataChange.Evaluate();
		}
    #endregion
    }
    catch( Exception exc )
    {
      ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason1: '{1}'", GetType().FullName, exc.ToString()));
    }

    try
    {
        #region Pass 4 Apply for all the Dirty Expressions.
        // Only clients whose Evaluate reported a change other than NotUpdated or Error are
        // applied. Every slot is nulled here, which is the only place the dirty array is emptied;
        // the count itself is reset at the start of the next non-empty tick.
        for(int nDirtySubscriptionCounter = 0; nDirtySubscriptionCounter < this.m_dirtySubscriptionHoldersCount; nDirtySubscriptionCounter++)
        {
            if ( m_dirtySubscriptionHolders[ nDirtySubscriptionCounter ] != null &&
				m_dirtySubscriptionHolders[nDirtySubscriptionCounter].IDataChange != null &&
                m_dirtySubscriptionHolders[nDirtySubscriptionCounter].DataValueUpdateStatus != aaDataValueUpdateStatus.NotUpdated &&
                m_dirtySubscriptionHolders[nDirtySubscriptionCounter].DataValueUpdateStatus != aaDataValueUpdateStatus.Error)
            {
				m_dirtySubscriptionHolders[nDirtySubscriptionCounter].IDataChange.Apply();
			}
            m_dirtySubscriptionHolders[nDirtySubscriptionCounter] = null;
        }
		#endregion
    }
    catch (Exception exc)
    {
      ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason1: '{1}'", GetType().FullName, exc.ToString()));
    }
        #endregion
	}

    /// <summary>
    /// This function queries for the subscription, notifies the active subscribers about the data change and 
    /// returns the value when complete.
    /// </summary>
    /// <param name="dataSourceID">the identifier for the subscription.</param>
    /// <param name="dataValue">the aaData value, which is the output used in the query.</param>
    /// <param name="dataQuality">the aaQuality of the data value being queried.</param>
    /// <param name="dataStatus">the status of the data value being queried.</param>
    /// <param name="dataDescription">the description of the data value being queried.</param>
    /// <returns>true or false if the method succeeds or fails</returns>
    internal bool GetCurrentValue(Int32 dataSourceID, out aaData dataValue, 
      out aaQuality dataQuality, out aaDataStatus dataStatus, out string dataDescription)
    {
      dataValue = null;
      dataStatus.Category = aaDataStatusCategory.Unspecified;
      dataStatus.detail = -1;
      dataStatus.detectedBy = aaDataStatusSource.Unknown;
      dataStatus.success = -1;
      dataQuality = new aaQuality(OpcQualityMask.QualityBad);
      dataDescription = string.Empty;

      if (m_subscriptionsByRefID == null || m_subscriptionsByRefID.Count == 0)
      {
        return false;
      }

      // Query the Subscriptions for this expression...
      aaSubscription subscription = null;
      // This returns true even when the provider yields no value, with dataValue left null and
      // quality Bad.
      if (!m_subscriptionsByRefID.TryGetValue(dataSourceID, out subscription))
      {
        return false;
      }
      if (subscription.DataSourceType == aaDataSourceType.ExternalReference)
      {
        if (subscription.m_dataProvider != null)
        {
          aaVTQ vtq;
          subscription.m_dataProvider.GetValue(subscription.m_subscriptionHandle, out vtq, out dataStatus, out dataDescription);
          if (vtq != null)
          {
            dataValue = vtq.m_value as aaData;
            dataValue.TimeStamp = vtq.m_time;
            dataQuality.Quality = vtq.m_quality.Quality;
          }
        }
      }
      else
      {
        dataValue = subscription.UserGetAttribute(subscription.m_subscriptionHandle, ref dataQuality, ref dataStatus, ref dataDescription);
      }

      return true;
    }
    private delegate void OnDataChangeDelegate(int datasourceId );


    /// <summary>
	/// This adds incoming data change into the correct active data stack for update.
	/// </summary>
	/// <param name="subscriptionID">subscriptionID identifying this client's data subscription.</param>
	/// <param name="vtq">The data value being updated.</param>
	/// <param name="mxStatus">The runtime status of the OnDataChange</param>
	/// <param name="description">server side description of the status value.</param>
    public void OnDataChange(int subscriptionID, aaVTQ vtq, ref aaDataStatus mxStatus, string description)
	{
      Dictionary<int, aaIncomingDataItem> incomingBucketDictionary = 
        m_incomingDataBucketState ? m_incomingDataBucket1Dictionary : m_incomingDataBucket0Dictionary;
      if (incomingBucketDictionary == null) return;
      aaIncomingDataItem dataItem;
      bool bExisting = incomingBucketDictionary.TryGetValue(subscriptionID, out dataItem);

      #region New Delay Based Incoming Data Storage
      // A second push for the same subscription in the same tick overwrites the pending item in
      // place, so at most one item per source is processed per tick. The replaced aaData is
      // disposed first.
      if (vtq != null && bExisting != false)
      {
        if (dataItem != null)
        {
          // Update the various attributes
          dataItem.Quality = vtq.m_quality;
          dataItem.Status = mxStatus;
          dataItem.Description = description;
          if (dataItem.Data != null) dataItem.Data.Dispose();
          dataItem.Data = vtq.m_value as aaData;
        }
        else
        {
          // The pending slot is a null refresh marker. The pushed value is discarded and the
          // marker is kept, so the tick pulls the current value itself.
          if (vtq.m_value != null)
          {
            // data can be null because we do not want to overwrite the active data because of an error.
            ((IDisposable)vtq.m_value).Dispose();
          }
        }
      }
      else
      {
        if (vtq == null)
        {
          // A null vtq never overwrites a queued real value. A null vtq for a source that is not
          // yet queued adds a null marker that forces a pull.
          if (bExisting)
          {
            if (dataItem != null)
            {
              // A pending item already exists for this subscription, so the null vtq is not saved over it.
              return;
            }
          }
        }
        // Check the container size
        int[] currentIncomingDataBucketDataSourceArray =
        m_incomingDataBucketState ? m_incomingDataBucket1DataSourceArray : m_incomingDataBucket0DataSourceArray;
        // Attributes Item Array
        aaIncomingDataItem[] currentIncomingDataBucketItemDataArray =
        m_incomingDataBucketState ? m_incomingDataBucket1ItemArray : m_incomingDataBucket0ItemArray;
        // The dictionary count is the next free index in the parallel arrays. The dictionary, the
        // source-ID array and the item array must stay in step, because ProcessData walks the
        // arrays using this count.
        int currentBucketDictionaryCount = incomingBucketDictionary.Count;
        currentIncomingDataBucketDataSourceArray[currentBucketDictionaryCount] = subscriptionID;
        currentIncomingDataBucketItemDataArray[currentBucketDictionaryCount] =
          vtq != null ?
          new aaIncomingDataItem(subscriptionID, vtq.m_quality, mxStatus, description, vtq.m_value as aaData) :
          null; // The item is allowed to be null.

        // Save it off the dictionaries.
        incomingBucketDictionary[subscriptionID] =
        currentIncomingDataBucketItemDataArray[currentBucketDictionaryCount];

        // Growth is triggered one slot early, so the next write at index Count always fits.
        // ExpandDataBucketArray resizes all four arrays together, so both buckets keep the same
        // length.
        if (currentBucketDictionaryCount + 1 >= currentIncomingDataBucketDataSourceArray.Length - 1)
        {
          ExpandDataBucketArray(currentBucketDictionaryCount + 1);
        }
      }
      #endregion
    }

	public void OnDataChange( Int32 p_dataSourceID )
	{
		#region New Delay Based Incoming Data Storage
		Dictionary<Int32, aaIncomingDataItem> currentIncomingDataBucketDictionary = 
			m_incomingDataBucketState ? m_incomingDataBucket1Dictionary : m_incomingDataBucket0Dictionary;
		if (currentIncomingDataBucketDictionary == null) return;
		// This only queues a refresh marker. A source that is already queued, with either data or
		// a marker, is left untouched.
		if (!currentIncomingDataBucketDictionary.ContainsKey(p_dataSourceID))
		{
		    // Data Source Array
		    Int32[] currentIncomingDataBucketDataSourceArray =
		  	  m_incomingDataBucketState ? m_incomingDataBucket1DataSourceArray : m_incomingDataBucket0DataSourceArray;
		    // Attributes Item Array
		    aaIncomingDataItem[] currentIncomingDataBucketItemDataArray =
		  	  m_incomingDataBucketState ? m_incomingDataBucket1ItemArray : m_incomingDataBucket0ItemArray;
		    Int32 currentBucketDictionaryCount = currentIncomingDataBucketDictionary.Count;
		    currentIncomingDataBucketDataSourceArray[currentBucketDictionaryCount] = p_dataSourceID;
		    currentIncomingDataBucketItemDataArray[currentBucketDictionaryCount] = null;
    
    		// Save it off the dictionaries.
		    currentIncomingDataBucketDictionary[p_dataSourceID] =
          (aaIncomingDataItem)null;
    
			if (currentBucketDictionaryCount + 1 >= currentIncomingDataBucketDataSourceArray.Length - 1)
			{
			  // Resize the Incoming Data Change Index.
			  ExpandDataBucketArray(currentBucketDictionaryCount + 1);
			}
		}
		#endregion
	}


    /// <summary>
    /// This method is responsible for sending up the data change for the mentioned data source to the runtime
    /// </summary>
    /// <param name="dataSourceID">the id of the data source.</param>
    /// <param name="dataValue">the data value that needs to be updated.</param>       
    /// <param name="dataQuality">the data quality that needs to be updated.</param>
    /// <param name="dataStatus">the data status that needs to be updated.</param>
    /// <param name="dataDescription">the data description that needs to be updated.</param>
    public void SendDataChange(int dataSourceID, aaData dataValue, aaQuality dataQuality,
      aaDataStatus dataStatus, ref string dataDescription)
    {
      if (this.m_subscriptionsByRefID == null)
      {
        return;
      }

      aaSubscription p_cEntry = null;
      m_subscriptionsByRefID.TryGetValue(dataSourceID, out p_cEntry);

      // This path runs outside the tick: it notifies, evaluates and applies immediately. A value
      // that did not come from the cache is disposed after notification.
      if (p_cEntry != null && dataValue != null)
      {
        // Lets Trigger the OnDataChangeValueEvent manually.
        p_cEntry.OnDataChangeValue(ref dataSourceID, ref dataValue, ref dataQuality,
          ref dataStatus, ref dataDescription);

        // If the value came from the existing cache then dispose of the Attribute
        if (!dataValue.IsCachedValue)
        {
          dataValue.Dispose();
          dataValue = null;
        }

        // Let's Evaluate...
        p_cEntry.Evaluate();
        p_cEntry.Apply();
      }
    }

    /// <summary>
    /// Starting a checkpoint discards any earlier one. While it is active, subscriptions created or
    /// reused are recorded until StopSubscriptionCheckPoint returns their IDs.
    /// </summary>
    public void StartSubscriptionCheckpoint()
    {
        if (m_checkpointedSubScription != null)
        {
            m_checkpointedSubScription.Clear();
            m_checkpointedSubScription = null;
        }
        m_checkpointedSubScription = new Dictionary<int,object>();
    }

    /// <summary>
    /// This returns null if no checkpoint was started. Otherwise it returns the recorded IDs in no
    /// particular order and ends the checkpoint.
    /// </summary>
    public List<int> StopSubscriptionCheckPoint()
    {
        List<int> retVal = null;

        if (m_checkpointedSubScription != null)
        {
            retVal = new List<int>(m_checkpointedSubScription.Count);
            retVal.AddRange(m_checkpointedSubScription.Keys);

            m_checkpointedSubScription.Clear();
            m_checkpointedSubScription = null;
        }

        return retVal;

    }
    #endregion
	#endregion
 }
}
