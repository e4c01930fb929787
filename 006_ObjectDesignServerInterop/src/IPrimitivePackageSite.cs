/*
 * Declares a COM interface whose methods read and write attribute values by handle, look up
 * handles by full name, add, delete, rename and query primitives by 16-bit id, manage static and
 * dynamic attributes, record errors and warnings, and get or set execution order. Failing HRESULTs
 * throw COMException because no method sets PreserveSig. The primitive and dynamic-attribute
 * operations also return a status or result code and a BSTR message through out parameters, so
 * callers must check those as well. Slots follow declaration order.
 */
namespace ObjectDesignServerInterop
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, ComConversionLoss, InterfaceType((short) 1), Guid("43F7C8D4-6A32-447A-8DDA-16FC1CC6C847"),
     SuppressUnmanagedCodeSecurity]
    public interface IPrimitivePackageSite
    {
        /// <summary>
        /// Both calls pass the MxValue in as an interface pointer, so the caller supplies the value
        /// object in either direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetAttribute([In] ref AttributeHandle pRefHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAttribute([In] ref AttributeHandle pRefHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPrimitiveShape GetPrimitiveShape([In] short primitiveId);
        /// <summary>
        /// The result arrives as a bare IUnknown typed object; casting it to a specific interface
        /// triggers QueryInterface and throws InvalidCastException if the object refuses.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildPrimitives([In] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ChildVirtualPrimitives([In] short parentPrimitiveId, [MarshalAs(UnmanagedType.IUnknown)] out object pVal);
        /// <summary>
        /// Both names go in as temporary UTF-16 copies that are freed after the call; the new id,
        /// the status and the message all come back from this single call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddPrimitive([In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddPrimitiveToPrimitive([In] short parentPrimitiveId, [In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out short newPrimitiveID, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeletePrimitive([In] short primitiveId, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RenamePrimitive([In] short primitiveId, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsPrimitiveLocked([In] short primitiveId, out bool pIsLocked, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// Takes the same inputs as AddPrimitiveToPrimitive but returns only a status and a
        /// message, with no new id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanAddPrimitive([In] short parentPrimitiveId, [In] short virtualPrimitiveID, [In, MarshalAs(UnmanagedType.LPWStr)] string internalName, [In, MarshalAs(UnmanagedType.LPWStr)] string externalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanRenamePrimitive([In] short primitiveId, [In, MarshalAs(UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, out EPRIMITIVEOPSTATUS peStatus, [MarshalAs(UnmanagedType.BStr)] out string pbstrStatusMsg);
        /// <summary>
        /// The AttributeHandle struct comes back by value as the retval.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        AttributeHandle GetAttributeHandle([In, MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        AttributeHandle GetAllCategoryAttributeHandle([In, MarshalAs(UnmanagedType.LPWStr)] string attributeFullName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddErrorMessage([In, MarshalAs(UnmanagedType.LPWStr)] string errorMessage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddWarningMessage([In, MarshalAs(UnmanagedType.LPWStr)] string warningMessage);
        /// <summary>
        /// AttributeInfo goes in by address, and the assigned attribute id comes back as a 16-bit
        /// short.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddAttribute([In] short primitiveId, [In] ref AttributeInfo pAttributeInfo, out short pAttributeId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteAttribute([In] short primitiveId, [In, MarshalAs(UnmanagedType.BStr)] string AttribtueName);
        /// <summary>
        /// GetGalaxy also returns a bare IUnknown, so callers cast it to the interface they need.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        object GetGalaxy();
        [MethodImpl(MethodImplOptions.InternalCall)]
        short GetParentPrimitiveId();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPrimitivesExecutionOrder([In] short sPrimitiveId, [In] PrimitiveExecutionOrderInfo executionOrderInfo);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitivesExecutionOrder([In] short sPrimitiveId, out PrimitiveExecutionOrderInfo pExecutionOrderInfo);
        /// <summary>
        /// pAttributeInfoArray passes the address of one AttributeInfo, with sCount beside it;
        /// ppAttributeOperationResultArray is a raw address passed unchanged, so the caller owns
        /// whatever it points to, and psCount comes back alongside it. vbNoErrorChecking crosses as
        /// a VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddDynamicAttributes([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In] ref AttributeInfo pAttributeInfoArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] nint ppAttributeOperationResultArray);
        /// <summary>
        /// DeleteDynamicAttributes takes ids, while DeleteDynamicAttributesByNames below takes
        /// names. Its SizeParamIndex = 2 names sCount by zero-based position, but a managed
        /// caller's array is copied whole, so keep sCount equal to the array length, for example
        /// three names with sCount 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributes([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In] ref short pAttributeIdArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] nint ppAttributeOperationResultArray);
        /// <summary>
        /// The names are passed as an array of sCount contiguous BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteDynamicAttributesByNames([In] bool vbNoErrorChecking, [In] short primitiveId, [In] short sCount, [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason, out short psCount, [Out] nint ppAttributeOperationResultArray);
        /// <summary>
        /// Unlike the add and delete calls, rename returns only a result code and a reason, with no
        /// per-attribute result array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RenameDynamicAttribute([In] short primitiveId, [In, MarshalAs(UnmanagedType.BStr)] string bstrAttributeName, [In, MarshalAs(UnmanagedType.BStr)] string bstrAttributeNewName, out eAttributeOperationResultCode peResultCode, [MarshalAs(UnmanagedType.BStr)] out string pbstrReason);
        /// <summary>
        /// The major version is written to the out short only when the call returns without
        /// throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitiveMajorVersion([In] short sPrimitiveId, out short psMajorVersion);
    }
}
