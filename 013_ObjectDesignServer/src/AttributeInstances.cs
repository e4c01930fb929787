/*
 * Holds the attribute instances of one primitive instance in insertion order, exposes them through
 * the interop collection interface and resolves their override XML. Initialize stores the
 * overrides node, the containing primitive and a namespace. InitializeAttributeOverrides then
 * links each override child node to the attribute with the same Name, reports override nodes that
 * match no attribute, and searches the containing primitive's child primitives recursively for
 * default values of every override property. Construction and Destruct keep
 * ObjectDesign.AttributeInstancesCount in step with live instances.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ObjectDesignServerInterop;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;

namespace ObjectDesignServer
{
	[ProgId("AttributeInstances_NET.AttributeInstances")]
	public class AttributeInstances : ObjectDesignServerInterop.AttributeInstances
	{
		
		/// <summary>
		/// Unkeyed VB Collection of AttributeInstance objects, so every lookup by name is a linear
		/// scan.
		/// </summary>
		Collection mCol;
		/// <summary>
		/// Upper-cases both names before comparing, so "MouseUp" and "MOUSEUP" find the same
		/// instance; returns the first match in insertion order, or null when none matches.
		/// </summary>
		public ObjectDesignServerInterop.AttributeInstance get_Item(string Name)
		{
			AttributeInstance Instance;
			IEnumerator C = default;
			try
			{
				C = mCol.GetEnumerator();
				while (C.MoveNext())
				{
					Instance = (AttributeInstance) C.Current;
					if (Strings.StrComp(Strings.UCase(Instance.Name), 
						Strings.UCase(Name)) == 0)
						return Instance;
				}
			}
			finally
			{
				if (C is IDisposable d) d.Dispose();
			}
			return null;
		}
		
		XmlNode m_AttributeOverridesNode;
		PrimitiveInstance m_ContainedBy;
		string m_Namespace;
		/// <summary>
		/// Null until Initialize has been called.
		/// </summary>
		internal System.Xml.XmlNode AttributeOverridesNode => m_AttributeOverridesNode;

		public int get_Count()
		{
			return mCol.Count;
		}
		
		public IEnumerator GetEnumerator()
		{
			return mCol.GetEnumerator();
		}
		
		internal void Initialize(XmlNode AttributeOverridesNode, PrimitiveInstance ContainedBy,
			string Namespace)
		{
			m_AttributeOverridesNode = AttributeOverridesNode;
			m_ContainedBy = ContainedBy;
			m_Namespace = Namespace;
		}
		
		/// <summary>
		/// Links each override node by a binary, case-sensitive name comparison, unlike the
		/// case-insensitive lookup in get_Item.
		/// </summary>
		internal void InitializeAttributeOverrides(XmlNode AttributeOverridesNode)
		{
			AttributeInstance Instance;
			XmlNode Node;

			IEnumerator C = default, C1 = default;
			try
			{
				C1 = AttributeOverridesNode.ChildNodes.GetEnumerator();
				while (C1.MoveNext())
				{
					Node = (XmlNode) C1.Current;
					
					// ensure that the definition exists
					bool State = false;
					try
					{
						C = mCol.GetEnumerator();
						while (C.MoveNext())
						{
							Instance = (AttributeInstance) C.Current;
							if (StringType.StrCmp(Instance.Name, Node.Attributes.GetNamedItem("Name").InnerText, false) == 0)
							{
								Instance.AttributeOverrideNode = Node;
								State = true;
								break;
							}
						}
					}
					finally
					{
						if (C is IDisposable d) d.Dispose();
					}
					if (!State)
					{
						MsgBoxResult Result = default;
						// Unknown overrides are only reported; Result is not read afterwards and
						// the loop goes on with the next node.
						ObjectDesign.DesignEvent.DesignServerError("An override for the unknown attribute: " + "\"" + Node.Attributes.GetNamedItem("Name").InnerText + "\" was found within \"" + CommonRoutines.PathforURL(Node.OwnerDocument.BaseURI) + "\".", ref Result, MsgBoxStyle.Exclamation, DesignEventClass.ErrorTypeEnum.Info);
					}
				}
			}
			finally
			{
				if (C1 is IDisposable d) d.Dispose();
			}
			foreach (AttributeInstance Instance1 in mCol)
			{
				// Tries every index of AttributeOverridePropertyNames from the enum's zero value
				// up to the array's upper bound, starting the search at the containing primitive
				// with the attribute's own name as namespace.
				int tempForEndVar = Information.UBound(ObjectDesign.AttributeOverridePropertyNames, 1);
				for (var AttributePropertyID = default(ObjectDesign.AttributeOverridePropertyNameEnum); 
					(int) AttributePropertyID <= tempForEndVar; 
					AttributePropertyID++)
					FindDefaultAttributeOverrideNode(Instance1, m_ContainedBy, Instance1.Name, AttributePropertyID);
			}
		}
		
		/// <summary>
		/// Raises AttributeInstanceAdded once per instance, in collection order.
		/// </summary>
		internal void FireInstanceAdded()
		{
			foreach (AttributeInstance Instance in mCol)
				ObjectDesign.DesignEvent.AttributeInstanceAdded(Instance);
		}

		/// <summary>
		/// Shares m_Namespace with Initialize, so whichever sets it last wins.
		/// </summary>
		internal string Namespace_Renamed
		{
			set => m_Namespace = value;
			get => m_Namespace;
		}

		// Recursively search INPrimitiveInstance and it's children for the
		// first matching occurance of overridable data.
		internal void FindDefaultAttributeOverrideNode(AttributeInstance AttributeInstance, 
			PrimitiveInstance InPrimitiveInstance, string Namespace, ObjectDesign.AttributeOverridePropertyNameEnum AttributePropertyID)
		{
			XmlNode Node;
			XmlNode Node1;
			XmlNode Node2;
			string OverrideNamespace;
			PrimitiveInstance PrimitiveInstance1;
			
			// if the instance is a member of the current class then return, local
			// instances have priority
			if ((object) AttributeInstance.Definition.ContainedBy == (object) InPrimitiveInstance.Definition) return;
			
			// build a namespace that corresponds to the current primitive's namespace
			// and the AttributeInstance being processed. For example, if this instance
			// is INTouchDevice1!INTouchScreen.MouseUp and an object containing an event
			// INTouchDevice1 exists then the namespace is MouseUp
			IEnumerator C = default, C1 = default;
			try
			{
				// Only child primitives whose externalName is a prefix of Namespace are descended
				// into.
				C1 = InPrimitiveInstance.Definition.ChildPrimitives.GetEnumerator();
				while (C1.MoveNext())
				{
					PrimitiveInstance1 = (PrimitiveInstance) C1.Current;
					if (StringType.StrCmp(PrimitiveInstance1.externalName, 
						Strings.Left(Namespace, Strings.Len(PrimitiveInstance1.externalName)), 
						false) == 0)
					{
						
						// remove the instance name from the namespace, for ex. INTouchDevice1!(MouseUp)
						if (StringType.StrCmp(PrimitiveInstance1.externalName, "", false) == 0)
							OverrideNamespace = Namespace;
						else
						{
							// Strips the external name and one separator character, e.g. Namespace
							// "Dev1!MouseUp" with externalName "Dev1" gives Right(12 - 4 - 1 = 7)
							// = "MouseUp".
							OverrideNamespace = Strings.Right(Namespace, Strings.Len(Namespace) - 
								Strings.Len(PrimitiveInstance1.externalName) - 1);
						}
						
						// get a valid AttributeOverride node
						Node1 = PrimitiveInstance1.PrimitiveInstanceNode.SelectSingleNode("AttributeOverrides");
						
						// iterate over this instance's overrides and determine if there is a match
						try
						{
							// When no override here supplies the property, the search recurses
							// into this child primitive with the shortened namespace.
							C = Node1.ChildNodes.GetEnumerator();
							while (C.MoveNext())
							{
								Node = (XmlNode) C.Current;
								if (StringType.StrCmp(Node.Attributes.GetNamedItem("Name").InnerText, 
									OverrideNamespace, false) == 0)
								{
									// Selects the child element named after the requested
									// property, e.g. the name at index AttributePropertyID.
									Node2 = Node.SelectSingleNode(ObjectDesign.AttributeOverridePropertyNames[(int) AttributePropertyID]);
									// there was a property Name that matched the override, copy the value
									// and return
									if (((Node2) != null))
									{
										// A property already overridden is left alone and scanning
										// continues. The return exits only this recursion level,
										// so an outer call still walks its remaining child
										// primitives.
										if (!AttributeInstance.IsDefaultAttrPropertyOverridden(AttributePropertyID))
										{
											AttributeInstance.DefaultAttributeOverrideValue(AttributePropertyID, Node2);
											return;
										}
									}
								}
							}
						}
						finally
						{
							if (C is IDisposable d) d.Dispose();
						}
						
						// no property name matched the override in the instance, continue down the tree
						FindDefaultAttributeOverrideNode(AttributeInstance, PrimitiveInstance1, OverrideNamespace, AttributePropertyID);
					}
				}
			}
			finally
			{
				if (C1 is IDisposable d) d.Dispose();
			}
		}
		
		internal object Add(AttributeInstance AttributeInstance)
		{
			// Appends with no key, before or after position.
			mCol.Add(AttributeInstance, null, null, null);
			return default;
		}

		internal void Destruct()
		{
			// The null check makes a second call a no-op, so the counter drops only once per
			// instance.
			if ((mCol) == null)
				return;
			m_ContainedBy = null;
			mCol = null;
			ObjectDesign.AttributeInstancesCount -= 1;
		}
		
		void Class_Initialize_Renamed()
		{
			mCol = new Collection();
			// Each new collection counts once toward the shared total until Destruct runs.
			ObjectDesign.AttributeInstancesCount += 1;
		}
		
		internal AttributeInstances()
		{
			Class_Initialize_Renamed();
		}
		
		void Class_Terminate_Renamed()
		{
		}
	}
}
