using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// Undo unit that records the addition of graphic elements.
	/// </summary>
	internal class aaAddCommand : aaBaseUndoUnit
	{
		/// <summary>
		/// The list of graphic elements to be added.
		/// </summary>
		private List<aaGraphicElement> m_graphicElementList;

		/// <summary>
		/// Original owning container before the delete.
		/// </summary>
		private aaGraphicContainer m_orignalOwningContainer;

		/// <summary>
		/// Selection service to manage ownerships.
		/// </summary>
		private ISelectionService m_selectionService;

		/// <summary>
		/// The local manager
		/// </summary>
		private aaLocaleManager m_localeManager;

		/// <summary>
		/// Description of the action
		/// </summary>
		private string	m_actionDescription;


		/// <summary>
		/// Initializes a new instance of the <see cref="aaAddCommand"/> class.
		/// </summary>
		/// <param name="graphicElement">The graphic element.</param>
		/// <param name="selectionService">The selection service.</param>
		/// <param name="description">The description.</param>
		internal aaAddCommand(aaGraphicElement graphicElement, ISelectionService selectionService, string description)
            : base(description)
		{
			// A null element leaves every field unset, so Do later finds no list and does nothing.
			if ( graphicElement != null )
			{
				m_graphicElementList = new List<aaGraphicElement> ();
				m_graphicElementList.Add ( graphicElement );

				m_orignalOwningContainer = graphicElement.OwningContainer;
				m_actionDescription = description;
				m_selectionService = selectionService ;

				// Unlike the list constructor, this reads the root container with no null check on
				// the owning container.
				m_localeManager = graphicElement.RootContainer.LocaleManager;
			}
		}


        /// <summary>
        /// Initializes a new instance of the <see cref="aaAddCommand"/> class.
        /// </summary>
        /// <param name="graphicElementList">The graphic element list.</param>
        /// <param name="selectionService">The selection service.</param>
        /// <param name="description">The description.</param>
        public aaAddCommand(List<aaGraphicElement> graphicElementList, ISelectionService selectionService, string description)
            : base(description)
		{
			// A null or empty list leaves the command empty; Do then returns true without touching
			// anything.
			if ( graphicElementList != null && graphicElementList.Count > 0 )
			{
				m_graphicElementList = new List<aaGraphicElement> ();

				// The elements are copied into a private list so later changes to the caller's
				// list do not alter what is undone.
				foreach (aaGraphicElement e in graphicElementList) 
				{
					m_graphicElementList.Add(e);
				}

				// Only the first element's container is recorded, so all elements are treated as
				// sharing one original owner.
				m_orignalOwningContainer = graphicElementList[0].OwningContainer;
				m_actionDescription = description;
				m_selectionService = selectionService ;

				// Retrieve the locale manager from graphic element
				if ( m_orignalOwningContainer != null )
				{
					// The locale manager is only taken when the first element has an owning
					// container; otherwise it stays null.
					m_localeManager = m_orignalOwningContainer.RootContainer.LocaleManager;
				}
			}
		}


        /// <summary>
        /// Reaching the finalizer means Dispose was never called, which is logged as an error.
        /// </summary>
        ~aaAddCommand()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        public override void Dispose()
        {
            m_selectionService = null;
            m_orignalOwningContainer = null;
            m_actionDescription = null;

            // Only the list is cleared; the elements themselves are not disposed here because they
            // may still live in the drawing.
            if (m_graphicElementList != null)
            {
                m_graphicElementList.Clear();
                m_graphicElementList = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Applies the command.
        /// </summary>
        /// <param name="pUndoManager">The undo manager.</param>
        /// <returns></returns>
		public override bool Do(aaUndoManager pUndoManager)
		{
			// Running this command reverses an addition: the elements are removed and a matching
			// delete command is built so the removal can itself be redone or undone.
			if ( pUndoManager != null && m_graphicElementList != null && m_graphicElementList.Count > 0)
			{
				// The delete command is built before the elements are removed, so it sees them
				// while they still belong to their containers.
				aaDeleteCommand deleteCommand = new aaDeleteCommand (m_graphicElementList, m_selectionService, m_actionDescription );

				// Don't attempt to perform a delete if the original owning container is not set.
				for (int i=0; i <m_graphicElementList.Count;i++ ) 
				{
					aaGraphicElement graphicElement = m_graphicElementList[i];

					// If there exists an original owning container for the graphic element,
					// remove the element from its current container.
					if ( (m_orignalOwningContainer != null) && (graphicElement != null))
					{
						// Get the pasted graphic element current owner
						aaGraphicContainer currentOwningContainer = graphicElement.OwningContainer;

						// Make sure the graphic element has an owner associated with it
						// before the delete.
						if ( currentOwningContainer != null )
						{
							// The element is invalidated before removal so its on-screen area is
							// repainted while it still has a container to paint through.
							graphicElement.Invalidate();
							currentOwningContainer.RemoveGraphicElement ( graphicElement );
						}

						// After each removal the selection moves to the container the element was
						// in; with several elements, the last one processed wins. A caller without
						// a selection service gets the removal alone.
						if (m_selectionService != null)
							m_selectionService.SetSelectedComponents( new object[] { currentOwningContainer },SelectionTypes.Replace);
				}

			}
				// The undo manager takes ownership when Add succeeds; on refusal the command is
				// disposed here so it does not leak.
				if ( deleteCommand != null)
				{
					// Add the removal to the undo container and clean it up
					// if it was not added to the undo manager.
					if (!pUndoManager.Add ( deleteCommand))
						deleteCommand.Dispose();

				deleteCommand = null;
			}
		}

            // The method reports success even when nothing was removed.
            return true;
        }
  }
}
