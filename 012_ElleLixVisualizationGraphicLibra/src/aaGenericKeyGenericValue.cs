/*
 * Provides the base for named, nestable objects and a generic dictionary container whose values
 * can be addressed by ';'-separated paths. Each object caches a hierarchical name built by walking
 * its Parent chain, and the container sets Parent on every aaGenericBase value it stores, so paths
 * follow containment. CreateItem and Find split a path at its first separator, resolve the first
 * segment in this container and pass the rest to the matched child. Save writes an Int32 count
 * followed by key/value pairs. Load reads that same layout, and Clone round-trips through a memory
 * stream using Save then Load.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    using ElleLix.Diagnostics;   

    /// <summary>
    /// Base node that carries a name, an optional display name and a parent link, with both path
    /// names computed lazily and cached. Create, CreateItem, CompareTo, ToString, FromString and
    /// FromObject throw unless a subclass overrides them, while Save and Load write and read
    /// nothing.
    /// </summary>
    [DebuggerDisplay("{m_friendlyHierarchialName}")]
    public class aaGenericBase : IaaSerializable, ICloneable, IComparable, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected const char HIERARCHICAL_NAME_SEPARATOR = ';';

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected aaGenericBase m_parent = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string m_name = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string m_hierarchialName = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string m_friendlyName = string.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string m_friendlyHierarchialName = string.Empty;

        public aaGenericBase()
        {
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it
        /// just logs the type that was not disposed.
        /// </summary>
        ~aaGenericBase()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        public virtual void Dispose()
        {
            m_parent = null;

            m_hierarchialName = string.Empty;
            m_name = string.Empty;
            m_friendlyName = string.Empty;
            m_friendlyHierarchialName = string.Empty;

            // Stops the finalizer from running later and logging a missed dispose for an object
            // that was disposed correctly.
            GC.SuppressFinalize(this);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal aaGenericBase Parent
        {
            get { return m_parent; }
            set
            {
                m_parent = value;
                m_hierarchialName = string.Empty;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                m_hierarchialName = string.Empty;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string HierarchicalName
        {
            // Builds the name from the parent's hierarchical name plus this Name. For example, a
            // parent path "Root" and Name "Fill" give "Root;Fill". A node without a parent returns
            // empty, so a direct child of such a node gets just its own Name. An empty Name under
            // a non-empty parent path returns the parent's path unchanged.
            get
            {
                if (m_hierarchialName != string.Empty) return m_hierarchialName;
                if (m_parent == null) return string.Empty;

                string hierarchialName = string.Empty;

                if (m_parent != null)
                    hierarchialName = m_parent.HierarchicalName;

                if (hierarchialName == string.Empty)
                {
                    hierarchialName = Name;
                }
                else
                {
                    if (m_name != string.Empty)
                        hierarchialName = hierarchialName + HIERARCHICAL_NAME_SEPARATOR + m_name;
                }

                m_hierarchialName = hierarchialName;
                return hierarchialName;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal virtual string FriendlyName
        {
            get { return m_friendlyName; }
            set
            {
                m_friendlyName = value;
                m_friendlyHierarchialName = string.Empty;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string FriendlyHierarchicalName
        {
            // Works like HierarchicalName but uses display names. It has a side effect: an empty
            // FriendlyName is first filled from Name. Unlike HierarchicalName, the separator is
            // appended even if the friendly name is empty.
            get
            {
                if (m_friendlyHierarchialName != string.Empty) return m_friendlyHierarchialName;
                if (m_parent == null) return string.Empty;

                if (m_friendlyName == string.Empty)
                    m_friendlyName = m_name;

                string hierarchialName = string.Empty;

                if (m_parent != null)
                    hierarchialName = m_parent.FriendlyHierarchicalName;

                if (hierarchialName == string.Empty)
                {
                    hierarchialName = FriendlyName;
                }
                else
                {
                    hierarchialName = hierarchialName + HIERARCHICAL_NAME_SEPARATOR + m_friendlyName;
                }

                m_friendlyHierarchialName = hierarchialName;
                return hierarchialName;
            }
        }

        internal virtual aaGenericBase Create()
        {
            throw new Exception("aaGenericBase.Create - This function must be overridden in the base class.");
        }

        internal virtual aaGenericBase CreateItem(string hierarchialName)
        {
            throw new Exception("aaGenericBase.CreateItem(hierarchialName) - This function must be overridden in the base class.");
        }

        /// <summary>
        /// Copies only the names and their caches into a new instance from Create. The parent link
        /// is not copied, so the clone's Parent stays null while its cached path strings still
        /// describe the original's position.
        /// </summary>
        public virtual object Clone()
        {
            aaGenericBase clone = Create();
            clone.m_name = m_name;
            clone.m_hierarchialName = m_hierarchialName;
            clone.m_friendlyName = m_friendlyName;
            clone.m_friendlyHierarchialName = m_friendlyHierarchialName;
            return clone;
        }

        /// <summary>
        /// Matches only when the cached path field equals the argument. The cache is filled only
        /// after HierarchicalName has been read, so this can miss a node whose path was never
        /// computed.
        /// </summary>
        public virtual aaGenericBase Find(string hierarchialName)
        {
            if(m_hierarchialName == hierarchialName)
                return this;
                  
            return null;
        }
        
        public virtual bool IsEmpty()
        {
            return false; // Base class is never empty...
        }

        // IaaSerializableString

        public virtual int CompareTo(object obj)
        {
            throw new Exception("aaGenericBase.CompareTo - This function must be overridden in the base class.");
        }

        public override string ToString()
        {
            throw new Exception("aaGenericBase.ToString - This function must be overridden in the base class.");
        }
        
        public virtual void FromString(string value)
        {
            throw new Exception("aaGenericBase.FromString - This function must be overridden in the base class.");
        }

        // IaaSerializableObject

        public virtual void FromObject(object value)
        {
            throw new Exception("aaGenericBase.FromObject - This function must be overridden in the base class.");
        }

        // IaaSerializableBinary

        public virtual void Save(BinaryWriter w)
        {
        }

        public virtual void Load(BinaryReader r, uint graphicVersion)
        {
        }
    }

    /// <summary>
    /// Dictionary wrapper whose keys are serialized through a helper Ks that holds a value of type
    /// Kt. K must convert to Kt through Convert.ChangeType, and Kt must cast back to K. Values must
    /// implement IaaSerializable for Add, Save and Load to accept them.
    /// </summary>
    public class aaGenericKeyGenericValue <K, Kt, Ks, V> : aaGenericBase, IEnumerable
        where Ks : aaGenericType<Kt>, new()
        where V : new()
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected Dictionary<K, V> m_values = new Dictionary<K, V>();

        public aaGenericKeyGenericValue()
            : base()
        {
        }

        public override void Dispose()
        {
            // Disposes every value and then sets the dictionary to null. After this, Count, the
            // indexer and the other members that read m_values throw NullReferenceException.
            base.Dispose();
            if (m_values != null)
            {
                foreach (KeyValuePair<K, V> item in m_values)
                {
                    IDisposable d = item.Value as IDisposable;
                    if (d != null) d.Dispose();
                }

                m_values.Clear();
                m_values = null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected virtual bool AutoCreateValues
        {
            // When a subclass returns true, the indexer creates and stores a value for any missing
            // key instead of returning default(V).
            get { return false; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count
        {
            get { return m_values.Count; } 
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public virtual Dictionary<K, V> Values
        {
            get { return m_values; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public virtual string KeysToString
        {
            // Joins keys with ", " and trims the trailing separator. For example, keys 1 and 2
            // give "1, 2"; no keys give "Empty Dictionary".
            get
            {
                string keys = string.Empty;

                if (m_values.Count == 0)
                {
                    return "Empty Dictionary";
                }
                else
                {
                    foreach (K key in m_values.Keys)
                    {
                        keys = keys + key.ToString() + ", ";
                    }

                    keys = keys.Substring(0, keys.Length - 2);

                    return keys;
                }
            }
        }

        /// <summary>
        /// For value types default(V) is not null, so the default value is returned. For reference
        /// types a new instance is built with the parameterless constructor that the new()
        /// constraint guarantees.
        /// </summary>
        internal virtual V Create(K key)
        {
            if (default(V) != null)
            {
                return default(V);
            }
            else
            {
                return Activator.CreateInstance<V>();                
            }
        }

        internal override aaGenericBase Create()
        {
            return new aaGenericKeyGenericValue<K, Kt, Ks, V>();
        }

        /// <summary>
        /// Finds or creates the path one segment at a time. For "3;7", the text "3" is parsed into
        /// a key through Ks.FromString, the value stored under that key is reused or created
        /// through Add, and then "7" is passed to that value's CreateItem. Returns null if a value
        /// is not an aaGenericBase or if any step throws; the exception is logged.
        /// </summary>
        internal override aaGenericBase CreateItem(string hierarchialName)
        {
            try
            {
                if (hierarchialName == string.Empty)
                    return this;

                string toParse = string.Empty;
                string extra = string.Empty;

                int index = hierarchialName.IndexOf(HIERARCHICAL_NAME_SEPARATOR);

                if (index != -1)
                {
                    toParse = hierarchialName.Substring(0, index);
                    extra = hierarchialName.Substring(index + 1);
                }
                else
                {
                    toParse = hierarchialName;
                }

                Ks sinkKey = Activator.CreateInstance<Ks>();
                sinkKey.FromString(toParse);

                // Goes through object because the compiler cannot convert a generic Kt directly to
                // a generic K. A mismatched Kt throws InvalidCastException here, which the catch
                // below logs.
                K key = (K)(object)sinkKey.Value;
                sinkKey.Dispose();
                sinkKey = default(Ks);

                V create;
                create = default(V);

                if (this.Contains(key))
                {
                    create = this[key];
                }
                else
                {
                    create = this.Add(key, Create(key));
                }

                aaGenericBase retVal = create as aaGenericBase;
                if (retVal == null)
                {
                    return null;
                }

                if (extra == string.Empty)
                    return retVal;
                
                return retVal.CreateItem(extra);                                
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Deep-copies the container. Entries are saved into a memory stream, an empty instance
        /// with copied names comes from base.Clone, the stream is rewound and loaded into it with
        /// the latest graphic version, and finally the Cloned hook runs. Errors are logged, and a
        /// null clone then causes a throw.
        /// </summary>
        public override object Clone()
        {            
            Stream stream = null;
            BinaryWriter writer = null;
            BinaryReader reader = null;
            aaGenericKeyGenericValue<K, Kt, Ks, V> clone = null;

            try
            {
                stream = new MemoryStream(); 
                writer = new BinaryWriter(stream);

                // Saving before cloning the base is safe because the clone from Create starts with
                // an empty dictionary, so Load's Add calls cannot hit existing keys.
                Save(writer);

                clone = base.Clone() as aaGenericKeyGenericValue<K, Kt, Ks, V>;

                if (clone != null)   
                {
                    // Rewinds to the start so the reader sees the bytes just written by Save.
                    stream.Position = 0;
                    reader = new BinaryReader(stream);

                    clone.Load(reader, aaGraphicVersion.LatestVersion);

                    writer.Close();
                    writer = null;
                    reader.Close();
                    reader = null;
                    stream.Close();
                    stream = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
            finally
            {                
                if (writer != null) writer.Close();
                if (reader != null) reader.Close();
                if (stream != null) stream.Close();
            }

            if (clone == null)
                throw new Exception("aaGenericKeyGenericValues.Clone - Failed to clone object.");

            if (clone != null)
                Cloned(clone);

            return clone;
        }

        /// <summary>
        /// Hook that runs after a successful Clone, with the finished copy; it does nothing here.
        /// </summary>
        protected internal virtual void Cloned(aaGenericBase clone)
        {
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public virtual V this[K key]
        {
            // A missing key gives default(V), which is null for reference types, unless
            // AutoCreateValues is true; in that case a value from Create(key) is stored through
            // Add and returned. Exceptions are logged and also return default(V).
            get
            {
                try
                {
                    V value;
                    value = default(V);

                    if (m_values.TryGetValue(key, out value))
                    {
                        return value;
                    }
                    else
                    {
                        if (AutoCreateValues == false)
                        {
                            return default(V);
                        }
                        else
                        {
                            return Add(key, Create(key));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                    return default(V);
                }
            }
        }        

        public virtual bool TryGetValue(K key, out V value)
        {
            return m_values.TryGetValue(key, out value);
        }

        public virtual bool Contains(K key)
        {
            return m_values.ContainsKey(key);
        }

        public virtual void Clear()
        {
            try
            {
                foreach (KeyValuePair<K, V> item in m_values)
                {
                    IDisposable d = item.Value as IDisposable;
                    if (d != null) d.Dispose();        
                }

                m_values.Clear();
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Replaces any existing entry, disposing the old value through Remove first. A value that
        /// does not implement IaaSerializable is rejected: the exception is logged and default(V)
        /// is returned. aaGenericBase values get this container as Parent, which resets their
        /// cached path.
        /// </summary>
        public virtual V Add(K key, V value)
        {
            try
            {
                Remove(key);

                IaaSerializable serializable = value as IaaSerializable;

                if (serializable == null)
                    throw new Exception("Value must implement IaaSerializable.");

                aaGenericBase genericBase = value as aaGenericBase;
                if (genericBase != null)
                    genericBase.Parent = this;

                m_values.Add(key, value);

                return value;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return default(V);
            }
        }        

        public virtual void Remove(K key)
        {
            try
            {
                V value;
                if (m_values.TryGetValue(key, out value))
                {
                    if (value != null)
                    {
                        IDisposable d = value as IDisposable;
                        if (d != null) d.Dispose();
                        value = default(V);
                    }

                    m_values.Remove(key);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Same as Remove(key) except that the value is disposed only when bDispose is true, so the
        /// caller can take the value out and keep using it.
        /// </summary>
        public virtual void Remove(K key, bool bDispose)
        {
            try
            {
                V value;
                if (m_values.TryGetValue(key, out value))
                {
                    if ((bDispose) && (value != null))
                    {
                        IDisposable d = value as IDisposable;
                        if (d != null) d.Dispose();
                        value = default(V);
                    }

                    m_values.Remove(key);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Returns a new list, so callers may change the dictionary while walking it. Returns null
        /// only if copying throws.
        /// </summary>
        public List<K> GetKeys()
        {
            try
            {
                List<K> keys = new List<K>();

                foreach (KeyValuePair<K, V> pair in m_values)
                {
                    keys.Add(pair.Key);
                }

                return keys;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        public virtual int GetValues(List<V> values)
        {
            // Assumption: values.Count == 0...

            if (values == null) return 0;

            try
            {
                foreach (KeyValuePair<K, V> pair in m_values)
                {
                    values.Add(pair.Value);
                }

                // Returns the list's total size, not the number added. For example, a list already
                // holding 2 items plus 3 entries returns 5. A null list returns 0 without doing
                // anything.
                return values.Count;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return 0;
            }
        }

        /// <summary>
        /// Splits at the first separator, then scans the values in order and compares each child's
        /// Name, not the dictionary key, with the first segment. The first child that matches
        /// either is returned, when no path remains, or handles the remaining path through its own
        /// Find. Non-aaGenericBase values are skipped.
        /// </summary>
        public override aaGenericBase Find(string hierarchialName)
        {
            if (hierarchialName == string.Empty) return null;

            try
            {
                string name = string.Empty;
                string remaining = string.Empty;

                int index = hierarchialName.IndexOf(aaGenericBase.HIERARCHICAL_NAME_SEPARATOR);
                if (index == -1)
                {
                    name = hierarchialName;
                }
                else
                {
                    name = hierarchialName.Substring(0, index);
                    remaining = hierarchialName.Substring(index + 1);
                }

                foreach (KeyValuePair<K, V> pair in m_values)
                {
                    aaGenericBase generic = pair.Value as aaGenericBase;

                    if (generic == null)
                        continue;

                    if (generic.Name == name)
                    {
                        if (remaining == string.Empty)
                            return generic;
                        else
                            return generic.Find(remaining);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }

            return null;
        }

        // IaaSerializableBinary       
        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            int count = 0;

            // Entries whose key text equals the Font member of aaElementFontLocalizedTypes are
            // counted and left out of the stream. Before writing, the last such font is applied
            // back to this object through SetValue.
            if (this is aaElementFontLocalizations)
            {                
                aaFontType font;

                font = null;

                foreach (KeyValuePair<K,V> pair in m_values)
                {
                    if (pair.Key.ToString() == ((aaElementFontLocalizedTypes)aaElementFontLocalizedTypes.Font).ToString())
                    {
                        count++;
                        font = (pair.Value as aaLocaleItemSingleValue<aaGenericBase>).Value as aaFontType;
                    }
                }

                if (font != null)
                {
                    // to make sure the font does not have replaced value written to it in export.
                    (this as aaElementFontLocalizations).SetValue(font.Value);  
                }
                
            }

            // The count written must equal the number of pairs written below, because Load reads
            // exactly this many pairs.
            w.Write(m_values.Count - count);

            Ks key = Activator.CreateInstance<Ks>();

            foreach (KeyValuePair<K, V> pair in m_values)
            {
                // Converts the key into the helper's type Kt for writing. This is also done for
                // skipped font entries, so a key that cannot convert throws before it is skipped.
                key.Value = (Kt)Convert.ChangeType(pair.Key, key.Type);

                if (this is aaElementFontLocalizations)
                {
                    if (pair.Key.ToString() == ((aaElementFontLocalizedTypes)aaElementFontLocalizedTypes.Font).ToString())
                        continue;
                }

                key.Save(w);

                IaaSerializable serializable = pair.Value as IaaSerializable;
                if (serializable == null)
                    throw new Exception("aaGenericKeyGenericValues.Save - tried to save class which does not implement IaaSerializable.");

                // Each pair is written as the key's Save output followed by the value's Save
                // output, which is the order LoadLatestVersion reads back.
                serializable.Save(w);
            }

            key.Dispose();
            key = default(Ks);
        }

        public override void Load(BinaryReader r, uint graphicVersion)
        {
            LoadLatestVersion(r, graphicVersion);
        }

        /// <summary>
        /// Reads the Int32 count, then for each pair loads the key through the Ks helper, builds a
        /// value with Create(key) and lets it read itself. Exceptions are not caught here. Entries
        /// are added without clearing first, so a key already present, or a key repeated in the
        /// stream, makes Dictionary.Add throw.
        /// </summary>
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            base.Load(r, graphicVersion);
            int count = r.ReadInt32();

            K key;
            V value;

            Ks sinkKey = Activator.CreateInstance<Ks>();

            for (int i = 0; i < count; i++)
            {
                key = default(K);
                value = default(V);

                sinkKey.Load(r, graphicVersion);
                key = (K)(object)sinkKey.Value;

                // Create(key) decides the concrete value type before its data is read, so
                // subclasses can choose a type by key. A null result, or a value that is not
                // IaaSerializable, stops the load with an exception.
                value = Create(key);
                if ((object)value == null)
                    throw new Exception("aaGenericKeyGenericValues.Load() - CreateValue() did not return a class for serialization.");

                IaaSerializable serializable = value as IaaSerializable;
                if (serializable == null)
                    throw new Exception("aaGenericKeyGenericValues.Load - Object returned from CreateValue() does not support IaaSerializable.");

                serializable.Load(r, graphicVersion);

                aaGenericBase genericBase = value as aaGenericBase;
                if (genericBase != null)
                    genericBase.Parent = this;

                m_values.Add(key, value);
            }

            sinkKey.Dispose();
            sinkKey = default(Ks);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates KeyValuePair<K, V> entries straight from the dictionary, so adding or
            // removing entries during the loop throws.
            return m_values.GetEnumerator();
        }
    }

    /// <summary>
    /// Container whose values must be aaGenericBase, so every value gets a Parent link and takes
    /// part in path-based Find and CreateItem.
    /// </summary>
    public class aaGenericKeyGenericBaseContainer<K, Kt, Ks, V> : aaGenericKeyGenericValue<K, Kt, Ks, V>
        where Ks : aaGenericType<Kt>, new()
        where V : aaGenericBase, new()
    {

        public aaGenericKeyGenericBaseContainer()
            : base()
        {
        }
    }
}
