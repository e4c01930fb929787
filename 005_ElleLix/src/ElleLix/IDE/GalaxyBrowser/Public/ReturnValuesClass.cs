using System;
using ElleLix.IDE.GalaxyBrowser.Common;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    /// <summary>
    /// summary description for the class ReturnValuesClass
    /// </summary>
    public class ReturnValuesClass:IaaReturnValues
    {
        #region Private Members (2)
        // Control Guid specifies which control has filled the values
        private Guid m_ControlGuid = Guid.Empty;
        // list of items collected according to the control requirements
        private object[] m_ReturnValues = null;

        #endregion Private Members 

        #region Constructors (2)
        /// <summary>
        /// ControlGuid stays Guid.Empty and ReturnValues null, meaning no control has filled any
        /// values.
        /// </summary>
        public ReturnValuesClass()
        {
        }

        // specifies returnedValue with the Control Guid fileld with the collecte set of objects in returnValues
        public ReturnValuesClass(Guid controlGuid,object[] returnValues)
        {
            // The array is kept by reference, not copied, so the caller and this object share the
            // same items.
            m_ControlGuid = controlGuid;
            m_ReturnValues = returnValues;
        }
        #endregion Constructors 



        #region Public Methods (2) 
        // gets or sets the Control guid that populated the values
        public Guid ControlGuid
        {
            get
            {
                return m_ControlGuid;
            }
            set
            {
                m_ControlGuid = value;
            }
        }
        // gets or set the object that are populated from the control
        public object[] ReturnValues
        {
            // Can return null when nothing was collected; callers must check before reading its
            // length.
            get
            {
                return m_ReturnValues;
            }
            set
            {
                m_ReturnValues = value;
            }
        }
        #endregion Public Methods 
    }
}
