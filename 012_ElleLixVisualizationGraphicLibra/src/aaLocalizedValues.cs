/*
 * Holds per-locale values for several animation and element kinds, each built on the generic
 * multi-value locale item base with a key type, a stored value type and a value-type tag. The
 * integer-keyed list kinds (radio button group, combo box, list box) share
 * aaListAnimationLocalizations, which adds an animation data type that Save writes after the base
 * data and Load reads back in the same order. Check box and edit box entries are keyed by enum and
 * named by the enum's numeric value. String substitution and graphic attribute entries are keyed
 * by string and hold custom single-value objects made through CreateSubType. Those single-value
 * classes write their fields in a fixed order that their Load methods must read back identically.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Integer-keyed locale item for list-like animations, plus a data type value that is persisted
    /// along with the entries.
    /// </summary>
    [DebuggerDisplay ("ListAnimation = {m_values.Count} configured with {m_animationDataType} data type.")]
    internal class aaListAnimationLocalizations : aaLocaleItemMultiValue<int, int, aaIntType>
    {
        /// <summary>
        /// Starts as Static until a caller sets it or Load replaces it with the stored value.
        /// </summary>
        protected aaAnimationDataType m_animationDataType = aaAnimationDataType.Static;

        internal aaAnimationDataType AnimationDataType
        {
            get { return m_animationDataType; }
            set { m_animationDataType = value; }
        }

        /// <summary>
        /// Base data goes first and the data type follows as a 16-bit value; Load reads in exactly
        /// this order, so a change to either method must be matched in the other.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);
            w.Write((short)m_animationDataType);
        }

        /// <summary>
        /// Mirrors Save: the base reads its own data, and the next Int16 in the stream is taken as
        /// the data type.
        /// </summary>
        public override void Load(BinaryReader r, UInt32 graphicVersion)
        {
            base.Load(r, graphicVersion);   

            m_animationDataType = (aaAnimationDataType)r.ReadInt16();
        }

        /// <summary>
        /// Reports no associated font for any key, so list entries are never tied to an element
        /// font.
        /// </summary>
        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }
  
    /// <summary>
    /// Radio button group entries: inherits the list storage and data type and names each item by
    /// its index.
    /// </summary>
    internal class aaRadioButtonAnimationLocalizations : aaListAnimationLocalizations
    {
        #region Properties

        /// <summary>
        /// Hands out the underlying dictionary itself, so callers that change it change this
        /// object's entries; RootHidden makes the debugger list the entries directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<int, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            // Returns a new, empty instance of this same class, with no entries copied.
            return new aaRadioButtonAnimationLocalizations();
        }

        internal override string CreateFriendlyName(int key)
        {
            // Produces "Item" followed by the key, for example key 3 gives "Item3" and key -1
            // gives "Item-1".
            string value = string.Format("Item{0}", key);

            return value;
        }

        public override aaAnimationType AnimationType
        {
            get { return aaAnimationType.RadioButtonGroup; }
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Check box localizations keyed by the check box enum, with byte values tagged as aaByteType.
    /// </summary>
    [DebuggerDisplay ("CheckBoxString = {m_values[aaCheckBoxAnimationLocalizedTypes.CheckBoxString].Value}")]
    internal class aaCheckboxAnimationLocalizations : aaLocaleItemMultiValue<aaCheckBoxAnimationLocalizedTypes, byte, aaByteType>
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaCheckBoxAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaCheckboxAnimationLocalizations();
        }

        internal override string CreateName(aaCheckBoxAnimationLocalizedTypes key)
        {
            // The name is the key's number, such as "0", rather than the enum name.
            aaCheckBoxAnimationLocalizedTypes value = key;

            return ((int)value).ToString();
        }

        /// <summary>
        /// Only the CheckBoxString entry has the element font attached; every other key returns
        /// false.
        /// </summary>
        internal override bool AttachElementFont(aaCheckBoxAnimationLocalizedTypes key)
        {
            return key == aaCheckBoxAnimationLocalizedTypes.CheckBoxString;
        }

        /// <summary>
        /// Identifies this item as belonging to a check box animation.
        /// </summary>
        public override aaAnimationType AnimationType
        {
            get { return aaAnimationType.CheckBox; }
        }
        #endregion
    }

    /// <summary>
    /// Edit box localizations, laid out the same way as the check box ones but keyed by the edit
    /// box enum.
    /// </summary>
    [DebuggerDisplay ("EditBoxString = {m_values[aaEditBoxAnimationLocalizedTypes.EditBoxString].Value}")]
    internal class aaEditboxAnimationLocalizations : aaLocaleItemMultiValue<aaEditBoxAnimationLocalizedTypes, byte, aaByteType>
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<aaEditBoxAnimationLocalizedTypes, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }
        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaEditboxAnimationLocalizations();
        }

        internal override string CreateName(aaEditBoxAnimationLocalizedTypes key)
        {
            // As with check boxes, the name is the key's number.
            aaEditBoxAnimationLocalizedTypes value = key;

            return ((int)value).ToString();
        }

        internal override bool AttachElementFont(aaEditBoxAnimationLocalizedTypes key)
        {
            // Only the EditBoxString entry gets the element font; other keys return false.
            return key == aaEditBoxAnimationLocalizedTypes.EditBoxString;
        }

        public override aaAnimationType AnimationType
        {
            get { return aaAnimationType.EditBox; }
        }
        #endregion
    }

    /// <summary>
    /// Combo box entries: integer-keyed list items using the shared list storage and animation data
    /// type.
    /// </summary>
    internal class aaComboBoxAnimationLocalizations : aaListAnimationLocalizations
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<int, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        public override aaAnimationType AnimationType
        {
            get
            {
                return aaAnimationType.ComboBox;
            }
        }


        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaComboBoxAnimationLocalizations();
        }

        internal override string CreateFriendlyName(int key)
        {
            // Same naming as the other list kinds, for example key 0 gives "Item0".
            string value = string.Format("Item{0}", key);

            return value;
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }

        #endregion
    }

    /// <summary>
    /// List box entries, stored and named like the combo box and radio button kinds.
    /// </summary>
    [DebuggerDisplay ("ListBox = {m_values.Count} configured.")]
    internal class aaListBoxAnimationLocalizations : aaListAnimationLocalizations
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<int, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        public override aaAnimationType AnimationType
        {
            get
            {
                return aaAnimationType.ListBox;
            }
        }

        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaListBoxAnimationLocalizations();
        }

        /// \sa aaLocaleItem.CreateFriendlyName
        internal override string CreateFriendlyName(int key)
        {
            string value = string.Format("Item{0}", key);

            return value;
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Integer-keyed values for a client control that can be exported to and imported from a plain
    /// int-to-string dictionary.
    /// </summary>
    [DebuggerDisplay("WKCC = {m_values.Count} configured.")]
    internal class aaWellKnownClientControlLocalizations : aaLocaleItemMultiValue<int, int, aaIntType>
    {
        internal List<int> m_substituablestrings;
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<int, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        #endregion

        #region aaLocaleItem<int, aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaWellKnownClientControlLocalizations();
        }

        /// \sa aaLocaleItem.CreateFriendlyName
        internal override string CreateFriendlyName(int key)
        {
            string value = string.Format("Item{0}", key);

            return value;
        }
        #endregion

        /// <summary>
        /// Builds a new dictionary with one entry per stored key; when m_values is null the result
        /// is simply empty rather than null.
        /// </summary>
        internal Dictionary<int, string> ToDictionary()
        {
            Dictionary<int, string> retVal = new Dictionary<int, string>();

            if(m_values != null)
            {
                foreach (KeyValuePair<int, aaLocaleItemSingleValue<aaGenericBase>> kvp in m_values)
                {
                    string value = string.Empty;

                    // The value is looked up through GetValue; a null result leaves the empty
                    // string, so each key still appears in the output.
                    aaGenericBase genericBase = GetValue(kvp.Key);
                    if (genericBase != null)
                    {
                        value = genericBase.ToString();
                    }

                    retVal.Add(kvp.Key, value);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes every pair through SetValue and then consolidates once over all the keys it was
        /// given. The values argument must not be null, since the foreach would throw.
        /// </summary>
        internal void FromDictionary(Dictionary<int, string> values)
        {
            List<int> keysToConsolidate = new List<int>();
            foreach(KeyValuePair<int, string> kvp in values)
            {
                // A null string is stored as string.Empty, so SetValue never receives null from
                // this method.
                if (kvp.Value != null)
                {
                    this.SetValue(kvp.Key, kvp.Value);
                }
                else
                {
                    this.SetValue(kvp.Key, string.Empty);
                }

                keysToConsolidate.Add(kvp.Key);
            }

            // Consolidation runs a single time after every value is set, and it is given each key
            // from the input dictionary.
            ConsolidateListItems(keysToConsolidate);
            keysToConsolidate.Clear();
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
    }

    /// <summary>
    /// String-keyed substitutions, each entry holding an aaStringSubstitutionSingleValue with an
    /// old and a new string.
    /// </summary>
    [DebuggerDisplay ("StringSubstitutions = {m_values.Count} configured.")]
    internal class aaStringSubstitutionLocalizations : aaLocaleItemMultiValue<string, string, aaStringType>
    {
        #region Member Variables

        internal const char ELEMENT_PHRASE_SEPARATOR = '|';
        #endregion

        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<string, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }
        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaStringSubstitutionLocalizations();
        }

        internal override aaGenericBase CreateSubType(string key)
        {
            // The key is ignored; every entry gets a fresh substitution value.
            return new aaStringSubstitutionSingleValue();
        }

        internal override string CreateFriendlyName(string key)
        {
            // For an existing substitution entry the name is "old->new", for example "Open" and
            // "Ouvrir" give "Open->Ouvrir". If either string is empty the name is empty. A missing
            // entry, or one holding another value type, falls back to the base naming.
            aaLocaleItemSingleValue<aaGenericBase> kvp = this[key];
            if (kvp != null)
            {
                aaStringSubstitutionSingleValue stringSub = kvp.Value as aaStringSubstitutionSingleValue;
                if (stringSub != null)
                {
                    if ((stringSub.OldString == string.Empty) ||
                        (stringSub.NewString == string.Empty))
                    {
                        return string.Empty;
                    }

                    return stringSub.OldString + "->" + stringSub.NewString;
                }
            }

            return base.CreateFriendlyName(key);
        }

        internal static string GenerateStringSubstitutionID(string stringID, aaLocaleItemIdentifier identifier)
        {
            // Joins the string ID with the identifier's element ID, localized element ID and
            // locale item ID as text, with no separator between the parts.
            return stringID + identifier.ElementID + identifier.LocalizedElementID + identifier.LocaleItemID;
        }

        /// <summary>
        /// For a substitution entry, the primary translation is the old string, meaning the text
        /// being replaced, rather than the new one.
        /// </summary>
        internal override string GetPrimaryTranslationFromCurrent(string key)
        {
            aaLocaleItemSingleValue<aaGenericBase> kvp = this[key];
            if (kvp != null)
            {
                aaStringSubstitutionSingleValue stringSub = kvp.Value as aaStringSubstitutionSingleValue;
                if (stringSub != null)
                {
                    return stringSub.OldString;
                }
            }

            return base.GetPrimaryTranslationFromCurrent(key);
        }

        /// <summary>
        /// Maps each old string to its new string. When two entries share the same OldString, only
        /// the first one met in the dictionary's enumeration order is kept, and null entries are
        /// skipped.
        /// </summary>
        internal Dictionary<string, string> GetSubstitutedStringList()
        {
            Dictionary<string, string> subStrings = new Dictionary<string, string>();

            foreach (KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> kvp in m_values)
            {
                if (kvp.Value != null)
                {
                    aaStringSubstitutionSingleValue stringSub = kvp.Value.Value as aaStringSubstitutionSingleValue;

                    if (stringSub != null)
                    {
                        if (!subStrings.ContainsKey(stringSub.OldString))
                        {
                            subStrings.Add(stringSub.OldString, stringSub.NewString);
                        }
                    }
                }

            }

            return subStrings;
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
        #endregion
    }

    /// <summary>
    /// One substitution: the text replaced, its replacement, an element ID and a locale item
    /// identifier. ToString, FromString, IsEmpty and CompareTo all look only at NewString.
    /// </summary>
    [DebuggerDisplay("StringSubstitution: OldString = {OldString}, NewString = {NewString}")]
    internal class aaStringSubstitutionSingleValue : aaGenericBase
    {
        #region Constructor

        public aaStringSubstitutionSingleValue()
		{
		}

        #endregion

        #region aaGenericBase Overrides

        /// <summary>
        /// Has no initializer; Load replaces it with a newly read identifier, and Save calls
        /// ItemIdentifier.Save on whatever it currently holds.
        /// </summary>
        internal aaLocaleItemIdentifier ItemIdentifier;
        internal string OldString = string.Empty;
        internal string NewString = string.Empty;
        internal string ElementID = string.Empty;

        internal override string FriendlyName
        {
            get { return OldString; }
        }

        internal override aaGenericBase Create()
        {
            return new aaStringSubstitutionSingleValue();
        }

        public override object Clone()
        {
            // The base clone is cast with "as"; the field copies below assume that base.Clone
            // produced this type, because a null here would throw on the next line.
            aaStringSubstitutionSingleValue genSubClone = base.Clone() as aaStringSubstitutionSingleValue;

            genSubClone.OldString = OldString;
            genSubClone.NewString = NewString;
            genSubClone.ElementID = ElementID;
            // The identifier is assigned directly rather than cloned.
            genSubClone.ItemIdentifier = ItemIdentifier;

            return genSubClone;
        }

        public override string ToString()
        {
            return NewString;
        }

        public override void FromString(string value)
        {
            NewString = value;
        }

        /// <summary>
        /// An entry with a null or zero-length replacement counts as empty, whatever OldString
        /// holds.
        /// </summary>
        public override bool IsEmpty()
        {
            return ((NewString == null) || (NewString.Length == 0));
        }

        /// <summary>
        /// Tests only for equality of NewString. It returns 0 when equal and 1 otherwise, and never
        /// a negative value. Passing an object of another type throws InvalidCastException from the
        /// cast.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument compares as greater unless NewString is also null.
                if (NewString != null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                aaStringSubstitutionSingleValue strSub = (aaStringSubstitutionSingleValue)obj;

                if (NewString != strSub.NewString)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Writes base data, then OldString, NewString and ElementID, then the identifier, in the
        /// order LoadLatestVersion reads them. Each string must be non-null, since
        /// BinaryWriter.Write(string) throws on null.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            w.Write(OldString);
            w.Write(NewString);
            w.Write(ElementID);

            ItemIdentifier.Save(w);
        }

        public override void Load(BinaryReader r, UInt32 graphicVersion)
        {
            // Streams below version 123 read nothing, not even the base data, so for example
            // version 122 leaves every field at its default.
            if (graphicVersion >= 123)
            {
                LoadLatestVersion(r, graphicVersion);
            }
        }

        void LoadLatestVersion(BinaryReader r, UInt32 graphicVersion)
        {
            // Reads the base data first, then the three strings and the identifier, exactly
            // matching Save.
            base.Load(r, graphicVersion);

            OldString = r.ReadString();
            NewString = r.ReadString();
            ElementID = r.ReadString();

            ItemIdentifier = new aaLocaleItemIdentifier();
            ItemIdentifier.Load(r, graphicVersion);
        }
        #endregion
    }

    /// <summary>
    /// String-keyed graphic attribute values, each entry holding an attribute name and its value.
    /// </summary>
    [DebuggerDisplay("GraphicAttributes: {m_values.Count} configured.")]
    internal class aaGraphicAttributeLocalizations : aaLocaleItemMultiValue<string, string, aaStringType>
    {
        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<string, aaLocaleItemSingleValue<aaGenericBase>> Values
        {
            get { return m_values; }
        }

        #endregion

        #region aaLocaleItem<aaGenericBase> Overrides

        /// \sa aaLocaleItem.Create
        internal override aaGenericBase Create()
        {
            return new aaGraphicAttributeLocalizations();
        }

        internal override aaGenericBase CreateSubType(string key)
        {
            // The key is ignored; every entry gets a fresh attribute value.
            return new aaGraphicAttributeSingleValue();
        }

        internal override string CreateFriendlyName(string key)
        {
            // The default name is the key itself. It is replaced only by a non-empty
            // AttributeName, so key "a1" holding attribute "FillColor" is shown as "FillColor".
            string friendlyName = key.ToString();

            aaLocaleItemSingleValue<aaGenericBase> kvp = this[key];
            if (kvp != null)
            {
                aaGraphicAttributeSingleValue genSub = kvp.Value as aaGraphicAttributeSingleValue;
                if ((genSub != null) && (genSub.AttributeName != string.Empty))
                {
                    friendlyName = genSub.AttributeName;
                }
            }

            return friendlyName;
        }

        public override bool HasAssociatedFont(string key)
        {
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Attribute name and value pair; only the value takes part in ToString, FromString,
    /// FromObject, IsEmpty and CompareTo.
    /// </summary>
    [DebuggerDisplay("GraphicAttribute: Attribute = {m_attributeName}, Value = {m_value}")]
    internal class aaGraphicAttributeSingleValue : aaGenericBase
    {
        #region Member Variables

        internal string m_attributeName = string.Empty;
        internal string m_value = string.Empty;
        #endregion

        #region Constructor / Destructor

        public aaGraphicAttributeSingleValue()
        {
        }

        /// <summary>
        /// Stores both arguments as given, with no check for null.
        /// </summary>
        public aaGraphicAttributeSingleValue(string attributeName, string value)
        {
            m_attributeName = attributeName;
            m_value = value;
        }
        #endregion

        #region Properties

        public string AttributeName
        {
            get
            {
                return m_attributeName;
            }
            set
            {
                m_attributeName = value;
            }
        }
        
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
        #endregion

        #region aaGenericBase Overrides

        internal override string FriendlyName
        {
            get { return m_attributeName; }
        }

        internal override aaGenericBase Create()
        {
            return new aaGraphicAttributeSingleValue();
        }

        public override object Clone()
        {
            // Relies on base.Clone returning this type, as with the substitution value, before the
            // name and value are copied across.
            aaGraphicAttributeSingleValue genSubClone = base.Clone() as aaGraphicAttributeSingleValue;

            genSubClone.m_attributeName = m_attributeName;
            genSubClone.m_value = m_value;

            return genSubClone;
        }

        public override string ToString()
        {
            return m_value;
        }

        public override void FromString(string value)
        {
            m_value = value;
        }

        /// <summary>
        /// A null argument leaves the value unchanged, a string replaces it, and any other type
        /// throws.
        /// </summary>
        public override void FromObject(object obj)
        {
            if (obj == null)
            {
                return;
            }

            if(obj is string)
            {
                m_value = (string)obj;                
            }
            else
            {
                throw new Exception("aaGraphicAttributeSingleValue.FromObject - Incorrect type passed in.");
            }
        }

        public override bool IsEmpty()
        {
            return ((m_value == null) || (m_value.Length == 0));
        }

        /// <summary>
        /// Accepts a string or another attribute value and compares only the value text. It returns
        /// 0 when equal and 1 when different, never a negative number. A null argument gives 1
        /// unless m_value is null, and any other type throws.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null)
            {
                if (m_value != null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            string value = string.Empty;
            if (obj is string)
            {
                value = (string)obj;
            }
            else if (obj is aaGraphicAttributeSingleValue)
            {
                value = ((aaGraphicAttributeSingleValue)obj).Value;
            }
            else
            {
                throw new Exception("aaGraphicAttributeSingleValue.CompareTo - Incorrect type passed in.");
            }

            if (m_value != value)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes base data, then the name, then the value; LoadLatestVersion reads them back in
        /// the same order. Both strings must be non-null for BinaryWriter.
        /// </summary>
        public override void Save(BinaryWriter w)
        {
            base.Save(w);

            w.Write(m_attributeName);
            w.Write(m_value);
        }

        /// <summary>
        /// Unlike the substitution value, this reads the full layout for every graphicVersion, with
        /// no version check.
        /// </summary>
        public override void Load(BinaryReader r, UInt32 graphicVersion)
        {
            LoadLatestVersion(r, graphicVersion);
        }

        void LoadLatestVersion(BinaryReader r, UInt32 graphicVersion)
        {
            base.Load(r, graphicVersion);

            m_attributeName = r.ReadString();
            m_value = r.ReadString();
        }
        #endregion
    }
}
