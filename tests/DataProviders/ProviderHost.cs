/*
 * Acts as the graphic library for the provider tests. It builds Data values and turns runtime
 * values into plain ones by their type. Every callback it receives is appended to a public list,
 * which tests read and clear between steps. Pump lets a test wait for callbacks that arrive
 * through the UI thread's message loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace Tests.DataProviders
{
    /// <summary>
    /// Plays the graphic library's part for a provider: loads it by assembly and class name,
    /// creates its values, and records value changes and write results.
    /// </summary>
    internal class ProviderHost : IDataChangeCallback, ISetDataResultsCallback, IDataCreator
    {
        /// <summary>
        /// Gets one entry per OnDataChange, keyed by the userData given to Subscribe. Statuses
        /// grows in step with it, so entry i of both lists comes from the same call.
        /// </summary>
        public readonly List<KeyValuePair<int, aaVTQ>> Changes = new List<KeyValuePair<int, aaVTQ>>();
        public readonly List<aaDataStatus> Results = new List<aaDataStatus>();
        public readonly List<aaDataStatus> Statuses = new List<aaDataStatus>();

        public static IDataProvider Load(string assemblyName, string className)
        {
            // Throws if the assembly or type is not found, because CreateInstance rejects a null
            // type. It also throws if the class is not an IDataProvider.
            return (IDataProvider)Activator.CreateInstance(Assembly.Load(assemblyName).GetType(className));
        }

        /// <summary>Pumps the UI thread's messages until the condition holds or 10 s pass.</summary>
        public static bool Pump(Func<bool> until)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!until() && DateTime.Now < end)
            {
                // DoEvents runs timer ticks and posted messages on this thread, which is where the
                // tag server delivers callbacks; the 10 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Checked one last time so that a condition met right at the deadline still counts.
            return until();
        }

        public void OnDataChange(int userData, aaVTQ vtq, ref aaDataStatus status, string description)
        {
            Changes.Add(new KeyValuePair<int, aaVTQ>(userData, vtq));
            Statuses.Add(status);
        }

        public void OnSetDataResult(int handle, ref aaDataStatus status, string description) { Results.Add(status); }

        public IData CreateIData() { return new Data(null); }
        public IData CreateIData(bool val) { return new Data(val); }
        public IData CreateIData(int val) { return new Data(val); }
        public IData CreateIData(float val) { return new Data(val); }
        public IData CreateIData(string val) { return new Data(val); }

        public IData CreateIData(object val)
        {
            // Runtime values are unwrapped by type. Boolean, integer and float keep their type,
            // and any other type is read as a string.
            IMxValue mx = val as IMxValue;
            if (mx == null) return new Data(val);
            switch (mx.GetDataType())
            {
                case MxDataType.MxBoolean: return new Data(mx.GetBoolean());
                case MxDataType.MxInteger: return new Data(mx.GetInteger());
                case MxDataType.MxFloat: return new Data(mx.GetFloat());
                default: return new Data(mx.GetString());
            }
        }
    }

    internal class Data : IData
    {
        public readonly object Value;

        public Data(object value) { Value = value; }

        public aaDataType DataType
        {
            get
            {
                // Only bool, int, float and string map to a type; anything else, null included,
                // gives None.
                return Value is bool ? aaDataType.Boolean : Value is int ? aaDataType.Integer
                    : Value is float ? aaDataType.Float : Value is string ? aaDataType.String : aaDataType.None;
            }
        }

        /// <summary>
        /// These follow Convert, so a null Value gives false, 0, 0 and an empty string.
        /// </summary>
        public bool Boolean { get { return Convert.ToBoolean(Value); } }
        public int Integer { get { return Convert.ToInt32(Value); } }
        public float Float { get { return Convert.ToSingle(Value); } }
        public string String { get { return Convert.ToString(Value); } }

        public object GetMxValue(int arrayIndex)
        {
            MxValueClass mx = new MxValueClass();
            // Any type other than bool, int and float is stored in its string form.
            if (Value is bool) mx.PutBoolean((bool)Value);
            else if (Value is int) mx.PutInteger((int)Value);
            else if (Value is float) mx.PutFloat((float)Value);
            else mx.PutString(String);
            return mx;
        }

        public override string ToString() { return String; }
    }
}
