/*
 * A confirmation dialog that shows a detected device's model, or its name when the model is empty,
 * and lets the user finish, cancel or open help. The public constructors chain down to the
 * DeviceEntry constructor, which fills localized captions and the device label, while the
 * parameterless constructor sets the same captions but a fixed label text. After the form hides
 * itself the caller reads DialogResult and ConfDevice: Finish gives Yes, Cancel gives Cancel and
 * clears the device, and Back gives Abort but is disabled by every constructor. Load and Finish
 * read and store window positions through MisaliaSettings under different names, which hands the
 * on-screen position from one dialog to the next.
 */
namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
    using System;
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.DataAccessor;
    using Galrotro.Resources;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Confirmation frame is show when device will detected.
    /// </summary>
    internal class frmConfSelection : DialogFormBase
    {
        /// <summary>
        /// new device is added.
        /// </summary>
        private DeviceEntry confDevice;

        /// <summary>
        /// Scratch position reused by the Load and Finish handlers; it holds only the value last
        /// built or read there.
        /// </summary>
        private Galrotro.Base.Contracts.Location loc;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Label lblMakeText;
        private System.Windows.Forms.Label lblConfS;
        private System.Windows.Forms.Label lblConfMake;

        /// <summary>
        /// Gets or sets ConfMake.
        /// </summary>
        public string ConfMake
        {
            // Reads and writes the label directly, so setting it replaces the text the constructor
            // derived from the device.
            get { return this.lblConfMake.Text; }
            set { this.lblConfMake.Text = value; }
        }

        /// <summary>
        /// Gets or sets ConfDevice.
        /// </summary>
        public DeviceEntry ConfDevice
        {
            // Becomes null after Cancel, so a caller that checks this after the dialog closes sees
            // no device.
            get { return this.confDevice; }
            set { this.confDevice = value; }
        }


        /// <summary>
        /// Initializes a new instance of the frmConfSelection class
        /// </summary>
        /// <param name="asyncModule3Calls">Mobile Asynchronous Call interface</param>
        public frmConfSelection(Galrotro.DeviceAccess.Contracts.IL1MobileAsyncCall asyncModule3Calls)
            : this(false, asyncModule3Calls)
        {
        }

        /// <summary>
        /// Initializes a new instance of the frmConfSelection class
        /// </summary>
        /// <param name="showInTaskbar">shows in taskbar or not</param>
        /// <param name="asyncModule3Calls">Mobile Asynchronous Call interface</param>
        public frmConfSelection(bool showInTaskbar, Galrotro.DeviceAccess.Contracts.IL1MobileAsyncCall asyncModule3Calls)
            : this(new DeviceEntry(null, asyncModule3Calls), showInTaskbar)
        {
        }        

        /// <summary>
        /// Lets OnPaint move focus to the Finish button on the first paint only, so later repaints
        /// leave focus where the user put it.
        /// </summary>
        bool onlyOnce = true;
        /// <summary>
        /// Initializes a new instance of the frmConfSelection class
        /// </summary>
        public frmConfSelection()
        {
            // This path has no tracing or error handling and sets no icon, and confDevice stays
            // null.
            this.InitializeComponent();
            this.SetSize();
            this.ShowInTaskbar = false;
            this.Text = Galrotro.Resources.Strings.DevConfirmTitle;
            this.btnBack.Text = Galrotro.Resources.Strings.ButtonBack;
            this.btnOK.Text = Galrotro.Resources.Strings.ButtonFinish;
            this.btnCancel.Text = Galrotro.Resources.Strings.ButtonCancel;
            this.btnHelp.Text = Galrotro.Resources.Strings.StringHelp; 
            this.btnBack.Enabled = false;
            this.lblConfS.Text = Galrotro.Resources.Strings.DevConfirmText;
            this.lblMakeText.Text = Galrotro.Resources.Strings.StringMake;
            this.lblConfMake.Text = "GUITest";
        }

        /// <summary>
        /// Initializes a new instance of the frmConfSelection class
        /// </summary>
        /// <param name="device">new device</param>
        /// <param name="showInTaskbar">shows in taskbar or not</param>
        public frmConfSelection(DeviceEntry device, bool showInTaskbar)
        {
            // Any exception during setup is logged and swallowed, so the form can still open
            // half-filled. For example, a null device is stored at the confDevice line, then
            // reading device.Model throws, and the device label keeps its designer text.
            using (Tracer pLog = new Tracer())
            {
                try
                {
                    this.InitializeComponent();
                    this.Icon = Galrotro.Resources.Images.MISALIA_app_icon;
                    // SetSize runs after InitializeComponent because it reads the positions of the
                    // controls created there.
                    this.SetSize();
                    this.HelpRequested += new HelpEventHandler(OnHelpRequested);
                    this.ShowInTaskbar = showInTaskbar;
                    this.Text = Galrotro.Resources.Strings.DevConfirmTitle;
                    this.btnBack.Text = Galrotro.Resources.Strings.ButtonBack;
                    this.btnOK.Text = Galrotro.Resources.Strings.ButtonFinish;
                    this.btnCancel.Text = Galrotro.Resources.Strings.ButtonCancel;
                    this.btnHelp.Text = Galrotro.Resources.Strings.StringHelp; 
                    this.btnBack.Enabled = false;
                    this.lblConfS.Text = Galrotro.Resources.Strings.DevConfirmText;
                    this.lblMakeText.Text = Galrotro.Resources.Strings.StringMake;
                    this.confDevice = device;
                    // With Model "X100" and Name "Phone" the label shows "X100". With Model null
                    // or "", it shows "Phone".
                    this.lblConfMake.Text = string.IsNullOrEmpty(device.Model) ? device.Name : device.Model;
                }
                catch (Exception ex)
                {
                    pLog.WriteErrorLine(ex);
                }
            }
        }

        private void SetSize()
        {

            // Each label is stretched to the client width, keeping a right margin equal to the
            // Cancel button's height. With the designer layout (client width 484, lblConfS.Left
            // 23), lblConfS gets 461 minus that height.
            lblConfS.Width = this.ClientSize.Width - lblConfS.Left -
                btnCancel.Height;
            // Fills the gap up to the value label: 120 - 23 = 97 pixels with the designer
            // positions.
            lblMakeText.Width = lblConfMake.Left - lblMakeText.Left;
            lblConfMake.Width = this.ClientSize.Width - lblConfMake.Left -
                btnCancel.Height;           
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (onlyOnce)
            {
                // Runs once per instance because the flag is cleared right after.
                btnOK.Focus();
                onlyOnce = false;
            }
        }


        /// <summary>
        /// Event Handler for back button
        /// </summary>
        /// <param name="sender">delegate</param>
        /// <param name="e">Event Arguments</param>
        private void btnBack_Click(object sender, EventArgs e)
        {
            using (Tracer pLog = new Tracer())
            {
                try
                {
                    // Abort is the result this dialog uses for going back. Hide leaves the
                    // instance undisposed, so the caller can still read its properties.
                    this.DialogResult = DialogResult.Abort;
                    this.Hide();


                }
                catch (Exception ex)
                {
                    pLog.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Event Handler for ok button
        /// </summary>
        /// <param name="sender">Delegate</param>
        /// <param name="e">Event Arguments</param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer pLog = new Tracer())
            {
                try
                {
                    // First the form moves to the position stored under its own name, which the
                    // Load handler saved.
                    this.loc = new Galrotro.Base.Contracts.Location(this.Name, this.DesktopLocation.X, this.DesktopLocation.Y);
                    this.loc = MisaliaSettings.ReadLocation(this.loc);
                    this.SetDesktopLocation(this.loc.X, this.loc.Y);

                    // The resulting position is then saved under the device-selection form's key,
                    // so that form opens where this one was.
                    this.loc = new Galrotro.Base.Contracts.Location("frmDeviceSelection", this.DesktopLocation.X, this.DesktopLocation.Y);
                    MisaliaSettings.SaveLocation(this.loc);
                    // Yes is the result this dialog uses for finishing. ConfDevice keeps the
                    // device passed to the constructor.
                    this.DialogResult = DialogResult.Yes;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    pLog.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Event Handler for cancel button
        /// </summary>
        /// <param name="sender">Delegate</param>
        /// <param name="e">Event Arguments</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer pLog = new Tracer())
            {
                try
                {
                    this.DialogResult = DialogResult.Cancel;
                    // Clearing the device after setting the result means a cancelled dialog never
                    // hands a device back through ConfDevice.
                    this.confDevice = null;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    pLog.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Event Handler for help button
        /// </summary>
        /// <param name="sender">Delegate</param>
        /// <param name="e">Event Arguments</param>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Opens the mobile-connect help file for the current language at this dialog's
                    // topic. Any failure is logged through the outer tracer and is not shown to
                    // the user.
                    using (Tracer pLog = new Tracer())
	                {
		                try
		                {
                            Galrotro.CommonDialogs.DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.ConfSelection);
		                }
		                catch (Exception ex)
		                {
			                tracer.WriteErrorLine(ex);
		                }
	                }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Event Handler for loading frame
        /// </summary>
        /// <param name="sender">Delegate</param>
        /// <param name="e">Event Arguments</param>
        private void frmConfSelection_Load(object sender, EventArgs e)
        {
            // The dialog starts where the add-device form was last stored. The position it ends up
            // at is then saved under this form's name, and the Finish handler reads it back from
            // there.
            this.loc = new Galrotro.Base.Contracts.Location("frmAddDevice", this.DesktopLocation.X, this.DesktopLocation.Y);
            this.loc = MisaliaSettings.ReadLocation(this.loc);
            this.SetDesktopLocation(this.loc.X, this.loc.Y);

            this.loc = new Galrotro.Base.Contracts.Location(this.Name, this.DesktopLocation.X, this.DesktopLocation.Y);
            MisaliaSettings.SaveLocation(this.loc); 
        }

        /// <summary>
        /// Shows the same help topic as the Help button when help is requested on the form, for
        /// example with F1. Errors are logged only.
        /// </summary>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            using (Tracer pLog = new Tracer())
            {
                try
                {
                    Galrotro.CommonDialogs.DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.ConfSelection);
                }
                catch (Exception ex)
                {
                    pLog.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns the components container, so this check is what
            // stops a null dereference when the form is disposed.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfSelection));
            this.btnBack = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblMakeText = new System.Windows.Forms.Label();
            this.lblConfS = new System.Windows.Forms.Label();
            this.lblConfMake = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(157, 180);
            this.btnOK.Size = new System.Drawing.Size(84, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(250, 180);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBack
            // 
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBack.Location = new System.Drawing.Point(66, 180);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(82, 23);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "???";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(342, 180);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(82, 23);
            this.btnHelp.TabIndex = 3;
            this.btnHelp.Text = "???";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // lblMakeText
            // 
            this.lblMakeText.BackColor = System.Drawing.Color.Transparent;
            this.lblMakeText.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblMakeText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblMakeText.Location = new System.Drawing.Point(23, 65);
            this.lblMakeText.Name = "lblMakeText";
            this.lblMakeText.Size = new System.Drawing.Size(42, 13);
            this.lblMakeText.TabIndex = 5;
            this.lblMakeText.Text = "?";
            // 
            // lblConfS
            // 
            this.lblConfS.BackColor = System.Drawing.Color.Transparent;
            this.lblConfS.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblConfS.Location = new System.Drawing.Point(23, 23);
            this.lblConfS.Name = "lblConfS";
            this.lblConfS.Size = new System.Drawing.Size(440, 31);
            this.lblConfS.TabIndex = 4;
            this.lblConfS.Text = "???";
            // 
            // lblConfMake
            // 
            this.lblConfMake.AutoEllipsis = true;
            this.lblConfMake.BackColor = System.Drawing.Color.Transparent;
            this.lblConfMake.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblConfMake.Location = new System.Drawing.Point(120, 65);
            this.lblConfMake.Name = "lblConfMake";
            this.lblConfMake.Size = new System.Drawing.Size(340, 14);
            this.lblConfMake.TabIndex = 6;
            this.lblConfMake.Text = "???";
            // 
            // frmConfSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 222);
            this.Controls.Add(this.lblConfMake);
            this.Controls.Add(this.lblMakeText);
            this.Controls.Add(this.lblConfS);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConfSelection";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.frmConfSelection_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.lblConfS, 0);
            this.Controls.SetChildIndex(this.lblMakeText, 0);
            this.Controls.SetChildIndex(this.lblConfMake, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);
        }
    }
}
