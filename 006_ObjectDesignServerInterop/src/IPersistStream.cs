/*
 * Declares the standard COM IPersistStream interface: saving object state to an IStream, loading
 * it back, checking for changes since the last save and sizing a save.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, InterfaceType((short) 1), SuppressUnmanagedCodeSecurity,
     Guid("00000109-0000-0000-C000-000000000046")]
    public interface IPersistStream : IPersist
    {
        /// <summary>
        /// GetClassID is declared again because a ComImport interface's vtable holds only its own
        /// members, so it must take the first slot after IUnknown.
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
    }
}
