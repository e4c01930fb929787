using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>Structure to track symbol info for parents</summary>
	public struct aaSymbolInfo
	{
		/// <summary>
		/// Fields stay public and mutable, so copies of the struct are independent value snapshots.
		/// </summary>
		public string OwningAutomationObjectName;
		public string Tagname;
		public string HierarchicalName;
		public string ContainedName;
		public string DefiningVisualElementName;

		public aaSymbolInfo(string owningAutomationObjectName, string tagName, string hierarchicalName, string containedName)
		{
			OwningAutomationObjectName = owningAutomationObjectName;
			Tagname = tagName;
			HierarchicalName = hierarchicalName;
			ContainedName = containedName;
			// There is no constructor parameter for this field. It starts empty rather than null.
			DefiningVisualElementName = String.Empty;
		}
	}

	/// <summary>
	/// Object used to pass contained visual element references in the system.
	/// </summary>
	public class aaVisualElementReference
	{
		/// <summary>
		/// Default graphic type for constructors that take no type.
		/// </summary>
		private const string SYMBOLTYPE = "Symbol";

		/// <summary>
		/// Initializes a new instance of the <see cref="aaVisualElementReference"/> class with all of the 
		/// information specified
		/// </summary>
		/// <param name="visualElementId"></param>
		/// <param name="reference"></param>
		/// <param name="contextGObject"></param>
		public aaVisualElementReference(int visualElementId, string reference, string contextGObject)
			:this(visualElementId, reference, contextGObject, aaVisualElementReference.SYMBOLTYPE)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="aaVisualElementReference"/> class with a graphic type
		/// </summary>
		/// <param name="visualElementId"></param>
		/// <param name="reference"></param>
		/// <param name="contextGObject"></param>
		/// <param name="type"></param>
		public aaVisualElementReference(int visualElementId, string reference, string contextGObject, string type)
		{
			m_visualElementId = visualElementId;
			m_contextGObject = contextGObject;
			m_reference = reference;
			m_graphicType = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="aaVisualElementReference"/> class
		/// </summary>
		/// <param name="visualElementId"></param>
		public aaVisualElementReference(int visualElementId)
		{
			m_visualElementId = visualElementId;
			m_contextGObject = String.Empty;
			m_reference = String.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="aaVisualElementReference"/> class
		/// </summary>
		/// <param name="reference"></param>
		/// <param name="contextGObject"></param>
		public aaVisualElementReference(string reference, string contextGObject)
		{
			// The element id is left at 0 here.
			m_contextGObject = contextGObject;
			m_reference = reference;
		}

		protected int m_visualElementId;
		protected string m_reference;
		protected string m_contextGObject;
		/// <summary>
		/// This initializer runs before every constructor body, so only the four-argument
		/// constructor overrides it. The other constructors keep "Symbol".
		/// </summary>
		protected string m_graphicType = aaVisualElementReference.SYMBOLTYPE;

		/// <summary>
		/// Used to specify the VisualElementId for this reference.
		/// </summary>
		public int VisualElementId
		{
			get { return m_visualElementId; }
			set { m_visualElementId = value; }
		}
		/// <summary>
		/// Used to specify the VisualElementReference for target VisualElement.
		/// </summary>
		public string VisualElementReference
		{
			get { return m_reference; }
			set { m_reference = value; }
		}
		/// <summary>
		/// Used to specify the ContextGObject if the reference is relative.
		/// </summary>
		public string ContextGObject
		{
			get { return m_contextGObject; }
			set { m_contextGObject = value; }
		}
		/// <summary>
		/// Used to specify the GraphicType of the reference.
		/// </summary>
		public string GraphicType
		{
			get { return m_graphicType; }
			set { m_graphicType = value; }
		}
		/// <summary>
		/// Used to return the full path of the reference
		/// </summary>
		public string AbsoluteVisualElementReference
		{
			get
			{
				// An empty or null reference always gives an empty string, whatever the context.
				if (m_reference == null || m_reference.Length < 1)
				{
					return string.Empty;
				}
				// Without a context object there is nothing to resolve against, so the reference
				// is returned as given.
				if (m_contextGObject == null || m_contextGObject.Length < 1)
				{
					return m_reference;
				}
				string refValue = m_reference;
				string qualifier = string.Empty;
				// A qualifier before the colon is kept. The part after it is lowercased before the
				// "me." test, so "Q:Me.Valve" matches.
				if (m_reference.IndexOf(":") != -1)
				{
					string[] split = m_reference.Split(':');
					refValue = split[1].ToLower();
					qualifier = split[0];
				}

				// The test ignores case. Without a qualifier, "Me.Valve" is not lowercased,
				// so the rest of the reference keeps its case.
				if (refValue.StartsWith("me.", StringComparison.OrdinalIgnoreCase))
				{
					StringBuilder sb = new StringBuilder();
					if (qualifier != string.Empty)
					{
						sb.Append(qualifier);
						sb.Append(":");
					}
					sb.Append(m_contextGObject);
					// Only "me" is removed and the dot is kept. With context "Tank7", "Q:Me.Valve"
					// becomes "Q:Tank7.valve".
					sb.Append(refValue.Remove(0, 2));
					return sb.ToString();
				}
				return m_reference;
			}
		}
	}
}
