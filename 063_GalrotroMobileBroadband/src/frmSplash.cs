/*
 * Shows a borderless splash window while the application starts, with branding images, a version
 * label and a wait animation. The constructor places images and labels, starts a five-second timer
 * and calls Refreshing. Refreshing applies profile names and branding on any start except the
 * first run, and shows a first-run message otherwise. The timer's tick hides that message and
 * calls Refreshing again. The application ends the splash through HideForm, and WndProc drops
 * several window messages so the window is not resized or minimised by the user.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Galrotro.DataAccessor;
using Galrotro.Resources;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Data;

namespace Galrotro.MobileBroadband
{
    /// <summary>
    /// Form to be used as a splash screen.
    /// </summary>
    public class frmSplash : Form 
    {
	    #region Data Members

	    /// <summary>
	    /// Set only by HideForm, just before it calls Close, and read by SplashClosing to judge the
	    /// close reason.
	    /// </summary>
	    private bool closeWindow = false;

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AppMixed);
        /// <summary>
        /// Fires once: its own tick handler disables it before doing anything else.
        /// </summary>
        private Timer hideComfort;

	    #endregion Data Members


	    #region Constructors

	    /// <summary>
	    /// Constructor.
	    /// </summary>
	    public frmSplash()
        {
            //
            // ICON - needed for cusomized exes to show an icon
            //				
            Icon = Resources.Images.MISALIA_app_icon;

		    // Every control touched below is created in this call, so all image and label
		    // assignments must come after it.
		    InitializeComponent();

		    // Initialise the background images.
		    #region Initialise Wallpaper
		    this.BackgroundImage = (Image) Resources.Images.BackgroundImage;
		    this.animation.Image = (Image)Resources.Images.wait_ani_loop_splashscreen;
		    this.leftBranding.Image = (Image) Resources.Images.GalrotroBrandImage;
		    this.lblAppStrapline1.Visible = true;
		    #endregion Initialise Wallpaper
            

            // A failure anywhere in this block is logged and swallowed, so the splash still opens
            // with whatever was set before the throw plus the designer defaults.
            try
            {
                this.labelFirstRunComfortMessage.Visible = false;

                // Created disabled and enabled only after the handler is attached, so the first
                // tick comes about 5000 ms later.
                hideComfort = new Timer {Enabled = false, Interval = 5000};
                hideComfort.Tick += onTimerHideComfort;
                hideComfort.Enabled = true;
                // On a first run Refreshing makes the comfort message visible again, overriding
                // the hide just above.
                this.Refreshing();

                // Set the splashscreen picture.
                // Pulled from the profile rather than the environment.
                if (GuiElements.Splashscreen != null) { this.splashscreenBanner.Image = GuiElements.Splashscreen; }
                else { this.splashscreenBanner.Image = Resources.Images.splashscreen; }

                // Flip the version text if the UI is set to be right to left.
                //
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft == true)
                {
                    this.lblRelease.RightToLeft = RightToLeft.Yes;
                }

                System.Version v = EnvironmentData.GetInstance().Product.BuildVersion;
                string RelNum = v.Major.ToString()+ "." +v.Minor.ToString();

                this.lblRelease.Text = string.Format("{0} {1}", Strings.Release, RelNum);
                using (Graphics graphics = this.lblRelease.CreateGraphics())
                {
                    // Sizes the label to its measured text width so the right-alignment below uses
                    // the real width.
                    this.lblRelease.Width = graphics.MeasureString(this.lblRelease.Text, this.lblRelease.Font).ToSize().Width;
                }
                // Right-aligns the label with a 17 px margin: a 552 px wide form and a 64 px label
                // give Left = 471.
                this.lblRelease.Left = this.Width - this.lblRelease.Width - 17;
                // Same right-alignment for the animation with a 23 px margin: 552 - 65 - 23 = 464.
                animation.Left = this.Width - this.animation.Width - 23;

            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "frmSplash(CTOR)");
            }

        }


        void onTimerHideComfort(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so the handler runs only once, even if the steps after it throw.
                hideComfort.Enabled = false;
                this.labelFirstRunComfortMessage.Visible = false;
                this.Refreshing();
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        
        /// <summary>
        /// Rebuilds title, name label and branding from the product start type, and can be called
        /// repeatedly. The constructor and the timer tick both call it.
        /// </summary>
        public void Refreshing() 
                {


                    // Any start type other than FirstRun takes the profile-branded path and
                    // returns early. Only FirstRun reaches the default path below.
                    if(EnvironmentData.GetInstance().Product.Started != SetupType.FirstRun)
                    { 
                            this.Text = OpcoSettings.Profile.DisplayNames.ApplicationName;

                            // Check for presence of dual branding.
                            // This takes priority over the 'single' branding banner.
                            Image dualBranding = GuiElements.DualBrandingBanner;
                            // A dual banner replaces the left image, widens the box to the banner
                            // width and hides the right box entirely.
                            if ( dualBranding != null )
                            {
                                this.leftBranding.Image = dualBranding;
                                this.leftBranding.Width = dualBranding.Width;
                                this.rightBranding.Visible = false;
                            }
                            else if ( GuiElements.BrandingBanner != null )
                            {
                                // Customer has supplied special branding.

                                Image brandingBanner = GuiElements.BrandingBanner;
                                this.rightBranding.Image = brandingBanner;
                                float ratio = 1;	// If the product bitmap is smaller than the banner size,
                                                    // then keep the ratio at 1.
                                if ( brandingBanner.Height - this.rightBranding.Height > 0 )
                                {
                                    // Scales only when the banner is taller than the box: a 44 px
                                    // box and an 88 px high, 300 px wide banner give ratio 0.5.
                                    ratio = ( ((float)this.rightBranding.Height) / ((float)brandingBanner.Height) );
                                }
                                // Width follows the height ratio and is floored, so in the example
                                // above the box becomes floor(0.5 * 300) = 150 px wide.
                                this.rightBranding.Width = (int)Math.Floor( ratio * brandingBanner.Width  );

                                // Keeps the right banner 11 px from the right edge once its new
                                // width is known.
                                this.rightBranding.Left = this.Width - this.rightBranding.Width - 11;
                                this.rightBranding.Visible = true;
                            }

                            // Always show label.
                            this.lblAppName.Text = OpcoSettings.Profile.DisplayNames.ApplicationName;
                            this.lblAppName.Visible = true;

                            // Skips the first-run defaults below.
                            return;
                    }


                    // Default behaviour:
                    this.Text = CommonStrings.DefaultDisplayNameMainApplication;

                    this.lblAppName.Text = CommonStrings.DefaultDisplayNameMainApplication;
                    // On first run the name label is given the default text but kept hidden,
                    // leaving room for the comfort message.
                    this.lblAppName.Visible = false;


                    this.labelFirstRunComfortMessage.Text = Strings.FirstRunComfortMessage;
                    this.labelFirstRunComfortMessage.Visible = true;

                }

        /// <summary>
        /// User can't close the splash.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SplashClosing(object sender, FormClosingEventArgs e)
        {
            // The Tracer wraps the handler and is disposed on exit, and any exception is written
            // to it rather than rethrown.
            using (Tracer T = new Tracer(e.CloseReason))
            {
                try
                {
                    // Stop the user from closing the app with alt-F4.  Only the app
                    // can close the splash screen.
                    //
                    if ((closeWindow == true) && (e.CloseReason == CloseReason.UserClosing))
                    {
                        // Cancels only when closeWindow is already set and the close came from the
                        // user.
                        e.Cancel = true;
                    }
                }
                catch (Exception ex)
                {
                    T.WriteErrorLine(ex.ToString());
                }
            }
        }
        #endregion Constructors

        #region Public

        /// <summary>
        /// Hides the splash form.
        /// </summary>
        public void HideForm()
        {
            try
            {
                // Set before Close so a closing handler can see that the close was requested by
                // HideForm.
                this.closeWindow = true;
                this.Close();
            }
            catch (Exception ex)
            {
                logger.Log( TraceLevel.Error, ex, "frmSplash(HideForm)");
            }
        }
        #endregion Public

       
        #region Wnd Proc

        /// <summary>
        /// Dialog box override, allow manual management of the window
        /// </summary>
        /// <param name="message">The windows message</param>
        protected override void WndProc(ref Message message)
        {
            // Message and system-command codes compared below. The first two are compared as long
            // and the rest as uint, matching the casts applied to message fields.
            const long WM_NCHITTEST = 0x84L;
            const long WM_NCLBUTTONDBLCLK = 0xA3L;
            const uint WM_SYSCOMMAND = 0x112u;
            const uint SC_MINIMIZE = 0xF020u;
            const uint SC_MAXIMIZE = 0xF030u;
            const uint SC_RESTORE = 0xF120u;

            
            // Lock the position of the window
            if(message.Msg == WM_NCHITTEST)
            {
                // Every hit test is answered with 2 without calling the base handler, so no other
                // hit-test result reaches Windows.
                message.Result = (IntPtr)2;
                return;
            }
                
            if (message.Msg == WM_NCLBUTTONDBLCLK)
            {
                // A double-click on the non-client area is logged and swallowed, so it never
                // reaches the base handler.
                logger.Log(TraceLevel.Verbose, "SPLASH-WM_NCLBUTTONDBLCLK: " + WindowState);
                return;
            }

            if (message.Msg == WM_SYSCOMMAND)
            {
                // Maximise and minimise requests are logged and swallowed. Restore is logged and
                // then falls through to the base handler, as are all other commands.
                switch ((uint)message.WParam.ToInt32())
                {
                    case SC_MAXIMIZE:
                        logger.Log(TraceLevel.Verbose, "SPLASH-SC_MAXIMIZE:" + WindowState);
                        return;
                    case SC_MINIMIZE:
                        logger.Log(TraceLevel.Verbose, "SPLASH-SC_MINIMIZE:" + WindowState + ";Bounds=" + this.Bounds);
                        return;
                    case SC_RESTORE:
                        logger.Log(TraceLevel.Verbose, "SPLASH-SC_RESTORE:" + WindowState);
                        break;
                }
            }

            // Every message not returned above gets default processing.
            base.WndProc(ref message);
        }

        #endregion Wind Proc

        #region Auto-generated Methods

	    /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
				if (components != null) 
				{
					// Only disposes the container when disposing is true. Unmanaged cleanup is
					// left to the base call.
					components.Dispose();
				}
            }

            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSplash));
            this.splashscreenBanner = new System.Windows.Forms.PictureBox();
            this.leftBranding = new System.Windows.Forms.PictureBox();
            this.lblAppStrapline1 = new System.Windows.Forms.Label();
            this.lblAppName = new System.Windows.Forms.Label();
            this.rightBranding = new System.Windows.Forms.PictureBox();
            this.lblRelease = new System.Windows.Forms.Label();
            this.animation = new System.Windows.Forms.PictureBox();
            this.lblAppStrapline2 = new System.Windows.Forms.Label();
            this.labelFirstRunComfortMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splashscreenBanner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftBranding)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightBranding)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.animation)).BeginInit();
            this.SuspendLayout();
            // 
            // splashscreenBanner
            // 
            this.splashscreenBanner.BackColor = System.Drawing.Color.Transparent;
            this.splashscreenBanner.Location = new System.Drawing.Point(11, 71);
            this.splashscreenBanner.Name = "splashscreenBanner";
            this.splashscreenBanner.Size = new System.Drawing.Size(400, 135);
            this.splashscreenBanner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.splashscreenBanner.TabIndex = 0;
            this.splashscreenBanner.TabStop = false;
            this.splashscreenBanner.WaitOnLoad = true;
            // 
            // leftBranding
            // 
            this.leftBranding.BackColor = System.Drawing.Color.Transparent;
            this.leftBranding.Location = new System.Drawing.Point(11, 11);
            this.leftBranding.Name = "leftBranding";
            this.leftBranding.Size = new System.Drawing.Size(44, 44);
            this.leftBranding.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.leftBranding.TabIndex = 0;
            this.leftBranding.TabStop = false;
            this.leftBranding.WaitOnLoad = true;
            // 
            // lblAppStrapline1
            // 
            this.lblAppStrapline1.BackColor = System.Drawing.Color.Transparent;
            this.lblAppStrapline1.Font = new System.Drawing.Font("Galrotro Rg", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppStrapline1.ForeColor = System.Drawing.Color.White;
            this.lblAppStrapline1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblAppStrapline1.Location = new System.Drawing.Point(13, 87);
            this.lblAppStrapline1.Margin = new System.Windows.Forms.Padding(0);
            this.lblAppStrapline1.Name = "lblAppStrapline1";
            this.lblAppStrapline1.Size = new System.Drawing.Size(423, 42);
            this.lblAppStrapline1.TabIndex = 5;
            this.lblAppStrapline1.Text = "Make the most";
            this.lblAppStrapline1.Click += new System.EventHandler(this.lblMessage_Click);
            // 
            // lblAppName
            // 
            this.lblAppName.AutoSize = true;
            this.lblAppName.BackColor = System.Drawing.Color.Transparent;
            this.lblAppName.Font = new System.Drawing.Font("Galrotro Rg", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppName.ForeColor = System.Drawing.Color.White;
            this.lblAppName.Location = new System.Drawing.Point(20, 256);
            this.lblAppName.Margin = new System.Windows.Forms.Padding(0);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(195, 19);
            this.lblAppName.TabIndex = 6;
            this.lblAppName.Text = "Galrotro Mobile Broadband";
            // 
            // rightBranding
            // 
            this.rightBranding.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rightBranding.BackColor = System.Drawing.Color.Transparent;
            this.rightBranding.Location = new System.Drawing.Point(455, 11);
            this.rightBranding.Name = "rightBranding";
            this.rightBranding.Size = new System.Drawing.Size(86, 44);
            this.rightBranding.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.rightBranding.TabIndex = 9;
            this.rightBranding.TabStop = false;
            // 
            // lblRelease
            // 
            this.lblRelease.AutoSize = true;
            this.lblRelease.BackColor = System.Drawing.Color.Transparent;
            this.lblRelease.Font = new System.Drawing.Font("Galrotro Rg", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRelease.ForeColor = System.Drawing.Color.White;
            this.lblRelease.Location = new System.Drawing.Point(461, 258);
            this.lblRelease.Name = "lblRelease";
            this.lblRelease.Size = new System.Drawing.Size(64, 15);
            this.lblRelease.TabIndex = 10;
            this.lblRelease.Text = "Release 9.6";
            // 
            // animation
            // 
            this.animation.Location = new System.Drawing.Point(461, 85);
            this.animation.Name = "animation";
            this.animation.Size = new System.Drawing.Size(65, 74);
            this.animation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.animation.TabIndex = 11;
            this.animation.TabStop = false;
            // 
            // lblAppStrapline2
            // 
            this.lblAppStrapline2.BackColor = System.Drawing.Color.Transparent;
            this.lblAppStrapline2.Font = new System.Drawing.Font("Galrotro Rg", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppStrapline2.ForeColor = System.Drawing.Color.White;
            this.lblAppStrapline2.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblAppStrapline2.Location = new System.Drawing.Point(13, 129);
            this.lblAppStrapline2.Margin = new System.Windows.Forms.Padding(0);
            this.lblAppStrapline2.Name = "lblAppStrapline2";
            this.lblAppStrapline2.Size = new System.Drawing.Size(423, 42);
            this.lblAppStrapline2.TabIndex = 12;
            this.lblAppStrapline2.Text = "of now";
            // 
            // labelFirstRunComfortMessage
            // 
            this.labelFirstRunComfortMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelFirstRunComfortMessage.Font = new System.Drawing.Font("Galrotro Rg", 9.749999F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFirstRunComfortMessage.ForeColor = System.Drawing.Color.White;
            this.labelFirstRunComfortMessage.Location = new System.Drawing.Point(20, 210);
            this.labelFirstRunComfortMessage.Name = "labelFirstRunComfortMessage";
            this.labelFirstRunComfortMessage.Size = new System.Drawing.Size(389, 64);
            this.labelFirstRunComfortMessage.TabIndex = 13;
            this.labelFirstRunComfortMessage.Text = "Please wait a few moments while the application is set up.\r\nSetup happens once to" +
    " optimise the application for your computer.";
            this.labelFirstRunComfortMessage.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.labelFirstRunComfortMessage.Visible = false;
            // 
            // frmSplash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(552, 300);
            this.ControlBox = false;
            this.Controls.Add(this.labelFirstRunComfortMessage);
            this.Controls.Add(this.splashscreenBanner);
            this.Controls.Add(this.lblAppStrapline2);
            this.Controls.Add(this.animation);
            this.Controls.Add(this.lblRelease);
            this.Controls.Add(this.rightBranding);
            this.Controls.Add(this.lblAppName);
            this.Controls.Add(this.lblAppStrapline1);
            this.Controls.Add(this.leftBranding);
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSplash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSplash";
            this.Load += new System.EventHandler(this.frmSplash_Load);
            ((System.ComponentModel.ISupportInitialize)(this.splashscreenBanner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftBranding)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightBranding)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.animation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Never assigned in InitializeComponent, so it stays null here, which is why Dispose
        /// checks it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox splashscreenBanner;
        private System.Windows.Forms.PictureBox leftBranding;
        private System.Windows.Forms.Label lblAppStrapline1;
        private System.Windows.Forms.Label lblAppName;
        private System.Windows.Forms.PictureBox rightBranding;
        private System.Windows.Forms.Label lblRelease;
        private System.Windows.Forms.PictureBox animation;
        private System.Windows.Forms.Label lblAppStrapline2;
        private System.Windows.Forms.Label labelFirstRunComfortMessage;
		#endregion

        /// <summary>
        /// Wired to the first strapline's Click event but does nothing.
        /// </summary>
        private void lblMessage_Click(object sender, EventArgs e)
        {
        
        }

        /// <summary>
        /// Wired to the form's Load event but does nothing. All load-time setup happens in the
        /// constructor.
        /// </summary>
        private void frmSplash_Load(object sender, EventArgs e)
        {
        
        }

        #endregion Auto-generated Methods
	}
}
