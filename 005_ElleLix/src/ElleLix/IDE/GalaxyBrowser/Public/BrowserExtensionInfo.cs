using System;

using ElleLix.Core;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class BrowserExtensionInfo
    /// </summary>
    public class BrowserExtensionInfo : IBrowserExtensionInfo
    {
        #region Private Members (4) 
        // External assembly for Non project extension
        private string m_ExternalAssembly = null;

        // filter configured as object, attribute or graphic filter
		private object m_Filter = null;

        // initialization parameters in the form of object, attribute or graphic init params
		private object m_InitializeParam = null;

        // Extension Guid
		private Guid m_ExtensionGuid = Guid.Empty;
        
        #endregion Private Members 
        
        #region Constructors (3) 
        /// <summary>
        /// Leaves ExtensionGuid as Guid.Empty and all other members null; a consumer matching on
        /// the guid will find no extension.
        /// </summary>
        public BrowserExtensionInfo()
        {
        }

        // specifies IBrowserExtensionInfo corresponding to passed initilaize params and filter
        public BrowserExtensionInfo(Guid extnGuid,object initParam,object filter)
        {
            // Two-argument-plus-guid form leaves ExternalAssembly null, which marks the extension
            // as not coming from an external assembly.
            m_ExtensionGuid = extnGuid;
            m_InitializeParam = initParam;
            m_Filter = filter;

        }

        // specifies IBrowserExtensionInfo corresponding to passed initilaize params and filter and external assembly
        public BrowserExtensionInfo(Guid extnGuid, object initParam, object filter, string externalAssembly)
        {
            m_ExtensionGuid = extnGuid;
            m_InitializeParam = initParam;
            m_Filter = filter;
            m_ExternalAssembly = externalAssembly;
        }




        #endregion Constructors 
        
        #region Public Methods (8) 
        // returns the IAttributeCustomFilter related to the IBrowserExtensionInfo
        public IAttributeCustomFilter CreateAttributeCustomFilter(out ERRORCODE status,out string strMsg)
        {
            // Always reports S_OK with an empty message and a fresh default filter; it does not
            // use this instance's Filter or InitializeParam.
            status=ERRORCODE.S_OK;
            strMsg="";
            return new AttributeCustomFilter();
        }
        // returns the IAttributeInitializeParams related to the IBrowserExtensionInfo
        public IAttributeInitializeParams CreateAttributeInitializeParams(out ERRORCODE status,out string strMsg)
        {
            // Same as the other factories: success status, empty message, and a new default object
            // unrelated to this instance's state.
            status=ERRORCODE.S_OK;
            strMsg="";
            return new AttributeInitializeParams();
        }
        // returns the IGraphicCustomFilter related to the IBrowserExtensionInfo
        public IGraphicCustomFilter CreateGraphicCustomFilter(out ERRORCODE status, out string strMsg)
        {
            status = ERRORCODE.S_OK;
            strMsg = "";
            return new GraphicCustomFilter();
        }
        // returns the IGraphicInitializeParams related to the IBrowserExtensionInfo
        public IGraphicInitializeParams CreateGraphicInitializeParams(out ERRORCODE status,out string strMsg)
        {
            // The returned params start with the GraphicInitializeParams defaults, including a
            // ViewsMask of 4.
            status=ERRORCODE.S_OK;
            strMsg="";
            return new GraphicInitializeParams(); 
        }




        // gets or sets the Filter which is in the form of AttributeCustomFilter, GraphicCustomFilter, ObjectCustomFilter or GraphicItemReferenceFilter
        public object Filter
        {
            // Held as object because the kind of filter depends on the extension; callers must
            // cast to the concrete filter type.
            get
            {
                return m_Filter;
            }
            set
            {
                m_Filter = value;
            }
        }
        // gets or sets the external assembly for a non project extension
        public string ExternalAssembly
        {
            get { return m_ExternalAssembly; }
            set { m_ExternalAssembly = value; }
            
        }

        // gets or sets the Initialize parameter which is  in the form of GraphicInitializeParams, AttributeInitializeParams or ObjectInitializeParams
        public object InitializeParam
        {
            // Like Filter, the concrete type depends on the extension and is not checked here; a
            // mismatched cast fails at the caller.
            get
            {
                return m_InitializeParam;
            }
            set
            {
                m_InitializeParam = value;
            }

        }
        // gets or sets the extension guid for the extension
        public Guid ExtensionGuid
        {
            get
            {
                return m_ExtensionGuid;
            }
            set
            {
                m_ExtensionGuid = value;
            }
        }
        
        #endregion Public Methods 
    }
}
