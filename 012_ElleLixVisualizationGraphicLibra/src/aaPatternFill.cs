/*
 * Holds a hatch-pattern fill: a HatchStyle, a transparency percentage and a background and
 * foreground aaColor, which this object owns and disposes. The color setters dispose the color
 * they replace, and Dispose releases both; if Dispose is never called, the finalizer logs the
 * type. Binary persistence writes a fixed field order and picks a read layout from graphicVersion.
 * XML persistence writes child elements under a PatternFill node, and Load reads back only the
 * children it finds.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Reflection;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
	/// <summary>
	/// aaPatternFill
	/// </summary>
	public class aaPatternFill : IDisposable
	{
		/// <summary>
		/// PatternFill type.
		/// </summary>
		public const string NodeName = "PatternFill";
		/// <summary>
		/// Child element names used by the XML Save and Load; the pattern type is stored under the
		/// HatchStyle element.
		/// </summary>
		const string m_xmlElement_Transparency = "Transparency";
		const string m_xmlElement_BackColor = "BackColor";
		const string m_xmlElement_ForeColor = "ForeColor";
		const string m_xmlElement_PatternType = "HatchStyle";
		
		protected HatchStyle m_patternType;
		protected int m_transparency;
		protected aaColor m_backColor;
		protected aaColor m_foreColor;

		#region c'tor, d'tor
		/// <summary>
		/// Defaults are a Horizontal hatch, a white background and a dark gray foreground;
		/// transparency keeps the int default of 0.
		/// </summary>
		public aaPatternFill()
		{
			m_patternType = HatchStyle.Horizontal;
			m_backColor = new aaColor(Color.White);
			m_foreColor = new aaColor(Color.FromArgb(87, 87, 87));
		}

		/// <param name="patternType"></param>
		/// <param name="backColor"></param>
		/// <param name="foreColor"></param>
		/// <param name="transparency"></param>
		public aaPatternFill(HatchStyle patternType, aaColor backColor, aaColor foreColor, int transparency)
		{
			// The passed colors are stored by reference, so this instance will dispose them in
			// Dispose or when a setter replaces them.
			m_patternType = patternType;
			m_backColor = backColor;
			m_foreColor = foreColor;
			m_transparency = transparency;
		}

		/// <param name="r"></param>
		/// <param name="graphicVersion"></param>
		public aaPatternFill(BinaryReader r, uint graphicVersion)
		{
			// All fields start unset here, so both binary load paths create default colors before
			// reading into them.
			Load(r, graphicVersion);
		}

		/// <summary>
		/// Runs only when Dispose was not called, because Dispose suppresses finalization.
		/// </summary>
		~aaPatternFill()
		{
			aaVisLogger.LogDisposeError(GetType());
		}

		/// <summary>
		/// Each color is nulled after disposal, so a second call skips it.
		/// </summary>
		public virtual void Dispose()
		{
			if (m_backColor != null)
			{
				m_backColor.Dispose();
				m_backColor = null;
			}
			if (m_foreColor != null)
			{
				m_foreColor.Dispose();
				m_foreColor = null;
			}
			GC.SuppressFinalize(this);
		}
		#endregion c'tor, d'tor

		#region EventHandlers
		#endregion

		#region Properties
		public HatchStyle PatternType
		{
			get { return m_patternType; }

			set
			{
				m_patternType = value;
			}
		}
		
		public int Transparency
		{
			get { return m_transparency; }

			set
			{
				// Valid range is 0 to 100 inclusive; 101 throws ArgumentOutOfRangeException. The
				// parameter name is the accessor name minus its first four characters:
				// "set_Transparency" becomes "Transparency".
				if (value < 0 || value > 100)
				{
					string s = string.Empty;
					if (s == null)
						s = aaGraphicLibraryResource.GetString("TransparencyValidRange");
					if (s != null)
						throw new ArgumentOutOfRangeException(MethodBase.GetCurrentMethod().Name.Substring(4), (object)m_transparency, s);
					throw new ArgumentOutOfRangeException(MethodBase.GetCurrentMethod().Name.Substring(4), (object)m_transparency, "Transparency value must be between 0 and 100");
				}
				
				m_transparency = value;
			}
		}

		public aaColor BackColor
		{
			get { return m_backColor; }

			set
			{
				// Disposes the current color before taking the new one, so the previous instance
				// must not be used afterwards.
				if (m_backColor != null)
				{
					m_backColor.Dispose();
					m_backColor = null;
				}
				m_backColor = value;
			}
		}

		public aaColor ForeColor
		{
			get { return m_foreColor; }

			set
			{
				if (m_foreColor != null)
				{
					m_foreColor.Dispose();
					m_foreColor = null;
				}
				m_foreColor = value;
			}
		}
		#endregion Properties

		#region GraphicLibrary Private functions
		/// <summary>
		/// Both colors are cloned only when both are present; if either is null, the clone gets
		/// null for both. Any exception is logged and null is returned.
		/// </summary>
		public aaPatternFill Clone()
		{
			aaPatternFill retval = null;

			try
			{
				if (m_backColor != null && m_foreColor != null)
					retval = new aaPatternFill(m_patternType, m_backColor.Clone(), m_foreColor.Clone(), m_transparency);
				else
					retval = new aaPatternFill(m_patternType, null, null, m_transparency);
			}
			catch (Exception ex)
			{
				Diagnostics.Logger.LogError(GetType().FullName + "(" + ex.GetType().Name + "): Failed to clone aaPatternFill");
			}

			return retval;
		}

		/// <summary>
		/// The runtime types must match exactly; the colors are then compared with aaColor's ==
		/// operator.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == null || GetType() != o.GetType())
				return false;

			if (this == o)
				return true;

			aaPatternFill test = (aaPatternFill)o;

			return
				test.m_backColor == m_backColor &&
				test.m_foreColor == m_foreColor &&
				test.m_patternType == m_patternType &&
				test.m_transparency == m_transparency;
		}

		public static bool operator ==(aaPatternFill x, aaPatternFill y)
		{
			// The casts to object compare references and avoid calling this operator recursively;
			// if both are null the result is true.
			if ((object)x == (object)y)
				return true; // catches comparisons to null on either side

			// A null y with a non-null x reaches Equals, which returns false.
			if ((object)x == null) // x != null already checked in above test
				return false;

			return x.Equals(y);
		}

		public static bool operator !=(aaPatternFill x, aaPatternFill y)
		{
			return !(x == y);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion GraphicLibrary Private functions

		#region Persistence

		/// <summary>
		/// Binary layout: Int32 transparency, background color, foreground color, then the hatch
		/// style as an Int32. The Load methods read the same order.
		/// </summary>
		public void Save(BinaryWriter w)
		{
			w.Write(m_transparency);
			m_backColor.Save(w);
			m_foreColor.Save(w);
			w.Write((int)m_patternType);
		}

		public void Load(BinaryReader r, uint graphicVersion)
		{
			// Versions 2 and up use the current layout; versions 0 and 1 expect an extra leading
			// Int32.
			if (graphicVersion >= 2)
				LoadLatestVersion(r, graphicVersion);
			else
				LoadVersion1(r, graphicVersion);
		}

		internal void LoadLatestVersion(BinaryReader r, uint graphicVersion)
		{
			m_transparency = r.ReadInt32();
			// Missing colors, as after the BinaryReader constructor, get default instances so
			// there is an object to load into.
			if (m_backColor == null)
				m_backColor = new aaColor(Color.White);
			if (m_foreColor == null)
				m_foreColor = new aaColor(Color.FromArgb(87, 87, 87));
			m_backColor.Load(r, graphicVersion);
			m_foreColor.Load(r, graphicVersion);
			m_patternType =(HatchStyle) r.ReadInt32();
		}

		//Backward compatibility
		internal void LoadVersion1(BinaryReader r, uint graphicVersion)
		{
			// skip the old solid fill color
			r.ReadInt32();

			m_transparency = r.ReadInt32();

			if (m_backColor == null)
				m_backColor = new aaColor(Color.White);
			if (m_foreColor == null)
				m_foreColor = new aaColor(Color.FromArgb(87, 87, 87));
			m_backColor.Load(r, graphicVersion);
			m_foreColor.Load(r, graphicVersion);
			m_patternType =(HatchStyle) r.ReadInt32();

		}
		#endregion Persistence

		#region XML Persistance

		public virtual void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
		{
			if (doc == null || nodeIn == null)
				return;

			// Nothing is written unless the format includes LocalizableProperties.
			if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
			{
				XmlNode node = nodeIn;
				// If nodeIn is already a PatternFill element, the children go directly into it;
				// otherwise a new PatternFill child is created.
				if (nodeIn.Name != NodeName)
					node = nodeIn.AppendChild(doc.CreateElement(NodeName));

				XmlNode subNode = null;
						
				subNode = doc.CreateElement(m_xmlElement_Transparency);
				subNode.InnerText = m_transparency.ToString();
				node.AppendChild(subNode);

				if (m_backColor != null)
				{
					subNode = doc.CreateElement(m_xmlElement_BackColor);
					m_backColor.Save(doc, subNode, eFormat);
					node.AppendChild(subNode);
				}

				if (m_foreColor != null)
				{
					subNode = doc.CreateElement(m_xmlElement_ForeColor);
					m_foreColor.Save(doc, subNode, eFormat);
					node.AppendChild(subNode);
				}

				subNode = doc.CreateElement(m_xmlElement_PatternType);
				// Written as the enum name, such as "Horizontal", and parsed back without regard
				// to case.
				subNode.InnerText = PatternType.ToString();
				node.AppendChild(subNode);
			}
		}

		public virtual void Load(XmlNode node, uint graphicVersion)
		{
			// Version 0 is ignored and leaves every field unchanged.
			if (graphicVersion >= 1)
			{
				LoadLatestVersion(node, graphicVersion);
			}
		}

		private void LoadLatestVersion(XmlNode node, uint graphicVersion)
		{
			// The node must be the PatternFill element itself; any child that is missing leaves
			// that value unchanged.
			if (node == null || node.Name != NodeName)
				return;

			XmlNode subNode = null;

			subNode = node.SelectSingleNode(m_xmlElement_Transparency);
			if (subNode != null)
			{
				// int.Parse throws on non-numeric text, and the value goes straight to the field,
				// bypassing the 0 to 100 check in Transparency.
				m_transparency = int.Parse(subNode.InnerText);
			}

			subNode = node.SelectSingleNode(m_xmlElement_BackColor);
			if (subNode != null)
			{
				aaColor c = new aaColor();
				c.Load(subNode, graphicVersion);
				// Assigning through the property disposes the previous background color.
				BackColor = c;
			}

			subNode = node.SelectSingleNode(m_xmlElement_ForeColor);
			if (subNode != null)
			{
				aaColor c = new aaColor();
				c.Load(subNode, graphicVersion);
				ForeColor = c;
			}

			subNode = node.SelectSingleNode(m_xmlElement_PatternType);
			if (subNode != null)
			{
				m_patternType = (HatchStyle)Enum.Parse(typeof(HatchStyle), subNode.InnerText, true);
			}
		}

		#endregion
	}
}
