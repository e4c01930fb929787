namespace ObjectDesignServerInterop
{
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Each delegate matches one method of __DesignEvent by name and signature, and they must stay
    /// in step. ComVisible(false) keeps these delegates out of COM while events are hooked from
    /// .NET.
    /// </summary>
    [ComVisible(false)]
    public delegate void __DesignEvent_ObjDefinitionAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_ObjDefinitionModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_ObjDefinitionDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrDefinitionAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinitionx);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrDefinitionModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrDefinitionDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimDefinitionAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimDefinitionModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimDefinitionDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimInstanceAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimInstanceModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);

    [ComVisible(false)]
    public delegate void __DesignEvent_PrimInstanceDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrInstanceAddedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrInstanceModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);

    [ComVisible(false)]
    public delegate void __DesignEvent_AttrInstanceDeletedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);

    /// <summary>
    /// Delegate form of the Error event: message is the text to show, Buttons the requested button
    /// and icon flags, and result is written by the handler and returned to the server.
    /// </summary>
    [ComVisible(false)]
    public delegate void __DesignEvent_ErrorEventHandler([In, MarshalAs(UnmanagedType.BStr)] string message, [In, Out] ref short result, [In] short Buttons);

    /// <summary>
    /// Carries the name as it was before the change, since the definition passed in already holds
    /// the new name.
    /// </summary>
    [ComVisible(false)]
    public delegate void __DesignEvent_AttrDefinitionNameModifiedEventHandler([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition, [In, MarshalAs(UnmanagedType.BStr)] string PreviousName);

    /// <summary>
    /// Late-bound collection. DispId 0 makes Item the default member, so indexed access in script
    /// calls it.
    /// </summary>
    [TypeLibType(4176), DefaultMember("Item")]
    [Guid("1D6BBAC0-F09E-43AA-BA23-67BDEAC703DA")]
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    public interface _VBCollection : IEnumerable
    {
        /// <summary>
        /// The index is a VARIANT, so it can be a number or a key string. It is passed by ref only
        /// because the type library declares it that way.
        /// </summary>
        [DispId(0x0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In, MarshalAs(UnmanagedType.Struct)] ref object index);
        /// <summary>
        /// Key, Before and After are optional VARIANTs and may be left missing; Item is the only
        /// required argument.
        /// </summary>
        [DispId(0x1), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Struct)] ref object Item, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Key, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Before, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object After);
        [DispId(0x2), MethodImpl(MethodImplOptions.InternalCall)]
        int Count();
        [DispId(0x3), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] ref object index);
        /// <summary>
        /// DispId -4 is the standard COM enumerator id. The marshaler wraps the returned
        /// IEnumVARIANT so foreach works from .NET.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Dispatch-only source interface (InterfaceType 2), so the server raises events by DispId.
    /// Each DispId must stay as listed, because renumbering or reordering sends events to the wrong
    /// handler.
    /// </summary>
    [TypeLibType(4240), InterfaceType(2), Guid("6ED2777C-4316-47B6-B2A3-91CFAC42B75E"), ComImport, SuppressUnmanagedCodeSecurity]
    public interface __DesignEvent
    {
        /// <summary>
        /// PreserveSig keeps the runtime from turning a returned HRESULT into an exception, so a
        /// failing sink does not throw back into the caller.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void ObjDefinitionAdded([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void ObjDefinitionModified([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void ObjDefinitionDeleted([In, MarshalAs(UnmanagedType.Interface)] ObjectDefinition ObjectDefinition);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrDefinitionAdded([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinitionx);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrDefinitionModified([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrDefinitionDeleted([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimDefinitionAdded([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimDefinitionModified([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimDefinitionDeleted([In, MarshalAs(UnmanagedType.Interface)] PrimitiveDefinition PrimitiveDefinition);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimInstanceAdded([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimInstanceModified([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void PrimInstanceDeleted([In, MarshalAs(UnmanagedType.Interface)] PrimitiveInstance PrimitiveInstance);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrInstanceAdded([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrInstanceModified([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrInstanceDeleted([In, MarshalAs(UnmanagedType.Interface)] AttributeInstance AttributeInstance);
        /// <summary>
        /// The handler may overwrite result before returning; the server reads it back, so it is
        /// passed by reference in both directions. Buttons carries the button and icon flags and
        /// result one of the reply values, as in the message-box enumerations below.
        /// </summary>
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void Error([In, MarshalAs(UnmanagedType.BStr)] string message, [In, Out] ref short result, [In] short Buttons);
        /// <summary>
        /// Name changes have their own event besides AttrDefinitionModified, so sinks can rekey
        /// lookups by PreviousName.
        /// </summary>
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        void AttrDefinitionNameModified([In, MarshalAs(UnmanagedType.Interface)] AttributeDefinition AttributeDefinition, [In, MarshalAs(UnmanagedType.BStr)] string PreviousName);
    }

    /// <summary>
    /// Versions are keyed by the Codebase string, and Add, get_Exists and Remove all take that same
    /// key.
    /// </summary>
    [TypeLibType(4304), Guid("35A2E64D-A4DB-4D39-B358-2FA1D7435D97"), ComImport, SuppressUnmanagedCodeSecurity]
    public interface _VersionsToMigrate : IEnumerable
    {
        [DispId(0x60030003), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Version Add([In, MarshalAs(UnmanagedType.BStr)] string Codebase);
        /// <summary>
        /// SpecialName with the get_ prefix exposes this as the indexed Exists property, not as a
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x68030001), SpecialName]
        bool get_Exists([In, MarshalAs(UnmanagedType.BStr)] string Codebase);
        [DispId(0x60030004), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In, MarshalAs(UnmanagedType.BStr)] string Codebase);
        /// <summary>
        /// TypeLibFunc 0x40 marks the enumerator as hidden in the type library, while it still
        /// supports enumeration.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(0x40)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Reply values for the Error event's result argument. They range from 1 to 7, and 0 is not a
    /// defined reply.
    /// </summary>
    public enum __MIDL___MIDL_itf_ObjectDesignServerExt_0095_0001
    {
        vbOK = 1,
        vbCancel = 2,
        vbAbort = 3,
        vbRetry = 4,
        vbIgnore = 5,
        vbYes = 6,
        vbNo = 7
    }

    // The IStream.cs copy of tagSTATSTG is the one built; this duplicate stays out.
#if TEMPID_TAGSTATSTG
    /// <summary>
    /// Pack 8 and sequential layout must match the native structure's layout, because any changed
    /// field order or size shifts every field after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8), SuppressUnmanagedCodeSecurity]
    public struct tagSTATSTG
    {
        /// <summary>
        /// The name is a native wide-string pointer that the interop marshaler converts to a
        /// string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        public _ULARGE_INTEGER cbSize;
        public _FILETIME mtime;
        public _FILETIME ctime;
        public _FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public System.Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
#endif

    /// <summary>
    /// Flags for the Error event's Buttons argument, combined by bitwise OR from separate groups:
    /// buttons in the low bits, icon at 0x10 to 0x40, default button at 0x100 to 0x300, and
    /// modality and other options above that. Several names share the value 0 because 0 is each
    /// group's default. For example, vbYesNo | vbQuestion | vbDefaultButton2 = 4 + 0x20 + 0x100 =
    /// 0x124.
    /// </summary>
    public enum __MIDL___MIDL_itf_ObjectDesignServerExt_0095_0002
    {
        vbOKOnly = 0,
        vbOKCancel = 1,
        vbAbortRetryIgnore = 2,
        vbYesNoCancel = 3,
        vbYesNo = 4,
        vbRetryCancel = 5,
        vbCritical = 0x10,
        vbQuestion = 0x20,
        vbExclamation = 0x30,
        vbInformation = 0x40,
        vbDefaultButton1 = 0,
        vbDefaultButton2 = 0x100,
        vbDefaultButton3 = 0x200,
        vbDefaultButton4 = 0x300,
        vbApplicationModal = 0,
        vbSystemModal = 0x1000,
        vbMsgBoxHelpButton = 0x4000,
        vbMsgBoxRight = 0x80000,
        vbMsgBoxRtlReading = 0x100000,
        vbMsgBoxSetForeground = 0x10000
    }

    public enum __MIDL___MIDL_itf_ObjectDesignServerExt_0117_0001
    {
        /// <summary>
        /// Sentinel for a cookie that refers to no attribute. It is -1 so it cannot collide with a
        /// valid non-negative handle.
        /// </summary>
        ATTRCOOKIE_INVALIDHANDLE = -1
    }

    public enum eFileType
    {
        eUndefinedFileType = 0,
        eNormal = 1,
        eComDLL = 2,
        eComEXE = 3,
        eNTService = 4,
        eMergeRegistryScript = 5,
        eForHTMLEditor = 6,
        eDictionary = 7,
        eMsiMergeModule = 8,
        eNETFrameworkAssembly = 9,
        eSimpleNETAssembly = 10
    }

    /// <summary>
    /// Members have no explicit values, so eAttribute_NoError is 0 and each following member counts
    /// up by one. Inserting or reordering members changes every code after that point.
    /// </summary>
    public enum eAttributeOperationResultCode
    {
        eAttribute_NoError,
        eAttribute_InvalidPrimitiveId,
        eAttribute_InvalidCount,
        eAttribute_ExceedMaxAttributesLimit,
        eAttribute_IllegalAttributeName,
        eAttribute_NameConflict,
        eAttribute_InvalidAttributeId,
        eAttribute_CanNotFindAttributeName
    }
}
