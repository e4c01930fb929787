/*
 * Defines undoable commands that each hold a saved state. When Do runs, a command puts that state
 * back on a graphic element or locale manager and registers an inverse command holding the state
 * it replaced. Running the inverse later swaps the states again, so one class serves both
 * directions. Each Do hands its new inverse to aaUndoManager.Add and disposes it if Add returns
 * false. Dispose releases saved state and suppresses finalization, so a finalizer runs only when
 * Dispose was skipped, and it logs that through aaVisLogger.
 */
using System;

using ElleLix.Visualization.GraphicLibrary ;


namespace ElleLix.Visualization.GraphicLibrary
{
    #region Base Class
    /// <summary>
    /// Base class for undoable commands.
    /// </summary>
    public abstract class aaBaseUndoUnit
    {
        #region Data Members

        protected string m_description ;
        protected bool m_disposingMain ;
        protected bool m_disposingObjects ;

        #endregion

        #region Constructors/Destructors/Dispose

        public aaBaseUndoUnit(string bstrDescription)
        {
            m_description = bstrDescription ;
        }

        /// <summary>
        /// This runs only when Dispose was not called, because Dispose suppresses finalization. It
        /// just logs the missed disposal.
        /// </summary>
        ~aaBaseUndoUnit()
        {
            aaVisLogger.LogDisposeError(this.GetType()) ;
        }

        public virtual void Dispose()
        {
            m_description = null ;
            GC.SuppressFinalize(this) ;
        }

        #endregion

        #region Interface

        /// <summary>
        /// Applies the saved state and, given a non-null manager, registers the inverse command.
        /// Every subclass here returns true.
        /// </summary>
        public abstract bool Do (aaUndoManager  pUndoManager) ;

        /// <summary>
        /// The default ignores commit and defers to Do.
        /// </summary>
        public virtual bool DoWithCommit(aaUndoManager pUndoManager, bool commit)
        {
            return Do(pUndoManager);
        }
        #endregion
        #region Properties
        public virtual string Description
        {
            get 
            {
                return  m_description;
            }
        }   
        public virtual bool DisposingMain {
            get {
                return  m_disposingMain;
            }
            set 
            {
                m_disposingMain = value;
            }
        } // DisposingMain
        public virtual bool DisposingObjects {
            get {
                return  m_disposingObjects;
            }
            set 
            {
                m_disposingObjects = value;
            }
        } // DisposingObjects
        #endregion    
    }
    #endregion

    #region Command Implementations

    internal class aaLocaleSwitchCommand : aaBaseUndoUnit
    {
        #region Data Members

        private object  m_graphicElement ;
        private string  m_originalLocale ;

        #endregion


        #region Constructors/Destructors/Dispose

        /// <summary>
        /// originalLocale is the locale that Do restores. Unlike graphicElement, it is not checked
        /// for null.
        /// </summary>
        internal aaLocaleSwitchCommand(object graphicElement, string originalLocale, string description)
            : base(description)
        {
 
            if (graphicElement == null)	
                 throw new ArgumentException ("graphicElement cannot be null") ;
 
             m_graphicElement = graphicElement ;
             m_originalLocale = originalLocale ;
           
        }

        ~aaLocaleSwitchCommand()
        {
               aaVisLogger.LogDisposeError(this.GetType()) ;
        }
        
        public override void Dispose()
        {
             m_graphicElement = null ;
            base.Dispose() ;
        }

        #endregion

        #region Interface

        public override bool Do (aaUndoManager  pUndoManager) 
        {
            bool  	               bRet         = true;
            // Do acts only on an aaGraphicContainer whose current locale is non-empty. Any other
            // element leaves state untouched and registers no inverse, but Do still returns true.
            if (m_graphicElement != null)
            {
                aaGraphicElement   graphicElement = m_graphicElement as aaGraphicElement;

                if (graphicElement != null)
                {
                    if (graphicElement is aaGraphicContainer)   
                    {
                        string locale = (graphicElement as aaGraphicContainer).Locale;

                        if (locale.Length > 0 &&
                            graphicElement is aaGraphicContainer)
                        {
                            aaGraphicContainer container = (graphicElement as aaGraphicContainer);
                            
                            // Events are suspended around the assignment so the restore itself
                            // raises no property change. OnLocaleUndo then runs once the restored
                            // locale is in place.
                            container.SuspendPropertyChangeEvents();
                            (graphicElement as aaGraphicContainer).Locale = m_originalLocale;
                            container.ResumePropertyChangeEvents();

                            container.OnLocaleUndo();
                            
                            if (pUndoManager != null)
                            {
                                   // The inverse stores the locale that was current before the
                                   // restore. For example, with current fr and saved en, Do sets
                                   // en and registers a command that will set fr.
                                   aaLocaleSwitchCommand     changeLocaleCommand = 
                                       new aaLocaleSwitchCommand(graphicElement, locale, m_description) ;
                                   if (changeLocaleCommand != null)
                                   {
                                    // If Add returns false, the manager did not take the command,
                                    // so it is disposed here. Only a command that Add accepted
                                    // stays alive.
                                    if (!pUndoManager.Add (changeLocaleCommand))
                                    {
                                        changeLocaleCommand.Dispose();
                                    }
                                       changeLocaleCommand = null ;
                                   }
                            }
                            
                        }
               
                    } 
                    
                    graphicElement = null;
					
	            }
            }

           return (bRet);
        }

       #endregion
    }

    public class aaLocalizedElementLocaleCommand : aaBaseUndoUnit
    {
        #region Data Members

        private aaLocaleManager m_localeManager;
        private aaLocalizedElementList m_localizedElementList;

        #endregion


        #region Constructors/Destructors/Dispose

        /// <summary>
        /// Snapshots a clone of the element's current localized entry, looked up by ElementID. With
        /// no locale manager the list stays null and Do does nothing. With no entry the list is
        /// empty.
        /// </summary>
        public aaLocalizedElementLocaleCommand(
            aaGraphicElement graphicElement, 
            string description)
            : base(description)
        {
 
            if (graphicElement == null)	
                 throw new ArgumentException ("graphicElement cannot be null") ;
 
			m_localeManager = graphicElement.LocaleManager;
			if (m_localeManager != null)
			{
                m_localizedElementList = new aaLocalizedElementList ();
				aaLocalizedElement localizedElement = m_localeManager[graphicElement.ElementID]; 
				if (localizedElement != null)
				{
					m_localizedElementList.Add (localizedElement.Clone () as aaLocalizedElement);
				}
			}
        }
        
		/// <summary>
		/// Used for inverse commands. localizedElementList may be null when there was nothing to
		/// save.
		/// </summary>
		public aaLocalizedElementLocaleCommand(
			aaLocaleManager localeManager, 
			aaLocalizedElementList localizedElementList, 
			string description)
			: base(description)
		{
 
			if (localeManager == null)	
				throw new ArgumentException ("localeManager cannot be null") ;
 
			m_localeManager = localeManager ;
			m_localizedElementList = localizedElementList;

		}

        ~aaLocalizedElementLocaleCommand()
        {
               aaVisLogger.LogDisposeError(this.GetType()) ;
        }
        
        public override void Dispose()
        {
             m_localeManager = null ;
			if (m_localizedElementList != null)
			{
				m_localizedElementList.Dispose () ;
				m_localizedElementList = null;
			}

            GC.SuppressFinalize(this) ;
        }

        #endregion

        #region Interface

		public override bool Do (aaUndoManager  pUndoManager)
        {
            bool  	               bRet         = true;
			// Without an undo manager, nothing is applied, so the saved state is restored only
			// when an inverse can be recorded.
			if (pUndoManager != null)
			{
				aaLocaleManager localeManager = m_localeManager;
			
				aaLocalizedElementList originalElementList = null;
				if (localeManager != null)
				{
					// Before merging, the code clones the manager's current entry for each saved
					// ElementID it already holds, so the inverse can put it back. For example,
					// saved A and B with only A in the manager gives an inverse list holding A's
					// prior state.
					if (m_localizedElementList != null &&
						m_localizedElementList.Count > 0)
					{
						foreach (aaLocalizedElement localizedElement in m_localizedElementList)
						{
							if (localizedElement != null &&
								localeManager.Contains(localizedElement.ElementID))
							{
								if (originalElementList == null)
								{
									originalElementList = new aaLocalizedElementList();
								}
								originalElementList.Add(localeManager[localizedElement.ElementID].Clone() as aaLocalizedElement);
							}
						}
						// After merging, the saved list is cleared, disposed and dropped, so this
						// command applies its translations once. The inverse holds what is needed
						// to go back.
						localeManager.MergeTranslations(m_localizedElementList);
						m_localizedElementList.Clear();
						m_localizedElementList.Dispose();
						m_localizedElementList = null;
					}


					{
						// This is registered even when nothing was merged. In that case
						// originalElementList is null, and the inverse's Do merges nothing but
						// still registers its own inverse.
						aaLocalizedElementLocaleCommand configuredLocalesChangedCommand = new aaLocalizedElementLocaleCommand(localeManager, originalElementList, m_description);
						if (configuredLocalesChangedCommand != null)
						{
							if (!pUndoManager.Add(configuredLocalesChangedCommand))
							{
								configuredLocalesChangedCommand.Dispose();
							}
							configuredLocalesChangedCommand = null;
						}
					}
				}
				
			}

			return (bRet);
		}
       #endregion
    }

    public class aaConfiguredLocalesChangedCommand : aaBaseUndoUnit
    {
        #region Data Members

        private aaLocaleManager m_localeManager;
        private System.Collections.Generic.List<int> m_localeList;
        private aaLocalizedElementList m_localizedElementList;

        #endregion


        #region Constructors/Destructors/Dispose

        /// <summary>
        /// Captures a copy of the current locale list and a clone of all localized elements as the
        /// state to restore.
        /// </summary>
        public aaConfiguredLocalesChangedCommand(aaLocaleManager localeManager, string description)
            : base(description)
        {
 
            if (localeManager == null)	
                 throw new ArgumentException ("localeManager cannot be null") ;
 
           m_localeManager = localeManager;
			m_localeList = new System.Collections.Generic.List<int>(m_localeManager.Locales);
			m_localizedElementList = m_localeManager.CloneElements();
        }
        
		public aaConfiguredLocalesChangedCommand(aaLocaleManager localeManager, System.Collections.Generic.List<int> localeList, aaLocalizedElementList localizedElementList, string description)
			: base(description)
		{
 
			if (localeManager == null)	
				throw new ArgumentException ("localeManager cannot be null") ;
 
			m_localeManager = localeManager ;
			m_localeList = localeList;
			m_localizedElementList = localizedElementList;
		}

        ~aaConfiguredLocalesChangedCommand()
        {
               aaVisLogger.LogDisposeError(this.GetType()) ;
        }
        
        public override void Dispose()
        {
             m_localeManager = null ;
			if (m_localeList != null)
			{
				m_localeList.Clear () ;
				m_localeList = null;
			}

			if (m_localizedElementList != null)
			{
				m_localizedElementList.Dispose () ;
				m_localizedElementList = null;
			}

            GC.SuppressFinalize(this) ;
        }

        #endregion

        #region Interface

		public override bool Do (aaUndoManager  pUndoManager)
        {
            bool  	               bRet         = true;
			// This needs both an undo manager and a locale manager. Otherwise the command changes
			// nothing and returns true.
			if (pUndoManager != null && m_localeManager != null)
			{
				// The current locales and elements are captured before anything is overwritten,
				// because they become the inverse command's saved state.
				System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>(m_localeManager.Locales);
				aaLocalizedElementList tList = m_localeManager.CloneElements();

				if (m_localeList != null)
				{
					// A null saved locale list or element list skips that part of the restore.
					m_localeManager.Locales = m_localeList;
				}

				if (m_localizedElementList != null)
				{
					m_localeManager.MergeTranslations (m_localizedElementList);
					m_localizedElementList.Clear();
					m_localizedElementList.Dispose();
					m_localizedElementList = null;
				}

				aaConfiguredLocalesChangedCommand configuredLocalesChangedCommand = new aaConfiguredLocalesChangedCommand(m_localeManager, list, tList, m_description);
				if (configuredLocalesChangedCommand != null)
				{
					if (!pUndoManager.Add (configuredLocalesChangedCommand))
					{
						configuredLocalesChangedCommand.Dispose();
					}
					configuredLocalesChangedCommand = null;
				}

			}

			return (bRet);
		}

       #endregion
    }

	#region Line Style Command Implementation

    /// <summary>
    /// Swaps either the element's line style or its line colour fill, depending on which
    /// constructor set which field. The other field stays null.
    /// </summary>
    internal class aaLineStyleCommand : aaBaseUndoUnit
    {
        #region Data Members

		private aaGraphicElement      m_graphicElement;
        private aaLineStyle m_originalLineStyle;
		private aaFillStyle m_originalFillStyle;


        #endregion


        #region Constructors/Destructors/Dispose

        internal aaLineStyleCommand ( aaGraphicElement    graphicElement, aaLineStyle originialLineStyle, string description)
            : base(description)
        {
 
            if (graphicElement == null)	
                 throw new ArgumentException ("graphicElement cannot be null") ;
 
            m_graphicElement = graphicElement ;
            // Stores a clone of the passed style, which Dispose later releases, rather than the
            // caller's object.
            m_originalLineStyle = originialLineStyle.Clone() ;
           
        }

		internal aaLineStyleCommand ( aaGraphicElement graphicElement, aaFillStyle originialFillStyle, string description)
			: base(description)
		{
 
			if (graphicElement == null)	
				throw new ArgumentException ("graphicElement cannot be null") ;
 
			m_graphicElement = graphicElement ;
			m_originalFillStyle = originialFillStyle.Clone() ;

		}


        ~aaLineStyleCommand()
        {
               aaVisLogger.LogDisposeError(this.GetType()) ;
        }
        
        public override void Dispose()
        {
             if (m_originalLineStyle != null)
             {
                m_originalLineStyle.Dispose () ;
                m_originalLineStyle = null ;
             }
			    if (m_originalFillStyle != null)
    		 {
        	      m_originalFillStyle.Dispose () ;
 				 m_originalFillStyle = null ;
   				 }
            m_graphicElement = null ;
            base.Dispose() ;
        }

        #endregion

        #region Interface

		public override bool Do (aaUndoManager  pUndoManager)
        {
			if (m_graphicElement != null)
			{
				// Property-change events are held from here until the matching resume at the end,
				// covering both branches.
				m_graphicElement.SuspendPropertyChangeEvents() ;
				// Both branches need the element's line style data and its LineStyle to be
				// present. Otherwise Do changes nothing but still returns true.
				if (m_graphicElement.m_lineStyleData != null && m_graphicElement.m_lineStyleData.LineStyle != null)
				{
					if (m_originalLineStyle != null)     
					{
						// The current style is cloned before it is replaced so it can seed the
						// inverse command. That constructor clones again, so this local copy is
						// disposed below.
						aaLineStyle   lineStyle = m_graphicElement.m_lineStyleData.LineStyle.Clone() ;
						m_graphicElement.m_lineStyleData.LineStyle = m_originalLineStyle.Clone() ;

						if (pUndoManager != null)
						{
							   aaLineStyleCommand     boundsCommand = 
								   new aaLineStyleCommand(m_graphicElement, lineStyle, m_description) ;
							   if (boundsCommand != null)
							   {
								if (!pUndoManager.Add (boundsCommand))
								{
									boundsCommand.Dispose();
								}
								boundsCommand = null ;
							   }
						}
                        if (lineStyle != null)
                        {
                            lineStyle.Dispose();
                            lineStyle = null;
                        }
					}
						else if (m_originalFillStyle != null)     
					{
						// In the fill-style branch, the saved fill replaces the line colour, and
						// the previous colour becomes the inverse's saved fill.
						aaFillStyle   fillStyle = m_graphicElement.m_lineStyleData.LineColor.Clone() ;
						m_graphicElement.m_lineStyleData.LineColor = m_originalFillStyle.Clone() ;

						if (pUndoManager != null)
						{
							aaLineStyleCommand     boundsCommand = 
								new aaLineStyleCommand(m_graphicElement, fillStyle, m_description) ;
							if (boundsCommand != null)
							{
								if (!pUndoManager.Add (boundsCommand))
								{
									boundsCommand.Dispose();
								}
								boundsCommand = null ;
							 }
						}
						if (fillStyle != null)
						{
							fillStyle.Dispose();
							fillStyle = null;
						}
					}
				} 
                       
               m_graphicElement.ResumePropertyChangeEvents() ;
            }

            return (true);
		}

       #endregion
    }

	#endregion

    #endregion
}
