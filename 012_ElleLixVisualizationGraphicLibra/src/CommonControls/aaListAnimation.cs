using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using System.Windows.Forms;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
    /// <summary>
    /// Base class for all animations that contain a list of items for the graphic element
    /// </summary>
    internal abstract class aaListAnimation : aaCommonControlAnimation, System.Collections.IComparer
    {
        #region XML Strings
        private const string m_xmlElement_ItemsType = "ItemsType";
        private const string m_xmlAttribute_ItemsCategory = "ItemsCategory";
        private const string m_xmlElement_ItemsExpression = "ItemsExpression";
        private const string m_xmlElement_ItemsIsArray = "ItemsIsArray";
        private const string m_xmlAttribute_UseValuesAsCaptions = "UseValuesAsCaptions";
        private const string m_xmlElement_FormatString = "FormatString";

        private const string m_xmlElement_Item = "aaListItem";
        private const string m_xmlElement_ItemCaption = "Caption";
        private const string m_xmlElement_ItemValue = "Value";
        private const string m_xmlElement_ItemId = "Id";

        private const string m_xmlAttr_SortOrder = "Sort";

        private const string m_xmlAttr_StaticSorted = "Sorted";
        private const string m_xmlAttr_StaticAllowDuplicates = "AllowDuplicates";
        #endregion

        #region Constructor and Destructor Methods
        protected aaListAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            // The items expression must be an attribute reference to an array. Static mode is the
            // default.
            m_exprItems = new aaExpression();
            m_exprItems.ExpectedExpressionType = aaExpressionType.AttributeReference;
            m_exprItems.ArrayExpected = true;
            // static by default
            m_animationDataType = aaAnimationDataType.Static;

            // The configuration service may be unavailable during construction, and
            // PopulateArrayItems looks it up again when needed.
            if (m_galaxyConfiguration == null && 
                graphicElement != null && 
                graphicElement.m_container != null && 
                graphicElement.m_container.m_graphicContainerHost != null &&
                graphicElement.m_container.m_graphicContainerHost.Services != null)
            {
                m_galaxyConfiguration = graphicElement.m_container.m_graphicContainerHost.Services[
                    typeof(IaaGalaxyConfiguration)] as IaaGalaxyConfiguration;
            }
        }

        /// <summary>
        /// The enum handler is detached before disposal, so a late notification cannot reach a
        /// disposed animation.
        /// </summary>
        public override void Dispose()
        {
            if (m_exprItems != null)
            {
                m_exprItems.Dispose();
                m_exprItems = null;
            }

            ItemListChanged = null;
            m_lstItems = null;

            if(m_enumSubscription != null)
            {
                m_enumSubscription.EnumStringsChanged -= new EventHandler(OnEnumStringsChanged);
                m_enumSubscription.Dispose();
                m_enumSubscription = null;
            }

            base.Dispose();
        }       
        #endregion

        #region IaaExpressionSite members

        public override aaExpression[] Expressions
        {
            get
            {
                // if it has static items, don't return an item expression
                if (m_animationDataType == aaAnimationDataType.Static || m_animationDataType == aaAnimationDataType.Enum)
                    return base.Expressions;

                // get any expressions from the container of this Animation (Base class)
                aaExpression[] exprContainer = base.Expressions;

                ArrayList lstExpressions = new ArrayList();
                if (exprContainer != null)
                {
                    lstExpressions.AddRange(exprContainer);
                }

                // add the expression for this animation
                lstExpressions.Add(m_exprItems);

                // return list of expressions
                aaExpression[] exprList = (aaExpression[])lstExpressions.ToArray(typeof(aaExpression));
                lstExpressions.Clear();
                lstExpressions = null;

                return exprList;
            }
        }

        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            // don't return these references only want actual referenced item tagnames for enums
            if (m_animationDataType != aaAnimationDataType.Enum)
            {
                base.GetConfiguredReferences(ref ReferenceList, OwningElement);
            }
        }
        #endregion
     
        #region aaFactory Methods

        /// <summary>
        /// Clears all configuration for this animation and restores the default values
        /// </summary>
        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();

            // additional clean up
            m_animationDataType = aaAnimationDataType.Static;
            m_exprItems.ExpressionString = string.Empty;
            m_dataTypeItems = MxDataType.MxNoData;
            m_dataCategoryItems = MxAttributeCategory.AttributeUndefined;
            m_bIsArray = false;
            // The list is cleared before UseValuesAsCaptions is reset, because the reset mode
            // makes the empty list valid.
            SetItemList(new aaListItem[] { });
            m_bUseValuesAsCaptions = false;
            m_strFormatString = string.Empty;
            m_sortOrder = System.Windows.Forms.SortOrder.None;
            m_bSorted = false;
            m_bAllowDuplicates = true;
        }

        #region BaseAnimation Overrides

        public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement,bool ignoreConstants, aaCompiledData compiledData)
        {
            // the items animation can't return empty and have valid values - everything else
            // is fine returning empty
            m_exprValue.AllowEmpty = !(m_animationDataType == aaAnimationDataType.Enum);
            return base.Compile(compiler, hostingElement,ignoreConstants, compiledData);
        }

        #endregion BaseAnimation Overrides
        #endregion aaFactory Overrides

        #region IaaLocalizationSite Members
        /// <summary>
        /// There are localizable item strings only when the list is valid and the captions are not
        /// generated from values.
        /// </summary>
        bool HasStrings
        {
            get
            {
                return IsValidItemList() && (UseValuesAsCaptions == false);
            }
        }

        internal override bool HasLocalizableText
        {
            get
            {
                if ( base.HasLocalizableText == true )
                    return true;

                return HasStrings;
            }
        }
        
        internal override bool CheckLocalizedContent(aaLocalizedElementLocale localizedLocale)
        {
            try
            {
                aaLocaleItemMultiValue<int,int,aaIntType> localizedItem = null;
                if ( this is aaRadioButtonGroupAnimation )
                {
                    localizedItem = localizedLocale[aaLocalizedElementTypes.RadioButtonAnimation] as aaRadioButtonAnimationLocalizations;
                }
                else if ( this is aaComboBoxAnimation )
                {
                    localizedItem = localizedLocale[aaLocalizedElementTypes.ComboBoxAnimation] as aaComboBoxAnimationLocalizations;
                }
                else
                {
                    localizedItem = localizedLocale[aaLocalizedElementTypes.ListBoxAnimation] as aaListBoxAnimationLocalizations;
                }

                if ( localizedItem == null || m_lstItems == null )
                {
                    return false;
                }

                if ( HasStrings )
                {
                    for ( int i = 0; i < m_lstItems.Length; i++ )
                    {
                        aaListItem currItem = m_lstItems[ i ];
                        if ( currItem != null )
                        {
                            aaStringType localizedValue = localizedItem.GetValue(currItem.Id) as aaStringType;
                            if( localizedValue != null )
                            {
                                if ( localizedValue.Value != currItem.Caption )
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch ( System.Exception x )
            {
                // Trace the error that this Animation has
                ElleLix.Diagnostics.Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    GetType().FullName, x.ToString()));
            }

            return false;
        }
        internal override void ResyncLocale(aaLocalizedElement element)
        {
            foreach ( System.Collections.Generic.KeyValuePair<int,aaLocalizedElementLocale> localization in element.Values )
            {
                //delete localizedItems if item don't has strings
                if ( !HasStrings )
                {
                    aaListAnimationLocalizations p_localizedValue =null;
                    if ( this is aaRadioButtonGroupAnimation )
                    {
                        p_localizedValue = localization.Value[aaLocalizedElementTypes.RadioButtonAnimation] as aaListAnimationLocalizations;
                    }
                    else if ( this is aaComboBoxAnimation )
                    {
                        p_localizedValue = localization.Value[aaLocalizedElementTypes.ComboBoxAnimation] as aaListAnimationLocalizations;
                    }
                    else
                    {
                        p_localizedValue = localization.Value[aaLocalizedElementTypes.ListBoxAnimation] as aaListAnimationLocalizations;
                    }
                    if ( p_localizedValue != null )
                        p_localizedValue.Clear();
                }
            }
        }
        internal override void GetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            base.GetLocalizedText(translationItem);
            aaLocaleItemMultiValue<int,int,aaIntType> localizedItem = null;
            bool setLocalizedValues = false;

            aaListAnimationLocalizations animationTranslation = null;
            if ( this is aaRadioButtonGroupAnimation )
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.RadioButtonAnimation] as aaListAnimationLocalizations;
            }
            else if ( this is aaComboBoxAnimation )
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.ComboBoxAnimation] as aaListAnimationLocalizations;
            } 
            else
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.ListBoxAnimation] as aaListAnimationLocalizations;
            }
            localizedItem = animationTranslation;

            //Write animation data type
            if ( animationTranslation != null && animationTranslation.AnimationDataType != m_animationDataType )
            {
                // Only the primary locale forces captions into the translation, and only when the
                // data type changed. Other locales keep their existing translated text.
                if ( translationItem.LCID == translationItem.PrimaryLCID )
                {
                    setLocalizedValues = true;
                }
                animationTranslation.AnimationDataType = m_animationDataType;
                // When the data type changes, stale translated items are consolidated away before
                // new captions are written.
                UpdateLocalizedItemList(false,m_lstItems, localizedItem);
            }

            //update all animationtype with new value
            List<aaGenericBase> lztranslationList = translationItem.GetTranslationsOfType(localizedItem);
            if ( lztranslationList != null )
            {
                foreach ( aaListAnimationLocalizations translations in lztranslationList )
                {
                    if ( translations != null )
                    {
                        translations.AnimationDataType = m_animationDataType;
                    }
                }
                lztranslationList.Clear();
                lztranslationList = null;
            }

            //add new items for each locale or delete values if item don't has strings
            if ( HasStrings )
            {
                if ( localizedItem != null && m_lstItems != null )
                {
                    for ( int i = 0; i < m_lstItems.Length; i++ )
                    {
                        aaListItem currItem = m_lstItems[ i ];
                        if ( currItem != null )
                        {
                            localizedItem.SetValue(currItem.Id, currItem.Caption,setLocalizedValues);
                        }
                    }
                }
                UpdateLocalizedItemList(true,m_lstItems, localizedItem);
            }
            else
            {
                UpdateLocalizedItemList(false,m_lstItems, localizedItem);
            }
        }
        internal override void SetLocalizedText(aaLocalizedElementLocale translationItem)
        {
            base.SetLocalizedText(translationItem);

            aaLocaleItemMultiValue<int,int,aaIntType> animationTranslation = null;
            if ( this is aaRadioButtonGroupAnimation )
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.RadioButtonAnimation] as aaRadioButtonAnimationLocalizations;
            }
            else if ( this is aaComboBoxAnimation )
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.ComboBoxAnimation] as aaComboBoxAnimationLocalizations;
            } 
            else
            {
                animationTranslation = translationItem[aaLocalizedElementTypes.ListBoxAnimation] as aaListBoxAnimationLocalizations;
            }

            // update item list from translation or delete translations if item don't has strings
            if ( HasStrings )
            {
                //update local items with locale items
                if ( animationTranslation != null && m_lstItems !=null )
                {
                    for ( int i = 0; i < m_lstItems.Length; i++ )
                    {
                        aaListItem item = m_lstItems[ i ];
                        // Items with Id -1 are not localized. AddItem creates items with that Id.
                        if ( item != null && item.Id!=-1 )
                        {
                            aaStringType localizedItem = animationTranslation.GetValue( item.Id) as aaStringType;
                            if ( localizedItem != null )
                            {
                                string content = localizedItem.Value;
                                // An empty or missing translation keeps the caption already on the
                                // item instead of blanking it.
                                if ( item != null && content != null && content.Length > 0 )
                                {

                                    item.Caption = content;
                                }
                            }
                        }
                    }
                }

                //If item list is not sorted we should re apply item list
                if ( m_bSorted == false || SortItems() == false )
                {
                    OnItemListChanged();
                }
            }
            UpdateLocalizedItemList(HasStrings,m_lstItems, animationTranslation);
        }

        /// <summary>
        /// When there are no strings, an empty Id list is passed. The translation then consolidates
        /// against no items, which removes all stored item captions. Items with Id -1 are never
        /// kept in translations.
        /// </summary>
        void UpdateLocalizedItemList(bool bHasStrings, aaListItem[] lstItems, aaLocaleItemMultiValue<int,int,aaIntType> l_localizedItem)
        {
            //If item strings are changed we should delete old items from translation
            List<int> currentIds = new List<int>();
            if ( lstItems != null )
            {
                if ( bHasStrings ) //write only item when control has strings
                {
                    for ( int i = 0; i < lstItems.Length; i++ )
                    {
                        aaListItem item = lstItems[ i ];
                        if ( item != null && item.Id != -1 )
                        {
                            currentIds.Add(item.Id);
                        }
                    }
                }
            }
            l_localizedItem.ConsolidateListItems(currentIds);
            currentIds.Clear();
        }

        #endregion IaaLocalizationSite Members

        #region Events
        /// <summary>
        /// This event is raised whenver the item list is modified (from the static configuration point of view)
        /// </summary>
        public event EventHandler ItemListChanged;
        #endregion  

        #region Properties
        public MxDataType ItemDataType
        {
            get { return m_dataTypeItems; }
            set 
            { 
                m_dataTypeItems = value;
                // remove items if they are invalid
                if (IsValidDataType() == false)
                    SetItemList(null);
            }
        }

        public MxAttributeCategory ItemDataCategory
        {
            get { return m_dataCategoryItems; }
            set 
            { 
                m_dataCategoryItems = value;
                // remove items if they are invalid
                if (IsValidDataCategory() == false)
                    SetItemList(null);
            }
        }

        public bool IsArray
        {
            get { return m_bIsArray; }
            set { m_bIsArray = value; }
        }

        /// <summary>
        /// Reference to the array attribute to retrieve the string values from
        /// </summary>
        public aaExpression ItemExpression
        {
            get { return m_exprItems; }            
        }

        /// <summary>
        /// True to use the string values of the items as the captions
        /// </summary>
        public bool UseValuesAsCaptions
        {
            // An invalid list always reports true here, because its placeholder item carries its
            // own caption. The stored flag is ignored until the list becomes valid again.
            get 
            {
                // if the item list is invalid, return True which means that
                // the aaListItem objects will explicitly have their caption defined               
                if (IsValidItemList() == false)
                {
                    return true;
                }

                return m_bUseValuesAsCaptions; 
            }
            set 
            {
                // While the list is invalid, writes are dropped, so the stored flag keeps its last
                // valid value.
                if (IsValidItemList())
                {
                    m_bUseValuesAsCaptions = value;
                }
            }
        }

        /// <summary>
        /// A string value that is used to format the values when converting them to strings
        /// </summary>
        public string FormatString
        {
            get { return m_strFormatString; }
            set { m_strFormatString = (value != null) ? value : string.Empty; }
        }

        /// <summary>
        /// The list of configured items for the graphic element if Dim is 0
        /// </summary>
        public aaListItem[] Items
        {
            get { return m_lstItems; }
            set { SetItemList((value != null) ? value : new aaListItem[] {}); }
        }

        /// <summary>
        /// The list of items in sorted order based on the configured sort order
        /// </summary>
        public aaListItem[] SortedItems
        {
            // Static lists are kept in sorted order when they are changed, so they are returned as
            // they are. Array and enum lists are sorted on a copy when a sort order is set,
            // leaving m_lstItems in source order so that indexes still match array elements.
            get 
            {
                // all run-time (array and enum) item lists need to be sorted when they are retrieved
                if ((m_animationDataType != aaAnimationDataType.Static) && 
                    (m_sortOrder != SortOrder.None) && 
                    (m_lstItems.Length > 1))
                {
                    // copy list
                    ArrayList thesort = new ArrayList(m_lstItems);
                    thesort.Sort(this);

                    aaListItem[] result = (aaListItem[])thesort.ToArray(typeof(aaListItem));
                    thesort.Clear();
                    thesort = null;

                    return result;
                }

                // return the local array (no need to sort because it is maintained in an already-sorted sequence)
                return m_lstItems;
            }
        }

        /// <summary>
        /// Specifies the order to sort the items if we are in an Array or embedded enum animation type
        /// </summary>
        public SortOrder Sort
        {
            get { return m_sortOrder; }
            set 
            { 
                // Changing the sort order always raises ItemListChanged, even when the value is
                // unchanged.
                m_sortOrder = value; 
                OnItemListChanged();
            }
        }

        /// <summary>
        /// Specifies whether the list of items should be alphabetically sorted (only valid for a Static items list)
        /// </summary>
        public bool Sorted
        {
            get 
            {
                // in Array mode and Enum mode, items are already sorted appropriately
                if (m_animationDataType == aaAnimationDataType.Static)
                {
                    return m_bSorted;
                }
                // For array and enum lists, Sorted just reflects whether a SortOrder is set. The
                // setter only acts on static lists.
                return (m_sortOrder != SortOrder.None);
            }
            set 
            { 
                if (m_animationDataType == aaAnimationDataType.Static)
                {
                    bool bOldSorted = m_bSorted;
                    m_bSorted = value;

                    if (bOldSorted != m_bSorted)
                    {
                        // Turning sorting off does not restore the previous order. The list simply
                        // stops being resorted.
                        if (m_bSorted)
                        {
                            SortItems();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Specifies whether a list allows duplicate items
        /// </summary>
        public bool AllowDuplicates
        {
            get
            {
                // ignore this setting when we are in Array or Enum mode, it always allows duplicates
                if (m_animationDataType != aaAnimationDataType.Static)
                    return true;

                return m_bAllowDuplicates; 
            }
            set 
            { 
                // items cannot be manually modified if it is of Array or Enum type
                if (m_animationDataType == aaAnimationDataType.Static)
                {
                    bool bOldAllowDuplicates = m_bAllowDuplicates;
                    m_bAllowDuplicates = value;

                    if (bOldAllowDuplicates != m_bAllowDuplicates)
                    {
                        // Duplicates are removed once when the option is switched off. Switching
                        // it back on does not restore removed items.
                        if (m_bAllowDuplicates == false)
                        {
                            RemoveDuplicates();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index of the item most recently added to the list, or -1
        /// </summary>
        public int NewIndex
        {
            get { return m_nNewIndex; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add an item to the list
        /// </summary>
        /// <param name="caption">the item caption string</param>
        /// <returns>The index of the item added or -1</returns>
        public int AddItem(String caption)
        {
            // new item has been added, therefore the NewIndex no longer applies
            SetNewIndex(-1);

            // cannot add items to Array or Embedded Enumerated type of animations
            if (m_animationDataType != aaAnimationDataType.Static)
            {
                return m_nNewIndex;
            }
            
            // With duplicates disallowed, an existing caption (compared exactly, not ignoring
            // case) returns that item's index instead of adding. NewIndex stays -1 in that case.
            if (AllowDuplicates == false)
            {
                int nIndex = FindItem(caption, false);
                if (nIndex != -1)
                {
                    return nIndex;
                }
            }

            ArrayList lstItems = new ArrayList(m_lstItems);
            
            aaListItem newItem = new aaListItem(caption, caption, m_nNewIndex);
            lstItems.Add(newItem);
            SetItems(lstItems);
            lstItems.Clear();
            lstItems = null;

            // now store the indes of the new item (after it is sorted)
            SetNewIndex(FindItem(newItem));

            // return the index of the added item
            return m_nNewIndex;
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            // cannot clear/delete items from Array or Embedded Enumerated type of animations
            if (m_animationDataType != aaAnimationDataType.Static)
            {
                return;
            }
            
            SetItemList(new aaListItem[] { });
        }

        /// <summary>
        /// Delete an item from the list
        /// </summary>
        /// <param name="index">if the 0-based index of the item to delete</param>
        public void DeleteItem(int index)
        {
            // cannot delete items from Array or Embedded Enumerated type of animations
            if (m_animationDataType != aaAnimationDataType.Static)
            {
                return;
            }

            if (index >= 0 && index < m_lstItems.Length)
            {
                ArrayList lstItems = new ArrayList(m_lstItems);
                lstItems.RemoveAt(index);
                SetItems(lstItems);
                lstItems.Clear();
                lstItems = null;
            }
        }

        /// <summary>
        /// Search for an item in the list
        /// </summary>
        /// <param name="caption">The caption of the item to search for</param>
        /// <param name="bIgnoreCase">True to consider case during search, false otherwise</param>
        /// <returns>index of the found item or -1</returns>
        public int FindItem(String caption, bool bIgnoreCase)
        {
            // iterate through the items looking for the caption
            for (int i = 0; i < m_lstItems.Length; i++)
            {
                aaListItem item = m_lstItems[i];
                // Case-insensitive matching lower-cases both sides with the current culture.
                string itemcaption = (bIgnoreCase) ? item.Caption.ToLower() : item.Caption;
                string searchcaption = (bIgnoreCase) ? caption.ToLower() : caption;

                if (item != null && itemcaption == searchcaption)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Search for an item from the list
        /// </summary>
        /// <param name="finditem">the item to search for</param>
        /// <returns>index of the found item or -1</returns>"
        private int FindItem(aaListItem finditem)
        {
            // iterate through the items looking for a matching item
            for(int i = 0; i < m_lstItems.Length; i++)
            {
                aaListItem item = m_lstItems[i];
                // search based on instance equality
                if (item != null && item == finditem)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Retrieve an item's caption from the list
        /// </summary>
        /// <param name="index">The index of the item to retrieve the caption of</param>
        /// <returns>The caption of the item</returns>
        public String GetItem(int index)
        {
            if (index >= 0 && index < m_lstItems.Length)
            {
                aaListItem item = m_lstItems[index];
                if (item != null)
                {
                    return item.Caption;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Insert an item into the list at the specified index
        /// </summary>
        /// <param name="insertafterindex">index of the item to insert after</param>
        /// <param name="caption">caption of the new item to add after the specified item</param>
        /// <returns></returns>
        public int InsertItem(int insertafterindex, String caption)
        {
            // new item has been added, therefore the NewIndex no longer applies
            SetNewIndex(-1);

            // cannot insert items to Array or Embedded Enumerated type of animations
            // cannot insert items if they are sorted
            if (m_animationDataType != aaAnimationDataType.Static || m_bSorted)
            {
                return m_nNewIndex;
            }
                                 
            // Negative positions clamp to the front. With 3 items, insertafterindex -1 or -5
            // inserts at 0, 2 inserts at the end (index 3), and 3 or more falls through to
            // AddItem. The new item's Id is the insert position.
            int insertindex = Math.Max(insertafterindex + 1, 0);

            // insert after last item, add to end
            if (insertindex > m_lstItems.Length)
            {
                return AddItem(caption);
            }

            ArrayList lstItems = new ArrayList(m_lstItems);
            
            aaListItem newItem = new aaListItem(caption, caption, insertindex);
            lstItems.Insert(insertindex, newItem);
            SetItems(lstItems);
            lstItems.Clear();
            lstItems = null;

            // now store the index of the new item (after it is sorted)
            SetNewIndex(FindItem(newItem));
                        
            // return the index of the inserted item
            return m_nNewIndex;
        }

        /// <summary>
        /// Retrieve the data associated with the specified item
        /// </summary>
        /// <param name="index">The 0-based index of the item whose data we wish to retrieve</param>
        /// <returns>The item data</returns>
        public object GetItemData(int index)
        {
            if (index >=0 && index < m_lstItems.Length)
            {
                aaListItem item = m_lstItems[index];
                if (item != null)
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Set the data associated with the specified item
        /// </summary>
        /// <param name="index">The 0-based index of the item whose data we wish to set</param>
        /// <param name="data">The item data to set.  Must be of the specified aaDataType <see cref="ItemDataType"/> for this list</param>
        public void SetItemData(int index, object data)
        {
            // cannot set the item value on an Array or Embedded Enumerated type of animations
            if(m_animationDataType != aaAnimationDataType.Static)
            {
                return;
            }

            if (index >= 0 && index < m_lstItems.Length)
            {
                aaListItem item = m_lstItems[index];
                if(item!=null)
                {
                    try
                    {
                        item.Value = data;

                        // enable the sorting of these items by modifying the caption
                        if (m_bUseValuesAsCaptions == true)
                        {
                            item.Caption = (item.Value != null) ? item.Value.ToString() : string.Empty;
                            OnItemListChanged();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
      
        /// <summary>
        /// Loads a list of items from a specified text file.
        /// </summary>
        /// <param name="filename">File to load the list of items from.</param>
        /// <remarks>
        /// The specified file is intended to be centrally located (on local hard drives or network drives), 
        /// but must accessible from the views. The optional ItemId is currently ignored by the controls.
        /// </remarks>
        /// <example>The following illustrated sample script code shows how to load a file and populate
        /// list items.
        /// <code language="vbs">
        ///    ShippingMode.LoadList "c:\\temp\\shippingmodes.txt"
        /// </code>
        /// </example>
        /// <seealso cref="SaveList"/>
        public void LoadList(string filename)
        {
            // the list cannot be loaded if it is an Array or Embedded Enumerated type of animations
            if (m_animationDataType != aaAnimationDataType.Static)
            {
                return;
            }
            
            try
            {
                // Files written by SaveList are UTF-16 with a byte order mark. The reader detects
                // the mark, so they reload correctly, while files without a mark are read in the
                // system ANSI code page.
                using (StreamReader sr = new StreamReader(filename, Encoding.Default))
                {
                    String line;
                    ArrayList lstItems = new ArrayList();
                    int itemcount = 0;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Split the line into elements (Caption, Value, Id)
                        string[] lst_elements = line.Split('\x0009');

                        // at a minimum, it must have a caption and a value
                        if (lst_elements.Length >= 2)
                        {                            
                            string strCaption = lst_elements[0];
                            string strValue = lst_elements[1];

                            // use the id that is stored in the file, or the 0-based index of the item (from the file) as the item id
                            int id = itemcount;
                            if (lst_elements.Length >= 3)
                            {
                                try
                                {
                                    id = int.Parse(lst_elements[2]);
                                }
                                catch { } // ignore all errors setting the id and just keep the default
                            }

                            aaListItem item = new aaListItem(strCaption, strValue, id);
                            lstItems.Add(item);
                        }
                        itemcount++;
                    }

                    // All lines are read before the list is replaced, so sorting and duplicate
                    // rules run once on the full set. An I/O failure leaves the previous list
                    // untouched.
                    SetItems(lstItems);
                    lstItems.Clear();
                    lstItems = null;
                }
            }
            catch (Exception x)
            {
                if (x is IOException)
                {
                    ElleLix.Diagnostics.Logger.LogWarning(string.Format("Unable to load list from file {0}, {1}", filename, x.Message));
                }
                else
                {
                    ElleLix.Diagnostics.Logger.LogError(string.Format("Error loading list from file {0} - {1} ", filename, x));
                }
            }
        }

        /// <summary>
        /// Saves the current list of items to a file that can be reloaded later.
        /// </summary>
        /// <param name="filename">The name of the file to save the items to.</param>
        /// <remarks>
        /// Note that the Id of the items is also stored with the list. The specified 
        /// file can subsequently be loaded with the LoadList Method
        /// </remarks>
        /// <example>The following illustrated sample script code shows how to add items, save the items 
        /// to a text file, and then reload that file.
        /// <code language="vbs">
        ///    ShippingMode.AddItem ("USPS")
        ///    ShippingMode.AddItem ("UPS")
        ///    ShippingMode.SaveList "c:\\temp\\shippingmodes.txt"
        ///    ShippingMode.Clear
        ///    ShippingMode.LoadList "c:\\temp\\shippingmodes.txt"
        /// </code>
        /// </example>
        /// <seealso cref="LoadList"/>
        public void SaveList(string filename)
        {
            try
            {
                using (StreamWriter sr = new StreamWriter(filename, false, System.Text.Encoding.Unicode))
                {
                    foreach(aaListItem item in m_lstItems)
                    {
                        // Lines use the same tab-separated caption, value and Id layout that
                        // LoadList parses. A null value is written as an empty field.
                        sr.WriteLine(string.Format("{0}\t{1}\t{2}", item.Caption, ((item.Value != null) ? item.Value : string.Empty), item.Id));
                    }
                }
            }
            catch (Exception x)
            {
                if (x is IOException)
                {
                    ElleLix.Diagnostics.Logger.LogWarning(string.Format("Unable to save list to file {0}, {1}", filename, x.Message));
                }
                else
                {
                    ElleLix.Diagnostics.Logger.LogError(string.Format("Error saving list to file {0} - {1} ", filename, x));
                }
            }
            return;
        }

        /// <summary>
        /// Script listeners are told only at runtime, and only when the value actually changes.
        /// </summary>
        private void SetNewIndex(int value)
        {
            if (m_nNewIndex != value)
            {
                m_nNewIndex = value;

                // notify that the NewIndex property has changed, in case it is referenced in a script
                if (m_graphicElement != null &&
                    m_graphicElement.m_container != null &&
                    m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime &&
                    m_graphicElement.HasRuntimePropertyMgr)
                {
                    m_graphicElement.RuntimePropertyMgr.OnPropertyValueChanged("NewIndex");
                }
            }
        }

        private void SetItems(ArrayList lstnewitems)
        {
            // convert (ArrayList)lstnewitems to (aaListItem[]) - and add back
            aaListItem[] newlist = (lstnewitems.Count > 0) ? lstnewitems.ToArray(typeof(aaListItem)) as aaListItem[] : new aaListItem[] { };
            SetItemList(newlist);
        }
       
        /// <summary>
        /// A null list means "invalid". PopulateInvalidItemList replaces the items only when
        /// validation fails, and otherwise leaves the current list as it is. A non-null list is
        /// taken over by reference, not copied.
        /// </summary>
        private void SetItemList(aaListItem[] newlist)
        {
            if (newlist == null)
            {
                PopulateInvalidItemList();
            }
            else
            {
                int oldListCount = m_lstItems.Length;
                m_lstItems = newlist;
                int newListCount = m_lstItems.Length;
            }

            // now apply sort and duplicate processing, if necessary
            if(m_animationDataType == aaAnimationDataType.Static)
            {
                if(m_bSorted)
                {
                    SortItems();
                }

                if(m_bAllowDuplicates == false)
                {
                    RemoveDuplicates();
                }
            }

            // enum or array animations not sorted

            // notify listeners that the list has been modified
            OnItemListChanged();
        }

        /// <summary>
        /// This returns true only when it actually reordered the list, and in that case it has
        /// already raised ItemListChanged. Static lists are sorted only in the primary locale or at
        /// runtime, so editing a translated locale never reorders the items. Lists of 0 or 1 items
        /// are left alone and return false.
        /// </summary>
        private bool SortItems()
        {
            bool bSorted = false;

            // only allow the full local list of items to be sorted when it is a static list of items
            if(m_animationDataType == aaAnimationDataType.Static)
            {
                // only sort the items if it is a static alpha-numerically sorted animation
                if ((IsInPrimaryLocale == true) || 
                    (this.DesignMode == aaDesignMode.Runtime))
                {
                    if (m_lstItems.Length > 1)
                    {
                        // copy list
                        ArrayList thesort = new ArrayList(m_lstItems);
                        thesort.Sort(this);
                        m_lstItems = (aaListItem[])thesort.ToArray(typeof(aaListItem));
                        thesort.Clear();
                        thesort = null;

                        OnItemListChanged();

                        bSorted = true;
                    }
                }
            }

            return bSorted;
        }

        /// <summary>
        /// Build the item list from an array attribute's values
        /// </summary>
        private void PopulateArrayItems()
        {
            // if the galaxy configuration is blank, try and look it up here
            if (m_galaxyConfiguration == null && 
                m_graphicElement != null && 
                m_graphicElement.m_container != null && 
                m_graphicElement.m_container.m_graphicContainerHost != null &&
                m_graphicElement.m_container.m_graphicContainerHost.Services != null)
            {
                m_galaxyConfiguration = m_graphicElement.m_container.m_graphicContainerHost.Services[
                    typeof(IaaGalaxyConfiguration)] as IaaGalaxyConfiguration;
            }

            MxDataType objDataType = MxDataType.MxUnknown;
            MxAttributeCategory objCategory = MxAttributeCategory.AttributeUndefined;

            // if a galaxy isn't active, nothing can be populated
            if (m_galaxyConfiguration == null)
            {
                return;
            }

            ArrayList lstItems = new ArrayList();

            try
            {
                if (IsValidAttributeReference())
                {
                    // resolve referenced object attribute (both for config and runtime galaxies)
                    string referencestring = GetArrayReferenceString();
                    string context = string.Empty;
                    if (m_graphicElement != null && m_graphicElement.m_container != null)
                    {
                        context = m_graphicElement.m_container.OwningObjectTagname;
                    }

                    bool bIsTemplateReference = false;
                    string objectname;
                    string attribname;
                    if (ResolveReferenceString(m_galaxyConfiguration, referencestring, context, out objectname, out attribname, out bIsTemplateReference))
                    {
                        // check for valid array
                        if (GetReferenceTypeAndCategory(
                            m_galaxyConfiguration, 
                            objectname, 
                            attribname, 
                            out objDataType, 
                            out objCategory) && 
                            IsValidTypeAndCategory(objDataType, objCategory))
                        {
                            // The returned value is disposed below, once its elements have been
                            // copied into new items.
                            aaData arrayval = GetReferenceValue(m_galaxyConfiguration, objectname, attribname);
                            if (arrayval != null)
                            {
                                int arraysize = arrayval.ArraySize;
                                if (arraysize > 0)
                                {
                                    for (int ii = 0; ii < arraysize; ii++)
                                    {
                                        string oldCustomCaption = string.Empty;
                                        string oldCaption = string.Empty;

                                        // Old captions are matched by position only. If the array
                                        // is reordered, captions stay with their old indexes.
                                        if (ii < m_lstItems.Length)
                                        {
                                            oldCustomCaption = m_lstItems[ii].CustomCaption;
                                            oldCaption = m_lstItems[ii].Caption;
                                        }
                                        
                                        object elemobj = arrayval.GetArrayElement(ii);
                                        string elemstr = (elemobj != null) ? elemobj.ToString() : string.Empty;
                                        aaListItem pm_item = new aaListItem(elemstr, elemobj, ii);
                                        
                                        // Captions come from the formatted value when
                                        // UseValuesAsCaptions is on, or when the array has grown
                                        // past the old list. Otherwise the caption at the same
                                        // index is kept, so user-edited captions survive a reload
                                        // while the values refresh. For example, with 3 old items
                                        // and an array of 5, indexes 3 and 4 get formatted values
                                        // and 0 to 2 keep their old captions.
                                        if (m_bUseValuesAsCaptions || ii >= m_lstItems.Length)
                                        {
                                            // set the caption for the list item since the UseValuesAsCaptions option is enabled,
                                            // or it is a new item and has no other customized caption
                                            pm_item.Caption = aaWinCCTypeConverter.FormatValue(pm_item.Value, m_strFormatString);
                                        }
                                        else
                                        {
                                            // restore the old customized caption for these item types
                                            pm_item.CustomCaption = oldCustomCaption;
                                            pm_item.Caption = oldCaption;
                                        }
                                        lstItems.Add(pm_item);
                                    }

                                    // check if the list is different
                                    bool bListChanged = ((objDataType != m_dataTypeItems) || (objCategory != m_dataCategoryItems) || (!CompareDotNetListValues(m_lstItems, lstItems)));
                                    if (bListChanged)
                                    {
                                        m_dataTypeItems = objDataType;
                                        m_dataCategoryItems = objCategory;
                                        m_lstItems = null;
                                        m_lstItems = (lstItems.Count > 0) ? lstItems.ToArray(typeof(aaListItem)) as aaListItem[] : new aaListItem[] { };
                                        // have to manually trigger the modification of the item list
                                        if (m_graphicElement is IaaItemListControl)
                                        {
                                            (m_graphicElement as IaaItemListControl).UpdateItems(this.SortedItems);
                                        }

                                        ElleLix.Diagnostics.Logger.LogInfo(string.Format("The {0} animation configured for {1} was updated during the Load " +
                                            "since the Array reference used by the animation was updated.", 
                                            this.DisplayName, m_graphicElement.HierarchicalName));

                                        // if we are in Configured mode, set the IsModifiedDuringLoad flag, because we updated the value 
                                        if (m_graphicElement != null && m_graphicElement.m_container != null && m_graphicElement.m_container.DesignMode == aaDesignMode.Configured)
                                        {
                                            m_graphicElement.m_container.IsModifiedDuringLoad = true;
                                        }
                                    }

                                    if (lstItems != null)
                                    {
                                        lstItems.Clear();
                                        lstItems = null;
                                    }
                                }

                                if (arrayval != null)
                                {
                                    arrayval.Dispose();
                                }

                                arrayval = null;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                ElleLix.Diagnostics.Logger.LogError(string.Format("Unable to populate array values for attribute {0} in animation configuration {1}", 
                    GetArrayReferenceString(), x));
            }

            // check for validity and if not, then set to an invalid entry
            string reason = string.Empty;
            // The resolved array is validated with m_referencedArrayListType rather than the
            // animation's own mode. When validation fails, the list is replaced by a single
            // placeholder whose caption is the reason text.
            if (IsValidItemList(ItemExpression, m_referencedArrayListType, objDataType, objCategory, m_bIsArray, false, out reason) == false)
            {
                // store the non-valid info
                m_dataTypeItems = objDataType;
                m_dataCategoryItems = objCategory;

                HandleInvalidList(reason);
            }
        }

        /// <summary>
        /// Unlike PopulateInvalidItemList, this replaces the list unconditionally and pushes it to
        /// the control immediately.
        /// </summary>
        private void HandleInvalidList(string errormsg)
        {
            m_bUseValuesAsCaptions = true;
            m_lstItems = null;
            m_lstItems = new aaListItem[] { new aaListItem(errormsg, errormsg, 0) };
            
            if (m_graphicElement is IaaItemListControl)
            {
                (m_graphicElement as IaaItemListControl).UpdateItems(this.SortedItems);
            }
        }

        /// <summary>
        /// Compares the .Net values of a list with the newly queried value list
        /// </summary>
        /// <param name="p_listItems">the in-memory array of list items</param>
        /// <param name="updatedList">the newly queried values from the Array attribute</param>
        /// <returns>true if the values are equal, otherwise false</returns>
        public static bool CompareDotNetListValues(aaListItem[] p_listItems, ArrayList updatedList)
        {
            if (p_listItems == null || updatedList == null)
            {
                return false;
            }

            if (p_listItems.Length != updatedList.Count)
            {
                return false;
            }

            for (int i = 0; i < p_listItems.Length; i++)
            {
                if (!aaWinCCTypeConverter.CompareDotNetValues(p_listItems[i].Value, (updatedList[i] as aaListItem).Value))
                {
                    return false;
                }
            }
            return true;
        }
           
        /// <summary>
        /// Tests if the list is of a valid type for being set on the animation
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        public bool IsValidItemList()
        {
            string reason = string.Empty;
            return IsValidItemList(out reason);
        }
        
        /// <summary>
        /// Tests if the list is of a valid type for being set on the animation
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        public bool IsValidItemList(out string reason)
        {
            reason = string.Empty;
            
            // only list attribute correctness when we are in Array or Enum mode
            if (m_animationDataType == aaAnimationDataType.Static)
            {
                return true;
            }

            // The checks run in a fixed order, and reason holds the message from the first one
            // that fails.
            if (this.IsValidAttributeReference(out reason) == false ||
                this.IsValidDataType(out reason) == false ||
                this.IsValidDataCategory(out reason) == false ||
                this.IsValidDimCount(out reason) == false)
            {
                return false;
            }

            return true;
        }

        private bool IsValidAttributeReference()
        {
            string reason = string.Empty;
            return IsValidAttributeReference(out reason);
        }
        
        private string GetArrayReferenceString()
        {
            aaExpression itemsExpression = ItemExpression;
            return itemsExpression.GetArrayReference();
        }
        
        private bool IsValidTypeAndCategory()
        {
            return IsValidTypeAndCategory(m_dataTypeItems, m_dataCategoryItems);
        }

        private bool IsValidTypeAndCategory(MxDataType typeItems, MxAttributeCategory categoryItems)
        {
            string reason = string.Empty;
            return (IsValidDataType(m_referencedArrayListType, typeItems, false, out reason) && IsValidDataCategory(categoryItems, out reason));
        }

        private void RemoveDuplicates()
        {
            // this method can only get called if it is a static items type of animation
            if (m_animationDataType == aaAnimationDataType.Static)
            {
                // check for duplicates
                if (m_lstItems.Length > 1)
                {
                    // Captions are compared ignoring case, and the first occurrence wins. For
                    // example, A, a, B, A becomes A, B.
                    ArrayList lstItems = new ArrayList(m_lstItems);
                    ArrayList removeditems = new ArrayList();

                    foreach (aaListItem item in m_lstItems)
                    {
                        if(removeditems.Contains(item)==false)
                        {
                            foreach (aaListItem other in m_lstItems)
                            {
                                if (other != item && other.Caption.ToLower() == item.Caption.ToLower())
                                {
                                    removeditems.Add(other);
                                }
                            }
                        }
                    }

                    foreach(aaListItem item in removeditems)
                    {
                        lstItems.Remove(item);
                    }

                    m_lstItems = (lstItems.Count > 0) ? (aaListItem[])lstItems.ToArray(typeof(aaListItem)) : new aaListItem[] { };
                    lstItems.Clear();
                    lstItems = null;
                    removeditems.Clear();
                    removeditems = null;
                }
            }
        }

        /// <summary>
        /// The control is updated directly only at runtime. In design mode, listeners get just the
        /// ItemListChanged event.
        /// </summary>
        private void OnItemListChanged()
        {
            // notify other listeners that the list has been modified
            if (ItemListChanged != null)
            {
                ItemListChanged(this, EventArgs.Empty);
            }

            // have to manually check for the item list changing in order to sort it (Static) or to properly use it in color splits (and maybe other similar types)
            if (m_graphicElement is IaaItemListControl)
            {
                // need to explicitly check for design mode here since there is no PositionTransform in Runtime (where the owning container is an aaGraphic element)
                // example of why this can be an issue is the app object static Color2 during ctor in aaTextListApplicationObject
                if (m_graphicElement != null &&
                    m_graphicElement.m_container != null &&
                    m_graphicElement.m_container.DesignMode == aaDesignMode.Runtime)
                {
                    (m_graphicElement as IaaItemListControl).UpdateItems(this.SortedItems);
                }
            }
        }

        bool IsValidAttributeReference(out string reason)
        {
            // Array mode validates the items expression, while the other modes validate the value
            // expression.
            if (m_animationDataType == aaAnimationDataType.Array)
            {
                return IsValidAttributeReference(m_exprItems, out reason);
            }
            return IsValidAttributeReference(m_exprValue, out reason);
        }

        public static bool IsValidAttributeReference(aaExpression expression, out string reason)
        {
            reason = string.Empty;
            if (expression.HasError)
            {
                reason = aaGraphicLibraryResource.GetString("Items.InvalidReference");
                return false;
            }
            
            if (!expression.IsAttributeReference())
            {
                if (expression.IsCustomPropertyReference())
                {
                    reason = aaGraphicLibraryResource.GetString("Items.RuntimeOnly");
                }
                else
                {
                    reason = aaGraphicLibraryResource.GetString("Items.InvalidReference");
                }
                return false;
            }
            return true;
        }

        private bool IsValidDataType()
        {
            string reason = string.Empty;
            return IsValidDataType(out reason);
        }

        private bool IsValidDataType(out string reason)
        {
            return IsValidDataType(m_animationDataType, m_dataTypeItems,false, out reason);
        }

        public static bool IsValidDataType(aaAnimationDataType listtype, MxDataType dataTypeItems, bool isTemplateReference,out string reason)
        {
            reason = string.Empty;

            if (listtype == aaAnimationDataType.Static)
                return true;

            // An unresolved type is reported as a template reference when asked, which gives a
            // different message than a plain unresolved reference.
            if (dataTypeItems == MxDataType.MxUnknown)
            {
                if (isTemplateReference)
                {
                    reason = aaGraphicLibraryResource.GetString("Items.TemplateReference");
                }
                else
                {
                    reason = aaGraphicLibraryResource.GetString("Items.Unresolved");
                }
                return false;
            }

            // wrong data type for enum mode
            if (listtype == aaAnimationDataType.Enum &&
                dataTypeItems != MxDataType.MxEnum)
            {
                reason = aaGraphicLibraryResource.GetString("Items.InvalidType");
                return false;
            }

            return true;
        }                

        private bool IsValidDataCategory()
        {
            string reason = string.Empty;
            return IsValidDataCategory(out reason);
        }

        private bool IsValidDataCategory(out string reason)
        {
            return IsValidDataCategory(m_dataCategoryItems, out reason);
        }

        public static bool IsValidDataCategory(MxAttributeCategory category, out string reason)
        {
            reason = string.Empty;

            // These categories are valid only at runtime, so lists bound to them are rejected at
            // configuration time.
            if ((category == MxAttributeCategory.QualifiedStatus) ||
                (category == MxAttributeCategory.SecurityStatus) ||
                (category == MxAttributeCategory.SecurityDescription) ||
                (category == MxAttributeCategory.TimeStamp) ||
                (category == MxAttributeCategory.Engineering))
            {
                reason = aaGraphicLibraryResource.GetString("Items.RuntimeOnly");
                return false;
            }

            return true;
        }

        private bool IsValidDimCount()
        {
            string reason = string.Empty;
            return IsValidDimCount(out reason);
        }

        private bool IsValidDimCount(out string reason)
        {
            return IsValidDimCount(m_animationDataType, m_bIsArray, out reason);
        }

        public static bool IsValidDimCount(aaAnimationDataType listtype, bool isarray, out string reason)
        {
            reason = string.Empty;

            // if it isn't array mode, don't care if reference is an array or not
            if (listtype != aaAnimationDataType.Array)
                return true;

            // not an array
            if (isarray == false)
            {
                reason = aaGraphicLibraryResource.GetString("Items.NotAnArray");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The placeholder item uses the validation reason as both caption and value, with Id 0.
        /// Setting UseValuesAsCaptions to true makes the property report true while the list is
        /// invalid.
        /// </summary>
        private void PopulateInvalidItemList()
        {
            m_bUseValuesAsCaptions = true;
            string error = string.Empty;
            if (IsValidItemList(out error) == false)
            {
                m_lstItems = new aaListItem[] { new aaListItem(error, error, 0) };
            }
        }

        /// <summary>
        /// Resolves a reference string into the names of the referenced object and attribute
        /// </summary>                
        public static bool ResolveReferenceString(
            IaaGalaxyConfiguration galaxyConfiguration, 
            string referencestring, 
            string context, 
            out string objectname, 
            out string attribname,
            out bool IsTemplateReference)
        {
            objectname = null;
            attribname = null;
            IsTemplateReference = false;

            IMxReference reference = galaxyConfiguration.ResolveReference(referencestring, context);
            if (reference == null)
            {
                return false;
            }

            objectname = reference.AutomationObjectReferenceString;
            attribname = reference.AttributeReferenceString;

            // An empty object or attribute name counts as unresolved, even when ResolveReference
            // returned a reference.
            if (objectname == null || objectname.Length == 0 || attribname == null || attribname.Length == 0)
            {
                // If the reference resolves without an object or attribute and the context names a
                // template (leading '$'), the template becomes the object. The attribute is the
                // text after the first dot. For example, context "$Tank" with reference
                // "Me.Levels" gives object "$Tank" and attribute "Levels".
                if (context.StartsWith("$"))
                {
                    objectname = context;
                    attribname = referencestring.Substring(referencestring.IndexOf('.') + 1);
                    IsTemplateReference = true;
                }

                // This check is repeated because the template fallback only applies when the
                // context starts with '$'. Otherwise the names are still empty here.
                if (objectname == null || objectname.Length == 0 || attribname == null || attribname.Length == 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool GetReferenceTypeAndCategory(IaaGalaxyConfiguration galaxyConfiguration, string objectname, string attribname, out MxDataType datatype, out MxAttributeCategory category)
        {
            category = MxAttributeCategory.AttributeUndefined;
            datatype = MxDataType.MxUnknown;

            // only allow FS Templates (not instances) to be used in array mode
            int fs_cookie = -1;
            IaaConfigurationEditorSite pm_fs = GetFSObjectAndAttribute(galaxyConfiguration, objectname, attribname, out fs_cookie);

            bool bResolved = false;
            // A cookie of -1 means the attribute was not found. The type and category then stay
            // unknown and undefined, and the result is false. The object is disposed either way.
            if (pm_fs != null)
            {
                // is it a valid template?
                if (fs_cookie != -1)
                {
                    // found it, not check the type and dimension count
                    MxValueClass val_category = new MxValueClass();
                    pm_fs.GetAttribute(fs_cookie, 1, val_category);
                    
                    if (val_category != null && 
                        val_category.GetDataType() == MxDataType.MxInteger)
                    {
                        category = (MxAttributeCategory)val_category.GetInteger();
                    }

                    aaWinCCTypeConverter.ReleaseMxValueObject(val_category as IMxValueLocale);
                    val_category = null;

                    MxValueClass val_datatype = new MxValueClass();
                    pm_fs.GetAttribute(fs_cookie, 4, val_datatype);
                    if (val_datatype != null &&
                        val_datatype.GetDataType() == MxDataType.MxInteger)
                    {
                        datatype = val_datatype.GetMxDataType();
                    }

                    aaWinCCTypeConverter.ReleaseMxValueObject(val_datatype as IMxValueLocale);
                    val_datatype = null;

                    // all is well
                    bResolved = true;
                }

                // release ref
                (pm_fs as IDisposable).Dispose();
                pm_fs = null;
            }

            return bResolved;
        }

        public static aaData GetReferenceValue(IaaGalaxyConfiguration galaxyConfiguration, string objectname, string attribname)
        {
            // only allow FS Templates (not instances) to be used in array mode
            int fs_cookie = -1;
            IaaConfigurationEditorSite pm_fs = GetFSObjectAndAttribute(galaxyConfiguration, objectname, attribname, out fs_cookie);

            aaData retval = null;
            if (pm_fs != null)
            {
                // is it a valid template?
                if (fs_cookie != -1)
                {
                    // found it, not check the type and dimension count
                    MxValueClass val = new MxValueClass();
                    pm_fs.GetAttribute(fs_cookie, 10, val);
                    retval = new aaData(val as IMxValueLocale);
                }

                // release ref
                (pm_fs as IDisposable).Dispose();
                pm_fs = null;
            }

            return retval;
        }

        public static aaData GetEnumStrings(
            IaaGalaxyConfiguration galaxyConfiguration, 
            string objectname, 
            string attribname,
            int iIndex,
            out short primitiveId,
            out short attributeId)
        {
            primitiveId = -1;
            attributeId = -1;

            int fs_cookie = -1;
            short customEnumAttributeId;
            IaaConfigurationEditorSite pm_fs = GetFSObjectAndAttribute(galaxyConfiguration, objectname, attribname, out fs_cookie);

            aaData retval = null;
            if (pm_fs != null)
            { 
                if (fs_cookie != -1)
                {
                    MxValueClass val = new MxValueClass();
                    pm_fs.GetAttribute(fs_cookie, 10, val);
                    MxValueClass element = new MxValueClass();

                    // the status[integer index] passed in may be a single value - based on index value passed in
                    if (iIndex >= 1)
                    {
                        int iCount;
                        val.GetDimensionSize(out iCount);
                        if (iIndex <= iCount)
                        {
                            val.GetElement(iIndex, element);
                            val = element;
                        }
                        else
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(element);
                            element = null;
                            aaWinCCTypeConverter.ReleaseMxValueObject(val as IMxValueLocale);
                            val = null;
                            return null;
                        }
                    }

                    // get the reference to enumstrings property
                    val.GetCustomEnum(
                        out objectname, 
                        out customEnumAttributeId, 
                        out primitiveId, 
                        out attributeId);
                    MxReferenceClass reference = new MxReferenceClass();
                    IMxReference pmReference = reference.GenerateEnumStringsReference(val);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(reference);
                    reference = null;

                    // query for enumstrings with reference
                    int enumCookie = pm_fs.GetCookieWithMxReference(pmReference);
                    MxValueClass enumStr = new MxValueClass();
                    pm_fs.GetAttribute(enumCookie, 10, enumStr);

                    aaWinCCTypeConverter.ReleaseMxValueObject(val as IMxValueLocale);
                    val = null;

                    retval = new aaData(enumStr as IMxValueLocale);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(element);
                    element = null;
                }

                (pm_fs as IDisposable).Dispose();
                pm_fs = null;
            }
            return retval;
        }

        /// <summary>
        /// Get the FS object and attribute cookie for the specified reference
        /// Caller is responsible for releasing the returned object Reference
        /// </summary>
        public static IaaConfigurationEditorSite GetFSObjectAndAttribute(IaaGalaxyConfiguration galaxyConfiguration, string objectname, string attribname, out int attributecookie)
        {
            // The cookie stays -1 when the object is not found, so callers must test both the
            // returned object and the cookie.
            attributecookie = -1;
            IaaConfigurationEditorSite pm = GetFSObject(galaxyConfiguration, objectname);
            if (pm != null)
            {
                attributecookie = pm.GetAttributeCookie(attribname);
            }
            return pm;
        }

        /// <summary>
        /// Get the FS object 
        /// </summary>
        /// <param name="pm">The configuration internal interface</param>
        /// <param name="objectname">The name of the object to find</param>
        /// <returns></returns>
        public static IaaConfigurationEditorSite GetFSObject(IaaGalaxyConfiguration pm, string objectname)
        {
            // A null configuration or an unknown object name returns null rather than throwing.
            if (pm == null)
            {
                return null;
            }
            IGObjectInfo givenObjectInfo = pm.GetGObjectInfoFromName(objectname, Namespace.ValidNamespace);
            if (givenObjectInfo == null)
            {
                return null;
            }

            ERRORCODE err;
            string errOb;
            object fsObject;
            pm.GetObject(givenObjectInfo.Id, (int)ECODEMODULES.ECODEQS, out fsObject, out err, out errOb, (int)EPACKAGEPROP.EGET_OBJECT_SECURITY_SESSION);
            givenObjectInfo = null;
            return fsObject as IaaConfigurationEditorSite;
        }

        public static bool IsValidItemList(
            aaExpression expression, 
            aaAnimationDataType listtype, 
            MxDataType datatype, 
            MxAttributeCategory category, 
            bool isarray, 
            bool isTemplateReference,
            out string reason)
        {
            reason = string.Empty;

            if (IsValidAttributeReference(expression, out reason) == false ||
                IsValidDataType(listtype, datatype, isTemplateReference, out reason) == false ||
                IsValidDataCategory(category, out reason) == false ||
                IsValidDimCount(listtype, isarray, out reason) == false)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IaaAnimation members
        internal override void Startup(
            aaDataSubscriptionManager p_aaSubscriptionManager,
            aaGraphicContainer p_aaParentContainer,
            aaGraphicContainer p_aaOwningContainer,
            aaGraphicElement p_aaOwningElement,
            string p_owningObject)
        {
            // resolve any property references
            if (IsActive)
            {
                // Captions are rebuilt from values before any subscription starts, so the first
                // update to the control shows consistent text. The base Startup runs last.
                InitializeItems();

                // array animation
                if (m_animationDataType == aaAnimationDataType.Array)
                {
                    if (m_exprItems != null)
                    {
                        m_exprItems.Startup(
                            p_aaSubscriptionManager,
                            p_aaParentContainer,
                            p_aaOwningContainer,
                            p_aaOwningElement,
                            p_owningObject);

                        if (p_aaSubscriptionManager != null)
                        {
                            p_aaSubscriptionManager.SubscribeExpression(
                                m_exprItems, p_aaOwningElement, this, this, p_owningObject);
                        }
                    }
                }
                // enum animation
                else if (m_animationDataType == aaAnimationDataType.Enum)
                {
                    // In Enum mode, item strings come from the enum subscription rather than from
                    // an item expression.
                    m_enumSubscription = new aaEnumStringsSubscription();
                    m_enumSubscription.EnumStringsChanged += new EventHandler(OnEnumStringsChanged);
                    m_enumSubscription.Startup(p_aaParentContainer, p_aaSubscriptionManager);
                }
            }
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (IsActive)
            {
                // need to manually trigger itemlist changed for runtime so that sort and draw are called (alphabetic sort occurs for static items)
                if (m_graphicElement is IaaItemListControl)
                {
                    (m_graphicElement as IaaItemListControl).UpdateItems(null);
                }

                // array animation
                if (m_animationDataType == aaAnimationDataType.Array)
                {
                    if ((m_exprItems != null) && (p_aaSubscriptionManager != null))
                    {
                        p_aaSubscriptionManager.UnsubscribeExpression(
                            m_exprItems, p_aaOwningElement, this);
                    }
                }
                // enum animation
                else if (m_animationDataType == aaAnimationDataType.Enum)
                {
                    if ( m_enumSubscription != null)
                    {
                        m_enumSubscription.Shutdown();
                    }
                }
            }

            base.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
        }     

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // array animation
            if (IsActive && m_animationDataType == aaAnimationDataType.Array &&
                m_exprItems != null && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.RegisterExpression(m_exprItems);
            }

            base.OnShow(p_aaSubscriptionManager);
        }
        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // array animation
            if (IsActive && m_animationDataType == aaAnimationDataType.Array &&
                m_exprItems != null && p_aaSubscriptionManager != null)
            {
                p_aaSubscriptionManager.UnregisterExpression(m_exprItems);
            }           

            base.OnHide(p_aaSubscriptionManager);
        }
        #endregion

        #region IaaDataEvaluation members
        public override aaDataValueUpdateStatus Evaluate()
        {
            try
            {
                // process the items reference expression
                if (aaCommonControlAnimation.ShouldProcessReference(m_exprItems,Type))
                {
                    try
                    {
                        UpdateItemValues(m_exprItems.m_expressionValue);
                        base.Apply();
                    }
                    catch (System.Exception x)
                    {
                        if (m_graphicElement != null)
                        {
                            ElleLix.Diagnostics.Logger.LogError(string.Format(
                                "Error: '{0}.{1}' failed for the following reason: '{2}'",
                                m_graphicElement.Name, GetType().FullName, x.ToString()));
                        }

                        // A failed update puts the items expression into its error state, but
                        // base.Evaluate still runs below.
                        SetErrorState(m_exprItems);
                    }
                }                
            }
            catch (System.Exception x)
            {
                ElleLix.Diagnostics.Logger.LogError(
                    string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    GetType().FullName, x.ToString()));
            }
            finally
            {
                if (m_exprItems != null)
                {
                    m_exprItems.m_expressionValueChanged = false;
                }
            }

            // process the label reference expression
            aaDataValueUpdateStatus status = base.Evaluate();
            
            if (status == aaDataValueUpdateStatus.Updated)
            {
                if(m_animationDataType == aaAnimationDataType.Enum)
                {
                    if (m_enumSubscription != null)
                    {
                        // A single-value enum reference written with array syntax is logged and
                        // skipped, so the subscription never evaluates it.
                        if(m_exprValue != null && m_exprValue.ArrayExpected == false && m_exprValue.IsArraySyntax())
                        {
                            string strMessage = string.Format("{0} '{1}' on graphic element {2}", aaGraphicLibraryResource.GetString("Items.InvalidReference"),
                               m_exprValue.ExpressionString.ToString(), m_exprValue.OwningElement.HierarchicalName.ToString());

                            ElleLix.Diagnostics.Logger.LogWarning(strMessage);
                            return status;
                        }

                        m_enumSubscription.Evaluate(m_exprValue);
                    }
                }
            }
            return status;
        }
        
        /// <summary>
        /// Initialize the custom properties of CustomCaption and Caption of the list items
        /// based on the UseValuesAsCaptions setting
        /// </summary>
        private void InitializeItems()
        {
            if (m_animationDataType != aaAnimationDataType.Static)
            {
                return;
            }

            foreach (aaListItem item in m_lstItems)
            {
                if (m_bUseValuesAsCaptions == true)
                {
                    item.Caption = (item.Value != null) ? item.Value.ToString() : string.Empty;
                }
            }

            // update the items in the ELC/Output
            if (m_graphicElement is IaaItemListControl)
            {
                (m_graphicElement as IaaItemListControl).UpdateItems(this.SortedItems);
            }
        }
        #endregion

        #region Event Handlers

        private void OnEnumStringsChanged(object sender, EventArgs e)
        {
            UpdateItemValues(m_enumSubscription.EnumStringArray);
            base.Apply();
        }
        #endregion

        #region Generic Methods
        /// <summary>
        /// This method is used to update item values after an ExpressionValue update notification. The item values are updated
        /// without modifying the Id and Caption of the items after the initial load.
        /// </summary>
        /// <param name="arrayval">aaData object containing the array of values</param>
        private void UpdateItemValues(aaData arrayval)
        {
            try
            {
                int arraysize = arrayval.ArraySize;
                System.Collections.ArrayList lstItems = new System.Collections.ArrayList();
                for (int ii = 0; ii < arraysize; ii++)
                {
                    aaListItem pm_item = null;
                    bool bNewItem = false;
                    if (ii < m_lstItems.Length)
                    {
                        pm_item = m_lstItems[ii];
                    }
                    else
                    {
                        // Items created for new array elements start with Id 0, and their captions
                        // are filled in below.
                        pm_item = new aaListItem(null, null, 0);
                        bNewItem = true;
                    }
                    pm_item.Value = arrayval.GetArrayElement(ii);

                    // Captions follow values when configured to, or for new items. Array values
                    // use the format string, while enum strings use plain ToString.
                    if (m_bUseValuesAsCaptions || bNewItem)
                    {
                        // if aaListItems don't have a caption already then use value for supplying caption, or if it's a new item
                        if (m_animationDataType == aaAnimationDataType.Array)
                        {
                            // array values are formatted with the configured format string
                            pm_item.Caption = aaWinCCTypeConverter.FormatValue(
                                pm_item.Value, m_strFormatString);
                        }
                        else
                        {
                            pm_item.Caption = (pm_item.Value != null) ? pm_item.Value.ToString() : string.Empty;
                        }
                    }
                    lstItems.Add(pm_item);
                }

                // If the update throws, the list keeps its previous contents, but the control is
                // still refreshed below.
                m_lstItems = (lstItems.Count > 0) ? lstItems.ToArray(typeof(aaListItem)) as aaListItem[] : new aaListItem[] { };
            }
            catch (System.Exception x)
            {
                ElleLix.Diagnostics.Logger.LogError("Error when populating items in control " + m_graphicElement.Name + " " + x);
            }

            // update the items in the ELC/Output
            if (m_graphicElement is IaaItemListControl)
            {
                (m_graphicElement as IaaItemListControl).UpdateItems(this.SortedItems);
            }
        }
      
        #endregion

        #region Implementation of IComparer
        public int Compare(object x, object y)
        {
            if (x == y)
                return 0;

            aaListItem x_item = x as aaListItem;
            aaListItem y_item = y as aaListItem;

            // Non-item entries are ordered before everything else.
            if (x_item == null || y_item == null)
                return -1;

            // static but not sorted - don't sort these
            if (m_animationDataType == aaAnimationDataType.Static && m_bSorted == false)
                return 0;

            // a-z
            int compareResult = CultureInfo.CurrentCulture.CompareInfo.Compare(x_item.Caption, y_item.Caption, CompareOptions.None);

            // static list, order is the same for asc and descending
            if (m_animationDataType == aaAnimationDataType.Static)
                return compareResult;

            // not static list, respect sort order (asc uses normal sort, while desc implies a reversed sort)
            if (m_sortOrder == System.Windows.Forms.SortOrder.Ascending)
                return compareResult;
            else if (compareResult < 0)
                return 1;
            else if (compareResult > 0)
                return -1;
            else
                return 0;
        }
        #endregion

        #region Save, Load
        /// <summary>
        /// The field order and the conditional blocks here must match LoadLatestVersion exactly.
        /// These are the expression and IsArray (Array mode only), the format string (only when
        /// UseValuesAsCaptions), the items (only when the list is valid), and then SortOrder
        /// (non-static) or Sorted and AllowDuplicates (static).
        /// </summary>
        public override void Save(System.IO.BinaryWriter w)
        {
            base.Save(w);

            w.Write((m_dataTypeItems).ToString());
            w.Write((m_dataCategoryItems).ToString());

            if (m_animationDataType == aaAnimationDataType.Array)
            {
                m_exprItems.Save(w);
                w.Write(m_bIsArray);
            }

            w.Write(m_bUseValuesAsCaptions);
            // The format string is written only when values are used as captions, and every loader
            // reads it under the same flag.
            if (m_bUseValuesAsCaptions)
            {
                w.Write(m_strFormatString);
            }

            if (IsValidItemList())
            {
                // Each item is written as value text, caption and Id. Values are stored as strings
                // and converted back with the item data type when loaded.
                w.Write(m_lstItems.Length);
                foreach (aaListItem item in m_lstItems)
                {
                    w.Write((item.Value != null) ? item.Value.ToString() : string.Empty);
                    w.Write(item.Caption);
                    w.Write(item.Id);
                }
            }

            if (m_animationDataType != aaAnimationDataType.Static)
            {
                w.Write((m_sortOrder).ToString());
            }
            else
            {
                w.Write(m_bSorted);
                w.Write(m_bAllowDuplicates);
            }
        }

        /// <summary>
        /// The graphic version chooses the binary layout. Version 121 and later stores an Id for
        /// each item. Versions 79 to 120 store no Id, so each Id becomes the item's position.
        /// Versions before 79 also lack the IsArray flag, so Array mode assumes an array.
        /// </summary>
        public override void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {         
            // Latest version of graphic.
            if (graphicVersion >= 121)
            {
                LoadLatestVersion(r, graphicVersion, compiledBinaries);
            }
            // 2014 versions of graphic.
            else if (graphicVersion >= 79)
            {
                LoadVersion79(r, graphicVersion, compiledBinaries);
            }
            // Graphics supported with 2012 R2 SP1
            else
            {
                LoadVersion78(r, graphicVersion);
            }

            // This runs after any of the three loaders, because only then are the expression, type
            // and IsArray flag known. It re-reads the referenced array's current values and can
            // replace the list that was just loaded.
            if (m_bIsArray)
            {
                PopulateArrayItems();
            }
        }

        void LoadLatestVersion(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);

            // Enums are stored by name and parsed ignoring case. An unknown name throws.
            m_dataTypeItems = (MxDataType)Enum.Parse(typeof(MxDataType), r.ReadString(), true);
            m_dataCategoryItems = (MxAttributeCategory)Enum.Parse(typeof(MxAttributeCategory), r.ReadString(), true);

            if (m_animationDataType == aaAnimationDataType.Array)
            {
                m_exprItems.Load(r, graphicVersion, compiledBinaries);
                m_bIsArray = r.ReadBoolean();
            }

            m_bUseValuesAsCaptions = r.ReadBoolean();
            if (m_bUseValuesAsCaptions)
            {
                m_strFormatString = r.ReadString();
                if (m_strFormatString == null)
                {
                    m_strFormatString = string.Empty;
                }
            }

            // Save writes the item block only when IsValidItemList() is true. This check must give
            // the same answer here, and it depends on the mode, type, category, expression and
            // IsArray read above. If it were evaluated before those fields were restored, the
            // count and items would be misread or skipped, and every later field would shift.
            if (IsValidItemList())
            {
                int count = r.ReadInt32();
                m_lstItems = new aaListItem[count];
                // Version 121 and later reads the stored Id for each item. Older versions use the
                // position as the Id.
                for (int ii = 0; ii < count; ii++)
                {
                    string value = string.Empty;
                    string caption = string.Empty;
                    int id = 0;

                    value = r.ReadString();
                    caption = r.ReadString();
                    id = r.ReadInt32();

                    m_lstItems[ii] = new aaListItem(caption,
                        aaWinCCTypeConverter.ConvertFromString(value, m_dataTypeItems), id);
                }
            }
            else
            {
                PopulateInvalidItemList();
            }

            if (m_animationDataType != aaAnimationDataType.Static)
            {
                m_sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), r.ReadString(), true);
            }
            else
            {
                m_bSorted = r.ReadBoolean();
                m_bAllowDuplicates = r.ReadBoolean();
            }

            OnItemListChanged();
        }

        void LoadVersion79(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            base.Load(r, graphicVersion, compiledBinaries);

            m_dataTypeItems = (MxDataType)Enum.Parse(typeof(MxDataType), r.ReadString(), true);
            m_dataCategoryItems = (MxAttributeCategory)Enum.Parse(typeof(MxAttributeCategory), r.ReadString(), true);

            if (m_animationDataType == aaAnimationDataType.Array)
            {
                m_exprItems.Load(r, graphicVersion, compiledBinaries);
                m_bIsArray = r.ReadBoolean();
            }

            m_bUseValuesAsCaptions = r.ReadBoolean();
            if (m_bUseValuesAsCaptions)
            {
                m_strFormatString = r.ReadString();
                if (m_strFormatString == null)
                {
                    m_strFormatString = string.Empty;
                }
            }

            if (IsValidItemList())
            {
                int count = r.ReadInt32();
                m_lstItems = new aaListItem[count];
                for (int ii = 0; ii < count; ii++)
                {
                    string value = string.Empty;
                    string caption = string.Empty;
                    int id = ii;

                    value = r.ReadString();
                    caption = r.ReadString();

                    m_lstItems[ii] = new aaListItem(caption,
                        aaWinCCTypeConverter.ConvertFromString(value, m_dataTypeItems), id);
                }
            }
            else
            {
                PopulateInvalidItemList();
            }

            if (m_animationDataType != aaAnimationDataType.Static)
            {
                m_sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), r.ReadString(), true);
            }
            else
            {
                m_bSorted = r.ReadBoolean();
                m_bAllowDuplicates = r.ReadBoolean();
            }

            OnItemListChanged();
        }
        void LoadVersion78(System.IO.BinaryReader r, uint graphicversion)
        {
            base.Load(r, graphicversion, null);

            m_dataTypeItems = (MxDataType)Enum.Parse(typeof(MxDataType), r.ReadString(), true);
            m_dataCategoryItems = (MxAttributeCategory)Enum.Parse(typeof(MxAttributeCategory), r.ReadString(), true);

            if (m_animationDataType == aaAnimationDataType.Array)
            {
                m_exprItems.Load(r, graphicversion, null);
                // Version 78 data has no IsArray flag, so Array mode is treated as an array.
                m_bIsArray = true;
            }

            m_bUseValuesAsCaptions = r.ReadBoolean();
            if (m_bUseValuesAsCaptions)
            {
                m_strFormatString = r.ReadString();
                if (m_strFormatString == null)
                {
                    m_strFormatString = string.Empty;
                }
            }

            if (IsValidItemList())
            {
                int count = r.ReadInt32();
                m_lstItems = new aaListItem[count];
                for (int ii = 0; ii < count; ii++)
                {
                    string value = string.Empty;
                    string caption = string.Empty;
                    int id = ii;

                    value = r.ReadString();
                    caption = r.ReadString();

                    m_lstItems[ii] = new aaListItem(caption,
                        aaWinCCTypeConverter.ConvertFromString(value, m_dataTypeItems), id);
                }
            }
            else
            {
                PopulateInvalidItemList();
            }

            if (m_animationDataType != aaAnimationDataType.Static)
            {
                m_sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), r.ReadString(), true);
            }
            else
            {
                m_bSorted = r.ReadBoolean();
                m_bAllowDuplicates = r.ReadBoolean();
            }

            OnItemListChanged();
        }

        public override void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode node, aaXMLFormat eFormat)
        {
            base.Save(doc, node, eFormat);
            if (doc == null || node == null)
                return;

            System.Xml.XmlElement element;
            // NonLocalizable and LocalizableText are independent flags. An item element gets a
            // value and Id only for the first, and a caption only for the second, so a text-only
            // export holds just captions.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                element = doc.CreateElement(m_xmlElement_ItemsType);
                element.InnerText = (m_dataTypeItems).ToString();
                node.AppendChild(element);

                System.Xml.XmlAttribute attribute = doc.CreateAttribute(m_xmlAttribute_ItemsCategory);
                attribute.Value = (m_dataCategoryItems).ToString();
                // add as attribute
                node.Attributes.SetNamedItem(attribute);

                if (m_animationDataType == aaAnimationDataType.Array)
                {
                    element = doc.CreateElement(m_xmlElement_ItemsExpression);
                    element.InnerText = m_exprItems.ExpressionString;
                    node.AppendChild(element);

                    element = doc.CreateElement(m_xmlElement_ItemsIsArray);
                    element.InnerText = System.Xml.XmlConvert.ToString(m_bIsArray);
                    node.AppendChild(element);
                }

                attribute = doc.CreateAttribute(m_xmlAttribute_UseValuesAsCaptions);
                attribute.Value = System.Xml.XmlConvert.ToString(m_bUseValuesAsCaptions);
                // add as attribute
                node.Attributes.SetNamedItem(attribute);

                if (m_animationDataType != aaAnimationDataType.Static)
                {
                    attribute = doc.CreateAttribute(m_xmlAttr_SortOrder);
                    attribute.Value = m_sortOrder.ToString();
                    // add as attribute
                    node.Attributes.SetNamedItem(attribute);
                }
                else
                {
                    attribute = doc.CreateAttribute(m_xmlAttr_StaticSorted);
                    attribute.Value = System.Xml.XmlConvert.ToString(m_bSorted);
                    node.Attributes.SetNamedItem(attribute);

                    attribute = doc.CreateAttribute(m_xmlAttr_StaticAllowDuplicates);
                    attribute.Value = System.Xml.XmlConvert.ToString(m_bAllowDuplicates);
                    node.Attributes.SetNamedItem(attribute);
                }
            }

            // Items are written only inside the LocalizableText block. A NonLocalizable-only save
            // has no item elements at all.
            if ((eFormat & aaXMLFormat.LocalizableText) != 0)
            {
                element = doc.CreateElement(m_xmlElement_FormatString);
                element.InnerText = m_strFormatString;
                node.AppendChild(element);

                if (IsValidItemList())
                {
                    System.Xml.XmlElement tempEle;
                    foreach (aaListItem item in m_lstItems)
                    {
                        element = doc.CreateElement(m_xmlElement_Item);

                        if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
                        {
                            tempEle = doc.CreateElement(m_xmlElement_ItemValue);
                            tempEle.InnerText = (item.Value != null) ? item.Value.ToString() : string.Empty;
                            element.AppendChild(tempEle);
                        }

                        if ((eFormat & aaXMLFormat.LocalizableText) != 0)
                        {
                            tempEle = doc.CreateElement(m_xmlElement_ItemCaption);
                            tempEle.InnerText = item.Caption;
                            element.AppendChild(tempEle);
                        }

                        if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
                        {
                            tempEle = doc.CreateElement(m_xmlElement_ItemId);
                            tempEle.InnerText = item.Id.ToString();
                            element.AppendChild(tempEle);
                        }

                        node.AppendChild(element);
                    }
                }
            }
        }

        public override void Load(System.Xml.XmlNode node, uint graphicVersion)
        {
            LoadLatestVersion(node, graphicVersion);
        }

        void LoadLatestVersion(System.Xml.XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            if (node == null)
            {
                return;
            }

            System.Xml.XmlElement element = null;
            System.Xml.XmlNode attribute = null;

            element = node.SelectSingleNode(m_xmlElement_ItemsType) as System.Xml.XmlElement;
            if (element != null)
            {
                m_dataTypeItems = (MxDataType)Enum.Parse(typeof(MxDataType), element.InnerText, true);
            }

            attribute = node.Attributes.GetNamedItem(m_xmlAttribute_ItemsCategory);
            if(attribute != null)
            {
                m_dataCategoryItems = (MxAttributeCategory)Enum.Parse(typeof(MxAttributeCategory), attribute.Value, true);
            }
            
            if (m_animationDataType == aaAnimationDataType.Array)
            {
                element = node.SelectSingleNode(m_xmlElement_ItemsExpression) as System.Xml.XmlElement;
                if (element != null)
                {
                    m_exprItems.ExpressionString = element.InnerText;
                }

                element = node.SelectSingleNode(m_xmlElement_ItemsIsArray) as System.Xml.XmlElement;
                if (element != null)
                {
                    m_bIsArray = System.Xml.XmlConvert.ToBoolean(element.InnerText);
                }
            }

            attribute = node.Attributes.GetNamedItem(m_xmlAttribute_UseValuesAsCaptions);
            if( attribute != null)
            {
                m_bUseValuesAsCaptions = System.Xml.XmlConvert.ToBoolean(attribute.Value);
            }

            element = node.SelectSingleNode(m_xmlElement_FormatString) as System.Xml.XmlElement;
            if (element != null)
            {
                m_strFormatString = element.InnerText;
                if (m_strFormatString == null)
                {
                    m_strFormatString = string.Empty;
                }
            }

            // need to load items before type/category can be set, because otherwise it will be overridden with what IsValidItemList() is returning at this point in time.
            if (IsValidItemList())
            {
                System.Xml.XmlNodeList list = node.SelectNodes(m_xmlElement_Item);
                m_lstItems = new aaListItem[list.Count];
                for (int ii = 0; ii < list.Count; ii++)
                {
                    System.Xml.XmlNode tempNode = list[ii];
                    string value = string.Empty;
                    string caption = string.Empty;
                    // A missing or non-integer Id element falls back to the item's position in the
                    // document.
                    int id = ii;

                    element = tempNode.SelectSingleNode(m_xmlElement_ItemValue) as System.Xml.XmlElement;
                    if (element != null)
                    {
                        value = element.InnerText;
                    }

                    element = tempNode.SelectSingleNode(m_xmlElement_ItemCaption) as System.Xml.XmlElement;
                    if (element != null)
                    {
                        caption = element.InnerText;
                    }

                    element = tempNode.SelectSingleNode(m_xmlElement_ItemId) as System.Xml.XmlElement;
                    if (element != null)
                    {
                        try
                        {
                            id = int.Parse(element.InnerText);
                        }
                        catch { } // ignore all errors setting the id and just keep the default
                    }

                    // use the id that is stored in the file, or the 0-based index of the item (from the file) as the item id
                    m_lstItems[ii] = new aaListItem(caption, value, id);
                }
            }
            else
            {
                PopulateInvalidItemList();
            }

            if (m_animationDataType != aaAnimationDataType.Static)
            {
                attribute = node.Attributes.GetNamedItem(m_xmlAttr_SortOrder);
                if (attribute != null)
                {
                    m_sortOrder = (SortOrder)Enum.Parse(typeof(SortOrder), attribute.Value, true);
                }
            }
            else
            {
                attribute = node.Attributes.GetNamedItem(m_xmlAttr_StaticSorted);
                if (attribute != null)
                {
                    m_bSorted = System.Xml.XmlConvert.ToBoolean(attribute.Value);
                }

                attribute = node.Attributes.GetNamedItem(m_xmlAttr_StaticAllowDuplicates);
                if (attribute != null)
                {
                    m_bAllowDuplicates = System.Xml.XmlConvert.ToBoolean(attribute.Value);
                }
            }

            // Loading sets the fields directly without sorting or removing duplicates, then raises
            // a single change notification.
            OnItemListChanged();
        }
        #endregion
        #region Fields

        // list type used to validate a resolved array reference (no dimension check is applied)
        private const aaAnimationDataType m_referencedArrayListType = (aaAnimationDataType)64;

        private aaExpression m_exprItems;
        private aaListItem[] m_lstItems = new aaListItem[] { };
        private bool m_bUseValuesAsCaptions;
        private System.Windows.Forms.SortOrder m_sortOrder;

        private string m_strFormatString = string.Empty;

        private MxDataType m_dataTypeItems;
        private MxAttributeCategory m_dataCategoryItems = MxAttributeCategory.AttributeUndefined;

        private bool m_bIsArray = false;

        // validity of GalaxyConfiguration is determined by a Valid call to it, not by a null reference
        private IaaGalaxyConfiguration m_galaxyConfiguration;

        // Static mode items only
        private bool m_bSorted = false;

        // Static mode items only
        private bool m_bAllowDuplicates = true;

        // status of the last item added to a list
        private int m_nNewIndex = -1;
        private aaEnumStringsSubscription m_enumSubscription;
        #endregion
    }
}
