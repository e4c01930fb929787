using System;
using System.Collections.Generic;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Class to represent aaExpressionStatus
    /// </summary>
    public class aaExpressionStatus : IDisposable
    {
        /// <summary>
        /// warning state
        /// </summary>
        internal bool m_warning;


        /// <summary>
        /// error state
        /// </summary>
        internal bool m_error;

        /// <summary>
        /// write pending status
        /// </summary>
        internal bool m_writePending;

        /// <summary>
        /// Status list
        /// </summary>
        public List<aaExpressionDescriptor> m_statusList;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="l_allocateStatusList"></param>
        public aaExpressionStatus(bool l_allocateStatusList)
        {
            // With false the list stays null and InsertExpressionDescription will throw into its
            // own catch, so nothing is added.
            if (l_allocateStatusList == true)
            {
                m_statusList = new List<aaExpressionDescriptor>();
            }
            else
            {
                m_statusList = null;
            }
        }

        /// <summary>
		/// Destructor called when the garbage collector calls Finalize
		/// </summary>
        ~aaExpressionStatus()
        {
            // Reaching the finalizer means Dispose was never called; it only logs that fact.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
		/// Dispose all members or member arrays when an external call is made
		/// </summary>
        public void Dispose()
        {
            // Entries are disposed and cleared one by one, then the list is dropped, so a second
            // Dispose does nothing.
            if (m_statusList != null)
            {
                int count = m_statusList.Count;
                for (int i = 0; i < count; i++)
                {
                    aaExpressionDescriptor expression = m_statusList[i];
                    if (expression != null)
                    {
                        expression.Dispose();
                        expression = null;
                    }
                    m_statusList[i] = null;
                }
                m_statusList = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// add description
        /// </summary>
        /// <param name="p_aaExpressionDescriptor"></param>
        public void InsertExpressionDescription(ref aaExpressionDescriptor p_aaExpressionDescriptor)
        {
            // Failures are logged, not thrown, so callers get no signal that the descriptor was
            // not stored.
            try
            {
                if (p_aaExpressionDescriptor != null)
                {
                    this.m_statusList.Add(p_aaExpressionDescriptor);
                }
                else
                {
                    Logger.LogError(String.Format("Error: Trying to add a null object in '{0}' ", GetType().FullName));
                }
            }
            catch (System.Exception any)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, any.ToString()));
            }
        }
    }
}
