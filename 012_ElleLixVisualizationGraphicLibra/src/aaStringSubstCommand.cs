using ElleLix.Diagnostics;
using System;
using System.Collections.Generic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Define a class to store and manage undo records for StringSubst command
    /// </summary>
    public class aaStringSubstCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// Store the references to all localized items whose BaseValue is updated by a
        /// string substitution item. 
        /// The undo records will be stored in a string substitution undo list.
        /// </summary>
        private aaStringSubstitutionUndoList m_undoList;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="description">command description</param>
        public aaStringSubstCommand(string description)
            : base(description)
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~aaStringSubstCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            // The pending undo records are released here. After this, HasUndoRecords reports false
            // until a new record is added.
            if (m_undoList != null)
            {
                m_undoList.Dispose(true);
                m_undoList = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// public property - indicate there are undo records
        /// </summary>
        public bool HasUndoRecords
        {
            get
            {
                // This is false both before the first record is added and after Do has used up the
                // list.
                return ((m_undoList != null) && (m_undoList.Count > 0));
            }
        }

        /// <summary>
        /// Add an undo record for a localized element based on a string substitution item.
        /// Add 2 undo records, one for the baseValue and the other for the elementValue of 
        /// the localized element.
        /// </summary>
        /// <param name="ssItem">string substitution item</param>
        public void AddUndoRecord(aaStringSubstitutionItem ssItem)
        {
            // A null item adds nothing, and the list is not created for it.
            if (ssItem != null)
            {
                if (m_undoList == null)
                {
                    m_undoList = new aaStringSubstitutionUndoList();
                }

                // Two records are taken, one from BaseElementLocale and one from ElementLocale.
                // Undo then restores the base value and the element value together.
                aaLocalizedElement oldLocaleElement = ssItem.BaseElementLocale.LocalizedElement;
                aaLocaleManager oldLocaleElementManager = oldLocaleElement.LocaleManager;

                // Add the undo record for the BaseValue
                m_undoList.Add(oldLocaleElementManager, oldLocaleElement);

                aaLocalizedElement newLocaleElement = ssItem.ElementLocale.LocalizedElement;
                aaLocaleManager newLocaleElementManager = newLocaleElement.LocaleManager;
                
                // Add the undo record for the ElementValue
                m_undoList.Add(newLocaleElementManager, newLocaleElement);
            }
        }

        /// <summary>
        /// Add an undo record for localized element when its base value to be updated
        /// by a string substitution item.
        /// </summary>
        /// <param name="localeManager">locale manager owning the localized element</param>
        /// <param name="localizedElement">localized element</param>
        public void AddUndoRecord( aaLocaleManager localeManager 
                                 , aaLocalizedElement localizedElement)
        {
            if (m_undoList == null)
            {
                m_undoList = new aaStringSubstitutionUndoList();
            }

            m_undoList.Add(localeManager, localizedElement);
        }

        /// <summary>
        /// Apply the undo records. The BaseValue of these localized elements have to be 
        /// restored back to its original value before StringSubst change was replaced. 
        /// The ModifiedValue has to be updated to the original elementValue accordingly. 
        /// </summary>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // Holds unique graphic elements for which the string substitution were applied
            List<aaGraphicElement> uniqueAffectedGraphics = new List<aaGraphicElement>();

            try 
            {
                if (this.m_undoList != null)
                {
                    // The redo unit takes this unit's description, so undo and redo show the same
                    // text.
                    String redoDescription = this.m_description;

                    aaStringSubstCommand redoList = new aaStringSubstCommand(redoDescription);

                    foreach (KeyValuePair<aaLocaleManager, aaStringSubstitutionUndoItem> pair in m_undoList)
                    {
                        foreach (KeyValuePair<UInt32, aaLocalizedElement> pair2 in pair.Value)
                        {
                            // An id that its locale manager no longer holds is skipped. It gets no
                            // redo record, and its graphic is not invalidated.
                            if (pair.Key.Contains(pair2.Key))
                            {
                                // The manager's current element is captured before the Merge below
                                // runs. The redo record therefore holds the value as it was before
                                // this undo.
                                redoList.AddUndoRecord(pair.Key, pair.Key[pair2.Key]);

                                // Find out the graphic element that for which string substitution was applied
                                if (!uniqueAffectedGraphics.Contains(pair2.Value.GraphicElement))
                                {
                                    uniqueAffectedGraphics.Add(pair2.Value.GraphicElement);
                                }
                            }
                        }
                    }

                    // This runs only after all redo records have been taken from the locale
                    // managers.
                    this.m_undoList.Merge();

                    // Invalidate all graphics
                    foreach (aaGraphicElement ge in uniqueAffectedGraphics)
                    {
                        ge.Invalidate();
                    }

                    // Updated base valued of each localized items are done with undo list
                    uniqueAffectedGraphics.Clear();
                    // After this the list is dropped, so a second call to Do finds no list and
                    // returns false.
                    this.m_undoList.Dispose(false);
                    this.m_undoList = null;

                    // Add the redolist to undo stack only when there are redo items
                    if (pUndoManager != null && redoList.HasUndoRecords)
                    {
                        if (redoList != null)
                        {
                            // If the undo manager refuses the unit, nothing else holds it, so it
                            // is disposed here.
                            if (!pUndoManager.Add(redoList))
                            {
                                redoList.Dispose();
                            }
                            redoList = null;
                        }
                    }
                    else
                    {
                        redoList.Dispose();
                        redoList = null;
                    }
                    
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false rather than rethrown.
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", 
                    GetType().FullName, ex.ToString()));
            }
            finally
            {
                // Update ApplyingStringSubstitution to false for affected graphics. 
                foreach (aaGraphicElement ge in uniqueAffectedGraphics)
                {
                    // On success the list was already cleared above. This loop therefore resets
                    // the flag only for graphics gathered before an exception.
                    ge.m_applyingSS = false;
                }
            }
            // This is reached when there is no undo list or when an exception was logged.
            return false;
        }
    } // aaStringSubstCommand
}
