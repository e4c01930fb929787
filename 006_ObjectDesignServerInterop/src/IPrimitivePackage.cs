/*
 * Declares a COM interface with three calls: one takes a primitive id and an
 * IPrimitivePackageSite, one takes an attribute handle and value and answers with a string, and
 * one returns an EPACKAGESTATUS.
 */
namespace ObjectDesignServerInterop
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, SuppressUnmanagedCodeSecurity, InterfaceType((short) 1),
     Guid("AB1F0F2F-E152-11D3-9B7E-00A0C9BCE4A4")]
    public interface IPrimitivePackage
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Initialize([In] short primitiveId, [In, MarshalAs(UnmanagedType.Interface)] IPrimitivePackageSite primitivePackageSite);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string SetHandler([In] ref AttributeHandle pRefHandle, [In, MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        [MethodImpl(MethodImplOptions.InternalCall)]
        EPACKAGESTATUS Validate();
    }
}
