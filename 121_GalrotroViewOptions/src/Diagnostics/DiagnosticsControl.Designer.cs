namespace Galrotro.View.Options.Diagnostics
{
	partial class DiagnosticsControl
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
            this.optionsPageHeader = new OptionsPageHeader();
            this.Label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRestart = new System.Windows.Forms.Button();
            this.btnNetwork = new System.Windows.Forms.Button();
            this.btnMore = new System.Windows.Forms.Button();
            this.btnSystem = new System.Windows.Forms.Button();
            this.btnModem = new System.Windows.Forms.Button();
            this.btnInternet = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(14, 3);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(290, 80);
            this.optionsPageHeader.TabIndex = 0;
            this.optionsPageHeader.TabStop = false;
            // 
            // Label2
            // 
            this.Label2.BackColor = System.Drawing.SystemColors.Control;
            this.Label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Label2.Location = new System.Drawing.Point(14, 260);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(293, 18);
            this.Label2.TabIndex = 8;
            this.Label2.Text = "???";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Location = new System.Drawing.Point(15, 148);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(293, 18);
            this.label1.TabIndex = 9;
            this.label1.Text = "???";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.Control;
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label3.Location = new System.Drawing.Point(16, 369);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(293, 18);
            this.label3.TabIndex = 10;
            this.label3.Text = "???";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.btnRestart);
            this.panel1.Controls.Add(this.btnNetwork);
            this.panel1.Controls.Add(this.btnMore);
            this.panel1.Controls.Add(this.btnSystem);
            this.panel1.Controls.Add(this.btnModem);
            this.panel1.Controls.Add(this.btnInternet);
            this.panel1.Controls.Add(this.optionsPageHeader);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.Label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(346, 479);
            this.panel1.TabIndex = 11;
            // 
            // btnRestart
            // 
            this.btnRestart.Location = new System.Drawing.Point(213, 441);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new System.Drawing.Size(95, 23);
            this.btnRestart.TabIndex = 16;
            this.btnRestart.Text = "???";
            this.btnRestart.UseVisualStyleBackColor = true;
            // 
            // btnNetwork
            // 
            this.btnNetwork.Location = new System.Drawing.Point(117, 441);
            this.btnNetwork.Name = "btnNetwork";
            this.btnNetwork.Size = new System.Drawing.Size(90, 23);
            this.btnNetwork.TabIndex = 15;
            this.btnNetwork.Text = "???";
            this.btnNetwork.UseVisualStyleBackColor = true;
            // 
            // btnMore
            // 
            this.btnMore.Location = new System.Drawing.Point(213, 402);
            this.btnMore.Name = "btnMore";
            this.btnMore.Size = new System.Drawing.Size(95, 23);
            this.btnMore.TabIndex = 14;
            this.btnMore.Text = "???";
            this.btnMore.UseVisualStyleBackColor = true;
            // 
            // btnSystem
            // 
            this.btnSystem.Location = new System.Drawing.Point(113, 402);
            this.btnSystem.Name = "btnSystem";
            this.btnSystem.Size = new System.Drawing.Size(95, 23);
            this.btnSystem.TabIndex = 13;
            this.btnSystem.Text = "???";
            this.btnSystem.UseVisualStyleBackColor = true;
            // 
            // btnModem
            // 
            this.btnModem.Location = new System.Drawing.Point(16, 441);
            this.btnModem.Name = "btnModem";
            this.btnModem.Size = new System.Drawing.Size(95, 23);
            this.btnModem.TabIndex = 12;
            this.btnModem.Text = "???";
            this.btnModem.UseVisualStyleBackColor = true;
            // 
            // btnInternet
            // 
            this.btnInternet.Location = new System.Drawing.Point(16, 402);
            this.btnInternet.Name = "btnInternet";
            this.btnInternet.Size = new System.Drawing.Size(95, 23);
            this.btnInternet.TabIndex = 11;
            this.btnInternet.Text = "???";
            this.btnInternet.UseVisualStyleBackColor = true;
            // 
            // DiagnosticsControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.panel1);
            this.Name = "DiagnosticsControl";
            this.Size = new System.Drawing.Size(346, 479);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private OptionsPageHeader optionsPageHeader;
		private System.Windows.Forms.Label Label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnInternet;
		private System.Windows.Forms.Button btnRestart;
		private System.Windows.Forms.Button btnNetwork;
		private System.Windows.Forms.Button btnMore;
		private System.Windows.Forms.Button btnSystem;
		private System.Windows.Forms.Button btnModem;
	}
}
