namespace Galrotro.View.SecondaryWindows
{
    partial class AccountTypeSelectionWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The panel header.
        /// </summary>
        protected System.Windows.Forms.Panel panelHeader;

        /// <summary>
        /// The picture box.
        /// </summary>
        protected System.Windows.Forms.PictureBox pictureBox;

        /// <summary>
        /// The table layout panel.
        /// </summary>
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanel;

        /// <summary>
        /// The label caption.
        /// </summary>
        protected System.Windows.Forms.Label labelCaption;

        /// <summary>
        /// The label sub caption.
        /// </summary>
        protected System.Windows.Forms.Label labelSubCaption;

        /// <summary>
        /// The main panel.
        /// </summary>
        protected System.Windows.Forms.Panel mainPanel;

        /// <summary>
        /// The table layout panel market segments.
        /// </summary>
        protected System.Windows.Forms.TableLayoutPanel tableLayoutPanelMarketSegments;

        /// <summary>
        /// The control button panel.
        /// </summary>
        protected Galrotro.View.Shared.ControlButtonPanel controlButtonPanel;
        
        #region Windows Form Designer generated code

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
            this.panelHeader = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelCaption = new System.Windows.Forms.Label();
            this.labelSubCaption = new System.Windows.Forms.Label();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanelMarketSegments = new System.Windows.Forms.TableLayoutPanel();
            this.controlButtonPanel = new Galrotro.View.Shared.ControlButtonPanel();
            this.panelHeader.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.AutoSize = true;
            this.panelHeader.Controls.Add(this.tableLayoutPanel);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(637, 85);
            this.panelHeader.TabIndex = 1;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.pictureBox, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.labelCaption, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labelSubCaption, 1, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(637, 85);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(20, 10);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(20, 10, 10, 10);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // labelCaption
            // 
            this.labelCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCaption.AutoSize = true;
            this.labelCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCaption.Location = new System.Drawing.Point(72, 16);
            this.labelCaption.Margin = new System.Windows.Forms.Padding(10, 0, 10, 20);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(54, 16);
            this.labelCaption.TabIndex = 1;
            this.labelCaption.Text = "Caption";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelSubCaption
            // 
            this.labelSubCaption.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSubCaption.AutoSize = true;
            this.labelSubCaption.Location = new System.Drawing.Point(72, 52);
            this.labelSubCaption.Margin = new System.Windows.Forms.Padding(10, 0, 10, 20);
            this.labelSubCaption.Name = "labelSubCaption";
            this.labelSubCaption.Size = new System.Drawing.Size(65, 13);
            this.labelSubCaption.TabIndex = 2;
            this.labelSubCaption.Text = "Caption Sub";
            this.labelSubCaption.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSize = true;
            this.mainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainPanel.Controls.Add(this.tableLayoutPanelMarketSegments);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mainPanel.Location = new System.Drawing.Point(0, 85);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Padding = new System.Windows.Forms.Padding(20);
            this.mainPanel.Size = new System.Drawing.Size(637, 40);
            this.mainPanel.TabIndex = 2;
            // 
            // tableLayoutPanelMarketSegments
            // 
            this.tableLayoutPanelMarketSegments.AutoSize = true;
            this.tableLayoutPanelMarketSegments.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelMarketSegments.ColumnCount = 2;
            this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMarketSegments.Location = new System.Drawing.Point(20, 0);
            this.tableLayoutPanelMarketSegments.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelMarketSegments.MaximumSize = new System.Drawing.Size(599, 0);
            this.tableLayoutPanelMarketSegments.MinimumSize = new System.Drawing.Size(599, 0);
            this.tableLayoutPanelMarketSegments.Name = "tableLayoutPanelMarketSegments";
            this.tableLayoutPanelMarketSegments.Size = new System.Drawing.Size(599, 0);
            this.tableLayoutPanelMarketSegments.TabIndex = 6;
            // 
            // controlButtonPanel
            // 
            this.controlButtonPanel.AutoSize = true;
            this.controlButtonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.controlButtonPanel.ControlButtons = ((Galrotro.View.Shared.ControlButtonType)((Galrotro.View.Shared.ControlButtonType.OK | Galrotro.View.Shared.ControlButtonType.Cancel)));
            this.controlButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.controlButtonPanel.FocussedButton = Galrotro.View.Shared.ControlButtonType.OK;
            this.controlButtonPanel.Location = new System.Drawing.Point(0, 340);
            this.controlButtonPanel.Name = "controlButtonPanel";
            this.controlButtonPanel.Size = new System.Drawing.Size(637, 43);
            this.controlButtonPanel.TabIndex = 3;
            this.controlButtonPanel.Clicked += new System.Action<Galrotro.View.Shared.ControlButtonType>(this.ControlButtonClicked);
            // 
            // AccountTypeSelectionWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(637, 383);
            this.Controls.Add(this.controlButtonPanel);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.panelHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(643, 38);
            this.Name = "AccountTypeSelectionWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AccountTypeSelectionWindow";
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
