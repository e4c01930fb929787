using System;
using System.Globalization;

namespace ElleLix.Core
{
    /// <summary>
    /// The creatable MX value: holds one value and its MX type; Get converts it to the asked type.
    /// </summary>
    [Serializable]
    public class MxValueClass : IMxValueLocale
    {
        private object m_value;
        private MxDataType m_type = MxDataType.MxNoData;

        public MxDataType GetDataType() { return m_type; }

        /// <summary>The value read as an MX type code, as attributes that describe a type hold it.</summary>
        public MxDataType GetMxDataType() { return (MxDataType)GetInteger(); }

        public bool GetBoolean() { return Convert.ToBoolean(m_value, CultureInfo.InvariantCulture); }
        public int GetInteger() { return Convert.ToInt32(m_value, CultureInfo.InvariantCulture); }
        public float GetFloat() { return Convert.ToSingle(m_value, CultureInfo.InvariantCulture); }
        public double GetDouble() { return Convert.ToDouble(m_value, CultureInfo.InvariantCulture); }
        public string GetString() { return Convert.ToString(m_value, CultureInfo.InvariantCulture); }

        public void PutBoolean(bool value) { Put(value, MxDataType.MxBoolean); }
        public void PutInteger(int value) { Put(value, MxDataType.MxInteger); }
        public void PutFloat(float value) { Put(value, MxDataType.MxFloat); }
        public void PutDouble(double value) { Put(value, MxDataType.MxDouble); }
        public void PutString(string value) { Put(value, MxDataType.MxString); }

        public void FreeLocaleObject() { }

        private void Put(object value, MxDataType type)
        {
            m_value = value;
            m_type = type;
        }
    }
}
