/*
 * Keeps the VersionsToMigrate element and a Visual Basic Collection of its Version elements, keyed
 * by Codebase, in step. Initialize fills the Collection from the XML, Add and Remove change both
 * and report the owner as modified, and Destruct drops the Collection and the owner without
 * touching the XML.
 */
using System.Collections;
using System.Xml;
using Microsoft.VisualBasic;

namespace ObjectDesignServer
{
    /// <summary>The VersionsToMigrate element: one Version element per Codebase.</summary>
    public class VersionsToMigrate : ObjectDesignServerInterop.VersionsToMigrate
    {
        private XmlNode m_Node;
        private ObjectDefinition m_Owner;
        /// <summary>
        /// Visual Basic Collection keys compare case-insensitively, so "Main" and "main" count as
        /// the same Codebase.
        /// </summary>
        private Collection mCol = new Collection();

        internal void Initialize(XmlNode Node, ObjectDefinition Owner)
        {
            m_Node = Node;
            m_Owner = Owner;
            foreach (XmlElement VersionNode in Node.SelectNodes("Version"))
                mCol.Add(new Version(VersionNode), VersionNode.GetAttribute("Codebase"));
        }

        /// <summary>A Codebase that is already listed makes the Collection throw.</summary>
        public ObjectDesignServerInterop.Version Add(string Codebase)
        {
            XmlElement VersionNode = ObjectDesign.Doc.CreateElement("Version");
            VersionNode.SetAttribute("Codebase", Codebase);
            Version NewVersion = new Version(VersionNode);
            // The Collection is updated before the XML, so a duplicate Codebase throws before any
            // element is appended.
            mCol.Add(NewVersion, Codebase);
            m_Node.AppendChild(VersionNode);
            ObjectDesign.DesignEvent.ObjectDefinitionModified(m_Owner);
            return NewVersion;
        }

        public bool get_Exists(string Codebase)
        {
            return mCol.Contains(Codebase);
        }

        public void Remove(string Codebase)
        {
            // An unlisted Codebase throws here, before either the XML or the Collection changes.
            m_Node.RemoveChild(((Version)mCol[Codebase]).Node);
            mCol.Remove(Codebase);
            ObjectDesign.DesignEvent.ObjectDefinitionModified(m_Owner);
        }

        public IEnumerator GetEnumerator()
        {
            return mCol.GetEnumerator();
        }

        internal void Destruct()
        {
            mCol = new Collection();
            m_Owner = null;
        }
    }

    /// <summary>One Version element of VersionsToMigrate.</summary>
    public class Version : ObjectDesignServerInterop.Version
    {
        internal Version(XmlElement Node)
        {
            this.Node = Node;
        }

        internal XmlElement Node { get; }
    }
}
