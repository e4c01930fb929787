/*
 * Declares a one-method COM interface that exchanges a file name and a resource id with the native
 * object; both travel by reference, so the callee may replace the BSTR it receives.
 */
namespace ObjectDesignServerInterop
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComImport, InterfaceType((short) 1), SuppressUnmanagedCodeSecurity,
     Guid("1386AFB5-EF06-11D3-93F8-00C04F6BBDB9")]
    public interface IPrimitiveDeployment
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPrimitiveInfo([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pFilename, [In, Out] ref int pResourceId);
    }
}
