using System;
using System.Globalization;
using System.Runtime.InteropServices;
using ElleLix.Core;
using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// What every graphic of the process shares: the subscription manager a host sets up for all
    /// of them, and the quality status display settings.
    /// </summary>
    internal static class aaGlobalGraphicData
    {
        /// <summary>Set by the host; a runtime container without one creates its own.</summary>
        internal static aaDataSubscriptionManager m_subscriptionManager;

        private static GlobalQualityStatusInfo s_qualityStatusInfo;

        internal static GlobalQualityStatusInfo QualityStatusInfo
        {
            get
            {
                if (s_qualityStatusInfo == null)
                {
                    s_qualityStatusInfo = new GlobalQualityStatusInfo();
                }
                return s_qualityStatusInfo;
            }
        }
    }

    /// <summary>Quality of a data value (OPC) as scripts see it, and back.</summary>
    internal static class aaScriptQualityConverter
    {
        internal static DataQuality ScriptingQuality(aaQuality quality)
        {
            return aaExpression.ToDataQuality(quality);
        }

        internal static aaDataQuality ScriptingQualityToDataQuality(DataQuality quality)
        {
            switch (quality)
            {
                case DataQuality.Good: return aaDataQuality.Good;
                case DataQuality.Bad:
                case DataQuality.NotUsable: return aaDataQuality.Bad;
                default: return aaDataQuality.Unknown;
            }
        }
    }

    /// <summary>Time limits of the data values.</summary>
    internal static class aaTimeConverter
    {
        /// <summary>The earliest time a value may carry: the start of the file-time epoch.</summary>
        internal static readonly DateTime MIN_DATETIME = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>The .NET type of each data type.</summary>
    internal static class aaDataTypeHelper
    {
        internal static Type DataTypeToDotNetType(aaDataType dataType)
        {
            switch (dataType)
            {
                case aaDataType.Boolean:
                case aaDataType.Discrete: return typeof(bool);
                case aaDataType.Integer: return typeof(int);
                case aaDataType.Float: return typeof(float);
                case aaDataType.Double: return typeof(double);
                case aaDataType.String: return typeof(string);
                case aaDataType.Time: return typeof(DateTime);
                case aaDataType.ElapsedTime: return typeof(TimeSpan);
                case aaDataType.DINTArray: return typeof(int[]);
                default: return typeof(object);
            }
        }
    }

    /// <summary>
    /// Values of the list controls: typed from text by the message-exchange data type,
    /// compared by value, and formatted for display.
    /// </summary>
    internal static class aaWinCCTypeConverter
    {
        /// <summary>Equal when both are null, or equal once converted to a common type.</summary>
        internal static bool CompareDotNetValues(object left, object right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            if (left.Equals(right))
            {
                return true;
            }
            try
            {
                if (left is string || right is string)
                {
                    return string.Equals(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
                }
                if (left is IConvertible && right is IConvertible)
                {
                    return Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>The text as a value of the data type; text that does not convert stays text.</summary>
        internal static object ConvertFromString(string value, MxDataType dataType)
        {
            CultureInfo culture = aaData.UserDefaultCultureInfo;
            try
            {
                switch (dataType)
                {
                    case MxDataType.MxBoolean: return bool.Parse(value);
                    case MxDataType.MxInteger:
                    case MxDataType.MxEnum: return int.Parse(value, NumberStyles.Integer, culture);
                    case MxDataType.MxFloat: return float.Parse(value, NumberStyles.Float, culture);
                    case MxDataType.MxDouble: return double.Parse(value, NumberStyles.Float, culture);
                    case MxDataType.MxTime: return DateTime.Parse(value, culture);
                    case MxDataType.MxElapsedTime: return TimeSpan.Parse(value, culture);
                    default: return value;
                }
            }
            catch (FormatException)
            {
                return value;
            }
        }

        /// <summary>The value as text, through the format when one is given and the value takes it.</summary>
        internal static string FormatValue(object value, string format)
        {
            if (value == null)
            {
                return string.Empty;
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null && !string.IsNullOrEmpty(format))
            {
                try
                {
                    return formattable.ToString(format, aaData.UserDefaultCultureInfo);
                }
                catch (FormatException)
                {
                }
            }
            return formattable != null ? formattable.ToString(null, aaData.UserDefaultCultureInfo) : value.ToString();
        }

        /// <summary>Frees a value object of the message-exchange runtime.</summary>
        internal static void ReleaseMxValueObject(IMxValueLocale value)
        {
            if (value == null)
            {
                return;
            }
            value.FreeLocaleObject();
            if (Marshal.IsComObject(value))
            {
                Marshal.ReleaseComObject(value);
            }
        }
    }

    /// <summary>OPC quality states, in the quality word's status bits.</summary>
    internal enum aaOpcQualityType : short
    {
        Bad = 0x00,
        Uncertain = 0x40,
        Good = 0xC0,
    }

    /// <summary>Sub-status of a quality, the data status category it maps to.</summary>
    internal enum aaOpcQualitySubStatusType
    {
        NonSpecific = aaDataStatusCategory.Unspecified,
    }

    /// <summary>Run-time notifications a hosted control may take.</summary>
    public interface IRuntimeEvents
    {
        /// <summary>The object that owns the graphic changed.</summary>
        void OnOwningObjectChange(string owningObject);
    }

    /// <summary>
    /// An expression bound to a property of an embedded client control; its references are
    /// substituted with the control's own settings, not by the tag substitution of the graphic.
    /// </summary>
    internal class WKCCExpression : aaExpression
    {
        internal WKCCExpression(string expressionString)
        {
            ExpressionString = expressionString;
        }
    }
}
