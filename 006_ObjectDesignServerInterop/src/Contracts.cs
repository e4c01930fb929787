namespace ObjectDesignServerInterop
{
    using System.Collections;

    // Contract types that the declarations of this folder name and no file holds. Their native
    // layouts and values are not known here: the enums carry only the members that callers name,
    // and the structs only the fields that callers read.

    public enum EPRIMITIVEOPSTATUS { }
    public enum EATTRIBUTEPROPERTY { }
    public enum ERELATIVEPRIMITIVETYPE { }
    public enum E_CONFIG_PRIMITIVE_ATTRIBUTE_SCOPE { }
    public enum ECALLCONTEXTFLAG { }
    public enum EPACKAGESTATUS { }
    public enum EPACKAGEFILETYPE { }
    public enum QueryObjectNameInfoTypes { }
    public enum GetObjectAttributeResultCode { }

    /// <summary>
    /// Object categories. ObjectDesign.ObjectCategoryEnumText lists their texts in this order, and
    /// 0 is the category of an object that names none.
    /// </summary>
    public enum ECATEGORY
    {
        aaCATEGORY_UNDEFINED,
        aaCATEGORY_ARUNTIME_OBJECT,
        aaCATEGORY_AUTOMATIONOBJECT,
        aaCATEGORY_LIB_TEMPLATE,
        aaCATEGORY_SIMPLEEVENT,
        aaCATEGORY_EXTENSION,
        aaCATEGORY_EVENTHANDLER,
        aaCATEGORY_PRESENTATIONOBJECT,
        aaCATEGORY_VIEWACE_EXTENSION,
        aaCATEGORY_STRUCTURE,
        aaCATEGORY_WRAPPER_OBJECT,
        aaCATEGORY_IO_SERVER,
        aaCATEGORY_ALM_EMBEDDEDCONTROLLED,
        aaCATEGORY_ALARM_PROVIDER
    }

    public struct AttributeHandle { }
    public struct AttributeInfo { }
    public struct AttributeInfoEx { }
    public struct AttributeOperationResult { }
    public struct PrimitiveExecutionOrderInfo { }
    public struct SetInfo { }
    public struct StartupInfo { }
    public struct VBFILETIME { }
    public struct VB_LARGE_INTEGER { }

    /// <summary>One byte of a VBGUID.</summary>
    public struct VBBYTE { public byte Value; }

    /// <summary>One 16-bit word of a VBGUID.</summary>
    public struct VBINT { public short Value; }

    public interface IMxValue { }
    public interface MxValue : IMxValue { }
    public interface IMxReference { }
    public interface IEventPublisher { }
    public interface IPrimitiveRuntimeSite { }
    public interface Version { }
    public interface _ObjectDefinition { }
    public interface ObjectDefinition : _ObjectDefinition { }
    public interface AttributeDefinition { }
    public interface AttributeInstance { }
    public interface AttributeInstances { }
    public interface PrimitiveInstance { }
    public interface VersionsToMigrate : _VersionsToMigrate { }

    /// <summary>The child primitives of a primitive definition.</summary>
    public interface PrimitiveInstances : IEnumerable
    {
        PrimitiveInstance AddExisting(string FileName, bool Reusable, string ExternalName);
    }

    public interface _PrimitiveDefinition
    {
        string Vendor { set; }
        short MajorVersion { set; }
        VBGUID Runtime_CLSID { get; set; }
        PrimitiveInstances ChildPrimitives { get; }
        void SetMajorVersion(short NewVersion);
    }

    public interface PrimitiveDefinition : _PrimitiveDefinition { }

    /// <summary>A 1-based list of host feature GUIDs.</summary>
    public interface HostFeatures
    {
        int Count { get; }
        VBGUID this[short Index] { get; }
    }
}
