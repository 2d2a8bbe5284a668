using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.View.Shared;

namespace Galrotro.View.Branding
{
    internal sealed partial class BrandingView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel;
        private TableLayoutPanel tableLayoutPanelOwnNumber;
        private AntiAliasedLinkLabel linkLabelOwnNumberHelp;
        private PictureBox pictureBoxLogo;
        private PictureBox pictureBoxPartnerLogo;
        private PictureBox pictureBoxSim;
        private AntiAliasedLabel labelOpCoName;
        private AntiAliasedLabel labelOwnNumber;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxPartnerLogo = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanelOwnNumber = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxSim = new System.Windows.Forms.PictureBox();
            this.labelOwnNumber = new Galrotro.View.Shared.AntiAliasedLabel();
            this.labelOpCoName = new Galrotro.View.Shared.AntiAliasedLabel();
            this.linkLabelOwnNumberHelp = new Galrotro.View.Shared.AntiAliasedLinkLabel();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).BeginInit();
            this.tableLayoutPanelOwnNumber.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSim)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.pictureBoxPartnerLogo, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanelOwnNumber, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureBoxLogo, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 66F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(218, 66);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // pictureBoxPartnerLogo
            // 
            this.pictureBoxPartnerLogo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.pictureBoxPartnerLogo.Location = new System.Drawing.Point(163, 11);
            this.pictureBoxPartnerLogo.Margin = new System.Windows.Forms.Padding(11);
            this.pictureBoxPartnerLogo.MaximumSize = new System.Drawing.Size(0, 44);
            this.pictureBoxPartnerLogo.MinimumSize = new System.Drawing.Size(44, 44);
            this.pictureBoxPartnerLogo.Name = "pictureBoxPartnerLogo";
            this.pictureBoxPartnerLogo.Size = new System.Drawing.Size(44, 44);
            this.pictureBoxPartnerLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxPartnerLogo.TabIndex = 2;
            this.pictureBoxPartnerLogo.TabStop = false;
            // 
            // tableLayoutPanelOwnNumber
            // 
            this.tableLayoutPanelOwnNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tableLayoutPanelOwnNumber.AutoSize = true;
            this.tableLayoutPanelOwnNumber.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOwnNumber.ColumnCount = 1;
            this.tableLayoutPanelOwnNumber.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOwnNumber.Controls.Add(this.pictureBoxSim, 0, 0);
            this.tableLayoutPanelOwnNumber.Controls.Add(this.labelOwnNumber, 0, 3);
            this.tableLayoutPanelOwnNumber.Controls.Add(this.labelOpCoName, 0, 1);
            this.tableLayoutPanelOwnNumber.Controls.Add(this.linkLabelOwnNumberHelp, 0, 2);
            this.tableLayoutPanelOwnNumber.Location = new System.Drawing.Point(66, 0);
            this.tableLayoutPanelOwnNumber.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelOwnNumber.Name = "tableLayoutPanelOwnNumber";
            this.tableLayoutPanelOwnNumber.RowCount = 4;
            this.tableLayoutPanelOwnNumber.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOwnNumber.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOwnNumber.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOwnNumber.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelOwnNumber.Size = new System.Drawing.Size(86, 66);
            this.tableLayoutPanelOwnNumber.TabIndex = 1;
            // 
            // pictureBoxSim
            // 
            this.pictureBoxSim.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pictureBoxSim.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxSim.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxSim.Name = "pictureBoxSim";
            this.pictureBoxSim.Size = new System.Drawing.Size(86, 28);
            this.pictureBoxSim.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxSim.TabIndex = 1;
            this.pictureBoxSim.TabStop = false;
            // 
            // labelOwnNumber
            // 
            this.labelOwnNumber.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelOwnNumber.AutoSize = true;
            this.labelOwnNumber.Location = new System.Drawing.Point(0, 57);
            this.labelOwnNumber.Margin = new System.Windows.Forms.Padding(0);
            this.labelOwnNumber.MaximumSize = new System.Drawing.Size(0, 14);
            this.labelOwnNumber.Name = "labelOwnNumber";
            this.labelOwnNumber.Size = new System.Drawing.Size(85, 14);
            this.labelOwnNumber.TabIndex = 0;
            this.labelOwnNumber.Text = "labelOwnNumber";
            this.labelOwnNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelOpCoName
            // 
            this.labelOpCoName.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.labelOpCoName.AutoSize = true;
            this.labelOpCoName.Location = new System.Drawing.Point(1, 28);
            this.labelOpCoName.Margin = new System.Windows.Forms.Padding(0);
            this.labelOpCoName.MaximumSize = new System.Drawing.Size(0, 14);
            this.labelOpCoName.Name = "labelOpCoName";
            this.labelOpCoName.Size = new System.Drawing.Size(84, 13);
            this.labelOpCoName.TabIndex = 1;
            this.labelOpCoName.Text = "labelOpCoName";
            this.labelOpCoName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // linkLabelOwnNumberHelp
            // 
            this.linkLabelOwnNumberHelp.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.linkLabelOwnNumberHelp.AutoSize = true;
            this.linkLabelOwnNumberHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.linkLabelOwnNumberHelp.Location = new System.Drawing.Point(0, 41);
            this.linkLabelOwnNumberHelp.Margin = new System.Windows.Forms.Padding(0);
            this.linkLabelOwnNumberHelp.MaximumSize = new System.Drawing.Size(0, 16);
            this.linkLabelOwnNumberHelp.Name = "linkLabelOwnNumberHelp";
            this.linkLabelOwnNumberHelp.Size = new System.Drawing.Size(85, 16);
            this.linkLabelOwnNumberHelp.TabIndex = 1;
            this.linkLabelOwnNumberHelp.TabStop = true;
            this.linkLabelOwnNumberHelp.Text = "linkLabelOwnNumberHelp";
            this.linkLabelOwnNumberHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabelOwnNumberHelp.Click += new System.EventHandler(this.OnShowOwnNumberHelp);
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pictureBoxLogo.Location = new System.Drawing.Point(11, 11);
            this.pictureBoxLogo.Margin = new System.Windows.Forms.Padding(11);
            this.pictureBoxLogo.MaximumSize = new System.Drawing.Size(0, 44);
            this.pictureBoxLogo.MinimumSize = new System.Drawing.Size(44, 44);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(44, 44);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxLogo.TabIndex = 1;
            this.pictureBoxLogo.TabStop = false;
            // 
            // BrandingView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "BrandingView";
            this.Size = new System.Drawing.Size(218, 66);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPartnerLogo)).EndInit();
            this.tableLayoutPanelOwnNumber.ResumeLayout(false);
            this.tableLayoutPanelOwnNumber.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSim)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
