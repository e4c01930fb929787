/*
 * Loads the configured data provider assemblies by reflection and keeps each provider under its
 * prefix in a case-insensitive map. Subscriptions are routed to a provider by matching the
 * reference against those prefixes, and the provider stored under the empty prefix serves as the
 * fallback. The same object is handed to every provider during initialization, where it serves as
 * the IData factory and the prefix lookup service. Reinitialize requests are forwarded to the
 * providers that support them. Dispose disposes every provider and releases the shared failover
 * expression manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    internal class aaDataProviderManager:aaDisposable, IDataCreator, IReinitializeSupport, IDataProviderService
    {
        /// <summary>
        /// Filled in during InitializeDataProviders from the last provider that implements
        /// IMxDataProvider, together with its user connection and access manager host on the next
        /// two fields.
        /// </summary>
        internal IMxDataProvider m_mxDataProvider = null;
        internal ElleLix.MessageExchange.IAccessManagerHost m_mxAccessManagerHost = null;
        internal ElleLix.MessageExchange.IMxUserConnection m_mxUserConnection = null;
        /// <summary>
        /// Set only for a provider that implements IIntouchDataSupport but not IMxDataProvider,
        /// because of the else-if in InitializeDataProviders.
        /// </summary>
        internal IIntouchDataSupport m_inTouchDataSupport;

        /// <summary>
        /// Keys compare ignoring case under the current culture, so "Tag" and "tag" are the same
        /// prefix. Add throws on such a duplicate or on a null prefix, and the catch in
        /// InitializeDataProviders logs it.
        /// </summary>
        private Dictionary<string, IDataProvider> m_dataProvidersMap = new Dictionary<string, IDataProvider>(StringComparer.Create(CultureInfo.CurrentCulture, true));
        private aaIntouchFailOverExpressionMgr m_intouchFailOverExpressions = null;

        internal aaDataProviderManager(aaDataSubscriptionManager subscriptionManager, object accessManager, object mxUserConnection2, string encryptedDataProviders)
        {
            // Created before the providers are loaded because every IIntouchDataSupport provider
            // receives this instance while it is being initialized.
            m_intouchFailOverExpressions = new aaIntouchFailOverExpressionMgr(subscriptionManager);
            InitializeDataProviders(subscriptionManager, accessManager, mxUserConnection2, encryptedDataProviders);
        }

        /// <summary>
        /// Subscribe and GetDataProvider test the map for null, so after Dispose they return no
        /// provider.
        /// </summary>
        public override void Dispose()
        {
            if (m_dataProvidersMap != null)
            {
                foreach (IDataProvider dataProvider in m_dataProvidersMap.Values)
                {
                    if (dataProvider != null)
                       dataProvider.Dispose();
                }
                
                m_dataProvidersMap.Clear();
                m_dataProvidersMap = null;
            }
            
            if (m_intouchFailOverExpressions != null)
            {
                m_intouchFailOverExpressions.Dispose();
                m_intouchFailOverExpressions = null;
            }
            m_mxDataProvider = null;
            m_mxUserConnection = null;
            m_mxAccessManagerHost = null;
            m_inTouchDataSupport = null;
            
            base.Dispose();
        }


        /// <summary>
        /// For each configuration entry the order is: create the instance, call InitializeLMX for
        /// IMxDataProviderInternal, call Initialize, pass the failover manager and terminal-service
        /// flag to IIntouchDataSupport, then store it under its prefix.
        /// </summary>
        private void InitializeDataProviders(aaDataSubscriptionManager subscriptionManager, object accessManager, object mxUserConnection2, string encryptedDataProviders)
        {
            List<aaDataProviderConfiguration> dataProviderConfigurations = null;
            using (aaDataProviderConfigurationLoader configLoader = new aaDataProviderConfigurationLoader())
            {
                dataProviderConfigurations = configLoader.GetConfiguredDataProviders(encryptedDataProviders);
            }

            // With no usable configuration the map stays empty, so Subscribe can only return
            // refHandle -1 and a null provider.
            if (dataProviderConfigurations == null || dataProviderConfigurations.Count < 1)
            {
                Logger.LogWarning("Data provider are not initialized. Dat provider configuration is not found or invalid");
                return;
            }

            //create data providers and add to the map
            foreach (aaDataProviderConfiguration dataProviderConfig in dataProviderConfigurations)
            {
                // Entries without a class or assembly name are skipped without a log entry.
                if (dataProviderConfig.ClassName == null || dataProviderConfig.ClassName.Length < 1 ||
                    dataProviderConfig.AssemblyName == null || dataProviderConfig.AssemblyName.Length < 1)
                {
                    continue;
                }

                try
                {
                    // A failed load, or a class name that GetType cannot find (it returns null, so
                    // CreateInstance throws), lands in the catch below and only that entry is
                    // lost.
                    Assembly assembly = Assembly.Load(dataProviderConfig.AssemblyName);
                    Type type = assembly.GetType(dataProviderConfig.ClassName);
                    // A type that does not implement IDataProvider gives null here and is dropped
                    // silently.
                    IDataProvider provider = Activator.CreateInstance(type) as IDataProvider;

                    if (provider != null)
                    {
                        IMxDataProviderInternal mxDataProviderInternal = provider as IMxDataProviderInternal;
                        if (mxDataProviderInternal != null)
                        {                        
                            // Must run before Initialize so the provider has its access manager
                            // and user connection when it starts.
                            mxDataProviderInternal.InitializeLMX(accessManager, mxUserConnection2);
                        }
                        
                        provider.Initialize(subscriptionManager, this, subscriptionManager.m_readOnlyLicense);
                        
                        IIntouchDataSupport intouchSupport = provider as IIntouchDataSupport;
                        if (intouchSupport != null)
                        {
                            intouchSupport.SetIntouchFailOverExpressionMgr(m_intouchFailOverExpressions);
                            intouchSupport.SetTerminalServiceMode(subscriptionManager.m_isRunningInTSMode);
                        }
                       
                        // data providers are uniquely identified by their prefix
                        // additional(system) data providers are also uniquely identified by their prefix
                        // If any additional data provider has same prefix as data provider then the
                        // additional data provider will be the one used.
                        m_dataProvidersMap.Add(dataProviderConfig.Prefix, provider);

                        // A provider implementing both interfaces is recorded only as the MX
                        // provider.
                        if (provider is IMxDataProvider)
                        {
                            m_mxDataProvider = provider as IMxDataProvider;
                            if (m_mxDataProvider != null)
                            {
                                m_mxUserConnection = m_mxDataProvider.MxUserConnection as ElleLix.MessageExchange.IMxUserConnection;
                                m_mxAccessManagerHost = m_mxDataProvider.AccessManagerHost as ElleLix.MessageExchange.IAccessManagerHost;
                            }
                        }
                        else if (provider is IIntouchDataSupport)
                        {
                            m_inTouchDataSupport = provider as IIntouchDataSupport;
                        }
                    }
                }
                catch (Exception e)
                {
                    // we do not want to fail everything because one data provider is not created
                    // continue trying
                    Logger.LogError("Data provider " + dataProviderConfig.ClassName + " not created. " + e.Message);
                }
            }
        }
        
       

        /// <summary>
        /// Lowercases the reference, then takes the first non-empty prefix that the reference
        /// starts with, in the map's enumeration order. Example: with prefixes "a" and "ab", the
        /// reference "ab.x" matches whichever of the two is enumerated first. The provider then
        /// receives the lowercased reference.
        /// </summary>
        internal void Subscribe(string reference, string context, int userData, out int refHandle, out IDataProvider dataProvider)
        {
            refHandle = -1;
            dataProvider = null;

            if (m_dataProvidersMap == null)
            {
                return;
            }

            // now locate companies data provider based on reference string.
            reference = reference.ToLower();

            foreach (KeyValuePair<string, IDataProvider> keyvalue in m_dataProvidersMap)
            {
                string prefix = keyvalue.Key;

                // First check the null string to see if someone forget
                // to specify prefix.
                if (prefix == String.Empty)
                    continue;

                if (reference.StartsWith(prefix.ToLower()))
                {
                    dataProvider = keyvalue.Value;
                    break;
                }
            }

            // if nothing found then try to use IDataProvider with a defualt prefix
            if (dataProvider == null)
            {
                // Leaves dataProvider null when no default provider is configured.
                m_dataProvidersMap.TryGetValue(String.Empty, out dataProvider);
            }

            // When no provider is found, refHandle keeps its initial -1.
            if (dataProvider != null)
            {
                dataProvider.Subscribe(reference, context, userData, out refHandle);
            }
            
        }



        /// <summary>
        /// Forwards to every provider that implements IReinitializeSupport; the rest are skipped.
        /// ReinitializeAccessName below does the same for a single access name.
        /// </summary>
        public void Reinitialize(int nDefault)
        {
            foreach (IDataProvider dataProvider in m_dataProvidersMap.Values)
            {
                IReinitializeSupport reinitializer = dataProvider as IReinitializeSupport;
                if (reinitializer != null)
                {
                    reinitializer.Reinitialize(nDefault);
                }
            }

        }

        public void ReinitializeAccessName(string strAccessname, int nDefault)
        {
            foreach (IDataProvider dataProvider in m_dataProvidersMap.Values)
            {
                IReinitializeSupport reinitializer = dataProvider as IReinitializeSupport;
                if (reinitializer != null)
                {
                    reinitializer.ReinitializeAccessName(strAccessname, nDefault);
                }
            }
        }



        #region IDataCreator Memebers

        /// <summary>
        /// Each CreateIData overload wraps its argument in a new aaData, so providers obtain data
        /// objects without depending on the aaData type.
        /// </summary>
        public IData CreateIData(aaCustomEnum val)
        {
            return new aaData(val);
        }

        public IData CreateIData(DateTime val)
        {
            return new aaData(val);
        }


        public IData CreateIData(string val)
        {
            return new aaData(val);
        }

        
        public IData CreateIData(int val)
        {
            return new aaData(val);
        }

        public IData CreateIData(float val)
        {
            return new aaData(val);
        }

        public IData CreateIData(TimeSpan val)
        {
            return new aaData(val);
        }

        public IData CreateIData(bool val)
        {
            return new aaData(val);
        }

        public IData CreateIData(object val)
        {
            return new aaData(val);
        }

        public IData CreateIData(IData src)
        {
            return new aaData(src);
        }
        
        public IData CreateIData()
        {
            return new aaData();
        }

        #endregion

        #region IDataProvideService Memebers

        /// <summary>
        /// Exact prefix lookup, ignoring case, with no starts-with matching and no fallback to the
        /// empty prefix. Returns null for an unknown prefix or after Dispose; a null prefix makes
        /// TryGetValue throw.
        /// </summary>
        IDataProvider IDataProviderService.GetDataProvider(string prefix)
        {
            IDataProvider retVal = null;

            if (m_dataProvidersMap != null)
            {
               m_dataProvidersMap.TryGetValue(prefix, out retVal);
            }

            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// As a struct, plain assignment copies the fields but both copies share the same
    /// ObjectCallingList and WKCList instances. Clone copies the strings, the type fields and the
    /// dirty flag, but gives the copy new empty collections.
    /// </summary>
    public struct aaReferenceStruct
  {
    public string NewString;
    public string OldString;
    public string ReferenceName;
    public RequiredType type;
    public TextSubstitutionDataType DatasourceType;
    public ArrayList ObjectCallingList;
    /// <summary>
    /// Maps each graphic element to a list of integers that the element contributes to this
    /// reference.
    /// </summary>
    public Dictionary<aaGraphicElement, System.Collections.Generic.List<int>> WKCList;
    public bool dirty;

    public aaReferenceStruct Clone()
    {
      aaReferenceStruct s = new aaReferenceStruct();
      s.NewString = NewString;
      s.OldString = OldString;
      s.ReferenceName = ReferenceName;
      s.type = type;
      s.DatasourceType = DatasourceType;
      s.dirty = dirty;
      // DO NOT CLONE THESE LISTS. Serialization and Deserialization is complicated enough as it is and these guys are full of 
      // controls that do not play nice with custom Clone functions. We need these to be new lists as all the controls are recreated anyway.
      // Since these lists are derived from these controls, they NEED to be regenerated.
      s.ObjectCallingList = new ArrayList();
      s.WKCList = new Dictionary<aaGraphicElement, System.Collections.Generic.List<int>>();
      return s;
    }
  }

}
