/*
 * Lets a user pick a data bundle and buys it over a two-step USSD exchange, showing the result in
 * a message box. When the form loads, ReadFromXml from the base class picks one of two layouts: a
 * grid filled from a per-operator XML file, or a fixed set of radio buttons. The Select handler
 * starts a one-second UI timer, sets RC to Running and calls SendSelectionOption, which sets RC
 * and Plugin.Parameter to the outcome and reply text. The timer tick waits for RC to leave
 * Running, then shows a message for that state and hides the form.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Galrotro.CommonDialogs;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Data;

using QUALALIA;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;

namespace Galrotro.Plugin.UssdDataBundle
{
	public class frmDataBundleGhana : CommonDataBundle
	{
		/// <summary>
		/// Passed as the timeout to both USSD calls and also used as the progress bar's Maximum.
		/// </summary>
		private const int TIMEOUT = 120;
		private const string TITLE = "Purchase Information";
		private const string PLEASE_SELECT =
			"Please select the data bundle you wish to purchase:";
		private const string IMPORTANT = "IMPORTANT";
		/// <summary>
		/// The embedded CR/LF pairs force line breaks inside lblInfo1, replacing the designer's
		/// single wrapped string.
		/// </summary>
		private const string INFO =
			"This service is only available to \r\nPrepaid and TopUp accounts only. \r\nPostpaid customers please call your \r\nservice provider.";
		private const string LINK_TEXT = "View Data Bundle information online";
		private const string LINK = " http://www.bundles.example/Internet-Cafes/Mobile-broadband.aspx";
		private const string OK = "Select";
		private const string CANCEL = "Cancel";
		private const string CANCELLED_MESSAGE = "Bundle activation cancelled.";
		private const string TIMEOUT_MESSAGE =
			"Code could not be verified.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your \nmobile network operator.";
		private const string ERROR_NO_TEXT = "No return text from SIM";
		private const string ERROR_INVALID_TEXT = "Invalid reply: ";
		/// <summary>
		/// Matched case-insensitively against the final USSD reply, so only a reply containing this
		/// phrase after a "1" confirmation counts as a purchase.
		/// </summary>
		private const string SUCCESS = "successfully activated";
		private const string TRYLATER = "This service is temporarily not available. Please try again in a few minutes.";

		/// <summary>
		/// State shared between the click handlers, SendSelectionOption and the timer tick. Running
		/// means a request is in flight, and any other value makes the next tick report it and
		/// close the form.
		/// </summary>
		private enum RcCode
		{
			NotStarted = 0,
			Running = 1,
			OK = 2,
			Error = 3,
			Canceled = 4,
			Timeout = 5,
		}

		/// <summary>
		/// Created on each Select click and only used for the final USSD call when Simu is not
		/// enabled; FormClosing drops the reference.
		/// </summary>
		private VMCAPI qualalia;
		private RcCode RC;
		/// <summary>
		/// Recreated for each USSD step and torn down by ResetTimer; the tick handler is the only
		/// code that turns a finished RC into user feedback.
		/// </summary>
		private System.Windows.Forms.Timer myTimer;

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		private LinkLabel linkLabel;
		private RadioButton opt4;
		private Label lblHeader;
		private RadioButton opt3;
		private RadioButton opt2;
		private RadioButton opt1;
		private ProgressBar progressBar1;
		private Button btnCancel;
		private Button btnSelect;
		private Label lblNote;
		private Label lblInfo1;
		private RadioButton opt5;
		private RadioButton opt6;
		private RadioButton opt7;
		private RadioButton opt8;
		private RadioButton opt9;
		private DataGridView dataGridBundle;

		public frmDataBundleGhana()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Replaces the designer-time texts, so changes to the wording belong in the constants
			// above, not in InitializeComponent.
			this.Text = TITLE;
			lblHeader.Text = PLEASE_SELECT;
			lblNote.Text = IMPORTANT;
			lblInfo1.Text = INFO;
			// The click handler launches whatever is stored in LinkData, not the visible text.
			linkLabel.Links[0].LinkData = LINK;
			linkLabel.Text = LINK_TEXT;
			btnSelect.Text = OK;
			btnCancel.Text = CANCEL;
			RC = RcCode.NotStarted;
		}

		#region Private functions

		/// <summary>
		/// The choice is made once per load. Both paths strip every control and re-add only the
		/// ones for that layout, so controls left out of the chosen list never appear.
		/// </summary>
		private void frmDataBundleGhana_Load(object sender, EventArgs e)
		{
			using (Galrotro.LogEngine.Tracer tracer = new Galrotro.LogEngine.Tracer())
			{
				tracer.WriteTraceLine("*DaBdlU* showDataGridView={0}", ReadFromXml);
			}
			if (ReadFromXml)
			{
				ShowDataGrid();
			}
			else
			{
				ShowDefaultControls();
			}
		}

		private void ShowDataGrid()
		{
			// GetChildControls returns the form itself plus all nested descendants, flattened
			// depth-first.
			foreach (Control ctrl in GetChildControls(this))
			{
				this.Controls.Remove(ctrl);
			}
			this.Controls.Add(lblHeader);
			this.Controls.Add(dataGridBundle);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnSelect);
			this.Controls.Add(progressBar1);
			// Grid rows are only populated after the grid is back on the form.
			FillDataGrid();
		}

		/// <summary>
		/// Builds the columns from the first Header element's attributes, one column per attribute
		/// in document order. Each Line element becomes a row. For a Line with four attributes, the
		/// first three fill cells and the fourth becomes the row Tag, which is the USSD string sent
		/// on Select. A missing file leaves the grid empty, and parse errors are traced and stop
		/// the fill at that point.
		/// </summary>
		private void FillDataGrid()
		{
			Tracer tracer = new Tracer();
			try
			{
				bool fFirst = false;
				string file = GetFilename(tracer);
				if (!File.Exists(file))
				{
					tracer.WriteTraceLine("*DaBdlU* File {0} does not exist", file);
					return;
				}
				XmlTextReader xmlTextReader = new XmlTextReader(file);
				xmlTextReader.XmlResolver = null;
				while (xmlTextReader.Read())
				{
					// fFirst makes any later Header elements ignored, so the column set is fixed
					// by the first one.
					if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "Header" && !fFirst)
					{
						// Read header 
						for (int i = 0; i < xmlTextReader.AttributeCount; i++)
						{
							var col = new DataGridViewTextBoxColumn();
							col.Name = "column" + i.ToString();
							col.HeaderText = xmlTextReader.GetAttribute(i);
							col.ReadOnly = true;
							col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
							col.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
							dataGridBundle.Columns.Add(col);
						}
						fFirst = true;
					}
					if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "Line")
					{
						// Read rows ignoring last cell (Tag)
						List<string> strings = new List<string>(xmlTextReader.AttributeCount);
						// Stops one short of AttributeCount, so a Line's cell count is one less
						// than its attribute count.
						for (int i = 0; i < xmlTextReader.AttributeCount - 1; i++)
						{
							strings.Add(xmlTextReader.GetAttribute(i));
						}
						var values = strings.ToArray();
						dataGridBundle.Rows.Add(values);
						// last cell used as tag
						dataGridBundle.Rows[dataGridBundle.RowCount - 1].Tag =
							xmlTextReader.GetAttribute(xmlTextReader.AttributeCount - 1);
					}
				}
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Returns an empty string on failure. File.Exists then returns false, so FillDataGrid
		/// traces and returns without filling.
		/// </summary>
		private string GetFilename(Tracer tracer)
		{
			try
			{
				IOpcoData opcoData = EnvironmentData.GetInstance().Opco;
				return opcoData.GetOpcoRootDirectory(opcoData.VF_PLMN, opcoData.VF_COUNTRY) + "BundleSelection.XML";
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			return string.Empty;
		}

		private void ShowDefaultControls()
		{
			foreach (Control c in GetChildControls(this))
			{
				this.Controls.Remove(c);
			}
			this.Controls.Add(lblHeader);
			this.Controls.Add(lblInfo1);
			this.Controls.Add(lblNote);
			this.Controls.Add(linkLabel);
			this.Controls.Add(opt1);
			this.Controls.Add(opt2);
			this.Controls.Add(opt3);
			this.Controls.Add(opt4);
			this.Controls.Add(opt5);
			this.Controls.Add(opt6);
			this.Controls.Add(opt7);
			this.Controls.Add(opt8);
			this.Controls.Add(opt9);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnSelect);
			this.Controls.Add(progressBar1);
		}

		/// <summary>
		/// Recursive: the array starts with ctrl itself, followed by each child's subtree in order.
		/// </summary>
		private static Control[] GetChildControls(Control ctrl)
		{
			ArrayList controlList = new ArrayList();
			controlList.Add(ctrl);
			foreach (Control child in ctrl.Controls)
				controlList.AddRange(GetChildControls(child));
			return (Control[])controlList.ToArray
				(typeof(Control));
		}

		private void frmDataBundleGhana_FormClosing(object sender, FormClosingEventArgs e)
		{
			Galrotro.LogEngine.Tracer tracer = new Galrotro.LogEngine.Tracer();
			try
			{
				if (qualalia != null)
				{
					qualalia = null;
				}
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs evt)
		{
			Galrotro.LogEngine.Tracer tracer = new Galrotro.LogEngine.Tracer();
			try
			{
				string target = evt.Link.LinkData as string;
				tracer.WriteTraceLine("*DaBdlU *" + target);
				// Process.Start opens the target with the shell's default handler; any failure is
				// only traced.
				System.Diagnostics.Process.Start(target);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Runs the whole purchase synchronously on the UI thread. The timer started here cannot
		/// tick until SendSelectionOption returns and the message loop resumes, and by then RC has
		/// normally left Running.
		/// </summary>
		private void btnSelect_Click(object sender, EventArgs e)
		{
			Tracer tracer = new Tracer();
			try
			{
				RC = RcCode.Running;
				this.myTimer = new System.Windows.Forms.Timer();
				this.myTimer.Interval = 1000;
				this.myTimer.Tick += new EventHandler(this.myTimer_Tick);
				this.myTimer.Start();

				btnSelect.Enabled = false;
				Cursor.Current = Cursors.WaitCursor;

				qualalia = new VMCAPI();
				qualalia.Logging = false;
				States states = qualalia.ReadStates();
				tracer.WriteTraceLine(states);
				linkLabel.Visible = false;

				progressBar1.Visible = true;
				progressBar1.Enabled = true;
				progressBar1.Maximum = TIMEOUT;
				string ussdMessage;
				if (ReadFromXml)
				{
					// Uses the single selected row (MultiSelect is off) and sends its Tag, taken
					// from the last XML attribute.
					DataGridViewRow row = dataGridBundle.SelectedRows[0];
					ussdMessage = (string)row.Tag;
				}
				else
				{
					// Radio buttons are checked in order and the first checked one wins. If none
					// is checked, the error is traced and opt1 is used.
					RadioButton checkedRadioButton = null;
					if (opt1.Checked)
					{
						checkedRadioButton = opt1;
					}
					else if (opt2.Checked)
					{
						checkedRadioButton = opt2;
					}
					else if (opt3.Checked)
					{
						checkedRadioButton = opt3;
					}
					else if (opt4.Checked)
					{
						checkedRadioButton = opt4;
					}
					else if (opt5.Checked)
					{
						checkedRadioButton = opt5;
					}
					else if (opt6.Checked)
					{
						checkedRadioButton = opt6;
					}
					else if (opt7.Checked)
					{
						checkedRadioButton = opt7;
					}
					else if (opt8.Checked)
					{
						checkedRadioButton = opt8;
					}
					else if (opt9.Checked)
					{
						checkedRadioButton = opt9;
					}
					else
					{
						tracer.WriteErrorLine("*DaBdlU* NOT CHECKED!");
						checkedRadioButton = opt1;
					}
					// Each radio button's Tag holds the USSD string to send; Tag is not set in
					// InitializeComponent.
					ussdMessage = checkedRadioButton.Tag.ToString();
				}

				SendSelectionOption(ussdMessage);
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
				Plugin.Parameter = ex.Message;
				RC = RcCode.Error;
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Sets Canceled and Abort, then hides the form. The cancelled message only appears if a
		/// timer is still ticking to observe the new RC.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			Tracer tracer = new Tracer();
			try
			{
				RC = RcCode.Canceled;
				DialogResult = DialogResult.Abort;
				this.Hide();
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Refresh keeps the marquee bar painting. After a non-Running RC is handled, ResetTimer
		/// stops further ticks, so the message box appears once. DialogResult is OK for every
		/// outcome, so callers must read the result text from Plugin.Parameter.
		/// </summary>
		private void myTimer_Tick(Object sender, EventArgs e)
		{
			try
			{
				Refresh();
				if (RC != RcCode.Running)
				{
					Tracer tracer = new Tracer(RC);
					try
					{
						ResetTimer();
						if (RC == RcCode.Timeout)
						{
							MessageBox.Show(TIMEOUT_MESSAGE, TITLE,
								MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						else if (RC == RcCode.Error)
						{
							MessageBox.Show(Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else if(RC == RcCode.Canceled)
						{
							MessageBox.Show(CANCELLED_MESSAGE, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						else
						{
							// A completed run with no reply text still shows something, instead of
							// an empty message box.
							if(Plugin.Parameter == null)
							{
								Plugin.Parameter = ERROR_NO_TEXT;
							}
							MessageBox.Show(Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						DialogResult = DialogResult.OK;
						this.Hide();
					}
					catch (Exception ex)
					{
						tracer.WriteErrorLine(ex);
					}
					finally
					{
						tracer.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("DataBundle-TimerTick: " + ex);
				ResetTimer();
			}
		}

		/// <summary>
		/// If no timer exists, the resulting exception is caught and traced, and the progress bar
		/// lines after it are skipped.
		/// </summary>
		private void ResetTimer()
		{
			Tracer tracer = new Tracer(RC);
			try
			{
				myTimer.Stop();
				myTimer.Dispose();
				myTimer = null;
				progressBar1.Enabled = false;
				progressBar1.Visible = false;
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// Step one sends the selection and receives a menu reply. The user confirms ("1") or backs
		/// out ("#"). Step two sends that answer and reads the final reply. The outcome is written
		/// to RC and Plugin.Parameter for the timer tick to display, and exceptions map to Error
		/// with the exception message.
		/// </summary>
		private void SendSelectionOption(string ussdMessage)
		{
			Tracer tracer = new Tracer();
			UssdResultCode USSDReturns = UssdResultCode.INVALID;
			try
			{
				char[] charsToTrim = { '\r', '\n' };
				string ussdReply = "1. Get 30MB of data for GHc1.Valid for 1 day. ";
				ussdReply += "Press 1 to Activate\r2. Press # to return to main menu";
				// This canned menu text is stored in Simu.Response2 and passed into
				// Simu.SendReceiveUssd as its response argument.
				Simu.Response2 = ussdReply;

				ussdReply = Simu.SendReceiveUssd(ussdMessage, TIMEOUT, Simu.Response2, out USSDReturns);
				// Stops the timer started by btnSelect_Click; a new one is started before the
				// second exchange.
				ResetTimer();
				// Returns without touching RC or Plugin.Parameter once the dialog is shown.
				if (USSDReturns != UssdResultCode.OK && USSDReturns != UssdResultCode.CANCELLED)
				{
					MessageBox.Show(ErrorMessage + Environment.NewLine + USSDReturns.ToString(), Title,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					tracer.WriteTraceLine("*DaBdlU* UssdResultCode = " + USSDReturns.ToString());
					return;
				}

				Galrotro.Plugin.UssdDataBundle.Plugin.LogSeperator(tracer, ussdReply);

				// Splitting on CR and LF with empty entries removed leaves only real lines. The
				// menu text above yields two lines, and only the first is kept.
				string[] ussdResults = ussdReply.Split(charsToTrim, System.StringSplitOptions.RemoveEmptyEntries);
				if (ussdResults.Length < 1)
					throw new System.ApplicationException(
						"*DaBdlU* Wrong USSD message: '" + ussdReply + "' Length=" + ussdResults.Length);

				ussdReply = ussdResults[0];
				// Cuts the prompt tail, ignoring case. "1. Get 30MB of data for GHc1.Valid for 1
				// day. Press 1 to Activate" becomes "1. Get 30MB of data for GHc1.Valid for 1 day.
				// ". A match at index 0 is not cut, because the test is index > 0.
				int index = ussdReply.IndexOf("press 1", StringComparison.OrdinalIgnoreCase);
				if (index > 0)
					ussdReply = ussdReply.Substring(0, index);
				index = ussdReply.IndexOf("press #", StringComparison.OrdinalIgnoreCase);
				if (index > 0)
					ussdReply = ussdReply.Substring(0, index);

				if (ussdReply.StartsWith("invalid selection", StringComparison.OrdinalIgnoreCase))
				{
					DisplayMessages.DisplayInformationMessage(TRYLATER);
					return;
				}

				string okMessage = String.Empty;
				// The trimmed offer text is the question; a true result confirms the purchase.
				if (DisplayMessages.DisplayQuestion(ussdReply.Trim(), "Buy Bundle", CANCEL))
				{
					ussdMessage = "1";
					if (Simu.Enabled)
					{
						okMessage = "You have successfully activated the Browser Daily package. ";
						okMessage += "Dial *126# for more information. Galrotro, Power to you";
					}
				}
				else
				{
					ussdMessage = "#";
					if (Simu.Enabled)
					{
						okMessage = "Welcome to Galrotro! Explore limitless possibilities with Galrotro Internet";
						okMessage += "\n1. Internet Packages\n2. Help";
					}
				}

				this.myTimer = new System.Windows.Forms.Timer();
				this.myTimer.Interval = 1000;
				this.myTimer.Tick += new EventHandler(this.myTimer_Tick);
				this.myTimer.Start();

				progressBar1.Visible = true;
				progressBar1.Enabled = true;
				// When Simu is enabled, the canned okMessage set above stands as the reply and the
				// result is forced to OK.
				if (!Simu.Enabled)
				{
					// Now do final call
					USSDReturns = UssdResultCode.INVALID;
					okMessage = qualalia.SendReceiveUssd(
						USSD.ACTION_OTHER_NATIONAL, ussdMessage,
						TIMEOUT, out USSDReturns, true);
				}
				else
				{
					USSDReturns = UssdResultCode.OK;
				}
				// Unlisted result codes leave RC unchanged.
				switch (USSDReturns)
				{
					case UssdResultCode.OK:
						RC = RcCode.OK;
						break;
					case UssdResultCode.CANCELLED:
						RC = RcCode.OK;
						break;
					case UssdResultCode.EXC_CANCEL:
						RC = RcCode.Canceled;
						break;
					case UssdResultCode.IOEXCEPTION:
						RC = RcCode.Error;
						break;
					case UssdResultCode.INVALID:
						RC = RcCode.Error;
						break;
					case UssdResultCode.TIMEOUT:
						RC = RcCode.Timeout;
						break;
					case UssdResultCode.EXC_PREVIOUS_NOT_COMPLETE:
						RC = RcCode.Timeout;
						break;
					case UssdResultCode.EXC_PROBLEM_2:
						RC = RcCode.Error;
						break;
					case UssdResultCode.EXC_PROBLEM_3:
						RC = RcCode.Error;
						break;
				}
				// An OK transport result is refined by content. "1" plus the success phrase gives
				// OK, "#" gives Canceled, and anything else gives Error. The reply text is stored
				// for the tick to show in every case.
				if (RC == RcCode.OK)
				{
					if (ussdMessage == "1" && okMessage.ToLower().Contains(SUCCESS.ToLower()))
						RC = RcCode.OK;
					else if (ussdMessage == "#")
						RC = RcCode.Canceled;
					else
						RC = RcCode.Error;
					tracer.WriteTraceLine("*DaBdlU*" + okMessage);
					Plugin.Parameter = okMessage;
				}
			}
			catch (Exception ex)
			{
				tracer.WriteErrorLine(ex);
				Plugin.Parameter = ex.Message;
				RC = RcCode.Error;
			}
			finally
			{
				tracer.Dispose();
			}
		}

		#endregion

		/// <summary>
		/// Releases designer-created components before the base form disposes its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.opt4 = new System.Windows.Forms.RadioButton();
			this.lblHeader = new System.Windows.Forms.Label();
			this.opt3 = new System.Windows.Forms.RadioButton();
			this.opt2 = new System.Windows.Forms.RadioButton();
			this.opt1 = new System.Windows.Forms.RadioButton();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSelect = new System.Windows.Forms.Button();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblInfo1 = new System.Windows.Forms.Label();
			this.opt5 = new System.Windows.Forms.RadioButton();
			this.opt6 = new System.Windows.Forms.RadioButton();
			this.opt7 = new System.Windows.Forms.RadioButton();
			this.opt8 = new System.Windows.Forms.RadioButton();
			this.opt9 = new System.Windows.Forms.RadioButton();
			this.dataGridBundle = new System.Windows.Forms.DataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dataGridBundle)).BeginInit();
			this.SuspendLayout();
			// 
			// linkLabel
			// 
			this.linkLabel.AutoSize = true;
			this.linkLabel.Location = new System.Drawing.Point(12, 338);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(196, 13);
			this.linkLabel.TabIndex = 33;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "Visit our web site for data Add on pricing";
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// opt4
			// 
			this.opt4.AutoSize = true;
			this.opt4.Location = new System.Drawing.Point(12, 123);
			this.opt4.Name = "opt4";
			this.opt4.Size = new System.Drawing.Size(163, 17);
			this.opt4.TabIndex = 32;
			this.opt4.Text = "Browser Lite, GH¢10, 400MB";
			this.opt4.UseVisualStyleBackColor = true;
			// 
			// lblHeader
			// 
			this.lblHeader.Location = new System.Drawing.Point(12, 20);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(238, 31);
			this.lblHeader.TabIndex = 31;
			this.lblHeader.Text = "Please select the data add on you wish to purchase";
			// 
			// opt3
			// 
			this.opt3.AutoSize = true;
			this.opt3.Location = new System.Drawing.Point(12, 100);
			this.opt3.Name = "opt3";
			this.opt3.Size = new System.Drawing.Size(149, 17);
			this.opt3.TabIndex = 30;
			this.opt3.Text = "Downloader, GH¢80, 5GB";
			this.opt3.UseVisualStyleBackColor = true;
			// 
			// opt2
			// 
			this.opt2.AutoSize = true;
			this.opt2.Location = new System.Drawing.Point(12, 77);
			this.opt2.Name = "opt2";
			this.opt2.Size = new System.Drawing.Size(143, 17);
			this.opt2.TabIndex = 29;
			this.opt2.Text = "Streamer, GH¢45, 2.5GB";
			this.opt2.UseVisualStyleBackColor = true;
			// 
			// opt1
			// 
			this.opt1.AutoSize = true;
			this.opt1.Checked = true;
			this.opt1.Location = new System.Drawing.Point(12, 54);
			this.opt1.Name = "opt1";
			this.opt1.Size = new System.Drawing.Size(142, 17);
			this.opt1.TabIndex = 28;
			this.opt1.TabStop = true;
			this.opt1.Text = "Browser, GH¢30, 1.5GB ";
			this.opt1.UseVisualStyleBackColor = true;
			// 
			// progressBar1
			// 
			this.progressBar1.Enabled = false;
			this.progressBar1.Location = new System.Drawing.Point(12, 338);
			this.progressBar1.MarqueeAnimationSpeed = 500;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(348, 23);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 27;
			this.progressBar1.Visible = false;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 376);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 23);
			this.btnCancel.TabIndex = 26;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnSelect
			// 
			this.btnSelect.Location = new System.Drawing.Point(138, 376);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(101, 23);
			this.btnSelect.TabIndex = 25;
			this.btnSelect.Text = "&Select";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNote.Location = new System.Drawing.Point(12, 261);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(80, 13);
			this.lblNote.TabIndex = 24;
			this.lblNote.Text = "IMPORTANT";
			// 
			// lblInfo1
			// 
			this.lblInfo1.Location = new System.Drawing.Point(12, 274);
			this.lblInfo1.Name = "lblInfo1";
			this.lblInfo1.Size = new System.Drawing.Size(239, 61);
			this.lblInfo1.TabIndex = 34;
			this.lblInfo1.Text = "This service is only available to Prepaid and TopUp accounts only. Postpaid custo" +
    "mers please call your service provider.";
			// 
			// opt5
			// 
			this.opt5.AutoSize = true;
			this.opt5.Location = new System.Drawing.Point(12, 146);
			this.opt5.Name = "opt5";
			this.opt5.Size = new System.Drawing.Size(167, 17);
			this.opt5.TabIndex = 35;
			this.opt5.Text = "Streamer Lite, GH¢15, 750MB";
			this.opt5.UseVisualStyleBackColor = true;
			// 
			// opt6
			// 
			this.opt6.AutoSize = true;
			this.opt6.Location = new System.Drawing.Point(12, 169);
			this.opt6.Name = "opt6";
			this.opt6.Size = new System.Drawing.Size(157, 17);
			this.opt6.TabIndex = 36;
			this.opt6.Text = "Browser Daily, GH¢1, 30MB";
			this.opt6.UseVisualStyleBackColor = true;
			// 
			// opt7
			// 
			this.opt7.AutoSize = true;
			this.opt7.Location = new System.Drawing.Point(12, 192);
			this.opt7.Name = "opt7";
			this.opt7.Size = new System.Drawing.Size(161, 17);
			this.opt7.TabIndex = 37;
			this.opt7.Text = "Streamer Daily, GH3, 100MB";
			this.opt7.UseVisualStyleBackColor = true;
			// 
			// opt8
			// 
			this.opt8.AutoSize = true;
			this.opt8.Location = new System.Drawing.Point(12, 215);
			this.opt8.Name = "opt8";
			this.opt8.Size = new System.Drawing.Size(96, 17);
			this.opt8.TabIndex = 38;
			this.opt8.Text = "not used (opt8)";
			this.opt8.UseVisualStyleBackColor = true;
			// 
			// opt9
			// 
			this.opt9.AutoSize = true;
			this.opt9.Location = new System.Drawing.Point(12, 238);
			this.opt9.Name = "opt9";
			this.opt9.Size = new System.Drawing.Size(96, 17);
			this.opt9.TabIndex = 39;
			this.opt9.Text = "not used (opt9)";
			this.opt9.UseVisualStyleBackColor = true;
			// 
			// dataGridBundle
			// 
			this.dataGridBundle.AllowUserToAddRows = false;
			this.dataGridBundle.AllowUserToDeleteRows = false;
			this.dataGridBundle.AllowUserToResizeColumns = false;
			this.dataGridBundle.AllowUserToResizeRows = false;
			this.dataGridBundle.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.dataGridBundle.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridBundle.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGridBundle.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataGridBundle.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridBundle.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridBundle.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.SteelBlue;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridBundle.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridBundle.ColumnHeadersHeight = 30;
			this.dataGridBundle.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightCyan;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridBundle.DefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridBundle.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridBundle.GridColor = System.Drawing.SystemColors.Control;
			this.dataGridBundle.Location = new System.Drawing.Point(12, 77);
			this.dataGridBundle.MultiSelect = false;
			this.dataGridBundle.Name = "dataGridBundle";
			this.dataGridBundle.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.Color.SteelBlue;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.LightCyan;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridBundle.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridBundle.RowHeadersVisible = false;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.LightCyan;
			dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
			this.dataGridBundle.RowsDefaultCellStyle = dataGridViewCellStyle4;
			this.dataGridBundle.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dataGridBundle.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridBundle.ShowCellToolTips = false;
			this.dataGridBundle.ShowEditingIcon = false;
			this.dataGridBundle.ShowRowErrors = false;
			this.dataGridBundle.Size = new System.Drawing.Size(348, 244);
			this.dataGridBundle.TabIndex = 0;
			// 
			// frmDataBundleGhana
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(369, 422);
			this.Controls.Add(this.dataGridBundle);
			this.Controls.Add(this.opt9);
			this.Controls.Add(this.opt8);
			this.Controls.Add(this.opt7);
			this.Controls.Add(this.opt6);
			this.Controls.Add(this.opt5);
			this.Controls.Add(this.lblInfo1);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.opt4);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.opt3);
			this.Controls.Add(this.opt2);
			this.Controls.Add(this.opt1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.lblNote);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDataBundleGhana";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Purchase Information";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDataBundleGhana_FormClosing);
			this.Load += new System.EventHandler(this.frmDataBundleGhana_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridBundle)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
