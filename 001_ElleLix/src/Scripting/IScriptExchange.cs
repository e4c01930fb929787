/*
 * Declares an interface for reading and writing values addressed by an integer index: typed
 * getters for a whole value, for one element of it or for all of it as a typed array, plus
 * quality, write status and binding by reference name.
 */
using System;
using System.Collections.Generic;

namespace ElleLix.Scripting
{
    public interface IScriptExchange
    {
        object   GetValue(int index);
        bool     GetBoolean(int index);
        Double   GetDouble(int index);
        String   GetString(int index);
        DateTime GetTime(int index);
        TimeSpan GetElapsedTime(int index);

        /// <summary>
        /// The element overloads add a second index into the value selected by index.
        /// </summary>
        object GetValueElement(int index, int elementIndex);
        bool GetBooleanElement(int index, int elementIndex);
        Double GetDoubleElement(int index, int elementIndex);
        String GetStringElement(int index, int elementIndex);
        DateTime GetTimeElement(int index, int elementIndex);
        TimeSpan GetElapsedTimeElement(int index, int elementIndex);

        /// <summary>
        /// Each returns the value at index as a whole typed array, rather than reading one element
        /// at a time.
        /// </summary>
        int[] GetIntArray(int index);
        double[] GetDoubleArray(int index);
        float[] GetFloatArray(int index);
        bool[] GetBooleanArray(int index);
        string[] GetStringArray(int index);
        DateTime[] GetTimeArray(int index);
        TimeSpan[] GetElapsedTimeArray(int index);

        System.Collections.IEnumerator    GetEnumerator(int index);

        /// <summary>
        /// Quality can be read and set apart from the value, and it is also passed with every
        /// value-taking Set.
        /// </summary>
        DataQuality GetQuality(int index);
        void SetQuality(int index, DataQuality dataQuality);

        void Set(int index, object value, DataQuality quality);
        void Set(int index, object value, DateTime timestamp, DataQuality quality);
        /// <summary>
        /// These overloads take a second index, sourceIndex, in place of a value and quality.
        /// </summary>
        void Set(int index, int sourceIndex);
        void Set(int index, int sourceIndex, DateTime timestamp);

        void SetElement(int index, int elementIndex, object value);
        void SetElement(int index, int elementIndex, int sourceIndex);

        /// <summary>
        /// Takes a reference name for the slot at index and returns an int.
        /// </summary>
        int           BindTo(int index, string referenceName);
        MxStatus      GetWriteStatus(int index);
    }
}
