/*
 * Declares the COM storage structures and the IUnknown-based ISequentialStream and IStream
 * interfaces under their standard Windows GUIDs, so native streams can be driven through their
 * vtables. IStream redeclares the two inherited methods with new ahead of its own, because .NET
 * lays out a ComImport interface's vtable only from its own members. The fixed-size structs follow
 * the native layouts. FILETIME is two 32-bit halves, LARGE_INTEGER and ULARGE_INTEGER are single
 * 64-bit values, and STATSTG is the record that Stat fills.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ObjectDesignServerInterop
{
    /// <summary>
    /// This is one 64-bit count of 100-nanosecond intervals split into two halves, so the full
    /// count is (dwHighDateTime &lt;&lt; 32) | dwLowDateTime; a high half of 1 and a low half of 0
    /// give 4294967296 intervals.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 4)]
    public struct _FILETIME
    {
        public uint dwLowDateTime;

        public uint dwHighDateTime;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 4)]
    public struct _LARGE_INTEGER
    {
        public long QuadPart;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 4)]
    public struct _ULARGE_INTEGER
    {
        public ulong QuadPart;
    }

    /// <summary>
    /// These are the STGTY kinds, and tagSTATSTG.type carries one of them as a plain uint.
    /// </summary>
    internal enum tagSTGTY
    {
        STGTY_STORAGE = 1,
        STGTY_STREAM = 2,
        STGTY_LOCKBYTES = 3,
        STGTY_PROPERTY = 4
    }

    /// <summary>
    /// Size = 72 with Pack = 8 fixes the managed size so the record lines up with native STATSTG;
    /// pwcsName arrives as a UTF-16 pointer that the marshaler converts to a string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 72, Pack = 8)]
    public struct tagSTATSTG
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;

        public uint type;

        public _ULARGE_INTEGER cbSize;

        public _FILETIME mtime;

        public _FILETIME ctime;

        public _FILETIME atime;

        public uint grfMode;

        public int grfLocksSupported;

        public Guid clsid;

        public uint grfStateBits;

        public uint reserved;
    }



    [Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D"), ComImport]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISequentialStream
    {
        /// <summary>
        /// pv receives the bytes, cb is the number requested, and pcbRead reports how many arrived,
        /// which can be fewer than cb near the end of the stream.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoteWrite([In] ref byte pv, [In] uint cb, out uint pcbWritten);
    }

    [Guid("0000000C-0000-0000-C000-000000000046"), ComImport]



    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream : ISequentialStream
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void RemoteWrite([In] ref byte pv, [In] uint cb, out uint pcbWritten);

        /// <summary>
        /// dwOrigin takes the standard STREAM_SEEK values, 0 for the start, 1 for the current
        /// position and 2 for the end, and the new absolute position comes back in plibNewPosition.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoteSeek([In] _LARGE_INTEGER dlibMove, [In] uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetSize([In] _ULARGE_INTEGER libNewSize);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoteCopyTo([In, MarshalAs(UnmanagedType.Interface)] IStream pstm, [In] _ULARGE_INTEGER cb, out _ULARGE_INTEGER pcbRead, out _ULARGE_INTEGER pcbWritten);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Commit([In] uint grfCommitFlags);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Revert();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void LockRegion([In] _ULARGE_INTEGER libOffset, [In] _ULARGE_INTEGER cb, [In] uint dwLockType);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void UnlockRegion([In] _ULARGE_INTEGER libOffset, [In] _ULARGE_INTEGER cb, [In] uint dwLockType);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Stat(out tagSTATSTG pstatstg, [In] uint grfStatFlag);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Clone([Out, MarshalAs(UnmanagedType.Interface)] out IStream ppstm);
    }
}
