using System;

namespace ElleLix.Scripting
{
    /// <summary>
    /// A value with its data quality, as scripts and hosts pass values to each other. A value given
    /// without a quality is Good.
    /// </summary>
    [Serializable]
    public class ValueAndQuality
    {
        public readonly object Value;
        public readonly DataQuality Quality;

        public ValueAndQuality(object value) : this(value, DataQuality.Good)
        {
        }

        public ValueAndQuality(object value, DataQuality quality)
        {
            Value = value;
            Quality = quality;
        }
    }

    /// <summary>
    /// Thrown when a script runs past its time limit.
    /// </summary>
    [Serializable]
    public class ScriptTimeoutException : Exception
    {
        public ScriptTimeoutException() : base("Script timed out")
        {
        }
    }

    /// <summary>
    /// Reads strings written by MyStringWriter: a bool, then either the Int32 index of a string
    /// read before or the string itself.
    /// </summary>
    internal class MyStringReader
    {
        [ThreadStatic]
        static System.IO.BinaryReader BinaryReader;
        [ThreadStatic]
        static System.Collections.Generic.List<string> Strings;

        public static void Initialize(System.IO.BinaryReader br)
        {
            BinaryReader = br;
            Strings = new System.Collections.Generic.List<string>();
        }

        public static void Uninitialize()
        {
            Strings = null;
            BinaryReader = null;
        }

        public static string Read()
        {
            if (BinaryReader.ReadBoolean())
                return Strings[BinaryReader.ReadInt32()];
            string s = BinaryReader.ReadString();
            Strings.Add(s);
            return s;
        }
    }
}
