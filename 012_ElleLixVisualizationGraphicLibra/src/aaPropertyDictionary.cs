/*
 * Wraps a HybridDictionary so that entries can be filled on demand. A single-key miss in Contains
 * or the indexer fires PopulateKey with that key. A whole-collection request (Keys, Values, Count,
 * CopyTo or enumeration) fires PopulateAllKeys first. In both cases the inner map is read again
 * after the event, so entries a handler adds are seen. Add, Remove, Clear and the indexer setter
 * go straight to the inner map without events. Dispose clears and drops the inner map, after which
 * members that use it would throw.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Specialized;
using ElleLix.Visualization.GraphicLibrary.CommonControls;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibraryInternal;
using System.Runtime.CompilerServices;

#endregion

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// Our own version of <c>IDictionary</c> which relies on a HybridDictionary
	/// and lets the client populate keys on demand
	/// </summary>
	internal class aaPropertyDictionary : IDictionary, IDisposable
	{
		#region Data Members
		private HybridDictionary m_mapDictionary;

		// Notifies the client of need to populate
		private event PopulateKeyHandler PopulateKeyEvents;
		private event EventHandler PopulateAllEvents;

		#endregion Data Members

		#region Properties

		/// <summary>aaPropertyDictionary::Event PopulateKey</summary>
		/// <remarks>Fired when a key is required that is not yet in the dictionary</remarks>
		public event PopulateKeyHandler PopulateKey
		{
			// Synchronized locks this instance while a handler is added or removed, so changes to
			// the handler list happen one at a time.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add{	PopulateKeyEvents += value; }

			[MethodImpl( MethodImplOptions.Synchronized )]
			remove{	PopulateKeyEvents -= value; }
		}

		/// <summary>aaPropertyDictionary::Event PopulateAllKeys</summary>
		/// <remarks>Fired when all keys or values are requested</remarks>
		public event EventHandler PopulateAllKeys
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add{	PopulateAllEvents += value; }

			[MethodImpl( MethodImplOptions.Synchronized )]
			remove{	PopulateAllEvents -= value; }
		}
		#endregion Properties

		#region IDictionary Members

		public void Add(object key, object value)
		{
			m_mapDictionary.Add(key, value);
		}

		public void Clear()
		{
			m_mapDictionary.Clear();
		}

		public bool Contains(object key)
		{
			// Only a miss fires the event; a key already present returns at once without calling
			// handlers.
			if( m_mapDictionary.Contains(key) )
				return true;
		
			// Not in the dictionary, may not have been populated...populate it
			if (PopulateKeyEvents != null)
			{
				// Handlers run synchronously, so any entry they add is already there for the
				// second Contains check.
				PopulateKeyEvents(this, new PopulateEventArgs(key));
			}
			return m_mapDictionary.Contains(key);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			if ( PopulateAllEvents != null )
			{
				PopulateAllEvents(this, EventArgs.Empty);
			}
			return m_mapDictionary.GetEnumerator();
		}

		public bool IsFixedSize
		{
			get
			{
				return m_mapDictionary.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return m_mapDictionary.IsReadOnly;
			}
		}

		public ICollection Keys
		{
			get
			{
				if ( PopulateAllEvents != null )
				{
					PopulateAllEvents(this, EventArgs.Empty);
				}
				return m_mapDictionary.Keys;
			}
		}

		public void Remove(object key)
		{
			m_mapDictionary.Remove(key);
		}

		public ICollection Values
		{
			get
			{
				if ( PopulateAllEvents != null )
				{
					PopulateAllEvents(this, EventArgs.Empty);
				}
				return m_mapDictionary.Values;
			}
		}

		public object this[object key]
		{
			get
			{
                // A key stored with a null value looks like a miss here, so reading it fires
                // PopulateKey on every access.
                object obj = m_mapDictionary[key];
                if (obj != null)
                    return obj;

				if ( PopulateKeyEvents != null )
				{
					PopulateKeyEvents(this, new PopulateEventArgs(key));
				}
				return m_mapDictionary[key];
			}
			set
			{
				// Setting never fires events and replaces any existing value for the key.
				m_mapDictionary[key] = value;
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo(System.Array array, int index)
		{
			if ( PopulateAllEvents != null )
			{
				PopulateAllEvents(this, EventArgs.Empty);
			}
			m_mapDictionary.CopyTo(array, index);
		}

		public int Count
		{
			get
			{
				if ( PopulateAllEvents != null )
				{
					PopulateAllEvents(this, EventArgs.Empty);
				}
				return m_mapDictionary.Count;
			}
		}

		/// <summary>
		/// Unlike Count, does not fire PopulateAllKeys, so it reports only the entries loaded so
		/// far.
		/// </summary>
		public int CurrentCount
		{
			get
			{
				return m_mapDictionary.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return m_mapDictionary.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return m_mapDictionary.SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			if ( PopulateAllEvents != null )
			{
				PopulateAllEvents(this, EventArgs.Empty);
			}
			// Fires the same event as the typed GetEnumerator and enumerates DictionaryEntry
			// items.
			return ((System.Collections.IEnumerable)m_mapDictionary).GetEnumerator();
		}
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // The null check lets Dispose be called more than once without failing.
            if (m_mapDictionary != null)
            {
                m_mapDictionary.Clear();
                m_mapDictionary = null;
            }
            RootType = null;
        }
        #endregion

		public aaPropertyDictionary()
		{
			m_mapDictionary = new HybridDictionary();
		}
		/// <summary>
		/// RootType and BrowseableOnly are set by users of this class; here only Dispose touches
		/// RootType.
		/// </summary>
		public Type RootType;
		public bool BrowseableOnly = false;
	}
} // namespace ElleLix.Visualization.GraphicLibrary
