/*
 * Wraps single conversion strategies behind IaaTypeConversion. Each one reports the type it
 * handles through SupportedType and does the work in Convert. The strategies are a TypeConverter,
 * IConvertible through Convert.ChangeType, ToString, a reflected cast operator, Color to and from
 * its ARGB int, and int to enum. Each returns its input unchanged when it cannot convert, so
 * callers get the original object back instead of an exception.
 */
using System;
using System.Collections;
using System.Reflection;

namespace ElleLix.Visualization.GraphicLibrary
{

    #region Private type conversion classes.

    /// <summary>
    /// m_bConvertTo picks the direction. When true, ConvertTo turns a value into m_type. When
    /// false, ConvertFrom parses a value into the converter's own type, and m_type only names the
    /// source type.
    /// </summary>
    class aaTypeConverterConversion : IaaTypeConversion
    {
        public System.Type m_type;
        public System.ComponentModel.TypeConverter m_converter;
        public bool m_bConvertTo = true;
        public aaTypeConverterConversion(System.Type type, System.ComponentModel.TypeConverter converter, bool convertTo)
        {
            m_type = type;
            m_converter = converter;
            m_bConvertTo = convertTo;
        }

        public Type SupportedType { get { return m_type; } }

        public object Convert(object objValue)
        {
            if (objValue != null)
            {
                // A converter exception is swallowed so that the return below hands back the
                // original value; a null input skips the converter entirely.
                try
                {
                    return m_bConvertTo ? m_converter.ConvertTo(objValue, m_type) : m_converter.ConvertFrom(objValue);
                }
                catch
                {
                }
            }
            return objValue;
        }
    }

    class aaIConvertibleConversion : IaaTypeConversion
    {
        public System.Type m_type;
        public aaIConvertibleConversion(System.Type type)
        {
            m_type = type;
        }

        public Type SupportedType { get { return m_type; } }

        public object Convert(object objValue)
        {
            if (objValue != null)
            {
                try
                {
                    // ChangeType throws when the value is not IConvertible or cannot reach m_type,
                    // and that case falls through to return the input.
                    return System.Convert.ChangeType(objValue, m_type);
                }
                catch
                {
                }
            }
            return objValue;
        }
    }

    class aaToStringConversion : IaaTypeConversion
    {
        public Type SupportedType { get { return typeof(string); } }

        public object Convert(object objValue)
        {
            if (objValue != null)
            {
                try
                {
                    return objValue.ToString();
                }
                catch
                {
                }
            }
            return objValue;
        }
    }

    class aaCastConversion : IaaTypeConversion
    {
        MethodInfo m_methodOperator;
        System.Type m_type;
        public aaCastConversion(MethodInfo mi, System.Type type)
        {
            m_methodOperator = mi;
            m_type = type;
        }

        public System.Type SupportedType { get { return m_type; } }
        public object Convert(object objValue)
        {
            // Unlike the other strategies there is no null check, so null reaches the static
            // operator as its one argument; if the operator throws, the input comes back.
            try
            {
                return m_methodOperator.Invoke(null, new object[] {objValue});
            }
            catch
            {
            }
            return objValue;
        }
    }
    #endregion

    #region Specific Type Converted Classes

    class aaColorToIntConversion : IaaTypeConversion
    {
        public System.Type SupportedType { get { return typeof(int); } }
        public object Convert(object objValue)
        {
            // ToArgb packs alpha, red, green and blue into one int, which aaIntToColorConversion
            // reverses with FromArgb.
            if (objValue is System.Drawing.Color)
                return ((System.Drawing.Color)objValue).ToArgb();
            return objValue;
        }
    }

    class aaIntToColorConversion : IaaTypeConversion
    {
        /// <summary>
        /// SupportedType is int because this strategy is registered as a conversion from int, and
        /// that map is keyed by the source type.
        /// </summary>
        public System.Type SupportedType { get { return typeof(int); } }
        public object Convert(object objValue)
        {
            if (objValue is int)
                return System.Drawing.Color.FromArgb((int) objValue);
            return objValue;
        }
    }

    class aaEnumConversionBase
    {
        protected System.Type m_typeEnum;
        /// <summary>
        /// Holds the enum's values in the order Enum.GetValues returns them, so subclasses can look
        /// them up by position.
        /// </summary>
        protected ArrayList m_lstEnumValues;
        public aaEnumConversionBase(System.Type enumtype)
        {
            m_typeEnum = enumtype;
            m_lstEnumValues = new ArrayList();
            m_lstEnumValues.AddRange(System.Enum.GetValues(enumtype));
        }
    }

    class aaIntToEnumConversion : aaEnumConversionBase, IaaTypeConversion
    {
        public aaIntToEnumConversion(System.Type enumtype)
            : base(enumtype)
        {
        }

        public System.Type SupportedType { get { return typeof(int); } }
        public object Convert(object objValue)
        {
            if (objValue is int)
            {
                try
                {
                    // The int is used as an index into that list: if the values are listed as A,
                    // B, C, then 1 yields B, while an out-of-range index throws and falls through.
                    return m_lstEnumValues[(int)objValue];
                }
                catch
                {
                }
            }
            // as a last resort, return the value we were passed in.
            return objValue;
        }
    }

    #endregion
}
