/*
 * Keeps one element's custom properties in an ordered own list, together with a case-insensitive
 * set of names marking overrides and a case-insensitive map of "Element.Name" entries registered
 * from other elements. Get searches the own list first and then the registered map, and the static
 * resolver repeats that lookup from an element outward through its containers. Both Add overloads
 * and AddOverride go through AddAttribute, which replaces an own attribute of the same name and
 * numbers new attributes. Compile, references, status and localization walk the own list, while
 * run-time reads, writes and unsubscribes find attributes by subscription handle. Save writes the
 * count and then each attribute with its override flag, and Load reads that sequence back after
 * disposing the current content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// The custom properties of one element (a symbol, an embedded symbol or a group): its own
    /// attributes and the overrides of its embedded symbols' attributes, the names reachable from
    /// its scope ("Name" and "Embedded.Name"), and their compile, run time, status, persistence
    /// and localization.
    /// </summary>
    public class aaGraphicAttributeManager : ICloneable, IDisposable, IEnumerable<aaGraphicAttribute>
    {
        /// <summary>
        /// The element these attributes belong to. It is set at construction and replaced whenever
        /// a non-null ScopeContainer is assigned. It is passed as the owner when references are
        /// collected, and it is where WriteData looks for a container.
        /// </summary>
        internal aaGraphicElement m_parentElement;
        private aaGraphicElement m_scopeContainer;
        private List<aaGraphicAttribute> m_attributes = new List<aaGraphicAttribute>();
        /// <summary>
        /// Override names without their symbol prefix. The flag is saved with each attribute, and
        /// GetLocalAndParentAttributesOnly uses it to leave overrides out.
        /// </summary>
        private readonly HashSet<string> m_overrideNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Attributes of other elements keyed "ElementName.AttributeName". The values are the other
        /// manager's own attribute objects, held by reference. Get consults this map only when the
        /// own list has no match.
        /// </summary>
        private readonly Dictionary<string, aaGraphicAttribute> m_registered = new Dictionary<string, aaGraphicAttribute>(StringComparer.OrdinalIgnoreCase);
        private aaExpressionClientScriptCompiler m_compiler;

        public aaGraphicAttributeManager(aaGraphicElement parentElement)
        {
            m_parentElement = parentElement;
            m_scopeContainer = parentElement;
        }

        /// <summary>The element whose scope the names are resolved in.</summary>
        public aaGraphicElement ScopeContainer
        {
            get { return m_scopeContainer; }
            // Assigning a non-null scope also moves the parent element to it. Assigning null
            // clears only the scope and leaves the parent as it was.
            set
            {
                m_scopeContainer = value;
                if (value != null)
                {
                    m_parentElement = value;
                }
            }
        }

        public aaExpressionClientScriptCompiler Compiler
        {
            get { return m_compiler; }
            set { m_compiler = value; }
        }

        public aaGraphicAttributeArray Attributes
        {
            get { return GetAllAttributes(); }
        }

        public aaGraphicAttribute this[string name]
        {
            get { return Get(name); }
        }

        public bool RequiresSave
        {
            // Only own attributes count here, because registered names are never written by Save.
            get { return m_attributes.Count > 0; }
        }

        public bool HasLocalizableText
        {
            get
            {
                foreach (aaGraphicAttribute attribute in m_attributes)
                {
                    if (IsLocalizable(attribute))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only string constants take part in translation. HasLocalizableText, GetLocalizedContent
        /// and SetLocalizedContent all rely on this one test.
        /// </summary>
        private static bool IsLocalizable(aaGraphicAttribute attribute)
        {
            return attribute.DataType == aaDataType.String && attribute.IsConstant;
        }

        #region The attributes
        /// <summary>The attribute of this element with that name, or one reachable from its scope.</summary>
        public aaGraphicAttribute Get(string name)
        {
            // A null or empty name gives null rather than an exception. Own attributes are scanned
            // first, ignoring case, so a name found in both places resolves to the own attribute.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                if (string.Equals(attribute.m_name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return attribute;
                }
            }
            aaGraphicAttribute registered;
            // The map's comparer also ignores case, so "tank.level" finds a registration made as
            // "Tank.Level".
            return m_registered.TryGetValue(name, out registered) ? registered : null;
        }

        public bool Contains(string name)
        {
            // This is also true for names that are only registered from other elements.
            return Get(name) != null;
        }

        /// <summary>Adds a new attribute of this element.</summary>
        public aaGraphicAttribute Add(string name, aaDataType dataType, string value)
        {
            aaGraphicAttribute attribute = new aaGraphicAttribute(name, dataType, value);
            AddAttribute(attribute);
            return attribute;
        }

        private void AddAttribute(aaGraphicAttribute attribute)
        {
            // Get can return a registered attribute that belongs to another element. The Contains
            // test keeps such a match from being removed or disposed, so only an own attribute of
            // that name is replaced.
            aaGraphicAttribute existing = Get(attribute.m_name);
            if (existing != null && m_attributes.Contains(existing))
            {
                m_attributes.Remove(existing);
                existing.Dispose();
            }
            attribute.m_parent = this;
            // An ID of 0 means no ID has been given yet. The new ID is one past the highest ID
            // still in the list: with IDs 1, 4 and 2 it gets 5. Because the replaced attribute is
            // already removed, its ID can come back if it was the highest.
            if (attribute.ID == 0)
            {
                attribute.ID = NextID();
            }
            m_attributes.Add(attribute);
        }

        private int NextID()
        {
            // An empty list gives ID 1.
            int id = 0;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                id = Math.Max(id, attribute.ID);
            }
            return id + 1;
        }

        /// <summary>
        /// Copies attributes of another graphic into this one. Names already present are kept
        /// unless overwrite is set; each name taken over is listed in affected.
        /// </summary>
        public void Add(aaGraphicAttributeArray attributes, bool overwrite, List<string> affected)
        {
            if (attributes == null)
            {
                return;
            }
            foreach (aaGraphicAttribute attribute in attributes)
            {
                // Null entries are skipped, and so are dotted names, so no override of an embedded
                // symbol ("Embedded.Name") is copied this way.
                if (attribute == null || attribute.m_name.IndexOf('.') >= 0)
                {
                    continue;
                }
                // The test uses Get, so a name registered from another element also counts as
                // present and blocks the copy unless overwrite is set.
                if (!overwrite && Get(attribute.m_name) != null)
                {
                    continue;
                }
                // A clone is added, so the source keeps its own attribute objects. The affected
                // list receives the name as it is written in the source.
                AddAttribute(attribute.Clone());
                if (affected != null)
                {
                    affected.Add(attribute.m_name);
                }
            }
        }

        /// <summary>
        /// Overrides the value of one of this element's attributes (named with or without its
        /// symbol prefix) with a new attribute whose base is the overridden one.
        /// </summary>
        public aaGraphicAttribute AddOverride(aaGraphicAttribute graphicAttribute)
        {
            string name = graphicAttribute.m_name;
            // Only the part after the last dot is kept. For example, "Pump1.Motor.Speed" becomes
            // "Speed", which is then looked up through Get.
            int dot = name.LastIndexOf('.');
            if (dot >= 0)
            {
                name = name.Substring(dot + 1);
            }
            aaGraphicAttribute baseAttribute = Get(name);
            aaGraphicAttribute overrideAttribute = new aaGraphicAttribute(name, graphicAttribute.DataType, graphicAttribute.Value);
            // If the attribute found is itself an override, its base is used instead, so a new
            // override points past it to that base. When nothing is found, the incoming
            // attribute's own base is kept.
            overrideAttribute.BaseAttribute = baseAttribute != null ? (baseAttribute.BaseAttribute ?? baseAttribute) : graphicAttribute.BaseAttribute;
            // The override takes the overridden attribute's ID when one is found. In that case
            // AddAttribute keeps the ID, as long as it is non-zero.
            overrideAttribute.ID = baseAttribute != null ? baseAttribute.ID : graphicAttribute.ID;
            // AddAttribute disposes any own attribute of the same name, so the override takes its
            // place at the end of the list.
            AddAttribute(overrideAttribute);
            m_overrideNames.Add(name);
            return overrideAttribute;
        }

        public bool IsOverridden(aaGraphicAttribute attribute)
        {
            // A null attribute is never overridden. Otherwise it counts as overridden if it has a
            // base attribute or if its name is in the override set.
            return attribute != null && (attribute.BaseAttribute != null || m_overrideNames.Contains(attribute.m_name));
        }

        /// <summary>All attributes of this element.</summary>
        public aaGraphicAttributeArray GetAllAttributes()
        {
            // Each call builds a new array, so changing the array leaves this list unchanged. The
            // attribute objects inside it are shared.
            aaGraphicAttributeArray array = new aaGraphicAttributeArray();
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                array.Add(attribute);
            }
            return array;
        }

        /// <summary>The attributes defined here, without overrides of embedded symbols.</summary>
        public aaGraphicAttributeArray GetLocalAndParentAttributesOnly()
        {
            aaGraphicAttributeArray array = new aaGraphicAttributeArray();
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                // Names are matched ignoring case, so every own attribute that shares a name with
                // an override is left out.
                if (!m_overrideNames.Contains(attribute.m_name))
                {
                    array.Add(attribute);
                }
            }
            return array;
        }

        /// <summary>
        /// The list is scanned in order and the first attribute subscribed with the handle is
        /// returned. When no attribute matches, the result is null.
        /// </summary>
        internal aaGraphicAttribute GetBySubscription(int handle)
        {
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                if (attribute.IsSubscribedBy(handle))
                {
                    return attribute;
                }
            }
            return null;
        }
        #endregion

        #region Scope
        /// <summary>Makes the public attributes of an element reachable as "Element.Name".</summary>
        public void RegisterGraphicAttributes(aaGraphicElement element)
        {
            // Null elements, the parent element itself and elements without an attribute manager
            // are ignored. Attributes marked Private are never registered.
            if (element == null || object.ReferenceEquals(element, m_parentElement) || !element.HasGraphicAttributeMgr)
            {
                return;
            }
            foreach (aaGraphicAttribute attribute in element.GraphicAttributeMgr.m_attributes)
            {
                if (attribute.Visibility != aaGraphicAttributeVisibility.Private)
                {
                    // The indexer overwrites, so registering the same element again refreshes its
                    // entries instead of throwing on a duplicate key. Keys use the element's name
                    // at the time of the call.
                    m_registered[element.Name + "." + attribute.m_name] = attribute;
                }
            }
        }

        public void RegisterGraphicAttribute(aaGraphicElement element)
        {
            RegisterGraphicAttributes(element);
        }

        /// <summary>Removes the names registered for the element; true when there were any.</summary>
        public bool UnregisterGraphicAttributes(aaGraphicElement element)
        {
            if (element == null)
            {
                return false;
            }
            // The trailing dot keeps "Tank" from also matching "Tank2.Level".
            string prefix = element.Name + ".";
            // Keys are gathered first because removing entries from a Dictionary while enumerating
            // its Keys throws.
            List<string> names = new List<string>();
            foreach (string name in m_registered.Keys)
            {
                if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    names.Add(name);
                }
            }
            foreach (string name in names)
            {
                m_registered.Remove(name);
            }
            return names.Count > 0;
        }

        public void UnregisterGraphicAttributes()
        {
            m_registered.Clear();
        }

        public void ClearRegisteredAttributes()
        {
            m_registered.Clear();
        }

        /// <summary>
        /// Finds a custom property by the name an element uses for it: the element, then the
        /// graphics around it, are asked in turn.
        /// </summary>
        public static aaGraphicAttribute ResolveScopedGraphicAttribute(aaGraphicElement element, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // A leading "me." is stripped in any case, so "me.Level" and "Level" resolve alike.
            string lookup = name.StartsWith("me.", StringComparison.OrdinalIgnoreCase) ? name.Substring(3) : name;
            // At each scope, Get sees both the own attributes and the names registered there. The
            // first scope that knows the name wins, and the walk ends when NextScope gives null.
            for (aaGraphicElement scope = element; scope != null; scope = NextScope(scope))
            {
                if (scope.HasGraphicAttributeMgr)
                {
                    aaGraphicAttribute attribute = scope.GraphicAttributeMgr.Get(lookup);
                    if (attribute != null)
                    {
                        return attribute;
                    }
                }
            }
            return null;
        }

        private static aaGraphicElement NextScope(aaGraphicElement scope)
        {
            // The owning container is tried first. The parent container is used when there is no
            // owner or the owner is the element itself. If the result is still the element, null
            // is returned, which ends the walk instead of looping.
            aaGraphicElement next = scope.OwningContainer;
            if (next == null || object.ReferenceEquals(next, scope))
            {
                next = scope.ParentContainer;
            }
            return object.ReferenceEquals(next, scope) ? null : next;
        }

        /// <summary>
        /// A public attribute is reachable from anywhere; a private one only from inside the
        /// element that defines it.
        /// </summary>
        public static bool HasAddressableScope(aaGraphicElement element, aaCompileContext context, aaGraphicAttribute attribute)
        {
            if (attribute == null)
            {
                return false;
            }
            // Any visibility other than Private is reachable from every element.
            if (attribute.Visibility != aaGraphicAttributeVisibility.Private)
            {
                return true;
            }
            // A private attribute is reachable only when the walk outward from the asking element
            // meets the element that defines the attribute.
            aaGraphicElement owner = attribute.GraphicElement;
            for (aaGraphicElement scope = element; scope != null; scope = NextScope(scope))
            {
                if (object.ReferenceEquals(scope, owner))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Compile and run time
        /// <summary>Compiles every attribute; false when one does not compile.</summary>
        public bool Compile(aaCompiledData compiledData)
        {
            // The results are combined with &= instead of returning at the first failure, so each
            // attribute is still compiled after another one fails.
            bool ok = true;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                ok &= attribute.Compile(compiledData);
            }
            return ok;
        }

        internal void GetConfiguredReferences(ref aaReferenceList referenceList)
        {
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                if (attribute.IsReferenceOrExpression)
                {
                    // Only reference or expression attributes are asked for references. Each one
                    // passes the parent element and its own name along.
                    attribute.Expression.GetConfiguredReferences(ref referenceList, RequiredType.UNKNOWN, m_parentElement, attribute.m_name);
                }
            }
        }

        internal aaData UserGetAttribute(int handle, ref aaQuality quality, ref aaDataStatus status, ref string description)
        {
            // An unknown handle gives null and leaves quality, status and description as they
            // were.
            aaGraphicAttribute attribute = GetBySubscription(handle);
            if (attribute == null)
            {
                return null;
            }
            aaData value;
            aaQuality valueQuality;
            attribute.GetValueAndQuality(null, out value, out valueQuality);
            quality = valueQuality;
            // Status is set to communication OK whenever an attribute is found, whatever its
            // quality. The description is never changed.
            status.Category = aaDataStatusCategory.aaCATEGORY_COMM_OK;
            return value != null ? value.Clone() : null;
        }

        /// <summary>
        /// A write to a custom property: a constant takes the value, a reference passes it on to
        /// its data. handled tells the caller that a custom property took the write.
        /// </summary>
        internal bool WriteData(int dataSourceID, aaData value, ref aaQuality quality, aaGraphicElement writer, aaSetDataCallback callback, out bool handled)
        {
            aaGraphicAttribute attribute = GetBySubscription(dataSourceID);
            // handled is true whenever the handle belongs to an attribute, even when the write is
            // then refused because the value cannot be set.
            handled = attribute != null;
            if (attribute == null || !attribute.CanSetValue)
            {
                return false;
            }
            // A constant stores the new value as its compiled constant and is evaluated at once,
            // with no subscription involved. A null aaData stores a null constant.
            if (attribute.IsConstant)
            {
                attribute.Expression.SetCompiledConstant(value != null ? value.Value : null);
                attribute.Evaluate();
                return true;
            }
            // The container used is the parent element's container, or the parent itself when it
            // is a container. Without either, or without a subscription manager, the write returns
            // false.
            aaGraphicContainer container = m_parentElement != null ? m_parentElement.m_container ?? m_parentElement as aaGraphicContainer : null;
            if (container == null || container.SubscriptionManager == null)
            {
                return false;
            }
            // The write carries the root container's user ID, or Guid.Empty when there is no root.
            // It is stamped with the current local time.
            Guid userId = container.RootContainer != null ? container.RootContainer.UserID : Guid.Empty;
            DateTime time = DateTime.Now;
            bool overrideReference;
            return attribute.Expression.WriteToReference(container.SubscriptionManager, ref userId, value, ref quality, ref time, writer, callback, out overrideReference);
        }

        internal bool Unsubscribe(ref aaDataSource dataSource)
        {
            bool removed = false;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                // The results are combined with |=, so every attribute is asked to drop the data
                // source, not only the first one that held it.
                removed |= attribute.Unsubscribe(dataSource.m_dataSourceID);
            }
            return removed;
        }
        #endregion

        #region Status
        internal bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            bool hasError = false;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                // Each attribute reports into the same status object, and the result is true when
                // at least one of them reported an error.
                hasError |= attribute.GetStatus(ref p_aaErrorStatus, p_simple, hierarchicalName, owningObjectName, animationType);
            }
            return hasError;
        }

        internal bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple, string hierarchicalName, string owningObjectName, string animationType)
        {
            bool hasError = false;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                hasError |= attribute.GetExpressionStatus(ref p_aaExpressionStatus, animationType);
            }
            return hasError;
        }
        #endregion

        #region Localization
        /// <summary>Text constants go into the locale's custom-property translations.</summary>
        internal void GetLocalizedContent(aaLocalizedElementLocale translationItem)
        {
            // Nothing happens when there is no locale, or when the locale's custom-property entry
            // is not an aaGraphicAttributeLocalizations.
            aaGraphicAttributeLocalizations localizations = translationItem != null ? translationItem[aaLocalizedElementTypes.CustomProperty] as aaGraphicAttributeLocalizations : null;
            if (localizations == null)
            {
                return;
            }
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                if (IsLocalizable(attribute))
                {
                    // Each entry is keyed by the attribute's LocalizationID and holds the
                    // attribute's name and current value.
                    localizations.SetValue(attribute.LocalizationID, new aaGraphicAttributeSingleValue(attribute.m_name, attribute.Value));
                }
            }
        }

        /// <summary>Text constants take the locale's translations.</summary>
        internal void SetLocalizedContent(aaLocalizedElementLocale translationItem)
        {
            aaGraphicAttributeLocalizations localizations = translationItem != null ? translationItem[aaLocalizedElementTypes.CustomProperty] as aaGraphicAttributeLocalizations : null;
            if (localizations == null)
            {
                return;
            }
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                // Attributes that are not localizable, or whose m_isOKToSetLocaleString is false,
                // keep their current value.
                if (!IsLocalizable(attribute) || !attribute.m_isOKToSetLocaleString)
                {
                    continue;
                }
                aaGraphicAttributeSingleValue translation = localizations.GetValue(attribute.LocalizationID) as aaGraphicAttributeSingleValue;
                if (translation != null)
                {
                    // The stored value, the compiled constant and the evaluated result are all
                    // updated, so the translation shows both in what is saved and in what runs.
                    attribute.Value = translation.m_value;
                    attribute.Expression.SetCompiledConstant(translation.m_value);
                    attribute.Evaluate();
                }
            }
        }
        #endregion

        public IEnumerator<aaGraphicAttribute> GetEnumerator()
        {
            // This enumerates the live list, so adding or removing attributes during the
            // enumeration throws.
            return m_attributes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_attributes.GetEnumerator();
        }

        #region Persistence
        public void Save(BinaryWriter w)
        {
            // The layout is the count, then for each attribute its own data followed by one bool
            // telling whether it is an override. Load reads the data back in exactly this order.
            w.Write(m_attributes.Count);
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                attribute.Save(w);
                w.Write(m_overrideNames.Contains(attribute.m_name));
            }
        }

        public void Load(BinaryReader r, uint graphicVersion)
        {
            Load(r, graphicVersion, null);
        }

        public void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            // Current attributes are disposed and the override names cleared first, so Load
            // replaces the content rather than adding to it. Registered names stay as they are.
            DisposeAttributes();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string baseName;
                aaGraphicAttribute attribute = aaGraphicAttribute.Load(r, graphicVersion, out baseName);
                attribute.m_parent = this;
                m_attributes.Add(attribute);
                // The override flag follows each attribute, matching the order Save writes.
                if (r.ReadBoolean())
                {
                    m_overrideNames.Add(attribute.m_name);
                }
            }
        }

        /// <summary>A copy with copies of the attributes, scoped to the same element.</summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public aaGraphicAttributeManager Clone()
        {
            // The copy gets the same parent, scope and compiler, clones of the attributes
            // re-parented to it, and the same override names. Registered names are not copied.
            aaGraphicAttributeManager copy = new aaGraphicAttributeManager(m_parentElement);
            copy.m_scopeContainer = m_scopeContainer;
            copy.m_compiler = m_compiler;
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                aaGraphicAttribute attributeCopy = attribute.Clone();
                attributeCopy.m_parent = copy;
                copy.m_attributes.Add(attributeCopy);
            }
            foreach (string name in m_overrideNames)
            {
                copy.m_overrideNames.Add(name);
            }
            return copy;
        }

        private void DisposeAttributes()
        {
            foreach (aaGraphicAttribute attribute in m_attributes)
            {
                attribute.Dispose();
            }
            m_attributes.Clear();
            m_overrideNames.Clear();
        }

        public void Dispose()
        {
            // Registrations are dropped as well, so names from other elements stop resolving
            // through this manager.
            DisposeAttributes();
            m_registered.Clear();
        }
        #endregion
    }
}
