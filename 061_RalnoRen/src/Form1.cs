/*
 * Hosts a map in an embedded web browser and connects it to an application model that does the
 * location work. The constructor loads operator preferences, wraps the browser in map and
 * notification controllers, gets a positioning API from a generated key, and passes all of these
 * to ApplicationModel, with the form itself as the IUserInterface callback target. On Load the
 * form subscribes to power events, localises and repositions its labels, asks the model to build
 * and load the map, and then starts a StatusCheckScheduler. On closing it saves layer preferences
 * and disposes the scheduler and then the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Data;
using Galrotro.Data.LocationTools;
using Galrotro.Diagnostics;
using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
	[ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class Form1 : Form, IUserInterface
	{
		private PictureBox pictureBox1;
        private ImageList imageListGPSLeds;
        private Label NoMapLoadedLabel;
        private LinkLabel TCLinkLabel;
        private LinkLabel PrivacyLinkLabel;
        private IContainer components;
        private readonly ApplicationModel _applicationModel;
		private WebBrowser mapContainer;
		private StatusCheckScheduler _statusScheduler;
        private readonly OpCoPreferences _opcoPreferences;
        private string _tCUrl;
        private string _privacyUrl;
		/// <summary>
		/// Short-lived timer that defers the no-connectivity dialog. It is replaced on each
		/// request.
		/// </summary>
		private Timer _t;
        private PictureBox pictureBoxPartnerLogo;
	    private Label versionClickLabel;


	    public delegate void UpdateGpsFixQuailtyUi(string gpsFixQualityText, int imageIndex);

        public delegate void UpdateNotificationText(String notificationText);

        /// <summary>
        /// Signature used with BeginInvoke to run parameterless work on the UI thread.
        /// </summary>
        public delegate void UpdateUi();

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

	    private void InitializeComponent()
	    {
	        this.components = new System.ComponentModel.Container();
	        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
	        this.pictureBox1 = new System.Windows.Forms.PictureBox();
	        this.imageListGPSLeds = new System.Windows.Forms.ImageList(this.components);
	        this.NoMapLoadedLabel = new System.Windows.Forms.Label();
	        this.TCLinkLabel = new System.Windows.Forms.LinkLabel();
	        this.PrivacyLinkLabel = new System.Windows.Forms.LinkLabel();
	        this.mapContainer = new System.Windows.Forms.WebBrowser();
	        this.pictureBoxPartnerLogo = new System.Windows.Forms.PictureBox();
	        this.versionClickLabel = new System.Windows.Forms.Label();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // pictureBox1
	        // 
	        this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
	        this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
	        this.pictureBox1.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.InitialImage")));
	        this.pictureBox1.Location = new System.Drawing.Point(9, 18);
	        this.pictureBox1.MaximumSize = new System.Drawing.Size(162, 35);
	        this.pictureBox1.Name = "pictureBox1";
	        this.pictureBox1.Size = new System.Drawing.Size(162, 35);
	        this.pictureBox1.TabIndex = 6;
	        this.pictureBox1.TabStop = false;
	        this.pictureBox1.Click += new System.EventHandler(PictureBox1Click);
	        // 
	        // imageListGPSLeds
	        // 
	        this.imageListGPSLeds.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListGPSLeds.ImageStream")));
	        this.imageListGPSLeds.TransparentColor = System.Drawing.Color.Transparent;
	        this.imageListGPSLeds.Images.SetKeyName(0, "red_button_small.png");
	        this.imageListGPSLeds.Images.SetKeyName(1, "grey_button_small.png");
	        this.imageListGPSLeds.Images.SetKeyName(2, "blue_button_small.png");
	        this.imageListGPSLeds.Images.SetKeyName(3, "green_button_small.png");
	        // 
	        // NoMapLoadedLabel
	        // 
	        this.NoMapLoadedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	        this.NoMapLoadedLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
	        this.NoMapLoadedLabel.Location = new System.Drawing.Point(5, 292);
	        this.NoMapLoadedLabel.MaximumSize = new System.Drawing.Size(960, 30);
	        this.NoMapLoadedLabel.Name = "NoMapLoadedLabel";
	        this.NoMapLoadedLabel.Size = new System.Drawing.Size(960, 30);
	        this.NoMapLoadedLabel.TabIndex = 337;
	        this.NoMapLoadedLabel.Text = "No Map Loaded";
	        this.NoMapLoadedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
	        this.NoMapLoadedLabel.Visible = false;
	        // 
	        // TCLinkLabel
	        // 
	        this.TCLinkLabel.AutoSize = true;
	        this.TCLinkLabel.BackColor = System.Drawing.Color.White;
	        this.TCLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	        this.TCLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
	        this.TCLinkLabel.Location = new System.Drawing.Point(455, 503);
	        this.TCLinkLabel.Name = "TCLinkLabel";
	        this.TCLinkLabel.Size = new System.Drawing.Size(100, 12);
	        this.TCLinkLabel.TabIndex = 337;
	        this.TCLinkLabel.TabStop = true;
	        this.TCLinkLabel.Text = "Условия и положения";
	        this.TCLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.TcLinkLabelLinkClicked);
	        // 
	        // PrivacyLinkLabel
	        // 
	        this.PrivacyLinkLabel.AutoSize = true;
	        this.PrivacyLinkLabel.BackColor = System.Drawing.Color.White;
	        this.PrivacyLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	        this.PrivacyLinkLabel.Location = new System.Drawing.Point(561, 503);
	        this.PrivacyLinkLabel.Name = "PrivacyLinkLabel";
	        this.PrivacyLinkLabel.Size = new System.Drawing.Size(53, 12);
	        this.PrivacyLinkLabel.TabIndex = 338;
	        this.PrivacyLinkLabel.TabStop = true;
	        this.PrivacyLinkLabel.Text = "Privacy link";
	        this.PrivacyLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PrivacyLinkLabelLinkClicked);
	        // 
	        // mapContainer
	        // 
	        this.mapContainer.Location = new System.Drawing.Point(12, 59);
	        this.mapContainer.MinimumSize = new System.Drawing.Size(20, 20);
	        this.mapContainer.Name = "mapContainer";
	        this.mapContainer.ScrollBarsEnabled = false;
	        this.mapContainer.Size = new System.Drawing.Size(950, 445);
	        this.mapContainer.TabIndex = 339;
	        // 
	        // pictureBoxPartnerLogo
	        // 
	        this.pictureBoxPartnerLogo.Location = new System.Drawing.Point(874, 9);
	        this.pictureBoxPartnerLogo.Name = "pictureBoxPartnerLogo";
	        this.pictureBoxPartnerLogo.Size = new System.Drawing.Size(86, 44);
	        this.pictureBoxPartnerLogo.TabIndex = 340;
	        this.pictureBoxPartnerLogo.TabStop = false;
	        // 
	        // versionClickLabel
	        // 
	        this.versionClickLabel.AutoSize = true;
	        this.versionClickLabel.Location = new System.Drawing.Point(-3, 507);
	        this.versionClickLabel.Name = "versionClickLabel";
	        this.versionClickLabel.Size = new System.Drawing.Size(10, 13);
	        this.versionClickLabel.TabIndex = 341;
	        this.versionClickLabel.Text = " ";
	        this.versionClickLabel.Click += new System.EventHandler(VersionClickLabelClick);
	        // 
	        // Form1
	        // 
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
	        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
	        this.BackColor = System.Drawing.Color.White;
	        this.ClientSize = new System.Drawing.Size(978, 522);
	        this.Controls.Add(this.versionClickLabel);
	        this.Controls.Add(this.pictureBoxPartnerLogo);
	        this.Controls.Add(this.mapContainer);
	        this.Controls.Add(this.PrivacyLinkLabel);
	        this.Controls.Add(this.TCLinkLabel);
	        this.Controls.Add(this.pictureBox1);
	        this.Controls.Add(this.NoMapLoadedLabel);
	        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
	        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	        this.MaximizeBox = false;
	        this.MaximumSize = new System.Drawing.Size(984, 550);
	        this.MinimumSize = new System.Drawing.Size(984, 550);
	        this.Name = "Form1";
	        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
	        this.Text = "My Location";
	        this.Load += new System.EventHandler(this.Form1Load);
	        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1FormClosing);
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
	        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).EndInit();
	        this.ResumeLayout(false);
	        this.PerformLayout();

	    }

	    public Form1(IEnumerable<string> commandLineArg)
		{
			Logger.Log("***///*** My Location version: " + VersionNumber.getAppVersion() + " ***///***");

            // Preferences are built before the model, because the model constructor receives them.
            _opcoPreferences = OpCoPreferencesBuilder.CreatePreferences(new OpCoPreferencesFilePath(QualaliaSettings.Instance));

			// Must run before WebBrowserController is created, since mapContainer is assigned only
			// here.
			InitializeComponent();
			
			var mapController = new WebBrowserController(mapContainer);
			var notificationAreaController = new NotificationAreaController(mapController);

		    String apiKey = MisaliaLocationKeyGenerator.GetKey();
			var cellularLocationApi = Galrotro.MisaliaApi.MisaliaApi.GetPositioningApi(apiKey);

			// The form passes itself so the model can call MapLoaded,
			// DisplayNoInternetConnectivityDialog and ExitApplication.
			_applicationModel = new ApplicationModel(this, mapController, notificationAreaController, cellularLocationApi, _opcoPreferences, new BingPoiSearcher(mapController, notificationAreaController, new BingSearchProxy.SearchService()));
            
			foreach (string arg in commandLineArg)
			{
                if (arg.ToUpper().Equals("CELLDEBUG"))
				{
				    break;
				}
			}
		}

		private void Form1Load(object sender, EventArgs e)
		{
		    SystemEvents.PowerModeChanged += PowerModeChanged;
			pictureBoxPartnerLogo.Image = UI.LoadOpCoImages();
			InternationaliseUiItems();
			SetFormMaxHeight();
			_applicationModel.CreateMapHtmlAndLoadIfConnected();
			// The scheduler is created only after the map load request, so Form1FormClosing relies
			// on Load having run before it disposes _statusScheduler.
			_statusScheduler = new StatusCheckScheduler(_applicationModel);
			_statusScheduler.StartMonitoring();
		}

		private void SetFormMaxHeight()
		{
			Height = 576;
		}

		private void Form1FormClosing(object sender, FormClosingEventArgs e)
		{
		    // Preferences are saved while the model is still alive; the model is disposed last.
		    _applicationModel.SaveUsersLayersPreferences();
			_statusScheduler.Dispose();
			_applicationModel.Dispose();
		}

	    private void InternationaliseUiItems()
	    {
		    LanguageMapProxy languageMapProxy = LanguageMapProxy.GetInstance;
		    Text = languageMapProxy.GetPhrase("APPLICATION_NAME");
			NoMapLoadedLabel.Text = languageMapProxy.GetPhrase("MAPPING_INFORMATION_COULD_NOT_BE_LOADED");
			TCLinkLabel.Text = languageMapProxy.GetPhrase("TERMS_AND_CONDITIONS");
			_tCUrl = languageMapProxy.GetPhrase("TERMS_AND_CONDITIONS_URL");
            PrivacyLinkLabel.Text = languageMapProxy.GetPhrase("PRIVACY_STATEMENT_LINK_TITLE");
            _privacyUrl = languageMapProxy.GetPhrase("PRIVACY_URL");

            // reposition to far right of the map.
             int width = PrivacyLinkLabel.Size.Width;
             // Widths are read after the localised text is set, so AutoSize has already resized
             // the labels. For example, a client width of 978 and a privacy width of 53 give x =
             // 918.
             int x = (ClientSize.Width - width) - 7;
             PrivacyLinkLabel.SetBounds(x, PrivacyLinkLabel.Location.Y, width, PrivacyLinkLabel.Size.Height);

            int width2 = TCLinkLabel.Size.Width;
            // The terms link sits 15 pixels left of the privacy link. A width of 100 with x = 918
            // gives x2 = 803.
            int x2 = (x - width2) - 15;
            TCLinkLabel.SetBounds(x2, TCLinkLabel.Location.Y, width2, TCLinkLabel.Size.Height);
    }

	    

        private static void PictureBox1Click(object sender, EventArgs e)
        {
            Process.Start("http://www.galrotro.example");
            
        }
		
        public void MapLoaded()
		{
			mapContainer.Visible = true;
		}

		public void DisplayNoInternetConnectivityDialog()
		{
			// A pending timer is stopped so that an earlier request does not show a second dialog.
			if (_t != null) _t.Stop();
			// A 1 ms interval lets this method return to its caller before the modal dialog opens
			// from a later timer tick.
			_t = new Timer {Interval = 1};
			_t.Tick += Tick;
			_t.Start();
		}

		void Tick(object sender, EventArgs e)
		{
			// Stopping first makes the tick fire only once, while the modal dialog blocks.
			_t.Stop();
			string messageText = LanguageMapProxy.GetInstance.GetPhrase("NO_INTERNET_CONNECTION"); 
			messageText += "\r\n\r\n";
			messageText += LanguageMapProxy.GetInstance.GetPhrase("MAPPING_INFORMATION_COULD_NOT_BE_LOADED");
			messageText += "\r\n";
			messageText += LanguageMapProxy.GetInstance.GetPhrase("CHECK_YOUR_INTERNET_CONNECTION");
			var lmb = new LocalisedMessageBox(LanguageMapProxy.GetInstance.GetPhrase("APPLICATION_NAME"), messageText, LanguageMapProxy.GetInstance.GetPhrase("BUTTON_OK"));
			lmb.ShowDialog();
		}

		public void ExitApplication()
		{
			// BeginInvoke queues the exit on the form's UI thread and returns without waiting for
			// it.
			BeginInvoke(new UpdateUi(DoExitApplication));
		}

		private static void DoExitApplication()
		{
			Application.Exit();
		}

		private void TcLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_tCUrl);
        }

		private void PrivacyLinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            Process.Start(_privacyUrl);
		}

		private void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			// Only suspend and resume are forwarded to the model; status changes and other modes
			// are ignored.
			switch (e.Mode)
			{
                case PowerModes.Suspend:
					_applicationModel.Suspending();
					break;
				case PowerModes.Resume:
					_applicationModel.Resuming();
					break;
				case PowerModes.StatusChange:
					break;
				default:
					break;
			}
		}

        private static void VersionClickLabelClick(object sender, EventArgs e)
        {
            MessageBox.Show("My Location version: " + VersionNumber.getAppVersion());
        }

	
	}
}
