namespace ElleLix.Visualization.GraphicLibrary {
   using System;
   using System.Collections;
   using System.Drawing;
   using System.Drawing.Imaging;
   using System.Windows.Forms;
   using ElleLix.Visualization.GraphicLibraryPublic;
   using ElleLix.Visualization.GraphicLibrary.Common;
   using ElleLix.Diagnostics;
   using System.Runtime.InteropServices;

   /// <summary>
   /// This class represents the Show Symbol Animation dialog.
   /// </summary>
   public class aaShowSymbolAnimationDialog : System.Windows.Forms.Form, IRuntimeContainerHost, IExpressionDataChange, ISubscriberClient {
      /// <summary>Overridden. See <see cref="System.Windows.Forms.Form"/></summary>
      protected override CreateParams CreateParams {
         get {
            CreateParams ObjCreateParams = base.CreateParams;
            // WS_POPUP is added to the style the form would otherwise create, so the window is a
            // top-level popup and not an overlapped window.
            const int WS_Popup = unchecked((int)0x80000000);
            // Adding the popup window style
            ObjCreateParams.Style |= WS_Popup;
            return ObjCreateParams;
         }
      }

      #region IDLLImport
      /// <summary>Helper function to post Win32 messages (managed, through Win32, so it works without user32).</summary>
      public static IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam) {
         return Win32.PostMessage(hWnd, msg, wParam, lParam.ToInt32()) ? new IntPtr(1) : IntPtr.Zero;
      }
      /// <summary>Helper function to retrieve the window at a screen point: the deepest visible
      /// control of the last opened form that holds the point, or zero.</summary>
      public static IntPtr WindowFromPoint(aaShowSymbolAnimation.POINT pt) {
         System.Drawing.Point screen = new System.Drawing.Point(pt.X, pt.Y);
         for (int i = System.Windows.Forms.Application.OpenForms.Count - 1; i >= 0; i--) {
            System.Windows.Forms.Control control = System.Windows.Forms.Application.OpenForms[i];
            if (!control.Visible || !control.Bounds.Contains(screen)) {
               continue;
            }
            System.Windows.Forms.Control child;
            while ((child = control.GetChildAtPoint(control.PointToClient(screen), System.Windows.Forms.GetChildAtPointSkip.Invisible)) != null) {
               control = child;
            }
            return control.Handle;
         }
         return IntPtr.Zero;
      }
      #endregion

      #region Constants
      private const int WM_NULL = 0x0000;
      private const int WM_PAINT = 0x000F;
      private const int WM_GETMINMAXINFO = 0x0024;
      private const int WM_NCLBUTTONDOWN = 0x00A1;
      private const int WM_NCRBUTTONDOWN = 0x00A4;
      private const int WM_NCMBUTTONDOWN = 0x00A7;
      private const int WM_HOSTPOPUPNOTIFY = 0x0432;
      private const int WM_KEYDOWN = 0x0100;
      private const int WM_MOUSEMOVE = 0x0200;
      private const int DEFAULTWINDOWWIDTH = 30;
      private const uint SWP_NOMOVE = 0x0002;
      private const uint SWP_NOZORDER = 0x0004;
      private const int GW_HWNDLAST = 1;
      private const int GW_HWNDPREV = 3;
      private const int GW_CHILD = 5;
      private const int GWL_EXSTYLE = -20;
      private const int WS_EX_TRANSPARENT = 0x00000020;
      #endregion

      #region Member Variables
      private aaGraphicElement m_owningElement;
      private aaGraphicContainer m_owningContainer;
      internal aaDisplayGraphicContainer m_displayContainer;
      private aaEmbeddedSymbol m_symbol;
      protected IGraphicContainerHost m_runtimeGraphicContainerHost;
      protected IPopupStatusCallback m_popupStatusCallback;
      internal aaShowPopupInfo m_showPopupInfo;
      protected int m_currentWidth;
      protected int m_currentHeight;
      private static int ms_hideShowSymbolMessageID = 0;
      protected System.Windows.Forms.ToolTip m_toolTip;
      protected bool m_bLoading;
      private System.Drawing.Font m_uiFont;
      protected string m_activeIndex;
      private System.Collections.SortedList m_ExpressionList; // Container of expressions
      private IntPtr m_windowHandle;  // Cached window handle
      private bool m_handleCreated;
      private Graphics m_graphics;
      private Region m_emptyRegion = new Region(Rectangle.Empty);
      private IntPtr m_invalidRegionHandle;
      private string m_txtTooltipCurrent;
      private System.Windows.Forms.Control m_ctrlTooltipCurrent;
      #endregion

      #region Constructor/Destructor
      /// <summary>Class constructor</summary>
      private System.Drawing.Icon m_icon;

      public aaShowSymbolAnimationDialog() {
         // UserPaint, AllPaintingInWmPaint and DoubleBuffer together make all drawing happen in
         // OnPaint through an off-screen buffer; OnPaintBackground is left empty to match this.
         this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
         // The form itself is not selectable, so keyboard focus goes to the symbol's child
         // controls.
         this.SetStyle(ControlStyles.Selectable, false);

         InitializeComponent();

         this.m_uiFont = new System.Drawing.Font("Tahoma", (float)8);

         this.Font = this.m_uiFont;
         this.m_activeIndex = "-1";
         m_toolTip = new System.Windows.Forms.ToolTip();
         // Only an icon made here is disposed with the dialog; without one the form keeps the
         // shared default icon, which must outlive it.
         m_icon = aaGraphicLibraryResource.GetLocaleIndependentIcon("smartsymbol.ico");
         if (m_icon != null) {
            this.Icon = m_icon;
         }

         this.m_toolTip.AutomaticDelay = 500;
         this.m_toolTip.ShowAlways = true;
         // Reading Handle forces the window to be created here, and the handle is cached for the
         // Win32 invalidate and update-region calls.
         this.m_windowHandle = this.Handle;
      }

      /// <summary>
      /// The finalizer only logs. Dispose calls SuppressFinalize, so reaching this means Dispose
      /// was never called.
      /// </summary>
      ~aaShowSymbolAnimationDialog() {
         aaVisLogger.LogDisposeError(this.GetType());
      }

      /// <summary>See <see cref="System.Windows.Forms.Form"/></summary>
      public new void Dispose() {
         // call the cleanup routine
         CleanupCurrentDisplay();

         // this causes the dialog to return back to the page....
         if (m_owningContainer != null) {
            System.IntPtr hWnd = m_owningContainer.HostHwnd;
            Win32.BringWindowToTop(m_owningContainer.HostHwnd);
         }

         // cleanup of all references
         m_owningElement = null;
         m_owningContainer = null;
         m_runtimeGraphicContainerHost = null;
         // OnPopupClosed is called at most once, because the callback is cleared straight after
         // it.
         if (m_popupStatusCallback != null) {
            m_popupStatusCallback.OnPopupClosed(m_showPopupInfo);
            m_popupStatusCallback = null;
         }

         // cleanup of expressions
         if (m_ExpressionList != null) {
            for (int i = 0; i < m_ExpressionList.Count; i++) {
               aaExpression bExpression = m_ExpressionList[i] as aaExpression;
               if (bExpression != null) {
                  bExpression.Dispose();
                  bExpression = null;
               }
            }
            m_ExpressionList.Clear();
            m_ExpressionList = null;
         }

         // The form's font is reset before m_uiFont is disposed, so the form never keeps a
         // reference to a disposed font.
         this.ResetFont();
         if (m_uiFont != null) {
            m_uiFont.Dispose();
            m_uiFont = null;
         }

         if (m_toolTip != null) {
            m_toolTip.Dispose();
            m_toolTip = null;
         }

         if (m_ctrlTooltipCurrent != null) {
            m_ctrlTooltipCurrent.Dispose();
            m_ctrlTooltipCurrent = null;
         }

         if (m_icon != null) {
            m_icon.Dispose();
            m_icon = null;
         }

         if (m_graphics != null) {
            m_graphics.Dispose();
            m_graphics = null;
         }

         if (m_emptyRegion != null) {
            m_emptyRegion.Dispose();
            m_emptyRegion = null;
         }

         if (m_invalidRegionHandle != IntPtr.Zero) {
            Win32.DeleteObject(m_invalidRegionHandle);
            m_invalidRegionHandle = IntPtr.Zero;
         }

         // The handlers are detached so that a later Closed or SizeChanged event cannot re-enter
         // this popup once it is torn down.
         this.SizeChanged -= new System.EventHandler(OnSizeChanged);
         this.Closed -= new System.EventHandler(OnClosed);
         this.FormClosing -= new FormClosingEventHandler(OnFormClosing);

         // SuppressFinalize is only reached on this path; disposing through base.Dispose alone
         // leaves the logging finalizer registered.
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Sets up the form layout and hooks up the form events.
      /// </summary>
      private void InitializeComponent() {
         this.SuspendLayout();
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.ClientSize = new System.Drawing.Size(464, 230);
         this.Name = "aaShowSymbolAnimationDialog";
         this.ShowInTaskbar = false;
         this.StartPosition = FormStartPosition.Manual;
         this.SizeChanged += new System.EventHandler(OnSizeChanged);
         this.Closed += new System.EventHandler(OnClosed);
         this.FormClosing += new FormClosingEventHandler(OnFormClosing);
         this.ResumeLayout(false);
      }
      #endregion

      #region Methods

      /// <summary>
      /// Initializes the popup with the popup information.
      /// </summary>
      public bool Initialize(aaShowPopupInfo p_popupInfo, IPopupStatusCallback p_popupStatusCallback, IGraphicContainerHost p_runtimeGraphicContainerHost, aaGraphicContainer p_owningContainer, aaGraphicElement p_owningElement) {
         // m_bLoading stays true for the whole load so that size, mouse and key handlers do
         // nothing until the symbol is in place; the finally block clears it even when the method
         // returns early.
         m_bLoading = true;

         try {
            // Verify that we have a valid container host, otherwise do nothing
            if ((p_runtimeGraphicContainerHost == null) || (p_owningContainer == null))
               return false;

            m_showPopupInfo = p_popupInfo;
            m_runtimeGraphicContainerHost = p_runtimeGraphicContainerHost;
            m_owningContainer = p_owningContainer;
            m_owningElement = p_owningElement;
            m_popupStatusCallback = p_popupStatusCallback;

            string sDisplayName = m_showPopupInfo.AbsoluteSymbolReference;
            // An empty absolute reference falls back to the expression text of the name. A null
            // reference is not caught by this check.
            if (sDisplayName == string.Empty)
               sDisplayName = m_showPopupInfo.Name.ExpressionString;

            // Load the morphing display...
            if (!LoadDisplay(sDisplayName, p_popupInfo.RuntimeSymbolOwningObject))
               return false;

            if (m_symbol.m_container != null) {
               // The loading flag goes on the symbol's own container when it has one, otherwise on
               // the symbol, and it is cleared again after sizing so that resize work caused by
               // AdjustSizeOfForm is held back.
               m_symbol.m_container.m_loading = true;
            }
            else {
               m_symbol.m_loading = true;
            }

            // Adjust the popup window size accordingly...
            AdjustSizeOfForm();

            if (m_symbol.m_container != null) {
               m_symbol.m_container.m_loading = false;
            }
            else {
               m_symbol.m_loading = false;
            }
         }
         finally {
            m_bLoading = false;
         }

         return true;
      }

      /// <summary>
      /// Sends a message to dispose ourselves and the window.
      /// </summary>
      public void PostCloseMessage() {
         // The message id is registered lazily and kept in a static field; the same string always
         // yields the same id, so every popup and the static overload agree on it.
         if (ms_hideShowSymbolMessageID == 0) {
            ms_hideShowSymbolMessageID = Win32.RegisterWindowMessage("HIDE_SHOW_SYMBOL_WINDOW_MSG");
         }

         // The message is posted rather than sent, so the close and dispose happen after the
         // current handler (for example the Escape key path) has returned.
         Win32.PostMessage(this.Handle, ms_hideShowSymbolMessageID, 1, 0);
      }

      /// <summary>
      /// Sends a message to dispose ourselves and the window.
      /// </summary>
      public static void PostCloseMessage(IntPtr windowHandle) {
         if (ms_hideShowSymbolMessageID == 0) {
            ms_hideShowSymbolMessageID = Win32.RegisterWindowMessage("HIDE_SHOW_SYMBOL_WINDOW_MSG");
         }

         Win32.PostMessage(windowHandle, ms_hideShowSymbolMessageID, 0, 0);
      }

      /// <summary>See <see cref="System.Windows.Forms.Control"/></summary>
      protected override void WndProc(ref System.Windows.Forms.Message msg) {
         switch (msg.Msg) {
            case WM_PAINT:
               // The Graphics object and the region handle are created once, on the first paint,
               // and then reused; GetUpdateRgn fills that same handle on every WM_PAINT so OnPaint
               // can clip to the area being repainted.
               if (m_graphics == null) {
                  m_graphics = this.CreateGraphics();

                  if (m_emptyRegion != null) {
                     m_invalidRegionHandle = m_emptyRegion.GetHrgn(m_graphics);
                  }
               }

               if (m_windowHandle != IntPtr.Zero) {
                  // GetUpdateRgn must run before base.WndProc, because BeginPaint inside the base
                  // handler validates the window and empties the update region.
                  Win32.GetUpdateRgn(m_windowHandle, m_invalidRegionHandle, false);
               }
               break;

            // Swallow null messages
            case WM_NULL:
               // WM_NULL is answered with a result of 1 and never reaches base.WndProc.
               msg.Result = new IntPtr(1);
               return;

            // Limit the minimum window size
            case WM_GETMINMAXINFO:
               Win32.MINMAXINFO MyMinMax = (Win32.MINMAXINFO)(msg.GetLParam(typeof(Win32.MINMAXINFO)));
               // Only the minimum tracking width is changed; the structure is written back into
               // LParam so the window cannot be dragged narrower than DEFAULTWINDOWWIDTH.
               MyMinMax.ptMinTrackSize.X = DEFAULTWINDOWWIDTH;
               System.Runtime.InteropServices.Marshal.StructureToPtr(MyMinMax, msg.LParam, true);
               break;

            case WM_NCLBUTTONDOWN:
            case WM_NCRBUTTONDOWN:
            case WM_NCMBUTTONDOWN:
            // Non-client mouse clicks and the host notify message itself all make an InTouch host
            // get WM_HOSTPOPUPNOTIFY, so the host keeps this popup in its popup list.
            case WM_HOSTPOPUPNOTIFY:
               try {
                  // NOTE: If the application is an InTouch application then alert it that it should add
                  // this window to the PopupList to be hidden during CLB mode and DHW mode ops.
                  if ( m_owningContainer != null &&
                        m_owningContainer.RootContainer != null &&
                        m_owningContainer.RootContainer.HostingAssembly == aaHostingAssembly.InTouch) {
                     System.IntPtr hWnd = m_owningContainer.RootContainer.HostHwnd;
                     PostMessage(m_owningContainer.RootContainer.HostHwnd, WM_HOSTPOPUPNOTIFY, 0, IntPtr.Zero);
                  }
               }
               catch (Exception ex) {
                  Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
               }
               break;

            default:
               break;
         }

         // pass the message to the form
         base.WndProc(ref msg);

         // The registered close message is handled only after base.WndProc has run, so the form
         // finishes its own processing before the popup disposes itself; nothing may touch the
         // popup after this block.
         if (msg.Msg == ms_hideShowSymbolMessageID) {
            this.ClosePopups();
            this.Dispose();
            // WParam 1 comes only from the instance PostCloseMessage and also disposes the
            // underlying Form; the static overload posts 0, which runs only the popup's own
            // cleanup.
            if (msg.WParam.ToInt32() == 1) {
               base.Dispose();
            }
         }
      }

      /// <summary>
      /// Closes all embedded symbol popus.
      /// </summary>
      internal void ClosePopups() {
         if ((this.m_displayContainer != null) && (this.m_displayContainer.Count > 0)) {
            // Child popups are closed from the last index down to the first, so a child that
            // removes itself from ActivePopupList during Close does not shift the entries still to
            // be visited.
            aaEmbeddedSymbol symbol = this.m_displayContainer[0] as aaEmbeddedSymbol;
            if ((symbol != null) && (symbol.ActivePopupList != null)) {
               int count = symbol.ActivePopupList.Count;
               for (int i = count; i > 0; i--) {
                  aaShowSymbolAnimationDialog popupWindow = symbol.ActivePopupList.GetByIndex(i - 1) as aaShowSymbolAnimationDialog;
                  if (popupWindow != null) {
                     popupWindow.ClosePopups();
                  }
               }
            }
         }

         this.Close();
      }

      /// <summary>
      /// Switches the popup and makes it appear different.
      /// </summary>
      public bool SwitchPopup(aaShowPopupInfo p_popupInfo) {
         m_bLoading = true;

         try {
            // Cleanup the previous containers
            CleanupCurrentDisplay();

            m_showPopupInfo = p_popupInfo;

            string sDisplayName = m_showPopupInfo.AbsoluteSymbolReference;
            if (sDisplayName == string.Empty)
               sDisplayName = m_showPopupInfo.Name.ExpressionString;

            // Load the morphing display...
            if (!LoadDisplay(sDisplayName, m_showPopupInfo.RuntimeSymbolOwningObject))
               return false;

            // Adjust the popup window size accordingly...
            AdjustSizeOfForm();
         }
         finally {
            m_bLoading = false;
         }

         // Signal that we have completed successfully...
         return true;
      }

      /// <summary>
      /// Adjusts the dialog box to the symbol width and height.
      /// </summary>
      private void AdjustSizeOfForm() {
         // Settup the title of the window...          
         if (m_showPopupInfo.HasCaption) {
            // With UseSymbolNameForTitle the title is the static reference text; otherwise Startup
            // and Apply set it from the TitleText expression.
            if (m_showPopupInfo.UseSymbolNameForTitle) {
               string sReference = m_showPopupInfo.AbsoluteSymbolReference;
               if ((sReference == null) || (sReference == string.Empty))
                  sReference = m_showPopupInfo.Name.ExpressionString;

               this.Text = sReference;
            }

            this.ControlBox = m_showPopupInfo.CloseButton;
         }
         else {
            this.Text = string.Empty;
            this.ControlBox = false;
         }

         this.MinimizeBox = false;
         this.MaximizeBox = false;

         // Setup the borders and caption depending on show flags..
         if (m_showPopupInfo.HasCaption == false && m_showPopupInfo.AllowResize == false) {
            this.FormBorderStyle = FormBorderStyle.None;
         }
         else if (m_showPopupInfo.AllowResize) {
            this.FormBorderStyle = FormBorderStyle.Sizable;
         }
         else {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
         }
         // The border style is set before the size is calculated, because
         // CalculateWindowHeightWidth reads Width minus ClientSize to find the frame thickness.
         System.Drawing.Rectangle parentSize = GetParentRect();

         // get the calculated width and height for the symbol
         System.Drawing.Size windowSize = CalculateWindowHeightWidth(parentSize, new System.Drawing.Size((int)m_symbol.m_baseRect.Width, (int)m_symbol.m_baseRect.Height), m_showPopupInfo.HasCaption, m_showPopupInfo.HasCaption || m_showPopupInfo.AllowResize);

         // get the calculated starting x and y offset for the symbol
         Point p = new System.Drawing.Point();
         p = CalculateWindowXY(parentSize, windowSize);

         // check that the symbol fits in the screen
         Rectangle ViewableRect = Screen.GetWorkingArea(new Rectangle(p, windowSize));
         int width = Math.Min(windowSize.Width, ViewableRect.Width);
         int height = Math.Min(windowSize.Height, ViewableRect.Height);
         int xPos = Math.Max(ViewableRect.X, p.X);
         int yPos = Math.Max(ViewableRect.Y, p.Y);
         if (xPos + width > ViewableRect.Right) xPos = ViewableRect.Right - width;
         if (yPos + height > ViewableRect.Bottom) yPos = ViewableRect.Bottom - height;

         this.SetDesktopBounds(xPos, yPos, width, height);

         if (m_showPopupInfo.StartSize == aaSymbolWindowSize.CustomWidthHeight) {
            // SetDesktopBounds is held to the system minimum width, so a custom width below it is
            // applied again through SetWindowPos, which does not enforce that minimum.
            if (width < SystemInformation.MinimumWindowSize.Width) {
               Win32.SetWindowPos(this.Handle, (System.IntPtr)0, 0, 0, width, height, SWP_NOMOVE | SWP_NOZORDER);
            }
         }

         // Finally resize the symbol display...
         this.AdjustSizeOfSymbol();
      }

      /// <summary>
      /// Loads a Symbol Display...
      /// </summary>
      protected bool LoadDisplay(string sDisplayName, string sRuntimeOwningObject) {
         aaGraphicContainer myRootContainer = null;
         if (m_owningContainer == null)
            return false;

         myRootContainer = m_owningContainer.RootContainer;
         if (myRootContainer == null)
            return false;

         try {
            // The root container's state moves through Loading, Initializing and Starting, and the
            // finally block always sets it back to Ready, even on failure.
            myRootContainer.m_containerState = aaContainerState.Loading;

            // Only the text after the last dot is dropped, for example "Area.Pump.sym" becomes
            // "Area.Pump".
            int iDotInDisplayName = sDisplayName.LastIndexOf(".");
            string sDisplayNameWithOutExtension;
            if (iDotInDisplayName != -1)
               sDisplayNameWithOutExtension = sDisplayName.Substring(0, iDotInDisplayName);
            else
               sDisplayNameWithOutExtension = sDisplayName;

            bool isStandAloneApplication = (m_runtimeGraphicContainerHost is aaGraphicContainerHost);

            // Create the Display Container...
            m_displayContainer = new aaDisplayGraphicContainer(m_runtimeGraphicContainerHost, this, aaDesignMode.RunTimeDesignMode, aaInitializationMode.Runtime, m_owningContainer.SharedAmbientData);
            m_displayContainer.HostingPopupWindow = true;
            // The remaining dots become underscores and a GUID is appended, so two popups of the
            // same symbol get different hierarchical names.
            m_displayContainer.Name = "PopupSymbol_" + sDisplayNameWithOutExtension.Replace(".", "_") + "_" + Guid.NewGuid().ToString("N");
            m_displayContainer.OwningContainer = m_owningContainer;
            m_displayContainer.HostHwnd = this.Handle;
            m_displayContainer.Host = this;
            m_displayContainer.HostingAssembly = m_owningContainer.HostingAssembly;
            m_displayContainer.RecalculateHierarchicalName(false);
            if (m_owningContainer is aaSymbolDisplayContainerBase) {
               aaSymbolDisplayContainerBase owner = m_owningContainer as aaSymbolDisplayContainerBase;
               m_displayContainer.MultiplePopupsAllowed = owner.MultiplePopupsAllowed;
            }

            // Create the embedded symbol...
            string reference = m_showPopupInfo != null ? m_showPopupInfo.AbsoluteSymbolReference : sDisplayName;
            int visualElementId = m_showPopupInfo != null ? m_showPopupInfo.SymbolVisualElementId : 0;
            if (isStandAloneApplication) {
               // A stand-alone host, recognised by the concrete aaGraphicContainerHost type, needs
               // the "Symbol:" prefix on the reference.
               reference = string.Format("Symbol:{0}", reference);
            }
            m_symbol = new aaEmbeddedSymbol(reference.Replace(".", "_"), 0, 0, reference, visualElementId, m_displayContainer, m_displayContainer, true);
            m_symbol.DesignMode = m_displayContainer.DesignMode;
            m_symbol.HostHwnd = this.Handle;
            m_symbol.Host = this;

            // add the symbol to the display container
            m_displayContainer.AddGraphicElement(m_symbol, 0, false);
            m_displayContainer.ParentContainer = m_owningContainer;

            // the owning object id for the symbol should be defined as the owning object that
            // was assigned to it by the primitive script
            if ((sRuntimeOwningObject != string.Empty) &&
                (String.Compare(m_symbol.OwningObjectTagname, sRuntimeOwningObject, StringComparison.CurrentCultureIgnoreCase) != 0)) {
               m_symbol.SetOwningObject(sRuntimeOwningObject);
            }

            Logger.LogTrace("Show Symbol: Reference = " + reference + "; Visual Element Id: " + visualElementId.ToString() + ";  OwningObject = " + sRuntimeOwningObject);

            m_displayContainer.RecalculateHierarchicalName(true);

            // Initialize the content...
            myRootContainer.m_containerState = aaContainerState.Initializing;
            m_displayContainer.ContainerInitialize(this, myRootContainer.UserID, myRootContainer.UserName, myRootContainer.ScanPeriod, true);
            m_displayContainer.SetLocaleInformation(myRootContainer.LocaleManager);
            if (m_symbol != null) {
               m_symbol.SwitchEmbeddedSymbolLocale(m_showPopupInfo.LocaleId);
            }
            m_symbol.ContainerInitialize(this, myRootContainer.UserID, myRootContainer.UserName, myRootContainer.ScanPeriod, true);
            m_displayContainer.InitializeRuntimeRefreshTimer();

            // Start the display container and then start the symbols...
            aaDataSubscriptionManager pDataSubscriptionManager = m_owningContainer.SubscriptionManager;

            myRootContainer.m_containerState = aaContainerState.Starting;
            // Subscriptions made between this checkpoint and StopSubscriptionCheckPoint in the
            // finally block are collected, so their sources can be forced to update once, all
            // together.
            pDataSubscriptionManager.StartSubscriptionCheckpoint();

            // start the display container (rips through the symbol's template)
            m_displayContainer.Startup(pDataSubscriptionManager, m_displayContainer, m_displayContainer);

            // setup external expressions (on existing display)
            this.Startup(pDataSubscriptionManager, m_displayContainer, m_owningContainer, m_owningElement, sDisplayNameWithOutExtension);

            // Notify the display..
            m_displayContainer.Started();

            OnShow(pDataSubscriptionManager);
            m_displayContainer.ContainerOnShow(true);

            // Adjust the references for morphing/blinking.....and any possible embedded symbols...
            m_displayContainer.FastBlinkInterval = m_owningContainer.FastBlinkInterval;
            m_displayContainer.MediumBlinkInterval = m_owningContainer.MediumBlinkInterval;
            m_displayContainer.SlowBlinkInterval = m_owningContainer.SlowBlinkInterval;
            m_displayContainer.StartupBlinkTimer();
            if (m_runtimeGraphicContainerHost != null) {
               IGraphicContainerHost2 host = m_runtimeGraphicContainerHost as IGraphicContainerHost2;
               if (host != null) {
                  host.PurgeSymbols();
               }
            }

            return true;
         }
         catch (Exception ex) {
            // Any exception is logged and the method returns false; the finally block still closes
            // the subscription checkpoint and resets the root state.
            Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
         }
         finally {
            // The checkpoint opened above is always closed, so a failed load does not leave the
            // subscription manager collecting sources.
            aaDataSubscriptionManager datasubscriptionManager = m_owningContainer.SubscriptionManager;
            if (datasubscriptionManager != null) {
               System.Collections.Generic.List<int> listSourceIDs = datasubscriptionManager.StopSubscriptionCheckPoint();
               if (listSourceIDs != null) {
                  // force an update for all data sources in this collection.
                  // they have our data subscription manager which has instant mode set.
                  datasubscriptionManager.ForceDataUpdate(listSourceIDs);
               }
            }

            if (myRootContainer != null) {
               myRootContainer.m_containerState = aaContainerState.Ready;
            }
         }

         return false;
      }

      /// <summary>
      /// Adjusts the size of the display to the current popup.... used for stretch and etc...
      /// </summary>
      private void AdjustSizeOfSymbol() {
         // setup the placement and the size of the display container
         try {
            // The display container always fills the client area, and the symbol is then either
            // stretched to it or centered in it.
            m_displayContainer.SetDimension_Internal(0, 0, this.ClientSize.Width, this.ClientSize.Height);

            if (m_showPopupInfo.StretchSymbol) {
               // One is subtracted from each stretched dimension, so a 300 x 200 container gives a
               // 299 x 199 symbol.
               m_symbol.SetDimension_Internal(0, 0, m_displayContainer.m_baseRect.Width - 1, m_displayContainer.m_baseRect.Height - 1);
            }
            else {
               // Centering example: a 300 wide container and a 120 wide symbol place the symbol at
               // x = 150 - 60 = 90; a symbol larger than the container gets a negative offset.
               float x = aaMath.Round((m_displayContainer.m_baseRect.Width  / 2.0f) - (m_symbol.m_baseRect.Width / 2.0f));
               float y = aaMath.Round((m_displayContainer.m_baseRect.Height / 2.0f) - (m_symbol.m_baseRect.Height / 2.0f));
               m_symbol.SetLocation(x, y);
            }
         }
         catch (Exception ex) {
            Logger.LogInfo("aaShowSymbolAnimationDialog::AdjustSizeOfSymbol() exception " + ex.Message);
         }
      }

      /// <summary>
      /// Cleans up the current display (if running)
      /// </summary>
      public void CleanupCurrentDisplay() {
         try {
            if (m_owningContainer != null) {
               aaDataSubscriptionManager pDataSubscriptionManager = m_owningContainer.SubscriptionManager;
               // This block assumes m_displayContainer is set whenever m_owningContainer is;
               // otherwise the exception is caught and logged, and the references below are not
               // cleared.
               m_displayContainer.StopBlinkTimer();

               // Setup all the starting expressions (on existing display)....
               this.OnHide(pDataSubscriptionManager);
               m_displayContainer.ContainerOnHide(true);

               // Shutdown the display (which also stops the symbols)..
               m_displayContainer.Shutdown(pDataSubscriptionManager);
               this.Shutdown(pDataSubscriptionManager, m_displayContainer);

               m_displayContainer.GraphicAttributeMgr.UnregisterGraphicAttributes(m_displayContainer);

               // dispose the display
               m_displayContainer.Dispose();
            }

            // Cleanup the references...
            m_displayContainer = null;
            m_symbol = null;
         }
         catch (Exception ex) {
            Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
         }
      }

      /// <summary>
      /// Called on the popup whenever the platofrm locale changes
      /// </summary>
      public void OnLocaleChanged(int localeID) {
         // First set the display attribute..
         if (m_displayContainer != null) {
            // The embedded symbol's locale is switched directly only when SetLocale on the
            // container returns false.
            if (!m_displayContainer.SetLocale(localeID)) {
               m_symbol.SwitchEmbeddedSymbolLocale(localeID);
            }
         }
      }

      /// <summary>
      /// override realize the invalidate
      /// </summary>
      /// <param name="p_rectangle"></param>
      public void InvalidateRect(ref aaRectangleStruct p_rectangle) {
         // IsHandleCreated is polled until it first reports true and is cached from then on;
         // invalidations before that are dropped.
         if (!m_handleCreated) {
            m_handleCreated = this.IsHandleCreated;
         }

         // Empty or negative rectangles are ignored; the rectangle is converted from x, y, width,
         // height to left, top, right, bottom.
         if ((p_rectangle.Width > 0) && (p_rectangle.Height > 0) && m_handleCreated) {
            Win32.RECT rect = new Win32.RECT((int)(p_rectangle.X), (int)(p_rectangle.Y), (int)(p_rectangle.X + p_rectangle.Width), (int)(p_rectangle.Y + p_rectangle.Height));   // Win32 Graphics rectangle structure
            Win32.InvalidateRect(m_windowHandle, ref rect, true);

         }
      }

      /// <summary>
      /// Invalidate a region
      /// </summary>
      /// <param name="hRegion">region handle</param>
      public void InvalidateRegion(IntPtr hRegion) {
         if (!m_handleCreated) {
            m_handleCreated = this.IsHandleCreated;
         }

         if ((hRegion != IntPtr.Zero) && m_handleCreated) {
            Win32.InvalidateRgn(m_windowHandle, hRegion, true);
         }
      }

      /// <summary>
      /// Get the Quality Status Information as a XML
      /// </summary>
      public string QualityStatusInfoXML {
         get {
            return string.Empty;
         }
      }

      /// <summary>
      /// Redraw the hWnd all transparent child controls have been redrawn
      /// </summary>
      /// <param name="hWnd"> Handle of the window to redraw</param>
      /// <param name="hRgn"> Region for the window to redraw</param>
      protected void RedrawTransparentControls(IntPtr hWnd, IntPtr hRgn) {
         System.IntPtr hwnd = Win32.GetWindow(hWnd, GW_CHILD);
         if (hwnd != System.IntPtr.Zero) {
            // The walk starts at the last child in z-order and moves toward the front with
            // GW_HWNDPREV, so children are redrawn from bottom to top.
            hwnd = Win32.GetWindow(hwnd, GW_HWNDLAST);

            Win32.RECT rcParentRect;
            rcParentRect.Left = 0;
            rcParentRect.Top = 0;
            rcParentRect.Right = 0;
            rcParentRect.Bottom = 0;
            Win32.GetWindowRect(hWnd, ref rcParentRect);

            while (hwnd != (System.IntPtr)0) {
               if ((Win32.GetWindowLong(hwnd.ToInt32(), GWL_EXSTYLE) & WS_EX_TRANSPARENT) == WS_EX_TRANSPARENT) {
                  Win32.RECT rcChildRect;
                  rcChildRect.Left = 0;
                  rcChildRect.Top = 0;
                  rcChildRect.Right = 0;
                  rcChildRect.Bottom = 0;
                  Win32.GetWindowRect(hwnd, ref rcChildRect);

                  // The child rectangle is moved into the parent window's coordinates and grown by
                  // 20 px on each side before the region test, so children just outside the
                  // invalid area are redrawn too.
                  rcChildRect.Left = rcChildRect.Left - rcParentRect.Left - 20;
                  rcChildRect.Right = rcChildRect.Right - rcParentRect.Left + 20;
                  rcChildRect.Top = rcChildRect.Top - rcParentRect.Top - 20;
                  rcChildRect.Bottom = rcChildRect.Bottom - rcParentRect.Top + 20;

                  // A zero region handle means everything is redrawn; 0x0081 is RDW_INVALIDATE |
                  // RDW_ALLCHILDREN.
                  if (hRgn == System.IntPtr.Zero || Win32.RectInRegion(hRgn, ref rcChildRect) != 0) {
                     Win32.RedrawWindow(hwnd, System.IntPtr.Zero, System.IntPtr.Zero, 0x0081);  //RDW_INVALIDATE | RDW_ALLCHILDREN
                  }
               }
               hwnd = Win32.GetWindow(hwnd, GW_HWNDPREV);
            }
         }
      }

      /// <summary>
      /// Paints the background of this form and its child controls.
      /// </summary>
      protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
         if (m_displayContainer == null) return;

         if (m_invalidRegionHandle != IntPtr.Zero) {
            Graphics g = e.Graphics;
            // FromHrgn copies the cached handle into a new Region; the handle itself stays owned
            // by this form and is freed only in Dispose.
            using (Region invalidRegion = Region.FromHrgn(m_invalidRegionHandle)) {
               g.SetClip(invalidRegion, System.Drawing.Drawing2D.CombineMode.Replace);
               m_displayContainer.DrawBackground(e.Graphics, 0, 0, (int)m_displayContainer.m_baseRect.Width, (int)m_displayContainer.m_baseRect.Height);
               m_displayContainer.Draw(e.Graphics);

               // invalidate transparent child controls so that they will draw
               IntPtr hRgn = invalidRegion.GetHrgn(g);
               this.RedrawTransparentControls(this.Symbol.HostHwnd, hRgn);
               // GetHrgn returns a new handle that the caller owns, so it is deleted here after
               // the redraw.
               Win32.DeleteObject(hRgn);
            }
         }
         else {
            m_displayContainer.DrawBackground(e.Graphics, 0, 0, (int)m_displayContainer.m_baseRect.Width, (int)m_displayContainer.m_baseRect.Height);
            m_displayContainer.Draw(e.Graphics);

            // invalidate transparent child controls so that they will draw
            this.RedrawTransparentControls(this.Symbol.HostHwnd, IntPtr.Zero);
         }
      }

      /// <summary>
      /// Handling the OnPaintBackground event.... done by the aaDisplayGraphicsContainer
      /// </summary>
      protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
         // Do nothing here, because the ShowSymbol manages its own paint...
      }

      /// <summary>
      /// Routine called when the form is closed. Cleans out the symbol display and disposes of
      /// this form and all controls on it.
      /// </summary>
      private void OnClosed(object sender, EventArgs e) {
         try {
            // NOTE: If the application is an InTouch application then alert it that it should remove
            // this window from the PopupList so that it is no longer hidden during CLB mode and
            // DHW mode ops
            if (m_owningContainer != null &&
                  m_owningContainer.RootContainer.HostingAssembly == aaHostingAssembly.InTouch) {
               System.IntPtr hWnd = m_owningContainer.HostHwnd;
               PostMessage(m_owningContainer.RootContainer.HostHwnd, WM_HOSTPOPUPNOTIFY, 0, IntPtr.Zero);
            }
         }
         catch (Exception ex) {
            Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
         }
         this.Dispose();
      }

      /// <summary>
      /// Routine called when the form is sized.
      /// </summary>
      private void OnSizeChanged(object sender, EventArgs e) {
         // Size changes made while loading are skipped; AdjustSizeOfForm sizes the symbol itself
         // at the end of loading.
         if (m_bLoading) return;
         int width = this.Width;
         int height = this.Height;
         if ((m_currentWidth != width) ||
             (m_currentHeight != height)) {
            // Adjust the display to the changed size....
            this.AdjustSizeOfSymbol();

            m_currentWidth = width;
            m_currentHeight = height;
         }

         // redraw popup
         this.Invalidate();
      }

      /// <summary>Called when the mouse button moves in the form</summary>
      protected override void OnMouseMove(MouseEventArgs mea) {
         base.OnMouseMove(mea);
         if (m_bLoading) return;

         // Make the call...
         if (m_displayContainer != null && !m_displayContainer.m_disablePopupInteraction) {
            try {
               // Calling GetToolTip here hides the tooltip that is currently showing.
               this.m_toolTip.GetToolTip(this);  // the tooltip control just hides itself whenever this is called weird
               String tooltipTxt = m_displayContainer.ContainerOnMouseMove(this, mea);

               // To find figure out which control this tool tip is really supposed to be attached to we call WindowFromPoint, which returns the HWND of the
               // top most window that is displaying at that point.  The table windows are first child controls of the symbol. Floating windows are all siblings
               // of the symbols.
               aaShowSymbolAnimation.POINT myPoint = new aaShowSymbolAnimation.POINT(mea.X, mea.Y);
               aaShowSymbolAnimation.ClientToScreen(this.Handle, ref myPoint);
               // The tooltip is attached to the topmost window under the cursor. That may be a
               // child or sibling of the symbol and not this form.
               System.Windows.Forms.Control optimizedWindowAtMousePoint = System.Windows.Forms.Control.FromChildHandle(WindowFromPoint(myPoint));

               // Check that the text of the new tooltip is different, or that it is on a diffrent window.
               // Both checks are necessary to catch mouse movements from one table cell to another. You can always
               // expect to get a mouse message every time the mouse moves.
               if (tooltipTxt != this.m_txtTooltipCurrent || (optimizedWindowAtMousePoint != this.m_ctrlTooltipCurrent)) {
                  m_toolTip.RemoveAll();
                  if (optimizedWindowAtMousePoint != null) {
                     m_toolTip.SetToolTip(optimizedWindowAtMousePoint, tooltipTxt);
                  }
                  m_txtTooltipCurrent = tooltipTxt;
                  m_ctrlTooltipCurrent = optimizedWindowAtMousePoint;
               }
            }
            catch (Exception ex) {
               Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
         }
      }

      /// <summary>Called when the form is double clicked</summary>
      protected override void OnDoubleClick(EventArgs e) {
         base.OnDoubleClick(e);
         if (m_bLoading) return;

         // Make the call...
         if (m_displayContainer != null && !m_displayContainer.m_disablePopupInteraction) {
            try {
               m_displayContainer.ContainerOnDoubleClick(this, e);
            }
            catch (Exception ex) {
               Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
         }
      }

      /// <summary>Called when the mouse button is released</summary>
      protected override void OnMouseUp(MouseEventArgs e) {
         base.OnMouseUp(e);
         if (m_bLoading) return;

         // Make the call...
         if (m_displayContainer != null && !m_displayContainer.m_disablePopupInteraction) {
            try {
               m_displayContainer.ContainerOnMouseUp(this, e);
            }
            catch (Exception ex) {
               Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
         }
      }

      /// <summary>Called when the mouse button is pressed</summary>
      protected override void OnMouseDown(MouseEventArgs e) {
         base.OnMouseDown(e);
         if (m_bLoading) return;

         // Make the call...
         if (m_displayContainer != null && !m_displayContainer.m_disablePopupInteraction) {
            try {
               m_displayContainer.ContainerOnMouseDown(this, e);

               // NOTE: If the application is an InTouch application then alert it that it should add
               // this window to the PopupList to be hidden during CLB mode and DHW mode ops
               if (m_owningContainer != null &&
                   m_owningContainer.RootContainer.HostingAssembly == aaHostingAssembly.InTouch) {
                  System.IntPtr hWnd = m_owningContainer.HostHwnd;
                  PostMessage(m_owningContainer.RootContainer.HostHwnd, WM_HOSTPOPUPNOTIFY, 0, IntPtr.Zero);
               }
            }
            catch (Exception ex) {
               Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
         }
      }

      /// <summary>Overridden. See <see cref="System.Windows.Forms.Form"/></summary>
      protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData) {
         bool bHandled = false;
         if (m_bLoading) return base.ProcessCmdKey(ref msg, keyData);
         // Escape always closes the popup through the posted close message, even when interaction
         // is disabled.
         if (keyData == Keys.Escape) {
            this.PostCloseMessage();
            bHandled = true;  // escape key handled
         }
         // This handles the case in which a pushbutton is pressed when focus on the
         // dialog box, but the focus is in keyboard loop
         else if (m_displayContainer != null && !m_displayContainer.m_disablePopupInteraction) {
            bHandled = m_displayContainer.ContainerProcessCmdKey(keyData);
            if (!bHandled) {
               // Send the event to the symbol as well....
               bHandled = m_symbol.ContainerProcessCmdKey(keyData);
            }
         }

         if (bHandled)
            return true;  // message was processed - so done
         else
            return base.ProcessCmdKey(ref msg, keyData);
      }

      /// <summary>Called when a key is UP</summary>
      protected override void OnKeyUp(KeyEventArgs e) {
         if (m_bLoading) {
            base.OnKeyUp(e);
            return; // Done
         }

         // Make the call...
         if (m_displayContainer == null || m_displayContainer.m_disablePopupInteraction) {
            return;
         }
         bool bHandled = m_displayContainer.ContainerOnKeyUp(this, e);

          //  Send message to symbol if the container's key_up handler did not handle this event...

         if (!bHandled) {
            bHandled = m_symbol.ContainerOnKeyUp(this, e);
         }

         if (!bHandled) {
            base.OnKeyUp(e); // this line runs the win32 keyboard navigation
         }
      }

      /// <summary>Called when a key is DOWN</summary>
      protected override void OnKeyDown(KeyEventArgs e) {
         if (m_bLoading) {
            base.OnKeyDown(e);
            return; // Done
         }

         // Make the call...
         if (m_displayContainer == null || m_displayContainer.m_disablePopupInteraction) {
            return;
         }
         bool bHandled = false;

         // If user pressed the TAB key (or Shift-TAB) then redirect this to be the
         // next/previous tab stop on the parent.
         if (e.KeyData == Keys.Tab || e.KeyData == (Keys.Tab | Keys.Shift)) {
            bHandled = m_displayContainer.ContainerProcessCmdKey(e.KeyData);

            //  Send message to symbol if the container's key_up handler did not handle this event...
            if (!bHandled) {
               bHandled = m_symbol.ContainerProcessCmdKey(e.KeyData);
            }

            if (!bHandled && m_owningContainer != null) {
               IntPtr hWindow = m_owningContainer.HostHwnd;
               PostMessage(m_owningContainer.HostHwnd, WM_KEYDOWN, (int)e.KeyData, IntPtr.Zero);
               bHandled = true;
            }
         }
         if (!bHandled) {
            bHandled = m_displayContainer.ContainerOnKeyDown(this, e);

            //  Send message to symbol if the container's key_up handler did not handle this event...
            if (!bHandled) {
               bHandled = m_symbol.ContainerOnKeyDown(this, e);
            }
         }

         if (!bHandled) {
            base.OnKeyDown(e);
         }

         // NOTE: If the application is an InTouch application then alert it that a key was pressed
         // so that we exit out of CLB mode.
         if (m_owningContainer != null &&
             m_owningContainer.RootContainer.HostingAssembly == aaHostingAssembly.InTouch) {
            System.IntPtr hWnd = m_owningContainer.HostHwnd;
            PostMessage(m_owningContainer.RootContainer.HostHwnd, WM_HOSTPOPUPNOTIFY, 0, IntPtr.Zero);
         }
      }

      /// <summary>
      /// Don't allow the window to be closed if the container is disabled.
      /// </summary>
      /// <param name="sender">Object</param>
      /// <param name="e">FormClosingEventArgs</param>
      private void OnFormClosing(object sender, FormClosingEventArgs e) {
         // While interaction is disabled, every close request is cancelled, including the one made
         // by ClosePopups.
         if (m_displayContainer != null && m_displayContainer.m_disablePopupInteraction) {
            e.Cancel = true;
         }
      }

      /// <summary>
      /// Called when the form is clicked.  Forces the symbol to be on top.
      /// </summary>
      /// <param name="e">not used</param>
      protected override void OnActivated(EventArgs e) {
         // The popup is topmost only while it is active and drops back to normal z-order when it
         // loses activation.
         this.TopMost = true;
         base.OnActivated(e);
      }

      /// <summary>
      /// Called when the form is diactivated.  Removes the top most state.
      /// </summary>
      /// <param name="e">not used</param>
      protected override void OnDeactivate(EventArgs e) {
         this.TopMost = false;
         base.OnDeactivate(e);
      }
      #endregion

      #region Internal Methods.....

      /// <summary>
      /// Gets the parent rectangle coordinated that this popup should be relative to
      /// </summary>
      private System.Drawing.Rectangle GetParentRect() {
         System.Drawing.Rectangle parentSize = System.Drawing.Rectangle.Empty;

         // handle cases dependin on relative to...
         switch (m_showPopupInfo.RelativeTo) {
            case aaSymbolRelativeTo.Screen:
               // Screen mode uses the working area of the screen that holds the parent element.
               parentSize = Screen.GetWorkingArea(m_showPopupInfo.ParentElementRect);
               break;

            case aaSymbolRelativeTo.Window:
               parentSize = m_showPopupInfo.ParentRect;
               break;

            case aaSymbolRelativeTo.ClientArea:
               parentSize = m_showPopupInfo.ParentClientAreaRect;
               break;

            case aaSymbolRelativeTo.Symbol:
               parentSize = m_showPopupInfo.ParentSymbolRect;
               break;

            case aaSymbolRelativeTo.Element:
               parentSize = m_showPopupInfo.ParentElementRect;
               break;

            case aaSymbolRelativeTo.Mouse:
               // The point modes set only X and Y, so the rectangle has zero size and center
               // placement reduces to the point minus half the window size.
               parentSize.X = m_showPopupInfo.MousePosition.X;   // hotspot for mouse mode popups
               parentSize.Y = m_showPopupInfo.MousePosition.Y;   // hotspot for mouse mode popups
               break;

            case aaSymbolRelativeTo.ScreenXY:
               // no position or location added
               parentSize.X = m_showPopupInfo.RelativeToX;
               parentSize.Y = m_showPopupInfo.RelativeToY;
               break;

            case aaSymbolRelativeTo.WindowXY:
               parentSize.X = m_showPopupInfo.ParentRect.X + m_showPopupInfo.RelativeToX;
               parentSize.Y = m_showPopupInfo.ParentRect.Y + m_showPopupInfo.RelativeToY;
               break;

            case aaSymbolRelativeTo.ClientAreaXY:
               parentSize.X = m_showPopupInfo.ParentClientAreaRect.X + m_showPopupInfo.RelativeToX;
               parentSize.Y = m_showPopupInfo.ParentClientAreaRect.Y + m_showPopupInfo.RelativeToY;
               break;
         }

         return parentSize;
      }

      /// <summary>
      /// Calculate the ideal height and width of the popup window
      /// </summary>
      private System.Drawing.Size CalculateWindowHeightWidth(System.Drawing.Rectangle parentSize, System.Drawing.Size symbolSize, bool bHasCaption, bool bHasBorder) {
         int width = 0;
         int height = 0;
         bool fillWidth = true;
         bool fillHeight = true;

         switch (m_showPopupInfo.StartSize) {
            case aaSymbolWindowSize.RelativeToSymbol:
               // The percentage scales the symbol's own size, for example 200 x 100 at 150 percent
               // gives 300 x 150; the frame is added afterwards.
               width = symbolSize.Width = (int)(symbolSize.Width * (m_showPopupInfo.StartSizePercentage / 100.0f));
               height = symbolSize.Height = (int)(symbolSize.Height * (m_showPopupInfo.StartSizePercentage / 100.0f));
               break;

            case aaSymbolWindowSize.RelativeToParent:
               width = symbolSize.Width = (int)(parentSize.Width * (m_showPopupInfo.StartSizePercentage / 100.0f));
               height = symbolSize.Height = (int)(parentSize.Height * (m_showPopupInfo.StartSizePercentage / 100.0f));
               break;

            case aaSymbolWindowSize.CustomWidthHeight:
               width = m_showPopupInfo.StartWidth;
               height = m_showPopupInfo.StartHeight;
               // A custom size is used as the whole window size and no frame is added; stretched
               // dimensions also skip the frame.
               fillWidth = false;
               fillHeight = false;
               break;

            default:
               width = symbolSize.Width;
               height = symbolSize.Height;
               break;
         }

         if (m_showPopupInfo.StretchWidth) {
            width = parentSize.Width;
            fillWidth = false;
         }

         if (m_showPopupInfo.StretchHeight) {
            height = parentSize.Height;
            fillHeight = false;
         }

         System.Drawing.Size windowSize = new System.Drawing.Size(width, height);
         if (fillWidth) {
            // The frame size is the current window size minus the client size, so a caption and
            // border set just before are included.
            windowSize.Width = windowSize.Width + (this.Width - this.ClientSize.Width);
         }

         if (fillHeight) {
            windowSize.Height = windowSize.Height + (this.Height - this.ClientSize.Height);
         }

         // The result is never narrower than DEFAULTWINDOWWIDTH or lower than the system minimum
         // window height.
         if (windowSize.Width < DEFAULTWINDOWWIDTH) {
            windowSize.Width = DEFAULTWINDOWWIDTH;
         }

         if (windowSize.Height < SystemInformation.MinimumWindowSize.Height) {
            windowSize.Height = SystemInformation.MinimumWindowSize.Height;
         }

         return windowSize;
      }

      /// <summary>
      /// Calculate the starting ponit of the popup window
      /// </summary>
      private System.Drawing.Point CalculateWindowXY(System.Drawing.Rectangle parentSize, System.Drawing.Size windowSize) {
         int x = 0;
         int y = 0;

         // get the final x and w
         switch (m_showPopupInfo.StartLocation) {
            case aaSymbolStartLocation.Center:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;

            case aaSymbolStartLocation.AboveParent:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               // The outside placements can put the window off-screen; AdjustSizeOfForm clamps it
               // back into the working area.
               y = parentSize.Y - windowSize.Height;
               break;

            case aaSymbolStartLocation.LeftOfParent:
               x = parentSize.Left - windowSize.Width;
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;

            case aaSymbolStartLocation.BelowParent:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               y = parentSize.Y + parentSize.Height;
               break;

            case aaSymbolStartLocation.RightOfParent:
               x = parentSize.X + parentSize.Width;
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;

            case aaSymbolStartLocation.TopParent:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               y = parentSize.Y;
               break;

            case aaSymbolStartLocation.LeftParent:
               x = parentSize.X;
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;

            case aaSymbolStartLocation.RightParent:
               x = parentSize.X + (parentSize.Width - windowSize.Width);
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;

            case aaSymbolStartLocation.BottomParent:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               y = parentSize.Y + (parentSize.Height - windowSize.Height);
               break;

            case aaSymbolStartLocation.TopLeftParent:
               x = parentSize.X;
               y = parentSize.Y;
               break;

            case aaSymbolStartLocation.TopRightParent:
               x = parentSize.X + (parentSize.Width - windowSize.Width);
               y = parentSize.Y;
               break;

            case aaSymbolStartLocation.BottomLeftParent:
               x = parentSize.X;
               y = parentSize.Y + (parentSize.Height - windowSize.Height);
               break;

            case aaSymbolStartLocation.BottomRightParent:
               x = parentSize.X + (parentSize.Width - windowSize.Width);
               y = parentSize.Y + (parentSize.Height - windowSize.Height);
               break;

            default:
               x = parentSize.X + ((parentSize.Width / 2) - (windowSize.Width / 2));
               y = parentSize.Y + ((parentSize.Height / 2) - (windowSize.Height / 2));
               break;
         }

         // A stretched axis always starts at the parent's edge, whatever StartLocation says.
         if (m_showPopupInfo.StretchWidth) {
            x = parentSize.X;
         }

         if (m_showPopupInfo.StretchHeight) {
            y = parentSize.Y;
         }

         return new System.Drawing.Point(x, y);
      }
      #endregion

      #region InterfaceBetweenGraphicElementAndSymbol
      /// <summary>
      /// Sets up all expressions that are not data reference exclusive... like title text
      /// </summary>
      internal void Startup(aaDataSubscriptionManager p_aaSubscriptionManager,
                            aaGraphicContainer p_aaParentContainer,
                            aaGraphicContainer p_aaOwningContainer,
                            aaGraphicElement p_aaOwningElement,
                            string p_owningObject) {
         // Startup the caption if required.
         if (m_showPopupInfo.HasCaption && !m_showPopupInfo.UseSymbolNameForTitle) {
            // The null check for m_showPopupInfo comes after it has already been used in the line
            // above, so it never stops a null here.
            if ((m_showPopupInfo != null) && (m_showPopupInfo.TitleText != null)) {
               // The title is always evaluated as a string.
               m_showPopupInfo.TitleText.m_expectedDataType = aaDataType.String;
               m_showPopupInfo.TitleText.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

               // Subscribe to external refenrence ... if any...
               if (p_aaSubscriptionManager != null) {
                  aaExpressionType aaExpressionType = m_showPopupInfo.TitleText.ExpressionType;
                  // Script expressions, and expressions with no external sources, are evaluated
                  // and applied once here; animation expressions get their value through the
                  // subscription instead.
                  if (aaExpressionType == aaExpressionType.ScriptExpression ||
                      !m_showPopupInfo.TitleText.HasExternalDataSources) {
                     switch (Evaluate()) {
                        case aaDataValueUpdateStatus.NoChange:
                        case aaDataValueUpdateStatus.Error:
                           break;

                        default:
                           Apply();
                           break;
                     }
                  }
                  else if (aaExpressionType == aaExpressionType.Animation ||
                           aaExpressionType == aaExpressionType.ColorAnimation) {

                     p_aaSubscriptionManager.SubscribeExpression(m_showPopupInfo.TitleText, p_aaOwningElement, this, this, p_owningObject);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Shutsdown all expressions that are not data reference exclusive... like title text
      /// </summary>
      internal void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager,
                             aaGraphicElement p_aaOwningElement) {
         // Cleanup the caption if required.
         if (m_showPopupInfo.HasCaption && !m_showPopupInfo.UseSymbolNameForTitle) {
            if ((m_showPopupInfo != null) && (m_showPopupInfo.TitleText != null)) {
               // Subscribe to external refenrence ... if any...
               if (p_aaSubscriptionManager != null) {
                  // Unsubscribing mirrors Startup: only animation and color animation title
                  // expressions with external sources were subscribed.
                  if (m_showPopupInfo.TitleText.HasExternalDataSources) {
                     aaExpressionType aaExpressionType = m_showPopupInfo.TitleText.ExpressionType;
                     if (aaExpressionType == aaExpressionType.Animation ||
                         aaExpressionType == aaExpressionType.ColorAnimation) {

                        p_aaSubscriptionManager.UnsubscribeExpression(m_showPopupInfo.TitleText, p_aaOwningElement, this);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Make a call during it shows up - main purpose is to read the title when this happens...
      /// </summary>
      internal void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager) {
         // On Show register the Title text if required.
         if (m_showPopupInfo.HasCaption && !m_showPopupInfo.UseSymbolNameForTitle) {
            if ((m_showPopupInfo != null) && (m_showPopupInfo.TitleText != null)) {
               // Subscribe to external refenrence ... if any...
               if (p_aaSubscriptionManager != null) {
                  if (m_showPopupInfo.TitleText.HasExternalDataSources) {
                     aaExpressionType aaExpressionType = m_showPopupInfo.TitleText.ExpressionType;
                     if (aaExpressionType == aaExpressionType.Animation ||
                         aaExpressionType == aaExpressionType.ColorAnimation) {
                        // Registration is paired with UnregisterExpression in OnHide, which
                        // CleanupCurrentDisplay calls before shutdown.
                        p_aaSubscriptionManager.RegisterExpression(m_showPopupInfo.TitleText);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Make a call during it hides - main purpose is to stop reading the title when this happens...
      /// </summary>
      internal void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager) {
         // On Hide unregister the Title text if required.
         if (m_showPopupInfo.HasCaption && !m_showPopupInfo.UseSymbolNameForTitle) {
            if ((m_showPopupInfo != null) && (m_showPopupInfo.TitleText != null)) {
               // Subscribe to external refenrence ... if any...
               if (p_aaSubscriptionManager != null) {
                  if (m_showPopupInfo.TitleText.HasExternalDataSources) {
                     aaExpressionType aaExpressionType = m_showPopupInfo.TitleText.ExpressionType;
                     if (aaExpressionType == aaExpressionType.Animation ||
                         aaExpressionType == aaExpressionType.ColorAnimation) {
                        p_aaSubscriptionManager.UnregisterExpression(m_showPopupInfo.TitleText);
                     }
                  }
               }
            }
         }
      }
      #endregion

      #region IExpressionDataChange implementation....

      /// <summary>
      /// The Evaluate portion of the transaction processing....
      /// </summary>
      public aaDataValueUpdateStatus Evaluate() {
         //
         // NOTE: We don't need to check for External referneces cause all data subscribed external reference in the
         // background find the corresponding attribte/Expression and their DataEngines are validated there...
         //
         aaDataValueUpdateStatus ePendingWork = aaDataValueUpdateStatus.NoChange;

         bool bValidatedDataSources = true;

         // An expression that has no value yet reports NoChange; Updated is returned only when its
         // external sources validate.
         if (m_showPopupInfo != null && m_showPopupInfo.TitleText != null && m_showPopupInfo.TitleText.m_expressionValue != null) {
            if (m_showPopupInfo.TitleText.HasExternalDataSources) {
               bValidatedDataSources = m_showPopupInfo.TitleText.ValidateDataSources(aaAnimationType.ShowSymbol, false);
            }

            if (bValidatedDataSources) {
               ePendingWork = aaDataValueUpdateStatus.Updated;
            }
         }

         return ePendingWork;
      }

      /// <summary>
      /// The Apply portion of the transaction processing....
      /// </summary>
      public void Apply() {
         int currentCultureID = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
         int currentLocale = 0;
         if (m_displayContainer != null) {
            currentLocale = m_displayContainer.LocaleID;
         }

         // Call the the apply method for the attribute....only when the value has changes...
         if (m_showPopupInfo.TitleText.m_expressionValueChanged) {
            try {
               this.Text = m_showPopupInfo.TitleText.m_expressionValue.String;
            }
            catch (Exception ex) {
               try {
                  if (m_owningContainer != null) {
                     Logger.LogError(string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_owningContainer.Name, this.GetType().FullName, ex.ToString()));
                  }
                  else {
                     Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
                  }

                  // When the title cannot be applied, every data source of the expression is
                  // marked bad quality with a communication-failure status; any error while doing
                  // this is ignored.
                  if (m_showPopupInfo.TitleText.DataSourceValueStatus != null) {
                     for (int iPos = 0, dataSourceCount = m_showPopupInfo.TitleText.DataSourceValueStatus.Length; iPos < dataSourceCount; ++iPos) {
                        if (m_showPopupInfo.TitleText.DataSourceValueStatus[iPos] != null) {
                           m_showPopupInfo.TitleText.DataSourceValueStatus[iPos].Quality.OpcQuality = OpcQualityMask.Bad;
                           m_showPopupInfo.TitleText.DataSourceValueStatus[iPos].Status.Category = aaDataStatusCategory.COMMFAILURE;
                        }
                     }
                  }
               }
               catch { }
            }
            m_showPopupInfo.TitleText.m_expressionValueChanged = false;  // No longer dirty...
         }
      }

      /// <summary>
      /// Registering the expressions if any for data change notification
      /// </summary>
      public virtual void Register(ref aaExpression p_aaExpression) {
         // Add the expression to the list if it needs notification...
         if (p_aaExpression != null && p_aaExpression.HasExternalDataSources) {
            aaExpressionType aaExpressionType = p_aaExpression.ExpressionType;
            if (aaExpressionType == aaExpressionType.Animation ||
                aaExpressionType == aaExpressionType.ColorAnimation) {
               // First create the list if not there?
               if (m_ExpressionList == null) {
                  m_ExpressionList = new SortedList();
               }

               // Now add the entry....
               m_ExpressionList[p_aaExpression.ID] = p_aaExpression;
            }
         }
      }

      /// <summary>
      /// Unregister the expressions if they don't need any more data change notification
      /// </summary>
      public virtual void Unregister(ref aaExpression p_aaExpression) {
         // Remove the expression to the list if it needs notification...
         if (p_aaExpression != null && p_aaExpression.HasExternalDataSources) {
            aaExpressionType aaExpressionType = p_aaExpression.ExpressionType;
            if (aaExpressionType == aaExpressionType.Animation ||
                aaExpressionType == aaExpressionType.ColorAnimation) {
               // Just remove the entry from the table...
               m_ExpressionList.Remove(p_aaExpression.ID);
            }
         }
      }

      /// <summary>
      /// Data change notification for every expression in the element....
      /// </summary>
      public virtual aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID,
                                                              ref aaData p_Value,
                                                              ref aaQuality sQuality,
                                                              ref aaDataStatus l_MxStatus,
                                                              ref string strDesc) {
         // Return value...
         aaDataValueUpdateStatus ePendingWork = aaDataValueUpdateStatus.NoChange;

         // Handle the data change now.....
         if (m_ExpressionList != null) {
            try {
               // Forward the call all the way to the expressions...
               foreach (aaExpression pExpression in m_ExpressionList.Values) {
                  if (pExpression != null) {
                     // Update the expression value with data value update
                     ePendingWork |= pExpression.UpdateValue(ref p_dataSourceID, ref p_Value, ref sQuality, ref l_MxStatus, ref strDesc);
                  }
               }
            }
            catch (Exception ex) {
               ePendingWork = aaDataValueUpdateStatus.Error;
               Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", this.GetType().FullName, ex.ToString()));
            }
         }

         // Do I have to Apply at all....
         switch (ePendingWork) {
            case aaDataValueUpdateStatus.NoChange:
            case aaDataValueUpdateStatus.Error:
               break;

            default:
               // Only Evaluate runs here; Apply is left to the caller.
               this.Evaluate();
               break;
         }

         // Return the current status...
         return ePendingWork;
      }


      /// <summary>
      /// Handler for script change in the data access names
      /// </summary>
      public bool IOSetRemoteReferences(string BaseAccessName,
                                       string NewAccessName,
                                       string MatchString,
                                       string SubstituteString,
                                       int Mode) {
         int lMODE = Mode;

         if (m_displayContainer != null) {
            m_displayContainer.IOSetRemoteReferences(BaseAccessName,
                                         NewAccessName,
                                         MatchString,
                                         SubstituteString,
                                         lMODE);
         }

         return true;
      }


      /// <summary>The underlying display container containing all the embedded symbol</summary>
      public aaDisplayGraphicContainer DisplayContainer {
         get {
            return m_displayContainer;
         }
      }

      /// <summary>The underlying symbol (the window that all the animations are triggered from)</summary>
      internal aaEmbeddedSymbol Symbol {
         get {
            return m_symbol;
         }
      }

      /// <summary>
      /// Gets a point that represents the position of the first touch link animation in the symbol.
      /// </summary>
      /// <returns>returns the point, if found, otherwise it returns an empty point.</returns>
      public Point GetFirstTouchLinkPoint() {
         if (this.m_displayContainer != null) {
            return m_displayContainer.GetFirstTouchLinkPoint();
         }

         // With no display container, an empty point at 0,0 is returned.
         return new Point();
      }

      #endregion
   }
}
