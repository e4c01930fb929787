using System;
using System.Collections;
using System.Reflection;
using ElleLix.Scripting;

namespace ElleLix.QuickScript.Runtime
{
    /// <summary>
    /// Hosts support for external references (attributes, I/O points, other scripts, etc.).  All members are thread-safe (reentrant). 
    /// </summary>
    public class ExternalReference : IEnumerable, IConvertible
    {
        // Index of object in the name array
        public int Index;
        // The index of the element in the object. If the object is not an array, this is 0
        public int ElementIndex;
        // Interface used to retrieve/set values
        public IScriptExchange ScriptExchange;

        /// <summary>
        /// External reference with element index
        /// </summary>
        public ExternalReference(int index, int elementIndex, IScriptExchange scriptExchange)
        {
            // Index -1 means unbound; with an exchange given, the reference is bound at once under
            // a fixed name.
            Index = index;
            ElementIndex = elementIndex;
            ScriptExchange = scriptExchange;
            if (index == -1 && scriptExchange != null)
                BindTo(scriptExchange, "---.---");
        }

        /// <summary>
        /// External reference
        /// </summary>
        public ExternalReference(int index, IScriptExchange scriptExchange) : this(index, 0, scriptExchange) { }

        /// <summary>
        /// External reference
        /// </summary>
        public ExternalReference(int index) : this(index, 0, null) { }

        /// <summary>
        /// External reference in an undefined state
        /// </summary>
        public ExternalReference() : this(-1, 0, null) { }

        /// <summary>
        /// Returns the element in the string array at the index passed in 
        /// </summary>
        public object this[int index]
        {
            get
            {
                // Index below 0 means unbound, and every member then returns a neutral value
                // (null, false, NaN, "", zero, an empty array) without touching ScriptExchange.
                if (Index < 0)
                    return null;
                Array array = ScriptExchange.GetStringArray(Index);
                // Script indices start at 1: index 1 reads slot 0, and 0 or anything past the end
                // gives null.
                int i = index - 1;      //Scripting index starts at 1
                return (array != null && (i >= 0 && i < array.Length))
                     ? array.GetValue(i) : null;
            }
        }

        /// <summary>
        /// Return or set the value for this object
        /// </summary>
        public object Value
        {
            get { return GetValue(); }
            set {
                if (Index < 0)
                    return;
                // Assigning through Value always writes good quality.
                ScriptExchange.Set(Index, value, DataQuality.DataQualityGood);
            }
        }

        /// <summary>
        /// Return or set the quality of this object
        /// </summary>
        public DataQuality Quality
        {
            get { 
                if(Index < 0)
                    return DataQuality.Unknown;
                return ScriptExchange.GetQuality(Index); 
            }
        }

        /// <summary>
        /// Return an enumerator over the contents of this object
        /// </summary>
        public IEnumerator GetEnumerator() { 
            if (Index < 0)
                return new ArrayList().GetEnumerator();
            return ScriptExchange.GetEnumerator(Index); 
        }

        /// <summary>
        /// Return the value of this object as an object
        /// </summary>
        public object GetValue() 
        { 
            if(Index < 0)
                return null;
            // ElementIndex 0 means the whole object; above 0 it picks a single array element.
            if (ElementIndex > 0)
                return ScriptExchange.GetValueElement(Index, ElementIndex);
            return ScriptExchange.GetValue(Index);
        }

        /// <summary>
        /// Makes this object have value and quality.
        /// </summary>
        public void SetValue(object value, DataQuality quality)
        {
            if (Index < 0)
                return;
            
            // Element writes pass only the value, so the quality argument is dropped here.
            if (ElementIndex > 0)
            {
                ScriptExchange.SetElement(Index, ElementIndex, value);
                return;
            }
            
            // Assigning one reference to another passes the source's binding index, not its
            // current value.
            if (value is ExternalReference)
            {
                ScriptExchange.Set(Index, (value as ExternalReference).Index);
                return;
            }
            
            ScriptExchange.Set(Index, value, quality);
        }

        /// <summary>
        /// Makes this object have value, timestamp, and quality.
        /// </summary>
        public void SetValue(object value, DateTime timestamp, DataQuality quality)
        {
            // This overload ignores ElementIndex and always writes the whole object.
            if (Index < 0)
                return;
            if (value is ExternalReference)
            {
                ScriptExchange.Set(Index, (value as ExternalReference).Index, timestamp);
                return;
            }
            ScriptExchange.Set(Index, value, timestamp, quality);
        }

        /// <summary>
        /// Bind name
        /// </summary>
        public void BindTo(IScriptExchange scriptExchange, string referenceName)
        {
            // A null name leaves both the exchange and the index unchanged.
            if (referenceName == null)
                return;
            ScriptExchange = scriptExchange;
            // The current index goes to the exchange with the name, and the exchange returns the
            // index that becomes current.
            Index = scriptExchange.BindTo(Index, referenceName);
        }

        /// <summary>
        /// Unbind
        /// </summary>
        void Unbind()
        {
            // Passes a null name to release the binding, then marks this reference unbound.
            if (Index >= 0)
            {
                ScriptExchange.BindTo(Index, null);
                Index = -1;
            }
        }

        /// <summary>
        /// Return this object as a bool
        /// </summary>
        public static implicit operator bool(ExternalReference er)
        {
            if (er.Index < 0)
                return false;
            return er.ElementIndex != 0 ? er.ScriptExchange.GetBooleanElement(er.Index, er.ElementIndex) 
                : er.ScriptExchange.GetBoolean(er.Index);
        }

        /// <summary>
        /// Return this object as a double
        /// </summary>
        public static implicit operator double(ExternalReference er)
        {
            if (er.Index < 0)
                return Double.NaN;
            return er.ElementIndex != 0 ? er.ScriptExchange.GetDoubleElement(er.Index, er.ElementIndex) 
                : er.ScriptExchange.GetDouble(er.Index);
        }

        /// <summary>
        /// Return this object as a string
        /// </summary>
        public static implicit operator string(ExternalReference er)
        {
            if (er.Index < 0)
                return "";
            return er.ElementIndex != 0 ? er.ScriptExchange.GetStringElement(er.Index, er.ElementIndex) 
                : er.ScriptExchange.GetString(er.Index);
        }

        /// <summary>
        /// Return this object as an elapsed time
        /// </summary>
        public static implicit operator TimeSpan(ExternalReference er)
        {
            if (er.Index < 0)
                return TimeSpan.Zero;
            return (er.ElementIndex != 0) ? er.ScriptExchange.GetElapsedTimeElement(er.Index, er.ElementIndex) 
                : er.ScriptExchange.GetElapsedTime(er.Index);
        }

        /// <summary>
        /// Return this object as a time
        /// </summary>
        public static implicit operator DateTime(ExternalReference er)
        {
            if (er.Index < 0)
                return DateTime.MinValue;
            
            if (er.ElementIndex != 0)
                return er.ScriptExchange.GetTimeElement(er.Index, er.ElementIndex);
            return er.ScriptExchange.GetTime(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of bools
        /// </summary>
        public static implicit operator bool[](ExternalReference er)
        {
            if (er.Index < 0)
                return new bool[0];
            return er.ScriptExchange.GetBooleanArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of ints
        /// </summary>
        public static implicit operator int[](ExternalReference er)
        {
            if (er.Index < 0)
                return new int[0];
            return er.ScriptExchange.GetIntArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of floats
        /// </summary>
        public static implicit operator float[](ExternalReference er)
        {
            if (er.Index < 0)
                return new float[0];
            return er.ScriptExchange.GetFloatArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of doubles
        /// </summary>
        public static implicit operator double[](ExternalReference er)
        {
            if (er.Index < 0)
                return new double[0];
            return er.ScriptExchange.GetDoubleArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of strings
        /// </summary>
        public static implicit operator string[](ExternalReference er)
        {
            if (er.Index < 0)
                return new string[0];
            return er.ScriptExchange.GetStringArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of times
        /// </summary>
        public static implicit operator DateTime[](ExternalReference er) 
        {
            if (er.Index < 0)
                return new DateTime[0];
            return er.ScriptExchange.GetTimeArray(er.Index); 
        }

        /// <summary>
        //// Return this object as an array of elapsed times
        /// </summary>
        public static implicit operator TimeSpan[](ExternalReference er) 
        {
            if (er.Index < 0)
                return new TimeSpan[0];
            return er.ScriptExchange.GetElapsedTimeArray(er.Index); 
        }

        #region IConvertible members

        /// <summary>
        /// The reference reports itself as a string to IConvertible callers, while the numeric
        /// conversions go through the double value.
        /// </summary>
        public TypeCode GetTypeCode()   { return TypeCode.String; }
        public bool     ToBoolean(IFormatProvider provider)     { return this; /* implicit */ }
        /// <summary>
        /// Going through int truncates the fraction first, so 3.7 becomes 3 before the range check.
        /// </summary>
        public byte     ToByte(IFormatProvider provider)        { return Convert.ToByte((int)(double)this); }
        public char     ToChar(IFormatProvider provider)        { return Convert.ToChar((int)(double)this); }
        public sbyte    ToSByte(IFormatProvider provider)       { return Convert.ToSByte((int)(double)this); }
        public DateTime ToDateTime(IFormatProvider provider)    { return this; /* implicit */ }
        public decimal  ToDecimal(IFormatProvider provider)     { return (Decimal)(double)this; }
        public float    ToSingle(IFormatProvider provider)      { return (float)(double)this; }
        public double   ToDouble(IFormatProvider provider)      { return this; /* implicit */ }
        public short    ToInt16(IFormatProvider provider)       { return Convert.ToInt16((int)(double)this); }
        public int      ToInt32(IFormatProvider provider)       { return (int)(double)this; }

        /// <summary>
        /// Convert.ToInt64 rounds to nearest rather than truncating, so 2.5 gives 2 and 3.5 gives
        /// 4. NaN, as from an unbound reference, maps to 0.
        /// </summary>
        public long ToInt64(IFormatProvider provider){
            double dbl = this; /* implicit */
            return Double.IsNaN(dbl) ? 0 : Convert.ToInt64(dbl);
        }

        public ushort ToUInt16(IFormatProvider provider) { return Convert.ToUInt16((int)(double)this); }
        public uint ToUInt32(IFormatProvider provider){
            double dbl = this; /* implicit */
            return Double.IsNaN(dbl) ? 0 : Convert.ToUInt32(dbl);
        }

        public ulong ToUInt64(IFormatProvider provider){
            double dbl = this; /* implicit */
            return Double.IsNaN(dbl) ? 0 : Convert.ToUInt64(dbl);
        }
        public string ToString(IFormatProvider provider)    { return this; /* implicit */ }
        /// <summary>
        /// Always returns null, whatever type is asked for.
        /// </summary>
        public object ToType(Type type, IFormatProvider provider) { return null; }
        #endregion  // IConvertible members

        /// <summary>
        /// Return a string rep of this object
        /// </summary>
        public override string ToString()   { return Index >= 0 ? (string)this /* implicit */ : ""; }

        /// <summary>
        /// Unbind the object
        /// </summary>
        public static void Unbind(object o)
        {
            // An array is taken to hold only ExternalReference items; any other element type
            // throws in the cast.
            if (o is ExternalReference)
                (o as ExternalReference).Unbind();
            else if (o is Array)
                foreach (ExternalReference er in (o as Array))
                    er.Unbind();
        }

        /// <summary>
        /// Reads the public ScriptExchange field declared on the object's base type, then installs
        /// references in all fields.
        /// </summary>
        public static void EnableDebugSupport(object o)
        {
            IScriptExchange scriptExchange = (IScriptExchange)o.GetType().BaseType
                .GetField("ScriptExchange", BindingFlags.Instance | BindingFlags.Public)
                .GetValue(o);
            EnableDebugSupport(o, scriptExchange);
        }

        /// <summary>
        /// Every public field typed as a subclass of ExternalReferenceDebug or ExternalReference is
        /// replaced by a new instance made with that subclass's parameterless constructor.
        /// </summary>
        static void EnableDebugSupport(object o, IScriptExchange scriptExchange)
        {
            foreach (FieldInfo fi in o.GetType().GetFields())
            {
                Type type = fi.FieldType;
                Type baseType = type.BaseType;
                if (baseType == typeof(ExternalReferenceDebug) || baseType == typeof(ExternalReference))
                {
                    ConstructorInfo ci = type.GetConstructor(new Type[0]);
                    ExternalReference er = (ExternalReference)ci.Invoke(new object[0]);
                    fi.SetValue(o, er);
                    // For debug subclasses the binding index is parsed from the type name after
                    // its first character; a name without a number there throws.
                    if (baseType == typeof(ExternalReferenceDebug))
                        er.Index = int.Parse(type.Name.Substring(1)); // Remove the one-character prefix
                    else
                    {
                        // A plain ExternalReference subclass is a group: its own fields are filled
                        // recursively, and it stays unbound itself.
                        EnableDebugSupport(er, scriptExchange);
                        er.Index = -1;
                    }
                    er.ScriptExchange = scriptExchange;
                }
            }
        }
    }

    public class ExternalReferenceDebug : ExternalReference
    {
        public ExternalReferenceDebug() { }
    }
}
