using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class GObjectReference
    /// </summary>
    public class GObjectReference : IGObjectReference

    {
        #region Private Members (2) 

        // object id for GObjectReference
        private int m_iGObjectId = 0;

        // object reference string for GObjectReference
        private string m_strGObjectReference = string.Empty;
        #endregion Private Members 
        
        #region Constructors (2) 
        
        /// <summary>
        /// Leaves Reference empty and Id 0, so a default instance names no object.
        /// </summary>
        public GObjectReference()
        {
        }
                
        /// <summary>
        /// Reference and id are stored independently; nothing checks that they name the same
        /// object.
        /// </summary>
        public GObjectReference(string reference,int id)
        {
            m_strGObjectReference = reference;
            m_iGObjectId = id;
        }
        #endregion Constructors 
        
        #region Public Methods (2) 
        // gets or sets the object reference string
        public string Reference
        {
            get
            {
                return m_strGObjectReference;
            }
            set
            {
                m_strGObjectReference = value;
            }
        }
        
        // gets or sets the Id of the GObjectReference
        public int Id
        {
            get
            {
                return m_iGObjectId;
            }
            // Any int is accepted, including 0 and negative values.
            set
            {
                m_iGObjectId = value;
            }
        }
        #endregion Public Methods 
    }
}
