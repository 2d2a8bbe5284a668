using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
	public abstract class EnterCredentials : DialogFormBase
	{
		#region properties

		public bool RememberPassword
		{
			get
			{
				return chkSaveCredentials.Checked;
			}

			set
			{
				chkSaveCredentials.Checked = value;
			}
		}

		public string BoxUsername
		{
			get
			{
				return txtBoxName.Text;
			}

			set
			{
				txtBoxName.Text = value;
			}
		}

		public string BoxPassword
		{
			get
			{
				return txtBoxPasswd.Text;
			}

			set
			{
				txtBoxPasswd.Text = value;
			}
		}

		#endregion

		protected EnterCredentials()
		{
			using (var log = new Tracer())
			{
				try
				{
					InitializeComponent();

					// Set texts for all UI-text
					lblUsername.Text = Strings.StringUsername;
					lblPasswd.Text = Strings.StringPassword;
					txtBoxPasswd.UseSystemPasswordChar = true;
					txtBoxPasswd.PasswordChar = '●';
					btnOK.Text = Strings.ButtonOK;
					btnCancel.Text = Strings.ButtonCancel;
					chkSaveCredentials.Text = Strings.SaveCredentials;
					chkSaveCredentials.Checked = false;
				}
				catch (Exception ex)
				{
					log.WriteErrorLine(ex);
				}
			}
		}

		protected void PositionButtons()
		{
			SetPreferredSize();

			var buttons = new List<Button>()
			{
				btnCancel,
				btnOK,
			};

			ConfigureButtons(buttons);
		}

		void SetPreferredSize()
		{
			int nLocationY = chkSaveCredentials.Location.Y + chkSaveCredentials.Size.Height + 20;
			int requiredSize = nLocationY + btnCancel.Size.Height + 10;
			if (requiredSize > ClientSize.Height)
			{
				ClientSize = new Size(ClientSize.Width, requiredSize);
			}

			// Buttons
			btnCancel.Location = new Point(ClientSize.Width - 23 - btnCancel.Width, nLocationY);
			btnOK.Location = new Point(btnCancel.Left - 150, nLocationY);
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			hevent.Handled = true;

			using (var log = new Tracer())
			{
				try
				{
					DisplayMessages.ShowHelp(
						this,
						EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
						HelpNavigator.Topic,
						QualaliaHelpTopics.SetupWelcome);
				}
				catch (Exception ex)
				{
					log.WriteErrorLine(ex);
				}
			}
		}

		private bool onlyOnce = true;
		protected override void OnPaint(PaintEventArgs e)
		{
			if (onlyOnce)
			{
				txtBoxName.Focus();
				onlyOnce = false;
			}
		}

		private void BtnOkClick(object sender, EventArgs e)
		{
			ButtonClick(DialogResult.OK);
		}

		private void BtnCancelClick(object sender, EventArgs e)
		{
			ButtonClick(DialogResult.Cancel);
		}

		private void ButtonClick(DialogResult result)
		{
			using (var log = new Tracer())
			{
				try
				{
					DialogResult = result; 
					Hide();
				}
				catch (Exception ex)
				{
					log.WriteErrorLine(ex);
				}
			}
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblUsername = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblPasswd = new System.Windows.Forms.Label();
            this.chkSaveCredentials = new System.Windows.Forms.CheckBox();
            this.txtBoxName = new System.Windows.Forms.TextBox();
            this.txtBoxPasswd = new System.Windows.Forms.TextBox();
            this.lblHeading = new System.Windows.Forms.Label();
            this.FlowIntegrationPanel = new System.Windows.Forms.TableLayoutPanel();
            this.FlowIntegrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnOK.Location = new System.Drawing.Point(162, 193);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.BtnOkClick);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;           
            this.btnCancel.Location = new System.Drawing.Point(255, 193);
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.BackColor = System.Drawing.Color.Transparent;
            this.lblUsername.Location = new System.Drawing.Point(7, 99);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(25, 13);
            this.lblUsername.TabIndex = 2;
            this.lblUsername.Text = "???";
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.Location = new System.Drawing.Point(3, 36);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(25, 13);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "???";
            // 
            // lblPasswd
            // 
            this.lblPasswd.AutoSize = true;
            this.lblPasswd.BackColor = System.Drawing.Color.Transparent;
            this.lblPasswd.Location = new System.Drawing.Point(7, 129);
            this.lblPasswd.Name = "lblPasswd";
            this.lblPasswd.Size = new System.Drawing.Size(25, 13);
            this.lblPasswd.TabIndex = 4;
            this.lblPasswd.Text = "???";
            // 
            // chkSaveCredentials
            // 
            this.chkSaveCredentials.AutoSize = true;
            this.chkSaveCredentials.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            this.chkSaveCredentials.Padding = new System.Windows.Forms.Padding(2);
            this.chkSaveCredentials.BackColor = System.Drawing.Color.Transparent;
            this.chkSaveCredentials.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkSaveCredentials.Location = new System.Drawing.Point(136, 157);
            this.chkSaveCredentials.Name = "chkSaveCredentials";
            this.chkSaveCredentials.TabIndex = 6;
            this.chkSaveCredentials.Text = string.Empty;
            this.chkSaveCredentials.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkSaveCredentials.UseVisualStyleBackColor = false;
            // 
            // txtBoxName
            // 
            this.txtBoxName.Location = new System.Drawing.Point(138, 97);
            this.txtBoxName.Name = "txtBoxName";
            this.txtBoxName.Size = new System.Drawing.Size(172, 21);
            this.txtBoxName.TabIndex = 3;
            // 
            // txtBoxPasswd
            // 
            this.txtBoxPasswd.Location = new System.Drawing.Point(138, 126);
            this.txtBoxPasswd.Name = "txtBoxPasswd";
            this.txtBoxPasswd.Size = new System.Drawing.Size(172, 21);
            this.txtBoxPasswd.TabIndex = 5;
            // 
            // lblHeading
            // 
            this.lblHeading.AutoSize = true;
            this.lblHeading.BackColor = System.Drawing.Color.Transparent;
            this.lblHeading.Location = new System.Drawing.Point(3, 8);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new System.Drawing.Size(25, 13);
            this.lblHeading.TabIndex = 7;
            this.lblHeading.Text = "???";
            // 
            // FlowIntegrationPanel
            // 
            this.FlowIntegrationPanel.AutoSize = true;
            this.FlowIntegrationPanel.BackColor = System.Drawing.Color.Transparent;
            this.FlowIntegrationPanel.ColumnCount = 1;
            this.FlowIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.FlowIntegrationPanel.Controls.Add(this.lblHeading, 0, 1);
            this.FlowIntegrationPanel.Controls.Add(this.lblDescription, 0, 3);
            this.FlowIntegrationPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.FlowIntegrationPanel.Location = new System.Drawing.Point(0, 0);
            this.FlowIntegrationPanel.Margin = new System.Windows.Forms.Padding(2);
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.RowCount = 4;
            this.FlowIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.FlowIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.FlowIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.FlowIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.FlowIntegrationPanel.Size = new System.Drawing.Size(354, 49);
            this.FlowIntegrationPanel.TabIndex = 0;
            // 
            // EnterCredentials
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 234);
            this.Controls.Add(this.txtBoxPasswd);
            this.Controls.Add(this.txtBoxName);
            this.Controls.Add(this.chkSaveCredentials);
            this.Controls.Add(this.lblPasswd);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.FlowIntegrationPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterCredentials";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Controls.SetChildIndex(this.FlowIntegrationPanel, 0);
            this.Controls.SetChildIndex(this.lblUsername, 0);
            this.Controls.SetChildIndex(this.lblPasswd, 0);
            this.Controls.SetChildIndex(this.chkSaveCredentials, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.txtBoxName, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.txtBoxPasswd, 0);
            this.FlowIntegrationPanel.ResumeLayout(false);
            this.FlowIntegrationPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

		protected Label lblDescription;
		protected Label lblUsername;
		protected Label lblPasswd;
		protected TextBox txtBoxName;
		protected TextBox txtBoxPasswd;
		private System.ComponentModel.IContainer components;
		protected TableLayoutPanel FlowIntegrationPanel;
		protected Label lblHeading;
		protected CheckBox chkSaveCredentials;
	}
}
