/*
 * Lays out the WLAN profile dialog as an outer group holding the SSID box, a preference group with
 * two radio buttons, and a security group of combo boxes, a key box and check boxes. InitResources
 * runs after this layout and replaces the placeholder texts.
 */
namespace Galrotro.View.SecondaryWindows
{
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.Resources;

    /// <summary>
    /// View for create/edit WLan profile.
    /// </summary>
    internal sealed partial class CreateOrEditWlanProfile : DialogFormBase
    {
        private GroupBox grpPreference;
        private GroupBox grpSecurity;
        private Label labelSSID;
        private Label labelConnectionType;
        private Label labelConnectionMode;
        private Label labelAuthenticationType;
        private GroupBox grbGlobals;
        private CheckBox checkBoxShowKey;
        private Label labelOtherWLan;
        private Label labelPreferredWLan;
        private Label labelNetworkKey;
        private Label labelKeyType;
        private Label labelEncryptionType;
        private RadioButton radioButtonOtherWlan;
        private RadioButton radioButtonPreferredWlan;
        private CheckBox checkBoxStartVpn;
        private TextBox textBoxSsid;
        private TextBox textBoxNetworkKey;
        private ComboBox comboBoxConnectionType;
        private ComboBox comboBoxConnectionMode;
        private ComboBox comboBoxSecurityType;
        private ComboBox comboBoxEncryptionType;
        private ComboBox comboBoxPasswordType;

        /// <summary>
        /// Reads displayResolutionHeight, so the constructor must set it first. Below 700 pixels,
        /// the groups shrink and the buttons move up, making the client area 420 rather than 500
        /// pixels high.
        /// </summary>
        private void InitializeComponent()
        {
            this.grbGlobals = new System.Windows.Forms.GroupBox();
            this.grpPreference = new System.Windows.Forms.GroupBox();
            this.labelOtherWLan = new System.Windows.Forms.Label();
            this.labelPreferredWLan = new System.Windows.Forms.Label();
            this.radioButtonOtherWlan = new System.Windows.Forms.RadioButton();
            this.radioButtonPreferredWlan = new System.Windows.Forms.RadioButton();
            this.labelSSID = new System.Windows.Forms.Label();
            this.textBoxSsid = new System.Windows.Forms.TextBox();
            this.grpSecurity = new System.Windows.Forms.GroupBox();
            this.checkBoxShowKey = new System.Windows.Forms.CheckBox();
            this.labelConnectionType = new System.Windows.Forms.Label();            
            this.labelConnectionMode = new System.Windows.Forms.Label();
            this.labelAuthenticationType = new System.Windows.Forms.Label();            
            this.labelEncryptionType = new System.Windows.Forms.Label();
            this.labelNetworkKey = new System.Windows.Forms.Label();
            this.labelKeyType = new System.Windows.Forms.Label();
            this.comboBoxConnectionType = new System.Windows.Forms.ComboBox();
            this.comboBoxConnectionMode = new System.Windows.Forms.ComboBox();
            this.comboBoxSecurityType = new System.Windows.Forms.ComboBox();
            this.comboBoxEncryptionType = new System.Windows.Forms.ComboBox();            
            this.textBoxNetworkKey = new System.Windows.Forms.TextBox();
            this.comboBoxPasswordType = new System.Windows.Forms.ComboBox();
            this.checkBoxStartVpn = new System.Windows.Forms.CheckBox();
            this.grbGlobals.SuspendLayout();
            this.grpPreference.SuspendLayout();
            this.grpSecurity.SuspendLayout();
            this.SuspendLayout();

            //
            // btnOK
            //
            this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(343, 467);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 13;
            this.btnOK.Visible = false;

            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(343, 467);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Visible = false;

            //
            // View
            //
            this.grbGlobals.BackColor = System.Drawing.Color.Transparent;
            this.grbGlobals.Controls.Add(this.grpPreference);
            this.grbGlobals.Controls.Add(this.labelSSID);
            this.grbGlobals.Controls.Add(this.textBoxSsid);
            this.grbGlobals.Controls.Add(this.grpSecurity);
            this.grbGlobals.Name = "grbGlobals";
            this.grbGlobals.Location = new System.Drawing.Point(14, 6);
            this.grbGlobals.Size = new System.Drawing.Size(404, 450);            
            this.grbGlobals.TabIndex = 22;
            this.grbGlobals.TabStop = false;

            this.grpPreference.BackColor = System.Drawing.Color.Transparent;
            this.grpPreference.Controls.Add(this.labelOtherWLan);
            this.grpPreference.Controls.Add(this.labelPreferredWLan);
            this.grpPreference.Controls.Add(this.radioButtonOtherWlan);
            this.grpPreference.Controls.Add(this.radioButtonPreferredWlan);
            this.grpPreference.FlatStyle = FlatStyle.Popup;
            this.grpPreference.Name = "grpPreference";
            this.grpPreference.Location = new System.Drawing.Point(14, 48);
            this.grpPreference.Size = new System.Drawing.Size(376, 113);            
            this.grpPreference.TabIndex = 25;
            this.grpPreference.TabStop = false;
            this.grpPreference.Text = "???";

            //
            // labelOtherWLan
            //
            this.labelOtherWLan.AutoSize = true;
            this.labelOtherWLan.Location = new System.Drawing.Point(38, 84);
            this.labelOtherWLan.Name = "labelOtherWLan";
            this.labelOtherWLan.Size = new System.Drawing.Size(25, 13);
            this.labelOtherWLan.TabIndex = 0;
            this.labelOtherWLan.Text = "???";

            //
            // labelPreferredWLan
            //
            this.labelPreferredWLan.AutoSize = true;
            this.labelPreferredWLan.Location = new System.Drawing.Point(38, 43);
            this.labelPreferredWLan.Name = "labelPreferredWLan";
            this.labelPreferredWLan.Size = new System.Drawing.Size(25, 13);
            this.labelPreferredWLan.TabIndex = 1;
            this.labelPreferredWLan.Text = "???";

            //
            // radioButtonOtherWlan
            //
            this.radioButtonOtherWlan.AutoSize = true;   
            this.radioButtonOtherWlan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonOtherWlan.Location = new System.Drawing.Point(21, 64);
            this.radioButtonOtherWlan.Name = "radioButtonOtherWLan";
            this.radioButtonOtherWlan.Size = new System.Drawing.Size(93, 17);
            this.radioButtonOtherWlan.TabIndex = 2;
            this.radioButtonOtherWlan.UseVisualStyleBackColor = true;            

            //
            // radioButtonPreferredWlan
            //
            this.radioButtonPreferredWlan.AutoSize = true;
            this.radioButtonPreferredWlan.Checked = true;
            this.radioButtonPreferredWlan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radioButtonPreferredWlan.Location = new System.Drawing.Point(21, 24);
            this.radioButtonPreferredWlan.Name = "radioButtonPreferredWLan";
            this.radioButtonPreferredWlan.Size = new System.Drawing.Size(114, 17);
            this.radioButtonPreferredWlan.TabIndex = 1;
            this.radioButtonPreferredWlan.TabStop = true;
            this.radioButtonPreferredWlan.UseVisualStyleBackColor = true;            
            
            //
            // labelSSID
            //
            this.labelSSID.AutoSize = true;
            this.labelSSID.BackColor = System.Drawing.Color.Transparent;
            this.labelSSID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSSID.Location = new System.Drawing.Point(38, 17);            
            this.labelSSID.Name = "labelSSID";
            this.labelSSID.Size = new System.Drawing.Size(172, 13);
            this.labelSSID.TabIndex = 27;
            this.labelSSID.Text = "SSID (Service Set Identifier):";
            
            //
            // textBoxSsid
            //
            this.textBoxSsid.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSsid.Location = new System.Drawing.Point(241, 14);
            this.textBoxSsid.MaxLength = 32;
            this.textBoxSsid.Name = "textBoxSSID";
            this.textBoxSsid.Size = new System.Drawing.Size(128, 20);
            this.textBoxSsid.TabIndex = 0;            
            
            //
            // grpSecurity
            //
            this.grpSecurity.BackColor = System.Drawing.Color.Transparent;
            this.grpSecurity.Controls.Add(this.checkBoxShowKey);           
            this.grpSecurity.Controls.Add(this.labelConnectionType);
            this.grpSecurity.Controls.Add(this.labelConnectionMode);
            this.grpSecurity.Controls.Add(this.labelAuthenticationType);
            this.grpSecurity.Controls.Add(this.labelEncryptionType);
            this.grpSecurity.Controls.Add(this.labelNetworkKey);
            this.grpSecurity.Controls.Add(this.labelKeyType);           
            this.grpSecurity.Controls.Add(this.comboBoxConnectionType);
            this.grpSecurity.Controls.Add(this.comboBoxConnectionMode);
            this.grpSecurity.Controls.Add(this.comboBoxSecurityType);
            this.grpSecurity.Controls.Add(this.comboBoxEncryptionType);
            this.grpSecurity.Controls.Add(this.textBoxNetworkKey);
            this.grpSecurity.Controls.Add(this.comboBoxPasswordType);
            this.grpSecurity.Controls.Add(this.checkBoxStartVpn);

            this.grpSecurity.FlatStyle = FlatStyle.Popup;
            this.grpSecurity.Name = "grpSecurity";
            this.grpSecurity.Location = new System.Drawing.Point(14, 176);
            this.grpSecurity.Size = new System.Drawing.Size(376, 259);            
            this.grpSecurity.TabIndex = 26;
            this.grpSecurity.TabStop = false;
            this.grpSecurity.Text = "???";            
            
            //
            // labelConnectionType
            //
            this.labelConnectionType.AutoEllipsis = true;
            this.labelConnectionType.BackColor = System.Drawing.Color.Transparent;
            this.labelConnectionType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConnectionType.Location = new System.Drawing.Point(19, 25);
            this.labelConnectionType.Name = "labelConnectionType";
            this.labelConnectionType.Size = new System.Drawing.Size(122, 13);
            this.labelConnectionType.TabIndex = 11;
            this.labelConnectionType.Text = "???";
            
            //
            // labelConnectionMode
            //
            this.labelConnectionMode.AutoEllipsis = true;
            this.labelConnectionMode.BackColor = System.Drawing.Color.Transparent;
            this.labelConnectionMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelConnectionMode.Location = new System.Drawing.Point(19, 53);
            this.labelConnectionMode.Name = "labelConnectionMode";
            this.labelConnectionMode.Size = this.labelConnectionType.Size;
            this.labelConnectionMode.TabIndex = 12;
            this.labelConnectionMode.Text = "Mode";
            
            //
            // labelAuthenticationType
            //
            this.labelAuthenticationType.AutoEllipsis = true;
            this.labelAuthenticationType.BackColor = System.Drawing.Color.Transparent;
            this.labelAuthenticationType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAuthenticationType.Location = new System.Drawing.Point(19, 81);
            this.labelAuthenticationType.Name = "labelAuthenticationType";
            this.labelAuthenticationType.Size = this.labelConnectionType.Size;
            this.labelAuthenticationType.TabIndex = 13;
            this.labelAuthenticationType.Text = "Security type";
            
            //
            // labelEncryptionType
            //
            this.labelEncryptionType.AutoEllipsis = true;
            this.labelEncryptionType.BackColor = System.Drawing.Color.Transparent;
            this.labelEncryptionType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelEncryptionType.Location = new System.Drawing.Point(19, 109);
            this.labelEncryptionType.Name = "labelEncryptionType";
            this.labelEncryptionType.Size = this.labelConnectionType.Size;
            this.labelEncryptionType.TabIndex = 14;
            this.labelEncryptionType.Text = "Encryption type";
            
            //
            // labelNetworkKey
            //
            this.labelNetworkKey.AutoEllipsis = true;
            this.labelNetworkKey.BackColor = System.Drawing.Color.Transparent;
            this.labelNetworkKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNetworkKey.Location = new System.Drawing.Point(19, 169);
            this.labelNetworkKey.Name = "labelNetworkKey";
            this.labelNetworkKey.Size = this.labelConnectionType.Size;
            this.labelNetworkKey.TabIndex = 15;
            this.labelNetworkKey.Text = "Key";
            
            //
            // labelKeyType
            //
            this.labelKeyType.AutoEllipsis = true;
            this.labelKeyType.BackColor = System.Drawing.Color.Transparent;
            this.labelKeyType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelKeyType.Location = new System.Drawing.Point(19, 137);
            this.labelKeyType.Name = "labelKeyType";
            this.labelKeyType.Size = this.labelConnectionType.Size;
            this.labelKeyType.TabIndex = 16;
            this.labelKeyType.Text = "Key type";            

            int xPos = 150;
            int width = 205;

            //
            // comboBoxConnectionType
            //
            this.comboBoxConnectionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConnectionType.FormattingEnabled = true;
            this.comboBoxConnectionType.Location = new System.Drawing.Point(xPos, 21);
            this.comboBoxConnectionType.Name = "comboBoxConnectionType";
            this.comboBoxConnectionType.Size = new System.Drawing.Size(width, 21);
            this.comboBoxConnectionType.TabIndex = 3;
            
            //
            // comboBoxConnectionMode
            //
            this.comboBoxConnectionMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxConnectionMode.FormattingEnabled = true;
            this.comboBoxConnectionMode.Location = new System.Drawing.Point(xPos, 50);
            this.comboBoxConnectionMode.Name = "comboBoxConnectionMode";
            this.comboBoxConnectionMode.Size = new System.Drawing.Size(width, 21);
            this.comboBoxConnectionMode.TabIndex = 4;
            
            //
            // comboBoxSecurityType
            //
            this.comboBoxSecurityType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSecurityType.FormattingEnabled = true;
            this.comboBoxSecurityType.Location = new System.Drawing.Point(xPos, 79);
            this.comboBoxSecurityType.Name = "comboBoxSecurityType";
            this.comboBoxSecurityType.Size = new System.Drawing.Size(width, 21);
            this.comboBoxSecurityType.TabIndex = 5;

            //
            // comboBoxEncryptionType
            //
            this.comboBoxEncryptionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEncryptionType.FormattingEnabled = true;
            this.comboBoxEncryptionType.Location = new System.Drawing.Point(xPos, 108);
            this.comboBoxEncryptionType.Name = "comboBoxEncryptionType";
            this.comboBoxEncryptionType.Size = new System.Drawing.Size(width, 21);
            this.comboBoxEncryptionType.TabIndex = 6;         
            
            //
            // textBoxNetworkKey
            //
            this.textBoxNetworkKey.Location = new System.Drawing.Point(xPos, 170);
            this.textBoxNetworkKey.Name = "textBoxNetworkKey";
            this.textBoxNetworkKey.PasswordChar = '?';
            this.textBoxNetworkKey.Size = new System.Drawing.Size(width, 20);
            this.textBoxNetworkKey.TabIndex = 9;
            this.textBoxNetworkKey.UseSystemPasswordChar = true;           
            
            //
            // comboBoxPasswordType
            //
            this.comboBoxPasswordType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxPasswordType.FormattingEnabled = true;
            this.comboBoxPasswordType.Location = new System.Drawing.Point(xPos, 137);
            this.comboBoxPasswordType.Name = "comboBoxPasswordType";
            this.comboBoxPasswordType.Size = new System.Drawing.Size(width, 21);
            this.comboBoxPasswordType.TabIndex = 7;
            
            //
            // checkBoxShowKey
            //
            this.checkBoxShowKey.AutoEllipsis = true;
            this.checkBoxShowKey.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxShowKey.Location = new System.Drawing.Point(xPos, 198);
            this.checkBoxShowKey.Name = "checkBoxShowKey";
            this.checkBoxShowKey.Size = this.comboBoxPasswordType.Size;
            this.checkBoxShowKey.TabIndex = 10;
            this.checkBoxShowKey.Text = "???";
            this.checkBoxShowKey.UseVisualStyleBackColor = false;
            
            //
            // checkBoxStartVpn
            //
            this.checkBoxStartVpn.AutoEllipsis = true;
            this.checkBoxStartVpn.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxStartVpn.Location = new System.Drawing.Point(19, 226);
            this.checkBoxStartVpn.Name = "checkBoxStartVpn";
            this.checkBoxStartVpn.Size = this.labelConnectionType.Size + this.comboBoxPasswordType.Size;
            this.checkBoxStartVpn.TabIndex = 11;
            this.checkBoxStartVpn.Text = "???";
            this.checkBoxStartVpn.UseVisualStyleBackColor = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(429, 500);            
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;

            // retro-compatibility for small displays, i.e. 800x480            
            if (this.displayResolutionHeight > 0 && this.displayResolutionHeight < 700)
            {
                this.btnOK.Location = new System.Drawing.Point(343, 391);
                this.btnCancel.Location = new System.Drawing.Point(343, 391);
                this.checkBoxStartVpn.Location = new System.Drawing.Point(19, 212);
                this.grbGlobals.Location = new System.Drawing.Point(14, 1);            
                this.grbGlobals.Size = new System.Drawing.Size(404, 385);               
                this.grpPreference.Location = new System.Drawing.Point(14, 33);
                this.grpPreference.Size = new System.Drawing.Size(376, 105);       
                this.grpSecurity.Location = new System.Drawing.Point(14, 138);
                this.grpSecurity.Size = new System.Drawing.Size(376, 239);                
                this.ClientSize = new System.Drawing.Size(429, 420);
            }

            this.Controls.Add(this.grbGlobals);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Icon = null;
            this.Name = "View";
            this.grbGlobals.ResumeLayout(false);
            this.grbGlobals.PerformLayout();
            this.grpPreference.ResumeLayout(false);
            this.grpPreference.PerformLayout();
            this.grpSecurity.ResumeLayout(false);
            this.grpSecurity.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
