using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// A public property of an element read as a data source ("Rectangle1.Width"). Each
    /// subscription gets a handle; the element announces a change of the property through its
    /// manager, and the subscriptions read the new value on the next data update.
    /// </summary>
    public class aaRuntimeProperty
    {
        private readonly aaGraphicElement m_element;
        private readonly PropertyInfo m_property;
        private readonly object m_target;
        internal readonly List<int> m_dataSourceIDs = new List<int>();

        internal aaRuntimeProperty(aaGraphicElement element, PropertyInfo property)
            : this(element, property, element)
        {
        }

        /// <summary>
        /// A property of the object the element stands for: the element itself, or the control a
        /// client-control element hosts.
        /// </summary>
        internal aaRuntimeProperty(aaGraphicElement element, PropertyInfo property, object target)
        {
            m_element = element;
            m_property = property;
            m_target = target ?? element;
        }

        public string Name
        {
            get { return m_property.Name; }
        }

        public aaGraphicElement GraphicElement
        {
            get { return m_element; }
        }

        /// <summary>A property stands for the element that owns it where an element is asked for.</summary>
        public static implicit operator aaGraphicElement(aaRuntimeProperty property)
        {
            return property != null ? property.m_element : null;
        }

        /// <summary>Hierarchical name of the element and the property, the subscription's name.</summary>
        public string Tag
        {
            get { return m_element.HierarchicalName + "." + m_property.Name; }
        }

        /// <summary>Registers a subscription; the handle is the element's index of the data source.</summary>
        internal int Subscribe(int dataSourceID, out string tag)
        {
            tag = Tag;
            if (!m_dataSourceIDs.Contains(dataSourceID))
            {
                m_dataSourceIDs.Add(dataSourceID);
            }
            return dataSourceID;
        }

        internal aaData GetValue()
        {
            return new aaData(m_property.GetValue(m_target, null));
        }

        /// <summary>Sets the property from a value, converted to the property's type.</summary>
        internal bool SetValue(aaData value)
        {
            if (!m_property.CanWrite || value == null)
            {
                return false;
            }
            Type type = m_property.PropertyType;
            object converted;
            if (value.Value == null || type.IsInstanceOfType(value.Value))
            {
                converted = value.Value;
            }
            else if (type.IsEnum)
            {
                converted = value.Value is string ? Enum.Parse(type, (string)value.Value, true) : Enum.ToObject(type, value.Integer);
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                converted = value.Value is string && converter.CanConvertFrom(typeof(string))
                    ? converter.ConvertFromString(null, aaData.UserDefaultCultureInfo, (string)value.Value)
                    : Convert.ChangeType(value.Value, type, aaData.UserDefaultCultureInfo);
            }
            m_property.SetValue(m_target, converted, null);
            return true;
        }
    }

    /// <summary>
    /// The run-time properties of one element that data sources read and write.
    /// </summary>
    public class aaRuntimePropertyManager : IDisposable
    {
        private aaGraphicElement m_element;
        internal readonly Dictionary<string, aaRuntimeProperty> m_mapPropertyNameToData = new Dictionary<string, aaRuntimeProperty>(StringComparer.OrdinalIgnoreCase);

        public aaRuntimePropertyManager(aaGraphicElement element)
        {
            m_element = element;
        }

        /// <summary>True for a readable public property of the element or of the control it hosts.</summary>
        public bool IsProperty(string name)
        {
            return GetPropertyInfo(name) != null || (m_element != null && GetPropertyInfo(m_element.InnerControl, name) != null);
        }

        private PropertyInfo GetPropertyInfo(string name)
        {
            return GetPropertyInfo(m_element, name);
        }

        private static PropertyInfo GetPropertyInfo(object target, string name)
        {
            if (target == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            try
            {
                PropertyInfo property = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                return property != null && property.CanRead && property.GetIndexParameters().Length == 0 ? property : null;
            }
            catch (AmbiguousMatchException)
            {
                return null;
            }
        }

        /// <summary>The property of this element with that name, created on first use.</summary>
        internal aaRuntimeProperty GetProperty(string name)
        {
            aaRuntimeProperty property;
            if (m_mapPropertyNameToData.TryGetValue(name, out property))
            {
                return property;
            }
            object target = m_element;
            PropertyInfo info = GetPropertyInfo(name);
            if (info == null)
            {
                // A client-control element also offers the properties of the control it hosts.
                target = m_element != null ? m_element.InnerControl : null;
                info = GetPropertyInfo(target, name);
                if (info == null)
                {
                    return null;
                }
            }
            property = new aaRuntimeProperty(m_element, info, target);
            m_mapPropertyNameToData[name] = property;
            return property;
        }

        /// <summary>
        /// Resolves "Element.Property" (or "me.Property") from an element: the element is found
        /// in the element's scope, the property on that element.
        /// </summary>
        public static aaRuntimeProperty ResolveScopedRuntimeProperty(aaGraphicElement owner, string reference, aaCompileContext compileContext)
        {
            if (owner == null || string.IsNullOrEmpty(reference))
            {
                return null;
            }
            int dot = reference.LastIndexOf('.');
            aaGraphicElement element;
            string propertyName;
            if (dot < 0)
            {
                element = owner;
                propertyName = reference;
            }
            else
            {
                string elementName = reference.Substring(0, dot);
                propertyName = reference.Substring(dot + 1);
                element = string.Equals(elementName, "me", StringComparison.OrdinalIgnoreCase)
                    ? owner
                    : owner.ResolveScopedElement(elementName, compileContext, true);
            }
            return element != null ? element.RuntimePropertyMgr.GetProperty(propertyName) : null;
        }

        /// <summary>
        /// Called by the element after one of its properties changed: every subscription of that
        /// property reads it again on the next data update.
        /// </summary>
        public void OnPropertyValueChanged(string propertyName)
        {
            aaRuntimeProperty property;
            if (propertyName == null || !m_mapPropertyNameToData.TryGetValue(propertyName, out property) || property.m_dataSourceIDs.Count == 0)
            {
                return;
            }
            aaDataSubscriptionManager manager = SubscriptionManager;
            if (manager == null)
            {
                return;
            }
            foreach (int dataSourceID in property.m_dataSourceIDs.ToArray())
            {
                manager.ForceDataUpdate(dataSourceID);
            }
        }

        private aaDataSubscriptionManager SubscriptionManager
        {
            get
            {
                if (m_element == null)
                {
                    return null;
                }
                if (m_element.m_container != null && m_element.m_container.SubscriptionManager != null)
                {
                    return m_element.m_container.SubscriptionManager;
                }
                aaGraphicContainer container = m_element as aaGraphicContainer;
                return container != null ? container.SubscriptionManager : null;
            }
        }

        private aaRuntimeProperty FindByDataSource(int dataSourceID)
        {
            foreach (aaRuntimeProperty property in m_mapPropertyNameToData.Values)
            {
                if (property.m_dataSourceIDs.Contains(dataSourceID))
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>The current value of the property subscribed under that handle.</summary>
        internal aaData UserGetAttribute(int handle, ref aaQuality quality, ref aaDataStatus status, ref string description)
        {
            aaRuntimeProperty property = FindByDataSource(handle);
            if (property == null)
            {
                return null;
            }
            if (quality == null)
            {
                quality = new aaQuality();
            }
            quality.Quality = OpcQualityMask.QualityGood;
            status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
            return property.GetValue();
        }

        /// <summary>Writes to the property subscribed under that data source; false when none is.</summary>
        internal bool WriteData(int dataSourceID, aaData value, ref aaQuality quality, aaGraphicElement writer)
        {
            aaRuntimeProperty property = FindByDataSource(dataSourceID);
            if (property == null)
            {
                return false;
            }
            try
            {
                if (property.SetValue(value))
                {
                    OnPropertyValueChanged(property.Name);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Writing '{0}' failed: {1}", property.Tag, ex.Message));
            }
            return false;
        }

        internal bool Unsubscribe(ref aaDataSource dataSource)
        {
            bool removed = false;
            foreach (aaRuntimeProperty property in m_mapPropertyNameToData.Values)
            {
                removed |= property.m_dataSourceIDs.Remove(dataSource.m_dataSourceID);
            }
            return removed;
        }

        /// <summary>Run-time properties hold no expressions, so they report nothing.</summary>
        internal bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            return false;
        }

        /// <summary>The properties subscribed by name, so a loaded element offers the same ones.</summary>
        internal void Save(BinaryWriter w)
        {
            w.Write(m_mapPropertyNameToData.Count);
            foreach (string name in m_mapPropertyNameToData.Keys)
            {
                w.Write(name);
            }
        }

        internal void Load(BinaryReader r, uint graphicVersion)
        {
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                GetProperty(r.ReadString());
            }
        }

        public void Dispose()
        {
            m_mapPropertyNameToData.Clear();
            m_element = null;
        }
    }
}
