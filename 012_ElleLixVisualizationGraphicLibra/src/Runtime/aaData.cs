/*
 * Holds one runtime data value as a .NET object together with an aaDataType, and converts it
 * between the forms the runtime uses. The constructors and the Value setter infer the type from
 * .NET values, from message-exchange (MX) values and from other IData providers; an MX array
 * becomes an object array. Getters such as Boolean, Integer, Double and String convert the stored
 * value on demand, using the user's culture for text and falling back where parsing fails.
 * GetMxValue goes the other way, using the invariant culture. The culture lives in one static
 * field shared by all instances and is refreshed only by OSCultureChanged.
 */
using System;
using System.Globalization;
using ElleLix.QuickScript.Runtime;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// An enumeration value as a data provider delivers it: ordinal and name.
    /// </summary>
    public class aaCustomEnum : CustomEnum
    {
        public aaCustomEnum(int ordinal, string name)
            : base(ordinal, name)
        {
        }
    }

    /// <summary>
    /// A data value of the runtime: the value a data provider delivers and an expression yields,
    /// with its type and the conversions the animations read it through. Conversions use the
    /// user's culture for text, as the values are shown to and typed by the user.
    /// </summary>
    public class aaData : IData, IDisposable
    {
        /// <summary>
        /// Taken from the current culture when the type is initialised; OSCultureChanged replaces
        /// it.
        /// </summary>
        private static CultureInfo s_userCulture = CultureInfo.CurrentCulture;

        private object m_value;
        private aaDataType m_dataType;

        public aaData()
        {
            // An instance built this way is empty: IsEmpty is true.
            m_dataType = aaDataType.None;
        }

        public aaData(bool value) { Set(value, aaDataType.Boolean); }
        public aaData(int value) { Set(value, aaDataType.Integer); }
        public aaData(float value) { Set(value, aaDataType.Float); }
        public aaData(double value) { Set(value, aaDataType.Double); }
        /// <summary>
        /// A null string is stored as the empty string, so a String value is never null.
        /// </summary>
        public aaData(string value) { Set(value ?? string.Empty, aaDataType.String); }
        public aaData(DateTime value) { Set(value, aaDataType.Time); }
        public aaData(TimeSpan value) { Set(value, aaDataType.ElapsedTime); }
        /// <summary>
        /// An enumeration is stored as its ordinal with type Integer; a null enumeration becomes 0.
        /// </summary>
        public aaData(aaCustomEnum value) { Set(value == null ? 0 : value.Ordinal, aaDataType.Integer); }

        public aaData(object value)
        {
            // Goes through the Value setter, which infers the type.
            Value = value;
        }

        /// <summary>A value of the message-exchange runtime, read through its type.</summary>
        public aaData(ElleLix.Core.IMxValueLocale value)
        {
            SetFromMx(value);
        }

        private void SetFromMx(ElleLix.Core.IMxValue value)
        {
            // A null MX value gives an empty None value.
            if (value == null)
            {
                Set(null, aaDataType.None);
                return;
            }
            // Only an MxValueClass instance is asked for a dimension size; for any other value the
            // size stays 0 and the value is read as a scalar.
            ElleLix.Core.MxValueClass array = value as ElleLix.Core.MxValueClass;
            int size = 0;
            if (array != null) array.GetDimensionSize(out size);
            if (size > 0)
            {
                // An array attribute stays an array of its elements' values (1-based in MX).
                object[] elements = new object[size];
                for (int i = 0; i < size; i++)
                {
                    ElleLix.Core.MxValueClass element = new ElleLix.Core.MxValueClass();
                    // MX elements are 1-based: a 3-element array reads MX elements 1 to 3 into
                    // slots 0 to 2.
                    array.GetElement(i + 1, element);
                    // Each element is converted recursively and only its raw value is kept, not
                    // its type.
                    elements[i] = new aaData(element).Value;
                }
                // Every array is typed DINTArray, whatever its element types.
                Set(elements, aaDataType.DINTArray);
                return;
            }
            switch (value.GetDataType())
            {
                case ElleLix.Core.MxDataType.MxBoolean: Set(value.GetBoolean(), aaDataType.Boolean); break;
                case ElleLix.Core.MxDataType.MxInteger:
                // An MX enumeration is kept as its integer.
                case ElleLix.Core.MxDataType.MxEnum: Set(value.GetInteger(), aaDataType.Integer); break;
                case ElleLix.Core.MxDataType.MxFloat: Set(value.GetFloat(), aaDataType.Float); break;
                case ElleLix.Core.MxDataType.MxDouble: Set(value.GetDouble(), aaDataType.Double); break;
                case ElleLix.Core.MxDataType.MxNoData:
                case ElleLix.Core.MxDataType.MxUnknown: Set(null, aaDataType.None); break;
                // Every other MX type is read as a string.
                default: Set(value.GetString(), aaDataType.String); break;
            }
        }

        /// <summary>A copy of any provider's value, read through its type.</summary>
        public aaData(IData source)
        {
            // Another aaData is copied through Copy, so its array is cloned and its time stamp
            // taken. A null source sets nothing.
            aaData data = source as aaData;
            if (data != null)
            {
                Copy(data);
            }
            else if (source != null)
            {
                switch (source.DataType)
                {
                    case aaDataType.Boolean:
                    case aaDataType.Discrete: Set(source.Boolean, aaDataType.Boolean); break;
                    case aaDataType.Integer: Set(source.Integer, aaDataType.Integer); break;
                    case aaDataType.Float:
                    // A Double source is read through Float, which narrows it to single precision.
                    case aaDataType.Double: Set(source.Float, aaDataType.Float); break;
                    case aaDataType.String: Set(source.String, aaDataType.String); break;
                    // Other types go through the source's MX value, which the Value setter reads
                    // via SetFromMx.
                    default: Value = source.GetMxValue(0); break;
                }
            }
        }

        private void Set(object value, aaDataType type)
        {
            m_value = value;
            m_dataType = type;
        }

        /// <summary>Culture used to read and write values as text.</summary>
        public static CultureInfo UserDefaultCultureInfo
        {
            get { return s_userCulture; }
        }

        /// <summary>Takes up a change of the user's culture.</summary>
        public static void OSCultureChanged()
        {
            // The cached culture data is cleared first, so re-reading CurrentCulture reflects the
            // changed settings.
            CultureInfo.CurrentCulture.ClearCachedData();
            s_userCulture = CultureInfo.CurrentCulture;
        }

        public aaDataType DataType
        {
            get { return m_dataType; }
        }

        /// <summary>The value as stored; setting it takes the type from the value.</summary>
        public object Value
        {
            get { return m_value; }
            set
            {
                if (value is ElleLix.Core.IMxValue)
                {
                    SetFromMx((ElleLix.Core.IMxValue)value);
                    return;
                }
                m_value = value;
                // A value of a type TypeOf does not know is kept, but with type None, so IsEmpty
                // reports it as empty.
                m_dataType = TypeOf(value);
                if (value is aaCustomEnum)
                {
                    // The type is inferred from the enumeration itself, but its ordinal is what is
                    // stored.
                    m_value = ((aaCustomEnum)value).Ordinal;
                }
            }
        }

        public bool IsEmpty
        {
            get { return m_value == null || m_dataType == aaDataType.None; }
        }

        public DateTime TimeStamp { get; set; }

        /// <summary>True while another owner keeps this value, so the manager must not dispose it.</summary>
        public bool IsCachedValue { get; set; }

        /// <summary>Id of the write that produced this value, 0 when none.</summary>
        public uint OutstandingWriteID { get; set; }

        public bool Boolean
        {
            get
            {
                // Text "true" or "false" parses directly; other text is read as a number, so "2.5"
                // gives true and "0" false, and non-numeric text throws FormatException from
                // Double.
                if (m_value is bool) return (bool)m_value;
                if (m_value is string)
                {
                    bool b;
                    if (bool.TryParse((string)m_value, out b)) return b;
                    return Double != 0;
                }
                // Times, durations and null cannot become a boolean and throw.
                if (m_value is DateTime || m_value is TimeSpan || m_value == null) throw new InvalidCastException();
                return Convert.ToDouble(m_value, s_userCulture) != 0;
            }
        }

        public int Integer
        {
            get
            {
                if (m_value is bool) return (bool)m_value ? 1 : 0;
                // Math.Round rounds halves to even, so "2.5" gives 2 and "3.5" gives 4.
                if (m_value is string) return Convert.ToInt32(Math.Round(Double));
                if (m_value is double || m_value is float) return Convert.ToInt32(Math.Round(Convert.ToDouble(m_value)));
                // Anything else goes through Convert, and a long or uint beyond the int range
                // throws OverflowException.
                return Convert.ToInt32(m_value, s_userCulture);
            }
        }

        public float Float
        {
            get { return (float)Double; }
        }

        public double Double
        {
            get
            {
                if (m_value is bool) return (bool)m_value ? 1 : 0;
                // A duration converts to total seconds: 1 minute 30 seconds gives 90.
                if (m_value is TimeSpan) return ((TimeSpan)m_value).TotalSeconds;
                if (m_value is string)
                {
                    double d;
                    // The user's culture is tried first and the invariant culture second. In a
                    // comma-decimal culture "1,5" parses directly; "1.5" fails there, because
                    // NumberStyles.Float allows no group separator, and then parses as 1.5
                    // invariantly. Text valid in neither throws FormatException.
                    if (double.TryParse((string)m_value, NumberStyles.Float, s_userCulture, out d)) return d;
                    return double.Parse((string)m_value, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                if (m_value == null) throw new InvalidCastException();
                return Convert.ToDouble(m_value, s_userCulture);
            }
        }

        public string String
        {
            get
            {
                // A null value reads as the empty string rather than throwing.
                if (m_value == null) return string.Empty;
                // Numbers and dates are formatted in the user's culture, e.g. 1.5 shows as "1,5"
                // in a comma-decimal culture.
                if (m_value is IFormattable) return ((IFormattable)m_value).ToString(null, s_userCulture);
                return m_value.ToString();
            }
        }

        public DateTime Time
        {
            get
            {
                if (m_value is DateTime) return (DateTime)m_value;
                if (m_value is string) return DateTime.Parse((string)m_value, s_userCulture);
                return Convert.ToDateTime(m_value, s_userCulture);
            }
            // Setting a time also sets the type to Time.
            set { Set(value, aaDataType.Time); }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                if (m_value is TimeSpan) return (TimeSpan)m_value;
                if (m_value is string) return TimeSpan.Parse((string)m_value, s_userCulture);
                // A number converts as seconds: 90 gives 1 minute 30 seconds.
                return TimeSpan.FromSeconds(Double);
            }
        }

        public Array Array
        {
            get { return m_value as Array; }
        }

        public int ArraySize
        {
            // Zero for any value that is not an array.
            get { return m_value is Array ? ((Array)m_value).Length : 0; }
        }

        public object GetArrayElement(int index)
        {
            Array array = m_value as Array;
            // Indexed from 0, unlike GetMxValue; an index out of range throws
            // IndexOutOfRangeException.
            return array != null ? array.GetValue(index) : null;
        }

        /// <summary>
        /// The value as the message-exchange runtime takes it; an index above zero picks that
        /// element (counted from 1) of an array.
        /// </summary>
        public object GetMxValue(int arrayIndex)
        {
            object value = m_value;
            Array array = m_value as Array;
            // Only an index from 1 to the array's length picks an element: index 3 of a 5-element
            // array reads slot 2. For any other index the whole value is converted.
            if (array != null && arrayIndex > 0 && arrayIndex <= array.Length)
            {
                value = array.GetValue(arrayIndex - 1);
            }
            ElleLix.Core.MxValueClass mx = new ElleLix.Core.MxValueClass();
            if (value is bool) mx.PutBoolean((bool)value);
            else if (value is int || value is short || value is byte) mx.PutInteger(Convert.ToInt32(value));
            else if (value is float) mx.PutFloat((float)value);
            else if (value is double || value is decimal || value is long) mx.PutDouble(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (value != null) mx.PutString(value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString());
            return mx;
        }

        /// <summary>The value converted to the .NET type of the given data type.</summary>
        public object GetValueBasedOnType(aaDataType type)
        {
            // Each case reads through the matching conversion getter, so it throws as that getter
            // does; other types return the stored value unconverted.
            switch (type)
            {
                case aaDataType.Boolean:
                case aaDataType.Discrete: return Boolean;
                case aaDataType.Integer: return Integer;
                case aaDataType.Float: return Float;
                case aaDataType.Double: return Double;
                case aaDataType.String: return String;
                case aaDataType.Time: return Time;
                case aaDataType.ElapsedTime: return ElapsedTime;
                default: return m_value;
            }
        }

        public static object GetDefaultValueBasedOnType(aaDataType type)
        {
            switch (type)
            {
                case aaDataType.Boolean:
                case aaDataType.Discrete: return false;
                case aaDataType.Integer: return 0;
                case aaDataType.Float: return 0f;
                case aaDataType.Double: return 0d;
                case aaDataType.String: return string.Empty;
                case aaDataType.Time: return DateTime.MinValue;
                case aaDataType.ElapsedTime: return TimeSpan.Zero;
                default: return null;
            }
        }

        public static aaDataType TypeOf(object value)
        {
            if (value == null) return aaDataType.None;
            if (value is bool) return aaDataType.Boolean;
            // long and uint also count as Integer, although the Integer getter narrows them to
            // int.
            if (value is int || value is short || value is byte || value is long || value is uint || value is aaCustomEnum) return aaDataType.Integer;
            if (value is float) return aaDataType.Float;
            if (value is double || value is decimal) return aaDataType.Double;
            if (value is string) return aaDataType.String;
            if (value is DateTime) return aaDataType.Time;
            if (value is TimeSpan) return aaDataType.ElapsedTime;
            // Any array is typed DINTArray; unknown types give None.
            if (value is int[] || value is DateTime[] || value is Array) return aaDataType.DINTArray;
            return aaDataType.None;
        }

        /// <summary>Takes the value, type and time stamp of another value.</summary>
        public void Copy(aaData source)
        {
            if (source == null)
            {
                Set(null, aaDataType.None);
                return;
            }
            // Arrays are cloned so the copy does not share the array, but the clone is shallow.
            // IsCachedValue and OutstandingWriteID are not copied.
            m_value = source.m_value is Array ? ((Array)source.m_value).Clone() : source.m_value;
            m_dataType = source.m_dataType;
            TimeStamp = source.TimeStamp;
        }

        public aaData Clone()
        {
            aaData copy = new aaData();
            copy.Copy(this);
            return copy;
        }

        /// <summary>Same type and equal value.</summary>
        public bool ValueEquals(aaData other)
        {
            if (other == null) return false;
            if (m_dataType != other.m_dataType) return false;
            // Values of different types never match, so integer 1 and double 1.0 are unequal.
            // Arrays compare by reference.
            return object.Equals(m_value, other.m_value);
        }

        public void Dispose()
        {
            // Only the value is dropped; the data type stays as it was.
            m_value = null;
        }

        public override string ToString()
        {
            return String;
        }
    }
}
