namespace ElleLix.Visualization.GraphicLibrary
{
    #region

    using System;
    using System.Collections;

    using ElleLix.Diagnostics;

    #endregion

    /// <summary>
    /// Summary description for aaReferenceList.
    /// </summary>
    public class aaReferenceList : IDisposable, ICloneable
    {
        #region Constants and Fields

        /// <summary>
        /// Maps reference names to aaReferenceStruct entries.
        /// </summary>
        private Hashtable m_ReferenceList;

        /// <summary>
        /// The text substitution request type.
        /// </summary>
        private TextSubstitutionRequestType m_requesttype;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="aaReferenceList"/> class.
        /// </summary>
        internal aaReferenceList()
        {
            this.m_ReferenceList = new Hashtable();
            this.m_requesttype = TextSubstitutionRequestType.Tag;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="aaReferenceList"/> class. 
        /// </summary>
        ~aaReferenceList()
        {
            // Runs only when Dispose was not called, because Dispose suppresses finalization, so
            // this logs the missed disposal instead of releasing anything.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets Count.
        /// </summary>
        internal int Count
        {
            get
            {
                return this.m_ReferenceList.Count;
            }
        }

        /// <summary>
        /// Gets or sets RequestType.
        /// </summary>
        internal TextSubstitutionRequestType RequestType
        {
            get
            {
                return this.m_requesttype;
            }

            set
            {
                this.m_requesttype = value;
            }
        }

        /// <summary>
        /// Gets or sets Referencelist.
        /// </summary>
        internal Hashtable Referencelist
        {
            get
            {
                return this.m_ReferenceList;
            }

            set
            {
                this.m_ReferenceList = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// disposes the resources consumed
        /// </summary>
        public void Dispose()
        {
            // Dispose can be called more than once; after the first call the table is null, so the
            // Add methods return false and Count and Clear must not be used.
            if (this.m_ReferenceList != null)
            {
                this.m_ReferenceList.Clear();
                this.m_ReferenceList = null;
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a reference to the list
        /// </summary>
        /// <param name="ReferenceName">refence name to register for text substitution
        /// </param>
        /// <param name="ObjectToCall">object to register for text substitution
        /// </param>
        /// <returns>
        /// true on success, false on failure
        /// </returns>
        internal bool AddTextString(string ReferenceName, object ObjectToCall)
        {
            try
            {
                string References = ReferenceName;
                if (this.m_ReferenceList != null)
                {
                    // Keys here are the name exactly as given, with no upper-casing, unlike the
                    // four-argument Add, so "Tag1" and "TAG1" become separate entries through this
                    // method.
                    if (this.m_ReferenceList.Contains(References) == true)
                    {
                        // If aaReferenceStruct is a value type, this cast unboxes a copy, so the
                        // changes only take effect once the entry is stored again below.
                        aaReferenceStruct Istruct = (aaReferenceStruct)this.m_ReferenceList[References];
                        Istruct.ObjectCallingList.Add(ObjectToCall);
                        // Removing and re-adding stores the updated entry under the same key; the
                        // count does not change.
                        this.m_ReferenceList.Remove(References);
                        this.m_ReferenceList.Add(References, Istruct);
                    }
                    else
                    {
                        aaReferenceStruct istruct = new aaReferenceStruct();
                        // Each new entry gets its own caller list, so callers of different
                        // references never share a list.
                        istruct.ObjectCallingList = new ArrayList();

                        // A new reference starts with old and new text equal and not dirty,
                        // meaning no substitution is pending yet.
                        istruct.NewString = ReferenceName;
                        istruct.OldString = ReferenceName;
                        istruct.ReferenceName = ReferenceName;
                        istruct.ObjectCallingList.Add(ObjectToCall);
                        istruct.dirty = false;
                        this.m_ReferenceList.Add(References, istruct);
                    }

                    // Duplicate callers are not filtered, so the same object registered twice is
                    // listed twice.
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(
                    string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, e.ToString()));
                return false;
            }
            return false;
        }

        /// <summary>
        /// Adds a reference to the list
        /// </summary>
        /// <param name="ReferenceName">
        /// Reference name
        /// </param>
        /// <param name="ObjectToCall">
        /// Object to call
        /// </param>
        /// <param name="type">
        /// Required type of source
        /// </param>
        /// <returns>
        /// true on success, false on failure
        /// </returns>
        internal bool Add(string ReferenceName, object ObjectToCall, RequiredType type)
        {
            // Passing Unknown as the data type means no source-type flags are added to an existing
            // entry beyond those it already has.
            return this.Add(ReferenceName, ObjectToCall, type, TextSubstitutionDataType.Unknown);
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="reference">
        /// The reference.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        internal bool Add(aaReferenceStruct reference)
        {
            try
            {
                // An existing entry with the same name is kept unchanged and the call still
                // returns true, so true does not mean the passed entry was stored.
                if (!this.m_ReferenceList.Contains(reference.ReferenceName))
                {
                    this.m_ReferenceList.Add(reference.ReferenceName, reference);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a reference to the list
        /// </summary>
        /// <param name="ReferenceName">
        /// Reference Name
        /// </param>
        /// <param name="ObjectToCall">
        /// Object To Call
        /// </param>
        /// <param name="type">
        /// Required type of data changes from this reference
        /// </param>
        /// <param name="dstype">
        /// Type of data changes from this reference
        /// </param>
        /// <returns>
        /// true on success and false on failure
        /// </returns>
        internal bool Add(string ReferenceName, object ObjectToCall, RequiredType type, TextSubstitutionDataType dstype)
        {
            try
            {
                // Lookups use the upper-cased name, so "Tag1" and "tag1" share one entry, while
                // the entry itself keeps the casing from the first call.
                string References = ReferenceName.ToUpper();
                if (this.m_ReferenceList != null)
                {
                    if (this.m_ReferenceList.Contains(References) == true)
                    {
                        aaReferenceStruct Istruct = (aaReferenceStruct)this.m_ReferenceList[References];
                        // Unknown never overwrites a required type set earlier, so a later caller
                        // without a preference does not erase an earlier one.
                        if (type != RequiredType.UNKNOWN)
                        {
                            Istruct.type = type;
                        }

                        // Source types accumulate as a bitwise OR across callers, so an entry
                        // registered with one type and then another carries both flags.
                        Istruct.DatasourceType = Istruct.DatasourceType | dstype;
                        Istruct.ObjectCallingList.Add(ObjectToCall);
                        this.m_ReferenceList.Remove(References);
                        this.m_ReferenceList.Add(References, Istruct);
                    }
                    else
                    {
                        aaReferenceStruct istruct = new aaReferenceStruct();
                        istruct.ObjectCallingList = new ArrayList();

                        // The stored strings keep the caller's casing; only the table key is
                        // upper-cased.
                        istruct.NewString = ReferenceName;
                        istruct.OldString = ReferenceName;
                        istruct.ReferenceName = ReferenceName;
                        istruct.type = type;
                        istruct.DatasourceType = dstype;
                        istruct.ObjectCallingList.Add(ObjectToCall);
                        istruct.dirty = false;
                        this.m_ReferenceList.Add(References, istruct);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(
                    string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, e.ToString()));
                return false;
            }
            return false;
        }

        /// <summary>
        /// The clear.
        /// </summary>
        internal void Clear()
        {
            // Requires that Dispose has not run, because the table is null afterwards.
            this.m_ReferenceList.Clear();
        }

        /// <summary>
        /// Gets the hashtable mapping tag name to aaReferenceStruct
        /// </summary>
        /// <returns>
        /// internal hashtable
        /// </returns>
        internal Hashtable GetReferenceList()
        {
            // Returns the live table, not a copy, so changes made through it change this list.
            return this.m_ReferenceList;
        }
        #endregion

        #region Implemented Interfaces

        #region ICloneable

        /// <summary>
        /// Copies the object and all its resources
        /// </summary>
        /// <returns>
        /// deep copied object
        /// </returns>
        public virtual object Clone()
        {
            // The request type is copied along with the entries, so the clone substitutes the same
            // kind of text.
            aaReferenceList list = new aaReferenceList();
            list.RequestType = this.m_requesttype;
            Hashtable newlist = new Hashtable();
            if (newlist != null && this.m_ReferenceList != null)
            {
                IDictionaryEnumerator myenum = this.m_ReferenceList.GetEnumerator();
                while (myenum.MoveNext())
                {
                    aaReferenceStruct reference = (aaReferenceStruct)myenum.Value;
                    aaReferenceStruct istruct = new aaReferenceStruct();

                    istruct.dirty = reference.dirty;
                    istruct.DatasourceType = reference.DatasourceType;
                    istruct.NewString = reference.NewString;
                    istruct.OldString = reference.OldString;
                    istruct.ReferenceName = reference.ReferenceName;
                    istruct.type = reference.type;
                    // A new caller list is built for each entry, so adding callers to the clone
                    // does not change the original, although both lists refer to the same caller
                    // objects.
                    istruct.ObjectCallingList = new ArrayList();
                    for (int i = 0; i < reference.ObjectCallingList.Count; i++)
                    {
                        istruct.ObjectCallingList.Add(reference.ObjectCallingList[i]);
                    }

                    // Entries in the clone keep the same keys as in the original table.
                    newlist.Add(myenum.Key, istruct);
                }
            }

            list.Referencelist = newlist;
            return list;
        }

        #endregion

        #endregion
    }
}
