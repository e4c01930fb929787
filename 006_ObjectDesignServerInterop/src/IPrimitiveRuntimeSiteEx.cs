/*
 * Declares the managed view of an IUnknown-based COM interface that extends IPrimitiveRuntimeSite
 * and ends with MxConnectionSetResponse. Native callers see a vtable, and .NET builds that vtable
 * only from an interface's own declarations, so the inherited members are redeclared with new, in
 * order, before anything else. This slot order is also the prefix that IPrimitiveRuntimeSite4
 * repeats, so both files must change together. The methods take short primitive and attribute ids,
 * AttributeHandle references, UTF-16 strings and FILETIME-style timestamps, and none of them adds
 * managed logic.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ObjectDesignServerInterop
{
    /// <summary>
    /// Represents IPrimitiveRuntimeSiteEx.
    /// </summary>
    [ComImport, Guid("2F1EDCB9-003A-49F0-82D7-53A027DC20E6"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
     SuppressUnmanagedCodeSecurity]
    public interface IPrimitiveRuntimeSiteEx : IPrimitiveRuntimeSite
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new short GetParentId([In] short primitiveId);

        /// <summary>
        /// The Array travels by reference in both directions, so the native side may replace the
        /// caller's array, and the result must be read from the variable after the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetChildPrimitives([In] short primitiveId, [In, Out] ref Array primitiveList);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetAttributeIds([In] short primitiveId, [In, Out] ref Array attributeList);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new short AddAttribute([In, MarshalAs(UnmanagedType.LPWStr)] string strAttributeName, [In] MxAttributeCategory newAttributeCategory, [In] bool vbHasRtSetHandlerFlag);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void RemoveAttribute([In] short attributeId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetEventPublisher([Out, MarshalAs(UnmanagedType.Interface)] out IEventPublisher eventPublisher);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void AddErrorMessage([In, MarshalAs(UnmanagedType.LPWStr)] string errorMessage);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void AddWarningMessage([In, MarshalAs(UnmanagedType.LPWStr)] string warningMessage);

        /// <summary>
        /// The slot returns nothing, so any value read has to arrive through the MxValue object or
        /// through the handle passed by reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetAttribute([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void SetAttribute([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pNewVal);

        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
#pragma warning disable IDE1006 // Naming Styles
        new string AppEvent([In, MarshalAs(UnmanagedType.LPWStr)] string attrName, [In] VBFILETIME timeStamp, [In] int timeOffset, [In, MarshalAs(UnmanagedType.LPWStr)] string desc, [In, MarshalAs(UnmanagedType.LPWStr)] string oldValue, [In, MarshalAs(UnmanagedType.LPWStr)] string newValue);
#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// The four int flags travel as plain 32-bit values, and the marshaler converts the
        /// returned BSTR into a string and frees it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
#pragma warning disable IDE1006 // Naming Styles
        new string MessageEvent([In, MarshalAs(UnmanagedType.LPWStr)] string attrName, [In] VBFILETIME timeStamp, [In] int timeOffset, [In, MarshalAs(UnmanagedType.LPWStr)] string desc, [In, MarshalAs(UnmanagedType.LPWStr)] string message, [In] int confirmRequired, [In] int confirmReceived, [In] int inputRequired, [In] int inputReceived, [In, MarshalAs(UnmanagedType.LPWStr)] string input);
#pragma warning restore IDE1006 // Naming Styles

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new short GetScanTimeUTC([Out] out _FILETIME time);

        /// <summary>
        /// This is the last slot of the interface, and IPrimitiveRuntimeSite4 redeclares it at the
        /// same position; MxStatus goes by reference, so the native side gets a pointer to the
        /// caller's struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void MxConnectionSetResponse([In] ECALLCONTEXTFLAG callContext, [In] int callbackId, [In] ref MxStatus pMxStatus);
    }
}
