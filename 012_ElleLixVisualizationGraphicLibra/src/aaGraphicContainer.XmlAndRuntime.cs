using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using ElleLix.MessageExchange;
using ComTypes = System.Runtime.InteropServices.ComTypes;
using IConnectionPoint = System.Runtime.InteropServices.ComTypes.IConnectionPoint;
using ElleLix.Core;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.QuickScript;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, IDisposable 
    {
        #region Private and protected data members


        #endregion

        #region save and load


        /// <summary>
        /// Save the container to a given XmlDocument and an XmlNode.
        /// </summary>
        /// <param name="doc">The save destination</param>
        /// <param name="node">The save destination</param>
        /// <param name="eFormat">The save format for full save or liter weight save</param>
        public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            // A null document or node leaves the target untouched, so no partial output is
            // written.
            if (doc == null || node == null) {
                return;
            }

            // The base element's data is written before the font and children, so the output order
            // is base data, font, then the child list.
            base.Save(doc, node, eFormat);

            // FONT
            if ((eFormat & aaXMLFormat.LocalizableText) != 0) {     //only save the font at localization
                XmlElement element = doc.CreateElement(m_xmlElement_Font);
                m_font.Save(doc, element, eFormat);
                node.AppendChild(element);
            }

            // GRAPHIC ELEMENTS
            if (m_graphicElementList != null && m_graphicElementList.Count > 0) {
                XmlElement childNode = doc.CreateElement(m_xmlElement_GraphicElements);
                foreach (aaGraphicElement el in m_graphicElementList) {
                    // A child is written for a NonLocalizable or LocalizableProperties save. For a
                    // save that has only LocalizableText, a child is written only if it has
                    // localizable text, so that save holds just the children that carry text.
                    if ((eFormat & aaXMLFormat.NonLocalizable) != 0 ||
                        (eFormat & aaXMLFormat.LocalizableProperties) != 0 ||
                        ((eFormat & aaXMLFormat.LocalizableText) != 0 && el.HasLocalizableText)) {
                        el.Save(doc, childNode, eFormat);
                    }
                }
                // The child list element is appended even when the filter skipped every child, so
                // an empty list element can appear in a text-only save.
                node.AppendChild(childNode);
            }
        }

        /// <summary>
        /// Loads the contents from given xmlnode.
        /// </summary>
        /// <param name="node">The node to load out </param>
        /// <param name="graphicVersion">the version to load</param>
        public override void Load(XmlNode node, uint graphicVersion)
        {
            // A version of 0 loads nothing and leaves the current state as it was. Every version
            // from 1 up is read by the same routine.
            if (graphicVersion >= 1) {
                LoadLatestVersion(node, graphicVersion);
                return;
            }
        }

        /// <summary>
        /// load symbol from an XmlNode at specified graphic version
        /// </summary>
        /// <param name="node">the XmlNode to load from</param>
        /// <param name="graphicVersion">A UInt32 version of the graphic</param>
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (node == null) {
                return;
            }

            // Base data is loaded first so the element's own properties are set before the font
            // and children are rebuilt.
            base.Load(node, graphicVersion);

            XmlElement element = null;
            element = node.SelectSingleNode(m_xmlElement_Font) as XmlElement;
            if (element != null) {
                aaFont font = new aaFont();
                font.Load(element, graphicVersion);
                this.Font = font;
            }

            // Clear any loaded elements first
            if (m_graphicElementList != null) {
                // Existing children are disposed and removed before the reload, so a load replaces
                // the child list and does not append to it. This also happens when the node holds
                // no child list, which leaves the container empty.
                foreach (aaGraphicElement el in m_graphicElementList) {
                    el.Dispose();
                }
                m_graphicElementList.Clear();
            }

            element = node.SelectSingleNode(m_xmlElement_GraphicElements) as XmlElement;
            if (element != null) {
                for (int i = 0; i < element.ChildNodes.Count; i++) {
                    string name = String.Empty;

                    // Get name
                    XmlNode nameAttribute = null;
                    // A child with no name attribute keeps an empty name, which is used only in
                    // the error message.
                    nameAttribute = element.ChildNodes[i].Attributes.GetNamedItem(m_xmlAttribute_Name);
                    if (nameAttribute != null) {
                        name = nameAttribute.Value;
                    }
                    
                    aaGraphicElement ge = null;                    
                    // The XML element name must match an aaGraphicElementType value, compared
                    // case-insensitively. The parse sits outside the try block, so an unknown name
                    // throws out of Load and the remaining children are not read.
                    aaGraphicElementType type = (aaGraphicElementType)Enum.Parse(typeof(aaGraphicElementType), element.ChildNodes[i].Name, true);
                    ge = CreateGraphicElement(type);

                    // Load
                    try {
                        // Loading, geometry setup and adding are done as one step per child. A
                        // failure in any of them logs the child, disposes it and moves on, so one
                        // bad child does not stop its siblings.
                        ge.Load(element.ChildNodes[i], graphicVersion);
                        ge.InitializeCalculatedGeometry();
                        AddGraphicElement(ge, true);                        
                    } catch (Exception ex) {
                        string msg = String.Format(GeneralReadErrorMsg, name, String.Empty, ex.Message);
                        Logger.LogError(m_visualElementRefernece + " - Load failed when loading element" + msg);
                        if (ge != null) {
                            ge.Dispose();
                            ge = null;
                        }
                    }
                }
                // mark the child bounds dirty so that they are recalculated
                this.m_childVisualBoundsDirty = true;
                this.m_childBoundsDirty=true;

            }
        }

        #endregion

        #region Tag Substitution
        /// <summary>
        /// Return a list of time that needed to be substituted and that is configurated in the expression
        /// </summary>
        /// <param name="symbols">The symbols to fetch the tag substitution list</param>
        /// <returns>a list of string to be substituted for tag substitution</returns>
        public string[] GetSubstitutableStrings(aaEmbeddedSymbol[] symbols)
        {
            // Returns null, not an empty array, when there are no symbols, no substitutable
            // strings, or when an error is caught and logged.
            string[] retArray = null;
            try {
                if (symbols != null && symbols.Length > 0) {
                    aaSubstitutableStringsList stringlist = new aaSubstitutableStringsList();

                    // sum up all the substituable strings
                    foreach (aaGraphicElement s in symbols) {
                        s.GetSubstitutableStrings(stringlist);
                    }

                    if (stringlist.Count > 0) {
                        int i = 0;
                        retArray = new string[stringlist.Count];
                        // Each key appears once because the strings are gathered into a keyed
                        // list, so the result holds each distinct string once in the list's
                        // enumeration order.
                        foreach(KeyValuePair<string, aaStringSubstitutionItemList> entry in stringlist) {
                            retArray[i++] = entry.Key;
                        }
                    }
                    stringlist.Dispose();
                    stringlist = null;
                }                
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            return retArray;
        }

        /// <summary>
        /// Return a list of string that need to be substituted and that is configurated in the expression
        /// </summary>
        /// <param name="symbols">The symbols to fetch the tag substitution list.</param>
        /// <returns>a list of string to be substituted for tag substitution</returns>
        public string[] GetSubstitutableReferenceStrings(aaEmbeddedSymbol[] symbols)
        {
            // Returns null for no symbols, no references or a logged error, the same as
            // GetSubstitutableStrings.
            string[] retArray = null;
            try {
                if (symbols != null && symbols.Length > 0) {
                    aaReferenceList stringlist = new aaReferenceList();
                    // The request type Tag limits the gathered references to tag references.
                    stringlist.RequestType = TextSubstitutionRequestType.Tag;

                    // sum up all the substituable strings
                    for (int j = 0; j < symbols.Length; j++)
                    {                        
                        //check all of the reference
                        symbols[j].GetConfiguredReferences(ref  stringlist);
                    }

                    if (stringlist.Count > 0) {
                        retArray = new string[stringlist.Count];
                        int i = 0;
                        foreach (aaReferenceStruct r in stringlist.Referencelist.Values) {
                            retArray[i++] = r.OldString;
                        }
                    }
                    stringlist.Dispose();
                }
                
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            return retArray;
        }


        /// <summary>
        /// replace string to substitute
        /// </summary>
        /// <param name="symbols">symbols The symbols in which tag substitution is performed.</param>
        /// <param name="strOldStrings">The old string list to be replaced (count needs to be same as new string count)</param>
        /// <param name="strNewStrings">The new string list to replace the old (count needs to be same as old string count)</param>
        /// <param name="errorMsg">error message to be returned to the caller</param>
        /// <param name="bTransactionCommitted">Indicate whether the transaction is committed as apart of undo/redo stack</param>
        /// <returns>0 if no error, otherwise an error as described in the enum aaGraphicErrorCode code place in this function</returns>
        public int SubstituteReferenceStrings(aaEmbeddedSymbol[] symbols, string[] strOldStrings, string[] strNewStrings, out bool bTransactionCommitted, out string errorMsg)
        {
            aaGraphicErrorCode ec = aaGraphicErrorCode.eJupiterGraphicNoError;
            errorMsg = string.Empty;
            bTransactionCommitted = false;
            // strNewStrings is not checked here. It is indexed by the position of the matching old
            // string, so it must be at least as long as strOldStrings.
            if (symbols == null || strOldStrings == null) {
                return (int)aaGraphicErrorCode.eJupiterGraphicNullArgument;
            }
            try {
                aaReferenceList tempList = new aaReferenceList();   //the list of the tag to be substituted
                aaReferenceList confirmList = new aaReferenceList();  //validate success and will be applied on the expression 
                aaTagSubstErrorList errorList = new aaTagSubstErrorList();    //the list that contains failure records.
                ArrayList ToSubstituteList = new ArrayList();     //the list that lists the strings need to replaced
                bool hasError = false;  //whether there's an error.

                tempList.RequestType = TextSubstitutionRequestType.Tag;
                for (int j = 0; j < symbols.Length; j++) 
                {
                    symbols[j].GetConfiguredReferences(ref  tempList);
                }
                if (tempList.Count > 0) {
                    //populate the list to replace
                    CheckRequestedToSubstituteString(tempList, strOldStrings, strNewStrings, ref ToSubstituteList);
                }
                if (ToSubstituteList.Count > 0) {
                    //now we have the list to replace, replace them
                    AddReferenceToSubstitutionList(ToSubstituteList);
                    for (int i = 0; i < ToSubstituteList.Count; i++) {
                        //erase the substitute when there is an error
                        aaReferenceStruct referenceStruct = (aaReferenceStruct)(ToSubstituteList[i]);
                        // The clone collects only the expressions whose commit succeeded, so the
                        // undo command covers just the work that was actually applied.
                        aaReferenceStruct confirmStruct = referenceStruct.Clone();
                        foreach (aaExpression exp in referenceStruct.ObjectCallingList) {
                            if (exp.CommitReferenceSubstitution(errorList) == false) {
                                hasError = true;
                                errorMsg = errorList.getFormatMessage();
                                ec = aaGraphicErrorCode.eJupiterGraphicInvalidSyntax;
                                // The first failed commit ends both loops. Expressions after it
                                // keep their staged but uncommitted substitution.
                                break; // failed no need to try the rest
                            }
                            else {
                                confirmStruct.ObjectCallingList.Add(exp);   //one more expression is validated
                            }

                        }
                        if (confirmStruct.ObjectCallingList.Count > 0) {   //one or more objects confirmed
                            confirmList.Add(confirmStruct);
                        }
                        if (hasError) {
                            break;
                        }
                    }
                }

                //if there's one or more confirmed, create an undo entry to record the transaction
                // and if no error, commit the transaction
                if (confirmList.Count > 0) {
                    //Create the substitute command class
                    aaTagSubstCommand substCmd = new aaTagSubstCommand(confirmList, this, 
                        aaGraphicLibraryResource.GetString("TagSubstitution.UndoTransactionName"));
                
                    // When some commits succeeded and a later one failed, the command is run at
                    // once instead of being placed on the undo stack, reversing what was
                    // committed. The call then returns eJupiterGraphicInvalidSyntax with the
                    // formatted error text.
                    if (hasError) {
                        // Force failures to do an equivalent undo
                        substCmd.Do(null);
                        substCmd.Dispose();
                    }
                    else {
                        // If the undo manager rejects the command, the substitution stays applied
                        // but bTransactionCommitted stays false. The graphic is marked modified in
                        // either case.
                        if (UndoManager.Add(substCmd) == false) {
                            substCmd.Dispose();
                        }
                        else {
                            bTransactionCommitted = true;
                        }
                        IsModified = true;
                    }                   
                }
                else {
                    confirmList.Dispose();
                }
                errorList.Dispose();
                tempList.Dispose();
            }            
            catch (Exception ex) {
                // An exception returns eJupiterGraphicGeneralError. The lists created above are
                // not disposed on this path.
                errorMsg = ex.Message;
                return (int)aaGraphicErrorCode.eJupiterGraphicGeneralError;
            }

            return (int)ec;
        }

        /// <summary>
        /// Check which string can be replaced and add it to a list for persistence
        /// </summary>
        /// <param name="stringlist">The string list to check</param>
        /// <param name="strOldStrings">the list of the string to be replaced</param>
        /// <param name="strNewStrings">the list of the string to replace</param>
        /// <param name="ToSubstituteList">the list of the strings that's consistent request</param>
        internal void CheckRequestedToSubstituteString(aaReferenceList stringlist, string[] strOldStrings, string[] strNewStrings, ref ArrayList ToSubstituteList) {
            // Each reference is matched against the old strings with a case-insensitive compare in
            // the current culture. For example, "Tank1.Level" matches "TANK1.LEVEL".
            Hashtable hashtable = stringlist.GetReferenceList();
            IDictionaryEnumerator enumerator = hashtable.GetEnumerator();
            while (enumerator.MoveNext()) {
                aaReferenceStruct referenceStruct = (aaReferenceStruct)enumerator.Value;
                //look for match string
                for (int i = 0; i < strOldStrings.Length; i++) {
                    if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(strOldStrings[i], referenceStruct.OldString,System.Globalization.CompareOptions.IgnoreCase) == 0)
                    {
                        referenceStruct.NewString = strNewStrings[i];
                        ToSubstituteList.Add(referenceStruct);
                        // Only the first matching old string is used for a reference. A later
                        // duplicate old string with a different new string is ignored.
                        break;  //already found matching, so no need to go through the rest of them
                    }
                }
            }
        }

        /// <summary>
        /// Insert the reference into the dependency list without persistence
        /// </summary>
        /// <param name="list">The string list to check</param>
        internal void AddReferenceToSubstitutionList(ArrayList list) {
            // Stages every listed reference on every expression that uses it, with nothing
            // persisted. Committing is left to the caller.
            for (int i = 0; i < list.Count; i++) {
                aaReferenceStruct referenceStruct = (aaReferenceStruct)list[i];
                foreach (aaExpression exp in referenceStruct.ObjectCallingList) {
                    exp.SubstituteReferenceWithoutCommit(referenceStruct);
                }
            }
        }

        #endregion

        #region String location/substitution

        /// <summary>
        /// replace string to substitute
        /// </summary>
        /// <param name="symbols">The symbols in which string substitution is performed.</param>
        /// <param name="strOldStrings">The old string list to be replaced (count needs to be same as new string count)</param>
        /// <param name="strNewStrings">The new string list to replace the old (count needs to be same as old string count)</param>
        /// <param name="errorMsg">The error message to be returned to the caller</param>
        /// <param name="bTransactionCommitted">Indicate whether the transaction is committed as apart of undo/redo stack</param>
        /// <returns>0 if no error, otherwise an error as described in the enum aaGraphicErrorCode code place in this function</returns>
        public int SubstituteStrings(aaEmbeddedSymbol[] symbols, string[] strOldStrings, string[] strNewStrings, out bool bTransactionCommitted, out string errorMsg)
        {
            // Returns eJupiterGraphicNullArgument for null symbols or old strings. strNewStrings
            // must be at least as long as strOldStrings, since it is indexed by the matching
            // position.
            aaGraphicErrorCode ec = aaGraphicErrorCode.eJupiterGraphicNoError;
            errorMsg = string.Empty;
            bTransactionCommitted = false;
            if (symbols == null || strOldStrings == null) {
                return (int)aaGraphicErrorCode.eJupiterGraphicNullArgument;
            }
            aaStringSubstCommand substCmd  = null;
            aaSubstitutableStringsList stringlist = null;

            try {
                //Create the substitute command class
                substCmd = new aaStringSubstCommand(aaGraphicLibraryResource.GetString("StringSubstitution.UndoTransactionName"));

                // Get all the substitutable strings.
                stringlist = new aaSubstitutableStringsList();
                foreach (aaGraphicElement g in symbols) {
                    g.GetSubstitutableStrings(stringlist);
                }

                int i;
                foreach (KeyValuePair<string, aaStringSubstitutionItemList> entry in stringlist) {
                    // There is no break after a match. If the same old string appears twice, both
                    // replacements are applied in order, so the last one wins in the text.
                    for (i=0; i<strOldStrings.Length; ++i) {
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(entry.Key, strOldStrings[i], System.Globalization.CompareOptions.IgnoreCase) == 0) {
                            foreach (aaStringSubstitutionItem item in entry.Value) {
                                // Create an undo record for this substitution.
                                substCmd.AddUndoRecord(item);
                                item.BaseElementLocale.ApplyStringSubstitution(strNewStrings[i], item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                errorMsg = ex.Message;
                // Any exception, whatever its cause, is reported as eJupiterGraphicInvalidSyntax.
                // Substitutions already applied stay in place.
                ec = aaGraphicErrorCode.eJupiterGraphicInvalidSyntax;
            }
            finally {
                if (stringlist != null) {
                    stringlist.Dispose();
                    stringlist = null;
                }
                if (substCmd != null) {
                    // This step runs in finally, so substitutions made before an exception are
                    // still recorded for undo. A command with no records is disposed instead of
                    // added.
                    if (substCmd.HasUndoRecords) {
                        // When the undo manager refuses the command, the changes stay applied and
                        // only bTransactionCommitted stays false.
                        if (UndoManager.Add(substCmd) == false) {
                            substCmd.Dispose();
                        }
                        else {
                            bTransactionCommitted = true;
                        }
                        IsModified = true;
                    }
                    else {
                        substCmd.Dispose();
                    }
                }
            }
            return (int)ec;
        }

        #endregion

        #region Symbol Localization

        /// <summary>
        /// Returns a list of overridden phrase items that may be edited by the user
        /// </summary>
        /// <param name="primarylcid">the primary locale id</param>
        /// <param name="lcid">The locale ID currently loaded.</param>
        /// <param name="symbol">The symbol to fetch the overridden phrase items.</param>
        /// <returns>a list of phrase items</returns>
        public List<aaPhraseItem> GetOverridesPhraseItems(int primarylcid, int lcid, aaEmbeddedSymbol symbol)
        {
            // A null symbol gives null. A symbol without a locale manager gives an empty list. An
            // exception is logged and returns whatever list exists at that point.
            List<aaPhraseItem> phraselist = null;
            try {
                if (symbol != null) {
                    phraselist = new List<aaPhraseItem>();
                    aaLocaleManager localeManager = symbol.LocaleManager;
                    if (localeManager != null) {
                        localeManager.GetPhraseItems(primarylcid, lcid, symbol.ElementID, ref phraselist);
                    }

                }
                return phraselist;
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            return phraselist;
        }

        #endregion

        #region Event Handling

        internal void OnGraphicElementPropertyValueChanged(object graphicElement, aaPropertyName propertyName, object newValue, object oldValue) 
        {
            // Uses the enum name as the display name of the property.
            OnGraphicElementPropertyValueChanged(graphicElement, propertyName, propertyName.ToString(), newValue, oldValue);
        }
        internal void OnGraphicElementPropertyValueChanged(object graphicElement, aaPropertyName propertyName, string propertyNameString, object newValue, object oldValue) 
        {
            // While property-change events are suspended, nothing is raised and the container is
            // not marked modified.
            if (m_suspendPropertyChangeEvents) {
                return;
            }
            
            // Raise event
            if (GraphicElementPropertyValueChanging != null) {
                GraphicElementPropertyValueChanging(graphicElement, propertyName, propertyNameString, newValue, oldValue);
            }


            IsModified = true;
        }

        public void SuspendListChangeEvents()
        {
            // This is a nesting counter. Every suspend needs a matching resume before list-change
            // notification runs again.
            m_suspendListChangeEvents++;
        }

        public void ResumeListChangeEvents(bool p_dirty)
        {
            // The dirty flag is recorded even while outer suspensions are still active, so a
            // change made inside a nested suspend is not lost.
            --m_suspendListChangeEvents;
            if (p_dirty) {
                m_listDirty = true;
            }
            // Extra resumes are clamped back to zero. On the outermost resume, any pending list
            // change is raised once.
            if (m_suspendListChangeEvents <= 0) {
                m_suspendListChangeEvents = 0;
                OnGraphicElementListChanged();
            }
        }

        internal void OnGraphicElementListChanged()
        {
            if (m_suspendListChangeEvents > 0) {
                return;
            }

            // Repeated list changes are merged: the event fires only when the dirty flag is set,
            // and the flag is cleared before the handler runs.
            if (!m_listDirty) {
                return;
            }
            m_listDirty = false;

            if (GraphicElementListChanging != null) {
                GraphicElementListChanging();
            }
        }
        /// <summary>
        /// Handles animation state changes for element. Notify anyone interested change
        /// </summary>
        /// <param name="element">The element whose animation state is changed</param>
        /// <param name="newState">New animation state</param>
        public void OnGraphicElementAnimationStateChanged(aaGraphicElement element, aaAnimationsState newState)
        {
            if (GraphicElementAnimationStateChanged != null)
            {
                GraphicElementAnimationStateChanged(element, newState);
            }
            // A text box with a Name-type value display animation reformats its text to follow the
            // animation's active state. Otherwise, a previously active name display is reset to
            // Unknown and inactive.
            if (element is aaTextBox)
            {
                aaValueDisplayAnimation l_aValueDisplayAnimation = element.Animations[aaAnimationType.ValueDisplay] as aaValueDisplayAnimation;                  
                if (l_aValueDisplayAnimation != null && l_aValueDisplayAnimation.AnimationDataType == aaAnimationDataType.Name )
                {
                    ((aaTextBox)element).m_textStyleData.UpdateFomattedText(l_aValueDisplayAnimation.ValueAnimationNameType, l_aValueDisplayAnimation.IsActive);
                }
                else if (((aaTextBox)element).m_textStyleData.m_isValueDisplayNameAnimationActive)
                {
                    ((aaTextBox)element).m_textStyleData.UpdateFomattedText( aaValueAnimationNameType.Unknown, false);
                }
            }
        }
        /// <summary>
        /// Notifies the editor there is a tag substitution issue
        /// </summary>
        /// <param name="expressionerrcount">Count of the expression errors.</param>
        /// <param name="scripterrcount">Count of the script errors.</param>
        /// <param name="detailerrmsg">Text of the detailed error message.</param>
        public void notifyTagSubstError(int expressionerrcount, int scripterrcount, string detailerrmsg)
        {
            if (TagSubstErrorEvent != null)
                TagSubstErrorEvent(expressionerrcount, scripterrcount, detailerrmsg);
        }

        #endregion

        #region runtime functions

        public virtual void ContainerInitialize(IRuntimeContainerHost p_runtimeContainerHost, Guid userID, string p_userName, int scanPeriod, bool p_displayContainer) 
        {
            // Outside runtime mode only the user data and scan period are stored, and the state
            // goes straight to Initialized.
            if (DesignMode == aaDesignMode.Runtime) {
                m_displayContainer = p_displayContainer;
                m_containerState = aaContainerState.Initializing;

                // Initialize the Quality Status Info.
                m_runtimeContainerHost = p_runtimeContainerHost;
                string qualityStatusInfoXML = null;
                if (m_runtimeContainerHost != null) {
                    qualityStatusInfoXML = m_runtimeContainerHost.QualityStatusInfoXML;
                }

                GlobalQualityStatusInfo globalStatusInfo = aaGlobalGraphicData.QualityStatusInfo;
                globalStatusInfo.InitializeStatusInfoHolderList(this.m_graphicContainerHost.GetQualityStatusInfoReader(), qualityStatusInfoXML );
                // This handler is subscribed on every runtime initialization of the container.
                globalStatusInfo.OnFileChanged += new FileChangedEventHandler(globalStatusInfo_OnFileChanged);


                m_lmxInitialized = true;

                m_fastBlinkGraphicsList = new List<aaGraphicElement>();
                m_mediumBlinkGraphicsList = new List<aaGraphicElement>();
                m_slowBlinkGraphicsList = new List<aaGraphicElement>();
            }

            // Initialized is set in both modes, so the Initializing state is seen only during the
            // runtime branch above.
            m_containerState = aaContainerState.Initialized;            
            m_userID = userID;
            m_userName = p_userName;
            m_scanPeriod = scanPeriod;
        }

        void globalStatusInfo_OnFileChanged(object sender, EventArgs args)
        {
            // A change to the quality status file repaints the whole container area and flags
            // every direct child to refresh its quality status.
            aaRectangleStruct rect = BoundingRect;
            if(m_runtimeContainerHost!=null)
                m_runtimeContainerHost.InvalidateRect(ref rect);
            if (m_graphicElementList != null)
                foreach (aaGraphicElement element in m_graphicElementList)
                    element.SetQualityStatusUpdatedState();

        }


        public void RegisterPreBindObject(string owningObject)
        {
            // An empty owner name is ignored.
            if (owningObject == string.Empty) {
                return;
            }
            aaGraphicContainer root = this.RootContainer;
            if (root == null || root.DesignMode != aaDesignMode.Runtime) {
                return;
            }
            // Registrations are forwarded to the root container, so a single ordered list exists
            // per root. Nothing is recorded when there is no root or it is not in runtime mode.
            if (this != root) {
                root.RegisterPreBindObject(owningObject);
                return;
            }
            if (m_runtimePreBindObjectDictionary == null) {
                m_runtimePreBindObjectDictionary = new Dictionary<string, object>();
                m_runtimePreBindObjectList = new List<string>();
            }
            // The dictionary only removes duplicates, and its values stay null. The list keeps the
            // order of first registration.
            if (m_runtimePreBindObjectDictionary.ContainsKey(owningObject) == false) {
                m_runtimePreBindObjectList.Add(owningObject);	//the list maintains the insertion order.
                m_runtimePreBindObjectDictionary.Add(owningObject, null);
            }
        }

        public void ReleasePreBindObjectList()
        {
            aaGraphicContainer root = this.RootContainer;
            if (root == null || root.DesignMode != aaDesignMode.Runtime) {
                return;
            }
            // Release goes to the root as well. Both collections are set back to null, so the next
            // registration creates them again.
            if (this != root) {
                root.ReleasePreBindObjectList();
                return;
            }
            if (m_runtimePreBindObjectDictionary != null) {
                m_runtimePreBindObjectDictionary.Clear();
                m_runtimePreBindObjectList.Clear();
                m_runtimePreBindObjectDictionary = null;
                m_runtimePreBindObjectList = null;
            }
        }

        public virtual void ContainerStartup()
        {
            if (DesignMode == aaDesignMode.Runtime) {
                m_containerState = aaContainerState.Starting;

                // A manager this container created for itself is disposed before the shared one is
                // taken, so two such managers never exist at once.
                if (m_aaSubscriptionManager != null && m_subscriptionManagerCreatedLocally) {
                    m_aaSubscriptionManager.Dispose();
                    m_subscriptionManagerCreatedLocally = false;
                }

                // The global subscription manager is used when one exists. A private one is
                // created only as a fallback and is marked for disposal on the next startup.
                m_aaSubscriptionManager = aaGlobalGraphicData.m_subscriptionManager;
                if (m_aaSubscriptionManager == null) {
                    m_aaSubscriptionManager = new aaDataSubscriptionManager();
                    m_subscriptionManagerCreatedLocally = true;
                }
                // Don't startup on show/hide intentionally:
                Startup(m_aaSubscriptionManager, this, this);
                // Ready is set after the elements are started and before Started runs, so element
                // Started handlers see a Ready container.
                m_containerState = aaContainerState.Ready;

                Started();
                m_started = true;

                try {
                    // The ambient blink frequencies are used directly as millisecond timer
                    // intervals. A failure here is logged and leaves the container started, with
                    // no blinking.
                    this.m_SlowBlinkInterval = (int)this.m_sharedAmbientData.BlinkFreqSlow;
                    this.m_MediumBlinkInterval = (int)this.m_sharedAmbientData.BlinkFreqMedium;
                    this.m_FastBlinkInterval = (int)this.m_sharedAmbientData.BlinkFreqFast;

                    StartupBlinkTimer();
                }
                catch (Exception ex) {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }
            }

        }

        public virtual void ContainerOnShow(bool runOnShowScript) { 
            // Show runs only after startup, in runtime mode, and while not already showing. This
            // keeps OnShow from running twice for one show.
            if (m_started && DesignMode == aaDesignMode.Runtime && !m_isSymbolShowing) {
                if (m_aaSubscriptionManager != null)
                {
                    OnShow(m_aaSubscriptionManager, runOnShowScript);
                    m_isSymbolShowing = true;
                    RestartGraphicAttributes();
                }
            }
        }

        public virtual void ContainerOnHide(bool runOnHideScript) {            
            // Hide is the mirror of show: it needs a started, showing container and a subscription
            // manager.
            if (m_started && DesignMode == aaDesignMode.Runtime && m_isSymbolShowing && m_aaSubscriptionManager != null) {
                OnHide(m_aaSubscriptionManager, runOnHideScript);
                m_isSymbolShowing = false;
            }
        }

        internal void StartupBlinkTimer()
        {
            // These are Windows Forms timers, so the blink handlers run on the UI thread that owns
            // the message loop. Each interval must be above zero for the timer to accept it.
            m_FastBlinkTimer = new System.Windows.Forms.Timer();
            m_FastBlinkTimer.Tick += new EventHandler(FastBlinkEventHandler);
            m_FastBlinkTimer.Interval = m_FastBlinkInterval;
            m_FastBlinkTimer.Start();

            m_MediumBlinkTimer = new System.Windows.Forms.Timer();
            m_MediumBlinkTimer.Tick += new EventHandler(MediumBlinkEventHandler);
            m_MediumBlinkTimer.Interval = m_MediumBlinkInterval;
            m_MediumBlinkTimer.Start();

            m_SlowBlinkTimer = new System.Windows.Forms.Timer();
            m_SlowBlinkTimer.Tick += new EventHandler(SlowBlinkEventHandler);
            m_SlowBlinkTimer.Interval = m_SlowBlinkInterval;
            m_SlowBlinkTimer.Start();
        }

        internal void StopBlinkTimer()
        {
            // Each timer is checked for null, so stopping more than once, or before startup, does
            // nothing.
            if (m_FastBlinkTimer != null)
            {
                m_FastBlinkTimer.Stop();
                m_FastBlinkTimer.Tick -= new EventHandler(FastBlinkEventHandler);
                m_FastBlinkTimer.Dispose();
                m_FastBlinkTimer = null;
            }
            if (m_MediumBlinkTimer != null)
            {
                m_MediumBlinkTimer.Stop();
                m_MediumBlinkTimer.Tick -= new EventHandler(MediumBlinkEventHandler);
                m_MediumBlinkTimer.Dispose();
                m_MediumBlinkTimer = null;
            }
            if (m_SlowBlinkTimer != null)
            {
                m_SlowBlinkTimer.Stop();
                m_SlowBlinkTimer.Tick -= new EventHandler(SlowBlinkEventHandler);
                m_SlowBlinkTimer.Dispose();
                m_SlowBlinkTimer = null;
            }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer l_aaParentContainer, aaGraphicContainer l_aaOwningContainer)
        {
            try {
                m_aaSubscriptionManager = p_aaSubscriptionManager;
                base.Startup(p_aaSubscriptionManager, l_aaParentContainer, this);
                // A Path container starts only its own base data and never its children.
                if (this.Type == aaGraphicElementType.Path) {
                    return;
                }
                // We have a responsibility to make sure things has been loaded before we startup.
                // We have a procedure loading symbols, scripts will be started anyways.
                if (m_graphicElementArray == null) {
                    InitializeRuntimeElementArray();
                }

                foreach (aaGraphicElement g in m_graphicElementArray) {
                    if (g != null) {
                        g.Startup(p_aaSubscriptionManager, l_aaParentContainer, this);
                    }
                }
                m_started = true;
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void Started()
        {
            try {
                base.Started();
                aaGraphicElement f = null;
                // Since we are doing it in order
                for (int i = 0; i < this.Count; i++) {
                    f = this[i];
                    if (f != null) {
                        f.Started();
                        f = null;
                    }
                }
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            try {
                base.Shutdown(p_aaSubscriptionManager);
                // Shutdown always reaches the children, including a Path container, unlike startup
                // and show.
                if (m_graphicElementArray == null) {
                    InitializeRuntimeElementArray();
                }
                // Shutdown graphic elements attributed to 
                foreach (aaGraphicElement g in m_graphicElementArray) {
                    if (g != null) {
                        g.Shutdown(p_aaSubscriptionManager);
                    }
                }
                m_started = false;
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager, bool runOnShowScript)
        {
            try {
                base.OnShow(p_aaSubscriptionManager, runOnShowScript);
                // A Path container shows only its own base, as in startup.
                if (this.Type == aaGraphicElementType.Path) {
                    return;
                }
                if (m_graphicElementArray == null) {
                    InitializeRuntimeElementArray();
                }
                foreach (aaGraphicElement g in m_graphicElementArray) {
                    if (g != null) {
                        g.OnShow(p_aaSubscriptionManager, runOnShowScript);
                    }
                }
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager, bool runOnHideScript)
        {
            try {
                base.OnHide(p_aaSubscriptionManager, runOnHideScript);
                if (m_graphicElementArray == null) {
                    InitializeRuntimeElementArray();
                }

                // Ok then, provide each graphic element a change to hide itself.
                foreach (aaGraphicElement g in m_graphicElementArray) {
                    if (g != null) {
                        g.OnHide(p_aaSubscriptionManager, runOnHideScript);
                    }
                }

                // Release the snapshot of Gradients used by the Pipeline
                if (runOnHideScript && m_bmpGradientSnapShot != null) {
                    m_bmpGradientSnapShot.Dispose();
                    m_bmpGradientSnapShot = null;
                }
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public virtual void ContainerShutdown()
        {
            if (DesignMode == aaDesignMode.Runtime) {
                // A showing container is hidden first without its hide script, so shutdown never
                // skips OnHide.
                if (m_isSymbolShowing) {
                    ContainerOnHide(false);
                }
                m_containerState = aaContainerState.Stopping;
                // Since we are purge the non-visual graphic elements, we need to shutdown those as well.
                // Don't shutdown when are hide, because we may need them when we are show again.
                m_started = false;
                try {
                    if (m_dataChangeThread != null) {
                        // The processing flag is cleared under the mutex so the data-change thread
                        // sees a consistent value. The join then waits for that thread to leave.
                        if (m_mutexProcessData != null) {
                            m_mutexProcessData.WaitOne();
                        }

                        m_processData = false;
                        if (m_mutexProcessData != null) {
                            m_mutexProcessData.ReleaseMutex();
                        }

                        //Just in case
                        if (m_threadWorking) {
                            m_dataChangeThread.Join();
                        }

                        if (m_mutexProcessData != null) {
                            m_mutexProcessData.Close();
                            m_mutexProcessData = null;
                        }
                        m_dataChangeThread = null;
                    }
                    // Blink timers are stopped before the elements shut down, so no blink tick
                    // reaches an element that is stopping.
                    StopBlinkTimer();

                }
                catch (Exception ex) {
                    Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                }

                Shutdown(m_aaSubscriptionManager);

                //Clear up the shortcut table
                if (m_shortcutTable != null) {
                    // Each shortcut list is cleared before the table, so no element references
                    // remain through the lists.
                    for (int i = 0; i < m_shortcutTable.Count; i++) {
                        ArrayList list = m_shortcutTable.GetByIndex(i) as ArrayList;
                        if (list != null) {
                            list.Clear();
                            list = null;
                        }
                    }

                    m_shortcutTable.Clear();
                    m_shortcutTable = null;
                }
                m_containerState = aaContainerState.Stopped;

                // The state ends at Initialized, not Stopped, so the container can be started
                // again without a new initialization.
                m_containerState = aaContainerState.Initialized;
            }
        }

        /// <summary>
        /// Convert from a standard guid to a vb guid
        /// </summary>
        /// <param name="guid">the standard form</param>
        /// <returns>The VB data steucture.</returns>
        internal VBGUID GetVBGuid(Guid guid)
        {
            // Guid.ToByteArray stores the first three fields in little-endian order, and
            // BinaryReader reads little-endian. So Data1, Data2 and Data3 get the same values as
            // the guid's own groups. Together they read 4 + 2 + 2 + 8 = 16 bytes.
            byte[] data = guid.ToByteArray();
            
            System.IO.MemoryStream memStream = new System.IO.MemoryStream(data,0,data.Length);
            System.IO.BinaryReader binReader = new System.IO.BinaryReader(memStream);

            VBGUID charStruct ;
            charStruct = new VBGUID();

            charStruct.Data1 = binReader.ReadInt32();
            charStruct.Data2 = binReader.ReadInt16();
            charStruct.Data3 = binReader.ReadInt16();
            charStruct.Data4 = binReader.ReadBytes(8);

            binReader.Close();
            memStream.Close();
            binReader = null;
            memStream = null;


            return charStruct;
        }


        /// <summary>
        /// Verifies that the user's credentials are sufficient to perform a designated action.
        /// </summary>
        /// <param name="tagname">the tag name we're attempting to write to</param>
        /// <param name="attemptedvalue">the attempted value to write to the tag</param>
        /// <param name="userID">Out. The current user id.</param>
        /// <param name="verifiedUserID">Out. The user id who authorized the operation.</param>
        /// <returns>a boolean representing whether the credentials are sufficient</returns>
        internal bool GetVerifiedUserInfo(string tagname, string attemptedvalue, out Guid userID, out Guid verifiedUserID)
        {
            bool retVal = false;

            // set up default values, just in case the IRuntimeContainerHost does not support the extended interfaces
            userID = Guid.Empty;
            verifiedUserID = Guid.Empty;

            // see if this host supports the newer interfaces                        
            IRuntimeContainerHostUI runtimeContainerHostUI = m_runtimeContainerHost as IRuntimeContainerHostUI;
            if (runtimeContainerHostUI != null) {
                // The current user id is returned only when the host can validate. verifiedUserID
                // comes from the host.
                userID = m_userID;
                retVal = runtimeContainerHostUI.ValidateCurrentUser(tagname, attemptedvalue, out verifiedUserID);
            }

            return retVal;
        }

        /// <summary>
        /// Sets up guid for traversing the IDE VbaObjectModel as secured userinfo.
        /// </summary>
        /// <param name="tagname">the tag name we're attempting to write to</param>
        /// <param name="attemptedvalue">the attempted value to write to the tag</param>
        /// <param name="guid">out: the guid to be used for traversing ElleLix VbObjects</param>
        /// <returns>bool: whether the call to ValidateCurrentUser succeeded</returns>
        internal bool GetSecuredUserInfo(string tagname, string attemptedvalue, ref Guid guid)
        {
            bool retVal = false;

            // see if this host supports the newer interfaces                        
            IRuntimeContainerHostUI runtimeContainerHostUI = m_runtimeContainerHost as IRuntimeContainerHostUI;
            // The guid is left unchanged when the host lacks IRuntimeContainerHostUI, and false is
            // returned.
            if (runtimeContainerHostUI != null) {
                guid = m_userID;
                retVal = runtimeContainerHostUI.VerifyCurrentUser(tagname, attemptedvalue);
            }

            return retVal;
        }

        #endregion

        #region Status Functions

        /// <summary>
        /// Gets the status of the container recursively.
        /// </summary>
        /// <param name="p_aaErrorStatus">The error status to set.</param>
        /// <param name="p_simple">Whether this is a simple or complex check.</param>
        /// <returns>Whether the error was set due to this call.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal override bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            bool error = false;

            // Do the base first.
            error |= base.GetStatus(ref p_aaErrorStatus, p_simple);

            // Do the child elements
            try {
                aaGraphicElement el = null;
                for (int i = 0; i < this.Count; i++) {
                    el = this[i];
                    if (el != null) {
                        // Set the error
                        error |= el.GetStatus(ref p_aaErrorStatus, p_simple);
                        el = null;
                    }
                }
                if (m_graphicAttributeManager != null) {
                    // The resource text is loaded once and cached for later calls.
                    if (m_GraphicAttributeMsg == null) {
                        m_GraphicAttributeMsg = aaGraphicLibraryResource.GetString("GraphicAttribute");
                    }
                    // The graphic attribute check writes into the status, but its result is not
                    // counted in the returned flag.
                    m_graphicAttributeManager.GetStatus(ref p_aaErrorStatus, p_simple, m_hierarchicalName, this.OwningObjectTagname, m_GraphicAttributeMsg);
                }
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }

            return error;
        }


        /// <summary>
        /// Gets the expression status of the container recursively.
        /// </summary>
        /// <param name="p_aaExpressionStatus">The expression status to set.</param>
        /// <param name="p_simple">Whether this is a simple or complex check.</param>
        /// <returns>Whether any expression errors are present due to this call.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal override bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple)
        {
            bool error = false;

            // Do the base first.
            error |= base.GetExpressionStatus(ref p_aaExpressionStatus, p_simple);

            // Do the child elements
            try {
                aaGraphicElement el = null;
                for (int i = 0; i < this.Count; i++) {
                    el = this[i];
                    if (el != null) {
                        // Set the error
                        error |= el.GetExpressionStatus(ref p_aaExpressionStatus, p_simple);
                        el = null;
                    }
                }
                if (m_graphicAttributeManager != null) {
                    if (m_GraphicAttributeMsg == null) {
                        m_GraphicAttributeMsg = aaGraphicLibraryResource.GetString("GraphicAttribute");
                    }
                    // As in GetStatus, the attribute manager's result does not change the returned
                    // flag.
                    m_graphicAttributeManager.GetExpressionStatus(ref p_aaExpressionStatus, p_simple, m_hierarchicalName, this.OwningObjectTagname, m_GraphicAttributeMsg);
                }
            }
            catch (Exception ex) {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }

            return error;
        }

        #endregion

        #region Tooltips

        /// <summary>
        /// As an element (an embedded symbol), the tooltip of its element at the point, else its
        /// own.
        /// </summary>
        public override string GetTooltipText(MouseEventArgs mouseEventArgs)
        {
            string text = GetTooltipText(null, mouseEventArgs);
            return text.Length > 0 ? text : base.GetTooltipText(mouseEventArgs);
        }

        /// <summary>
        /// Gets the tooltip text at the point defined by e.X and e.Y.
        /// </summary>
        /// <param name="parentForm">The parent form.</param>
        /// <param name="e">Mouse Event Arguments that contain the X and Y coordinates.</param>
        /// <returns>The tooltip text.</returns>
        public virtual string GetTooltipText(Form parentForm, MouseEventArgs e)
        {
            aaGraphicElement topLevelElement = FindTopLevelObjectAtPoint(e.X, e.Y);

            // An element that is hidden or missing gives an empty tooltip.
            if (topLevelElement != null && topLevelElement.Visible) {
                // Does this element have direct burnt in text?
                if (topLevelElement.m_tooltipText.Length > 0) {
                    return topLevelElement.m_tooltipText;
                }
                else {
                    // Delegate responsibility down to the child, that was a container
                    return topLevelElement.GetTooltipText(e);
                }
            }

            return string.Empty;
        }

        #endregion

    }
}
