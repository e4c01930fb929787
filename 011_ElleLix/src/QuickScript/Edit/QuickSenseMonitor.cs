using System;
using System.Drawing;
using System.Windows.Forms;
using ElleLix.Scripting;

namespace ElleLix.QuickScript.Edit
{
    /// <summary>
    /// Drives an edit box: on each change of its text it parses the text, colours keywords,
    /// strings, numbers and comments through Scintilla styles, underlines every error with the
    /// squiggle indicator, and after "(" or "," inside a call shows the method help box.
    /// </summary>
    internal sealed class QuickSenseMonitor : IDisposable
    {
        public const int KeyWordStyle = 1, StringStyle = 2, NumberStyle = 3, CommentStyle = 4;

        private readonly QuickEditBox EditBox;
        private readonly Parser Parser = new Parser();
        private ParamsHelperBox ParamsHelperBox;

        public QuickSenseMonitor(QuickEditBox editBox)
        {
            EditBox = editBox;
            Scintilla scintilla = new Scintilla(editBox.Handle);
            scintilla.EnableUnicode();
            scintilla.SetStyleFontAndColor(KeyWordStyle, editBox.Font, Color.Blue);
            scintilla.SetStyleFontAndColor(StringStyle, editBox.Font, Color.Maroon);
            scintilla.SetStyleFontAndColor(NumberStyle, editBox.Font, Color.DarkCyan);
            scintilla.SetStyleFontAndColor(CommentStyle, editBox.Font, Color.Green);
            editBox.TextChanged += OnTextChanged;
            editBox.KeyUp += OnSelection;
            editBox.MouseUp += OnSelection;
            Colour();
        }

        public void Dispose()
        {
            EditBox.TextChanged -= OnTextChanged;
            EditBox.KeyUp -= OnSelection;
            EditBox.MouseUp -= OnSelection;
            if (ParamsHelperBox != null)
                ParamsHelperBox.Dispose();
        }

        private void OnSelection(object sender, EventArgs e)
        {
            EditBox.FireSelectionChanged();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            Colour();
            ShowMethodHelp();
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
                int style = scanner.TokenId != Token.Name ? (scanner.TokenId > 256 ? KeyWordStyle : 0)
                    : scanner.TokenText[0] == '"' ? StringStyle
                    : char.IsDigit(scanner.TokenText[0]) || scanner.TokenText[0] == '.' ? NumberStyle : 0;
                MarkComments(text, styles, end, scanner.Index);
                for (int i = 0; i < scanner.TokenText.Length; i++)
                    styles[scanner.Index + i] = (byte)style;
                end = scanner.Index + scanner.TokenText.Length;
            }
            MarkComments(text, styles, end, text.Length);

            Parser.DeclarationsAreFields = EditBox.IsDeclarations;
            Parser.Parse(text);
            Scintilla scintilla = new Scintilla(EditBox.Handle);
            scintilla.SetStyling(styles, Parser.SyntaxErrorIndex);
            scintilla.ClearAllIndicators(text.Length);
            foreach (ErrorInfo error in Parser.Errors)
            {
                if (text.Length > 0 && error.EndLine > 0)
                    scintilla.SetIndicator(Scintilla.Squiggle, error.Line, error.Column, error.EndLine, Math.Max(error.Column, error.EndColumn));
            }
        }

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
            MethodHelpInfo info = text.EndsWith("(") || text.EndsWith(",") ? Parser.GetMethodHelpInfo(text) : null;
            if (info == null)
            {
                if (ParamsHelperBox != null)
                    ParamsHelperBox.Visible = false;
                return;
            }
            if (ParamsHelperBox == null)
            {
                ParamsHelperBox = new ParamsHelperBox();
                (EditBox.Parent ?? EditBox).Controls.Add(ParamsHelperBox);
            }
            ParamsHelperBox.Initialize(info.MethodName, info.Overloads, info.ParameterIndex, info.HelpFilePath, info.XpathNames);
            Point caret = EditBox.GetPositionFromCharIndex(Math.Max(0, text.Length - 1));
            ParamsHelperBox.Location = new Point(EditBox.Left + caret.X, EditBox.Top + caret.Y + EditBox.Font.Height + 2);
            ParamsHelperBox.Visible = true;
            ParamsHelperBox.BringToFront();
        }
    }
}
