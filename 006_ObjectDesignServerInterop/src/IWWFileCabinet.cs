/*
 * Declares a COM interface for building and reading cabinet archives: create or open a cabinet by
 * file name, add files with optional duplicate and compression settings, list entries by index and
 * count, and extract one or all of them into a directory. No InterfaceType is given, so the
 * interface takes the dual default. Early-bound calls use declaration order, while late-bound
 * calls use the DispIds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ObjectDesignServerInterop
{
    [ComImport, Guid("684C87AD-1F8E-11D4-939E-00B0D02008FF"), SuppressUnmanagedCodeSecurity,
    TypeLibType(4160)]
    public interface IWWFileCabinet
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Create([In, MarshalAs(UnmanagedType.BStr)] string CABFileName);

        /// <summary>
        /// The default of 0 is compiled into each call site that omits the argument, so changing it
        /// here affects only callers that are rebuilt afterwards.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AddFile([In, MarshalAs(UnmanagedType.BStr)] string FileName,
            [In] short bAddDuplicate = 0);




        /// <summary>
        /// DispId 9 sits between 2 and 3 in declaration order, so its vtable slot follows AddFile
        /// even though its DispId is the highest of the numbered ones.
        /// </summary>
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AddFileWithPath([In, MarshalAs(UnmanagedType.BStr)] string FileName,
            [In, MarshalAs(UnmanagedType.BStr)] string InternalPath,
            [In] short bAddDuplicate = 0,
            [In] short sCompressionType = 1);

        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Close();

        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Open([In, MarshalAs(UnmanagedType.BStr)] string CABFileName);

        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610743813), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        string FileName([In] int nIndex);

        [return: MarshalAs(UnmanagedType.I4)]
        [DispId(1610743814), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int FileCount();

        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ExtractAllFiles([In, MarshalAs(UnmanagedType.BStr)] string ExtractDirectory);

        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CloseExtraction();

        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ExtractSingleFile([In, MarshalAs(UnmanagedType.BStr)] string ExtractDirectory, [In, MarshalAs(UnmanagedType.BStr)] string ExtractFileName);
    }
}
