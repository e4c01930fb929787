using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Collections.Generic;


namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// The aaGraphicContainer class is abstract.  
	/// <para>This class defines the base class for classes with IGraphicContainer interface implementation.</para>
	/// </summary>
	/// <seealso cref="aaGraphic"/>
	/// <seealso cref="aaGraphicElement"/>
	/// <seealso cref="aaPreDeleteEventHandler"/>
	/// <seealso cref="aaPostDeleteEventHandler"/>
	/// <seealso cref="aaGraphicElementPropertyValueChangingEventHandler"/>
	/// <seealso cref="aaGraphicElementPropertyValueChangedEventHandler"/>
	/// <seealso cref="aaGraphicAttributeManagerResolveExpressionEventHandler"/>
	public abstract partial class aaGraphicContainer : aaGraphicElement, IGraphicContainerClient, IPopupStatusCallback, System.IDisposable
	{
		/// <summary>
		/// This method pastes Animation objects into the GraphicElementCollection.
		/// </summary>
		/// <param name="graphicElementCollection">This Collection is de-serialized from Clipboard.</param>
		/// <param name="clipboardGraphicElements">This clipboardGraphicElements represents all the serialized animation objects.</param>
		/// <param name="pasteState">Current state of the GraphicElementCollection.</param>
		/// <param name="pasteErrorMsg">Get the error message from Paste Operation.</param>
		/// <returns>An array of the Paste Animation Results Structure.</returns>
		public aaGraphicContainer.PasteAnimationsResultStruct[] PasteAnimationsFromClipboard (ICollection graphicElementCollection, byte[] clipboardGraphicElements, out aaPasteState pasteState, out string pasteErrorMsg)
		{
			// Always assume success
			pasteState = aaPasteState.AllElementsWerePasted;
			pasteErrorMsg = String.Empty;

			// Pasting needs at least one target element. Both null and an empty collection are
			// rejected before any state changes.
			if (graphicElementCollection == null || graphicElementCollection.Count == 0)
			{
				throw new System.ArgumentException();
			}

			// The error text is fetched from resources once and cached in the field for later
			// calls.
			if (clipboardGraphicElements == null)
			{
				if (m_GraphicElementClipBoardNotNullErrorMsg == null)
				{
					m_GraphicElementClipBoardNotNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementClipboardNotNull");
				}

				throw new System.ArgumentException(m_GraphicElementClipBoardNotNullErrorMsg);
			}

			// This call is not needed in Run-Time mode.
			if (DesignMode == aaDesignMode.EditMode)
			{
				// List-change events are held back while many elements are modified, and resumed
				// once at the end, in the finally block below.
				this.SuspendListChangeEvents();
			}

			PasteAnimationsResultStruct[] pasteAnimationsResultStructArray = null;
			// There is one result slot per target element, filled in the same order the collection
			// enumerates below. The translation merge later walks this array, so every slot gets
			// its Element set.
			pasteAnimationsResultStructArray = new PasteAnimationsResultStruct[graphicElementCollection.Count];
			BinaryReader binaryReader = null;

			try
			{
				aaLocaleManager localeManager = this.LocaleManager;

				// Read the entire clipboard with a binary reader.
				using (MemoryStream memoryStream = new MemoryStream(clipboardGraphicElements))
				{
					binaryReader = new BinaryReader(memoryStream);

					// Check number of locales.
					int numLocales = binaryReader.ReadInt32();
					int i;

					// Collect our locales.
					List<int> remoteLocales = new List<int>();
					for (i = 0; localeManager != null && i < localeManager.LocaleCount; i++)
					{
						remoteLocales.Add(localeManager.Locales[i]);
					}

					// Get the source language, try using the first locale specified
					// as a very reasonable default.
					int sourceLCID = (localeManager != null) ? localeManager.PrimaryLCID : LocaleID;
					// Every locale id in the header must be read, even though only the first is
					// kept. The reader has to end up positioned at the animation count.
					for (i = 0; i < numLocales; i++)
					{
						int lcid = binaryReader.ReadInt32();

						if (i == 0)
						{
							// The first locale in the clipboard header is taken as the language
							// the copied text was written in. With zero locales, the local primary
							// LCID stays as the source.
							sourceLCID = lcid;
						}
					}

					// Get the locale manager in sync with the element content.
					if (localeManager != null)
					{
						// The translation store is refreshed from the current element content
						// before any clipboard text is merged into it.
						localeManager.ElementsToTranslations();
					}

					// Read next element, which stores the overall animation count in the clipboard
					int overallAnimationCount = binaryReader.ReadInt32();

					// Try to paste animations to all ge's in the collection, and keep track of
					// the Paste Animation Results
					System.IO.Stream binaryReaderStream = binaryReader.BaseStream;
					// This is the start of the shared animation block. It is the point each
					// element's Load call reads from.
					long binaryReaderStreamStart = binaryReaderStream.Position;

					int pasteAnimationsResultStructsIndex = 0;
					// Only the first 10 elements that report errors are listed in full. After that
					// a single "additional errors not shown" line is added, once, so the message
					// box stays a readable size.
					int maxErrorsToPresent = 10;
					bool logNotPresentedMsg = false;
					string errorMsgs = String.Empty;

					foreach (aaGraphicElement graphicElement in graphicElementCollection)
					{
						pasteAnimationsResultStructArray[pasteAnimationsResultStructsIndex].Element = graphicElement;

						// Store the anims attached to this current element, if the element has animations
						if (graphicElement.HasAnimations)
						{
							// The element's state before pasting is recorded only when it already
							// had animations. Otherwise these fields keep their default values.
							pasteAnimationsResultStructArray[pasteAnimationsResultStructsIndex].NumAnimationsBeforePasting = graphicElement.Animations.Count;
							pasteAnimationsResultStructArray[pasteAnimationsResultStructsIndex].AnimationsBeforePasting = graphicElement.Animations.GetConfiguredTypes();
						}

						// Every element re-reads the same animation block, so the stream goes back
						// to the position just after the overall count. Without this rewind, the
						// second element would read past the block and get nothing or garbage.
						binaryReaderStream.Position = binaryReaderStreamStart;
						aaAnimationType animationsToPaste;
						System.Collections.Generic.List<String> errorMessages;

						// Load returns how many animations were applied to this element and which
						// types were requested. Per-animation problems come back in errorMessages
						// rather than as exceptions.
						int numAnimationsPasted = graphicElement.Animations.Load(binaryReader, aaGraphicVersion.LatestVersion,
							overallAnimationCount, false, m_isCloning, null, out animationsToPaste,
							out errorMessages );

						pasteAnimationsResultStructArray[pasteAnimationsResultStructsIndex].NumAnimationsPasted = numAnimationsPasted;
						pasteAnimationsResultStructArray[pasteAnimationsResultStructsIndex].AnimationsPasted = animationsToPaste;
						pasteAnimationsResultStructsIndex++;

						// Add the errors to the error message text
						if (errorMessages.Count > 0)
						{
							if (maxErrorsToPresent > 0)
							{
								maxErrorsToPresent--;
								errorMsgs += graphicElement.Name + ":\n";
								foreach (string msg in errorMessages)
								{
									errorMsgs += "\t" + msg + "\n";
								}
								errorMsgs += "\n";
							}
							else if (!logNotPresentedMsg)
							{
								logNotPresentedMsg = true;

								// Add a null line for emphasis.
								errorMsgs += "\n";
								errorMsgs += aaGraphicLibraryResource.GetString("GraphicContainer.AdditionalPasteErrorsNotShown");
							}
						}
					}

					// Show error message to user, if they have atleast one error
					if (errorMsgs != String.Empty)
					{
						// A single message box summarises the failures of all elements, rather
						// than one box per element.
						string MessageBoxMsg = aaGraphicLibraryResource.GetString("GraphicContainer.CannotPaste") + "\n\n";
						MessageBoxMsg += errorMsgs;

						MessageBox.Show(
							MessageBoxMsg,
							"Graphic Editor",
							MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk);
					}

					// Get user interface text from clipboard.
					aaLocalizedElement userStrings = null;
					aaLocalizedElementLocale userStringsLocale = null;
					aaGraphicElement currentElement;
					// The localized text block comes after the animation block in the stream. It
					// is read only once, after the per-element rewinds are finished.
					bool haveLocalizedElement = binaryReader.ReadBoolean();

					// Was user interface topic non-null?
					if (haveLocalizedElement)
					{
						userStrings = new aaLocalizedElement();
						userStrings.Load(binaryReader, aaGraphicVersion.LatestVersion);
					}

					// Close the reader before merging translations.
					if (binaryReader != null)
					{
						// The reader is closed and set to null here so that the finally block does
						// not close it a second time.
						binaryReader.Close();
						binaryReader = null;
					}

					// If there were User Strings to paste in
					if (userStrings != null)
					{
						// Bring the translations in sync with the element content again.
						if (localeManager != null)
						{
							// The translations are synced again because the pasted animations
							// changed element content after the first sync.
							localeManager.ElementsToTranslations();
						}

						// Paste user string text into element
						foreach (PasteAnimationsResultStruct paa in pasteAnimationsResultStructArray)
						{
							// If there isn't a localemanager, do our "base" behavior.
							if (localeManager == null)
							{
								// Try to set the text in the language requested
								userStringsLocale = userStrings[LocaleID];

								if (userStringsLocale == null)
								{
									// It doesn't exist, so try the clipboard locale
									userStringsLocale = userStrings[sourceLCID];
								}

								paa.Element.SetLocalizedContent(userStringsLocale);
							}
							else
							{
								// Merge the pasted translations with the locale manager.
								localeManager.MergeTranslations(paa.Element, userStrings, paa.AnimationsPasted,
									sourceLCID, remoteLocales);

								currentElement = paa.Element;
								if (currentElement != null)
								{
									// Paste content to localized text.
									localeManager.TranslationsToElement(LocaleID, currentElement.ElementID);
								}
							}
						}
					}

					// If created, dispose the user strings
					if (userStrings != null)
					{
						// The temporary localized element is used only for the merge, so it is
						// disposed before returning.
						userStrings.Dispose();
						userStrings = null;
					}
				}
			}
			finally
			{
				if (binaryReader != null)
				{
					binaryReader.Close();
					binaryReader = null;
				}

				// This call is not needed in Run-Time mode.
				if (DesignMode == aaDesignMode.EditMode)
				{
					// Turn back on ListChange events
					this.ResumeListChangeEvents(true);
				}
			}

			return pasteAnimationsResultStructArray;
		}

		/// <summary>
		/// This method clears the animations from the given element.
		/// </summary>
		/// <param name="element">Element to clear animations from.</param>
		/// <returns>A enumeration of type aaAnimationType, specifying the animations that have been cleared.</returns>
		/// <seealso cref="aaAnimationType"/>
		public aaAnimationType ClearAnimationsFromElement (aaGraphicElement element)
		{
			// Elements with no animations report None. Their translations are left untouched.
			if (element == null || !element.HasAnimations || element.Animations.Count == 0)
			{
				return aaAnimationType.None;
			}

			// The configured types must be captured before Clear, because afterwards there is
			// nothing left to report.
			aaAnimationType clearedAnimationTypes = element.Animations.GetConfiguredTypes();
			element.Animations.Clear();

			aaLocaleManager localeManager = this.LocaleManager;

			if (localeManager != null)
			{
			    // Animation translations are removed together with the animations, so no orphan
			    // texts stay in the locale manager.
			    localeManager.ClearTranslations(element, aaTranslationType.Animation );
			}

			return clearedAnimationTypes;
		}

        /// <summary>
        /// Updates the translations with the current element content.
        /// </summary>
		public void ElementsToTranslations ()
		{
			aaLocaleManager localeManager = this.LocaleManager;

			if (localeManager != null)
			{
				localeManager.ElementsToTranslations();
			}
		}

        /// <summary>
        /// Update attributes with all translations configured.
        /// </summary>
		public void TranslationsToElements ()
		{
			aaLocaleManager localeManager = this.LocaleManager;

			if (localeManager != null)
			{
				// Localize the symbol
				localeManager.TranslationsToElements(localeManager.CurrentLCID);
			}
		}

		#region GraphicElement List

		/// <summary>
		/// This method returns a boolean value that determines whether a graphic element object exists in the container.
		/// </summary>
		/// <param name="ge">An object derived from the aaGraphicElement class.</param>
		/// <returns>True if the graphic element exists in the graphic collection, false otherwise.</returns>
		public bool Contains(aaGraphicElement ge)
		{
			if (m_graphicElementList != null)
			{
				return m_graphicElementList.Contains(ge);
			}

			return false;
		}

		/// <summary>
		/// This method copies the graphic elements in the container to an array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <seealso cref="System.Array"/>
		public void CopyTo(System.Array array)
		{
			if (m_graphicElementList != null)
			{
				m_graphicElementList.CopyTo(array);
			}
		}

		/// <summary>
		/// This method returns index of a specified graphic element in the graphic collection.
		/// </summary>
		/// <param name="ge">A graphic element in the collection.</param>
		/// <returns>Index within the graphic collection if the element found, -1 otherwise.</returns>
		public int IndexOf(aaGraphicElement ge)
		{
			if (m_graphicElementList != null)
			{
				return m_graphicElementList.IndexOf(ge);
			}

			return -1;
		}

		/// <summary>
		/// This method inserts a graphic element at a specified position in the graphic collection.
		/// </summary>
		/// <param name="index">Index to insert the graphic element.</param>
		/// <param name="ge">A graphic element object.</param>
		protected void Insert(int index, aaGraphicElement ge)
		{
			if (m_graphicElementList != null)
			{
				m_graphicElementList.Insert(index, ge);
			}
		}

		/// <summary>
		/// Remove the specified element from this container.
		/// </summary>
		public virtual void RemoveGraphicElement(aaGraphicElement graphicElement)
		{
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Suspend initial events.
                this.SuspendListChangeEvents();

                // Call for m_parentContainer.GraphicElementDeleteEvent() & m_parentGraphic.GraphicElementDeleteEvent
                this.OnPreDeleteEvent(graphicElement);
            }

            // Notify the element of its removal
            if ((graphicElement != null) && (graphicElement is IContainerAddRemove))
            {
                (graphicElement as IContainerAddRemove).RemoveBehavior();
            }

			if ((m_graphicAttributeManager != null))
			{
				// Unregister this attribute from the global m_graphicAttributeManager
				m_graphicAttributeManager.UnregisterGraphicAttributes(graphicElement);
			}

			// Remove this element from the ArrayList holding this graphic element
			m_graphicElementList.Remove(graphicElement);
			// Remove this element from the lookup lists
			RemoveElementFromLookupLists(graphicElement);

			if (graphicElement != null)
			{
				// Call for aaGraphicElement cleanup code
				graphicElement.Uninitialize();
			}

			// The element's bounds no longer count, so both cached child bounds are marked for
			// recalculation before listeners are told.
			m_childVisualBoundsDirty = true;
			m_childBoundsDirty = true;
			OnChildElementDimensionChanged();

            // Clear any localization data, if there was any.
		    aaLocaleManager localeManager = this.LocaleManager;

		    if ( localeManager != null )
		    {
		        localeManager.Remove( graphicElement );
		    }

            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Call for m_parentContainer.GraphicElementDeleteEvent() & m_parentGraphic.GraphicElementDeleteEvent
                this.OnPostDeleteEvent(graphicElement);

                // Turn back ListChange events
                this.ResumeListChangeEvents(true);
            }
		}
		#endregion

		/// <summary>
		/// Moves every element in the container by the specified offset.
		/// </summary>
		/// <param name="offset">Distance elements will be moved horizontal and vertical</param>
		public override void OffsetLocation(PointF offset)
		{
			// The container's own position is not stored; moving it means moving each child. The
			// cached child bounds are then stale.
			foreach (aaGraphicElement ge in m_graphicElementList)
			{
				ge.OffsetLocation(offset);
			}

			m_childBoundsDirty = true;
			m_childVisualBoundsDirty = true;
		}

		#region Drawing
		/// <summary>
		/// Vanilla versions of Draw.
		/// </summary>
		/// <seealso cref="aaGraphicElement.Draw(Graphics)"/>
		public override void Draw(Graphics g)
		{
			// Null pens, brushes and font let each child use its own styles.
			Draw(g, null, null, null, null, aaDrawOptions.UseAllChildOptions);
		}

		/// <summary>
		/// Draws the contents of the container to the display device.
		/// </summary>
		/// <param name="g">A Graphic which will determine where and how to draw the element
		/// Pen and Brush usable by the object</param>
		/// <param name="p_pen">An object derived from Pen, parameter may not be used by GraphicElement
		/// parameter may be overridden.</param>
		/// <param name="p_fillBrush">An object derived from Brush, parameter may not be used by
		/// GraphicElement. Parameter may be overridden.</param>
		/// <param name="p_textBrush">An object derived from Brush, parameter may not be used by
		/// GraphicElement. Parameter may be overridden.</param>
		/// <param name="p_font">An object derived from Font, parameter may not be used by GraphicElement.</param>
		/// <param name="drawoptions">Drawing options, based upon aaDrawOptions enumeration</param>
		internal override void Draw(Graphics g, Pen p_pen, Brush p_fillBrush, Brush p_textBrush, Font p_font, aaDrawOptions drawoptions)
		{
			if (this.DesignMode == aaDesignMode.EditMode)
			{
				// Design Mode drawing
				aaRectangleStruct visibleClipArea = new aaRectangleStruct(g.VisibleClipBounds);
				if ((visibleClipArea.Width > 0) && (visibleClipArea.Height > 0))
				{
					float m_zoomScale = this.m_zoomScale;
					if (this.m_container != null)
					{
						m_zoomScale = this.m_container.m_zoomScale;
					}

					if (m_zoomScale != 1f)
					{
						visibleClipArea.X = visibleClipArea.X * m_zoomScale;
						visibleClipArea.Y = visibleClipArea.Y * m_zoomScale;
						visibleClipArea.Width = visibleClipArea.Width * m_zoomScale;
						visibleClipArea.Height = visibleClipArea.Height * m_zoomScale;
					}

					// Draw only those elements that fall in the clip region
					foreach (aaGraphicElement ge in m_graphicElementList)
					{
						// An element is skipped only when its invalidate rectangle lies wholly to
						// one side of the clip. Touching edges still count as overlapping.
						if ((visibleClipArea.X > (ge.m_invalidateRect.X + ge.m_invalidateRect.Width)) ||
							(visibleClipArea.X + visibleClipArea.Width < ge.m_invalidateRect.X) ||
							(visibleClipArea.Y > (ge.m_invalidateRect.Y + ge.m_invalidateRect.Height)) ||
							(visibleClipArea.Y + visibleClipArea.Height < ge.m_invalidateRect.Y))
						{}
						else { ge.Draw(g, p_pen, p_fillBrush, p_textBrush, p_font, drawoptions); }
					}
				}
				else
				{
					// Draw all the elements
					foreach (aaGraphicElement ge in m_graphicElementList)
					{
						ge.Draw(g, p_pen, p_fillBrush, p_textBrush, p_font, drawoptions);
					}
				}
			}
			else
			{
				// Runtime mode drawing
				if ((m_visible == false) && (m_IsSliding == false))
				{
					return;
				}

				// Initialize the sorted element list if not done already
				if ((m_sortedGraphicElementList == null) && m_shouldManageFocus)
				{
					InitializeSortedGraphicElementList();
				}

				if (m_statusDirty)
				{
					// The quality/status is refreshed at most once per change, just before
					// drawing. The same pattern is used per child below.
					GetDataStatus();
					m_statusDirty = false;
				}

				if (m_qualityStatusInfoUpdated)
				{
					m_qualityStatusInfoUpdated = false;
					ClearStatusBrushes();
				}

				// Initialize the element array if not done already
				if (this.m_graphicElementArray == null)
				{
					InitializeRuntimeElementArray();
				}

				if (this.m_graphicElementArray != null)
				{
					// Draw elements if they are visible and in the clip region
					foreach (aaGraphicElement ge in this.m_graphicElementArray)
					{
						// Check if the object is visible/sliding, and needs to be drawn.
						if (ge.m_visible || ge.m_IsSliding)
						{
							// With the rendering optimization on, the clip test is skipped and
							// every visible element is drawn.
							if (m_useRenderingOptimization || g.IsVisible((RectangleF)ge.m_invalidateRect))
							{
								if (ge.m_statusDirty)
								{
									ge.GetDataStatus();
									ge.m_statusDirty = false;
								}
								if (ge.m_qualityStatusInfoUpdated)
								{
									ge.m_qualityStatusInfoUpdated = false;
									ge.ClearStatusBrushes();
								}
								ge.Draw(g, p_pen, p_fillBrush, p_textBrush, p_font, drawoptions);
								// m_drawFlag records what was drawn in this pass. The
								// focus-outline pass below relies on it, and an element skipped
								// this pass must have the flag cleared.
								ge.m_drawFlag = true;
							}
							else
							{
								ge.m_drawFlag = false;
							}
						}
						else
						{
							ge.m_drawFlag = false;
						}
					}

                    // Draw the focus outlines of the drawn elements
                    foreach (aaGraphicElement ge in this.m_graphicElementArray)
                    {
                        if (ge.m_drawFlag)
                        {
                            // The focus outline needs to be drawn only for containers derived from
                            // aaEmbeddedContainerElement (which are windowed) / containerElements
                            if ((ge is aaEmbeddedContainerElement && !(ge is aaPath))
                                || (ge.m_graphicElementState == aaGraphicElementState.Hover))  // active (mouse over)
                            {
                                ge.DrawFocusOutline(g);
                            }
                        }
                    }
				}
			}
		}
		#endregion

		#region Property Management

		/// <summary>
		/// Initialize the sorted graphic element list.
		/// </summary>
		protected void InitializeSortedGraphicElementList()
		{
			// The list is rebuilt from scratch, so any previous tab order is dropped.
			m_sortedGraphicElementList = new System.Collections.ArrayList();
			AddGraphicElementsInTabOrder(this.m_graphicElementList, m_sortedGraphicElementList);
		}

		/// <summary>
		/// Adds the graphic element in tab order.
		/// </summary>
		protected void AddGraphicElementsInTabOrder(System.Collections.ArrayList graphicElementList, System.Collections.ArrayList sortedGraphicElementList)
		{
			if (graphicElementList == null || sortedGraphicElementList == null)
			{
				return;
			}

			bool treatEmbeddedSymbolAsEmbeddedContainer = false;
			bool treatGroupAsEmbeddedContainer = false;

			foreach (aaGraphicElement ge in graphicElementList)
			{
				// The flags are reset for each element so that a previous element's result does
				// not carry over.
				treatEmbeddedSymbolAsEmbeddedContainer = false;
				treatGroupAsEmbeddedContainer = false;

				// Special handling for symbols: they are containers, but only behave that way when they
				// are not set to show as icon.
				if (ge.Type == aaGraphicElementType.EmbeddedSymbol)
				{
					aaEmbeddedSymbol embeddedSymbol = ge as aaEmbeddedSymbol;
					if ((embeddedSymbol != null) && (embeddedSymbol.TreatAsIcon == false))
					{
						treatEmbeddedSymbolAsEmbeddedContainer = true;
					}
				}

				// Special handling for group subtype symbols.
				if (ge.Type == aaGraphicElementType.Group)
				{
					aaGroup groupSymbol = ge as aaGroup;
					if ((groupSymbol != null) && (groupSymbol.TreatAsIcon == false))
					{
						treatGroupAsEmbeddedContainer = true;
					}
				}

				if ((ge.CanHaveFocus()) || treatEmbeddedSymbolAsEmbeddedContainer || treatGroupAsEmbeddedContainer)
				{
					if (sortedGraphicElementList.Count > 0)
					{
						bool added = false;
						for (int i = 0; i < sortedGraphicElementList.Count; i++)
						{
							// This is an insertion sort on m_tabOrder. Inserting only before a
							// strictly greater value keeps elements with equal tab order in list
							// order.
							if (((aaGraphicElement) sortedGraphicElementList[i]).m_tabOrder > ge.m_tabOrder)
							{
								sortedGraphicElementList.Insert(i, ge);
								added = true;
								break;
							}
						}

						if (!added)
						{
							sortedGraphicElementList.Add(ge);
						}
					}
					else
					{
						sortedGraphicElementList.Add(ge);
					}
				}
			}

			int index = sortedGraphicElementList.Count;

			// add the symbol container elements that are not icons
			for (int i = index - 1; i >= 0; i--)
			{
				aaGraphicElement ge = sortedGraphicElementList[i] as aaGraphicElement;

				if (ge != null)
				{
					if ((ge.Type == aaGraphicElementType.EmbeddedSymbol) || (ge.Type == aaGraphicElementType.Group))
					{
						treatEmbeddedSymbolAsEmbeddedContainer = false;
						treatGroupAsEmbeddedContainer = false;

						if (ge.Type == aaGraphicElementType.EmbeddedSymbol)
						{
							aaEmbeddedSymbol embeddedSymbol = ge as aaEmbeddedSymbol;
							if ((embeddedSymbol != null) && (embeddedSymbol.TreatAsIcon == false))
							{
								treatEmbeddedSymbolAsEmbeddedContainer = true;
							}
						}
						else if (ge.Type == aaGraphicElementType.Group)
						{
							aaGroup group = ge as aaGroup;
							if ((group != null) && (group.TreatAsIcon == false))
							{
								treatGroupAsEmbeddedContainer = true;
							}
						}
                        // Deal with non-icon Embedded Elements.. get their tab-order elements too.
						if ( treatEmbeddedSymbolAsEmbeddedContainer || treatGroupAsEmbeddedContainer )
						{
							aaEmbeddedContainerElement embeddedGraphicContainer = ge as aaEmbeddedContainerElement;
							if (embeddedGraphicContainer != null)
							{
								System.Collections.ArrayList containerElementsInTabOrder = new System.Collections.ArrayList();
								// The children are sorted by their own tab order, recursively.
								// They then take the container's place in the parent list.
								AddGraphicElementsInTabOrder(embeddedGraphicContainer.m_graphicElementList, containerElementsInTabOrder);
								if (containerElementsInTabOrder.Count > 0)
								{
									sortedGraphicElementList.InsertRange(i + 1, containerElementsInTabOrder);
								}
								// The container itself is always removed, even when it has no
								// focusable children. It never stays in the tab list.
								sortedGraphicElementList.RemoveAt(i);
								containerElementsInTabOrder = null;
							}
						}
					}
				}
			}
		}
		#endregion

		#region Hit Test & Active Index Functions

		/// <summary>
		/// Returns the elements whose visual bounds lie entirely inside the given bounds.
		/// </summary>
		/// <param name="bounds">Bounds to search in.</param>
		/// <returns>Collection of the elements found.</returns>
		public ICollection FindObjectsInBounds(RectangleF bounds)
		{
			ArrayList elementsInBounds = new ArrayList();
			foreach (aaGraphicElement ge in m_graphicElementList)
			{
				// Only elements whose visual bounds fit entirely inside the area are returned.
				// Partial overlap does not count.
				if (bounds.Contains((RectangleF)ge.VisualBounds))
				{
					elementsInBounds.Add(ge);
				}
			}

			return elementsInBounds;
		}

		/// <summary>
		/// This method will find any graphic objects inside the graphic canvas at a device coordinate.
		/// </summary>
		/// <param name="p_X">Device coordinate (x). For existing library use only.</param>
		/// <param name="p_Y">Device coordinate (y). For existing library use only.</param>
		/// <remarks>This method is mostly for existing library use only, and will
		/// be phased out at some point in the next version. Returns the topmost element.</remarks>
		public aaGraphicElement FindTopLevelObjectAtPoint(float p_X, float p_Y)
		{
			if (this.m_graphicElementList == null || this.m_graphicElementList.Count == 0)
			{
				return null;
			}

			aaGraphicElement graphicElement = null;
			aaGraphicElement tempElement = null;

			// The returned element must be the last element in the m_graphicElementList.
			// If we found any match we don't have to look for others.
			bool matchFound = false;
			// The list runs from back (index 0) to front, so scanning from the end returns the
			// topmost hit first.
			for (int x = m_graphicElementList.Count -1; x >= 0; x--)
			{
				tempElement = m_graphicElementList[x] as aaGraphicElement;
				if (tempElement != null)
				{
					// In design mode hidden elements can still be hit. At runtime only visible
					// ones can.
					if (this.DesignMode != aaDesignMode.Runtime || tempElement.Visible == true)
					{
						if (tempElement.HitTest(new PointF(p_X, p_Y)) == true)
						{
							matchFound = true;
							break;
						}
					}
				}
			}

			if (matchFound == true && tempElement != null)
			{
				graphicElement = tempElement;
			}

			return graphicElement;
		}

		/// <summary>
		/// This method will find any graphics objects at a device coordinate.
		/// </summary>
		/// <param name="p_X">Device coordinate (x).</param>
		/// <param name="p_Y">Device coordinate (y).</param>
		/// <param name="onlymouseactive">If true will check for mouse active, otherwise will just check hitrects.</param>
		public aaGraphicElement FindObjectAtPoint(float p_X, float p_Y, bool onlymouseactive)
		{
			return FindObjectAtPoint(p_X, p_Y, onlymouseactive, false);
		}

		/// <summary>
		/// This method will find any graphics objects at a device coordinate.
		/// </summary>
		/// <param name="p_X">Device coordinate (x).</param>
		/// <param name="p_Y">Device coordinate (y).</param>
		/// <param name="onlymouseactive">If true will check for mouse active, otherwise will just check hitrects.</param>
		/// <param name="includetooltips">If true will check for tooltips.</param>
		public aaGraphicElement FindObjectAtPoint(float p_X, float p_Y, bool onlymouseactive, bool includetooltips)
		{
			if (this.m_graphicElementList == null || this.m_graphicElementList.Count == 0)
			{
				return null;
			}

			aaGraphicElement tempElement = null;

			// Window elements get priority
			if (this.DesignMode == aaDesignMode.Runtime)
			{
				// The windowed-element list is built once, topmost first, and cached. It is not
				// rebuilt here when children change.
				if (this.m_runtimeWindowElementList == null)
				{
					this.m_runtimeWindowElementList = new System.Collections.ArrayList();  
					for (int x = m_graphicElementList.Count -1; x >= 0; x--)
					{
						tempElement = m_graphicElementList[x] as aaGraphicElement;
						if (tempElement.IsWindowed)
						{
							m_runtimeWindowElementList.Add(tempElement);
						}
					}
				}

				foreach (aaGraphicElement ge in this.m_runtimeWindowElementList)
				{
					// Windowed elements are checked before everything else, so a window wins over
					// any drawn element above it in z-order.
					if (ge.VisibleAtRuntime && ge.EnabledAtRuntime && ge.HitTest(new PointF(p_X, p_Y)))
					{
						return ge;
					}
				}
			}
			
			for (int x = m_graphicElementList.Count -1; x >= 0; x--)
			{
				aaGraphicElement graphicElement_LocalSearch = null;
				tempElement = m_graphicElementList[x] as aaGraphicElement;

				// At runtime only visible and enabled elements are searched, including
				// the elements inside embedded containers.
				if (tempElement != null)
				{
					if (this.DesignMode == aaDesignMode.Runtime)
					{
						if (tempElement.Visible == false || tempElement.Enabled == false)
						{
							continue;
						}

						// At runtime a non-icon embedded container is searched inside first. Its
						// children may extend outside the container's own hit area.
						if (tempElement is aaEmbeddedContainerElement)
						{
							aaEmbeddedContainerElement graphicContainer = tempElement as aaEmbeddedContainerElement;
							{
								if (graphicContainer != null && graphicContainer.TreatAsIcon == false)
								{
									graphicElement_LocalSearch =
										graphicContainer.FindObjectAtPoint(p_X, p_Y, onlymouseactive, includetooltips);

									if (graphicElement_LocalSearch != null)
									{
										// We return element from the embedded element.  This is because we know
										// that the embedded element might contain elements overlapping "outside"
										// of its 'canvas'.
										return graphicElement_LocalSearch;
									}
								}
							}
						}
					}

					// With onlymouseactive set, an element qualifies only if it is enabled and
					// takes mouse events, or if tooltips are included and it has a tooltip link.
					if (onlymouseactive == false || (tempElement.Enabled == true && tempElement.SupportsMouseEvents == true) ||
						(includetooltips == true && tempElement.HasTooltipLink == true))
					{
						if (tempElement.HitTest(new PointF(p_X, p_Y)) == true)
						{
							return tempElement;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Will search any contained graphic elements and return a string resembling the active index
		/// of whichever element is located at a given point in the graphic.
		/// </summary>
		/// <param name="point">Point in device coordinates to search for an index.</param>
		/// <returns>String of the form "x.x.x.x" or "-1".</returns>
		public string GetActiveIndexAtPoint(PointF point)
		{
			if (this.m_graphicElementList == null || this.m_graphicElementList.Count == 0)
			{
				// -1 indicates not found
				return "-1";
			}

			// The returned element must be the last element in the m_graphicElementList.
			// If we found any match we don't have to look for others so we break out of
			// the loop once we find a match.
			for (int x = m_graphicElementList.Count -1; x >= 0; x--)
			{
				aaGraphicElement tempElement = m_graphicElementList[x] as aaGraphicElement;
				if (tempElement != null)
				{
					if (this.DesignMode != aaDesignMode.Runtime || tempElement.Visible == true)
					{
						if (tempElement.HitTest(point) == true)
						{
							// The result is a dotted path of list indexes. For example, a hit on
							// child 0 of the symbol at index 2 gives "2.0". If the point hits the
							// symbol but none of its children, just "2" is returned.
							if (tempElement.Type == aaGraphicElementType.EmbeddedSymbol || tempElement.Type == aaGraphicElementType.Group)
							{
								aaGraphicContainer container = tempElement as aaGraphicContainer;
								if (container != null)
								{
									string containerString = container.GetActiveIndexAtPoint(point);
									if (containerString != "-1")
									{
										containerString = x.ToString() + "." + containerString;
										return containerString;
									}
									else
									{
										return x.ToString();
									}
								}
							}
							else
							{
								return x.ToString();
							}
						}
					}
				}
			}

			return "-1";
		}

		/// <summary>
		/// Will search any contained graphic elements and return the element at the given location.
		/// </summary>
		/// <param name="point">Point in device coordinates to search for an element.</param>
		/// <returns>The element at the given location, if not found, returns null.</returns>
		public aaGraphicElement GetGraphicElementAtPoint(PointF point)
		{
			if (this.m_graphicElementList == null || this.m_graphicElementList.Count == 0)
			{
				return null;
			}

			// The returned element must be the last element in the m_graphicElementList.
			// If we found any match we don't have to look for others so we break out of
			// the loop once we find a match.
			for (int x = m_graphicElementList.Count -1; x >= 0; x--)
			{
				aaGraphicElement tempElement = m_graphicElementList[x] as aaGraphicElement;
				if (tempElement != null)
				{
					if (this.DesignMode != aaDesignMode.Runtime || tempElement.Visible == true)
					{
						if (tempElement.HitTest(point) == true)
						{
                            // Only embedded symbols are searched further.
						    if ((tempElement.Type == aaGraphicElementType.EmbeddedSymbol))
						    {
						        aaGraphicContainer container = tempElement as aaGraphicContainer;
						        if (container != null)
						        {
						            aaGraphicElement ge = container.GetGraphicElementAtPoint(point);
						            if (ge != null)
						            {
						                return ge;
						            }
						            return tempElement;
						        }
						    }
						    else
						    {
						        return tempElement; 
						    }
						}
					}
				}
			}
			return null;
		}

        #endregion

        #region Manage Z-Order

        /// <summary>
        /// Insert a graphic element at a specific index.
        /// </summary>
        /// <param name="index">Index of insertion.</param>
        /// <param name="ge">aaGraphicElement inserted.</param>
        internal void InsertElementToList(int index, aaGraphicElement ge)
        {
            // These internal helpers change the list directly, with no events and no bounds
            // update.
            m_graphicElementList.Insert(index, ge);
        }

        /// <summary>
        /// Remove a graphic element from the list.
        /// </summary>
        /// <param name="ge">Remove a specific element from the list.</param>
        internal void RemoveElementFromList(aaGraphicElement ge)
        {
            m_graphicElementList.Remove(ge);
        }

        /// <summary>
        /// Place the graphic elements in front of all others.
        /// </summary>
        /// <param name="graphicElementCollection">
        /// Collection of units reordered. The ZOrder is determined by the index of these units.
        /// This collection must be in their current Z-order. (1st item is first from bottom)
        /// The index need not be continuous.
        /// </param>
        public virtual void BringToFront(ICollection graphicElementCollection)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionAtLeastOneElementToCopy");
                }

                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            // This call is not needed in Run-Time mode.
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                this.SuspendListChangeEvents();
            }

            // We have stored the elements in z-order in elementsInZOrderArray.
            // The first element in the array is the top most element. If we 
            // iterate the array and reinsert at the top maintaining the 
            // index in the containers graphicElementList WE WILL BE ABLE TO RESTORE
            // THE ORDER.
            // Delete all the elements and insert them again with the same index.
            aaGraphicElement[] elementsInZOrderArray = GetGraphicElementsInZOrder(graphicElementCollection);

            if (elementsInZOrderArray != null)
            {
                // Move all the target to the top.
                foreach (aaGraphicElement ge in elementsInZOrderArray)
                {
                    // A null entry throws part-way through, leaving the elements already moved in
                    // their new positions and list events still suspended.
                    if (ge == null)
                    {
                        if (m_GraphicElementCollectionNullErrorMsg == null)
                        {
                            m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed");
                        }

                        throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                    }
                    // Each element is removed and appended in array order, so the array's last
                    // element ends topmost and the relative order of the moved elements is kept.
                    m_graphicElementList.Remove(ge);
                    m_graphicElementList.Add(ge);
                }
            }

            // Finally update the order value
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Update the Z-Orders for parent and sibling objects
                ZorderElements (graphicElementCollection);

                // Turn back ListChange events
                this.ResumeListChangeEvents(true);
            }
        }

        /// <summary>
        /// Place the graphic elements behind all others.
        /// </summary>
        /// <param name="graphicElementCollection">
        /// Collection of units reordered. The ZOrder is determined by the index of these units.
        /// This collection must be in their current Z-order. (1st item is first from bottom)
        /// The index need not be continuous.
        /// </param>
        public virtual void MoveToBack(ICollection graphicElementCollection)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionAtLeastOneElementToCopy");
                }

                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            // This call is not needed in Run-Time mode.
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                this.SuspendListChangeEvents();
            }

            // Move all target elements to the back.
            // We have stored the elements in z-order in elementsInZOrderArray.
            // The first element in the array is the top most element. If we 
            // iterate the array backwards and reinsert at the bottom maintaining the 
            // index in the containers graphicElementList WE WILL BE ABLE TO RESTORE
            // THE ORDER.
            // Delete all the elements and insert them again maintaining the index.
            aaGraphicElement[] elementsInZOrderArray = GetGraphicElementsInZOrder(graphicElementCollection);

            if (elementsInZOrderArray != null)
            {
                // ******* LOOP THE GE WITH IN REVERSE
                for (int i = elementsInZOrderArray.Length - 1; i >= 0; i--)
                {
                    aaGraphicElement ge = elementsInZOrderArray[i];
                    if (ge == null)
                    {
                        if (m_GraphicElementCollectionNullErrorMsg == null)
                        {
                            m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed");
                        }

                        throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                    }
                    m_graphicElementList.Remove(ge);
                    m_graphicElementList.Insert(0, ge);
                }
            }

            // Finally update the order value
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Update the Z-Orders for parent and sibling objects
                ZorderElements (graphicElementCollection);

                // Turn back ListChange events
                this.ResumeListChangeEvents(true);
            }
        }

        /// <summary>
        /// Bring the graphic elements each a level up.
        /// </summary>
        /// <param name="graphicElementCollection">
        /// Collection of units reordered. The ZOrder is determined by the index of these units.
        /// This collection must be in their current Z-order. (1st item is first from bottom)
        /// The index need not be continuous.
        /// </param>
        public virtual void BringForward(ICollection graphicElementCollection)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionAtLeastOneElementToCopy");
                }

                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            // This call is not needed in Run-Time mode.
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                this.SuspendListChangeEvents();
            }

            // Move all target elements one level up.
            // We have stored the elements in z-order in elementsInZOrderArray.
            // The first element in the array is the top most element. If we 
            // iterate the array backwards and swap with elements at 
            // index + 1 in the containers graphicElementList
            // Leave the index unchanged.
            aaGraphicElement[] elementsInZOrderArray = GetGraphicElementsInZOrder(graphicElementCollection);

            if (elementsInZOrderArray != null)
            {
                // Move each target element forward by one element
                int topElementIndex = m_graphicElementList.Count - 1;

                // ******* LOOP THE GE WITH IN REVERSE
                for (int i = elementsInZOrderArray.Length - 1; i >= 0; i--)
                {
                    aaGraphicElement ge = elementsInZOrderArray[i];
                    if (ge == null)
                    {
                        if (m_GraphicElementCollectionNullErrorMsg == null)
                        {
                            m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed");
                        }

                        throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                    }
                    int i_currIndex = m_graphicElementList.IndexOf(ge);
                    // An element below the limit swaps with its neighbour above. Because the array
                    // is walked top-first, a selected element is never pushed down by another
                    // selected element.
                    if (i_currIndex < topElementIndex)
                    {
                        //Swap with the unit above
                        Object temp = m_graphicElementList[i_currIndex];
                        m_graphicElementList[i_currIndex] = m_graphicElementList[i_currIndex + 1];
                        m_graphicElementList[i_currIndex + 1] = temp;
                    }

                    // New top Element
                    topElementIndex--;
                }
            }

            // Finally update the order value
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Update the Z-Orders for parent and sibling objects
                ZorderElements (graphicElementCollection);

                // Turn back ListChange events
                this.ResumeListChangeEvents(true);
            }
        }

        /// <summary>
        /// Send the graphic elements each a level down.
        /// </summary>
        /// <param name="graphicElementCollection">
        /// Collection of units reordered. The ZOrder is determined by the index of these units.
        /// This collection must be in their current Z-order. (1st item is first from bottom)
        /// The index need not be continuous.
        /// </param>
        public virtual void SendBackward(ICollection graphicElementCollection)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                if (m_GraphicElementCollectionCopyErrorMsg == null)
                {
                    m_GraphicElementCollectionCopyErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionAtLeastOneElementToCopy");
                }

                throw new System.ArgumentException(m_GraphicElementCollectionCopyErrorMsg);
            }

            // This call is not needed in Run-Time mode.
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                this.SuspendListChangeEvents();
            }

            // Move all target elements one level down.
            // We have stored the elements in z-order in elementsInZOrderArray.
            // The first element in the array is the top most element. If we 
            // iterate the array forwards and swap with elements at 
            // index - 1 in the containers graphicElementList
            // Leave the index unchanged.
            aaGraphicElement[] elementsInZOrderArray = GetGraphicElementsInZOrder(graphicElementCollection);

            if (elementsInZOrderArray != null)
            {
                // Move each target element backward by one element
                int bottomElementIndex = 0;

                // ******* LOOP THE GE IN ORDER
                foreach (aaGraphicElement ge in elementsInZOrderArray)
                {
                    if (ge == null)
                    {
                        if (m_GraphicElementCollectionNullErrorMsg == null)
                        {
                            m_GraphicElementCollectionNullErrorMsg = aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed");
                        }

                        throw new System.ArgumentException(m_GraphicElementCollectionNullErrorMsg);
                    }
                    int i_currIndex = m_graphicElementList.IndexOf(ge);
                    if (i_currIndex > bottomElementIndex)
                    {
                        //Swap with the unit below
                        Object temp = m_graphicElementList[i_currIndex];
                        m_graphicElementList[i_currIndex] = m_graphicElementList[i_currIndex - 1];
                        m_graphicElementList[i_currIndex - 1] = temp;
                    }

                    // New bottom Element
                    bottomElementIndex++;
                }
            }

            // Finally update the order value
            if (this.DesignMode == aaDesignMode.EditMode)
            {
                // Update the Z-Orders for parent and sibling objects
                ZorderElements (graphicElementCollection);

                // Turn back ListChange events
                this.ResumeListChangeEvents(true);
            }
        }

        #endregion

        #region Flip & Rotate
        /// <summary>
        /// Rotate the collection of graphic elements.
        /// </summary>
        /// <param name="graphicElementCollection">Collection of graphic elements to rotate.</param>
        /// <param name="angle">Angle to rotate the graphic elements with relativeRotate is true.</param>
        /// <param name="relativeRotate">If true will add angle to the elements orientation. If false
        /// will translate the elements to their new orientation around the graphic elements center.</param>
        public static void Rotate(ICollection graphicElementCollection, float angle, bool relativeRotate)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                throw new System.ArgumentException(aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed"));
            }

            if (relativeRotate)
            {
                // Apply each rotate to each graphic element.
                foreach (aaGraphicElement ge in graphicElementCollection)
                {
                    // The target angle is folded back into the range -360..360 once, then the
                    // difference from the current angle is applied. For example, 350 + 20 = 370
                    // becomes 10, and the element rotates by 10 - 350 = -340.
                    float newangle = ge.Angle_Internal + angle;
                    // Make new angle between -360 and 360
                    if (newangle >= 360f) { newangle -= 360f; }

                    if (newangle <= -360f) { newangle += 360f; }
                    
                    ge.Rotate(newangle - ge.m_angle);
                }
            }
            else
            {
                // Rotate the selection about the center of the combined BoundingRect.
                aaRectangleStruct br = aaRectangleStruct.Empty;
                foreach (aaGraphicElement element in graphicElementCollection)
                {
                    // A null entry throws during the bounds pass, before any element has been
                    // rotated.
                    if (element == null)
                    {
                        throw new System.ArgumentException(aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed"));
                    }

                    // An all-zero rectangle counts as "not yet seeded", so the first element's
                    // bounding rectangle starts the union.
                    if (br.X == 0 && br.Y == 0 && br.Width == 0 && br.Height == 0)
                    {
                        br = element.BoundingRect;
                    }
                    else
                    {
                        br.Union(element.BoundingRect);
                    }
                }

                // Rotate the elements individually about the boundingrect center.
                PointF bc = new PointF(br.X + br.Width * 0.5f, br.Y + br.Height * 0.5f);
                foreach (aaGraphicElement graphicElement in graphicElementCollection)
                {
                    graphicElement.Rotate(angle, bc);
                }
            }
        }

        /// <summary>
        /// Flip the collection of graphic elements.
        /// </summary>
        /// <param name="graphicElementCollection">ICollection of graphic elements to flip.</param>
        /// <param name="flipDirection">Direction to flip the elements horizontal/vertical.</param>
        public static void Flip(ICollection graphicElementCollection, aaFlipDirection flipDirection)
        {
            // Error checking.
            if (graphicElementCollection == null || graphicElementCollection.Count < 1)
            {
                throw new System.ArgumentException(aaGraphicLibraryResource.GetString("GraphicElementCollectionsNullsNotAllowed"));
            }

			if(graphicElementCollection.Count == 1)
			{
		        IEnumerator enumerator = graphicElementCollection.GetEnumerator();
				enumerator.Reset();
				if (enumerator.MoveNext())
				{
					// A single element is flipped about itself. In both branches each element
					// flips on its own.
					aaGraphicElement graphicElement = enumerator.Current as aaGraphicElement;
					graphicElement.Flip(flipDirection);
					return;
		        }
            }
            else
            {
                foreach (aaGraphicElement graphicElement in graphicElementCollection)
                {
                    graphicElement.Flip(flipDirection);
                }
            }
        }

		#endregion

		#region Element Names

		/// <summary>
		/// Generates and returns a graphic container object element ID. This ID is unique within this graphic object.
		/// </summary>
		/// <returns>Container element ID.</returns>
		public uint CreateElementID()
		{
			// Ids are issued by the outermost container, so they are unique across the whole
			// nested graphic rather than per container.
			aaGraphicContainer parentContainer = ParentContainer;
			if (parentContainer != null)
			{
				return parentContainer.CreateElementID();
			}
			else
			{
				// The counter is a uint that is pre-incremented. The first id after a zero counter
				// is 1.
				m_lastUsedId++;
				return m_lastUsedId;
			}
		}

		/// <summary>
		/// Looks in this container, and any child container to see if an element with
		/// the provided name exists. 
		/// </summary>
		/// <param name="name">Name to test for existence</param>
		/// <returns>True if the element name exists in this container or any child container.</returns>
		public bool ElementNameExistsAnywhereInSymbol(string name)
		{
			// loop through all the elements.
			int count = m_graphicElementList.Count;

			for (int i = 0; i < count; i++)
			{
				aaGraphicElement tempGE = m_graphicElementList[i] as aaGraphicElement;

				if (tempGE != null)
				{
					// Names are compared case-insensitively under the current culture, so results
					// can vary with the UI culture.
					if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(name, tempGE.m_name, CompareOptions.IgnoreCase) == 0)
					{
						return true;
					}

					// Groups and other nested containers are searched, but embedded symbols are
					// not. Names inside a symbol belong to that symbol.
					if (tempGE is aaGraphicContainer && !(tempGE is aaEmbeddedSymbol))
					{
						aaGraphicContainer graphicContainer = tempGE as aaGraphicContainer;

						if (graphicContainer.ElementNameExistsAnywhereInSymbol(name))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Search in the current container.
		/// </summary>
        /// <param name="name">Name to search for.</param>
        /// <param name="exactMatch">
        /// If true only the element with the full dotted name is returned; if false the
        /// deepest element found along the dotted name is returned.
        /// </param>
        /// <returns>aaGraphicElement object if found else null</returns>
        public aaGraphicElement GetElement(string name, bool exactMatch)
        {
            string currElementName;
            string remainingElementName = String.Empty;

            // Only the first segment of a dotted name is matched here; the rest is resolved by the
            // child container. For example, "G1.Rect2" finds G1 and then asks it for "Rect2".
            int separatorPos = name.IndexOf(".");
            if (separatorPos != -1)
            {
                currElementName = name.Substring(0, separatorPos);
                remainingElementName = name.Substring(separatorPos + 1);
            }
            else
            {
                currElementName = name;
            }

            // From Search in element list array
            if (m_graphicElementArray != null)
            {
                int count = m_graphicElementArray.Length;

                for (int i = 0; i < count; i++)
                {
                    aaGraphicElement graphicElement = m_graphicElementArray[i];

                    if (graphicElement != null)
                    {
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(currElementName, graphicElement.m_name, CompareOptions.IgnoreCase) == 0)
                        {
                            // Element found.
                            if (graphicElement is aaGraphicContainer && remainingElementName != String.Empty)
                            {
                                aaGraphicContainer container = graphicElement as aaGraphicContainer;
                                aaGraphicElement tempElement = container.GetElement(remainingElementName, exactMatch);

                                // With exactMatch, a failed lookup deeper down returns null.
                                // Without it, the deepest container that did match is returned
                                // instead.
                                if (exactMatch)
                                {
                                    return tempElement;
                                }
                                else
                                {
                                    if (tempElement == null)
                                    {
                                        return graphicElement;
                                    }
                                    else
                                    {
                                        return tempElement;
                                    }
                                }
                            }
                            else
                            {
                                return graphicElement;
                            }
                        }
                    }
                }
            }

            else // Search in element list
            {
                int count = this.m_graphicElementList.Count;
                for (int i = 0; i < count; i++)
                {
                    aaGraphicElement graphicElement = m_graphicElementList[i] as aaGraphicElement;
                    if (graphicElement != null)
                    {
                        if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.Compare(currElementName, graphicElement.m_name, CompareOptions.IgnoreCase) == 0)
                        {
                            // Element found.
                            if (graphicElement is aaGraphicContainer && remainingElementName != String.Empty)
                            {
                                aaGraphicContainer container = graphicElement as aaGraphicContainer;
                                aaGraphicElement tempElement = container.GetElement(remainingElementName, exactMatch);

                                if (exactMatch)
                                {
                                    return tempElement;
                                }
                                else
                                {
                                    if (tempElement == null)
                                    {
                                        return graphicElement;
                                    }
                                    else
                                    {
                                        return tempElement;
                                    }
                                }
                            }
                            else
                            {
                                // A dotted name that ends on a non-container returns that element
                                // only when exactMatch is off.
                                if ((exactMatch == false) || (exactMatch == true && remainingElementName == String.Empty))
                                {
                                    return graphicElement;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the element with its hierarchical element id.
        /// </summary>
        /// <param name="id">Hierarchical element id to find.</param>
        /// <returns>aaGraphicElement object if found else null</returns>
        public aaGraphicElement GetElementbyHierarchicalID(String id)
        {
            aaGraphicElement tempElement = null;
            // Each dotted segment is an element id resolved one level deeper. For example, "3.7"
            // finds container 3 and then element 7 inside it. Convert.ToInt32 throws on a segment
            // that is not a number.
            string[] idArray = id.Split(new char[] { '.' });
            // If more than one
            if (idArray.Length > 1)
            {
                aaGraphicContainer graphicContainer = GetElementByID(Convert.ToInt32(idArray[0])) as aaGraphicContainer;
                if (graphicContainer != null)
                {
                    // Everything after the first dot is passed to the child container. A segment
                    // that is not a container ends the search with null.
                    tempElement = graphicContainer.GetElementbyHierarchicalID(id.Substring(id.IndexOf(".") + 1));
                }
            }
            else
            {
                tempElement = GetElementByID(Convert.ToInt32(id));
            }

            return tempElement;
        }
        #endregion Element Names
    }
}
