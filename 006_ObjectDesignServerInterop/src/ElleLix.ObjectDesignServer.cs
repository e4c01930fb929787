/*
 * Declares managed views of native COM objects so .NET code can call into an object-design server:
 * a file-package interface, a typed value object and an object-definition object. The value object
 * is written with Put* calls and read back with Get* calls. Every method is extern with a body
 * supplied by the runtime, so each call is forwarded through COM: strings cross as BSTR or LPWStr,
 * and a failing HRESULT surfaces as an exception instead of a return code. The structs fix the
 * memory layout of records passed across that boundary, and the enums name the integer codes those
 * records and methods carry. The classes declare no fields; all state lives in the native objects
 * they wrap.
 */
namespace ObjectDesignServerInterop {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Because of ComImport, the runtime uses the Guid as the IID when it queries a native object
    /// for this interface. Early-bound calls go through vtable slots in declaration order, so
    /// members here must not be reordered, inserted or removed. The DispId values are only used for
    /// late-bound IDispatch calls.
    /// </summary>
    [ComImport()]
    [Guid("494E81F8-858F-4BCF-A81B-601FD4BF7CB3")]
    [SuppressUnmanagedCodeSecurity()]
    [TypeLibType(4160)]
    public interface IaaFilePackage : IWWFileCabinet {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means there is no managed body; the runtime
        /// generates the COM call stub, and the same holds for every member below.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void Create([In()] [MarshalAs(UnmanagedType.BStr)] string CABFileName);
        /// <summary>
        /// bAddDuplicate is a 16-bit flag, not a bool. Its default of 0 is compiled into each
        /// calling site, so editing the default here only affects callers that are rebuilt.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void AddFile([In()] [MarshalAs(UnmanagedType.BStr)] string FileName, [In()] short bAddDuplicate = 0);
        /// <summary>
        /// Both defaults (0 and 1) are constants baked into callers, as with AddFile.
        /// sCompressionType is passed through unchecked on the managed side.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(9)]
        void AddFileWithPath([In()] [MarshalAs(UnmanagedType.BStr)] string FileName, [In()] [MarshalAs(UnmanagedType.BStr)] string InternalPath, [In()] short bAddDuplicate = 0, [In()] short sCompressionType = 1);
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        void Close();
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        void Open([In()] [MarshalAs(UnmanagedType.BStr)] string CABFileName);
        /// <summary>
        /// The returned BSTR is converted to a managed string by the marshaler, which then frees
        /// the native copy, so callers never release it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743813)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FileName([In()] int nIndex);
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610743814)]
        int FileCount();
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        void ExtractAllFiles([In()] [MarshalAs(UnmanagedType.BStr)] string ExtractDirectory);
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        void CloseExtraction();
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        void ExtractSingleFile([In()] [MarshalAs(UnmanagedType.BStr)] string ExtractDirectory, [In()] [MarshalAs(UnmanagedType.BStr)] string ExtractFileName);
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1000)]
        void SetFormat([In()] EPACKAGEFILETYPE eFileType);
        /// <summary>
        /// Without a MarshalAs, a bool in a COM interop signature travels as a VARIANT_BOOL (-1
        /// true, 0 false). The same holds for PutBoolean, GetBoolean and the bool parameters of
        /// ObjectDefinitionClass.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1001)]
        bool IsZipFormat([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1002)]
        void CreateEx([In()] [MarshalAs(UnmanagedType.BStr)] string FileName);
    }

    /// <summary>
    /// With ComImport on a class, "new MxValueClass()" asks COM to activate the CLSID in the Guid.
    /// If that class is not registered on the machine, construction throws a COMException.
    /// ClassInterfaceType.None means no class interface is generated, so callers reach the object
    /// through IMxValue or MxValue.
    /// </summary>
    [ComImport()]
    [GuidAttribute("51D955B1-B086-11D2-BFB1-00104B5F96A7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComConversionLoss()]
    [SuppressUnmanagedCodeSecurity()]
    [TypeLibType(2)]
    public class MxValueClass : IMxValue, MxValue {
        /// <summary>
        /// The first five members take the shape of stream persistence: GetClassID, IsDirty, Load,
        /// Save and GetSizeMax all operate against an IStream supplied by the caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetClassID(out System.Guid pClassID);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void IsDirty();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Load([In()] [MarshalAs(UnmanagedType.Interface)] IStream pstm);
        
        /// <summary>
        /// fClearDirty is a 32-bit integer flag, so any nonzero value counts as set.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Save([In()] [MarshalAs(UnmanagedType.Interface)] IStream pstm, [In()] int fClearDirty);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetSizeMax(out _ULARGE_INTEGER pcbSize);
        
        /// <summary>
        /// Clone hands back a separate COM reference through the out parameter, not the instance it
        /// was called on.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Clone([MarshalAs(UnmanagedType.Interface)] out MxValue ppMxValue);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Empty();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutBoolean([In()] bool newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutInteger([In()] int newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutFloat([In()] float newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutDouble([In()] double newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutString([In()] [MarshalAs(UnmanagedType.LPWStr)] string newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutTime([In()] ref VBFILETIME pNewVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutElapsedTime([In()] ref VB_LARGE_INTEGER pNewVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutMxReference([In()] [MarshalAs(UnmanagedType.Interface)] IMxReference newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutMxStatus([In()] ref MxStatus newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutMxDataType([In()] MxDataType newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutMxSecurityClassification([In()] MxSecurityClassification newVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutMxDataQuality([In()] ref short newVal);
        
        /// <summary>
        /// guid is an int here and is passed as a plain number. Because byte is blittable, "ref
        /// buffer[0]" pins the array and gives the native side the buffer's address without
        /// copying. structSize must then state how many bytes follow that first element.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutCustomStruct([In()] int guid, [In()] int structSize, [In()] ref byte pStruct);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutCustomEnum([In()] [MarshalAs(UnmanagedType.LPWStr)] string value, [In()] short ordinal, [In()] short primitiveId, [In()] short attributeId);
        
        /// <summary>
        /// GetDataType and GetMxDataType both return MxDataType and are separate vtable slots;
        /// neither forwards to the other on the managed side.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern MxDataType GetDataType();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool GetBoolean();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetInteger();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern float GetFloat();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern double GetDouble();
        
        /// <summary>
        /// The marshaler frees the BSTR after copying it into the managed string.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetString();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetTime(out VBFILETIME pVal);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern VB_LARGE_INTEGER GetElapsedTime();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IMxReference GetMxReference();
        
        /// <summary>
        /// MxStatus comes back by value, so the caller gets a copy laid out as described on that
        /// struct.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern MxStatus GetMxStatus();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern MxDataType GetMxDataType();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern MxSecurityClassification GetMxSecurityClassification();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern short GetMxDataQuality();
        
        /// <summary>
        /// pStruct is an IntPtr passed by value, so the marshaler neither allocates nor reads that
        /// memory. The caller must supply a buffer, read it afterwards with Marshal APIs, and free
        /// it.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCustomStruct(out int pGuid, out int pStructSize, [Out()] IntPtr pStruct);
        
        /// <summary>
        /// The four outputs correspond one to one, in the same order, to the four inputs of
        /// PutCustomEnum.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCustomEnum([MarshalAs(UnmanagedType.BStr)] out string pValue, out short pOrdinal, out short pPrimitiveId, out short pAttributeId);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDimensionCount(out short nDimensions);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutElement([In()] int index, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        /// <summary>
        /// Unlike Clone, GetElement takes an existing MxValue as an input, so the caller creates
        /// the target instance before the call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetElement([In()] int index1, [In()] [MarshalAs(UnmanagedType.Interface)] MxValue pMxValue);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDimensionSize(out int pSize);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutCustomStructVB([In()] int guid, [In()] [Out()] ref System.Array pStruct);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetCustomStructVB(out int pGuid, [In()] [Out()] ref System.Array pStruct);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutInternationalStrings([In()] int Count, [In()] ref InternationalizedString strings);
        
        /// <summary>
        /// The array crosses as a SAFEARRAY whose VT_RECORD elements have the layout of
        /// InternationalizedString. Its elements must therefore be that struct type.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutInternationalStringsVB([In()] [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(InternationalizedString))] ref System.Array ppsa);
        
        /// <summary>
        /// As with GetCustomStruct, locals is a caller-owned address that the marshaler passes
        /// through untouched. Count is the only size information returned.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetInternationalStrings(out int Count, [Out()] IntPtr locals);
        
        /// <summary>
        /// In and Out are both set, so the SAFEARRAY the callee leaves behind is marshaled back
        /// into ppsa after the call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetInternationalStringsVB([In()] [Out()] [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_RECORD, SafeArrayUserDefinedSubType=typeof(InternationalizedString))] ref System.Array ppsa);
        
        /// <summary>
        /// The locale is a plain int, and the string for it comes back as a BSTR freed by the
        /// marshaler.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetInternationalString([In()] int locale);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PutInternationalString([In()] int locale, [In()] [MarshalAs(UnmanagedType.BStr)] string InternationalizedString);
    }

    /// <summary>
    /// This is a COM coclass like MxValueClass: constructing it activates the Guid's CLSID. It
    /// declares five members, each with an explicit DispId.
    /// </summary>
    [ComImport()]
    [GuidAttribute("C9C80DEA-1CE0-402A-80FF-004667CFBF64")]
    [ClassInterface(ClassInterfaceType.None)]
    [SuppressUnmanagedCodeSecurity()]
    public class ObjectDefinitionClass : _ObjectDefinition, ObjectDefinition {
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610809397)]
        public virtual extern void SetMajorVersion([In()] short NewVersion);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610809360)]
        public virtual extern void SetIDsAndOverrides();
        
        /// <summary>
        /// DeleteRenamedFiles defaults to true at the calling site when omitted.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610809362)]
        public virtual extern void Save([In()] bool DeleteRenamedFiles = true);
        
        /// <summary>
        /// Because Path carries Optional with no default value, C# callers may omit it;
        /// PromptIfDirty defaults to true.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610809363)]
        public virtual extern void SaveToCAB([Optional()] [In()] [MarshalAs(UnmanagedType.BStr)] string Path, [In()] bool PromptIfDirty = true);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1610809366)]
        public virtual extern void Destruct();
    }

    /// <summary>
    /// Sequential layout keeps fields in the order written. All five fields are 2 bytes wide, so
    /// Pack=2 adds no padding and Marshal.SizeOf gives 5 × 2 = 10 bytes. Reordering or widening a
    /// field changes the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=2)]
    public struct MxAttributeHandle {
        public short primitiveId;
        public short attributeId;
        public short propertyId;
        public ushort signature;
        public short index1;
    }

    /// <summary>
    /// The single enum field is 4 bytes. A zero-initialized ObjectContext reads as
    /// eCreatedByUndefined.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [GuidAttribute("3BCAE784-9DA2-46E8-9506-D00CE6D6E1B5")]
    public struct ObjectContext {
        public ObjectCreatedByOperation createdBy;
    }

    /// <summary>
    /// Pack=4 caps field alignment at 4 bytes. On x64 the BSTR pointer takes 8 bytes and the enum
    /// sits at offset 8, giving 12 bytes rather than 16. On x86 the size is 4 + 4 = 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct ObjectNameInfo {
        [MarshalAs(UnmanagedType.BStr)] public string bstrTagname;
        public Namespace namespaceId;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [ComConversionLoss()]
    public struct PrimitiveAttributeTableEntry {
        /// <summary>
        /// attributeData is an untyped address: the marshaler copies the pointer value only and
        /// never follows it.
        /// </summary>
        [ComConversionLoss()] public IntPtr attributeData;
    }

    /// <summary>
    /// The Guid identifies this record type when it travels as a VT_RECORD element, as in the *VB
    /// string methods of MxValueClass. The layout is 8 bytes on x86 and 12 on x64, because Pack=4
    /// places the BSTR pointer at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    [GuidAttribute("43529BD9-3860-4343-BC7E-697B9F8B344D")]
    public struct InternationalizedString {
        public int locale;
        [MarshalAs(UnmanagedType.BStr)] public string internationalizedStr;
    }

    /// <summary>
    /// With Pack=4, success sits at offset 0 and is followed by 2 padding bytes. category is at 4,
    /// detectedBy at 8 and detail at 12, and the 14 bytes are rounded up to 16. A zeroed MxStatus
    /// reads as category MxCategoryOk and detectedBy MxSourceRequestingLmx, with success and detail
    /// both 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct MxStatus {
        public short success;
        public MxStatusCategory category;
        public MxStatusSource detectedBy;
        /// <summary>
        /// detail is a short, so an MxStatusDetail value needs an explicit cast. Every defined code
        /// fits, since the largest (8000) is below 32767.
        /// </summary>
        public short detail;
    }

    /// <summary>
    /// -1 marks an undefined classification; the defined levels run from 0 to 6 and are ordinary
    /// ints with no flag semantics.
    /// </summary>
    public enum MxSecurityClassification {
        MxSecurityUndefined = -1,
        MxSecurityFreeAccess = 0,
        MxSecurityOperate = 1,
        MxSecuritySecuredWrite = 2,
        MxSecurityVerifiedWrite = 3,
        MxSecurityTune = 4,
        MxSecurityConfigure = 5,
        MxSecurityViewOnly = 6,
    }

    /// <summary>
    /// -1 is the unknown sentinel and 0 is MxCategoryOk. Values 2 through 8 name warning and error
    /// kinds.
    /// </summary>
    public enum MxStatusCategory {
        MxStatusCategoryUnknown = -1,
        MxCategoryOk = 0,
        MxCategoryPending = 1,
        MxCategoryWarning = 2,
        MxCategoryCommunicationError = 3,
        MxCategoryConfigurationError = 4,
        MxCategoryOperationalError = 5,
        MxCategorySecurityError = 6,
        MxCategorySoftwareError = 7,
        MxCategoryOtherError = 8,
    }

    /// <summary>
    /// The codes fall into three separate ranges: 0–26, 1000–1015 and 8000. A detail read from
    /// MxStatus may fall between them, and then Enum.IsDefined returns false even though the cast
    /// succeeds.
    /// </summary>
    public enum MxStatusDetail {
        MX_S_Success = 0,
        MX_E_RequestTimedOut = 1,
        MX_E_PlatformCommunicationError = 2,
        MX_E_InvalidPlatformId = 3,
        MX_E_InvalidEngineId = 4,
        MX_E_EngineCommunicationError = 5,
        MX_E_InvalidReference = 6,
        MX_E_NoGalaxyRepository = 7,
        MX_E_InvalidObjectId = 8,
        MX_E_ObjectSignatureMismatch = 9,
        MX_E_AttributeSignatureMismatch = 10,
        MX_E_ResolvingAttribute = 11,
        MX_E_ResolvingObject = 12,
        MX_E_WrongDataType = 13,
        MX_E_WrongNumberOfDimensions = 14,
        MX_E_InvalidIndex = 15,
        MX_E_IndexOutOfOrder = 16,
        MX_E_DimensionDoesNotExist = 17,
        MX_E_ConversionNotSupported = 18,
        MX_E_UnableToConvertString = 19,
        MX_E_Overflow = 20,
        MX_E_NmxVersionMismatch = 21,
        MX_E_NmxInvalidCommand = 22,
        MX_E_LmxVersionMismatch = 23,
        MX_E_LmxInvalidCommand = 24,
        MX_E_GalaxyRepositoryBusy = 25,
        MX_E_EngineOverloaded = 26,
        MX_E_InvalidPrimitiveId = 1000,
        MX_E_InvalidAttributeId = 1001,
        MX_E_InvalidPropertyId = 1002,
        MX_E_IndexOutOfRange = 1003,
        MX_E_DataOutOfRange = 1004,
        MX_E_IncorrectDataType = 1005,
        MX_E_NotReadable = 1006,
        MX_E_NotWriteable = 1007,
        MX_E_WriteAccessDenied = 1008,
        MX_E_UnknownError = 1009,
        MX_E_ObjectInitializing = 1010,
        MX_E_EngineInitializing = 1011,
        MX_E_SecuredWrite = 1012,
        MX_E_VerifiedWrite = 1013,
        MX_E_NoAlarmAckPrivilege = 1014,
        MX_E_AlarmAckedAlready = 1015,
        MX_E_AutomationObjectSpecificError = 8000,
    }

    /// <summary>
    /// Apart from the -1 sentinel, the values come in requesting/responding pairs: even numbers are
    /// the requesting side and the next odd number is the matching responding side (0/1, 2/3, 4/5).
    /// </summary>
    public enum MxStatusSource {
        MxSourceUnknown = -1,
        MxSourceRequestingLmx = 0,
        MxSourceRespondingLmx = 1,
        MxSourceRequestingNmx = 2,
        MxSourceRespondingNmx = 3,
        MxSourceRequestingAutomationObject = 4,
        MxSourceRespondingAutomationObject = 5,
    }

    /// <summary>
    /// MxDataTypeEND (17) is one past the last real type, MxBigString (16). It can therefore act as
    /// an exclusive bound: the range MxNoData up to MxDataTypeEND covers 17 values, 0 through 16.
    /// </summary>
    public enum MxDataType {
        MxDataTypeUnknown = -1,
        MxNoData = 0,
        MxBoolean = 1,
        MxInteger = 2,
        MxFloat = 3,
        MxDouble = 4,
        MxString = 5,
        MxTime = 6,
        MxElapsedTime = 7,
        MxReferenceType = 8,
        MxStatusType = 9,
        MxDataTypeEnum = 10,
        MxSecurityClassificationEnum = 11,
        MxDataQualityType = 12,
        MxQualifiedEnum = 13,
        MxQualifiedStruct = 14,
        MxInternationalizedString = 15,
        MxBigString = 16,
        MxDataTypeEND = 17,
    }

    /// <summary>
    /// As with MxDataType, MxAttributeCategoryEND (19) is one past the last real category (18), and
    /// -1 marks an undefined category.
    /// </summary>
    public enum MxAttributeCategory {
        MxCategoryUndefined = -1,
        MxCategoryPackageOnly = 0,
        MxCategoryPackageOnly_Lockable = 1,
        MxCategoryCalculated = 2,
        MxCategoryCalculatedRetentive = 3,
        MxCategoryWriteable_U = 4,
        MxCategoryWriteable_S = 5,
        MxCategoryWriteable_US = 6,
        MxCategoryWriteable_UC = 7,
        MxCategoryWriteable_USC = 8,
        MxCategoryWriteable_UC_Lockable = 9,
        MxCategoryWriteable_USC_Lockable = 10,
        MxCategoryWriteable_C_Lockable = 11,
        MxCategory_SystemSetsOnly = 12,
        MxCategory_SystemInternal = 13,
        MxCategory_SystemWriteable = 14,
        MxCategory_Constant = 15,
        MxCategory_SystemInternal_Browsable = 16,
        MxCategory_CalculatedPackage = 17,
        MxCategory_DeleteAfterStartup = 18,
        MxAttributeCategoryEND = 19,
    }

    /// <summary>
    /// -1 is the undefined sentinel; 0 through 2 are the reported resolution states.
    /// </summary>
    public enum MxResolutionStatus {
        MxReferenceUndefined = -1,
        MxReferenceUnresolved = 0,
        MxReferenceResolved = 1,
        MxReferenceAttributeNotPresent = 2,
    }

    /// <summary>
    /// MxPropertyLockedEnumEND (3) follows the same one-past-the-last pattern as the other END
    /// members, and -1 is undefined.
    /// </summary>
    public enum MxPropertyLockedEnum {
        MxUndefinedLockedStatus = -1,
        MxUnLocked = 0,
        MxLockedInMe = 1,
        MxLockedInParent = 2,
        MxPropertyLockedEnumEND = 3,
    }

    /// <summary>
    /// Undefined is 0, so the namespaceId of a zero-initialized ObjectNameInfo reads as Undefined.
    /// </summary>
    public enum Namespace {
        Undefined = 0,
        AutomationObject = 1,
        BackupObject = 2,
        VisualElement = 3,
    }

    /// <summary>
    /// eCreatedByUndefined is 0, matching the zero default of ObjectContext.createdBy; the other
    /// operations are numbered 1 through 5.
    /// </summary>
    public enum ObjectCreatedByOperation {
        eCreatedByUndefined = 0,
        eCreatedByCreateObject = 1,
        eCreatedByImportObject = 2,
        eCreatedByGRLoad = 3,
        eCreatedByCheckIn = 4,
        eCreatedByMigrate = 5,
    }
}
