/*
 * Lets the user pick one connection kind (mobile, WLAN, web sessions or dial-up) from radio
 * buttons, each shown under an image in a table. Callers first call SetSelectableBearerTypes,
 * which hides kinds that are not allowed, records the allowed ones in bearerTypes and
 * NumberOfSelectableBearers, and builds the table columns. PreselectConnection can then check one
 * button. ShowDialogWhenSelectionPossible decides whether the form appears at all. The chosen kind
 * ends up in Bearer, and any resize of the table resizes the form and moves its buttons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.DataModel.Management;
using Galrotro.DataModel.Management.Interface;
using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Resources;


namespace Galrotro.View.Connection
{
	public class ConnectionSettingsSelection : DialogFormBase
	{
	    /// <summary>
	    /// Keeps the image and radio button of one kind together, so InitializeTableLayout can
	    /// place both in the same column, the image in row 1 and the button in row 2.
	    /// </summary>
	    private struct RadioButtonWithImage
	    {
	        public PictureBox PictureBox { get; set; }
            public RadioButton RadioButton { get; set; }

            /// <summary>
            /// The call to this() zero-initializes the struct first, which older C# compilers
            /// require before auto-implemented properties can be assigned in a struct constructor.
            /// </summary>
            public RadioButtonWithImage(PictureBox pictureBox, RadioButton radioButton)
                : this()
            {
                PictureBox = pictureBox;
                RadioButton = radioButton;
            }
	    }


		/// <summary>
		/// Holds the allowed kinds as flags. WlanLow is always stored as Wlan, so this never
		/// contains WlanLow.
		/// </summary>
		private RankModuleType bearerTypes;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblInstructional;
		private System.Windows.Forms.PictureBox pBoxDialUp;
		private System.Windows.Forms.PictureBox pBoxMobile;
		private System.Windows.Forms.PictureBox pBoxWLan;
		private System.Windows.Forms.PictureBox pBoxWebSession;
		private System.Windows.Forms.RadioButton rButtonMobile;
		private System.Windows.Forms.RadioButton rButtonWLan;
		private System.Windows.Forms.RadioButton rButtonWebSessions;
		private System.Windows.Forms.RadioButton rButtonDialUp;
        public RankModuleType Bearer { get; private set; }

        /// <summary>
        /// The value is inverted: true disables the mobile and web-session images and buttons, and
        /// false enables them. Either value unchecks both buttons.
        /// </summary>
        public bool EnableMobileSettingsSelection
        {
            set
            {
                pBoxMobile.Enabled = !value;
                rButtonMobile.Enabled = !value;

                pBoxWebSession.Enabled = !value;
                rButtonWebSessions.Enabled = !value;

                rButtonMobile.Checked = false;
                rButtonWebSessions.Checked = false;
            }
        }

        /// <summary>
        /// Count of visible kinds. It sets the column count, the column widths and whether the
        /// dialog is shown at all.
        /// </summary>
        private int NumberOfSelectableBearers { get; set; }

		public  ConnectionSettingsSelection()
		{
			InitializeComponent();
			InitResources();
		}

		/// <summary>
		/// Each requested kind is made visible and appended to the list in a fixed order: mobile,
		/// WLAN, web sessions, dial-up. Each kind not requested is hidden and unchecked. For
		/// example, Wlan|DialUp gives bearerTypes Wlan|DialUp and a count of 2, with WLAN in column
		/// 0 and dial-up in column 1.
		/// </summary>
		public void SetSelectableBearerTypes(RankModuleType bearerTypes)
		{
            List<RadioButtonWithImage> radioButtonWithImages = new List<RadioButtonWithImage>();

            // Starts from no flags, so only the kinds from this call remain.
            this.bearerTypes = 0;
		    if ((bearerTypes & RankModuleType.Mobile) != 0)
		    {
		        this.bearerTypes |= RankModuleType.Mobile;
		        rButtonMobile.Visible = true;
		        radioButtonWithImages.Add(new RadioButtonWithImage(pBoxMobile, rButtonMobile));
		    }
		    else
		    {
		        rButtonMobile.Visible = false;
                rButtonMobile.Checked = false;
		    }

            // WlanLow alone also turns on the single WLAN button and is recorded as Wlan.
            if ((bearerTypes & RankModuleType.Wlan) != 0 || (bearerTypes & RankModuleType.WlanLow) != 0)
		    {
		        this.bearerTypes |= RankModuleType.Wlan;
		        rButtonWLan.Visible = true;
		        radioButtonWithImages.Add(new RadioButtonWithImage(pBoxWLan, rButtonWLan));		        
		    }
		    else
		    {
		        rButtonWLan.Visible = false;
                rButtonWLan.Checked = false;
		    }

		    if ((bearerTypes & RankModuleType.WebSessions) != 0)
		    {
		        this.bearerTypes |= RankModuleType.WebSessions;
		        rButtonWebSessions.Visible = true;
                radioButtonWithImages.Add(new RadioButtonWithImage(pBoxWebSession, rButtonWebSessions));
		    }
		    else
		    {
		        rButtonWebSessions.Visible = false;
                rButtonWebSessions.Checked = false;
		    }

		    if ((bearerTypes & RankModuleType.DialUp) != 0)
		    {
		        this.bearerTypes |= RankModuleType.DialUp;
                rButtonDialUp.Visible = true;
		        radioButtonWithImages.Add(new RadioButtonWithImage(pBoxDialUp, rButtonDialUp));
		    }
		    else
		    {
		        rButtonDialUp.Visible = false;
                rButtonDialUp.Checked = false;
		    }

            // The count must be set before InitializeTableLayout, which uses it for ColumnCount
            // and the label span. MakeColumnsSameSize must run last because it sizes the
            // ColumnStyles that the layout step creates.
            NumberOfSelectableBearers = radioButtonWithImages.Count;
            InitializeTableLayout(radioButtonWithImages);
            MakeColumnsSameSize();
		}

        /// <summary>
        /// A button is checked only if its kind was allowed by SetSelectableBearerTypes. Wlan and
        /// WlanLow both check the WLAN button. Mobile and any other value have no case here and
        /// change nothing.
        /// </summary>
        public void PreselectConnection(RankModuleType bearer)
        {
            var requestedBearer = bearer;
            switch (requestedBearer)
            {
                case RankModuleType.Wlan:
                case RankModuleType.WlanLow:
                    rButtonWLan.Checked = (bearerTypes & RankModuleType.Wlan) != 0;
                    break;
                case RankModuleType.WebSessions:
                    rButtonWebSessions.Checked = (bearerTypes & RankModuleType.WebSessions) != 0;
                    break;
                case RankModuleType.DialUp:
                    rButtonDialUp.Checked = (bearerTypes & RankModuleType.DialUp) != 0;
                    break;
            }
        }

	    /// <summary>
	    /// With no kinds it returns Cancel, and with one it returns OK without showing the form,
	    /// Bearer then being that kind.
	    /// </summary>
	    public DialogResult ShowDialogWhenSelectionPossible(IWin32Window owner)
	    {
	        // With zero kinds the form is closed without being shown.
	        if(NumberOfSelectableBearers == 0)
	        {
	            Close();
                return DialogResult.Cancel;
	        }

	        if (NumberOfSelectableBearers == 1)
	        {
                // With one kind, bearerTypes holds exactly that single flag and overwrites
                // whatever SetSelectedBearer chose. For example, input WlanLow gives Bearer Wlan.
                SetSelectedBearer();
                Bearer = bearerTypes;
	            Close();
                return DialogResult.OK;
	        }

	        // Two or more kinds show the form modally, and Bearer is set only if the user presses
	        // OK.
	        return ShowDialog(owner);
	    }

		private void InitResources()
		{
            PositionButtons();

            btnCancel.Text = Strings.ButtonCancel;
            btnOK.Text = Strings.ButtonOK;
		    // No radio button is checked at this point, so OK starts disabled until one of the
		    // CheckedChanged handlers enables it.
		    btnOK.Enabled = rButtonDialUp.Checked || rButtonWebSessions.Checked || rButtonWLan.Checked || rButtonMobile.Checked;
            
            pBoxMobile.Image = GetImageFor(RankModuleType.Mobile);
            pBoxWLan.Image = GetImageFor(RankModuleType.Wlan);
            pBoxWebSession.Image = GetImageFor(RankModuleType.WebSessions);
            pBoxDialUp.Image = GetImageFor(RankModuleType.DialUp);

            Text = Strings.ConnectionSettingsType;
            lblInstructional.Text = Strings.ConnectionSettingsSelectionText;
            rButtonDialUp.Text = GetNameFor(RankModuleType.DialUp);
            rButtonMobile.Text = GetNameFor(RankModuleType.Mobile);
            rButtonWLan.Text = GetNameFor(RankModuleType.Wlan);
            rButtonWebSessions.Text = GetNameFor(RankModuleType.WebSessions);
		}

        /// <summary>
        /// Up to three kinds share the instruction label's width evenly. For example, a 400-pixel
        /// label with 2 kinds gives 400/2+1 = 201 per column. With four kinds, every column takes
        /// the width of the widest radio button. Math.Max(1, ...) avoids dividing by zero when
        /// there are no kinds.
        /// </summary>
        private void MakeColumnsSameSize()
        {
            int buttonWidth = 0;
            if (NumberOfSelectableBearers <= 3)
            {
                buttonWidth = (lblInstructional.Size.Width/Math.Max(1, NumberOfSelectableBearers)) + 1;
            }else
            {
                foreach(Control control in tableLayoutPanel1.Controls)
                {
                    if(control is RadioButton)
                    {
                        buttonWidth = Math.Max(buttonWidth, control.Width);
                    }
                }
            }

            foreach(ColumnStyle columnStyle in tableLayoutPanel1.ColumnStyles)
	        {
	            columnStyle.SizeType = SizeType.Absolute;
                columnStyle.Width = buttonWidth;
	        }
        }

	    private void InitializeTableLayout(List<RadioButtonWithImage> radioButtonWithImages)
	    {
	        // The panel grows and shrinks with its content; its SizeChanged handler then resizes
	        // the form around it.
	        tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.BackColor = Color.Transparent;
	        tableLayoutPanel1.ColumnCount = NumberOfSelectableBearers;
	        tableLayoutPanel1.RowCount = 3;
	        tableLayoutPanel1.RowStyles.Add(new RowStyle());
	        tableLayoutPanel1.RowStyles.Add(new RowStyle());
	        tableLayoutPanel1.RowStyles.Add(new RowStyle());
	        // The instruction label sits in row 0 and is spanned across every column at the end of
	        // this method.
	        tableLayoutPanel1.Controls.Add(lblInstructional, 0, 0);
            tableLayoutPanel1.Controls.Add(rButtonMobile, 0, 2);

	        // One column per allowed kind, in the order the list was built.
	        for (int i = 0; i < NumberOfSelectableBearers; i++)
	        {
                tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
                RadioButtonWithImage radioButtonWithImage = radioButtonWithImages[i];
                tableLayoutPanel1.Controls.Add(radioButtonWithImage.PictureBox, i, 1);
                tableLayoutPanel1.Controls.Add(radioButtonWithImage.RadioButton, i, 2);
	        }

	        tableLayoutPanel1.Location = new Point(23, 23);
	        tableLayoutPanel1.Name = "tableLayoutPanel1";
	        tableLayoutPanel1.Size = new Size(379, 83);
            tableLayoutPanel1.TabIndex = 0;
            tableLayoutPanel1.SizeChanged += tableLayoutPanel1_SizeChanged;

            // The span stays at least 1 even when no kind is selectable.
            tableLayoutPanel1.SetColumnSpan(lblInstructional, Math.Max(1, NumberOfSelectableBearers));
	    }

	    /// <summary>
	    /// Wlan and WlanLow share one name. Any other value yields null.
	    /// </summary>
	    private string GetNameFor(RankModuleType bt)
	    {
	        switch (bt)
	        {
                case RankModuleType.Mobile:
                    return StringsResolverProxy.GetString(Strings.MobileGroupName);
	            case RankModuleType.WebSessions:
                    return StringsResolverProxy.GetString(Strings.AbcSettingsWebSessionsGroupName);
                case RankModuleType.Wlan:
                case RankModuleType.WlanLow:
                    return StringsResolverProxy.GetString(Strings.WlanGroupName);
                case RankModuleType.DialUp:
                    return StringsResolverProxy.GetString(Strings.DialUpRibbonTool);
                default:
                    return null;
	        }
	    }

	    /// <summary>
	    /// Mirrors GetNameFor: Wlan and WlanLow share one image, and any other value yields null.
	    /// </summary>
	    private Image GetImageFor(RankModuleType bt)
	    {
	        switch (bt)
	        {
                case RankModuleType.Mobile:
                    return Images.Mobile_Priority_40x54;
                case RankModuleType.WebSessions:
                    return Images.WebSessions_Priority_40x54;
                case RankModuleType.Wlan:
                case RankModuleType.WlanLow:
                    return Images.WLAN_Priority_40x54;
                case RankModuleType.DialUp:
                    return Images.Dial_Up_Priority_40x54;
                default:
                    return null;
	        }
	    }

	    protected override void OnShown(System.EventArgs e)
		{
			btnOK.Focus();
			base.OnShown( e );
		}

        /// <summary>
        /// The form is 23 pixels wider than the table on each side, matching the table's x of 23,
        /// and its height is fixed at 210. Cancel sits 23 pixels from the right edge and OK 150
        /// pixels left of Cancel. For example, a 379-wide table and a 75-wide Cancel give a client
        /// width of 425, Cancel at x 327 and OK at x 177, before ConfigureButtons adjusts them.
        /// </summary>
        private void tableLayoutPanel1_SizeChanged(object sender, EventArgs e)
        {
            ClientSize = new Size((tableLayoutPanel1.Size.Width + 46) , 210);
            btnCancel.Location = new Point((ClientSize.Width - 23 - btnCancel.Width), 170);
            btnOK.Location = new Point((btnCancel.Left - 150), 170);
            PositionButtons();
        }

        /// <summary>
        /// Positioning the buttons
        /// </summary>
        private void PositionButtons()
        {
            var buttonList = new List<Button>
				{
					btnCancel, btnOK
				};
            base.ConfigureButtons(buttonList);
        }

        private void OnOkClick(object sender, EventArgs e)
		{
		    // Bearer is set before closing, so it is ready when the caller sees OK.
		    SetSelectedBearer();
			DialogResult = DialogResult.OK;
			Close();
		}

	    /// <summary>
	    /// Starts from Mobile as the fallback, so Bearer is Mobile when no button is checked. Each
	    /// checked button then overrides it, and WLAN is tested last.
	    /// </summary>
	    private void SetSelectedBearer()
	    {
	        Bearer = RankModuleType.Mobile;
            if (rButtonDialUp.Checked) Bearer = RankModuleType.DialUp;

            if (rButtonWebSessions.Checked) Bearer = RankModuleType.WebSessions;

            // no matter if WLan or WLanLow, both are combined to one radio button
            if (rButtonWLan.Checked) Bearer = RankModuleType.Wlan;
	    }

		private void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// CheckedChanged also fires on uncheck, so only a newly checked button acts. These
		/// handlers only ever enable OK, never disable it.
		/// </summary>
		private void OnMobileChecked(object sender, EventArgs e)
		{
            if (!rButtonMobile.Checked) return;

            if (!btnOK.Enabled) btnOK.Enabled = true;          
		}

		private void OnWLanClicked(object sender, EventArgs e)
		{
            if (!rButtonWLan.Checked) return;

            if (!btnOK.Enabled) btnOK.Enabled = true; 
		}

		private void OnWebSessionsClicked(object sender, EventArgs e)
		{
            if (!rButtonWebSessions.Checked) return;

            if (!btnOK.Enabled) btnOK.Enabled = true;		    
		}

		private void OnDialUpChecked(object sender, EventArgs e)
		{
            if (!rButtonDialUp.Checked) return;

            if (!btnOK.Enabled) btnOK.Enabled = true;	    		
		}

		/// <summary>
		/// Marking the request handled keeps base.OnHelpRequested from passing it on to the parent
		/// control.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			DisplayMessages.ShowHelp(this, Galrotro.Platform.EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.SettingsAddSettings);
			hevent.Handled = true;
            base.OnHelpRequested(hevent);
		}

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblInstructional = new System.Windows.Forms.Label();
			this.pBoxMobile = new System.Windows.Forms.PictureBox();
			this.pBoxWLan = new System.Windows.Forms.PictureBox();
			this.rButtonMobile = new System.Windows.Forms.RadioButton();
			this.pBoxWebSession = new System.Windows.Forms.PictureBox();
			this.rButtonWLan = new System.Windows.Forms.RadioButton();
			this.rButtonWebSessions = new System.Windows.Forms.RadioButton();
			this.rButtonDialUp = new System.Windows.Forms.RadioButton();
			this.pBoxDialUp = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pBoxMobile)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxWLan)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxWebSession)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxDialUp)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.TabIndex = 0;
			this.btnOK.Click += new System.EventHandler(this.OnOkClick);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// lblInstructional
			// 
			this.lblInstructional.BackColor = System.Drawing.Color.Transparent;
			this.lblInstructional.Location = new System.Drawing.Point(23, 23);
			this.lblInstructional.Name = "lblInstructional";
			this.lblInstructional.Size = new System.Drawing.Size(550, 45);
            this.lblInstructional.MaximumSize = new Size(400, 0);
            this.lblInstructional.AutoSize = true;
			this.lblInstructional.TabStop = false;
			// 
			// pBoxDialUp
			// 
			this.pBoxDialUp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pBoxDialUp.BackColor = System.Drawing.Color.Transparent;
			this.pBoxDialUp.Location = new System.Drawing.Point(490, 70);
			this.pBoxDialUp.Name = "pBoxDialUp";
			this.pBoxDialUp.Size = new System.Drawing.Size(45, 45);
			this.pBoxDialUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBoxDialUp.TabStop = false;
			// 
			// pBoxMobile
			// 
			this.pBoxMobile.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pBoxMobile.BackColor = System.Drawing.Color.Transparent;
			this.pBoxMobile.Location = new System.Drawing.Point(40, 70);
			this.pBoxMobile.Name = "pBoxMobile";
			this.pBoxMobile.Size = new System.Drawing.Size(45, 45);
			this.pBoxMobile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBoxMobile.TabStop = false;
			// 
			// pBoxWLan
			// 
			this.pBoxWLan.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pBoxWLan.BackColor = System.Drawing.Color.Transparent;
			this.pBoxWLan.Location = new System.Drawing.Point(190, 70);
			this.pBoxWLan.Name = "pBoxWLan";
			this.pBoxWLan.Size = new System.Drawing.Size(45, 45);
			this.pBoxWLan.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBoxWLan.TabStop = false;
			// 
			// pBoxWebSession
			// 
			this.pBoxWebSession.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pBoxWebSession.BackColor = System.Drawing.Color.Transparent;
			this.pBoxWebSession.Location = new System.Drawing.Point(341, 70);
			this.pBoxWebSession.Name = "pBoxWebSession";
			this.pBoxWebSession.Size = new System.Drawing.Size(45, 45);
			this.pBoxWebSession.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBoxWebSession.TabStop = false;
			// 
			// rButtonMobile
			// 
			this.rButtonMobile.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.rButtonMobile.AutoSize = true;
			this.rButtonMobile.BackColor = System.Drawing.Color.Transparent;
			this.rButtonMobile.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonMobile.Location = new System.Drawing.Point(25, 120);
			this.rButtonMobile.Name = "rButtonMobile";
            this.rButtonMobile.Size = new System.Drawing.Size(140, 40);
			this.rButtonMobile.TabIndex = 2;
			this.rButtonMobile.TabStop = true;
			this.rButtonMobile.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonMobile.UseVisualStyleBackColor = false;
			this.rButtonMobile.CheckedChanged += new System.EventHandler(this.OnMobileChecked);
			// 
			// rButtonWLan
			// 
			this.rButtonWLan.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.rButtonWLan.AutoSize = true;
			this.rButtonWLan.BackColor = System.Drawing.Color.Transparent;
			this.rButtonWLan.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonWLan.Location = new System.Drawing.Point(175, 120);
			this.rButtonWLan.Name = "rButtonWLan";
            this.rButtonWLan.Size = new System.Drawing.Size(140, 40);
			this.rButtonWLan.TabIndex = 3;
			this.rButtonWLan.TabStop = true;
			this.rButtonWLan.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonWLan.UseVisualStyleBackColor = false;
			this.rButtonWLan.CheckedChanged += new System.EventHandler(this.OnWLanClicked);
			// 
			// rButtonWebSessions
			// 
			this.rButtonWebSessions.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.rButtonWebSessions.AutoSize = true;
			this.rButtonWebSessions.BackColor = System.Drawing.Color.Transparent;
			this.rButtonWebSessions.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonWebSessions.Location = new System.Drawing.Point(325, 120);
			this.rButtonWebSessions.Name = "rButtonWebSessions";
            this.rButtonWebSessions.Size = new System.Drawing.Size(140, 40);
			this.rButtonWebSessions.TabIndex = 4;
			this.rButtonWebSessions.TabStop = true;
			this.rButtonWebSessions.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonWebSessions.UseVisualStyleBackColor = false;
			this.rButtonWebSessions.CheckedChanged += new System.EventHandler(this.OnWebSessionsClicked);
			// 
			// rButtonDialUp
			// 
			this.rButtonDialUp.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.rButtonDialUp.AutoSize = true;
			this.rButtonDialUp.BackColor = System.Drawing.Color.Transparent;
			this.rButtonDialUp.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonDialUp.Location = new System.Drawing.Point(475, 120);
			this.rButtonDialUp.Name = "rButtonDialUp";
            this.rButtonDialUp.Size = new System.Drawing.Size(140, 40);
			this.rButtonDialUp.TabIndex = 5;
			this.rButtonDialUp.TabStop = true;
			this.rButtonDialUp.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.rButtonDialUp.UseVisualStyleBackColor = false;
			this.rButtonDialUp.CheckedChanged += new System.EventHandler(this.OnDialUpChecked);
			// 
			// ConnectionSettingsSelection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(600, 210);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionSettingsSelection";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pBoxMobile)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxWLan)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxWebSession)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pBoxDialUp)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
