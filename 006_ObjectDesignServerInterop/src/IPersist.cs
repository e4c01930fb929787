/*
 * Declares the standard COM IPersist interface, whose only method reports the class identifier of
 * the implementing object.
 */
namespace ObjectDesignServerInterop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, InterfaceType((short) 1), Guid("0000010C-0000-0000-C000-000000000046"),
     SuppressUnmanagedCodeSecurity]
    public interface IPersist
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetClassID(out Guid pClassID);
    }
}
