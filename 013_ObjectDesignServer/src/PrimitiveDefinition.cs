/*
 * Reads and edits a primitive tree held in the design's XML. Each definition wraps a
 * PrimitiveDefinition element, and its PrimitiveInstances list wraps the PrimitiveInstance
 * elements under ChildPrimitives, each of which holds a nested definition. Loading runs in stages:
 * Initialize reads the attributes, InitializeChildren builds the child instances, then
 * InitializeAttributeOverrides and FireInstanceAdded walk the finished tree.
 * AssignIDsAndFindOverrides numbers the attributes across the tree and, at the root, gathers them
 * under dotted names. AddExisting copies a definition from a primitive file into the tree and runs
 * the same stages for the new branch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using ObjectDesignServerInterop;

namespace ObjectDesignServer
{
    /// <summary>
    /// Wraps one PrimitiveDefinition element: its names and versions, its Attributes/Attribute
    /// elements and its ChildPrimitives/PrimitiveInstance elements.
    /// </summary>
    public class PrimitiveDefinition : ObjectDesignServerInterop.PrimitiveDefinition
    {
        private XmlNode m_Node;
        /// <summary>
        /// Set only by InitializeRootItem. AssignIDsAndFindOverrides gathers the object's overrides
        /// only where it is true.
        /// </summary>
        private bool m_IsRoot;
        private readonly List<AttributeDefinition> m_Attributes = new List<AttributeDefinition>();
        /// <summary>
        /// Empty after Initialize, filled by InitializeChildren, and replaced with an empty list by
        /// Destruct.
        /// </summary>
        private PrimitiveInstances m_ChildPrimitives;

        internal XmlNode Node => m_Node;

        private XmlNode Element(string Name)
        {
            // Finds the child element or appends an empty one, so each setter writes to a single
            // element that exists. The getters use SelectSingleNode alone and add nothing to the
            // XML.
            return m_Node.SelectSingleNode(Name) ?? m_Node.AppendChild(ObjectDesign.Doc.CreateElement(Name));
        }

        /// <summary>Name used for files and generated code; "NewPrimitive" until one is given.</summary>
        public string internalName
        {
            get => m_Node.SelectSingleNode("InternalName")?.InnerText ?? "NewPrimitive";
            set => Element("InternalName").InnerText = value;
        }

        public string Vendor { set => Element("Vendor").InnerText = value; }

        public short MajorVersion { set => Element("MajorVersion").InnerText = value.ToString(); }

        public VBGUID Runtime_CLSID
        {
            get
            {
                XmlNode Node = m_Node.SelectSingleNode("Runtime_CLSID");
                // A missing element reads as the null GUID rather than failing.
                return Node == null ? CommonRoutines.NULLGuid() : CommonRoutines.GuidFromString(Node.InnerText, true);
            }
            set => Element("Runtime_CLSID").InnerText = CommonRoutines.StringFromGUID(value, true);
        }

        public ObjectDesignServerInterop.PrimitiveInstances ChildPrimitives => m_ChildPrimitives;

        public void SetMajorVersion(short NewVersion)
        {
            MajorVersion = NewVersion;
        }

        /// <summary>Internal names are identifiers: a letter or "_" first, then letters, digits and "_".</summary>
        internal bool ValidInternalName(string NewValue, ref string ErrorMessage)
        {
            // Matches the whole string: "_Tank1" passes, while "1Tank" and "Tank-1" fail. A null
            // name makes Regex.IsMatch throw.
            if (!Regex.IsMatch(NewValue, "^[A-Za-z_][A-Za-z0-9_]*$"))
                ErrorMessage = "Internal names must start with a letter or \"_\" and hold only letters, digits and \"_\".";
            // The result is read from ErrorMessage, which a match leaves as it was, so callers
            // pass it in empty.
            return string.IsNullOrEmpty(ErrorMessage);
        }

        internal void Initialize(XmlNode Node)
        {
            m_Node = Node;
            foreach (XmlNode AttributeNode in Node.SelectNodes("Attributes/Attribute"))
                m_Attributes.Add(new AttributeDefinition(AttributeNode, this));
            // Children are not loaded here; InitializeChildren fills this list.
            m_ChildPrimitives = new PrimitiveInstances(this);
        }

        /// <summary>The main primitive of an object definition.</summary>
        internal void InitializeRootItem(XmlNode Node)
        {
            Initialize(Node);
            m_IsRoot = true;
        }

        internal bool InitializeChildren(bool Recursive)
        {
            bool Success = true;
            foreach (XmlNode InstanceNode in m_Node.SelectNodes("ChildPrimitives/PrimitiveInstance"))
                m_ChildPrimitives.Load(InstanceNode, Recursive, ref Success);
            return Success;
        }

        internal void InitializeAttributeOverrides()
        {
            // Must follow InitializeChildren, since it walks the loaded children. Each child's own
            // overrides are read before its definition's subtree.
            foreach (PrimitiveInstance Child in m_ChildPrimitives)
            {
                Child.InitializeAttributeOverrides();
                Child.Definition.InitializeAttributeOverrides();
            }
        }

        internal void FireInstanceAdded()
        {
            foreach (PrimitiveInstance Child in m_ChildPrimitives)
            {
                Child.Attributes.FireInstanceAdded();
                Child.Definition.FireInstanceAdded();
            }
        }

        /// <summary>Adds an instance of every attribute of this primitive and its children, named from Prefix down.</summary>
        internal void CollectAttributes(AttributeInstances Target, string Prefix)
        {
            foreach (AttributeDefinition Definition in m_Attributes)
                Target.Add(new AttributeInstance(Prefix + Definition.Name, Definition));
            // Prefix builds dotted names: a child named Pump with attribute Speed gives
            // "Pump.Speed", and its child Motor gives "Pump.Motor.Current". A child with an empty
            // external name adds no level.
            foreach (PrimitiveInstance Child in m_ChildPrimitives)
                Child.Definition.CollectAttributes(Target, Child.externalName == "" ? Prefix : Prefix + Child.externalName + ".");
        }

        /// <summary>
        /// Numbers the attributes of the tree in order from LatestIOTagNumber. At the root, collects
        /// every attribute of the object into Overrides and resolves their overrides through the tree.
        /// </summary>
        internal void AssignIDsAndFindOverrides(ref short LatestIOTagNumber, AttributeInstances Overrides)
        {
            // Numbering is pre-order. Starting from 100, a root with two attributes takes 100 and
            // 101, a child with three takes 102 to 104, and LatestIOTagNumber ends at 105.
            foreach (AttributeDefinition Definition in m_Attributes)
                Definition.ID = LatestIOTagNumber++;
            foreach (PrimitiveInstance Child in m_ChildPrimitives)
                Child.Definition.AssignIDsAndFindOverrides(ref LatestIOTagNumber, Overrides);
            if (!m_IsRoot)
                return;
            // The root instance wraps the definition's parent element, and its constructor adds an
            // AttributeOverrides element there if none exists.
            PrimitiveInstance Root = new PrimitiveInstance(m_Node.ParentNode, this);
            Overrides.Initialize(Root.AttributeOverridesNode, Root, "");
            CollectAttributes(Overrides, "");
            // Runs after CollectAttributes, so every attribute of the tree is already in Overrides
            // when the overrides are read.
            Overrides.InitializeAttributeOverrides(Root.AttributeOverridesNode);
        }

        internal void Destruct()
        {
            foreach (PrimitiveInstance Child in m_ChildPrimitives)
                Child.Destruct();
            // Only the wrappers are dropped; the XML elements stay in the document.
            m_ChildPrimitives = new PrimitiveInstances(this);
            m_Attributes.Clear();
        }
    }

    /// <summary>The child primitives of one definition, backed by its ChildPrimitives element.</summary>
    public class PrimitiveInstances : ObjectDesignServerInterop.PrimitiveInstances
    {
        private readonly PrimitiveDefinition m_Owner;
        private readonly List<PrimitiveInstance> m_List = new List<PrimitiveInstance>();

        internal PrimitiveInstances(PrimitiveDefinition Owner)
        {
            m_Owner = Owner;
        }

        public IEnumerator GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        /// <summary>Wraps a PrimitiveInstance element; one without a PrimitiveDefinition fails and is left out.</summary>
        internal PrimitiveInstance Load(XmlNode InstanceNode, bool Recursive, ref bool Success)
        {
            XmlNode DefinitionNode = InstanceNode.SelectSingleNode("PrimitiveDefinition");
            if (DefinitionNode == null)
            {
                Success = false;
                // The element is left out of the list, and the caller gets null.
                return null;
            }
            PrimitiveDefinition Definition = new PrimitiveDefinition();
            Definition.Initialize(DefinitionNode);
            // Grandchildren load first, so the CollectAttributes call inside InitializeAttributes
            // sees the whole subtree. Without Recursive, the new definition has no children, and
            // only its own attributes are collected.
            if (Recursive)
                Success &= Definition.InitializeChildren(true);
            PrimitiveInstance Instance = new PrimitiveInstance(InstanceNode, Definition);
            Instance.InitializeAttributes();
            m_List.Add(Instance);
            return Instance;
        }

        /// <summary>
        /// Adds an instance of the primitive stored in a primitive file. A reusable primitive keeps
        /// the name of its file.
        /// </summary>
        public ObjectDesignServerInterop.PrimitiveInstance AddExisting(string FileName, bool Reusable, string ExternalName)
        {
            XmlDocument PriDoc;
            // Parsed files are cached by name in LoadedPriDOMS, so adding the same file again
            // reuses the cached document instead of reading it again.
            if (ObjectDesign.LoadedPriDOMS.Contains(FileName))
                PriDoc = (XmlDocument)ObjectDesign.LoadedPriDOMS[FileName];
            else
            {
                PriDoc = new XmlDocument();
                PriDoc.Load(FileName);
                ObjectDesign.LoadedPriDOMS.Add(PriDoc, FileName);
            }
            // ChildPrimitives is created on first use.
            XmlNode Container = m_Owner.Node.SelectSingleNode("ChildPrimitives")
                ?? m_Owner.Node.AppendChild(ObjectDesign.Doc.CreateElement("ChildPrimitives"));
            XmlNode InstanceNode = Container.AppendChild(ObjectDesign.Doc.CreateElement("PrimitiveInstance"));
            InstanceNode.AppendChild(ObjectDesign.Doc.CreateElement("ExternalName")).InnerText = ExternalName;
            if (Reusable)
                InstanceNode.AppendChild(ObjectDesign.Doc.CreateElement("FileName")).InnerText = FileName;
            // ImportNode makes a deep copy owned by ObjectDesign.Doc, because a node from the
            // primitive file's document can't be appended directly. "//PrimitiveDefinition" takes
            // the first such element anywhere in the file.
            InstanceNode.AppendChild(ObjectDesign.Doc.ImportNode(PriDoc.SelectSingleNode("//PrimitiveDefinition"), true));
            bool Success = true;
            PrimitiveInstance Instance = Load(InstanceNode, true, ref Success);
            // Success is not checked here. The stages below run in the same order as the tree-wide
            // ones: the instance's overrides, then its definition's subtree, then the added
            // events.
            Instance.InitializeAttributeOverrides();
            Instance.Definition.InitializeAttributeOverrides();
            Instance.Attributes.FireInstanceAdded();
            Instance.Definition.FireInstanceAdded();
            ObjectDesign.DesignEvent.SetDirty();
            return Instance;
        }
    }
}
