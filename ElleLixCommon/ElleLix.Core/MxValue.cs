using System;

namespace ElleLix.Core
{
    /// <summary>
    /// Stand-in for the MX runtime's creatable value: holds a custom struct (an id and its bytes).
    /// Serializable, so it crosses app domains by value.
    /// </summary>
    [Serializable]
    public class MxValue : IMxValue
    {
        private int m_structId;
        private byte[] m_structData;

        public void PutCustomStructVB(int structId, ref byte[] data)
        {
            m_structId = structId;
            m_structData = data;
        }

        public byte[] GetCustomStructVB(out int structId)
        {
            structId = m_structId;
            return m_structData;
        }
    }
}
