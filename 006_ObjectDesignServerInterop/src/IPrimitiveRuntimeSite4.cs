/*
 * Declares the managed view of a native COM interface that extends IPrimitiveRuntimeSiteEx with
 * two attribute accessors that also carry a quality value and a timestamp. Because the interface
 * is IUnknown-based, callers reach each method by its vtable position. .NET does not lay out
 * inherited members for a ComImport interface, so every base member is redeclared with new, in the
 * base's order, ahead of the two added methods. Moving, removing or inserting any declaration
 * shifts every later slot and sends calls to the wrong native function.
 * SuppressUnmanagedCodeSecurity skips the per-call security stack walk on .NET Framework.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ObjectDesignServerInterop
{
    /// <summary>
    /// Represents IPrimitiveRuntimeSite4.
    /// </summary>
    [ComImport, Guid("2717EEAF-7677-4389-906A-09ECA36637C6"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
     SuppressUnmanagedCodeSecurity]
    public interface IPrimitiveRuntimeSite4 : IPrimitiveRuntimeSiteEx
    {
        /// <summary>
        /// The redeclared block from here through MxConnectionSetResponse must match
        /// IPrimitiveRuntimeSiteEx member for member, so any change made there has to be repeated
        /// here in the same position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new short GetParentId([In] short primitiveId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetChildPrimitives([In] short primitiveId, [In, Out] ref Array primitiveList);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetAttributeIds([In] short primitiveId, [In, Out] ref Array attributeList);

        /// <summary>
        /// The name goes out as a null-terminated UTF-16 pointer, and the bool uses the COM interop
        /// default of a two-byte VARIANT_BOOL rather than a four-byte Win32 BOOL.
        /// </summary>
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

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void GetAttribute([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void SetAttribute([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pNewVal);

        /// <summary>
        /// The marshaler turns the BSTR that the native side returns into a managed string and
        /// frees the native copy, so callers never release it themselves.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
#pragma warning disable IDE1006 // Naming Styles
        new string AppEvent([In, MarshalAs(UnmanagedType.LPWStr)] string attrName, [In] VBFILETIME timeStamp, [In] int timeOffset, [In, MarshalAs(UnmanagedType.LPWStr)] string desc, [In, MarshalAs(UnmanagedType.LPWStr)] string oldValue, [In, MarshalAs(UnmanagedType.LPWStr)] string newValue);
#pragma warning restore IDE1006 // Naming Styles

        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
#pragma warning disable IDE1006 // Naming Styles
        new string MessageEvent([In, MarshalAs(UnmanagedType.LPWStr)] string attrName, [In] VBFILETIME timeStamp, [In] int timeOffset, [In, MarshalAs(UnmanagedType.LPWStr)] string desc, [In, MarshalAs(UnmanagedType.LPWStr)] string message, [In] int confirmRequired, [In] int confirmReceived, [In] int inputRequired, [In] int inputReceived, [In, MarshalAs(UnmanagedType.LPWStr)] string input);
#pragma warning restore IDE1006 // Naming Styles

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new short GetScanTimeUTC([Out] out _FILETIME time);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void MxConnectionSetResponse([In] ECALLCONTEXTFLAG callContext, [In] int callbackId, [In] ref MxStatus pMxStatus);

        /// <summary>
        /// Unlike GetAttribute, this slot also passes quality and time by reference, so the native
        /// side receives pointers to the caller's short and _FILETIME alongside the value object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetAttribute4([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue, [In] ref short pMxQuality, [In] ref _FILETIME pMxTime);

        /// <summary>
        /// Here quality and timeStamp go by value, so the native side works on copies and the
        /// caller's variables cannot change through this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetAttribute4([In] ref AttributeHandle pHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pNewVal, [In] short quality, [In] _FILETIME timeStamp);
    }
}
