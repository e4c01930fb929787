/*
 * Wraps one object-definition XML element and exposes its settings as get_/set_ pairs that read
 * and write child elements in place. Initialize must run first: it stores the element, fills in
 * missing children with defaults through FixDOM, builds the main PrimitiveDefinition from the
 * PrimitiveDefinition child, and loads VersionsToMigrate. Most setters validate their input and
 * report rejected values through ObjectDesign.DesignEvent.DesignServerError. Most setters also
 * raise ObjectDefinitionModified, even when they reject the value. Vendor and major version are
 * read from the XML but written through the main primitive. The constructor and Destruct keep
 * ObjectDesign.ObjectDefinitionCount balanced, and Destruct also resets shared ObjectDesign state.
 */
#pragma warning disable 1591
#pragma warning disable 1573

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.VisualBasic;
using ObjectDesignServerInterop;


using StringLists = System.Collections.Generic.List<string>;

namespace ObjectDesignServer 
{
/// <summary>
/// Registered for COM under this ProgId and implements the interop ObjectDefinition interface, so
/// COM clients reach these get_/set_ methods through that interface. The constructor is internal,
/// and every accessor dereferences m_ObjectDefinitionNode, so an instance must go through
/// Initialize before any accessor is used.
/// </summary>
[ProgId("ObjectDefinition_NET.ObjectDefinition")]
	public class ObjectDefinition : ObjectDesignServerInterop.ObjectDefinition
	{
		
		
		/// <summary>
		/// The ObjectDefinition XML element that every accessor reads and writes in place. New
		/// children are created through ObjectDesign.Doc, and XmlNode.AppendChild throws if a node
		/// comes from a different document, so this element is expected to belong to that document.
		/// </summary>
		private System.Xml.XmlNode m_ObjectDefinitionNode;
		/// <summary>
		/// Unsaved-changes flag. It is changed only by SetUnsavedChanges and read by
		/// get_UnsavedChanges; the XML setters in this class do not touch it directly.
		/// </summary>
		private bool m_Dirty;
		/// <summary>
		/// Document type passed to Initialize. FixDOM uses it to pick the default ToolsetName and
		/// ObjectCategory when those elements are missing.
		/// </summary>
		private DocumentTypeEnum m_DocumentType;
		/// <summary>
		/// Override collection rebuilt by SetIDsAndOverrides. It is null until that method runs,
		/// which is why Destruct checks it for null.
		/// </summary>
		private AttributeInstances m_AttributeOverrides;
		/// <summary>
		/// Root primitive built in Initialize from the PrimitiveDefinition child. Writes to vendor,
		/// major version and runtime CLSID go through it.
		/// </summary>
		private PrimitiveDefinition m_MainPrimitive;
		/// <summary>
		/// Created in the constructor so that it already exists when Initialize calls its
		/// Initialize method; released in Destruct.
		/// </summary>
		private VersionsToMigrate m_VersionsToMigrate;

		/// <summary>
		/// Extra data lives in child elements whose name is "ExtraData" followed by Name; for
		/// example, Name "Color" reads element ExtraDataColor. Returns null when that element is
		/// absent, and an empty string when the element exists with no text.
		/// </summary>
		public string get_ExtraData(string Name)
		{
			string tempGet_ExtraData = null;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("ExtraData" + Name);
			if (TheNode != null)
			{
				tempGet_ExtraData = m_ObjectDefinitionNode.SelectSingleNode("ExtraData" + Name).InnerText;
			}
			return tempGet_ExtraData;
		}
		/// <summary>
		/// Four cases. No element and a non-empty Value appends a new element. An existing element
		/// and an empty Value removes it. An existing element and a non-empty Value overwrites its
		/// text. No element and an empty Value changes nothing. An empty value is therefore stored
		/// as absence, which get_ExtraData reports as null.
		/// </summary>
		public void set_ExtraData(string Name, string Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("ExtraData" + Name);
			
			if (TheNode == null & string.Compare(Value, "", false) != 0)
			{
				m_ObjectDefinitionNode.AppendChild(ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ExtraData" + Name, "")).InnerText = Value;
			}
			else if (TheNode != null & string.Compare(Value, "", false) == 0)
			{
				m_ObjectDefinitionNode.RemoveChild(TheNode);
			}
			else if (string.Compare(Value, "", false) != 0)
			{
				TheNode.InnerText = Value;
			}
			
			// Marks the design dirty through SetDirty instead of raising ObjectDefinitionModified,
			// unlike the other setters in this class. It does so even when none of the cases
			// matched.
			ObjectDesign.DesignEvent.SetDirty();
		}
		/// <summary>
		/// Returns 0 when the SchemaVersion element is absent; otherwise parses its text with
		/// Convert.ToInt16, which throws on non-numeric text or values outside -32768..32767.
		/// FixDOM writes "1" into this element when it is missing during Initialize.
		/// </summary>
		public short get_SchemaVersion()
		{
			short tempGet_SchemaVersion = 0;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("SchemaVersion");
			if (TheNode == null)
			{
				return tempGet_SchemaVersion;
			}
			else
			{
				return Convert.ToInt16(TheNode.InnerText);
			}
		}
		/// <summary>
		/// Same fallback and parsing as get_SchemaVersion, applied to the ToolkitVersion element,
		/// which FixDOM also defaults to "1".
		/// </summary>
		public short get_ToolkitVersion()
		{
			short tempGet_ToolkitVersion = 0;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("ToolkitVersion");
			if (TheNode == null)
			{
				return tempGet_ToolkitVersion;
			}
			else
			{
				return Convert.ToInt16(TheNode.InnerText);
			}
		}
		/// <summary>
		/// Reads the Name element without a null check. FixDOM guarantees the element exists,
		/// defaulting it to "NewObject", so calling this before Initialize throws.
		/// </summary>
		public string get_Name()
		{
			string tempGet_Name = null;
			tempGet_Name = m_ObjectDefinitionNode.SelectSingleNode("Name").InnerText;
			return tempGet_Name;
		}
		/// <summary>
		/// Validates the new name with ValidObjectName. A rejected name is reported as Info through
		/// DesignServerError and leaves the XML unchanged, yet ObjectDefinitionModified still fires
		/// at the end.
		/// </summary>
		public void set_Name(string Value)
		{
			string ErrorMessage = "";
			bool SyncronizeInternalName = false;
			MsgBoxResult Result;
			
			if (!ValidObjectName(Value, ref ErrorMessage))
			{
				// Result is a by-ref slot for the message-box reply; these setters ignore what
				// comes back in it.
				Result = default(MsgBoxResult);
				ObjectDesign.DesignEvent.DesignServerError(ErrorMessage, ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
			}
			else
			{
				// Compared before the Name element is overwritten. The internal name follows the
				// new name only if it currently equals the old name exactly, using an ordinal,
				// case-sensitive match. For example, Name "Pump" with internal name "Pump" renamed
				// to "Valve" also renames the internal name to "Valve", while an internal name of
				// "pump" would stay unchanged.
				SyncronizeInternalName = string.CompareOrdinal(get_Name(), m_MainPrimitive.internalName) == 0;
				m_ObjectDefinitionNode.SelectSingleNode("Name").InnerText = Value;
				if (SyncronizeInternalName)
				{
					// The internal name has its own validation rules. If the new name fails them,
					// the object name is still changed but the two no longer match, so later
					// renames will not carry the internal name along.
					if (m_MainPrimitive.ValidInternalName(Value, ref ErrorMessage))
					{
						m_MainPrimitive.internalName = Value;
					}
					else
					{
						Result = default(MsgBoxResult);
						ObjectDesign.DesignEvent.DesignServerError("This name cannot be used for the object's internal name.  You will need to separately edit the object's \"Internal Name\" (which affects filenames and generated code) from now on.", ref Result, MsgBoxStyle.Information, DesignEventClass.ErrorTypeEnum.Info);
					}
				}
			}
		
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Reads Vendor under the PrimitiveDefinition child directly from the XML, while set_Vendor
		/// writes through the main primitive object. FixDOM creates this element with empty text.
		/// </summary>
		public string get_Vendor()
		{
			string tempGet_Vendor = null;
			tempGet_Vendor = m_ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition/Vendor").InnerText;
			return tempGet_Vendor;
		}
		/// <summary>
		/// Rejects vendor names that CommonRoutines.IsValidFilename refuses. The vendor becomes the
		/// first segment of get_BaseTemplateID.
		/// </summary>
		public void set_Vendor(string Value)
		{
			if (! CommonRoutines.IsValidFilename(Value))
			{
				MsgBoxResult Result = default(MsgBoxResult);
                ObjectDesign.DesignEvent.DesignServerError("Vendor names must be a valid filename and cannot contain any of the following characters: ?\"/\\<>*|:", ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
			}
			else
			{
				((_PrimitiveDefinition) get_MainPrimitive()).Vendor = Value;
			}
			// Raised whether or not the value was accepted.
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Parses PrimitiveDefinition/MajorVersion, which FixDOM defaults to "1". Convert.ToInt16
		/// throws on empty or non-numeric text.
		/// </summary>
		public short get_MajorVersion()
		{
			short tempGet_MajorVersion = 0;
			tempGet_MajorVersion = Convert.ToInt16(m_ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition/MajorVersion").InnerText);
			return tempGet_MajorVersion;
		}
		/// <summary>
		/// Values below 1 (zero or negative) are rejected with an Info message. Accepted values are
		/// written through the main primitive, not directly to the XML here. SetMajorVersion is the
		/// variant that skips this check and also resets MinorVersion.
		/// </summary>
		public void set_MajorVersion(short Value)
		{
			if (Value < 1)
			{
				MsgBoxResult Result = default(MsgBoxResult);
				ObjectDesign.DesignEvent.DesignServerError("The Major Version must be greater than or equal to 1.", ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
			}
			else
			{
				((_PrimitiveDefinition) get_MainPrimitive()).MajorVersion = Value;
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Each HasCfgOn pair maps to a CfgOn element that FixDOM creates with the text "False".
		/// The getter parses with Convert.ToBoolean, which accepts "True" or "False" in any case
		/// and throws FormatException on any other text. The setter writes Convert.ToString of the
		/// bool, which is "True" or "False".
		/// </summary>
		public bool get_HasCfgOnPreRename()
		{
			bool tempGet_HasCfgOnPreRename = false;
			tempGet_HasCfgOnPreRename = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreRename").InnerText);
			return tempGet_HasCfgOnPreRename;
		}
		/// <summary>
		/// Writes without comparing against the old value, so ObjectDefinitionModified fires even
		/// when the flag does not change.
		/// </summary>
		public void set_HasCfgOnPreRename(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreRename").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostRename()
		{
			bool tempGet_HasCfgOnPostRename = false;
			tempGet_HasCfgOnPostRename = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostRename").InnerText);
			return tempGet_HasCfgOnPostRename;
		}
		public void set_HasCfgOnPostRename(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostRename").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreDelete()
		{
			bool tempGet_HasCfgOnPreDelete = false;
			tempGet_HasCfgOnPreDelete = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDelete").InnerText);
			return tempGet_HasCfgOnPreDelete;
		}
		public void set_HasCfgOnPreDelete(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDelete").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostDelete()
		{
			bool tempGet_HasCfgOnPostDelete = false;
			tempGet_HasCfgOnPostDelete = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDelete").InnerText);
			return tempGet_HasCfgOnPostDelete;
		}
		public void set_HasCfgOnPostDelete(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDelete").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// The assign-related flags are all separate elements: CfgOnPreAssignTo, CfgOnPostAssign,
		/// CfgOnPostAssignTo, CfgOnPreUnassign, CfgOnPostUnassign and CfgOnPostUnassignFrom. Each
		/// accessor must use exactly its own element name.
		/// </summary>
		public bool get_HasCfgOnPreAssignTo()
		{
			bool tempGet_HasCfgOnPreAssignTo = false;
			tempGet_HasCfgOnPreAssignTo = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreAssignTo").InnerText);
			return tempGet_HasCfgOnPreAssignTo;
		}
		public void set_HasCfgOnPreAssignTo(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreAssignTo").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Reads CfgOnPostAssign, which is a different element from the CfgOnPostAssignTo read by
		/// get_HasCfgOnPostAssignTo.
		/// </summary>
		public bool get_HasCfgOnPostAssign()
		{
			bool tempGet_HasCfgOnPostAssign = false;
			tempGet_HasCfgOnPostAssign = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssign").InnerText);
			return tempGet_HasCfgOnPostAssign;
		}
		public void set_HasCfgOnPostAssign(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssign").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreDeploy()
		{
			bool tempGet_HasCfgOnPreDeploy = false;
			tempGet_HasCfgOnPreDeploy = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDeploy").InnerText);
			return tempGet_HasCfgOnPreDeploy;
		}
		public void set_HasCfgOnPreDeploy(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDeploy").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostDeploy()
		{
			bool tempGet_HasCfgOnPostDeploy = false;
			tempGet_HasCfgOnPostDeploy = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDeploy").InnerText);
			return tempGet_HasCfgOnPostDeploy;
		}
		public void set_HasCfgOnPostDeploy(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDeploy").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreUndeploy()
		{
			bool tempGet_HasCfgOnPreUndeploy = false;
			tempGet_HasCfgOnPreUndeploy = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndeploy").InnerText);
			return tempGet_HasCfgOnPreUndeploy;
		}
		public void set_HasCfgOnPreUndeploy(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndeploy").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostUndeploy()
		{
			bool tempGet_HasCfgOnPostUndeploy = false;
			tempGet_HasCfgOnPostUndeploy = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndeploy").InnerText);
			return tempGet_HasCfgOnPostUndeploy;
		}
		public void set_HasCfgOnPostUndeploy(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndeploy").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostAssignTo()
		{
			bool tempGet_HasCfgOnPostAssignTo = false;
			tempGet_HasCfgOnPostAssignTo = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssignTo").InnerText);
			return tempGet_HasCfgOnPostAssignTo;
		}
		public void set_HasCfgOnPostAssignTo(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssignTo").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreCheckIn()
		{
			bool tempGet_HasCfgOnPreCheckIn = false;
			tempGet_HasCfgOnPreCheckIn = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckIn").InnerText);
			return tempGet_HasCfgOnPreCheckIn;
		}
		public void set_HasCfgOnPreCheckIn(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckIn").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostCheckIn()
		{
			bool tempGet_HasCfgOnPostCheckIn = false;
			tempGet_HasCfgOnPostCheckIn = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckIn").InnerText);
			return tempGet_HasCfgOnPostCheckIn;
		}
		public void set_HasCfgOnPostCheckIn(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckIn").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreCheckOut()
		{
			bool tempGet_HasCfgOnPreCheckOut = false;
			tempGet_HasCfgOnPreCheckOut = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckOut").InnerText);
			return tempGet_HasCfgOnPreCheckOut;
		}
		public void set_HasCfgOnPreCheckOut(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckOut").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostCheckOut()
		{
			bool tempGet_HasCfgOnPostCheckOut = false;
			tempGet_HasCfgOnPostCheckOut = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckOut").InnerText);
			return tempGet_HasCfgOnPostCheckOut;
		}
		public void set_HasCfgOnPostCheckOut(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckOut").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreUndoCheckOut()
		{
			bool tempGet_HasCfgOnPreUndoCheckOut = false;
			tempGet_HasCfgOnPreUndoCheckOut = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndoCheckOut").InnerText);
			return tempGet_HasCfgOnPreUndoCheckOut;
		}
		public void set_HasCfgOnPreUndoCheckOut(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndoCheckOut").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostUndoCheckOut()
		{
			bool tempGet_HasCfgOnPostUndoCheckOut = false;
			tempGet_HasCfgOnPostUndoCheckOut = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndoCheckOut").InnerText);
			return tempGet_HasCfgOnPostUndoCheckOut;
		}
		public void set_HasCfgOnPostUndoCheckOut(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndoCheckOut").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPostUnassign()
		{
			bool tempGet_HasCfgOnPostUnassign = false;
			tempGet_HasCfgOnPostUnassign = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassign").InnerText);
			return tempGet_HasCfgOnPostUnassign;
		}
		public void set_HasCfgOnPostUnassign(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassign").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// CfgOnPostUnassignFrom is stored separately from CfgOnPostUnassign; FixDOM defaults both
		/// to "False".
		/// </summary>
		public bool get_HasCfgOnPostUnassignFrom()
		{
			bool tempGet_HasCfgOnPostUnassignFrom = false;
			tempGet_HasCfgOnPostUnassignFrom = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassignFrom").InnerText);
			return tempGet_HasCfgOnPostUnassignFrom;
		}
		public void set_HasCfgOnPostUnassignFrom(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassignFrom").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_HasCfgOnPreUnassign()
		{
			bool tempGet_HasCfgOnPreUnassign = false;
			tempGet_HasCfgOnPreUnassign = Convert.ToBoolean(m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUnassign").InnerText);
			return tempGet_HasCfgOnPreUnassign;
		}
		public void set_HasCfgOnPreUnassign(bool Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUnassign").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Unlike the other IDE-behavior flags, this is a C# property rather than a get_/set_ pair.
		/// All CustomIDEBehavior flags return true when the CustomIDEBehavior element is missing,
		/// which matches the "True" defaults FixDOM writes for its children. When the element
		/// exists, the named child must exist too, or the getter throws.
		/// </summary>
		public bool ShowTemplateInTemplateToolbox
		{
			get
			{
				bool tempGet_ShowTemplateInTemplateToolbox = false;
				XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
				if (TheNode != null)
				{
					tempGet_ShowTemplateInTemplateToolbox = Convert.ToBoolean(TheNode.SelectSingleNode("ShowInTemplateToolbox").InnerText);
					return tempGet_ShowTemplateInTemplateToolbox;
				}
				else
				{
					return true;
				}
			}
			// When CustomIDEBehavior is missing, the value is not stored anywhere, but
			// ObjectDefinitionModified is still raised.
			set
			{
				XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
				if (TheNode != null)
				{
					TheNode.SelectSingleNode("ShowInTemplateToolbox").InnerText = Convert.ToString(value);
				}
				ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
			}
		}

		/// <summary>
		/// Reads the ShowInModelView child, with the same fallback to true when the parent element
		/// is missing.
		/// </summary>
		public bool get_ShowInModelView()
		{
			bool tempGet_ShowInModelView = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowInModelView = Convert.ToBoolean(TheNode.SelectSingleNode("ShowInModelView").InnerText);
				return tempGet_ShowInModelView;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowInModelView(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowInModelView").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Reads ShowInDeploymentView. Model and deployment visibility are stored separately;
		/// FixDOM removes the combined ShowInModelDeploymentView child.
		/// </summary>
		public bool get_ShowInDeploymentView()
		{
			bool tempGet_ShowInDeploymentView = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowInDeploymentView = Convert.ToBoolean(TheNode.SelectSingleNode("ShowInDeploymentView").InnerText);
				return tempGet_ShowInDeploymentView;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowInDeploymentView(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowInDeploymentView").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// The method name and the element name differ: this reads the ShowInSecurityEditor child.
		/// </summary>
		public bool get_ShowObjectsInSecurityEditor()
		{
			bool tempGet_ShowObjectsInSecurityEditor = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowObjectsInSecurityEditor = Convert.ToBoolean(TheNode.SelectSingleNode("ShowInSecurityEditor").InnerText);
				return tempGet_ShowObjectsInSecurityEditor;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowObjectsInSecurityEditor(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowInSecurityEditor").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_ShowTagname()
		{
			bool tempGet_ShowTagname = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowTagname = Convert.ToBoolean(TheNode.SelectSingleNode("ShowTagname").InnerText);
				return tempGet_ShowTagname;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowTagname(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowTagname").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_ShowContainedName()
		{
			bool tempGet_ShowContainedName = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowContainedName = Convert.ToBoolean(TheNode.SelectSingleNode("ShowContainedName").InnerText);
				return tempGet_ShowContainedName;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowContainedName(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowContainedName").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_ShowInElleLixBrowser()
		{
			bool tempGet_ShowInElleLixBrowser = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowInElleLixBrowser = Convert.ToBoolean(TheNode.SelectSingleNode("ShowInElleLixBrowser").InnerText);
				return tempGet_ShowInElleLixBrowser;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowInElleLixBrowser(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowInElleLixBrowser").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_ShowStandardElleLixEditorTab()
		{
			bool tempGet_ShowStandardElleLixEditorTab = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_ShowStandardElleLixEditorTab = Convert.ToBoolean(TheNode.SelectSingleNode("ShowStandardElleLixEditorTab").InnerText);
				return tempGet_ShowStandardElleLixEditorTab;
			}
			else
			{
				return true;
			}
		}
		public void set_ShowStandardElleLixEditorTab(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("ShowStandardElleLixEditorTab").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// The method name and the element name differ: this flag is stored in the
		/// EnableCreateInstance child.
		/// </summary>
		public bool get_EnableInstanceCreation()
		{
			bool tempGet_EnableInstanceCreation = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_EnableInstanceCreation = Convert.ToBoolean(TheNode.SelectSingleNode("EnableCreateInstance").InnerText);
				return tempGet_EnableInstanceCreation;
			}
			else
			{
				return true;
			}
		}
		public void set_EnableInstanceCreation(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("EnableCreateInstance").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_EnableTemplateCreation()
		{
			bool tempGet_EnableTemplateCreation = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_EnableTemplateCreation = Convert.ToBoolean(TheNode.SelectSingleNode("EnableTemplateCreation").InnerText);
				return tempGet_EnableTemplateCreation;
			}
			else
			{
				return true;
			}
		}
		public void set_EnableTemplateCreation(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("EnableTemplateCreation").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		public bool get_EnableObjectViewerMenu()
		{
			bool tempGet_EnableObjectViewerMenu = false;
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				tempGet_EnableObjectViewerMenu = Convert.ToBoolean(TheNode.SelectSingleNode("EnableObjectViewerMenu").InnerText);
				return tempGet_EnableObjectViewerMenu;
			}
			else
			{
				return true;
			}
		}
		public void set_EnableObjectViewerMenu(bool Value)
		{
			XmlNode TheNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
			if (TheNode != null)
			{
				TheNode.SelectSingleNode("EnableObjectViewerMenu").InnerText = Convert.ToString(Value);
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// MinorVersion sits directly under the ObjectDefinition element, whereas MajorVersion sits
		/// under PrimitiveDefinition. FixDOM defaults it to "1".
		/// </summary>
		public short get_MinorVersion()
		{
			short tempGet_MinorVersion = 0;
			tempGet_MinorVersion = Convert.ToInt16(m_ObjectDefinitionNode.SelectSingleNode("MinorVersion").InnerText);
			return tempGet_MinorVersion;
		}
		/// <summary>
		/// Accepts any short value, including zero or negatives, with no range check.
		/// SetMajorVersion calls this with 1.
		/// </summary>
		public void set_MinorVersion(short Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("MinorVersion").InnerText = Convert.ToString(Value);
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Joins vendor, object name and major version with periods. For example, vendor "V", name
		/// "Pump" and major version 2 give "V.Pump.2". ValidObjectName forbids periods, so the name
		/// segment itself contains none.
		/// </summary>
		public string get_BaseTemplateID()
		{
			string tempGet_BaseTemplateID = null;
			tempGet_BaseTemplateID = get_Vendor() + "." + get_Name() + "." + Convert.ToString(get_MajorVersion());
			return tempGet_BaseTemplateID;
		}
		/// <summary>
		/// Reads ToolsetName. FixDOM supplies a default from ObjectDesign.StandardToolsetsText,
		/// chosen by document type.
		/// </summary>
		public string get_ToolsetName()
		{
			string tempGet_ToolsetName = null;
			tempGet_ToolsetName = m_ObjectDefinitionNode.SelectSingleNode("ToolsetName").InnerText;
			return tempGet_ToolsetName;
		}
		/// <summary>
		/// Trims the input first and validates the trimmed text; for example, "  Tools  " is stored
		/// as "Tools". An empty result, more than 64 characters after trimming, or a leading "$" is
		/// rejected with an Info message, and the stored name is kept.
		/// </summary>
		public void set_ToolsetName(string Value)
		{
			Value = Strings.Trim(Value);
			MsgBoxResult Result;
			
			if (Value.Length == 0 | Value.Length > 64)
			{
				Result = default(MsgBoxResult);
                ObjectDesign.DesignEvent.DesignServerError("Toolset names must be 1 to 64 characters long", ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
			}
			else if (string.Compare(Strings.Left(Value, 1), "$", false) == 0)
			{
				Result = default(MsgBoxResult);
                ObjectDesign.DesignEvent.DesignServerError("Toolset names must not start with a: $", ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
			}
			else
			{
				m_ObjectDefinitionNode.SelectSingleNode("ToolsetName").InnerText = Value;
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Converts the stored text with ObjectDesign.ObjectCategoryFromString. set_ObjectCategory
		/// writes that text from ObjectDesign.ObjectCategoryEnumText indexed by the enum value, so
		/// the two lookups must agree for values to round-trip.
		/// </summary>
		public ECATEGORY get_ObjectCategory()
		{
			ECATEGORY tempGet_ObjectCategory = default(ECATEGORY);
			tempGet_ObjectCategory = ObjectDesign.ObjectCategoryFromString(m_ObjectDefinitionNode.SelectSingleNode("ObjectCategory").InnerText);
			return tempGet_ObjectCategory;
		}
		/// <summary>
		/// Writes the category text first. It then adjusts the main primitive's Runtime_CLSID
		/// according to the document type that ObjectDesign.DocumentTypeFor maps the category to.
		/// Finally it sets the exists attribute on CustomIDEBehavior.
		/// </summary>
		public void set_ObjectCategory(ECATEGORY Value)
		{
			XmlElement CustomIDEBehaviorNode;
			ECATEGORY OldObjectCategory = get_ObjectCategory();
			// Stored before the switch, so the get_ObjectCategory call further down already sees
			// the new value.
			m_ObjectDefinitionNode.SelectSingleNode("ObjectCategory").InnerText = ObjectDesign.ObjectCategoryEnumText[(int) Value];
			
            switch (ObjectDesign.DocumentTypeFor(Value))
            {
            // For template document types, an existing runtime CLSID is kept. A new one is
            // generated only when the current value is the null GUID, so moving between template
            // categories keeps the same CLSID.
            case DocumentTypeEnum.aaDOC_OBJECT_TEMPLATE:
            case DocumentTypeEnum.aaDOC_PRIMITIVE_TEMPLATE:
            case DocumentTypeEnum.aaDOC_LIB_TEMPLATE:
            case DocumentTypeEnum.aaDOC_AUTO_TEMPLATE:
                if (CommonRoutines.IsNullGUID(((_PrimitiveDefinition)get_MainPrimitive()).Runtime_CLSID)) 
                    ((_PrimitiveDefinition)get_MainPrimitive()).Runtime_CLSID = CommonRoutines.GuidFromString(CommonRoutines.GuidGen(true), true);
                break;
            // Every other document type resets the runtime CLSID to the null GUID. Switching back
            // to a template type later will then generate a fresh CLSID.
            default:
                ((_PrimitiveDefinition) get_MainPrimitive()).Runtime_CLSID = CommonRoutines.NULLGuid();
                break;
            }
            // The cast to XmlElement is needed for SetAttribute. FixDOM creates this element
            // during Initialize.
            CustomIDEBehaviorNode = (XmlElement) m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
            // The category is read back from the XML just written, so it equals Value after the
            // enum-to-text-to-enum round trip. Only aaCATEGORY_ARUNTIME_OBJECT sets exists to
            // "true"; every other category sets it to "false".
            if (get_ObjectCategory() == ECATEGORY.aaCATEGORY_ARUNTIME_OBJECT) 
                CustomIDEBehaviorNode.SetAttribute("exists", "true");
            else
                CustomIDEBehaviorNode.SetAttribute("exists", "false");
            ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Returns the collection built by SetIDsAndOverrides, or null if that method has not run
		/// yet.
		/// </summary>
		public ObjectDesignServerInterop.AttributeInstances get_AttributeOverrides()
		{
			ObjectDesignServerInterop.AttributeInstances tempGet_AttributeOverrides = default(ObjectDesignServerInterop.AttributeInstances);
			tempGet_AttributeOverrides = m_AttributeOverrides;
			return tempGet_AttributeOverrides;
		}
		/// <summary>
		/// Stores the GUID only when it differs both from ObjectDesign.BRO_CLSID and from the null
		/// GUID. In either of those two cases any existing BRO_CLSID element is removed, so the
		/// default is represented by the element's absence. The comparison uses the string form
		/// produced with the false flag; storage uses the form produced with true.
		/// </summary>
		public void set_BRO_CLSID(ObjectDesignServerInterop.VBGUID Value)
		{
			if ((string.Compare(CommonRoutines.StringFromGUID(Value, false), CommonRoutines.StringFromGUID(ObjectDesign.BRO_CLSID, false), false) != 0) & (string.Compare(CommonRoutines.StringFromGUID(Value, false), CommonRoutines.StringFromGUID(CommonRoutines.NULLGuid(), false), false) != 0))
			{
				if (m_ObjectDefinitionNode.SelectSingleNode("BRO_CLSID") == null)
				{
					m_ObjectDefinitionNode.AppendChild(ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "BRO_CLSID", ""));
				}
				m_ObjectDefinitionNode.SelectSingleNode("BRO_CLSID").InnerText = CommonRoutines.StringFromGUID(Value, true);
			}
			else
			{
				if (m_ObjectDefinitionNode.SelectSingleNode("BRO_CLSID") != null)
				{
					m_ObjectDefinitionNode.RemoveChild(m_ObjectDefinitionNode.SelectSingleNode("BRO_CLSID"));
				}
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// The null GUID removes the element. Any other value creates the element if needed and
		/// overwrites its text.
		/// </summary>
		public void set_CategoryPackage_CLSID(ObjectDesignServerInterop.VBGUID Value)
		{
			if (string.Compare(CommonRoutines.StringFromGUID(Value, false), CommonRoutines.StringFromGUID(CommonRoutines.NULLGuid(), false), false) != 0)
			{
				if (m_ObjectDefinitionNode.SelectSingleNode("CategoryPackage_CLSID") == null)
				{
					XmlNode NewNode = ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CategoryPackage_CLSID", "");
					// The new element is placed before ShortDescription to keep child order. If
					// ShortDescription were missing, InsertBefore with a null reference node
					// appends at the end instead.
					m_ObjectDefinitionNode.InsertBefore(NewNode, m_ObjectDefinitionNode.SelectSingleNode("ShortDescription"));
				}
				m_ObjectDefinitionNode.SelectSingleNode("CategoryPackage_CLSID").InnerText = CommonRoutines.StringFromGUID(Value, true);
			}
			else
			{
				if (m_ObjectDefinitionNode.SelectSingleNode("CategoryPackage_CLSID") != null)
					m_ObjectDefinitionNode.RemoveChild(m_ObjectDefinitionNode.SelectSingleNode("CategoryPackage_CLSID"));
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// FixDOM creates ShortDescription with empty text, so this returns an empty string rather
		/// than throwing for a definition that had none.
		/// </summary>
		public string get_ShortDescription()
		{
			string tempGet_ShortDescription = null;
			tempGet_ShortDescription = m_ObjectDefinitionNode.SelectSingleNode("ShortDescription").InnerText;
			return tempGet_ShortDescription;
		}
		/// <summary>
		/// Accepts any text, including an empty string, with no validation.
		/// </summary>
		public void set_ShortDescription(string Value)
		{
			m_ObjectDefinitionNode.SelectSingleNode("ShortDescription").InnerText = Value;
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Builds a new HostFeatures collection from the HostFeature children on every call. An
		/// absent element yields an empty collection, not null. Changes made to the returned
		/// collection are not written back to the XML unless it is passed to
		/// set_RequiredHostFeatures.
		/// </summary>
		public ObjectDesignServerInterop.HostFeatures get_RequiredHostFeatures()
		{
			ObjectDesignServerInterop.HostFeatures tempGet_RequiredHostFeatures = default(ObjectDesignServerInterop.HostFeatures);
			XmlNode RequiredHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("RequiredHostFeatures");
            HostFeatures HostFeatures = new HostFeatures();
            ObjectDesignServerInterop.VBGUID HostFeatureGUID;
            if (RequiredHostFeaturesNode != null)
            {
                foreach (XmlNode HostFeatureNode in RequiredHostFeaturesNode.SelectNodes("HostFeature"))
                {
                    HostFeatureGUID = CommonRoutines.GuidFromString(HostFeatureNode.InnerText, true);
                    
                    HostFeatures.Add(ref HostFeatureGUID);
                }
            }
            tempGet_RequiredHostFeatures = HostFeatures;
            return tempGet_RequiredHostFeatures;
		}
		/// <summary>
		/// Replaces the whole list: any existing element is removed first. A new element is built
		/// only when Value is non-null with a Count above 0, so both null and an empty collection
		/// leave no RequiredHostFeatures element.
		/// </summary>
		public void set_RequiredHostFeatures(ObjectDesignServerInterop.HostFeatures Value)
		{
			XmlNode RequiredHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("RequiredHostFeatures");
			if (RequiredHostFeaturesNode != null)
				m_ObjectDefinitionNode.RemoveChild(RequiredHostFeaturesNode);
			if (Value != null)
			{
				if (Value.Count > 0)
				{
					RequiredHostFeaturesNode = ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "RequiredHostFeatures", "");
					// Inserted before PrimitiveDefinition to keep element order, whereas FixDOM
					// appends its default list at the end.
					m_ObjectDefinitionNode.InsertBefore(RequiredHostFeaturesNode, m_ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition"));
					
					short i;
          
					// The collection is indexed from 1 to Count; for example, three features are
					// read as Value[1], Value[2] and Value[3].
					for (i = 1; i <= Value.Count; i++)
					{
						RequiredHostFeaturesNode.AppendChild(ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "HostFeature", "")).InnerText = CommonRoutines.StringFromGUID(Value[i], true);
					}
				}
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Same construction as get_RequiredHostFeatures, applied to the SupportedHostFeatures
		/// element.
		/// </summary>
		public ObjectDesignServerInterop.HostFeatures get_SupportedHostFeatures()
		{
			ObjectDesignServerInterop.HostFeatures tempGet_SupportedHostFeatures = default(ObjectDesignServerInterop.HostFeatures);
			XmlNode SupportedHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("SupportedHostFeatures");
            HostFeatures HostFeatures = new HostFeatures();
            ObjectDesignServerInterop.VBGUID HostFeatureGUID;
            if (SupportedHostFeaturesNode != null)
            {
                foreach (XmlNode HostFeatureNode in SupportedHostFeaturesNode.SelectNodes("HostFeature"))
                {
                    HostFeatureGUID = CommonRoutines.GuidFromString(HostFeatureNode.InnerText, true);
                    HostFeatures.Add(ref HostFeatureGUID);
                }
            }
            tempGet_SupportedHostFeatures = HostFeatures;
            return tempGet_SupportedHostFeatures;
		}
		/// <summary>
		/// Same replace-all behavior as set_RequiredHostFeatures, applied to the
		/// SupportedHostFeatures element.
		/// </summary>
		public void set_SupportedHostFeatures(ObjectDesignServerInterop.HostFeatures Value)
		{
			XmlNode SupportedHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("SupportedHostFeatures");
			if (SupportedHostFeaturesNode != null)
				m_ObjectDefinitionNode.RemoveChild(SupportedHostFeaturesNode);
			if (Value != null)
			{
				if (Value.Count > 0)
				{
					SupportedHostFeaturesNode = ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "SupportedHostFeatures", "");
					m_ObjectDefinitionNode.InsertBefore(SupportedHostFeaturesNode, m_ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition"));
					
					short i;
                    
					for (i = 1; i <= Value.Count; i++)
					{
						SupportedHostFeaturesNode.AppendChild(ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "HostFeature", "")).InnerText = CommonRoutines.StringFromGUID(Value[i], true);
					}
				}
			}
			ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
		}
		/// <summary>
		/// Returns the primitive created in Initialize. It is null before Initialize and after
		/// Destruct.
		/// </summary>
		public ObjectDesignServerInterop.PrimitiveDefinition get_MainPrimitive()
		{
			ObjectDesignServerInterop.PrimitiveDefinition tempGet_MainPrimitive = default(ObjectDesignServerInterop.PrimitiveDefinition);
			tempGet_MainPrimitive = m_MainPrimitive;
			return tempGet_MainPrimitive;
		}

        /// <summary>
        /// Acts only when the state changes. Setting the current value does nothing, becoming dirty
        /// raises ObjectDefinitionModified, and becoming clean raises nothing.
        /// </summary>
        internal void SetUnsavedChanges(bool Value) {
			if (Value == m_Dirty)
			{
			}
			else
			{
				m_Dirty = Value;
				if (Value)
					ObjectDesign.DesignEvent.ObjectDefinitionModified(this);
			}
		}
		public bool get_UnsavedChanges()
		{
			bool tempGet_UnsavedChanges = false;
			tempGet_UnsavedChanges = m_Dirty;
			return tempGet_UnsavedChanges;
		}
		/// <summary>
		/// Returns the instance created in the constructor. Its contents are loaded from the XML
		/// only once Initialize has run.
		/// </summary>
		public ObjectDesignServerInterop.VersionsToMigrate get_VersionsToMigrate()
		{
			ObjectDesignServerInterop.VersionsToMigrate tempGet_VersionsToMigrate = default(ObjectDesignServerInterop.VersionsToMigrate);
			tempGet_VersionsToMigrate = m_VersionsToMigrate;
			return tempGet_VersionsToMigrate;
		}

		/// <summary>
		/// Checks run in order, and the first failure sets ErrorMessage: blank after trimming,
		/// longer than MaxLength, attribute-name rules, any period, "$" as the second character,
		/// then per-character codes and an all-digit test. The result is true only when
		/// ErrorMessage is still null or empty. Callers must therefore pass an empty string,
		/// because a non-empty incoming message is never cleared and makes the result false.
		/// </summary>
		public bool ValidObjectName(string NewValue, ref string ErrorMessage)
		{
			bool NonNumericFound = false;
			// 32 minus the length of "$" gives 31, so a 31-character name passes this check and a
			// 32-character name fails.
			int MaxLength = 32 - Strings.Len("$");

			if (Strings.Trim(NewValue).Length == 0)
			{
				ErrorMessage = "This name cannot be left blank.";
			}
			else if (Strings.Len(NewValue) > MaxLength)
			{
				ErrorMessage = "This name cannot be longer than " + MaxLength.ToString() + " characters.";
			}
			else if (!CommonRoutines.IsValidAttributeName(NewValue))
			{
				ErrorMessage = "This name must follow the ElleLix attribute naming rules.  Spaces and the following characters are not allowed: +-*/\\=()`~!%^&@[]{}|:;',<>?\"";
			}
			else if (NewValue.IndexOf('.') >= 0)
			{
				ErrorMessage = "This name cannot include periods (\".\")";
			}
			else if (string.CompareOrdinal(Strings.Mid(NewValue, 2, 1), "$") == 0)
			{
				ErrorMessage = "The second character of this name cannot be \"$\".";
			}
			else
			{
				//make sure all characters are within specified ranges
				for (int n = 1; n <= NewValue.Length; n++)
				{
					// Walks each character using 1-based Strings.Mid, and Strings.Asc gives its
					// character code. Codes 0 through 32, which cover control characters and the
					// space, stop the loop with an error.
					string CheckChar = Strings.Mid(NewValue, n, 1);
					int CharCode = Strings.Asc(CheckChar);
					if (CharCode >= 0 & CharCode <= 32)
					{
						ErrorMessage = "This name cannot contains any ASCII characters between 0 and 32.";
						break;
					}
					// NonNumericFound becomes true at the first character that is not a digit 0-9
					// and then stays true for the rest of the loop.
					if (!NonNumericFound && "0123456789".IndexOf(CheckChar, StringComparison.Ordinal) < 0)
						NonNumericFound = true;
				}

				// Applies only when the loop found no bad character. For example, "123" fails
				// here, while "1a2" passes.
				if (string.IsNullOrEmpty(ErrorMessage) & !NonNumericFound)
				{
					ErrorMessage = "This name must not contain only numbers.";
				}
			}
			return string.IsNullOrEmpty(ErrorMessage);
		}

        /// <summary>
        /// Updates the major version through the main primitive without the below-1 check that
        /// set_MajorVersion applies. It then resets MinorVersion to 1, which raises
        /// ObjectDefinitionModified.
        /// </summary>
        public void SetMajorVersion(short NewVersion) {
			((_PrimitiveDefinition) get_MainPrimitive()).SetMajorVersion(NewVersion);
			set_MinorVersion(1);
		}

        /// <summary>
        /// Discards the previous override collection and builds a fresh one, so repeated calls do
        /// not accumulate entries.
        /// </summary>
        public void SetIDsAndOverrides() {
            // On the first call the field is null, and ?. skips the Destruct call.
            m_AttributeOverrides?.Destruct();
            m_AttributeOverrides = new AttributeInstances();
            PrimitiveDefinition MainPrim = (PrimitiveDefinition)get_MainPrimitive();
            // IO tag numbering starts at 100 and is passed by ref, so AssignIDsAndFindOverrides
            // can advance it. The final value is not kept after this method returns.
            short LatestIOTagNumber = 100;
			MainPrim.AssignIDsAndFindOverrides(
                ref LatestIOTagNumber, m_AttributeOverrides);
		}

        /// <summary>
        /// Must be called once on a new instance before any accessor is used. FixDOM runs before
        /// the primitive is built because it guarantees the PrimitiveDefinition and
        /// VersionsToMigrate children, which the following steps select without null checks.
        /// </summary>
        internal bool Initialize(XmlNode ObjectDefinitionNode, DocumentTypeEnum DocumentType = DocumentTypeEnum.aaDOC_UNKNOWN) {
            bool Success = true;
            m_ObjectDefinitionNode = ObjectDefinitionNode;
            m_DocumentType = DocumentType;
            FixDOM();

            // Always non-null here, because FixDOM creates PrimitiveDefinition when it is missing.
            var primitiveDefNode = ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition");
            m_MainPrimitive = new PrimitiveDefinition();
            m_MainPrimitive.InitializeRootItem(primitiveDefNode);
	
            // A primitive still carrying the internal name "NewPrimitive" takes the object's Name
            // instead, for example "NewObject" for a definition FixDOM has just filled in.
            if (m_MainPrimitive.internalName == "NewPrimitive") 
                m_MainPrimitive.internalName = get_Name();

            // ObjectDefinitionAdded is raised after the root primitive exists, but before its
            // children are initialized and before FireInstanceAdded runs at the end.
            ObjectDesign.DesignEvent.ObjectDefinitionAdded(this);
            // Success reflects only the result of InitializeChildren; none of the other steps
            // affect the returned value.
            Success &= m_MainPrimitive.InitializeChildren(true);
            m_MainPrimitive.InitializeAttributeOverrides();

            XmlNode versionsToMigrateNode = m_ObjectDefinitionNode.SelectSingleNode("VersionsToMigrate");

            // The VersionsToMigrate node is guaranteed by FixDOM and is passed together with this
            // definition.
            m_VersionsToMigrate.Initialize(versionsToMigrateNode, this);
            m_MainPrimitive.FireInstanceAdded();

            return Success;
        }

        /// <summary>
        /// Normalizes the definition element in place. Each child that the accessors read without
        /// null checks is created with a default if missing, and null-GUID elements are removed.
        /// Host-feature lists are defaulted or removed by category, and CustomIDEBehavior is
        /// completed. Missing elements are appended at the end, so their order follows the order of
        /// these checks.
        /// </summary>
        private void FixDOM() {
            if (m_ObjectDefinitionNode.SelectSingleNode("SchemaVersion") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "SchemaVersion", "")).InnerText = "1";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("ToolkitVersion") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ToolkitVersion", "")).InnerText = "1";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("Name") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "Name", "")).InnerText = "NewObject";
            }
            // Primitive, library and auto templates, plus aaDOC_UNKNOWN, take entry 2 of
            // StandardToolsetsText. Any other document type indexes that array by its enum value,
            // so the array must have an entry for each such value.
            if (m_ObjectDefinitionNode.SelectSingleNode("ToolsetName") == null) {
                switch (m_DocumentType) {
                case DocumentTypeEnum.aaDOC_PRIMITIVE_TEMPLATE:
                case DocumentTypeEnum.aaDOC_LIB_TEMPLATE:
                case DocumentTypeEnum.aaDOC_AUTO_TEMPLATE:
                case DocumentTypeEnum.aaDOC_UNKNOWN:
                    m_ObjectDefinitionNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ToolsetName", "")).InnerText = ObjectDesign.StandardToolsetsText[2];
                    break;
                default:
                    m_ObjectDefinitionNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ToolsetName", "")).InnerText = ObjectDesign.StandardToolsetsText[(int) m_DocumentType];
                    break;
                }
            }
            XmlNode ObjCatNode = m_ObjectDefinitionNode.SelectSingleNode("ObjectCategory");
            // The category is derived from the document type only when the element is missing.
            // When the element already exists, its stored value drives the host-feature switches
            // below.
            ECATEGORY ObjectCategory = ObjCatNode == null ? default(ECATEGORY) : ObjectDesign.ObjectCategoryFromString(ObjCatNode.InnerText);

            if (ObjCatNode == null) {
                // Only automation-object and library-object documents get a specific category;
                // every other document type gets default(ECATEGORY).
                switch (m_DocumentType) {
                case DocumentTypeEnum.aaDOC_AUTOMATION_OBJECT:
                    ObjectCategory = ECATEGORY.aaCATEGORY_AUTOMATIONOBJECT;
                    break;
                case DocumentTypeEnum.aaDOC_LIB_OBJECT:
                    ObjectCategory = ECATEGORY.aaCATEGORY_LIB_TEMPLATE;
                    break;
                default:
                    ObjectCategory = default(ECATEGORY);
                    break;
                }
                ObjCatNode = m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ObjectCategory", ""));
                // The new category element is filled from ObjectCategoryEnumText with the chosen
                // value, and ObjectCategory keeps that same value for the host-feature switches
                // below.
                ObjCatNode.InnerText = ObjectDesign.ObjectCategoryEnumText[(int) ObjectCategory];
            }

            //Get Rid of all Zero Guids
            XmlNode BROCLSIDNode = m_ObjectDefinitionNode.SelectSingleNode("BRO_CLSID");
            // A BRO_CLSID whose text parses to the null GUID is removed. This matches
            // set_BRO_CLSID, which never stores the null GUID.
            if (BROCLSIDNode != null) {
                if (CommonRoutines.IsNullGUID(CommonRoutines.GuidFromString(BROCLSIDNode.InnerText, true))) {
                    m_ObjectDefinitionNode.RemoveChild(BROCLSIDNode);
                }
            }
            XmlNode CategoryPackageCLSIDNode = m_ObjectDefinitionNode.SelectSingleNode("CategoryPackage_CLSID");
            // Same rule for CategoryPackage_CLSID, matching set_CategoryPackage_CLSID, which
            // removes the element for the null GUID.
            if (CategoryPackageCLSIDNode != null) {
                if (CommonRoutines.IsNullGUID(CommonRoutines.GuidFromString(CategoryPackageCLSIDNode.InnerText, true))) {
                    m_ObjectDefinitionNode.RemoveChild(CategoryPackageCLSIDNode);
                }
            }
            // ShortDescription is created empty so that get_ShortDescription never meets a missing
            // element.
            if (m_ObjectDefinitionNode.SelectSingleNode("ShortDescription") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShortDescription", "")).InnerText = "";
            }
            XmlNode RequiredHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("RequiredHostFeatures");
            // Starts as the null GUID. Categories not listed in the switch leave it null, and then
            // no RequiredHostFeatures element is created.
            ObjectDesignServerInterop.VBGUID HostFeatureGUID = CommonRoutines.NULLGuid();

            if (RequiredHostFeaturesNode == null) {
                //This block is executed when the RequiredHostFeatures node is null.
                switch (ObjectCategory) {
                // Each listed category maps to one fixed host-feature GUID, which is written as
                // the only HostFeature child.
                case ECATEGORY.aaCATEGORY_SIMPLEEVENT:
                case ECATEGORY.aaCATEGORY_EXTENSION:
                case ECATEGORY.aaCATEGORY_EVENTHANDLER:
                case ECATEGORY.aaCATEGORY_PRESENTATIONOBJECT:
                    HostFeatureGUID = CommonRoutines.GuidFromString("{E52452F8-0992-45C6-9EA8-137972946716}", true);
                    break;
                case ECATEGORY.aaCATEGORY_LIB_TEMPLATE:
                case ECATEGORY.aaCATEGORY_VIEWACE_EXTENSION:
                    HostFeatureGUID = CommonRoutines.GuidFromString("{CBA31358-CEE7-44FE-8EA9-B51E6D05A542}", true);
                    break;
                case ECATEGORY.aaCATEGORY_AUTOMATIONOBJECT:
                    HostFeatureGUID = CommonRoutines.GuidFromString("{46AA51F8-9D9D-43CF-9D04-2406F5FE5156}", true);
                    break;
                }
                // Nothing is written when no GUID was chosen.
                if (!CommonRoutines.IsNullGUID(HostFeatureGUID)) {
                    RequiredHostFeaturesNode = ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "RequiredHostFeatures", "");
                    m_ObjectDefinitionNode.AppendChild(RequiredHostFeaturesNode);
                    RequiredHostFeaturesNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "HostFeature", "")).InnerText = CommonRoutines.StringFromGUID(HostFeatureGUID, false);
                }
            } else {
                // When the element already exists, these categories have it removed; every other
                // category keeps whatever list is stored.
                switch (ObjectCategory) {
                case ECATEGORY.aaCATEGORY_STRUCTURE:
                case ECATEGORY.aaCATEGORY_WRAPPER_OBJECT:
                case ECATEGORY.aaCATEGORY_IO_SERVER:
                case ECATEGORY.aaCATEGORY_ALM_EMBEDDEDCONTROLLED:
                case ECATEGORY.aaCATEGORY_ALARM_PROVIDER:
                    m_ObjectDefinitionNode.RemoveChild(RequiredHostFeaturesNode);
                    break;
                }
            }
            XmlNode SupportedHostFeaturesNode = m_ObjectDefinitionNode.SelectSingleNode("SupportedHostFeatures");
            ObjectDesignServerInterop.VBGUID HostFeatureGUID2 = CommonRoutines.NULLGuid();
            // Supported features follow the same scheme with a different mapping: only
            // aaCATEGORY_EXTENSION, aaCATEGORY_VIEWACE_EXTENSION and aaCATEGORY_STRUCTURE get a
            // default entry.
            if (SupportedHostFeaturesNode == null) {
                switch (ObjectCategory) {
                case ECATEGORY.aaCATEGORY_EXTENSION:
                    HostFeatureGUID2 = CommonRoutines.GuidFromString("{CBA31358-CEE7-44FE-8EA9-B51E6D05A542}", true);
                    break;
                case ECATEGORY.aaCATEGORY_VIEWACE_EXTENSION:
                    HostFeatureGUID2 = CommonRoutines.GuidFromString("{46AA51F8-9D9D-43CF-9D04-2406F5FE5156}", true);
                    break;
                case ECATEGORY.aaCATEGORY_STRUCTURE:
                    HostFeatureGUID2 = CommonRoutines.GuidFromString("{E52452F8-0992-45C6-9EA8-137972946716}", true);
                    break;
                }
                if (!CommonRoutines.IsNullGUID(HostFeatureGUID2)) {
                    SupportedHostFeaturesNode = ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "SupportedHostFeatures", "");
                    m_ObjectDefinitionNode.AppendChild(SupportedHostFeaturesNode);
                    SupportedHostFeaturesNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "HostFeature", "")).InnerText = CommonRoutines.StringFromGUID(
                        HostFeatureGUID2, false);
                }
            } else {
                // An existing SupportedHostFeatures element is removed for these categories and
                // kept for all others.
                switch (ObjectCategory) {
                case ECATEGORY.aaCATEGORY_SIMPLEEVENT:
                case ECATEGORY.aaCATEGORY_EVENTHANDLER:
                case ECATEGORY.aaCATEGORY_PRESENTATIONOBJECT:
                case ECATEGORY.aaCATEGORY_AUTOMATIONOBJECT:
                case ECATEGORY.aaCATEGORY_WRAPPER_OBJECT:
                case ECATEGORY.aaCATEGORY_IO_SERVER:
                case ECATEGORY.aaCATEGORY_ALM_EMBEDDEDCONTROLLED:
                case ECATEGORY.aaCATEGORY_ALARM_PROVIDER:
                    m_ObjectDefinitionNode.RemoveChild(SupportedHostFeaturesNode);
                    break;
                }
            }
            // MinorVersion defaults to "1" and VersionsToMigrate to an empty element.
            // get_MinorVersion and Initialize read these without null checks.
            if (m_ObjectDefinitionNode.SelectSingleNode("MinorVersion") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "MinorVersion", "")).InnerText = "1";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("VersionsToMigrate") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "VersionsToMigrate", ""));
            }
            // PrimitiveDefinition is created empty if missing. It is then given Vendor "" and
            // MajorVersion "1", which get_Vendor and get_MajorVersion read without null checks.
            var primitiveDefNode = m_ObjectDefinitionNode.SelectSingleNode("PrimitiveDefinition");
            if (primitiveDefNode == null)
                primitiveDefNode = m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "PrimitiveDefinition", ""));
            if (primitiveDefNode.SelectSingleNode("Vendor") == null) {
                primitiveDefNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "Vendor", "")).InnerText = "";
            }
            if (primitiveDefNode.SelectSingleNode("MajorVersion") == null) {
                primitiveDefNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "MajorVersion", "")).InnerText = "1";
            }
            // Each configuration hook flag defaults to "False", which Convert.ToBoolean in the
            // HasCfgOn getters parses as false.
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreRename") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreRename", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostRename") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostRename", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDelete") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreDelete", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDelete") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostDelete", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUnassign") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreUnassign", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreAssignTo") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreAssignTo", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassign") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostUnassign", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUnassignFrom") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostUnassignFrom", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssign") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostAssign", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostAssignTo") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostAssignTo", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreDeploy") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreDeploy", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostDeploy") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostDeploy", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndeploy") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreUndeploy", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndeploy") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostUndeploy", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckIn") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreCheckIn", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckIn") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostCheckIn", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreCheckOut") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreCheckOut", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostCheckOut") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostCheckOut", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPreUndoCheckOut") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPreUndoCheckOut", "")).InnerText = "False";
            }
            if (m_ObjectDefinitionNode.SelectSingleNode("CfgOnPostUndoCheckOut") == null) {
                m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CfgOnPostUndoCheckOut", "")).InnerText = "False";
            }

            //CODE TO MIGRATE ORIGINAL OBJECTS TO CUSTOM IDE BEHAVIOR
            XmlNode CustomIDEBehaviorNode = m_ObjectDefinitionNode.SelectSingleNode("CustomIDEBehavior");
            // A definition without CustomIDEBehavior gets one with exists set to "false".
            // set_ObjectCategory later sets this attribute to "true" only for
            // aaCATEGORY_ARUNTIME_OBJECT.
            if (CustomIDEBehaviorNode == null) {
                CustomIDEBehaviorNode = m_ObjectDefinitionNode.AppendChild(
                    ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "CustomIDEBehavior", ""));
                CustomIDEBehaviorNode.Attributes.SetNamedItem(ObjectDesign.Doc.CreateAttribute("exists"));
                CustomIDEBehaviorNode.Attributes.GetNamedItem("exists").InnerText = "false";
            }
            if (CustomIDEBehaviorNode != null) {
                // Each flag child defaults to "True", the same value the getters return when the
                // whole CustomIDEBehavior element is missing.
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInTemplateToolbox") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowInTemplateToolbox", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInModelView") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowInModelView", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInDeploymentView") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowInDeploymentView", "")).InnerText = "True";
                }
                // The combined ShowInModelDeploymentView child is removed if present; no accessor
                // in this class reads it.
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInModelDeploymentView") != null) {
                    CustomIDEBehaviorNode.RemoveChild(CustomIDEBehaviorNode.SelectSingleNode("ShowInModelDeploymentView"));
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInSecurityEditor") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowInSecurityEditor", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowTagname") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowTagname", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowContainedName") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowContainedName", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowInElleLixBrowser") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowInElleLixBrowser", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("ShowStandardElleLixEditorTab") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "ShowStandardElleLixEditorTab", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("EnableCreateInstance") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "EnableCreateInstance", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("EnableTemplateCreation") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "EnableTemplateCreation", "")).InnerText = "True";
                }
                if (CustomIDEBehaviorNode.SelectSingleNode("EnableObjectViewerMenu") == null) {
                    CustomIDEBehaviorNode.AppendChild(
                        ObjectDesign.Doc.CreateNode(XmlNodeType.Element, "EnableObjectViewerMenu", "")).InnerText = "True";
                }
            }
        }
        
        /// <summary>
        /// Tears down this definition and shared ObjectDesign state. ObjectDefinitionCount is
        /// decremented to balance the constructor. DesignEvent events stay disabled while the
        /// primitive tree, overrides and VersionsToMigrate are released.
        /// </summary>
        public void Destruct() {
			try {
				ObjectDesign.ObjectDefinitionCount = ObjectDesign.ObjectDefinitionCount - 1;
				ObjectDesign.DesignEvent.EventsEnabled = false;
				// The main primitive is destroyed before the overrides and VersionsToMigrate. The
				// field is set to null, so get_MainPrimitive returns null afterwards.
				m_MainPrimitive.Destruct();
				m_MainPrimitive = null;
				
				if (m_AttributeOverrides != null)
				{
					m_AttributeOverrides.Destruct();
					m_AttributeOverrides = null;
				}
				// Clears ObjectDesign.TopLevelObject. The lines below also replace LoadedPriDOMS
				// with a new empty Collection, so anything held there is dropped.
				ObjectDesign.TopLevelObject = null;
                
				m_VersionsToMigrate.Destruct();
				m_VersionsToMigrate = null;
				
                ObjectDesign.LoadedPriDOMS = null;
                ObjectDesign.LoadedPriDOMS = new Microsoft.VisualBasic.Collection();
				
				// Extracted files are cleaned up and events re-enabled only after every object is
				// released; GCReclaimMemory runs last.
				ObjectDesign.CleanupExtractedFiles();
				
				ObjectDesign.DesignEvent.EventsEnabled = true;
				
				ObjectDesign.GCReclaimMemory();
			}
			catch (System.Exception excep)
			{
				// Any exception stops the remaining teardown steps and is reported as a Critical
				// error through DesignServerError instead of propagating.
				MsgBoxResult Result = default(MsgBoxResult);
				ObjectDesign.DesignEvent.DesignServerError("Destruct Exception = " + excep.Message, ref Result, MsgBoxStyle.Critical, DesignEventClass.ErrorTypeEnum.Error_Renamed);
            }

		}

        private void Class_Initialize_Renamed()
        {
            ObjectDesign.ObjectDefinitionCount = ObjectDesign.ObjectDefinitionCount + 1;
        }
        
        /// <summary>
        /// The constructor is internal, so instances come only from this assembly.
        /// VersionsToMigrate is created here because Initialize and Destruct call into it without
        /// null checks. ObjectDefinitionCount is incremented through Class_Initialize_Renamed.
        /// </summary>
        internal ObjectDefinition()
		{
            m_VersionsToMigrate = new VersionsToMigrate();
            Class_Initialize_Renamed();
        }

        private void Class_Terminate_Renamed() {
        }

        /// <summary>
        /// Adds the reusable common primitive file as a child of the main primitive. It marks the
        /// new instance with ExtraData UtilityPrimitive set to "True", the text of true.ToString().
        /// Any stored common-primitive attribute overrides are then copied onto the new instance.
        /// </summary>
        public void AddCommonPrimitive(string ReusablePrimitivesFolder, int Version) {
            PrimitiveInstance NewPrimInstance;
			
			// For example, folder "C:\P" with version 3 gives "C:\P\Ellelix\Common3.aaPRI".
			string TheFilename = ReusablePrimitivesFolder + "\\Ellelix\\Common" + Version.ToString() + ".aaPRI";

            NewPrimInstance =
                (PrimitiveInstance) ((_PrimitiveDefinition)get_MainPrimitive()).ChildPrimitives.AddExisting(TheFilename, true, "");

			NewPrimInstance.set_ExtraData("UtilityPrimitive", true.ToString());
			
            // Stored overrides are applied only when both this element and the new instance's
            // AttributeOverrides element exist; otherwise the instance keeps the overrides it was
            // created with.
            XmlNode CommonPrimitiveAttributeOverridesNode = m_ObjectDefinitionNode.SelectSingleNode("CommonPrimitiveAttributeOverrides");
            if (CommonPrimitiveAttributeOverridesNode != null) {
                XmlNode AttributeOverridesNode = NewPrimInstance.PrimitiveInstanceNode.SelectSingleNode("AttributeOverrides");
                if (AttributeOverridesNode != null) {
                    foreach (XmlNode node in CommonPrimitiveAttributeOverridesNode.ChildNodes) {
                        // XmlNode.Clone is a deep copy, so each appended override is independent
                        // of its source. Appending the original node would instead move it out of
                        // CommonPrimitiveAttributeOverrides while ChildNodes is being enumerated.
                        XmlNode CommonPrimitiveAttributeOverrideNodeDeepClone = node.Clone();
                        AttributeOverridesNode.AppendChild(
                            (XmlNode)CommonPrimitiveAttributeOverrideNodeDeepClone);
                    }
                    // Called once, after all copies are appended, so the instance rereads its
                    // override list from the XML.
                    NewPrimInstance.InitializeAttributeOverrides();
                }
            }
        }
    }
}
#pragma warning restore 1591
