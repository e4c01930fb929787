/*
 * Declares the next COM interface in the chain, with its own IID, extending
 * IPrimitivePackageSite2. Its members repeat IPrimitivePackageSite2's with the same signatures and
 * in the same order. An IUnknown-based imported interface has to list its inherited slots itself
 * for the vtable layout to line up. GetSecurityAccessForPackage, declared last, is the one slot
 * added here. Any change to IPrimitivePackageSite2's member list has to be repeated here in the
 * same position, or calls through this interface reach the wrong native function.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    
    /// <summary>
    /// If the native object does not implement this IID, a cast to this interface throws
    /// InvalidCastException. Code holding only IPrimitivePackageSite2 can test for it with an "as"
    /// cast, which yields null instead.
    /// </summary>
    [ComImport()]
    [Guid("A37B857B-6F65-4694-8128-B94ED6B57811")]
    [SuppressUnmanagedCodeSecurity()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPrimitivePackageSite3 : IPrimitivePackageSite2
    {
        
        /// <summary>
        /// GetAttribute and SetAttribute have the same handle-plus-MxValue shape and return
        /// nothing, so a read produces its value only through the MxValue object given.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAttribute([In()] ref AttributeHandle pRefHandle, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAttribute([In()] ref AttributeHandle pRefHandle, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrimitiveShape GetPrimitiveShape([In()] short primitiveId);
        
        /// <summary>
        /// pVal arrives as a runtime-callable wrapper over whatever IUnknown the native side
        /// returns. A null pointer becomes null rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildPrimitives([In()] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildVirtualPrimitives([In()] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        
        /// <summary>
        /// Unlike AddPrimitiveToPrimitive, this takes no parent id. Both return the new id as a
        /// 16-bit short and report their outcome in peStatus and pbstrStatusMsg, apart from the
        /// HRESULT.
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
        /// pIsLocked crosses the boundary as a VARIANT_BOOL (-1 for true, 0 for false) and reaches
        /// managed code as an ordinary bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsPrimitiveLocked([In()] short primitiveId, out bool pIsLocked, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanAddPrimitive([In()] short parentPrimitiveId, [In()] short virtualPrimitiveID, [In()] [MarshalAs(UnmanagedType.LPWStr)] string internalName, [In()] [MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanRenamePrimitive([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        
        /// <summary>
        /// GetAttributeHandle and GetAllCategoryAttributeHandle take the same full-name string as a
        /// UTF-16 copy, and both return AttributeHandle by value through a hidden native out
        /// parameter.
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
        
        /// <summary>
        /// The execution order struct goes in by value on set and comes back through an out
        /// parameter on get. In both cases the same 16-bit sPrimitiveId picks the primitive.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPrimitivesExecutionOrder([In()] short sPrimitiveId, [In()] PrimitiveExecutionOrderInfo executionOrderInfo);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitivesExecutionOrder([In()] short sPrimitiveId, out PrimitiveExecutionOrderInfo pExecutionOrderInfo);
        
        /// <summary>
        /// sCount is a short, so one batch can hold at most 32767 entries. vbNoErrorChecking
        /// crosses the boundary as a VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddDynamicAttributes([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] ref AttributeInfo pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Only the address of the first id reaches the native side, so the sCount ids must be
        /// contiguous. Passing element 0 of a short array meets that.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributes([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] ref short pAttributeIdArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Batch delete by name. The array goes as sCount BSTRs laid out contiguously.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributesByNames([In()] bool vbNoErrorChecking, [In()] short primitiveId, [In()] short sCount, [In()] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out()] System.IntPtr ppAttributeOperationResultArray);
        
        /// <summary>
        /// Returns only a code and a reason. There is no result array because exactly one attribute
        /// is renamed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RenameDynamicAttribute([In()] short primitiveId, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAttributeName, [In()] [MarshalAs(UnmanagedType.BStr)] string bstrAttributeNewName, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitiveMajorVersion([In()] short sPrimitiveId, out short psMajorVersion);
        
        /// <summary>
        /// namespaceId and property are enum values passed as their underlying integers. The
        /// attribute value comes back through the MxValue object, and the outcome comes back in
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetObjectAttribute([In()] Namespace namespaceId, [In()] [MarshalAs(UnmanagedType.BStr)] string objectName, [In()] [MarshalAs(UnmanagedType.BStr)] string attributeName, [In()] EATTRIBUTEPROPERTY property, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue value, out GetObjectAttributeResultCode result);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ListObjectInfoByCategory([In()] ECATEGORY category, [In()] QueryObjectNameInfoTypes type, out int Count, [Out()] System.IntPtr ObjectNameInfo);
        
        /// <summary>
        /// The only slot this interface adds. securityAccess comes back as a bare IUnknown-wrapped
        /// object, which the caller casts to the interface it expects. Keeping this method last
        /// leaves every inherited slot before it at its position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSecurityAccessForPackage([MarshalAs(UnmanagedType.IUnknown)] out object securityAccess);
    }
}
