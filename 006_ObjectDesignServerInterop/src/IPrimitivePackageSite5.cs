/*
 * Declares a COM interface, extending IPrimitivePackageSite4, through which managed code calls
 * into a native host object to query and edit primitives, their attributes and related objects.
 * Every member is bound by vtable slot rather than by name, so a call goes straight to the native
 * entry at the same position, and the interop marshaler converts its arguments according to each
 * MarshalAs setting. Because no member sets PreserveSig, a failing HRESULT surfaces as an
 * exception. Many members also report an operation-level outcome through a status enum and a BSTR
 * message. Attribute reads and writes go through an AttributeHandle, which GetAttributeHandle
 * returns and GetAttribute, SetAttribute and GetOwnershipInfoForAttributes take.
 */
using System;
using System.Runtime.InteropServices;

namespace ObjectDesignServerInterop {
    
    
    /// <summary>
    /// ComImport with this GUID makes a cast to this interface a QueryInterface call for that
    /// identifier on the underlying COM object, and InterfaceIsIUnknown means there is no IDispatch
    /// fallback. Declaration order must match the native layout exactly: inserting, removing or
    /// reordering a member shifts every later call onto the wrong native function.
    /// SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack walk on each call.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7DAB37E4-98BB-4EE1-9B97-86482C757C37")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [System.Runtime.InteropServices.ComConversionLossAttribute()]
    public interface IPrimitivePackageSite5 : IPrimitivePackageSite4 {
        
        /// <summary>
        /// The MxValue is passed in as an interface pointer, and the method has no out or return
        /// channel, so the caller must supply the value object and any result can only arrive
        /// through that object. The handle is passed by reference but marked as input only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetAttribute(
                    [System.Runtime.InteropServices.In] ref AttributeHandle pRefHandle, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue pMxValue);
        
        /// <summary>
        /// Has the same parameter list as GetAttribute, so one AttributeHandle can serve both a
        /// read and a write of the same attribute. A failing HRESULT is raised as an exception, so
        /// a caller that must tolerate a rejected write has to catch it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetAttribute(
                    [System.Runtime.InteropServices.In] ref AttributeHandle pRefHandle, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue pMxValue);
        
        /// <summary>
        /// primitiveId is a 16-bit signed value, as is every primitive id in this interface, so
        /// only ids from -32768 to 32767 can be expressed. The returned interface pointer is
        /// wrapped for managed use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        IPrimitiveShape GetPrimitiveShape(short primitiveId);
        
        /// <summary>
        /// The children come back as a bare IUnknown typed as object. The caller must cast it to
        /// the interface it expects, which performs a QueryInterface and throws
        /// InvalidCastException if the object does not support it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ChildPrimitives(
                    short parentPrimitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object pVal);
        
        /// <summary>
        /// Uses the same out convention as ChildPrimitives: an untyped IUnknown that must be cast
        /// before use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ChildVirtualPrimitives(
                    short parentPrimitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object pVal);
        
        /// <summary>
        /// Both names are marshaled as temporary null-terminated UTF-16 buffers that live only for
        /// the call. The outcome comes back in peStatus and pbstrStatusMsg, and the marshaler
        /// converts the BSTR message to a managed string and frees the native copy. Unlike
        /// AddPrimitiveToPrimitive, it takes no parent id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddPrimitive(
                    short virtualPrimitiveID, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, 
                    out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Same as AddPrimitive plus a leading parentPrimitiveId. CanAddPrimitive takes exactly
        /// this input list, so the same arguments can be checked there first and then committed
        /// here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddPrimitiveToPrimitive(
                    short parentPrimitiveId, 
                    short virtualPrimitiveID, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, 
                    out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// The operation result comes back through peStatus and pbstrStatusMsg, while a failing
        /// HRESULT throws instead. A caller therefore has to handle both the exception path and the
        /// returned status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeletePrimitive(
                    short primitiveId, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Takes both an internal and an external name, whereas CanRenamePrimitive takes only a new
        /// external name. A pre-check there therefore does not involve the internal name passed
        /// here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RenamePrimitive(
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// The lock flag comes back as a separate output, next to the same peStatus and message
        /// pair that the editing methods use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void IsPrimitiveLocked(
                    short primitiveId, out bool pIsLocked, out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Takes the same inputs as AddPrimitiveToPrimitive but returns no new id, only the status
        /// pair. This lets a caller test an add before performing it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CanAddPrimitive(
                    short parentPrimitiveId, 
                    short virtualPrimitiveID, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Only the new external name is passed, and the target is chosen by primitiveId.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CanRenamePrimitive(
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// The AttributeHandle is the method's return value, taken from the retval slot of the
        /// native signature, and the full name goes in as a UTF-16 pointer. Unlike
        /// GetAttributeHandleEx, it has no status message output.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        AttributeHandle GetAttributeHandle([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string attributeFullName);
        
        /// <summary>
        /// Has the same signature as GetAttributeHandle: it takes a full attribute name as a UTF-16
        /// pointer and returns a handle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        AttributeHandle GetAllCategoryAttributeHandle([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string attributeFullName);
        
        /// <summary>
        /// The text is marshaled as a UTF-16 buffer that is valid only for the duration of the
        /// call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddErrorMessage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string errorMessage);
        
        /// <summary>
        /// Uses the same marshaling as AddErrorMessage, with a single UTF-16 string argument and no
        /// output.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddWarningMessage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string warningMessage);
        
        /// <summary>
        /// A single AttributeInfo is passed by reference as input only, and the new attribute id
        /// comes back as a 16-bit value. AddDynamicAttributes is the batch form that takes a count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddAttribute(short primitiveId, [System.Runtime.InteropServices.In] ref AttributeInfo pAttributeInfo, out short pAttributeId);
        
        /// <summary>
        /// Identifies the attribute by a BSTR name rather than by the id that AddAttribute returns.
        /// It has no status output, so a failing HRESULT is raised as an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteAttribute(
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string AttribtueName);
        
        /// <summary>
        /// Returns an untyped IUnknown wrapped as object. Casting it to the interface the caller
        /// needs triggers QueryInterface.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
        object GetGalaxy();
        
        /// <summary>
        /// Takes no primitive id, so the answer depends only on the site object the call is made
        /// on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short GetParentPrimitiveId();
        
        /// <summary>
        /// The info struct is passed by value. GetPrimitivesExecutionOrder reads one back through
        /// an out parameter for a primitive id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetPrimitivesExecutionOrder(short sPrimitiveId, PrimitiveExecutionOrderInfo executionOrderInfo);
        
        /// <summary>
        /// Yields a single PrimitiveExecutionOrderInfo, whereas GetPrimitivesExecutionOrderCS
        /// returns an array of them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetPrimitivesExecutionOrder(short sPrimitiveId, out PrimitiveExecutionOrderInfo pExecutionOrderInfo);
        
        /// <summary>
        /// The input is passed as a reference to its first AttributeInfo together with sCount. The
        /// overall outcome comes back in peResultCode, pbstrReason and psCount. The per-attribute
        /// result parameter is a plain IntPtr that the marshaler does not convert.
        /// AddDynamicAttributesEx and AddDynamicAttributesExCS are the AttributeInfoEx
        /// counterparts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddDynamicAttributes(
                    bool vbNoErrorChecking, 
                    short primitiveId, 
                    short sCount, 
                    [System.Runtime.InteropServices.In] ref AttributeInfo pAttributeInfoArray, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, 
                    out short psCount, 
                    [System.Runtime.InteropServices.Out] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Follows the calling pattern of AddDynamicAttributes, but the input is a reference to the
        /// first of sCount attribute ids. DeleteDynamicAttributesByNames does the same job keyed by
        /// names instead of ids.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributes(
                    bool vbNoErrorChecking, 
                    short primitiveId, 
                    short sCount, 
                    [System.Runtime.InteropServices.In] ref short pAttributeIdArray, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, 
                    out short psCount, 
                    [System.Runtime.InteropServices.Out] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// The names are marshaled as an array of BSTRs, laid out one after another in memory the
        /// way the host expects; sCount tells the host how many to read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributesByNames(
                    bool vbNoErrorChecking, 
                    short primitiveId, 
                    short sCount, 
                    [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, 
                    out short psCount, 
                    [System.Runtime.InteropServices.Out] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Renames one attribute by name. Unlike the batch methods, it has no count and no
        /// per-attribute results, only the result code and reason.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RenameDynamicAttribute(
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAttributeName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAttributeNewName, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason);
        
        /// <summary>
        /// The version arrives through an out short rather than as a return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetPrimitiveMajorVersion(short sPrimitiveId, out short psMajorVersion);
        
        /// <summary>
        /// Selects an attribute by namespaceId, object name and attribute name instead of by
        /// handle. As in GetAttribute, there is no value output, so the value can only go through
        /// the caller-supplied MxValue. The outcome code comes back separately in result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetObjectAttribute(
                    Namespace namespaceId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string objectName, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string attributeName, 
                    EATTRIBUTEPROPERTY property, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue value, 
                    out GetObjectAttributeResultCode result);
        
        /// <summary>
        /// Count comes back as an out int. The object info parameter is a raw IntPtr that is passed
        /// through unconverted, so interpreting it is left to the caller's own pointer code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ListObjectInfoByCategory(ECATEGORY category, QueryObjectNameInfoTypes type, out int Count, [System.Runtime.InteropServices.Out] System.IntPtr ObjectNameInfo);

        /// <summary>
        /// The security access object comes back as an untyped IUnknown and must be cast to its
        /// interface before use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetSecurityAccessForPackage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object securityAccess);
        
        /// <summary>
        /// The GUID is returned as a string converted from a BSTR, not as System.Guid, so callers
        /// parse it themselves if they need a Guid value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetCategoryPackageGUID();
        
        /// <summary>
        /// The path is returned as a managed string converted from a BSTR, and the marshaler frees
        /// the native copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetFileStoragePath();
        
        /// <summary>
        /// Takes the file name as a BSTR and returns the answer directly as the method's return
        /// value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool DoesFileExistInFileObjectStorage([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// Unlike GetAttributeHandle, the handle is passed by reference and filled in, and a status
        /// message comes back as a BSTR. The attribute name goes in as a UTF-16 pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetAttributeHandleEx(
                    ERELATIVEPRIMITIVETYPE ERELATIVEPRIMITIVETYPE, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string attributeName, 
                    ref AttributeHandle pAttributeHandle, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Returns a System.Array whose element type is decided by the native array at run time, so
        /// callers cast its elements accordingly. It uses the same status pair as the primitive
        /// editing methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetPrimitiveAttributeIds(
                    short primitiveId, 
                    E_CONFIG_PRIMITIVE_ATTRIBUTE_SCOPE eAttributesScope, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Returns an array rather than a single id, so a lookup by internal name can yield any
        /// number of entries, including none. The status pair reports the outcome.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        System.Array GetPrimitiveIdByInternalNameEx(
                    ERELATIVEPRIMITIVETYPE ERELATIVEPRIMITIVETYPE, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrimitiveName, 
                    out EPRIMITIVEOPSTATUS peStatus, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// Same as AddDynamicAttributes, but each entry is an AttributeInfoEx. The input is again a
        /// reference to the first of sCount entries, and the result parameter is an unconverted
        /// IntPtr.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddDynamicAttributesEx(
                    bool vbNoErrorChecking, 
                    short primitiveId, 
                    short sCount, 
                    [System.Runtime.InteropServices.In] ref AttributeInfoEx pAttributeInfoArray, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, 
                    out short psCount, 
                    [System.Runtime.InteropServices.Out] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// The handles go in as a SafeArray of AttributeHandle records, so the managed array must
        /// hold AttributeHandle elements to match the declared record type. The ownership answers
        /// come back as another array whose element type is decided at run time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetOwnershipInfoForAttributes(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeHandle))] System.Array pAttributeHandles, 
                    out System.Array pOwnedORinherited);
        
        /// <summary>
        /// SafeArray form of AddDynamicAttributesEx. The array carries its own length, so there is
        /// no sCount or psCount. The per-attribute results come back as a converted SafeArray of
        /// AttributeOperationResult records instead of a raw pointer. The input array must hold
        /// AttributeInfoEx elements.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddDynamicAttributesExCS(
                    bool vbNoErrorChecking, 
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeInfoEx))] System.Array pAttributeInfoArray, 
                    out eAttributeOperationResultCode peResultCode, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeOperationResult))] out System.Array ppAttributeOperationResultArray);

        /// <summary>
        /// Takes no arguments and returns the context directly rather than through an out
        /// parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        ObjectContext GetObjectContext();

        /// <summary>
        /// This method determine if a primitive is has been marked as a "dynamic" primitive or not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool IsDynamicPrimitive(short primitiveId);
        
        /// <summary>
        /// Unlike GetPrimitivesExecutionOrder, which yields one PrimitiveExecutionOrderInfo, this
        /// returns a SafeArray of those records through an out parameter plus a bool. The bool is
        /// the native retval, separate from the HRESULT that raises exceptions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool GetPrimitivesExecutionOrderCS(
                    short primitiveId, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(PrimitiveExecutionOrderInfo))] out System.Array pExecutionOrderInfo);
    }
}
