using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Wrapper around the Scintilla control messages
/// </summary>
/// <remarks>
/// The message constants can be generated from "The Scintilla Documentation" located here:
/// http://www.scintilla.org/ScintillaDoc.html
/// </remarks>
internal class Scintilla
{
	#region Import dlls
	/// <summary>
	/// The static constructor uses this to load SciLexer into the process before any editor window
	/// is created. The returned handle is discarded.
	/// </summary>
	// SciLexer.dll and User32 are Windows only: the calls go to the managed stand-in in stubs/.
	static int LoadLibrary( string name ) { return SciLexer.LoadLibrary(name); }

	static int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam) { return SciLexer.SendMessage(hWnd, msg, wParam, lParam); }

	static int SendMessage(IntPtr hWnd, uint msg, int lParam, string wParam) { return SciLexer.SendMessage(hWnd, msg, lParam, wParam); }

	static int SendMessage(IntPtr hWnd, uint msg, int wParam, byte[] lParam) { return SciLexer.SendMessage(hWnd, msg, wParam, lParam); }
	#endregion

	#region Message constants
	private const uint SCI_GETSTYLEAT = 2010;
	private const uint SCI_POSITIONFROMPOINT = 2022;
	private const uint SCI_STARTSTYLING = 2032;
	private const uint SCI_SETSTYLING = 2033;
	private const uint SCI_SETCODEPAGE = 2037;
	private const uint SCI_STYLESETFORE = 2051;
	private const uint SCI_STYLESETBOLD = 2053;
	private const uint SCI_STYLESETITALIC = 2054;
	private const uint SCI_STYLESETSIZE = 2055;
	private const uint SCI_STYLESETFONT = 2056;
	private const uint SCI_STYLESETUNDERLINE = 2059;
	private const uint SCI_SETSTYLINGEX = 2073;
	private const uint SCI_GETCOLUMN = 2129;
	private const uint SCI_POINTXFROMPOSITION = 2164;
	private const uint SCI_POINTYFROMPOSITION = 2165;
	private const uint SCI_LINEFROMPOSITION = 2166;
	private const uint SCI_POSITIONFROMLINE = 2167;
	private const uint SCI_SETMARGINWIDTHN = 2242;
	private const uint SCI_ZOOMIN = 2333;
	private const uint SCI_ZOOMOUT = 2334;

	private const int SCE_C_DEFAULT = 0;
	/// <summary>
	/// The low 5 bits of a style byte hold the lexer style and the top 3 bits hold indicators.
	/// Masking with one or the other lets syntax styling and error squiggles be written without
	/// overwriting each other.
	/// </summary>
	private const int STYLING_BITS = 0x1F;
	private const int INDICS_MASK = 0xE0;
	#endregion

	/// <summary>
	/// Indicator number. SetIndicator shifts it left by 5 into the indicator bits, so 1 becomes
	/// 0x20.
	/// </summary>
	public const int Squiggle = 1;

	public static readonly string ClassName = "Scintilla";
	
	private IntPtr Hwnd;

	static Scintilla()
	{
		LoadLibrary( "SciLexer" );
	}
	
	public Scintilla( IntPtr hwnd )
	{
		Hwnd = hwnd;
	}

	/// <summary>
	/// Set a margin's width in pixels.
	/// </summary>
	public void SetMarginWidth( int margin, int width )
	{
		SendMessage(SCI_SETMARGINWIDTHN, margin, width );
	}

	/// <summary>
	/// Returns the x value of the point in the window where a position is displayed
	/// or 0 for char positions before the start of the displayed area.
	/// </summary>
	public int GetXFromPosition(int position)
	{
		return SendMessage(SCI_POINTXFROMPOSITION, 0, position);
	}

	/// <summary>
	/// Retrieve the point in the window where a position is displayed.
	/// </summary>
	public int GetYFromPosition(int position)
	{
		return SendMessage(SCI_POINTYFROMPOSITION, 0, position);
	}

	/// <summary>
	/// Finds the closest character position to a point.
	/// </summary>
	public int GetPositionFromPoint(int x, int y)
	{
		return SendMessage(SCI_POSITIONFROMPOINT, x, y);
	}

	/// <summary>
	/// Retrieves the line containing a position.
	/// </summary>
	public int GetLineFromPosition(int position)
	{
		// Scintilla lines are zero-based. This returns a one-based line, matching the one-based
		// input of GetPositionFromLineAndColumn.
		return SendMessage(SCI_LINEFROMPOSITION, position, 0) + 1;
	}

	/// <summary>
	/// Retrieves the position of a column on a line.
	/// </summary>
	public int GetColumnFromPosition(int position)
	{
		// The column is returned one-based, for example the first character of a line gives 1.
		return SendMessage(SCI_GETCOLUMN, position, 0) + 1;
	}

	public void EnableUnicode()
	{
		// Code page 65001 is UTF-8.
		SendMessage(SCI_SETCODEPAGE, 65001, 0);
	}

	public void SetStyleFontAndColor(int styleIndex, Font font, Color color)
	{
		int FGR = color.R;
		int FGG = color.G;
		int FGB = color.B;
		int FG;

		// Scintilla expects colours as 0x00BBGGRR. For example, pure red (255,0,0) becomes
		// 0x0000FF.
		FG = FGR | (FGG << 8) | (FGB << 16);

		SendMessage(SCI_STYLESETFONT, styleIndex, font.Name);
		// The point size is truncated, so 10.5pt becomes 10.
		SendMessage(SCI_STYLESETSIZE, styleIndex, (int)font.SizeInPoints);
		SendMessage(SCI_STYLESETBOLD, styleIndex, font.Bold ? 1 : 0);
		SendMessage(SCI_STYLESETITALIC, styleIndex, font.Italic ? 1 : 0);
		SendMessage(SCI_STYLESETUNDERLINE, styleIndex, font.Underline ? 1 : 0);
		SendMessage(Hwnd, SCI_STYLESETFORE, styleIndex, FG);
	}

	/// <summary>
	/// Lines and columns are one-based, and the end column is inclusive, hence the +1 in the
	/// length. Only the indicator bits are written, so the syntax colours remain.
	/// </summary>
	public void SetIndicator(int indicator, int startLine, int startColumn, int endLine, int endColumn)
	{
		int start = GetPositionFromLineAndColumn(startLine, startColumn);
		int end = GetPositionFromLineAndColumn(endLine, endColumn);

		StartStyling(start, INDICS_MASK);
		this.SetStyling(end - start + 1, indicator << 5);
		// Restarting styling at the range start with the indicator mask resets the styling
		// position after the write.
		StartStyling(start, INDICS_MASK);
	}

	public void ClearAllIndicators(int textLength)
	{
		StartStyling(0, INDICS_MASK);
		this.SetStyling(textLength, 0);
		StartStyling(0, INDICS_MASK);
	}

	/// <summary>
	/// Defines styles of the recently inserted characters (beginning at the current styling position 
	/// SCI_GETENDSTYLED and extending length characters).
	/// </summary>
	/// <param name="length">The length of characters to style.</param>
	/// <param name="style">The style to be applied.</param>
	public void SetStyling(int length, int style)
	{
		SendMessage(SCI_SETSTYLING, length, style);
	}

	/// <summary>
	/// Bytes after the syntax error position that the lexer left at default keep the style already
	/// shown in the editor. This stops the text after an error from losing its colouring. Only the
	/// lexer style bits are written, so the indicators survive.
	/// </summary>
	public void SetStyling(byte[] styles, int syntaxErrorIndex)
	{
		if (syntaxErrorIndex != -1)
		{
			// Each position costs one SCI_GETSTYLEAT message, so this loop grows with the text
			// after the error.
			for (int pos = syntaxErrorIndex; pos < styles.Length; pos++)
			{
				int styleAtPos = GetStyleAt(pos);

				if (styles[pos] == SCE_C_DEFAULT && styleAtPos != SCE_C_DEFAULT)
				{
					styles[pos] = (byte) styleAtPos;
				}
			}
		}

		int mask = STYLING_BITS;

		StartStyling(0, mask);
		SendMessage(SCI_SETSTYLINGEX, styles.Length, styles);
		StartStyling(0, mask);
	}

	private int GetStyleAt(int position)
	{
		return SendMessage(SCI_GETSTYLEAT, position, 0);
	}

	public int GetPositionFromLine(int line)
	{
		return SendMessage(SCI_POSITIONFROMLINE, line, 0);
	}

	/// <summary>
	/// Given a line number and a column number, this method returns the position of the document.
	/// </summary>
	public int GetPositionFromLineAndColumn(int line, int column)
	{
		// Converts one-based line and column to a zero-based document position. For example, line
		// 1, column 1 gives position 0.
		return GetPositionFromLine(line - 1) + column - 1;
	}

	private void StartStyling(int position, int mask)
	{
		SendMessage(SCI_STARTSTYLING, position, mask);
	}

	public void ZoomIn()
	{
		SendMessage(SCI_ZOOMIN, 0, 0);
	}

	public void ZoomOut()
	{
		SendMessage(SCI_ZOOMOUT, 0, 0);
	}
	
	#region Send messages

	private int SendMessage(uint message, int wParam, int lParam)
	{
		return SendMessage(Hwnd, message, wParam, lParam);
	}

	private int SendMessage(uint message, int wParam, string lParam)
	{
		return SendMessage(Hwnd, message, wParam, lParam);
	}

	private int SendMessage(uint message, int wParam, byte[] lParam)
	{
		return SendMessage(Hwnd, message, wParam, lParam);
	}

	#endregion
}
