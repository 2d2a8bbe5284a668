namespace Galrotro.Plugin.CallCommand
{
	partial class FormUssdDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.layoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			this.panelGraphic = new System.Windows.Forms.TableLayoutPanel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.linkHelp = new System.Windows.Forms.LinkLabel();
			this.panelScrollContainer = new System.Windows.Forms.Panel();
			this.layoutPanelLabels = new System.Windows.Forms.TableLayoutPanel();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.textBoxInput = new System.Windows.Forms.TextBox();
			this.layoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.buttonSend = new System.Windows.Forms.Button();
			this.buttonExit = new System.Windows.Forms.Button();
			this.layoutPanelMain.SuspendLayout();
			this.panelGraphic.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panelScrollContainer.SuspendLayout();
			this.layoutPanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// layoutPanelMain
			// 
			this.layoutPanelMain.AutoSize = true;
			this.layoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.layoutPanelMain.BackColor = System.Drawing.Color.White;
			this.layoutPanelMain.ColumnCount = 1;
			this.layoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanelMain.Controls.Add(this.panelGraphic, 0, 0);
			this.layoutPanelMain.Controls.Add(this.linkHelp, 0, 1);
			this.layoutPanelMain.Controls.Add(this.panelScrollContainer, 0, 2);
			this.layoutPanelMain.Controls.Add(this.progressBar, 0, 3);
			this.layoutPanelMain.Controls.Add(this.textBoxInput, 0, 4);
			this.layoutPanelMain.Controls.Add(this.layoutPanelButtons, 0, 5);
			this.layoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutPanelMain.Location = new System.Drawing.Point(0, 0);
			this.layoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
			this.layoutPanelMain.Name = "layoutPanelMain";
			this.layoutPanelMain.RowCount = 1;
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanelMain.Size = new System.Drawing.Size(537, 518);
			this.layoutPanelMain.TabIndex = 0;
			// 
			// panelGraphic
			// 
			this.panelGraphic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.panelGraphic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.panelGraphic.ColumnCount = 1;
			this.panelGraphic.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.panelGraphic.Controls.Add(this.pictureBox1, 0, 0);
			this.panelGraphic.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelGraphic.Location = new System.Drawing.Point(0, 0);
			this.panelGraphic.Margin = new System.Windows.Forms.Padding(0);
			this.panelGraphic.Name = "panelGraphic";
			this.panelGraphic.RowCount = 1;
			this.panelGraphic.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.panelGraphic.Size = new System.Drawing.Size(537, 100);
			this.panelGraphic.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox1.Location = new System.Drawing.Point(434, 25);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(100, 50);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// linkHelp
			// 
			this.linkHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.linkHelp.AutoSize = true;
			this.linkHelp.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.linkHelp.Location = new System.Drawing.Point(460, 111);
			this.linkHelp.Margin = new System.Windows.Forms.Padding(11);
			this.linkHelp.Name = "linkHelp";
			this.linkHelp.Size = new System.Drawing.Size(66, 15);
			this.linkHelp.TabIndex = 5;
			this.linkHelp.TabStop = true;
			this.linkHelp.Text = "Need help?";
			this.linkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkHelp_LinkClicked);
			// 
			// panelScrollContainer
			// 
			this.panelScrollContainer.AutoScroll = true;
			this.panelScrollContainer.Controls.Add(this.layoutPanelLabels);
			this.panelScrollContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelScrollContainer.Location = new System.Drawing.Point(11, 148);
			this.panelScrollContainer.Margin = new System.Windows.Forms.Padding(11);
			this.panelScrollContainer.Name = "panelScrollContainer";
			this.panelScrollContainer.Size = new System.Drawing.Size(515, 270);
			this.panelScrollContainer.TabIndex = 0;
			// 
			// layoutPanelLabels
			// 
			this.layoutPanelLabels.AutoSize = true;
			this.layoutPanelLabels.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.layoutPanelLabels.BackColor = System.Drawing.Color.White;
			this.layoutPanelLabels.ColumnCount = 1;
			this.layoutPanelLabels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanelLabels.Dock = System.Windows.Forms.DockStyle.Top;
			this.layoutPanelLabels.Location = new System.Drawing.Point(0, 0);
			this.layoutPanelLabels.Margin = new System.Windows.Forms.Padding(0);
			this.layoutPanelLabels.Name = "layoutPanelLabels";
			this.layoutPanelLabels.RowCount = 1;
			this.layoutPanelLabels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 230F));
			this.layoutPanelLabels.Size = new System.Drawing.Size(515, 230);
			this.layoutPanelLabels.TabIndex = 0;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(11, 429);
			this.progressBar.Margin = new System.Windows.Forms.Padding(11, 0, 11, 11);
			this.progressBar.MarqueeAnimationSpeed = 500;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(515, 25);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar.TabIndex = 2;
			this.progressBar.Visible = false;
			// 
			// textBoxInput
			// 
			this.textBoxInput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxInput.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.textBoxInput.Location = new System.Drawing.Point(11, 465);
			this.textBoxInput.Margin = new System.Windows.Forms.Padding(11, 0, 11, 11);
			this.textBoxInput.MinimumSize = new System.Drawing.Size(517, 25);
			this.textBoxInput.Name = "textBoxInput";
			this.textBoxInput.Size = new System.Drawing.Size(517, 33);
			this.textBoxInput.TabIndex = 3;
			this.textBoxInput.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// 
			// layoutPanelButtons
			// 
			this.layoutPanelButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.layoutPanelButtons.AutoSize = true;
			this.layoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.layoutPanelButtons.Controls.Add(this.buttonSend);
			this.layoutPanelButtons.Controls.Add(this.buttonExit);
			this.layoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.layoutPanelButtons.Location = new System.Drawing.Point(367, 509);
			this.layoutPanelButtons.Margin = new System.Windows.Forms.Padding(0, 0, 11, 11);
			this.layoutPanelButtons.Name = "layoutPanelButtons";
			this.layoutPanelButtons.Size = new System.Drawing.Size(159, 29);
			this.layoutPanelButtons.TabIndex = 4;
			// 
			// buttonSend
			// 
			this.buttonSend.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonSend.Location = new System.Drawing.Point(84, 3);
			this.buttonSend.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new System.Drawing.Size(75, 23);
			this.buttonSend.TabIndex = 0;
			this.buttonSend.Text = "Send";
			this.buttonSend.UseVisualStyleBackColor = true;
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			// 
			// buttonExit
			// 
			this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonExit.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonExit.Location = new System.Drawing.Point(3, 3);
			this.buttonExit.Name = "buttonExit";
			this.buttonExit.Size = new System.Drawing.Size(75, 23);
			this.buttonExit.TabIndex = 1;
			this.buttonExit.Text = "Exit";
			this.buttonExit.UseVisualStyleBackColor = true;
			this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
			// 
			// FormUssdDialog
			// 
			this.AcceptButton = this.buttonSend;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.buttonExit;
			this.ClientSize = new System.Drawing.Size(537, 518);
			this.Controls.Add(this.layoutPanelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUssdDialog";
			this.Text = "Galrotro Mobile Broadband - M-Pesa";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FormUssdDialog_HelpRequested);
			this.layoutPanelMain.ResumeLayout(false);
			this.layoutPanelMain.PerformLayout();
			this.panelGraphic.ResumeLayout(false);
			this.panelGraphic.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panelScrollContainer.ResumeLayout(false);
			this.panelScrollContainer.PerformLayout();
			this.layoutPanelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel layoutPanelMain;
		private System.Windows.Forms.TableLayoutPanel panelGraphic;
		private System.Windows.Forms.TextBox textBoxInput;
		private System.Windows.Forms.LinkLabel linkHelp;
		private System.Windows.Forms.FlowLayoutPanel layoutPanelButtons;
		private System.Windows.Forms.Button buttonSend;
		private System.Windows.Forms.Button buttonExit;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.TableLayoutPanel layoutPanelLabels;
		private System.Windows.Forms.Panel panelScrollContainer;
		private System.Windows.Forms.PictureBox pictureBox1;
	}
}
