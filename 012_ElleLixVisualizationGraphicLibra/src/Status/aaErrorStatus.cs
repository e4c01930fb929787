using System;
using System.Collections;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// What one animation, script or expression reports about its data: one aaErrorDescriptor per
    /// reference, read by the element's status tooltip and the drill-down of a display.
    /// </summary>
    public class aaErrorStatus : IDisposable
    {
        internal bool m_warning;
        internal bool m_error;
        internal bool m_writePending;

        /// <summary>
        /// The descriptors (aaErrorDescriptor); null unless the constructor was asked to allocate it.
        /// </summary>
        public ArrayList m_statusList;

        public aaErrorStatus(bool allocateStatusList)
        {
            m_statusList = allocateStatusList ? new ArrayList() : null;
        }

        public void InsertErrorDescription(aaErrorDescriptor descriptor)
        {
            if (descriptor == null)
            {
                Logger.LogError(String.Format("Error: Trying to add a null object in '{0}' ", GetType().FullName));
                return;
            }
            if (m_statusList != null)
            {
                m_statusList.Add(descriptor);
            }
        }

        public void Dispose()
        {
            if (m_statusList != null)
            {
                m_statusList.Clear();
                m_statusList = null;
            }
        }
    }

    /// <summary>
    /// The state of one reference of an animation, as the status tooltip shows it.
    /// </summary>
    public class aaErrorDescriptor
    {
        public string GraphicName = string.Empty;
        public string m_owningObjectName = string.Empty;
        public string AutomationObjectName = string.Empty;
        public string AnimationType = string.Empty;
        public string AttributeTag = string.Empty;
        public string ReferenceMxValue = string.Empty;
        public string Quality = string.Empty;
        public string Status = string.Empty;

        /// <summary>
        /// Status of the data source behind the reference; flagged when it is in error.
        /// </summary>
        public aaDataValueStatus m_dataSourceMxValueStatus;

        public aaErrorDescriptor()
        {
        }

        public aaErrorDescriptor(string graphicName, string owningObjectName, string animationType, string attributeTag,
            string referenceValue, string quality, string status, aaDataValueStatus dataSourceStatus)
        {
            GraphicName = graphicName ?? string.Empty;
            m_owningObjectName = owningObjectName ?? string.Empty;
            AutomationObjectName = m_owningObjectName;
            AnimationType = animationType ?? string.Empty;
            AttributeTag = attributeTag ?? string.Empty;
            ReferenceMxValue = referenceValue ?? string.Empty;
            Quality = quality ?? string.Empty;
            Status = status ?? string.Empty;
            m_dataSourceMxValueStatus = dataSourceStatus;
        }
    }
}
