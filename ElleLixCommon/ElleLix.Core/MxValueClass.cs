using System;
using System.Globalization;

namespace ElleLix.Core
{
    /// <summary>
    /// The creatable MX value: holds one value and its MX type; Get converts it to the asked type.
    /// Serializable, so it crosses app domains by value.
    /// </summary>
    [Serializable]
    public class MxValueClass : IMxValueLocale
    {
        private object m_value;
        private MxDataType m_type = MxDataType.MxNoData;
        private int m_structId;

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

        /// <summary>Holds a custom struct: its id and its bytes.</summary>
        public void PutCustomStructVB(int structId, ref byte[] data)
        {
            m_structId = structId;
            Put(data, MxDataType.MxCustomStruct);
        }

        public byte[] GetCustomStructVB(out int structId)
        {
            structId = m_structId;
            return m_value as byte[];
        }

        public void FreeLocaleObject() { }

        /// <summary>Number of elements of an array value; 0 for a single value.</summary>
        public void GetDimensionSize(out int size) { size = m_value is Array ? ((Array)m_value).Length : 0; }

        /// <summary>Copies element <paramref name="index"/> (1-based) of an array value into element.</summary>
        public void GetElement(int index, MxValueClass element)
        {
            Array array = (Array)m_value;
            element.m_value = array.GetValue(index - 1);
            element.m_type = m_type;
        }

        /// <summary>Puts element into element <paramref name="index"/> (1-based) of an array value of its type, growing it to hold the index.</summary>
        public void PutElement(int index, MxValueClass element)
        {
            object[] array = m_value as object[] ?? new object[0];
            if (array.Length < index) Array.Resize(ref array, index);
            array[index - 1] = element.m_value;
            Put(array, element.m_type);
        }

        /// <summary>An enumeration value: the object and attribute that hold its strings, and its ordinal.</summary>
        public void PutCustomEnum(string objectName, short enumAttributeId, short primitiveId, short attributeId, short ordinal)
        {
            m_enumObjectName = objectName;
            m_enumAttributeId = enumAttributeId;
            m_enumPrimitiveId = primitiveId;
            m_enumStringsAttributeId = attributeId;
            Put((int)ordinal, MxDataType.MxEnum);
        }

        public void GetCustomEnum(out string objectName, out short enumAttributeId, out short primitiveId, out short attributeId)
        {
            objectName = m_enumObjectName;
            enumAttributeId = m_enumAttributeId;
            primitiveId = m_enumPrimitiveId;
            attributeId = m_enumStringsAttributeId;
        }

        private string m_enumObjectName = string.Empty;
        private short m_enumAttributeId;
        private short m_enumPrimitiveId;
        private short m_enumStringsAttributeId;

        private void Put(object value, MxDataType type)
        {
            m_value = value;
            m_type = type;
        }
    }
}
