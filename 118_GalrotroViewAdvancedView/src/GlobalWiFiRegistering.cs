/*
 * Registration form with user and password fields laid out in a two-column table inside the base
 * rounded border, with the base help button beside a register button. Each time it is shown, the
 * fields are cleared and the user box takes focus. Clicking register raises RegisterClicked with a
 * DictionaryEntry whose key is the user text and whose value is the password text. DisableButtons
 * and EnableButtons toggle the register button and then defer to the base for the rest.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.AdvancedView
{
    internal class GlobalWiFiRegistering : GlobalWiFi, IGlobalWiFiRegisterView
    {
        #region Fields
        private Label lblUser;
        private Label lblPassword;
        private TableLayoutPanel tblCredentials;
        private TextBox txtPassword;
        private TextBox txtUser;
        private GlobalWiFiButton btnRegister;
        #endregion
        
        #region Events

        /// <summary>
        /// Key and Value carry the raw text of the user and password boxes; nothing is trimmed or
        /// validated here.
        /// </summary>
        public event EventHandler<GenericEventArgs<DictionaryEntry>> RegisterClicked;

        #endregion

        #region Behavior
        public GlobalWiFiRegistering()
        {
            Initialize();
            Header = StringsResolverProxy.GetString(Strings.GlobalWiFiHeaderRegister);
            // The header goes through StringsResolverProxy, while the label and button texts are
            // assigned straight from Strings.
            lblHeaderText.Text = Strings.GlobalWiFiRegisterText; 
            lblUser.Text = Strings.HelpDiagNetApnUser;
            lblPassword.Text = Strings.HelpDiagNetApnPwd;
            btnRegister.Text = Strings.ButtonRegister;
            btnRegister.Text = Strings.ButtonRegister;
            ShowInTaskbar = false;
            // LeftMouseButtonClick follows every Click, so keyboard activation of the button also
            // raises RegisterClicked.
            btnRegister.LeftMouseButtonClick += OnRegisterClicked;
        }
        
        public override void DisableButtons()
        {
            btnRegister.Enabled = false;
            base.DisableButtons();
        }

        public override void EnableButtons()
        {
            btnRegister.Enabled = true;
            base.EnableButtons();
        }

        protected override void OnShown(EventArgs e)
        {
            // Clearing on each show means a reopened view never keeps earlier credentials.
            ResetValues();
            base.OnShown(e);
            // Focus is set after the base has shown the form, since a control that is not yet
            // visible cannot take focus.
            txtUser.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The icon rectangle is drawn before base painting, so the base and Paint subscribers
            // draw on top of it.
            DrawIconRectangle(e);
            base.OnPaint(e);
        }
        #endregion

        private void Initialize()
        {
            lblUser = new Label();
            lblPassword = new Label();
            tblCredentials = new TableLayoutPanel();
            txtUser = new TextBox();
            txtPassword = new TextBox();
            btnRegister = new GlobalWiFiButton();
            // Layout stays suspended for the table and the form until the matching ResumeLayout
            // calls at the end of this method.
            tblCredentials.SuspendLayout();
            SuspendLayout();

            //
            //btnRegister
            //
            btnRegister.AutoSizeMode = AutoSizeMode.GrowOnly;
            btnRegister.Font = AppearanceFont;
            btnRegister.Size = new Size(125, 30);
            // The button's height stays between 25 and 35 pixels and its width at most 190.
            btnRegister.MinimumSize = new Size(0, 25);
            btnRegister.MaximumSize = new Size(190, 35);
            btnRegister.Anchor = AnchorStyles.Right;
            btnRegister.Dock = DockStyle.Right;
            btnRegister.Name = "btnRegister";
            btnRegister.TabIndex = 2;
            //
            //lblUser
            //
            lblUser.AutoSize = true;
            lblUser.Anchor = AnchorStyles.Left;
            lblUser.BackColor = SystemColors.Window;
            lblUser.Font = AppearanceFont;
            lblUser.Name = "lblUser";
            lblUser.Size = new Size(28, 13);
            lblUser.TabStop = false;
            lblUser.Text = string.Empty;
            //
            //lblPassword
            //
            lblPassword.AutoSize = true;
            lblPassword.Anchor = AnchorStyles.Left;
            lblPassword.BackColor = SystemColors.Window;
            lblPassword.Font = AppearanceFont;
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new Size(28, 13);
            lblPassword.TabStop = false;
            lblPassword.Text = string.Empty;
            //
            //tblCredentials
            //
            tblCredentials.BackColor = System.Drawing.Color.Transparent;
            tblCredentials.AutoSize = true;
            tblCredentials.ColumnCount = 2;
            // The label column takes 38 percent and the text column 62 percent, about 144 and 236
            // pixels of the 380-pixel table before padding.
            tblCredentials.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38F));
            tblCredentials.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 62F));
            tblCredentials.Controls.Add(lblUser, 0, 0);
            tblCredentials.Controls.Add(txtUser, 1, 0);
            tblCredentials.Controls.Add(lblPassword, 0, 1);
            tblCredentials.Controls.Add(txtPassword, 1, 1);
            // Row 2 holds no control; it is the 20-pixel absolute spacer row that separates the
            // buttons in row 3 from the password row.
            tblCredentials.Controls.Add(btnRegister, 1, 3);
            // The inherited help button sits left-docked in the label column, opposite the
            // right-docked register button.
            tblCredentials.Controls.Add(btnHelp, 0, 3);
            tblCredentials.Location = new Point(10, 45);
            tblCredentials.Name = "tblCredentials";
            tblCredentials.RowCount = 4;
            tblCredentials.RowStyles.Add(new RowStyle());
            tblCredentials.RowStyles.Add(new RowStyle());
            tblCredentials.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tblCredentials.RowStyles.Add(new RowStyle());
            tblCredentials.Size = new Size(380, 120);
            tblCredentials.MaximumSize = new Size(380, 120);
            tblCredentials.Dock = DockStyle.Top;
            tblCredentials.Anchor = AnchorStyles.Left;
            tblCredentials.Padding = new Padding(3);
            //
            //flowPanel
            //
            flowPanel.Controls.Remove(lblExplanation);
            //
            //roundedBorder
            //
            roundedBorder.Controls.Add(tblCredentials);
            roundedBorder.Size = new System.Drawing.Size(400, 170);
            //
            //GlobalWiFiRegistering
            //
            ClientSize = new Size(450, 420);
            // 
            // txtUser
            // 
            txtUser.AutoSize = true;
            txtUser.Anchor = AnchorStyles.Right;
            txtUser.Name = "txtUser";
            txtUser.Size = new Size(250, 20);
            txtUser.MinimumSize = new Size(190, 20);
            txtUser.TabIndex = 0;
            // 
            // txtPassword
            // 
            txtPassword.AutoSize = true;
            txtPassword.Anchor = AnchorStyles.Right;
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new Size(250, 20);
            txtPassword.MinimumSize = new Size(190, 20);
            // Masks the typed password with the system password character.
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.TabIndex = 1;
            //
            //btnHelp
            //
            btnHelp.AutoSizeMode = AutoSizeMode.GrowOnly;
            btnHelp.Size = new Size(125, 30);
            btnHelp.MinimumSize = new Size(0, 25);
            btnHelp.MaximumSize = new Size(190, 35);
            btnHelp.Anchor = AnchorStyles.Left;
            btnHelp.Dock = DockStyle.Left;
            btnHelp.TabStop = true;
            btnHelp.TabIndex = 2;
            //
            //GlobalWiFiRegistering
            //
            Name = "GlobalWiFiRegistering";

            tblCredentials.ResumeLayout(false);
            tblCredentials.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private void ResetValues()
        {
            txtUser.Text = string.Empty;
            txtPassword.Text = string.Empty;
        }

        /// <summary>
        /// The text is read at click time, so empty boxes are passed on as empty strings.
        /// </summary>
        private void OnRegisterClicked(object sender, EventArgs e)
        {
            if (RegisterClicked != null)
            {
                // The sender is this view, not the button that was clicked.
                RegisterClicked(this, new GenericEventArgs<DictionaryEntry>(new DictionaryEntry(txtUser.Text, txtPassword.Text)));
            }
        }
    }
}
