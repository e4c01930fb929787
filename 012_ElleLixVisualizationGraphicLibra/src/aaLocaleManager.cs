using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.ComponentModel.Design.Serialization;
using System.Threading;

using ElleLix.Diagnostics;

#pragma warning disable 219

namespace ElleLix.Visualization.GraphicLibrary
{
    [DebuggerTypeProxy(typeof(aaLocaleManager.aaDictionaryDebugView))]
    [DebuggerDisplay(@"Primary = {aaLocaleManager.GetShortLanguageNameFromID(m_primaryLCID)}, Current = {aaLocaleManager.GetShortLanguageNameFromID(m_currentLCID)}: With {m_values.Count,nq} GraphicElements.")]
    public class aaLocaleManager : aaGenericKeyGenericBaseContainer<uint, uint, aaUIntType, aaLocalizedElement>
    {
        #region Internals

        const char PHRASE_ID_SYMBOL_SEPARATOR = ':';
        const uint BASE_CONTAINER_ELEMENT_ID = 0;
        const int ENGLISH_LOCALE_ID = 1033;

        internal const string XMLNode_PhraseItem = @"PhraseItem";
        internal const string XMLAttr_Phrase = @"Phrase";
        internal const string XMLNode_Translation = @"Translation";
        internal const string XMLNode_TranslatedFontName = @"TranslatedFontName";
        internal const string XMLNode_TranslatedFontProp = @"TranslatedFontProperty";
        internal const string XMLNode_TranslatedFontSize = @"TranslatedFontSize";
        internal const string XMLNode_BaseFontName = @"BaseFontName";
        internal const string XMLNode_BaseFontProp = @"BaseFontProperty";
        internal const string XMLNode_BaseFontSize = @"BaseFontSize";
        internal const string XMLNode_Context = @"Context";
        internal const string XMLNode_PhraseID = @"PhraseID";
        internal const string XMLNode_LanguageID = @"LanguageID";
        internal const string XMLNode_ForeignLanguageID = @"ForeignLanguageID";
        internal const string XMLNode_ArrayOfPhraseItem = @"ArrayOfPhraseItem";


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private aaGraphicContainer m_parentContainer = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_primaryLCID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_currentLCID;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int m_lastLCID;

        private Dictionary<int, aaLanguageItem> m_configuredLocaleDict = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool m_mapElementsToTranslationsComplete = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool m_loadDuringExportImport = false;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal aaFont m_editorDefault;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool m_importingInTouchOverrides;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_localeBeingImported;

        public event OnGraphicTextMismatch GraphicTextMisMatchEvent;

        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid m_guidID = Guid.NewGuid();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> m_activeLCIDList = new List<int>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> m_loadedLocaleList = new List<int>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> m_importedLocaleList = new List<int>();

        private Dictionary<int, string> m_defaultFontDict = new Dictionary<int, string>();

        public aaLocaleManager(aaGraphicContainer parent)
        {
            m_parentContainer = parent;
        }

        public override void Dispose()
        {
            base.Dispose();

            m_parentContainer = null;

            if (m_activeLCIDList != null)
            {
                m_activeLCIDList.Clear();
                m_activeLCIDList = null;
            }

            if (m_loadedLocaleList != null)
            {
                m_loadedLocaleList.Clear();
                m_loadedLocaleList = null;
            }

            if (m_importedLocaleList != null)
            {
                m_importedLocaleList.Clear();
                m_importedLocaleList = null;
            }

            if (m_defaultFontDict != null)
            {
                m_defaultFontDict.Clear();
                m_defaultFontDict = null;
            }

            if (m_configuredLocaleDict != null)
            {
                m_configuredLocaleDict.Clear();
                m_configuredLocaleDict = null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public override Dictionary<uint, aaLocalizedElement> Values
        {
            get { return m_values; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Guid ID
        {
            get { return m_guidID; }
        }

        internal int PrimaryLCID
        {
            get { return m_primaryLCID; }
            set
            {
                int oldPrimaryLCID = m_primaryLCID;
                m_primaryLCID = value;

                if (oldPrimaryLCID != m_primaryLCID)
                {
                    foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                    {
                        item.Value.OnPrimaryLocaleChanged(oldPrimaryLCID);
                    }
                }
            }
        }

        internal int CurrentLCID
        {
            get { return m_currentLCID; }
            set { m_currentLCID = value; }
        }

        internal aaFont EditorDefaultFont
        {
            get { return m_editorDefault; }
            set { m_editorDefault = value; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int LocaleCount
        {
            get { return m_activeLCIDList.Count; }
        }

        public List<int> Locales
        {
            get { return m_activeLCIDList; }
            set
            {
                List<int> LCIDlist = new List<int>();
                foreach (int lcid in m_activeLCIDList)
                {
                    if (!value.Contains(lcid))
                    {
                        LCIDlist.Add(lcid);
                    }
                }

                foreach (int lcid in LCIDlist)
                {
                    RemoveLocale(lcid);
                }

                foreach (int lcid in value)
                {
                    AddLocale(lcid);
                }

                LCIDlist.Clear();
                LCIDlist = null;
            }
        }        

        #region aaGenericBase


        internal override aaGenericBase Create()
        {
            return new aaLocaleManager(m_parentContainer);
        }

        internal override aaLocalizedElement Create(uint key)
        {
            return new aaLocalizedElement() { Parent = this, Name = key.ToString(), ElementID = key };
        }

        public override object Clone()
        {
            aaLocaleManager clone = base.Clone() as aaLocaleManager;
            clone.m_guidID = m_guidID;
            clone.m_primaryLCID = m_primaryLCID;
            clone.m_currentLCID = m_currentLCID;

            return clone;
        }

        #endregion

        internal aaLocalizedElementList CloneElements()
        {
            aaLocalizedElementList localizedElementList = new aaLocalizedElementList();

            foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
            {
                localizedElementList.Add(item.Value.Clone() as aaLocalizedElement);
            }

            return localizedElementList;
        }

        internal bool IsGraphicElementDisposed(uint elementID)
        {
            aaLocalizedElement localizedElement = base[elementID] as aaLocalizedElement;

            if (localizedElement == null)
                return true;

            if (localizedElement.GraphicElement == null || localizedElement.GraphicElement.IsDisposed)
            {
                localizedElement.GraphicElement = this.m_parentContainer.GetElementByID((int)localizedElement.ElementID);
            }

            return ((localizedElement.GraphicElement == null) || localizedElement.GraphicElement.IsDisposed);
        }

        protected internal override void Cloned(aaGenericBase clone)
        {
            base.Cloned(clone);

            aaLocaleManager clonedLocales = (clone as aaLocaleManager);
            if (clonedLocales != null)
            {
                clonedLocales.m_mapElementsToTranslationsComplete = false;
                clonedLocales.MapElementsToTranslations();
            }
        }

        internal aaLanguageItem AddConfiguredLocale(int localeID, string fontName, bool galaxyLocale)
        {
            if (m_configuredLocaleDict == null)
            {
                m_configuredLocaleDict = new Dictionary<int, aaLanguageItem>();
            }

            if (m_configuredLocaleDict.ContainsKey(localeID))
            {
                return m_configuredLocaleDict[localeID];
            }

            if (fontName == null || fontName == string.Empty)
            {
                // Get default font from device group
                fontName = GetDefaultFont(localeID);
            }

            if (fontName == string.Empty)
            {
                // No default font for this locale, use Arial
                fontName = "Arial";
            }

            aaLanguageItem languageItem = new aaLanguageItem(localeID, fontName);
            // Indicates whether the added locale can be removed
            languageItem.IsRemovable = !galaxyLocale;

            m_configuredLocaleDict.Add(localeID, languageItem);
            SetDefaultFont(localeID, fontName);

            if (!m_activeLCIDList.Contains(localeID))
            {
                m_activeLCIDList.Add(localeID);
            }

            foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
            {
                item.Value.Add(localeID, m_primaryLCID);
            }

            return languageItem;
        }

        internal void UpdateConfiguredLocales()
        {
            foreach (int localeID in m_activeLCIDList)
            {
                AddConfiguredLocale(localeID, String.Empty, false);
            }
        }

        internal void UpdateConfiguredLocales(List<int> updatedList)
        {
            foreach (int localeID in updatedList)
            {
                AddConfiguredLocale(localeID, String.Empty, false);
            }
        }

        public void UpdateConfiguedLocales(int[] locales, string[] fonts)
        {
            if ((locales == null) || (fonts == null))
                return;
            for (int i = 0; i < locales.Length; i++)
            {
                AddConfiguredLocale(locales[i], fonts[i], false);
            }
        }

        internal Dictionary<int, aaLanguageItem> GetActiveLocales()
        {
            Dictionary<int, aaLanguageItem> localeInfo = new Dictionary<int, aaLanguageItem>();
            if (m_configuredLocaleDict != null)
            {
                if (m_configuredLocaleDict.ContainsKey(m_primaryLCID))
                {
                    localeInfo.Add(m_primaryLCID, m_configuredLocaleDict[m_primaryLCID]);
                }
                foreach (int lcid in m_activeLCIDList)
                {
                    if (lcid != m_primaryLCID && m_configuredLocaleDict.ContainsKey(lcid))
                    {
                        localeInfo.Add(lcid, m_configuredLocaleDict[lcid]);
                    }
                }
            }
            return localeInfo;
        }

        internal Dictionary<int, aaLanguageItem> GetActiveGalaxyLocales()
        {
            Dictionary<int, aaLanguageItem> localeInfo = new Dictionary<int, aaLanguageItem>();
            aaLanguageItem item;
            foreach (int lcid in m_activeLCIDList)
            {
                if (m_configuredLocaleDict != null && m_configuredLocaleDict.TryGetValue(lcid, out item) && item != null && item.IsRemovable == false)
                {
                    localeInfo.Add(lcid, item);
                }
            }
            return localeInfo;
        }

        public bool IsLocaleImported(int lcid)
        {
            return m_importedLocaleList.Contains(lcid);
        }

        public void AddToImportedLocaleList(int lcid)
        {
            if (m_importedLocaleList.Contains(lcid) == false)
            {
                m_importedLocaleList.Add(lcid);
            }
        }        

        internal void AddLocale(int LCID)
        {
            try
            {
                if (m_activeLCIDList.Contains(LCID))
                {
                    return;
                }

                m_activeLCIDList.Add(LCID);

                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    item.Value.Add(LCID, m_primaryLCID);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }            
        }

        internal bool LocaleExists(int LCID)
        {
            try
            {
                if (m_loadedLocaleList != null)
                {
                    return (m_loadedLocaleList.Contains(LCID));
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return false;
        }

        internal void RemoveLocale(int LCID)
        {
            try
            {
                m_activeLCIDList.Remove(LCID);

                {
                    foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                    {
                        item.Value.Remove(LCID);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        #region aaGraphicElement related

        public aaLocalizedElement Find(aaGraphicElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                return base[element.ElementID] as aaLocalizedElement;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return null;
        }

        internal aaLocalizedElement Add(aaGraphicElement element, bool addNestedElements)
        {
            return Add(element, addNestedElements, false);
        }

        internal aaLocalizedElement Add(aaGraphicElement element, bool addNestedElements, bool useNewElementID)
        {
            if (element == null)
            {
                return null;
            }

            aaLocalizedElement retElement = null;
            List<aaGraphicElement> elementList = null;

            try
            {
                elementList = new List<aaGraphicElement>();

                if (addNestedElements)
                {
                    element.GetElements(elementList);
                }
                else
                {
                    elementList.Add(element);
                }

                aaLocalizedElement localizedElement;
                foreach (aaGraphicElement listElement in elementList)
                {
                    if (listElement.HasLocalizableText)
                    {
                        if (useNewElementID && listElement.m_duplicateIDFixup_NEW_ElementID > 0)
                        {
                            if (m_values.ContainsKey(listElement.m_duplicateIDFixup_NEW_ElementID))
                                continue;
                        }
                        else if (m_values.ContainsKey(listElement.ElementID))
                        {
                            continue;
                        }

                        localizedElement = null;
                        if (useNewElementID && listElement.m_duplicateIDFixup_NEW_ElementID > 0)
                        {
                            localizedElement = Create(listElement.m_duplicateIDFixup_NEW_ElementID);
                        }
                        else
                        {
                            localizedElement = Create(listElement.ElementID);
                        }
                        localizedElement.GraphicElement = listElement;

                        if (retElement == null)
                        {
                            retElement = localizedElement;
                        }

                        localizedElement.AddPrimaryLocale(m_primaryLCID);
                        foreach (int LCID in m_activeLCIDList)
                        {
                            if (LCID != m_primaryLCID)
                            {
                                localizedElement.Add(LCID, m_primaryLCID);
                            }
                        }

                        base.Add(localizedElement.ElementID, localizedElement);
                    }
                }
            }
            catch (Exception ex)
            {
                retElement = null;

                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (elementList != null)
                {
                    elementList.Clear();
                    elementList = null;
                }
            }

            return retElement;
        }

        public aaLocalizedElement Add(aaGraphicElement element, aaLocalizedElement localizedElement, bool updateStringSubstitutions)
        {
            if (element == null || localizedElement == null)
            {
                return null;
            }

            try
            {
                localizedElement.Name = element.ElementID.ToString();
                localizedElement.GraphicElement = element;
                localizedElement.ElementID = element.ElementID;
                localizedElement = base.Add(element.ElementID, localizedElement);

                if (updateStringSubstitutions)
                {
                    localizedElement.SetSubstitutionsIntoElements(false);
                }
            }
            catch (Exception ex)
            {
                localizedElement = null;

                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return localizedElement;
        }

        internal void Remove(aaGraphicElement element)
        {
            if (element == null) return;

            List<aaGraphicElement> elementList = null;
            try
            {
                elementList = new List<aaGraphicElement>();
                element.GetElements(elementList);
                foreach (aaGraphicElement listElement in elementList)
                {
                    base.Remove(listElement.ElementID);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (elementList != null)
                {
                    elementList.Clear();
                    elementList = null;
                }
            }
        }

        internal void Update(aaGraphicElement graphicElement, bool updateNestedElements)
        {
            if (graphicElement == null)
            {
                return;
            }

            List<aaGraphicElement> elementList = null;

            try
            {
                elementList = new List<aaGraphicElement>();
                if (updateNestedElements)
                {
                    graphicElement.GetElements(elementList);
                }
                else
                {
                    elementList.Add(graphicElement);
                }

                bool hasLocalizableText;
                bool containsLocale;
                ArrayList elements;
                foreach (aaGraphicElement listElement in elementList)
                {
                    hasLocalizableText = listElement.HasLocalizableText;
                    containsLocale = this.m_values.ContainsKey(listElement.ElementID);

                    if (((!hasLocalizableText) && (containsLocale)))
                    {
                        base.Remove(listElement.ElementID);
                    }
                    else if ((hasLocalizableText) && (!containsLocale))
                    {
                        Add(listElement, updateNestedElements);
                    }
                    else
                    {
                        elements = new ArrayList();
                        elements.Add(listElement);

                        // Update translations
                        ElementsToTranslations(m_currentLCID, elements);

                        listElement.ResyncLocaleMgr();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (elementList != null)
                {
                    elementList.Clear();
                    elementList = null;
                }
            }
        }

        internal void Copy(List<aaGraphicElement> originalList, List<aaGraphicElement> copiedList)
        {
            if (originalList == null || copiedList == null || originalList.Count == 0 || originalList.Count != copiedList.Count)
            {
                return;
            }

            try
            {
                for (int index = 0; index < originalList.Count; index++)
                {
                    aaGraphicElement originalElement = originalList[index];
                    aaGraphicElement copiedElement = copiedList[index];

                    base.Remove(copiedElement.ElementID);

                    aaLocalizedElement originalLocalizedElement = base[originalElement.ElementID] as aaLocalizedElement;
                    if (originalLocalizedElement != null)
                    {
                        aaLocalizedElement clonedLocalizedElement = originalLocalizedElement.Clone() as aaLocalizedElement;
                        clonedLocalizedElement.GraphicElement = copiedElement;
                        clonedLocalizedElement.ElementID = copiedElement.ElementID;
                        clonedLocalizedElement.Name = copiedElement.ElementID.ToString();
                        base.Add(copiedElement.ElementID, clonedLocalizedElement);

                        if (clonedLocalizedElement.Values != null)
                        {
                            foreach (KeyValuePair<int, aaLocalizedElementLocale> item in clonedLocalizedElement.Values)
                            {
                                if (item.Value != null)
                                {
                                    item.Value.SetSubstitutionsIntoElements(item.Value.LCID == m_currentLCID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal aaLocalizedElement FindElement(string sElementName)
        {
            aaLocalizedElement localizedElement;
            try
            {
                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    if (item.Value.GraphicElementName == sElementName)
                    {
                        localizedElement = item.Value;
                        return localizedElement;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return null;
        }

        public void MapElementsToTranslations()
        {
            if (m_mapElementsToTranslationsComplete)
            {
                return;
            }

            aaGraphicElement graphicElement = null;
            aaLocalizedElement localizedElement = null;

            List<aaGraphicElement> elements = null;

            try
            {
                elements = new List<aaGraphicElement>();
                this.m_parentContainer.GetElementsInContainer(elements);

                uint elemId = 0;
                for (int elementIndex = elements.Count, innerElementIndex = 0; innerElementIndex < elementIndex; innerElementIndex++)
                {
                    graphicElement = elements[innerElementIndex];
                    elemId = graphicElement.ElementID;

                    if (graphicElement.m_duplicateIDFixup_NEW_ElementID > 0)
                    {
                        elemId = graphicElement.m_duplicateIDFixup_NEW_ElementID;
                    }

                    // The elements inside a symbol are in the symbol's own manager.
                    if (((m_parentContainer != graphicElement) || (elemId == BASE_CONTAINER_ELEMENT_ID))
                        && graphicElement.ParentSymbolContainer == m_parentContainer as aaEmbeddedSymbol)
                    {
                        if (graphicElement.HasLocalizableText)
                        {
                            localizedElement = base[elemId] as aaLocalizedElement;

                            if (localizedElement == null)
                            {
                                if (graphicElement.m_duplicateIDFixup_NEW_ElementID > 0)
                                {
                                    localizedElement = Add(graphicElement, false, true);
                                }
                                else
                                {
                                    localizedElement = Add(graphicElement, false);
                                }
                            }
                            else
                            {
                                localizedElement.GraphicElement = graphicElement;
                            }
                        }

                        graphicElement = null;
                    }
                }

                localizedElement = base[BASE_CONTAINER_ELEMENT_ID] as aaLocalizedElement;
                if (localizedElement != null)
                {
                    localizedElement.GraphicElement = this.m_parentContainer;
                }

                m_mapElementsToTranslationsComplete = true;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (elements != null)
                {
                    elements.Clear();
                    elements = null;
                }
            }
        }

        internal void SwitchLocales(int newLCID, bool storeCurrentValues)
        {
            try
            {
                if (storeCurrentValues)
                {
                    this.ElementsToTranslations();
                }

                m_currentLCID = newLCID;

                TranslationsToElements(m_currentLCID);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        public void ElementsToTranslations()
        {
            aaLocalizedElementLocale localizedElementLocale = null;
            try
            {
                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    if (item.Value != null && item.Value.GraphicElement != null)
                    {
                        localizedElementLocale = item.Value[m_currentLCID];

                        if (localizedElementLocale != null)
                        {
                            if (m_currentLCID == m_primaryLCID)
                            {
                                localizedElementLocale.InitializeRequiresTranslationState(false);
                            }

                            if (IsBaseContainer(item.Value))
                            {
                                item.Value.GraphicElement.GetLocalizedContainerText(localizedElementLocale);
                            }
                            else
                            {
                                item.Value.GraphicElement.GetLocalizedContent(localizedElementLocale);
                            }
                        }
                    }
                }

                if (m_primaryLCID == m_currentLCID)
                {
                    foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                    {
                        item.Value.UpdateRequiresTranslationState(item.Value[m_primaryLCID]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void ElementsToTranslations(int LCID, ICollection graphicElementCollection)
        {
            try
            {
                if (graphicElementCollection != null && graphicElementCollection.Count > 0)
                {
                    List<aaGraphicElement> elementList = new List<aaGraphicElement>();
                    foreach (aaGraphicElement graphicElement in graphicElementCollection)
                    {
                        if (graphicElement != null)
                        {
                            graphicElement.GetElements(elementList);
                        }
                    }

                    uint elementId;
                    aaLocalizedElement localizedElement;
                    aaLocalizedElementLocale localizedElementLocale;
                    foreach (aaGraphicElement element in elementList)
                    {
                        if (element != null)
                        {
                            elementId = element.ElementID;
                            localizedElement = Find(element);
                            if (localizedElement != null)
                            {
                                if (localizedElement.GraphicElement != null)
                                {
                                    localizedElementLocale = localizedElement[LCID];
                                    if (localizedElementLocale != null && localizedElement.GraphicElement != null)
                                    {
                                        if (LCID == m_primaryLCID)
                                        {
                                            localizedElementLocale.InitializeRequiresTranslationState(false);
                                        }

                                        if (IsBaseContainer(localizedElement))
                                        {
                                            localizedElement.GraphicElement.GetLocalizedContainerText(localizedElementLocale);
                                        }
                                        else
                                        {
                                            localizedElement.GraphicElement.GetLocalizedContent(localizedElementLocale);
                                        }
                                    }
                                }

                                if (m_primaryLCID == LCID)
                                {
                                    localizedElement.UpdateRequiresTranslationState(localizedElement[m_primaryLCID]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        bool IsBaseContainer(aaLocalizedElement localizedElement)
        {
            if (localizedElement == null)
            {
                return false;
            }

            return localizedElement.ElementID == BASE_CONTAINER_ELEMENT_ID;
        }

        internal void TranslationsToElements(int LCID)
        {
            List<uint> removeElements = new List<uint>();

            foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
            {
                if (!this.TranslationsToElement(LCID, item.Value.ElementID))
                {
                    removeElements.Add(item.Value.ElementID);
                }
            }

            foreach (uint element in removeElements)
            {
                base.Remove(element);
            }
        }

        internal void TranslationsToElement(uint elementID)
        {
            TranslationsToElement(m_currentLCID, elementID);
        }

        internal bool TranslationsToElement(int LCID, uint elementID)
        {
            aaLocalizedElementLocale localizedElementLocale = null;

            try
            {
                aaLocalizedElement localizedElement = base[elementID] as aaLocalizedElement;

                if (localizedElement != null)
                {
                    localizedElementLocale = localizedElement.GetLocalizedElementLocale(LCID, this.PrimaryLCID);
                    if (localizedElementLocale != null)
                    {
                        if ((localizedElement.GraphicElement == null) || localizedElement.GraphicElement.IsDisposed)
                        {
                            localizedElement.GraphicElement = this.m_parentContainer.GetElementByID((int)localizedElement.ElementID);

                            if (localizedElement.GraphicElement == null)
                            {
                                aaVisLogger.LogWarningInternal(String.Format("aaLocaleManager.TranslationsToElement - GraphicElement pointer is null in locale {0}", LCID));
                                // needs to be removed from Translation since it doesn't exist any more;
                                return false;
                            }
                        }

                        if (IsBaseContainer(localizedElement))
                        {
                            localizedElement.GraphicElement.SetLocalizedContainerText(localizedElementLocale);
                        }
                        else
                        {
                            localizedElement.GraphicElement.m_switchingLocales = true;
                            localizedElement.GraphicElement.SetLocalizedContent(localizedElementLocale);
                            localizedElement.GraphicElement.m_switchingLocales = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return true;
        }

        internal void SynchronizeLocaleStrings()
        {
            try
            {
                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    foreach (int lcid in m_activeLCIDList)
                    {
                        if (!item.Value.Contains(lcid))
                        {
                            aaLocalizedElementLocale primaryLocale = item.Value[m_primaryLCID];

                            if (primaryLocale != null)
                            {
                                aaLocalizedElementLocale localizedElementLocale = primaryLocale.Clone() as aaLocalizedElementLocale;
                                localizedElementLocale.Name = lcid.ToString();
                                localizedElementLocale.LCID = lcid;
                                localizedElementLocale.InitializeHoldsTranslationState(true);
                                localizedElementLocale.InitializeRequiresTranslationState(true);

                                item.Value.Add(lcid, localizedElementLocale);
                            }
                        }
                    }

                    // Make sure all strings inside the localized element match.
                    item.Value.SynchronizeLocale();
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        public aaLocalizedElementList GetTranslationsForElement(aaGraphicElement graphicElement)
        {
            aaLocalizedElementList translations = null;
            List<aaGraphicElement> localizedElements = null;

            try
            {
                translations = new aaLocalizedElementList();
                localizedElements = new List<aaGraphicElement>();
                graphicElement.GetElements(localizedElements);

                aaLocalizedElement localizedElement = null;
                foreach (aaGraphicElement element in localizedElements)
                {
                    localizedElement = base[element.ElementID] as aaLocalizedElement;
                    if (localizedElement != null)
                    {
                        translations.Add(localizedElement.Clone() as aaLocalizedElement);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));

                if (translations != null)
                {
                    translations.Dispose();
                    translations = null;
                }
            }
            finally
            {
                if (localizedElements != null)
                {
                    localizedElements.Clear();
                    localizedElements = null;
                }
            }

            return translations;
        }

        public void ClearTranslations(aaGraphicElement graphicElement, aaTranslationType types)
        {
            List<aaGraphicElement> localizedElements = null;

            try
            {
                localizedElements = new List<aaGraphicElement>();
                graphicElement.GetElements(localizedElements);

                aaLocalizedElement localizedElement = null;
                foreach (aaGraphicElement element in localizedElements)
                {
                    localizedElement = base[element.ElementID] as aaLocalizedElement;
                    if (localizedElement != null)
                    {
                        localizedElement.ClearTranslations(types);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (localizedElements != null)
                {
                    localizedElements.Clear();
                    localizedElements = null;
                }
            }
        }

        public void ClearTranslations(aaGraphicElement graphicElement, aaAnimationType animType)
        {
            if (graphicElement == null)
            {
                return;
            }

            List<aaGraphicElement> localizedElements = null;
            try
            {
                localizedElements = new List<aaGraphicElement>();
                graphicElement.GetElements(localizedElements);

                aaLocalizedElement localizedElement = null;
                foreach (aaGraphicElement element in localizedElements)
                {
                    localizedElement = base[element.ElementID] as aaLocalizedElement;
                    if (localizedElement != null)
                    {
                        localizedElement.ClearTranslations(animType);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (localizedElements != null)
                {
                    localizedElements.Clear();
                    localizedElements = null;
                }
            }
        }

        internal void MergeTranslations(aaLocalizedElementList localizedElements)
        {
            if (localizedElements == null)
            {
                return;
            }

            try
            {
                foreach (aaLocalizedElement element in localizedElements)
                {
                    this.Add(element.ElementID, element);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void MergeTranslations(uint elementID, aaLocalizedElement localizedItems, int primaryLCIDinlocalizedItems, List<int> updatedLocaleList)
        {
            if (localizedItems == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement element = base[elementID] as aaLocalizedElement;
                if (element != null)
                {
                    aaLocalizedElementLocale newLocale;
                    aaLocalizedElementLocale localizedElementLocale;
                    foreach (int lcid in updatedLocaleList)
                    {
                        localizedElementLocale = element[lcid];
                        if (localizedElementLocale != null)
                        {
                            localizedElementLocale.Dispose();
                            localizedElementLocale = null;
                        }

                        // The imported localized elements may not have the same number of locales as the
                        // container contains.  In this case we will use the primary locale to fill
                        // the missing locale as a base.
                        newLocale = localizedItems[lcid];
                        if (newLocale == null)
                        {
                            newLocale = localizedItems[primaryLCIDinlocalizedItems];
                        }
                        if (newLocale != null)
                        {
                            element.Add(lcid, newLocale.Clone() as aaLocalizedElementLocale);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void MergeTranslations(
            aaGraphicElement element,
            aaLocalizedElement localizedItems,
            aaAnimationType pastedAnimations,
            int primaryLCIDinlocalizedItems,
            List<int> updatedLocaleList)
        {
            if (element == null || localizedItems == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement elementTranslations = base[element.ElementID] as aaLocalizedElement;
                if (elementTranslations == null)
                {
                    aaLocalizedElement newElement = localizedItems.Clone() as aaLocalizedElement;
                    newElement.GraphicElement = element;
                    newElement.ElementID = element.ElementID;

                    this.Add(element.ElementID, newElement);
                    return;
                }

                elementTranslations.GraphicElement = element;
                aaLocalizedElementLocale elementLocale;
                aaLocalizedElementLocale mergeLocale;
                foreach (int lcid in updatedLocaleList)
                {
                    elementLocale = elementTranslations[lcid];
                    if (elementLocale != null)
                    {
                        mergeLocale = localizedItems[lcid];

                        // The imported localized elements may not have the same number of locales as the
                        // container contains.  In this case we will use the primary locale to fill
                        // the missing locale as a base.
                        if (mergeLocale == null)
                        {
                            mergeLocale = localizedItems[primaryLCIDinlocalizedItems];
                        }
                        if (mergeLocale != null)
                        {
                            elementLocale.MergeTranslations(mergeLocale, pastedAnimations);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void MergeTranslations(aaGraphicElement element, aaLocalizedElement mergeItems, aaAnimationType animType)
        {
            if (element == null || mergeItems == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement localizedElement = this[element.ElementID] as aaLocalizedElement;
                if (localizedElement != null)
                {
                    aaLocalizedElementLocale localizedElementLocale;
                    foreach (KeyValuePair<int, aaLocalizedElementLocale> item in mergeItems)
                    {
                        localizedElementLocale = localizedElement[item.Key];
                        if (localizedElementLocale != null)
                        {
                            localizedElementLocale.MergeTranslations(item.Value, animType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void MergeTranslationsForCustomProperties(aaGraphicElement element, uint elementID)
        {
            if (element == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement localizedElement = this[elementID] as aaLocalizedElement;
                if (localizedElement == null)
                {
                    return;
                }
                aaLocalizedElement copiedLocalizedElement = this[element.ElementID] as aaLocalizedElement;
                if (copiedLocalizedElement != null)
                {
                    aaLocalizedElementLocale localizedElementLocale;
                    foreach (KeyValuePair<int, aaLocalizedElementLocale> item in localizedElement)
                    {
                        localizedElementLocale = copiedLocalizedElement[item.Key];
                        if (localizedElementLocale != null)
                        {
                            localizedElementLocale.MergeTranslationsForCustomProperties(item.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

        }

        public void ImportLocalizedPhraseItemList(int importedPrimaryLCID, List<aaPhraseItem> phraseItemList)
        {
            if (phraseItemList == null)
            {
                return;
            }

            try
            {
                for (int index = 0; index < phraseItemList.Count; index++)
                {
                    aaPhraseItem phraseItem = phraseItemList[index];
                    aaLocaleItemSingleValue<aaGenericBase> newItem = this.CreateItem(phraseItem.PhraseId) as aaLocaleItemSingleValue<aaGenericBase>;

                    if (newItem != null)
                    {
                        if (phraseItem.Value != null)
                        {
                            newItem.PrimaryHoldsTranslation = false;
                            newItem.RequiresTranslation = false;

                            if (phraseItem.IsFontOverridden == true)
                            {
                                aaElementFontLocalizations item = newItem.Parent as aaElementFontLocalizations;
                                if (item != null)
                                    item.isFontOverridden = true;
                            }
                        }
                        else
                        {
                            newItem.PrimaryHoldsTranslation = true;
                            newItem.RequiresTranslation = true;
                        }
                        newItem.Value = phraseItem.Value;
                    }

                }

                this.TransferPrimaryLocaleInfo(importedPrimaryLCID, this.PrimaryLCID);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        public void TransferPrimaryLocaleInfo(int sourcePrimaryLCID, int destPrimaryLCID)
        {
            // The PrimaryLCID of the galaxy may not match that of PrimaryLCID of a gr file being imported.
            // Need to take the locales of the primary  locale that has been transfered during import as a backup
            // to whatever hasn't transfered over.    
            if (sourcePrimaryLCID > 0 && destPrimaryLCID != sourcePrimaryLCID)
            {
                foreach (aaLocalizedElement le in m_values.Values)
                {
                    if (le != null)
                    {
                        // This method detects if the element locale has isn't put in anything for an item. 
                        // For these empty values, move over the info in the PrimaryLCID elementLocale to the
                        // missing entries.
                        le.GetLocalizedElementLocale(destPrimaryLCID, sourcePrimaryLCID);
                    }
                }
            }

        }

        internal void GetPhraseItems(int primarylcid, int lcid, uint elementId, ref List<aaPhraseItem> list)
        {
            if (m_values == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement localizedElement = this[elementId];

                if (localizedElement == null || localizedElement.GraphicElement == null)
                {
                    return;
                }
                localizedElement.FriendlyName = localizedElement.GraphicElement.HierarchicalName;
                aaLocalizedElementLocale plocale;
                aaLocalizedElementLocale locale;

                foreach (int l in m_activeLCIDList)
                {
                    if (l != primarylcid)
                    {
                        plocale = localizedElement[this.PrimaryLCID];
                        locale = localizedElement[l];

                        if (plocale != null && locale != null)
                        {
                            locale.FriendlyName = aaLocaleManager.GetShortLanguageNameFromID(l);
                            foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> item in locale.Values)
                            {
                                if (item.Value != null)
                                {
                                    ILocaleItemList list1 = item.Value as ILocaleItemList;
                                    if (list1 != null)
                                    {
                                        item.Value.FriendlyName = item.Key.ToString();
                                    }
                                }
                            }

                            // Skip the locale items that belong to the element font localization.
                            aaLocaleItemSingleValueList ilist = locale.GetLocaleItems();
                            foreach (aaLocaleItemSingleValue<aaGenericBase> i in ilist)
                            {
                                if (i != null && i.Value != null)
                                {
                                    if (i.Parent != null && i.Parent is aaElementFontLocalizations)
                                    {
                                        continue;
                                    }
                                    i.FriendlyName = i.Value.FriendlyName;

                                    aaLocaleItemSingleValue<aaGenericBase> pitem = plocale.SiblingFind(i.HierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;

                                    string value = i.IsEmpty() ? string.Empty : i.Value.ToString();

                                    if (pitem != null && pitem.Value != null)
                                    {
                                        if (i.FriendlyName == string.Empty)
                                        {
                                            i.FriendlyName = pitem.FriendlyName;
                                        }

                                        string pvalue = pitem.Value.ToString();

                                        string id = i.FriendlyHierarchicalName;
                                        string fid = ";" + locale.FriendlyName;
                                        id = id.Replace(fid, "");

                                        // The phrase id keeps the locale (aaPhraseItem.LCID reads it), so
                                        // ImportLocalizedPhraseItemList puts the value back in that locale.
                                        string lid = i.HierarchicalName;

                                        if (pvalue != string.Empty)
                                        {
                                            list.Add(new aaPhraseItem(pvalue, lid, id, i.Value));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal bool UpdateStringSubstitution(aaLocaleItemIdentifier identifier, string newString, bool refreshElement, bool p_primaryHoldsTranslations)
        {
            try
            {
                if (identifier.LocaleID == m_primaryLCID)
                {
                    // Re-sync the string substitutions for other locales.
                    aaLocalizedElement localizedElement = this[identifier.ElementID];
                    if (localizedElement != null)
                    {
                        localizedElement.ResetParentHoldsTranslationState(identifier, identifier.LocaleID);
                    }
                }

                aaLocaleItemSingleValue<aaGenericBase> item = this.CreateItem(identifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                if (item == null)
                {
                    return false;
                }

                item.PrimaryHoldsTranslation = p_primaryHoldsTranslations;
                item.Value.FromString(newString);

                if (refreshElement)
                {
                    TranslationsToElement(identifier.LocaleID, identifier.ElementID);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
                return false;
            }

            return true;
        }

        internal void GetSubstitutableStrings(
            aaLocalizedElementLocale baseElementLocale,
            int localeID,
            aaSubstitutableStringsList stringList)
        {
            if (baseElementLocale == null || stringList == null)
            {
                return;
            }

            aaLocalizedElementLocale localizedElementLocale = null;

            try
            {
                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    if (item.Value != null && item.Value.GraphicElement != null && item.Value.GraphicElement.Locked == false)
                    {
                        localizedElementLocale = item.Value[localeID];
                        if (localizedElementLocale == null)
                        {
                            localizedElementLocale = item.Value[m_primaryLCID];
                        }

                        if (localizedElementLocale != null)
                        {
                            localizedElementLocale.GetSubstitutableStrings(baseElementLocale, stringList);
                        }

                        //
                        // Do not recurse down from the base symbol!
                        //
                        if (IsBaseContainer(item.Value) == false)
                        {
                            aaLocaleManager symbolLM = item.Value.EmbeddedSymbolLocaleManager;

                            if ((symbolLM != null) && (symbolLM != this))
                            {
                                symbolLM.GetSubstitutableStrings(baseElementLocale, localeID, stringList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void GetSubstitutableStrings(aaGraphicElement graphicElement, aaSubstitutableStringsList stringList)
        {
            GetSubstitutableStrings(graphicElement, m_currentLCID, stringList);
        }

        internal void GetSubstitutableStrings(aaGraphicElement graphicElement, int localeID, aaSubstitutableStringsList stringList)
        {
            if (graphicElement == null || stringList == null)
            {
                return;
            }

            List<aaGraphicElement> graphicElementList = null;
            try
            {
                graphicElementList = new List<aaGraphicElement>();
                graphicElement.GetElements(graphicElementList);

                aaLocalizedElement localizedElement = null;
                aaLocalizedElementLocale localizedElementLocale = null;

                foreach (aaGraphicElement element in graphicElementList)
                {
                    // The elements inside a symbol are in the symbol's own manager, asked below.
                    if (element.ParentSymbolContainer == m_parentContainer as aaEmbeddedSymbol)
                    {
                        localizedElement = this[element.ElementID] as aaLocalizedElement;
                        if (localizedElement != null)
                        {
                            localizedElementLocale = localizedElement[localeID];

                            if (localizedElementLocale != null)
                            {
                                // Make sure the string substitution fields have been updated for the element.
                                if (m_currentLCID == localeID)
                                {
                                    localizedElement.GraphicElement.GetLocalizedContent(localizedElementLocale);
                                }

                                localizedElementLocale.GetSubstitutableStrings(localizedElementLocale, stringList, true);
                            }
                        }

                        //
                        // Do not recurse down from the base symbol!
                        //
                        if (localizedElement != null && (IsBaseContainer(localizedElement) == false))
                        {
                            aaLocaleManager symbolLM = localizedElement.EmbeddedSymbolLocaleManager;

                            if (symbolLM != null && symbolLM != this)
                            {
                                symbolLM.GetSubstitutableStrings(localizedElementLocale, localeID, stringList);
                            }
                        }

                        if (element is aaEmbeddedSymbol)
                        {
                            element.LocaleManager.GetSubstitutableStrings(element, localeID, stringList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (graphicElementList != null)
                {
                    graphicElementList.Clear();
                    graphicElementList = null;
                }
            }
        }

        internal void SetSubstitutionsIntoElements(aaGraphicElement graphicElement, int LCID, bool refreshElement)
        {
            if (graphicElement == null)
            {
                return;
            }

            aaEmbeddedSymbol symbol = graphicElement as aaEmbeddedSymbol;

            if (symbol == null || symbol.EmbeddedSymbolLoadState == aaEmbeddedSymbolLoadState.NotLoaded)
            {
                return;
            }

            try
            {
                aaLocalizedElementLocale localizedElementLocale = null;
                aaLocalizedElement localizedElement = this[graphicElement.ElementID] as aaLocalizedElement;
                if (localizedElement != null)
                {
                    localizedElementLocale = localizedElement[LCID];
                    if (localizedElementLocale != null)
                    {
                        localizedElementLocale.SetSubstitutionsIntoElements(refreshElement);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void SetSubstitutionsIntoElements(int LCID, bool refreshElement)
        {
            aaLocalizedElementLocale localizedElementLocale = null;
            try
            {
                foreach (KeyValuePair<uint, aaLocalizedElement> item in m_values)
                {
                    if (item.Value != null)
                    {
                        aaEmbeddedSymbol symbol = item.Value.GraphicElement as aaEmbeddedSymbol;

                        if (symbol == null || symbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.NotLoaded)
                        {
                            localizedElementLocale = item.Value[LCID];

                            if (localizedElementLocale != null)
                            {
                                localizedElementLocale.SetSubstitutionsIntoElements(refreshElement);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void ReapplyStringSubstitutions(aaGraphicElement graphicElement)
        {
            if (graphicElement == null)
            {
                return;
            }

            try
            {
                aaLocalizedElement localizedElement = this[graphicElement.ElementID] as aaLocalizedElement;
                if (localizedElement == null)
                {
                    return;
                }

                Dictionary<int, aaStringSubstitutionLocalizations> substitutedStrings = new Dictionary<int, aaStringSubstitutionLocalizations>();
                aaStringSubstitutionLocalizations localizations;

                foreach (KeyValuePair<int, aaLocalizedElementLocale> elementLocale in localizedElement)
                {
                    if (elementLocale.Value.Contains(aaLocalizedElementTypes.StringSubstitution))
                    {
                        localizations = elementLocale.Value[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;

                        substitutedStrings.Add(elementLocale.Key, localizations.Clone() as aaStringSubstitutionLocalizations);

                        localizations.Clear();
                    }
                }

                if (substitutedStrings.Count > 0)
                {
                    // Reapply the primary locale substitutions first.
                    aaLocalizedElementLocale primaryLocale = localizedElement[m_primaryLCID];
                    aaStringSubstitutionLocalizations primaryLocalizations;
                    if (substitutedStrings.TryGetValue(m_primaryLCID, out primaryLocalizations))
                    {
                        this.ReapplyStringSubstitutions(primaryLocale, primaryLocalizations);
                    }

                    foreach (KeyValuePair<int, aaStringSubstitutionLocalizations> item in substitutedStrings)
                    {
                        if (item.Key != m_primaryLCID)
                        {
                            primaryLocalizations = substitutedStrings[item.Key];

                            this.ReapplyStringSubstitutions(localizedElement[item.Key], primaryLocalizations);
                        }
                    }

                    foreach (KeyValuePair<int, aaStringSubstitutionLocalizations> item in substitutedStrings)
                    {
                        item.Value.Dispose();
                    }

                    substitutedStrings.Clear();
                    substitutedStrings = null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void ReapplyStringSubstitutions(
            aaLocalizedElementLocale elementLocale,
            aaStringSubstitutionLocalizations ssLocalizations)
        {
            if (elementLocale == null || ssLocalizations == null)
            {
                return;
            }

            Dictionary<string, string> substitutedStrings = null;
            aaSubstitutableStringsList stringList = null;

            try
            {
                substitutedStrings = ssLocalizations.GetSubstitutedStringList();
                ssLocalizations.Clear();

                // Re-sync the string substitutions so we can replace the strings.
                elementLocale.SetSubstitutionsIntoElements(false);

                stringList = new aaSubstitutableStringsList();
                this.GetSubstitutableStrings(elementLocale.GraphicElement, elementLocale.LCID, stringList);

                // Go through all existing string substitutions for this element.
                foreach (KeyValuePair<string, aaStringSubstitutionItemList> item in stringList)
                {
                    // Apply the translation again, if it was translated.
                    if (substitutedStrings.ContainsKey(item.Key))
                    {
                        foreach (aaStringSubstitutionItem substituteItem in item.Value)
                        {
                            substituteItem.BaseElementLocale.ApplyStringSubstitution(substitutedStrings[item.Key], substituteItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (stringList != null)
                {
                    stringList.Dispose();
                    stringList = null;
                }

                if (substitutedStrings != null)
                {
                    substitutedStrings.Clear();
                    substitutedStrings = null;
                }
            }
        }

        internal void TransferStringSubstitutions(aaEmbeddedSymbol originalSymbol, aaGraphicContainer contextContainer)
        {
            if (originalSymbol == null || contextContainer == null)
            {
                return;
            }

            List<aaGraphicElement> newElements = null;
            List<int> locales = null;

            try
            {
                aaLocalizedElement localizedElement = this[originalSymbol.ElementID] as aaLocalizedElement;
                if (localizedElement == null)
                {
                    return;
                }

                newElements = new List<aaGraphicElement>();
                locales = new List<int>();

                // Get primary locale.
                locales.Add(m_primaryLCID);

                foreach (int LCID in m_activeLCIDList)
                {
                    if (m_primaryLCID != LCID)
                    {
                        locales.Add(LCID);
                    }
                }

                foreach (int LCID in locales)
                {
                    newElements.Clear();

                    aaLocalizedElementLocale localizedElementLocale = localizedElement[LCID];
                    if (localizedElementLocale != null && localizedElementLocale.Contains(aaLocalizedElementTypes.StringSubstitution))
                    {
                        aaStringSubstitutionLocalizations localizations = localizedElementLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;

                        if (localizations != null && localizations.Count > 0)
                        {
                            // Go through all string substitution values and try to get a new element ID.
                            List<aaGraphicElement> originalElements = new List<aaGraphicElement>();
                            originalSymbol.GetElementsInSymbol(originalElements);

                            List<aaGraphicElement> copiedElements = new List<aaGraphicElement>();
                            contextContainer.GetElementsInSymbol(copiedElements);

                            foreach (KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> item in localizations)
                            {
                                aaStringSubstitutionSingleValue stringSub = item.Value.Value as aaStringSubstitutionSingleValue;
                                if (stringSub != null)
                                {
                                    string oldID = stringSub.ElementID;

                                    if (oldID != string.Empty)
                                    {
                                        uint parentElementID = 0;
                                        int pos = oldID.IndexOf('.');
                                        if (pos == -1)
                                            parentElementID = uint.Parse(oldID);
                                        else
                                        {
                                            string parentID = oldID.Substring(0, pos);
                                            parentElementID = uint.Parse(parentID);
                                            oldID = oldID.Substring(pos + 1);
                                        }

                                        aaEmbeddedSymbol newElement = GetMatchingGraphicElement(parentElementID, originalElements, copiedElements);
                                        if (newElement != null)
                                        {
                                            if (newElements.Contains(newElement) == false)
                                            {
                                                newElements.Add(newElement);
                                            }

                                            aaLocaleManager localeMgr = newElement.LocaleManager;
                                            if (localeMgr != null)
                                            {
                                                // Make sure the locale management has the element defined
                                                aaLocalizedElement newLocalizedElement = localeMgr[newElement.ElementID] as aaLocalizedElement;
                                                if (newLocalizedElement == null)
                                                {
                                                    newLocalizedElement = localeMgr.Add(newElement, false);
                                                }

                                                aaLocalizedElementLocale newLocalizedElementLocale = newLocalizedElement[LCID];
                                                if (newLocalizedElementLocale == null)
                                                {
                                                    // Create the primary locale as well
                                                    newLocalizedElementLocale = newLocalizedElement.GetLocalizedElementLocale(LCID, m_primaryLCID);
                                                    if (newLocalizedElementLocale == null)
                                                        continue;
                                                }

                                                aaStringSubstitutionLocalizations newLocalizations = newLocalizedElementLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
                                                if (newLocalizations != null)
                                                {
                                                    aaLocaleItemSingleValue<aaGenericBase> newItem = item.Value.Clone() as aaLocaleItemSingleValue<aaGenericBase>;
                                                    if (newItem != null)
                                                    {
                                                        aaStringSubstitutionSingleValue newStringSub = newItem.Value as aaStringSubstitutionSingleValue;
                                                        if (newStringSub != null)
                                                        {
                                                            newStringSub.ElementID = oldID;

                                                            string key = aaStringSubstitutionLocalizations.GenerateStringSubstitutionID(oldID, newStringSub.ItemIdentifier);

                                                            newLocalizations.Add(key, newItem);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            originalElements.Clear();
                            originalElements = null;
                            copiedElements.Clear();
                            copiedElements = null;
                        }
                    }

                    // Switch locales again to apply translations to copied elements.
                    foreach (aaGraphicElement element in newElements)
                    {
                        element.LocaleManager.SetSubstitutionsIntoElements(element, LCID, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (newElements != null)
                {
                    newElements.Clear();
                    newElements = null;
                }

                if (locales != null)
                {
                    locales.Clear();
                    locales = null;
                }
            }
        }

        internal void TransferCustomProperties(aaEmbeddedSymbol originalSymbol,
                                               aaGraphicContainer contextContainer,
                                               aaGraphicAttribute newGraphicAttribute,
                                               aaGraphicElement newSymbolForSubsitution,
                                               string localizationID)
        {
            if (originalSymbol == null || contextContainer == null)
            {
                return;
            }

            List<aaGraphicElement> copiedElements = null;
            List<int> locales = null;

            try
            {
                aaLocalizedElement localizedElement = this[originalSymbol.ElementID] as aaLocalizedElement;
                if (localizedElement == null)
                {
                    return;
                }

                copiedElements = new List<aaGraphicElement>();
                locales = new List<int>();

                // Get primary locale.
                locales.Add(m_primaryLCID);

                foreach (int LCID in m_activeLCIDList)
                {
                    if (m_primaryLCID != LCID)
                    {
                        locales.Add(LCID);
                    }
                }

                foreach (int LCID in locales)
                {
                    copiedElements.Clear();

                    aaLocalizedElementLocale localizedElementLocale = localizedElement[LCID];
                    if (localizedElementLocale != null && localizedElementLocale.Contains(aaLocalizedElementTypes.CustomProperty))
                    {
                        aaGraphicAttributeLocalizations localizations = localizedElementLocale[aaLocalizedElementTypes.CustomProperty] as aaGraphicAttributeLocalizations;

                        if (localizations != null && localizations.Count > 0)
                        {
                            aaLocaleItemSingleValue<aaGenericBase> singleValue = localizations[localizationID];   // custom property script name at this location.
                            aaGraphicAttributeSingleValue graphicAttributeSingleValue = singleValue.Value as aaGraphicAttributeSingleValue;

                            if (graphicAttributeSingleValue != null && newSymbolForSubsitution != null)
                            {
                                if (!copiedElements.Contains(newSymbolForSubsitution))
                                {
                                    copiedElements.Add(newSymbolForSubsitution);
                                }

                                aaLocaleManager localeMgr = newSymbolForSubsitution.LocaleManager;
                                if (localeMgr != null)
                                {
                                    // Make sure the locale management has the element defined
                                    aaLocalizedElement newLocalizedElement = localeMgr[newSymbolForSubsitution.ElementID] as aaLocalizedElement;
                                    if (newLocalizedElement == null)
                                    {
                                        newLocalizedElement = localeMgr.Add(newSymbolForSubsitution, false);
                                    }

                                    aaLocalizedElementLocale newLocalizedElementLocale = newLocalizedElement[LCID];
                                    if (newLocalizedElementLocale == null)
                                    {
                                        // Create the primary locale as well
                                        newLocalizedElementLocale = newLocalizedElement.GetLocalizedElementLocale(LCID, m_primaryLCID);
                                        if (newLocalizedElementLocale == null)
                                            continue;
                                    }

                                    aaGraphicAttributeLocalizations newLocalizations = newLocalizedElementLocale[aaLocalizedElementTypes.CustomProperty] as aaGraphicAttributeLocalizations;

                                    if (newLocalizations != null)
                                    {
                                        aaLocaleItemSingleValue<aaGenericBase> newValue = singleValue.Clone() as aaLocaleItemSingleValue<aaGenericBase>;
                                        if (newValue != null)
                                        {
                                            aaGraphicAttributeSingleValue newCPValue = newValue.Value as aaGraphicAttributeSingleValue;

                                            if (newCPValue != null)
                                            {
                                                string key = newGraphicAttribute.BaseAttributeNumericScopedHierarchialName + "|" + newGraphicAttribute.ID.ToString();
                                                if (newLocalizations.Contains(key))
                                                {
                                                    newLocalizations.Remove(key);
                                                }

                                                newLocalizations.Add(newGraphicAttribute.LocalizationID, newValue);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (copiedElements != null)
                {
                    copiedElements.Clear();
                    copiedElements = null;
                }

                if (locales != null)
                {
                    locales.Clear();
                    locales = null;
                }
            }
        }
        private aaEmbeddedSymbol GetMatchingGraphicElement(uint elementID, List<aaGraphicElement> oldElements, List<aaGraphicElement> newElements)
        {
            if (oldElements.Count != newElements.Count)
            {
                return null;
            }

            int oldIndex = -1;
            for (int index = 0; index < oldElements.Count; index++)
            {
                if (oldElements[index].ElementID == elementID)
                {
                    oldIndex = index;
                    break;
                }
            }

            if (oldIndex == -1)
            {
                return null;
            }

            return newElements[oldIndex] as aaEmbeddedSymbol;
        }

        #endregion

        #region localization static methods

        public static int[] GetLocaleIDList()
        {
            try
            {
                List<int> LCIDlist = new List<int>();

                CultureInfo[] cinfo = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (CultureInfo ci in cinfo)
                {
                    if (ci.IsNeutralCulture == false)
                    {
                        LCIDlist.Add(ci.LCID);
                    }
                }

                int[] retval = new int[LCIDlist.Count];
                LCIDlist.CopyTo(retval);
                return retval;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    "aaLocaleManager.GetLocaleIDList", ex.ToString()));
            }

            return null;
        }

        public static string GetLanguageNameFromID(int lcid)
        {
            try
            {
                CultureInfo ci = new CultureInfo(lcid);

                string sLanguage = ci.DisplayName + " (" + ci.Name + ")";

                return sLanguage;
            }
            catch
            {
                // Return the current language
                return Thread.CurrentThread.CurrentCulture.DisplayName + " (" + Thread.CurrentThread.CurrentCulture.Name + ")";
            }
        }

        public static string GetLanguageDisplayNameFromID(int lcid)
        {
            try
            {
                CultureInfo ci = new CultureInfo(lcid);
                return ci.DisplayName;
            }
            catch
            {
                // Return the current language
                return Thread.CurrentThread.CurrentCulture.DisplayName;
            }
        }

        public static string GetShortLanguageNameFromID(int lcid)
        {
            try
            {
                CultureInfo ci = new CultureInfo(lcid);

                string sLanguage = ci.Name;

                return sLanguage;
            }
            catch
            {
                // Return the current language
                return Thread.CurrentThread.CurrentCulture.Name;
            }
        }

        public static int GetLanguageIDFromName(string name)
        {
            try
            {
                CultureInfo[] cinfo = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (CultureInfo ci in cinfo)
                {
                    if (ci.IsNeutralCulture == false)
                    {
                        string sLanguage = ci.DisplayName + " (" + ci.Name + ")";
                        if (sLanguage == name)
                        {
                            return ci.LCID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    "aaLocaleManager.GetLanguageIDFromName", ex.ToString()));
                return -1;
            }

            // Return the current language
            return Thread.CurrentThread.CurrentCulture.LCID;
        }

        public static int GetLanguageIDFromDisplayName(string name)
        {
            CultureInfo[] cinfo = CultureInfo.GetCultures(CultureTypes.AllCultures);
            foreach (CultureInfo ci in cinfo)
            {
                if (ci.IsNeutralCulture == false && ci.DisplayName == name)
                {
                    return ci.LCID;
                }
            }


            // Return the current language
            return Thread.CurrentThread.CurrentCulture.LCID;
        }

        public static aaFontType GetFontType(string newFontName, float newFontSize, string sFontProperty)
        {
            try
            {
                System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;

                if (sFontProperty != string.Empty)
                {
                    string sFontStyle = sFontProperty.ToUpper();
                    if (sFontStyle.Contains("B"))
                    {
                        fontStyle |= System.Drawing.FontStyle.Bold;
                    }
                    if (sFontStyle.Contains("I"))
                    {
                        fontStyle |= System.Drawing.FontStyle.Italic;
                    }
                    if (sFontStyle.Contains("S"))
                    {
                        fontStyle |= System.Drawing.FontStyle.Strikeout;
                    }
                    if (sFontStyle.Contains("U"))
                    {
                        fontStyle |= System.Drawing.FontStyle.Underline;
                    }
                }

                aaFont newFont = new aaFont(newFontName, newFontSize, fontStyle, System.Drawing.GraphicsUnit.Point, (byte)0, false);
                return new aaFontType(newFont);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    "aaLocaleManager.GetFontType", ex.ToString()));
            }

            return null;
        }

        #endregion

        #region font helper functions

        public aaLocaleItemSingleValue<aaGenericBase> GetElementFontItem(aaGraphicElement element, int LCID)
        {
            if (element == null || LCID == 0)
            {
                return null;
            }

            try
            {
                if (m_defaultFontDict.ContainsKey(LCID))
                {
                    aaLocalizedElement localizedElement = base[element.ElementID] as aaLocalizedElement;
                    if (localizedElement != null)
                    {
                        aaLocalizedElementLocale locale = localizedElement[LCID];
                        if (locale != null)
                        {
                            aaElementFontLocalizations fontLocalizations = locale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;
                            if (fontLocalizations != null)
                            {
                                return fontLocalizations[aaElementFontLocalizedTypes.FontName];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return null;
        }

        internal bool FontOverrideStatus(aaGraphicElement element)
        {
            bool fontOverride = false;
            if (element == null || m_currentLCID == 0)
                return fontOverride;

            if (!m_defaultFontDict.ContainsKey(m_currentLCID))
                return fontOverride;

            aaLocalizedElement localizedElement = base[element.ElementID] as aaLocalizedElement;

            if (localizedElement == null)
                return fontOverride;

            aaLocalizedElementLocale locale = localizedElement[m_currentLCID];
            if (locale == null)
                return fontOverride;

            aaElementFontLocalizations fontLocalizations = locale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;
            if (fontLocalizations == null)
                return fontOverride;

            fontOverride = fontLocalizations.isFontOverridden;

            return fontOverride;
        }

        internal void SetFontOverrideStatus(aaGraphicElement element, bool FontOverride)
        {
            if (element == null || m_currentLCID == 0)
                return;

            if (!m_defaultFontDict.ContainsKey(m_currentLCID))
                return;

            aaLocalizedElement localizedElement = base[element.ElementID] as aaLocalizedElement;

            if (localizedElement == null)
                return;

            aaLocalizedElementLocale locale = localizedElement[m_currentLCID];
            if (locale == null)
                return;

            aaElementFontLocalizations fontLocalizations = locale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;
            if (fontLocalizations == null)
                return;

            fontLocalizations.isFontOverridden = FontOverride;
            return;
        }

        internal bool SetElementContent(aaGraphicElement element, aaFont existingFont, out bool FontOverridden, out aaFont newFont)
        {
            newFont = null;
            FontOverridden = false;

            if (element == null || m_currentLCID == 0)
            {
                return false;
            }

            try
            {
                if (!m_defaultFontDict.ContainsKey(m_currentLCID))
                {
                    // This may happen if the current locale was not added to the galaxy
                    return false;
                }

                aaLocalizedElement localizedElement = base[element.ElementID] as aaLocalizedElement;

                if (localizedElement == null)
                    return false;

                aaLocalizedElementLocale locale = localizedElement[m_currentLCID];
                if (locale == null)
                    return false;

                aaElementFontLocalizations fontLocalizations = locale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;
                if (fontLocalizations == null)
                    return false;

                FontOverridden = fontLocalizations.isFontOverridden;

                aaLocaleItemSingleValue<aaGenericBase> fontItem = fontLocalizations[aaElementFontLocalizedTypes.FontName];
                if (fontItem == null)
                {
                    return false;
                }

                if (fontLocalizations.isFontOverridden)
                {
                    return false;
                }
                else
                {
                    aaLocalizedElementLocale localePrimary = localizedElement[m_primaryLCID];
                    if (localePrimary == null)
                        return false;

                    if (element.CheckLocalizedContent(localePrimary))
                    {
                        if (m_primaryLCID == m_currentLCID)
                        {
                            if (m_editorDefault != null)
                                newFont = new aaFont(m_editorDefault.Name, existingFont.Size, existingFont.Style, System.Drawing.GraphicsUnit.Point, existingFont.ScriptCharset, existingFont.VerticalFont);
                            else
                                newFont = new aaFont();
                        }
                        else
                            newFont = new aaFont(m_defaultFontDict[m_currentLCID], existingFont.Size, existingFont.Style, System.Drawing.GraphicsUnit.Point, existingFont.ScriptCharset, existingFont.VerticalFont);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return false;
        }

        public bool SetElementFont(aaGraphicElement element, int LCID, aaFont newFont, bool isCallingFromUndoRedo, bool FontOverridden)
        {
            if (element == null || LCID == 0)
            {
                return false;
            }

            try
            {
                aaLocalizedElement localizedElement = base[element.ElementID] as aaLocalizedElement;

                if (localizedElement == null)
                    return false;

                aaLocalizedElementLocale locale = localizedElement[LCID];
                if (locale == null)
                    return false;

                bool firstTime = true; // Indicates whether it is called first time to write font name into galaxy

                if (locale.Count > 0)
                {
                    firstTime = false;
                }

                aaElementFontLocalizations fontLocalizations = locale[aaLocalizedElementTypes.ElementFont] as aaElementFontLocalizations;
                if (fontLocalizations == null)
                    return false;

                fontLocalizations.SetValue(newFont);

                aaLocaleItemSingleValue<aaGenericBase> fontItem = fontLocalizations[aaElementFontLocalizedTypes.FontName];
                if (fontItem != null && fontItem.IsEmpty() == false)
                {
                    IFontElement fontElement = element as IFontElement;
                    if (fontElement != null && fontElement.Font.Name != newFont.Name && firstTime == false && m_parentContainer != null && m_parentContainer.DesignMode == aaDesignMode.Runtime)
                    {
                        if (isCallingFromUndoRedo)
                        {
                            fontLocalizations.isFontOverridden = FontOverridden;
                        }
                        else
                        {
                            fontLocalizations.isFontOverridden = true;
                        }
                    }

                    fontItem.PrimaryHoldsTranslation = false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return false;
        }

        public string GetDefaultFont(int LCID)
        {
            try
            {
                if (m_defaultFontDict.ContainsKey(LCID))
                {
                    return m_defaultFontDict[LCID];
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return string.Empty;
        }

        internal Dictionary<int, string> GetAllLocalesDefaultFonts()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();

            foreach (int lcid in m_defaultFontDict.Keys)
            {
                result.Add(lcid, m_defaultFontDict[lcid]);
            }

            return result;
        }

        public string GetCurrentDefaultFont()
        {
            try
            {
                if (m_primaryLCID != this.CurrentLCID && m_defaultFontDict.ContainsKey(this.CurrentLCID))
                {
                    return m_defaultFontDict[this.CurrentLCID];
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return string.Empty;
        }

        public void SetDefaultFont(int LCID, string fontName)
        {
            try
            {
                if (m_defaultFontDict.ContainsKey(LCID))
                {
                    m_defaultFontDict.Remove(LCID);
                }

                if (fontName == null || fontName == string.Empty)
                {
                    fontName = "Arial";
                }

                m_defaultFontDict.Add(LCID, fontName);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        #endregion

        #region localization export/import

        internal void ExportLocalizedArrayList(ref ArrayList flatLocaleItemList, ref ArrayList localeList)
        {
            try
            {
                localeList.Clear();
                foreach (int key in m_activeLCIDList)
                {
                    localeList.Add(key);
                }

                flatLocaleItemList.Clear();

                aaLocalizedElementLocale plocale;
                aaLocalizedElementLocale locale;
                aaLocalizedStringType nodeTypeEnum;
                aaLocaleItemSingleValueList list;
                aaLocaleItemSingleValue<aaGenericBase> pitem;
                string value;
                aaLocaleItemDescriptor item;
                foreach (aaLocalizedElement localizedElement in this.m_values.Values)
                {
                    foreach (int LCID in m_activeLCIDList)
                    {
                        plocale = localizedElement[this.PrimaryLCID];
                        locale = localizedElement[LCID];

                        if (plocale != null)
                        {
                            nodeTypeEnum = aaLocalizedStringType.GraphicElement;

                            list = locale.GetLocaleItems();
                            foreach (aaLocaleItemSingleValue<aaGenericBase> listItem in list)
                            {
                                pitem = plocale.SiblingFind(listItem.HierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;

                                value = listItem.IsEmpty() ? string.Empty : listItem.Value.ToString();

                                if (pitem != null)
                                {
                                    item = new aaLocaleItemDescriptor(localizedElement.ElementID, listItem.HierarchicalName, pitem.Value.ToString(), value, listItem.RequiresTranslation, nodeTypeEnum, locale.LCID);
                                    flatLocaleItemList.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal void ImportLocalizedArrayList(ArrayList flatLocaleItemList)
        {
            try
            {
                aaLocaleItemSingleValue<aaGenericBase> newPrimaryItem;

                foreach (aaLocaleItemDescriptor item in flatLocaleItemList)
                {
                    newPrimaryItem = this.Find(item.PhraseID) as aaLocaleItemSingleValue<aaGenericBase>;
                    if (newPrimaryItem != null)
                    {
                        newPrimaryItem.RequiresTranslation = item.RequiresTranslation;
                        if (newPrimaryItem.IsEmpty() == false)
                        {
                            newPrimaryItem.Value.FromString(item.Translation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        public int GetExportedLocalizedElementCount(int nSelectedLocale)
        {
            int nElementCount = 0;

            if (m_values != null && m_values.Count != 0)
            {
                foreach (aaLocalizedElement le in this.m_values.Values)
                {
                    nElementCount += le.GetExportedLocalizedElementLocale(nSelectedLocale, this.PrimaryLCID);
                }
            }
            return nElementCount;
        }

        public int ExportLocalizedXML(string strFileName, int exportLCID, bool bDeltaStrings, string strGalaxyName,
                                      string visualElementName, int visualElementId,
                                      string strInternalVisualElementName, int nInternalVisualElementId)
        {
            XmlWriterSettings settings = null;
            XmlWriter writer = null;

            int nCount = 0;
            try
            {
                settings = new XmlWriterSettings();
                settings.CloseOutput = true;
                settings.Encoding = System.Text.Encoding.UTF8;
                settings.Indent = true;
                settings.NewLineChars = "\r\n";
                writer = XmlWriter.Create(strFileName, settings);
                writer.WriteStartDocument();

                writer.WriteStartElement(XMLNode_ArrayOfPhraseItem);

                ExportLocalizedHeader(writer, exportLCID, strGalaxyName);

                nCount = ExportLocalizedXML(writer, exportLCID, bDeltaStrings,
                                            visualElementName, visualElementId,
                                            strInternalVisualElementName, nInternalVisualElementId);

                writer.WriteEndElement();

                writer.WriteEndDocument();
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                writer = null;
                settings = null;
            }

            return nCount;
        }

        public int ExportLocalizedXML(
               int exportLCID, bool bDeltaStrings, string strGalaxyName,
               string visualElementName, int visualElementId,
               string strInternalVisualElementName, int nInternalVisualElementId,
               out System.IO.Stream exportedXML)
        {
            XmlWriterSettings settings = null;
            XmlWriter writer = null;

            int nCount = 0;
            exportedXML = null;
            try
            {
                settings = new XmlWriterSettings();
                settings.CloseOutput = false;
                settings.Encoding = System.Text.Encoding.ASCII;
                settings.Indent = true;
                exportedXML = new MemoryStream();

                writer = XmlWriter.Create(exportedXML, settings);
                writer.WriteStartDocument();

                writer.WriteStartElement(XMLNode_ArrayOfPhraseItem);

                ExportLocalizedHeader(writer, exportLCID, strGalaxyName);

                nCount = ExportLocalizedXML(writer, exportLCID, bDeltaStrings,
                                            visualElementName, visualElementId,
                                            strInternalVisualElementName, nInternalVisualElementId);

                writer.WriteEndElement();

                writer.WriteEndDocument();

                writer.Flush();
                exportedXML.Position = 0;
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (writer != null)
                    writer.Close();
                writer = null;
                settings = null;
            }

            return nCount;
        }

        public int GetNumberOfLocalizedItem()
        {
            int nLocalizedElementCount = 0;

            if (m_values != null)
            {
                nLocalizedElementCount = m_values.Count;
            }
            return nLocalizedElementCount;
        }

        public int GetLocalizedElementCount(int nSelectedLocale)
        {
            int nElementCount = 0;

            if (m_values != null && m_values.Count != 0)
            {
                aaLocalizedElementLocale locale;
                ILocaleItemList list1;
                aaLocaleItemSingleValueList list;

                foreach (aaLocalizedElement le in this.m_values.Values)
                {
                    locale = le.GetLocalizedElementLocale(nSelectedLocale, this.PrimaryLCID);
                    foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> item in locale.Values)
                    {
                        list1 = item.Value as ILocaleItemList;
                        list = new aaLocaleItemSingleValueList();
                        list1.GetLocaleItems(list);
                        nElementCount += list.Count;
                    }
                }
            }
            return nElementCount;
        }

        public int ExportLocalizedXML(XmlWriter writer, int exportLCID, bool bDeltaStrings,
                          string visualElementName, int visualElementId,
                          string strInternalVisualElementName, int nInternalVisualElementId)
        {
            int numberOfPhrases = 0;

            if (!m_activeLCIDList.Contains(exportLCID))
            {
                AddLocale(exportLCID);
            }

            try
            {
                foreach (aaLocalizedElement le in this.m_values.Values)
                {
                    if (le.GraphicElement != null)
                    {
                        le.FriendlyName = le.GraphicElement.HierarchicalName;
                    }

                    numberOfPhrases += le.ExportLocalizedXML(writer, exportLCID, bDeltaStrings,
                                                             visualElementName, visualElementId,
                                                             strInternalVisualElementName, nInternalVisualElementId);
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return numberOfPhrases;
        }

        public void ExportLocalizedHeader(XmlWriter writer, int exportLCID, string strGalaxyName)
        {
            try
            {
                writer.WriteStartElement(XMLNode_PhraseItem);

                writer.WriteStartAttribute(XMLAttr_Phrase);
                writer.WriteValue(@"Do not edit");
                writer.WriteEndAttribute();

                writer.WriteStartElement(XMLNode_Translation);
                writer.WriteValue(@"Provide translation in this column");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_TranslatedFontName);
                writer.WriteValue(@"Can edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_TranslatedFontProp);
                writer.WriteValue(@"Can edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_TranslatedFontSize);
                writer.WriteValue(@"Can edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_BaseFontName);
                writer.WriteValue(@"Do not edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_BaseFontProp);
                writer.WriteValue(@"Do not edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_BaseFontSize);
                writer.WriteValue(@"0");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_Context);
                writer.WriteValue(strGalaxyName);
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_PhraseID);
                writer.WriteValue(@"Do not edit");
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_LanguageID);
                writer.WriteValue(m_primaryLCID);
                writer.WriteEndElement();

                writer.WriteStartElement(XMLNode_ForeignLanguageID);
                writer.WriteValue(exportLCID);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
        }

        internal int ImportLocalizedXML(string strFileName)
        {
            XmlReaderSettings settings = null;
            XmlReader reader = null;
            int nCount = 0;

            try
            {
                settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;

                reader = XmlReader.Create(strFileName, settings);

                // The header row (column captions) is read past, as the stream import does.
                Dictionary<string, string> values = new Dictionary<string, string>();
                aaLocaleManager.ReadLocalizedItem(reader, ref values);

                nCount = ImportLocalizedXML(reader);
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                reader = null;
                settings = null;
            }

            return nCount;
        }

        internal int ImportLocalizedXML(Stream xmlStream)
        {
            XmlReaderSettings settings = null;
            XmlReader reader = null;
            int nCount = 0;

            try
            {
                settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;
                settings.IgnoreWhitespace = true;

                reader = XmlReader.Create(xmlStream, settings);

                Dictionary<string, string> values = new Dictionary<string, string>();
                aaLocaleManager.ReadLocalizedItem(reader, ref values);

                nCount = ImportLocalizedXML(reader);
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                reader = null;
                settings = null;
            }

            return nCount;
        }

        internal int ImportLocalizedXML(XmlReader reader)
        {
            if (reader == null)
            {
                return 0;
            }

            int nCount = 0;
            Dictionary<string, string> values = null;

            m_importingInTouchOverrides = true;

            try
            {
                values = new Dictionary<string, string>();
                while (aaLocaleManager.ReadLocalizedItem(reader, ref values))
                {
                    LocaleImportErrors importResult;
                    string sSymbolName = string.Empty;
                    string sElementName;
                    if (ImportLocalizedItem(values, ref sSymbolName, out sElementName, out importResult))
                    {
                        nCount++;
                    }
                }

                SetSubstitutionsIntoElements(m_localeBeingImported, true);
                TranslationsToElements(m_localeBeingImported);
            }
            catch (Exception ex)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (values != null)
                {
                    values.Clear();
                    values = null;
                }

                m_importingInTouchOverrides = false;
            }

            return nCount;
        }

        public static bool ReadLocalizedItem(XmlReader reader, ref Dictionary<string, string> values)
        {
            if (reader == null || values == null)
            {
                return false;
            }

            try
            {
                values.Clear();

                if (reader.ReadToFollowing(XMLNode_PhraseItem) == false)
                {
                    return false;
                }

                string strName;
                string strNodeValue;

                //
                // Get the Phrase element
                //
                string phrase = XMLAttr_Phrase;
                phrase.Trim();
                reader.MoveToAttribute(phrase);
                string phraseValue = reader.Value;
                if ((phrase != null) && (phraseValue != null))
                {
                    values.Add(phrase, phraseValue);
                }

                reader.Read();

                do
                {
                    strName = reader.Name;

                    if (reader.IsEmptyElement == false)
                    {
                        //Get Node Value as well
                        reader.Read();
                        if (reader.NodeType != XmlNodeType.EndElement)
                        {
                            strNodeValue = reader.Value;
                            reader.Read(); //Skip past the value
                            if (strName != string.Empty && strNodeValue != string.Empty)
                            {
                                values.Add(strName, strNodeValue);
                            }
                        }
                    }
                    reader.Read();
                } while (reader.Name != XMLNode_PhraseItem);

                return true;
            }
            catch (Exception exception)
            {
                Logger.LogWarning(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    "ElleLix.Visualization.GraphicLibrary.aaLocaleManager", exception.ToString()));
            }

            return false;
        }

        public bool ImportLocalizedItem(Dictionary<string, string> values, ref string strSymbolName, out string strElementName, out LocaleImportErrors eError)
        {
            eError = LocaleImportErrors.NoError;
            strElementName = string.Empty;

            if (strSymbolName == string.Empty && !m_importingInTouchOverrides)
            {
                return false;
            }

            if (values == null)
            {
                return false;
            }

            string translation;
            string phraseID;

            bool bUpdated = false;
            try
            {
                string strPhrase;
                values.TryGetValue(XMLAttr_Phrase, out strPhrase);

                string strContext;
                values.TryGetValue(XMLNode_Context, out strContext);

                int dExpandedPathLoc = strContext.IndexOf(PHRASE_ID_SYMBOL_SEPARATOR);

                if (dExpandedPathLoc != -1 && !m_importingInTouchOverrides)
                {
                    string strContextExpandedPath = strContext.Substring(dExpandedPathLoc + 1, strContext.Length - dExpandedPathLoc - 1);
                    if (strContextExpandedPath != String.Empty)
                    {
                        //Get each element into a string:  "ID;Name;Tagname"
                        string[] dSymbolItems = strContextExpandedPath.Split(';');

                        //if number of arguments isn't 3 skip this string element
                        if (dSymbolItems.Length != 3)
                        {
                            Logger.LogError(string.Format("Error: '{0}' failed for the following reason: 'Wrong number of tokens in a locale item identifier string.'",
                                XMLNode_Context));
                            eError = LocaleImportErrors.No_Enough_Arguments_In_Context;

                            return false;
                        }
                        if (!string.IsNullOrEmpty(dSymbolItems[0]))
                        {
                            strElementName = dSymbolItems[0];
                        }
                    }
                }

                aaLocaleItemIdentifier identifier = new aaLocaleItemIdentifier();

                string tempForeignLCID;
                if (values.TryGetValue(XMLNode_ForeignLanguageID, out tempForeignLCID))
                {
                    identifier.LocaleID = Int32.Parse(tempForeignLCID);
                    m_localeBeingImported = identifier.LocaleID;
                }

                if (values.TryGetValue(XMLNode_PhraseID, out phraseID))
                {
                    int index = phraseID.IndexOf(';');

                    string localeIdString = ';' + tempForeignLCID.ToString();
                    string temp = phraseID.Substring(0, index);
                    string temp1 = phraseID.Substring(index);
                    phraseID = temp + localeIdString + temp1;

                    identifier.IdentifierString = phraseID;

                    aaLocaleItemIdentifier primaryIdentifier = new aaLocaleItemIdentifier();
                    primaryIdentifier.IdentifierString = phraseID;

                    string tempPrimaryLCID;
                    if (values.TryGetValue(XMLNode_LanguageID, out tempPrimaryLCID))
                    {
                        primaryIdentifier.LocaleID = this.PrimaryLCID;
                    }

                    if (Contains(identifier.ElementID))
                    {
                        aaLocaleItemSingleValue<aaGenericBase> primaryItem = this.CreateItem(primaryIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                        aaLocaleItemSingleValue<aaGenericBase> newItem = this.CreateItem(identifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;

                        bool bisListAnimation = false;
                        ILocaleItemMultiValue primaryMultiValueParent = null;

                        if (newItem != null && primaryItem != null)
                        {
                            primaryMultiValueParent = newItem.Parent as ILocaleItemMultiValue;
                            // Don't change translation value, if only the font is translated.
                            if (strPhrase != "Only translate font" && values.TryGetValue(XMLNode_Translation, out translation))
                            {
                                if (primaryItem.Value.ToString() != strPhrase)
                                {
                                    if (GraphicTextMisMatchEvent != null)
                                    {
                                        GraphicTextMisMatchEvent(ref eError, ref identifier.ElementID, ref strSymbolName, ref strPhrase, primaryItem.Value.ToString(), ref translation);
                                        if (eError == LocaleImportErrors.Continue_Translation)
                                        {
                                            newItem.RequiresTranslation = false;
                                            newItem.PrimaryHoldsTranslation = false;
                                            newItem.Value.FromString(translation);
                                            bUpdated = true;
                                        }
                                        else if (eError == LocaleImportErrors.Ignore_Element)
                                        {
                                            return false;
                                        }
                                        else if (eError == LocaleImportErrors.Stop_Import)
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (strSymbolName != null && strSymbolName != string.Empty)
                                        {
                                            Logger.LogInfo(string.Format("Graphic Text Mismatch event handler not subscribed for {0}", strSymbolName));
                                        }

                                        return false;
                                    }
                                }
                                else
                                {
                                    newItem.RequiresTranslation = false;
                                    newItem.PrimaryHoldsTranslation = false;
                                    newItem.Value.FromString(translation);

                                    if (newItem.Value is aaStringSubstitutionSingleValue)
                                    {
                                        aaStringSubstitutionSingleValue newStringSubst = newItem.Value as aaStringSubstitutionSingleValue;
                                        if (newStringSubst != null)
                                        {
                                            if (newStringSubst.ItemIdentifier.LocaleID == 0 || newStringSubst.ElementID.Length == 0)
                                            {
                                                aaStringSubstitutionSingleValue primaryStringSubst = primaryItem.Value as aaStringSubstitutionSingleValue;
                                                if (primaryStringSubst != null)
                                                {
                                                    newStringSubst.ElementID = primaryStringSubst.ElementID;
                                                    newStringSubst.ItemIdentifier = primaryStringSubst.ItemIdentifier;
                                                }
                                            }
                                        }

                                        newStringSubst.ItemIdentifier.LocaleID = identifier.LocaleID;
                                    }

                                    bUpdated = true;
                                }
                            }
                            else
                            {
                                newItem.RequiresTranslation = true;
                                newItem.PrimaryHoldsTranslation = true;

                                if (strPhrase != null && strPhrase.Equals("Only translate font"))
                                {
                                    // Only the font info is present and the translation is intentionally
                                    // empty; the item counts as updated when its list items are translated.
                                    bUpdated = HasListItemsTranslated(identifier.ElementID, identifier.LocaleID, ref bisListAnimation);
                                }
                            }

                            newItem = null;
                        }

                        if (primaryMultiValueParent != null)
                        {
                            if (primaryMultiValueParent.HasAssociatedFont(identifier.LocaleItemID))
                            {
                                string translatedFontName;
                                if (values.TryGetValue(XMLNode_TranslatedFontName, out translatedFontName))
                                {
                                    #region font name, size, and style
                                    aaLocaleItemIdentifier newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontName);

                                    newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;

                                    if (newItem != null)
                                    {
                                        string translatedFontSize;
                                        if (!values.TryGetValue(XMLNode_TranslatedFontSize, out translatedFontSize))
                                        {
                                            // Default to the base font size when no translated size is present
                                            if (!values.TryGetValue(XMLNode_BaseFontSize, out translatedFontSize))
                                                translatedFontSize = String.Empty;
                                        }

                                        if (translatedFontSize != string.Empty)
                                        {
                                            // If translated font size data is present, apply all translated font data, 
                                            // regardless of presence or absence of translated name and style.
                                            string translatedFontProp;

                                            if (!values.TryGetValue(XMLNode_TranslatedFontProp, out translatedFontProp))
                                                translatedFontProp = String.Empty;

                                            newItem.RequiresTranslation = false;
                                            newItem.PrimaryHoldsTranslation = false;
                                            newItem.Value = new aaStringType(translatedFontName);
                                            bUpdated = true;

                                            // We need to mark  it as font overridden
                                            aaElementFontLocalizations fontLocalizations = newItem.Parent as aaElementFontLocalizations;
                                            if (fontLocalizations != null)
                                            {
                                                fontLocalizations.isFontOverridden = true;
                                            }

                                            newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontSize);
                                            newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                                            if (newItem != null)
                                            {
                                                newItem.RequiresTranslation = false;
                                                newItem.PrimaryHoldsTranslation = false;
                                                newItem.Value = new aaFloatType((float)int.Parse(translatedFontSize));
                                                bUpdated = true;
                                            }

                                            newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontStyle);
                                            newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                                            if (newItem != null)
                                            {
                                                newItem.RequiresTranslation = false;
                                                newItem.PrimaryHoldsTranslation = false;
                                                System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
                                                if (translatedFontProp.IndexOf('B') >= 0)
                                                {
                                                    fontStyle |= System.Drawing.FontStyle.Bold;
                                                }
                                                if (translatedFontProp.IndexOf('I') >= 0)
                                                {
                                                    fontStyle |= System.Drawing.FontStyle.Italic;
                                                }
                                                if (translatedFontProp.IndexOf('U') >= 0)
                                                {
                                                    fontStyle |= System.Drawing.FontStyle.Underline;
                                                }
                                                if (translatedFontProp.IndexOf('S') >= 0)
                                                {
                                                    fontStyle |= System.Drawing.FontStyle.Strikeout;
                                                }
                                                newItem.Value = new aaByteType((byte)fontStyle);
                                                bUpdated = true;
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // No translated font name: the translated text was imported, so apply the
                                    // locale's default font with the base font size and style.
                                    if (bUpdated && (primaryItem.Parent is aaTextElementLocalizations || primaryItem.Parent is aaElementFontLocalizations && bisListAnimation != false || primaryItem.Parent is aaEditboxAnimationLocalizations || primaryItem.Parent is aaCheckboxAnimationLocalizations))
                                    {
                                        #region font name, size, and style
                                        aaLocaleItemIdentifier newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontName);

                                        newItem = this.Find(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;

                                        if ((newItem == null || newItem.PrimaryHoldsTranslation) && m_defaultFontDict != null && m_defaultFontDict.TryGetValue(identifier.LocaleID, out translation))
                                        {
                                            newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                                            if (newItem != null)
                                            {
                                                // now handle font size
                                                string fontSize;
                                                if (!values.TryGetValue(XMLNode_BaseFontSize, out fontSize))
                                                {
                                                    fontSize = String.Empty;
                                                }

                                                if (fontSize != string.Empty)
                                                {
                                                    string fontProp;
                                                    if (!values.TryGetValue(XMLNode_BaseFontProp, out fontProp))
                                                    {
                                                        fontProp = String.Empty;
                                                    }

                                                    newItem.RequiresTranslation = false;
                                                    newItem.PrimaryHoldsTranslation = false;
                                                    newItem.Value = new aaStringType(translation);
                                                    bUpdated = true;

                                                    #region fontsize
                                                    newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontSize);
                                                    newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                                                    if (newItem != null)
                                                    {
                                                        newItem.RequiresTranslation = false;
                                                        newItem.PrimaryHoldsTranslation = false;
                                                        newItem.Value = new aaFloatType((float)int.Parse(fontSize));
                                                        bUpdated = true;
                                                    }
                                                    #endregion

                                                    #region fontstyle
                                                    newIdentifier = GetAssociatedFontIdentifier(identifier, aaElementFontLocalizedTypes.FontStyle);
                                                    newItem = this.CreateItem(newIdentifier.IdentifierString) as aaLocaleItemSingleValue<aaGenericBase>;
                                                    if (newItem != null)
                                                    {
                                                        newItem.RequiresTranslation = false;
                                                        newItem.PrimaryHoldsTranslation = false;
                                                        System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
                                                        if (fontProp.IndexOf('B') >= 0)
                                                        {
                                                            fontStyle |= System.Drawing.FontStyle.Bold;
                                                        }
                                                        if (fontProp.IndexOf('I') >= 0)
                                                        {
                                                            fontStyle |= System.Drawing.FontStyle.Italic;
                                                        }
                                                        if (fontProp.IndexOf('U') >= 0)
                                                        {
                                                            fontStyle |= System.Drawing.FontStyle.Underline;
                                                        }
                                                        if (fontProp.IndexOf('S') >= 0)
                                                        {
                                                            fontStyle |= System.Drawing.FontStyle.Strikeout;
                                                        }
                                                        newItem.Value = new aaByteType((byte)fontStyle);
                                                        bUpdated = true;
                                                    }
                                                    #endregion
                                                }
                                            }
                                        }
                                        #endregion

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        eError = LocaleImportErrors.GraphicsMatchButIndividualElementsMissing;
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, exception.ToString()));

                return false;
            }

            return bUpdated;
        }

        private aaLocaleItemIdentifier GetAssociatedFontIdentifier(aaLocaleItemIdentifier itemIdentifier, aaElementFontLocalizedTypes key)
        {
            aaLocaleItemIdentifier newIdentifier = itemIdentifier;
            newIdentifier.LocalizedElementID = (int)aaLocalizedElementTypes.ElementFont;
            newIdentifier.LocaleItemID = ((byte)key).ToString();
            return newIdentifier;
        }

        /// <summary>
        /// Checks whether the list items of a localized element have translations. Used for
        /// "Only translate font" items, where the translation is empty but font properties may be present.
        /// </summary>
        /// <param name="elementID">Localization element ID to check attached ListElements.</param>
        /// <param name="localeId">Target locale of export file.</param>
        /// <param name="bIsListAnimation">Return value type flag. Indicates present Localization element ID instance is RadioButton or ListBox or ComboBox.</param>
        /// <returns>Returns true if existing list elements of Localization element have translations, false otherwise.</returns>
        private bool HasListItemsTranslated(uint elementID, int localeId, ref bool bIsListAnimation)
        {
            bool bRetVal = false;
            bIsListAnimation = false;
            if (elementID <= 0 || localeId <= 0)
                return bRetVal;

            aaLocalizedElement ele = this[elementID];
            if ((ele != null) && ele.Contains(localeId))
            {
                aaLocalizedElementLocale localeElement = ele[localeId];
                if (localeElement != null)
                {
                    aaListAnimationLocalizations listAnimation = null;

                    if (localeElement.Contains(aaLocalizedElementTypes.RadioButtonAnimation))
                    {
                        listAnimation = localeElement[aaLocalizedElementTypes.RadioButtonAnimation] as aaListAnimationLocalizations;
                    }
                    else if (localeElement.Contains(aaLocalizedElementTypes.ListBoxAnimation))
                    {
                        listAnimation = localeElement[aaLocalizedElementTypes.ListBoxAnimation] as aaListAnimationLocalizations;
                    }
                    else if (localeElement.Contains(aaLocalizedElementTypes.ComboBoxAnimation))
                    {
                        listAnimation = localeElement[aaLocalizedElementTypes.ComboBoxAnimation] as aaListAnimationLocalizations;
                    }

                    if (listAnimation != null)
                    {
                        // Set true if underlying item is list type, regardless of whether it has items.
                        if (listAnimation.Count > 0)
                        {
                            bIsListAnimation = true;
                        }
                        for (int iIndex = 0; iIndex < listAnimation.Count; iIndex++)
                        {
                            if (!(listAnimation[iIndex].PrimaryHoldsTranslation || listAnimation[iIndex].RequiresTranslation))
                            {
                                bRetVal = true; // means translated
                                break;
                            }
                        }
                    }
                }
            }
            return bRetVal;
        }

        public bool IsContainEmptyCPNumicScopeName()
        {

            Logger.LogTrace("Enter IsContainEmptyCPNumicScopeName function");
            if (this.m_values == null)
                return false;
            foreach (aaLocalizedElement Element in this.m_values.Values)
            {
                if (Element != null)
                {
                    foreach (KeyValuePair<aaLocalizedElementTypes, aaGenericBase> EachLocalizeElement in Element[this.PrimaryLCID])
                    {
                        if (EachLocalizeElement.Key == aaLocalizedElementTypes.CustomProperty)
                        {
                            aaGraphicAttributeLocalizations graphicAttributeLocalizations = EachLocalizeElement.Value as aaGraphicAttributeLocalizations;
                            if (graphicAttributeLocalizations != null)
                            {
                                foreach (KeyValuePair<string, aaLocaleItemSingleValue<aaGenericBase>> EachGraphicAttributeLocalization in graphicAttributeLocalizations)
                                {
                                    string keyStr = EachGraphicAttributeLocalization.Key;
                                    if (keyStr != string.Empty)
                                    {
                                        string containerScopeName = keyStr.Substring(0, 2);
                                        if (containerScopeName.Equals("||"))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            return false;
        }


        #endregion

        #region Serialize routines

        public override void Save(BinaryWriter w)
        {
            if (w == null) { return; }

            //
            // Just in case any elements/strings are not accounted for, sync all locale data before saving.
            //
            this.SynchronizeLocaleStrings();

            //
            // Generate a GUID just in case non exists.
            //
            if (m_guidID == Guid.Empty)
            {
                m_guidID = Guid.NewGuid();
            }

            byte[] guidBytes = m_guidID.ToByteArray();
            w.Write(guidBytes.Length);
            w.Write(guidBytes);

            w.Write(m_primaryLCID);

            int lcidCount = m_activeLCIDList.Count;
            w.Write(lcidCount);

            if (lcidCount > 0)
            {
                using (Stream localizedStream = new MemoryStream())
                {
                    BinaryWriter localizedWriter = new BinaryWriter(localizedStream);
                    foreach (int localeID in m_activeLCIDList)
                    {
                        w.Write(localeID);

                        w.Write(this.GetDefaultFont(localeID));
                        w.Write(localizedWriter.BaseStream.Position);

                        {
                            this.Save(localizedWriter, localeID);
                        }
                    }
                    {
                        long nStreamLength = localizedWriter.BaseStream.Length;
                        {
                            byte[] localizedBuffer = new byte[nStreamLength];
                            localizedWriter.BaseStream.Seek(0, SeekOrigin.Begin);
                            localizedWriter.BaseStream.Read(localizedBuffer, 0, (int)nStreamLength);
                            w.Write(localizedBuffer);

                            if (localizedWriter != null)
                            {
                                localizedWriter.Close();
                                localizedWriter = null;
                            }
                        }
                    }
                }
            }
        }

        internal void Save(BinaryWriter w, int LCID)
        {
            if (w == null)
            {
                return;
            }

            w.Write(m_values.Count);

            foreach (aaLocalizedElement item in m_values.Values)
            {
                item.Save(w, LCID);
            }
        }

        internal bool Load(BinaryReader r, int LCID, uint graphicVersion)
        {
            if (r == null)
                return false;

            bool isLoaded = false;
            if (graphicVersion >= 127)
            {
                isLoaded = LoadLatestVersion(r, LCID, graphicVersion);
            }
            else
                if (graphicVersion >= 1)
                {
                    isLoaded = LoadVersion1(r, LCID, graphicVersion);
                }
            return isLoaded;
        }

        public override void Load(BinaryReader r, uint graphicVersion)
        {
            if (r == null)
            {
                return;
            }

            int LCID = 0;
            if (graphicVersion >= 127)
            {
                this.LoadLatestVersion(r, LCID, graphicVersion);
            }
            else if (graphicVersion >= 1)
            {
                this.LoadVersion1(r, LCID, graphicVersion);
            }
        }

        internal int LoadPrimaryLocaleInfo(BinaryReader r)
        {
            int guidLength = r.ReadInt32();
            m_guidID = new Guid(r.ReadBytes(guidLength));

            int primaryLCID = r.ReadInt32();
            return primaryLCID;
        }

        private bool LoadLatestVersion(BinaryReader r, int LCID, uint graphicVersion)
        {
            int index;
            int guidLength = r.ReadInt32();
            m_guidID = new Guid(r.ReadBytes(guidLength));

            m_primaryLCID = r.ReadInt32();

            // Read only stream for specified locale LCID, if not provided, read all streams
            bool isLocaleStreamLoaded = false;
            long localizedPos = 0;
            int localeCount = r.ReadInt32();

            if (localeCount > 0)
            {
                m_activeLCIDList.Clear();

                for (index = 0; index < localeCount; index++)
                {
                    int localeID = r.ReadInt32();
                    if (!m_activeLCIDList.Contains(localeID))
                    {
                        m_activeLCIDList.Add(localeID);
                    }
                    string fontName = r.ReadString();
                    SetDefaultFont(localeID, fontName);
                    long pos = r.ReadInt64();
                    if (localeID == LCID)
                    {
                        localizedPos = pos;
                        isLocaleStreamLoaded = true;
                    }
                }

                if (LCID == 0)
                {
                    bool hasValues;
                    int elementCount;
                    foreach (int localeID in m_activeLCIDList)
                    {
                        elementCount = r.ReadInt32();

                        for (index = 0; index < elementCount; index++)
                        {
                            aaLocalizedElement localizedElement = new aaLocalizedElement();
                            localizedElement.Load(r, graphicVersion);

                            hasValues = m_values.ContainsKey(localizedElement.ElementID);
                            if (hasValues)
                            {
                                aaLocalizedElement existingElement = base[localizedElement.ElementID];
                                aaLocalizedElementLocale existingLocale = localizedElement[localeID];

                                if (existingLocale != null)
                                {
                                    localizedElement.Remove(localeID, false);

                                    existingLocale.Name = localeID.ToString();
                                    existingElement.Add(localeID, existingLocale);
                                }

                                localizedElement.Dispose();
                                localizedElement = null;
                            }
                            else
                            {
                                localizedElement.Name = localizedElement.ElementID.ToString();
                                base.Add(localizedElement.ElementID, localizedElement);
                            }
                        }
                        if (!m_loadDuringExportImport)
                        {
                            this.MapElementsToTranslations();
                        }
                    }

                    if (!m_loadDuringExportImport)
                    {
                        // Will use String Substitutions from primary name 
                        foreach (int localeID in m_activeLCIDList)
                        {
                            this.SetSubstitutionsIntoElements(localeID, localeID == m_primaryLCID);
                        }
                    }
                    return true;
                }
                else if (isLocaleStreamLoaded)
                {
                    r.BaseStream.Seek(localizedPos, SeekOrigin.Current);
                    int elementCount = r.ReadInt32();
                    for (index = 0; index < elementCount; index++)
                    {
                        aaLocalizedElement localizedElement = new aaLocalizedElement();
                        localizedElement.Load(r, graphicVersion);

                        bool hasValues = m_values.ContainsKey(localizedElement.ElementID);
                        if (hasValues)
                        {
                            aaLocalizedElement existingElement = base[localizedElement.ElementID];

                            if (!existingElement.Contains(LCID))
                            {
                                aaLocalizedElementLocale existingLocale = localizedElement[LCID];
                                if (existingLocale != null)
                                {
                                    localizedElement.Remove(LCID, false);
                                    if (!existingElement.Contains(LCID))
                                    {
                                        existingElement.Add(LCID, existingLocale);
                                    }
                                }
                            }

                            localizedElement.Dispose();
                            localizedElement = null;
                        }
                        else
                        {
                            if (!m_values.ContainsKey(localizedElement.ElementID))
                            {
                                localizedElement.Name = localizedElement.ElementID.ToString();
                                base.Add(localizedElement.ElementID, localizedElement);
                            }
                        }
                    }

                    if (!m_loadedLocaleList.Contains(LCID))
                    {
                        m_loadedLocaleList.Add(LCID);
                    }
                    this.MapElementsToTranslations();

                    // This has to be done before the translations are applied to the elements
                    this.SetSubstitutionsIntoElements(LCID, LCID == m_primaryLCID);

                    return isLocaleStreamLoaded;
                }
            }
            return true;
        }

        private bool LoadVersion1(BinaryReader r, int LCID, uint graphicVersion)
        {
            int index;
            int guidLength = r.ReadInt32();
            m_guidID = new Guid(r.ReadBytes(guidLength));

            m_primaryLCID = r.ReadInt32();

            bool isLocaleStreamLoaded = false;
            long localizedPos = 0;
            int localeCount = r.ReadInt32();

            if (localeCount > 0)
            {
                m_activeLCIDList.Clear();

                for (index = 0; index < localeCount; index++)
                {
                    int localeID = r.ReadInt32();
                    if (!m_activeLCIDList.Contains(localeID))
                    {
                        m_activeLCIDList.Add(localeID);
                    }
                    SetDefaultFont(localeID, string.Empty);
                    long pos = r.ReadInt64();
                    if (localeID == LCID)
                    {
                        localizedPos = pos;
                        isLocaleStreamLoaded = true;
                    }
                }

                if (LCID == 0)
                {
                    bool hasValues;
                    int elementCount;
                    foreach (int localeID in m_activeLCIDList)
                    {
                        elementCount = r.ReadInt32();

                        for (index = 0; index < elementCount; index++)
                        {
                            aaLocalizedElement localizedElement = new aaLocalizedElement();
                            localizedElement.Load(r, graphicVersion);

                            hasValues = m_values.ContainsKey(localizedElement.ElementID);
                            if (hasValues)
                            {
                                aaLocalizedElement existingElement = base[localizedElement.ElementID];
                                aaLocalizedElementLocale existingLocale = localizedElement[localeID];

                                if (existingLocale != null)
                                {
                                    localizedElement.Remove(localeID, false);

                                    existingLocale.Name = localeID.ToString();
                                    existingElement.Add(localeID, existingLocale);
                                }

                                localizedElement.Dispose();
                                localizedElement = null;
                            }
                            else
                            {
                                localizedElement.Name = localizedElement.ElementID.ToString();
                                base.Add(localizedElement.ElementID, localizedElement);
                            }
                        }
                        if (!m_loadDuringExportImport)
                        {
                            this.MapElementsToTranslations();
                            // Will use String Substitutions from primary name 
                            this.SetSubstitutionsIntoElements(localeID, localeID == m_primaryLCID);
                        }
                    }
                    return true;
                }
                else if (isLocaleStreamLoaded)
                {
                    r.BaseStream.Seek(localizedPos, SeekOrigin.Current);
                    int elementCount = r.ReadInt32();
                    for (index = 0; index < elementCount; index++)
                    {
                        aaLocalizedElement localizedElement = new aaLocalizedElement();
                        localizedElement.Load(r, graphicVersion);

                        bool hasValues = m_values.ContainsKey(localizedElement.ElementID);
                        if (hasValues)
                        {
                            aaLocalizedElement existingElement = base[localizedElement.ElementID];

                            if (!existingElement.Contains(LCID))
                            {
                                aaLocalizedElementLocale existingLocale = localizedElement[LCID];
                                if (existingLocale != null)
                                {
                                    localizedElement.Remove(LCID, false);
                                    if (!existingElement.Contains(LCID))
                                    {
                                        existingElement.Add(LCID, existingLocale);
                                    }
                                }
                            }

                            localizedElement.Dispose();
                            localizedElement = null;
                        }
                        else
                        {
                            if (!m_values.ContainsKey(localizedElement.ElementID))
                            {
                                localizedElement.Name = localizedElement.ElementID.ToString();
                                base.Add(localizedElement.ElementID, localizedElement);
                            }
                        }
                    }

                    if (!m_loadedLocaleList.Contains(LCID))
                    {
                        m_loadedLocaleList.Add(LCID);
                    }
                    this.MapElementsToTranslations();

                    // This has to be done before the translations are applied to the elements
                    this.SetSubstitutionsIntoElements(LCID, false);

                    return isLocaleStreamLoaded;
                }
            }
            return true;
        }


        /// <summary>
        /// Update primary locale and string substitutions in it to new locale manager container. This should only happen if
        /// instance of this class is the galaxy locale manger, but it may be the locale manager when migrating
        /// overrides in to a container that is not an embedded symbol (it could theoretically happen in future?)
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="overrideManager"></param>
        /// <returns></returns>
        internal bool MigrateOverrideManager(aaEmbeddedSymbol symbol, aaDeprecatedSymbolOverrideManager overrideManager)
        {
            bool mappingBreakage = false;

            try
            {
                // force creation of primary locale and string substitution
                if (PrimaryLCID <= 0)
                {
                    if (m_parentContainer != null && m_parentContainer.SharedAmbientData != null && m_parentContainer.SharedAmbientData.DefaultLocaleId != -1)
                    {
                        PrimaryLCID = m_parentContainer.SharedAmbientData.DefaultLocaleId;
                    }
                    else
                    {
                        PrimaryLCID = ENGLISH_LOCALE_ID;
                    }
                }

                aaLocalizedElement element = null;
                if (symbol.m_duplicateIDFixup_NEW_ElementID > 0)
                {
                    element = this[symbol.m_duplicateIDFixup_NEW_ElementID];
                    if (element == null)
                    {
                        element = Add(symbol, false, true);
                    }
                }
                else
                {
                    element = this[symbol.ElementID];
                    if (element == null)
                    {
                        element = Add(symbol, false);
                    }

                }
                if (element != null)
                {
                    aaLocalizedElementLocale primaryLocale = element[PrimaryLCID];
                    if (primaryLocale != null)
                    {
                        aaStringSubstitutionLocalizations primaryStringSubstitutions = primaryLocale[aaLocalizedElementTypes.StringSubstitution] as aaStringSubstitutionLocalizations;
                        if (primaryStringSubstitutions != null)
                        {
                            SortedList overrideTable = overrideManager.OverridedValueTable;

                            for (int i = 0; i < overrideTable.Count; i++)
                            {
                                aaOverridedTextValue value = overrideTable.GetByIndex(i) as aaOverridedTextValue;
                                if (value != null)
                                {
                                    string oldHierarchicalId = (string)overrideTable.GetKey(i);
                                    string stringSubstToEmbeddedSymbol = value.GetValue();

                                    bool hasDuplicateId = false;
                                    aaGraphicElement stringSubedElement = symbol.GetElementbyOldHierarchicalID(oldHierarchicalId, ref hasDuplicateId);
                                    if (hasDuplicateId == true)
                                    {
                                        if (stringSubstToEmbeddedSymbol != null)
                                        {
                                            Logger.LogWarning(
                                                String.Format("String substitution: new string '{0}' on the embeddded symbol '{1}' needs to be repaired since it is affected by duplicate ids for one or more elements in the base symbol",
                                                stringSubstToEmbeddedSymbol, symbol.HierarchicalName));
                                        }
                                        else
                                        {
                                            Logger.LogWarning(
                                                String.Format("String substitution: new string '{0}' on the embeddded symbol '{1}' needs to be repaired since it is affected by duplicate ids for one or more elements in the base symbol",
                                                string.Empty, symbol.HierarchicalName));
                                        }
                                        mappingBreakage = true;
                                    }
                                    if (stringSubedElement != null)
                                    {
                                        oldHierarchicalId = stringSubedElement.GetHierarchicalElementIDForSymbol(m_parentContainer, false);

                                        string newHierarchicalID = stringSubedElement.GetHierarchicalElementIDForSymbol(m_parentContainer, true);

                                        if (oldHierarchicalId != newHierarchicalID)
                                        {
                                            // string substitution ID's need to be changed
                                            oldHierarchicalId = newHierarchicalID;
                                            mappingBreakage  = true;
                                        }

                                        ITextElement textElement = stringSubedElement as ITextElement;
                                        if (textElement != null)
                                        {
                                            aaLocaleItemIdentifier itemIdentifier = CreateMigrationItemIdentifier(stringSubedElement);
                                            if (stringSubedElement.m_duplicateIDFixup_NEW_ElementID > 0)
                                            {
                                                itemIdentifier.ElementID = stringSubedElement.m_duplicateIDFixup_NEW_ElementID;
                                            }                                            

                                            string key = aaStringSubstitutionLocalizations.GenerateStringSubstitutionID(oldHierarchicalId, itemIdentifier);

                                            if (!primaryStringSubstitutions.Contains(key))
                                            {
                                                aaLocaleItemSingleValue<aaGenericBase> item = primaryStringSubstitutions.Create(key);
                                                aaStringSubstitutionSingleValue stringSubst = item.Value as aaStringSubstitutionSingleValue;
                                                if (stringSubst != null)
                                                {
                                                    stringSubst.OldString = textElement.Text;
                                                    stringSubst.NewString = stringSubstToEmbeddedSymbol;
                                                    stringSubst.ElementID = oldHierarchicalId;
                                                    stringSubst.ItemIdentifier = itemIdentifier;
                                                }

                                                item.PrimaryHoldsTranslation = false;
                                                primaryStringSubstitutions.Add(key, item);
                                            }
                                            else
                                            {
                                                mappingBreakage = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.LogError(string.Format(@"Error: '{0}' failed. Unable to get aaLocalizedElement for symbol {1}", GetType().FullName, symbol.HierarchicalName));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return mappingBreakage;
        }


        /// <summary>
        /// This method returns the identifier representing the given element.  This method is needed in the cases 
        /// where the primary locale is not set because the gr file has not been read from yet.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private aaLocaleItemIdentifier CreateMigrationItemIdentifier(aaGraphicElement element)
        {
            aaLocaleItemIdentifier identifier = new aaLocaleItemIdentifier();
            if (element == null) return identifier;

            try
            {
                identifier.ElementID = element.ElementID;
                identifier.LocaleID = PrimaryLCID;

                if (element.Type == aaGraphicElementType.Editbox)
                {
                    identifier.LocalizedElementID = (int)aaLocalizedElementTypes.EditBoxAnimation;
                    identifier.LocaleItemID = ((int)aaEditBoxAnimationLocalizedTypes.EditBoxString).ToString();
                }
                else if (element.Type == aaGraphicElementType.CheckBox)
                {
                    identifier.LocalizedElementID = (int)aaLocalizedElementTypes.CheckBoxAnimation;
                    identifier.LocaleItemID = ((int)aaCheckBoxAnimationLocalizedTypes.CheckBoxString).ToString();
                }
                else
                {
                    identifier.LocalizedElementID = (int)aaLocalizedElementTypes.StringSubstitution;
                    identifier.LocaleItemID = ((int)0).ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'",
                    this.GetType().FullName, ex.ToString()));
            }

            return identifier;
        }

        #endregion

        #region debugger views

        public class aaDictionaryDebugView
        {
            private aaLocaleManager dictionary;

            public aaDictionaryDebugView(aaLocaleManager inDictionary)
            {
                dictionary = inDictionary;
            }

            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public KeyValuePairs[] Values
            {
                get
                {
                    KeyValuePairs[] keys = new KeyValuePairs[dictionary.Count];

                    uint index = 0;
                    foreach (uint key in dictionary.GetKeys())
                    {
                        keys[index] = new KeyValuePairs(key, dictionary[key]);
                        index++;
                    }
                    return keys;
                }
            }
        }

        [DebuggerDisplay("{value.ElementID,nq} '{value.GraphicElementName}': {value.KeysToString,nq}")]
        public class KeyValuePairs
        {
            private uint key;
            private aaLocalizedElement value;

            public KeyValuePairs(uint key, aaLocalizedElement value)
            {
                this.key = key;
                this.value = value;
            }
        }

        #endregion

        public delegate void OnGraphicTextMismatch(ref LocaleImportErrors eError, ref uint ElementID, ref string strGraphic, ref string strOrigText, string strCurrText, ref string strTranslation);

    }
}
