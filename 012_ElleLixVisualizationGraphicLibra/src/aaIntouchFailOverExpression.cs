using System.Collections;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Extends the aaExpression class for FailOver monitoring expressions.
    /// </summary>
    internal class aaIntouchFailOverExpression : aaExpression
    {
        /// <summary>
        /// May be null; changes are then evaluated but not passed on.
        /// </summary>
        private IDataChangeCallback m_failovermonitor;

        /// <summary>
        /// Constructor for failover monitoring expressions.
        /// </summary>
        /// <param name="failovermonitor">Callback notified of value changes.</param>
        /// <param name="ReferenceList">List of dynamic references.</param>
        internal aaIntouchFailOverExpression(IDataChangeCallback failovermonitor,  
                    ArrayList ReferenceList)
            : base(ReferenceList)
        {
            m_failovermonitor = failovermonitor;
        }

        /// <summary>
        /// Used when Querying via the Update Mechanism
        /// </summary>
        override public aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID, ref aaData p_Value, ref aaQuality p_quality, ref aaDataStatus p_mxStatus, ref string p_description)
        {
            aaDataValueUpdateStatus stat = aaDataValueUpdateStatus.NoChange;

            // Combining into NoChange means the returned status is exactly what UpdateValue
            // reported for this update.
            stat |= UpdateValue(ref p_dataSourceID, ref p_Value, ref p_quality, ref p_mxStatus, ref p_description);

            if ((stat != aaDataValueUpdateStatus.NoChange) &&
                m_expressionValueChanged &&
                (m_failovermonitor != null))
            {
                // The monitor is called only when the update changed something, the expression
                // value itself changed, and a monitor was supplied; it gets the evaluated
                // expression value, not the raw incoming value.
                m_failovermonitor.OnDataChange(p_dataSourceID, new aaVTQ(m_expressionValue, p_quality), ref p_mxStatus, p_description);
            }
            
            return stat;
        }
    } // end aaIntouchFailOverExpression
}
