namespace ElleLix.Visualization.GraphicLibrary {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;


    using ElleLix.Diagnostics;
    using ElleLix.Visualization.GraphicLibrary.CommonControls;
    using System.Runtime.InteropServices;
    using ElleLix.MessageExchange;

    public abstract partial class aaGraphicContainer : aaGraphicElement, IDisposable, IGraphicContainerClient, IPopupStatusCallback {

        #region Public Methods & Operators
        public virtual bool ShowPopup(System.Windows.Forms.IWin32Window owningWindow, aaShowPopupInfo popupInfo) {

            // Initialize runs before the dialog is registered or shown. If it fails, the dialog is
            // disposed and nothing is registered.
            aaShowSymbolAnimationDialog popupDlg = new aaShowSymbolAnimationDialog();
            popupInfo.Window = popupDlg;

            aaGraphicContainer symbolContainer = this.OwningContainer;
            if (symbolContainer == null) {
                symbolContainer = this;
            }

            // The owner is taken from the Form behind the handle. If there is none, it falls back
            // to the host, which is then cast to Form.
            popupDlg.Owner = System.Windows.Forms.Control.FromHandle(owningWindow.Handle) as System.Windows.Forms.Form;
            if (popupDlg.Owner == null && Host != null) {
                popupDlg.Owner = (System.Windows.Forms.Form)Host;
            }
            // initialize popup dialog
            if (!popupDlg.Initialize(popupInfo, this, this.m_graphicContainerHost, symbolContainer, this)) {
                popupDlg.Dispose();
                popupDlg = null;
                return false;
            }

            // The dialog is registered under its moniker before it is shown, so that OnPopupClosed
            // and HidePopup can find it while it is open.
            this.m_activePopupList[popupInfo.UniqueSymbolMoniker] = popupDlg;

            if (popupInfo.Modal) {
                // The pressed buttons are captured before ShowDialog, because the button state has
                // changed by the time the modal loop returns.
                MouseButtons mSaved = Control.MouseButtons;
                try {
                    ElleLix.Visualization.GraphicLibrary.aaGraphicContainer rootContainer = this.RootContainer;
                    if (rootContainer != null) {
                        // The modal and modeless lists are kept only on the root container and are
                        // created on first use. Any failure here is ignored, and the popup is
                        // still shown.
                        if (rootContainer.m_modalShowSymbolList == null) {
                            rootContainer.m_modalShowSymbolList = new List<aaShowSymbolAnimationDialog>();
                        }
                        rootContainer.m_modalShowSymbolList.Add(popupDlg);
                    }
                }
                catch (Exception) { }
                // present modally and wait for it to be closed.
                popupDlg.ShowDialog(owningWindow);
                popupDlg.Close();

                // re-post the mouse up and key up messages, so the graphic container
                // that posted a popup dialog can take it's turn to handle those messages
                // and complete the mouse click or key press.
                if (!popupInfo.HasParentForm && popupInfo.ParentHandle != IntPtr.Zero) {
                    if (popupInfo.MouseBtnPressed) {
                        if (mSaved != MouseButtons.None) {
                            switch (mSaved) {
                                case MouseButtons.Left:
                                    // The lParam packs the point with Y in the high word and X in
                                    // the low word. For example, X=10 and Y=20 give
                                    // 20*65536+10=1310730.
                                    PostMessage(popupInfo.ParentHandle, WM_LBUTTONUP, 0, new IntPtr((popupInfo.MosueDownPt.Y * 65536) + popupInfo.MosueDownPt.X));
                                    break;
                                case MouseButtons.Right:
                                    PostMessage(popupInfo.ParentHandle, WM_RBUTTONUP, 0, new IntPtr((popupInfo.MosueDownPt.Y * 65536) + popupInfo.MosueDownPt.X));
                                    break;
                                case MouseButtons.Middle:
                                    PostMessage(popupInfo.ParentHandle, WM_MBUTTONUP, 0, new IntPtr((popupInfo.MosueDownPt.Y * 65536) + popupInfo.MosueDownPt.X));
                                    break;
                                default:
                                    break;
                            }
                        }
                        else {
                            // When the popup was opened by the mouse but no button was recorded,
                            // an Enter key-up is sent instead.
                            PostMessage(popupInfo.ParentHandle, WM_KEYUP, 13, IntPtr.Zero); //Generate Enter Key up event.
                        }
                    }
                    else {
                        PostMessage(popupInfo.ParentHandle, WM_KEYUP, (int)popupInfo.KeyData, IntPtr.Zero);
                    }
                }
            }
            else {
                try {
                    ElleLix.Visualization.GraphicLibrary.aaGraphicContainer rootContainer = this.RootContainer;
                    if (rootContainer != null) {
                        if (rootContainer.m_modelessShowSymbolList == null) {
                            rootContainer.m_modelessShowSymbolList = new List<aaShowSymbolAnimationDialog>();
                        }
                        rootContainer.m_modelessShowSymbolList.Add(popupDlg);
                    }
                }
                catch (Exception) { }

                popupDlg.Show(owningWindow);
            }
            return true;
        }

        internal void HidePopup(aaHidePopupStruct hideStruct) {
            // hide matching popups
            aaShowSymbolAnimationDialog dlg = null;

            if (this.m_activePopupList != null && hideStruct.ElementName != string.Empty) {
                // The exact-key lookup is tried first. The fallback compares case-insensitively
                // and also accepts any key containing "." followed by the name. For example,
                // "Sym1" matches "Disp.Sym1", and also "Disp.Sym1X".
                dlg = this.m_activePopupList[hideStruct.ElementName] as aaShowSymbolAnimationDialog;
                // if dialog is not found, pick namespace moniker and check for partial match
                if (dlg == null) {
                    string elementName = hideStruct.ElementName.ToLower();
                    string monieker = null;
                    foreach (string key in this.m_activePopupList.Keys) {
                        monieker = key.ToLower();
                        if (monieker == elementName || monieker.IndexOf("." + elementName) != -1) {
                            dlg = this.m_activePopupList[key] as aaShowSymbolAnimationDialog;
                            break;
                        }
                    }
                }
            }

            if (dlg != null) {
                this.DisablePopupInteraction = false;
                dlg.PostCloseMessage();
            }
            else {
                // When no registered popup matches, CloseCurrent closes the popup window this
                // container is hosted in. Otherwise the request passes up to the owning container,
                // recursively.
                if (hideStruct.CloseCurrent && this.HostingPopupWindow) {
                    if (Win32.IsWindow(HostHwnd)) {
                        aaShowSymbolAnimationDialog.PostCloseMessage(this.Host.Handle);
                    }
                }
                // attempt to hide popup in owning symbol
                else if (OwningContainer != null) {
                    OwningContainer.HidePopup(hideStruct);
                }
            }
        }

        public void OnPopupClosed(aaShowPopupInfo popupInfo) {
            if (this.m_activePopupList == null) {
                return;
            }

            aaShowSymbolAnimationDialog popupDlg = this.m_activePopupList[popupInfo.UniqueSymbolMoniker] as aaShowSymbolAnimationDialog;
            if (popupDlg == null) {
                Logger.LogError("aaSymbolDisplayContainerBase::OnPopupClosing - Couldn't find popup in active popup list.");
                return;
            }

            // remove form from active list
            this.m_activePopupList.Remove(popupInfo.UniqueSymbolMoniker);

            // update root container with the closed popup
            try {
                ElleLix.Visualization.GraphicLibrary.aaGraphicContainer rootContainer = this.RootContainer;
                // The mode of the closed popup is not known here, so it is removed from both root
                // lists.
                if (rootContainer != null && rootContainer.m_modelessShowSymbolList != null) {
                    rootContainer.m_modelessShowSymbolList.Remove(popupDlg);
                }
                if (rootContainer != null && rootContainer.m_modalShowSymbolList != null) {
                    rootContainer.m_modalShowSymbolList.Remove(popupDlg);
                }
            }
            catch (Exception) { }
        }

        internal void OnExecuteUserInputLink(aaUserInputLink userinputdata) {
            if (this.ExecuteUserInputLink != null) {
                this.ExecuteUserInputLink(userinputdata, EventArgs.Empty);
            }
        }
        internal Point GetFirstTouchLinkPoint() {
            // gets first element in the container
            // get the top centre of the element and return it as first touch reference point
            // if there are no elements, it returns the Point(0,0) struct
            Point pt = new Point();
            if (this.m_sortedGraphicElementList != null && this.m_sortedGraphicElementList.Count > 0) {
                aaGraphicElement element = this.m_sortedGraphicElementList[0] as aaGraphicElement;
                if (element != null) {
                    pt.X = (int)(element.m_boundingRect.X + (element.m_boundingRect.Width / 2));
                    pt.Y = (int)(element.m_boundingRect.Y + (element.m_boundingRect.Height / 2));
                }
            }
            return pt;
        }
        protected Point ConvertToScreen(Point pt, IntPtr hwnd) {

            Point convPoint = new Point(pt.X, pt.Y);

            try {
                POINT pts2;
                pts2.X = pt.X;
                pts2.Y = pt.Y;
                IntPtr ipPoint = Marshal.AllocHGlobal(Marshal.SizeOf(pts2));
                Marshal.StructureToPtr(pts2, ipPoint, false);
                // A zero target handle maps the point into screen coordinates.
                MapWindowPoints(hwnd, (System.IntPtr)0, ipPoint, 1);

                pts2 = (POINT)(Marshal.PtrToStructure(ipPoint, typeof(POINT)));
                // The buffer is freed only after the mapped point has been read back. If an
                // exception occurs, the unconverted point is returned.
                Marshal.FreeHGlobal(ipPoint);
                convPoint.X = pts2.X;
                convPoint.Y = pts2.Y;
            }
            catch (System.SystemException e) {
                Logger.LogWarning(" Elapsed Time UserInput Animation -" + e.Message);
            }
            return convPoint;
        }

        /// <summary>
        /// Saves the graphic element to the specified stream.
        /// </summary>
        ///
        /// <param name="saveStream">The stream to save the graphic element to.</param>
        ///
        /// <exception cref="System.ArgumentException">This exception is raised when the passes-in saveStream parameter
        /// is NULL.</exception>
        public void Save(System.IO.Stream saveStream) {
            if (saveStream == null) {
                if (this.m_ParameterNotNullErrorMsg == null) {
                    this.m_ParameterNotNullErrorMsg = aaGraphicLibraryResource.GetString("ParameterNotNull");
                }
                throw new System.ArgumentException(this.m_ParameterNotNullErrorMsg);
            }
            // The save sequence is the graphic version, then the v130 flag, then an Int64
            // placeholder, then the container, then the locale data. Every loader reads these in
            // this order, so the order here must not change.
            BinaryWriter w = new BinaryWriter(saveStream);
            try {
                if (this.m_graphicVersion <= aaGraphicVersion.LatestVersion) {
                    // Write out the graphic library version number.
                    aaGraphicVersion.Save(w);

                    // Save v130 component
                    w.Write(this.m_bCheckCpNumicScopeName);

                    // Write a long to receive the container size later, and save off the starting
                    // position in the stream.
                    long firstLongPosition = w.BaseStream.Position;
                    // This writes a placeholder that is overwritten below with the absolute stream
                    // position where the container ends and the locale data begins. For example,
                    // if the placeholder sits at position 9 and the container ends at 500, the
                    // value 500 is written at 9. LoadLocaleDataOnly seeks straight to that value
                    // to skip the container.
                    w.Write(firstLongPosition);

                    // Save the container to the stream.
                    this.SaveContainer(w);

                    // Get the stream position at the end of the saved container and save it
                    // off for writing later.  Then, go back to the first long placeholder
                    // position and write the saved off stream position.  Finally, go back
                    // to the saved off stream position.
                    long lastLongPosition = w.BaseStream.Position;
                    // The writer seeks back to patch the placeholder and then returns to the end,
                    // so the locale data is appended after the container rather than over it. This
                    // needs a seekable stream.
                    w.BaseStream.Seek(firstLongPosition, SeekOrigin.Begin);
                    w.Write(lastLongPosition);
                    w.BaseStream.Seek(lastLongPosition, SeekOrigin.Begin);

                    //Save Locale Data
                    this.SaveLocale(w);
                }
            }
            catch (System.Exception ex) {
                // Any failure is rethrown as a plain Exception carrying only the inner message, so
                // callers see one exception type for every save error.
                throw new System.Exception(string.Format(GeneralSaveErrorMsg, ex.Message));
            }
            finally {
                w = null;
            }
        }

        /// <summary>
        /// Saves the graphic element to the specified writer.
        /// </summary>
        ///
        /// <param name="w">The writer to save the graphic element to.</param>
        public override void Save(BinaryWriter w) {
            // Embedded container elements are saved in the plain element format, without the
            // end-position placeholder or locale data. The Load(BinaryReader, uint) override below
            // mirrors this branch.
            if (this is aaEmbeddedContainerElement) {
                base.Save(w);
                return;
            }
            {
                // Write a long to receive the container size later, and save off the starting
                // position in the stream.
                long firstLongPosition = w.BaseStream.Position;
                // This has the same end-position placeholder as Save(Stream), but without the
                // version header. It must stay in step with the Int64 that Load(BinaryReader,
                // uint) reads for version 121 and later.
                w.Write(firstLongPosition);

                // Save the container to the stream.
                this.SaveContainer(w);

                // Get the stream position at the end of the saved container and save it
                // off for writing later.  Then, go back to the first long placeholder
                // position and write the saved off stream position.  Finally, go back
                // to the saved off stream position.
                long lastLongPosition = w.BaseStream.Position;
                w.BaseStream.Seek(firstLongPosition, SeekOrigin.Begin);
                w.Write(lastLongPosition);
                w.BaseStream.Seek(lastLongPosition, SeekOrigin.Begin);

                //Save Locale Data
                this.SaveLocale(w);
            }
        }

        /// <summary>
        /// Saves the child elements of the container.
        /// </summary>
        ///
        /// <param name="w">The binary writer to save to.</param>
        protected void SaveChildElements(BinaryWriter w) {
            // Each child record is a type byte, then a UInt32 size, then the element data.
            // LoadChildElements relies on this exact layout.
            w.Write(m_graphicElementList.Count);
            foreach (aaGraphicElement element in m_graphicElementList) {
                // Save type
                w.Write((byte)element.Type);
                // Save Size

                Stream stream = w.BaseStream;
                long sizePos = stream.Position;
                // This is a placeholder for the record size, patched after the element has been
                // written.
                w.Write((UInt32)0);

                // Save graphic element
                element.Save(w);

                // Save curpos, correct size, restore pos
                long curPos = stream.Position;
                // The size counts from the start of the size field, so it includes the 4 size
                // bytes themselves. For example, 20 bytes of element data give a stored size of
                // 24. LoadChildElements computes its expected end from the same starting point.
                long size = stream.Position - sizePos;
                // The size is only patched when the stream can seek. Otherwise it stays 0.
                if (stream.CanSeek) {
                    stream.Position = sizePos;
                    w.Write(Convert.ToUInt32(size));
                    stream.Position = curPos;
                }
            }
        }

        /// <summary>
        /// Saves the container to the binary writer.
        /// </summary>
        ///
        /// <param name="w">The binary writer to write the graphic element to.</param>
        protected virtual void SaveContainer(BinaryWriter w) {
            try {
                // The container type byte is checked against the loading class by every loader. A
                // mismatch is logged but loading still continues.
                w.Write((byte)((this is aaDisplayGraphicContainer) ? aaContainerType.Display : aaContainerType.Symbol));
                w.Write(this.m_useParentFont);
                if (!this.m_useParentFont) {
                    this.m_font.Save(w);
                }
                // This retired Int32 is still written so the layout stays aligned with the
                // ReadInt32 calls in the loaders.
                w.Write(0);  //Used to be "ScaleForResolution", but taken out with v100.
                w.Write(this.m_lastUsedId);
                w.Write(this.m_multiplePopupsAllowed);

                // The attribute manager is written only when it exists and reports that it needs
                // saving. The preceding bool tells the loader whether a block follows.
                bool tmpBool = ((this.m_graphicAttributeManager != null) && (this.m_graphicAttributeManager.RequiresSave));
                w.Write(tmpBool);
                if (tmpBool) {
                    this.m_graphicAttributeManager.Save(w);
                }

                // write runtime property manager info
                tmpBool = ((this.m_runtimePropertyManager != null));
                w.Write(tmpBool);
                if (tmpBool) {
                    this.m_runtimePropertyManager.Save(w);
                }

                // Write child elements
                this.SaveChildElements(w);

                // child binding relative reference count
                w.Write(m_relativeReferences.Count);
                foreach (string name in m_relativeReferences) {
                    w.Write(name);
                }
                // link used in CP ony relative reference count
                w.Write(m_relativeReferencesUsedInCPOnly.Count);
                foreach (string name in m_relativeReferencesUsedInCPOnly) {
                    w.Write(name);
                }

                // child visual relative reference count
                w.Write(m_relativeVisualElementReferences.Count);
                foreach (string name in m_relativeVisualElementReferences) {
                    w.Write(name);
                }

                // The presence flag is written before the count so that a null list and an empty
                // list can be told apart on load.
                tmpBool = m_duplicateElementIDList != null;
                w.Write(tmpBool);
                if (tmpBool) {
                    // write number of duplicate IDs
                    w.Write(m_duplicateElementIDList.Count);
                    foreach (aaDuplicateIdInfo duplicateIdInfo in m_duplicateElementIDList.Values) {
                        // The hierarchical name is refreshed from the element that currently holds
                        // the new ID. On load, this name is both the dictionary key and the lookup
                        // used for the ID fixup.
                        aaGraphicElement element = GetElementByID((int)duplicateIdInfo.NewID);
                        if (element != null) {
                            duplicateIdInfo.HierarchicalName = element.HierarchicalName;
                        }
                        duplicateIdInfo.Save(w);
                    }
                }
            }
            catch (System.Exception ex) {
                string Msg = string.Format(GeneralSaveErrorMsg, ex.Message);
                Logger.LogError(GetType().FullName + " (Display): " + Msg);
                throw;
            }
            finally {
                w = null;
            }

            // IsModified is cleared only when the container was saved without error.
            this.IsModified = false;
        }

        /// <summary>
        /// Any load error is logged and swallowed here, so callers get no exception or result. The
        /// memory stream is always closed.
        /// </summary>
        public void Load(byte[] graphicDefinition) {
            MemoryStream stream = new MemoryStream(graphicDefinition);
            try {
                Load(stream);
            }
            catch (Exception exc) {
                Logger.LogWarning("Load graphic deffinition failed. " + exc.Message );
            }
            finally {
                if (stream != null) {
                    stream.Close();
                }
            }
        }
        /// <summary>
        /// Loads the locale data only.
        /// </summary>
        ///
        /// <param name="fs">The stream to load graphic element from.</param>
        ///
        /// <returns>A bool.</returns>
        public virtual bool LoadLocaleDataOnly(System.IO.Stream fs, out long sStrPos) {
            // sStrPos returns the position where the locale data starts, or 0 when no such
            // position was read.
            sStrPos = 0;
            // An empty stream, or one holding a single byte, cannot contain a version and is
            // rejected.
            if (fs == null || fs.Length <= 1) {
                return false;
            }
            if (this.DesignMode == aaDesignMode.Design) {
                this.SuspendListChangeEvents();
            }
            System.IO.BinaryReader r = new System.IO.BinaryReader(fs);
            try {
                // Read in the graphic version.
                m_graphicVersion = aaGraphicVersion.Load(r);

                // Check save version if it is newer than current, fail load.
                if (m_graphicVersion > aaGraphicVersion.LatestVersion) {
                    string Msg = string.Format(GeneralLoadErrorMsg, "Can't load graphic definition. The graphic definition was created in newer version of graphic library.");
                    Logger.LogError(GetType().FullName + " " + Msg);
                    return false;
                }

                if (m_graphicVersion >= 130u) {
                    m_bCheckCpNumicScopeName = r.ReadBoolean();
                }

                // Only version 121 and later store the end-of-container position, so older
                // definitions cannot skip to the locale data and the method returns false.
                if (this.m_graphicVersion >= 121u) {
                    long firstLongPosition = r.ReadInt64();
                    sStrPos = firstLongPosition;
                    // This jumps directly over the container data to the locale block.
                    r.BaseStream.Seek(firstLongPosition, SeekOrigin.Begin);

                    //Load Locale Data
                    if (this.m_localeManager != null && DesignMode == aaDesignMode.Design) {
                        this.m_localeManager.m_loadDuringExportImport = true;
                    }
                    this.LoadLocale(r, m_graphicVersion);
                    this.IsModified = false;

                    return true;
                }
                return false;
            }
            catch (System.Exception ex) {
                string Msg = string.Format(GeneralLoadErrorMsg, ex.Message);
                Logger.LogError(GetType().FullName + " " + Msg);
            }
            finally {
                if (DesignMode == aaDesignMode.Design) {
                    this.ResumeListChangeEvents(true);
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the container from the specified stream.    This method is used only to load runtime data.
        ///
        /// </summary>
        ///
        /// <param name="fs">The stream to load graphic element from.</param>
        public virtual void Load(System.IO.Stream fs) {
            if (fs == null || fs.Length <= 1) {
                return;
            }
            // In design mode, list-change events are suspended while the definition is loaded.
            if (this.DesignMode == aaDesignMode.Design) {
                this.SuspendListChangeEvents();
            }
            BinaryReader r = new BinaryReader(fs);
            try {
                // Read in the graphic version.
                m_graphicVersion = aaGraphicVersion.Load(r);

                // Read v130 bool from staging container.
                if (m_graphicVersion >= 130u) {
                    m_bCheckCpNumicScopeName = r.ReadBoolean();
                }

                // Check save version if it is newer than current, fail load.
                if (m_graphicVersion > aaGraphicVersion.LatestVersion) {
                    string Msg = string.Format(GeneralLoadErrorMsg, "Can't load graphic definition. The graphic definition was created in newer version of graphic library.");
                    Logger.LogError(GetType().FullName + " " + Msg);
                } else {
                    // Read in the long for the container size.  It's not needed by the
                    // current library version.  Read, but ignore, it.
                    if (this.m_graphicVersion >= 121u) {
                        // This reads the end-of-container position only to keep the reader
                        // aligned. Full loads parse the container sequentially.
                        r.ReadInt64();
                    }

                    this.LoadContainer(r, m_graphicVersion);

                    //Load Locale Data
                    this.LoadLocale(r, m_graphicVersion);

                    //Check if we very dirty embedded symbols that need migration.
                    if (m_migrationList != null && m_migrationList.Count > 0) {
                        foreach (aaEmbeddedSymbol embeddedSymbol in m_migrationList) {
                            // A deprecated override manager is disposed and dropped only when the
                            // symbol is loaded and migrating that manager returns false.
                            if (embeddedSymbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.NotLoaded
                                && embeddedSymbol.m_deprecatedOverrideManager != null
                                && !this.m_localeManager.MigrateOverrideManager(embeddedSymbol, embeddedSymbol.m_deprecatedOverrideManager)) {
                                embeddedSymbol.m_deprecatedOverrideManager.Dispose();
                                embeddedSymbol.m_deprecatedOverrideManager = null;
                            }
                        }
                        // Substitutions for the current locale are applied again so that the
                        // migrated overrides take effect.
                        this.m_localeManager.SetSubstitutionsIntoElements(this.m_localeManager.CurrentLCID, true);
                    }
                    this.IsModified = false;
                }
            } catch (OutOfMemoryException) {
                throw;
            } catch (System.Exception ex) {
                string Msg = string.Format(GeneralLoadErrorMsg, ex.Message);
                Logger.LogError(GetType().FullName + " " + Msg);
            }
            if (DesignMode == aaDesignMode.Design) {
                this.ResumeListChangeEvents(true);
            }
        }

        #endregion Public Methods & Operators

        #region Methods

        /// <summary>
        /// Loads the data from the reader.     The View calls graphic element's Load method to have the graphic
        /// element load itself into the aaGraphicElement object.    The container implements the Load method
        /// then calls the element's Load method.
        ///
        /// </summary>
        ///
        /// <param name="r">The reader to load the graphic element from.</param>
        internal override void Load(BinaryReader r, uint graphicVersion) {
            // Embedded container elements load in the plain element format, matching
            // Save(BinaryWriter).
            if (this is aaEmbeddedContainerElement) {
                base.Load(r, graphicVersion);
                return;
            }

            // Read in the long for the container size.  It's not needed by the
            // current library version.  Read, but ignore, it.
            if (graphicVersion >= 121u) {
                r.ReadInt64();
            }

            this.LoadContainer(r, graphicVersion);
            this.LoadLocale(r, graphicVersion);
        }

        /// <summary>
        /// Loads child elements.
        /// </summary>
        ///
        /// <param name="r">The reader to load the data from.</param>
        protected void LoadChildElements(BinaryReader r, uint graphicVersion) {
            // The count must match the number of records written by SaveChildElements. Each record
            // is read in turn, and a failing record is logged and skipped.
            int containerElementCount = r.ReadInt32();
            float X, Y, W, H;
            bool bVisualBoundincChanged = false;

            for (int i = 0; i < containerElementCount; i++) {
                aaGraphicElement newElement = null;
                aaGraphicElementType tmpType = (aaGraphicElementType)r.ReadByte();

                // Before version 101, each record carried a name and a bounding rectangle. These
                // are read and discarded to keep the reader aligned.
                if (graphicVersion < 101u) {
                    string ignoreReadName = r.ReadString();
                    X = r.ReadSingle();
                    Y = r.ReadSingle();
                    W = r.ReadSingle();
                    H = r.ReadSingle();
                    RectangleF ignoreRect = new RectangleF(X, Y, W, H);
                }

                // Get size of data written for element.
                long startPosition = r.BaseStream.Position;
                UInt32 size = r.ReadUInt32();

                long expectedEndPosition = startPosition + size;
                newElement = this.CreateGraphicElement(tmpType);

                try {
                    // Embedded symbols do not pass their cloning state down to their children.
                    if (!(this is aaEmbeddedSymbol)) {
                        newElement.IsCloning = m_isCloning;
                    }
                    newElement.Load(r, graphicVersion);

                    // Animations, common controls, and object-oriented fills make the visual
                    // bounds depend on more than the stored geometry. These cases turn rendering
                    // optimization off below.
                    if (newElement.HasAnimations
                        || newElement is aaCommonControl
                        || (newElement.m_fillStyleData != null && newElement.m_fillStyleData.FillOrientation == aaFillOrientation.WithObjectBounds)) {
                        bVisualBoundincChanged = true;
                    }
                    newElement.InitializeCalculatedGeometry();

                    // After a size mismatch, the reader is moved to the recorded end so that the
                    // next record still starts at the right position.
                    if (r.BaseStream.Position != expectedEndPosition) {
                        // if embedded symbol failed to load due to circular reference, suppress warning.
                        if (newElement is aaEmbeddedSymbol) {
                            aaEmbeddedSymbol embeddedSymbol = newElement as aaEmbeddedSymbol;
                            // Embedded symbols that stopped loading because of a circular
                            // reference are expected to leave the reader out of place, so no
                            // warning is logged for them.
                            if (embeddedSymbol.EmbeddedSymbolLoadState != aaEmbeddedSymbolLoadState.SymbolHasCircularReference) {
                                Logger.LogWarning(string.Format(aaGraphicContainer.ReadTooFewOrTooManyBytesErrorMsg, newElement.m_name));
                            }
                        } else {
                            Logger.LogWarning(string.Format(aaGraphicContainer.ReadTooFewOrTooManyBytesErrorMsg, newElement.m_name));
                        }
                        // Reset the postion so we don't destroy rest of save buffer and move on.
                        r.BaseStream.Position = expectedEndPosition;
                    }


                    this.AddGraphicElement(newElement, true);
                    // The cloning flag only applies while the element is loading.
                    newElement.IsCloning = false;
                } catch (OutOfMemoryException) {
                    throw;
                } catch (System.Exception e) {
                    string msg = e.Message;
                    Logger.LogError(this.m_visualElementRefernece + " - Load failed when loading child element " + msg);
                    r.BaseStream.Position = expectedEndPosition;
                    // The failed element is disposed and never added, and the loop carries on with
                    // the next record.
                    if (newElement != null) {
                        newElement.Dispose();
                        newElement = null;
                    }
                }
            }
            // The cached child bounds are invalidated because the children have been replaced.
            m_childVisualBoundsDirty = true;
            m_childBoundsDirty = true;
            this.InitilizeGraphicsStatusList();

            // we need to disable rendering optimization if the container has elements affected by
            // resolution
            if (bVisualBoundincChanged) {
                this.DisableRenderingOptimization(true, false);
            }

            // Anchor layout is resumed and the pre-docking rectangles are recorded only for
            // version 123 and later.
            if (graphicVersion >= 123u) {
                this.ResumeAllElementAnchorLayout(this.m_graphicElementArray, this.m_graphicElementList, true);
                this.UpdatePreDockingRectangle(this.m_graphicElementArray, this.m_graphicElementList);
            }
        }

        /// <summary>
        /// Initilizes the graphics status list. Needs to be called after the contain is loaded.
        /// </summary>
        protected void InitilizeGraphicsStatusList() {
            try {
                int i = 0;
                int lengthOfGraphicElementList = this.Count;
                // setup the status list, need to be after graphic list are loaded.
                for (i = 0; i < lengthOfGraphicElementList; i++) {
                    if (m_graphicElementList[i] is aaStatus) {
                        aaStatus statusElement = m_graphicElementList[i] as aaStatus;
                        if (statusElement.GraphicElements != null) {
                            bool bFound = false;
                            // Initialize aaGraphicElements that are referenced by aaStatus from the repository list 'GraphicElements.
                            for (int j = 0, iCount = statusElement.GraphicElements.Count; j < iCount; j++) {
                                bFound = false;
                                string graphicElementName = statusElement.GraphicElements[j] as string;
                                foreach (aaGraphicElement element in this.m_graphicElementList) {
                                    if (element.Name == graphicElementName) {
                                        element.AddStatus(statusElement);
                                        bFound = true;
                                        break;
                                    }
                                }
                                if (!bFound) {
                                    Logger.LogWarning(string.Format("Graphic element {0} associated with aaDataStatusAnimation of {1} element not found.  {2} element may have been deleted or renamed.",
                                        graphicElementName, statusElement.Name, graphicElementName));
                                }
                            }
                        }

                        // Update DataStatusAnimation element with aaGraphicElement in case we cannot find match by name
                        aaDataStatusAnimation dsa = statusElement.Animations[aaAnimationType.DataStatus] as aaDataStatusAnimation;
                        int AssociatedGraphicElementsCount = dsa.AssociatedGraphicElements.Count;
                        for (int i2 = 0; i2 < AssociatedGraphicElementsCount; i2++) {
                            string graphicElementName = dsa.AssociatedGraphicElements[i2] as string;
                            foreach (aaGraphicElement element in this.m_graphicElementList) {
                                if (element.Name == graphicElementName) {
                                    // This uses Add, so two associated names that resolve to the
                                    // same element name would throw, and that throw is swallowed
                                    // by the catch below.
                                    dsa.GraphicList.Add(graphicElementName, element);
                                    break;
                                }
                            }
                        }
                        statusElement.SubscribeToNameChange();
                    }
                }
            }
            catch {
                ;
            }
        }

        protected void InitializeRuntimeElementArray() {
            // The snapshot array is built only at runtime, and only once. A later call keeps the
            // first snapshot.
            if (this.DesignMode == aaDesignMode.Runtime && this.m_graphicElementArray == null) {

                this.m_graphicElementArray = new aaGraphicElement[this.m_graphicElementList.Count];
                for (int i = 0; i < this.m_graphicElementArray.Length; i++) {
                    this.m_graphicElementArray[i] = this.m_graphicElementList[i] as aaGraphicElement;
                }
            }
        }

        /// <summary>
        /// Loads the container from the reader.  This method calls the individual version specific load method.
        ///
        /// </summary>
        ///
        /// <param name="r">The system.IO.BinaryReader to load from.</param>
        /// <param name="graphicVersion">The version of the graphic file to load from.</param>
        protected virtual void LoadContainer(BinaryReader r, uint graphicVersion) {
            try {
                // The container is cleared before the version-specific reader runs, so a failed
                // load leaves the container partly filled rather than holding the old contents.
                this.Clear();
                // The checks run from the highest version down, and the first matching branch
                // wins. Versions from 46 up to 76 are read by LoadVersion65. Version 0 matches no
                // branch and loads nothing.
                if (graphicVersion >= 201u) {
                    this.LoadLatestVersion(r, graphicVersion);
                } else if (graphicVersion >= 130u) {
                    this.LoadVersion130(r, graphicVersion);
                } else if (graphicVersion >= 129u) {
                    this.LoadVersion129(r, graphicVersion);
                } else if (graphicVersion >= 119u) {
                    this.LoadVersion119(r, graphicVersion);
                } else if (graphicVersion >= 117u) {
                    this.LoadVersion117(r, graphicVersion);
                } else if (graphicVersion >= 86u) {
                    this.LoadVersion86(r, graphicVersion);
                } else if (graphicVersion >= 77u) {
                    this.LoadVersion77(r, graphicVersion);
                } else if (graphicVersion >= 46u) {
                    this.LoadVersion65(r, graphicVersion);
                } else if (graphicVersion >= 35u) {
                    this.LoadVersion35(r, graphicVersion);
                } else if (graphicVersion >= 23u) {
                    this.LoadVersion23(r, graphicVersion);
                } else if (graphicVersion >= 19u) {
                    this.LoadVersion19(r, graphicVersion);
                } else if (graphicVersion >= 4u) {
                    this.LoadVersion4(r, graphicVersion);
                } else if (graphicVersion >= 3u) {
                    this.LoadVersion3(r, graphicVersion);
                } else if (graphicVersion >= 2u) {
                    this.LoadVersion2(r, graphicVersion);
                } else if (graphicVersion >= 1u) {
                    this.LoadVersion1(r, graphicVersion);
                }
            }
            catch (System.OutOfMemoryException) {
                throw;
            }
            catch (System.Exception ex) {
                string Msg = string.Format(GeneralLoadErrorMsg, ex.Message);
                Logger.LogError(GetType().FullName + " (Common Graphic Container): " + Msg);
            }
            // The runtime array and the modified flag are set even after a logged load error.
            this.InitializeRuntimeElementArray();
            this.IsModified = false;
        }

        private void LoadLatestVersion(BinaryReader r, uint graphicVersion) {
            aaContainerType containerType = (aaContainerType)r.ReadByte();
            aaContainerType expectedContainerType = (this is aaDisplayGraphicContainer) ? aaContainerType.Display : aaContainerType.Symbol;
            if (containerType != expectedContainerType) {
                string Msg = string.Format(InvalidGraphicFormatErrorMsg, expectedContainerType.ToString(), containerType.ToString());
                Logger.LogError(GetType().FullName + " (Common Graphic Container): " + Msg);
            }

            this.m_useParentFont = r.ReadBoolean();
            // The old font is always disposed. A new font is created only when the container does
            // not use the parent font.
            if (this.m_font != null) {
                this.m_font.Dispose();
            }
            if (!this.m_useParentFont) {
                this.m_font = new aaFont();
                this.m_font.Load(r, graphicVersion);
            }
            // This discards the retired Int32 that SaveContainer still writes.
            r.ReadInt32();  //Used to be "ScaleForResolution", but taken out with v100.
            this.m_lastUsedId = r.ReadUInt32();
            this.m_multiplePopupsAllowed = r.ReadBoolean();

            bool tmpBool = r.ReadBoolean();
            // Any existing attribute manager is disposed before the presence flag is acted on, so
            // a definition without a manager leaves the field null.
            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.Dispose();
                this.m_graphicAttributeManager = null;
            }
            if (tmpBool) {
                this.m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                this.m_graphicAttributeManager.ScopeContainer = this;
                // The attribute manager loads before the children. RegisterGraphicAttribute runs
                // only at the end, once the children exist.
                this.m_graphicAttributeManager.Load(r, graphicVersion, this.GetCompiledBinaries());
                this.UpdateGraphicAttributeProperties();
            }

            // load runtime property manager info
            if (m_runtimePropertyManager != null) {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            tmpBool = r.ReadBoolean();
            if (tmpBool) {
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

            this.LoadChildElements(r, graphicVersion);

            // child element references to resolve for bindings
            int referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferences.Add(r.ReadString());
            }

            // link used in CP only to resolve
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferencesUsedInCPOnly.Add(r.ReadString());
            }

            // child element references to resolve for visual connections
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeVisualElementReferences.Add(r.ReadString());
            }

            tmpBool = r.ReadBoolean();
            if (tmpBool) {
                // The list is keyed by hierarchical name, so a repeated name throws from Add. That
                // exception is caught and logged by LoadContainer.
                m_duplicateElementIDList = new Dictionary<string, aaDuplicateIdInfo>();
                int count = r.ReadInt32();
                aaDuplicateIdInfo info = null;
                for (int i = 0; i < count; i++) {
                    info = new aaDuplicateIdInfo();
                    info.Load(r, graphicVersion);
                    m_duplicateElementIDList.Add(info.HierarchicalName, info);
                }
            }

            // Fix up duplicate IDs
            if (m_duplicateElementIDList != null && m_duplicateElementIDList.Count > 0) {
                aaGraphicElement element;
                foreach (aaDuplicateIdInfo info in m_duplicateElementIDList.Values) {
                    element = GetElement(info.HierarchicalName, true);
                    if (element != null) {
                        element.m_duplicateIDFixup_NEW_ElementID = info.NewID;
                        element.m_duplicateIDFixup_OLD_ElementID = info.OldID;
                    }
                }
            }

            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
        }
        /// <summary>
        /// The version 130 layout is the latest layout without the duplicate-ID block.
        /// </summary>
        private void LoadVersion130(BinaryReader r, uint graphicVersion) {
            aaContainerType containerType = (aaContainerType)r.ReadByte();
            aaContainerType expectedContainerType = (this is aaDisplayGraphicContainer) ? aaContainerType.Display : aaContainerType.Symbol;
            if (containerType != expectedContainerType) {
                string Msg = string.Format(InvalidGraphicFormatErrorMsg, expectedContainerType.ToString(), containerType.ToString());
                Logger.LogError(GetType().FullName + " (Common Graphic Container): " + Msg);
            }

            this.m_useParentFont = r.ReadBoolean();
            if (this.m_font != null) {
                this.m_font.Dispose();
            }
            if (!this.m_useParentFont) {
                this.m_font = new aaFont();
                this.m_font.Load(r, graphicVersion);
            }
            r.ReadInt32();  //Used to be "ScaleForResolution", but taken out with v100.
            this.m_lastUsedId = r.ReadUInt32();
            this.m_multiplePopupsAllowed = r.ReadBoolean();

            bool tmpBool = r.ReadBoolean();
            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.Dispose();
                this.m_graphicAttributeManager = null;
            }
            if (tmpBool) {
                this.m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                this.m_graphicAttributeManager.ScopeContainer = this;
                this.m_graphicAttributeManager.Load(r, graphicVersion, this.GetCompiledBinaries());
                this.UpdateGraphicAttributeProperties();
            }

            // load runtime property manager info
            if (m_runtimePropertyManager != null) {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            tmpBool = r.ReadBoolean();
            if (tmpBool) {
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

            this.LoadChildElements(r, graphicVersion);

            // child element references to resolve for bindings
            int referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferences.Add(r.ReadString());
            }

            // link used in CP only to resolve
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferencesUsedInCPOnly.Add(r.ReadString());
            }

            // child element references to resolve for visual connections
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeVisualElementReferences.Add(r.ReadString());
            }

            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
        }
        private void LoadVersion129(BinaryReader r, uint graphicVersion) {
            aaContainerType containerType = (aaContainerType)r.ReadByte();
            aaContainerType expectedContainerType = (this is aaDisplayGraphicContainer) ? aaContainerType.Display : aaContainerType.Symbol;
            if (containerType != expectedContainerType) {
                string Msg = string.Format(InvalidGraphicFormatErrorMsg, expectedContainerType.ToString(), containerType.ToString());
                Logger.LogError(GetType().FullName + " (Common Graphic Container): " + Msg);
            }

            this.m_useParentFont = r.ReadBoolean();
            if (this.m_font != null) {
                this.m_font.Dispose();
            }
            if (!this.m_useParentFont) {
                this.m_font = new aaFont();
                this.m_font.Load(r, graphicVersion);
            }
            r.ReadInt32();  //Used to be "ScaleForResolution", but taken out with v100.
            this.m_lastUsedId = r.ReadUInt32();
            this.m_multiplePopupsAllowed = r.ReadBoolean();

            bool tmpBool = r.ReadBoolean();
            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.Dispose();
                this.m_graphicAttributeManager = null;
            }
            if (tmpBool) {
                this.m_graphicAttributeManager = new aaGraphicAttributeManager(this);
                this.m_graphicAttributeManager.ScopeContainer = this;
                this.m_graphicAttributeManager.Load(r, graphicVersion, this.GetCompiledBinaries());
                this.UpdateGraphicAttributeProperties();
            }

            // load runtime property manager info
            if (m_runtimePropertyManager != null) {
                m_runtimePropertyManager.Dispose();
                m_runtimePropertyManager = null;
            }
            tmpBool = r.ReadBoolean();
            if (tmpBool) {
                m_runtimePropertyManager = new aaRuntimePropertyManager(this);
                m_runtimePropertyManager.Load(r, graphicVersion);
            }

            this.LoadChildElements(r, graphicVersion);

            // child element references to resolve for bindings
            int referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferences.Add(r.ReadString());
            }

            // link used in CP only to resolve
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeReferencesUsedInCPOnly.Add(r.ReadString());
            }

            // child element references to resolve for visual connections
            referenceCount = r.ReadInt32();
            for (int index = 0; index < referenceCount; index++) {
                m_relativeVisualElementReferences.Add(r.ReadString());
            }

            // Setting bool moved from aaCodeGenerator.
            m_bCheckCpNumicScopeName = r.ReadBoolean();

            if (this.m_graphicAttributeManager != null) {
                this.m_graphicAttributeManager.RegisterGraphicAttribute(this);
            }
        }
        #endregion Methods
    }
}
