using System;
using System.Collections.Generic;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One expression and the receiver of its data changes, as a subscription holds them; the
    /// manager keeps the result of the last notification here.
    /// </summary>
    internal class aaSubscriptionClient
    {
        internal readonly aaExpression Expression;
        internal readonly IExpressionDataChange IDataChange;
        internal aaDataValueUpdateStatus DataValueUpdateStatus = aaDataValueUpdateStatus.NoChange;

        internal aaSubscriptionClient(aaExpression expression, IExpressionDataChange dataChange)
        {
            Expression = expression;
            IDataChange = dataChange;
        }
    }

    /// <summary>
    /// One subscribed data source (a provider reference, a custom property or an element
    /// property) with every expression that reads it. The handle is the provider's or
    /// property's; -1 while nothing is subscribed.
    /// </summary>
    internal class aaSubscription : IDisposable
    {
        internal IDataProvider m_dataProvider;
        internal int m_subscriptionHandle = -1;
        internal int m_activeClientCount;
        internal List<aaSubscriptionClient> m_subscriptionClients = new List<aaSubscriptionClient>();

        internal int DataSourceID { get; set; }
        internal aaDataSourceType DataSourceType { get; set; }
        internal string DataSourceTag { get; set; }
        internal string OwningObject { get; set; }
        internal bool HasExernalDataSources { get; set; }
        /// <summary>The element whose custom or element property this is.</summary>
        internal aaGraphicElement GraphicElement { get; set; }

        internal aaSubscription()
        {
            DataSourceID = -1;
            DataSourceTag = string.Empty;
            OwningObject = string.Empty;
        }

        internal int NumberOfSubscribers
        {
            get { return m_subscriptionClients.Count; }
        }

        internal void AddSubscriber(aaExpression expression, IExpressionDataChange dataChange)
        {
            foreach (aaSubscriptionClient client in m_subscriptionClients)
            {
                if (object.ReferenceEquals(client.Expression, expression) && object.ReferenceEquals(client.IDataChange, dataChange))
                {
                    return;
                }
            }
            m_subscriptionClients.Add(new aaSubscriptionClient(expression, dataChange));
        }

        /// <summary>Removes every client of the expression with that id.</summary>
        internal void RemoveSubscriber(int expressionID)
        {
            m_subscriptionClients.RemoveAll(client => client.Expression == null || client.Expression.ID == expressionID);
        }

        /// <summary>
        /// The current value of a custom or element property: the value of the property's
        /// expression, with its quality.
        /// </summary>
        internal aaData UserGetAttribute(int handle, ref aaQuality quality, ref aaDataStatus status, ref string description)
        {
            aaExpression source = null;
            if (DataSourceType == aaDataSourceType.CustomProperty)
            {
                aaGraphicAttribute attribute = GraphicElement != null ? GraphicElement.GraphicAttributeMgr.GetBySubscription(handle) : null;
                source = attribute != null ? attribute.Expression : null;
            }
            else if (DataSourceType == aaDataSourceType.ElementProperty)
            {
                return GraphicElement != null && GraphicElement.HasRuntimePropertyMgr
                    ? GraphicElement.RuntimePropertyMgr.UserGetAttribute(handle, ref quality, ref status, ref description)
                    : null;
            }
            if (source == null || source.m_expressionValue == null || source.m_expressionValue.IsEmpty)
            {
                return null;
            }
            aaQuality sourceQuality = new aaQuality();
            source.GetQuality(ref sourceQuality);
            if (quality == null)
            {
                quality = new aaQuality();
            }
            quality.Quality = source.IsConstant ? OpcQualityMask.QualityGood : sourceQuality.Quality;
            status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
            return source.m_expressionValue.Clone();
        }

        /// <summary>Hands a value to every client; Evaluate and Apply follow for those it changed.</summary>
        internal void OnDataChangeValue(ref int dataSourceID, ref aaData value, ref aaQuality quality, ref aaDataStatus status, ref string description)
        {
            foreach (aaSubscriptionClient client in m_subscriptionClients.ToArray())
            {
                if (client.IDataChange != null)
                {
                    client.DataValueUpdateStatus = client.IDataChange.OnDataChangeValue(ref dataSourceID, ref value, ref quality, ref status, ref description);
                }
            }
        }

        internal void Evaluate()
        {
            foreach (aaSubscriptionClient client in m_subscriptionClients.ToArray())
            {
                if (client.IDataChange != null && client.DataValueUpdateStatus != aaDataValueUpdateStatus.NoChange &&
                    client.DataValueUpdateStatus != aaDataValueUpdateStatus.Error)
                {
                    client.DataValueUpdateStatus = client.IDataChange.Evaluate();
                }
            }
        }

        internal void Apply()
        {
            foreach (aaSubscriptionClient client in m_subscriptionClients.ToArray())
            {
                if (client.IDataChange != null && client.DataValueUpdateStatus != aaDataValueUpdateStatus.NoChange &&
                    client.DataValueUpdateStatus != aaDataValueUpdateStatus.Error)
                {
                    client.IDataChange.Apply();
                }
                client.DataValueUpdateStatus = aaDataValueUpdateStatus.NoChange;
            }
        }

        public void Dispose()
        {
            m_subscriptionClients.Clear();
            m_dataProvider = null;
            GraphicElement = null;
        }
    }

    /// <summary>A value a provider pushed, waiting in the manager's bucket for the next tick.</summary>
    internal class aaIncomingDataItem : IDisposable
    {
        internal int DataSourceID;
        internal aaQuality Quality;
        internal aaDataStatus Status;
        internal string Description;
        internal aaData Data;

        internal aaIncomingDataItem(int dataSourceID, aaQuality quality, aaDataStatus status, string description, aaData data)
        {
            DataSourceID = dataSourceID;
            Quality = quality ?? new aaQuality(OpcQualityMask.QualityGood);
            Status = status;
            Description = description ?? string.Empty;
            Data = data;
        }

        /// <summary>The value is handed on, so only the reference is dropped.</summary>
        public void Dispose()
        {
            Data = null;
        }
    }

    /// <summary>
    /// An outstanding write: what was written where, until the provider reports the result.
    /// The result goes to the element that wrote, and the manager drops the write.
    /// </summary>
    internal class aaSetDataCallback : ISetDataResultsCallback, IDisposable
    {
        private uint m_uniqueWriteID;
        private aaGraphicContainer m_rootContainer;
        private IDataProvider m_dataProvider;
        private aaData m_value;
        private short m_quality;
        private DateTime m_timestamp;
        private Guid m_userID;
        private Guid m_verifierID;
        private aaSubscription m_subscription;
        private aaDataSubscriptionManager m_manager;
        private aaGraphicElement m_element;

        /// <summary>Status the provider reported for the write; default until it does.</summary>
        internal aaDataStatus ResultStatus;
        internal bool IsCompleted;

        internal uint UniqueWriteID
        {
            get { return m_uniqueWriteID; }
        }

        internal int DataSourceID
        {
            get { return m_subscription != null ? m_subscription.DataSourceID : -1; }
        }

        internal aaGraphicElement Element
        {
            get { return m_element; }
        }

        internal void Initialize(uint uniqueWriteID, aaGraphicContainer rootContainer, IDataProvider dataProvider, aaData value, short quality,
            DateTime timestamp, Guid userID, Guid verifierID, aaSubscription subscription, aaDataSubscriptionManager manager, aaGraphicElement element)
        {
            m_uniqueWriteID = uniqueWriteID;
            m_rootContainer = rootContainer;
            m_dataProvider = dataProvider;
            m_value = value;
            m_quality = quality;
            m_timestamp = timestamp;
            m_userID = userID;
            m_verifierID = verifierID;
            m_subscription = subscription;
            m_manager = manager;
            m_element = element;
        }

        /// <summary>The provider's answer: kept, and the manager completes the write.</summary>
        public void OnSetDataResult(int handle, ref aaDataStatus status, string description)
        {
            ResultStatus = status;
            IsCompleted = true;
            if (m_manager != null)
            {
                m_manager.ContainerWriteDataComplete(this);
            }
        }

        /// <summary>A write that will never complete: its value no longer waits for it.</summary>
        internal void CleanupOutboundWrite()
        {
            if (m_value != null && m_value.OutstandingWriteID == m_uniqueWriteID)
            {
                m_value.OutstandingWriteID = 0;
            }
        }

        public void Dispose()
        {
            m_value = null;
            m_subscription = null;
            m_dataProvider = null;
            m_rootContainer = null;
            m_element = null;
            m_manager = null;
        }
    }
}
