/*
 * Declares a COM interface for moving typed data to and from a native value object: booleans,
 * numbers, strings, times, references, status, data type, security classification, quality, custom
 * structs and enums, array elements and per-locale strings. Calls go straight to vtable slots in
 * declaration order. No method sets PreserveSig, so a failing HRESULT throws a COMException, and
 * each non-void return comes from the native retval parameter.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// InterfaceType 1 is InterfaceIsIUnknown, so the slots follow IUnknown in declaration order;
    /// inserting, removing or reordering members shifts every later slot and sends calls to the
    /// wrong native method. SuppressUnmanagedCodeSecurity skips the unmanaged-code permission stack
    /// walk on each call.
    /// </summary>
    [ComImport, InterfaceType((short) 1), SuppressUnmanagedCodeSecurity, Guid("E685A690-0841-4097-BF60-0685657964D9")]
    public interface IMxValueInternals : IMxValue
    {
        /// <summary>
        /// The first five declarations match IPersistStream's one for one in name, signature and
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetClassID(out Guid pClassID);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsDirty();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Load([In, MarshalAs(UnmanagedType.Interface)] IStream pstm);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Save([In, MarshalAs(UnmanagedType.Interface)] IStream pstm, [In] int fClearDirty);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSizeMax(out _ULARGE_INTEGER pcbSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out MxValue ppMxValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Empty();
        /// <summary>
        /// By default a bool crosses a COM interface as a two-byte VARIANT_BOOL, so native code
        /// sees -1 for true and 0 for false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutBoolean([In] bool newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutInteger([In] int newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutFloat([In] float newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutDouble([In] double newVal);
        /// <summary>
        /// The marshaler passes a temporary null-terminated UTF-16 copy and frees it when the call
        /// returns, so the native side must copy the text if it keeps it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutString([In, MarshalAs(UnmanagedType.LPWStr)] string newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutTime([In] ref VBFILETIME pNewVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutElapsedTime([In] ref VB_LARGE_INTEGER pNewVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutMxReference([In, MarshalAs(UnmanagedType.Interface)] IMxReference newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutMxStatus([In] ref MxStatus newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutMxDataType([In] MxDataType newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutMxSecurityClassification([In] MxSecurityClassification newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutMxDataQuality([In] ref short newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutCustomStruct([In] int guid, [In] int structSize, [In] ref byte pStruct);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutCustomEnum([In, MarshalAs(UnmanagedType.LPWStr)] string value, [In] short ordinal,
            [In] short primitiveId, [In] short attributeId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxDataType GetDataType();
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool GetBoolean();
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetInteger();
        [MethodImpl(MethodImplOptions.InternalCall)]
        float GetFloat();
        [MethodImpl(MethodImplOptions.InternalCall)]
        double GetDouble();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetString();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTime(out VBFILETIME pVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        VB_LARGE_INTEGER GetElapsedTime();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMxReference GetMxReference();
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxStatus GetMxStatus();
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxDataType GetMxDataType();
        [MethodImpl(MethodImplOptions.InternalCall)]
        MxSecurityClassification GetMxSecurityClassification();
        [MethodImpl(MethodImplOptions.InternalCall)]
        short GetMxDataQuality();
        /// <summary>
        /// pStruct is passed as a raw address with no marshaling, so the caller allocates the
        /// memory it points to, keeps it alive for the call and frees it afterwards; the locals
        /// pointer of GetInternationalStrings works the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCustomStruct(out int pGuid, out int pStructSize, [Out] nint pStruct);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCustomEnum([Out, MarshalAs(UnmanagedType.BStr)] out string pValue, out short pOrdinal, out short pPrimitiveId, out short pAttributeId);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDimensionCount(out short nDimensions);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutElement([In] int index, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        /// <summary>
        /// Both element methods pass the MxValue in as an interface pointer, so GetElement returns
        /// no new object: the caller creates the MxValue first and hands it over together with the
        /// index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetElement([In] int index1, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDimensionSize(out int pSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutCustomStructVB([In] int guid, [In, Out] ref System.Array pStruct);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCustomStructVB(out int pGuid, [In, Out] ref System.Array pStruct);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutInternationalStrings([In] int Count, [In] ref InternationalizedString strings);
        /// <summary>
        /// The array crosses as a SAFEARRAY of InternationalizedString records; because it is
        /// passed by ref, the native side may hand back a different SAFEARRAY, so read results from
        /// the variable after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutInternationalStringsVB([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(InternationalizedString))] ref System.Array ppsa);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInternationalStrings(out int Count, [Out] nint locals);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetInternationalStringsVB([In, Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(InternationalizedString))] ref System.Array ppsa);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetInternationalString([In] int locale);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PutInternationalString([In] int locale, [In, MarshalAs(UnmanagedType.BStr)] string InternationalizedString);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLocale([In] int locale);
    }
}
