using System;
using System.Xml;
using ObjectDesignServer;
using ObjectDesignServerInterop;

namespace Example
{
    /// <summary>
    /// Object design server (013): loads a small design document as an automation object, sets its
    /// name, vendor, a config-event flag and a required host feature, and prints the XML.
    /// </summary>
    public static class ObjectDesignExample
    {
        public static void Run()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<ObjectDefinition><Name>Pump</Name></ObjectDefinition>");
            ObjectDesign.DesignEvent.Error += (string message, ref short result, short buttons) => Console.WriteLine("design server: " + message);
            ObjectDesignServer.ObjectDefinition definition = ObjectDesign.Load(doc, DocumentTypeEnum.aaDOC_AUTOMATION_OBJECT);
            definition.set_Name("Valve");
            definition.set_Vendor("Acme");
            definition.set_HasCfgOnPreDeploy(true);
            var features = (ObjectDesignServer.HostFeatures)definition.get_RequiredHostFeatures();
            VBGUID feature = CommonRoutines.GuidFromString("{CBA31358-CEE7-44FE-8EA9-B51E6D05A542}", true);
            features.Add(ref feature);
            definition.set_RequiredHostFeatures(features);
            Console.WriteLine("Base template: " + definition.get_BaseTemplateID());
            using (var writer = XmlWriter.Create(Console.Out, new XmlWriterSettings { Indent = true }))
                doc.Save(writer);
            Console.WriteLine();
            definition.Destruct();
        }
    }
}
