using System;
using System.Collections;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// class to undo and redo tag substitution command
    /// </summary>
    internal class aaTagSubstCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// default constructor
        /// </summary>
        internal aaTagSubstCommand(aaReferenceList ReferenceList, aaGraphicContainer parentcontainer, string description)
            : base(description)
        {
            // The list is held, not copied; this command disposes it in Dispose, so the caller
            // must not dispose it too.
            m_ReferenceList = ReferenceList;
            m_container = parentcontainer;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~aaTagSubstCommand()
        {
            // Reaching the finalizer means Dispose was never called; only a log entry is written.
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            if (m_ReferenceList != null)
            {
                // The reference list is owned by this command, including the reverse list it hands
                // to the next command.
                m_ReferenceList.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Do the undo, which would redo the changes
        /// </summary>
        /// <param name="pUndoManager">The undo manager</param>
        /// <returns>true on success</returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            try
            {
                if (this.m_ReferenceList != null)
                {
                    // Swaps old and new strings on every struct and stages the substitution on
                    // each expression before anything is committed below.
                    AddStringToList();
                    // Each value is one aaReferenceStruct; the table is rebuilt as the reverse
                    // list, keyed by ReferenceName.
                    Hashtable refstructlist = m_ReferenceList.GetReferenceList();
                    Hashtable reversereference = new Hashtable();

                    aaReferenceList ReverseList = new aaReferenceList();
                    // Errors in scripts are counted apart from other expressions so the container
                    // can report them separately.
                    int errorcount = 0;
                    int scriptcount = 0;
                    if (refstructlist != null)
                    {
                        IDictionaryEnumerator structenumerator = refstructlist.GetEnumerator();

                        //check if there is any exceptions here. 
                        aaTagSubstErrorList errorlist = new aaTagSubstErrorList();
                        
                        while (structenumerator.MoveNext())
                        {
                            ArrayList errorStructList = new ArrayList();                            
                            aaReferenceStruct refstruct = (aaReferenceStruct)structenumerator.Value;

                            //commit WKCC Here
                            this.CommitWKCCSubstitution(refstruct, errorlist);

                            foreach (aaExpression item in refstruct.ObjectCallingList)
                            {
                                //error if the substitution can not be committed
                                if(!(item is WKCCExpression) && item.SubstitutionListCount > 0 && !item.CommitReferenceSubstitution(errorlist))
                                {
                                    errorStructList.Add(item);
                                    if (item is aaScript)
                                    {
                                        scriptcount++;
                                    }
                                    else
                                    {
                                        errorcount++;
                                    }
                                }                                
                            }
                            // Remove the ref struct which has error
                            if (errorStructList.Count > 0)
                            {
                                // Failed expressions are removed after the foreach, since removing
                                // them inside it would invalidate the enumerator.
                                for(int i=0; i < errorStructList.Count; i++)
                                {
                                    refstruct.ObjectCallingList.Remove(errorStructList[i]);
                                }
                            }
                            
                            // This copy still holds the strings as the list had them; swapped, it is
                            // the opposite step, which the reverse command applies.
                            string temp = refstruct.NewString;
                            refstruct.NewString = refstruct.OldString;
                            refstruct.OldString = temp;

                            // Hashtable.Add throws on a duplicate ReferenceName; that exception is
                            // caught below and Do returns false.
                            reversereference.Add(refstruct.ReferenceName, refstruct);
                        }
                        ReverseList.Referencelist = reversereference;

                        //Show error list if it is not empty.
                        if (errorcount > 0 || scriptcount > 0)
                        {
                            if (m_container != null)
                            {
                                // Reported only when at least one commit failed; WKCC commit
                                // failures reach the error list but are not counted here.
                                m_container.notifyTagSubstError(errorcount, scriptcount, errorlist.getFormatMessage());
                            }
                        }
                        if(errorlist != null)
                        {
                            errorlist.Dispose();
                        }
                    }

                    if (pUndoManager != null)
                    {
                        // The reverse list passes to the new command, which disposes it; if the
                        // manager rejects the command it is disposed at once.
                        aaTagSubstCommand command =  new aaTagSubstCommand(ReverseList, m_container, m_description);
                        
                        if (command != null)
                            if (!pUndoManager.Add(command))
                            {
                                command.Dispose();
                            }
                        command = null;


                    }
                    else
                    {
                        // With no undo manager no command takes the reverse list, so it is
                        // disposed here.
                        ReverseList.Dispose();
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, including a partial commit, is logged and reported as false rather
                // than thrown.
                Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName,e.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Commit WKCC Substitution, which will update the index to the list
        /// </summary>
        /// <param name="refstruct">The struct which contains the objects reference this specific TagName/AttributeName</param>
        /// <param name="errorlist">The list receiving substitution errors</param>
        internal void CommitWKCCSubstitution(aaReferenceStruct refstruct, aaTagSubstErrorList errorlist)
        {
            // WKCList maps each embedded control to indices into the expression list it returns;
            // indices out of range are skipped.
            if (refstruct.WKCList != null && refstruct.WKCList.Count > 0)
            {
                foreach (aaGraphicElement item in refstruct.WKCList.Keys)
                {
                    System.Collections.Generic.List<int> list = refstruct.WKCList[item];
                    if (list != null && list.Count > 0)
                    {
                        aaEmbeddedClientControl embeddedClientControl = item as aaEmbeddedClientControl;
                        if (embeddedClientControl != null)
                        {
                            System.Collections.Generic.List<IExpression> wkccExpressionList = embeddedClientControl.GetIExpressionFromWKCC();
                            if (wkccExpressionList != null && wkccExpressionList.Count > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    int index = list[i];                                
                                    if (index >= 0 && index < wkccExpressionList.Count)
                                    {
                                        aaExpression expression = wkccExpressionList[index] as aaExpression;
                                        if (expression != null)
                                        {
                                            //Update reference
                                            expression.CommitReferenceSubstitution(errorlist);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the index for new element
        /// </summary>
        /// <param name="newElement">New graphic Element</param>
        internal void UpdateReplacementObjectList(aaGraphicElement newElement)
        {
            //need replace all the calling list from the old element to the new element
            if (this.m_ReferenceList != null && newElement != null)
            {
                //here we need change the WKCList, because the new element is differnet with the old one
                aaReferenceList newElementReferenceList = new aaReferenceList();
                // Collects the references configured on the replacement element so its expressions
                // can take the place of the old element's.
                newElementReferenceList.RequestType = TextSubstitutionRequestType.Tag;
                newElement.GetConfiguredReferences(ref newElementReferenceList);
                
                string newElementName = newElement.HierarchicalName;

                // Loop for reference list 
                foreach (aaReferenceStruct refStruct in this.m_ReferenceList.Referencelist.Values)
                {
                    // Second loop Avaliable struct 
                    foreach (aaReferenceStruct refStructTemp in newElementReferenceList.Referencelist.Values)
                    {
                        //only replace the one with the same old string name as new string name
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(refStruct.NewString, refStructTemp.ReferenceName, System.Globalization.CompareOptions.IgnoreCase) == 0)
                        {
                            //Replace the list object name with the old string name
                            ArrayList temparray = new ArrayList();
                            foreach (aaExpression item in refStruct.ObjectCallingList)
                            {
                                // Matching is by hierarchical name, ignoring case under the
                                // current culture; expressions owned by other elements are kept.
                                if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(newElementName, item.OwningElementName, System.Globalization.CompareOptions.IgnoreCase) != 0)
                                {
                                    temparray.Add(item);                                   
                                }
                            }

                            //Clear whole thing
                            refStruct.ObjectCallingList.Clear();
                            foreach (aaExpression exp in temparray)
                            {
                                refStruct.ObjectCallingList.Add(exp);
                            }
                            // The new element's expressions for this reference are appended after
                            // the kept ones.
                            foreach (aaExpression exp in refStructTemp.ObjectCallingList)
                            {
                                refStruct.ObjectCallingList.Add(exp);
                            }
                        }
                    }
                }
                // Only the expressions are carried over; the temporary list itself is disposed.
                newElementReferenceList.Dispose();
            }
        }

        /// <summary>
        /// Add old string to the list
        /// </summary>
        internal void AddStringToList()
        {
            if (m_ReferenceList != null)
            {
                Hashtable refstructlist = m_ReferenceList.GetReferenceList();

                if (refstructlist != null)
                {
                    // Loop for this struct
                    IDictionaryEnumerator structenumerator = refstructlist.GetEnumerator();
                    while (structenumerator.MoveNext())
                    {
                        aaReferenceStruct refStruct = (aaReferenceStruct)structenumerator.Value;
                        // aaReferenceStruct is a value type: this swaps and stages a copy, and
                        // the list keeps its entry as it was.
                        string temp = refStruct.NewString;
                        refStruct.NewString = refStruct.OldString;
                        refStruct.OldString = temp;

                        // Loop for Expressions
                        foreach (aaExpression item in refStruct.ObjectCallingList)
                        {
                            if (!(item is WKCCExpression))
                            {
                                // Stages the new string without committing; Do commits afterwards
                                // and collects any errors.
                                item.SubstituteReferenceWithoutCommit(refStruct);
                            }
                        }
                        // Embedded-control expressions are staged through their index list instead
                        // of the calling list.
                        this.SubstituteWKCC(refStruct);
                    }
                }
            }
        }

        /// <summary>
        /// Add old string to the list under WKCC
        /// </summary>
        internal void SubstituteWKCC(aaReferenceStruct refstruct)
        {
            if (refstruct.WKCList != null && refstruct.WKCList.Count > 0)
            {                
                foreach (aaGraphicElement item in refstruct.WKCList.Keys)
                {
                    System.Collections.Generic.List<int> list = refstruct.WKCList[item];
                    if (list != null && list.Count > 0)
                    {
                        aaEmbeddedClientControl embeddedClientControl = item as aaEmbeddedClientControl;
                        if (embeddedClientControl != null)
                        {
                            System.Collections.Generic.List<IExpression> wkccExpressionList = embeddedClientControl.GetIExpressionFromWKCC();
                            if (wkccExpressionList != null && wkccExpressionList.Count > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    int index = list[i];                                
                                    if (index >= 0 && index < wkccExpressionList.Count)
                                    {
                                        aaExpression expression = wkccExpressionList[index] as aaExpression;
                                        if (expression != null)
                                        {
                                            // Update reference
                                            expression.SubstituteReferenceWithoutCommit(refstruct);
                                        }
                                    }
                                }
                            }
                        }
                    }                
                }
            }        
        }

        # region member variables

        /// <summary>
        /// the internal reference list with undo and redo info
        /// </summary>
        private aaReferenceList m_ReferenceList;

        /// <summary>
        /// the graphiccontainer want to receive the error
        /// </summary>
        private aaGraphicContainer m_container;

        #endregion member variables
    }
}
