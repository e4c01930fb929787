/*
 * Runtime conversions and comparisons for script values. QuickConvert maps a value to bool,
 * double, int, string, DateTime, TimeSpan, an enum or another numeric type, reading the value out
 * of an ExternalReference first and falling back to a default for a string that does not parse.
 * ChangeType is the entry point that the compiler's conversion nodes call. QuickCompare orders two
 * values by kind and uses QuickConvert for mixed string and number cases; when the values cannot
 * be ordered, every ordering comparison is false.
 */
using System;
using System.Globalization;

namespace ElleLix.QuickScript.Runtime
{
    /// <summary>
    /// Conversions of script values. An ExternalReference converts through its value; a missing
    /// value gives false, NaN, 0, "", Time.MinValue or a zero ElapsedTime. Numbers count as seconds
    /// where an ElapsedTime is wanted.
    /// </summary>
    public static class QuickConvert
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        private static object Unwrap(object value)
        {
            return value is ExternalReference ? ((ExternalReference)value).GetValue() : value;
        }

        /// <summary>
        /// Strings are first read as true or false in any case; other strings and values count as
        /// true when their double is nonzero and not NaN, so "2" is true while "abc" and null are
        /// false.
        /// </summary>
        public static bool ToBoolean(object value)
        {
            value = Unwrap(value);
            if (value == null)
                return false;
            if (value is bool)
                return (bool)value;
            if (value is string)
            {
                bool b;
                if (bool.TryParse((string)value, out b))
                    return b;
            }
            double d = ToDouble(value);
            return d != 0 && !double.IsNaN(d);
        }

        public static double ToDouble(object value)
        {
            value = Unwrap(value);
            if (value == null)
                return double.NaN;
            // An elapsed time counts as its seconds, so one minute thirty gives 90.
            if (value is TimeSpan)
                return ((TimeSpan)value).TotalSeconds;
            if (value is string)
            {
                double d;
                // Strings parse with the invariant culture and NumberStyles.Any, so "1,234.5"
                // gives 1234.5; a string that fails gives NaN.
                return double.TryParse((string)value, NumberStyles.Any, Invariant, out d) ? d : double.NaN;
            }
            try
            {
                return Convert.ToDouble(value, Invariant);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public static int ToInt32(object value)
        {
            double d = ToDouble(value);
            // NaN becomes 0; Convert.ToInt32 rounds to the nearest integer with halves to even, so
            // 2.5 gives 2 and 3.5 gives 4.
            return double.IsNaN(d) ? 0 : Convert.ToInt32(d);
        }

        public static string ToString(object value)
        {
            value = Unwrap(value);
            return value == null ? string.Empty : Convert.ToString(value, Invariant);
        }

        public static DateTime ToDateTime(object value)
        {
            value = Unwrap(value);
            if (value is DateTime)
                return (DateTime)value;
            DateTime time;
            if (value is string && DateTime.TryParse((string)value, Invariant, DateTimeStyles.None, out time))
                return time;
            return DateTime.MinValue;
        }

        public static TimeSpan ToTimeSpan(object value)
        {
            value = Unwrap(value);
            if (value is TimeSpan)
                return (TimeSpan)value;
            TimeSpan span;
            // Strings are read only as TimeSpan text, so "00:01:30" gives 90 seconds; a string
            // that does not parse gives TimeSpan.Zero rather than being tried as a number.
            if (value is string && TimeSpan.TryParse((string)value, Invariant, out span))
                return span;
            double d = value is string ? double.NaN : ToDouble(value);
            return double.IsNaN(d) ? TimeSpan.Zero : TimeSpan.FromSeconds(d);
        }

        /// <summary>Converts a value to the given type by the rules above.</summary>
        public static object ChangeType(object value, Type type)
        {
            // Targets of object and ExternalReference take the value as given, so a reference is
            // not unwrapped here.
            if (type == typeof(ExternalReference) || type == typeof(object))
                return value;
            value = Unwrap(value);
            if (value != null && type.IsInstanceOfType(value))
                return value;
            if (type == typeof(bool))
                return ToBoolean(value);
            if (type == typeof(string))
                return ToString(value);
            if (type == typeof(DateTime))
                return ToDateTime(value);
            if (type == typeof(TimeSpan))
                return ToTimeSpan(value);
            if (type.IsEnum)
                return Enum.ToObject(type, ToInt32(value));
            if (Binder.IsNumber(type))
                return type == typeof(double) ? ToDouble(value) : Convert.ChangeType(type == typeof(float) ? ToDouble(value) : ToInt32(value), type, Invariant);
            // Other target types get the unwrapped value unchanged.
            return value;
        }
    }

    /// <summary>
    /// Comparisons of script values: numbers compare as doubles, strings, times and elapsed times
    /// among themselves, and null only equals null.
    /// </summary>
    public static class QuickCompare
    {
        /// <summary>
        /// These overloads use plain IEEE comparison, so any comparison with NaN is false except
        /// NotEqual.
        /// </summary>
        public static bool LessThan(double left, double right) { return left < right; }
        public static bool LessThanOrEqual(double left, double right) { return left <= right; }
        public static bool GreaterThan(double left, double right) { return left > right; }
        public static bool GreaterThanOrEqual(double left, double right) { return left >= right; }
        public static bool Equal(double left, double right) { return left == right; }
        public static bool NotEqual(double left, double right) { return left != right; }

        /// <summary>
        /// A null from Compare makes the lifted comparison false, so LessThan(null, 1) and
        /// Equal(null, 1) are false; NotEqual negates Equal and so is true for values that cannot
        /// be ordered.
        /// </summary>
        public static bool LessThan(object left, object right) { int? c = Compare(left, right); return c < 0; }
        public static bool LessThanOrEqual(object left, object right) { int? c = Compare(left, right); return c <= 0; }
        public static bool GreaterThan(object left, object right) { int? c = Compare(left, right); return c > 0; }
        public static bool GreaterThanOrEqual(object left, object right) { int? c = Compare(left, right); return c >= 0; }
        public static bool Equal(object left, object right) { int? c = Compare(left, right); return c == 0; }
        public static bool NotEqual(object left, object right) { return !Equal(left, right); }

        /// <summary>Null when the values cannot be ordered (NaN, null against a value).</summary>
        private static int? Compare(object left, object right)
        {
            if (left is ExternalReference)
                left = ((ExternalReference)left).GetValue();
            if (right is ExternalReference)
                right = ((ExternalReference)right).GetValue();
            if (left == null || right == null)
                return left == right ? 0 : (int?)null;
            if (left is string && right is string)
                return string.CompareOrdinal((string)left, (string)right);
            if (left is DateTime && right is DateTime)
                return ((DateTime)left).CompareTo(right);
            if (left is TimeSpan && right is TimeSpan)
                return ((TimeSpan)left).CompareTo(right);
            // A string against a non-string compares numerically when both sides parse, so "10"
            // against 9 is greater; otherwise both are compared as invariant strings, so "abc"
            // against 5 compares "abc" with "5".
            if (left is string || right is string)
            {
                double l = QuickConvert.ToDouble(left), r = QuickConvert.ToDouble(right);
                if (double.IsNaN(l) || double.IsNaN(r))
                    return string.CompareOrdinal(QuickConvert.ToString(left), QuickConvert.ToString(right));
            }
            // Remaining pairs compare as doubles, and a side with no number, such as a DateTime
            // against a TimeSpan, gives null.
            double a = QuickConvert.ToDouble(left), b = QuickConvert.ToDouble(right);
            if (double.IsNaN(a) || double.IsNaN(b))
                return null;
            return a.CompareTo(b);
        }
    }
}
