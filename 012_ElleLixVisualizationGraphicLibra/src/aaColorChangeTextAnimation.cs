/*
 * Extends the color-change animation so that a text element changes its font as well as its color.
 * In discrete mode it holds a true/false font pair, and in analog mode one font per breakpoint,
 * each with a use-default flag. The default font is cloned from the element's text style data, and
 * UpdateDefaults copies it into every slot whose flag is set. Binary and XML Save/Load first
 * handle the base color data, which sets m_colorChangeType, and then the font block for that type.
 * Apply chooses a color and font from the evaluated state and pushes clones to the group or the
 * text style. Every font field owns its object: replacing or reloading one disposes the previous
 * font first.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.IO;

namespace ElleLix.Visualization.GraphicLibrary
{
internal class aaColorChangeTextAnimation: aaColorChangeAnimation
{
	/// <summary>
	/// XML element name for this animation; the XML Save appends a child with this name unless the
	/// node it is given already has it.
	/// </summary>
	internal const string NodeName = "TextChangeColor";
	
	//Localizable properties
	private const string m_xmlElement_TrueFont = "TrueFont";
	private const string m_xmlElement_TrueFontUseDefault = "TrueFontUseDefault";
	private const string m_xmlElement_FalseFont = "FalseFont";
	private const string m_xmlElement_FalseFontUseDefault = "FalseFontUseDefault";
	private const string m_xmlElement_BreakPointFonts = "BreakPointFonts";
	private const string m_xmlElement_BreakPointFontsUseDefault = "BreakPointFontsUseDefault";
	
	//Localizable elements
	private const string m_xmlElement_UseDefaultFont = "UseDefaultFont";
	private const string m_xmlElement_Font = "Font";
	
	/// <summary>
	/// One font per analog breakpoint, kept in parallel with m_breakpointFontsUseDefault by index;
	/// UpdateDefaultFonts only touches these when both lengths equal m_breakpointCount.
	/// </summary>
	protected aaFont[] m_breakpointFonts;
	protected bool[] m_breakpointFontsUseDefault;
	/// <summary>
	/// Clone of the element's text style font, refreshed by UpdateDefaultFonts; it is the source
	/// for use-default fonts and the analog fallback when no breakpoint matched.
	/// </summary>
	protected aaFont m_defaultFont;
	protected aaFont m_trueFont;
    protected aaFont m_falseFont;
	protected bool m_trueFontUseDefault;
	protected bool m_falseFontUseDefault;
	/// <summary>
	/// These two flags are written only by Apply when m_groupElement is set; in the non-group path
	/// they keep whatever value they already had.
	/// </summary>
	internal bool m_useDefaultTextColor;
	internal bool m_useDefaultTextFont;
	
	/// <summary>
	/// With initializeDefaultValues false, the breakpoint arrays stay null, so Load or
	/// SetBreakPointsAndColors must fill them before analog use.
	/// </summary>
	internal aaColorChangeTextAnimation( aaGraphicElement graphicElement, bool initializeDefaultValues) : base(graphicElement, initializeDefaultValues) 
	{
		SetDefaultValues( initializeDefaultValues );
	}
	
	/// <summary>
	/// The discrete fonts are always replaced without disposing the previous ones, so
	/// ClearConfigurationAndResetDefaultValues runs InternalDispose first. Example: with
	/// m_breakpointCount 3 and initialization on, it allocates three new fonts with all use-default
	/// flags false.
	/// </summary>
	protected void SetDefaultValues( bool initializeDefaultValues )
	{
		if ( initializeDefaultValues )
		{
			m_breakpointFonts = new aaFont[ m_breakpointCount ];
			for (int ii = 0; ii < m_breakpointCount; ii++)
			{
				m_breakpointFonts[ii] = new aaFont();
			}
			m_breakpointFontsUseDefault = new bool[ m_breakpointCount ];
			for (int ii = 0; ii < m_breakpointCount; ii++)
			{
				m_breakpointFontsUseDefault[ii] = false;
			}
		}
		m_trueFont = new aaFont();
		m_falseFont = new aaFont();
		m_trueFontUseDefault = false;
		m_falseFontUseDefault = false;
	}
	
	/// <summary>
	/// Passes false, so the new instance gets discrete fonts only; its breakpoint arrays stay null
	/// until loaded.
	/// </summary>
	protected override aaAnimation CreateAnimation()
	{
		return new aaColorChangeTextAnimation(this.m_graphicElement, false);
	}
	
	// Destructor
	~aaColorChangeTextAnimation()
	{
		aaVisLogger.LogDisposeError(this.GetType());
	}
	
	/// <summary>
	/// Base resources are released first, then the fonts; InternalDispose nulls each field, so a
	/// second call finds nothing to dispose. The use-default flag array is left as is.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose ();
		InternalDispose ();
	}
	
	private void InternalDispose()
	{
		if (m_trueFont != null)
		{
			m_trueFont.Dispose ();
			m_trueFont = null;
		}
		if (m_falseFont != null)
		{
			m_falseFont.Dispose ();
			m_falseFont = null;
		}
		if (m_defaultFont != null)
		{
			m_defaultFont.Dispose ();
			m_defaultFont = null;
		}
		if (m_breakpointFonts != null) {
			int iMax = m_breakpointFonts.Length;
			for (int ii = 0; ii < iMax; ii++) {
				if (m_breakpointFonts [ii] != null) {
					m_breakpointFonts [ii].Dispose ();
					m_breakpointFonts [ii] = null;
				}
			}
			m_breakpointFonts = null;
		}
	}
	
	/// <summary>
	/// The setter disposes the current default font and takes ownership of the value; unlike
	/// TrueFont it does not mark the container modified.
	/// </summary>
	internal aaFont DefaultFont
	{
		get
		{
			return m_defaultFont;	
		}
		set
		{
			if (m_defaultFont != null)
			{
				m_defaultFont.Dispose();
				m_defaultFont = null;
			}
			m_defaultFont = value;
		}
	}
	
	//Localizable properties
    public override string DisplayName
	{
		get
		{
            return aaGraphicLibraryResource.GetString( "ColorTextAnimation");
		}
    }
	
	public override aaAnimationType Type
	{
		get
		{
			return aaAnimationType.TextChangeColor;
		}
	}
	
	internal bool TrueFontUseDefault
	{
		get
		{
			return m_trueFontUseDefault;
		}
		set
		{
			m_trueFontUseDefault = value;
		}
	}
	
	internal bool FalseFontUseDefault
	{
		get
		{
			return m_falseFontUseDefault;
		}
		set
		{
			m_falseFontUseDefault = value;
		}
	}
	
	internal bool[] BreakpointFontsUseDefault
	{
		get
		{
			return m_breakpointFontsUseDefault;
		}
	}
	
	internal aaFont[] BreakpointFonts
	{
		get
		{
			return m_breakpointFonts;
		}
	}
	
	/// <summary>
	/// Setting marks the owning container modified when one exists, disposes the old font and keeps
	/// the given instance, which the animation then owns.
	/// </summary>
	internal aaFont TrueFont
	{
		get 
		{ 
			return m_trueFont; 
		}
		set
		{
			if (m_graphicElement != null && m_graphicElement.m_container != null)
			{
				m_graphicElement.m_container.IsModified = true;
			}
			if (m_trueFont != null)
			{
				m_trueFont.Dispose();
				m_trueFont = null;
			}
			m_trueFont = value;
		}
	}
	
	internal aaFont FalseFont
	{
		get 
		{ 
			return m_falseFont; 
		}
		set
		{
			if (m_graphicElement != null && m_graphicElement.m_container != null)
			{
				m_graphicElement.m_container.IsModified = true;
			}
			if (m_falseFont != null)
			{
				m_falseFont.Dispose();
				m_falseFont = null;
			}
			m_falseFont = value;
		}
	}
	
	/// <summary>
	/// After the base reset, every font including the default is disposed, and fresh defaults are
	/// built sized by the current m_breakpointCount; the default font stays null until
	/// UpdateDefaults runs.
	/// </summary>
	public override void ClearConfigurationAndResetDefaultValues()
	{
		base.ClearConfigurationAndResetDefaultValues ();
		InternalDispose();
		SetDefaultValues(true);
	}
	
	internal override void UpdateDefaults()
	{
		base.UpdateDefaults ();
		this.UpdateDefaultFonts();
	}

	/// <summary>
	/// Example: discrete mode, true flag set and false flag clear → the true font becomes a new
	/// clone of the default and the false font is kept. If the text style data is null, the
	/// existing default font is reused; if there is none, nothing changes.
	/// </summary>
	internal void UpdateDefaultFonts()
	{
		aaTextStyleData textStyleData = m_graphicElement.m_textStyleData;
		if (textStyleData != null)
		{
			DefaultFont = textStyleData.Font.Clone();
		}
		if (m_defaultFont != null)
		{
			if (m_colorChangeType == aaColorChangeType.Discrete)
			{
				if (m_trueFontUseDefault)
				{
					if (m_trueFont != null)
					{
						m_trueFont.Dispose();
						m_trueFont = null;
					}
					m_trueFont = m_defaultFont.Clone();
				}
				if (m_falseFontUseDefault)
				{
					if (m_falseFont != null)
					{
						m_falseFont.Dispose();
						m_falseFont = null;
					}
					m_falseFont = m_defaultFont.Clone();
				}
			}
			else
			{
				// Both arrays must match the breakpoint count; e.g. a count of 3 with a flag array
				// of length 2 skips the whole loop and no font is replaced.
				if (m_breakpointFontsUseDefault != null && m_breakpointFontsUseDefault.Length == m_breakpointCount && 
				    m_breakpointFonts != null && m_breakpointFonts.Length == m_breakpointCount)
				{
					for (int ii = 0; ii < m_breakpointCount; ii++)
					{
						if (m_breakpointFontsUseDefault[ii])
						{
							if (m_breakpointFonts[ii] != null)
							{
								m_breakpointFonts[ii].Dispose();
								m_breakpointFonts[ii] = null;
							}
							m_breakpointFonts[ii] = m_defaultFont.Clone();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Colors and expressions go to the base overload; the old breakpoint fonts are disposed and
	/// the given arrays are adopted by reference, so this animation now owns and later disposes
	/// those font objects.
	/// </summary>
	internal void SetBreakPointsAndColors (int breakpointCount, aaExpression[] breakpointExpressions, aaFillStyle[] breakpointColors, 
	                                       aaBreakpointOperator[] breakpointOperators, aaFont[] breakpointFonts, bool[] breakpointColorsUseDefault,
	                                       bool[] breakpointFontsUseDefault)
	{
		SetBreakPointsAndColors(breakpointCount, breakpointExpressions, breakpointColors, breakpointOperators, breakpointColorsUseDefault);
		if (m_breakpointFonts != null)
		{
			int iMax = m_breakpointFonts.Length;
			for (int ii = 0; ii < iMax; ii++)
			{
				if (m_breakpointFonts[ii] != null)
				{
					m_breakpointFonts[ii].Dispose();
					m_breakpointFonts[ii] = null;
				}
			}
			m_breakpointFonts = null;
		}
		m_breakpointFontsUseDefault = null;
		m_breakpointFonts = breakpointFonts;
		m_breakpointFontsUseDefault = breakpointFontsUseDefault;
	}
	
	/// <summary>
	/// Returns the text color style of the element's text style data rather than a shape fill; null
	/// when the element or its text style data is missing.
	/// </summary>
	protected override aaFillStyle GetElementStyle()
	{
		if (m_graphicElement != null && m_graphicElement.m_textStyleData != null)
		{
			return m_graphicElement.m_textStyleData.TextStyle;
		}
		return null;
	}

    /// <summary>
    /// Writes base data first, then a block for the type: discrete writes two fonts and then two
    /// flags, analog writes a count with fonts and then a count with flags. Any other type adds
    /// nothing. LoadLatestVersion reads back in exactly this order.
    /// </summary>
    public override void Save(BinaryWriter w)
    {
		base.Save(w); //color change animation stuff
		if (m_colorChangeType == aaColorChangeType.Discrete)
		{
			m_trueFont.Save( w );
			m_falseFont.Save( w );
			w.Write(m_trueFontUseDefault);
			w.Write(m_falseFontUseDefault);
		}
		else if (m_colorChangeType == aaColorChangeType.Analog)
		{
			int iCount = 0;
			if (m_breakpointFonts != null)
			{
				iCount = m_breakpointFonts.Length;
			}
			w.Write(iCount);
			for (int ii = 0; ii < iCount; ii++)
			{
				m_breakpointFonts[ii].Save( w );
			}
			// When the flag array is null, iCount keeps the font count; e.g. 3 fonts and no flags
			// writes 3 followed by three false values, so the reader still finds a matching count.
			if(m_breakpointFontsUseDefault != null)
			{
				iCount = m_breakpointFontsUseDefault.Length;
			}
			w.Write(iCount);
			for(int ii=0; ii<iCount; ii++)
			{
				w.Write(m_breakpointFontsUseDefault != null && m_breakpointFontsUseDefault[ii]);
			}
		}            
    }
	
	/// <summary>
	/// The version picks the reader; e.g. version 30 goes to LoadVersion2, which reads only base
	/// data and leaves the constructed fonts in place. UpdateDefaults then runs on every path, so
	/// use-default fonts follow the current text style.
	/// </summary>
	public override void Load (BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
	{
		if (graphicVersion >= 31)
		{
			LoadLatestVersion (r, graphicVersion, compiledBinaries);
		}
		else if (graphicVersion >= 2)
		{
			LoadVersion2 (r, graphicVersion);
		}
		else
		{
			LoadVersion1(r, graphicVersion);
		}
		
		UpdateDefaults();
	}
	
	internal void LoadLatestVersion(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
	{
		// Must run first: it reads m_colorChangeType, which decides which font block follows in
		// the stream.
		base.Load(r, graphicVersion, compiledBinaries); //all the color change animation stuff
		if (m_colorChangeType == aaColorChangeType.Discrete)
		{
			if (m_trueFont != null)
			{
				m_trueFont.Dispose(); 
				m_trueFont = null;
			}
			if (m_falseFont != null)
			{
				m_falseFont.Dispose(); 
				m_falseFont = null;
			}
			m_trueFont = new aaFont();
			m_trueFont.Load( r, graphicVersion);
			
			m_falseFont = new aaFont();
			m_falseFont.Load( r, graphicVersion);
			
			m_trueFontUseDefault = r.ReadBoolean();
			m_falseFontUseDefault = r.ReadBoolean();
		}
		else if (m_colorChangeType == aaColorChangeType.Analog)
		{
			// The analog font block is always read, to match Save, which writes the counts even
			// when they are zero.
			int iCount = 0;
			iCount = r.ReadInt32();
			if (m_breakpointFonts != null)
			{
				int iMax = m_breakpointFonts.Length;
				for (int ii = 0; ii < iMax; ii++)
				{
					if (m_breakpointFonts[ii] != null)
					{
						m_breakpointFonts[ii].Dispose();
						m_breakpointFonts[ii] = null;
					}
				}
				m_breakpointFonts = null;
			}
			// Array lengths come from the stream, not from m_breakpointCount; a count of 0 gives
			// empty arrays, and lengths that differ make UpdateDefaultFonts skip the breakpoints.
			m_breakpointFonts = new aaFont[iCount];
			for (int ii = 0; ii < iCount; ii++)
			{							
				m_breakpointFonts[ii] = new aaFont();
				m_breakpointFonts[ii].Load( r, graphicVersion );
			}
			iCount = r.ReadInt32();
			m_breakpointFontsUseDefault = new bool[iCount];
			for(int ii=0; ii<iCount; ii++)
			{
				m_breakpointFontsUseDefault[ii] = r.ReadBoolean();
			}
		}
	}
	
	internal void LoadVersion2(BinaryReader r, uint graphicVersion)
	{
		base.Load(r, graphicVersion, null);
	}
	
	internal void LoadVersion1(BinaryReader r, uint graphicVersion)
	{
		// The first Int32 in this layout comes before the base data and is read and discarded.
		r.ReadInt32();
		base.Load (r, graphicVersion, null);
	}

    /// <summary>
    /// Does nothing when doc or node is null. Fonts are written only when the format includes
    /// LocalizableProperties; the breakpoint branch covers any non-discrete type with at least one
    /// breakpoint.
    /// </summary>
    public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
    {
		if (doc == null || nodeIn == null)
		{
			return;
		}
		
		XmlNode nodeToSave = nodeIn;
        if (nodeIn.Name != NodeName)
        {
            nodeToSave = nodeIn.AppendChild(doc.CreateElement(NodeName));
        }
		base.Save(doc, nodeToSave, eFormat);
		
		XmlElement eleFont;
		if (m_colorChangeType == aaColorChangeType.Discrete)
		{
			//localizable font xml format
			if((eFormat & aaXMLFormat.LocalizableProperties) != 0)
			{
				eleFont = doc.CreateElement(m_xmlElement_TrueFont);
				m_trueFont.Save( doc, eleFont, eFormat);
				nodeToSave.AppendChild(eleFont);
				
				eleFont = doc.CreateElement(m_xmlElement_TrueFontUseDefault);
				eleFont.InnerText = m_trueFontUseDefault.ToString();
				nodeToSave.AppendChild(eleFont);
				
				eleFont = doc.CreateElement(m_xmlElement_FalseFont);
				m_falseFont.Save( doc, eleFont, eFormat);
				nodeToSave.AppendChild(eleFont);
				
				eleFont = doc.CreateElement(m_xmlElement_FalseFontUseDefault);
				eleFont.InnerText = m_falseFontUseDefault.ToString();
				nodeToSave.AppendChild(eleFont);				
			}
		}
		else if (m_breakpointCount > 0)
		{
			//localizable breakpoint font xml format
			if((eFormat & aaXMLFormat.LocalizableProperties) != 0)
			{
				XmlElement eleBreakpointFonts = doc.CreateElement(m_xmlElement_BreakPointFonts);
				nodeToSave.AppendChild(eleBreakpointFonts);
				int iMax = m_breakpointFonts.Length;
				for (int ii = 0; ii < iMax; ii++) 
				{
					eleFont = doc.CreateElement(m_xmlElement_Font);
					m_breakpointFonts[ii].Save( doc, eleFont, eFormat);
					eleBreakpointFonts.AppendChild(eleFont);
				}
			}
			
			if((eFormat & aaXMLFormat.LocalizableProperties) != 0)
			{
				XmlElement eleBreakpointFontsUseDefault = doc.CreateElement(m_xmlElement_BreakPointFontsUseDefault);
				nodeToSave.AppendChild(eleBreakpointFontsUseDefault);
				// Without a flag array, the font count is used and each entry is written as False,
				// matching the binary Save.
				int iMax = m_breakpointFontsUseDefault != null ? m_breakpointFontsUseDefault.Length : m_breakpointFonts.Length;
				for (int ii = 0; ii < iMax; ii++)
				{
					XmlElement eleUseDefaultFont = doc.CreateElement(m_xmlElement_UseDefaultFont);
					eleUseDefaultFont.InnerText = (m_breakpointFontsUseDefault != null && m_breakpointFontsUseDefault[ii]).ToString();
					eleBreakpointFontsUseDefault.AppendChild(eleUseDefaultFont);
				}
			}
		}
    }
    
    /// <summary>
    /// Only version 1 and above is read; version 0 leaves the state unchanged. Unlike the binary
    /// Load, this does not call UpdateDefaults.
    /// </summary>
    public override void Load (XmlNode node, uint graphicVersion )
    {
		if (graphicVersion >= 1)
		{
			LoadLatestVersion(node, graphicVersion);
		}
    }
    
    private void LoadLatestVersion(XmlNode node, uint graphicVersion)
    {
    	if (node == null)
		{
			return;
		}
		base.Load(node, graphicVersion);
		XmlElement eleData = null;
		if (m_colorChangeType == aaColorChangeType.Discrete)
		{
			//localizable font xml format
			eleData = node.SelectSingleNode( m_xmlElement_TrueFont ) as XmlElement;
			if( eleData != null )
			{
				aaFont font = new aaFont();
				font.Load (eleData, graphicVersion);
				TrueFont = font;
			}
			
			eleData = node.SelectSingleNode( m_xmlElement_TrueFontUseDefault ) as XmlElement;
			if( eleData != null )
			{
				// Boolean.Parse accepts the "True"/"False" text written by ToString in Save and
				// throws FormatException on other text.
				m_trueFontUseDefault = Boolean.Parse( eleData.InnerText);
			}
			
			eleData = node.SelectSingleNode( m_xmlElement_FalseFont ) as XmlElement;
			if( eleData != null )
			{
				aaFont font = new aaFont();
				font.Load (eleData, graphicVersion);
				FalseFont = font;
			}
			
			eleData = node.SelectSingleNode( m_xmlElement_FalseFontUseDefault ) as XmlElement;
			if( eleData != null )
			{
				m_falseFontUseDefault = Boolean.Parse( eleData.InnerText);
			}
		}
		else
		{
			//Localizable split xml properties format
			eleData = node.SelectSingleNode( m_xmlElement_BreakPointFonts ) as XmlElement;
			if( eleData != null )
			{
				// Child Font elements are read in document order; the old breakpoint fonts are
				// disposed only when the BreakPointFonts element is present.
				XmlNodeList nodeList = eleData.SelectNodes( m_xmlElement_Font);
				int count = nodeList.Count;
				if ( m_breakpointFonts != null )
				{
					int iMax = m_breakpointFonts.Length;
					for (int ii = 0; ii < iMax; ii++)
					{
						if (m_breakpointFonts[ii] != null)
						{
							m_breakpointFonts[ii].Dispose();
							m_breakpointFonts[ii] = null;
						}
					}
					m_breakpointFonts = null;
				}
				m_breakpointFonts = new aaFont[ count ];
				for (int ii = 0; ii < count; ii++ )
				{
					m_breakpointFonts[ii] = new aaFont();
					m_breakpointFonts[ii].Load (nodeList[ii], graphicVersion);
				}
			}
			
			eleData = node.SelectSingleNode (m_xmlElement_BreakPointFontsUseDefault) as XmlElement;
			if (eleData != null) 
			{
				XmlNodeList nodeList = eleData.SelectNodes ( m_xmlElement_UseDefaultFont );
				int count = nodeList.Count;
				m_breakpointFontsUseDefault = new bool[count];
				for (int ii = 0; ii < count; ii ++) 
				{
					m_breakpointFontsUseDefault[ii] = Boolean.Parse ( nodeList[ii].InnerText );
				}
			}

		}

    }
	
	/// <summary>
	/// First picks cloned style and font for the current state, then hands them out. In discrete
	/// mode, m_bBoolData false selects the false color and font, otherwise the true ones. A missing
	/// color falls back to black or white, and a missing font to a new aaFont. If quality is not
	/// OK, both stay null.
	/// </summary>
	public override void Apply()
	{
		aaFillStyle style = null; 
		aaFont font =  null;
		if (m_colorChangeType == aaColorChangeType.Discrete)
		{
			if (m_qualityOk)
			{
				if (!m_bBoolData)
				{
					if (m_groupElement != null)
					{
						m_useDefaultTextColor = m_falseColorUseDefault;
						m_useDefaultTextFont = m_falseFontUseDefault;
					}
					if (!m_useDefaultTextColor)
					{
						if (m_falseColor != null)
						{
							style = m_falseColor.Clone(); //never just assign but clone
						}
						else
						{
							style = new aaFillStyle(aaColor.Black);
						}
					}
					if (!m_useDefaultTextFont)
					{
						if (m_falseFont!=null)
						{
							font = m_falseFont.Clone(); //don't just asng
						}
						else
						{
							font = new aaFont();
						}
					}
				}
				else
				{
					if (m_groupElement != null)
					{
						m_useDefaultTextColor = m_trueColorUseDefault;
						m_useDefaultTextFont = m_trueFontUseDefault;
					}
					if (!m_useDefaultTextColor)
					{
						if (m_trueColor != null)
						{
							style = m_trueColor.Clone(); //never just assign but clone
						}
						else
						{
							style = new aaFillStyle(aaColor.White);
						}
					}
					if (!m_useDefaultTextFont)
					{
						if (m_trueFont != null)
						{
							font = m_trueFont.Clone(); //don't just asng
						}
						else
						{
							font = new aaFont();
						}
					}
				}
			}
			
		}
		else if (m_colorChangeType ==  aaColorChangeType.Analog && m_qualityOk)
		{
			// m_foundIndex indexes the breakpoint arrays directly, so e.g. index 2 needs at least
			// three colors and fonts, and three flags of each kind in the group case.
			if (m_foundIndex >= 0)
			{
				if (m_groupElement != null)
				{
					m_useDefaultTextColor = m_breakpointColorsUseDefault[ m_foundIndex ];
					m_useDefaultTextFont = m_breakpointFontsUseDefault[ m_foundIndex ];
				}
				if (!m_useDefaultTextColor)
				{
					style = m_breakpointColors[ m_foundIndex ].Clone();
				}
				if (!m_useDefaultTextFont)
				{
					font = m_breakpointFonts[ m_foundIndex ].Clone();
				}					
			}
			else
			{
				//not found in the breakpoint found color.
				if (m_groupElement != null)
				{
					m_useDefaultTextColor = true;
					m_useDefaultTextFont = true;
				}
					
				if (!m_useDefaultTextColor)
				{
					if (m_defaultFillStyle != null)
					{
						style = m_defaultFillStyle.Clone(); //need to clone not just assign as we may dispose 1 of assignee which kills them all
					}
					else 
					{
						style = new aaFillStyle(aaColor.Black);
					}
				}
				if (!m_useDefaultTextFont)
				{
					if (m_defaultFont != null)
					{
						font = m_defaultFont.Clone(); //don't just assing but clone
					}
					else 
					{
						font = new aaFont();
					}
				}
			}
		}
		
		// Each non-null choice is cloned into the parent text style and the local copy is
		// disposed; children are then updated and the group redrawn even when nothing changed.
		if (m_groupElement != null)
		{
			aaTextStyleData parentTextStyle = m_graphicElement.m_textStyleData;
			if (parentTextStyle != null)
			{
				if (style != null)
				{
					parentTextStyle.TextStyle = style.Clone();
					style.Dispose();
					style=null;
				}
				if (font != null)
				{
					parentTextStyle.Font = font.Clone();
					font.Dispose();
					font=null;
				}
			}
			m_groupElement.UpdateGroupTextStyleOnChildren(); 
			m_groupElement.Invalidate();
		}
		else
		{
			aaTextStyleData textStyle = m_graphicElement.m_textStyleData;
			// Applied only when both a style and a font were chosen; e.g. a set use-default font
			// leaves font null, so the color is not applied either, and the style is just disposed
			// below.
			if (textStyle != null && style != null && font != null)
			{
				if (m_graphicElement is aaText)
				{
					aaText text = m_graphicElement as aaText;
					// Replaces the text element's original font with its own clone, disposing the
					// previous one, so different text elements never hold the same font object.
					if (text != null && font != text.m_originalFont)  //1st check for efficiency.
					{
						if (text.m_originalFont != null)
						{
							text.m_originalFont.Dispose();
							text.m_originalFont = null;
						}
						text.m_originalFont = font.Clone(); //never just assign but clone..so we won't share common object between different aaText objects.
					}
				}

				// The text style receives fresh clones, so the local style and font can be
				// disposed right after.
				textStyle.UpdateTextColorFont(style.Clone(), font.Clone()); 
			}

			if (style != null)
			{
				style.Dispose();
				style=null;
			}

			if (font != null)
			{
				font.Dispose();
				font=null;
			}


		}

	}
	
}
}
