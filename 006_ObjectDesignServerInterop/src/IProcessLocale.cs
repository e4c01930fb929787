/*
 * Declares an IUnknown-based COM interface that sets and reads three locale ids, for the process,
 * the default and the current thread, as 32-bit integers passed straight through to the native
 * side.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace ObjectDesignServerInterop
{
    [ComImport, Guid("8CF8B900-8D26-11D4-A9A3-0060976445E9"), SuppressUnmanagedCodeSecurity,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProcessLocale
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetProcessLocale([In] int localeId);

        /// <summary>
        /// MarshalAs I4 makes the return an explicit 32-bit integer that matches the int the
        /// setters accept, so a value read here can be passed back unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetProcessLocale();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetDefaultLocale([In] int localeId);

        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetDefaultLocale();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetThreadLocale([In] int localeId);

        [return: MarshalAs(UnmanagedType.I4)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int GetThreadLocale();
    }
}
