/*
 * Shows a method-signature tip panel for one call: the method name, the parameter list of the
 * selected overload with the current parameter in bold, and, when an XML documentation file is
 * found, that parameter's description. Initialize splits each overload string into parameters and
 * collects the help file's member nodes whose names start with the first XPath name, up to its
 * '('. UpdateContent then picks the help node for the selected overload and lays out the arrows
 * and "n of m" label. ResizeAndRedraw runs Draw once to measure and resize the panel, and OnPaint
 * runs Draw again to paint it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

internal class ParamsHelperBox : Panel
{
	readonly PictureBox UpArrow = new PictureBox();
	readonly PictureBox DownArrow = new PictureBox();
	readonly Label OverloadCount = new Label();

	string MethodName;
	/// <summary>
	/// One help-member name per overload, indexed by CurrentMethodIndex; UpdateContent compares
	/// these with each member node's name attribute.
	/// </summary>
	IList<string> XpathNames;

	int CurrentParameterIndex;
	int CurrentMethodIndex;

	/// <summary>
	/// Each entry holds the parameter texts of one overload, so Overloads.Count is the number of
	/// overloads shown.
	/// </summary>
	readonly List<IList<string>> Overloads = new List<IList<string>>();
	List<XmlNode> MemberHelpNodes;
	/// <summary>
	/// Help node for the selected overload; UpdateContent leaves it unchanged when no node matches.
	/// </summary>
	XmlNode MemberHelp;

	public ParamsHelperBox()
	{
		// Arrow images come from resources embedded in this assembly.
		UpArrow.BackgroundImage = Image.FromStream(GetType().Assembly.GetManifestResourceStream("ElleLix.QuickScript.QuickEdit.up.png"));
		UpArrow.Click += UpArrow_Click;
		DownArrow.BackgroundImage = Image.FromStream(GetType().Assembly.GetManifestResourceStream("ElleLix.QuickScript.QuickEdit.down.png"));
		DownArrow.Click += DownArrow_Click;
		OverloadCount.AutoSize = true;
		BackColor = SystemColors.Info;
		BorderStyle = BorderStyle.FixedSingle;
		Cursor = Cursors.Default;
		Font = new Font("Tahoma", 8);
		Controls.Add(OverloadCount);
		Controls.Add(DownArrow);
		Controls.Add(UpArrow);
	}

	public void Initialize(string methodName, IList<string> overloads, int parameterIndex, string helpFilePath, IList<string> xpathNames)
	{
		MethodName = methodName;
		Overloads.Clear();
		XpathNames = xpathNames;
		MemberHelpNodes = null;

		foreach (string str in overloads)
		{
			// An empty string means no parameters; "int a, string b" becomes "int a" and " string
			// b", keeping the leading space.
			Overloads.Add(str == "" ? new string[0] : str.Split(','));
		}

		try
		{
			// When the path does not exist, the same file name is tried in the directory of the
			// assembly that defines int.
			if (!File.Exists(helpFilePath))
			{
				// File not found, replace path and check universal file location.
				var universalPath = Path.GetDirectoryName(typeof(int).Assembly.Location);
				helpFilePath = Path.Combine(universalPath, Path.GetFileName(helpFilePath));
			}
			if (File.Exists(helpFilePath))
			{
				// Only the text before '(' is kept, so a name such as "M:N.T.Foo(System.Int32)"
				// matches every overload "M:N.T.Foo…".
				string searchString = XpathNames[0].Split('(')[0];
				MemberHelpNodes = new List<XmlNode>();
				using (XmlTextReader reader = new XmlTextReader(helpFilePath))
				{
					reader.XmlResolver = null;
					while (reader.Read())
					{
						if (reader.Name == "member")
						{
							string name = reader.GetAttribute("name");
							if ((name != null) && name.StartsWith(searchString))
							{
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								// ReadOuterXml moves the reader past the whole member element, so
								// the loop continues with the next node.
								doc.LoadXml(reader.ReadOuterXml());
								MemberHelpNodes.Add(doc.DocumentElement);
							}
						}
					}
				}
			}
		}
		catch
		{
		}

		CurrentMethodIndex = 0;
		CurrentParameterIndex = parameterIndex;

		UpdateContent();
	}

	public void ShowPreviousMethod()
	{
		// Wraps around: moving back from index 0 selects the last overload.
		if ((--CurrentMethodIndex) < 0)
		{
			CurrentMethodIndex = Overloads.Count - 1;
		}
		UpdateContent();
	}

	public void ShowNextMethod()
	{
		if ((++CurrentMethodIndex) >= Overloads.Count)
		{
			CurrentMethodIndex = 0;
		}
		UpdateContent();
	}
	public void ShowPreviousParameter()
	{
		if (CurrentParameterIndex > 0)
		{
			CurrentParameterIndex--;
		}
		ResizeAndRedraw();
	}

	public void ShowNextParameter()
	{
		if (CurrentParameterIndex < (Overloads[CurrentMethodIndex].Count + 1))
		{
			CurrentParameterIndex++;
		}
		ResizeAndRedraw();
	}

	void UpArrow_Click(object sender, EventArgs e)
	{
		ShowPreviousMethod();
	}

	void DownArrow_Click(object sender, EventArgs e)
	{
		ShowNextMethod();
	}

	void UpdateContent()
	{
		// The first node whose name equals this overload's XPath name wins; an index beyond
		// XpathNames is caught and ignored.
		if (MemberHelpNodes != null)
		{
			try
			{
				string desiredName = XpathNames[CurrentMethodIndex];
				foreach (XmlNode node in MemberHelpNodes)
				{
					if (node.Attributes["name"].InnerText == desiredName)
					{
						MemberHelp = node;
						break;
					}
				}
			}
			catch
			{
			}
		}

		// Arrows and the "n of m" label appear only for several overloads; with one, they are
		// collapsed to zero width at x 0.
		if (Overloads.Count > 1)
		{
			OverloadCount.Text = (CurrentMethodIndex + 1) + " of " + Overloads.Count;
			UpArrow.Top = 4;
			UpArrow.Left = 4;
			UpArrow.Size = new Size(9, 11);
			OverloadCount.Top = 2;
			OverloadCount.Left = UpArrow.Right + 2;
			DownArrow.Top = 4;
			DownArrow.Left = OverloadCount.Right + 2;
			DownArrow.Size = new Size(9, 11);
		}
		else
		{
			var size = new Size(0, 0);
			UpArrow.Left = 0;
			UpArrow.Size = size;
			OverloadCount.Left = 0;
			OverloadCount.Text = "";
			DownArrow.Left = 0;
			DownArrow.Size = size;
		}

		ResizeAndRedraw();
	}

	void ResizeAndRedraw()
	{
		// Draw is called here only to measure and set Width and Height; Invalidate then triggers
		// OnPaint to paint the content.
		using (Graphics g = CreateGraphics())
		{
			Draw(g, true);
		}
		Invalidate();
	}
	/// <summary>
	/// Measures the actual size of a string when it is drawn. This includes the portion
	/// that is clipped off at the beginning of the rect based on the size of the character.
	/// </summary>
	private int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
	{
		StringFormat format = new StringFormat();
		// A 1000 by 1000 box keeps short texts on one line while they are measured.
		RectangleF rect = new RectangleF(0, 0, 1000, 1000);
		CharacterRange[] ranges = { new CharacterRange(0, text.Length) };
		Region[] regions = new Region[1];

		format.SetMeasurableCharacterRanges(ranges);

		regions = graphics.MeasureCharacterRanges(text, font, rect, format);
		rect = regions[0].GetBounds(graphics);

		// The right edge is rounded down after adding one; a right edge of 42.3 gives 43.
		return (int)(rect.Right + 1f);
	}

	private int DrawText(Graphics graphics, string text, Font font, Brush brush, int x, int y)
	{
		graphics.DrawString(text, font, brush, x, y, new StringFormat());
		return MeasureDisplayStringWidth(graphics, text, font);
	}

	/// <summary>Replaces 'see' nodes with their show text, or their cref attribute.</summary>
	static string ReplaceSeeNodes(string text)
	{
		XmlDocument doc = new XmlDocument();
		// The help text is a fragment, so it needs one root element to parse; only direct "see"
		// children are replaced.
		doc.LoadXml("<a>" + text + "</a>");
		XmlNode rootNode = doc.SelectSingleNode("/a");
		foreach (XmlNode seeNode in rootNode.SelectNodes("see"))
		{
			string newtext = seeNode.InnerText.Trim();
			if (newtext.Length == 0)
			{
				newtext = seeNode.Attributes["cref"].InnerText;
				// A cref such as "T:System.String" loses its two-character prefix and becomes
				// "System.String".
				if (newtext.Length > 2 && newtext[1] == ':')
				{
					newtext = newtext.Substring(2);
				}
			}


			rootNode.ReplaceChild(doc.CreateTextNode(newtext), seeNode);
		}
		return doc.InnerText;
	}

	void Draw(Graphics g, bool resize)
	{
		// Do nothing if we don't have any overloads.
		if (Overloads.Count == 0)
		{
			return;
		}

		Font nonBoldFont = Font;
		// Not disposed lest nonBoldFont should equal this.Font.
		using (Font boldFont = new Font("Tahoma", 8, FontStyle.Bold))

		using (Brush fontBrush = new SolidBrush(Color.FromKnownColor(KnownColor.InfoText)))
		{
			int verticalSpace = 16;

			int left = UpArrow.Left;
			// Text starts right of the down arrow; with a single overload the arrow has zero
			// width, so x starts at 2.
			int x = DownArrow.Right + 2;
			int y = 2;
			int maxWidth = x;
			// Lines wrap at the parent's width and restart at UpArrow.Left, 16 pixels lower.
			int maxX = Parent.Width;

			x += DrawText(g, MethodName + "(", nonBoldFont, fontBrush, x, y);
			IList<string> parameterArray;
			int i;
			{
				parameterArray = Overloads[CurrentMethodIndex];
				for (i = 0; i < parameterArray.Count; i++)
				{
					Font fontToUse = (i == CurrentParameterIndex) ? boldFont : nonBoldFont;
					string s = parameterArray[i] + ((i < (parameterArray.Count - 1)) ? "," : "");
					if ((x + MeasureDisplayStringWidth(g, s, fontToUse)) > maxX)
					{
						x = left;
						y += verticalSpace;
					}
					x += DrawText(g, s, fontToUse, fontBrush, x, y);
					maxWidth = System.Math.Max(x, maxWidth);
				}
			}
			x += DrawText(g, ")", nonBoldFont, fontBrush, x, y);
			maxWidth = System.Math.Max(x, maxWidth);

			// The help line is skipped when the current parameter index is past the last
			// parameter.
			if (MemberHelp != null && CurrentParameterIndex < parameterArray.Count)
			{
				try
				{
					// The second space-separated word is taken as the name, so "int count" gives
					// "count"; a text with no space throws and is caught below.
					string parameterName = parameterArray[CurrentParameterIndex].Split(' ')[1];
					XmlNode paramNode = MemberHelp.SelectSingleNode("param[@name='" + parameterName + "']");
					if (paramNode != null)
					{
						string[] words = ReplaceSeeNodes(paramNode.InnerXml).Split(' ');
						x = left;
						y += verticalSpace;
						x += DrawText(g, parameterName + ":  ", boldFont, fontBrush, x, y);
						for (i = 0; i < words.Length; i++)
						{
							string word = words[i] + " ";
							if ((x + MeasureDisplayStringWidth(g, word, nonBoldFont)) > maxX)
							{
								x = left;
								y += verticalSpace;
							}

							x += DrawText(g, word, nonBoldFont, fontBrush, x, y);
							maxWidth = System.Math.Max(x, maxWidth);
						}
					}
				}
				catch
				{
				}
			}

			// Resize the window to how big the content really is.
			if (resize)
			{
				// Width adds 6 pixels of margin to the widest line, and height allows 20 pixels
				// below the last line's top.
				Width = maxWidth + 6;
				Height = y + 20;
			}
		}
	}

	/// <summary>Override that causes the window to be drawn every paint.</summary>
	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		Draw(e.Graphics, false);
	}
}
