/*
 * Shows a borderless, topmost, round-cornered form as a notification balloon anchored to the
 * bottom-right corner of the primary screen's working area. ShowMessage stores the title and
 * message, then either updates the visible controls in place or positions the form and shows it.
 * Each time the form becomes visible, OnVisibleChanged copies the stored Message and Title into
 * the controls; each time it hides, BalloonClosed is raised. A click on the form, icon, label or
 * text raises BalloonClicked and hides it, and ShowDelay arms a timer that hides it later. Both
 * show methods do nothing unless ActivateBalloon is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Taskbar
{
	internal class BalloonView : Form, IBalloonView
	{
		public event Action BalloonClosed;
		public event Action BalloonClicked;

		private IContainer components;
		private PictureBox balloonIcon;
		private Label balloonLabel;
		private Button balloonButton;
		private TextBox balloonText;
		private Timer delayTimer;

		#region Initialization
		/// <summary>
		/// Builds a GDI region with rounded corners; OnSizeChanged uses it with a 20-pixel ellipse
		/// so the form's outline matches its current size.
		/// </summary>
		[DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
		private static extern IntPtr CreateRoundRectRgn
		(
			int nLeftRect,
			int nTopRect,
			int nRightRect,
			int nBottomRect,
			int nWidthEllipse,
			int nHeightEllipse
		);

		/// <summary>
		/// Chains to the parameterless constructor first, so balloonIcon exists before SetIcon
		/// touches it; a null icon leaves the picture box as the designer set it.
		/// </summary>
		internal BalloonView(Icon icon) : this()
		{
			if (icon != null)
				this.SetIcon(icon);
		}

		internal BalloonView()
		{
			InitializeComponent();
			this.VisibleChanged += new EventHandler(OnVisibleChanged);
		}
		#endregion

		#region IBalloonView Implementation
		public bool ActivateBalloon { get; set; }
		/// <summary>
		/// Inverse of Visible: setting Dismiss to true hides the form, which goes through
		/// OnVisibleChanged and raises BalloonClosed.
		/// </summary>
		public bool Dismiss
		{
			get { return !this.Visible; }
			set { this.Visible = !value; }
		}
		public string Message { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// Tooltip shares storage with Message, so setting either changes the text shown the next
		/// time the balloon appears.
		/// </summary>
		public string Tooltip
		{
			get { return this.Message; }
			set { this.Message = value; }
		}
		public ContextMenuStrip ContextMenuItems
		{
			get { return this.ContextMenuStrip;	}
			set	{ this.ContextMenuStrip = value; }
		}
		
		public void SetIcon(Icon icon)
		{
			if (icon == null)
			{
				balloonIcon.Visible = false;
				return;
			}
			// Converts to a bitmap and hands it to the Image overload, which keeps it and disposes
			// it when it is later replaced.
			SetIcon(icon.ToBitmap());
		}
		public void SetIcon(Image image)
		{
			if (image == null)
			{
				balloonIcon.Visible = false;
				return;
			}
			// Dispose Balloon Image. In this case, we know it is safe to do so.
            if (balloonIcon.Image != null)
                balloonIcon.Image.Dispose();
			balloonIcon.Image = image;
			this.balloonIcon.Visible = true;
		}
		public void ShowMessage(string title, string msg, Icon icon)
		{
			if (!ActivateBalloon)
				return;
			this.Title = title;
			this.Message = msg;
			// OnVisibleChanged does not fire for an already visible form, so the controls are
			// refreshed here before resizing.
			if (this.Visible)
			{
				this.balloonText.Text = msg;
				this.balloonLabel.Text = title;
				CalcluatePostionAndSize();
			}else
			{
				// Position and height are settled before Show, so the form appears in its final
				// place; Show then fills the controls through OnVisibleChanged.
				CalcluatePostionAndSize();
				this.Show();
			}
		}
		public void ShowDelay(int delayTime)
		{
			if (!ActivateBalloon)
				return;
			// The timer is made once; later calls only change the interval and re-enable it, which
			// restarts the countdown.
			if (delayTimer == null)
			{
				delayTimer = new Timer();
				delayTimer.Tick += new EventHandler(OnDelayTimer);
			}
			delayTimer.Interval = delayTime;
			delayTimer.Enabled = true;
			// Passes a null title and the stored Message, so the balloon repeats the last message
			// text.
			this.ShowMessage(null, this.Message, this.Icon);
		}
		#endregion

		public void CalcluatePostionAndSize()
		{
			// Calculate how many rows the message will spread.
			int rows = 1;

			for (int i = this.Message.IndexOf('\r'); -1 != i; i = this.Message.IndexOf('\r', i + 1))
				rows++;

			// WorkingArea excludes the taskbar, so anchoring to its Bottom and Right puts the
			// balloon in the corner just clear of the taskbar.
			Rectangle rect = Screen.PrimaryScreen.WorkingArea; // get rect of tray.

			// calc the corner of the balloon form
			this.Top = rect.Bottom - this.Height;
			this.Left = rect.Right - this.Width;


			using (Graphics g = Graphics.FromHwnd(Handle))
			{
				// Measures the message wrapped at the text box width to find the height it needs.
				SizeF size = g.MeasureString(Message, balloonText.Font, balloonText.Width);

				// Adds one font line of slack: measured 52, box 43, font 13 gives diff 22, so the
				// form moves up 22 and grows 22, keeping its bottom edge in place; a negative diff
				// shrinks it.
				int diff = (int) size.Height - balloonText.Height + balloonText.Font.Height;

				if (diff != 0)
				{
					Top -= diff;
					Height += diff;
					balloonText.Height += diff;
				}
			}
		}
		

		/// <summary>
		/// Rebuilds the rounded region from the current Width and Height on every resize, so the
		/// corners follow the growth made by CalcluatePostionAndSize.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// Initializes an unmanaged round rect handle.
			this.Region = Region.FromHrgn
			(
				BalloonView.CreateRoundRectRgn
				(
					0,
					0,
					Width,
					Height,
					20,
					20
				)
			);
		}

		#region UI Events
		protected void OnBalloonClosed()
		{
			if (BalloonClosed != null)
				BalloonClosed();
		}
		/// <summary>
		/// Every way of hiding (close button, click, timer, Dismiss) arrives here, so BalloonClosed
		/// is raised from this single place.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
			{
				// no full highlight
				this.balloonText.Text = Message;
				balloonText.Select(0, 0);
				this.balloonLabel.Text = Title;
			}
			else
				OnBalloonClosed();
		}
		/// <summary>
		/// The event arguments are not read, which lets OnCloseClicked pass null; listeners are
		/// notified before the form hides.
		/// </summary>
		private void OnMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (BalloonClicked != null)
				BalloonClicked();
			this.Hide();
		}
		private void OnCloseClicked(object sender, EventArgs e) { this.OnMouseClick(sender, null);}
		/// <summary>
		/// Disables the timer before hiding, so each ShowDelay hides the balloon at most once; any
		/// exception while hiding is swallowed.
		/// </summary>
		private void OnDelayTimer(object sender, EventArgs e)
		{
			try
			{
				delayTimer.Enabled = false;
				this.Hide();
			}
			catch(System.Exception)
			{
			}
		}
		#endregion

		#region Resource Cleanup
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Lays out the controls at fixed positions in a 361 by 101 client area with the text box
		/// coloured like the form; all controls except the close button send mouse clicks to
		/// OnMouseClick.
		/// </summary>
		private void InitializeComponent()
		{
			balloonIcon = new PictureBox();
			((ISupportInitialize) (balloonIcon)).BeginInit();
			SuspendLayout();
			balloonIcon.Location = new Point(286, 6);
			balloonIcon.Name = "balloonIcon";
			balloonIcon.Size = new Size(32, 32);
			balloonIcon.TabIndex = 0;
			balloonIcon.TabStop = false;
			balloonIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(OnMouseClick);

			balloonLabel = new Label();
			balloonLabel.AutoSize = true;
			balloonLabel.Location = new Point(22, 11);
			balloonLabel.Name = "balloonLabel";
			balloonLabel.Size = new Size(35, 13);
			balloonLabel.Text = "label1";
			balloonLabel.TabIndex = 1;
			balloonLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(OnMouseClick);

			balloonButton = new Button();
			balloonButton.Location = new Point (324, 11);
			balloonButton.Name = "balloonButton";
			balloonButton.Size = new Size (18, 18);
			balloonButton.TabIndex = 0;
			balloonButton.UseVisualStyleBackColor = true;
			balloonButton.Click += new EventHandler(OnCloseClicked);

			balloonText = new TextBox();
			balloonText.BackColor = Color.FromArgb(255, 255, 225);
			balloonText.BorderStyle = BorderStyle.None;
			balloonText.Location = new Point(25, 44);
			balloonText.Multiline = true;
			balloonText.Name = "balloonText";
			balloonText.ReadOnly = true;
			balloonText.Size = new Size(317, 43);
			balloonText.TabIndex = 2;
			balloonText.MouseClick += new System.Windows.Forms.MouseEventHandler(OnMouseClick);

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.FromArgb(255, 255, 225);
			ClientSize = new Size(361, 101);
			this.Controls.Add(balloonText);
			this.Controls.Add(balloonButton);
			this.Controls.Add(balloonLabel);
			this.Controls.Add(balloonIcon);
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BalloonView";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			StartPosition = FormStartPosition.Manual;
			Text = String.Empty;
			TopMost = true;
			MouseClick += new System.Windows.Forms.MouseEventHandler(OnMouseClick);
			((ISupportInitialize) (balloonIcon)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
