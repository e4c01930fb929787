/*
 * Tests the object-design module through its static entry points. Each test builds a small
 * ObjectDefinition XML document and loads it with ObjectDesign.Load. It then drives the returned
 * definition's getters and setters and reads the module-wide Doc back with XPath. The constructor
 * hooks the static DesignEvent so that validation messages and add and modify notifications land
 * in per-instance fields for the assertions. Doc, DesignEvent, LoadedPriDOMS and the definition
 * counters are all module-wide, so the last test checks that Destruct returns those counters to
 * the values seen before loading.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ObjectDesignServer;
using ObjectDesignServerInterop;
using Xunit;
using Definition = ObjectDesignServer.ObjectDefinition;
using Features = ObjectDesignServerInterop.HostFeatures;

namespace Tests.ObjectDesign
{
    // The module's state is static, so these tests share one collection and run one at a time.
    [Collection("ObjectDesign")]
    public class ObjectDesignTests
    {
        /// <summary>
        /// Messages from the Error event, in the order they were raised; several tests compare the
        /// whole list or index into it.
        /// </summary>
        private readonly List<string> Errors = new List<string>();
        /// <summary>
        /// Counts of ObjDefinitionAdded and ObjDefinitionModified events seen since this test
        /// instance was built.
        /// </summary>
        private int Added, Modified;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test installs a fresh
        /// DesignEventClass and starts with empty Errors and zero counters.
        /// </summary>
        public ObjectDesignTests()
        {
            var ev = ObjectDesignServer.ObjectDesign.DesignEvent = new DesignEventClass();
            // The ref result and the last argument of the Error handler are ignored; only the
            // message is kept.
            ev.Error += (string m, ref short r, short b) => Errors.Add(m);
            ev.ObjDefinitionAdded += d => Added++;
            ev.ObjDefinitionModified += d => Modified++;
        }

        /// <summary>
        /// Wraps the given XML in an ObjectDefinition element whose Name is Pump, so an empty body
        /// yields a definition named Pump with every other element left to Load's defaults.
        /// </summary>
        private static Definition Load(string body, DocumentTypeEnum type = DocumentTypeEnum.aaDOC_AUTOMATION_OBJECT)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<ObjectDefinition><Name>Pump</Name>" + body + "</ObjectDefinition>");
            return ObjectDesignServer.ObjectDesign.Load(doc, type);
        }

        /// <summary>
        /// Runs an XPath query against the module's current Doc and returns null, not an exception,
        /// when no node matches; tests use that null to prove an element was removed.
        /// </summary>
        private static string Text(string path) => ObjectDesignServer.ObjectDesign.Doc.SelectSingleNode(path)?.InnerText;
        /// <summary>
        /// The tests pass GUID text both with and without braces through this helper.
        /// </summary>
        private static VBGUID Guid(string s) => CommonRoutines.GuidFromString(s, true);
        /// <summary>
        /// Gives GUID text without braces, which is the form the required-feature check compares
        /// against.
        /// </summary>
        private static string Str(VBGUID g) => CommonRoutines.StringFromGUID(g, false);

        [Fact]
        public void LoadAddsMissingElementsWithDefaults()
        {
            // An empty body shows what Load fills in by itself, and raises ObjDefinitionAdded
            // exactly once.
            var def = Load("");
            Assert.Equal(1, Added);
            Assert.Equal("Pump", def.get_Name());
            // The main primitive's internal name is taken from the definition name when none is
            // stored.
            Assert.Equal("Pump", ((ObjectDesignServer.PrimitiveDefinition)def.get_MainPrimitive()).internalName);
            Assert.Equal(1, def.get_SchemaVersion());
            Assert.Equal(1, def.get_MinorVersion());
            Assert.Equal(1, def.get_MajorVersion());
            Assert.Equal("", def.get_Vendor());
            // The default toolset is the entry at index 5 of StandardToolsetsText.
            Assert.Equal(ObjectDesignServer.ObjectDesign.StandardToolsetsText[5], def.get_ToolsetName());
            Assert.Equal(ECATEGORY.aaCATEGORY_AUTOMATIONOBJECT, def.get_ObjectCategory());
            Features req = def.get_RequiredHostFeatures();
            Assert.Equal(1, req.Count);
            // Host-feature collections are indexed from 1, so req[1] is the only entry of a
            // one-item collection.
            Assert.Equal("46AA51F8-9D9D-43CF-9D04-2406F5FE5156", Str(req[1]));
            Assert.Equal(0, def.get_SupportedHostFeatures().Count);
            Assert.False(def.get_HasCfgOnPostUndoCheckOut());
            // The CustomIDEBehavior element is present after loading with its exists attribute set
            // to the text false.
            Assert.Equal("false", Text("//CustomIDEBehavior/@exists"));
            Assert.True(def.get_EnableObjectViewerMenu());
        }

        [Fact]
        public void LoadKeepsExistingCategoryAndAddsNoDefaultFeature()
        {
            // A stored category is kept, and in that case no RequiredHostFeatures element is
            // added; a BRO_CLSID holding the all-zero GUID is dropped on load.
            var def = Load("<ObjectCategory>STRUCTURE</ObjectCategory><BRO_CLSID>00000000-0000-0000-0000-000000000000</BRO_CLSID>");
            Assert.Equal(ECATEGORY.aaCATEGORY_STRUCTURE, def.get_ObjectCategory());
            Assert.Null(Text("//RequiredHostFeatures"));
            Assert.Null(Text("//BRO_CLSID"));
        }

        [Fact]
        public void LoadGivesAStoredCategoryItsDefaultHostFeatures()
        {
            // Loading with the EXTENSION category writes one required and one supported host
            // feature into the document.
            Load("<ObjectCategory>EXTENSION</ObjectCategory>");
            Assert.Equal("E52452F8-0992-45C6-9EA8-137972946716", Text("//RequiredHostFeatures/HostFeature"));
            Assert.Equal("CBA31358-CEE7-44FE-8EA9-B51E6D05A542", Text("//SupportedHostFeatures/HostFeature"));
        }

        [Fact]
        public void NameVendorAndVersionMakeTheBaseTemplateId()
        {
            var def = Load("");
            // A name of digits only is rejected: the old name stays, one error is raised and
            // Modified reads 1.
            def.set_Name("123");
            Assert.Equal("Pump", def.get_Name());
            Assert.Equal(new[] { "This name must not contain only numbers." }, Errors);
            Assert.Equal(1, Modified);
            def.set_Name("Valve");
            def.set_Vendor("Vnd");
            // After these three setters the base template ID joins vendor, name and major version
            // with periods: Vnd, Valve and 2 give Vnd.Valve.2; renaming also carries the new name
            // into the main primitive's internal name.
            def.set_MajorVersion(2);
            Assert.Equal("Valve", ((ObjectDesignServer.PrimitiveDefinition)def.get_MainPrimitive()).internalName);
            Assert.Equal("Vnd.Valve.2", def.get_BaseTemplateID());
        }

        [Fact]
        public void SettersRejectInvalidValuesAndKeepTheOldOne()
        {
            // Here the main primitive stores its own internal name pmp, unlike the other tests,
            // where it follows the definition name.
            var def = Load("<PrimitiveDefinition><InternalName>pmp</InternalName></PrimitiveDefinition>");
            def.set_Vendor("a/b");
            def.set_MajorVersion(0);
            def.set_ToolsetName("  ");
            def.set_ToolsetName("$x");
            def.set_Name("Valve");
            // Each of the four invalid calls adds one message in call order: the vendor containing
            // a slash, major version 0, a blank toolset name and a toolset name starting with a
            // dollar sign; the rename to Valve adds none.
            Assert.Equal(4, Errors.Count);
            Assert.Equal("The Major Version must be greater than or equal to 1.", Errors[1]);
            Assert.Equal("", def.get_Vendor());
            Assert.Equal(1, def.get_MajorVersion());
            // With an internal name that differs from the definition name, renaming to Valve
            // leaves pmp in place.
            Assert.Equal("pmp", ((ObjectDesignServer.PrimitiveDefinition)def.get_MainPrimitive()).internalName);
            def.set_MinorVersion(5);
            // SetMajorVersion sets the major version and brings the minor version back to 1, so
            // minor 5 followed by major 3 reads as 3 and 1.
            def.SetMajorVersion(3);
            Assert.Equal(3, def.get_MajorVersion());
            Assert.Equal(1, def.get_MinorVersion());
        }

        [Fact]
        public void NameThatCannotBeAnInternalNameLeavesTheInternalName()
        {
            var def = Load("");
            // Pump#1 is accepted as the definition name, but one error is raised and the internal
            // name stays Pump.
            def.set_Name("Pump#1");
            Assert.Equal("Pump#1", def.get_Name());
            Assert.Equal("Pump", ((ObjectDesignServer.PrimitiveDefinition)def.get_MainPrimitive()).internalName);
            Assert.Single(Errors);
        }

        /// <summary>
        /// Each row gives a candidate name, whether ValidObjectName accepts it, and the message it
        /// leaves in error, which stays empty for a valid name; the long row has 32 characters, one
        /// over the limit.
        /// </summary>
        [Theory]
        [InlineData("Pump1", true, "")]
        [InlineData("123", false, "This name must not contain only numbers.")]
        [InlineData("a$b", false, "The second character of this name cannot be \"$\".")]
        [InlineData(" ", false, "This name cannot be left blank.")]
        [InlineData("abcdefghijabcdefghijabcdefghijab", false, "This name cannot be longer than 31 characters.")]
        [InlineData("a.b", false, "This name cannot include periods (\".\")")]
        [InlineData("a\tb", false, "This name cannot contains any ASCII characters between 0 and 32.")]
        public void ValidObjectNameRules(string name, bool valid, string message)
        {
            var def = Load("");
            // error is passed by ref and only written on failure, so it starts empty for the valid
            // row to compare equal to the empty expected message.
            string error = "";
            Assert.Equal(valid, def.ValidObjectName(name, ref error));
            Assert.Equal(message, error);
            // Reset so the second check reads only the message produced by a+b.
            error = "";
            // Every row also checks that a plus sign fails with a message about the naming
            // pattern.
            Assert.False(def.ValidObjectName("a+b", ref error));
            Assert.StartsWith("This name must follow", error);
        }

        [Fact]
        public void FlagsAreStoredAsTextAndDisplayFlagsDefaultToTrue()
        {
            var def = Load("");
            def.set_HasCfgOnPreRename(true);
            def.set_ShowInModelView(false);
            Assert.True(def.get_HasCfgOnPreRename());
            // Boolean flags are written as the text True or False.
            Assert.Equal("True", Text("//CfgOnPreRename"));
            Assert.False(def.get_ShowInModelView());
            Assert.Equal("False", Text("//CustomIDEBehavior/ShowInModelView"));
            var ide = ObjectDesignServer.ObjectDesign.Doc.SelectSingleNode("//CustomIDEBehavior");
            // Removing the whole CustomIDEBehavior element makes ShowInModelView read true again,
            // the value used when the element is absent.
            ide.ParentNode.RemoveChild(ide);
            Assert.True(def.get_ShowInModelView());
            def.ShowTemplateInTemplateToolbox = false;
            Assert.True(def.ShowTemplateInTemplateToolbox);
        }

        [Fact]
        public void ExtraDataIsCreatedRemovedAndMarksTheDocumentDirty()
        {
            var def = Load("");
            // A freshly loaded document has no unsaved changes.
            Assert.False(def.get_UnsavedChanges());
            def.set_ExtraData("Foo", "bar");
            // Extra data is stored in an element named ExtraData followed by the key, so key Foo
            // becomes ExtraDataFoo.
            Assert.Equal("bar", Text("//ExtraDataFoo"));
            Assert.Equal("bar", def.get_ExtraData("Foo"));
            Assert.True(def.get_UnsavedChanges());
            // Setting an empty value removes the element, so the getter then returns null rather
            // than an empty string.
            def.set_ExtraData("Foo", "");
            Assert.Null(def.get_ExtraData("Foo"));
        }

        [Fact]
        public void ClsidsAndHostFeaturesRoundTripThroughTheXml()
        {
            var def = Load("");
            var g1 = Guid("11111111-2222-3333-4444-555555555555");
            var g2 = Guid("{AAAAAAAA-2222-3333-4444-555555555555}");
            def.set_BRO_CLSID(g1);
            // CLSIDs are written with braces whatever form the input had.
            Assert.Equal("{11111111-2222-3333-4444-555555555555}", Text("//BRO_CLSID"));
            // Setting BRO_CLSID back to the module's own BRO_CLSID value removes the element
            // instead of storing it.
            def.set_BRO_CLSID(ObjectDesignServer.ObjectDesign.BRO_CLSID);
            Assert.Null(Text("//BRO_CLSID"));
            def.set_CategoryPackage_CLSID(g2);
            // The category package CLSID element is placed directly before ShortDescription.
            Assert.Equal("ShortDescription", ObjectDesignServer.ObjectDesign.Doc.SelectSingleNode("//CategoryPackage_CLSID").NextSibling.Name);
            // The null GUID removes the element.
            def.set_CategoryPackage_CLSID(CommonRoutines.NULLGuid());
            Assert.Null(Text("//CategoryPackage_CLSID"));

            var features = new ObjectDesignServer.HostFeatures();
            features.Add(ref g1);
            features.Add(ref g2);
            // Adding a GUID already present throws.
            Assert.ThrowsAny<System.Exception>(() => features.Add(ref g1));
            def.set_SupportedHostFeatures(features);
            Features back = def.get_SupportedHostFeatures();
            Assert.Equal(2, back.Count);
            Assert.Equal(Str(g1), Str(back[1]));
            Assert.Equal(Str(g2), Str(back[2]));
            // Index 0 is outside the collection because indexing starts at 1.
            Assert.ThrowsAny<System.Exception>(() => back[0]);
            // An empty collection removes the SupportedHostFeatures element.
            def.set_SupportedHostFeatures(new ObjectDesignServer.HostFeatures());
            Assert.Null(Text("//SupportedHostFeatures"));
        }

        /// <summary>
        /// An outer primitive with attribute Flow and one child instance Motor whose own primitive
        /// defines Speed; the child overrides Speed, which exists, and Bogus, which does not.
        /// </summary>
        private const string Tree =
            "<PrimitiveDefinition><Attributes><Attribute Name=\"Flow\"/></Attributes><ChildPrimitives>" +
            "<PrimitiveInstance><ExternalName>Motor</ExternalName><AttributeOverrides>" +
            "<AttributeOverride Name=\"Speed\"><Value>5</Value></AttributeOverride>" +
            "<AttributeOverride Name=\"Bogus\"><Value>1</Value></AttributeOverride></AttributeOverrides>" +
            "<PrimitiveDefinition><Attributes><Attribute Name=\"Speed\"/></Attributes></PrimitiveDefinition>" +
            "</PrimitiveInstance></ChildPrimitives></PrimitiveDefinition>";

        [Fact]
        public void OverridesResolveThroughThePrimitiveTree()
        {
            var def = Load(Tree);
            // Load reports the unknown Bogus override once, naming an empty owner; the valid Speed
            // override raises nothing.
            Assert.Equal(new[] { "An override for the unknown attribute: \"Bogus\" was found within \"\"." }, Errors);
            // SetIDsAndOverrides numbers attributes from 100 in document order, so Flow, found
            // first, gets 100 and the nested Speed gets 101.
            def.SetIDsAndOverrides();
            Assert.Equal("100", Text("//Attribute[@Name='Flow']/@ID"));
            Assert.Equal("101", Text("//Attribute[@Name='Speed']/@ID"));
            var overrides = (ObjectDesignServer.AttributeInstances)def.get_AttributeOverrides();
            // The collection has two entries, Flow and the overridden Speed of Motor.
            Assert.Equal(2, overrides.get_Count());
            // A child's attribute is keyed by instance name and attribute name joined by a period,
            // and the lowercase key motor.speed finds Motor's Speed.
            var speed = (ObjectDesignServer.AttributeInstance)overrides.get_Item("motor.speed");
            Assert.True(speed.IsDefaultAttrPropertyOverridden(ObjectDesignServer.ObjectDesign.AttributeOverridePropertyNameEnum.Value));
            Assert.False(speed.IsDefaultAttrPropertyOverridden(ObjectDesignServer.ObjectDesign.AttributeOverridePropertyNameEnum.Locked));
            // Flow has an entry even though nothing overrides its value.
            var flow = (ObjectDesignServer.AttributeInstance)overrides.get_Item("Flow");
            Assert.False(flow.IsDefaultAttrPropertyOverridden(ObjectDesignServer.ObjectDesign.AttributeOverridePropertyNameEnum.Value));
        }

        [Fact]
        public void AddCommonPrimitiveLoadsTheFileAndCopiesItsOverrides()
        {
            // A unique temporary folder keeps parallel or repeated runs from reading each other's
            // files.
            string folder = Path.Combine(Path.GetTempPath(), "ods" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Ellelix"));
            // The primitive file name carries the number passed to AddCommonPrimitive, here 3,
            // inside an Ellelix subfolder.
            File.WriteAllText(Path.Combine(folder, "Ellelix", "Common3.aaPRI"),
                "<PrimitiveDefinition><InternalName>Common</InternalName><Attributes><Attribute Name=\"Scan\"/></Attributes></PrimitiveDefinition>");
            var def = Load("<CommonPrimitiveAttributeOverrides><AttributeOverride Name=\"Scan\"><Value>7</Value></AttributeOverride></CommonPrimitiveAttributeOverrides>");
            def.AddCommonPrimitive(folder, 3);
            // The folder is deleted right after the call, so the assertions below read only what
            // was already copied into the document.
            Directory.Delete(folder, true);
            const string inst = "//ChildPrimitives/PrimitiveInstance";
            // The added child instance is marked as a utility primitive and holds a copy of the
            // file's definition.
            Assert.Equal("True", Text(inst + "/ExtraDataUtilityPrimitive"));
            Assert.Equal("Common", Text(inst + "/PrimitiveDefinition/InternalName"));
            // The value 7 from CommonPrimitiveAttributeOverrides is copied into the new instance's
            // overrides and also stays in its original place.
            Assert.Equal("7", Text(inst + "/AttributeOverrides/AttributeOverride[@Name='Scan']/Value"));
            Assert.Equal("7", Text("//CommonPrimitiveAttributeOverrides/AttributeOverride/Value"));
            Assert.Equal(1, ObjectDesignServer.ObjectDesign.LoadedPriDOMS.Count);
            Assert.Empty(Errors);
        }

        [Fact]
        public void DirtyFlagRaisesModifiedAndDestructClearsTheModule()
        {
            // Counts are read before loading because they are module-wide and other tests change
            // them too.
            int definitions = ObjectDesignServer.ObjectDesign.ObjectDefinitionCount;
            int lists = ObjectDesignServer.ObjectDesign.AttributeInstancesCount;
            var def = Load(Tree);
            def.set_ExtraData("A", "1");
            // Two changes raise Modified only once, since the second finds the document already
            // dirty.
            def.set_ExtraData("A", "2");
            Assert.Equal(1, Modified);
            def.SetIDsAndOverrides();
            // A second SetIDsAndOverrides adds no error, so Errors still holds only the one raised
            // by Load.
            def.SetIDsAndOverrides();
            // Destruct clears the top-level object and loaded primitive documents and brings both
            // counters back to the values read before loading.
            def.Destruct();
            Assert.Equal(new[] { "An override for the unknown attribute: \"Bogus\" was found within \"\"." }, Errors);
            Assert.Null(ObjectDesignServer.ObjectDesign.TopLevelObject);
            Assert.Equal(0, ObjectDesignServer.ObjectDesign.LoadedPriDOMS.Count);
            Assert.Equal(definitions, ObjectDesignServer.ObjectDesign.ObjectDefinitionCount);
            Assert.Equal(lists, ObjectDesignServer.ObjectDesign.AttributeInstancesCount);
        }
    }
}
