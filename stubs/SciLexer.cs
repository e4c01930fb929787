// Stand-in for the native Scintilla edit control (SciLexer.dll, driven by User32 SendMessage),
// which has no Linux build that can live in a Mono WinForms window. The window stays the plain
// text box; this class keeps, per window handle, what Scintilla would keep: the style byte of each
// character (lexer bits and indicator bits), the style definitions, margins and zoom, and answers
// position questions from the text box's character APIs, lines (from 0) and columns from its text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public static class SciLexer
{
    public sealed class Document
    {
        public byte[] Styles = new byte[0];
        public int StylingPosition;
        public int StylingMask = 0xFF;
        public int Zoom;
        public int CodePage;
        public readonly Dictionary<int, int> MarginWidths = new Dictionary<int, int>();
        public readonly Dictionary<int, string> StyleFonts = new Dictionary<int, string>();
        public readonly Dictionary<int, int> StyleColors = new Dictionary<int, int>();
    }

    private static readonly Dictionary<IntPtr, Document> Documents = new Dictionary<IntPtr, Document>();

    public static Document Get(IntPtr hwnd)
    {
        lock (Documents)
        {
            Document document;
            if (!Documents.TryGetValue(hwnd, out document))
                Documents[hwnd] = document = new Document();
            TextBoxBase box = Control.FromHandle(hwnd) as TextBoxBase;
            int length = box == null ? document.Styles.Length : box.TextLength;
            if (document.Styles.Length != length)
                Array.Resize(ref document.Styles, length);
            return document;
        }
    }

    public static int LoadLibrary(string name)
    {
        return 1;
    }

    public static int SendMessage(IntPtr hwnd, uint message, int wParam, int lParam)
    {
        Document document = Get(hwnd);
        TextBoxBase box = Control.FromHandle(hwnd) as TextBoxBase;
        switch (message)
        {
            case 2010: // SCI_GETSTYLEAT
                return wParam >= 0 && wParam < document.Styles.Length ? document.Styles[wParam] : 0;
            case 2022: // SCI_POSITIONFROMPOINT (Mono answers -1 in an empty box; Scintilla, 0)
                return Math.Max(0, box.GetCharIndexFromPosition(new Point(wParam, lParam)));
            case 2032: // SCI_STARTSTYLING
                document.StylingPosition = wParam;
                document.StylingMask = lParam;
                return 0;
            case 2033: // SCI_SETSTYLING
                for (int i = 0; i < wParam; i++, document.StylingPosition++)
                    if (document.StylingPosition < document.Styles.Length)
                        Apply(document, document.StylingPosition, lParam);
                return 0;
            case 2037: // SCI_SETCODEPAGE
                document.CodePage = wParam;
                return 0;
            case 2051: // SCI_STYLESETFORE
                document.StyleColors[wParam] = lParam;
                return 0;
            case 2129: // SCI_GETCOLUMN
                return wParam - box.Text.Substring(0, wParam).LastIndexOf('\n') - 1;
            case 2164: // SCI_POINTXFROMPOSITION
                return box.GetPositionFromCharIndex(lParam).X;
            case 2165: // SCI_POINTYFROMPOSITION
                return box.GetPositionFromCharIndex(lParam).Y;
            case 2166: // SCI_LINEFROMPOSITION
                return box.Text.Substring(0, wParam).Split('\n').Length - 1;
            case 2167: // SCI_POSITIONFROMLINE
                return Math.Max(0, box.GetFirstCharIndexFromLine(wParam));
            case 2242: // SCI_SETMARGINWIDTHN
                document.MarginWidths[wParam] = lParam;
                return 0;
            case 2333: // SCI_ZOOMIN
            case 2334: // SCI_ZOOMOUT
                int step = message == 2333 ? 1 : -1;
                if (box.Font.SizeInPoints + step >= 2)
                {
                    document.Zoom += step;
                    box.Font = new Font(box.Font.FontFamily, box.Font.SizeInPoints + step);
                }
                return 0;
            default: // bold, italic, size and underline of a style are kept as the font name is
                return 0;
        }
    }

    public static int SendMessage(IntPtr hwnd, uint message, int wParam, string lParam)
    {
        if (message == 2056) // SCI_STYLESETFONT
            Get(hwnd).StyleFonts[wParam] = lParam;
        return 0;
    }

    public static int SendMessage(IntPtr hwnd, uint message, int wParam, byte[] lParam)
    {
        Document document = Get(hwnd);
        if (message == 2073) // SCI_SETSTYLINGEX
            for (int i = 0; i < wParam && document.StylingPosition < document.Styles.Length; i++, document.StylingPosition++)
                Apply(document, document.StylingPosition, lParam[i]);
        return 0;
    }

    private static void Apply(Document document, int position, int style)
    {
        document.Styles[position] = (byte)(document.Styles[position] & ~document.StylingMask | style & document.StylingMask);
    }
}
