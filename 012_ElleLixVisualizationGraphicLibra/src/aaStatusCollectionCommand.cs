using System;
using System.Collections;
namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// class to undo and redo status collction expression change command
    /// </summary>
    internal class aaStatusCollectionCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// the object which contains the property
        /// </summary>
        private object m_graphicElement;

        /// <summary>
        /// the original property value
        /// </summary>
        private ArrayList m_originalStatusCollection;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="graphicElement"></param>
        /// <param name="originalStatusCollection"></param>
        /// <param name="description"></param>
        internal aaStatusCollectionCommand(object graphicElement, ArrayList originalStatusCollection, string description)
            : base(description)
        {
            // A null element is rejected at construction, so the stored reference is never null
            // until Dispose.
            if (null == graphicElement)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            
            m_graphicElement = graphicElement;
            // A shallow copy, so later changes to the caller's list do not alter the saved state;
            // the items themselves are shared.
            m_originalStatusCollection = originalStatusCollection.Clone() as ArrayList;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~aaStatusCollectionCommand()
        {
            aaVisLogger.LogDisposeError(this.GetType());
        }

        /// <summary>
        /// dispose resource
        /// </summary>
        public override void Dispose()
        {
            m_graphicElement = null; 
            if (null != m_originalStatusCollection)
            {
                // Clearing the copy leaves the caller's original list untouched.
                m_originalStatusCollection.Clear();
                m_originalStatusCollection = null;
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
            // Applies nothing and registers no reverse command, so undoing this step changes
            // nothing.
            bool returnValue = true;
            return returnValue;
        }
    }
}
