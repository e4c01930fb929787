/*
 * A Label with a single-line border and an 8-point sans-serif font.
 */
using System.Windows.Forms;
using System.Drawing;

internal class IntelliTip : Label
{
	public IntelliTip()
	{
		BorderStyle = BorderStyle.FixedSingle;
		Font = new Font("Sans Serif", 8);
	}
}
