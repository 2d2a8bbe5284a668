/*
 * A square toggle button drawn on a rounded border control and scaled to the display. Its look
 * comes from one of three appearances, chosen with checked first, then hover, then normal. That
 * appearance sets the border colour whenever the state changes and the rounded background fill on
 * each paint. A left click only ever checks the button, so unchecking must come from code setting
 * Checked. CheckedChanged fires only when the value changes to true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Infragistics.Win;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
	public class StateButton : RoundedBorderControl
	{
		// Fields
		private bool @checked;
		private bool isMouseHovered;
		private readonly IDisplayResolution displayResolutionProvider;

		public StateButton(IDisplayResolution displayResolutionProvider)
		{
			this.displayResolutionProvider = displayResolutionProvider;
			// InitializeComponent reads displayResolutionProvider and creates the appearances that
			// ApplyAppearance selects from, so the field assignment and this call must come first.
			InitializeComponent();
			ApplyAppearance();
		}
		
		[Browsable(true), RefreshProperties(RefreshProperties.Repaint), Category("Appearance")]
		public Infragistics.Win.Appearance NormalAppearance { get; private set; }
		
		[Browsable(true), RefreshProperties(RefreshProperties.Repaint), Category("Appearance")]
		public Infragistics.Win.Appearance CheckedAppearance { get; private set; }
		
		[Browsable(true), RefreshProperties(RefreshProperties.Repaint), Category("Appearance")]
		public Infragistics.Win.Appearance HotTrackedAppearance { get; private set; }

		[Browsable(true), RefreshProperties(RefreshProperties.Repaint), Category("Data")]
		public bool Checked
		{
			get
			{
				return @checked;
			}
			set
			{
				if (@checked == value)
				{
					return;
				}

				@checked = value;

				if (@checked)
				{
					OnCheckedChanged(EventArgs.Empty);
				}

				ApplyAppearance();
			}
		}

		public event EventHandler CheckedChanged;

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			isMouseHovered = true;
			ApplyAppearance();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			isMouseHovered = false;
			ApplyAppearance();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			
			Checked = true;
		}

		/// <summary>
		/// Creates the three appearances and sizes the control. Both sides use the height scale
		/// factor, which keeps the button square: a factor of 1.5 gives 25 × 1.5 = 37.5, truncated
		/// to 37 × 37 pixels.
		/// </summary>
		void InitializeComponent()
		{
			this.SuspendLayout();
			
			NormalAppearance
				= new Infragistics.Win.Appearance
				{
					BackColor = Color.Transparent,
					BorderColor = Color.Transparent,
				};

			CheckedAppearance
				= new Infragistics.Win.Appearance
				{
					BackColor = Appearance.RibbonItemColor,
					BorderColor = Appearance.BorderColorDark,
				};

			HotTrackedAppearance
				= new Infragistics.Win.Appearance
				{
					BackColor = Appearance.RibbonItemColor,
					BorderColor = Color.Transparent,
				};

			var width = (int)(25f * displayResolutionProvider.GuiScaleFactor.Height);
			var height = (int) (25f * displayResolutionProvider.GuiScaleFactor.Height);

			this.Size = new Size(width, height);

			this.ResumeLayout(true);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);

			var appearance = SelectAppearance();
			GraphicsPath path = CreateRoundedRectangle(DrawingRectangle);
			if (path != null)
			{
				using (var brush = new SolidBrush(appearance.BackColor))
				{
					e.Graphics.FillPath(brush, path);
				}
				path.Dispose();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var layout = new StringLayout(e.Graphics);
			layout.DrawString(Text, Font, ForeColor, ClientRectangle, ContentAlignment.MiddleCenter);
		}

		void ApplyAppearance()
		{
			Infragistics.Win.Appearance app = SelectAppearance();

			// Only the border colour is pushed to the base control here; the background colour is
			// read from the selected appearance in OnPaintBackground.
			BorderColor = app.BorderColor;
		}

		Infragistics.Win.Appearance SelectAppearance()
		{
			return Checked ? CheckedAppearance : (isMouseHovered ? HotTrackedAppearance : NormalAppearance );
		}

		void OnCheckedChanged(EventArgs e)
		{
			var handler = CheckedChanged;
			if (handler != null) handler(this, e);
		}
	}
}
