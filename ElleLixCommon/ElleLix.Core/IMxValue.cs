namespace ElleLix.Core
{
    /// <summary>
    /// A value of the MX runtime, typed by MxDataType, such as an attribute value that a
    /// configuration editor site fills in or a custom struct.
    /// </summary>
    public interface IMxValue
    {
        MxDataType GetDataType();
        bool GetBoolean();
        int GetInteger();
        float GetFloat();
        double GetDouble();
        string GetString();
        void PutBoolean(bool value);
        void PutInteger(int value);
        void PutFloat(float value);
        void PutDouble(double value);
        void PutString(string value);
        void PutCustomStructVB(int structId, ref byte[] data);
    }
}
