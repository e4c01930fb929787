namespace ElleLix.Core
{
    /// <summary>A value of the MX runtime, typed by MxDataType.</summary>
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
    }
}
