/*
 * Lays out radio buttons inside a container so they share its area in equal slices, stacked top to
 * bottom or side by side. Buttons come in through AddButton, which also gives them the panel's
 * current flat style. Changing FlatStyle later pushes the new value to every child. Changing
 * LayoutStyle triggers a relayout, in which OnLayout picks the horizontal or the vertical pass.
 */
using System;
using System.Windows.Forms ;
using System .Drawing;
using System.Collections;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{

	internal class aaRadioPanel : System.Windows.Forms.ContainerControl
	{
		#region Private Data Members

		private aaLayoutStyle m_layout = aaLayoutStyle.Vertical;
        private  System.Windows.Forms.FlatStyle m_flatStyle = System.Windows.Forms.FlatStyle.Standard;

		#endregion

		#region Constructors


		internal aaRadioPanel()
		{
		}
		#endregion

		#region Public Interface



		internal  aaLayoutStyle  LayoutStyle
		{
			get
			{
				return m_layout;
			}
			set
			{
				if (m_layout != value) 
				{
					m_layout = value;
					// Relayout happens only on an actual change, so setting the same style again
					// causes no layout pass.
					this.PerformLayout();
				}
			}
		}

        public FlatStyle FlatStyle
        {
            get
            {
                return m_flatStyle;
            }
            set
            {
                if (m_flatStyle != value)
                {
                    m_flatStyle = value;

                    // The foreach casts each child to ButtonBase, so the panel expects to hold
                    // only buttons.
                    foreach (ButtonBase ctrl in this.Controls)
                    {
                        ctrl.FlatStyle = m_flatStyle;
                    }
                }
            }
        }
		#endregion

		#region Public Overrides
		protected override void OnLayout(LayoutEventArgs levent)
		{
			if (m_layout == aaLayoutStyle.Horizontal)
			{
                LayoutHorizontal();
			}
            else {
                LayoutVertical();
            }
		}
		#endregion

		#region Protected Methods

		internal void AddButton(System.Windows.Forms.RadioButton btn)
		{
			this.Controls.Add (btn);
			btn.FlatStyle = m_flatStyle;
		}
		#endregion

		#region Private Methods

		private void LayoutHorizontal()
		{
			// Returning on an empty panel avoids dividing by zero below.
			if (this.Controls.Count == 0)
			{
				return;
			}

			ArrayList arControls = new ArrayList (this.Controls);

			// This is integer division. For example, a width of 100 with 3 buttons gives slots 33
			// wide at x 0, 33 and 66, and the last pixel stays empty.
			Size size = new Size (this.Width/this.Controls.Count, this.Height);

			int iXPos = 0;
			foreach (Control ctrl in arControls)
			{
				ctrl.Bounds = new Rectangle (new Point (iXPos, 0), size );
				iXPos += size.Width;
			} // for
		}

		private void LayoutVertical()
		{
			if (this.Controls.Count == 0)
			{
				return;
			}

			ArrayList arControls = new ArrayList (this.Controls);

			// The same slicing runs along the height. The child count is nonzero here.
			Size size = new Size (this.Width, this.Height/this.Controls.Count);
			
			int iYPos = 0;

			foreach (Control ctrl in arControls)
			{
				ctrl.Bounds = new Rectangle (new Point (0, iYPos), size );
				iYPos += size.Height;
			} // for
		}
		#endregion

	} // class aaRadioPanel 
}
