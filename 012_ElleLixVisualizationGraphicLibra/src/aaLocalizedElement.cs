using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using System.Xml;

using System.Resources;


using ElleLix.MessageExchange;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Holds the per-locale translations of a graphic element.
    /// </summary>
    [DebuggerDisplay("'{m_graphicElement.Name,nq}': {m_values.Count,nq} locales configured.")]
    [DebuggerTypeProxy(typeof(aaDictionaryDebugView))]
    public class aaLocalizedElement : aaGenericKeyGenericBaseContainer<int, int, aaIntType, aaLocalizedElementLocale>
    {
        /// <summary>
        /// Debugger view that lists each locale id with its translations instead of showing the raw
        /// container.
        /// </summary>
        public class aaDictionaryDebugView
        {
            private aaLocalizedElement dictionary;

            public aaDictionaryDebugView(aaLocalizedElement inDictionary)
            {
                dictionary = inDictionary;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public KeyValuePairs[] Values
            {
                get
                {
                    // The array is sized from Count, so keys returned by GetKeys must match Count
                    // or the loop overruns or leaves nulls.
                    KeyValuePairs[] items = new KeyValuePairs[dictionary.Count];
                    
                    int i = 0;
                    foreach (int key in dictionary.GetKeys())
                    {
                        items[i] = new KeyValuePairs(key, dictionary[key]);
                        i++;
                    }

                    return items;
                }
            }
        }

        /// <summary>
        /// Holds one locale id and its translations for the debugger display; the fields are read
        /// only by the debugger.
        /// </summary>
        [DebuggerDisplay("{key} {aaLocaleManager.GetShortLanguageNameFromID(key)}: {value.KeysToString,nq}")]
        public class KeyValuePairs
        {
            private int key;
            private aaLocalizedElementLocale value;

            public KeyValuePairs(int key, aaLocalizedElementLocale value)
            {
                this.key = key;
                this.value = value;
            }
        }

        /// <summary>
        /// the element id of this localized element.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint                m_elementID = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private aaGraphicElement    m_graphicElement = null;

        /// <summary>
        /// Disposes of the device
        /// </summary>
        /// <remark>
        /// Call this function to explicilty release resources and memory
        /// utilized by the container and its children
        /// </remark>
        public override void Dispose()
        {
            base.Dispose();
            m_graphicElement = null;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override string KeysToString
        {
            get
            {
                string keys = string.Empty;

                // An empty container shows a fixed text, which also keeps the Substring below from
                // running on an empty string.
                if (m_values.Count == 0)
                {
                    return "Empty Dictionary";
                }

                foreach (int key in m_values.Keys)
                {
                    keys = keys + aaLocaleManager.GetShortLanguageNameFromID(key) + ", ";
                }
                // Each name is followed by ", ", so the last two characters are cut; for ids
                // giving "en" and "de" the text "en, de, " becomes "en, de".
                keys = keys.Substring(0, keys.Length-2); //remove trailing comma and space.

                return keys;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<int, aaLocalizedElementLocale> Values
        {
            get
            {
                return m_values;
            }
        }
        
        /// <summary>
        /// gets the primary LCID.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int PrimaryLCID
        {
            get 
            {
				// Throws if the parent is not a locale manager, because the cast yields null.
				return (m_parent as aaLocaleManager).PrimaryLCID;
            }
        }

        /// <summary>
        /// Gets or sets the element for the element
        /// </summary>
        internal uint                   ElementID
        {
            get { return m_elementID; }
            set { m_elementID = value; }
        }

        /// <summary>
        /// Gets the name of the graphic element.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string                 GraphicElementName
        {
            get
            {
                // Throws when no graphic element has been assigned.
                return m_graphicElement.Name;
            }
        }

        /// <summary>
        /// convenience method for getting back the LocaleManager object
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal aaLocaleManager        LocaleManager
        {
            get { return m_parent as aaLocaleManager; }
        }

        /// <summary>
        /// convenience method for getting back the EmbeddedSymbolLocaleManager object
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal aaLocaleManager        EmbeddedSymbolLocaleManager
        {
            get 
            {
                if ( m_graphicElement != null )
                    return m_graphicElement.ParentLocaleManager;

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the graphic element.
        /// </summary>
        /// <value>The graphic element.</value>
        internal aaGraphicElement       GraphicElement
        {
            get { return m_graphicElement; }
            set
            {
                m_graphicElement = value;
            }
        }



        /// <summary>
        /// Creates an instance of the aaLocalizedElement class
        /// </summary>
        /// <remarks>
        /// This function must be overriden to properly subclass
        /// the dictionary
        /// </remarks>
        internal override aaGenericBase Create()
        {
            return new aaLocalizedElement();
        }

        /// <summary>
        /// Creates an instance of an int based subclass of the aaGenericBase
        /// class
        /// </summary>
        /// <remarks>
        /// This function must be overriden to properly subclass the dictionary
        /// </remarks>
        internal override aaLocalizedElementLocale Create(int key)
        {
            // The locale's Name is the decimal text of its id, which the container relies on for
            // sort order.
            return new aaLocalizedElementLocale() { Name = key.ToString(), LCID = key };
        }

        /// <summary>
        /// Performs actual cloning on a clone of this class.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            aaLocalizedElement le = (base.Clone() as aaLocalizedElement);
            le.m_elementID = m_elementID;
            // The clone shares the same graphic element rather than a copy of it.
            le.m_graphicElement = this.m_graphicElement;

            return le;
        }

        protected internal override void Cloned(aaGenericBase clone)
        {
        
            base.Cloned(clone);
            aaLocalizedElement le = (clone as aaLocalizedElement);
            if ( le != null )
            {
              // Cloned also sets the graphic element, so clones made through the base path keep
              // the same element.
              le.m_graphicElement = this.m_graphicElement;
            }
        }

        /// <summary>
        /// Adds a locale id for the primary locale.  If the locale already exists
        /// it returns the existing locale.  If that LCID is the primary LCID of
        /// the graphic, it's already created and returns it.  
        /// 
        /// Called from AddElement.
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        internal aaLocalizedElementLocale AddPrimaryLocale(int LCID)
        {
            try
            {
                //check to make sure this locale doesn't already exist in the master list.
                if (m_values.ContainsKey(LCID))
                    return m_values[LCID];

                aaLocalizedElementLocale newLocale = (Create(LCID) as aaLocalizedElementLocale);

                base.Add(LCID, newLocale);
                return newLocale;
            }
            catch (Exception ex)
            {
                // Failures are logged and turned into a null return instead of being thrown to the
                // caller.
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }

            return null;
        }

        /// <summary>
        /// Adds a locale id.  If the locale already exists
        /// it returns the existing locale.  If that new LCID is the primary LCID of
        /// the graphic, it's already created and returns it.  If it's a new
        /// local, it loads up the new locale with the same numbers and values
        /// of the primary locale.
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        internal aaLocalizedElementLocale Add(int LCID, int primaryLCID)
        {
            try
            {
                //check to make sure this locale doesn't already exist in the master list.
                if (m_values.ContainsKey(LCID))
                    return m_values[LCID];

                // The primary locale is created empty; every other locale is cloned from the
                // primary.
                if (LCID == primaryLCID && m_values.ContainsKey(primaryLCID) == false )
                {
                    return (this.AddPrimaryLocale(LCID));
                }
                else
                {
                    //must create a new localeset and add it based on the primary LCID for
                    //this element...
                    aaLocalizedElementLocale primaryLocale = this[primaryLCID];
                    aaLocalizedElementLocale newLocale = null;

                    // When the primary locale does not exist yet, no secondary can be built and
                    // null is returned.
                    if (primaryLocale != null)
                    {
                        //clone and add it.
                        newLocale = primaryLocale.Clone() as aaLocalizedElementLocale;
                        // The clone keeps the primary's name and id until both are replaced here
                        // with the new id.
                        newLocale.Name = LCID.ToString();
                        newLocale.LCID = LCID;
                        //ensure that the above call to the clone operator
                        //didn't mark the translations as needing translation - a newly added
                        //image doesn't need translation.
                        newLocale.InitializeRequiresTranslationState(true);

                        //ensure that the above call to the clone operator
                        //didn't import the HoldsTranslation state - we need the user to manually
                        //set the state.
                        newLocale.InitializeHoldsTranslationState(true);

                        // The new locale is only added after its translation state has been reset,
                        // so it never enters the container still marked as the primary's copy.
                        base.Add(LCID, newLocale);
                    }

                    return newLocale;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }

            return null;
        }

        /// <summary>
        /// Removes all unused locales.  This is called by  the graphiccontainer
        /// whenever the list of locales has been adjusted.
        /// </summary>
        /// <param name="currentLocales"></param>
        internal void RemoveUnusedLocales(List<int> currentLocales)
        {
            List<int> unusedLocales = null;

            try
            {
                unusedLocales = new List<int>();

                // Ids to drop are gathered first and removed afterwards, because removing from the
                // dictionary while enumerating it would throw.
                foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
                {
                    // A null currentLocales throws here and is caught, leaving every locale in
                    // place.
                    if (!currentLocales.Contains(ide.Key))
                        unusedLocales.Add(ide.Key);
                }

                foreach (int id in unusedLocales)
                {
                    this.Remove(id);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }

            finally
            {
                if (unusedLocales != null)
                {
                    unusedLocales.Clear();
                    unusedLocales = null;
                }
            }

        }

        /// <summary>
        /// Tells each contained locale to update the elements to the current locale,
        /// based on a primary locale change
        /// </summary>
        /// <param name="primaryLCID"></param>
        internal void OnPrimaryLocaleChanged(int primaryLCID)
        {
            try
            {
                foreach (aaLocalizedElementLocale ele in m_values.Values)
                {
                    ele.OnPrimaryLocaleChanged(primaryLCID);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// initializes the requires translation state for all the secondary Lcid translations based on the
        /// state of the primary LCID translations
        /// </summary>
        /// <param name="primaryLocale"></param>

        internal void UpdateRequiresTranslationState (aaLocalizedElementLocale primaryLocale )
        {
            // The argument is only checked for null; each secondary locale updates from its own
            // state.
            if (primaryLocale == null )
                return;

            try
            {
                foreach (aaLocalizedElementLocale ele in m_values.Values)
                {
                    // Only secondary locales are updated, since their state is measured against
                    // the primary.
                    if (!ele.IsPrimaryLocaleItem)
                        ele.UpdateRequiresTranslationState();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// Resets the hold translation state for all the locales. Reason is that the child holds translation 
        /// state may not accurately represent the hold translation state if there are missing associated translations.
        /// </summary>
        internal void ResetParentHoldsTranslationState(aaLocaleItemIdentifier identifier, int lcid)
        {
            try
            {
                // Only a locale that exists and holds items is reset; other ids are ignored
                // silently.
                if (m_values.ContainsKey(lcid) && m_values[lcid] != null && m_values[lcid].Count > 0)
                {
                    m_values[lcid].ResetParentHoldsTranslationState(identifier);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// This method resolves the possibility of the primary and secondary locales containing an item not contained
        /// in the alternate locale (ie. images and TagRefImageStates) and adds the missing type to the alternate locale for 
        /// synchronization with the common item list.
        /// </summary>
        internal void SynchronizeLocale()
        {
            try
            {
                foreach (aaLocalizedElementLocale loc in m_values.Values)
                {
                    loc.SynchronizeLocale();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// Returns a list of all the translations of the given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal List<aaGenericBase> GetTranslationsOfType(aaLocalizedElementTypes type)
        {
            try
            {
                List<aaGenericBase> list = new List<aaGenericBase>();

                foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
                {
                    // One entry is added per locale, in dictionary order; what a locale lacking
                    // the type yields depends on its indexer.
                    list.Add(ide.Value[type]);
                }

                return list;
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
            return null;
        }


        /// <summary>
        /// Substitutes any valid integer string values encountered into each element
        /// it processes.  this is basically an adaption of what the localeditem set
        /// does.
        /// </summary>
        /// <returns></returns>
        internal bool SetSubstitutionsIntoElements(bool refreshElement)
        {
            // True when at least one locale set a substitution; any exception makes the whole
            // result false.
            bool bSetValues = false;

            try
            {
                foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
                {
                    if (ide.Value.SetSubstitutionsIntoElements(refreshElement))
                        bSetValues = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
                bSetValues = false;
            }

            return bSetValues;
        }

        /// <summary>
        /// returns the animation type based on the translation held within
        /// this object.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal aaAnimationType AnimationTypeFromLocalizedElementType(aaLocalizedElementTypes type)
        {
            // Types without an animation counterpart, including non-animation types, map to None.
            switch (type)
            {
                case aaLocalizedElementTypes.ValueDisplayAnimation:
                    return aaAnimationType.ValueDisplay;
                case aaLocalizedElementTypes.UserInputAnimation:
                    return aaAnimationType.UserInput;
                case aaLocalizedElementTypes.ToolTipAnimation:
                    return aaAnimationType.Tooltip;
                case aaLocalizedElementTypes.ShowSymbolAnimation:
                    return aaAnimationType.ShowSymbol;
                case aaLocalizedElementTypes.PushButtonAnimation:
                    return aaAnimationType.PushButton;
                case aaLocalizedElementTypes.RadioButtonAnimation:
                    return aaAnimationType.RadioButtonGroup;
                case aaLocalizedElementTypes.CheckBoxAnimation:
                    return aaAnimationType.CheckBox;
                case aaLocalizedElementTypes.EditBoxAnimation:
                    return aaAnimationType.EditBox;
                case aaLocalizedElementTypes.ComboBoxAnimation:
                    return aaAnimationType.ComboBox;
                case aaLocalizedElementTypes.ListBoxAnimation:
                    return aaAnimationType.ListBox;
                default:
                    return aaAnimationType.None;
            }
        }

        internal bool IsValidForExport(aaLocalizedElementTypes key)
        {
            // Check box and edit box animations, well-known client controls, invalid entries and
            // element fonts are left out of exports.
            if (key == aaLocalizedElementTypes.CheckBoxAnimation ||
                key == aaLocalizedElementTypes.EditBoxAnimation ||
                key == aaLocalizedElementTypes.WellKnownClientControl ||
                key == aaLocalizedElementTypes.NotValid ||
                key == aaLocalizedElementTypes.ElementFont)       // BugFix: 356743 Skipping export of Element Font in delta
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Provide the number of valid exported strings that are contained within the
        /// given LCID translations.
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        internal int GetExportedLocalizedElementLocale(int LCID, int primaryLCID)
        {
            int numItems = 0;
            try
            {
                //no need to augment the translation bundle - it already has them.
                //only count the values in the primary locale.
                if (m_values.ContainsKey(LCID) && m_values[LCID] != null 
                    && m_values[LCID].Count > 0 && LCID != primaryLCID)
                {
                    //only count the elements in the primary that are exportable.
                    foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> ide in m_values[primaryLCID].Values)
                    {
                        if (IsValidForExport(ide.Key))
                            numItems += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
                return 0;
            }
            return numItems;
        }

        /// <summary>
        /// returns a locale based on the locale referenced.  If the locale exists, it returns the
        /// locale.  If the locale does not exist and it isn't primary, it takes a copy of the 
        /// primary locale and recreates it.
        /// </summary>
        /// <param name="LCID"></param>
        /// <returns></returns>
        internal aaLocalizedElementLocale GetLocalizedElementLocale(int LCID, int primaryLCID)
        {
            try
            {
                // A present, non-empty locale is returned after being completed; an absent or
                // empty one is created below.
                if (m_values.ContainsKey(LCID) && m_values[LCID] != null && m_values[LCID].Count > 0)
                {
                    // BugFix: 380471 Ensure all items in the primary locale are present and represented in the current locale
                    if (LCID != primaryLCID)
                    {
                        // A missing primary is only logged; the merge below is then skipped and
                        // the locale is returned as it is.
                        if ((m_values.ContainsKey(primaryLCID) != true) || (m_values[primaryLCID] == null))
                        {
                            Logger.LogWarning(String.Format("aaLocalizedElement.GetLocalizedElementLocale(LCID: {0}, primaryLCID: {1}) - m_values does not contain the primaryLCID {1}.", LCID, primaryLCID));
                        }

                        if (m_values.ContainsKey(primaryLCID))
                        {
                            foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> ide in m_values[primaryLCID].Values)
                            {
                                ILocaleItemList locItems = null;
                                if (m_values[LCID].Values.ContainsKey(ide.Key))
                                {
                                    locItems = m_values[LCID].Values[ide.Key] as ILocaleItemList;
                                }

                                bool mergeRequired = false;
                                // A merge is forced when the item list for this type is missing or
                                // empty, or when the two locales differ in how many types they
                                // hold.
                                if ((locItems == null) || (locItems.GetLocaleItemCount() == 0) || (m_values[LCID].Count != m_values[primaryLCID].Count))
                                {
                                    mergeRequired = true;
                                }

                                if (mergeRequired)
                                {
                                    // Merging fills in what the secondary lacks from the primary
                                    // for this one type.
                                    m_values[LCID].MergeTranslations(m_values[primaryLCID], ide.Key);
                                }
                            }
                        }
                    }

                    return m_values[LCID];
                }
                else
                {
                    //if the locale isn't within item and it's the primary LCID
                    if (LCID == primaryLCID && m_values.ContainsKey(primaryLCID) == false)
                    {
                        return (this.AddPrimaryLocale(LCID));
                    }
                    else
                    {
                        //must create a new localeset and add it based on the primary LCID for
                        //this element...
                        aaLocalizedElementLocale primaryLocale = this[primaryLCID];
                        aaLocalizedElementLocale newLocale = null;

                        if (primaryLocale != null)
                        {
                            //clone and add it.
                            newLocale =  primaryLocale.Clone() as aaLocalizedElementLocale;
                            newLocale.Name = LCID.ToString();

                            // The copied font must not look overridden in the new locale, or it
                            // would not follow the primary's font.
                            if (newLocale.Contains(aaLocalizedElementTypes.ElementFont))
                            {
                               aaElementFontLocalizations font = (newLocale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations);
                               
                               if (font != null)
                                   font.isFontOverridden = false;
                            }

                            newLocale.LCID = LCID;

                            //ensure that the above call to the clone operator
                            //didn't mark the translations as needing translation - a newly added
                            //image doesn't need translation.
                            newLocale.InitializeRequiresTranslationState(true);

                            //ensure that the above call to the clone operator
                            //didn't import the HoldsTranslation state - we need the user to manually
                            //set the state.
                            newLocale.InitializeHoldsTranslationState(true);

                            base.Add(LCID, newLocale);
                        }
                        return newLocale;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }

            return null;
        }

        /// <summary>
        /// outputs through the writer all of the given locale specific translations of this element..
        /// </summary>
        /// <param name="writer">XMLWriter to output xml to</param>
        /// <param name="exportLCID">LCID locale to export</param>
        /// <param name="bDeltaStrings">True if incremental translations</param>
        /// <param name="visualElementName">VisualElement name (if a element in a symbol)</param>
        /// <param name="visualElementId">VisualElement Id</param>
        /// <param name="strInternalVisualElementName">Internal visual element name (if a element in a symbol)</param>
        /// <param name="nInternalVisualElementId">Internal Visual element Id</param>
        /// <returns>The number of translatable strings within the 'localizedElement'</returns>
        internal virtual int ExportLocalizedXML(XmlWriter writer, int exportLCID, bool bDeltaStrings,
                                                string visualElementName, int visualElementId,
                                                string strInternalVisualElementName, int nInternalVisualElementId)
        {
            try
            {
                aaLocalizedElementLocale		localizedElementLocale = null;

                // This may create the locale as a side effect, so exporting can add locales to the
                // element.
                localizedElementLocale = this.GetLocalizedElementLocale(exportLCID, PrimaryLCID);
                if (localizedElementLocale == null)
                {
                    return 0;
                }
                //Plumb in the Friendly Name for ease of determing what language we are in while going through the xml
                localizedElementLocale.FriendlyName = aaLocaleManager.GetShortLanguageNameFromID((int)exportLCID);

                return localizedElementLocale.ExportLocalizedXML(writer, bDeltaStrings,
                                                                 visualElementName, visualElementId,
                                                                 strInternalVisualElementName, nInternalVisualElementId);
           }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
            return 0;
        }

        /// <summary>
        /// clears all translations from a given locale based on the type.
        /// </summary>
        /// <param name="type"></param>
        internal void ClearTranslations(aaTranslationType type)
        {
            try
            {
                foreach (aaLocalizedElementLocale localeItem in m_values.Values)
                {
                    localeItem.ClearTranslations(type);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// clears translations based on an animation type.
        /// </summary>
        /// <param name="animType"></param>
        internal void ClearTranslations(aaAnimationType animType)
        {
            try
            {
                foreach (aaLocalizedElementLocale localeItem in m_values.Values)
                {
                    localeItem.ClearTranslations(animType);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
        }

        /// <summary>
        /// this does a simple clone on only translation items of the given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public aaLocalizedElement CloneTranslations(aaTranslationType type)
        {
            try
            {
                aaLocalizedElement clone = this.Create() as aaLocalizedElement;

                clone.m_elementID = m_elementID;
                clone.m_graphicElement = this.m_graphicElement;

                foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
                {
                    clone.Add(ide.Key, ide.Value.CloneTranslations(type));
                }

                return clone;
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
            return null;

        }

        /// <summary>
        /// this does a simple clone on only translation items of the given animationtype.
        /// </summary>
        /// <param name="animType"></param>
        /// <returns></returns>
        public aaLocalizedElement CloneTranslations(aaAnimationType animType)
        {
            try
            {
                aaLocalizedElement clone = this.Create() as aaLocalizedElement;

                clone.m_elementID = m_elementID;
                clone.m_graphicElement = this.m_graphicElement;

                foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
                {
                    clone.Add(ide.Key, ide.Value.CloneTranslations(animType));
                }

                return clone;
            }
            catch (Exception ex)
            {
                Logger.LogError("Error: '" + this.GetType().FullName + "' failed for the following reason: '" + ex.ToString() + "'");
            }
            return null;

        }

        /// <summary>
        /// Saves locale definitions contained within this item.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="LCID">a specific LCID to save, or 0 to save all the locale items.</param>
        /// <returns></returns>
        internal void Save(BinaryWriter w, int LCID)
        {
            // The field order here must match LoadLatestVersion: id, name, save-all flag, then
            // either all locales or one id, an exists flag and that locale.
            w.Write(m_elementID);

            // Without a graphic element the name read from the file earlier is written back
            // unchanged.
            if (m_graphicElement != null)
                // Compute the element's hierarchical name before we write it out.
                m_friendlyName = m_graphicElement.HierarchicalName;

            w.Write(m_friendlyName);

            // Zero means every locale; any other value saves only that locale.
            bool bSaveAll = (LCID == 0);

            //write flag controlling whether we are saving all the elements or just
            //a single locale.

            w.Write(bSaveAll);

            //if saving all elements, simply write the base object.
            if (bSaveAll)
            {
                base.Save(w);
                return;
            }

            //otherwise, we must check to make sure the LCID specified is within the locale given
            //and if so, save that stuff.
            w.Write(LCID);
            aaLocalizedElementLocale locale = base[LCID];

            // The flag is written even when the locale is missing so the reader knows whether a
            // locale section follows.
            bool localeExists = !(locale == null);
            w.Write(localeExists);

            if (localeExists)
                locale.Save(w);
        }

        /// <summary>
        /// Saves the obj for the latest Gfx file version
        /// </summary>
        /// <param name="w">the binary writer to save to</param>
        public override void Save(BinaryWriter w)
        {
            w.Write(m_elementID);

            if (m_graphicElement != null)
                // Compute the element's hierarchical name before we write it out.
                m_friendlyName = m_graphicElement.HierarchicalName;

            w.Write(m_friendlyName);

            // This overload always writes every locale, so the file looks like one written by Save
            // with an id of 0.
            bool bSaveAll = true;
            //write flag controlling whether we are saving all the elements or just
            //a single locale.

            w.Write(bSaveAll);
            base.Save(w);
        }

        /// <summary>
        /// Loads the localized element from the given file using the specified graphic version number
        /// </summary>
        /// <param name="r">the binary reader to read from</param>
        /// <param name="graphicVersion">the GFX file version</param>
        public override void Load(BinaryReader r, uint graphicVersion)
        {
            // Files older than version 126 have no name field; files below version 1 load nothing.
            if (graphicVersion >= aaGraphicsVersionManager.GFX_VERSION_126)
            {
                LoadLatestVersion(r, graphicVersion);
            }
            else if (graphicVersion >= aaGraphicsVersionManager.GFX_VERSION_1) 
            {
                LoadVersion1(r, graphicVersion);
            }
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            m_elementID = r.ReadUInt32();

            m_friendlyName = r.ReadString();

            bool bLoadAll = r.ReadBoolean();

            if (bLoadAll)
            {
                base.Load(r, graphicVersion);
            }
            else
            {
                int LCID = r.ReadInt32();
                bool sectionExists = r.ReadBoolean();

                if (sectionExists)
                {
                    aaLocalizedElementLocale item = new aaLocalizedElementLocale();
                    item.Load(r, graphicVersion);

                    // Only the named locale is loaded; the others stay as they were.
                    this.Add(LCID, item);
                }
            }

            // BugFix: 378322 Ensure that the Locale's Name property is set so that the sort order will not be corrupted.
            foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
            {
                // Names are reset from the keys because the sort order depends on them and loaded
                // names may not match.
                ide.Value.Name = ide.Key.ToString();
            }
        }

        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            // Version 1 files have no name between the id and the flag.
            m_elementID = r.ReadUInt32();
            bool bLoadAll = r.ReadBoolean();

            if ( bLoadAll )
            {
                base.Load(r, graphicVersion);
            }
            else
            {
                int LCID = r.ReadInt32();
                bool sectionExists = r.ReadBoolean();

                if ( sectionExists )
                {
                    aaLocalizedElementLocale item = new aaLocalizedElementLocale();
                    item.Load(r, graphicVersion);

                    this.Add(LCID, item);
                }			
            }

            // BugFix: 378322 Ensure that the Locale's Name property is set so that the sort order will not be corrupted.
            foreach (KeyValuePair<int, aaLocalizedElementLocale> ide in m_values)
            {
                ide.Value.Name = ide.Key.ToString();
            }
        }
    }
}
