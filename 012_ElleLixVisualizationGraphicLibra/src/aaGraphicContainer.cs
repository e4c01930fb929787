/*
Description: aaGraphicContainer is the bottom of aaGraphicElement heirarchy.
 It holds a list of aaGraphicElements and provides all of the container
 related methods that a form, userControl, or another aaGraphicContainer
 can make use of.
*/

using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization; //needed to create a CultureInfo instance
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;
using ElleLix.Core;
using ElleLix.MessageExchange;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    ///<summary>
    ///Container element that contains and manages a list of GraphicElements (which includes graphic drawings).
    ///
    ///</summary>
    public abstract partial class aaGraphicContainer : aaGraphicElement, 
        IGraphicContainerClient, IPopupStatusCallback, IDisposable
    {
        #region Constants
        /// <summary>
        /// Standard Win32 window message codes for left-button down and up, right-button up,
        /// middle-button up and key up, kept as private constants of the container.
        /// </summary>
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_KEYUP = 0x0101;
        private const int BITMAP_MAX_SIZE = 30000;

        /// <summary>
        /// First of the two fixed text pieces for the duplicate-id warning. It is internal so other
        /// classes in the assembly can build or match the same wording.
        /// </summary>
        internal const string DUPLICATE_ID_LOGGER_WARNING_MESG_PART1 = "Graphic elements";
        internal const string DUPLICATE_ID_LOGGER_WARNING_MESG_PART2 = "have same ids";

        /// <summary>
        /// Format templates for String.Format. This one takes one argument, the element name, while
        /// GeneralReadErrorMsg takes three: the element, its bounds and the reason.
        /// </summary>
        protected const string ReadTooFewOrTooManyBytesErrorMsg = "The graphic element, '{0}', did not read the same amount of data that was saved for it.  Continuing load operation.";
        protected const string GeneralReadErrorMsg = "Failed to load element: '{0}' with bounds {1} Reason: {2}";
        protected const string GeneralLoadErrorMsg = "General load failure: {0}";
        protected const string GeneralSaveErrorMsg = "General save failure: {0}";
        /// <summary>
        /// Takes two arguments, the expected format first and the one actually found second.
        /// </summary>
        protected const string InvalidGraphicFormatErrorMsg = "The expected graphic format was: {0} but the following format was found: {1}";

        /// <summary>
        /// Element and attribute names used in the container's XML form. NodeName is public so code
        /// outside the class can find or write the container's own node.
        /// </summary>
        private const string m_xmlElement_Font = "Font";
        private const string m_xmlElement_GridSettings = "GridSettings";
        private const string m_xmlElement_GraphicElements = "GraphicElements";
        private const string m_xmlAttribute_Name = "Name";
        public const string NodeName = "GraphicContainer";
        #endregion

        #region Public Data Members
      /// <summary>
      /// The control this container draws on. The constructor fills it and Cloned copies it to
      /// clones.
      /// </summary>
      internal Control Host;
      /// <summary>
      /// Native handle of Host, read once in the constructor. It stays IntPtr.Zero when no host is
      /// passed. Reading Control.Handle makes WinForms create the window if it does not exist yet.
      /// </summary>
      public IntPtr HostHwnd;

      //Holds the scaling factor for this graphic.
      protected internal float m_zoomScale;
      internal bool m_loading;

      // Interface to graphic container host (such as graphic editor or control)
      protected internal IGraphicContainerHost m_graphicContainerHost;
      /// <summary>
      /// When this array is not null, ChildBoundingRect, ChildVisualBounds and the
      /// DisablePopupInteraction setter walk it in place of m_graphicElementList.
      /// </summary>
      protected aaGraphicElement[] m_graphicElementArray;
      protected List<Control> m_controlList;
      protected aaEmbeddedContainerElement[] m_orderedEmbeddedSymbolsAndGroups;
      protected ArrayList m_runtimeWindowElementList;

      protected List<String> m_runtimePreBindObjectList;
      protected Dictionary<string, object> m_runtimePreBindObjectDictionary;

      internal aaLocaleManager m_localeManager; 
      protected aaFont m_font;
      protected Boolean m_useParentFont;
      protected UInt32 m_lastUsedId;
      protected Boolean m_displayTooltip; // False by default
      protected Boolean m_readOnly; // False by default

      protected aaGraphicElement[] m_duplicateListOriginal;
      protected aaGraphicElement[] m_duplicateListCopy;

      protected bool m_isDirty;
      protected bool m_isDirtyOnLoad;
        // We don't set the dirty while doing any changes, which are originated from within the runtime
        // We can disible/enable while setting properties programmatically by setting this member explicitly to false/true
      protected bool m_suspendMarkingDirty;
      protected internal String m_tagName; // tagname of this symbol: can be null
      protected internal String m_symHierarchicalName; // hierarchical of this symbol: can be null
      protected internal String m_containedName; // instance name of this symbol: can be null
      protected internal Boolean m_isLibraryVisualElement = false;  // False by default
      private Hashtable m_clientControlAssemblies;
      protected Boolean m_loadedFromGraphicPackage = false;
      protected Boolean m_loadedFromGraphicPackageValidate;

      /// <summary>
      /// A counter rather than a flag, so suspensions can nest.
      /// </summary>
      protected int m_suspendListChangeEvents;
      protected bool m_listDirty;

      /// <summary>
      /// Cached unions of the children's bounds, read through ChildBoundingRect and
      /// ChildVisualBounds. They are valid only while m_childBoundsDirty or
      /// m_childVisualBoundsDirty is false.
      /// </summary>
      protected aaRectangleStruct m_childBoundingRect;
      protected aaRectangleStruct m_childVisualBounds;

        // m_ExpressionClientScriptCompiler to compile client scripts at runtime
        internal aaExpressionClientScriptCompiler m_ExpressionClientScriptCompiler;
      //This flag is only used to suspend UpdateBoundingRect() call after
      // embedding a symbol from file to a graphic
      // Set it to true before embed and set it back to false after embed
      internal bool m_suspendChildDimensionChangeEvent = false;
      protected int m_suspendChildDimensionChangeEventCount = 0;
      #endregion

      /// <summary>
      /// Mode the container was built for. It decides whether the constructor creates an undo
      /// manager. Dispose, Enabled and Visible act differently when it is Runtime.
      /// </summary>
      public aaDesignMode DesignMode;
      public Boolean Duplicating; //used to stop duplicated elements from being renamed.    

      /// <summary>
      /// Read and written by HostingAssembly only when this container has no m_container, so only
      /// the outermost container keeps the value.
      /// </summary>
      protected aaHostingAssembly m_hostingAssembly;     //Symbol is being hosted in
      //this flag indicates whether we want to "suspend" interaction from embedded popups
      // used for input CP display window, when a popup is open, the interaction with the 
      // input CP is disabled 
      internal bool m_disablePopupInteraction = false;
      /// <summary>
      /// Backing field for ContainerPropertyGrid.
      /// </summary>
      protected PropertyGrid m_propertyGrid;

        //Events
        #region Events/Delegates

        internal event aaGraphicElementPropertyValueChangingEventHandler GraphicElementPropertyValueChanging;
        internal event aaGraphicElementListChangingEventHandler GraphicElementListChanging;
        internal event aaGraphicElementsAddEventHandler OnGraphicElementAdd;
        internal event aaGraphicElementsDeleteEventHandler OnGraphicElementPreDelete;
        internal event aaGraphicElementsDeleteEventHandler OnGraphicElementPostDelete;
        internal event aaGraphicElementsRenameEventHandler RenameGraphicElementsEvent;
        internal event aaGraphicElementsZOrderEventHandler ZOrderGraphicElementsEvent;
        internal event aaGraphicElementAnimationStateChangedEventHandler GraphicElementAnimationStateChanged;
        internal event aaTagSubstErrorHandler TagSubstErrorEvent;
        internal event aaGroupUndoEventHandler GroupUndoEvent;
        internal event aaLocaleUndoEventHandler LocaleUndoEvent;
        public event EventHandler ExecuteUserInputLink;

        //This is an internal event that is used to notify the editor form
        //of a WKCC property that has been changed. Since the editor does all
        //of the adding of a new CP to the .neutral, it needs to keep track of
        //all of these changes.
        internal event WKCCPropertyChangingEventHandler WKCCPropertyChanging;

        #endregion

        #region Protected Data Members
        /// <summary>
        /// Created with the object. Dispose sets it to null without clearing it, which drops the
        /// container's references to its elements.
        /// </summary>
        protected internal ArrayList m_graphicElementList = new ArrayList();
      protected List<aaEmbeddedContainerElement> m_childContainerElementList = new List<aaEmbeddedContainerElement>();
      protected List<aaGraphicElement> m_changePropAwareElementList = new List<aaGraphicElement>();
      protected internal List<aaEmbeddedSymbol> m_embeddedSymbolList = new List<aaEmbeddedSymbol>();
      protected ArrayList m_relativeReferences = new System.Collections.ArrayList();
      protected ArrayList m_relativeReferencesUsedInCPOnly = new System.Collections.ArrayList();

      //Holds the reference name for this container.
      internal String m_visualElementRefernece = String.Empty;

      //Member to indicate if the childBoundingRect is dirty and needs to be refreshed.
      protected bool m_childBoundsDirty = true;
      //Member to indicate if the ChildVibitleBounds is dirty and also needs to be refreshed.
      protected bool m_childVisualBoundsDirty = true;

      //Holds the current graphic version.  We use this number to allow the container to 
      //load graphics that are saved with different versions of the save code.
      protected internal UInt32 m_graphicVersion = aaGraphicVersion.LatestVersion;
      protected ArrayList m_relativeVisualElementReferences = new ArrayList();

        //This flag tells us we have created the Graphics instance in this file and will be
        //responsible for disposing it for this file
        private bool m_isMeasureStringGraphicsCreatedLocally = true;

        //This variable indicates we need to check the module scope name for numeric clashes
        //in cpNumeric. We have a problem with some of our older graphics which do use
        //the family name for internal references to the family into cpNumeric's scope. In
        //these instances we are unable to fix the problem, because it would break the older galaxies
        //and other codebases depending on this behavior.
        public bool m_bCheckCpNumicScopeName = true;
        public bool m_bFixupCpNumicScopeName;

      internal List<aaEmbeddedSymbol> m_migrationList = new List<aaEmbeddedSymbol>();
      internal Dictionary<aaGraphicAttribute, aaGraphicAttribute> m_dctRestartGraphicAttributes = new Dictionary<aaGraphicAttribute, aaGraphicAttribute>();

      protected aaUndoManager m_undoManager;
      protected int m_selectionCount;
      private string m_strDescription;
      /// <summary>
      /// The Graphics object that Dispose releases only when
      /// m_isMeasureStringGraphicsCreatedLocally is true.
      /// </summary>
      internal Graphics m_measureStringGraphics;
      internal StringFormat m_autoScaleStringFormat;

      public bool SavingGraphic;
      internal bool m_usePrefixLocation;
      internal bool m_creatingThumbnail;
      internal bool m_isSymbolShowing;
      protected bool m_started;

      /// <summary>
      /// Dispose clears this map and sets it to null.
      /// </summary>
      internal Dictionary<uint, uint> m_elementIDList;
      internal Dictionary<string, aaDuplicateIdInfo> m_duplicateElementIDList;

      protected internal bool m_slowBlinkSwitch;
      protected internal bool m_mediumBlinkSwitch;
      protected internal bool m_fastBlinkSwitch;
      protected internal List<aaGraphicElement> m_fastBlinkGraphicsList;
      protected internal List<aaGraphicElement> m_mediumBlinkGraphicsList;
      protected internal List<aaGraphicElement> m_slowBlinkGraphicsList;

      /// <summary>
      /// Queue and timer that work together. Dispose stops the timer and unhooks
      /// IOFunctionTimerHandler before it clears the queue, so no tick can run against a cleared or
      /// null queue.
      /// </summary>
      private Queue m_IOFunctionToProcess;
      private System.Windows.Forms.Timer m_ProcessIntouchIOFunctionTimer;

      internal bool m_displayContainer;
      internal aaContainerState m_containerState;
      internal IRuntimeContainerHost m_runtimeContainerHost;
      internal aaDataSubscriptionManager m_aaSubscriptionManager;
      /// <summary>
      /// Dispose disposes m_aaSubscriptionManager only when this is true. Otherwise it only drops
      /// the reference, so a shared manager stays alive for its owner.
      /// </summary>
      protected bool m_subscriptionManagerCreatedLocally;
      protected bool m_processData;
      protected Mutex m_mutexProcessData;
      protected Thread m_dataChangeThread;
      protected bool m_threadWorking;
      protected bool m_lmxInitialized;
      internal Guid m_userID;
      protected string m_userName;
      protected int m_scanPeriod;
      protected SortedList m_shortcutTable;
      protected aaGraphicElement m_hilightedGraphicElement;
      protected ArrayList m_sortedGraphicElementList;
      public bool m_focusShouldWrapAround;
      private bool m_layoutSuspended;
      #endregion

        #region Private and Protected Data Members

        // Controls if the container needs to manage focus of embedded sybmols
        public bool m_shouldManageFocus = false;

        //message shown in the Alert popup
          protected string m_GraphicAttributeMsg;
        /// <summary>
        /// Starts true.
        /// </summary>
        protected Boolean m_multiplePopupsAllowed = true;


        protected Boolean m_hostingPopupWindow = false;
        /// <summary>
        /// Open popup dialogs, keyed in a SortedList whose values are aaShowSymbolAnimationDialog.
        /// Nothing is created here, so each reader checks it for null first.
        /// </summary>
        protected SortedList m_activePopupList = null;

        #region Runtime animation Data Members.

        internal ArrayList m_fastblinkanimations;
        internal ArrayList m_mediumblinkanimations;
        internal ArrayList m_slowblinkanimations;
        /// <summary>
        /// Default blink periods. With these values the medium period (500) is half the slow one
        /// (1000) and the fast period (250) is a quarter of it.
        /// </summary>
        internal int m_SlowBlinkInterval = 1000;
        internal int m_MediumBlinkInterval = 500;
        internal int m_FastBlinkInterval = 250;

        /// <summary>
        /// One timer per blink speed. Dispose stops each timer, unhooks its Tick handler, disposes
        /// it and sets it to null. Only the slow timer is visible to the rest of the assembly.
        /// </summary>
        internal System.Windows.Forms.Timer m_SlowBlinkTimer;
        System.Windows.Forms.Timer m_MediumBlinkTimer;
        System.Windows.Forms.Timer m_FastBlinkTimer;

        protected aaGraphicElement m_CurrenthilightedGraphicElement = null;
        #region Slider Animation Data Members
        internal String m_SliderToolTipText = String.Empty;
        #endregion

        #endregion
        #region ShowSymbol Animation specific Data members
        /// <summary>
        /// Dispose clears both lists and sets them to null.
        /// </summary>
        internal List<aaShowSymbolAnimationDialog> m_modelessShowSymbolList;
        internal List<aaShowSymbolAnimationDialog> m_modalShowSymbolList;
        #endregion

          #region Input Command Prompt User Input static strings
          /// <summary>
          /// Default English captions for the input and login dialogs. They are plain fields, so
          /// other code can replace them.
          /// </summary>
          protected String m_userInputCurrentValueString = "Current Value";
          protected String m_userInputNewValueString = "New Value";
          protected String m_userInputMinValueString = "Min Value";
          protected String m_userInputMaxValueString = "Max Value";

          protected String m_loginDialogUserNameString = "User Name";
          protected String m_loginDialogPasswordString = "Password";
          protected String m_loginDialogVerifiedUserNameString = "Verified User Name";
          protected String m_loginDialogVerifiedPasswordString = "Verified Password";
          protected String m_dialogCancelButtonString = "Cancel";
          protected String m_dialogOKButtonString = "OK";
          #endregion

        #region Message strings used in Dialog boxes
        /// <summary>
        /// Dialog message texts. They have no initializer in this declaration.
        /// </summary>
        protected string m_InvalidGraphicElementNameErrorMsg;
        protected string m_InvalidGraphicElementNameBlankErrorMsg;
        protected string m_InvalidGraphicElementNameTooLongErrorMsg;
        protected string m_InvalidGraphicElementNameMustContainOneLetterErrorMsg;
        protected string m_InvalidGraphicElementNameNotAlphanumericErrorMsg;
        protected string m_InvalidGraphicElementNameMustNotMatchCustomProperty;
        protected string m_EmbedSymbolCircularGraphicReferenceErrorMsg;
        protected string m_NoObjectAtIndexToRemoveErrorMsg;
        protected string m_GraphicElementCollectionCopyErrorMsg;
        protected string m_GraphicElementCollectionNullErrorMsg;
        protected string m_GraphicElementClipBoardNotNullErrorMsg;
        protected string m_GraphicElementCantPasteWithExistingAnimationsErrorMsg;
        protected string m_ParameterNotNullErrorMsg;
        protected string m_cannotEmbedAutomationObjectGraphicErrorMsg;
        protected string m_GraphicElementCollectionCannotBeNullErrorMsg;
        protected string m_promptUserAboutLocaleMesg;
        protected string m_DescriptionTooLongMsg;
        #endregion

          #region Data members used by to paste from clipboard
          /// <summary>
          /// Choices for how clipboard content is pasted. The field below starts at PasteAsCopies.
          /// </summary>
          public enum aaPasteFromClipboardResponse
          {
              PasteAsCopies,
              PasteLinkedInstances,
              PasteAsUnmodifiedGraphic
          }
          public aaPasteFromClipboardResponse m_PasteFromClipboardResponse = aaPasteFromClipboardResponse.PasteAsCopies;
          #endregion

        #endregion

        #region Invalidation Data Members
        /// <summary>
        /// m_suspendInvalidate is a counter, so suspensions can nest. m_invalidRegionHandle holds a
        /// native handle that Dispose frees with DeleteObject when it is nonzero, then resets to
        /// IntPtr.Zero so a second Dispose does not free it again.
        /// </summary>
        internal bool IsInvalidateSuspended = false;
        int m_suspendInvalidate = 0;
        protected IntPtr m_invalidRegionHandle = IntPtr.Zero;
      #endregion

        #region Native methods
        /// <summary>
        /// Win32 call that converts points from one window's coordinate space to another's.
        /// </summary>
        [DllImport("user32", EntryPoint = "MapWindowPoints")]
        private static extern int MapWindowPoints(IntPtr hWndFrom, IntPtr hWndTo, IntPtr lppoint, uint cPoints);

        /// <summary>
        /// Win32 call that moves the mouse cursor to the given screen coordinates.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool SetCursorPos(int X, int Y);

        /// <summary>Posts a window message, through the managed Win32 calls (no user32 off Windows).</summary>
        public static IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam)
        {
            // Returns IntPtr(1) when Win32.PostMessage reports success and IntPtr.Zero when it
            // does not. lParam is narrowed with ToInt32, which throws OverflowException in a
            // 64-bit process if the value does not fit in 32 bits.
            return Win32.PostMessage(hWnd, msg, wParam, lParam.ToInt32()) ? new IntPtr(1) : IntPtr.Zero;
        }

        [DllImport("IntSpt.dll", EntryPoint = "SetObjCoordinates", CharSet = CharSet.Auto)]
        private static extern void SetObjCoordinates(int x, int y);
        #endregion

        /// <summary>
        /// Each concrete container must supply its own background drawing.
        /// </summary>
        public abstract void DrawBackground(Graphics g);

      #region Constructor and destructor
        /// <summary>
        /// Parameterless constructor. It sets the defaults, including a 1000 scan period, an empty
        /// user id and name, and no zoom. Unlike the other constructor, it always creates an undo
        /// manager and does not create the blink animation lists.
        /// </summary>
        public aaGraphicContainer()
        {
            m_font = new aaFont();
            m_userID = System.Guid.Empty;
            m_userName = string.Empty;
            m_scanPeriod = 1000;
            m_focusShouldWrapAround = true;
            m_zoomScale = 1.0f;
            m_undoManager = new aaUndoManager();
        }

        /// <summary>
        /// Main constructor. It records the host link and native handle, applies the initialization
        /// mode, guarantees a font, creates an undo manager only for Design mode, and always
        /// creates the three blink lists.
        /// </summary>
        public aaGraphicContainer(IGraphicContainerHost parent, System.Windows.Forms.Control host, aaDesignMode designMode, aaInitializationMode initMode)
            : base()
        {
            m_graphicContainerHost = parent;
          Host = host;
          if (host != null)
          {
            HostHwnd = host.Handle;
          }

            m_zoomScale = 1f;
            DesignMode = designMode;

            // A default-created container other than an embedded symbol starts at 640 by 480. An
            // embedded symbol keeps whatever size it has.
            if (initMode == aaInitializationMode.CreateDefault)
            {
                if (!(this is aaEmbeddedSymbol))
                {
                    SetSize(640, 480);
                }
                m_font = new aaFont();
            }
            // Every container has a font of its own to save, whatever the initialization mode.
            if (m_font == null)
                m_font = new aaFont();

            //Normally this is true unless we are in design mode and edit a Group.
            m_focusShouldWrapAround = true;

            // In any other mode m_undoManager is not set here, which is why Dispose checks it for
            // null.
            if (designMode == aaDesignMode.Design)
            {
                m_undoManager = new aaUndoManager();
            }

          // Created in every mode. Dispose clears these lists and sets them to null.
          m_fastblinkanimations = new System.Collections.ArrayList();
          m_mediumblinkanimations = new System.Collections.ArrayList();
          m_slowblinkanimations = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Runs the base clone handling first. Then, when the clone is itself a container, it
        /// copies the host link, the host control and handle, the zoom and the design mode, so the
        /// clone draws on the same host at the same scale. A clone that is not a container gets
        /// only the base handling.
        /// </summary>
        protected internal override void Cloned(aaGraphicElement clone)
        {
            base.Cloned(clone);
            aaGraphicContainer graphicContainer = clone as aaGraphicContainer;
            if (graphicContainer != null)
            {
                graphicContainer.m_graphicContainerHost = m_graphicContainerHost;
                graphicContainer.Host = Host;
                graphicContainer.HostHwnd = HostHwnd;
                graphicContainer.m_zoomScale = m_zoomScale;
                graphicContainer.DesignMode = DesignMode;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Overrides the aaGraphicElement dispose (Which calls this objects Cleanup() function)
        /// to free up references to objects and free up memory.
        /// </summary>
        /// <remarks></remarks>
        public override void Dispose()
        {
          GlobalQualityStatusInfo qualityStatusInfo;

          // Only a runtime container is subscribed to the global quality-status file event, so
          // only a runtime container unsubscribes. Removing a new delegate works because delegates
          // compare equal by target and method.
          if (DesignMode == aaDesignMode.Runtime)
          {
            qualityStatusInfo = aaGlobalGraphicData.QualityStatusInfo;
            qualityStatusInfo.OnFileChanged -= new ElleLix.Visualization.GraphicLibraryInternal.FileChangedEventHandler(globalStatusInfo_OnFileChanged);
          }
          // The state goes to Unloading here, to Unloaded once Clear has run, and finally to None
          // near the end.
          m_containerState = aaContainerState.Unloading;

          // The list is moved to a local and the field is nulled before any dialog is closed. If
          // closing a dialog leads back into code that touches m_activePopupList, that code finds
          // null and cannot change the SortedList during the foreach, which would throw
          // InvalidOperationException.
          SortedList tmpActivePopupList = m_activePopupList;
          m_activePopupList = null;
          if (tmpActivePopupList != null)
          {
            //Dispose the popup window list
            foreach (aaShowSymbolAnimationDialog dlg in tmpActivePopupList.Values)
            {
              dlg.Close();
            }
            tmpActivePopupList.Clear();
            tmpActivePopupList = null;
          }

          if (m_localeManager != null)
          {
            m_localeManager.Dispose();
            m_localeManager = null;
          }
          
          if (m_font != null)
          {
            m_font.Dispose();
            m_font = null;
          }
          // if its created and is created by this object, we'll dispose it
          if (m_measureStringGraphics != null && m_isMeasureStringGraphicsCreatedLocally == true)
          {
            m_measureStringGraphics.Dispose();
            m_measureStringGraphics = null;
          }
          // Clear runs after the font and the measuring Graphics are released and before the
          // subscription manager and element lists are dropped. The state then records that the
          // unload is done.
          Clear();
          m_containerState = aaContainerState.Unloaded;
          // The manager is disposed only when this container created it. In every case the
          // reference is dropped, and the flag is reset so a repeated Dispose does not dispose it
          // again.
          if (m_aaSubscriptionManager != null)
          {
            if (this.m_subscriptionManagerCreatedLocally == true)
            {
              m_aaSubscriptionManager.Dispose();
              this.m_subscriptionManagerCreatedLocally = false;
            }
            m_aaSubscriptionManager = null;
          }
          
          if (m_undoManager != null)
          {         
            m_undoManager.Dispose();
            m_undoManager = null;
          }

          m_lmxInitialized = false;
         
          m_graphicContainerHost = null;
         
          // Only the reference is dropped here, with no Clear. The elements themselves are left to
          // Clear above.
          m_graphicElementList = null;

          m_runtimeContainerHost = null;

          if (m_childContainerElementList != null)
          {
            m_childContainerElementList.Clear();
            m_childContainerElementList = null;
          }
          if (m_embeddedSymbolList != null)
          {
            m_embeddedSymbolList.Clear();
            m_embeddedSymbolList = null;
          }
          if (m_changePropAwareElementList != null)
          {
            m_changePropAwareElementList.Clear();
            m_changePropAwareElementList = null;
          }
          if (m_orderedEmbeddedSymbolsAndGroups != null)
          {
            m_orderedEmbeddedSymbolsAndGroups = null;
          }
          if (m_runtimeWindowElementList != null)
          {
            m_runtimeWindowElementList.Clear();
            m_runtimeWindowElementList = null;
          }
          // Clean up Animation timers
          if (m_FastBlinkTimer != null)
          {
            m_FastBlinkTimer.Stop();
            m_FastBlinkTimer.Tick -= new System.EventHandler(this.FastBlinkEventHandler);
            m_FastBlinkTimer.Dispose();
            m_FastBlinkTimer = null;
          }
          if (m_MediumBlinkTimer != null)
          {
            m_MediumBlinkTimer.Stop();
            m_MediumBlinkTimer.Tick -= new System.EventHandler(this.MediumBlinkEventHandler);
            m_MediumBlinkTimer.Dispose();
            m_MediumBlinkTimer = null;
          }
          if (m_SlowBlinkTimer != null)
          {
            m_SlowBlinkTimer.Stop();
            m_SlowBlinkTimer.Tick -= new System.EventHandler(this.SlowBlinkEventHandler);
            m_SlowBlinkTimer.Dispose();
            m_SlowBlinkTimer = null;
          }

          m_containerState = aaContainerState.None;
          if (this.m_ExpressionClientScriptCompiler != null)
          {
            this.m_ExpressionClientScriptCompiler.Dispose();
          }

          if (m_fastblinkanimations != null)
          {
            m_fastblinkanimations.Clear();
            m_fastblinkanimations = null;
          }
          if (m_mediumblinkanimations != null)
          {
            m_mediumblinkanimations.Clear();
            m_mediumblinkanimations = null;
          }
          if (m_slowblinkanimations != null)
          {
            m_slowblinkanimations.Clear();
            m_slowblinkanimations = null;
          }
          if (m_autoScaleStringFormat != null)
          {
            m_autoScaleStringFormat.Dispose();
            m_autoScaleStringFormat = null;
          }

          // Pre-bind objects are released after the timers and lists are gone and before the
          // native region handle is freed.
          ReleasePreBindObjectList();

          if (m_invalidRegionHandle != IntPtr.Zero)
          {
            ElleLix.Visualization.GraphicLibrary.Win32.DeleteObject(m_invalidRegionHandle);
            m_invalidRegionHandle = IntPtr.Zero;
          }
          #region Dispose m_IOFunctionToProcess and m_ProcessIntouchIOFunctionTimer
          // The timer is stopped and unhooked before the queue is cleared, so
          // IOFunctionTimerHandler cannot fire on the queue once it has been cleared or set to
          // null.
          if (m_ProcessIntouchIOFunctionTimer != null)
          {
            m_ProcessIntouchIOFunctionTimer.Stop();
            m_ProcessIntouchIOFunctionTimer.Tick -= new System.EventHandler(this.IOFunctionTimerHandler);
            m_ProcessIntouchIOFunctionTimer.Dispose();
            m_ProcessIntouchIOFunctionTimer = null;
          }
          //discard functions in queue
          if (m_IOFunctionToProcess != null)
          {
            m_IOFunctionToProcess.Clear();
            m_IOFunctionToProcess = null;
          }

          #endregion


          if (m_modelessShowSymbolList != null)
          {
            m_modelessShowSymbolList.Clear();
            m_modelessShowSymbolList = null;
          }
          if (m_modalShowSymbolList != null)
          {
            m_modalShowSymbolList.Clear();
            m_modalShowSymbolList = null;
          }
          if (m_controlList != null)
          {
            m_controlList.Clear();
            m_controlList = null;
          }

          if (m_elementIDList != null)
          {
            this.m_elementIDList.Clear();
            this.m_elementIDList = null;
          }

          // The base class is disposed last, after every container-level resource has been
          // released.
          base.Dispose();
        }
        #endregion

        /// <summary>
        /// Read-only. It starts at the latest version, and only code inside the class changes it.
        /// </summary>
        [Browsable(false)]
        public UInt32 GraphicVersion
        {
          get { return m_graphicVersion; }
        }

        #region IPopupStatusCallback methods
        [Browsable(false)]
        internal bool IsManageFocus
        {
          get { return m_shouldManageFocus; }
        }
        /// <summary>
        /// True when the highlighted element and the current highlighted element are the same
        /// reference. This includes the case where both are null, so with nothing highlighted it
        /// returns true.
        /// </summary>
        [Browsable(false)]
        internal bool IsMouseOverSelectedElement
        {
          get
          {
            bool isMouseOver = false;
            if (m_hilightedGraphicElement == m_CurrenthilightedGraphicElement)
            {
              isMouseOver = true;
            }
            return isMouseOver;
          }
        }
        /// <summary>
        /// The value lives in the outermost container. A container with a parent passes both get
        /// and set to m_container, and that repeats up the chain. For example, setting it on a
        /// symbol inside a group inside a graphic stores it in the graphic.
        /// </summary>
        [Browsable(false)]
        public aaHostingAssembly HostingAssembly
        {
          get
          {
            if (m_container != null)
            {
              return m_container.HostingAssembly;
            }
            else
            {
              return this.m_hostingAssembly;
            }
          }
          set
          {
            if (m_container != null)
            {
              m_container.HostingAssembly = value;
            }
            else
            {
              this.m_hostingAssembly = value;
            }
          }
        }
        /// <summary>
        /// The setter stores the flag and then pushes it down. Each open popup's display container
        /// gets the value first, then each direct child that is an aaEmbeddedSymbol or an aaGroup,
        /// so popups and nested content follow this container's setting.
        /// </summary>
        [Browsable(false)]
        public bool DisablePopupInteraction
        {
          get
          {
            return m_disablePopupInteraction;
          }
          set
          {
            m_disablePopupInteraction = value;
            if (this.m_activePopupList != null)
            {
              int count = this.m_activePopupList.Count;

              // GetByIndex returns the value at that position in key order. An entry that is not a
              // dialog is skipped by the as-cast.
              for (int i = 0; i < count; i++)
              {
                aaShowSymbolAnimationDialog dialog = this.m_activePopupList.GetByIndex(i) as aaShowSymbolAnimationDialog;
                if (dialog != null)
                {
                  dialog.m_displayContainer.DisablePopupInteraction = value;
                }
              }
            }

            // The element array is used when present. Otherwise the setter falls back to the
            // element list, the same rule the bounds properties follow.
            System.Collections.IEnumerable elements = m_graphicElementArray;
            if (elements == null)
            {
              elements = m_graphicElementList;
            }

            foreach (aaGraphicElement element in elements)
            {
              if (element is aaEmbeddedSymbol)
              {
                aaEmbeddedSymbol embeddedSymbol = element as aaEmbeddedSymbol;
                if (embeddedSymbol != null)
                {
                  embeddedSymbol.DisablePopupInteraction = value;
                }
              }
              if (element is aaGroup)
              {
                aaGroup group = element as aaGroup;
                if (group != null)
                {
                  group.DisablePopupInteraction = value;
                }
              }
            }
          }
        }
        #endregion

      #region Properties
        /// <summary>
        /// Holds a composite rectangle bounds of all of the bounds of our children
        /// </summary>
        [Browsable(false)]
        public virtual aaRectangleStruct ChildBoundingRect
        {
          // Recomputes only when m_childBoundsDirty is set, then caches the result. The first
          // child's rectangle is the seed and Union is applied for each later child. For example,
          // with three children, element 0 starts the rectangle and elements 1 and 2 are merged
          // in. Union is called on the field itself, so the merged result builds up there.
          get
          {
            if (m_childBoundsDirty)
            {
              if (m_graphicElementArray != null)
              {
                if (m_graphicElementArray.Length > 0)
                {
                  m_childBoundingRect = m_graphicElementArray[0].BoundingRect;
                  int count = m_graphicElementArray.Length;
                  for (int i = 1 ; i < count ; i++)
                  {
                    m_childBoundingRect.Union (m_graphicElementArray[i].BoundingRect);
                  }
                }
                else
                {
                  // With no children, the result is aaRectangleStruct.Empty rather than the stale
                  // cached value.
                  m_childBoundingRect = aaRectangleStruct.Empty;
                }
              }
              else
              {
                // A null element list is treated like an empty one, which also gives Empty.
                int count = 0; 
                if (m_graphicElementList != null)
                {
                  count = m_graphicElementList.Count;
                }
                if (count > 0)
                {

                  m_childBoundingRect = ((aaGraphicElement)m_graphicElementList[0]).BoundingRect;
                  for (int i = 1; i < count; i++)
                  {
                    aaGraphicElement currElement = m_graphicElementList[i] as aaGraphicElement;
                    m_childBoundingRect.Union(currElement.BoundingRect);
                  }
                }
                else
                {
                  m_childBoundingRect = aaRectangleStruct.Empty;
                }
              }

              // The flag is cleared only after the union is complete. Later reads return the cache
              // until something marks it dirty again.
              m_childBoundsDirty = false;
            }

            return m_childBoundingRect;
          }
        }
        /// <summary>
        /// Holds a composite rectangle visibile bounds of all of the visible bounds of our children
        /// </summary>
        [Browsable(false)]
        public virtual aaRectangleStruct ChildVisualBounds
        {
          // Same lazy union as ChildBoundingRect, but over VisualBounds and with its own dirty
          // flag, so the two caches refresh independently.
          get
          {
            if (m_childVisualBoundsDirty)
            {
              if (m_graphicElementArray != null)
              {
                if (m_graphicElementArray.Length > 0)
                {
                  m_childVisualBounds = m_graphicElementArray[0].VisualBounds;
                  int count = m_graphicElementArray.Length;
                  for (int i = 1; i < count; i++)
                  {
                    m_childVisualBounds.Union(m_graphicElementArray[i].VisualBounds);
                  }
                }
                else
                {
                  m_childVisualBounds = aaRectangleStruct.Empty;
                }
              }
              else
              {
                // Unlike ChildBoundingRect, this branch reads Count without a null check on the
                // list.
                int count = m_graphicElementList.Count;
                if (count > 0)
                {

                  m_childVisualBounds = ((aaGraphicElement)m_graphicElementList[0]).VisualBounds;
                  for (int i = 1; i < count; i++)
                  {
                    aaGraphicElement currElement = m_graphicElementList[i] as aaGraphicElement;
                    m_childVisualBounds.Union(currElement.VisualBounds);
                  }
                }
                else
                {
                  m_childVisualBounds = aaRectangleStruct.Empty;
                }
              }
              

              // Cleared after the union is built. Later reads use the cache until the flag is set
              // again.
              m_childVisualBoundsDirty = false;
            }

            return m_childVisualBounds;
          }
        }
        /// <summary>
        /// The setter stores the given list reference as it is, so later changes the caller makes
        /// to that list are seen here.
        /// </summary>
        [Browsable(false)]
        public ArrayList RelativeAttributeReferences
        {
          get { return m_relativeReferences; }
          set { m_relativeReferences = value; }
        }

        [Browsable(false)]
        public ArrayList RelativeReferencesUsedInCPOnly
        {
          get { return m_relativeReferencesUsedInCPOnly; }
          set { m_relativeReferencesUsedInCPOnly = value; } 
        }
        [Browsable(false)]
        public PropertyGrid ContainerPropertyGrid
        {
          get
          {
            return this.m_propertyGrid;
          }
          set
          {
            this.m_propertyGrid = value;
          }
        }
        #region Public Properties

        [Browsable(false)]
        public string VisualElementReference
        {
          get { return m_visualElementRefernece; }
          set { m_visualElementRefernece = value; }
        }

        /// <summary>
        /// Write-only. It copies the tag, hierarchical and contained names out of the given info. A
        /// null value throws NullReferenceException on the first read.
        /// </summary>
        [Browsable(false)]
        public virtual aaSymbolInfo SymbolInfo
        {
          set
          {
            m_tagName = value.Tagname;
            m_symHierarchicalName = value.HierarchicalName;
            m_containedName = value.ContainedName;
          }
        }
        /// <summary>
        /// The getter reads the field directly, while the setter goes through the base class so the
        /// base's own handling runs.
        /// </summary>
        [Browsable(false)]
        public override bool TabStop
        {
          get { return m_tabStop; }
          set { base.TabStop = value; }        
        }

        [Browsable(false)]
        public override int TabOrder
        {
          get { return m_tabOrder; }
          set { base.TabOrder = value; }
        }

        /// <summary>
        /// The base setter runs first. At runtime the container then raises OnContainerStateChanged
        /// so the change is acted on. In design mode no notification is raised.
        /// </summary>
        [Browsable(false)]
        public override bool Enabled
        {
          get { return this.m_enabled; }
          set
          {
            base.Enabled = value;
            if (DesignMode == aaDesignMode.Runtime) { OnContainerStateChanged(); }
          }
        }

        /// <summary>
        /// Same pattern as Enabled. The base sets visibility, and only a runtime container calls
        /// OnContainerStateChanged.
        /// </summary>
        [Browsable(false)]
        public override bool Visible
        {
          get { return this.m_visible; }
          set
          {
            base.Visible = value;
            if (DesignMode == aaDesignMode.Runtime) { OnContainerStateChanged(); }
          }
        }

        /// <summary>
        /// Plain read and write access to m_lastUsedId, with no checks.
        /// </summary>
        [Browsable(false)]
        public UInt32 LastUsedId
        {
          get { return m_lastUsedId; }
          set { m_lastUsedId = value; }
        }
        #endregion

      #endregion
    }
}
