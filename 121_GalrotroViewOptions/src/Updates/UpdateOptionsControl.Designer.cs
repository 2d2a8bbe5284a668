namespace Galrotro.View.Options.Updates
{
	partial class UpdateOptionsControl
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

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.labelNever = new System.Windows.Forms.Label();
			this.labelWeekly = new System.Windows.Forms.Label();
			this.labelMonthly = new System.Windows.Forms.Label();
			this.labelCheckForUpdates = new System.Windows.Forms.Label();
			this.rdMonthly = new System.Windows.Forms.RadioButton();
			this.rdWeekly = new System.Windows.Forms.RadioButton();
			this.rdNever = new System.Windows.Forms.RadioButton();
			this.btnCheck = new System.Windows.Forms.Button();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.AutoSize ) );
			this.tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			this.tableLayoutPanel.Controls.Add( this.labelNever, 1, 3 );
			this.tableLayoutPanel.Controls.Add( this.labelWeekly, 1, 2 );
			this.tableLayoutPanel.Controls.Add( this.labelMonthly, 1, 1 );
			this.tableLayoutPanel.Controls.Add( this.labelCheckForUpdates, 0, 0 );
			this.tableLayoutPanel.Controls.Add( this.rdMonthly, 0, 1 );
			this.tableLayoutPanel.Controls.Add( this.rdWeekly, 0, 2 );
			this.tableLayoutPanel.Controls.Add( this.rdNever, 0, 3 );
			this.tableLayoutPanel.Controls.Add( this.btnCheck, 2, 0 );
			this.tableLayoutPanel.Location = new System.Drawing.Point( 0, 0 );
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding( 0 );
			this.tableLayoutPanel.MaximumSize = new System.Drawing.Size( 383, 0 );
			this.tableLayoutPanel.MinimumSize = new System.Drawing.Size( 383, 0 );
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle() );
			this.tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle() );
			this.tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle() );
			this.tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle() );
			this.tableLayoutPanel.Size = new System.Drawing.Size( 383, 76 );
			this.tableLayoutPanel.TabIndex = 17;
			// 
			// labelNever
			// 
			this.labelNever.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.labelNever.AutoSize = true;
			this.labelNever.Location = new System.Drawing.Point( 20, 60 );
			this.labelNever.Margin = new System.Windows.Forms.Padding( 0, 3, 0, 3 );
			this.labelNever.MaximumSize = new System.Drawing.Size( 360, 0 );
			this.labelNever.Name = "labelNever";
			this.labelNever.Size = new System.Drawing.Size( 36, 13 );
			this.labelNever.TabIndex = 41;
			this.labelNever.Text = "Never";
			// 
			// labelWeekly
			// 
			this.labelWeekly.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.labelWeekly.AutoSize = true;
			this.labelWeekly.Location = new System.Drawing.Point( 20, 41 );
			this.labelWeekly.Margin = new System.Windows.Forms.Padding( 0, 3, 0, 3 );
			this.labelWeekly.MaximumSize = new System.Drawing.Size( 360, 0 );
			this.labelWeekly.Name = "labelWeekly";
			this.labelWeekly.Size = new System.Drawing.Size( 43, 13 );
			this.labelWeekly.TabIndex = 40;
			this.labelWeekly.Text = "Weekly";
			// 
			// labelMonthly
			// 
			this.labelMonthly.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.labelMonthly.AutoSize = true;
			this.labelMonthly.Location = new System.Drawing.Point( 20, 22 );
			this.labelMonthly.Margin = new System.Windows.Forms.Padding( 0, 3, 0, 3 );
			this.labelMonthly.MaximumSize = new System.Drawing.Size( 360, 0 );
			this.labelMonthly.Name = "labelMonthly";
			this.labelMonthly.Size = new System.Drawing.Size( 44, 13 );
			this.labelMonthly.TabIndex = 39;
			this.labelMonthly.Text = "Monthly";
			// 
			// labelCheckForUpdates
			// 
			this.labelCheckForUpdates.AutoSize = true;
			this.tableLayoutPanel.SetColumnSpan( this.labelCheckForUpdates, 2 );
			this.labelCheckForUpdates.Location = new System.Drawing.Point( 3, 3 );
			this.labelCheckForUpdates.Margin = new System.Windows.Forms.Padding( 3 );
			this.labelCheckForUpdates.MaximumSize = new System.Drawing.Size( 380, 0 );
			this.labelCheckForUpdates.Name = "labelCheckForUpdates";
			this.labelCheckForUpdates.Size = new System.Drawing.Size( 160, 13 );
			this.labelCheckForUpdates.TabIndex = 4;
			this.labelCheckForUpdates.Text = "Check for new software updates";
			// 
			// rdMonthly
			// 
			this.rdMonthly.AutoSize = true;
			this.rdMonthly.Location = new System.Drawing.Point( 3, 22 );
			this.rdMonthly.Name = "rdMonthly";
			this.rdMonthly.Size = new System.Drawing.Size( 14, 13 );
			this.rdMonthly.TabIndex = 11;
			this.rdMonthly.TabStop = true;
			this.rdMonthly.UseVisualStyleBackColor = true;
			// 
			// rdWeekly
			// 
			this.rdWeekly.AutoSize = true;
			this.rdWeekly.Location = new System.Drawing.Point( 3, 41 );
			this.rdWeekly.Name = "rdWeekly";
			this.rdWeekly.Size = new System.Drawing.Size( 14, 13 );
			this.rdWeekly.TabIndex = 12;
			this.rdWeekly.UseVisualStyleBackColor = true;
			// 
			// rdNever
			// 
			this.rdNever.AutoSize = true;
			this.rdNever.Location = new System.Drawing.Point( 3, 60 );
			this.rdNever.Name = "rdNever";
			this.rdNever.Size = new System.Drawing.Size( 14, 13 );
			this.rdNever.TabIndex = 13;
			this.rdNever.UseVisualStyleBackColor = true;
			// 
			// btnCheck
			// 
			this.btnCheck.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.btnCheck.AutoSize = true;
			this.btnCheck.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnCheck.Location = new System.Drawing.Point( 307, 50 );
			this.btnCheck.Name = "btnCheck";
			this.tableLayoutPanel.SetRowSpan( this.btnCheck, 4 );
			this.btnCheck.Size = new System.Drawing.Size( 73, 23 );
			this.btnCheck.TabIndex = 43;
			this.btnCheck.Text = "Check Now";
			this.btnCheck.UseVisualStyleBackColor = true;
			this.btnCheck.Click += new System.EventHandler( this.BtnCheckClick );
			// 
			// UpdateOptionsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add( this.tableLayoutPanel );
			this.Name = "UpdateOptionsControl";
			this.Size = new System.Drawing.Size( 383, 216 );
			this.tableLayoutPanel.ResumeLayout( false );
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Label labelNever;
		private System.Windows.Forms.Label labelWeekly;
		private System.Windows.Forms.Label labelMonthly;
		private System.Windows.Forms.Label labelCheckForUpdates;
		private System.Windows.Forms.RadioButton rdMonthly;
		private System.Windows.Forms.RadioButton rdWeekly;
		private System.Windows.Forms.RadioButton rdNever;
		private System.Windows.Forms.Button btnCheck;

	}
}
