using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
	#region TextStyleInfo
	/// <summary>
	/// TextStyleInfo is a structure containing information relating to dynamic text styling applied based on a variety of conditions
	/// </summary>
	public class TextStyleInfo: IDisposable
	{
		// XML tag names used in persisting/loading this object
		private const string XML_NODE					= "TextStyle";

		// Properties
		private const string XML_FONT					= "Font"; // aaFont serialization
		private const string XML_COLOR					= "Color"; // aaFillStyle serialization

		#region Enabled
		// IsEnabled is turned on by any of the styling informations being enabled
		public bool Enabled
		{
			get
			{
				// Enabled is derived, not stored. It is true while at least one override flag is
				// set or the blink record reports itself enabled, so clearing all of them turns
				// the style off.
				return	m_bOverrideFont ||
						m_bOverrideColor ||
						m_infoBlink.Enabled;
			}
		}
		#endregion

		#region EnabledChange
		/// <summary>
		/// This event is triggered when the enabled state of the style changes, that is when:
		/// 1. enabled {false, overridefont = true}
		/// 2. blink info has an enabled change
		/// It is triggered as a result of one of above conditions
		/// </summary>
		public event EventHandler EnabledChange
		{
			// Synchronized accessors lock on this instance, so subscribing from several threads
			// cannot lose a handler. Raising the event takes no lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventEnabledChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventEnabledChange -= value; }
		}
		#endregion

		#region PropertyChange

		/// <summary>
		/// This event is triggered when any properties change (ie {col,font, blink props}={true}, etc)
		/// </summary>
		public event EventHandler PropertyChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventPropertyChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventPropertyChange -= value; }
		}
		#endregion
		#region OverrideFont
		public bool OverrideFont
		{
			get	{ return m_bOverrideFont; }
			// The setter raises EnabledChange, and through it PropertyChange, on every assignment,
			// even when the value is unchanged.
			set
			{
				m_bOverrideFont = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Font
		public aaFont Font
		{
			get	{
				// The stored font is kept while the override is off and callers only see null, so
				// switching the override back on restores the previous font.
				if (m_bOverrideFont == false) {
					return null;
				}
				return m_font;
			}
			set
			{
				// Assignments are ignored while OverrideFont is false or the value is null, so
				// OverrideFont must be set first. This instance takes ownership of the new font
				// and disposes the one it replaces.
				if (m_bOverrideFont && value != null)
				{
					if (m_font != null)m_font.Dispose();
					m_font = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region OverrideColor
		public bool OverrideColor
		{
			get	{ return m_bOverrideColor; }
			set
			{
				m_bOverrideColor = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Color
		public aaFillStyle Color
		{
			get	{
				if (m_bOverrideColor == false) {
					return null;
				}
				return m_color; }
			set
			{
				// Same rule as Font: ignored unless OverrideColor is already on and the value is
				// non-null. The replaced fill is disposed and the new one owned here.
				if (m_bOverrideColor && value != null)
				{
					if (m_color != null)m_color.Dispose();
					m_color = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region BlinkInfo
		public BlinkInfo BlinkInfo
		{
			get { return m_infoBlink; }
		}
		#endregion

		#region Constructor/intializers
		public TextStyleInfo()
		{
			// Forwarding is hooked here and again whenever Load replaces the blink record, because
			// a new record starts with no subscribers.
			InitBlink();
		}
		private void InitBlink()
		{
			m_infoBlink.EnabledChange += new EventHandler(OnBlinkEnabled);
			m_infoBlink.PropertyChange += new EventHandler(OnBlinkChanged);
		}
		#endregion
		#region Event forwarders (for blinkinfo)
		private void OnBlinkEnabled(object sender, EventArgs e)
		{
			OnEnabledChange();
		}
		private void OnBlinkChanged(object sender, EventArgs e)
		{
			OnPropertyChange();
		}
		#endregion
		#region Event triggers

		/// <summary>
		/// raises the Enabled Change Event
		/// </summary>
		private void OnEnabledChange()
		{
			// PropertyChange always fires before EnabledChange, so a listener of both sees the
			// property change first.
			OnPropertyChange();
			if(m_eventEnabledChange != null)m_eventEnabledChange(this, EventArgs.Empty);
		}
		/// <summary>
		/// raises the PropertyChange event
		/// </summary>
		private void OnPropertyChange()
		{
			if(m_eventPropertyChange != null)m_eventPropertyChange(this, EventArgs.Empty);
		}
		#endregion // event triggers

		#region TextInfoCopy
		/// <summary>
		/// method to copy data from another TextStyleInfo
		/// </summary>
		/// <param name="source"></param>
		public void CopyFrom(TextStyleInfo source)
		{
			// validate the source
			if(source == null)return;

			// copy fields
			m_bOverrideFont = source.m_bOverrideFont;
			// Font and color are cloned, so two instances never share a disposable object. This
			// method raises no event itself.
			m_bOverrideColor = source.m_bOverrideColor;
			if(m_font != null)m_font.Dispose();
			if(source.m_font != null)m_font = source.m_font.Clone();
			else m_font = null;
			if(m_color != null)m_color.Dispose();
			if(source.m_color != null)m_color = source.m_color.Clone();
			else m_color = null;

			// copy records
			m_infoBlink.CopyFrom(source.m_infoBlink);
		}
		#endregion // TextInfoCopy

		#region Load
		/// <summary>
		/// Loads an TextStyleInfo from an XML node.  If the node is not valid false is returned.
		/// </summary>
		/// <param name="node">node (TextStyleInfo)</param>
		/// <returns>false if the node is not a TextStyleInfo node, otherwise true</returns>
		public bool Load(XmlNode node)
		{
			// validate node name
			if(node.Name != XML_NODE)return false;

			// Load does not reset the instance first. An override flag is only ever switched on
			// here, so flags set before the call survive when their child node is absent.
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.Name == XML_FONT)
				{
					if(m_font != null)m_font.Dispose();
					// A fresh default font is created before loading, so values the child node
					// does not carry fall back to these defaults rather than to the previous font.
					m_font = new aaFont("Tahoma", 8f, FontStyle.Regular, GraphicsUnit.Point, 0, false);
					m_font.Load(child, 1);
					m_bOverrideFont = true;
				}
				else if(child.Name == XML_COLOR)
				{
					if(m_color != null)m_color.Dispose();
					m_color = new aaFillStyle();
					m_color.Load(child, 1);
					m_bOverrideColor = true;
				}
				else // assume is blink info
				{
					// Any other child is offered to a new blink record. If the record rejects the
					// node, the candidate is disposed and the current record stays. When several
					// children are accepted, the last one wins.
					BlinkInfo infoBlink = new BlinkInfo();
					if(infoBlink.Load(child))
					{
						if(m_infoBlink != null)m_infoBlink.Dispose();
						m_infoBlink = infoBlink;
						// The replaced record's handlers went with it, so the new one must be
						// hooked up again or blink changes would stop being forwarded.
						InitBlink();
					}
					else
					{
						infoBlink.Dispose();
					}
				}
			}
			// True only means the node name matched. Unknown children, or none at all, still give
			// true.
			return true;
		}
		#endregion // Load

		#region Save
		/// <summary>
		/// Saves an TextStyleInfo to an XML DOM within the provided parent node.
		/// </summary>
		/// <param name="doc">owner document</param>
		/// <param name="parent">parent node to save XML data within</param>
		/// <returns>Always returns true</returns>
		public bool Save(XmlDocument doc, XmlNode parent)
		{
			// children: font, color, blink
			XmlNode node = doc.CreateElement(XML_NODE);
			// The element is attached before its children are filled, so the parent already holds
			// it if a nested Save throws.
			parent.AppendChild(node);

			// Only overridden parts are written, and Load sets each flag purely from the presence
			// of its child, so the flags round-trip through XML.
			if(m_bOverrideFont)
			{
				XmlNode nodeFont = doc.CreateElement(XML_FONT);
				m_font.Save(doc, nodeFont, aaXMLFormat.All);
				node.AppendChild(nodeFont);
			}
			if(m_bOverrideColor)
			{
				XmlNode nodeColor = doc.CreateElement(XML_COLOR);
				m_color.Save(doc, nodeColor, aaXMLFormat.All);
				node.AppendChild(nodeColor);
			}
			m_infoBlink.Save(doc, node);

			return true;
		}
		#endregion // Save

		public void Dispose()
		{
			if(m_color != null)
			{
				m_color.Dispose();
				m_color = null;
			}
			if(m_infoBlink != null)
			{
				m_infoBlink.Dispose();
				m_infoBlink = null;
			}
			if(m_font != null)
			{
				m_font.Dispose();
				m_font = null;
			}
			// Fields are nulled, so a second Dispose call releases nothing twice.
			GC.SuppressFinalize(this);
		}


		private bool			m_bOverrideFont = false;
		private bool			m_bOverrideColor = false;

		private EventHandler	m_eventEnabledChange;
		private EventHandler	m_eventPropertyChange;

		/// <summary>
		/// Font and fill are created eagerly, so a stored value exists before any override is
		/// turned on. The default font is 8 point Tahoma.
		/// </summary>
		private aaFont			m_font = new aaFont("Tahoma", 8f, FontStyle.Regular, GraphicsUnit.Point, 0, false);
		private aaFillStyle		m_color = new aaFillStyle();

		private BlinkInfo		m_infoBlink = new BlinkInfo();
	}
	#endregion


	#region FillStyleInfo
	/// <summary>
	/// FillStyleInfo is a structure containing information relating to dynamic fill styling applied based on a variety of conditions
	/// </summary>
	public class FillStyleInfo : IDisposable
	{
		// XML tag names used in persisting/loading this object
		private const string XML_NODE					= "FillStyle";

		// Properties
		private const string XML_COLOR					= "Color"; // aaFillStyle serialization

		#region Enabled
		// IsEnabled is turned on by any of the styling informations being enabled
		public bool Enabled
		{
			get
			{
				// Same rule as TextStyleInfo without the font: on while the color override is set
				// or the blink record is enabled.
				return	m_bOverrideColor ||
						m_infoBlink.Enabled;
			}
		}
		#endregion

		#region EnabledChange
		/// <summary>
		/// This event is triggered when the enabled state of the style changes, that is when:
		/// 1. enabled {false, overridecolor = true}
		/// 2. blink info has an enabled change
		/// It is triggered as a result of one of above conditions
		/// </summary>
		public event EventHandler EnabledChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventEnabledChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventEnabledChange -= value; }
		}
		#endregion

		#region PropertyChange

		/// <summary>
		/// This event is triggered when any properties change (ie {col,font, blink props}={true}, etc)
		/// </summary>
		public event EventHandler PropertyChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventPropertyChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventPropertyChange -= value; }
		}
		#endregion
		#region OverrideColor
		public bool OverrideColor
		{
			get	{ return m_bOverrideColor; }
			set
			{
				m_bOverrideColor = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Color
		public aaFillStyle Color
		{
			get	{
				if (m_bOverrideColor == false) {
					return null;
				}
				return m_color; }
			set
			{
				// Ignored unless OverrideColor is already true and the value is non-null. The
				// replaced fill is disposed and the new one is owned here.
				if (m_bOverrideColor && value != null)
				{
					if (m_color != null)m_color.Dispose();
					m_color = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region BlinkInfo
		public BlinkInfo BlinkInfo
		{
			get { return m_infoBlink; }
		}
		#endregion

		#region Constructor/intializers
		public FillStyleInfo()
		{
			InitBlink();
		}
		private void InitBlink()
		{
			m_infoBlink.EnabledChange += new EventHandler(OnBlinkEnabled);
			m_infoBlink.PropertyChange += new EventHandler(OnBlinkChanged);
		}
		#endregion
		#region Event forwarders (for blinkinfo)
		private void OnBlinkEnabled(object sender, EventArgs e)
		{
			OnEnabledChange();
		}
		private void OnBlinkChanged(object sender, EventArgs e)
		{
			OnPropertyChange();
		}
		#endregion
		#region Event triggers

		/// <summary>
		/// raises the Enabled Change Event
		/// </summary>
		private void OnEnabledChange()
		{
			OnPropertyChange();
			if(m_eventEnabledChange != null)m_eventEnabledChange(this, EventArgs.Empty);
		}
		/// <summary>
		/// raises the PropertyChange event
		/// </summary>
		private void OnPropertyChange()
		{
			if(m_eventPropertyChange != null)m_eventPropertyChange(this, EventArgs.Empty);
		}
		#endregion // event triggers

		#region CopyFrom
		/// <summary>
		/// Copy data from another FillStyleInfo
		/// </summary>
		/// <param name="source"></param>
		public void CopyFrom(FillStyleInfo source)
		{
			// validate the source
			if(source == null)return;

			// copy fields
			m_bOverrideColor = source.m_bOverrideColor;
			if(m_color != null)m_color.Dispose();
			// Cloned so each instance owns and disposes its own fill.
			if(source.m_color != null)m_color = source.m_color.Clone();
			else m_color = null;

			// copy records
			m_infoBlink.CopyFrom(source.m_infoBlink);
		}
		#endregion // CopyFrom

		#region Load
		/// <summary>
		/// Loads an FillStyleInfo from an XML node.  If the node is not valid false is returned.
		/// </summary>
		/// <param name="node">node (FillStyleInfo)</param>
		/// <returns>false if the node is not a FillStyleInfo node, otherwise true</returns>
		public bool Load(XmlNode node)
		{
			// validate node name
			if(node.Name != XML_NODE)return false;

			// As in TextStyleInfo, a Color child only switches the override on, and every other
			// child is tried as a blink record.
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.Name == XML_COLOR)
				{
					if(m_color != null)m_color.Dispose();
					m_color = new aaFillStyle();
					m_color.Load(child, 1);
					m_bOverrideColor = true;
				}
				else // assume is blink info
				{
					BlinkInfo infoBlink = new BlinkInfo();
					if(infoBlink.Load(child))
					{
						if(m_infoBlink != null)m_infoBlink.Dispose();
						m_infoBlink = infoBlink;
						// The new blink record has no subscribers yet, so forwarding must be
						// hooked again.
						InitBlink();
					}
					else
					{
						infoBlink.Dispose();
					}
				}
			}
			return true;
		}
		#endregion // Load

		#region Save
		/// <summary>
		/// Saves an FillStyleInfo to an XML DOM within the provided parent node.
		/// </summary>
		/// <param name="doc">owner document</param>
		/// <param name="parent">parent node to save XML data within</param>
		/// <returns>Always returns true</returns>
		public bool Save(XmlDocument doc, XmlNode parent)
		{
			// children: color, blink
			XmlNode node = doc.CreateElement(XML_NODE);
			parent.AppendChild(node);

			// The flag decides whether a Color child is written. Load infers the flag back from
			// its presence.
			if(m_bOverrideColor)
			{
				XmlNode nodeColor = doc.CreateElement(XML_COLOR);
				m_color.Save(doc, nodeColor, aaXMLFormat.All);
				node.AppendChild(nodeColor);
			}
			m_infoBlink.Save(doc, node);

			return true;
		}
		#endregion // Save

		public void Dispose()
		{
			if(m_color != null)
			{
				m_color.Dispose();
				m_color = null;
			}
			if(m_infoBlink != null)
			{
				m_infoBlink.Dispose();
				m_infoBlink = null;
			}
			GC.SuppressFinalize(this);
		}

		private bool			m_bOverrideColor = false;

		private EventHandler	m_eventEnabledChange;
		private EventHandler	m_eventPropertyChange;

		private aaFillStyle		m_color = new aaFillStyle();

		private BlinkInfo		m_infoBlink = new BlinkInfo();
	}
	#endregion


	#region LineStyleInfo
	/// <summary>
	/// LineStyleInfo is a structure containing information relating to dynamic line styling applied based on a variety of conditions
	/// </summary>
	public class LineStyleInfo : IDisposable
	{
		// XML tag names used in persisting/loading this object
		private const string XML_NODE					= "LineStyle";

		// Attributes
		private const string XML_PATTERN				= "Pattern";
		private const string XML_WEIGHT					= "Weight";

		// Properties
		private const string XML_COLOR					= "Color"; // aaFillStyle serialization

		#region Enabled
		// IsEnabled is turned on by any of the styling informations being enabled
		public bool Enabled
		{
			get
			{
				// Any of the three overrides or an enabled blink record turns the line style on.
				return	m_bOverridePattern ||
						m_bOverrideWeight ||
						m_bOverrideColor ||
						m_infoBlink.Enabled;
			}
		}
		#endregion

		#region EnabledChange
		/// <summary>
		/// This event is triggered when the enabled state of the style changes, that is when:
		/// 1. enabled {false, overrideColor = true}
		/// 2. blink info has an enabled change
		/// It is triggered as a result of one of above conditions
		/// </summary>
		public event EventHandler EnabledChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventEnabledChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventEnabledChange -= value; }
		}
		#endregion

		#region PropertyChange

		/// <summary>
		/// This event is triggered when any properties change (ie {col,font, blink props}={true}, etc)
		/// </summary>
		public event EventHandler PropertyChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add				{ m_eventPropertyChange += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove			{ m_eventPropertyChange -= value; }
		}
		#endregion
		#region OverridePattern
		public bool OverridePattern
		{
			get	{ return m_bOverridePattern; }
			set
			{
				m_bOverridePattern = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Pattern
		public aaLinePattern Pattern
		{
			// Unlike Weight and Color, the getter returns the stored pattern whether or not
			// OverridePattern is set. The setter still ignores values while it is off.
			get	{ return m_pattern; }
			set
			{
				if (m_bOverridePattern)
				{
					m_pattern = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region OverrideWeight
		public bool OverrideWeight
		{
			get	{ return m_bOverrideWeight; }
			set
			{
				m_bOverrideWeight = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Weight
		public uint Weight
		{
			get	{
				// 0 stands for "not overridden". The setter rejects 0, so a weight stored through
				// it is always at least 1.
				if (m_bOverrideWeight == false) {
					return 0;
				}
				return m_nWeight; }
			set
			{
				// Values are dropped while OverrideWeight is off, and 0 is always dropped.
				if (m_bOverrideWeight && value > 0)
				{
					m_nWeight = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region OverrideColor
		public bool OverrideColor
		{
			get	{ return m_bOverrideColor; }
			set
			{
				m_bOverrideColor = value;
				OnEnabledChange();
			}
		}
		#endregion
		#region Color
		public aaFillStyle Color
		{
			get	{
				if (m_bOverrideColor== false) {
					return null;
				}
				return m_color; }
			set
			{
				if (m_bOverrideColor && value != null)
				{
					if (m_color != null)m_color.Dispose();
					m_color = value;
					OnPropertyChange();
				}
			}
		}
		#endregion
		#region BlinkInfo
		public BlinkInfo BlinkInfo
		{
			get { return m_infoBlink; }
		}
		#endregion

		#region Constructor/intializers
		public LineStyleInfo()
		{
			InitBlink();
		}
		private void InitBlink()
		{
			m_infoBlink.EnabledChange += new EventHandler(OnBlinkEnabled);
			m_infoBlink.PropertyChange += new EventHandler(OnBlinkChanged);
		}
		#endregion
		#region Event forwarders (for blinkinfo)
		private void OnBlinkEnabled(object sender, EventArgs e)
		{
			OnEnabledChange();
		}
		private void OnBlinkChanged(object sender, EventArgs e)
		{
			OnPropertyChange();
		}
		#endregion
		#region Event triggers

		/// <summary>
		/// raises the Enabled Change Event
		/// </summary>
		private void OnEnabledChange()
		{
			OnPropertyChange();
			if(m_eventEnabledChange != null)m_eventEnabledChange(this, EventArgs.Empty);
		}
		/// <summary>
		/// raises the PropertyChange event
		/// </summary>
		private void OnPropertyChange()
		{
			if(m_eventPropertyChange != null)m_eventPropertyChange(this, EventArgs.Empty);
		}
		#endregion // event triggers

		#region Copy
		/// <summary>
		/// Copy data from another LineStyleInfo
		/// </summary>
		/// <param name="source"></param>
		public void CopyFrom(LineStyleInfo source)
		{
			// validate the source
			if(source == null)return;

			// copy fields
			m_bOverridePattern = source.m_bOverridePattern;
			// An enum is a value type, so plain assignment copies it.
			m_pattern = source.m_pattern; // enum type
			m_bOverrideWeight = source.m_bOverrideWeight;
			m_nWeight = source.m_nWeight;
			m_bOverrideColor = source.m_bOverrideColor;
			if (m_color != null) {
				m_color.Dispose();
			}
            if (source.m_color != null) {
                m_color = source.m_color.Clone();
            } else {
                m_color = null;
            }

			// copy records
			m_infoBlink.CopyFrom(source.m_infoBlink);
		}
		#endregion // Copy

		#region Load
		/// <summary>
		/// Loads an LineStyleInfo from an XML node.  If the node is not valid false is returned.
		/// </summary>
		/// <param name="node">node (aaLineStyleInfo)</param>
		/// <returns>false if the node is not a LineStyleInfo node, otherwise true</returns>
		public bool Load(XmlNode node)
		{
			// validate node name
			if(node.Name != XML_NODE)return false;

			// pattern
			XmlAttribute attributePattern = node.Attributes[XML_PATTERN];
			if(attributePattern != null)
			{
				// Names parse case-insensitively. An unknown name makes Enum.Parse throw, which
				// ends the load with whatever was read so far already applied.
				m_pattern = (aaLinePattern)Enum.Parse(typeof(aaLinePattern), attributePattern.Value, true);
				m_bOverridePattern = true;
			}

			// weight
			XmlAttribute attributeWeight = node.Attributes[XML_WEIGHT];
			if(attributeWeight != null)
			{
				// XmlConvert.ToUInt32 throws on non-numeric or negative text, or on values above
				// 4294967295. A weight of 0 is skipped and leaves the override off, matching the
				// setter.
				uint nWeight = XmlConvert.ToUInt32(attributeWeight.Value);
				if(nWeight > 0)
				{
					m_nWeight = nWeight;
					m_bOverrideWeight = true;
				}
			}

			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.Name == XML_COLOR)
				{
					if(m_color != null)m_color.Dispose();
					m_color = new aaFillStyle();
					m_color.Load(child, 1);
					m_bOverrideColor = true;
				}
				else // assume is blink info
				{
					BlinkInfo infoBlink = new BlinkInfo();
					if(infoBlink.Load(child))
					{
						if(m_infoBlink != null)m_infoBlink.Dispose();
						m_infoBlink = infoBlink;
						InitBlink();
					}
					else
					{
						infoBlink.Dispose();
					}
				}
			}
			return true;
		}
		#endregion // Load

		#region Save
		/// <summary>
		/// Saves an LineStyleInfo to an XML DOM within the provided parent node.
		/// </summary>
		/// <param name="doc">owner document</param>
		/// <param name="parent">parent node to save XML data within</param>
		/// <returns>Always returns true</returns>
		public bool Save(XmlDocument doc, XmlNode parent)
		{
			// children: color, blink
			XmlNode node = doc.CreateElement(XML_NODE);
			parent.AppendChild(node);

			if(m_bOverridePattern)
			{
				XmlAttribute attributePattern = doc.CreateAttribute(XML_PATTERN);
				// The pattern is written by enum name and read back by the Enum.Parse call in
				// Load.
				attributePattern.Value = m_pattern.ToString();
				node.Attributes.Append(attributePattern);
			}
			if(m_bOverrideWeight)
			{
				XmlAttribute attributeWeight = doc.CreateAttribute(XML_WEIGHT);
				// Written as plain decimal digits, for example 3 as "3", which XmlConvert.ToUInt32
				// reads back.
				attributeWeight.Value = m_nWeight.ToString();
				node.Attributes.Append(attributeWeight);
			}
			if(m_bOverrideColor)
			{
				XmlNode nodeColor = doc.CreateElement(XML_COLOR);
				m_color.Save(doc, nodeColor, aaXMLFormat.All);
				node.AppendChild(nodeColor);
			}
			m_infoBlink.Save(doc, node);

			return true;
		}
		#endregion // Save

		public void Dispose()
		{
			if(m_color != null)
			{
				m_color.Dispose();
				m_color = null;
			}
			if(m_infoBlink != null)
			{
				m_infoBlink.Dispose();
				m_infoBlink = null;
			}
			GC.SuppressFinalize(this);
		}

		private bool			m_bOverridePattern = false;
		private bool			m_bOverrideWeight = false;
		private bool			m_bOverrideColor = false;

		private EventHandler	m_eventEnabledChange;
		private EventHandler	m_eventPropertyChange;

		private aaLinePattern	m_pattern;
		/// <summary>
		/// The default of 1 matches the setter's lower bound.
		/// </summary>
		private uint			m_nWeight = 1;
		private aaFillStyle		m_color = new aaFillStyle();

		private BlinkInfo		m_infoBlink = new BlinkInfo();
	}
	#endregion

    /// <summary>
    /// Supplies the property grid with a drop-down of language names for the locales of the edited
    /// container.
    /// </summary>
    public class aaLocaleConverter : StringConverter {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            // Returning true makes the grid offer a list. Exclusivity stays at the StringConverter
            // default of false, so typed text is accepted as well.
            return true;
        }

        private aaGraphicContainer graphicContainer;
        public override TypeConverter.StandardValuesCollection GetStandardValues(
            ITypeDescriptorContext context) {
            TypeConverter.StandardValuesCollection values = null;
            // For any other kind of instance, null is returned and no list is offered.
            if (context.Instance is aaGraphicContainer) {
                graphicContainer = (aaGraphicContainer)context.Instance;

                ArrayList groupList = new ArrayList();
                String str;
                // Names follow the container's locale order, one entry per locale ID.
                for (int i = 0; i < graphicContainer.Locales.Count; i++) {
                    int temp = graphicContainer.Locales[i];
                    str = aaLocaleManager.GetLanguageNameFromID(temp);
                    groupList.Add(str);
                }
                // Create a new collection object StandardValuesCollection
                // that contains the loaded data
                values = new TypeConverter.StandardValuesCollection(groupList);
            }
            return values;
        }
    }
}
