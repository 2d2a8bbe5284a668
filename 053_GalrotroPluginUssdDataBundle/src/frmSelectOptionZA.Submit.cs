/*
 * A purchase dialog sends the tag of the checked bundle option as a USSD request and waits for the
 * network reply. OK puts that tag into SendPattern, starts a one-second UI timer and runs
 * SendReceive on a pool thread. SendReceive writes responseMessage and ussdResultCode, and each
 * tick reads them. Once a reply has been mapped or the count reaches Timeout, the tick stops the
 * timer, shows the result, sets DialogResult and hides the form. Cancel stops the timer and hides
 * the form with Abort.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Plugin.UssdDataBundle
{
	public partial class frmSelectOptionZA : CommonDataBundle
	{
	    private System.Windows.Forms.RadioButton opt6;
	    private System.Windows.Forms.RadioButton opt5;
	    private System.Windows.Forms.RadioButton opt4;
	    private System.Windows.Forms.RadioButton opt3;
	    private System.Windows.Forms.RadioButton opt2;
	    private System.Windows.Forms.RadioButton opt1;
	    private System.Windows.Forms.Button btnCancel;
	    private System.Windows.Forms.Button btnOK;
	    private System.Windows.Forms.RadioButton opt7;
	    private System.Windows.Forms.ProgressBar progressBar1;
	    private System.Windows.Forms.Label ultraLabelHeader;
	    private System.Windows.Forms.RadioButton opt9;
	    private System.Windows.Forms.RadioButton opt8;

		#region Init

		/// <summary>
		/// Constructor
		/// </summary>
		public frmSelectOptionZA()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// RC stays off Submitted until OK is pressed, and the tick handler acts only on states
			// other than Submitted.
			RC =	L0TwoWayState.Unknow;

		}

		#endregion

		#region L2 Event Handler

		/// <summary>
		/// OK button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOK_Click(object sender, System.EventArgs e) 
		{
			using (Tracer tracer=new Tracer()) 
			{
				try 
				{
					// Null means no visible, tagged option is checked, so nothing is sent.
					string option=GetSelectedOption(tracer);

					if(option!=null)
					{
						// OK stays disabled so that a second click can't start another timer and
						// send while one is pending.
						btnOK.Enabled=false;
						
						Cursor.Current=Cursors.WaitCursor;
						// String.Replace swaps every %PARAM% for the tag; a null SendPattern
						// throws here and ends in the catch below.
						string sendMessage=SendPattern.Replace("%PARAM%",option);

						progressBar1.Visible=true;
						progressBar1.Enabled=true;
						// The marquee bar shows no value; Maximum only holds the tick limit, so
						// with Timeout 30 the wait ends on the 30th tick.
						progressBar1.Maximum=this.Timeout;
						secondsTimeout=0;

						// Resetting the state before the timer starts keeps a previous result from
						// ending the new wait at once.
						RC=L0TwoWayState.Submitted;
						responseMessage=string.Empty;

						//Start Timer
						myTimer=new System.Windows.Forms.Timer();
						// A Windows Forms timer raises Tick on the UI thread, so the tick handler
						// may touch controls directly.
						myTimer.Interval = 1*1000; 
						myTimer.Tick += new System.EventHandler(myTimer_Tick);
						myTimer.Start();

						// Only the fields responseMessage and ussdResultCode pass the result back
						// to the UI thread; the tick polls them.
						System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(              
						delegate(object param)
						{
							SendReceive(sendMessage);
						}));

					}
					else
					{
						tracer.WriteErrorLine("*DaBdlU* Nothing selected!");
					}
				}
				catch(Exception ex)
				{
					tracer.WriteErrorLine(ex);
					MessageBox.Show(ErrorMessage + Environment.NewLine + ex.Message ,Title ,MessageBoxButtons.OK ,MessageBoxIcon.Warning);
				}
			}
		}

		private string GetSelectedOption(Tracer tracer)
		{
			RadioButton opt=null;

			var controls=Simulation.GetChildControls(this);

			foreach(Control control in controls)
			{
				// The first checked match in enumeration order wins; the cast throws if such a
				// control is not a RadioButton.
				if(control.Name.StartsWith("opt", StringComparison.Ordinal) && control.Visible && control.Tag!=null)
				{
					opt=(RadioButton)control;

					if(opt.Checked)
					{
						tracer.WriteTraceLine("*DaBdlU* Checked: " + control.Name + " Tag=" + control.Tag.ToString());
						return control.Tag.ToString();
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Close event: Cleaning up plugin
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCancel_Click(object sender, System.EventArgs e) 
		{
			using (Tracer tracer=new Tracer()) 
			{
				try 
				{
					RC=L0TwoWayState.Cancelled;

					// ResetTimer dereferences myTimer, which is null when no wait is running.
					if(myTimer!=null)
					{
						ResetTimer();
					}

					// The form is hidden rather than closed, and Abort tells the caller that
					// nothing was bought.
					DialogResult=System.Windows.Forms.DialogResult.Abort;
					this.Hide();

				}
				catch (Exception ex) 
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}
			#endregion

		#region Public Methods

		private void myTimer_Tick(object sender, System.EventArgs e)
		{
			try
			{
				//Update UI
				this.Refresh();

				// After Timeout ticks the wait ends, also for an empty reply; a reply seen on the
				// last tick still counts.
				if(++secondsTimeout>=progressBar1.Maximum)
				{
					RC=L0TwoWayState.TimeOut;
				}

				//Update Response
				if(!String.IsNullOrEmpty(responseMessage))
				{
					// Codes not listed here count as Failed.
					switch(ussdResultCode)
					{
						//no errors
						case UssdResultCode.Success:
						case UssdResultCode.Transaction:
							RC=L0TwoWayState.Success;
							break;

							//General User Operation Exit Code
						case UssdResultCode.UserExit:
							RC=L0TwoWayState.Cancelled;
							break;

						case UssdResultCode.UserError:
						case UssdResultCode.ProfileBarred:
							RC=L0TwoWayState.Failed;
							break;


							//General Network release return codes
						case UssdResultCode.InactivityTimeout:
						case UssdResultCode.NotReachable:
							RC=L0TwoWayState.TimeOut;
							break;

						case UssdResultCode.UnknownLanguage:
						case UssdResultCode.LanguageAlreadyProcessed:
							RC=L0TwoWayState.Failed;
							break;

						default:
							RC=L0TwoWayState.Failed;
							break;
					}
				}

				// A mapped reply or a timeout ends the wait.
				if(RC!=L0TwoWayState.Submitted)
				{
					string responseMessageFormatted=string.Empty;

					using(Tracer tracer=new Tracer(RC))
					{
						try 
						{

							//First, cleanup timer
							ResetTimer();
							tracer.WriteTraceLine("*DaBdlU* UssdResultCode= " + ussdResultCode.ToString());

							if(RC!=L0TwoWayState.Success)
							{
								// For example, this appends "Result=UserExit" below ErrorMessage.
								string feature=Environment.NewLine + "Result=" + ussdResultCode.ToString();

								tracer.WriteTraceLine("*DaBdlU* UssdErrror: SpecialHandlingRequired= " + this.SpecialErrrorHandlingRequired + "UssdResultCode= " + ussdResultCode.ToString());

								if(this.SpecialErrrorHandlingRequired)
								{
									// With special handling on, the error goes to ErrorHandling
									// with the config file and element name instead of a message
									// box.
									ErrorHandling.StartSpecialErrorHandling(this.UssdErrorConfigFile,ElementName ,string.Empty);
								}
								else
								{
									MessageBox.Show(ErrorMessage + feature ,Title ,MessageBoxButtons.OK ,MessageBoxIcon.Warning);
								}

								// Every state except Success ends with Abort; only Success gives
								// OK.
								DialogResult=DialogResult.Abort;
							}
							else
							{
								responseMessageFormatted = responseMessage;

								System.Windows.Forms.MessageBoxIcon icon=MessageBoxIcon.Information ;
								tracer.WriteTraceLine("*DaBdlU* " + icon.ToString() + ": " + responseMessageFormatted);
								MessageBox.Show("Network Response:" + Environment.NewLine + responseMessageFormatted,Title ,MessageBoxButtons.OK ,icon);

									DialogResult=DialogResult.OK;
							}
							this.Hide();
						}
						catch(Exception ex)
						{
							tracer.WriteErrorLine(ex);
							MessageBox.Show(ErrorMessage + Environment.NewLine + ex.Message ,Title ,MessageBoxButtons.OK ,MessageBoxIcon.Warning);
							ResetTimer();
						}
					}
				}
			}
			catch(Exception ex)
			{
                // The outer catch logs through Trace, because the tracer scope may be what failed.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
				ResetTimer();
			}
		}
		#endregion


		#region Private functions
		private void ResetTimer()
		{
			using (Tracer tracer=new Tracer(RC))
			{
				try 
				{
					myTimer.Stop();
					myTimer.Dispose();
					// Nulling the field is what lets btnCancel_Click's check tell whether a wait
					// is running.
					myTimer=null;

					this.progressBar1.Enabled=false;
					this.progressBar1.Visible=false;
				}
				catch (Exception ex) 
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}

		/// <param name="sendMessage"></param>
		private void SendReceive(string sendMessage)
		{

			using(Tracer tracer=new Tracer(sendMessage))
			{
				try 
				{
					// If the call throws before it sets the out value, the code stays
					// ProfileBarred, so the tick maps the failure to Failed.
					ussdResultCode=UssdResultCode.ProfileBarred;
					responseMessage=string.Empty;

					// The same Timeout bounds both this call and the tick count.
					responseMessage=Simu.SendReceiveUssd(sendMessage, this.Timeout ,this.Simu.Response2,out ussdResultCode);

					tracer.WriteTraceLine("*DaBdlU* Received: " + responseMessage);
				}
				catch (Exception ex) 
				{
					tracer.WriteErrorLine(ex);
					// Exception text makes responseMessage non-empty, so the next tick ends the
					// wait at once instead of running on to the timeout.
					responseMessage=ex.ToString() ;
				}
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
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
		    this.opt6 = new System.Windows.Forms.RadioButton();
		    this.opt5 = new System.Windows.Forms.RadioButton();
		    this.opt4 = new System.Windows.Forms.RadioButton();
		    this.opt3 = new System.Windows.Forms.RadioButton();
		    this.opt2 = new System.Windows.Forms.RadioButton();
		    this.opt1 = new System.Windows.Forms.RadioButton();
		    this.btnCancel = new System.Windows.Forms.Button();
		    this.btnOK = new System.Windows.Forms.Button();
		    this.opt7 = new System.Windows.Forms.RadioButton();
		    this.progressBar1 = new System.Windows.Forms.ProgressBar();
		    this.ultraLabelHeader = new System.Windows.Forms.Label();
		    this.opt9 = new System.Windows.Forms.RadioButton();
		    this.opt8 = new System.Windows.Forms.RadioButton();
		    this.SuspendLayout();
		    // 
		    // opt6
		    // 
		    this.opt6.AutoSize = true;
		    this.opt6.Location = new System.Drawing.Point(14, 216);
		    this.opt6.Margin = new System.Windows.Forms.Padding(4);
		    this.opt6.Name = "opt6";
		    this.opt6.Size = new System.Drawing.Size(143, 21);
		    this.opt6.TabIndex = 27;
		    this.opt6.Text = "2.3 GB    R389.00";
		    this.opt6.UseVisualStyleBackColor = true;
		    // 
		    // opt5
		    // 
		    this.opt5.AutoSize = true;
		    this.opt5.Location = new System.Drawing.Point(14, 188);
		    this.opt5.Margin = new System.Windows.Forms.Padding(4);
		    this.opt5.Name = "opt5";
		    this.opt5.Size = new System.Drawing.Size(143, 21);
		    this.opt5.TabIndex = 26;
		    this.opt5.Text = "1.2 GB    R289.00";
		    this.opt5.UseVisualStyleBackColor = true;
		    // 
		    // opt4
		    // 
		    this.opt4.AutoSize = true;
		    this.opt4.Location = new System.Drawing.Point(14, 160);
		    this.opt4.Margin = new System.Windows.Forms.Padding(4);
		    this.opt4.Name = "opt4";
		    this.opt4.Size = new System.Drawing.Size(143, 21);
		    this.opt4.TabIndex = 25;
		    this.opt4.Text = "600 MB   R189.00";
		    this.opt4.UseVisualStyleBackColor = true;
		    // 
		    // opt3
		    // 
		    this.opt3.AutoSize = true;
		    this.opt3.Location = new System.Drawing.Point(14, 132);
		    this.opt3.Margin = new System.Windows.Forms.Padding(4);
		    this.opt3.Name = "opt3";
		    this.opt3.Size = new System.Drawing.Size(143, 21);
		    this.opt3.TabIndex = 24;
		    this.opt3.Text = "300 MB   R139.00";
		    this.opt3.UseVisualStyleBackColor = true;
		    // 
		    // opt2
		    // 
		    this.opt2.AutoSize = true;
		    this.opt2.Location = new System.Drawing.Point(14, 104);
		    this.opt2.Margin = new System.Windows.Forms.Padding(4);
		    this.opt2.Name = "opt2";
		    this.opt2.Size = new System.Drawing.Size(143, 21);
		    this.opt2.TabIndex = 23;
		    this.opt2.Text = "175 MB   R119.00";
		    this.opt2.UseVisualStyleBackColor = true;
		    // 
		    // opt1
		    // 
		    this.opt1.AutoSize = true;
		    this.opt1.Checked = true;
		    this.opt1.Location = new System.Drawing.Point(14, 76);
		    this.opt1.Margin = new System.Windows.Forms.Padding(4);
		    this.opt1.Name = "opt1";
		    this.opt1.Size = new System.Drawing.Size(135, 21);
		    this.opt1.TabIndex = 22;
		    this.opt1.TabStop = true;
		    this.opt1.Text = "110 MB   R88.00";
		    this.opt1.UseVisualStyleBackColor = true;
		    // 
		    // btnCancel
		    // 
		    this.btnCancel.Location = new System.Drawing.Point(168, 364);
		    this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
		    this.btnCancel.Name = "btnCancel";
		    this.btnCancel.Size = new System.Drawing.Size(103, 28);
		    this.btnCancel.TabIndex = 30;
		    this.btnCancel.Text = "Cancel";
		    this.btnCancel.UseVisualStyleBackColor = true;
		    this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
		    // 
		    // btnOK
		    // 
		    this.btnOK.Location = new System.Drawing.Point(14, 364);
		    this.btnOK.Margin = new System.Windows.Forms.Padding(4);
		    this.btnOK.Name = "btnOK";
		    this.btnOK.Size = new System.Drawing.Size(100, 28);
		    this.btnOK.TabIndex = 29;
		    this.btnOK.Text = "Buy";
		    this.btnOK.UseVisualStyleBackColor = true;
		    this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
		    // 
		    // opt7
		    // 
		    this.opt7.AutoSize = true;
		    this.opt7.Location = new System.Drawing.Point(14, 244);
		    this.opt7.Margin = new System.Windows.Forms.Padding(4);
		    this.opt7.Name = "opt7";
		    this.opt7.Size = new System.Drawing.Size(143, 21);
		    this.opt7.TabIndex = 31;
		    this.opt7.Text = "3 GB       R520.00";
		    this.opt7.UseVisualStyleBackColor = true;
		    // 
		    // progressBar1
		    // 
		    this.progressBar1.Enabled = false;
		    this.progressBar1.Location = new System.Drawing.Point(14, 330);
		    this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
		    this.progressBar1.MarqueeAnimationSpeed = 500;
		    this.progressBar1.Name = "progressBar1";
		    this.progressBar1.Size = new System.Drawing.Size(257, 26);
		    this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
		    this.progressBar1.TabIndex = 32;
		    this.progressBar1.Visible = false;
		    // 
		    // ultraLabelHeader
		    // 
		    this.ultraLabelHeader.Location = new System.Drawing.Point(12, 12);
		    this.ultraLabelHeader.Name = "ultraLabelHeader";
		    this.ultraLabelHeader.Size = new System.Drawing.Size(260, 57);
		    this.ultraLabelHeader.TabIndex = 72;
		    this.ultraLabelHeader.Text = "Please select the data bundle you wish to purchase.";
		    // 
		    // opt9
		    // 
		    this.opt9.AutoSize = true;
		    this.opt9.Location = new System.Drawing.Point(14, 300);
		    this.opt9.Margin = new System.Windows.Forms.Padding(4);
		    this.opt9.Name = "opt9";
		    this.opt9.Size = new System.Drawing.Size(143, 21);
		    this.opt9.TabIndex = 74;
		    this.opt9.Text = "3 GB       R520.00";
		    this.opt9.UseVisualStyleBackColor = true;
		    // 
		    // opt8
		    // 
		    this.opt8.AutoSize = true;
		    this.opt8.Location = new System.Drawing.Point(14, 272);
		    this.opt8.Margin = new System.Windows.Forms.Padding(4);
		    this.opt8.Name = "opt8";
		    this.opt8.Size = new System.Drawing.Size(143, 21);
		    this.opt8.TabIndex = 73;
		    this.opt8.Text = "2.3 GB    R389.00";
		    this.opt8.UseVisualStyleBackColor = true;
		    // 
		    // frmSelectOptionZA
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.ClientSize = new System.Drawing.Size(284, 405);
		    this.Controls.Add(this.opt9);
		    this.Controls.Add(this.opt8);
		    this.Controls.Add(this.ultraLabelHeader);
		    this.Controls.Add(this.progressBar1);
		    this.Controls.Add(this.opt7);
		    this.Controls.Add(this.btnCancel);
		    this.Controls.Add(this.btnOK);
		    this.Controls.Add(this.opt6);
		    this.Controls.Add(this.opt5);
		    this.Controls.Add(this.opt4);
		    this.Controls.Add(this.opt3);
		    this.Controls.Add(this.opt2);
		    this.Controls.Add(this.opt1);
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.Name = "frmSelectOptionZA";
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.Text = "Purchase Information";
		    this.ResumeLayout(false);
		    this.PerformLayout();

		}
		#endregion


	    /// <summary>
	    /// Must hold the %PARAM% placeholder and be set before OK is pressed.
	    /// </summary>
	    public string SendPattern { get; set; }
	}
}
