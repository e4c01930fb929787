/*
 * Declares a COM interface, bound to its IID, through which managed code calls a native site
 * object to work on primitives (add, delete, rename, lock and capability checks), their attributes
 * and dynamic attributes, execution order, and object lookups. It extends IPrimitivePackageSite.
 * Each method carries InternalCall, so calls go to the native vtable rather than to a managed
 * body. Because the interface is IUnknown-based, declaration order is vtable slot order: moving,
 * inserting or removing a member sends calls to the wrong native function. No method uses
 * PreserveSig, so a failing HRESULT is raised as an exception, and a return value stands for a
 * trailing native out parameter.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    
    /// <summary>
    /// The runtime uses this Guid as the IID when it queries the native object, so changing it
    /// makes casts to this interface throw InvalidCastException.
    /// </summary>
    [ComImport()]
    [Guid("DE1A9778-B313-4345-9944-7EC09E31700C")]
    [SuppressUnmanagedCodeSecurity()]
    [ComConversionLoss()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPrimitivePackageSite2 : IPrimitivePackageSite
    {
        
        /// <summary>
        /// The handle is passed by address. With [In], the caller's struct is not guaranteed to see
        /// changes the native side makes to it. There is no out parameter, so an attribute value
        /// can only come back through the MxValue object passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAttribute([In()] ref AttributeHandle pRefHandle, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAttribute([In()] ref AttributeHandle pRefHandle, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrimitiveShape GetPrimitiveShape([In()] short primitiveId);
        
        /// <summary>
        /// pVal comes back as a bare IUnknown-wrapped object, so the caller has to cast it to the
        /// interface it expects, and a failed cast throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildPrimitives([In()] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildVirtualPrimitives([In()] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        
        /// <summary>
        /// The names are passed as null-terminated UTF-16 copies. The outcome comes back in
        /// peStatus and pbstrStatusMsg, separate from the HRESULT, so callers have to check
        /// peStatus even when no exception is thrown. The marshaler converts the returned BSTR to a
        /// managed string and frees it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddPrimitive([In()] short virtualPrimitiveID, [In()] [MarshalAs(UnmanagedType.LPWStr)] string internalName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddPrimitiveToPrimitive([In()] short parentPrimitiveId, [In()] short virtualPrimitiveID, [In()] [MarshalAs(UnmanagedType.LPWStr)] string internalName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeletePrimitive([In()] short primitiveId, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RenamePrimitive([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.LPWStr)] string internalName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// pIsLocked uses the default COM marshaling for bool, which is a VARIANT_BOOL, so the
        /// native side writes -1 for true and 0 for false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsPrimitiveLocked([In()] short primitiveId, out bool pIsLocked, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanAddPrimitive([In()] short parentPrimitiveId, [In()] short virtualPrimitiveID, [In()] [MarshalAs(UnmanagedType.LPWStr)] string internalName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanRenamePrimitive([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// The AttributeHandle return value stands for a native out parameter. If the HRESULT
        /// signals failure, an exception is thrown and no handle is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        AttributeHandle GetAttributeHandle([In()] [MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        AttributeHandle GetAllCategoryAttributeHandle([In()] [MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddErrorMessage([In()] [MarshalAs(UnmanagedType.LPWStr)] string errorMessage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddWarningMessage([In()] [MarshalAs(UnmanagedType.LPWStr)] string warningMessage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddAttribute([In()] short primitiveId, [In()] ref AttributeInfo pAttributeInfo, out short pAttributeId);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteAttribute([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.BStr)] string AttribtueName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetGalaxy();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        short GetParentPrimitiveId();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPrimitivesExecutionOrder([In()] short sPrimitiveId, [In()] PrimitiveExecutionOrderInfo executionOrderInfo);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitivesExecutionOrder([In()] short sPrimitiveId, out PrimitiveExecutionOrderInfo pExecutionOrderInfo);
        
        /// <summary>
        /// Only a reference to the first AttributeInfo crosses the boundary, so the native side
        /// depends on sCount to know how many entries follow it. ppAttributeOperationResultArray is
        /// a raw pointer that the marshaler does not interpret. psCount comes back next to it, and
        /// the overall outcome comes back in peResultCode and pbstrReason.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddDynamicAttributes([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] ref AttributeInfo pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Follows the same pattern as AddDynamicAttributes, but the batch is a ref to the first
        /// short of a run of sCount attribute ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributes([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] ref short pAttributeIdArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Names are passed as an array, a run of sCount BSTRs, with
        /// results returned as in AddDynamicAttributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributesByNames([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Renames one dynamic attribute, so it has no result array, only peResultCode and
        /// pbstrReason. The marshaler allocates BSTRs for both names and frees them around the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RenameDynamicAttribute([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAttributeName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAttributeNewName, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitiveMajorVersion([In()] short sPrimitiveId, out short psMajorVersion);
        
        /// <summary>
        /// The value can only come back through the MxValue object passed in. The lookup outcome
        /// arrives in result rather than as an exception, unless the HRESULT itself fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetObjectAttribute([In()] Namespace namespaceId, [In()] [MarshalAs(UnmanagedType.BStr)] string objectName, [In()] [MarshalAs(UnmanagedType.BStr)] string attributeName, [In()] EATTRIBUTEPROPERTY property, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue value, out GetObjectAttributeResultCode result);
        
        /// <summary>
        /// Count and the raw ObjectNameInfo pointer are returned together. The marshaler does not
        /// read the memory behind the pointer, so reading it is left to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ListObjectInfoByCategory([In()] ECATEGORY category, [In()] QueryObjectNameInfoTypes type, out int Count, [Out()] System.IntPtr ObjectNameInfo);
    }
}
