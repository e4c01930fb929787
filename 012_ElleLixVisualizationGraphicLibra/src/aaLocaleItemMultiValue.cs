using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using System.Drawing;

using ElleLix;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    // The [???]Values should contain the valid keys for this MultiValue.
    // When Initialized is called, the Values will be loaded with []LocaleItemSingleValues for subValues
    internal class aaLocaleItemMultiValue<K, Kt, Ks> : aaGenericKeyGenericBaseContainer<K, Kt, Ks, aaLocaleItemSingleValue<aaGenericBase>>,
        ILocaleItemList, ILocaleItemMultiValue where Ks : aaGenericType<Kt>, new()
    {
        protected override bool AutoCreateValues   { get { return true; } }

        internal const string XMLValue_Font_Property_Bold = "B";
        internal const string XMLValue_Font_Property_Italic = "I";
        internal const string XMLValue_Font_Property_Underline = "U";
        internal const string XMLValue_font_Property_Strikeout = "S";

        internal bool	            IsPrimaryLocaleItem						{ get { aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale; if (localizedElementLocale == null) return false; return localizedElementLocale.IsPrimaryLocaleItem; } }
        internal int	            PrimaryLCID								{ get { aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale; if (localizedElementLocale == null) return 0;     return localizedElementLocale.PrimaryLCID;   } }
        private aaLocalizedElementLocale PrimaryLocale							{ get { aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale; if (localizedElementLocale == null) return null;  return localizedElementLocale.PrimaryLocale;     } }

        internal int		        LCID									{ get { aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale; if (localizedElementLocale == null) return 0;     return localizedElementLocale.LCID;   } }

        public virtual aaAnimationType AnimationType { get { return aaAnimationType.None; } }

        internal override aaLocaleItemSingleValue<aaGenericBase> Create(K key)
        {
            return new aaLocaleItemSingleValue<aaGenericBase>
            {
                Parent = this,
                Name = this.CreateName(key),
                Value = this.CreateSubType(key),
            };
        }

        internal virtual aaGenericBase CreateSubType(K key) { return new aaStringType(); }

        public aaFontType GetElementFont()
        {
            aaFontType fontType = null;
            try
            {
                aaLocalizedElementLocale localizedElementLocale = this.m_parent as aaLocalizedElementLocale;
                if (m_parent == null)
                    return fontType;

                foreach (aaLocalizedElementTypes lit in localizedElementLocale.Values.Keys)
                {
                    if (lit == aaLocalizedElementTypes.ElementFont)
                    {
                        aaElementFontLocalizations fontElement = localizedElementLocale.Values[lit] as aaElementFontLocalizations;
                        if (fontElement == null)
                            continue;
                        if (fontElement.Values.Keys.Contains(aaElementFontLocalizedTypes.FontName))
                        {
                            aaLocaleItemSingleValue<aaGenericBase> fontType2 = fontElement.Values[aaElementFontLocalizedTypes.FontName];
                            if (fontType2 == null || fontType2.IsEmpty())
                                continue;

                            if (!localizedElementLocale.IsPrimaryLocaleItem && (fontType2.PrimaryHoldsTranslation))
                                return null;
                            fontType = fontElement.GetValue();
                            return fontType;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }

            return fontType;
        }

        public int GetLocaleItemCount()
        {
            return (m_values != null) ? m_values.Count : 0;
        }

        public void GetLocaleItems(aaLocaleItemSingleValueList localeItems)
        {
            try
            {
                foreach (KeyValuePair<K, aaLocaleItemSingleValue<aaGenericBase>> kvp in m_values)
                {
                    localeItems.Add(kvp.Value);
                }
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        public aaLocaleItemSingleValue<aaGenericBase> GetPrimaryLocaleItem(string hierarchicalName)
        {
            try
            {
                aaLocalizedElementLocale thisLocale = this.m_parent as aaLocalizedElementLocale;
                if (thisLocale == null)
                    return null;

                aaLocalizedElementLocale primaryLocale = thisLocale.GetSiblingLocalizedElementLocale(thisLocale.PrimaryLCID);
                if (primaryLocale == null)
                    return null;

                return primaryLocale.SiblingFind(hierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        public aaLocaleItemSingleValue<aaGenericBase> CreatePrimaryLocaleItem(string hierarchicalName)
        {
            try
            {
                aaLocalizedElementLocale thisLocale = this.m_parent as aaLocalizedElementLocale;
                if (thisLocale == null)
                    return null;

                aaLocalizedElementLocale primaryLocale = thisLocale.GetSiblingLocalizedElementLocale(thisLocale.PrimaryLCID);
                if (primaryLocale == null)
                    return null;

                return primaryLocale.SiblingCreate(hierarchicalName) as aaLocaleItemSingleValue<aaGenericBase>;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        internal aaGenericBase GetValue(K key)
        {
            try
            {
                aaLocaleItemSingleValue<aaGenericBase> localeItem = this[key];
                if (localeItem == null)
                    return null;

                if (this.IsPrimaryLocaleItem || !localeItem.PrimaryHoldsTranslation)
                    return localeItem.Value;

                localeItem = GetPrimaryLocaleItem(localeItem.HierarchicalName);
                if (localeItem == null)
                    return null;

                return localeItem.Value;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        internal aaLocaleItemSingleValue<aaGenericBase> GetSingleValue(K key)
        {
            try
            {
                aaLocaleItemSingleValue<aaGenericBase> localeItem = this[key];
                if (localeItem == null)
                    return null;

                if (this.IsPrimaryLocaleItem || !localeItem.PrimaryHoldsTranslation)
                    return localeItem;

                localeItem = GetPrimaryLocaleItem(localeItem.HierarchicalName);
                if (localeItem == null)
                    return null;

                return localeItem;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return null;
            }
        }

        internal bool SetValue(K key, object value, bool bPrimaryHoldsTranslation)
        {
            return this.SetValue_Internal(key, value, bPrimaryHoldsTranslation);
        }
        internal bool SetValue(K key, object value)
        {
            return this.SetValue_Internal(key, value, false);
        }

        internal bool SetValue_Internal(K key, object value, bool bPrimaryHoldsTranslation)
        {
            try
            {
                aaLocaleItemSingleValue<aaGenericBase> localeItem = this[key];
                bool isPrimaryLocaleItem = this.IsPrimaryLocaleItem;

                if (localeItem == null)
                {
                    localeItem = Create(key);
                    localeItem.Value = CreateSubType(key);
                    localeItem.FromObject(value);
                    localeItem.PrimaryHoldsTranslation = !isPrimaryLocaleItem;						// See detail below.
                    localeItem.RequiresTranslation = !isPrimaryLocaleItem;
                }
                
                if (isPrimaryLocaleItem || !localeItem.PrimaryHoldsTranslation)
                {
                    bool valueChanged = (localeItem.Value.CompareTo(value) != 0);
                    if (valueChanged)
                        localeItem.Value.FromObject(value);

                    if (isPrimaryLocaleItem)
                    {
                        if (valueChanged)
                            localeItem.RequiresTranslation = true;
                    }
                    else
                    {
                        // Empty strings are fine for the primary locale.  If this is a secondary locale, then and empty string in the primary locale is not OK.
                        // For ExportPrimaryTranslation(), we need the ability to export entire graphics with valid content in the primary locale.
                        // This means, from the top down, some empty string or zero values will need to be filled in.

                        aaLocaleItemSingleValue<aaGenericBase> primaryLocaleItem = GetPrimaryLocaleItem(localeItem.HierarchicalName);
                        if (primaryLocaleItem == null)
                        {
                            primaryLocaleItem = CreatePrimaryLocaleItem(localeItem.HierarchicalName);
                            if (value != null)
                                primaryLocaleItem.Value.FromObject(value);
                        }
                    }
                }
                else if (!isPrimaryLocaleItem)
                {
                    // This 'primaryLocaleItem' is in the primaryLocale only if 'aaLocalizationUtilities.GetPrimaryLocale_LegacyTranslations(localizedElementLocale)'
                    // was called.  Otherwise, 'primaryLocaleItem' will be null.  GetPrimaryLocale_LegacyTranslations() is called in two places:
                    // A.) When a graphic is loaded and a primary locale is not found.
                    // B.) When switching a translation to primary and secondary locales did not exist.
                    // If, 'primaryLocaleItem' was created, then the new locale item must be set to be the previous locale value.
                    // If the previous locale value is different from the current value, then we must break up the translation back into two locales.

                    aaLocaleItemSingleValue<aaGenericBase> primaryLocaleItem = GetPrimaryLocaleItem(localeItem.HierarchicalName);
                    bool isNewPrimaryLocaleItem = false;
                    if (primaryLocaleItem == null)
                    {
                        primaryLocaleItem = CreatePrimaryLocaleItem(localeItem.HierarchicalName);
                        isNewPrimaryLocaleItem = true;
                    }
                    if (value != null)
                    {
                        localeItem.Value.FromObject(value);

                        if (isNewPrimaryLocaleItem || !primaryLocaleItem.IsInitialized())
                        {
                            primaryLocaleItem.Value.FromObject(value);
                            localeItem.PrimaryHoldsTranslation = bPrimaryHoldsTranslation;
                        }
                        else if (primaryLocaleItem.Value.CompareTo(value) != 0 && !localeItem.IsEmpty())
                        {
                            localeItem.PrimaryHoldsTranslation = false;
                            localeItem.RequiresTranslation = false;
                        }
                    }
                }

                if (!isPrimaryLocaleItem && localeItem.IsEmpty())
                    localeItem.PrimaryHoldsTranslation = true;

                return true;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return false;
            }
        }

        internal void ConsolidateListItems()
        {
            ConsolidateListItems(GetKeys(), true);
        }
        internal void ConsolidateListItems(List<K> masterList)
        {
            ConsolidateListItems(masterList, true);
        }

        private void ConsolidateListItems(List<K> masterList, bool propogateChangesToSiblings)
        {
            try
            {

                // Add new items
                foreach (K key in masterList)
                {
                    if (!Contains(key))
                        Add(key, Create(key));
                }

                {
                    // Delete old items
                    List<K> keysToDelete = new List<K>();
                    foreach (KeyValuePair<K, aaLocaleItemSingleValue<aaGenericBase>> kvp in m_values)
                    {
                        if (!masterList.Contains(kvp.Key))
                            keysToDelete.Add(kvp.Key);
                    }
                    foreach (K key in keysToDelete)
                    {
                        Remove(key);
                    }
                }

                if (propogateChangesToSiblings)
                {
                    aaLocalizedElementLocale master_localizedElementLocale = this.m_parent as aaLocalizedElementLocale;
                    if (master_localizedElementLocale == null)
                        return;


                    List<aaGenericBase> linkedLocaleItems = master_localizedElementLocale.GetTranslationsOfType(this);
                    if (linkedLocaleItems != null)
                    {
                        foreach (aaLocaleItemMultiValue<K, Kt, Ks> linkedLocaleItem in linkedLocaleItems)
                        {
                            if (linkedLocaleItem == this)
                                continue;

                            linkedLocaleItem.ConsolidateListItems(masterList, false);
                        }
                        linkedLocaleItems.Clear();
                        linkedLocaleItems = null;
                    }


                }
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        internal virtual bool AttachElementFont(K key) { return false; }
        internal virtual bool IsFontOnlyTranslation(K key) { return false; }
        internal virtual bool IsValidForExport(K key) { return true; }
        internal virtual bool IsDataValidForExport(K key, object primaryLocaleValue, object secondaryLocaleValue) { return true; }

        public virtual bool HasAssociatedFont(string key) { return true; }

        internal virtual string CreateName(K key) { return key.ToString(); }
        internal virtual string CreateFriendlyName(K key) { return key.ToString(); }
        internal virtual string GetPrimaryTranslationFromCurrent(K key) { return string.Empty; }

        public virtual int ExportLocalizedXML(XmlWriter writer
            , bool bDeltaStrings
            , string visualElementName
            , int visualElementId
            , string strInternalVisualElementName
            , int nInternalVisualElementId)
        {
            if (writer == null)
                return 0;

            int nodeCount = 0;

            Ks primaryLocaleValue = default(Ks);
            Ks secondaryLocaleValue = default(Ks);
            try
            {
                int primaryLCID = this.PrimaryLCID;		// Primary	<= m_primaryLCID
                int secondaryLCID = this.LCID;				// Secondary<= m_LCID
                aaLocaleItemMultiValue<K, Kt, Ks> primaryLocaleItem = this.PrimaryLocale.SiblingFind(HierarchicalName) as aaLocaleItemMultiValue<K, Kt, Ks>;
                aaLocaleItemSingleValue<aaGenericBase> primaryLocaleItemValueHolder = null;
                primaryLocaleValue = new Ks();
                secondaryLocaleValue = new Ks();

                foreach (KeyValuePair<K, aaLocaleItemSingleValue<aaGenericBase>> kvp in m_values)
                {
                    if (this.IsValidForExport(kvp.Key))
                    {
                        kvp.Value.FriendlyName = this.CreateFriendlyName(kvp.Key);
                        if (kvp.Value.FriendlyName == String.Empty)
                        {
                            if (primaryLocaleItem != null)
                                kvp.Value.FriendlyName = primaryLocaleItem.CreateFriendlyName(kvp.Key);
                        }

                        string primaryString = String.Empty;
                        string secondaryString = String.Empty;
                        aaFontType primaryFont = null;
                        aaFontType secondaryFont = null;
                        bool isFontOnlyTranslation = false;
                        if (primaryLocaleItem != null)
                        {
                            primaryLocaleItemValueHolder = primaryLocaleItem[kvp.Key];
                            isFontOnlyTranslation = primaryLocaleItem.IsFontOnlyTranslation(kvp.Key);
                        }

                        if (isFontOnlyTranslation || primaryLocaleItem != null && primaryLocaleItem.AttachElementFont(kvp.Key))
                        {
                            primaryFont = primaryLocaleItem.GetElementFont();
                            secondaryFont = this.GetElementFont();
                        }

                        if (isFontOnlyTranslation)
                            primaryString = "Only translate font";
                        else if (primaryLocaleItemValueHolder != null)
                            primaryString = primaryLocaleItemValueHolder.ToString();

                        if (primaryString == String.Empty)
                            primaryString = GetPrimaryTranslationFromCurrent(kvp.Key);

                        if (!bDeltaStrings || kvp.Value.RequiresTranslation)
                        {
                            if (isFontOnlyTranslation)
                                secondaryString = "Do not edit";
                            else if (!kvp.Value.PrimaryHoldsTranslation)
                                secondaryString = kvp.Value.ToString();
                            else
                                secondaryString = String.Empty;

                            if (this.IsDataValidForExport(kvp.Key, primaryString, secondaryString))
                                if (CreateTranslatedXMLNode(
                                    writer
                                    , primaryLCID
                                    , secondaryLCID
                                    , primaryString
                                    , secondaryString
                                    , primaryFont
                                    , secondaryFont
                                    , kvp.Value.FriendlyHierarchicalName
                                    , kvp.Value.HierarchicalName
                                    , visualElementName
                                    , visualElementId
                                    , strInternalVisualElementName
                                    , nInternalVisualElementId))
                                    nodeCount++;
                        }

                        if (primaryFont != null)
                        {
                            primaryFont.Dispose();
                            primaryFont = null;
                        }
                        if (secondaryFont != null)
                        {
                            secondaryFont.Dispose();
                            secondaryFont = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
            finally
            {
                if (primaryLocaleValue != null)
                {
                    primaryLocaleValue.Dispose();
                    primaryLocaleValue = default(Ks);
                }
                if (secondaryLocaleValue != null)
                {
                    secondaryLocaleValue.Dispose();
                    secondaryLocaleValue = default(Ks);
                }
            }

            return nodeCount;
        }
        private bool CreateTranslatedXMLNode(XmlWriter writer, int primaryLCID, int translatedLCID
            , string primaryString, string translatedString, aaFontType primaryFont, aaFontType translatedFont
            , string contextString, string phraseID
            , string visualElementName
            , int visualElementId
            , string strInternalVisualElementName
            , int nInternalVisualElementId)
        {
            // We need everything to export properly
            if (writer == null || primaryLCID == 0 || translatedLCID == 0 || phraseID == string.Empty || contextString == string.Empty)
                return false;

            try
            {
                string defaultString = " ";
                int defaultSize = 0;
                writer.WriteStartElement("PhraseItem");

                writer.WriteStartAttribute("Phrase");
                writer.WriteValue(primaryString);
                writer.WriteEndAttribute();

                writer.WriteStartElement("Translation");
                if (String.IsNullOrEmpty(translatedString))
                    writer.WriteValue(defaultString);
                else
                    writer.WriteValue(translatedString);
                writer.WriteEndElement();

                // The translation font.
                if (translatedFont != null && !translatedFont.IsEmpty())
                {
                    writer.WriteStartElement("TranslatedFontName");
                    writer.WriteValue(translatedFont.Value.Name);
                    writer.WriteEndElement();

                    writer.WriteStartElement("TranslatedFontProperty");
                    writer.WriteValue(CreateTranslatedFontPropString(translatedFont));
                    writer.WriteEndElement();

                    writer.WriteStartElement("TranslatedFontSize");
                    int size = (int)Math.Round((double)(translatedFont.Value.Size));
                    writer.WriteValue(size);
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("TranslatedFontName");
                    writer.WriteValue(defaultString);
                    writer.WriteEndElement();

                    writer.WriteStartElement("TranslatedFontProperty");
                    writer.WriteValue(defaultString);
                    writer.WriteEndElement();

                    writer.WriteStartElement("TranslatedFontSize");
                    writer.WriteValue(defaultSize);
                    writer.WriteEndElement();
                }

                // The original font.
                if (primaryFont != null && !primaryFont.IsEmpty())
                {
                    writer.WriteStartElement("BaseFontName");
                    writer.WriteValue(primaryFont.Value.Name);
                    writer.WriteEndElement();

                    writer.WriteStartElement("BaseFontProperty");
                    writer.WriteValue(CreateTranslatedFontPropString(primaryFont));
                    writer.WriteEndElement();

                    writer.WriteStartElement("BaseFontSize");
                    int size = (int)Math.Round((double)(primaryFont.Value.Size));
                    writer.WriteValue(size);
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("BaseFontName");
                    writer.WriteValue(defaultString);
                    writer.WriteEndElement();

                    writer.WriteStartElement("BaseFontProperty");
                    writer.WriteValue(defaultString);
                    writer.WriteEndElement();

                    writer.WriteStartElement("BaseFontSize");
                    writer.WriteValue(defaultSize);
                    writer.WriteEndElement();
                }

                // Strip away extra ';' and locales
                writer.WriteStartElement("Context");
                string temp = ';' + aaLocaleManager.GetShortLanguageNameFromID(translatedLCID);
                contextString = contextString.Replace(temp, "");

				contextString = visualElementName + ":" + contextString;
                writer.WriteValue(contextString);
                writer.WriteEndElement();

                writer.WriteStartElement("PhraseID");
                temp = ';' + translatedLCID.ToString();
                phraseID = phraseID.Replace(temp, "");

                if ((nInternalVisualElementId != -1) && (strInternalVisualElementName != String.Empty))
                    phraseID = visualElementId + "." + nInternalVisualElementId + ":" + phraseID;
                else
			        phraseID = visualElementId + ":" + phraseID;

                writer.WriteValue(phraseID);
                writer.WriteEndElement();

                writer.WriteStartElement("LanguageID");
                writer.WriteValue(primaryLCID);
                writer.WriteEndElement();

                writer.WriteStartElement("ForeignLanguageID");
                writer.WriteValue(translatedLCID);
                writer.WriteEndElement();

                writer.WriteEndElement();
                return true;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return false;
            }
        }

        protected string CreateTranslatedFontPropString(aaFontType fontType)
        {
            if (fontType == null || fontType.IsEmpty())
                return String.Empty;

            string strValue = String.Empty;
            try
            {
                if (fontType.Value.Bold)
                    strValue += aaLocaleItemMultiValue<K, Kt, Ks>.XMLValue_Font_Property_Bold;
                if (fontType.Value.Italic)
                    strValue += aaLocaleItemMultiValue<K, Kt, Ks>.XMLValue_Font_Property_Italic;
                if (fontType.Value.Underline)
                    strValue += aaLocaleItemMultiValue<K, Kt, Ks>.XMLValue_Font_Property_Underline;
                if (fontType.Value.Strikeout)
                    strValue += aaLocaleItemMultiValue<K, Kt, Ks>.XMLValue_font_Property_Strikeout;

                return strValue;
            }
            catch (Exception ex)
            {
                ElleLix.Diagnostics.Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                return String.Empty;
            }
        }




    }
}
