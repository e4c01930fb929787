/*
 * Turns numbers and dates into display text. A format name is first looked up, ignoring case,
 * among the named formats and mapped to a .NET format string. Anything not found is passed to
 * ToString as a format string in its own right. A null culture means the current culture.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Formats the values a text shows by its text format: a .NET format string ("0.00",
    /// "#,##0", "yyyy-MM-dd") or one of the named formats ("Fixed", "Short Date", ...).
    /// </summary>
    internal static class aaNumericFormatting
    {
        private static readonly Dictionary<string, string> s_numberFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "General Number", "G" },
            { "Currency", "C" },
            { "Fixed", "F2" },
            { "Standard", "N2" },
            { "Percent", "P2" },
            { "Scientific", "E2" },
        };

        private static readonly Dictionary<string, string> s_dateFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "General Date", "G" },
            { "Long Date", "D" },
            { "Medium Date", "dd-MMM-yy" },
            { "Short Date", "d" },
            { "Long Time", "T" },
            { "Medium Time", "hh:mm tt" },
            { "Short Time", "HH:mm" },
        };

        public static string FormatNumber(double value, string format, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(format))
                return value.ToString(culture);
            string named;
            // The lookup ignores case, so "fixed" maps to F2, and 3.14159 shows as 3.14.
            if (s_numberFormats.TryGetValue(format, out named))
                return value.ToString(named, culture);
            if (string.Equals(format, "Yes/No", StringComparison.OrdinalIgnoreCase))
                return value != 0 ? "Yes" : "No";
            if (string.Equals(format, "True/False", StringComparison.OrdinalIgnoreCase))
                return value != 0 ? "True" : "False";
            if (string.Equals(format, "On/Off", StringComparison.OrdinalIgnoreCase))
                return value != 0 ? "On" : "Off";
            // An unknown name is used as a custom format; for example, "#,##0" turns 1234.56 into
            // 1,235 under the invariant culture. An invalid format string throws FormatException.
            return value.ToString(format, culture);
        }

        public static string FormatDateTime(DateTime value, string format, CultureInfo culture)
        {
            culture = culture ?? CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(format))
                return value.ToString(culture);
            string named;
            // Short Time uses a 24-hour clock, while Medium Time uses a 12-hour clock with the
            // culture's AM/PM designator.
            if (s_dateFormats.TryGetValue(format, out named))
                return value.ToString(named, culture);
            return value.ToString(format, culture);
        }
    }
}
