using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Schema;

using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibraryPublic;

using ElleLix.Visualization.GraphicLibrary.CommonControls;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Summary description for aaGraphicContainer.
    /// </summary>
    public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, IDisposable
    {
    	#region HierarchicalName 
    
        /// <summary>
        /// Gets the element by hierarchical id, with a flag if the ID are affected by duplicate ID
        /// </summary>
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public aaGraphicElement GetElementbyOldHierarchicalID(string id, ref bool affectedByDuplicateID)
        {
            
            aaGraphicElement resultElement = null;
            
            // Tokens are separated by "."
            string [] identifiers = id.Split('.');
            // The first dotted part is a child container ID in this container; the rest of the
            // path is resolved inside that child. For "3.7.12", 3 is found here and "7.12" is
            // searched in it.
            if (identifiers.Length > 1) 
            {
                // Int32.Parse throws on a non-numeric part; a part that is not a container gives
                // null.
                aaGraphicContainer targetGroup = GetElementByOldID(Int32.Parse(identifiers[0]), ref affectedByDuplicateID) as aaGraphicContainer;
                if (targetGroup != null) 
                {
                    resultElement = targetGroup.GetElementbyOldHierarchicalID(id.Substring(id.IndexOf(".")+1), ref affectedByDuplicateID);
                }
            }
            else // just one token
            {
                resultElement = GetElementByOldID(Int32.Parse(id), ref affectedByDuplicateID);
            }
            return resultElement;
        }

        /// <summary>
        /// Gets the element with the given internal OLD element id. 
        /// </summary>
        /// <param name="nID">Internal element id.</param>
        /// <returns>aaGraphicElement</returns>
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public aaGraphicElement GetElementByOldID(int nID, ref bool affectedByDuplicateID)
        {
            if (m_graphicElementList == null)
            {
                ElleLix.Diagnostics.Logger.LogError("Error: The graphic element list is null for the container: " + HierarchicalName);
                return null;
            }

            foreach (aaGraphicElement graphicElement in m_graphicElementList)
            {
                // GetElementByOldID() doesn't seem to be consulting the fixup table. This matters for DupID symbols.
                // Check to see if old id has been fixed up to new id.
                if ( (graphicElement.ElementID == nID) || 
                    ( (graphicElement.m_duplicateIDFixup_OLD_ElementID > 0) && (graphicElement.m_duplicateIDFixup_OLD_ElementID == nID)))
                {
                    // Flags in the event the element belongs to a subsytem/symbol with duplicate ids
                    // This flag is used to signal the caller that the object is affected by duplicate id and the ids need to
                    // be taken from target attribute
                    if ( (graphicElement.m_duplicateIDFixup_NEW_ElementID > 0 ) && 
                         ( graphicElement.ElementID != graphicElement.m_duplicateIDFixup_NEW_ElementID ) )
                    {
                        affectedByDuplicateID = true;
                    }
                    return graphicElement;
                }

                // Only groups are searched recursively, and paths are skipped even though they are
                // groups; the search is depth-first and the first match wins.
                if (graphicElement is aaGroup &&     // is agroup and 
                    !(graphicElement is aaPath)) {   // not a path (paths contain group but we do not want to search in paths)
                    aaGroup targetGroup = graphicElement as aaGroup;
                    if (targetGroup !=null) 
                    {
                        aaGraphicElement foundInGroup = targetGroup.GetElementByOldID(nID, ref affectedByDuplicateID);
                        if (foundInGroup != null)
                            return foundInGroup;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the element with the given internal element id. 
        /// </summary>
        /// <param name="nID">Internal element id.</param>
        /// <returns>aaGraphicElement</returns>
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public aaGraphicElement GetElementByID(int nID)
        {
            if (m_graphicElementList == null)
            {
                ElleLix.Diagnostics.Logger.LogError("Error: The graphic element list is null for the container: " + HierarchicalName);
                return null;
            }

            foreach (aaGraphicElement graphicElement in m_graphicElementList)
            {
            	// Check to see if the id matches an id that has been fixed up to a new id.
                if ( (graphicElement.ElementID == nID) || 
                    ( (graphicElement.m_duplicateIDFixup_NEW_ElementID > 0) && (graphicElement.m_duplicateIDFixup_NEW_ElementID == nID)) )

                {
                    return graphicElement;
                }
                
                if (graphicElement is aaGroup && 	// is a group and
                    !(graphicElement is aaPath)	    // not a path (paths contain group but we do not want to search in paths)
                    ) {
                    aaGroup targetGroup = graphicElement as aaGroup;
                    if (targetGroup !=null) 
                    {
                        aaGraphicElement foundInGroup = targetGroup.GetElementByID(nID);
                        if (foundInGroup != null)
                            return foundInGroup;
                    }
                }
                
            }
            return null;
        }
        #endregion HierarchicalName 

        /// <summary>
        /// Gets the element list
        /// </summary>
        /// <param name="list">List to hold the elements</param>
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public override void GetElements(List<aaGraphicElement> list)
        {
            // The list must already exist; null is ignored. The child list is assumed to be
            // non-null.
            if (list == null)
                return;

            // add self
            list.Add(this);

            // Add child elements
            foreach (aaGraphicElement ge in m_graphicElementList)
            {
                if (ge != null)
                    ge.GetElements(list);
            }

        }

        /// <summary>
        /// Gets the element list in the symbol
        /// </summary>
        /// <param name="list">List to hold the elements</param>
        /// <doc-id>Not Applicable</doc-id>
        public void GetElementsInSymbol(List<aaGraphicElement> list)
        {
            if (list == null)
                return;
            // Add child elements
            foreach (aaGraphicElement ge in m_graphicElementList)
            {
                if (ge != null)
                    ge.GetElements(list);
            }

        }

        /// <summary>
        /// Gets the element list in the container
        /// </summary>
        /// <param name="list">List to hold the elements</param>
        /// <doc-id>Not Applicable</doc-id>
        public void GetElementsInContainer(List<aaGraphicElement> list)
        {
            if (list == null)
                return;
            // add self
            list.Add(this);
            // Add child elements
            foreach (aaGraphicElement ge in m_graphicElementList)
            {
                if (ge != null)
                    ge.GetElements(list);
            }
        }

        #region Name
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal string CreateName(Type dataType)
        {
            string eleName;
            eleName = dataType.Name;
            // A leading "aa" prefix is dropped from the type name, so aaRectangle gives names like
            // Rectangle1.
            if (eleName.StartsWith("aa"))
            {
                eleName = eleName.Remove(0, 2);
            }
            return CreateName(eleName);
        }
        
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
       	internal string CreateName(string name)
        {
        	// An empty base name returns an empty name without searching.
        	if (name == string.Empty) 
            {
                return string.Empty;
            }
        	int i = 0;
            string resultName;
            // 1. Check within container
            // 2. Check within root container graphic attribute (from the consumer)
            aaGraphicContainer root = RootContainer;

            // Numbering starts at 1 and picks the first free number, so "Rectangle" gives
            // Rectangle1, or Rectangle3 when 1 and 2 are taken. A name clashes if an element in
            // this container or a custom attribute on the root already uses it.
            do
            {
                i++;
                resultName = name + i.ToString();
            } while (this[resultName] != null ||
                    (  (root != null) && root.HasGraphicAttributeMgr &&
                        root.GraphicAttributeMgr != null && root.GraphicAttributeMgr.Contains(resultName)));
            return resultName;
        }
        
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal void ValidateName(aaGraphicElement ge, string newName)
        {
            // Rule violations throw here; the bool result is never false, so it is not checked.
            IsValidName(newName);
            if (!IsUniqueName(ge, newName))
            {
                if (m_InvalidGraphicElementNameErrorMsg == null)
                    m_InvalidGraphicElementNameErrorMsg = aaGraphicLibraryResource.GetString("InvalidGraphicElementName");

                throw new ArgumentException(String.Format(m_InvalidGraphicElementNameErrorMsg, newName));
            }
        }
        
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal bool IsValidName(string name)
        {
            // 1. Has to have at least 1 letter
            // 2. Characters allowed: letters, digits, _ $ #
            // 3. Length: 1 - 373 characters long

            // Check for empty string.
            if ((name == null) || name.Length == 0)
            {
                if (m_InvalidGraphicElementNameBlankErrorMsg == null)
                    m_InvalidGraphicElementNameBlankErrorMsg = aaGraphicLibraryResource.GetString("InvalidGraphicElementNameBlank");

                throw new ArgumentException(String.Format(m_InvalidGraphicElementNameBlankErrorMsg, name));
            }

            // Check for length > max.
            if (name.Length > 373)
            {
                if (m_InvalidGraphicElementNameTooLongErrorMsg == null)
                    m_InvalidGraphicElementNameTooLongErrorMsg = aaGraphicLibraryResource.GetString("InvalidGraphicElementNameTooLong");
                    
                throw new ArgumentException(String.Format(m_InvalidGraphicElementNameTooLongErrorMsg, name));
            }

            // Check to make sure we have at least 1 letter, and that all chars are valid.
            bool bFoundLetter = false;
            int i;
            for (i = 0; i < name.Length; ++i)
            {
                // Look for at least 1 letter
                if (!bFoundLetter && Char.IsLetter(name, i))
                {
                    bFoundLetter = true;
                }

                // Validate all characters OK.
                if (!Char.IsLetterOrDigit (name, i) && name[i] != '_' && name[i] != '$' &&  name[i] != '#')
                {
                    if (m_InvalidGraphicElementNameNotAlphanumericErrorMsg == null)
                        m_InvalidGraphicElementNameNotAlphanumericErrorMsg = aaGraphicLibraryResource.GetString("InvalidGraphicElementNameNotAlphanumeric");
                    
                    throw new ArgumentException(String.Format(m_InvalidGraphicElementNameNotAlphanumericErrorMsg, name));
                }
            }

            if (!bFoundLetter)
            {
                if (m_InvalidGraphicElementNameMustContainOneLetterErrorMsg == null)
                    m_InvalidGraphicElementNameMustContainOneLetterErrorMsg = aaGraphicLibraryResource.GetString("InvalidGraphicElementNameMustContainOneLetter");
                throw new ArgumentException(String.Format(m_InvalidGraphicElementNameMustContainOneLetterErrorMsg, name));
            }

            // Check that the name doesn't match a Custom Attribute name.
            aaGraphicContainer root = RootContainer;
            if ((root != null) && root.HasGraphicAttributeMgr)
            {
                aaGraphicAttributeManager gn = root.GraphicAttributeMgr;
                if (gn != null && gn.Contains(name))
                {
                    if (m_InvalidGraphicElementNameMustNotMatchCustomProperty == null)
                        m_InvalidGraphicElementNameMustNotMatchCustomProperty = aaGraphicLibraryResource.GetString("InvalidGraphicElementNameMustNotMatchCustomProperty");
                    throw new ArgumentException(String.Format(m_InvalidGraphicElementNameMustNotMatchCustomProperty, name));
                }
            }

            return true;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal bool IsUniqueName(aaGraphicElement ge, string newName)
        {
            aaGraphicElement ele = this[newName];
            // A name already used by the same element still counts as unique, so renaming an
            // element to its current name passes.
            if (ele == ge)
                return true;
                
            if (ele != null)
                return false;

            return true;
        }

        #endregion

        #region Localization

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        [Browsable(false)]
        internal override bool HasLocalizableText
        {
            get
            {
                // Get the localizable text from animations.
                if ( (m_animations != null) && m_animations.HasLocalizableText)
                    return true;

                // Get the localizable text from custom attributes.
                if (m_graphicAttributeManager != null)
                {
                    // Ensure the attribute manager has a compiler
                    if (m_graphicAttributeManager.Compiler == null)
                        m_graphicAttributeManager.Compiler = RootContainer.ExpressionClientScriptCompiler;
                    
                    if (m_graphicAttributeManager.HasLocalizableText)
                        return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Update the element in the graphic localization cache.
        /// </summary>
        /// <param name="element">can be null to specify the whole symbol</param>
        /// <doc-id>Not Applicable</doc-id>

        public void UpdateElementInLocaleManager(aaGraphicElement element)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager != null)
            {
                localeManager.Update(element, false);
            }
        }

        /// <summary>
        /// Sets the localized text values for Container
        /// </summary>
        /// <param name="translationItem">Localization item</param>
        /// <doc-id>Not Applicable</doc-id>
        internal override void SetLocalizedContainerText(aaLocalizedElementLocale translationItem)
        {
            if (translationItem == null)
                return;

            if (m_graphicAttributeManager != null)
            {
                m_graphicAttributeManager.SetLocalizedContent(translationItem);
            }
        }

        /// <summary>
        /// Gets the localized text values for Container
        /// </summary>
        /// <param name="translationItem">Localization item</param>
        /// <doc-id>Not Applicable</doc-id>
        internal override void GetLocalizedContainerText(aaLocalizedElementLocale translationItem)
        {
            if (translationItem == null)
                return;

            // Get the localizable text from custom attributes.
            if (m_graphicAttributeManager != null)
            {
                // Ensure the attribute manager has a compiler
                if (m_graphicAttributeManager.Compiler == null)
                    m_graphicAttributeManager.Compiler = RootContainer.ExpressionClientScriptCompiler;
                
                m_graphicAttributeManager.GetLocalizedContent(translationItem);
            }
        }
        /// <summary>
        /// Set localeId for containers except for nested symbols
        /// </summary>
        /// <param name="localeID">localeID to be set</param>
        /// <doc-id>Not Applicable</doc-id>
        public void SetCurrentLocale(int localeID)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager != null)
            {
                localeManager.CurrentLCID = localeID;
            }
        }
        
        /// <summary>
        /// Export the localized elements to an ElleLix.GraphicLibrary.aaLocalizationItemStruct array list.
        /// </summary>
        /// <param name="flatLocaleItemList">A flat list of struct ElleLix.GraphicLibrary.aaLocalizationItemStruct containing all localized elements. </param>
        /// <param name="localeList">Available locale list in this container.</param>
        /// <doc-id>Not Applicable</doc-id>
        public void ExportLocalizedArrayList(ref ArrayList flatLocaleItemList, ref ArrayList localeList)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager != null)
            {
                localeManager.ExportLocalizedArrayList(ref flatLocaleItemList, ref localeList);
            }
        }

        /// <summary>
        /// Import the localized elements from an ElleLix.GraphicLibrary.aaLocalizationItemStruct array list.
        /// </summary>
        /// <param name="flatLocaleItemList">A flat list of struct ElleLix.GraphicLibrary.aaLocalizationItemStruct containing all localized elements.</param>
        /// <doc-id>Not Applicable</doc-id>
        public void ImportLocalizedArrayList(ArrayList flatLocaleItemList)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager != null)
            {
                localeManager.ImportLocalizedArrayList(flatLocaleItemList);
            }
        }


        #endregion
        
        #region Aliases

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal virtual void OnParentOwningObjectChanged(string parentOwningObject, string parentOwningObjectTagname)
        {
            // Paths are skipped when passing owning-object changes to child containers.
            foreach (aaEmbeddedContainerElement ge in m_childContainerElementList)
            {
                if (ge != null && !(ge is aaPath))
                    ge.OnParentOwningObjectChanged(parentOwningObject, parentOwningObjectTagname);
            }

            // Invoke the method on contained controls that implements IRuntimeEvents.
            if (m_controlList != null)
            {
                foreach (Control ctrl in m_controlList)
                {
                    if (ctrl is IRuntimeEvents)
                    {
                        // A control that throws is logged and skipped, so the other controls still
                        // get the notification.
                        try
                        {
                            ((IRuntimeEvents)ctrl).OnOwningObjectChange(this.OwningObjectTagname);
                        }
                        catch (Exception e)
                        {
                            Logger.LogTrace("Exception when calling IRuntimeEvents.OnOwningObjectChange() for control " + ctrl.GetType().ToString() + ". Details are -" + e);

                        }
                    }
                }
            }
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal virtual void BeginGetNewTagnameOnParentOwningObjectChange(string parentOwningObject)
        {
            foreach (aaEmbeddedContainerElement ge in m_childContainerElementList)
            {
                if (ge != null && !(ge is aaPath))
                    ge.BeginGetNewTagnameOnParentOwningObjectChange(parentOwningObject);
            }
        }
        #endregion Aliases

		#region Graphic Attribute

		/// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal override void UpdateContainerGraphicAttributeManager()
        {
            foreach (aaGraphicElement ele in m_graphicElementList)
            {
                if (ele.HasGraphicAttributeMgr)
                {
                    // Each child's attribute manager is scoped to that child itself, not to this
                    // container.
                    ele.GraphicAttributeMgr.ScopeContainer = ele;
                }
            }   
        }
		
		#endregion
		
        #region Save/Load
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public byte[] Save()
        {
            // Returns null when saving fails; the error is logged as a warning instead of being
            // thrown.
            byte[] bytes = null;
            MemoryStream ms = new MemoryStream();
            try
            {
                Save(ms);
                if (ms.CanRead)
                {
                    bytes = ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Save to byte array failed. " + ex.Message);
            }
            finally
            {
                ms.Close();
            }

            return bytes;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public bool IsChildElement(aaGraphicElement ge)
        {
            if (ge == null)
                return false;

            // Checks direct children first, then searches nested child containers recursively.
            if (m_graphicElementList != null && m_graphicElementList.Contains(ge))
                return true;

            if (m_childContainerElementList != null)
            {
                foreach (object o in m_childContainerElementList)
                {
                    aaGraphicContainer container = o as aaGraphicContainer;
                    if (container != null && container.IsChildElement(ge))
                        return true;
                }
            }

            return false;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public virtual void SwitchLocale(BinaryReader r, int localeID)
        {
            aaLocaleManager localeManager = LocaleManager;
            if (localeManager != null)
            {
                if (!localeManager.LocaleExists(localeID))
                {
                    // A locale that is not in memory yet is read from the stream; if that read
                    // fails, the current LCID stays unchanged, but translations are still applied
                    // for the requested ID.
                    if (localeManager.Load(r, localeID, aaGraphicVersion.LatestVersion))
                    {
                        localeManager.CurrentLCID = localeID;
                    }
                }
                else
                    localeManager.CurrentLCID = localeID;

                localeManager.TranslationsToElements(localeID);

            }

            // Switch locale of embedded symbol
            SwitchEmbeddedSymbolLocale(localeID);

            Invalidate();
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public void SwitchEmbeddedSymbolLocale(int localeID)
        {
            // Switch locale of embedded symbol
            foreach (aaEmbeddedContainerElement ec in m_childContainerElementList)
            {
                ec.SwitchEmbeddedSymbolLocale(localeID);
            }

            // Refresh translations for the control symbol added as a standard container element
            if (this is aaEmbeddedSymbol)
            {
                if (DesignMode == 0) // runtime
                {
                    aaReferenceList refList = new aaReferenceList();

                    // Switch text  of embedded symbol
                    if (IsTopMostSymbol)
                    {
                        refList.RequestType = TextSubstitutionRequestType.Text;
                        GetConfiguredReferences(ref refList);
                        if (refList.Count > 0)
                        {
                            foreach (aaReferenceStruct rs in refList.GetReferenceList().Values)
                            {
                                for (int i = 0; i < rs.ObjectCallingList.Count; i++)
                                {
                                    ITextElement textElement = rs.ObjectCallingList[i] as ITextElement;
                                    // Assumes every calling object in a Text reference list
                                    // implements ITextElement; any other object makes this line
                                    // throw.
                                    textElement.IsTextValueChanged = false;
                                }
                            }
                        }
                    }
                    if (m_localeManager != null) {
                        // Adds the ambient default locale to the manager when it is missing and is
                        // not already the primary locale.
                        if (m_sharedAmbientData != null && !m_localeManager.Locales.Contains(m_sharedAmbientData.DefaultLocaleId)  && m_localeManager.PrimaryLCID != m_sharedAmbientData.DefaultLocaleId) {
                            m_localeManager.AddLocale(m_sharedAmbientData.DefaultLocaleId);
                        }

                        // When the default locale differs from the primary, it becomes the primary
                        // and the switch is forced with true; otherwise a plain switch is done.
                        if (m_sharedAmbientData != null && m_sharedAmbientData.DefaultLocaleId != -1 && m_localeManager.Locales.Contains(m_sharedAmbientData.DefaultLocaleId) && m_localeManager.PrimaryLCID != m_sharedAmbientData.DefaultLocaleId) {
                            m_localeManager.PrimaryLCID = m_sharedAmbientData.DefaultLocaleId;

                            m_localeManager.SwitchLocales(localeID, true);
                        } else {
                            m_localeManager.SwitchLocales(localeID, false);
                        }
                    }

                    // refList is disposed only when no exception is thrown above.
                    refList.Dispose();
                }
                else if (this as aaEmbeddedSymbol != null)
                {
                    ((aaEmbeddedSymbol)this).SwitchCurrentLocale(localeID);
                }
            }

            // Refresh translations for the rest of the graphics elements         
            if (this.m_localeManager != null)
                this.m_localeManager.SetSubstitutionsIntoElements(localeID, true);
        }

        /// <summary>
        /// Recursively propagates the DisplayTooltip Setting to nested embedded symbol elements.
        /// </summary>
        /// <param name="p_displayTooltipSetting">the current tooltip setting of the parent container.</param>
        /// <doc-id>Not Applicable</doc-id>
        public void SetEmbeddedSymbolDisplayTooltipSetting(bool p_displayTooltipSetting)
        {
            aaEmbeddedSymbol embeddedSymbol;

            // The setting is stored only on embedded symbols; the recursion only follows direct
            // children that are embedded symbols.
            if (this is aaEmbeddedSymbol)
            {
                embeddedSymbol = this as aaEmbeddedSymbol;
                if (embeddedSymbol != null)
                {
                    embeddedSymbol.m_displayTooltip = p_displayTooltipSetting;
                }
            }

            foreach (aaGraphicElement element in m_graphicElementList)
            {
                if (element is aaEmbeddedSymbol)
                {
                    embeddedSymbol = element as aaEmbeddedSymbol;
                    embeddedSymbol.SetEmbeddedSymbolDisplayTooltipSetting(p_displayTooltipSetting);
                }
            }
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public virtual void LoadLocale(BinaryReader r, uint graphicVersion)
        {

            bool hasLocalizationSection = false;

            try
            {
                // A stream that ends before this flag counts as having no localization section
                // instead of failing the load.
                hasLocalizationSection = r.ReadBoolean();
            }
            catch (EndOfStreamException)
            {
                // This is to handle legacy graphic where file ends at the end of the attribute section. v10.1 or prior
                hasLocalizationSection = false;
            }

            // A missing localization flag, or a version below 121, means there is no locale
            // section to read; locales are built from the elements already loaded instead.
            if (!hasLocalizationSection || graphicVersion < 121)
            {
                // This is a legacy symbol. Populate the elements position and size into the base layer.
                // English text element is created at aaGraphicElement.Load.
                if (m_sharedAmbientData != null)
                {
                    // Used as the primary locale when the shared data gives none; a current locale
                    // of -1 or less falls back to the primary.
                    int defaultLocaleId = 1033;

                    int currentLocaleId = -1;
                    if (m_sharedAmbientData.DefaultLocaleId > 0)
                        defaultLocaleId = m_sharedAmbientData.DefaultLocaleId;
                    if (m_sharedAmbientData.CurrentLocaleId > 0)
                        currentLocaleId = m_sharedAmbientData.CurrentLocaleId;

                    if (-1 == currentLocaleId)
                        currentLocaleId = defaultLocaleId;

                    if (m_localeManager != null)
                    {
                        m_localeManager.PrimaryLCID = defaultLocaleId;
                        m_localeManager.CurrentLCID = currentLocaleId;

                        //Fix duplicate ID on saved unsaved composite
                        aaDuplicateIDFixupHelper.FixDuplicateIDAndLastUsedID(this); 

                        m_localeManager.MapElementsToTranslations();
                        m_localeManager.ElementsToTranslations();

						m_localeManager.UpdateConfiguedLocales(m_sharedAmbientData.m_lcidList, m_sharedAmbientData.m_fontNameList);

                        // Prevent next SwitchLocales from executing
                        m_localeManager.m_lastLCID = m_localeManager.CurrentLCID;

                        m_localeManager.SwitchLocales(currentLocaleId, false);
                        // Switch locale of embedded symbol
                        SwitchEmbeddedSymbolLocale(currentLocaleId);

                        m_localeManager.SetSubstitutionsIntoElements(currentLocaleId, true);
                    }
                }

                return;
            }

            // This is a v10.2 symbol or later. Load locales from localization file.
            if (r == null)
                return;

            try
            {
                string name = VisualElementReference;
                if (name == string.Empty)
                    name = HierarchicalName;

                // Look for current locale id which is saved in attribute section.
                int currentLocale = m_localeManager.CurrentLCID;
            // The start of the locale section is remembered so the stream can be rewound after
            // reading the primary locale, or after a failed load, and read again.
            long beginPositionLocale = r.BaseStream.Position;
            if (DesignMode == 0) // runtime
            {
                // At runtime locale 0 is passed to Load; if Load leaves CurrentLCID at 0, the
                // primary locale is used afterwards.
                currentLocale = 0;
            }
            else
            {
                    if (currentLocale == 0)
                    {
                        // Get primary locale and reset the default
                        currentLocale = m_localeManager.LoadPrimaryLocaleInfo(r);
                        // reset the stream at start of localization 
                        r.BaseStream.Seek(beginPositionLocale, SeekOrigin.Begin);
                    }
                }
                m_localeManager.m_mapElementsToTranslationsComplete = false;
                // When the requested locale is gone from the file, the primary locale is loaded
                // from the same start position instead.
                if (!m_localeManager.Load(r, currentLocale, graphicVersion))
                {
                    // This is to handle the fact that the current locale that AppEngine knows has been removed.
                    m_localeManager.CurrentLCID = m_localeManager.PrimaryLCID;
                    r.BaseStream.Seek(beginPositionLocale, SeekOrigin.Begin);
                    m_localeManager.Load(r, m_localeManager.CurrentLCID, graphicVersion);
                }
                else if (m_localeManager.CurrentLCID == 0)
                {
                    m_localeManager.CurrentLCID = m_localeManager.PrimaryLCID;
                }
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory is passed on; any other load error is only logged, and the
                // container keeps whatever was loaded.
                throw;
            }
            catch (Exception ex)
            {
                string sParams = string.Format(GeneralLoadErrorMsg, ex.Message);
                Logger.LogError(this.GetType().FullName + " (Common Graphic Container): " + sParams);
            }
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public virtual void SaveLocale(BinaryWriter w)
        {
            try
            {
                if (w == null)
                    return;

                bool hasLocalizationSection = (m_localeManager != null);
                // The flag is always written first, even when false, because LoadLocale reads this
                // boolean before anything else.
                w.Write(hasLocalizationSection);

                // This is a older symbol. No localization.
                if (!hasLocalizationSection)
                {
                    return;
                }

                // Element text is copied into the translations before saving, so edits made since
                // the last sync are kept.
                m_localeManager.ElementsToTranslations();

                m_localeManager.Save(w);
            }
            catch (Exception ex)
            {
                string sParams = string.Format(GeneralSaveErrorMsg, ex.Message);
                Logger.LogError(this.GetType().FullName + " (Display): " + sParams);
            }
        }

        #endregion

        #region Drawing methods
        
        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        protected aaGraphicElement CreateGraphicElement(aaGraphicElementType elementType)
        {
            aaGraphicElement ge = null;
            switch (elementType)
            {
                case aaGraphicElementType.Rectangle:
                    ge = new aaRectangle();
                    break;
                case aaGraphicElementType.RoundRectangle:
                    ge = new aaRoundRectangle();
                    break;
                case aaGraphicElementType.Ellipse:
                    ge = new aaEllipse();
                    break;
                case aaGraphicElementType.Line:
                    ge = new aaLine();
                    break;
                case aaGraphicElementType.Text:
                    ge = new aaText();
                    break;
                case aaGraphicElementType.TextBox:
                    ge = new aaTextBox();
                    break;
                case aaGraphicElementType.Curve:
                    ge = new aaCurve();
                    break;
                case aaGraphicElementType.ClosedCurve:
                    ge = new aaClosedCurve();
                    break;
                case aaGraphicElementType.Button:
                    ge = new aaButton();
                    break;
                case aaGraphicElementType.Polygon:
                    ge = new aaPolygon();
                    break;
                case aaGraphicElementType.PolyLine:
                    ge = new aaPolyLine();
                    break;
                case aaGraphicElementType.Image:
                    ge = new aaImage();
                    break;
                case aaGraphicElementType.Arc:
                    ge = new aaArc();
                    break;
                case aaGraphicElementType.Pie:
                    ge = new aaPie();
                    break;
                case aaGraphicElementType.Chord:
                    ge = new aaChord();
                    break;
                case aaGraphicElementType.Group:
                    ge = new aaGroup();
                    // Groups and paths need DesignMode before they are sized, so it is set before
                    // Initialize.
                    ((aaGraphicContainer)ge).DesignMode = DesignMode;
                    ((aaGroup)ge).m_graphicContainerHost = this.m_graphicContainerHost;
                    break;
                case aaGraphicElementType.Path:
                    ge = new aaPath();
                    ((aaGraphicContainer)ge).DesignMode = DesignMode; // aaPath::SetSize() requires ME to set DesignMode.
                    break;
                case aaGraphicElementType.EmbeddedSymbol:
                    // An embedded symbol gets the outermost container when there is one, otherwise
                    // this container, plus this container as its parent.
                    ge = new aaEmbeddedSymbol(this.m_container == null? this : this.m_container, this);                 
                    break;
                case aaGraphicElementType.EmbeddedClientControl:
                    ge = new aaEmbeddedClientControl(this.m_graphicContainerHost);
                    break;
                case aaGraphicElementType.Status:
                    ge = new aaStatus();
                    break;
                case aaGraphicElementType.CheckBox:
                    ge = new aaCheckBox();
                    break;
                case aaGraphicElementType.Editbox:
                    ge = new aaEditBox();
                    break;
                case aaGraphicElementType.ComboBox:
                    ge = new aaComboBox();
                    break;
                case aaGraphicElementType.ListBox:
                    ge = new aaListBox();
                    break;
                case aaGraphicElementType.RadioButtonGroup:
                    ge = new aaRadioButtonGroup();
                    break;
                case aaGraphicElementType.Calendar:
                    ge = new aaCalendarControl();
                    break;
                case aaGraphicElementType.DateTimePicker:
                    ge = new aaDateTimePicker();
                    break;
                default:
                    break;
            }
            // Assign its ambient properties to the new element.
            if (ge != null)
            {
                // New elements are initialised with the outermost container and this container as
                // parent, sharing the same ambient data; an unknown type returns null.
                if (m_container == null)
                    ge.Initialize(this, this, m_sharedAmbientData, false);     
                else
                    ge.Initialize(m_container, this, m_sharedAmbientData, false);
            }
            return ge;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public Assembly LoadClientControlAssembly(String assemblyFullName)
        {
            if (m_clientControlAssemblies == null)
            {
                m_clientControlAssemblies = new Hashtable();
            }

            // Assemblies are cached by their full name, so each one is read from disk only once
            // per container.
            if (m_clientControlAssemblies.Contains(assemblyFullName))
            {
                return m_clientControlAssemblies[assemblyFullName] as Assembly;
            }
            else
            {
                Logger.LogTrace("CreateClientControl loading assembly: " + assemblyFullName);
                
                string fileName;

                // The file name is the text before the first comma plus ".dll", looked up in the
                // application startup folder; "Foo, Version=..." becomes Foo.dll.
                int firstComma = assemblyFullName.IndexOf(",");
                if (firstComma > 0)
                {
                    fileName = assemblyFullName.Substring(0, firstComma) + ".dll";
                }
                else
                {
                    fileName = assemblyFullName + ".dll";
                }

                fileName = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, fileName);
                Assembly referencedAssembly = null;
                
                // Load assembly without locking.
            	using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read))
                {
                    if (fs.CanRead)
                    {
                        BinaryReader r = new BinaryReader(fs);
                        try
                        {
                            long fsLen = r.BaseStream.Length;
                            byte[] bytes = new byte[fsLen];

                            r.BaseStream.Seek(0, SeekOrigin.Begin);
                            // Assumes one Read call fills the whole buffer and that the file fits
                            // in an int length.
                            r.Read(bytes, 0, (int)fsLen);

                            // Loading from a byte array instead of the path leaves the file
                            // unlocked once the stream is closed.
                            referencedAssembly = Assembly.Load(bytes);
                        }
                        finally
                        {
                            r.Close();
                        }
                    }
                }
				
                // A failed load is not cached, so the next call tries the file again.
                if (referencedAssembly != null)
                {
                    m_clientControlAssemblies.Add(assemblyFullName, referencedAssembly);
                }
                return referencedAssembly;
            }
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public virtual System.Drawing.PointF CalculateAnchorOffsetRatio(aaRectangleStruct rect, float x, float y)
        {
            // The ratio is measured from the rectangle centre in half-widths, so it is -1 at the
            // left or top edge and +1 at the right or bottom edge; for X=0, W=100, x=75 the ratio
            // is 0.5.
            float dx = rect.Width * 0.5f;
            float dy = rect.Height * 0.5f;
            float ox = rect.X + dx;
            float oy = rect.Y + dy;
            float ratioX = 0;
            float ratioY = 0;
            // A zero width or height gives a ratio of 0 on that axis instead of dividing by zero.
            if (dx != 0)
                ratioX = (x - ox) / dx;
            if (dy != 0)
                ratioY = (y - oy) / dy;

            return new System.Drawing.PointF(ratioX, ratioY);
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        internal void CreateAutoScaleStringFormat()
        {
            if (m_autoScaleStringFormat != null)
                return;

            // A clone is used so changing these flags does not touch the shared GenericTypographic
            // instance; the null check above makes sure it is built only once.
            m_autoScaleStringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
            m_autoScaleStringFormat.Alignment = StringAlignment.Near;
            m_autoScaleStringFormat.LineAlignment = StringAlignment.Near;
            m_autoScaleStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            m_autoScaleStringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            // Clears LineLimit and NoClip, so partly visible lines are drawn and clipped to the
            // layout box.
            m_autoScaleStringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
            m_autoScaleStringFormat.FormatFlags &= ~StringFormatFlags.NoClip;
        }

        // Load a png thumbnails to illustrate that symbol bitmap functionality is no longer support.
        private byte[] GetEmptyThumbnail()
        {
            // Returns a 2x2 PNG with only the top-left pixel filled white; the rest stays
            // transparent.
            MemoryStream ms = new MemoryStream(100);

            // Create an empty bitmap
            Bitmap bm = new Bitmap(2, 2);

            // Draw white background (ie: transparent filled in the UI).
            Graphics g = Graphics.FromImage(bm);

            byte[] bytes = null;

            try
            {
                using (SolidBrush blackBrush = new SolidBrush(Color.White))
                {
                    g.FillRectangle(blackBrush, 0, 0, 1, 1);
                }

                bm.Save(ms, ImageFormat.Png);
                bytes = ms.ToArray();
            }
            finally
            {
                ms.Close();
                bm.Dispose();
                g.Dispose();
            }

            return bytes;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public byte[] GetThumbnail()
        {
            // For Symbol elements, make the bitmap the size of all the child elements.
            Rectangle elementBounds = (this is aaSymbolGraphicContainer) ? (Rectangle)ChildVisualBounds : new Rectangle(0, 0, (int)m_baseRect.Width, (int)m_baseRect.Height);

            // Empty or oversized bounds get a 2x2 placeholder instead, because GDI cannot create
            // bitmaps beyond the size limit.
            if (elementBounds.Width < 1 || elementBounds.Height < 1 || elementBounds.Width > BITMAP_MAX_SIZE || elementBounds.Height > BITMAP_MAX_SIZE)
            {
                // Create an empty bitmap, since GDI won't let us create large bitmaps
                return GetEmptyThumbnail();
            }

            // Adds a 2-pixel margin on every side so edges and line widths at the border are not
            // clipped.
            elementBounds.Inflate(2, 2);

            aaGraphicContainer hostContainer = m_container != null ? m_container : this;
            // The flag is set on the host and cleared in finally, so a failing draw never leaves
            // it set.
            hostContainer.m_creatingThumbnail = true;
            
            // Allocate the image and wrap it in a bitmap.
            byte[] bytes = null;
            // Both sides get one extra pixel because the bounds were already inflated by 2 on each
            // side; a 50x30 element becomes 54x34 bounds and a 55x35 bitmap.
            Bitmap bm = new Bitmap(elementBounds.Width + 1, elementBounds.Height + 1);
            MemoryStream ms = new MemoryStream(100);
            try
            {
                using (Graphics g = Graphics.FromImage(bm))
                {
                    using (Matrix matrix = new Matrix())
                    {
                        // Shifts drawing so the top-left of the inflated bounds lands at pixel
                        // 0,0; symbol bounds can start at any offset, so without this part of the
                        // drawing falls outside the bitmap.
                        matrix.Translate(-elementBounds.X, -elementBounds.Y, MatrixOrder.Prepend);
                        g.Transform = matrix;
                    }

                    if (this is aaSymbolGraphicContainer)
                    {
                        using (SolidBrush b = new SolidBrush(Color.White))
                        {
                            g.FillRectangle(b, elementBounds.X, elementBounds.Y, elementBounds.Width, elementBounds.Height);
                        }
                    }
                    else
                    {
                        DrawBackground(g);
                    }

                    // Draw a graphic container onto the image.
                    // Temporarily set the MeasureStringGraphics property
                    // to be the bitmap Graphics object.  This improves performance by
                    // retrieving metrics for text rendering since metrics are cached.
                    if (m_measureStringGraphics == null)
                    {
                        // The bitmap Graphics stands in as the measuring surface only while
                        // drawing and is cleared again, because it is disposed when the using
                        // block ends.
                        m_measureStringGraphics = g;
                        Draw(g);
                        m_measureStringGraphics = null;
                    }
                    else  // Already have a Graphics object, just use that one
                        Draw(g);

                    // Small images are saved at full size; only images with a side of 100 or more
                    // are reduced to a thumbnail.
                    if (elementBounds.Width < 100 && elementBounds.Height < 100)
                    {
                        // Both Width and Height are < 100.  Convert bitmap to Png format.
                        bm.Save(ms, ImageFormat.Png);
                        bytes = ms.ToArray();
                    }
                    else
                    {
                        // Create the thumbnail of the resulting image and save it
                        int resultWidth, resultHeight;

                        // This test repeats the outer one and cannot be true here, so the sizes
                        // always come from the aspect-ratio branch below.
                        if (elementBounds.Width < 100 && elementBounds.Height < 100)
                        {
                            // Both Width and Height are < 100.  Convert bitmap to Png format.
                            resultWidth = elementBounds.Width;
                            resultHeight = elementBounds.Height;
                        }
                        else
                        {
                            // Keeps the aspect ratio with the longer side at 100 pixels and the
                            // shorter side at least 1; for 400x50 the result is 100x12, and for
                            // 50x400 it is 12x100.
                            resultWidth = elementBounds.Width > elementBounds.Height ? 100 : Math.Max(1, 100 * elementBounds.Width / elementBounds.Height);
                            resultHeight = elementBounds.Width > elementBounds.Height ? Math.Max(1, 100 * elementBounds.Height / elementBounds.Width) : 100;
                        }

                        using (Image thumbnail = bm.GetThumbnailImage(resultWidth, resultHeight, null, IntPtr.Zero))
                        {
                            thumbnail.Save(ms, ImageFormat.Png);
                            bytes = ms.ToArray();
                        }
                    }
                }
            }
            finally
            {
                hostContainer.m_creatingThumbnail = false;
                ms.Close();
                bm.Dispose();
            }
            return bytes;
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        protected internal void ValidateUniqueElementIDs(aaCompiledData compiledData, aaGraphicElement ge)
        {
            if (compiledData == null || ge == null ||compiledData.ElementIDs == null)
                return;

            // Fix for 0019593
            if (compiledData.ElementIDs.ContainsKey(ge.ElementID))
            {
                aaGraphicElement tempElement = null;
                compiledData.ElementIDs.TryGetValue(ge.ElementID, out tempElement);
                if (tempElement != null)
                {
                    string error = "Graphic elements " + ge.HierarchicalName + " and " + tempElement.HierarchicalName + " have same ids.";
                    compiledData.AddErrorString(error);
                    aaGraphicContainer container = (this.m_container == null)? this : this.m_container;
                    if (container != null)
                        error = container.m_visualElementRefernece + " - " + error;
                    Logger.LogWarning(error);
                }
            }
            else
            {
                compiledData.ElementIDs.Add(ge.ElementID, ge);
            }
        }
        #endregion

        #region Runtime Services

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public void OSCultureChanged()
        {
            aaData.OSCultureChanged();
        }

        /// <exclude>Excluded</exclude>
        /// <doc-id>Not Applicable</doc-id>
        public bool RequestShowPopup(aaShowPopupInfo popupInfo)
        {
            // Check if we already have a container host object to handle the request.
            if (m_graphicContainerHost == null)
            {
                // If this symbol is embedded in a container, the container will be the host container.
                if (ParentContainer != null)
                    m_graphicContainerHost = ParentContainer.m_graphicContainerHost;

                // Top top of the hierarchy, if there is no host, then we need to ignore the request.
                if (m_graphicContainerHost == null)
                    return false;
            }

            if (m_activePopupList == null)
                m_activePopupList = new SortedList();

            // The popup reports its status back to this container through Client.
            popupInfo.Client = this;

            // Set LocaleId
            if (this.RootContainer != null)
                popupInfo.LocaleId = this.RootContainer.LocaleID;

            if (m_multiplePopupsAllowed)
            {
                // With multiple popups allowed, a popup is reused only for the same
                // UniqueSymbolMoniker, and it is brought to the front instead of creating a new
                // one; false means no new window was shown.
                aaShowSymbolAnimationDialog popup = m_activePopupList[popupInfo.UniqueSymbolMoniker] as aaShowSymbolAnimationDialog;
                if (popup != null)
                {
                    popupInfo.Window = popup;
                    popup.BringToFront();
                    return false;
                }
                else
                {
                    // Proceed to create new Window below. Popups with different UniqueSymbolMoniker
                    // and having the SAME CriteriaKey do not reuse each other.
                }
            }
            else
            {
                // See if we have an active popup that we can reuse
                if (m_activePopupList.Count > 0 && !popupInfo.Modal)
                {
                    // Check if the existing popup on the screen is a non-modal and not for
                    // the consumer's (JobSymbolControl) own alarm info symbol.
                    // If the latter, we need to open/show another dialog.
                    aaShowSymbolAnimationDialog popup = m_activePopupList.GetByIndex(0) as aaShowSymbolAnimationDialog;
                    if (popup != null && !popup.Modal)
                    {
                        // The popup is removed and stored again under the new moniker, because
                        // SwitchPopup may give it a different symbol.
                        m_activePopupList.RemoveAt(0);
                        popupInfo.Window = popup;
                        // Changing symbol-- call switch popup
                        
                        if (popup.m_showPopupInfo != null &&
                            popup.m_showPopupInfo.UniqueSymbolMoniker == popupInfo.UniqueSymbolMoniker)
                            popup.BringToFront();
                        else
                            popup.SwitchPopup(popupInfo);
                        
                        // May have changed UniqueSymbolMonikers, so remove old hash pair
                        // and update with latest UniqueSymbolMoniker.

                        m_activePopupList[popupInfo.UniqueSymbolMoniker] = popup;
                        
                        // Skip the code below that adds new hash pair and returns true
                        // showing the new dialog display.
                        return true;
                    }
                }
            }

            // The request goes to the host when no existing popup was reused.
            return m_graphicContainerHost.RequestShowPopup(popupInfo);
        }
        #endregion Runtime Services
    }
}
