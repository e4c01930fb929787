using System;

using ElleLix.Core;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class BrowserInitialState
    /// </summary>
    public class BrowserInitialState:IBrowserInitialState
    {
        #region Private Members (4)

        // Excluded browser extension info has list of BrowserExentsionInfo which 
        //are to be excluded from the configure extension mask
        private IBrowserExtensionInfo[] m_ExcludedExtensions = null;
        // Included browser extension info has list of BrowserExentsionInfo which 
        //are to be included from the configure extension mask
        private IBrowserExtensionInfo[] m_IncludedExtensions = null;
        // Guid specifies which extension should be treated as a default extension
        private Guid m_DefaultExtension = Guid.Empty;


        /// <summary>
        /// Defaults to all extensions enabled, so a default-constructed state restricts nothing
        /// until the mask is changed.
        /// </summary>
        private EBrowserExtensionMask m_BrowserExtensionMask = CommonParameters.AllExtensionMask;


        #endregion Private Members 



        #region Constructors (2)

        /// <summary>
        /// Both extension arrays stay null and DefaultExtension is Guid.Empty; consumers must treat
        /// null arrays as no list.
        /// </summary>
        public BrowserInitialState()
        {
        }

        // initializes the BrowserInitialState using the BrowserExtensionMask, Array of Included extensions, Array of excluded extensions and 
        //DefaultExtension Guid
        public BrowserInitialState(EBrowserExtensionMask mask, IBrowserExtensionInfo[] includedEntnsInfo, IBrowserExtensionInfo[] excludedEntnsInfo, Guid defaultExtnGuid)
        {
            // Arrays are stored by reference, so later changes to the caller's arrays show through
            // this object.
            m_BrowserExtensionMask = mask;
            m_IncludedExtensions = includedEntnsInfo;
            m_ExcludedExtensions = excludedEntnsInfo;
            m_DefaultExtension = defaultExtnGuid;
        }

       
        #endregion Constructors 

        #region Public Methods (5)

        // returns the BrowserExtensionInfo object
        public IBrowserExtensionInfo CreateBrowserExtensionInfo(out ERRORCODE status, out string strMsg)
        {
            // Always succeeds and returns a new empty BrowserExtensionInfo; it is not added to
            // either array here.
            status = ERRORCODE.S_OK;
            strMsg = "";
            return new BrowserExtensionInfo();
        }

        // gets or sets the BrowserExtensionMask specifying which galaxy browser extensions are enabled
        public EBrowserExtensionMask BrowserExtensionMask
        {
            get
            {
                return m_BrowserExtensionMask;
            }
            set
            {
                m_BrowserExtensionMask = value;
            }
        }
        // gets or sets the array of extensions which are to be excluded in the enabled extensions
        public IBrowserExtensionInfo[] ExcludedExtensions
        {
            // May be null when never set; a null array and an empty array are both possible and
            // are not distinguished here.
            get
            {
                return m_ExcludedExtensions ;
            }
            set
            {
                m_ExcludedExtensions = value;
            }
        }
        // gets or sets the array of extensions which should be enabled in the Galaxy browser
        public IBrowserExtensionInfo[] IncludedExtensions
        {
            get
            {
                return m_IncludedExtensions;
            }
            set
            {
                m_IncludedExtensions = value;
            }
        }
        // gets or sets extension guid specifying the extension which is loaded by default when galaxy browser gets loaded
        public Guid DefaultExtension
        {
            get
            {
                return m_DefaultExtension;
            }
            set
            {
                m_DefaultExtension = value;
            }
        }
       
       
      
       
       
        
        #endregion Public Methods 
    }
}
