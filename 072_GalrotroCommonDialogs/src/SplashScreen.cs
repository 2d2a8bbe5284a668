/*
 * Shows a rounded, borderless product window either modelessly with dragging detached (Show) or as
 * a modal about box (ShowAboutScreen). The constructor builds the designer controls. Refreshing
 * then picks the title and, unless this is the first run, calls SetBrandingLogo, which sets the
 * two logo flags. Those flags steer most layout and painting: text labels move to table column 1
 * when a logo takes column 0, PaintFormBackground picks a red gradient over the stock background
 * image, and OnPaint adds a light band behind a partner logo. SetAbout adds the close box, the
 * about labels and the F11/F12 key handler.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Strings = Galrotro.Resources.Strings;
namespace Galrotro.CommonDialogs
{
	public class SplashScreen : RoundBorderForm
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.TrayApplication);
		/// <summary>
		/// Set by SetBrandingLogo when a partner banner is found; it alone switches on the bottom
		/// band in OnPaint.
		/// </summary>
		private bool hasCoBrandingLogo;
		/// <summary>
		/// Set by SetBrandingLogo when only the dual banner is found, which then replaces the main
		/// logo image.
		/// </summary>
		private bool hasCorporateLogo;
		/// <summary>
		/// Fixed by the constructor; true shows the default display name and the setup message
		/// instead of any branding.
		/// </summary>
		private bool firstRun;
		/// <summary>
		/// Created only by AddCloseButton, so it stays null unless the about layout is set up.
		/// </summary>
		private UserControl closeBox;
		private System.ComponentModel.IContainer components;
		private PictureBox pictureBoxLogo;
		private Label labelTitle;
		private Label labelReleaseVersion;
		private Label labelVersion;
		private Label labelOpenSource;
		private Label labelCopyRight;
		private PictureBox pictureBoxPartnerLogo;
		private TableLayoutPanel tableLayoutPanel1;
		private Label labelFirstRunComfortMessage;
		public SplashScreen(bool firstRun)
		{
			this.InitializeComponent();
			this.firstRun = firstRun;
			base.Icon = QuickstartImages.Quickstart;
			this.pictureBoxLogo.Image = QuickstartImages.Splachscreen_logo;
			// This first Refreshing call must come before the column choice below, because it runs
			// SetBrandingLogo, which sets the logo flags read there.
			this.Refreshing();
			// Only major and minor are shown: a build version 4.2.x gives "4.2", so the label
			// reads the Release string followed by "4.2".
			string p = EnvironmentData.GetInstance().Product.BuildVersion.Major + "." + EnvironmentData.GetInstance().Product.BuildVersion.Minor;
			this.labelVersion.Text = string.Format("{0} {1}", Strings.Release, p);
			// Cleared here and filled only by SetAbout, so the modeless window shows no release
			// line.
			this.labelReleaseVersion.Text = string.Empty;
			this.labelFirstRunComfortMessage.Visible = false;
			this.labelFirstRunComfortMessage.Text = Strings.FirstRunComfortMessage;
			// Column 0 holds the logo, which spans three rows once a branding image is found, so
			// the text goes to column 1 beside it.
			int columnIndex = 0;
			if (this.hasCorporateLogo || this.hasCoBrandingLogo)
			{
				columnIndex = 1;
			}
			this.tableLayoutPanel1.Controls.Add(this.labelTitle, columnIndex, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelVersion, columnIndex, 3);
			base.DrawBorder = false;
			base.BorderPrimitive.RoundEdges = RoundEdgeLocation.TopLeft | RoundEdgeLocation.TopRight;
			this.Refreshing();
		}
		/// <summary>
		/// Drag behaviour is detached only on this modeless path; the about path through
		/// ShowAboutScreen keeps it.
		/// </summary>
		public void Show()
		{
			base.DragBehaviour.Detach();
			base.Show();
		}
		/// <summary>
		/// Blocks until the dialog closes and then disposes the form, so the instance cannot be
		/// shown again after this returns.
		/// </summary>
		public void ShowAboutScreen(Form parent, string product, string releaseVersion, string copyRight)
		{
			this.SetAbout(product, releaseVersion, copyRight);
			base.ShowDialog(parent);
			base.Dispose();
		}
		/// <summary>
		/// Unpacks the model and hands off to the private overload, which does all the layout work.
		/// </summary>
		public void SetAbout(IAboutModel aboutModel)
		{
			string productName = aboutModel.ProductName;
			string version = aboutModel.Version;
			string copyRight = this.TrimCopyright(aboutModel.Copyright);
			this.SetAbout(productName, version, copyRight);
		}
		private void SetAbout(string product, string releaseVersion, string copyRight)
		{
			this.AddCloseButton();
			int columnIndex = 0;
			if (this.hasCorporateLogo || this.hasCoBrandingLogo)
			{
				columnIndex = 1;
			}
			this.tableLayoutPanel1.Controls.Add(this.labelReleaseVersion, columnIndex, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelOpenSource, columnIndex, 3);
			string @string = StringsResolverProxy.GetString(Strings.OpenSourceLicenseInformation);
			// A null or empty resolved string keeps the label's designer text.
			if (!string.IsNullOrEmpty(@string))
			{
				this.labelOpenSource.Text = @string;
			}
			// These handlers make the label act as a link: hand cursor while hovering, and a click
			// opens the license page.
			this.labelOpenSource.Click += new EventHandler(this.labelOpenSource_Click);
			this.labelOpenSource.MouseEnter += new EventHandler(this.labelOpenSource_MouseEnter);
			this.labelOpenSource.MouseLeave += new EventHandler(this.labelOpenSource_MouseLeave);
			this.tableLayoutPanel1.Controls.Add(this.labelCopyRight, columnIndex, 5);
			this.labelTitle.Text = product;
			this.labelReleaseVersion.Text = releaseVersion;
			this.labelVersion.Visible = false;
			this.labelCopyRight.Text = this.TrimCopyright(copyRight);
			// The F11 and F12 diagnostics are wired only here, so they work in the about box and
			// not in the modeless window.
			base.KeyDown += new KeyEventHandler(this.On_KeyDown);
		}
		private void labelOpenSource_MouseEnter(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Hand;
		}
		private void labelOpenSource_MouseLeave(object sender, EventArgs e)
		{
			this.Cursor = Cursors.Default;
		}
		/// <summary>
		/// Tries the in-app browser command resolved by name first; any failure there falls back to
		/// Process.Start. If that also fails, or building the path fails, the error is only logged.
		/// </summary>
		private void labelOpenSource_Click(object sender, EventArgs e)
		{
			try
			{
				// The setup directory is joined directly to "bin\\...", so it must end in a
				// separator for the path to hold.
				string url = "file://" + ((FileSystemData)EnvironmentData.GetInstance().FileSystem).SetupDirectory + "bin\\OpenSourceLicensingInformation.html";
				try
				{
					ICommand command = ObjectFactory.GetObject<ICommand>("OpenInAppBrowserCommand");
					command.Execute(new object[]
					{
						url
					});
				}
				catch (Exception)
				{
					System.Diagnostics.Process.Start(url);
				}
			}
			catch (Exception ex)
			{
				SplashScreen.logger.Log(System.Diagnostics.TraceLevel.Error, ex, "labelOpenSource_Click");
			}
		}
		private string TrimCopyright(string longCopyRight)
		{
			string[] array = longCopyRight.Split(new char[]
			{
				'.'
			});
			string text = string.Empty;
			if (array.Length > 1)
			{
				text = array[0];
			}
			else
			{
				text = longCopyRight;
			}
			return text.Replace("Copyright ", "");
		}
        /// <summary>
        /// Prefers the partner banner: it goes to the bottom-right partner box and the stock logo
        /// stays in column 0. Only when it is absent is the dual banner tried, and that replaces
        /// the stock logo image. With neither, both flags stay false and pictureBoxLogo is not
        /// placed in the table here.
        /// </summary>
        private void SetBrandingLogo()
        {
            var corporateLogo = GuiElements.BrandingBannerForQuickStart;
            if (corporateLogo != null)
            {
                pictureBoxPartnerLogo.Image = corporateLogo;
                // The image must be set before PositionPartnerLogo, which reads its size.
                this.PositionPartnerLogo();
                this.tableLayoutPanel1.SetRowSpan(pictureBoxLogo, 3);
                this.tableLayoutPanel1.Controls.Add(pictureBoxLogo, 0, 0);
                pictureBoxLogo.Image = QuickstartImages.Splachscreen_logo;
                hasCoBrandingLogo = true;
                return;
            }

            Image dualLogo = GuiElements.DualBrandingBannerForQuickStart;

            if (dualLogo != null)
            {
                this.tableLayoutPanel1.SetRowSpan(pictureBoxLogo, 3);
                this.tableLayoutPanel1.Controls.Add(pictureBoxLogo, 0, 0);
                pictureBoxLogo.Image = dualLogo;
                hasCorporateLogo = true;
            }
        }
		private void AddCloseButton()
		{
			// A 17 by 17 box flush with the top-right corner, placed from the form width at the
			// time this runs.
			this.closeBox = new UserControl
			{
				TabStop = false,
				Size = new Size(17, 17),
				Margin = new Padding(0),
				Location = new Point(base.Width - 17, 0)
			};
			this.closeBox.Click += new EventHandler(this.OnClose);
			// HoveringBehavior swaps among the normal, pressed and hover close-button images.
			new HoveringBehavior
			{
				Appearance = new ControlAppearance
				{
					Image = Galrotro.Resources.Images.close_button
				},
				ClickedAppearance = new ControlAppearance
				{
					Image = Galrotro.Resources.Images.close_button_clicking
				},
				HotTrackedAppearance = new ControlAppearance
				{
					Image = Galrotro.Resources.Images.close_button_hovering
				}
			}.Attach(this.closeBox);
			base.Controls.Add(this.closeBox);
		}

        private void Refreshing()
        {
            // The message width is three fifths of the width left after the table's left offset is
            // taken from both sides. With Width 480 and Left 43, (480 - 86) * 3 / 5 = 236 after
            // integer division.
            int width = base.Width - this.tableLayoutPanel1.Left * 2;
            width = width * 3 / 5;
            // A height of 0 leaves the height unbounded, so the auto-sized label wraps at that
            // width and grows downward.
            this.labelFirstRunComfortMessage.MaximumSize = new Size(width, 0);
            this.labelFirstRunComfortMessage.GetPreferredSize(this.labelFirstRunComfortMessage.MaximumSize);
            // The message starts at the vertical middle of the form, in line with the table's left
            // edge.
            this.labelFirstRunComfortMessage.Location = new Point(this.tableLayoutPanel1.Left, base.Height / 2);
            this.labelTitle.Visible = true;
            string text;
            if (this.firstRun)
            {
                text = CommonStrings.DefaultDisplayNameMainApplication;
                base.Text = text;
                this.labelFirstRunComfortMessage.Visible = true;
            }
            else
            {
                text = OpcoSettings.Profile.DisplayNames.ApplicationName;
                base.Text = text;
                this.SetBrandingLogo();
            }
            // 9 is the length of "Galrotro " with its space, so "Galrotro Connect" shows as
            // "Connect". The window caption keeps the full name.
            if (text.StartsWith("Galrotro ", StringComparison.Ordinal))
            {
                text = text.Substring(9);
            }
            this.labelTitle.Text = text;
        }

		private void OnClose(object sender, EventArgs e)
		{
			base.Close();
		}
		/// <summary>
		/// Any logo flag gives a horizontal gradient from the brand red to a darker red; otherwise
		/// the stock background image is stretched over the client area. Errors are logged, so a
		/// paint failure goes no further.
		/// </summary>
		protected override void PaintFormBackground(Graphics graphics)
		{
			try
			{
				if (this.hasCorporateLogo || this.hasCoBrandingLogo)
				{
					Color darkRed = Color.FromArgb(139, 3, 3);
					LinearGradientBrush linearGradientBrush = new LinearGradientBrush(base.ClientRectangle, Galrotro.View.Shared.Appearance.GalrotroRed, darkRed, LinearGradientMode.Horizontal);
					graphics.FillRectangle(linearGradientBrush, base.ClientRectangle);
					linearGradientBrush.Dispose();
				}
				else
				{
					graphics.DrawImage(Galrotro.Resources.Images.MISALIA_Splash_Back, base.ClientRectangle);
				}
			}
			catch (Exception ex)
			{
				SplashScreen.logger.Log(System.Diagnostics.TraceLevel.Error, ex, "PaintFormBackground(graphics)");
			}
		}
		/// <summary>
		/// Only with a partner banner does a vertical gradient from light grey to white fill the
		/// bottom 82 pixels, behind the partner logo.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!this.hasCoBrandingLogo)
			{
				return;
			}
			Color startColor = Color.FromArgb(223, 223, 223);
			Rectangle rect = new Rectangle(0, base.Height - 82, base.Width, 82);
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, startColor, Color.White, LinearGradientMode.Vertical);
			e.Graphics.FillRectangle(linearGradientBrush, rect);
			linearGradientBrush.Dispose();
		}
		/// <summary>
		/// Places the partner image 10 pixels from the right and bottom edges. A 120 by 40 image on
		/// a 480 by 284 form lands at (350, 234), and any image up to 72 pixels tall stays inside
		/// the 82-pixel band from OnPaint.
		/// </summary>
		private void PositionPartnerLogo()
		{
			Image image = this.pictureBoxPartnerLogo.Image;
			Point location = new Point(base.Width - image.Width - 10, base.Height - image.Height - 10);
			this.pictureBoxPartnerLogo.Location = location;
		}
		/// <summary>
		/// F12 runs ShowEasterEgg. F11 writes application information and environment data to the
		/// trace and logs the result of FlushMemory, with any error written to the same tracer.
		/// Other keys do nothing.
		/// </summary>
		private void On_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F12)
			{
				this.ShowEasterEgg();
				return;
			}
            if (e.KeyCode == Keys.F11)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        tracer.WriteTraceLine(Diagnostic.ApplicationInformation(false), new object[0]);
                        Diagnostic.WriteEnvironmentData();
                        Diagnostic.Logger.Log(System.Diagnostics.TraceLevel.Info, OsSpecific.FlushMemory());
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                    }
                }
                return;
            }
		}
		private void pictureBox_DoubleClick(object sender, EventArgs e)
		{
			this.ShowEasterEgg();
		}
		/// <summary>
		/// Starts the process at the MisaliaDebugApplication path and traces performance data. A
		/// failure goes to the tracer, which is disposed in every case.
		/// </summary>
		private void ShowEasterEgg()
		{
			Tracer tracer = new Tracer();
			try
			{
				QualaliaProcess qualaliaProcess = new QualaliaProcess(EnvironmentData.GetInstance().FileSystem.MisaliaDebugApplication);
				qualaliaProcess.Start();
				tracer.WriteTraceLine(OsSpecific.GetPerformanceData(false), new object[0]);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}
		/// <summary>
		/// Releases the designer component container only on explicit disposal, not from the
		/// finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The client area is 480 by 284 with the table at (43, 41). The partner logo and the
		/// first-run message sit outside the table and are positioned in code, and most designer
		/// texts are replaced at runtime.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelReleaseVersion = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelOpenSource = new System.Windows.Forms.Label();
			this.labelCopyRight = new System.Windows.Forms.Label();
			this.pictureBoxPartnerLogo = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.labelFirstRunComfortMessage = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBoxLogo
			// 
			this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxLogo.Location = new System.Drawing.Point(3, 3);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(100, 50);
			this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.BackColor = System.Drawing.Color.Transparent;
			this.labelTitle.Font = new System.Drawing.Font("Galrotro Rg", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.labelTitle.ForeColor = System.Drawing.Color.White;
			this.labelTitle.Location = new System.Drawing.Point(3, 0);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(153, 23);
			this.labelTitle.TabIndex = 2;
			this.labelTitle.Text = "Mobile Broadband";
			// 
			// labelReleaseVersion
			// 
			this.labelReleaseVersion.AutoSize = true;
			this.labelReleaseVersion.BackColor = System.Drawing.Color.Transparent;
			this.labelReleaseVersion.Font = new System.Drawing.Font("Galrotro Rg", 9.75F);
			this.labelReleaseVersion.ForeColor = System.Drawing.Color.White;
			this.labelReleaseVersion.Location = new System.Drawing.Point(3, 23);
			this.labelReleaseVersion.Name = "labelReleaseVersion";
			this.labelReleaseVersion.Size = new System.Drawing.Size(116, 20);
			this.labelReleaseVersion.TabIndex = 3;
			this.labelReleaseVersion.Text = "With QuickStart";
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.BackColor = System.Drawing.Color.Transparent;
			this.labelVersion.Font = new System.Drawing.Font("Galrotro Rg", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.labelVersion.ForeColor = System.Drawing.Color.White;
			this.labelVersion.Location = new System.Drawing.Point(3, 89);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(64, 16);
			this.labelVersion.TabIndex = 4;
			this.labelVersion.Text = "Version 1.0";
			// 
			// labelOpenSource
			// 
			this.labelOpenSource.AutoSize = true;
			this.labelOpenSource.BackColor = System.Drawing.Color.Transparent;
			this.labelOpenSource.Font = new System.Drawing.Font("Galrotro Rg", 9.75F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, 0);
			this.labelOpenSource.ForeColor = System.Drawing.Color.White;
			this.labelOpenSource.Location = new System.Drawing.Point(109, 43);
			this.labelOpenSource.Name = "labelOpenSource";
			this.labelOpenSource.Size = new System.Drawing.Size(64, 16);
			this.labelOpenSource.TabIndex = 5;
			this.labelOpenSource.Text = "Open-Source License Information";
			// 
			// labelCopyRight
			// 
			this.labelCopyRight.AutoSize = true;
			this.labelCopyRight.BackColor = System.Drawing.Color.Transparent;
			this.labelCopyRight.Font = new System.Drawing.Font("Galrotro Rg", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.labelCopyRight.ForeColor = System.Drawing.Color.White;
			this.labelCopyRight.Location = new System.Drawing.Point(109, 43);
			this.labelCopyRight.Name = "labelCopyRight";
			this.labelCopyRight.Size = new System.Drawing.Size(64, 16);
			this.labelCopyRight.TabIndex = 6;
			this.labelCopyRight.Text = "Developed by";
			// 
			// pictureBoxPartnerLogo
			// 
			this.pictureBoxPartnerLogo.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxPartnerLogo.Location = new System.Drawing.Point(368, 222);
			this.pictureBoxPartnerLogo.Name = "pictureBoxPartnerLogo";
			this.pictureBoxPartnerLogo.Size = new System.Drawing.Size(100, 50);
			this.pictureBoxPartnerLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBoxPartnerLogo.TabIndex = 7;
			this.pictureBoxPartnerLogo.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Location = new System.Drawing.Point(43, 41);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(0, 30);
			this.tableLayoutPanel1.TabIndex = 8;
			// 
			// labelFirstRunComfortMessage
			// 
			this.labelFirstRunComfortMessage.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.labelFirstRunComfortMessage.AutoSize = true;
			this.labelFirstRunComfortMessage.BackColor = System.Drawing.Color.Transparent;
			this.labelFirstRunComfortMessage.Font = new System.Drawing.Font("Galrotro Rg", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.labelFirstRunComfortMessage.ForeColor = System.Drawing.Color.White;
			this.labelFirstRunComfortMessage.Location = new System.Drawing.Point(40, 157);
			this.labelFirstRunComfortMessage.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
			this.labelFirstRunComfortMessage.Name = "labelFirstRunComfortMessage";
			this.labelFirstRunComfortMessage.Size = new System.Drawing.Size(344, 32);
			this.labelFirstRunComfortMessage.TabIndex = 14;
			this.labelFirstRunComfortMessage.Text = "Please wait a few moments while the application is set up.\r\nSetup happens once to" +
    " optimise the application for your computer.";
			this.labelFirstRunComfortMessage.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.labelFirstRunComfortMessage.Visible = false;
			// 
			// SplashScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.ClientSize = new System.Drawing.Size(480, 284);
			this.ControlBox = false;
			this.Controls.Add(this.labelFirstRunComfortMessage);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.pictureBoxPartnerLogo);
			this.DoubleBuffered = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
