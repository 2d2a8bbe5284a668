namespace Galrotro.View.Options
{
    using System.Windows.Forms;
    using Galrotro.View.Shared;

    public partial class StartAndExitControl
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.rdbBackground = new System.Windows.Forms.RadioButton();
            this.rdNormal = new System.Windows.Forms.RadioButton();
            this.rdbNoStart = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.lbClose = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rdCloseBackground = new System.Windows.Forms.RadioButton();
            this.rdCloseNormal = new System.Windows.Forms.RadioButton();
            this.rdExit = new System.Windows.Forms.RadioButton();
            this.chkAsk = new System.Windows.Forms.CheckBox();
            this.optionsPageHeader = new OptionsPageHeader();
            this.childPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelExit = new System.Windows.Forms.Label();
            this.chkStartWhenDevicePluggedIn = new System.Windows.Forms.CheckBox();
            this.labelStartWhenDevicePluggedIn = new System.Windows.Forms.Label();
            this.labelExitWhenDeviceUnplugged = new System.Windows.Forms.Label();
            this.chkExitWhenDeviceUnplugged = new System.Windows.Forms.CheckBox();
            this.labelCloseNormal = new System.Windows.Forms.Label();
            this.labelAsk = new System.Windows.Forms.Label();
            this.labelCloseBackground = new System.Windows.Forms.Label();
            this.panelCloseOptions = new System.Windows.Forms.TableLayoutPanel();
            this.labelNoStart = new System.Windows.Forms.Label();
            this.labelNormal = new System.Windows.Forms.Label();
            this.labelBackground = new System.Windows.Forms.Label();
            this.childPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelCloseOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // rdbBackground
            // 
            this.rdbBackground.AutoSize = true;
            this.rdbBackground.Location = new System.Drawing.Point(3, 36);
            this.rdbBackground.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdbBackground.Name = "rdbBackground";
            this.rdbBackground.Size = new System.Drawing.Size(14, 13);
            this.rdbBackground.TabIndex = 11;
            this.rdbBackground.TabStop = true;
            this.rdbBackground.UseVisualStyleBackColor = true;
            this.rdbBackground.CheckedChanged += new System.EventHandler(this.rdbBackground_CheckedChanged);
            // 
            // rdNormal
            // 
            this.rdNormal.AutoSize = true;
            this.rdNormal.Location = new System.Drawing.Point(3, 55);
            this.rdNormal.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdNormal.Name = "rdNormal";
            this.rdNormal.Size = new System.Drawing.Size(14, 13);
            this.rdNormal.TabIndex = 12;
            this.rdNormal.UseVisualStyleBackColor = true;
            // 
            // rdbNoStart
            // 
            this.rdbNoStart.AutoSize = true;
            this.rdbNoStart.Location = new System.Drawing.Point(3, 74);
            this.rdbNoStart.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdbNoStart.Name = "rdbNoStart";
            this.rdbNoStart.Size = new System.Drawing.Size(14, 13);
            this.rdbNoStart.TabIndex = 13;
            this.rdbNoStart.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.panelCloseOptions.SetColumnSpan(this.label2, 2);
            this.label2.Location = new System.Drawing.Point(3, 10);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.label2.MaximumSize = new System.Drawing.Size(383, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(25, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "???";
            // 
            // lbClose
            // 
            this.lbClose.BackColor = System.Drawing.SystemColors.Control;
            this.lbClose.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.lbClose, 2);
            this.lbClose.Location = new System.Drawing.Point(0, 0);
            this.lbClose.Margin = new System.Windows.Forms.Padding(0);
            this.lbClose.Name = "lbClose";
            this.lbClose.Size = new System.Drawing.Size(374, 24);
            this.lbClose.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbClose.TabIndex = 5;
            this.lbClose.Text = "???";
            this.lbClose.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.label3, 2);
            this.label3.Location = new System.Drawing.Point(3, 28);
            this.label3.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.label3.MaximumSize = new System.Drawing.Size(383, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(25, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "???";
            // 
            // rdCloseBackground
            // 
            this.rdCloseBackground.AutoSize = true;
            this.rdCloseBackground.Location = new System.Drawing.Point(3, 54);
            this.rdCloseBackground.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdCloseBackground.Name = "rdCloseBackground";
            this.rdCloseBackground.Size = new System.Drawing.Size(14, 13);
            this.rdCloseBackground.TabIndex = 21;
            this.rdCloseBackground.TabStop = true;
            this.rdCloseBackground.UseVisualStyleBackColor = true;
            // 
            // rdCloseNormal
            // 
            this.rdCloseNormal.AutoSize = true;
            this.rdCloseNormal.Location = new System.Drawing.Point(3, 73);
            this.rdCloseNormal.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdCloseNormal.Name = "rdCloseNormal";
            this.rdCloseNormal.Size = new System.Drawing.Size(14, 13);
            this.rdCloseNormal.TabIndex = 22;
            this.rdCloseNormal.UseVisualStyleBackColor = true;
            // 
            // rdExit
            // 
            this.rdExit.AutoSize = true;
            this.rdExit.Location = new System.Drawing.Point(3, 92);
            this.rdExit.MaximumSize = new System.Drawing.Size(383, 0);
            this.rdExit.Name = "rdExit";
            this.rdExit.Size = new System.Drawing.Size(14, 13);
            this.rdExit.TabIndex = 23;
            this.rdExit.UseVisualStyleBackColor = true;
            // 
            // chkAsk
            // 
            this.chkAsk.AutoSize = true;
            this.chkAsk.Location = new System.Drawing.Point(3, 131);
            this.chkAsk.MaximumSize = new System.Drawing.Size(383, 0);
            this.chkAsk.Name = "chkAsk";
            this.chkAsk.Size = new System.Drawing.Size(15, 14);
            this.chkAsk.TabIndex = 30;
            this.chkAsk.UseVisualStyleBackColor = true;
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(3, 3);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(383, 83);
            this.optionsPageHeader.TabIndex = 0;
            this.optionsPageHeader.TabStop = false;
            // 
            // childPanel
            // 
            this.childPanel.AutoScroll = true;
            this.childPanel.Controls.Add(this.optionsPageHeader);
            this.childPanel.Controls.Add(this.panelCloseOptions);
            this.childPanel.Controls.Add(this.tableLayoutPanel1);
            this.childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.childPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.childPanel.Location = new System.Drawing.Point(0, 0);
            this.childPanel.Name = "childPanel";
            this.childPanel.Size = new System.Drawing.Size(410, 523);
            this.childPanel.TabIndex = 1;
            this.childPanel.TabStop = true;
            this.childPanel.WrapContents = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lbClose, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rdCloseBackground, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.rdExit, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.rdCloseNormal, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelExit, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.chkStartWhenDevicePluggedIn, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.labelStartWhenDevicePluggedIn, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.labelExitWhenDeviceUnplugged, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.chkExitWhenDeviceUnplugged, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.chkAsk, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelCloseNormal, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelAsk, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelCloseBackground, 1, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 199);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(383, 188);
            this.tableLayoutPanel1.TabIndex = 16;
            // 
            // labelExit
            // 
            this.labelExit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExit.AutoSize = true;
            this.labelExit.Location = new System.Drawing.Point(24, 92);
            this.labelExit.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelExit.Name = "labelExit";
            this.labelExit.Size = new System.Drawing.Size(25, 13);
            this.labelExit.TabIndex = 35;
            this.labelExit.Text = "???";
            // 
            // chkStartWhenDevicePluggedIn
            // 
            this.chkStartWhenDevicePluggedIn.AutoSize = true;
            this.chkStartWhenDevicePluggedIn.Location = new System.Drawing.Point(3, 151);
            this.chkStartWhenDevicePluggedIn.MaximumSize = new System.Drawing.Size(383, 0);
            this.chkStartWhenDevicePluggedIn.Name = "chkStartWhenDevicePluggedIn";
            this.chkStartWhenDevicePluggedIn.Size = new System.Drawing.Size(15, 14);
            this.chkStartWhenDevicePluggedIn.TabIndex = 31;
            this.chkStartWhenDevicePluggedIn.UseVisualStyleBackColor = true;
            // 
            // labelStartWhenDevicePluggedIn
            // 
            this.labelStartWhenDevicePluggedIn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelStartWhenDevicePluggedIn.AutoSize = true;
            this.labelStartWhenDevicePluggedIn.Location = new System.Drawing.Point(24, 151);
            this.labelStartWhenDevicePluggedIn.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelStartWhenDevicePluggedIn.Name = "labelStartWhenDevicePluggedIn";
            this.labelStartWhenDevicePluggedIn.Size = new System.Drawing.Size(25, 13);
            this.labelStartWhenDevicePluggedIn.TabIndex = 37;
            this.labelStartWhenDevicePluggedIn.Text = "???";
            // 
            // labelExitWhenDeviceUnplugged
            // 
            this.labelExitWhenDeviceUnplugged.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExitWhenDeviceUnplugged.AutoSize = true;
            this.labelExitWhenDeviceUnplugged.Location = new System.Drawing.Point(24, 171);
            this.labelExitWhenDeviceUnplugged.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelExitWhenDeviceUnplugged.Name = "labelExitWhenDeviceUnplugged";
            this.labelExitWhenDeviceUnplugged.Size = new System.Drawing.Size(25, 13);
            this.labelExitWhenDeviceUnplugged.TabIndex = 38;
            this.labelExitWhenDeviceUnplugged.Text = "???";
            // 
            // chkExitWhenDeviceUnplugged
            // 
            this.chkExitWhenDeviceUnplugged.AutoSize = true;
            this.chkExitWhenDeviceUnplugged.Location = new System.Drawing.Point(3, 171);
            this.chkExitWhenDeviceUnplugged.MaximumSize = new System.Drawing.Size(383, 0);
            this.chkExitWhenDeviceUnplugged.Name = "chkExitWhenDeviceUnplugged";
            this.chkExitWhenDeviceUnplugged.Size = new System.Drawing.Size(15, 14);
            this.chkExitWhenDeviceUnplugged.TabIndex = 32;
            this.chkExitWhenDeviceUnplugged.UseVisualStyleBackColor = true;
            // 
            // labelCloseNormal
            // 
            this.labelCloseNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseNormal.AutoSize = true;
            this.labelCloseNormal.Location = new System.Drawing.Point(24, 73);
            this.labelCloseNormal.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelCloseNormal.Name = "labelCloseNormal";
            this.labelCloseNormal.Size = new System.Drawing.Size(25, 13);
            this.labelCloseNormal.TabIndex = 34;
            this.labelCloseNormal.Text = "???";
            // 
            // labelAsk
            // 
            this.labelAsk.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelAsk.AutoSize = true;
            this.labelAsk.Location = new System.Drawing.Point(24, 131);
            this.labelAsk.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelAsk.Name = "labelAsk";
            this.labelAsk.Size = new System.Drawing.Size(25, 13);
            this.labelAsk.TabIndex = 36;
            this.labelAsk.Text = "???";
            // 
            // labelCloseBackground
            // 
            this.labelCloseBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseBackground.AutoSize = true;
            this.labelCloseBackground.Location = new System.Drawing.Point(24, 54);
            this.labelCloseBackground.MaximumSize = new System.Drawing.Size(375, 0);
            this.labelCloseBackground.Name = "labelCloseBackground";
            this.labelCloseBackground.Size = new System.Drawing.Size(25, 13);
            this.labelCloseBackground.TabIndex = 33;
            this.labelCloseBackground.Text = "???";
            // 
            // panelCloseOptions
            // 
            this.panelCloseOptions.AutoSize = true;
            this.panelCloseOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelCloseOptions.ColumnCount = 2;
            this.panelCloseOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.panelCloseOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.panelCloseOptions.Controls.Add(this.labelNoStart, 1, 3);
            this.panelCloseOptions.Controls.Add(this.labelNormal, 1, 2);
            this.panelCloseOptions.Controls.Add(this.labelBackground, 1, 1);
            this.panelCloseOptions.Controls.Add(this.label2, 0, 0);
            this.panelCloseOptions.Controls.Add(this.rdbBackground, 0, 1);
            this.panelCloseOptions.Controls.Add(this.rdNormal, 0, 2);
            this.panelCloseOptions.Controls.Add(this.rdbNoStart, 0, 3);
            this.panelCloseOptions.Location = new System.Drawing.Point(0, 89);
            this.panelCloseOptions.Margin = new System.Windows.Forms.Padding(0);
            this.panelCloseOptions.MaximumSize = new System.Drawing.Size(383, 0);
            this.panelCloseOptions.MinimumSize = new System.Drawing.Size(383, 0);
            this.panelCloseOptions.Name = "panelCloseOptions";
            this.panelCloseOptions.RowCount = 5;
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelCloseOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.panelCloseOptions.Size = new System.Drawing.Size(383, 110);
            this.panelCloseOptions.TabIndex = 15;
            // 
            // labelNoStart
            // 
            this.labelNoStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNoStart.AutoSize = true;
            this.labelNoStart.Location = new System.Drawing.Point(23, 74);
            this.labelNoStart.Name = "labelNoStart";
            this.labelNoStart.Size = new System.Drawing.Size(25, 13);
            this.labelNoStart.TabIndex = 41;
            this.labelNoStart.Text = "???";
            // 
            // labelNormal
            // 
            this.labelNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNormal.AutoSize = true;
            this.labelNormal.Location = new System.Drawing.Point(23, 55);
            this.labelNormal.Name = "labelNormal";
            this.labelNormal.Size = new System.Drawing.Size(25, 13);
            this.labelNormal.TabIndex = 40;
            this.labelNormal.Text = "???";
            // 
            // labelBackground
            // 
            this.labelBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelBackground.AutoSize = true;
            this.labelBackground.Location = new System.Drawing.Point(23, 36);
            this.labelBackground.Name = "labelBackground";
            this.labelBackground.Size = new System.Drawing.Size(25, 13);
            this.labelBackground.TabIndex = 39;
            this.labelBackground.Text = "???";
            // 
            // StartAndExitControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.childPanel);
            this.Name = "StartAndExitControl";
            this.Size = new System.Drawing.Size(410, 523);
            this.childPanel.ResumeLayout(false);
            this.childPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panelCloseOptions.ResumeLayout(false);
            this.panelCloseOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RadioButton rdbBackground;
        private System.Windows.Forms.RadioButton rdNormal;
        private System.Windows.Forms.RadioButton rdbNoStart;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbClose;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rdCloseBackground;
        private System.Windows.Forms.RadioButton rdCloseNormal;
        private System.Windows.Forms.RadioButton rdExit;
        private System.Windows.Forms.CheckBox chkAsk;
        private OptionsPageHeader optionsPageHeader;
        private System.Windows.Forms.FlowLayoutPanel childPanel;
        private System.Windows.Forms.CheckBox chkExitWhenDeviceUnplugged;
        private System.Windows.Forms.CheckBox chkStartWhenDevicePluggedIn;
        private System.Windows.Forms.TableLayoutPanel panelCloseOptions;
        private System.Windows.Forms.Label labelStartWhenDevicePluggedIn;
        private System.Windows.Forms.Label labelCloseBackground;
        private System.Windows.Forms.Label labelCloseNormal;
        private System.Windows.Forms.Label labelExit;
        private System.Windows.Forms.Label labelAsk;
        private System.Windows.Forms.Label labelNoStart;
        private System.Windows.Forms.Label labelNormal;
        private System.Windows.Forms.Label labelBackground;
        private System.Windows.Forms.Label labelExitWhenDeviceUnplugged;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
