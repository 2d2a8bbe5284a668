/*
 * Runs an interactive USSD dialog. A command goes to the api object on a thread-pool worker, and a
 * 500 ms UI timer polls the shared reply, result code and RcCode fields until the state leaves
 * Running. Replies are split into lines by ExtractLinesFromText, turned into Line or CommandLine
 * items by CreateLinesFromStrings, and shown as one label per row; clicking a numbered row sends
 * its leading digits as the next command. OnLoad creates the api and sends the optional start
 * command passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Galrotro.Plugin.CallCommand
{
	public partial class FormUssdDialog : Form
	{
		

	#region Enums	

		/// <summary>
		/// Progress of the current request: SendReceive sets Running, the worker may set Timeout or
		/// Error, and timer_Tick maps the reply's result code to a final value.
		/// </summary>
		enum RcCode
		{
			NotStarted,
			Running,
			OK,
			Error,
			Canceled,
			Timeout
		}

	#endregion Enums
		
	#region Fields
		
		/// <summary>
		/// Created in OnLoad, then disposed and set to null in OnFormClosing. SendUssdCommand uses
		/// it on a worker thread and buttonExit_Click on the UI thread.
		/// </summary>
		private QUALALIA.VMCAPI api;

		/// <summary>
		/// Created by StartProgressbarTimer; StopTimerProgressbar stops it, disposes it and clears
		/// the field.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		private RcCode RC;

		/// <summary>
		/// Written through the out parameter on the worker thread, and read by timer_Tick only once
		/// the reply is non-empty.
		/// </summary>
		private Galrotro.Data.UssdResultCode ussdResultCode;
		
		private string ussdCommand = string.Empty;

		/// <summary>
		/// Set to null before each send so that timer_Tick keeps waiting until the worker stores
		/// the new reply here.
		/// </summary>
		private string ussdResponse = string.Empty;

		/// <summary>
		/// Comes from the constructor argument; when it is non-empty, OnLoad sends it as the first
		/// request.
		/// </summary>
		private string startDataBundle;

		/// <summary>
		/// True only for the request sent from OnLoad, so a failure of that request closes the
		/// form; timer_Tick clears it after any finished request.
		/// </summary>
		private bool isStartDialog;

		/// <summary>
		/// Set in SendReceive; the elapsed time is used only in the trace text when a request
		/// finishes.
		/// </summary>
		private DateTime startTime = DateTime.MinValue;
		
		private readonly View.Shared.DragBehaviour dragBehaviour;

		/// <summary>
		/// True while the placeholder text is shown, which makes CreateLabel use italics; cleared
		/// before a successful reply is displayed.
		/// </summary>
		private bool isInformation;

		// Einige Konstanten (Texte) können von außen übergeben werden, zbsp. für die Mehrsprachigkeit.
		private const string TITLE = "Buy Internet & More";

		private const string EMPTY = "Please enter command";

		private const string PLEASE_WAIT = "Please wait a few seconds \r\nto get the data bundle options.";

		/// <summary>
		/// timer_Tick fills the {0} placeholder with the RcCode name, such as Timeout or Error.
		/// </summary>
		private const string DEFAULT_ERROR_MESSAGE = "Your data add on could not be verified.\r\n\r\nIf this error persists, please contact Support \r\nat your mobile network operator.\r\n\r\nSupport information:\r\n{0}";

		/// <summary>
		/// With 500 ms ticks and a 20 s timeout, StartProgressbarTimer sets the bar maximum to 20 *
		/// 1000 / 500 = 40.
		/// </summary>
		private const int TimerInverval = 500;

		private const int AnimationSpeed = 200;

		private const int UssdTimeout = 20;

		private const string HELPFILE = "DataBundle.html";

	#endregion Fields

	#region Properties

		/// <summary>
		/// When this is set, OnShown shows the title-bar help button, and both help handlers open
		/// the path with Process.Start.
		/// </summary>
		public string HelpFilePath { get; set; }

		public string Title { get; set; }

		public string Empty { get; set; }

		public string PleaseWait { get; set; }

		/// <summary>
		/// A format string that receives the RcCode as {0}; it is used for the Timeout state, and
		/// ErrorMessage for every other failure.
		/// </summary>
		public string Timeout { get; set; }

		public string ErrorMessage { get; set; }

		public Color TitleBackColor { get; set; }

		public Image TitleImage { get; set; }

		public Image TitleBackGroundImage { get; set; }

	#endregion Properties

	#region Constructor

		// Parameterloser Konstruktur nur für WindowsForms Designer
		public FormUssdDialog()
		{
			InitializeComponent();
			// Lets the user drag the window by the form itself and by the title panel.
			this.dragBehaviour = new View.Shared.DragBehaviour();
			this.dragBehaviour.Attach(this);
			this.dragBehaviour.AttachChildControls(new List<Control>() { this.panelGraphic });
		}

		/// <summary>
		/// The parameter becomes the start command. The caller can overwrite the text and colour
		/// defaults before showing the form, because OnLoad and OnShown read them.
		/// </summary>
		public FormUssdDialog(string parameter) : this()
		{
			startDataBundle = parameter;
			Title = TITLE;
			Empty = EMPTY;
			PleaseWait = PLEASE_WAIT;
			Timeout = DEFAULT_ERROR_MESSAGE;
			ErrorMessage = DEFAULT_ERROR_MESSAGE;
			TitleBackColor = View.Shared.Appearance.GalrotroRed;
			this.Icon = Resources.Images.MISALIA_app_icon;
		}

	#endregion Constructor

	#region Overrides

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Applied here, not in the constructor, so that values the caller sets after
			// construction take effect.
			HelpButton = !string.IsNullOrEmpty(HelpFilePath);
			this.panelGraphic.BackColor = TitleBackColor;
			this.panelGraphic.BackgroundImage = TitleBackGroundImage;
			if (TitleImage != null)
			{
				this.pictureBox1.Visible = true;
				this.pictureBox1.Image = TitleImage;
			}
			else
			{
				this.pictureBox1.Visible = false;
			}
		}

		protected override void OnLoad(EventArgs e)
		{			
			base.OnLoad(e);

			using (var traceWindow = new LogEngine.Tracer(Title))
			{
				try
				{
					traceWindow.WriteTraceLine("Empty={0} PleaseWait={1} Timeout={2}", Empty, PleaseWait, Timeout);

					this.Text = Title;

					// The api must exist before SendReceive, because SendUssdCommand calls it on
					// the worker thread.
					this.api = new QUALALIA.VMCAPI();
					this.api.Logging = false;

					this.isInformation = true;
					DisplayText(PleaseWait);

					// Start-Command muss erst alles andere laden
					ussdCommand = startDataBundle;					
					if (!string.IsNullOrEmpty(ussdCommand))
					{
						isStartDialog = true;
						SendReceive();
					}
					else
					{
						isStartDialog = false;
					}
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					e.Cancel = false;
					// The null check covers an OnLoad that failed before the api was created.
					if (api != null)
					{
						api.Dispose();
						api = null;
					}
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
			base.OnFormClosing(e);
		}

	#endregion Overrides
	
	#region Events Handling

		private void buttonSend_Click(object sender, EventArgs e)
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					// The typed text becomes the command; if it is empty, SendReceive shows the
					// Empty message instead of sending.
					ussdCommand = textBoxInput.Text;
					this.SendReceive();
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
		}

		private void buttonExit_Click(object sender, EventArgs e)
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					StopTimerProgressbar();
					// Abort replaces the Cancel result the designer assigns to this button, and
					// the open USSD session is cancelled before the form closes.
					DialogResult = DialogResult.Abort;
					this.api.CancelUssdSession();
					this.Hide();
					Close();
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
		}
		
		/// <summary>
		/// Runs on the UI thread every 500 ms while a request is pending. Nothing further happens
		/// until the RcCode field leaves Running; then the timer is stopped and the outcome is
		/// shown.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				bool watiForUserInput = false;
				TimeSpan timeSpan = DateTime.Now - this.startTime;
				// While the reply is still null or empty, the tick leaves RC as it is: Running
				// until the call ends, Timeout when it returns no reply, Error when it throws.
				if (!string.IsNullOrEmpty(ussdResponse))
				{
					// UserActionRequired and UserResponded keep the session open for more input,
					// and Success ends it. Timeout and CancelUssdSession count as Timeout, and
					// every other code counts as Error.
					switch (this.ussdResultCode)
					{
						case Galrotro.Data.UssdResultCode.Success:
							RC = RcCode.OK;
							break;
						case Galrotro.Data.UssdResultCode.UserActionRequired:
							watiForUserInput = true;
							RC = RcCode.OK;
							break;
						case Galrotro.Data.UssdResultCode.Terminated:
							RC = RcCode.Error;
							break;
						case Galrotro.Data.UssdResultCode.Failure:
							RC = RcCode.Error;
							break;
						case Galrotro.Data.UssdResultCode.UserResponded:
							//// ERKLÄRUNG: Der CSCA Server kann auch zurückliefern, dass der Service fehlgeschlagen ist, 
							//// lässt aber wiedervarndt weitere Eingaben zu. Deshalb müssen wir trotzdem auf weitere Eingaben warten.
							watiForUserInput = true;
							RC = RcCode.OK;
							break;
						case Galrotro.Data.UssdResultCode.Timeout:
							RC = RcCode.Timeout;
							break;
						case Galrotro.Data.UssdResultCode.CancelUssdSession:
							RC = RcCode.Timeout;
							break;
						case Galrotro.Data.UssdResultCode.NumericCommandRequired:
							RC = RcCode.Error;
							break;
						case Galrotro.Data.UssdResultCode.AlphanumericCommandRequired:
							RC = RcCode.Error;
							break;
						default:
							RC = RcCode.Error;
							break;
					}
				}
				
				// Still Running only while no reply has arrived and the worker has set nothing, so
				// the tick just returns.
				if (RC != RcCode.Running)
				{
					using (LogEngine.Tracer traceWindow = new LogEngine.Tracer(string.Format("RC={0} duration={1}", RC, timeSpan.TotalSeconds)))
					{
						try
						{
							this.buttonExit.Enabled = true;
							
							StopTimerProgressbar();

							// On failure the formatted message is shown and Send is re-enabled,
							// but a failed start request closes the whole form.
							if (RC != RcCode.OK)
							{
								if (RC == RcCode.Timeout)
								{
									MessageBox.Show(String.Format(this.Timeout, RC), Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
								else
								{
									MessageBox.Show(String.Format(this.ErrorMessage, RC), Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								}
								this.buttonSend.Enabled = true;
								if (isStartDialog)
								{
									this.Hide();
									Close();
								}
							}
							else if (RC == RcCode.OK)
							{
								// When more input is expected, the text box is kept for the next
								// entry; otherwise the session is over and focus moves to Exit.
								if (watiForUserInput)
								{
									this.buttonSend.Enabled = true;									
									this.textBoxInput.Clear();
									this.textBoxInput.Focus();									
								}
								else
								{
									this.buttonSend.Enabled = false;
									this.textBoxInput.Clear();
									// This must come after StopTimerProgressbar, which makes the
									// text box visible again.
									textBoxInput.Visible = false;
									this.buttonExit.Focus();
								}
								this.isInformation = false;
								// Wenn keine Newline vorhanden ist, die Zeichenfolgen splitten
								if (ussdResponse.Contains(Environment.NewLine))
								{
									DisplayText(ussdResponse);
								}
								else if (ussdResponse.Contains(Convert.ToString('\n')))
								{
									// Each single '\n' or '\r' becomes two Environment.NewLine
									// sequences, and ExtractLinesFromText drops the empty entry
									// between them. For example, "1 A\n2 B" shows as the rows "1
									// A" and "2 B".
									DisplayText(SetNewLine('\n', ussdResponse));
								}
								else
								{
									DisplayText(SetNewLine('\r', ussdResponse));
								}
							}
							isStartDialog = false;
						}
						catch (Exception ex)
						{
							traceWindow.WriteErrorLine(ex);
						}
					}
				}
			}
			catch
			{
				// An exception outside the inner handler still stops the timer, so the tick does
				// not keep repeating.
				StopTimerProgressbar();
			}
		}

	#endregion Events Handling

	#region Methods

		private void StartProgressbarTimer()
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					this.textBoxInput.Visible = false;
					this.progressBar.MarqueeAnimationSpeed = AnimationSpeed;
					this.progressBar.Visible = true;
					this.progressBar.Enabled = true;
					// 20 * 1000 / 500 = 40.
					this.progressBar.Maximum = UssdTimeout * 1000 / TimerInverval;
					Cursor.Current = Cursors.WaitCursor;
					this.timer = new System.Windows.Forms.Timer();
					this.timer.Interval = TimerInverval;
					this.timer.Tick += timer_Tick;
					this.timer.Start();
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
		}

		private void StopTimerProgressbar()
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					Cursor.Current = Cursors.Default;
					if (timer != null)
					{
						timer.Stop();
						timer.Dispose();
						timer = null;
					}
					this.progressBar.Visible = false;
					this.progressBar.Enabled = false;
					this.textBoxInput.Visible = true;
				}
				catch (Exception ex)
				{
					traceWindow.WriteErrorLine(ex);
				}
			}
		}

		private void SendReceive()
		{
			// An empty command is never queued; the user gets the Empty message instead.
			if (!string.IsNullOrEmpty(ussdCommand))
			{
				// The reply is reset and Running is set before the worker is queued, so the first
				// tick cannot read a reply left from the previous request.
				ussdResponse = null;
				this.buttonSend.Enabled = false;
				this.buttonExit.Enabled = false;
                startTime = DateTime.Now;
				RC = RcCode.Running;
				StartProgressbarTimer();
				ThreadPool.QueueUserWorkItem((param) => SendUssdCommand());
			}
			else
			{
				MessageBox.Show(Empty, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void SendUssdCommand()
		{
			using (var traceWindow = new LogEngine.Tracer())
			{
				try
				{
					// A blocking call kept off the UI thread; the reply and the result code land
					// in the shared fields that timer_Tick reads.
					this.ussdResponse = this.api.SendReceiveUssd(Data.USSD.Shortcode3rdParty, this.ussdCommand, UssdTimeout, out ussdResultCode, false);
					// An empty reply means Timeout; timer_Tick then skips the result-code mapping
					// because the reply is empty.
					if (string.IsNullOrEmpty(this.ussdResponse))
					{
						this.RC = RcCode.Timeout;
					}
					traceWindow.WriteTraceLine(ussdResponse);
				}
				catch (Exception ex)
				{
					this.RC = RcCode.Error;
					traceWindow.WriteErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// For example, lookFor '\r' turns "A\rB" into "A", two Environment.NewLine sequences, then
		/// "B". A response without the character is returned unchanged.
		/// </summary>
		private string SetNewLine(char lookFor, string response)
		{
			string slookFor = Convert.ToString(lookFor);
			if (response.Contains(slookFor))
			{
				response = response.Replace(slookFor, Environment.NewLine + Environment.NewLine);
			}
			return response;
		}

		/// <summary>
		/// Wires a one-shot pipeline (trim and split, test each line for leading digits, render)
		/// that runs synchronously inside this call.
		/// </summary>
		private void DisplayText(string text)
		{
			ExtractLinesFromText extractLinesFromText = new ExtractLinesFromText();
			CreateLinesFromStrings createLines = new CreateLinesFromStrings();
			
			extractLinesFromText.OutLines += createLines.ProcessLines;
			createLines.OutLines += DisplayCurrentDialog;

			extractLinesFromText.ProcessExtractLines(text);
		}
		
		/// <summary>
		/// Replaces all labels with one auto-sized row per line plus a final percent row, so
		/// RowStyles ends with lines.Count + 1 entries.
		/// </summary>
		private void DisplayCurrentDialog(List<Line> lines)
		{
			int rowCount = 0;
			var countOfLines = lines.Count;
			
			this.SuspendLayout();
			
			this.layoutPanelLabels.Controls.Clear();
			this.layoutPanelLabels.RowStyles.Clear();
			layoutPanelLabels.RowCount = countOfLines;
			
			foreach (var item in lines)
			{
				// For example, 2 lines give 16 pt, and 8 lines give 12 pt.
				float fontSize = CalculateTextSize(lines.Count);
				var label = CreateLabel(fontSize, item.Text);
				var rowStyle = new RowStyle();
				this.layoutPanelLabels.RowStyles.Add(rowStyle);
				layoutPanelLabels.Controls.Add(label, 0, rowCount++);

                // Behaviour für Tracking setzen, wenn Befehlszeile
				if (item is CommandLine)
				{
				    // The click handler captures this line's command, so clicking "2 Bundles"
				    // sends "2".
				    var commandLine = item as CommandLine;
					var hoveringBehaviour = new View.Shared.HoveringBehavior();
					hoveringBehaviour.Appearance = new View.Shared.ControlAppearance() { ForeColor = label.ForeColor, BackColor = Color.White };
					// The hover and clicked colours are the same light red; the normal background
					// is white.
					hoveringBehaviour.HotTrackedAppearance = new View.Shared.ControlAppearance() { ForeColor = label.ForeColor, BackColor = Color.FromArgb(245, 210, 210) };
					hoveringBehaviour.ClickedAppearance = new View.Shared.ControlAppearance() { ForeColor = label.ForeColor, BackColor = Color.FromArgb(245, 210, 210) };					
					hoveringBehaviour.Attach(label);
					label.Click += (sender, e) =>
						{
							this.ussdCommand = commandLine.Command;
							this.SendReceive();
						};
				}
			}
			
			var rowStyleLast = new RowStyle(SizeType.Percent, 100); // Letztes Element nimmt ab hier den restlichen Freiraum ein
			this.layoutPanelLabels.RowStyles.Add(rowStyleLast);

			this.ResumeLayout();		
		}
		
		private Label CreateLabel(float fontSize, string line)
		{
			Label label = new Label();
			// Placeholder text is shown in italics, and replies in regular style.
			var style = this.isInformation ? FontStyle.Italic : FontStyle.Regular;
			label.Dock = DockStyle.Fill;
			label.AutoSize = true;
			label.Font = new Font("Segoe UI", fontSize, style, GraphicsUnit.Point, 0);
			label.Margin = new Padding(0, 3, 0, 3);
			label.Text = line;
			return label;
		}

        /// <summary>
        /// Bei wenigen Zeilen wird die Schriftart vergrößert, bei mehr Zeilen verkleinert.
        /// </summary>
        /// <param name="countOfLines">Anzahl der Zeilen</param>
        /// <returns>Schriftgröße innerhalb vom Label</returns>
		private float CalculateTextSize(int countOfLines)
		{
			// 1 line gives 18, 2 give 16, 3 to 6 give 14.25, and 7 or more give 12; zero lines
			// also give 14.25.
			float fontSize = 14.25F;
			if (countOfLines == 1)
			{
				fontSize = 18.00F;
			}
			else if (countOfLines == 2)
			{
				fontSize = 16.00F;
			}
			else if (countOfLines > 6)
			{
				fontSize = 12.00F;
			}

			return fontSize;
		}

		private void linkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (string.IsNullOrEmpty(HelpFilePath))
			{
				return;
			}
			// Process.Start opens the path with its associated program.
			Process.Start(HelpFilePath);
		}

		private void FormUssdDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (string.IsNullOrEmpty(HelpFilePath))
			{
				return;
			}
			Process.Start(HelpFilePath);
		}
	#endregion Methods
	}	
}
