/*
 * Shows a six-option purchase dialog whose constructor replaces the designer's English texts with
 * Spanish constants. The buy button maps the checked option to a code, fills the %PARAM% slot of
 * the inherited Message with it, and sends the result to the inherited Number on a thread-pool
 * thread. A one-second timer then waits up to TIMEOUT ticks for the inherited Plugin.Parameter to
 * become non-null, and hides the form with DialogResult.OK when either happens. Cancel hides the
 * form with DialogResult.Abort. The RC field holds the outcome shared by these handlers.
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
	public class frmDataBundleES : CommonDataBundle
	{
		#region Constructor
		/// <summary>
		/// InitializeComponent must run first: the assignments below overwrite texts that the
		/// designer code sets, and Links[0] must already exist.
		/// </summary>
		public frmDataBundleES()
		{
			InitializeComponent();

			// Initialize display strings
			this.Text = TITLE;
			this.lblHeader.Text = PLEASE_SELECT;
			this.lblNote.Text = IMPORTANT;
			this.lblInfo1.Text = INFO;
			this.linkLabel.Links[0].LinkData = LINK;
			this.linkLabel.Text = LINK_TEXT;
			this.btnOK.Text = OK;
			this.btnCancel.Text = CANCEL;

			// Initialize return code
			RC = RcCode.NotStarted;
		}
		#endregion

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
		/// The timer is started and RC set to Running before the VMCAPI object is created, so a
		/// failure in ReadStates or later is only logged while the wait still runs to its limit.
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
				// Kept in a field because the queued SendSms and SendReplySMS read it from the
				// worker thread.
				this.qualalia = new QUALALIA.VMCAPI();
				this.qualalia.Logging = false;
				Galrotro.Data.States qualaliaStates = this.qualalia.ReadStates();
				tr.WriteTraceLine(qualaliaStates);
				this.linkLabel.Visible = false;
				this.progressBar1.Visible = true;
				this.progressBar1.Enabled = true;
				this.progressBar1.Maximum = TIMEOUT;
				string param = string.Empty;
				// optBasico starts checked in the designer, so the final branch runs only when no
				// option is checked. That branch traces an error and still falls back to the first
				// code.
				if (this.optBasico.Checked)
				{
					param = "C BAS";
				}
				else if (this.optAvazado.Checked)
				{
					param = "C AVA";
				}
				else if (this.optPremium.Checked)
				{
					param = "C PRE";
				}
				else if (this.optSemenal.Checked)
				{
					param = "C SEM";
				}
				else if (this.optQuincenal.Checked)
				{
					param = "C QUI";
				}
				else if (this.optMensual.Checked)
				{
					param = "C MES";
				}
				else
				{
					tr.WriteErrorLine("NOT CHECKED!");
					param = "C BAS";
				}
				// With optSemenal checked, a Message of "%PARAM% 1" becomes "C SEM 1".
				string smsMessage = this.Message.Replace("%PARAM%",param);
				tr.WriteTraceLine("Number=" + this.Number + ";Msg=" + smsMessage);

				// The lambda captures smsMessage and reads Number when it runs, so the UI thread
				// returns at once and the timer keeps ticking.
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
		/// With TIMEOUT 60, the 60th tick sets Timeout, but a non-null Plugin.Parameter checked on
		/// the same tick overrides it to OK. Both outcomes set DialogResult.OK; only the timeout
		/// shows a message box.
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

						// RC.ToString() fills {0}, so the support line ends with "Timeout".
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
                // Stops the timer so a failing tick does not repeat every second; if myTimer is
                // already null, ResetTimer catches and logs the exception.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
		}

		/// <summary>
		/// Leaves myTimer null after stopping and disposing it.
		/// </summary>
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
		/// Looks for "simulatereplysms;" in the lowered TEST registry string under the current
		/// user's key. When it is found, the purchase SMS is skipped and a canned reply is sent
		/// instead; any exception is logged and nothing more is sent.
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
						// Without "sendto:", the fixed default number is kept. With it, the text
						// between "sendto:" and the next ';' is used; a missing ';' makes
						// Substring throw into the catch.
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

		/// <summary>
		/// Blocks the worker thread for waitSeconds × 1000 ms, 3000 ms from SendSms, before
		/// sending; only the thread-pool path calls it, so the UI stays responsive.
		/// </summary>
		private void SendReplySMS(string number, string message, int waitSeconds)
		{
			System.Threading.Thread.Sleep(waitSeconds * 1000);
			this.qualalia.SendSMS(number, message, false);//Reply
		}

		/// <summary>
		/// Only drops the VMCAPI reference created by the buy click; the timer field is left as it
		/// is.
		/// </summary>
		private void frmDataBundle_FormClosing(object sender, FormClosingEventArgs e)
		{
			Tracer tr = new Tracer();
			try
			{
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
		/// <summary>
		/// Tick limit copied into progressBar1.Maximum, giving 60 one-second ticks.
		/// </summary>
		private const int TIMEOUT = 60;
		private const string TITLE = "Compra de bonos";
		private const string PLEASE_SELECT = "Elige el bono de datos que quieres comprar";
		private const string IMPORTANT = "IMPORTANTE";
		private const string INFO = "Para información de las condiciones de los bonos, visite nuestra web aquí";
		private const string LINK_TEXT = "Visite nuestra web aquí";
		private const string LINK = "http://www.operator-es.example/particulares/servicios/modem_usb_pack_prepago/descripcion/";
		private const string OK = "Comprar bono";
		private const string CANCEL = "Cancelar";
		private const string TIMEOUT_MESSAGE = "No se pudo verificar el código.\r\n \r\nPruebe a introducir de nuevo el código dentro de unos minutos.\r\n \r\nSi el error persiste, póngase en contacto con el servicio de Soporte técnico \r\nde su operador de red móvil.\r\n\r\nInformación de soporte técnico: {0}";
		/// <summary>
		/// Starts as NotStarted, becomes Running on the buy click, and any other value ends the
		/// wait on the next tick.
		/// </summary>
		private RcCode RC;
		#endregion

		#region Windows Form Designer generated code
		#region Variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.RadioButton optPremium;
		private System.Windows.Forms.RadioButton optAvazado;
		private System.Windows.Forms.RadioButton optBasico;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Label lblInfo1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.RadioButton optMensual;
		private System.Windows.Forms.RadioButton optQuincenal;
		private System.Windows.Forms.RadioButton optSemenal;
		private System.Windows.Forms.LinkLabel linkLabel;
		/// <summary>
		/// Ticks counted since the buy click, compared against progressBar1.Maximum on each tick.
		/// </summary>
		private int secondsTimeout = 0;
		private System.Windows.Forms.Timer myTimer;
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
            this.lblHeader = new System.Windows.Forms.Label();
            this.optPremium = new System.Windows.Forms.RadioButton();
            this.optAvazado = new System.Windows.Forms.RadioButton();
            this.optBasico = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.optMensual = new System.Windows.Forms.RadioButton();
            this.optQuincenal = new System.Windows.Forms.RadioButton();
            this.optSemenal = new System.Windows.Forms.RadioButton();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(12, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(238, 31);
            this.lblHeader.TabIndex = 19;
            this.lblHeader.Text = "Please select the data add on you wish to purchase";
            // 
            // optPremium
            // 
            this.optPremium.AutoSize = true;
            this.optPremium.Location = new System.Drawing.Point(12, 89);
            this.optPremium.Name = "optPremium";
            this.optPremium.Size = new System.Drawing.Size(76, 17);
            this.optPremium.TabIndex = 18;
            this.optPremium.Text = "PREMIUM";
            this.optPremium.UseVisualStyleBackColor = true;
            // 
            // optAvazado
            // 
            this.optAvazado.AutoSize = true;
            this.optAvazado.Location = new System.Drawing.Point(12, 66);
            this.optAvazado.Name = "optAvazado";
            this.optAvazado.Size = new System.Drawing.Size(84, 17);
            this.optAvazado.TabIndex = 17;
            this.optAvazado.Text = "AVANZADO";
            this.optAvazado.UseVisualStyleBackColor = true;
            // 
            // optBasico
            // 
            this.optBasico.AutoSize = true;
            this.optBasico.Checked = true;
            this.optBasico.Location = new System.Drawing.Point(12, 43);
            this.optBasico.Name = "optBasico";
            this.optBasico.Size = new System.Drawing.Size(64, 17);
            this.optBasico.TabIndex = 16;
            this.optBasico.TabStop = true;
            this.optBasico.Text = "BASICO";
            this.optBasico.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(9, 262);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(238, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 15;
            this.progressBar1.Visible = false;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(9, 205);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(239, 44);
            this.lblInfo1.TabIndex = 14;
            this.lblInfo1.Text = "If you have an existing data add on with data remaining, this balance will be lost" +
                " when you purchase a new data add on.";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(151, 299);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(99, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(11, 299);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(102, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "Buy add-on";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(9, 186);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 11;
            this.lblNote.Text = "IMPORTANT";
            // 
            // optMensual
            // 
            this.optMensual.AutoSize = true;
            this.optMensual.Location = new System.Drawing.Point(12, 158);
            this.optMensual.Name = "optMensual";
            this.optMensual.Size = new System.Drawing.Size(77, 17);
            this.optMensual.TabIndex = 22;
            this.optMensual.Text = "MENSUAL";
            this.optMensual.UseVisualStyleBackColor = true;
            // 
            // optQuincenal
            // 
            this.optQuincenal.AutoSize = true;
            this.optQuincenal.Location = new System.Drawing.Point(12, 135);
            this.optQuincenal.Name = "optQuincenal";
            this.optQuincenal.Size = new System.Drawing.Size(87, 17);
            this.optQuincenal.TabIndex = 21;
            this.optQuincenal.Text = "QUINCENAL";
            this.optQuincenal.UseVisualStyleBackColor = true;
            // 
            // optSemenal
            // 
            this.optSemenal.AutoSize = true;
            this.optSemenal.Location = new System.Drawing.Point(12, 112);
            this.optSemenal.Name = "optSemenal";
            this.optSemenal.Size = new System.Drawing.Size(76, 17);
            this.optSemenal.TabIndex = 20;
            this.optSemenal.Text = "SEMANAL";
            this.optSemenal.UseVisualStyleBackColor = true;
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(12, 272);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 23;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // frmDataBundleES
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 334);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.optMensual);
            this.Controls.Add(this.optQuincenal);
            this.Controls.Add(this.optSemenal);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.optPremium);
            this.Controls.Add(this.optAvazado);
            this.Controls.Add(this.optBasico);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundleES";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		#region Classes
		/// <summary>
		/// Tracer receives the current value when a wait ends and whenever the timer is reset.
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
