namespace Galrotro.View.Options
{
    partial class AccountTypeControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rdContract = new System.Windows.Forms.RadioButton();
            this.rdPrepay = new System.Windows.Forms.RadioButton();
            this.optionsPageHeader = new Galrotro.View.Options.OptionsPageHeader();
            this.panelMarkets = new System.Windows.Forms.Panel();
            this.flowSegments = new System.Windows.Forms.FlowLayoutPanel();
            this.rdM1 = new System.Windows.Forms.RadioButton();
            this.rdM2 = new System.Windows.Forms.RadioButton();
            this.rdM3 = new System.Windows.Forms.RadioButton();
            this.listboxMarkets = new System.Windows.Forms.ListBox();
            this.flowBoth = new System.Windows.Forms.FlowLayoutPanel();
            this.panelAccount = new System.Windows.Forms.TableLayoutPanel();
            this.lbAccountTypes = new System.Windows.Forms.Label();
            this.panelMarkets.SuspendLayout();
            this.flowSegments.SuspendLayout();
            this.flowBoth.SuspendLayout();
            this.panelAccount.SuspendLayout();
            this.SuspendLayout();
            // 
            // rdContract
            // 
            this.rdContract.AutoSize = true;
            this.rdContract.Location = new System.Drawing.Point(3, 24);
            this.rdContract.Name = "rdContract";
            this.rdContract.Size = new System.Drawing.Size(53, 21);
            this.rdContract.TabIndex = 11;
            this.rdContract.TabStop = true;
            this.rdContract.Text = "???";
            this.rdContract.UseVisualStyleBackColor = true;
            this.rdContract.CheckedChanged += new System.EventHandler(this.rdContract_CheckedChanged);
            // 
            // rdPrepay
            // 
            this.rdPrepay.AutoSize = true;
            this.rdPrepay.Location = new System.Drawing.Point(3, 51);
            this.rdPrepay.Name = "rdPrepay";
            this.rdPrepay.Size = new System.Drawing.Size(53, 21);
            this.rdPrepay.TabIndex = 12;
            this.rdPrepay.Text = "???";
            this.rdPrepay.UseVisualStyleBackColor = true;
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(7, 0);
            this.optionsPageHeader.Margin = new System.Windows.Forms.Padding(4);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(400, 80);
            this.optionsPageHeader.TabIndex = 13;
            this.optionsPageHeader.TabStop = false;
            // 
            // panelMarkets
            // 
            this.panelMarkets.Controls.Add(this.flowSegments);
            this.panelMarkets.Controls.Add(this.listboxMarkets);
            this.panelMarkets.Location = new System.Drawing.Point(0, 75);
            this.panelMarkets.Margin = new System.Windows.Forms.Padding(0);
            this.panelMarkets.Name = "panelMarkets";
            this.panelMarkets.Size = new System.Drawing.Size(397, 126);
            this.panelMarkets.TabIndex = 16;
            // 
            // flowSegments
            // 
            this.flowSegments.Controls.Add(this.rdM1);
            this.flowSegments.Controls.Add(this.rdM2);
            this.flowSegments.Controls.Add(this.rdM3);
            this.flowSegments.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowSegments.Location = new System.Drawing.Point(0, 31);
            this.flowSegments.Name = "flowSegments";
            this.flowSegments.Size = new System.Drawing.Size(394, 94);
            this.flowSegments.TabIndex = 20;
            this.flowSegments.WrapContents = false;
            // 
            // rdM1
            // 
            this.rdM1.Location = new System.Drawing.Point(3, 3);
            this.rdM1.Name = "rdM1";
            this.rdM1.Size = new System.Drawing.Size(147, 24);
            this.rdM1.TabIndex = 17;
            this.rdM1.TabStop = true;
            this.rdM1.Text = "???";
            this.rdM1.UseVisualStyleBackColor = true;
            this.rdM1.Visible = false;
            // 
            // rdM2
            // 
            this.rdM2.Location = new System.Drawing.Point(3, 33);
            this.rdM2.Name = "rdM2";
            this.rdM2.Size = new System.Drawing.Size(147, 17);
            this.rdM2.TabIndex = 18;
            this.rdM2.Text = "???";
            this.rdM2.UseVisualStyleBackColor = true;
            this.rdM2.Visible = false;
            // 
            // rdM3
            // 
            this.rdM3.Location = new System.Drawing.Point(3, 56);
            this.rdM3.Name = "rdM3";
            this.rdM3.Size = new System.Drawing.Size(147, 17);
            this.rdM3.TabIndex = 19;
            this.rdM3.Text = "???";
            this.rdM3.UseVisualStyleBackColor = true;
            this.rdM3.Visible = false;
            // 
            // listboxMarkets
            // 
            this.listboxMarkets.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listboxMarkets.Enabled = false;
            this.listboxMarkets.FormattingEnabled = true;
            this.listboxMarkets.ItemHeight = 16;
            this.listboxMarkets.Location = new System.Drawing.Point(0, 42);
            this.listboxMarkets.Name = "listboxMarkets";
            this.listboxMarkets.Size = new System.Drawing.Size(397, 84);
            this.listboxMarkets.TabIndex = 16;
            this.listboxMarkets.Visible = false;
            this.listboxMarkets.SelectedIndexChanged += new System.EventHandler(this.listboxMarkets_SelectedIndexChanged);
            // 
            // flowBoth
            // 
            this.flowBoth.Controls.Add(this.panelAccount);
            this.flowBoth.Controls.Add(this.panelMarkets);
            this.flowBoth.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowBoth.Location = new System.Drawing.Point(7, 86);
            this.flowBoth.Margin = new System.Windows.Forms.Padding(0);
            this.flowBoth.Name = "flowBoth";
            this.flowBoth.Size = new System.Drawing.Size(400, 234);
            this.flowBoth.TabIndex = 17;
            // 
            // panelAccount
            // 
            this.panelAccount.AutoSize = true;
            this.panelAccount.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelAccount.ColumnCount = 1;
            this.panelAccount.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.panelAccount.Controls.Add(this.lbAccountTypes, 0, 0);
            this.panelAccount.Controls.Add(this.rdPrepay, 0, 2);
            this.panelAccount.Controls.Add(this.rdContract, 0, 1);
            this.panelAccount.Location = new System.Drawing.Point(0, 0);
            this.panelAccount.Margin = new System.Windows.Forms.Padding(0);
            this.panelAccount.Name = "panelAccount";
            this.panelAccount.RowCount = 3;
            this.panelAccount.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAccount.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAccount.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelAccount.Size = new System.Drawing.Size(397, 75);
            this.panelAccount.TabIndex = 15;
            // 
            // lbAccountTypes
            // 
            this.lbAccountTypes.BackColor = System.Drawing.SystemColors.Control;
            this.lbAccountTypes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbAccountTypes.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbAccountTypes.Location = new System.Drawing.Point(0, 0);
            this.lbAccountTypes.Margin = new System.Windows.Forms.Padding(0);
            this.lbAccountTypes.Name = "lbAccountTypes";
            this.lbAccountTypes.Size = new System.Drawing.Size(397, 21);
            this.lbAccountTypes.TabIndex = 17;
            this.lbAccountTypes.Text = "???";
            // 
            // AccountTypeControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowBoth);
            this.Controls.Add(this.optionsPageHeader);
            this.Name = "AccountTypeControl";
            this.Size = new System.Drawing.Size(410, 408);
            this.panelMarkets.ResumeLayout(false);
            this.flowSegments.ResumeLayout(false);
            this.flowBoth.ResumeLayout(false);
            this.flowBoth.PerformLayout();
            this.panelAccount.ResumeLayout(false);
            this.panelAccount.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton rdContract;
        private System.Windows.Forms.RadioButton rdPrepay;
        private OptionsPageHeader optionsPageHeader;
        private System.Windows.Forms.Panel panelMarkets;
        private System.Windows.Forms.ListBox listboxMarkets;
        private System.Windows.Forms.RadioButton rdM3;
        private System.Windows.Forms.RadioButton rdM2;
        private System.Windows.Forms.RadioButton rdM1;
        private System.Windows.Forms.FlowLayoutPanel flowBoth;
        private System.Windows.Forms.FlowLayoutPanel flowSegments;
        private System.Windows.Forms.TableLayoutPanel panelAccount;
        private System.Windows.Forms.Label lbAccountTypes;
    }
}
