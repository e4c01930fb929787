/*
 * Wraps one value of type T, an aaGenericBase subtype, together with two translation flags and a
 * scoped name. The wrapper sets itself as the value's Parent whenever a value is assigned, cloned
 * or loaded. Save writes the base data, a has-value flag, the value when present, and then both
 * flags; Load reads them back in the same order, so the two methods must change together.
 * Replacing the value or disposing the wrapper disposes the value it holds. A List subclass fixed
 * to aaGenericBase values collects such items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Holds a instance of a animatable object (name, text & source type). This object can be 
    /// part of a localized element.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class aaLocaleItemSingleValue<T> : aaGenericBase
        where T: aaGenericBase, new()
    {
        #region Public Dispose Method


        /// <summary>
        /// Plain storage; the Save and Load methods here neither write nor read it.
        /// </summary>
        public String ScopedName
        {
            get
            {
                return m_scopedName;
            }

            set
            {
                m_scopedName = value;
            }
        }

        /// <summary>
        /// Base disposal runs first, then the held value is disposed and cleared.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (m_value != default(T))
            {
                m_value.Dispose();
                m_value = default(T);
            }
        }
        
        #endregion

        #region Public and internal properties


        public T Value
        {
            get
            {
                return m_value;
            }
            // The previous value is disposed before the new one is stored, so callers must not
            // keep using the old instance.
            set
            {
                if (m_value != null)
                {
                    m_value.Dispose();
                    m_value = default(T);
                }

                m_value = value;
                m_value.Parent = this;
            }
        }

        public bool PrimaryHoldsTranslation
        {
            get
            {
                return m_primaryHoldsTranslation;
            }
            set
            {
                m_primaryHoldsTranslation = value;
            }
        }

        public bool RequiresTranslation
        {
            get
            {
                return m_requiresTranslation;
            }
            set
            {
                m_requiresTranslation = value;
            }
        }
        #endregion

        #region Internal properties

        /// <summary>
        /// Falls back to the value's friendly name when the base one is empty, and to an empty
        /// string when there is no value.
        /// </summary>
        internal override String FriendlyName
        {
            get
            {
                if (base.FriendlyName != String.Empty)
                {
                    return base.FriendlyName;
                }
                else if (m_value != null)
                {
                    return m_value.FriendlyName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion

        #region Interface implementations

        internal override aaGenericBase Create()
        {
            return new aaLocaleItemSingleValue<T>();
        }
        
        /// <summary>
        /// Clones the base part, then clones the value through ICloneable and points its Parent at
        /// the copy. On any exception it logs, disposes the partial copy and returns null.
        /// </summary>
        public override object Clone()
        {
            aaLocaleItemSingleValue<T> newObj = null;

            try
            {
                newObj = base.Clone() as aaLocaleItemSingleValue<T>;

                ICloneable cloneable = (ICloneable)m_value;

                if (cloneable != null)
                {
                    newObj.m_value = (T)cloneable.Clone();
                }
                else
                {
                    newObj.m_value = m_value;
                }

                if (newObj.m_value != null)
                {
                    newObj.m_value.Parent = newObj;
                }

                newObj.m_primaryHoldsTranslation = m_primaryHoldsTranslation;
                newObj.m_requiresTranslation = m_requiresTranslation;
            }
            catch (Exception ex)
            {
                Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'",
                                            this.GetType().FullName, ex.ToString()));
                if (newObj != null)
                {
                    newObj.Dispose();
                    newObj = null;
                }
            }

            return newObj;
        }
        public bool IsInitialized()
        {
            return m_value != null;
        }
        /// <summary>
        /// The item counts as empty when it has no value or when its value reports itself empty;
        /// ToString then returns an empty string.
        /// </summary>
        public override bool IsEmpty()
        {
            return (m_value == null) || 
                    m_value.IsEmpty();
        }        
        public override string ToString()
        {
            if (IsEmpty() == false)
            {                
                return m_value.ToString();
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Compares through the base CompareTo against the other item's Value, not against the
        /// other item itself.
        /// </summary>
        public int CompareTo(aaLocaleItemSingleValue<aaGenericBase> other)
        {
            return base.CompareTo(other.Value);
        }

        #region Streaming Support

        /// <summary>
        /// Reads in Save's order: base data, the has-value flag, the value when present, then
        /// PrimaryHoldsTranslation and RequiresTranslation.
        /// </summary>
        public override void Load(BinaryReader r, UInt32 graphicVersion)
        {
            base.Load(r, graphicVersion);

            Boolean hasValue = r.ReadBoolean();

            if (hasValue == true)
            {
                // The value is loaded into the instance already held; no new instance is created
                // here.
                m_value.Load(r, graphicVersion);
            }
            else
            {
                // When the stream holds no value, any value held so far is disposed and cleared.
                if (m_value != null)
                {
                    m_value.Dispose();
                    m_value = default(T);
                }
            }
            if (m_value != null)
            {
                m_value.Parent = this;
            }
            m_primaryHoldsTranslation = r.ReadBoolean();
            // Save writes RequiresTranslation in this slot; older files hold false in it.
            m_requiresTranslation = r.ReadBoolean();
        }

        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            // This flag tells Load whether a value follows in the stream.
            Boolean hasValue = m_value != null;
            w.Write(hasValue);

            if (hasValue)
            {
                m_value.Save(w);
            }

            w.Write(m_primaryHoldsTranslation);
            // This slot, once m_requiresPostTranslationTransform, is read back by Load into
            // m_requiresTranslation.
            w.Write(m_requiresTranslation);
        }


        #endregion  

        #region Member Declarations
                
        T m_value;
        /// <summary>
        /// Both translation flags start as true for a new item.
        /// </summary>
        bool m_primaryHoldsTranslation = true;
        bool m_requiresTranslation = true;
        String m_scopedName = String.Empty;

        #endregion
    } // aaLocaleItemSingleValue

    /// <summary>
    /// Holds a list of all aaGenericObject instances which are derived from aaLocaleItemSingleValue
    /// </summary>
    public class aaLocaleItemSingleValueList : System.Collections.Generic.List<aaLocaleItemSingleValue<aaGenericBase>>
    {
    }
}
