/*
 * Holds a symbol's window scripts (OnShow, OnHide and WhileShowing, keyed by aaScriptType) and its
 * named scripts (keyed by name), and drives them through the container's runtime life. Startup
 * starts the scripts and a client expression, OnShow passes the show on to each script,
 * ContainerOnShow arms the shared trigger timer, TimerEventHandler runs OnShow once its references
 * have updated and then hands the timer to WhileShowing, ContainerOnHide runs OnHide and stops
 * everything, and Shutdown unsubscribes. Compilation feeds the scripts, child elements and
 * custom-property attributes into one aaCompiledData. Bounds are clamped to 2000 by 2000 with a
 * non-negative origin. State is persisted to a versioned binary stream, whose writer and newest
 * reader must keep the same field order, and to XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ElleLix.QuickScript;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Diagnostics;

using Timer         = System.Windows.Forms.Timer;
using GraphConst    = ElleLix.Visualization.GraphicLibraryPublic.Constants;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Summary description for aaSymbolDisplayContainerBase.
    /// </summary>
    [DefaultProperty("Description")]
    public abstract class aaSymbolDisplayContainerBase : aaGraphicContainer
    {
        #region Member data

        /// <summary>
        /// Upper limit applied by both BoundingRect and VisualBounds; a larger union width is cut
        /// down to this value rather than scaled.
        /// </summary>
        public const float MAX_WIDTH = 2000f;
        public const float MAX_HEIGHT = 2000f;

        /// <summary>
        /// When true, Draw switches the Graphics to anti-aliasing around the base draw. It is
        /// persisted in binary formats from LoadVersion86 on and as an XML attribute.
        /// </summary>
        protected bool m_smoothing;
        /// <summary>
        /// Window scripts keyed by aaScriptType. InitializeScripts fills it with three entries, and
        /// the loaders and the Scripts setter replace it. ClearScripts sets it to null, while
        /// Startup, OnShow, ContainerOnHide, Shutdown and CompileClientScripts iterate it without a
        /// null check.
        /// </summary>
        protected SortedList m_scripttable;
        /// <summary>
        /// Named scripts keyed by aaNamedScript.Name. ClearNamedScript empties it but keeps the
        /// list object, so the loaders can add to it afterwards.
        /// </summary>
        protected SortedList m_Namedscripttable;
        /// <summary>
        /// One WinForms timer shared by the OnShow and WhileShowing scripts. Which of the two it
        /// serves at a given moment is held in m_CurrentScriptTriggerType.
        /// </summary>
        protected Timer m_TriggerTimer;
        /// <summary>
        /// The script the trigger timer is currently running for, or null when no trigger is armed;
        /// StopWhileShowTimer only stops the timer when this script's type matches the type it is
        /// given.
        /// </summary>
        private aaScript m_CurrentScriptTriggerType;
        /// <summary>
        /// Counter behind GetUniqueID; it is written by SaveContainer and read back by the binary
        /// loaders from LoadVersion18 on, so numbering continues across save and load.
        /// </summary>
        private int m_uniqueReferenceID;
        /// <summary>
        /// Created on first use by InitializeRuntimeRefreshTimer; each tick calls
        /// InvalidateHostWindow, and Dispose unhooks that handler.
        /// </summary>
        protected Timer m_refreshTimer;
        /// <summary>
        /// Script library names stored with key equal to value. CompileAll creates it with a
        /// case-insensitive current-culture comparer, so "Lib" and "lib" count as one entry.
        /// </summary>
        protected Dictionary<string, string> m_ScriptLibraries;
        protected aaVisualElementReference[] m_embeddedVisualElementsIdMap;
        /// <summary>
        /// Compiled binaries cached per defining symbol reference; created by the first
        /// AddCompiledBinaryToCache call.
        /// </summary>
        private Dictionary<string, aaCompiledBinaries> m_loadedCompiledBinariesList;
        /// <summary>
        /// Client expression on the attribute named in Startup; GetNmxMessageTimeout reads its
        /// first data source value.
        /// </summary>
        private aaExpression m_messageExchangeTimeout;
        internal aaGraphicLoadMode GraphicLoadMode;
        internal bool IsConvertingSymbolToGroup;
        /// <summary>
        /// Backing store for RelativeReferenceMapping, created lazily there and cleared and nulled
        /// in Dispose.
        /// </summary>
        private Dictionary<string, string> m_RelativeReferenceMap;

        /// <summary>
        /// Raised with no arguments by OnContainerBoundsChanged after a child's dimensions change,
        /// a child is added, or SetDimension_Internal runs.
        /// </summary>
        public event ContainerBoundsChangedEvent ContainerBoundsChanged;

        /// <summary>
        /// Single backing field for both OwningObjectTagname and OwningObject, passed to every
        /// script at Startup.
        /// </summary>
        protected string m_owningObjectTagname = string.Empty;
        /// <summary>
        /// Replaced by a new instance on every CompileAll, written first by SaveContainer, read
        /// first by the loaders for version 110 and later, and disposed and nulled in Dispose.
        /// </summary>
        private aaCompiledBinaries m_compiledBinaries = new aaCompiledBinaries();

        #endregion

        #region Constructors and Dispose

        /// <summary>
        /// This constructor does no initialization of its own: the script tables, trigger timer and
        /// starting reference ID are left unset here.
        /// </summary>
        public aaSymbolDisplayContainerBase()
        {
        }

        /// <summary>
        /// The base constructor runs first, then the three default window scripts are created and
        /// the trigger timer is wired to TimerEventHandler; the timer is not started until
        /// ContainerOnShow.
        /// </summary>
        public aaSymbolDisplayContainerBase(IGraphicContainerHost parent, Control host, aaDesignMode designMode, aaInitializationMode initMode)
            : base(parent, host, designMode, initMode)
        {
            InitializeScripts();
            m_TriggerTimer = new Timer();
            m_TriggerTimer.Tick += TimerEventHandler;
            m_CurrentScriptTriggerType = null;

            // to get this container unique reference ID
            // start from the smallest value when in design mode
            // start from the largest value when in runtime mode
            // so needed references can be assigned a unique reference ID in runtime mode
            if (designMode == aaDesignMode.Design)
            {
                // Design-time IDs count up from here, so the first GetUniqueID call returns 2, the
                // next 3.
                m_uniqueReferenceID = 1;
            }
            else
            {
                // Runtime IDs count down from here through GetUniqueID, so IDs handed out at
                // runtime come from the top of the positive range while those handed out in design
                // come from the bottom.
                m_uniqueReferenceID = (int)Math.Pow(2, 31) - 1; //max value in positive range
            }

            // display containers don't currently support optimized render, and since they are not in GraphicElementList, they are not updated
            // when optimized rendering is enabled for the popup symbols.  Thus, disabling optimized rendering for the display container.
            // Until we get symbols to generate all rendering in one picture box, it is going to complicated to get the optimized rendering to
            // work with the display containers.  Further we have optimized rendering off and on throughout the Configure Parent method for quickpopups, 
            // thus to get this fixed properly, the display containers would need to somehow either commit their renderings or identify where in the
            // graphic tree they should be updated.  Not sure how to accomplish that at this point so disable it, which means everything above will be rerendered
            // when the popup symbols are updated
            m_useRenderingOptimization = false;
            
            // to initialize the locale manager
            m_localeManager = new aaLocaleManager(this);
        }
        
        /// <summary>
        /// Both timers are stopped and their Tick handlers removed before disposal, so no tick
        /// handler runs on a container whose scripts are already gone. Scripts, compiled binaries,
        /// the timeout expression and the reference map follow, and base disposal comes last.
        /// </summary>
        public override void Dispose()
        {
            if (m_TriggerTimer != null)
            {
                m_TriggerTimer.Stop();
                m_TriggerTimer.Tick -= TimerEventHandler;
                m_TriggerTimer.Dispose();
                m_TriggerTimer = null;
            }

            if (m_refreshTimer != null)
            {
                m_refreshTimer.Stop();
                m_refreshTimer.Tick -= InvalidateHostWindow;
                m_refreshTimer.Dispose();
                m_refreshTimer = null;
            }

            m_CurrentScriptTriggerType = null;

            // ClearScripts disposes every window script and nulls the table; ClearNamedScript
            // disposes every named script but keeps the emptied list.
            ClearScripts();

            // cleanup the named scripts
            ClearNamedScript();

            // release memory
            if (m_compiledBinaries != null)
            {
                m_compiledBinaries.Dispose();
                m_compiledBinaries = null;
            }

            if (m_messageExchangeTimeout != null)
            {
                m_messageExchangeTimeout.Dispose();
                m_messageExchangeTimeout = null;
            }

            if (m_RelativeReferenceMap != null)
            {
                m_RelativeReferenceMap.Clear();
                m_RelativeReferenceMap = null;
            }
            base.Dispose();
        }
        #endregion

        #region Pubilc Properties and events

        /// <summary>
        /// The graphics that strings are measured with.
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Graphics MeasureStringGraphics
        {
            set { m_measureStringGraphics = value; }
            get { return m_measureStringGraphics; }
        }

        [Browsable(false)]
        public override string OwningObjectTagname
        {
            // Setting either OwningObjectTagname or OwningObject changes the other, since both use
            // m_owningObjectTagname.
            set { m_owningObjectTagname = value; }
            get { return m_owningObjectTagname; }
        }

        [Browsable(false)]
        public override string OwningObject
        {
            set { m_owningObjectTagname = value; }
            get { return m_owningObjectTagname; }
        }

        [Browsable(false)]
        [aaRuntimePropertyAttribute(false)] // set this value to false to disable
        public override int Transparency// will not be displayed in the property grid
        {
            // Any assigned value is ignored and the getter always reports 0.
            set { ; }
            get { return 0; }
        }

        [Browsable(false)]
        [aaRuntimePropertyAttribute(false)] // set this value to false to disable
        public override int Angle// will not be displayed in the property grid
        {
            // The getter returns the stored float m_angle rounded by aaMath.Round, so an angle of
            // 44.6 reads back as an integer.
            set { base.Angle = value; } // it is more use to have it 0-360
            get { return aaMath.Round(m_angle); }
        }

        [Browsable(false)]
        [aaRuntimePropertyAttribute(false)] // set this value to false to disable
        public override bool Enabled// will not be displayed in the property grid
        {
            // The getter reads the m_enabled field directly instead of going through the base
            // getter.
            set { base.Enabled = value; }
            get { return m_enabled; }
        }

        [aaRuntimePropertyAttribute(false)] // set this value to false to disable
        [Browsable(false)]// will not be displayed in the property grid
        public override bool Visible
        {
            set { base.Visible = value; }
            get { return m_visible; }
        }
        
        /// <summary>
        /// Union of the container's own rectangle and its children's bounding rectangle. Size is
        /// clamped first and the origin moved to zero afterwards without changing the size.
        /// Example: X = -100, Width = 2500 gives Width 2000 and then X 0, so the result spans 0 to
        /// 2000.
        /// </summary>
        public override aaRectangleStruct BoundingRect
        {
            get
            {
                aaRectangleStruct rect = aaRectangleStruct.Union(m_baseRect, ChildBoundingRect);

                // Handle the max display symbol size
                // Shound use aaControlBase.WPF_RENDER_MAX_SIZE instead of these two but htis libirary is not accessible
                if (rect.Width > MAX_WIDTH)
                {
                    rect.Width = MAX_WIDTH;
                }

                if (rect.Height > MAX_HEIGHT)
                {
                    rect.Height = MAX_HEIGHT;
                }

                // Make sure bounding box origine will never < (0.0F, 0.0F), it is required by the 
                // popup bounding box
                if (rect.X < 0.0F)
                {
                    // Only the origin moves, so the box shifts right: X = -30, Width = 200 becomes
                    // 0 to 200 instead of -30 to 170.
                    rect.X = 0.0F;
                }

                if (rect.Y < 0.0F)
                {
                    rect.Y = 0.0F;
                }

                return rect;
            }
        }

        /// <summary>
        /// Getter of VisualBounds
        /// </summary>
        /// <value>
        /// aaRectangleStruct
        /// </value>
        /// <remarks>
        /// Since the data-rich symbol use window border to do the clipping, we can't 
        /// apply the pavent clipping on it, neither for designing and in runtime.
        /// </remarks>
        public override aaRectangleStruct VisualBounds
        {
            get
            {
                // Unlike BoundingRect, the origin is moved first and keeps the right and bottom
                // edges fixed, and size is clamped afterwards.
                aaRectangleStruct rect = aaRectangleStruct.Union(m_baseRect, ChildVisualBounds);

                // Make sure bounding box origine will never < (0.0F, 0.0F), it is required by the 
                // popup bounding box
                if (rect.X < 0.0F)
                {
                    // Width is taken from Right before X is reset, because Right depends on X.
                    // Example: X = -30, Width = 200, Right = 170 gives X = 0, Width = 170.
                    rect.Width  = rect.Right;
                    rect.X      = 0.0F;
                }

                if (rect.Y < 0.0F)
                {
                    // Same as for X: Height is taken from Bottom while Y still holds its negative
                    // value, and only then is Y set to 0.
                    rect.Height = rect.Bottom;
                    rect.Y  = 0.0F;
                }

                // Handle the max display symbol size
                // Shound use aaControlBase.WPF_RENDER_MAX_SIZE instead of these two but htis libirary is not accessible
                if (rect.Width > MAX_WIDTH)
                {
                    rect.Width = MAX_WIDTH;
                }

                if (rect.Height > MAX_HEIGHT)
                {
                    rect.Height = MAX_HEIGHT;
                }

                return rect;
            }
        }

        [Browsable(false)]
        public SortedList NamedScripts
        {
            get { return m_Namedscripttable; }
            // Every current named script is disposed and the list cleared before the new list is
            // adopted; the incoming scripts are stored as given.
            set
            {
                if (m_Namedscripttable != null)
                {
                    foreach (aaNamedScript script in m_Namedscripttable.Values)
                    {
                        script.Dispose();
                    }
                    m_Namedscripttable.Clear();
                    m_Namedscripttable = null;
                }
                m_Namedscripttable = value;
            }
        }

        [Editor("ElleLix.Visualization.GraphicEditor.aaScriptEditor,ElleLix.Visualization.GraphicEditor",
            typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        [aaLocalizedCategory("Category.Behavior")]
        [aaLocalizedDescription("GraphicContainer.ScriptDescription")]
        public SortedList Scripts
        {
            get { return m_scripttable; }
            // In design mode the change is reported with the new and old tables before any
            // merging. Then, for each incoming script whose type is already present, the existing
            // aaScript keeps its identity: it receives the new text and references and takes
            // temp's place in value, and temp is disposed. ClearScripts then disposes what is left
            // of the old table before value is adopted.
            set
            {
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.Scripts, value, this.Scripts);
                }

                if (m_scripttable != null)
                {
                    for (int i = 0; i < value.Count; i++)
                    {
                        aaScript temp = value.GetByIndex(i) as aaScript;

                        if (temp != null)
                        {
                            //DPS 70940 Restore the originals with the correct information
                            if (m_scripttable.Contains(temp.ScriptType))
                            {
                                aaScript original = m_scripttable[temp.ScriptType] as aaScript;
                                // The data timeout is copied only for delayed-binding scripts and
                                // the trigger period only for WhileShowing; other settings on the
                                // original are kept as they were.
                                if (temp.IsDelayedDataBinding)
                                {
                                    original.DataTimeout = temp.DataTimeout;
                                }

                                if (temp.ScriptType == aaScriptType.WhileShowing)
                                {
                                    original.TriggerPeriod = temp.TriggerPeriod;
                                }
                                original.ScriptText = temp.ScriptText;
                            
                                if (temp.ReferenceDataList != null)
                                {
                                    // Entries are copied into a new ArrayList, so the list handed
                                    // to the original is not temp's own list object; temp is
                                    // disposed a few steps below.
                                    ArrayList TempList = new ArrayList();
                                    for (int k = 0; k < temp.ReferenceDataList.Count; k++)
                                    {
                                        TempList.Add(temp.ReferenceDataList[k]);
                                    }
                                    original.SetReferenceList(TempList);
                                }

                                // Removing the original from the old table keeps ClearScripts,
                                // called after the loop, from disposing it now that it lives on in
                                // value.
                                m_scripttable.Remove(original.ScriptType);
                                // Removing and re-adding the same key leaves the SortedList order
                                // unchanged, so index i still points at this entry and the loop
                                // over value carries on correctly.
                                value.Remove(temp.ScriptType);
                                value.Add(original.ScriptType, original);

                                temp.Dispose();
                                temp = null;
                            }
                        }
                    }
                }
                ClearScripts();
                m_scripttable = value;
            }
        }

        [Browsable(true)]
        [aaLocalizedCategory("Category.Behavior")]
        [aaLocalizedDescription("GraphicContainer.MultiplePopupsAllowedDescription")]
        [DefaultValue(true)]
        public bool MultiplePopupsAllowed
        {
            get { return m_multiplePopupsAllowed; }
            // The design-mode notification passes the new value and the old
            // m_multiplePopupsAllowed before the field changes. In binary form only LoadVersion21
            // reads this flag back.
            set
            {
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.MultiplePopupsAllowed, value, m_multiplePopupsAllowed);
                }
                m_multiplePopupsAllowed = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        [aaLocalizedDescription("DisplayGraphicContainer.SmoothingDescription")]
        [aaLocalizedCategory("Category.Appearance")]
        public bool Smoothing
        {
            get { return m_smoothing; }
            // The design-mode notification is raised before assignment; Invalidate then requests a
            // redraw so Draw picks up the new smoothing mode.
            set
            {
                if (DesignMode == aaDesignMode.Design)
                {
                    OnGraphicElementPropertyValueChanged(this, aaPropertyName.Smoothing, value, m_smoothing);
                }
                m_smoothing = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public override bool Square
        {
            // Assignments are ignored and the container always reports itself as not square.
            set { ;}
            get { return false; }
        }

        /// <summary>
        /// The descendent reference ID map for EmbeddedVisualElements
        /// </summary>
        [Browsable(false)]
        public override aaVisualElementReference[] EmbeddedVisualElementsIdMap
        {
            set
            {
                m_embeddedVisualElementsIdMap = value;
            }

            get
            {
                return m_embeddedVisualElementsIdMap;
            }
        }

        /// <summary>
        /// The reference mapping.  
        /// </summary>
        /// <remarks>
        /// The mapping consists of the real values as they relate to relative references and the new container relative
        /// references.  This is used when converting symbols, so that type information and mapping can be maintained for relative
        /// references
        /// </remarks>
        [Browsable(false)]
        public Dictionary<string, string> RelativeReferenceMapping
        {
            // Created on first read, so callers never receive null; after Dispose nulls it, the
            // next read creates a fresh, empty dictionary.
            get
            {
                // Initialize 
                if (m_RelativeReferenceMap == null)
                    m_RelativeReferenceMap = new Dictionary<string, string>();

                return m_RelativeReferenceMap;
            }
        }

        #endregion //Public properties

        #region Public Member functions

        /// <summary>
        /// This function is used to Add a child graphic element to this element
        /// </summary>
        public override void AddGraphicElement(aaGraphicElement graphicElement, int zorderIndex , bool bLoading)
        {
            // After the base adds the child, OnChildElementDimensionChanged raises
            // ContainerBoundsChanged unless child dimension events are suspended, as they are
            // during LoadContainer.
            base.AddGraphicElement(graphicElement, zorderIndex, bLoading);

            // Containers processes children changes and event triggering 
            // if dimensions have changed. Update client bound area settin
            OnChildElementDimensionChanged();
        }

        /// <summary>
        /// Get called when child element dimension changed - Scale, Locate, Rotate then
        /// we need to update the client area if needed
        /// </summary>
        internal override void OnChildElementDimensionChanged()
        {
            // While the suspension flag is set, for example between the suspend and resume calls
            // in LoadContainer, neither the base handling nor ContainerBoundsChanged runs.
            if (m_suspendChildDimensionChangeEvent)
            {
                return;
            }

            base.OnChildElementDimensionChanged();

            OnContainerBoundsChanged();
        }

        /// <summary>
        /// Overrides SetDimension_Internal
        /// </summary>
        internal override void SetDimension_Internal (float left, float top, float width, float height)
        {
            // Unlike OnChildElementDimensionChanged, this path raises ContainerBoundsChanged on
            // every call, with no check of the suspension flag.
            base.SetDimension_Internal(left, top, width, height);

            OnContainerBoundsChanged();
        }


        protected void OnContainerBoundsChanged ()
        {
            // The event is raised only when a handler is attached; it carries no data, so handlers
            // read the new bounds from the container.
            if (ContainerBoundsChanged != null)
            {
                ContainerBoundsChanged();
            }
        }


        /// <summary>
        /// Get a unique reference ID for this container
        /// </summary>
        /// <returns></returns>
        public int GetUniqueID()
        {
            // The counter is changed before it is returned, so the starting value itself is never
            // handed out. In design mode it counts up (1 gives 2, 3, …); at runtime it counts down
            // from the top of the range.
            if (DesignMode == aaDesignMode.Design)
            {
                m_uniqueReferenceID++;
            }
            else
            {
                m_uniqueReferenceID--;
            }

            return (m_uniqueReferenceID);
        }
        #endregion //public member functions

        #region Private functions
        /// <summary>
        /// Creates both tables and the three window scripts with no text; the named-script table
        /// starts empty.
        /// </summary>
        private void InitializeScripts()
        {
            m_scripttable = new SortedList();
            m_Namedscripttable = new SortedList();

            aaScript temp = new aaScript(aaScriptType.OnShow);
            m_scripttable.Add(aaScriptType.OnShow, temp);

            temp = new aaScript(aaScriptType.OnHide);
            m_scripttable.Add(aaScriptType.OnHide, temp);

            temp = new aaScript(aaScriptType.WhileShowing);
            m_scripttable.Add(aaScriptType.WhileShowing, temp);
        }

        /// <summary>
        /// After this the table is null, so code that iterates m_scripttable needs a new table
        /// before it can run; the Scripts setter and the loaders assign one.
        /// </summary>
        protected void ClearScripts()
        {
            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable.Clear();
                m_scripttable = null;
            }
        }

        protected void ClearNamedScript()
        {
            // Free all named scripts
            if (m_Namedscripttable != null)
            {
                // Each named script is disposed before the list is cleared; the list object itself
                // stays, unlike in ClearScripts.
                foreach (aaNamedScript script in m_Namedscripttable.Values)
                {
                    script.Dispose();
                }
                m_Namedscripttable.Clear();
            }
        }

        /// <summary>
        /// Returns a new SortedList keyed by ScriptType holding clones of the window scripts; a
        /// clone that is not an aaScript is skipped, and a null table yields an empty list.
        /// </summary>
        public SortedList CloneScripts()
        {
            SortedList list = new SortedList();
            if (m_scripttable != null)
            {
                aaScript script;
                foreach (aaScript temp in m_scripttable.Values)
                {
                    script = temp.Clone() as aaScript;
                    if (script != null)
                    {
                        list.Add(script.ScriptType , script);
                    }
                }
            }
            return list;
        }

        public SortedList CloneNamedScripts()
        {
            SortedList list = new SortedList();
            if (m_Namedscripttable != null)
            {
                aaNamedScript script;
                foreach (aaNamedScript temp in m_Namedscripttable.Values)
                {
                    // Clones are keyed by Name; two named scripts with the same name would make
                    // SortedList.Add throw an ArgumentException.
                    script = temp.Clone() as aaNamedScript;
                    if (script != null)
                    {
                        list.Add(script.Name, script);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Only OnHide, OnShow and WhileShowing are accepted; any other type throws
        /// ArgumentException. An existing script of that type is updated in place, otherwise a new
        /// one is added, and a null table is recreated first.
        /// </summary>
        public void SetScriptText(aaScriptType ScriptType, string ScriptText)
        {
            if (ScriptType == aaScriptType.OnHide
            || ScriptType == aaScriptType.OnShow
            || ScriptType == aaScriptType.WhileShowing)
            {
                if (m_scripttable == null) m_scripttable = new SortedList();

                aaScript temp;
                if (m_scripttable.Contains(ScriptType))
                {
                    temp = m_scripttable[ScriptType] as aaScript;
                    temp.ScriptText = ScriptText;
                }
                else
                {
                    temp = new aaScript(ScriptType);
                    temp.ScriptText = ScriptText;
                    m_scripttable.Add(ScriptType, temp);
                }
            }
            else
            {
                throw new ArgumentException("not supported script type");
            }
        }

        /// <summary>
        /// overload function: set trigger timer 
        /// </summary>
        /// <param name="ScriptType">
        ///     Script type, eg OnShow, OnHide and while showing
        /// </param>
        /// <param name="ScriptText">
        ///     user input script text
        /// </param>
        /// <param name="TriggerPeriod">
        ///     trigger timer's interval
        /// </param>
        public void SetScriptText(aaScriptType ScriptType, string ScriptText, int TriggerPeriod)
        {
            if (ScriptType == aaScriptType.OnHide
            || ScriptType == aaScriptType.OnShow
            || ScriptType == aaScriptType.WhileShowing)
            {
                if (m_scripttable == null) m_scripttable = new SortedList();

                aaScript temp;
                if (m_scripttable.Contains(ScriptType))
                {
                    temp = m_scripttable[ScriptType] as aaScript;
                    temp.ScriptText = ScriptText;
                    temp.TriggerPeriod = TriggerPeriod;
                }
                else
                {
                    temp = new aaScript(ScriptType);
                    temp.ScriptText = ScriptText;
                    temp.TriggerPeriod = TriggerPeriod; 
                    m_scripttable.Add(ScriptType, temp);
                }
            }
            else
            {
                throw new ArgumentException("not supported script type");
            }
        }

        /// <summary>
        /// Assemble both errors and warnings for compiling. 
        /// First, compile all Visual Elements, then compile owning container.
        /// we can walk through the tree, and every node should call Owner container
        /// to compile first, as owner container will in turn compile its children.
        /// compiling from the root container is the same thing. Say if a
        /// node decides to compile a container, compile cannot happen on the node
        /// itself because the container doesn't know about the children of the other container,
        /// so that root container will call compilation for all its children. so either above
        /// two cases wil result the same execution order.
        /// </summary>
        /// <param name="compiler"></param>
        /// <returns></returns>
        public void CompileAll(aaExpressionClientScriptCompiler compiler, string primitiveName, aaCompiledData compiledData)
        {
            // Library names from the previous compile are dropped but the dictionary is kept, so
            // its case-insensitive comparer stays in place.
            if (m_ScriptLibraries != null)
            {
                m_ScriptLibraries.Clear();
            }

            // The same new aaCompiledBinaries is stored in the field and handed to compiledData;
            // SaveContainer writes this field and GetCompiledBinaries returns it.
            compiledData.CompiledBinaries = m_compiledBinaries = new aaCompiledBinaries();

            CompileClientScripts(compiler, this , compiledData);

            // Window and named scripts are compiled before the children, and each child is checked
            // for unique element IDs right after its own compile.
            foreach (aaGraphicElement element in m_graphicElementList)
            {
                // Element could have been removed during compilation.  Cleanup ourselves for that
                if (element != null)
                {
                    element.Compile(compiler , compiledData);
                
                    ValidateUniqueElementIDs(compiledData, element);
                }
            }

            // The attribute count before CompileAllGraphicAttributes marks which entries that step
            // adds. Example: 5 attributes before and 8 after means entries 5, 6 and 7 are recorded
            // in RelativeReferencesUsedInCPOnly.
            int oldAttributeCount = 0;

            if (compiledData.Attributes != null)
            {
                oldAttributeCount = compiledData.Attributes.Count;
            }

            // unlike most other compile functions, this one operate on members directly
            CompileAllGraphicAttributes(compiler, primitiveName, compiledData);

            // Save which reference are used in client picture script
            // in display symbol only
            if (RelativeReferencesUsedInCPOnly != null)
            {
                RelativeReferencesUsedInCPOnly.Clear();

                if (compiledData.Attributes != null && compiledData.Attributes.Count > oldAttributeCount)
                {
                    for (int i = oldAttributeCount; i < compiledData.Attributes.Count; i++)
                    {
                        RelativeReferencesUsedInCPOnly.Add(compiledData.Attributes[i]);
                    }
                }
            }

            // For supporting named script libraries - client scripts only (shared scripts)
            if (compiledData != null && compiledData.Libraries != null)
            {
                if (compiledData.Libraries.Count > 0)
                {
                    // Create the shared scripts list if needed
                    if (m_ScriptLibraries == null)
                    {
                        // The comparer ignores case under the current culture, so libraries
                        // differing only in case are merged into one entry.
                        m_ScriptLibraries = new Dictionary<string, string>(StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, true /* ignoreCase */));
                    }

                    foreach (string library in compiledData.Libraries)
                    {
                        if(!m_ScriptLibraries.ContainsKey(library))
                            m_ScriptLibraries.Add(library,library);
                    }
                }
            }
        }

        /// <summary>
        /// The container's own attribute manager is compiled first; aaDisplayGraphicContainer
        /// passes ignoreEmptyValue false, other subclasses true. Each embedded symbol's manager
        /// follows, named by that element's HierarchicalName and never ignoring empty values.
        /// </summary>
        private void CompileAllGraphicAttributes(aaExpressionClientScriptCompiler compiler, string primitiveName, aaCompiledData compiledData)
        {
            GraphicAttributeMgr.Compiler = compiler;
            GraphicAttributeMgr.Compile(null);

            if (this is aaDisplayGraphicContainer)
            {
                CompileGraphicAttributes(GraphicAttributeMgr, primitiveName, string.Empty, true, false, compiledData);
            }
            else
            {
                CompileGraphicAttributes(GraphicAttributeMgr, primitiveName, string.Empty, true, true, compiledData);
            }

            ArrayList list = new ArrayList();
            GetEmbeddedVisualElements(list);

            foreach (aaGraphicElement element in list)
            {
                aaEmbeddedSymbol embeddedSymbol = element as aaEmbeddedSymbol;
                if (embeddedSymbol != null)
                {
                    embeddedSymbol.GraphicAttributeMgr.Compiler = compiler;
                    embeddedSymbol.GraphicAttributeMgr.Compile(null);

                    CompileGraphicAttributes(embeddedSymbol.GraphicAttributeMgr, primitiveName, element.HierarchicalName, false, false, compiledData);
                }
            }
        }

        /// <summary>
        /// Each attribute either only forwards an existing expression error, when empty values are
        /// ignored and its value is empty, or is compiled, with the errors that compile added then
        /// rewritten to name the property and element. Any exception is logged and swallowed, which
        /// ends the loop for this manager.
        /// </summary>
        private void CompileGraphicAttributes(aaGraphicAttributeManager graphicAttributeMgr, string primitiveName , string graphicElementName, bool compileUnusedGraphicAttributes, bool ignoreEmptyValue, aaCompiledData compiledData)
        {
            try
            {
                foreach (aaGraphicAttribute attr in graphicAttributeMgr)
                {
                    // ignore empty value attributes for embedded symbols so we don't generate
                    // an unnecessary error
                    if (ignoreEmptyValue && attr.Value.Length < 1)
                    {
                        if (true == attr.HasErrors && null != attr.Expression && compiledData != null && compiledData.Errors != null)
                        {
                            compiledData.Errors.Add(attr.Expression.ErrorString);
                        }
                    }
                    else
                    {
                        int errorBeforeCompiling = 0;
                        if (compiledData != null && compiledData.Errors != null)
                        {
                            errorBeforeCompiling = compiledData.Errors.Count;
                        }

                        if (!attr.Compile(compiledData))
                        {
                            string errorDetail = string.Empty;
                            string errorMessage = "Custom Property: ";
                            string refinedErrorMessage = string.Empty;

                            // Only the errors added by this one attr.Compile call are rewritten.
                            // Example: 2 errors before and 4 after rewrites entries 2 and 3 as
                            // "Custom Property: <detail> on Pump1".
                            for (int i = errorBeforeCompiling; i < compiledData.Errors.Count; i++)
                            {
                                errorDetail = (string)compiledData.Errors[i];
                                refinedErrorMessage = errorMessage + errorDetail;

                                // The element's hierarchical name wins over primitiveName; when
                                // both are empty no " on " suffix is added.
                                if (primitiveName.Length > 0 || graphicElementName.Length > 0)
                                {
                                    refinedErrorMessage += " on ";
                                    if (graphicElementName.Length > 0)
                                    {
                                        refinedErrorMessage += graphicElementName;
                                    }
                                    else
                                    {
                                        refinedErrorMessage += primitiveName;
                                    }
                                }

                                compiledData.Errors[i] = refinedErrorMessage;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Each window script's error text is prefixed with a resource string and passed through
        /// FormatErrorMessage; named scripts receive compiledData and report through it. The return
        /// value is whatever the last Compile call produced, since every call overwrites hasScript.
        /// </summary>
        public virtual bool CompileClientScripts(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData)
        {
            bool hasScript = false;
            string error;

            // Compile window scripts
            foreach (DictionaryEntry entry in m_scripttable)
            {
                aaScript script = (aaScript)entry.Value;

                hasScript = script.Compile(compiler, hostingElement, compiledData, null, out error);

                if (compiledData.Errors != null && error.Length > 0)
                {
                    compiledData.Errors.Add(aaGraphicLibraryResource.GetString("ContainerScript.ErrorMsg1") + FormatErrorMessage(error));
                }
            }

            // Compile named scripts
            if (m_Namedscripttable != null)
            {
                foreach (aaNamedScript script in m_Namedscripttable.Values)
                {
                    hasScript = script.Compile(compiler, hostingElement, compiledData);
                }
            }

            return hasScript;
        }

        public virtual string FormatErrorMessage(string error)
        {
            // Example: Name "Sym1", error "bad", hierarchical name "Sym1.G1" gives "Sym1  - bad.
            // [<GraphicElement text> Sym1.G1]", with two spaces before the dash.
            return (Name + "  - " + error + ". [" +
                    aaGraphicLibraryResource.GetString("GraphicElement") +
                    " " +
                    HierarchicalName +
                    "]");
        }

        public override void Draw(Graphics g)
        {
            if (m_smoothing)
            {
                // The caller's smoothing mode is saved and restored after the base draw, so
                // anti-aliasing applies only to this container's drawing.
                System.Drawing.Drawing2D.SmoothingMode smoothingMode = g.SmoothingMode;

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                base.Draw(g, null, null, null, null, aaDrawOptions.UseAllChildOptions);

                g.SmoothingMode = smoothingMode;
            }
            else
            {
                base.Draw (g, null, null, null, null, aaDrawOptions.UseAllChildOptions);
            }
        }

        /// <summary>
        /// The override paints no background, so only the children drawn by Draw appear.
        /// </summary>
        public override void DrawBackground (Graphics g)
        {
            // Do not draw anything
        }
        
        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList)
        {
            base.GetConfiguredReferences(ref ReferenceList);

            // Script references are added only when the request type includes the Tag flag; window
            // scripts report theirs as RequiredType.UNKNOWN.
            if (0 != (ReferenceList.RequestType & TextSubstitutionRequestType.Tag))
            {
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    aaScript script = (aaScript)entry.Value;
                    script.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, this, string.Empty);
                }

                if (m_Namedscripttable != null)
                {
                    foreach (aaNamedScript script in m_Namedscripttable.Values)
                    {
                        script.GetConfiguredReferences(ref ReferenceList, this);
                    }
                }
            }
        }

        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer l_aaParentContainer, aaGraphicContainer l_aaOwningContainer )
        {
            base.Startup(p_aaSubscriptionManager, l_aaParentContainer, l_aaOwningContainer);

            // this has to happen after internal container startup as it uses retained resources
            if (m_messageExchangeTimeout == null)
            {
                // The expression is created once; after Shutdown unsubscribes it the field stays
                // set, so a later Startup reuses it instead of building a new one.
                ArrayList aDataSourceList = new ArrayList();
                aDataSourceList.Add(new aaDataSource("myplatform.NMXMsgMxTimeout", aaDataSourceType.Attribute, 0));
                m_messageExchangeTimeout = new aaExpression(aDataSourceList);
                // The expression is marked as a client expression and started before it is
                // subscribed with this container as owner.
                m_messageExchangeTimeout.ExpressionType = aaExpressionType.Client;
                m_messageExchangeTimeout.Startup();
                m_aaSubscriptionManager.SubscribeExpression(m_messageExchangeTimeout, this, m_messageExchangeTimeout, m_messageExchangeTimeout, string.Empty);
            }

            // The window and named scripts start with the container; OnShow registers them.
            foreach (DictionaryEntry entry in m_scripttable)
            {
                ((aaScript)entry.Value).Startup(p_aaSubscriptionManager, l_aaParentContainer, this, this, OwningObjectTagname);
            }
            if (m_Namedscripttable != null)
            {
                foreach (aaNamedScript script in m_Namedscripttable.Values)
                {
                    // Named scripts start after the window scripts, with the same parent, this
                    // container as owner and the owning object tag name.
                    script.Startup(p_aaSubscriptionManager, l_aaParentContainer, this, this, OwningObjectTagname);
                }
            }
        }


        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager, bool runOnShowScript)
        {
            
            // Each script's OnShow receives the container's m_aaSubscriptionManager field rather
            // than the parameter.
            base.OnShow(p_aaSubscriptionManager, runOnShowScript);

            foreach (DictionaryEntry entry in m_scripttable)
            {
                aaScript script = (aaScript)entry.Value;
                script.OnShow(m_aaSubscriptionManager);
            }

            if (m_Namedscripttable != null)
            {
                foreach (aaNamedScript script in m_Namedscripttable.Values)
                {
                    script.OnShow(m_aaSubscriptionManager);
                }
            }
        }

        public override void ContainerOnShow(bool runOnShowScript)
        {
            // Nothing happens unless the container has started, is not already showing and has a
            // subscription manager, so a repeated show does not arm the timers twice.
            if (!m_started || m_isSymbolShowing || m_aaSubscriptionManager == null)
                return;

            base.ContainerOnShow(runOnShowScript);

            if (DesignMode == aaDesignMode.Runtime)
            {
                // Initializes (starts up) our runtime subscriptions, if needed.
                m_aaSubscriptionManager.InitializeRuntimeDataRefreshTimer();

                // The refresh timer is created once and re-enabled on each show, with its interval
                // taken from the shared scan period.
                InitializeRuntimeRefreshTimer();

                if (m_modelessShowSymbolList != null)
                {
                    foreach (aaShowSymbolAnimationDialog dialog in m_modelessShowSymbolList)
                    {
                        if ( (dialog != null) && (dialog.m_displayContainer != null) )
                        {
                            // Each modeless popup's container is shown with the same
                            // runOnShowScript flag before this container arms its own scripts.
                            dialog.m_displayContainer.ContainerOnShow(runOnShowScript);

                        } // if (dialog != null) && 
                    } // foreach
                }

                if (m_messageExchangeTimeout != null)
                {
                    // subscribe and register messageExchangeTimeout
                    m_aaSubscriptionManager.RegisterExpression(m_messageExchangeTimeout);
                }


                // Force a heartbeat if the data has come
                if (runOnShowScript)
                {
                    m_aaSubscriptionManager.ForceDataUpdate();
                    // The OnShow script runs on the trigger timer once its data has come, and the
                    // WhileShowing script starts after it.
                    aaScript onShow = m_scripttable[aaScriptType.OnShow] as aaScript;
                    if (onShow != null && onShow.IsScriptConfigured && m_TriggerTimer != null)
                    {
                        m_CurrentScriptTriggerType = onShow;
                        // A 50 ms tick makes TimerEventHandler poll whether all OnShow references
                        // have updated; the script itself runs only once they have.
                        m_TriggerTimer.Interval = 50;
                        m_TriggerTimer.Start();
                    }
                }
                // When OnShow was armed, WhileShowing waits, and TimerEventHandler starts it after
                // OnShow has run; otherwise WhileShowing starts at once.
                if (m_CurrentScriptTriggerType == null)
                {
                    CheckAndStartWhileShowTimer();
                }
            }
        }

        public override void ContainerOnHide(bool runOnHideScript)
        {
            // Mirrors the show guard: a container that has not started, is not showing or has no
            // subscription manager is left alone.
            if (!m_started || !m_isSymbolShowing || m_aaSubscriptionManager == null)
                return;

            if (DesignMode == aaDesignMode.Runtime)
            {
                if (m_modelessShowSymbolList != null)
                {
                    foreach (aaShowSymbolAnimationDialog dialog in m_modelessShowSymbolList)
                    {
                        if ( (dialog != null) && (dialog.m_displayContainer != null) )
                        {
                            // Popup containers are hidden before this container's own OnHide
                            // script runs, passing on the same runOnHideScript flag.
                            dialog.m_displayContainer.ContainerOnHide(runOnHideScript);
                        }
                    }

                    if (runOnHideScript)
                    {
                        int count = m_modelessShowSymbolList.Count;
                        // Dialogs are closed from the last list entry to the first (a count of 3
                        // visits indices 2, 1, 0), each with popup interaction re-enabled on its
                        // container before Close.
                        for (int i = count; i > 0; --i)
                        {
                            aaShowSymbolAnimationDialog dialog = m_modelessShowSymbolList[i-1];
                            if (dialog != null)
                            {
                                if (dialog.m_displayContainer != null)
                                {
                                    dialog.m_displayContainer.m_disablePopupInteraction = false;
                                }
                                dialog.Close();
                            }
                        }
                    }
                }

                // Modal popups follow the same sequence as the modeless ones: hide their
                // containers, then, when scripts run, close them in reverse list order.
                if (m_modalShowSymbolList != null)
                {
                    foreach (aaShowSymbolAnimationDialog dialog in m_modalShowSymbolList)
                    {
                        if ( (dialog != null) && (dialog.m_displayContainer != null) )
                        {
                            dialog.m_displayContainer.ContainerOnHide(runOnHideScript);
                        }
                    }

                    if (runOnHideScript)
                    {
                        int count = m_modalShowSymbolList.Count;
                        for (int i = count; i > 0; --i)
                        {
                            aaShowSymbolAnimationDialog dialog = m_modalShowSymbolList[i-1];
                            if (dialog != null)
                            {
                                if (dialog.m_displayContainer != null)
                                {
                                    dialog.m_displayContainer.m_disablePopupInteraction = false;
                                }
                                dialog.Close();
                            }
                        }
                    }
                }

                if (runOnHideScript)
                {
                    if (m_scripttable.Contains(aaScriptType.OnHide))
                    {
                        // The OnHide script runs directly, not through the trigger timer, so it
                        // finishes before the timer is stopped and the scripts unregister.
                        aaScript script = m_scripttable[aaScriptType.OnHide] as aaScript;
                        if (script != null)
                            script.execute();
                    }
                }

                // The active trigger is always the WhileShowing script, set in
                // CheckAndStartWhileShowTimer, so that type is passed to stop the timer.
                StopWhileShowTimer(aaScriptType.WhileShowing);

                foreach (DictionaryEntry entry in m_scripttable)
                {
                    aaScript script = (aaScript)entry.Value;
                    // After the timer is stopped, each window script and then each named script is
                    // told of the hide.
                    script.OnHide(m_aaSubscriptionManager);
                }

                if (m_Namedscripttable != null)
                {
                    foreach (aaNamedScript script in m_Namedscripttable.Values)
                    {
                        script.OnHide(m_aaSubscriptionManager, this);
                    }
                }

                if (m_messageExchangeTimeout != null)
                {
                    // free up some NMX resources
                    m_aaSubscriptionManager.UnregisterExpression(m_messageExchangeTimeout);
                }
            }
            // The base hide runs last and in every design mode, including when the runtime block
            // above was skipped.
            base.ContainerOnHide(runOnHideScript);
        }

        /// <summary>
        /// Named scripts shut down before window scripts, then the base, and the timeout expression
        /// is unsubscribed last through the m_aaSubscriptionManager field.
        /// </summary>
        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // The named and window scripts stop with the container, as they started with it.
            if (m_Namedscripttable != null)
            {
                foreach (aaNamedScript script in m_Namedscripttable.Values)
                {
                    script.Shutdown(p_aaSubscriptionManager, this);
                }
            }
            foreach (DictionaryEntry entry in m_scripttable)
            {
                ((aaScript)entry.Value).Shutdown(p_aaSubscriptionManager, this);
            }
            base.Shutdown(p_aaSubscriptionManager);
            
            if (m_messageExchangeTimeout != null)
            {
                // unregister and unsubscribe NMX node
                m_aaSubscriptionManager.UnsubscribeExpression(m_messageExchangeTimeout, this, m_messageExchangeTimeout);
            }
        }
        
        internal override bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            // Results are OR-ed, so one element or script reporting true makes the whole call
            // true; an exception is logged and whatever had been collected so far is returned.
            bool status = false;
            status |= base.GetStatus(ref p_aaErrorStatus, p_simple);
            try
            {
                if (m_scripttable != null)
                {
                    foreach (DictionaryEntry entry in m_scripttable)
                    {
                        aaScript script = (aaScript)entry.Value;
                        status |= script.GetStatus(ref p_aaErrorStatus, p_simple, this.HierarchicalName, this.Name, script.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
            
            return status;
        }
        #endregion

        #region Timer Event handler
        internal void TimerEventHandler(object sender, EventArgs e)
        {
            // A WhileShowing script is run on each tick; an OnShow script once, when its data has come.
            aaScript script = m_CurrentScriptTriggerType;
            // A WhileShowing trigger runs its script on every tick; an OnShow trigger whose
            // references are not yet all updated does nothing, and the next tick checks again.
            if (script != null && script.ScriptType == aaScriptType.WhileShowing)
            {
                script.execute();
            }
            else if (script != null && script.ScriptType == aaScriptType.OnShow && script.isAllReferencesUpdated())
            {
                // Stopping first clears m_CurrentScriptTriggerType, so the OnShow script cannot
                // run a second time, and CheckAndStartWhileShowTimer can then take over the same
                // timer.
                StopWhileShowTimer(aaScriptType.OnShow);
                script.execute();
                CheckAndStartWhileShowTimer();
            }
        }

        /// <summary>
        /// The timer is started only for a configured WhileShowing script, with TriggerPeriod as
        /// the interval in milliseconds; a period below 1 makes the WinForms Interval setter throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void CheckAndStartWhileShowTimer()
        {
            //start the timer if this window has the while-shown script
            if (m_scripttable.Contains(aaScriptType.WhileShowing))
            {
                aaScript temp = m_scripttable[aaScriptType.WhileShowing] as aaScript;
                if (m_TriggerTimer != null && temp != null &&
                    temp.IsScriptConfigured)
                {
                    m_CurrentScriptTriggerType = temp;
                    m_TriggerTimer.Interval = temp.TriggerPeriod;
                    m_TriggerTimer.Start();
                }
            }
        }

        /// <summary>
        /// Stops whichever trigger is active only when its type equals the argument; with a
        /// different type the timer keeps running and the current trigger stays set.
        /// </summary>
        internal void StopWhileShowTimer(aaScriptType scripttype)
        {

            if (m_CurrentScriptTriggerType != null &&
                m_CurrentScriptTriggerType.ScriptType == scripttype &&
                m_TriggerTimer != null)
            {
                m_TriggerTimer.Stop();
                m_CurrentScriptTriggerType = null;
            }
        }
        #endregion

        #region Runtime back group rendering support

        internal void InitializeRuntimeRefreshTimer()
        {
            // The timer is created and its Tick handler attached only once, so repeated shows do
            // not add duplicate InvalidateHostWindow handlers.
            if (m_refreshTimer == null)
            {
                m_refreshTimer = new Timer();
                m_refreshTimer.Tick += InvalidateHostWindow;
            }

            // Defaults to 50 ms when there is no shared ambient data; otherwise ScanPeriod is cast
            // to int, and a result below 1 makes the Interval setter throw.
            int scanPeriod = 50;

            if (m_sharedAmbientData != null)
            {
                scanPeriod = (int)m_sharedAmbientData.ScanPeriod;
            }

            m_refreshTimer.Interval = scanPeriod;
            m_refreshTimer.Enabled = true;

        }

        #endregion Runtime back group rendering support

        #region Caching
        internal void AddCompiledBinaryToCache(string definingSymbolReference, aaCompiledBinaries compiledBinaries)
        {
            // A null or empty reference is logged as a warning and not cached.
            if (definingSymbolReference == null || definingSymbolReference.Length <= 0)
            {
                Logger.LogWarning("Attempt to access invalid symbol reference");
                return;
            }

            if (m_loadedCompiledBinariesList == null)
            {
                m_loadedCompiledBinariesList = new Dictionary<string, aaCompiledBinaries>();
            }

            // The first binaries stored for a reference are kept; later calls with the same key
            // are ignored.
            if (!m_loadedCompiledBinariesList.ContainsKey(definingSymbolReference))
            {
                m_loadedCompiledBinariesList.Add(definingSymbolReference, compiledBinaries);
            }
        }

        /// <summary>
        /// Returns null when nothing is cached for the reference; once the cache exists, a null
        /// reference makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        internal aaCompiledBinaries GetCompiledBinaryFromCache(string definingSymbolReference)
        {
            if (m_loadedCompiledBinariesList != null
             && m_loadedCompiledBinariesList.ContainsKey(definingSymbolReference))
            {
                return m_loadedCompiledBinariesList[definingSymbolReference];
            }

            return null;
        }
        /// <summary>
        /// Returns the binaries from the last CompileAll or load; after Dispose this is null.
        /// </summary>
        internal override aaCompiledBinaries GetCompiledBinaries()
        {
            return m_compiledBinaries;
        }
        #endregion

        /// <summary>
        /// Returns the NMX Message Timeout.
        /// </summary>
        /// <remarks>
        /// Default value is 30 * 1000 = 30 Seconds
        /// </remarks>
        internal int GetNmxMessageTimeout()
        {
            // The default is 30000 ms. The expression's first data value replaces it; if reading
            // throws, the value read so far is kept, and anything not above zero falls back to the
            // default. Example: 0 gives 30000, 5000 gives 5000.
            int messageExchangeTimeout = 30 * 1000;

            if (m_messageExchangeTimeout != null && 
                (m_messageExchangeTimeout.DataSourceValues != null && m_messageExchangeTimeout.DataSourceValues.Length > 0))
            {
                try
                {
                    aaData metVar = m_messageExchangeTimeout.DataSourceValues[0];

                    if (metVar != null)
                    {
                        messageExchangeTimeout = metVar.Integer;
                    }
                }
                catch
                {
                }

                if (messageExchangeTimeout <= 0)
                {
                    messageExchangeTimeout = 30 * 1000;
                }
            }

            return messageExchangeTimeout;
        }

        #region [XML Loading]

        /// <summary>
        /// Updating custom property, it is allowed to modify custom property at runtime via scripting
        /// so we need leverage the QuickScript framework to update the value
        /// </summary>
        /// <param name="name"> Registered property name</param>
        /// <param name="value">new value to be used</param>
        /// <param name="isConstant">this value can be modified by scripting or not</param>
        [aaLocalizedDescription("GraphicElement.SetCustomPropertyValue")]
        [aaRuntimeMethod(true)]
        [aaBrowseableRuntimeMethod(true)]
        public override void SetCustomPropertyValue(string name, string value, bool isConstant)
        {
            // Only forwards to the base; the override exists so the method carries this class's
            // runtime-method attributes.
            base.SetCustomPropertyValue(name, value, isConstant);
        }

        #endregion
        
        #region Save/Load helpers.

        /// <summary>
        /// Writes compiled binaries, base container, unique ID, smoothing, window script count and
        /// scripts, named script count and scripts, then library count and names; a null table
        /// writes a count of 0. LoadLatestVersion reads in this same order, so the two must change
        /// together.
        /// </summary>
        protected override void SaveContainer(BinaryWriter w)
        {
            try
            {
                m_compiledBinaries.Save(w);
                    
                // write base graphic container info
                base.SaveContainer(w);

                w.Write(m_uniqueReferenceID);
                w.Write(m_smoothing);

                if (m_scripttable != null)
                {
                    w.Write(m_scripttable.Count);
                    foreach (DictionaryEntry entry in m_scripttable)
                    {
                        aaScript script = (aaScript)entry.Value;
                        script.Save(w);
                    }
                }
                else
                {
                    w.Write((int)0);
                }

                if (m_Namedscripttable != null)
                {
                    w.Write(m_Namedscripttable.Count);
                    foreach (aaNamedScript script in m_Namedscripttable.Values)
                    {
                        script.Save(w);
                    }
                }
                else
                {
                    w.Write((int)0);
                }

                /* serialize named script libraries IF any exist
                 */
                if (m_ScriptLibraries != null && m_ScriptLibraries.Count > 0)
                {
                    // Save the key count
                    w.Write(m_ScriptLibraries.Count);

                    // Values are written because each library's key and value are the same string.
                    foreach (string key in m_ScriptLibraries.Values)
                    {
                        // Write the key
                        w.Write(key);                    }
                }
                else
                {
                    w.Write((int)0);
                }
            }
            catch (Exception ex)
            {
                // A save failure is logged and passed on, as the stream may then hold a partly
                // written container.
                string saveError = string.Format(GeneralSaveErrorMsg, ex.Message);
                Logger.LogError(this.GetType().FullName + " (Display): " + saveError);
                // The exception is logged and rethrown with its original stack, so the caller sees
                // the failure.
                throw;
            }
        }
        
        protected override void LoadContainer(BinaryReader r, uint graphicVersion)
        {
            // Invalidation and child dimension events are held for the whole load, so each child
            // added does not trigger a redraw or a ContainerBoundsChanged; they are resumed in
            // reverse order and one Invalidate follows.
            SuspendInvalidate();
            SuspendChildDimentionChangeEvent();

            try
            {
                // Thresholds are checked from newest down and the first one met picks the reader.
                // Example: a version at or above EllelixGraphicVersion56 but below
                // EllelixGraphicVersion87 goes to LoadVersion86.
                if (graphicVersion >= GraphConst.EllelixGraphicVersion111)
                {
                    LoadLatestVersion(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion110)
                {
                    //CLR40 changes for commands
                    LoadVersion110(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion87)
                {
                    LoadVersion87(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion56)
                {
                    LoadVersion86(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion23)
                {
                    LoadVersion23(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion21)
                {
                    LoadVersion21(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion18)
                {
                    LoadVersion18(r, graphicVersion);
                }
                else if (graphicVersion >= GraphConst.EllelixGraphicVersion5)
                {
                    LoadVersion5(r, graphicVersion);
                }
                else
                {
                    LoadVersion1(r, graphicVersion);
                }
            }
            catch (OutOfMemoryException)
            {
                // Out-of-memory is passed on; any other exception is logged and swallowed, leaving
                // the container with whatever was read before the failure.
                throw;
            }
            catch (Exception ex)
            {
                string failText = string.Format(GeneralLoadErrorMsg, ex.Message);
                Logger.LogError(this.GetType().FullName + " (Common Graphic Container): " + failText);
            }
            finally
            {
                ResumeChildDimentionChangeEvent();
                ResumeInvalidate();
                Invalidate();
            }
        }

        #region Container Load helpers.

        /// <summary>
        /// Unpacks the content of this element in its latest version format.
        /// </summary>
        /// <param name="r">BinaryReader supplying the data.</param>
        /// <remarks>
        /// This function should be updated to include the newest version.
        /// </remarks>
        //CLR40 changes for commands
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion)
        {
            // Compiled binaries come first so that the named scripts read afterwards can be loaded
            // against them.
            m_compiledBinaries.Load(r, graphicVersion, DesignMode == aaDesignMode.Runtime);

            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();
            m_smoothing = r.ReadBoolean();

            // Every existing window script is disposed and the table replaced, so only the scripts
            // in the stream remain, even the three defaults being gone when the stream holds none.
            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                // The table key is read from script.ScriptType after Load, so it is the type
                // recorded in the stream; a type appearing twice makes SortedList.Add throw, which
                // LoadContainer catches and logs.
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }

            count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaNamedScript script = new aaNamedScript(string.Empty);
                // Named scripts are added to the existing named table without clearing it first,
                // each loaded with the compiled binaries read above.
                script.Load(r, graphicVersion, m_compiledBinaries);
                m_Namedscripttable.Add(script.Name, script);
            }

            /* customized scripts 
             */
            int scriptLibraryCount = r.ReadInt32();
            // Library names read here are added to any already present, under the same
            // case-insensitive comparer CompileAll uses.
            if (m_ScriptLibraries == null)
            {
                m_ScriptLibraries = new Dictionary<string, string>(StringComparer.Create(System.Globalization.CultureInfo.CurrentCulture, true /* ignoreCase */));
            }
            for (int index = 0; index < scriptLibraryCount; index++)
            {
                // Read the reference and key
                string library = r.ReadString();

                m_ScriptLibraries.Add(library, library);
            }
        }

        /// <summary>
        /// Same layout as LoadLatestVersion up to the named scripts, but this format has no library
        /// section.
        /// </summary>
        private void LoadVersion110(BinaryReader r, uint graphicVersion)
        {
            m_compiledBinaries.Load(r, graphicVersion, DesignMode == aaDesignMode.Runtime);

            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();
            m_smoothing = r.ReadBoolean();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }

            count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaNamedScript script = new aaNamedScript(string.Empty);
                script.Load(r, graphicVersion, m_compiledBinaries);
                m_Namedscripttable.Add(script.Name, script);
            }
        }
        /// <summary>
        /// This format has no compiled-binaries block, and the named scripts are loaded with null
        /// binaries.
        /// </summary>
        private void LoadVersion87(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();
            m_smoothing = r.ReadBoolean();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }

            count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaNamedScript script = new aaNamedScript(string.Empty);
                script.Load(r, graphicVersion, null);
                m_Namedscripttable.Add(script.Name, script);
            }
        }
        /// <summary>
        /// This format reads window scripts only; the named-script table is left as it was.
        /// </summary>
        private void LoadVersion86(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();
            m_smoothing = r.ReadBoolean();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }
        }

        /// <summary>
        /// This format has no smoothing flag, so m_smoothing keeps its current value.
        /// </summary>
        private void LoadVersion23(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }
        }

        /// <summary>
        /// In this format the boolean after the unique ID is the multiple-popups flag; from
        /// LoadVersion86 on that position holds the smoothing flag instead.
        /// </summary>
        private void LoadVersion21(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();
            m_multiplePopupsAllowed = r.ReadBoolean();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }
        }

        /// <summary>
        /// Reads the unique ID and the window scripts; no flag follows the ID in this format.
        /// </summary>
        private void LoadVersion18(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            m_uniqueReferenceID = r.ReadInt32();

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }
        }

        /// <summary>
        /// No unique ID is stored in this format, so the counter keeps its constructor value.
        /// </summary>
        private void LoadVersion5(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);

            if (m_scripttable != null)
            {
                aaScript temp;
                foreach (DictionaryEntry entry in m_scripttable)
                {
                    temp = (aaScript)entry.Value;
                    temp.Dispose();
                }
                m_scripttable = null;
            }
            m_scripttable = new SortedList();

            int count = r.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                aaScript script = new aaScript(aaScriptType.Unknown);
                script.Load(r, graphicVersion, null);
                m_scripttable.Add(script.ScriptType, script);
            }
        }

        /// <summary>
        /// Only the base container is read; the window scripts stay as the constructor created
        /// them.
        /// </summary>
        private void LoadVersion1(BinaryReader r, uint graphicVersion)
        {
            base.LoadContainer(r, graphicVersion);
        }

        #endregion

        #endregion

        #region XMl

        /// <summary>
        /// XML attribute names; Type holds a script's aaScriptType as an integer.
        /// </summary>
        private const string m_xmlAttribute_Type = "Type";
        private const string m_xmlAttribute_Smoothing = "Smoothing";

        // Window Node
        public const string WindowScriptNodeName = "WindowScript";
        public const string m_xmlElementScript = "Script";

        /// <summary>
        /// Nothing is written when doc or node is null. Base data is saved first; scripts go into a
        /// WindowScript child, or straight into node when node itself is named WindowScript.
        /// Smoothing and scripts are written only for the non-localizable format.
        /// </summary>
        public override void Save(XmlDocument doc, XmlNode node, aaXMLFormat eFormat)
        {
            if (doc == null || node == null)
            {
                return;
            }

            XmlNode windowScriptNode = node;
            XmlAttribute attr = null;

            base.Save(doc, node, eFormat);
            // The WindowScript element is appended whatever the format flags, so a
            // localizable-only save still gets an empty element.
            if (node.Name != WindowScriptNodeName)
                windowScriptNode = node.AppendChild(doc.CreateElement(WindowScriptNodeName));
           
            // Save object's Non-Localizable data
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                attr = doc.CreateAttribute(m_xmlAttribute_Smoothing);
                // bool.ToString writes "True" or "False", which bool.Parse in LoadLatestVersion
                // reads back.
                attr.Value = m_smoothing.ToString();
                node.Attributes.SetNamedItem(attr);



                if (m_scripttable != null)
                {
                    aaScript temp;
                    foreach (DictionaryEntry entry in m_scripttable)
                    {
                        temp = (aaScript)entry.Value;
                        temp.Save(doc, windowScriptNode, eFormat);
                    }
                }
            }
        }

        public override void Load(XmlNode node, uint graphicVersion)
        {
            // Only versions 1 and above are read, but invalidation is suspended and resumed, with
            // one Invalidate at the end, for any version.
            SuspendInvalidate();

            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }

            ResumeInvalidate();
            Invalidate();
        }

        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {
            if (node == null)
                return;

            // Base data is loaded before smoothing and scripts, the same order Save writes them
            // in.
            base.Load(node, graphicVersion);

            XmlElement windowScriptElement = null;
            XmlNode attrNode = null;
            //m_smoothing
            attrNode = node.Attributes.GetNamedItem(m_xmlAttribute_Smoothing);
            if (attrNode != null)
            {
                // bool.Parse accepts "True" or "False" in any case; other text throws
                // FormatException, which this method does not catch.
                bool b = bool.Parse(attrNode.Value);
                m_smoothing = b;
            }

            //m_scripttable
            if (m_scripttable != null)
            {
                windowScriptElement = node.SelectSingleNode(WindowScriptNodeName) as XmlElement;
                if (windowScriptElement != null)
                {
                    XmlNodeList nodelist = windowScriptElement.SelectNodes(m_xmlElementScript);
                    if (nodelist != null)
                    {
                        for (int i = 0; i < nodelist.Count; i++)
                        {
                            aaScript script = new aaScript(aaScriptType.Unknown);
                            attrNode = nodelist[i].Attributes.GetNamedItem(m_xmlAttribute_Type);
                            // The integer Type attribute is cast back to aaScriptType and used as
                            // the key, replacing any script of that type already in the table.
                            aaScriptType type = (aaScriptType)int.Parse(attrNode.Value);
                            script.Load(nodelist[i], graphicVersion);
                            m_scripttable.Remove(type);
                            m_scripttable.Add(type, script);
                        }
                    }
                }
            }
        }
        #endregion [XML]
    }
}
