/*
 * Exposes the element's state to the editor, scripts and runtime. Several members create their
 * object on first read and keep it, among them the clipping path, the widened hit-test path, the
 * animation list and the attribute and runtime property managers. Locale, locale ID, root and
 * symbol lookups walk up the owning or parent container chain. Most browsable setters report the
 * change to the parent container in design mode before storing it. In runtime mode they notify the
 * runtime property manager after storing, then invalidate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.MessageExchange;
using ElleLix.Core;
using ElleLix.Scripting;

namespace ElleLix.Visualization.GraphicLibrary
{
    // <summary>
    // File: aaGraphicElement.cs
    // Purpose: Visualization abstract base class aaGraphicElement
    // 
    // 
    // </summary>
    public abstract partial class aaGraphicElement : ICloneable, IDisposable, ICustomTypeDescriptor, IScriptable2, IScriptable, IArrangedElement
    {
		#region Public Properties

		[Browsable(false)]
		public float ZeroHeightBase
		{
			get { return m_zeroHeightBase; }
			set { m_zeroHeightBase = value; }
		}

		// Member retained for internal use only.
		[Browsable(false)]
        internal GraphicsPath Path
        {
            // The path comes from GetPath on the first read and is kept in m_transformedPath, so
            // later reads reuse it until that field is cleared.
            get
            {
                if (m_transformedPath == null)
                {
                    m_transformedPath = GetPath();
                }
                return m_transformedPath;
            }
        }

        // the path used to determine mouse hit testing, it is the bigger one for the lineweight
        [Browsable(false)]
        public GraphicsPath VisualPath
        {
            // Built once from a clone of Path, so widening for hit testing never changes the path
            // used for drawing; it stays null when Path is null.
            get
            {
                if (m_visualPath == null)
                {
                    GraphicsPath path = Path;
                    if (path != null)
                    {
                        m_visualPath = path.Clone() as GraphicsPath;

                        if (m_lineStyleData != null && m_lineStyleData.m_lineStyle != null)
                        {
                            // Only the pen's geometry matters here, so the colour is empty; the
                            // width is raised to at least 1 so a zero-weight line still gets a hit
                            // area.
                            using (Pen mypen = new Pen(Color.Empty, Math.Max(1, m_lineStyleData.m_lineStyle.Weight)))
                            {
                                // Need set the linecap to round to catch all hit test
                                // for line. Otherwise, some space in the line did not 
                                // have the hit test.

                                if (m_isOpenShape)
                                    m_lineStyleData.ApplyLineCapsToPen(mypen);

                                // If Widen throws, the exception is swallowed and the cached
                                // hit-test path stays the un-widened clone.
                                try
                                {
                                    m_visualPath.Widen(mypen);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }
                return m_visualPath;
            }

        }
        [Browsable(false)]
        public virtual string OwningObjectTagname
        {
            // Both owner properties are read through the owning container, so an element without
            // one reports an empty string; assigned values are discarded.
            get
            {
                if (m_owningContainer == null)
                {
                    return String.Empty;
                }
                return m_owningContainer.OwningObjectTagname;
            }
            set
            {
                // nothing will happen. 
            }
        }
        [Browsable(false)]
        public virtual string OwningObject
        {
            get
            {
                if (m_owningContainer == null)
                {
                    return String.Empty;
                }
                return m_owningContainer.OwningObject;
            }
            set
            {
                // nothing will happen. 
            }
        }
        // if it is true, The locked member will be ignored for current main
        //  container.
        [Browsable(false)]
        public bool IgnoreLocked
        {
            get
            {
                return m_ignoreLocked;
            }
            set
            {
                m_ignoreLocked = value;
            }
        }
        /// <summary>
        /// Get the instance of aaLineStyleData type for the element which the line style assoicated with.  Return null if it is not assigned at all.
        /// </summary>
        [Browsable(false)]
        public aaLineStyleData LineStyleData
        {
            get { return m_lineStyleData; }
        }
        /// <summary>
        /// Get the instance of aaTextStyleData type for the element which the text style assoicated with.  Return null if it is not assigned at all.
        /// </summary>
        [Browsable(false)]
        public aaTextStyleData TextStyleData
        {
            get { return m_textStyleData; }
        }
        /// <summary>
        /// Get the instance of aaFillStyleData type for the element which the filling style assoicated with.  Return null if it is not assigned at all.
        /// </summary>
        [Browsable(false)]
        public aaFillStyleData FillStyleData
        {
            get { return m_fillStyleData; }
        }
        [Browsable(false)]
        internal Int32 LineWeight_Internal
        {
            // In runtime mode, with m_useParentLineWeight set, the weight stored from the parent
            // wins over the element's own style. Otherwise the line style's weight is used. With
            // no line style the result is 0.
            get
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && m_useParentLineWeight)
                {
                    return m_parentLineWeight;
                }
                else if (m_lineStyleData != null && m_lineStyleData.m_lineStyle != null)
                {
                    return m_lineStyleData.m_lineStyle.Weight;
                }
                return 0;
            }
        }
        [Browsable(false)]
        public int SuspendPropertyChangeEventCount
        {
            get { return m_suspendPropertyChangeEventCount; }
        }
        [Browsable(false)]
		public UInt32 ElementID
        {
            get 
            { 
                return m_elementId; 
            }
            set 
            { 
                m_elementId = value; 
            }
        }
        [Browsable(false)]
        public bool PropertyChangesSuspended
        {
            // True while m_suspendPropertyChangeEventCount is above zero, so nested suspensions
            // each hold it true until the count returns to zero.
            get { return m_suspendPropertyChangeEventCount > 0; }
        }
        [Browsable(false)]
        public virtual bool CanChangeWidth
        {
            // Width is fixed by any dock that stretches across the width (Fill, Top or Bottom);
            // for example Dock = Left still allows a width change but blocks height.
            get
            {
                // Some objects should not have their width changed in GraphicEditor, however need edit capability programatically
                // E.g., Display Pipe. For such objects, we create a public property "IgnoreLocked" through which we can avoid
                // compile error in designmode or actionmode. We did not modify IsLocked property of any objects, so we have
                // less impact to the standard code.
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !m_ignoreLocked)
                {
                    // Only in design mode, and only while IgnoreLocked is false, does the locked
                    // flag also block resizing; in runtime and other modes the dock alone decides.
                    return !m_locked && m_dock != DockStyle.Fill &&
                        m_dock != DockStyle.Bottom && m_dock != DockStyle.Top;
                }
                else
                {
                    return (m_dock != DockStyle.Fill) && (m_dock != DockStyle.Bottom) &&
                        (m_dock != DockStyle.Top);
                }
            }
        }
        [Browsable(false)]
        public virtual bool CanChangeHeight
        {
            // Mirrors CanChangeWidth for the vertical axis: Fill, Left and Right docks fix the
            // height, and the locked flag counts only in design mode without IgnoreLocked.
            get
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !m_ignoreLocked)
                {
                    return !m_locked && m_dock != DockStyle.Fill &&
                        m_dock != DockStyle.Right && m_dock != DockStyle.Left;
                }
                else
                {
                    return (m_dock != DockStyle.Fill) && (m_dock != DockStyle.Right) &&
                        (m_dock != DockStyle.Left);
                }
            }
        }
        // a generic CanChangeSize is available, it should return true in most cases.
        // have to consider the locked case
        [Browsable(false)]
        public virtual bool CanChangeSize
        {
            // Only a Fill dock blocks a general resize, since every other dock still leaves one
            // axis free; the locked flag is handled as for width and height.
            get
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design && !m_ignoreLocked)
                {
                    return !m_locked && m_dock != DockStyle.Fill;
                }
                else
                {
                    return m_dock != DockStyle.Fill;
                }
            }
        }
        [Browsable(false)]
        public virtual bool CanFlip
        {
            // Unlike the size checks, flipping and rotating ignore design mode and IgnoreLocked
            // and depend only on the locked flag.
            get
            {
                return !m_locked;
            }
        }
        [Browsable(false)]
        public virtual bool CanRotate
        {
            get
            {
                return !m_locked;
            }
        }
        [Browsable(false)]
        public virtual bool IsWindowed
        {
            get
            {
                    return false;
            }
        }
        [Browsable(false)]
        internal bool IsCloning
        {
            get
            {
                return m_isCloning;
            }
            // The flag is pushed down to every non-null animation in the list so they see the same
            // cloning state as their element; with no animation list only the element's field
            // changes.
            set
            {
                m_isCloning = value;
                if (m_animations != null)
                {
                    foreach (aaAnimation animation in m_animations.ValueArray)
                    {
                        if (animation != null)
                            animation.IsCloning = m_isCloning;
                    }
                }

            }
        }
        #region common property to control animation
        /// <summary>
        /// set or get parent container. Parent container and owning container
        /// are quite same
        /// </summary>
        [Browsable(false)]
        public aaGraphicContainer ParentContainer
        {
            get
            {
                return m_container;
            }
            set
            { 
                m_container = value;
            }
        }
        /// <summary>
        /// get root container for the container
        /// </summary>
        [Browsable(false)]
        public aaGraphicContainer RootContainer
        {
            // Climbs through ParentContainer recursively; an element with no parent container
            // returns itself when it is a container, or null otherwise.
            get
            {
                aaGraphicContainer mainContainer = this.m_container;
                if (mainContainer != null && mainContainer.ParentContainer !=null)
                {
                    return mainContainer.RootContainer; 
                }
                else if ( mainContainer != null)
                {
                    return mainContainer;
                }
                else
                {
                    if ( this is aaGraphicContainer)
                        return this as aaGraphicContainer ;  
                    else
                        return null ; 
                } 
           }
        }
        [Browsable(false)]
        public aaGraphicContainer ParentSymbolContainer
        {
            // Starts at the owning container, or at the element itself when it is a container
            // without an owner. It then climbs owners until an aaEmbeddedSymbol is found, and
            // returns null if none is found.
            get
            {
                aaGraphicContainer s_container = this.OwningContainer;
                if (s_container == null)
                {
                    s_container = this as aaGraphicContainer;
                }
                while (s_container != null && !(s_container is aaEmbeddedSymbol))
                {
                    s_container = s_container.OwningContainer;
                }
                
                return s_container;
            }
        }
        [Browsable(false)]
        public virtual aaGraphicContainer OwningContainer
        {
            get { return m_owningContainer; }
            set 
            { 
                m_owningContainer = value;
            }
        }
        [Browsable(false)]
        public virtual aaLocaleManager LocaleManager
        {
            // The nearest embedded symbol's manager wins. Otherwise a symbol display container
            // uses its own manager and any other element uses its parent container's, which may be
            // null.
            get
            {
                aaGraphicContainer parentSymbolContainer = ParentSymbolContainer;
                if (parentSymbolContainer != null)
                {
                    return parentSymbolContainer.m_localeManager;
                }
                aaGraphicContainer graphicContainer;
                if (this is aaSymbolDisplayContainerBase)
                {
                    graphicContainer = this as aaGraphicContainer;
                }
                else
                {
                    graphicContainer = ParentContainer;
                }
                if (graphicContainer != null)
                {
                    return graphicContainer.m_localeManager;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Null is ignored. A container disposes its own manager and stores the new one; a
                // manager resolved from an ancestor is left alone, and a plain element holds none.
                if (value != null)
                {
                    // Only a container holds its own manager; for any other element
                    // myLocaleManager starts as null, so nothing is disposed or stored.
                    aaLocaleManager myLocaleManager = this is aaGraphicContainer ? ((aaGraphicContainer)this).m_localeManager : null;
                    if (value != myLocaleManager)
                    {
                        if (myLocaleManager != null)
                        {
                            myLocaleManager.Dispose();
                            myLocaleManager = null;
                        }
                        aaGraphicContainer graphicContainer = this as aaGraphicContainer;
                        if (graphicContainer != null)
                        {
                            graphicContainer.m_localeManager = value;
                        }
                    }
                }
            }
        }
        [Browsable(false)]
        public virtual int LocaleID
        {
            // Delegates up the parent chain, so every element under one root shares the root's
            // locale ID.
            get
            {
                if (m_container != null)
                {
                    return m_container.LocaleID;
                }
                // With no parent container the locale ID falls back to the current thread's
                // culture.
                return System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
            }
            set
            {
                // Without a parent container the assigned value is dropped.
                if (m_container != null)
                {
                    m_container.LocaleID = value;
                }
            }
        }
        [Browsable(false)]
        internal virtual bool IsInPrimaryLocale
        {
            get
            {
                // An element with no parent container counts as being in the primary locale;
                // otherwise the container's answer is used.
                return (m_container == null) || m_container.IsInPrimaryLocale;
            }
        }
        /// <summary>
        /// Gets a aaLocaleManager instance of the parent element in the layered inheritance chain.
        /// Applicable for symbols and symbol instances.
        /// </summary>
        [Browsable(false)]
        public virtual aaLocaleManager ParentLocaleManager
        {
            get
            {
                // The base element has no layered parent, so this returns null; derived symbol
                // types may override it.
                return null;
            }
        }
        /// <summary>
        /// Gets the parent of the parent embedded symbol
        /// </summary>
        [Browsable(false)]
        internal aaEmbeddedContainerElement TopmostEmbeddedContainerElement
        {
            get
            {
                // Null unless the direct owner is an embedded container element; from there it
                // climbs while each owner is also one and returns the outermost of that unbroken
                // run.
                aaEmbeddedContainerElement topmostEmbeddedContainer = this.m_owningContainer as aaEmbeddedContainerElement;
                while (topmostEmbeddedContainer != null && topmostEmbeddedContainer.m_owningContainer is aaEmbeddedContainerElement)
                {
                    topmostEmbeddedContainer = topmostEmbeddedContainer.m_owningContainer as aaEmbeddedContainerElement;
                }
                return topmostEmbeddedContainer;
            }
        }
        /// <summary>
        /// Get the shared ambient data
        /// </summary>
        [Browsable(false)]
        public virtual aaSharedAmbientData SharedAmbientData
        {
            // Returns the stored field as it is; no instance is created here.
            get
            {
                return m_sharedAmbientData;
            }
        }
        /// <summary>
        /// this is used internally to set a name without the renaminoutine. e.g. when
        /// We paste a copied object to a different container, we can lose track of what
        /// the original name was
        /// </summary>            
        [Browsable(false)]
        public virtual string NameWithoutRename
        {
            get 
            { 
                return m_name; 
            }
            // Assigning the current name returns early. A new name is still checked by the owning
            // container, but no change notification, name-changed event, attribute re-registration
            // or hierarchical name update follows.
            set 
            {
                if (value == m_name)
                {
                    return;
                }
                if (m_owningContainer != null)
                {
                    m_owningContainer.ValidateName(this, value);
                }
                m_name = value; 
            }
        }

        [aaLocalizedCategory("Category.Graphic"),
        aaLocalizedDescription("GraphicElement.NameDescription"),
        DefaultValue(""),
        MergableProperty(false),
        Browsable(true)]
        public virtual string Name
        {
            get { return m_name; }
            // Same name is a no-op. The owning container checks the new name first, so a rejected
            // name never reaches the notifications below.
            set 
            {
                if (value == m_name)
                {
                    return;
                }
                if (m_owningContainer != null)
                {
                    m_owningContainer.ValidateName(this, value);
                }

                if (m_container != null)
                {
                   // The design-mode notification gets the new value and the old m_name, which has
                   // not been overwritten yet.
                   if(m_container.DesignMode == aaDesignMode.Design)
                   {
                       m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Name, value, m_name); 
                   }

                   // Handlers receive the old name then the new one, and only when the element has
                   // a parent container.
                   if (GraphicElementNameChangedEvent != null)
                   {
                       GraphicElementNameChangedEvent(m_name, value);
                   }
                }

                // Attributes are unregistered under the old name before the rename. They are
                // re-registered afterwards only if unregistering reported that something was
                // registered.
                bool reRegGrapAtt = false;
                if(m_graphicAttributeManager != null)
                {
                    reRegGrapAtt = m_graphicAttributeManager.UnregisterGraphicAttributes(this);
                }

                m_name = value;
                // The hierarchical name is rebuilt from the new m_name, so it must follow the
                // assignment.
                RecalculateHierarchicalName(true);

                if(m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnRenameElement(this);
                }

                // The manager is checked again, so re-registration happens only when it still
                // exists after the rename.
                if (reRegGrapAtt && m_graphicAttributeManager != null)
                {
                    m_graphicAttributeManager.RegisterGraphicAttributes(this);
                }
            }
        }
        [Browsable(false)]
        public string HierarchicalName
        {
            get { return m_hierarchicalName; }
        }
        [Browsable(false)]
        public virtual string HierarchicalNameRelativeToGraphic
        {
            get
            {
                // Recursion stops at a symbol display container or at an element with no owner.
                // For example, element "Btn" in group "G" under the display container gives
                // "G.Btn".
                if (m_owningContainer == null || m_owningContainer is aaSymbolDisplayContainerBase)
                {
                    return m_name;
                }
                else
                {
                    return String.Format("{0}.{1}",m_owningContainer .HierarchicalNameRelativeToGraphic, m_name);
                }
            }
        }
        [Browsable(false)]
        public virtual bool IsTopMostSymbol
        {
            get
            {
                // Anything that is not an embedded symbol is always treated as top-most; an
                // embedded symbol is top-most only if no owner up the chain is also an embedded
                // symbol.
                bool isTopMostSym = true;
                // If this is an embedded symbol
                if (this is aaEmbeddedSymbol)
                {
                    // loop till all graphic containers for unless
                    // we find another embedded symbol
                    for (aaGraphicContainer ocontainer = m_owningContainer; ocontainer != null; ocontainer = ocontainer.OwningContainer)
                    {
                        // The first embedded symbol found among the owners settles the answer, so
                        // the walk breaks there.
                        if (ocontainer is aaEmbeddedSymbol)
                        {
                            isTopMostSym = false;
                            break;
                        }
                    }
                }
                return isTopMostSym;
            }
        }
        [Browsable(false)]
        public virtual string HierarchicalElementIDFromTopMostSymbol
        {
            get
            {
                // An element with no owning container returns an empty string.
                string hierarchicalElementID = String.Empty;
                aaGraphicContainer owningContainer = this.m_owningContainer;
                Stack parentContainers = new Stack();
                if (owningContainer != null)
                {

                    // Pushes owners from nearest to farthest. It stops before pushing the
                    // container whose own owner is null, so that root is left out unless it is the
                    // direct owner.
                    while (owningContainer != null)
                    {
                        parentContainers.Push(owningContainer);
                        owningContainer = owningContainer.OwningContainer;
                        if ((owningContainer != null) && (owningContainer.OwningContainer == null))
                            break;
                    }
                    // Popping goes from outermost to nearest. The first embedded symbol only
                    // switches collection on and is not recorded. Later groups are skipped, and
                    // containers before that symbol are not recorded.
                    bool hasTopMostSymbol = false;
                    while (parentContainers.Count > 0)
                    {
                        owningContainer = parentContainers.Pop() as aaGraphicContainer;
                        if (owningContainer != null)
                        {
                            // Example: element 9 in container 7, inside embedded symbol 3, under a
                            // root. The stack holds 3 then 7; 3 starts collection and 7 is
                            // recorded, giving "7" and then "7.9".
                            if (hasTopMostSymbol == false && (owningContainer is aaEmbeddedSymbol))
                            {
                                hasTopMostSymbol = true;
                            }
                            else if (owningContainer is aaGroup)
                            { 
                            }
                            else if (hasTopMostSymbol)
                            {
                                // Dotted IDs are joined outer to inner, with no leading dot on the
                                // first one.
                                if (hierarchicalElementID == String.Empty)
                                {
                                    hierarchicalElementID = owningContainer.ElementID.ToString();
                                }
                                else
                                {
                                    hierarchicalElementID += ("." + owningContainer.ElementID.ToString());
                                }
                            }
                        }
                    }
                    // The element's own ID is always appended, with a dot only when an owner ID
                    // came before it.
                    if (hierarchicalElementID == String.Empty)
                    {
                        hierarchicalElementID += (m_elementId.ToString());
                    }
                    else
                    {    
                        hierarchicalElementID +=("." + m_elementId.ToString());
                    }
                }
                return hierarchicalElementID;
            }
        }
        
        /// <summary>
        /// Similar to HierarchicalElementIDFromTopMostSymbol, but stops if groups need
        /// to be included in the hierarchy. Should not be used on instances of symbolInsts, containergroups, or groups.
        /// </summary>
        [Browsable(false)]
        internal string HierarchicalElementID
        {
            get
            {
                // Uses the same owner walk as HierarchicalElementIDFromTopMostSymbol, but records
                // every popped container with a non-zero ID, whatever its type, and needs no
                // symbol to start.
                string hierarchicalElementID = String.Empty;
                aaGraphicContainer owningContainer = this.m_owningContainer;
                Stack parentContainers = new Stack();
                if (owningContainer != null)
                {
                    while (owningContainer != null)
                    {
                        parentContainers.Push(owningContainer);
                        owningContainer = owningContainer.OwningContainer;
                        if ((owningContainer != null) && (owningContainer.OwningContainer == null))
                            break;
                    }
                    while (parentContainers.Count > 0)
                    {
                        owningContainer = parentContainers.Pop() as aaGraphicContainer;
                        // Containers with ID 0 are skipped. For example, element 9 in container 4
                        // inside group 0 under a root gives "4.9".
                        if (owningContainer != null && owningContainer.ElementID > 0)
                        {
                            if (hierarchicalElementID == String.Empty)
                            {
                                hierarchicalElementID = owningContainer.ElementID.ToString();
                            }
                            else
                            {
                                hierarchicalElementID += ("." + owningContainer.ElementID.ToString());
                            }
                        }
                    }
                    // The element's own ID is appended even when it is 0, so an element with
                    // owners always yields at least one number.
                    if (hierarchicalElementID == String.Empty)
                    {
                        hierarchicalElementID += (m_elementId.ToString());
                    }
                    else
                    {
                        hierarchicalElementID += ("." + m_elementId.ToString());
                    }
                }
                return hierarchicalElementID;
            }
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Gets and sets visibility. Runtime default value is true.
        /// Runtime readable. Runtime updatable.
        /// </summary>
        [Browsable(true),
        aaLocalizedCategory("Category.Behavior"),
        aaRuntimeProperty(true),
        aaLocalizedDescription("GraphicElement.VisibleDescription"),
        DefaultValue(true)]
        public virtual bool Visible
        {
            get { return m_visible; }
            set 
            {
                // The design-mode notification runs before m_visible changes so it can report both
                // the new and old value.
                if(m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Visible, value, m_visible); 
                }
                m_visible = value;
                // Runtime-only work follows: the runtime property manager is told about the
                // change, rendering optimization is turned off, and attached status indicators are
                // refreshed.
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    if (HasRuntimePropertyMgr)
                    {
                        // GetCurrentMethod().Name here is the setter's name, "set_Visible", which
                        // is passed on as the changed property.
                        RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                    }
                    DisableRenderingOptimization(true, true);
                    // The status indicators are updated only when the list holds at least one
                    // entry.
                    if (m_aaStatusList != null && m_aaStatusList.Count > 0)
                    {
                        aaErrorState errorState = aaErrorState.None;
                        aaTransitoryErrorState transErrorState = aaTransitoryErrorState.None;
                        bool writePending = false;
                        // A hidden element pushes None and no pending write to its status
                        // indicators. Becoming visible again restores its stored error, transitory
                        // and pending states.
                        if (m_visible)
                        {
                            errorState = m_errorState;
                            transErrorState = m_transErrorState;
                            writePending = m_userInputWritePending;
                        }
                        foreach (aaStatus status in m_aaStatusList)
                        {
                            status.SetErrorState(errorState, m_name);
                            status.SetTransitoryErrorState(transErrorState, m_name);
                            status.SetPendingState(writePending, m_name);
                        }
                    }
                }
                // Invalidate runs in every mode, including design time and when no container is
                // set.
                Invalidate(); 
            }
        }
        [Browsable(false),
        aaRuntimeProperty(false)]
        public virtual bool ParentEnabled
        {
            get
            {
                return m_parentEnabled;
            }
            set
            {
                m_parentEnabled = value;
            }
        }
        /// <summary>
        /// Gets and sets whether or not this object can be modified at all
        /// runtime default value is true.
        /// Runtime readable. Runtime updatable.
        /// </summary>
        [Browsable(true),
        aaLocalizedCategory("Category.Behavior"),
        aaRuntimeProperty(true),
        aaLocalizedDescription("GraphicElement.EnabledDescription"),
        DefaultValue(true)]
        public virtual bool Enabled
        {
            get { return m_enabled; }
            set 
            {
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Enabled, value, m_enabled);
                }
                m_enabled = value;
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                }
                 Invalidate(); 
            }
        }
        [Browsable(true),
        aaLocalizedDescription("GraphicElement.TabStopDescription"),
        DefaultValue(true),
        aaLocalizedCategory("Category.Behavior")]
        public virtual bool TabStop
        {
            get { return m_tabStop; }
            set 
            {
                if(m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.TabStop, value, m_tabStop); 
                }
                m_tabStop = value;
            }
        }
        /// <summary>
        /// Gets and sets the tab order of graphic element
        /// </summary>
        [aaLocalizedCategory("Category.Behavior"),
        aaLocalizedDescription("GraphicElement.TabOrderDescription"),
        TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaInt32TypeConverter, ElleLix.Visualization.GraphicEditor"),
        DefaultValue(0),
        Browsable(true)]
        public virtual int TabOrder
        {
            get { return m_tabOrder; }
            set 
            {
                // Valid tab orders run from 0 to 65535.
                if (value < 0 || value > 65535)
                {
                    if (m_sharedAmbientData != null)
                    {
                        // GetCurrentMethod().Name is "set_TabOrder", so Substring(4) gives
                        // "TabOrder" as the exception's parameter name.
                        throw new ArgumentOutOfRangeException( MethodInfo.GetCurrentMethod().Name.Substring(4), value, m_sharedAmbientData.TabOrderValidRangeMsg);
                    }
                }

                if(m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.TabOrder, value, m_tabOrder); 
                }
                m_tabOrder = value;
            }
        }
        /// <summary>
        /// Gets and sets whether or not this object can be modified at all
        /// runtime default value is false.
        /// Runtime readable. Runtime updatable.
        /// </summary>
        [Browsable(true),
        aaLocalizedCategory("Category.Appearance"),
        aaLocalizedDescription("GraphicElement.LockedDescription"),
        DefaultValue(false)]
        public virtual bool Locked
        {
            get 
            { 
                return m_locked; 
            }
            set 
            {
                // Assigning the current value returns before any notification, invalidation or
                // property refresh.
                if (value == m_locked)
                {
                    return;
                }
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Locked, value, m_locked);
                }
                m_locked = value;
                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime && HasRuntimePropertyMgr)
                {
                    RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                }
                Invalidate();
                // UpdateProperties runs after the flag is stored, so anything it recomputes sees
                // the new locked state.
                UpdateProperties() ; 
            }
        }
        /// <summary>
        /// Gets and sets the transparency level [0, MAX_TRANSPARENCY_VALUE]. 
        /// Runtime readable. Runtime update. default: zero.
        /// </summary>
        [aaRuntimeProperty(true),
        aaLocalizedCategory("Category.Appearance"),
        TypeConverter("ElleLix.Visualization.GraphicEditor.PropertyEditors.aaTransparencyTypeConverter, ElleLix.Visualization.GraphicEditor"), 
        DefaultValue(0),
        Browsable(true),
        aaLocalizedDescription("GraphicElement.Transparency")]
        public virtual int Transparency
        {
            get { return m_transparency; }
            set 
            {
                // Range is 0 to MAX_TRANSPARENCY_VALUE inclusive. An out-of-range value throws
                // before any notification or assignment, so the old value remains.
                if (value < 0 || value > MAX_TRANSPARENCY_VALUE)
                {
                    throw new ArgumentOutOfRangeException( MethodInfo.GetCurrentMethod().Name.Substring(4), value, aaGraphicLibraryResource.GetString("TransparencyValidRange"));
                }

                if(m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.Transparency, value, m_transparency); 
                }
                m_transparency = value;
                // Brushes are reset after m_transparency is stored so they pick up the new level.
                ResetTransparencyForBrushes();

                if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
                {
                    if (HasRuntimePropertyMgr)
                    {
                        RuntimePropertyMgr.OnPropertyValueChanged(MethodInfo.GetCurrentMethod().Name);
                    }
                    // In runtime mode rendering optimization is disabled after the change, as in
                    // the Visible setter.
                    DisableRenderingOptimization(true, true);
                }
                Invalidate(); 
            }
        }
        /// <summary>
        /// Gets the element's list of animations
        /// </summary>
        [Browsable(false)]
        public virtual aaAnimationList Animations
        {
            get 
            {
                // First read creates an empty list tied to this element, so this getter never
                // returns null; use HasAnimations to test without creating one.
                if (m_animations == null)
                {
                    m_animations = new aaAnimationList(this);
                }
                return m_animations; 
            }
            set
            {
                // The existing list is disposed and cleared before the new value is stored.
                if (m_animations != null)
                {
                    m_animations.Dispose();
                    m_animations = null;
                }
                m_animations = value;
            }
        }
        /// <summary>
        /// Return the fill brush, shortcut for FillBrush.FillBrush.
        /// </summary>
        [Browsable(false)]
        public Brush FillBrush
        {
            get 
            { 
                if (m_fillStyleData != null)
                {
                    return m_fillStyleData.FillBrush;
                }
                return null;
            }
        }
        /// <summary>
        /// Return the unfill brush, shortcut for FillBrush.UnfillBrush.
        /// </summary>
        [Browsable(false)]
        public Brush UnfillBrush
        {
            get 
            { 
                if (m_fillStyleData != null)
                {
                    return m_fillStyleData.UnfillBrush;
                }
                return null;
            }
        }
        /// <summary>
        /// Return the text brush, shortcut for TextStyleData.TextBrush.
        /// </summary>
        [Browsable(false)]
        public Brush TextBrush
        {
            get 
            { 
                if (m_textStyleData != null)
                {
                    return m_textStyleData.TextBrush;
                }
                return null;
            }
        }
        /// <summary>
        /// Return the line pen brush, shortcut for LineStyleData.Pen.Brush.
        /// </summary>
        [Browsable(false)]
        public Brush LineBrush
        {
            
            get 
            { 
                if (m_lineStyleData != null && m_lineStyleData.Pen != null)
                {
                    return m_lineStyleData.Pen.Brush;
                }
                return null;
            }
        }
        /// <summary>
        /// Get or set the dock. 
        /// </summary>
        [aaLocalizedCategory("Layout")]
        [Browsable(false)]
        public virtual System.Windows.Forms.DockStyle Dock
        {
            get { return m_dock; }
            set { m_dock = value; }
        }
        /// <summary>
        /// Get the pen, shortcut for LineStyleData.Pen.
        /// </summary>
        [Browsable(false)]
        public Pen LinePen
        {
            get 
            { 
                if (m_lineStyleData != null)
                {
                    return m_lineStyleData.Pen;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the type of the graphic object.
        /// </summary>
        [Browsable(false)]
        public virtual aaGraphicElementType Type
        {
            get
            {
                return aaGraphicElementType.None;
            }
        }
        /// <summary>
        /// Returns true if the shape has animations
        /// </summary>
        [Browsable(false)]
        public bool HasAnimations
        {
            get { return m_animations != null && m_animations.Count > 0; }
            set
            {
                // Assigning false drops the list reference; assigning true has no effect.
                if (value == false)
                {
                    m_animations = null;
                }
            }
        }
        /// <summary>
        /// Gets the animation that the user needs to select.  This must always be part of the animation 
        /// </summary>
        [Browsable(false)]
        public virtual aaAnimationType RequiredAnimation
        {
            get { return aaAnimationType.None; }
        }
        /// <summary>
        /// Gets the animations that the shape supports.
        /// </summary>
        [Browsable(false)]
        public virtual aaAnimationType SupportedAnimations
        {
            get { return aaAnimationType.None; }
        }
        /// <summary>
        /// Gets whether this shape supports mouse events.
        /// </summary>
        [Browsable(false)]
        public virtual bool SupportsMouseEvents
        {
            get 
            { 
                // False when there is no animation list; otherwise the list answers for mouse
                // support.
                return m_animations != null && m_animations.SupportsMouseEvents; 
            }
        }
        /// <summary>
        /// Gets whether this shape supports Key events.
        /// </summary>
        [Browsable(false)]
        public virtual bool SupportsKeyboardEvents
        {
            get { return m_animations != null && m_animations.SupportsKeyboardEvents; }
        }
        /// <summary>
        /// Gets whether this shape supports animations.
        /// </summary>
        [Browsable(false)]
        public virtual bool SupportsAnimationManagement
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Gets whether this shape supports transparency.
        /// </summary>
        [Browsable(false)]
        public virtual bool SupportsTransparency
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Gets whether this shape supports transparency for lines.
        /// </summary>
        [Browsable(false)]
        public virtual bool SupportsTransparencyEx
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Gets whether this shape supports custom attributes.
        /// </summary>
        [Browsable(false)]
        public virtual bool HasGraphicAttributeMgr
        {
            get
            {
                return m_graphicAttributeManager != null;
            }
        }
        /// <summary>
        /// Gets or sets the graphic attributes specific to this shape
        /// </summary>
        [Browsable(false)]
        [MergableProperty(false)]
        [aaLocalizedDescription("GraphicElement.GraphicAttributeValuesDescription")]
        [Editor("ElleLix.Visualization.GraphicEditor.aaGraphicAttributeEditor,ElleLix.Visualization.GraphicEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter("ElleLix.Visualization.GraphicEditor.aaGraphicAttributeConverter,ElleLix.Visualization.GraphicEditor")]
        [aaLocalizedCategory("Category.CustomProperties")]
        public virtual aaGraphicAttributeManager CustomProperties
        {

            get
            {
                return GraphicAttributeMgr;
            }
            set
            {
                GraphicAttributeMgr = value;
            }
        }
        /// <summary>
        /// Gets or sets the graphic attribute manager for this element
        /// </summary>
        [Browsable(false)]
        public aaGraphicAttributeManager GraphicAttributeMgrBase
        {
            get
            {
                // The manager is created on first read, and its scope container is set to this
                // element.
                if (m_graphicAttributeManager == null)
                {
                    m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                    m_graphicAttributeManager.ScopeContainer = this;
                }
                return m_graphicAttributeManager;
            }
            set
            {
                // The design-mode notification carries the new and the old manager before any swap
                // happens.
                if (m_container != null && m_container.DesignMode == aaDesignMode.Design)
                {
                    m_container.OnGraphicElementPropertyValueChanged(this, aaPropertyName.GraphicAttributeValues, value, m_graphicAttributeManager);
                }
                // Old attributes are unregistered and the manager is disposed before the new one
                // is stored; the same instance assigned again is kept.
                if (m_graphicAttributeManager != null && m_graphicAttributeManager != value)
                {
                    m_graphicAttributeManager.UnregisterGraphicAttributes(this);
                    m_graphicAttributeManager.Dispose();
                    m_graphicAttributeManager = null;
                }

                // Null is accepted and clears the manager; the registration steps below are then
                // skipped.
                m_graphicAttributeManager = value;
                // Custom properties are refreshed from the new manager only when
                // m_processCustomPropertiesOnPropertySet is set.
                if(m_processCustomPropertiesOnPropertySet)
                    UpdateGraphicAttributeProperties();

                if (m_graphicAttributeManager != null)
                {
                    m_graphicAttributeManager.ScopeContainer = this;
                    UpdateContainerGraphicAttributeManager();
                    // Existing registrations are cleared before this element's attributes are
                    // registered, so registering the same manager again does not add duplicates.
                    m_graphicAttributeManager.ClearRegisteredAttributes();
                    m_graphicAttributeManager.RegisterGraphicAttributes(this);
                }
            }
        }
        [Browsable(false)]
        public virtual aaGraphicAttributeManager GraphicAttributeMgr
        {
            get
            {
                return GraphicAttributeMgrBase;
            }
            set
            {
                GraphicAttributeMgrBase = value;
            }
        }
        /// <summary>
        /// An empty hook for derived types, called by the attribute manager setter after the scope
        /// container is set.
        /// </summary>
        internal virtual void UpdateContainerGraphicAttributeManager()
        {
        }
        [Browsable(false)]
        public virtual aaGraphicAttributeArray GraphicAttributes
        {
            get
            {
                // Reading this goes through the lazy getter, so it creates an attribute manager if
                // none exists.
                return GraphicAttributeMgr.Attributes;
            }
        }
        [Browsable(false)]
        public virtual bool HasRuntimePropertyMgr
        {
            // Lets callers test for a manager without the getter below creating one; the runtime
            // setters use it for that reason.
            get
            {
                return m_runtimePropertyManager != null;
            }
        }
        [Browsable(false)]
        public virtual aaRuntimePropertyManager RuntimePropertyMgr
        {
            get
            {
                // The manager is created on first read and tied to this element.
                if (m_runtimePropertyManager == null)
                {
                    m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                }
                return m_runtimePropertyManager;
            }
            set
            {
                // The previous manager is disposed before the new one is stored.
                if (m_runtimePropertyManager != null)
                {
                    m_runtimePropertyManager.Dispose();
                    m_runtimePropertyManager = null;
                }
                m_runtimePropertyManager = value;
            }
        }
        [Browsable(false)]
        public bool IsSecuredVerifiedWrite
        {
            get { return m_IsSecuredVerifiedWrite; }
            set
            {
                // The cursor is reset to the default arrow and copied to the host control, so the
                // host shows a plain cursor when this flag changes.
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                if (m_container.Host != null)
                {
                    m_container.Host.Cursor = new System.Windows.Forms.Cursor(System.Windows.Forms.Cursor.Current.Handle);
                }

                if (this.m_animations != null)
                {
                    // Horizontal and vertical slider animations are looked up; a missing slot or
                    // another animation type gives null, which the check below allows for.
                    aaSliderAnimationBase hSliderAnim = this.m_animations[aaAnimationType.HorizontalSlider] as aaSliderAnimationBase;
                    aaSliderAnimationBase vSliderAnim = this.m_animations[aaAnimationType.VerticalSlider] as aaSliderAnimationBase;
                    
                    //if a slider tooltip is active and shown, remove the tooltip
                    if ((hSliderAnim != null && hSliderAnim.IsActive && hSliderAnim.ShowToolTip) ||
                        (vSliderAnim != null && vSliderAnim.IsActive && vSliderAnim.ShowToolTip))
                    {
                        if (this.m_container.Host != null)
                        {
                            this.m_container.Host.Controls.Remove(this.m_toolTip);
                        }
                    }
                }
                // The flag itself is stored last, after the cursor and tooltip handling.
                this.m_IsSecuredVerifiedWrite = value;
            }
        }
        /// <summary> 
        /// Gets whether the element and all its parents are visible
        /// </summary>
        [Browsable(false)]
        internal virtual bool VisibleAtRuntime
        {
            get
            {
                // Walks up through embedded container elements only. Any hidden one makes the
                // element invisible, and the walk ends at the first owner that is not one.
                if (m_visible && m_owningContainer != null)
                {
                    aaEmbeddedContainerElement ece = m_owningContainer as aaEmbeddedContainerElement;
                    while ((ece != null))
                    {
                        // One hidden ancestor is enough to return false, whatever the element's
                        // own flag.
                        if (ece.m_visible == false)
                        {
                            return false;
                        }
                        // An embedded container with no owner ends the walk.
                        if (ece.m_owningContainer == null)
                            break;
                        ece = ece.m_owningContainer as aaEmbeddedContainerElement;
                    }
                }
                return m_visible;
            }
        }
        [Browsable(false)]
        internal virtual bool EnabledAtRuntime
        {
            get
            {
                // Same upward walk as VisibleAtRuntime, testing each embedded container's enabled
                // flag instead.
                if (m_enabled && m_owningContainer != null)
                {
                    aaEmbeddedContainerElement ece = m_owningContainer as aaEmbeddedContainerElement;
                    while ((ece != null))
                    {
                        if (ece.m_enabled == false)
                        {
                            return false;
                        }
                        if (ece.m_owningContainer == null)
                            break;
                        ece = ece.m_owningContainer as aaEmbeddedContainerElement;
                    }
                }
                return m_enabled;
            }
        }

        internal bool HasTooltipLink
        {
            get
            {
                //check if we have a tooltip
                if (this.m_animations != null)
                {
                    // A tooltip counts only when the animation exists and is active.
                    aaAnimation tooltipAnim = this.m_animations[aaAnimationType.Tooltip];
                    return (tooltipAnim != null && tooltipAnim.IsActive);
                }

                return false;
            }
        }
        [Browsable(false)]
        public aaTransitoryErrorState TranstoryErrorState
        {
            set
            {
                // Write-only; each assignment stores the state and then restarts or stops the
                // display timer.
                m_transErrorState = value;
                // The timer is created on the first non-None state only, so a None state never
                // creates one.
                if (m_showTransStateTimer == null && m_transErrorState != aaTransitoryErrorState.None)
                {
                    m_showTransStateTimer = new System.Windows.Forms.Timer();
                    // 20000 ms is the starting interval; it is replaced by the global quality
                    // status timeout whenever a state is set with a parent container.
                    m_showTransStateTimer.Interval = 20000;
                        //default transitory input state timeout value 20sec
                    m_showTransStateTimer.Tick += new EventHandler(OnTimerTick);
                }
                // Any running countdown is stopped first. A non-None state starts a fresh full
                // interval, and None leaves the timer stopped.
                if (m_showTransStateTimer != null)
                {
                    m_showTransStateTimer.Stop();
                    if (m_transErrorState != aaTransitoryErrorState.None)
                    {
                        if (m_container != null)
                        {
                            // The timeout comes from global data, not from the container; the
                            // container check only decides whether the interval is refreshed.
                            m_showTransStateTimer.Interval = aaGlobalGraphicData.QualityStatusInfo.QualityStatusTimeout;
                        }
                        m_showTransStateTimer.Start();
                    }
                }
            }
        }
        [Browsable(false)]
        public bool IsDisposed
        {
            get
            {
                // Reports the m_disposed flag; reading it has no side effects.
                return m_disposed;
            }
        }
        #endregion

        #endregion
   }
}
