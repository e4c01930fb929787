using System;
using System.Xml;
using Microsoft.VisualBasic;
using ObjectDesignServerInterop;

namespace ObjectDesignServer
{
    /// <summary>
    /// Kinds of design document. StandardToolsetsText is indexed by these values.
    /// </summary>
    public enum DocumentTypeEnum
    {
        aaDOC_UNKNOWN,
        aaDOC_OBJECT_TEMPLATE,
        aaDOC_PRIMITIVE_TEMPLATE,
        aaDOC_LIB_TEMPLATE,
        aaDOC_AUTO_TEMPLATE,
        aaDOC_AUTOMATION_OBJECT,
        aaDOC_LIB_OBJECT
    }

    /// <summary>
    /// Shared state of the loaded design: the document, the event source, the live-object counters
    /// and the text tables that the definitions read and write.
    /// </summary>
    public static class ObjectDesign
    {
        /// <summary>Property elements that an attribute override node may hold.</summary>
        public enum AttributeOverridePropertyNameEnum
        {
            Value,
            Locked,
            SecurityClassification
        }

        public static readonly string[] AttributeOverridePropertyNames = { "Value", "Locked", "SecurityClassification" };

        /// <summary>Default toolset of a new definition, indexed by DocumentTypeEnum.</summary>
        public static readonly string[] StandardToolsetsText =
            { "Unknown", "Object Templates", "Custom", "Library Templates", "Automation Templates", "Automation Objects", "Libraries" };

        /// <summary>ObjectCategory element texts, in the order of ECATEGORY.</summary>
        public static readonly string[] ObjectCategoryEnumText =
        {
            "UNDEFINED", "ARUNTIME_OBJECT", "AUTOMATIONOBJECT", "LIB_TEMPLATE", "SIMPLEEVENT", "EXTENSION", "EVENTHANDLER",
            "PRESENTATIONOBJECT", "VIEWACE_EXTENSION", "STRUCTURE", "WRAPPER_OBJECT", "IO_SERVER", "ALM_EMBEDDEDCONTROLLED",
            "ALARM_PROVIDER"
        };

        /// <summary>Class id of the default BRO; a definition stores its BRO_CLSID only when it differs.</summary>
        public static readonly VBGUID BRO_CLSID = CommonRoutines.GuidFromString("{5B1B0E57-6C0F-4E7A-9D2B-3F2C8A61D4E0}", true);

        public static XmlDocument Doc;
        public static DesignEventClass DesignEvent = new DesignEventClass();
        public static ObjectDefinition TopLevelObject;
        /// <summary>Primitive documents loaded by AddExisting, keyed by file name.</summary>
        public static Collection LoadedPriDOMS = new Collection();
        public static int ObjectDefinitionCount;
        public static int AttributeInstancesCount;
        public static int HostFeaturesCount;

        /// <summary>
        /// Loads a design document as the IDE does: the document becomes Doc, and its
        /// ObjectDefinition element becomes the top-level object.
        /// </summary>
        public static ObjectDefinition Load(XmlDocument Document, DocumentTypeEnum DocumentType)
        {
            Doc = Document;
            XmlNode Node = Document.DocumentElement.Name == "ObjectDefinition"
                ? Document.DocumentElement : Document.DocumentElement.SelectSingleNode("//ObjectDefinition");
            TopLevelObject = new ObjectDefinition();
            TopLevelObject.Initialize(Node, DocumentType);
            return TopLevelObject;
        }

        public static ECATEGORY ObjectCategoryFromString(string Text)
        {
            for (int i = 0; i < ObjectCategoryEnumText.Length; i++)
                if (string.Equals(ObjectCategoryEnumText[i], Text, StringComparison.OrdinalIgnoreCase))
                    return (ECATEGORY)i;
            return default(ECATEGORY);
        }

        /// <summary>The document type of an object of the given category; the inverse of FixDOM's choice.</summary>
        public static DocumentTypeEnum DocumentTypeFor(ECATEGORY Category)
        {
            switch (Category)
            {
                case ECATEGORY.aaCATEGORY_AUTOMATIONOBJECT: return DocumentTypeEnum.aaDOC_AUTOMATION_OBJECT;
                case ECATEGORY.aaCATEGORY_LIB_TEMPLATE: return DocumentTypeEnum.aaDOC_LIB_OBJECT;
                default: return DocumentTypeEnum.aaDOC_OBJECT_TEMPLATE;
            }
        }

        /// <summary>Primitives load from plain files in this port, so nothing is extracted to clean up.</summary>
        public static void CleanupExtractedFiles()
        {
        }

        public static void GCReclaimMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
