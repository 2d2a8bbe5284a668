/*
 * Asks the user to confirm removing connection settings. The constructor fills the title,
 * question, list header and Yes/No captions from localized strings, and callers set the affected
 * settings text through SelectedSettings. Yes and No hide the form with DialogResult OK or Abort.
 * F1 help opens a help topic, and any failure is reported through DisplayMessages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.DataModel.Management;
using Galrotro.DataModel.Management.Interface;
using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Resources;


namespace Galrotro.View.Connection
{
	public class ConnectionDeleteSettingsOption : DialogFormBase
	{
		private System.ComponentModel.IContainer components;


		private System.Windows.Forms.Label lblRemoveSettings;
		private System.Windows.Forms.Label lblRemSelSettings;
		private System.Windows.Forms.Label lblSelectedSettings;
		
		/// <summary>
		/// Reads and writes the bold italic label directly. The label has AutoEllipsis and a fixed
		/// 334 by 47 size, so text that does not fit ends in an ellipsis instead of growing the
		/// box.
		/// </summary>
		public string SelectedSettings
		{
			get { return lblSelectedSettings.Text; }
			set { lblSelectedSettings.Text = value; }
		}
        
		/// <summary>
		/// Lets OnPaint move focus to Yes on the first paint only, so later repaints do not pull
		/// focus back from a control the user has chosen.
		/// </summary>
		private bool		onlyOnce			= true;

		public  ConnectionDeleteSettingsOption()
		{
			InitializeComponent();

			this.Text								= Strings.DeleteSettingsDialogHeader;

			HelpRequested							+= new HelpEventHandler(OnHelpRequested);

			lblRemoveSettings.Text					= Strings.DeleteSettingsWindowQuestion;
			lblRemSelSettings.Text					= Strings.DeleteSettingsWindowListHeader;

			// btnOK and btnCancel come from DialogFormBase; this replaces the placeholder captions
			// that InitializeComponent set.
			btnOK.Text								= Strings.ButtonYes;
			btnCancel.Text							= Strings.ButtonNo;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (onlyOnce)
			{
				btnOK.Focus();
				onlyOnce = false;
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Hide();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// No answers Abort rather than Cancel, so callers have to compare against OK or Abort.
			DialogResult = DialogResult.Abort;
			Hide();
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			try
			{
				DisplayMessages.ShowHelp(this, Galrotro.Platform.EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.ConnectionSettings);
			}
			catch (Exception ex)
			{
				Tracer tracer = new Tracer();
				DisplayMessages.ReportError(ex);
				tracer.Dispose();
			}
		}

        private void InitializeComponent()
        {
            this.lblRemoveSettings = new System.Windows.Forms.Label();
            this.lblRemSelSettings = new System.Windows.Forms.Label();
            this.lblSelectedSettings = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(192, 140);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(285, 140);
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblRemoveSettings
            // 
            this.lblRemoveSettings.BackColor = System.Drawing.Color.Transparent;
            this.lblRemoveSettings.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblRemoveSettings.ForeColor = System.Drawing.Color.Black;
            this.lblRemoveSettings.Location = new System.Drawing.Point(25, 25);
            this.lblRemoveSettings.Name = "lblRemoveSettings";
            this.lblRemoveSettings.Size = new System.Drawing.Size(334, 42);
            this.lblRemoveSettings.TabIndex = 2;
            this.lblRemoveSettings.Text = "???";
            // 
            // lblRemSelSettings
            // 
            this.lblRemSelSettings.AutoSize = true;
            this.lblRemSelSettings.BackColor = System.Drawing.Color.Transparent;
            this.lblRemSelSettings.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRemSelSettings.Location = new System.Drawing.Point(25, 67);
            this.lblRemSelSettings.Name = "lblRemSelSettings";
            this.lblRemSelSettings.Size = new System.Drawing.Size(25, 13);
            this.lblRemSelSettings.TabIndex = 3;
            this.lblRemSelSettings.Text = "???";
            // 
            // lblSelectedSettings
            // 
            this.lblSelectedSettings.AutoEllipsis = true;
            this.lblSelectedSettings.AutoSize = false;
            this.lblSelectedSettings.BackColor = System.Drawing.Color.Transparent;
            this.lblSelectedSettings.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
            this.lblSelectedSettings.Location = new System.Drawing.Point(25, 88);
            this.lblSelectedSettings.Name = "lblSelectedSettings";
            this.lblSelectedSettings.Size = new System.Drawing.Size(334, 47);
            this.lblSelectedSettings.TabIndex = 4;
            this.lblSelectedSettings.Text = "???";
            // 
            // ConnectionDeleteSettingsOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 181);
            this.Controls.Add(this.lblRemSelSettings);
            this.Controls.Add(this.lblRemoveSettings);
            this.Controls.Add(this.lblSelectedSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionDeleteSettingsOption";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            this.Controls.SetChildIndex(this.lblSelectedSettings, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.lblRemoveSettings, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.lblRemSelSettings, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
