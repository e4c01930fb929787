using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Everything a show-symbol popup needs: which symbol (Name, or an absolute reference), its
    /// title, where and how large it opens, its window style, and the state of the click or key
    /// that opened it. The show-symbol animation fills it in and hands it to the container.
    /// </summary>
    public class aaShowPopupInfo
    {
        /// <summary>Symbol to show; an expression so it can follow data.</summary>
        public aaExpression Name = new aaExpression();
        /// <summary>Title of the window; an expression so it can follow data.</summary>
        public aaExpression TitleText = new aaExpression();
        /// <summary>Reference of the symbol as resolved at run time; used instead of Name when set.</summary>
        public string AbsoluteSymbolReference = string.Empty;
        /// <summary>Object that owns the symbol at run time.</summary>
        public string RuntimeSymbolOwningObject = string.Empty;
        /// <summary>Identifies the popup of one element's animation among the open popups.</summary>
        public string UniqueSymbolMoniker = string.Empty;
        public int SymbolVisualElementId;
        public int LocaleId;

        public bool HasCaption = true;
        public bool UseSymbolNameForTitle = true;
        public bool CloseButton = true;
        public bool AllowResize;
        public bool Modal;
        public bool StretchSymbol;
        public bool StretchWidth;
        public bool StretchHeight;

        public aaSymbolStartLocation StartLocation = aaSymbolStartLocation.Center;
        public aaSymbolRelativeTo RelativeTo = aaSymbolRelativeTo.Window;
        public int RelativeToX;
        public int RelativeToY;
        public aaSymbolWindowSize StartSize = aaSymbolWindowSize.RelativeToSymbol;
        public int StartSizePercentage = 100;
        public int StartWidth;
        public int StartHeight;

        /// <summary>Screen rectangles of the window, its client area, the symbol and the element that opened the popup.</summary>
        public Rectangle ParentRect;
        public Rectangle ParentClientAreaRect;
        public Rectangle ParentSymbolRect;
        public Rectangle ParentElementRect;
        public Point MousePosition;

        /// <summary>The input that opened the popup, handed back to the parent window when it closes.</summary>
        public IntPtr ParentHandle = IntPtr.Zero;
        public bool HasParentForm;
        public bool MouseBtnPressed;
        public Point MosueDownPt;
        public Keys KeyData;

        /// <summary>The popup window, once shown, and the container it reports to.</summary>
        public Form Window;
        public aaGraphicContainer Client;
    }
}
