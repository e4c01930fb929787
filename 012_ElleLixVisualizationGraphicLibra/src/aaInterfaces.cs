using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.Remoting.Lifetime;
using System.ComponentModel;

using ElleLix.Scripting;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibrary.Common;
using ElleLix.Visualization.GraphicLibraryInternal;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Interface for writing and reading from an xml node.  classes that implement this interface will save
    /// and restore themselves from a .Net Xml write statement
    /// </summary Remark >
    /// This interface implementation should use the common location of a binary file so that platforms
    /// (JGraphic) and nAB outputs all of the Save(BinaryWriter w) Load(BinaryReader r) routines into the same 
    /// location
    ///</remarks>
    /// the reader object that is passed in is formatted according to the latest class version number
    /// </summary>
    public interface IaaSerializable
    {
        /// <summary>
        /// Writes the classes binary output.  This function needs to be parsed by the ReadBinaryFile() to make
        /// sure it can restore the object
        /// </summary>
        /// <param name="w">The binary writer that is storing the output.  Writes in little
        /// endian format</param>
        void Save(BinaryWriter w);

        /// <summary>
        /// Latest version of Load.  Each class can implement as they need to.  It is assumed that since this routine
        /// is here that the file format will not match the GI format.  If the code is equivalent between nAB and GI, 
        /// it should also be put into the LoadLatestVersion return (LoadLatestVersion useed to perform the unknown file 
        /// format action)
        /// </summary>
        /// <param name="r">BinaryReader object associated with the binary file.  Binary writer 
        /// writes out in little endian</param>
        /// <param name="graphicVersion">Version number of the graphic that is parsing this animation</param>
        void Load(BinaryReader r, uint graphicVersion);     
    }

    /// <summary>
    /// Converts a value to SupportedType; callers get the result back as object and have to cast
    /// it.
    /// </summary>
    interface IaaTypeConversion
    {
        Type SupportedType { get; }
        object Convert(object objValue);
    }

    #region Editor Related Interfaces
    /// <summary>
    /// The int properties cannot carry a fractional position or size, while Location, Size, SetSize
    /// and SetLocation work in floats.
    /// </summary>
    public interface IRectangularShape
    {
        int Y{get; set;}
        int X { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        PointF Location { get; set; }
        SizeF Size { get; set; }
        void SetSize(float width, float height);
        void SetLocation(float left, float top);
    }

    public interface ILineShape
    {
        PointF Start { get; set; }
        PointF End { get; set; }

        void SetStartPoint(PointF startPoint);
        void SetEndPoint(PointF endPoint);
        void UpdateSquareBounds(bool heightChange);

        /// <summary>
        /// Sets both ends in one call instead of two separate point changes.
        /// </summary>
        void SetStartEndPoints(PointF startPoint, PointF endPoint);
    }

    /// <summary>
    /// Point indices run from 0 to PointCount - 1.
    /// </summary>
    public interface IControlPointShape
    {
        int PointCount { get; }
        PointF[] ControlPoints { get; set; }
        int MinimumControlPoints { get; }
        void ClearPoints();
        int AddPoint(PointF point);
        void DeletePoint(int index);
        void InsertPoint(int index, PointF point);
        void SetPoint(int index, PointF point);
        PointF GetPoint(int index);
        bool LineHitTest(PointF point);
    }

    /// <summary>
    /// Element that takes part in anchor and dock layout
    /// </summary>
    public interface IArrangedElement
    {
        /// <summary>
        /// Bounds come in two forms: aaRectangleStruct for Bounds, DisplayRectangle and SetBounds,
        /// int-based Rectangle for OriginalBounds and TrySetBounds.
        /// </summary>
        Size GetPreferredSize(Size proposedSize);
        /// <summary>
        /// The BoundsSpecified flags say which of the location and size parts of bounds are to be
        /// applied.
        /// </summary>
        void SetBounds(aaRectangleStruct bounds, BoundsSpecified specified);
        aaRectangleStruct Bounds { get; }
        Rectangle OriginalBounds { get; }
        bool ParticipatesInLayout { get; }
        List<IArrangedElement> Children { get; }
        DockStyle Dock { get; }
        AnchorStyles Anchor { get; }
        float[] AnchoredPixelsDistances { get; }
        aaRectangleStruct DisplayRectangle { get; }
        bool SupressAnchorLayout { get; }
        bool AutoSize { get; }
        AutoSizeMode AutoSizeMode { get; }
        Rectangle TrySetBounds(Rectangle NewRect);
    }

    #endregion
    

    #region aaGraphicLib Interfaces
    /// <summary>
    /// This interface is meant to allow the wrapping container class aaGraphicContainer
    /// on the GraphicLibrary side to call back into the hosting window
    /// </summary>
    public interface IGraphicContainerHost
    {
        /// <summary>
        /// This callback method provides the stream to load graphics for embedded resolution. Return null stream if nothing must be loaded, for this reference.
        /// </summary>
        /// <param name="visualElementReference">The visualelement details for accessing the stream</param>
        /// <param name="embeddedVisualElementReferences">List of elements related to this graphic.</param>
        /// <param name="symbolInfo">Returns back specific information about where the symbol was located.  See aaSymbolInfo class
        /// for more information.</param>
        /// <returns></returns>
        Stream GetGraphic(aaVisualElementReference visualElementReference, out aaVisualElementReference[] embeddedVisualElementReferences, out aaSymbolInfo symbolInfo);

        /// <summary>
        /// This callback method is used to locate a display in the galaxy database (or on protapm) and return the IDiplayHolder object contained for that display. General 
        /// usage of this method is to locate a display based upon a name match INCLUDING any host contained
        /// </summary>
        /// <param name="displayName">displayName or uncontained fileName of a graphic druing development with any @host</param>
        /// <param name="displayHolder">An IDisplayHolder object that is to be completed by the host callback</param>
        /// <returns>true if display is found and populated, false otherwise</returns>
        bool FindDisplayHolder(string displayName, out aaDisplayHolder displayHolder);

        /// <summary>
        /// This callback method is used to determine the clientcontrol information that is to be applied for the provided
        /// visual element reference. 
        /// </summary>
        /// <param name="visualElementReference">visual element reference to find the host and client control information for</param>
        /// <param name="clientControlAssembly">the locator information for the host (if found) or its current visual element reference value if not found</param>
        /// <param name="clientControlType">Indicates what type of client control is to be loaded for the host, typically the same as clientControlAssemlby</param>
        /// <param name="clientControlVendor">Indicates the vendor that a specific client control type is to be loaded for this host. Typically the same as clientControlType</param>
        /// <returns>true if found, false otherwise </returns>
        bool GetClientControl(aaVisualElementReference visualElementReference, out string clientControlAssembly, out string clientControlType, out string clientControlVendor);

        /// <summary>
        /// This callback method is used to retrieve a byte[] containing the complete IStream transfer image for a given visualelement reference
        /// if it is found to exist.
        /// </summary>
        /// <param name="visualElementReference"></param>
        /// <returns></returns>
        byte[] GetThumbnail(aaVisualElementReference visualElementReference);

        /// <summary>
        /// This callback method can be used to determine if the requested symbol using the requested symbol name will cause a circular embed reference within the current hierarchy
        /// </summary>
        /// <param name="visualElement1ContextObject">context object that the first visual element exists in</param>
        /// <param name="visualElement1">First constructed symbol reference</param>
        /// <param name="visualElement2ContextObject">context object that the second visual element exists in</param>
        /// <param name="visualElement2">Second constructed symbol reference</param>
        /// <param name="message">Receives a message indicating the nature of the circular reference</param>
        /// <returns>true if a circular reference would be created, false otherwise</returns>
        bool WillEmbedCauseCircularReference(string visualElement1ContextObject, string visualElement1, string visualElement2ContextObject, string visualElement2, out string message);

        /// <summary>
        /// This callback method is used to request the host to display a popup. This is required because only the host knows what it can/can't do with popups (runtime versus test)
        /// </summary>
        /// <param name="sPopupName">infomration about the popup to show, including the popup name (symbol, display, or URL)</param>
        /// <returns>Returns true if the popup window is successfully showed, false otherwise</returns>
        /// <remarks>
        /// See the popup documentation (individual element documentation and initializeGraph documentation) so that the host knows
        /// what to display - a graphic file, an http file, etc..
        /// </remarks>
        bool RequestShowPopup(aaShowPopupInfo sPopupName);

		/// <summary>
		/// This callback method is used to retrieve the quality status information.
		/// </summary>
		/// <returns>A reference to the aaQualityStatusInfoReader</returns>
		IaaQualityStatusInfoReader GetQualityStatusInfoReader();

		/// <summary>
		/// This property returns the interface for host services
		/// </summary>
		/// <returns>A reference to the interface implementing IaaServices</returns>
		IaaServices Services { get; }
    }

    /// <summary>
    /// Adds PurgeSymbols to the host interface; a host may implement only the base interface, so
    /// callers test for this one before calling it.
    /// </summary>
    public interface IGraphicContainerHost2 : IGraphicContainerHost
    {
        void PurgeSymbols();
    }

	/// <summary>
	/// Receives the popup info once the popup window has closed.
	/// </summary>
	public interface IPopupStatusCallback
	{
		void OnPopupClosed(aaShowPopupInfo popupInfo);
	}

	/// <summary>
	/// Class to represent a container holding other displays
	/// </summary>
	public interface IGraphicContainerClient
	{
		/// <summary>
		/// Method that will be called to show popup windows
		/// </summary>
		/// <returns>
		/// Boolean indicating if the popup has been shown successfully
		/// </returns>
		bool ShowPopup(IWin32Window owningWindow, aaShowPopupInfo popupInfo);
	}

    /// <summary>
    /// Interface implemented by objects that need to be input into JRT in order to have
    /// their image rendered.
    /// </summary>
    /// <remarks>
    /// Classes that implement the aaIReadyableToRegister class can have their image
    /// rendered to the display/window.  The entire hierarchy for rendering to the window
    /// is owned by the aaGraphicContianer (whereby the object that implements the 
    /// aaIReadyableToRegister class is contained) so while the aaGraphicContainer is owned
    /// by JRT, the allocation for the remaining objects that go into the pipeline process
    /// through the aaGraphicContainer itself.  This alleviates the caller from having to
    /// allocate every new object that could possibly be used by the object through allocation
    /// of something like an aaGraphic.  Use of the aaGraphicContainer for an object is 
    /// appropriate since its purpose is to be a shared resource for one or more aaGraphic
    /// objects. Objects that implement this interface should use AddRef/Release style reference counting when contained in the container without using the standard RCW
    /// </remarks>
    public interface aaIReadyableToRegister
    {
        /// <summary>
        /// This method provides the output of the object to be registered for rendering to
        /// the window/display
        /// </summary>
        /// <param name="graphicFramework">aaGraphicManager object so that graphic primitives
        /// and parameters can be brought into the flow</param>
        void OutputRegistered(aaGraphicManager graphicFramework);

		/// <summary>
		/// Provides the input before the userinput rectangles are resolved.
		/// </summary>
		/// <param name="graphicFramework"></param>
		void InputPrimer(aaGraphicManager graphicFramework);
        /// <summary>
        /// Provides the input for the registered graphic element for rendering. May be called multiple times based upon user interaction
        /// </summary>
        /// <param name="graphicFramework">aaGraphicManager object that contains calls into 
        /// the enginee for general graphics and for device context operations for ActiveX /vs/ .Net</param>
        /// <param name="drawParent">aaGraphicContainer for the object, provides extension mthods for finding and using children graphics for nested drawing</param>
        void InputRegistered(aaGraphicManager graphicFramework, aaGraphicContainer parentContainer);
    }

    /// <summary>
    /// This interface is implemented by all the RuntimeContainers (WindowRuntime, StatusRuntime)
    /// </summary>
    /// <remarks>
    /// All callbacks from container/JRT available to runtime after getting the container into
    /// runtime mode can be declared here - for instance workstation and platform specific events
    /// or calls that get expanded against the ClientApplicationInterface at that time must some
    /// </remarks>
    public interface IRuntimeContainerHost
    {
        /// <summary>
        /// Stating that the client must invalidate the rectangle with the parameters provided 
        /// so that something can be drawn again
        /// </summary>
        /// <param name="p_rectangle">an aaRectangleStruct object that has the data necessary to 
        /// determine what needs to be invalidated</param>
        void InvalidateRect(ref aaRectangleStruct p_rectangle);

        /// <summary>
        /// This is used to cover the newer call for Transparent window invalidate region. If the 
        /// host does not implement this, it is safe to assume nothing.
        /// </summary>
        /// <param name="hRegion"></param>
        void InvalidateRegion(IntPtr hRegion);


        /// <summary>
        /// This provides the hosting application access to the quality status information.
        /// </summary>
        string QualityStatusInfoXML { get; }
        
    }

    /// <summary>
    /// Interface implemented by a host application that is managing a runtime container.   These methods are utilized when user input is to produce
    /// a modal prompt for instance
    /// </summary>
    public interface IRuntimeContainerHostUI
    {
        /// <summary>
        /// This callback method can be used to determine if the provided tag writer object can write a user input
        /// value that is being requested via UI, withut prompting for an account/password. This is important because while runtime, a shared user
        /// in the UI may be the current account applied whereas in design mode we never want to postpone operations by requiring a prompt
        /// for every Input statement
        /// </summary>
        /// <param name="tagname">tagname that is being used for user input</param>
        /// <param name="attemptedvalue">value provided by the user, which will be used for determining if the tag can be written immediately when the call is returned wiht true - otherwise it will be stored for later processing</param>
        /// <returns>true indicating the user could still be prompted if desired, false otherwise</returns>
        bool VerifyCurrentUser(string tagname, string attemptedvalue);

        /// <summary>
        /// This UI callback method will prompt the user for a new account/password combination for the tag to write
        /// the user input value.   Typically this method can just use the SecurityClientAccessControl object hosted by the component
        /// </summary>
        /// <param name="tagname">tagname that is being used for user input</param>
        /// <param name="attemptedvalue">value provided by the user, which will be used for determining if the tag can be written immediately when the call is returned wiht true - otherwise it will be stored for later processing</param>
        /// <param name="verifiedUserID">production user ID</param>
        /// <returns>true indicating the user entered an account correctly and we can write immediately. Otherwise the tag has been recorded for write once validated by user account accepted/password</returns>
        bool ValidateCurrentUser(string tagname, string attemptedvalue, out Guid verifiedUserID);
    }
    /// <summary>
    /// Z-order operations on a window-handled primitive; SetAtIndex places it at an explicit
    /// position instead of moving it one step.
    /// </summary>
    public interface IWindowHandledPrimtive
    {
        void SetAtIndex(int index);
        void SendBackward();
        void BringForward();
        void BringToFront();
        void MoveToBack();
    };

    /// <summary>
    /// Interface implemented by certain primitives to allow the host/client
    /// control to add behavior during initialization on these primitives.  For
    /// instance, when the symbol is contained in an aaControl/ActiveX, the
    /// ability to have a mouse down share with other elements is in the symbol.
    /// 
    /// When the symbol is contained in a Window (wpf or .net) he same requirement
    /// exists but the symbol (contained) has no knowledge of the container
    /// </summary>
    public interface IContainerAddRemove
    {
        void AddBehavior();
        void RemoveBehavior();
    }

    /// <summary>
    /// Interface used to qualify the ability for an object to store localized
    /// string values
    /// </summary>
    public interface ILocaleItemMultiValue
    {
        /// <summary>
        /// Check if a particular locale item has an associated font (eg. tooltip has associated caption font)
        /// </summary>
        bool HasAssociatedFont(string key);
    }

    /// <summary>
    /// Provider interface for supplying dynamic properties to the graphic design time environment.
    /// </summary>
    public interface IPropertyValueProvider
    {
        /// <summary>
        /// Returns the value of a specified property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Property value.</returns>
        object GetValue(string propertyName);

        /// <summary>
        /// Sets the value of specified property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="value">Property value.</param>
        void SetValue(string propertyName, object value);

        /// <summary>
        /// Resets the value of specified property.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        void ResetValue(string propertyName);
    }

    /// <summary>
    /// Callback for data changes of local data sources
    /// </summary>
    public interface ILocalDataChangeCallback
    {
        /// <summary>
        /// OnDataChange passes only the data source id; SendDataChange also carries the value,
        /// quality, status and a description passed by reference.
        /// </summary>
        void OnDataChange(int dataSourceID);
        void SendDataChange(int dataSourceID, aaData p_Value, aaQuality p_quality, aaDataStatus p_mxStatus, ref string p_description);
    }

    #endregion

    /// <summary>
    /// Interface for importing InTouch windows and smart symbols
    /// </summary>
    public interface IInTouchImport
    {
        bool ImportInTouchWindow(aaGraphicContainer graphicContainer, string strFileName);

        bool ImportInTouchSmartSymbol(aaGraphicContainer rootContainer, string strFileName, ArrayList localizedXmlDocList, 
                                      List<aaPhraseItem> phraseItemList, SortedList sList);

    }

	/// <summary>
	/// This interface will be implemented by classes that implement a subscription manager.  This is used
	/// by the aaExpression class to register itself on a data subscription without knowing the type of class
	/// </summary>
	internal interface ISubscriberClient
	{
		/// <summary>
		/// Place the reference we have for the actualregistered element to initialze to null since we can not
		/// provide ourselves on 
		/// </summary>
		/// <param name="p_aaExpression">The subscription manager class will call us back with data 
		/// notifications, may change the quality and status and retrieve a string value, but this is
		/// not supported at this time (i.e. the server object will call when a value changes for
		/// any objects subscribed to it at this time)</param>
		void Register(ref aaExpression p_aaExpression);

		/// <summary>
		/// Unregister ourselves from future callbacks
		/// </summary>
		/// <param name="p_aaExpression">casted interface to the aaExpression class that is currently
		/// registered</param>
		/// <returns></returns>
		void Unregister(ref aaExpression p_aaExpression);
	}


    /// <summary>
    /// This interface provides the abstraction so that elements can be grouped into text and non-text
    /// </summary>
    public interface ITextElement
    {
        /// <summary>
        /// Type of this element
        /// </summary>
        aaGraphicElementType Type{get;}
        /// <summary>
        /// Text associated with this element
        /// </summary>
        string Text { get; set; }
        /// <summary>
        /// Indicates if the text value for this element has changed
        /// </summary>
        bool IsTextValueChanged { get; set; }
        /// <summary>
        /// Hierarchical element id for this primitive
        /// </summary>
        /// <returns></returns>
        string HierarchicalElementIDFromTopMostSymbol { get; }
    }

    /// <summary>
    /// Interface used to qualify the ability for an object to store font
    /// string values
    /// </summary>
    public interface IFontElement
    {
        bool UseParentFont { get; set; }
        aaFont Font { get; set; }
    };

    /// <summary>
    /// Evaluate refreshes the cached value that Apply then uses, so Evaluate runs before Apply for
    /// the same change.
    /// </summary>
    interface IExpressionDataChange
    {
        /// <summary>
        /// Contains the new evaluated value returned by the scripting expression object
        /// </summary>
        aaDataValueUpdateStatus OnDataChangeValue(ref int p_dataSourceID,
                                                  ref aaData p_Value,
                                                  ref aaQuality p_quality,
                                                  ref aaDataStatus p_mxStatus,
                                                  ref string p_description);
        /// <summary>
        /// Update the cached copy of the value so that this returns the correct answer
        /// </summary>
        aaDataValueUpdateStatus Evaluate();
        void Apply();
    }

    /// <summary>
    /// Internal interface that allows quick access to animations that flags shapes jhat get this
    /// animation.  Also used by nAB to mark elements as localizable/not by the user
    /// </summary>
    internal interface ILocaleItemList
    {
        /// <summary>
        /// This property returns the animation type this class manages
        /// </summary>
        aaAnimationType AnimationType
        {
            get;
        }

        /// <summary>
        /// This method gets the localize item string for the individual animation from the aaLocaleItemList class
        /// </summary>
        /// <remarks>
        /// We are passing out a bunch of strings that must be copied by one of two algorithms - this method is either passed
        /// a copy local to that object (for instance a size width animation) or it is passed in the output of
        /// a buffer (aaGraphicPrimitives) that exists above the hierarchy
        /// 
        /// The rule is simple - if aaInputList is null, this method is being passed a new set of data that can be
        /// stored local to this graphic for faster output of the strings - 
        /// </remarks>
        /// <param name="localeItems">the aaLocateItemSingleValueList we are going
        /// to add our localized items to</param>
        /// <param name="localItems">If null, indicates that the caller wants the method to
        /// create an aaLocaleItemSingleValueList() and maintain it locally</param>
        /// <returns></returns>
        void GetLocaleItems(aaLocaleItemSingleValueList localeItems);

        /// <summary>
        /// This method is implemented by all of the animations that use the LocaleItem 
        /// </summary>
        /// <remarks>
        /// Because this method is optimized to be streaming, the xmlWriter is in the state of having accepted
        /// an XmlWriter().WriteStartElement(<shape element name> - depending upon the current grandness being performed
        /// on the string describing the element (localizable only actually needs the Element name and not all of the
        /// collection of data.
        /// </remarks>
        /// <param name="writer">Streaming writer currently writing this locale item and any post strings operations writeFullEndElement etc...</param>
        /// <param name="bDeltaStrings"></param>
        /// <returns>count of the number of overriden strings - used for later file overview documentation</returns>
        /// <param name="visualElementName">name of the visual element (ex. Circle, Rectangle etc) we are looking into</param>
        /// <param name="visualElementId">dfinition id of the visual element currently being evaluated</param>
        /// <param name="strInternalVisualElementName">name of the containing visual element (if contained element is in a symbol)</param>
        /// <param name="nInternalVisualElementId">definition id of the containing visual element (if contained element is in a symbol)</param>
        int ExportLocalizedXML(XmlWriter writer, bool bDeltaStrings,string visualElementName, int visualElementId, 
            string strInternalVisualElementName, int nInternalVisualElementId);
        /// <summary>
        /// Number of locale items this object holds.
        /// </summary>
        int GetLocaleItemCount();

    }

    /// <summary>
    /// Provides runtime access to the properties of an element
    /// </summary>
    internal interface IaaRuntimePropertyProvider
    {
        /// <summary>
        /// Properties lists every runtime property; BrowseableProperties lists the ones offered for
        /// browsing.
        /// </summary>
        aaControlPropertyInfo[] Properties { get; }
        aaControlPropertyInfo[] BrowseableProperties { get; }
        aaControlPropertyInfo this[string name] { get; }
        object RootValue { get; }
        bool RegisterForPropertyChange(string name);
        void CheckForPropertyChanges();
        event PropertyChangedEventHandler PropertyValueChanged;
        /// <summary>
        /// preferredtype asks for the value in that data type.
        /// </summary>
        aaData GetPropertyValue(string name, aaDataType preferredtype);
        /// <summary>
        /// A false return means the value was not set.
        /// </summary>
        bool SetPropertyValue(string name, aaData value);
    }

    /// <summary>
    /// Both is In | Out, i.e. 0x3, so a Both value tests true for In and for Out.
    /// </summary>
    [FlagsAttribute]
    internal enum aaBindingDirection
    {
        None = 0x0,
        In = 0x1,
        Out = 0x2,
        Both = In | Out
    }

    /// <summary>
    /// Provides the event definition for events raised from within the graphic library.
    /// </summary>
    public delegate void aaGraphicContentChangedEvent(IaaVisualElementChangeNotification[] changeNotifications);
    public interface IGraphicChangeNotification
    {
        event aaGraphicContentChangedEvent OnGraphicContentChanged;
        /// <summary>
        /// Monitoring is started and stopped one element at a time.
        /// </summary>
        void StartMonitor(aaGraphicElement graphicElement);
        void StopMonitor(aaGraphicElement graphicElement);
        void ReloadPendingEmbeddedGraphics();
    }

}
