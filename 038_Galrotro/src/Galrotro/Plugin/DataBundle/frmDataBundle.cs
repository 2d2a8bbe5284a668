/*
 * Shows a purchase dialog with three radio options. The buy button fills the %PARAM% slot of the
 * inherited Message text with a code for the chosen option, then sends the result as an SMS to the
 * inherited Number on a thread-pool thread. A one-second timer then polls until the inherited
 * Plugin.Parameter becomes non-null (success) or TIMEOUT ticks pass (timeout), and either way
 * hides the form with DialogResult.OK. Cancel hides the form with DialogResult.Abort. The RC field
 * carries the outcome between the handlers and the timer.
 */
using System;
using System.Windows.Forms;
using QUALALIA;
using Galrotro.Data;
using Galrotro.LogEngine;
using System.Diagnostics;

using Galrotro.Platform;
using Galrotro.Base.Contracts;
using Microsoft.Win32;
using System.Threading;

namespace Galrotro.Plugin.DataBundle
{
	public class frmDataBundle : CommonDataBundle
	{
		#region Methods
		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Tracer tr = new Tracer();
			try
			{
				string strLink = e.Link.LinkData as string;
				tr.WriteTraceLine(strLink);
				System.Diagnostics.Process.Start(strLink);
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// RC becomes Running and the timer starts before anything that can throw, so if a later
		/// step fails the catch only logs and the timer still ends the dialog by timeout or by
		/// Plugin.Parameter.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			Tracer tr = new Tracer();
			try
			{
				secondsTimeout = 0;
				RC = RcCode.Running;
				this.myTimer = new System.Windows.Forms.Timer();
				this.myTimer.Interval = 1000;
				this.myTimer.Tick += new System.EventHandler(this.myTimer_Tick);
				this.myTimer.Start();
				this.btnOK.Enabled = false;
				Cursor.Current = Cursors.WaitCursor;
				this.qualalia = new QUALALIA.VMCAPI();
				this.qualalia.Logging = false;
				Galrotro.Data.States qualaliaStates = this.qualalia.ReadStates();
				tr.WriteTraceLine(qualaliaStates);
				this.linkLabel.Visible = false;
				this.progressBar1.Visible = true;
				this.progressBar1.Enabled = true;
				this.progressBar1.Maximum = TIMEOUT;
				string param = string.Empty;
    			// Daily is tested first, then Weekly; anything else, including Monthly, yields the
    			// third code.
    			if (this.optDaily.Checked == true)
    			{
    				param = "Addon1";
    			}
    			else if (this.optWeekly.Checked == true)
    			{
    				param = "Addon2";
    			}
    			else
    			{
    				param = "Addon3";
    			}
				// Every occurrence of the token is replaced, so a Message of "BUY %PARAM%" with
				// Weekly checked becomes "BUY Addon2"; a Message without the token is sent
				// unchanged.
				string smsMessage = this.Message.Replace("%PARAM%",param);
				tr.WriteTraceLine("Number=" + this.Number + ";Msg=" + smsMessage);
				
				// Sending runs off the UI thread so the timer keeps ticking while the SMS call
				// blocks; the lambda reads Number when it runs.
				ThreadPool.QueueUserWorkItem((q) =>
				{
					SendSms(this.Number, smsMessage);
				});
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Tracer tr = new Tracer();
			try
			{
				RC = RcCode.Cancelled;
				DialogResult = DialogResult.Abort;
				this.Hide();
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}

		/// <summary>
		/// Tick runs on the UI thread once a second. A non-null Plugin.Parameter is checked after
		/// the limit, so it wins on the same tick: on the 90th tick RC is first set to Timeout, but
		/// ends as OK if Parameter is already set, and no message box appears.
		/// </summary>
		private void myTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				this.Refresh();
				this.secondsTimeout++;
				if (this.secondsTimeout >= this.progressBar1.Maximum)
				{
					this.RC = RcCode.Timeout;
				}
				if (this.Plugin.Parameter != null)
				{
					this.RC = RcCode.OK;
				}
				if (RC != RcCode.Running)
				{
					Tracer tr = new Tracer(RC);
					try
					{
						// Stop & dispose of timer
						this.ResetTimer();

						if (RC == RcCode.Timeout)
						{
							MessageBox.Show(string.Format(TIMEOUT_MESSAGE, RC.ToString()),
											TITLE,
											MessageBoxButtons.OK,
											MessageBoxIcon.Exclamation);
						}
						// Cause window to close with return code
						DialogResult = DialogResult.OK;
						this.Hide();

					}
					catch (Exception ex)
					{
						tr.WriteErrorLine(ex);
					}
					finally
					{
						tr.Dispose();
					}
				}
			}
			catch(Exception ex)
			{
                // Stopping the timer here keeps a failing tick from repeating every second; if
                // myTimer is already null, ResetTimer logs the resulting exception instead.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
		}

		private void ResetTimer()
		{
			Tracer tr = new Tracer(RC);
			try 
			{
				this.myTimer.Stop();
				this.myTimer.Dispose();
				this.myTimer = null;
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. The current user's TEST registry string is lowered, so the
		/// "simulatereplysms;" switch matches in any case; when present, a canned reply replaces
		/// the real message.
		/// </summary>
		private void SendSms(string number, string smsMessage)
		{
			Tracer tr = new Tracer(number + ": " + smsMessage);
			try
			{
				string checkTest = string.Empty;
				string testValueName = string.Empty;

				RegistryHandler.GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
												CommonStrings.RegistryKeyCurrentUser,
												"TEST",
												RegistryValueKind.String,
												ref checkTest,
												ref testValueName);


				if (!String.IsNullOrEmpty(checkTest))
				{
					checkTest = checkTest.ToLower();
					if (checkTest.Contains("simulatereplysms;"))
					{
						string phoneNumber = "+10000000000";
						// The number runs from after "sendto:" to the next ';'. For
						// "simulatereplysms;sendto:+123;", start is 17, so the number begins at
						// 24; end is 28, and Substring(24, 4) gives "+123". If no ';' follows, end
						// is -1, Substring throws, and the catch logs the exception without
						// sending anything.
						if (checkTest.Contains("sendto:"))
						{
							int start = checkTest.IndexOf("sendto:");
							int end = checkTest.IndexOf(';', start + 1);
							phoneNumber = checkTest.Substring(start + 7, end - (start + 7));
						}

						tr.WriteTraceLine("Simulation: Do NOT send!");

						SendReplySMS(phoneNumber, "Your add on purchase was successful. \r\n\r\nPlease disconnect and reconnect your session to ensure activation of this add on.", 3);

						return;
					}
				}

				this.qualalia.SendSMS(number, smsMessage, false);
				
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}

		private void SendReplySMS(string number, string message, int waitSeconds)
		{
			System.Threading.Thread.Sleep(waitSeconds * 1000);
			this.qualalia.SendSMS(number, message, false);//Reply
		}

		/// <summary>
		/// Resets only a live timer so no Tick runs against a closing form; the null left by
		/// ResetTimer prevents a second stop.
		/// </summary>
		private void frmDataBundle_FormClosing(object sender, FormClosingEventArgs e)
		{
			Tracer tr = new Tracer();
			try
			{
				if (this.myTimer != null)
				{
					this.ResetTimer();
				}
				if (this.qualalia != null)
				{
					this.qualalia = null;
				}
			}
			catch (Exception ex)
			{
				tr.WriteErrorLine(ex);
			}
			finally
			{
				tr.Dispose();
			}
		}
		#endregion

		#region Member Variables
		private QUALALIA.VMCAPI qualalia = null;
		private const int TIMEOUT = 90;
		private const string TITLE = "Purchase Information";
		private const string LINK = "www.operator-ie.example/prepaymobilebroadband/bundlepricing";
		private const string TIMEOUT_MESSAGE = "Your data add on could not be verified.\r\n\r\nIf this error persists, please contact Support \r\nat your mobile network operator.\r\n\r\nSupport information:\r\n{0}";
		/// <summary>
		/// Written by the buy and cancel handlers and by the timer; any value other than Running
		/// makes the next tick end the wait.
		/// </summary>
		private RcCode RC;
		#endregion

		#region Constructor
		public frmDataBundle()
		{
			InitializeComponent();
			this.Text = TITLE;
			this.linkLabel.Links[0].LinkData = LINK;

			// Initialize return code
			RC = RcCode.NotStarted;
		}
		#endregion

		#region Windows Form Designer generated code
		#region Variables
		private int secondsTimeout = 0;
		private System.Windows.Forms.Timer myTimer;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblInfo1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.RadioButton optMonthly;
		private System.Windows.Forms.RadioButton optWeekly;
		private System.Windows.Forms.RadioButton optDaily;
		private System.Windows.Forms.Label lblHeader;
		#endregion

		#region Methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblNote = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.optMonthly = new System.Windows.Forms.RadioButton();
            this.optWeekly = new System.Windows.Forms.RadioButton();
            this.optDaily = new System.Windows.Forms.RadioButton();
            this.lblHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(15, 119);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 1;
            this.lblNote.Text = "IMPORTANT";
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(15, 195);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 2;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(17, 232);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(82, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "Buy add-on";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(174, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(82, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(15, 138);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(239, 44);
            this.lblInfo1.TabIndex = 5;
            this.lblInfo1.Text = "If you have an existing data add on with data remaining, this balance will be lost" +
                " when you purchase a new data add on.";
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(15, 195);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(238, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Visible = false;
            // 
            // optMonthly
            // 
            this.optMonthly.AutoSize = true;
            this.optMonthly.Location = new System.Drawing.Point(15, 89);
            this.optMonthly.Name = "optMonthly";
            this.optMonthly.Size = new System.Drawing.Size(117, 17);
            this.optMonthly.TabIndex = 9;
            this.optMonthly.TabStop = true;
            this.optMonthly.Text = "Broadband Monthly";
            this.optMonthly.UseVisualStyleBackColor = true;
            // 
            // optWeekly
            // 
            this.optWeekly.AutoSize = true;
            this.optWeekly.Location = new System.Drawing.Point(15, 66);
            this.optWeekly.Name = "optWeekly";
            this.optWeekly.Size = new System.Drawing.Size(116, 17);
            this.optWeekly.TabIndex = 8;
            this.optWeekly.TabStop = true;
            this.optWeekly.Text = "Broadband Weekly";
            this.optWeekly.UseVisualStyleBackColor = true;
            // 
            // optDaily
            // 
            this.optDaily.AutoSize = true;
            this.optDaily.Checked = true;
            this.optDaily.Location = new System.Drawing.Point(15, 43);
            this.optDaily.Name = "optDaily";
            this.optDaily.Size = new System.Drawing.Size(103, 17);
            this.optDaily.TabIndex = 7;
            this.optDaily.TabStop = true;
            this.optDaily.Text = "Broadband Daily";
            this.optDaily.UseVisualStyleBackColor = true;
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(15, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(238, 31);
            this.lblHeader.TabIndex = 10;
            this.lblHeader.Text = "Please select the data add on you wish to purchase";
            // 
            // frmDataBundle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 267);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.optMonthly);
            this.Controls.Add(this.optWeekly);
            this.Controls.Add(this.optDaily);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundle";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDataBundle_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		#region Classes
		/// <summary>
		/// Tracer receives the current value whenever a wait ends or the timer is reset.
		/// </summary>
		private enum RcCode
		{
			NotStarted	= 0,
			Running		= 1,
			OK			= 2,
			Error		= 3,
			Cancelled	= 4,
			Timeout		= 5,
		}
		#endregion
		#endregion
	}
}
