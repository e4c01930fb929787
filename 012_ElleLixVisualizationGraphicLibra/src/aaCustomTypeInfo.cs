/*
 * Builds and caches, for each System.Type, the conversions it supports to and from seven native
 * types: double, float, int, bool, DateTime, TimeSpan and string. The first
 * GetCachedCustomTypeInfo call sets up the precedence list, the sentinel table and cache entries
 * for the native types, which get no conversions. CreateCustomTypeInfo relies on that setup to
 * build entries for other types. Sources are tried in a fixed order: TypeConverter, IConvertible,
 * cast operators, a ToString override, then enum and Color rules, with each later source only
 * filling gaps left by earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Summary description for aaCustomTypeInfo. This class creates an object that holds all the information
    /// for a particular Type. It consolidates the supported conversions. Typically native types (like double, float etc) do not need a converter, they can be handled manually
    /// because they have a fixed precedence.
    /// </summary>
    /// 
    public class aaCustomTypeInfo
    {
        private System.Type m_Type;
        private System.ComponentModel.TypeConverter m_Converter;
        /// <summary>
        /// Keyed by the target native type; each value converts an instance of m_Type into that
        /// type. AddConversionTo creates it lazily, so it stays null when nothing is found.
        /// </summary>
        private HybridDictionary m_mapConversionsTo;
        /// <summary>
        /// Keyed by the source native type; each value turns a value of that type into m_Type.
        /// </summary>
        private HybridDictionary m_mapConversionsFrom;
        internal bool IsNativeType = false;

        private static HybridDictionary s_cacheTypeInfos;
        /// <summary>
        /// Every key in either conversion map is one of these seven types, including the int used
        /// by the enum and Color rules.
        /// </summary>
        internal static ArrayList s_MxTypesInOrderofPrecedence;
        internal static HybridDictionary s_InvalidValuesMap;

        /// <summary>
        /// Native entries skip population entirely, so their maps stay null and HasConversionsTo
        /// and HasConversionsFrom report false.
        /// </summary>
        private aaCustomTypeInfo(System.Type type, bool ismxtype, object objInstance)
        {
            m_Type = type;
            IsNativeType = ismxtype;
            if (!IsNativeType)
                PopulateSupportedConversions(objInstance);
        }

        private static void InitRuntimeTypeCache()
        {
            s_MxTypesInOrderofPrecedence = new ArrayList();
            s_MxTypesInOrderofPrecedence.Add(typeof(System.Double));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.Single));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.Int32));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.Boolean));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.DateTime));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.TimeSpan));
            s_MxTypesInOrderofPrecedence.Add(typeof(System.String));

            s_cacheTypeInfos = new HybridDictionary();
            foreach (System.Type item in s_MxTypesInOrderofPrecedence)
            {
                // Native types are cached up front with ismxtype true, so looking one up never
                // runs reflection.
                s_cacheTypeInfos[item] = new aaCustomTypeInfo(item, true, null); 
            }

            // Set the invalid or uninitialized value for system types that
            // cannot take a null value.
            s_InvalidValuesMap = new HybridDictionary();
            s_InvalidValuesMap.Add(typeof(bool), false);
            s_InvalidValuesMap.Add(typeof(string), String.Empty);
            s_InvalidValuesMap.Add(typeof(DateTime), DateTime.MinValue);
            s_InvalidValuesMap.Add(typeof(TimeSpan), TimeSpan.MinValue);
            s_InvalidValuesMap.Add(typeof(double), double.NaN);
            s_InvalidValuesMap.Add(typeof(float), float.NaN);
            s_InvalidValuesMap.Add(typeof(int), Int32.MinValue);
            // Color has a sentinel here although it is not in the precedence list.
            s_InvalidValuesMap.Add(typeof(System.Drawing.Color), System.Drawing.Color.Empty);
        }

        internal static aaCustomTypeInfo GetCachedCustomTypeInfo(System.Type type)
        {
            // The cache and the precedence list are both null until this first lookup. A type
            // never passed to CreateCustomTypeInfo returns null.
            if (s_cacheTypeInfos == null)
                InitRuntimeTypeCache();

            return s_cacheTypeInfos[type] as aaCustomTypeInfo;
        }

        internal static aaCustomTypeInfo CreateCustomTypeInfo(System.Type type, object instance)
        {
            // Requires the setup done by GetCachedCustomTypeInfo, because otherwise
            // s_cacheTypeInfos and the list walked by PopulateSupportedConversions are null. An
            // existing entry for the type is replaced, not merged.
            aaCustomTypeInfo ti = new aaCustomTypeInfo(type, false, instance);
            s_cacheTypeInfos[type] = ti;
            return ti;
        }


  


        private void PopulateSupportedConversions (object objinstance)
        {
            #region Build the Supported conversions
            m_Converter = System.ComponentModel.TypeDescriptor.GetConverter (m_Type);

            // In .NET, if you don't have a converter, they give you a generic default type converter...we actually 
            // want to know if you don't have a converter, so we set it to NULL.

            if (!IsValidTypeConverter(m_Converter))
            { 
                m_Converter = null;
            }

            if (m_Converter != null)
            {
                // Converter-backed conversions are registered first, so they win over every later
                // source for the same native type.
                foreach (System.Type item in s_MxTypesInOrderofPrecedence)
                {
                    bool bTypeConvFrom = m_Converter.CanConvertFrom(item);
                    if (bTypeConvFrom)
                    {
                        AddConversionFrom(new aaTypeConverterConversion(item, m_Converter, false));
                    }
                    // A to-string conversion from the converter is added only when it can also
                    // parse from string; otherwise string is left open for the IConvertible, cast
                    // or ToString steps below.
                    if (bTypeConvFrom || item != typeof(string))
                    {
                        if (m_Converter.CanConvertTo(item))
                        {
                            AddConversionTo(new aaTypeConverterConversion(item, m_Converter, true));
                        }
                    }
                }
            }

            // if the object supports IConvertible, then the conversions are easy..
            if (objinstance is IConvertible)
            {
                foreach (System.Type item in s_MxTypesInOrderofPrecedence)
                {
                    // A trial ChangeType on the sample instance decides support, so a target is
                    // kept only if this one conversion succeeds. A null instance is not
                    // IConvertible and skips this block. Targets already covered are skipped,
                    // which also avoids a duplicate-key throw from Add.
                    if (GetConversionTo(item) == null)
                    {
                        try 
                        {
                            System.Convert.ChangeType(objinstance, item); 
                            AddConversionTo(new aaIConvertibleConversion(item));
                        }
                        catch 
                        {
                        }
                    }
                }
            }

            // Reflect now.. because if it has op_Implicit or op_Explicit then we may find a static cast operator

            foreach (System.Type item in s_MxTypesInOrderofPrecedence)
            {
                // The method scan runs again for each precedence type still missing either
                // direction. Each cast found is added only if its own slot is empty, so repeated
                // scans add no duplicates.
                if (GetConversionTo(item) == null || GetConversionFrom(item) == null)
                {
                    MethodInfo[] methodInfos = m_Type.GetMethods ();
                    // lets get the parameter info : 
                    foreach (MethodInfo info in methodInfos) 
                    {
                        if (info.Name == "op_Implicit" || info.Name == "op_Explicit")
                        {
                            ParameterInfo[] paramInfos = info.GetParameters();
                            if (paramInfos != null && paramInfos.Length == 1)
                            {
                                Type returnType = info.ReturnType;
                                Type param1 = paramInfos[0].ParameterType;
                                // A one-parameter operator taking m_Type converts to its return
                                // type, and one returning m_Type converts from its parameter type;
                                // only precedence-list types are accepted on the other side.
                                if (param1==this.m_Type) // means it's a cast to a native type
                                {
                                    if (s_MxTypesInOrderofPrecedence.Contains(returnType)) 
                                    {
                                        if (GetConversionTo(returnType) == null)
                                            AddConversionTo(new aaCastConversion(info, returnType));
                                    }
                                }
                                else if (returnType == this.m_Type) // means there is a cast from a native type
                                {
                                    if (s_MxTypesInOrderofPrecedence.Contains(param1))
                                    {
                                        if (GetConversionFrom(param1) == null)
                                            AddConversionFrom(new aaCastConversion(info, param1));

                                    }

                                }
                            }
                        }
                    }
                }
            }

            if (GetConversionTo(typeof(string)) == null)
            {
                // If it's an object, and the class overrides Object.ToString, then we use that
                try
                {
                    MethodInfo mi = m_Type.GetMethod(
                        "ToString",
                        BindingFlags.Public | BindingFlags.Instance, null,
                        new System.Type[0], null);

                    // GetMethod returns the most derived public parameterless ToString, and its
                    // DeclaringType shows whether m_Type or a base other than Object or ValueType
                    // overrides it.
                    if (mi != null && mi.DeclaringType != typeof(object) && 
                        mi.DeclaringType != typeof(ValueType))
                    {
                        AddConversionTo(new aaToStringConversion());
                    }
                }
                catch
                {
                }
            }

            //
            // if it's enum, we'll cast from an int (int to native type)
            //
            if (m_Type.IsEnum)
            {
                // The index-based int-to-enum conversion is only a fallback when no earlier step
                // registered a conversion from int.
                if (GetConversionFrom(typeof(int)) == null)
                {
                    AddConversionFrom(new aaIntToEnumConversion(m_Type));
                }
            }

            // if value is a Color, then we map it to an int
            if (m_Type == typeof(System.Drawing.Color))
            {
                // The ARGB int mapping fills whichever int slots, to or from, earlier steps left
                // empty.
                if (GetConversionTo(typeof(int)) == null)
                {
                    AddConversionTo(new aaColorToIntConversion());
                }
                if (GetConversionFrom(typeof(int)) == null)
                {
                    AddConversionFrom(new aaIntToColorConversion());
                }
            }
            #endregion
        }


        internal static bool IsValidTypeConverter(TypeConverter converter)
        {
            // Only the exact base TypeConverter counts as having no converter; any subclass is
            // accepted, even one that converts nothing.
            if (converter == null || converter.GetType() == typeof(TypeConverter))
                return false;
            return true;
        }

        // Properties
        public System.Type Type { get { return m_Type; } }
        internal System.ComponentModel.TypeConverter Converter { get { return m_Converter; } }
        /// <summary>
        /// The maps are created lazily, so both null and empty mean no conversions.
        /// </summary>
        internal bool HasConversionsTo { get { return m_mapConversionsTo != null && m_mapConversionsTo.Count > 0; } }
        internal bool HasConversionsFrom { get { return m_mapConversionsFrom != null && m_mapConversionsFrom.Count > 0; } }

        internal IaaTypeConversion GetConversionTo(Type type) { 
            if (m_mapConversionsTo != null)
                return m_mapConversionsTo[type] as IaaTypeConversion; 
            return null;
        }


        internal IaaTypeConversion GetConversionFrom(Type type)
        {
            if (m_mapConversionsFrom != null)
                return m_mapConversionsFrom[type] as IaaTypeConversion;
            return null;
        }

        private void AddConversionTo(IaaTypeConversion conversion)
        {
            if (m_mapConversionsTo == null)
                m_mapConversionsTo = new HybridDictionary();
            // HybridDictionary.Add throws on a duplicate key, which is why each caller either
            // checks GetConversionTo first or adds each type only once.
            m_mapConversionsTo.Add(conversion.SupportedType, conversion);
        }


        private void AddConversionFrom(IaaTypeConversion conversion)
        {
            if (m_mapConversionsFrom == null)
                m_mapConversionsFrom = new HybridDictionary();
            // Keyed by the source type, since from-conversions report their input type as
            // SupportedType.
            m_mapConversionsFrom.Add(conversion.SupportedType, conversion);
        }
    }
}
