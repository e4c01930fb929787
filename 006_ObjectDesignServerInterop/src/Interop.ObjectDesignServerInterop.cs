/*
 * Declares the managed view of a COM interface that a primitive package uses to call back into its
 * hosting site. Through it the package reads and writes attribute values by handle and adds,
 * renames, deletes and checks child primitives. It also adds static and dynamic attributes,
 * reports error and warning messages, and queries objects, security access and file storage. Each
 * call goes straight through the interface's vtable. Its strings, structs and out parameters are
 * converted by the runtime's COM marshaller, and every method is listed after the members
 * inherited from IPrimitivePackageSite3.
 */
namespace ObjectDesignServerInterop;

/// <summary>
/// ComImport with InterfaceIsIUnknown means calls bind by vtable slot, not by name. The members of
/// IPrimitivePackageSite3 take the first slots and these follow in the order written. Reordering,
/// inserting or removing a member shifts every later slot and sends calls to the wrong native
/// method. The GUID is what QueryInterface asks the native object for.
/// SuppressUnmanagedCodeSecurity skips the runtime's stack walk for unmanaged-code permission on
/// each call.
/// </summary>
[global::System.Runtime.InteropServices.ComImport()]
[global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
[global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
[global::System.Runtime.InteropServices.GuidAttribute("FC1C8573-0215-41C1-A095-4458C2F6D9CE")]
public interface IPrimitivePackageSite4 : IPrimitivePackageSite3
{
    /// <summary>
    /// No member sets PreserveSig, so a failing HRESULT from the native side is raised as an
    /// exception instead of being returned. The handle is passed by address. The caller supplies
    /// the MxValue object as an interface pointer, and nothing comes back through the signature
    /// itself.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetAttribute([global::System.Runtime.InteropServices.In()] ref AttributeHandle pRefHandle, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue pMxValue);

    /// <summary>
    /// Mirrors GetAttribute and takes the same handle shape. The handle would normally come from
    /// GetAttributeHandle or GetAllCategoryAttributeHandle, with the new value carried in the
    /// caller's MxValue.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetAttribute([global::System.Runtime.InteropServices.In()] ref AttributeHandle pRefHandle, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue pMxValue);

    /// <summary>
    /// The native out parameter is surfaced as the return value, already cast to IPrimitiveShape by
    /// the marshaller. A failing HRESULT throws rather than returning null.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
    IPrimitiveShape GetPrimitiveShape([global::System.Runtime.InteropServices.In()] short primitiveId);

    /// <summary>
    /// The result is typed only as IUnknown, so the caller must cast it to whatever interface it
    /// expects. A failed cast throws InvalidCastException after the call has already succeeded.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ChildPrimitives([global::System.Runtime.InteropServices.In()] short parentPrimitiveId, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object pVal);

    /// <summary>
    /// Same shape as ChildPrimitives, with the result again arriving as a bare IUnknown that the
    /// caller has to cast.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ChildVirtualPrimitives([global::System.Runtime.InteropServices.In()] short parentPrimitiveId, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object pVal);

    /// <summary>
    /// Both names are passed as null-terminated UTF-16 strings built for the duration of the call.
    /// The new id, status and message come back separately, so success is read from peStatus, not
    /// from an exception. The returned BSTR is converted to a string by the marshaller.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddPrimitive([global::System.Runtime.InteropServices.In()] short virtualPrimitiveID, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, [global::System.Runtime.InteropServices.Out()] out short newPrimitiveID, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Takes the same inputs as AddPrimitive plus an explicit parent id. CanAddPrimitive accepts
    /// exactly these inputs, minus the outputs, so a caller can check first and then add with
    /// identical arguments.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddPrimitiveToPrimitive([global::System.Runtime.InteropServices.In()] short parentPrimitiveId, [global::System.Runtime.InteropServices.In()] short virtualPrimitiveID, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, [global::System.Runtime.InteropServices.Out()] out short newPrimitiveID, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Outcome is reported through peStatus and the message string, not through the HRESULT alone.
    /// A caller has to inspect both outputs even when no exception is thrown.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void DeletePrimitive([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Takes both an internal and an external name. CanRenamePrimitive, by contrast, checks only an
    /// external name, so a passing check does not cover the internal name.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void RenamePrimitive([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// The lock flag is meaningful only alongside peStatus. If the status reports a failure,
    /// pIsLocked is whatever the native side left in it.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void IsPrimitiveLocked([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.Out()] out bool pIsLocked, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Dry-run counterpart of AddPrimitiveToPrimitive with the same four inputs. It returns only a
    /// status and message, and no primitive id is created.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void CanAddPrimitive([global::System.Runtime.InteropServices.In()] short parentPrimitiveId, [global::System.Runtime.InteropServices.In()] short virtualPrimitiveID, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string internalName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string externalName, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Checks a rename using only the new external name. See RenamePrimitive for the fuller
    /// argument list.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void CanRenamePrimitive([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string wszNewPrimitiveExternalName, [global::System.Runtime.InteropServices.Out()] out EPRIMITIVEOPSTATUS peStatus, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrStatusMsg);

    /// <summary>
    /// Returns the handle struct by value, taken from the native out parameter. That handle is what
    /// GetAttribute and SetAttribute take by reference.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    AttributeHandle GetAttributeHandle([global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string attributeFullName);

    /// <summary>
    /// Same signature as GetAttributeHandle, returning the handle by value for the given full
    /// attribute name.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    AttributeHandle GetAllCategoryAttributeHandle([global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string attributeFullName);

    /// <summary>
    /// The text is marshalled as a UTF-16 copy for the call only. Nothing here returns whether the
    /// message was recorded; a failing HRESULT would throw.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddErrorMessage([global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string errorMessage);

    /// <summary>
    /// Warning counterpart of AddErrorMessage, with identical marshalling.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddWarningMessage([global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string warningMessage);

    /// <summary>
    /// The AttributeInfo is passed by address. The new attribute's id comes back in pAttributeId
    /// for use by id-based calls such as DeleteDynamicAttributes.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddAttribute([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()] ref AttributeInfo pAttributeInfo, [global::System.Runtime.InteropServices.Out()] out short pAttributeId);

    /// <summary>
    /// Unlike AddAttribute, which yields a numeric id, deletion here is by name, sent as a
    /// temporary BSTR.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void DeleteAttribute([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string AttribtueName);

    /// <summary>
    /// Returns a bare IUnknown that the caller must cast to a specific interface before use.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)]
    object GetGalaxy();

    /// <summary>
    /// Takes no arguments and returns the short from the native out parameter directly.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    short GetParentPrimitiveId();

    /// <summary>
    /// The execution-order struct is passed by value here but received through an out parameter in
    /// GetPrimitivesExecutionOrder. A round trip therefore means get, modify the copy, then set.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void SetPrimitivesExecutionOrder([global::System.Runtime.InteropServices.In()] short sPrimitiveId, [global::System.Runtime.InteropServices.In()] PrimitiveExecutionOrderInfo executionOrderInfo);

    /// <summary>
    /// The struct is filled by the callee. Its contents are only defined when the call does not
    /// throw.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetPrimitivesExecutionOrder([global::System.Runtime.InteropServices.In()] short sPrimitiveId, [global::System.Runtime.InteropServices.Out()] out PrimitiveExecutionOrderInfo pExecutionOrderInfo);

    /// <summary>
    /// Only a reference to one AttributeInfo is passed; sCount tells the callee how many entries to
    /// read from there. For example, to add three attributes, pass ref array[0] with sCount 3. The
    /// result count comes back in psCount. The result-array pointer is handed over as a raw IntPtr
    /// the marshaller does not interpret.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void AddDynamicAttributes([global::System.Runtime.InteropServices.In()] bool vbNoErrorChecking, [global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()] short sCount, [global::System.Runtime.InteropServices.In()] ref AttributeInfo pAttributeInfoArray, [global::System.Runtime.InteropServices.Out()] out eAttributeOperationResultCode peResultCode, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, [global::System.Runtime.InteropServices.Out()] out short psCount, [global::System.Runtime.InteropServices.Out()] System.IntPtr ppAttributeOperationResultArray);

    /// <summary>
    /// Same pattern as AddDynamicAttributes, but with ids rather than infos. Pass ref ids[0] and
    /// set sCount to the number of ids that follow it in memory.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void DeleteDynamicAttributes([global::System.Runtime.InteropServices.In()] bool vbNoErrorChecking, [global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()] short sCount, [global::System.Runtime.InteropServices.In()] ref short pAttributeIdArray, [global::System.Runtime.InteropServices.Out()] out eAttributeOperationResultCode peResultCode, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, [global::System.Runtime.InteropServices.Out()] out short psCount, [global::System.Runtime.InteropServices.Out()] System.IntPtr ppAttributeOperationResultArray);

    /// <summary>
    /// The names go as an array of BSTRs. The count tells the callee how many to read.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void DeleteDynamicAttributesByNames([global::System.Runtime.InteropServices.In()] bool vbNoErrorChecking, [global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()] short sCount, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = global::System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex = 2)] string[] pbstrAttributeNameArray, [global::System.Runtime.InteropServices.Out()] out eAttributeOperationResultCode peResultCode, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason, [global::System.Runtime.InteropServices.Out()] out short psCount, [global::System.Runtime.InteropServices.Out()] System.IntPtr ppAttributeOperationResultArray);

    /// <summary>
    /// Both names go as temporary BSTRs. The outcome comes back as a result code plus a reason
    /// string instead of the status enum used by the primitive calls.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void RenameDynamicAttribute([global::System.Runtime.InteropServices.In()] short primitiveId, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAttributeName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAttributeNewName, [global::System.Runtime.InteropServices.Out()] out eAttributeOperationResultCode peResultCode, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrReason);

    /// <summary>
    /// Reports the version through an out short. Its value is only meaningful when the call
    /// completes without an exception.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetPrimitiveMajorVersion([global::System.Runtime.InteropServices.In()] short sPrimitiveId, [global::System.Runtime.InteropServices.Out()] out short psMajorVersion);

    /// <summary>
    /// The property selector chooses which aspect of the named attribute is read into the
    /// caller-supplied MxValue. The result code, not an exception, tells whether the lookup found
    /// anything.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetObjectAttribute([global::System.Runtime.InteropServices.In()] Namespace namespaceId, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string objectName, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string attributeName, [global::System.Runtime.InteropServices.In()] EATTRIBUTEPROPERTY property, [global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] MxValue value, [global::System.Runtime.InteropServices.Out()] out GetObjectAttributeResultCode result);

    /// <summary>
    /// Count arrives as an out int. The info pointer is passed as a raw IntPtr value, so any data
    /// behind it has to be read and released by the caller by hand.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void ListObjectInfoByCategory([global::System.Runtime.InteropServices.In()] ECATEGORY category, [global::System.Runtime.InteropServices.In()] QueryObjectNameInfoTypes type, [global::System.Runtime.InteropServices.Out()] out int Count, [global::System.Runtime.InteropServices.Out()] System.IntPtr ObjectNameInfo);

    /// <summary>
    /// The security object comes back as an untyped IUnknown and must be cast before use.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    void GetSecurityAccessForPackage([global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object securityAccess);

    /// <summary>
    /// Returns the identifier as a BSTR-backed string, not a System.Guid. Callers needing a Guid
    /// must parse it and handle a format that does not parse.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetCategoryPackageGUID();

    /// <summary>
    /// The path is returned as a string converted from a BSTR. The marshaller frees the native copy
    /// after conversion.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
    string GetFileStoragePath();

    /// <summary>
    /// The file name goes in as a temporary BSTR. The bool comes from the native out parameter
    /// through the runtime's default bool marshalling for COM methods.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    bool DoesFileExistInFileObjectStorage([global::System.Runtime.InteropServices.In()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
}
