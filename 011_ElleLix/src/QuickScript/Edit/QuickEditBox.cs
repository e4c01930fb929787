/*
 * Gives a multiline text box whose native window is created with the Scintilla window class, so
 * editing is done by that control. It creates a QuickSenseMonitor for itself when the control is
 * created and disposes it in Dispose. It also carries public settings and callbacks used
 * elsewhere, with GetShapeInfoXml returning "<a/>" by default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElleLix.Scripting;

namespace ElleLix.QuickScript.Edit
{
	public class QuickEditBox : TextBox, IDisposable
	{
		public string GalaxyName;
		public string LibraryPath;
		public string RepositoryPath;
		public bool IsDeclarations;
		public IReferenceManager ReferenceManager;
		public delegate string GetStringFunc();
		public List<string> GraphicAssemblyLocations;
		public GetStringFunc GetShapeInfoXml;
		QuickSenseMonitor QuickSenseMonitor;

		protected virtual void OnSelectionChanged(EventArgs e) { }
		internal void FireSelectionChanged() { OnSelectionChanged(new EventArgs()); }

		string GetShapeInfoXmlDefault()
		{
			return "<a/>";
		}

		public QuickEditBox()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Both;
			BorderStyle = BorderStyle.None;
			Declarations = new Label();
			GetShapeInfoXml = GetShapeInfoXmlDefault;
		}
		///<summary>call this when the control is removed</summary>
		public new void Dispose()
		{
			if (QuickSenseMonitor != null)
			{
				QuickSenseMonitor.Dispose();
				QuickSenseMonitor = null;
			}
			base.Dispose();
		}
		Control _Declarations;
		public Control Declarations
		{
			get { return _Declarations; }
			set
			{
				// Assigning the box itself as its own Declarations sets IsDeclarations and stores
				// a new Label in its place.
				IsDeclarations = this == value;
				_Declarations = IsDeclarations ? new Label() : value;
			}
		}
		double _ZoomFactor;
		public double ZoomFactor
		{
			get { return _ZoomFactor; }
			set
			{
				var scintilla = new Scintilla(Handle);
				// Each assignment zooms one step, in if the new value is larger and otherwise out,
				// whatever the difference, and an equal value also zooms out.
				if (_ZoomFactor < value)
				{
					scintilla.ZoomIn();
				}
				else
				{
					scintilla.ZoomOut();
				}
				_ZoomFactor = value;
			}
		}
		protected override CreateParams CreateParams
		{
			get
			{
				var result = base.CreateParams;
				result.ClassName = Scintilla.ClassName;
				return result;
			}
		}
		protected override void OnCreateControl()
		{
			QuickSenseMonitor = new QuickSenseMonitor(this);
			base.OnCreateControl();
		}
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Returning false stops the form from treating any key as a dialog key, so the editor
			// itself receives keys such as Tab and Enter.
			return false;
		}
	}
}
