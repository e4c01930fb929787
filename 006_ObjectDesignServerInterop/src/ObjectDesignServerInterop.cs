/*
 * Declares managed views of four COM dual interfaces so that .NET code can call a primitive
 * package site and call into primitive runtime objects through the COM interop marshaler. None of
 * the methods has a body. Each is a runtime-supplied stub that marshals its arguments, calls the
 * matching native method on the underlying COM object, and throws an exception when that method
 * returns a failing HRESULT. The site interface identifies primitives by short ids and reports
 * per-operation outcomes through status and message out parameters. IPrimitiveRuntime3 repeats
 * IPrimitiveRuntime's methods ahead of its own addition.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The Guid is the interface id that QueryInterface is asked for when a COM object is cast to
    /// this type. The marshaler maps methods to vtable slots in declaration order, after the seven
    /// IUnknown and IDispatch slots of a dual interface. Reordering, inserting or removing a method
    /// here would send every later call to the wrong native function.
    /// </summary>
    [ComImport, Guid("E33C9819-A4DB-4969-AD01-BDEF4D8DC3FC"), SuppressUnmanagedCodeSecurity, InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IPrimitivePackageSite6 : IPrimitivePackageSite5
    {
        /// <summary>
        /// The MxValue reference is passed in only and the method returns void, so a value that is
        /// read can reach the caller only through state the callee sets on the passed MxValue
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetAttribute([In] ref AttributeHandle pRefHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetAttribute([In] ref AttributeHandle pRefHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper for
        /// IPrimitiveShape.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrimitiveShape GetPrimitiveShape([In] short primitiveId);
        /// <summary>
        /// The result arrives as a plain IUnknown wrapper, so the caller must cast it to a known
        /// interface, which triggers a QueryInterface, before using it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ChildPrimitives([In] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ChildVirtualPrimitives([In] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        /// <summary>
        /// Strings marked LPWStr are copied into temporary null-terminated UTF-16 buffers for the
        /// call only. The new id, the status and the BSTR message are all filled by the callee. The
        /// marshaler frees the returned BSTR once it has been copied into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddPrimitive([In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// Takes the same inputs as AddPrimitive, plus an explicit parent id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddPrimitiveToPrimitive([In] short parentPrimitiveId, [In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeletePrimitive([In] short primitiveId, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RenamePrimitive([In] short primitiveId, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void IsPrimitiveLocked([In] short primitiveId, out bool pIsLocked, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// Mirrors the inputs of AddPrimitiveToPrimitive but returns no new id, so its outcome is
        /// carried only in the status and message.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CanAddPrimitive([In] short parentPrimitiveId, [In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// Unlike RenamePrimitive, this takes only a new external name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CanRenamePrimitive([In] short primitiveId, [In, MarshalAs(UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// The AttributeHandle struct is returned by value, so the caller holds its own copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AttributeHandle GetAttributeHandle([In, MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        AttributeHandle GetAllCategoryAttributeHandle([In, MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddErrorMessage([In, MarshalAs(UnmanagedType.LPWStr)] string errorMessage);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddWarningMessage([In, MarshalAs(UnmanagedType.LPWStr)] string warningMessage);
        /// <summary>
        /// The AttributeInfo goes by reference and the new attribute's id comes back as a short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddAttribute([In] short primitiveId, [In] ref AttributeInfo pAttributeInfo, out short pAttributeId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeleteAttribute([In] short primitiveId, [In, MarshalAs(UnmanagedType.BStr)] string AttribtueName);
        /// <summary>
        /// Returns an untyped IUnknown wrapper that must be cast before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetGalaxy();
        /// <summary>
        /// This is the only primitive query that takes no id argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        short GetParentPrimitiveId();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetPrimitivesExecutionOrder([In] short sPrimitiveId, [In] PrimitiveExecutionOrderInfo executionOrderInfo);
        /// <summary>
        /// The single-struct form of the execution order query; GetPrimitivesExecutionOrderCS
        /// returns the same kind of data as a SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetPrimitivesExecutionOrder([In] short sPrimitiveId, out PrimitiveExecutionOrderInfo pExecutionOrderInfo);
        /// <summary>
        /// Only a pointer to one AttributeInfo is marshaled. sCount tells the callee how many
        /// entries to read. The result array pointer is an IntPtr passed by value, so results can
        /// come back only through memory that pointer addresses; the managed variable itself is not
        /// changed. psCount reports how many result entries there are.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddDynamicAttributes([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In] ref AttributeInfo pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] IntPtr ppAttributeOperationResultArray);
        /// <summary>
        /// The ids go as a reference to the first short, with sCount giving the length. The
        /// by-names variant that follows marshals a real string array instead, and its
        /// SizeParamIndex of 2 counts parameters from zero, which selects sCount.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeleteDynamicAttributes([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In] ref short pAttributeIdArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] IntPtr ppAttributeOperationResultArray);
        /// <summary>
        /// sCount BSTR names are read from the array, one after another.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeleteDynamicAttributesByNames([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] IntPtr ppAttributeOperationResultArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RenameDynamicAttribute([In] short primitiveId, [In, MarshalAs(UnmanagedType.BStr)] string bstrAttributeName, [In, MarshalAs(UnmanagedType.BStr)] string bstrAttributeNewName, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetPrimitiveMajorVersion([In] short sPrimitiveId, out short psMajorVersion);
        /// <summary>
        /// Follows the same fill-in pattern as GetAttribute: the value lands in the passed MxValue
        /// object, and only the result code is returned separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetObjectAttribute([In] Namespace namespaceId, [In, MarshalAs(UnmanagedType.BStr)] string objectName, [In, MarshalAs(UnmanagedType.BStr)] string attributeName, [In] EATTRIBUTEPROPERTY property, [In, MarshalAs(UnmanagedType.Interface)] MxValue value, out GetObjectAttributeResultCode result);
        /// <summary>
        /// The count comes back as an out int, but ObjectNameInfo is an IntPtr passed by value, so
        /// any entries are reachable only through the memory it points to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ListObjectInfoByCategory([In] ECATEGORY category, [In] QueryObjectNameInfoTypes type, out int Count, [Out] IntPtr ObjectNameInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetSecurityAccessForPackage([MarshalAs(UnmanagedType.IUnknown)] out object securityAccess);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCategoryPackageGUID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetFileStoragePath();
        /// <summary>
        /// A bool in a COM interface signature is marshaled by default as VARIANT_BOOL, so any
        /// nonzero native result reads as true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool DoesFileExistInFileObjectStorage([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        /// <summary>
        /// The handle is both In and Out, so the caller's handle is sent to the callee and the
        /// callee's changes are copied back into the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetAttributeHandleEx([In] ERELATIVEPRIMITIVETYPE ERELATIVEPRIMITIVETYPE, [In, MarshalAs(UnmanagedType.LPWStr)] string attributeName, [In, Out] ref AttributeHandle pAttributeHandle, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// A System.Array return is marshaled by default as a SAFEARRAY, whose element type is set
        /// by the callee.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        System.Array GetPrimitiveAttributeIds([In] short primitiveId, [In] E_CONFIG_PRIMITIVE_ATTRIBUTE_SCOPE eAttributesScope, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        System.Array GetPrimitiveIdByInternalNameEx([In] ERELATIVEPRIMITIVETYPE ERELATIVEPRIMITIVETYPE, [In, MarshalAs(UnmanagedType.BStr)] string bstrPrimitiveName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// This is the counted pointer form, and it carries the same array-passing limits as
        /// AddDynamicAttributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddDynamicAttributesEx([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In] ref AttributeInfoEx pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] IntPtr ppAttributeOperationResultArray);
        /// <summary>
        /// The handles go as a SAFEARRAY of AttributeHandle records. The output array uses default
        /// SAFEARRAY marshaling, with its element type chosen by the callee.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetOwnershipInfoForAttributes([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeHandle))] Array pAttributeHandles, out Array pOwnedORinherited);
        /// <summary>
        /// The safe-array counterpart of AddDynamicAttributesEx. The length travels inside each
        /// SAFEARRAY, so the sCount and psCount parameters are dropped and the results come back as
        /// a typed managed Array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddDynamicAttributesExCS([In] bool vbNoErrorChecking, [In] short primitiveId, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeInfoEx))] Array pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(AttributeOperationResult))] out Array ppAttributeOperationResultArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        ObjectContext GetObjectContext();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsDynamicPrimitive([In] short primitiveId);
        /// <summary>
        /// The records come back inside a SAFEARRAY, unlike the single out struct of
        /// GetPrimitivesExecutionOrder.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool GetPrimitivesExecutionOrderCS([In] short primitiveId, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(PrimitiveExecutionOrderInfo))] out Array pExecutionOrderInfo);
        /// <summary>
        /// Returns an untyped IUnknown wrapper that must be cast before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetAssociatedFileAccess();
    }

    /// <summary>
    /// A separate IID from the site interface, declared so a runtime primitive can be called
    /// through it. Its methods take and return no status parameters, so failures surface only as
    /// exceptions from failing HRESULTs.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), SuppressUnmanagedCodeSecurity, Guid("8CF35610-42DB-41FB-8B37-9085F610D5AD")]
    public interface IPrimitiveRuntime
    {
        /// <summary>
        /// Passes the primitive's id together with a site interface pointer that the callee can
        /// call back through.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Initialize([In] short primitiveId, [In, MarshalAs(UnmanagedType.Interface)] IPrimitiveRuntimeSite pSite);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Startup([In] ref StartupInfo startInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Shutdown();
        /// <summary>
        /// The status is In and Out, so the callee can update the MxStatus that the caller sees
        /// after the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetHandler([In] ref AttributeHandle pHandle, [In] ref SetInfo pInfo, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue, [In, Out] ref MxStatus pStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Execute();
        /// <summary>
        /// The flag is marshaled as VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetScanState([In] bool bOnScan);
        /// <summary>
        /// The returned BSTR is converted to a managed string and then freed by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetStatusDescription([In] short shDetailedErrorCode);
    }

    /// <summary>
    /// Does not inherit IPrimitiveRuntime, so it must be obtained from the object by its own IID
    /// through a cast.
    /// </summary>
    [ComImport, SuppressUnmanagedCodeSecurity, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("BC79D7C3-D0E5-42BF-8C06-5D341ACC8838")]
    public interface IPrimitiveRuntime2
    {
        /// <summary>
        /// MarshalAs Struct sends the object as a VARIANT, and ref lets the callee replace its
        /// contents. What lMode selects is decided by the callee.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Invoke([In] int lMode, [In, MarshalAs(UnmanagedType.Struct)] ref object vPara);
    }

    /// <summary>
    /// Inheriting IPrimitiveRuntime does not add the base methods to this interface's vtable layout
    /// in COM interop. The first seven methods are therefore declared again, in the base order, so
    /// that SetHandlerEx lands in the eighth slot after the dual interface slots.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), SuppressUnmanagedCodeSecurity, Guid("4AD20758-7924-48CF-ABDB-F0C76C4C5F79")]
    public interface IPrimitiveRuntime3 : IPrimitiveRuntime
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Initialize([In] short primitiveId, [In, MarshalAs(UnmanagedType.Interface)] IPrimitiveRuntimeSite pSite);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Startup([In] ref StartupInfo startInfo);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Shutdown();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetHandler([In] ref AttributeHandle pHandle, [In] ref SetInfo pInfo, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue, [In, Out] ref MxStatus pStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Execute();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetScanState([In] bool bOnScan);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetStatusDescription([In] short shDetailedErrorCode);
        /// <summary>
        /// Matches SetHandler, with a short quality and a by-value FILETIME timestamp inserted
        /// before the In and Out status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetHandlerEx([In] ref AttributeHandle pHandle, [In] ref SetInfo pInfo, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue, [In] short quality, [In] _FILETIME timeStamp, [In, Out] ref MxStatus pStatus);
    }
}
