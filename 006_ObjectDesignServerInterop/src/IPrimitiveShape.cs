/*
 * Declares a GUID-sized structure built from VB-style field types, and an IUnknown-based COM
 * interface that exposes a primitive's shape: its id, parent id, default attribute id,
 * dynamic-attribute flag, four GUID values, full name and HTML-editor flag. Properties and the
 * explicit get_/set_ methods both map to vtable slots in declaration order, with each getter
 * before its setter. The four GUID values are declared as SpecialName method pairs rather than
 * properties. In each pair the getter returns the struct by value and the setter takes it by
 * reference.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ObjectDesignServerInterop
{
    using System.Security;

    /// <summary>
    /// Size = 16 makes the structure at least 16 bytes, the size of a GUID, so it can be passed by
    /// value or by reference in the GUID slots below.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct VBGUID
    {
        public int Data1;

        public VBINT Data2;

        public VBINT Data3;

        public VBBYTE Data4;

        public VBBYTE Data5;

        public VBBYTE Data6;

        public VBBYTE Data7;

        public VBBYTE Data8;

        public VBBYTE Data9;

        public VBBYTE Data10;

        public VBBYTE Data11;
    }

    [Guid("3B9B268E-01CF-11D4-AA4F-00A0C9FB522A"), ComImport]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPrimitiveShape
    {
        /// <summary>
        /// Calls on an IUnknown-based interface go through vtable slots, not these DispIds, but the
        /// DispIds step by one per accessor. ParentId's getter and setter take 1610678273 and
        /// 1610678274, so DefaultAttributeId starts at 1610678275. The jump from 1610678277 to
        /// 1610678287 covers SupportsDynamicAttributes' setter and the eight GUID methods.
        /// </summary>
        [DispId(1610678272)]
        short primitiveId
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        [DispId(1610678273)]
        short ParentId
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        [DispId(1610678275)]
        short DefaultAttributeId
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        [DispId(1610678277)]
        bool SupportsDynamicAttributes
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }

        /// <summary>
        /// The getter returns the struct directly, while the matching setter takes it by reference,
        /// so the native side reads it through a pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        VBGUID get_PrimitiveGUID();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        void set_PrimitiveGUID([In] ref VBGUID pVal);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        VBGUID get_EditorCLSID();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        void set_EditorCLSID([In] ref VBGUID pVal);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        VBGUID get_PackageCLSID();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        void set_PackageCLSID([In] ref VBGUID pVal);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        VBGUID get_RuntimeCLSID();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [SpecialName]
        void set_RuntimeCLSID([In] ref VBGUID pVal);

        /// <summary>
        /// Reads of FullName come back as a BSTR, and writes send a BSTR, so the two
        /// directions use the same native string type.
        /// </summary>
        [DispId(1610678287)]
        string FullName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// This property is read-only, so it takes a single slot, the last one in the vtable.
        /// </summary>
        [DispId(1610678289)]
        bool EditorIsHTML
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }
}
