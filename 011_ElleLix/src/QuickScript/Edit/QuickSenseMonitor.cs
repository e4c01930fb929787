/*
 * Hooks a QuickEditBox through its events and keeps one Parser whose last parse feeds both the
 * colouring and the error tips. Each text change runs three steps in order. First comes Colour,
 * which styles characters from Scanner tokens and brace comments and draws squiggles from
 * Parser.Errors. Then comes ShowMethodHelp, which parses with a separate Parser. Last, the member
 * list opens when a dot precedes the caret. OnMouseMove reads the Errors left by the last Colour.
 * Place positions all three helper controls, adding each to a parent the first time it is shown,
 * and Dispose removes the handlers the constructor added.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElleLix.Scripting;

namespace ElleLix.QuickScript.Edit
{
    /// <summary>
    /// Drives an edit box: on each change of its text it parses the text, colours keywords,
    /// strings, numbers and comments through Scintilla styles, underlines every error with the
    /// squiggle indicator, and after "(" or "," inside a call shows the method help box. After "."
    /// or on Ctrl+Space it lists the words that may follow (Enter or a double click inserts one,
    /// Escape closes the list); resting the mouse on an error shows its message in a tip.
    /// </summary>
    internal sealed class QuickSenseMonitor : IDisposable
    {
        /// <summary>
        /// Scintilla style numbers written into the per-character style array; 0 keeps the default
        /// style.
        /// </summary>
        public const int KeyWordStyle = 1, StringStyle = 2, NumberStyle = 3, CommentStyle = 4;

        private readonly QuickEditBox EditBox;
        /// <summary>
        /// Parses each new text in Colour; its Errors stay until the next parse and drive the
        /// squiggles and tips.
        /// </summary>
        private readonly Parser Parser = new Parser { IsScript = true };
        /// <summary>
        /// Made on first use in ShowMethodHelp, which is why Dispose checks it for null.
        /// </summary>
        private ParamsHelperBox ParamsHelperBox;
        private readonly ListBox AutoCompleteList = new ListBox { Visible = false, Height = 120, Width = 180 };
        private readonly IntelliTip IntelliTip = new IntelliTip { Visible = false, AutoSize = true };

        public QuickSenseMonitor(QuickEditBox editBox)
        {
            EditBox = editBox;
            // Fonts and colours are set once on the control; Colour afterwards only writes style
            // numbers per character.
            Scintilla scintilla = new Scintilla(editBox.Handle);
            scintilla.EnableUnicode();
            scintilla.SetStyleFontAndColor(KeyWordStyle, editBox.Font, Color.Blue);
            scintilla.SetStyleFontAndColor(StringStyle, editBox.Font, Color.Maroon);
            scintilla.SetStyleFontAndColor(NumberStyle, editBox.Font, Color.DarkCyan);
            scintilla.SetStyleFontAndColor(CommentStyle, editBox.Font, Color.Green);
            editBox.TextChanged += OnTextChanged;
            editBox.KeyUp += OnSelection;
            editBox.MouseUp += OnSelection;
            editBox.KeyDown += OnKeyDown;
            editBox.MouseMove += OnMouseMove;
            AutoCompleteList.DoubleClick += delegate { Complete(); };
            // Styles the text already present, since no TextChanged arrives for it.
            Colour();
        }

        public void Dispose()
        {
            // Removes exactly the handlers the constructor added, so the edit box no longer calls
            // into this object.
            EditBox.TextChanged -= OnTextChanged;
            EditBox.KeyUp -= OnSelection;
            EditBox.MouseUp -= OnSelection;
            EditBox.KeyDown -= OnKeyDown;
            EditBox.MouseMove -= OnMouseMove;
            AutoCompleteList.Dispose();
            IntelliTip.Dispose();
            if (ParamsHelperBox != null)
                ParamsHelperBox.Dispose();
        }

        /// <summary>
        /// Key and mouse releases can move the caret, so both are passed on as a selection change.
        /// </summary>
        private void OnSelection(object sender, EventArgs e)
        {
            EditBox.FireSelectionChanged();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            Colour();
            ShowMethodHelp();
            // Only a dot right before the caret opens the list on its own; Ctrl+Space opens it
            // anywhere.
            if (EditBox.SelectionStart > 0 && EditBox.Text[EditBox.SelectionStart - 1] == '.')
                ShowAutoComplete();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move the list selection, kept within its items. With 5 items at index 4,
            // Down stays at 4; with nothing selected (-1), Up goes to 0.
            if (e.Control && e.KeyCode == Keys.Space)
                ShowAutoComplete();
            else if (AutoCompleteList.Visible && (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up))
                AutoCompleteList.SelectedIndex = Math.Max(0, Math.Min(AutoCompleteList.Items.Count - 1,
                    AutoCompleteList.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1)));
            else if (AutoCompleteList.Visible && e.KeyCode == Keys.Enter)
                Complete();
            else if (e.KeyCode == Keys.Escape)
                AutoCompleteList.Visible = false;
            else
                return;
            // Marks the key handled and suppressed so the edit box does not act on it as well.
            // While the list is open, Enter inserts no line and the arrows do not move the caret.
            // Escape is swallowed even with no list showing. Unlisted keys returned above and
            // still reach the box.
            e.Handled = e.SuppressKeyPress = true;
        }

        /// <summary>Lists the words that may stand at the caret, the partial word selected.</summary>
        private void ShowAutoComplete()
        {
            // Only the text before the caret decides the candidates.
            string text = EditBox.Text.Substring(0, EditBox.SelectionStart);
            AutoComplete autoComplete = new AutoComplete { ShapeInfo = EditBox.GetShapeInfoXml() };
            // Declarations are passed only when a script is being edited with a declarations box,
            // not when the declarations themselves are edited.
            string declarations = EditBox.IsDeclarations || EditBox.Declarations == null ? "" : EditBox.Declarations.Text;
            System.Collections.Generic.List<string> words = new System.Collections.Generic.List<string>();
            foreach (AutoCompleteInfo info in autoComplete.GetList(declarations, text))
                words.Add(info.Name);
            words.Sort(StringComparer.OrdinalIgnoreCase);
            // An empty result returns before the list is touched, leaving it as it was.
            if (words.Count == 0)
                return;
            AutoCompleteList.Items.Clear();
            AutoCompleteList.Items.AddRange(words.ToArray());
            // The letters typed since the last non-letter choose the preselected word: "x.Va"
            // selects the first word starting with "Va", while no match or a bare dot selects item
            // 0.
            string partial = text.Substring(PartialWordStart(text));
            int match = words.FindIndex(w => w.StartsWith(partial, StringComparison.OrdinalIgnoreCase));
            AutoCompleteList.SelectedIndex = Math.Max(0, match);
            Place(AutoCompleteList, text.Length);
        }

        /// <summary>
        /// Walks back over letters only, so a digit or underscore ends the partial word: "a.b2cd"
        /// gives 4.
        /// </summary>
        private static int PartialWordStart(string text)
        {
            int start = text.Length;
            while (start > 0 && char.IsLetter(text[start - 1]))
                start--;
            return start;
        }

        /// <summary>
        /// Replaces the partial word before the caret with the chosen item, so typing Va and
        /// pressing Enter on Value leaves Value, not VaValue.
        /// </summary>
        private void Complete()
        {
            if (AutoCompleteList.SelectedItem == null)
                return;
            int caret = EditBox.SelectionStart;
            int start = PartialWordStart(EditBox.Text.Substring(0, caret));
            AutoCompleteList.Visible = false;
            EditBox.Select(start, caret - start);
            EditBox.SelectedText = (string)AutoCompleteList.SelectedItem;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Maps the mouse point to a text position, then to the line and column that are
            // compared with each error span from the last parse.
            Scintilla scintilla = new Scintilla(EditBox.Handle);
            int position = scintilla.GetPositionFromPoint(e.X, e.Y);
            int line = scintilla.GetLineFromPosition(position), column = scintilla.GetColumnFromPosition(position);
            foreach (ErrorInfo error in Parser.Errors)
            {
                // Both ends of the span count as inside. The first error covering the point
                // supplies the tip, and outside every error the tip is hidden.
                if ((line > error.Line || line == error.Line && column >= error.Column)
                    && (line < error.EndLine || line == error.EndLine && column <= error.EndColumn))
                {
                    IntelliTip.Text = error.Message;
                    Place(IntelliTip, position);
                    return;
                }
            }
            IntelliTip.Visible = false;
        }

        /// <summary>Shows a helper control below the character at the position.</summary>
        private void Place(Control control, int position)
        {
            // Added once, to the edit box's parent when there is one, otherwise to the edit box;
            // the location below is offset by the edit box's Left and Top.
            if (control.Parent == null)
                (EditBox.Parent ?? EditBox).Controls.Add(control);
            // Takes the character just before the position, clamped to the text, so position 0 or
            // an empty text uses index 0. The control goes one font height plus 2 pixels below
            // that character.
            Point at = EditBox.GetPositionFromCharIndex(Math.Max(0, Math.Min(position, EditBox.TextLength) - 1));
            control.Location = new Point(EditBox.Left + at.X, EditBox.Top + at.Y + EditBox.Font.Height + 2);
            control.Visible = true;
            control.BringToFront();
        }

        private void Colour()
        {
            string text = EditBox.Text;
            byte[] styles = new byte[text.Length];
            Scanner scanner = new Scanner();
            scanner.Initialize(text);
            int end = 0;
            while (scanner.Advance())
            {
                // Non-name tokens with an id above 256 are keywords. Strings and numbers come as
                // Name tokens and are told apart by their first character: a quote, or a digit or
                // dot. Other names keep style 0.
                int style = scanner.TokenId != Token.Name ? (scanner.TokenId > 256 ? KeyWordStyle : 0)
                    : scanner.TokenText[0] == '"' ? StringStyle
                    : char.IsDigit(scanner.TokenText[0]) || scanner.TokenText[0] == '.' ? NumberStyle : 0;
                // The gap between the previous token and this one is checked for brace comments
                // before the token itself is styled.
                MarkComments(text, styles, end, scanner.Index);
                for (int i = 0; i < scanner.TokenText.Length; i++)
                    styles[scanner.Index + i] = (byte)style;
                end = scanner.Index + scanner.TokenText.Length;
            }
            // The tail after the last token, or the whole text when there is no token, may still
            // hold a comment.
            MarkComments(text, styles, end, text.Length);

            // Parsing follows the lexical styling. SyntaxErrorIndex goes to SetStyling with the
            // style array, and the Errors become squiggles once the old indicators are cleared.
            Parser.DeclarationsAreFields = EditBox.IsDeclarations;
            Parser.Parse(text);
            Scintilla scintilla = new Scintilla(EditBox.Handle);
            scintilla.SetStyling(styles, Parser.SyntaxErrorIndex);
            scintilla.ClearAllIndicators(text.Length);
            foreach (ErrorInfo error in Parser.Errors)
            {
                // Errors without an end line, or in an empty text, get no squiggle. The end column
                // is raised to at least the start column, so a one-line range is never reversed.
                if (text.Length > 0 && error.EndLine > 0)
                    scintilla.SetIndicator(Scintilla.Squiggle, error.Line, error.Column, error.EndLine, Math.Max(error.Column, error.EndColumn));
            }
        }

        /// <summary>
        /// Marks everything from each '{' through the next '}' inclusive as comment, within one gap
        /// only: "x {note} y" marks the six characters of {note}. The flag starts cleared on each
        /// call, so a brace opened in one gap does not carry past the next token.
        /// </summary>
        private static void MarkComments(string text, byte[] styles, int from, int to)
        {
            bool comment = false;
            for (int i = from; i < to; i++)
            {
                comment |= text[i] == '{';
                if (comment)
                    styles[i] = CommentStyle;
                comment &= text[i] != '}';
            }
        }

        private void ShowMethodHelp()
        {
            string text = EditBox.Text.Substring(0, Math.Min(EditBox.SelectionStart, EditBox.TextLength));
            // Help appears only right after "(" or ",". A new Parser is used here, so the shared
            // Parser's Errors, which the tips read, stay those of the full text.
            MethodHelpInfo info = text.EndsWith("(") || text.EndsWith(",") ? new Parser { IsScript = true }.GetMethodHelpInfo(text) : null;
            if (info == null)
            {
                if (ParamsHelperBox != null)
                    ParamsHelperBox.Visible = false;
                return;
            }
            if (ParamsHelperBox == null)
                ParamsHelperBox = new ParamsHelperBox();
            // Placed before Initialize, below the character just before the caret.
            Place(ParamsHelperBox, text.Length);
            ParamsHelperBox.Initialize(info.MethodName, info.Overloads, info.ParameterIndex, info.HelpFilePath, info.XpathNames);
        }
    }
}
