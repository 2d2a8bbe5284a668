/*
 * Shows a modal dialog that asks how sync conflicts should be handled (automatically, manually or
 * ignored) and records the chosen option in the Auto, Manual and Ignore flags for the caller to
 * read after it closes. Each constructor runs InitializeComponent, derives spacing from the OK
 * button's height and then calls CommonInitialization. CommonInitialization fills in the localized
 * texts and lays out every control from the top down, replacing the designer positions. The OK and
 * Cancel handlers set DialogResult and hide the form. In the test-only constructor those handlers
 * return at once, so neither DialogResult nor the flags change.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    public class frmConflictManagementOptions : DialogFormBase
    {
        /// <summary>
        /// Layout unit equal to the OK button height plus one. With the designer height of 30 it is
        /// 31, which makes distanceHalf 15.
        /// </summary>
        readonly int distance;
        readonly int distanceHalf;
        /// <summary>
        /// Height of the title bar and borders, added back when the outer size is computed from the
        /// client layout.
        /// </summary>
        readonly int myBorder;
        /// <summary>
        /// Set only by the int constructor; it makes the OK and Cancel handlers return without
        /// doing anything.
        /// </summary>
        bool      uiTest;

        /// <summary>
        /// At most one of these flags becomes true, and only when OK is pressed. All three stay
        /// false after Cancel.
        /// </summary>
        internal bool Auto   { get; private set; } = false;
        internal bool Manual { get; private set; } = false;
        internal bool Ignore { get; private set; } = false;

        /// <summary>
        /// Lets OnPaint set the focus and cursor only on the first paint.
        /// </summary>
        private bool onlyOnce = true;

        private IContainer  components = null;
        private Button      btnHelp;
        private Label       lblInfo0;
        private RadioButton radioButtonAuto;
        private Label       lblInfo3;
        private RadioButton radioButtonManual;
        private Label       lblInfo4;
        private RadioButton radioButtonIgnore;
        private Label       lblInfo5;
        private PictureBox  pictureBoxWarning;


        /// <summary>
        /// Test constructor: the title omits the application name, and InitializeRadioButtons is
        /// not called.
        /// </summary>
        private frmConflictManagementOptions(int test)
        {
            uiTest = true;
            InitializeComponent();

            // The spacing must be read after InitializeComponent, because btnOK has its designer
            // size only from that point.
            distance = btnOK.Size.Height + 1;
            distanceHalf = distance / 2;
            myBorder = this.Size.Height - ClientSize.Height;
            Text = Strings.ManageConflictsTitle;

            CommonInitialization();
        }


        /// <summary>
        /// Uses the application name from the active profile as the title prefix.
        /// </summary>
        public frmConflictManagementOptions()
            : this(OpcoSettings.Profile.DisplayNames.ApplicationName)
        {
        }

        /// <summary>
        /// The title names the given application.
        /// </summary>
        protected frmConflictManagementOptions(string applicationName)
        {
            InitializeComponent();
            // Auto is the preselected choice.
            InitializeRadioButtons();

            distance = btnOK.Size.Height + 1;
            distanceHalf = distance / 2;
            myBorder = this.Size.Height - ClientSize.Height;
            Text = applicationName + @" " + Strings.ManageConflictsTitle;

            CommonInitialization();
        }


        /// <summary>
        /// Each Location below uses the Bottom of the control placed just before it, so the widths
        /// are set first and the order of placement must stay the same. The widths are set while
        /// the labels' designer heights are kept.
        /// </summary>
        private void CommonInitialization()
        {
            btnOK.Text     = Strings.ButtonOK;
            btnCancel.Text = Strings.ButtonCancel;
            btnHelp.Text   = Strings.StringHelp;

            lblInfo0.Text = StringsResolverProxy.GetString(Strings.ManageConflictsLbl0);
            lblInfo3.Text = StringsResolverProxy.GetString(Strings.ConflictOptionsLbl3);
            lblInfo4.Text = Strings.ConflictOptionsLbl4;
            lblInfo5.Text = Strings.ConflictOptionsLbl5;

            radioButtonAuto.Text   = Strings.ConflictOptionsRbAuto;
            radioButtonManual.Text = Strings.ConflictOptionsRbMan;
            radioButtonIgnore.Text = Strings.ConflictOptionsRbIgnore;

            pictureBoxWarning.Image = SystemIcons.Warning.ToBitmap();

            // The gap is left for the icon. With a 609-wide client and the 41-wide icon: 609 - 93
            // - 41 = 475.
            lblInfo0.Size = new Size(ClientSize.Width - 3 * distance - pictureBoxWarning.Width, lblInfo0.Size.Height);
            lblInfo3.Size = new Size(ClientSize.Width - 2 * distance, lblInfo3.Size.Height);
            lblInfo4.Size = new Size(ClientSize.Width - 2 * distance, lblInfo4.Size.Height);
            lblInfo5.Size = new Size(ClientSize.Width - 2 * distance, lblInfo5.Size.Height);

            radioButtonAuto.Size   = new Size(ClientSize.Width - 2 * distance, radioButtonAuto.Size.Height);
            radioButtonManual.Size = new Size(ClientSize.Width - 2 * distance, radioButtonManual.Size.Height);
            radioButtonIgnore.Size = new Size(ClientSize.Width - 2 * distance, radioButtonIgnore.Size.Height);

            pictureBoxWarning.Location = new Point(distance, distance);
            // The icon sits at x = 31, so lblInfo0 starts at 31 + 62 = 93.
            int left = pictureBoxWarning.Location.X + 2 * distance;

            lblInfo0.Location = new Point(left, distance);

            radioButtonAuto.Location = new Point(distance, lblInfo0.Bottom + distance);
            // Each description label sits directly under its radio button and is indented by half
            // a unit.
            lblInfo3.Location        = new Point(distance + distanceHalf, radioButtonAuto.Bottom);

            radioButtonManual.Location = new Point(distance, lblInfo3.Bottom + distance);
            lblInfo4.Location          = new Point(distance + distanceHalf, radioButtonManual.Bottom);

            radioButtonIgnore.Location = new Point(distance, lblInfo4.Bottom + distance);
            lblInfo5.Location          = new Point(distance + distanceHalf, radioButtonIgnore.Bottom);

            btnHelp.Top  = lblInfo5.Bottom + distance;
            // The buttons are right-aligned in one row: Help at the right edge, then Cancel and OK
            // to its left, with half a unit between each pair.
            btnHelp.Left = this.ClientSize.Width - distance - btnHelp.Size.Width;

            btnCancel.Top  = btnHelp.Top;
            btnCancel.Left = btnHelp.Left - distanceHalf - btnCancel.Width;

            btnOK.Top  = btnHelp.Top;
            btnOK.Left = btnCancel.Left  - distanceHalf - btnOK.Width;

            // Only the height changes. It leaves one unit below the buttons, and myBorder turns
            // the client height into the outer size.
            Size = new Size(Size.Width, btnHelp.Bottom + distance + myBorder);
        }

        
        private void InitializeRadioButtons()
        {
            radioButtonAuto.Checked = true;
        }


        private void OnButtonOKClick(object sender, System.EventArgs e)
        {
            if (uiTest)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                // The result is set before the flags are read, and any exception goes to
                // ReportError.
                DialogResult = DialogResult.OK;


                if (radioButtonAuto.Checked)
                {
                    Auto = true;
                }

                if (radioButtonManual.Checked)
                {
                    Manual = true;
                }

                if (radioButtonIgnore.Checked)
                {
                    Ignore = true;
                }

                // Hide, not Close, keeps the instance alive so the caller can still read the
                // flags.
                this.Hide();
            }
            catch (Exception ex)
            {
                DisplayMessages.ReportError(ex);
            }
        }


        private void OnButtonCancelClick(object sender, System.EventArgs e)
        {
            if (uiTest)
            {
                return;
            }
            try
            {
                DialogResult = DialogResult.Cancel;
                this.Hide();
            }
            catch (Exception ex)
            {
                DisplayMessages.ReportError(ex);
            }
        }


        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DisplayHelp();
        }

        private void OnButtonHelpClick(object sender, System.EventArgs e)
        {
            DisplayHelp();
        }

        /// <summary>
        /// Shared by F1 (HelpRequested) and the Help button; subclasses may point it to another
        /// topic.
        /// </summary>
        protected virtual void DisplayHelp()
        {
            try
            {
                DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.ResolveConflicts);
            }
            catch (Exception ex)
            {
                DisplayMessages.ReportError(ex);
            }
        }


        /// <summary>
        /// On the first paint only, this moves focus to OK and sets the wait cursor.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (onlyOnce == false)
                return;

            btnOK.Focus();
            onlyOnce = false;

            Cursor.Current = Cursors.WaitCursor;
        }


        // INITIALIZATION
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
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblInfo0 = new System.Windows.Forms.Label();
            this.radioButtonAuto = new System.Windows.Forms.RadioButton();
            this.lblInfo3 = new System.Windows.Forms.Label();
            this.radioButtonManual = new System.Windows.Forms.RadioButton();
            this.lblInfo4 = new System.Windows.Forms.Label();
            this.radioButtonIgnore = new System.Windows.Forms.RadioButton();
            this.lblInfo5 = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(224, 447);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Size = new System.Drawing.Size(105, 30);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.OnButtonOKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(345, 447);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Size = new System.Drawing.Size(105, 30);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(465, 447);
            this.btnHelp.Margin = new System.Windows.Forms.Padding(4);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(105, 30);
            this.btnHelp.TabIndex = 10;
            this.btnHelp.Text = "???";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.OnButtonHelpClick);
            // 
            // lblInfo0
            // 
            this.lblInfo0.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo0.Location = new System.Drawing.Point(103, 13);
            this.lblInfo0.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo0.Name = "lblInfo0";
            this.lblInfo0.Size = new System.Drawing.Size(481, 75);
            this.lblInfo0.TabIndex = 0;
            this.lblInfo0.Text = "???";
            // 
            // radioButtonAuto
            // 
            this.radioButtonAuto.AutoSize = true;
            this.radioButtonAuto.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonAuto.Checked = true;
            this.radioButtonAuto.Location = new System.Drawing.Point(31, 122);
            this.radioButtonAuto.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonAuto.Name = "radioButtonAuto";
            this.radioButtonAuto.Size = new System.Drawing.Size(53, 21);
            this.radioButtonAuto.TabIndex = 1;
            this.radioButtonAuto.TabStop = true;
            this.radioButtonAuto.Text = "???";
            this.radioButtonAuto.UseVisualStyleBackColor = false;
            // 
            // lblInfo3
            // 
            this.lblInfo3.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo3.Location = new System.Drawing.Point(51, 153);
            this.lblInfo3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo3.Name = "lblInfo3";
            this.lblInfo3.Size = new System.Drawing.Size(521, 59);
            this.lblInfo3.TabIndex = 2;
            this.lblInfo3.Text = "???";
            // 
            // radioButtonManual
            // 
            this.radioButtonManual.AutoSize = true;
            this.radioButtonManual.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonManual.Location = new System.Drawing.Point(31, 243);
            this.radioButtonManual.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonManual.Name = "radioButtonManual";
            this.radioButtonManual.Size = new System.Drawing.Size(53, 21);
            this.radioButtonManual.TabIndex = 3;
            this.radioButtonManual.TabStop = true;
            this.radioButtonManual.Text = "???";
            this.radioButtonManual.UseVisualStyleBackColor = false;
            // 
            // lblInfo4
            // 
            this.lblInfo4.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo4.Location = new System.Drawing.Point(51, 275);
            this.lblInfo4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo4.Name = "lblInfo4";
            this.lblInfo4.Size = new System.Drawing.Size(521, 39);
            this.lblInfo4.TabIndex = 4;
            this.lblInfo4.Text = "???";
            // 
            // radioButtonIgnore
            // 
            this.radioButtonIgnore.AutoSize = true;
            this.radioButtonIgnore.BackColor = System.Drawing.Color.Transparent;
            this.radioButtonIgnore.Location = new System.Drawing.Point(31, 345);
            this.radioButtonIgnore.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonIgnore.Name = "radioButtonIgnore";
            this.radioButtonIgnore.Size = new System.Drawing.Size(53, 21);
            this.radioButtonIgnore.TabIndex = 5;
            this.radioButtonIgnore.TabStop = true;
            this.radioButtonIgnore.Text = "???";
            this.radioButtonIgnore.UseVisualStyleBackColor = false;
            // 
            // lblInfo5
            // 
            this.lblInfo5.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo5.Location = new System.Drawing.Point(51, 377);
            this.lblInfo5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo5.Name = "lblInfo5";
            this.lblInfo5.Size = new System.Drawing.Size(521, 39);
            this.lblInfo5.TabIndex = 6;
            this.lblInfo5.Text = "???";
            // 
            // pictureBoxWarning
            // 
            this.pictureBoxWarning.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxWarning.Location = new System.Drawing.Point(13, 13);
            this.pictureBoxWarning.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.Size = new System.Drawing.Size(41, 42);
            this.pictureBoxWarning.TabIndex = 11;
            this.pictureBoxWarning.TabStop = false;
            // 
            // frmConflictManagementOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(609, 481);
            this.Controls.Add(this.pictureBoxWarning);
            this.Controls.Add(this.lblInfo5);
            this.Controls.Add(this.radioButtonIgnore);
            this.Controls.Add(this.lblInfo4);
            this.Controls.Add(this.radioButtonManual);
            this.Controls.Add(this.lblInfo3);
            this.Controls.Add(this.radioButtonAuto);
            this.Controls.Add(this.lblInfo0);
            this.Controls.Add(this.btnHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Location = new System.Drawing.Point(0, 0);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConflictManagementOptions";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.lblInfo0, 0);
            this.Controls.SetChildIndex(this.radioButtonAuto, 0);
            this.Controls.SetChildIndex(this.lblInfo3, 0);
            this.Controls.SetChildIndex(this.radioButtonManual, 0);
            this.Controls.SetChildIndex(this.lblInfo4, 0);
            this.Controls.SetChildIndex(this.radioButtonIgnore, 0);
            this.Controls.SetChildIndex(this.lblInfo5, 0);
            this.Controls.SetChildIndex(this.pictureBoxWarning, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
