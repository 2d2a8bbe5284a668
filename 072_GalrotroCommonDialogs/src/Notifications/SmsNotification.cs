/*
 * Shows one SMS as a borderless, top-most popup in the lower right of the primary screen's working
 * area, and reports Reply, Delete and text clicks through events without closing itself. The
 * caller constructs it, calls CreateNotificationWindow to fill the labels and arm the optional
 * timeout, then shows it; the Load handler places the window and starts the countdown. A static
 * counter and a static reference to the latest instance are shared by all instances: a new
 * instance disposes the previous live one, and Dispose decrements the counter. While the pointer
 * is over the form the countdown pauses and the text is underlined; the close button or a timer
 * tick closes the popup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.LogEngine;

namespace Galrotro.CommonDialogs.Notifications
{
	public sealed class SmsNotification : Form
	{
		#region Constructor

	    /// <summary>
	    /// Does the shared bookkeeping before building controls: count this instance, dispose the
	    /// previous live notification when only one is allowed, then record this instance as the
	    /// latest.
	    /// </summary>
	    public SmsNotification()
		{
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CommonDialogs);

			numberOfNotifications++;

			//Destroy any existing Notification
			if (onlyOne && lastNotification != null && !lastNotification.IsDisposed)
			{
			    // Disposing the older form runs its Dispose override, which decrements
			    // numberOfNotifications and offsets that form's own increment; any failure is
			    // swallowed so construction carries on.
			    try
			    {
			        lastNotification.Dispose();
			        lastNotification = null;
			    }
			    catch (Exception)
			    {
			    }
			}
			lastNotification = this;
			
			InitializeComponent();
			
			// The designer font is captured so SetNewTimeout can restore it after ResetTimeout
			// swaps in an underlined copy.
			fontStyle = lblSmsText.Font.Style;

            fontname = lblSmsText.Font.Name;
            fontsize = lblSmsText.Font.Size;

			btnReply.Text = DisplayMessages.ButtonReply;
            btnDelete.Text = DisplayMessages.ButtonDelete;
		}

		#endregion

		#region Events
		/// <summary>
		/// Each is raised with this form as sender and empty args, from the text label and the two
		/// buttons.
		/// </summary>
		public event EventHandler<EventArgs> OnReplyClicked;
        public event EventHandler<EventArgs> OnDeleteClicked;
        public event EventHandler<EventArgs> OnShowClicked;
		#endregion

		#region Public Properties

	    public Guid Id
	    {
	        set { id = value; }
	        get { return id; }
	    }

	    #endregion

		#region Private Methods

        /// <summary>
        /// Must run before the form is shown, because the Load handler it attaches does the
        /// positioning and starts the timer. timeout is in seconds; -1 leaves the timer off, so the
        /// popup stays until closed.
        /// </summary>
        public void CreateNotificationWindow(Guid id, string from, string smsText, string date, string time, int timeout)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "ShowNotification: " + id + ";From=" + from + ";Date=" + date + ";Txt=" + smsText);
                // A count below 0 or above 10 is reset to 1 before NotificationLoading uses it as
                // a stacking multiplier.
                if (numberOfNotifications < 0 || numberOfNotifications > 10)
                {
                    numberOfNotifications = 1;
                }

                // Cached here and read by NotificationLoading to place the window.
                screenWidth = Screen.PrimaryScreen.WorkingArea.Width;
                screenHeight = Screen.PrimaryScreen.WorkingArea.Height;

                lblCaption.Text = from;
                lblSmsText.Text = smsText;
				lblDate.Text = date + " " + time;
				
				this.Id = id;

                Load += NotificationLoading;

                // Cleared so the hover handlers act; Dispose sets it again.
                isDipsosing = false;

                timerIntervall = timeout;
                if (timerIntervall != -1)
                {
                    // Seconds to milliseconds: a timeout of 7 gives an Interval of 7000.
                    timeoutTimer.Interval = timerIntervall*1000;
                    useTimer = true;
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

		/// <summary>
		/// Runs on Load, when Width and Height are final, so the right and bottom edges line up
		/// with the working area.
		/// </summary>
		private void NotificationLoading(object sender, EventArgs e)
		{
			try
			{
                //Position at lower right corner of the screen
                Left = screenWidth - Width;

                if (onlyOne)
                {
                    Top = screenHeight - Height;
                }
                else
                {
                    // Stacks upward by the count: with Height 104, three notifications and a
                    // working-area height of 1040, Top is 1040 - 312 = 728.
                    Top = screenHeight - (Height * numberOfNotifications);
                }
				
				// The countdown starts only here, so time before the form is shown does not count.
				if (useTimer)
                {
                    timeoutTimer.Enabled = true;
                }
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				logger.Log(TraceLevel.Verbose, "SmsNotificationDispose: " + disposing + ";ID=" + id);
				// Set first so mouse enter or leave events during teardown no longer touch the
				// timer or the label font.
				isDipsosing = true;
				
				if (useTimer)
				{
                    timeoutTimer.Enabled = false;
				}
				// Balances the increment in the constructor.
				numberOfNotifications--;
				if( disposing && (components != null))
				{
					components.Dispose();
				}
				base.Dispose( disposing );
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    components = new System.ComponentModel.Container();
		    var resources = new System.ComponentModel.ComponentResourceManager(typeof(SmsNotification));
		    timeoutTimer = new Timer(components);
		    lblCaption = new Label();
		    lblSmsText = new Label();
		    lblDate = new Label();
		    btnReply = new Button();
		    btnDelete = new Button();
		    btnClose = new Button();
		    SuspendLayout();
		    // 
		    // timeoutTimer
		    // 
		    timeoutTimer.Tick += TimerTicked;
		    // 
		    // lblCaption
		    // 
		    lblCaption.AutoEllipsis = true;
		    lblCaption.AutoSize = true;
		    lblCaption.BackColor = Color.Transparent;
		    lblCaption.Font = new Font("Tahoma", 9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
		    lblCaption.ForeColor = Color.White;
		    lblCaption.Location = new Point(4, 1);
		    lblCaption.Name = "lblCaption";
		    lblCaption.Size = new Size(0, 14);
		    lblCaption.TabIndex = 0;
		    // 
		    // lblSmsText
		    // 
		    lblSmsText.AutoEllipsis = true;
		    lblSmsText.BackColor = Color.Transparent;
		    lblSmsText.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
		    lblSmsText.ForeColor = Color.Black;
		    lblSmsText.Location = new Point(38, 22);
		    lblSmsText.Name = "lblSmsText";
		    lblSmsText.Size = new Size(288, 59);
		    lblSmsText.TabIndex = 1;
		    lblSmsText.Text = "???";
		    lblSmsText.MouseLeave += lblSmsText_MouseLeave;
		    lblSmsText.Click += lblSmsText_Click;
		    lblSmsText.MouseEnter += lblSmsText_MouseEnter;
		    // 
		    // lblDate
		    // 
		    lblDate.AutoSize = true;
		    lblDate.BackColor = Color.Transparent;
		    lblDate.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
		    lblDate.ForeColor = Color.FromArgb(((Int32)(((Byte)(97)))), ((Int32)(((Byte)(97)))), ((Int32)(((Byte)(97)))));
		    lblDate.Location = new Point(7, 82);
		    lblDate.Name = "lblDate";
		    lblDate.Size = new Size(0, 14);
		    lblDate.TabIndex = 2;
		    // 
		    // btnReply
		    // 
		    btnReply.Location = new Point(162, 78);
		    btnReply.Name = "btnReply";
		    btnReply.Size = new Size(86, 22);
		    btnReply.TabIndex = 3;
		    btnReply.UseVisualStyleBackColor = true;
		    btnReply.Click += btnReply_Click;
		    // 
		    // btnDelete
		    // 
		    btnDelete.Location = new Point(254, 78);
		    btnDelete.Name = "btnDelete";
		    btnDelete.Size = new Size(72, 22);
		    btnDelete.TabIndex = 4;
		    btnDelete.UseVisualStyleBackColor = true;
		    btnDelete.Click += btnDelete_Click;
		    // 
		    // btnClose
		    // 
		    btnClose.BackgroundImage = ((Image)(resources.GetObject("btnClose.BackgroundImage")));
		    btnClose.BackgroundImageLayout = ImageLayout.Stretch;
		    btnClose.Location = new Point(305, -1);
		    btnClose.Margin = new Padding(0);
		    btnClose.Name = "btnClose";
		    btnClose.Size = new Size(24, 21);
		    btnClose.TabIndex = 5;
		    btnClose.TextAlign = ContentAlignment.TopLeft;
		    btnClose.UseVisualStyleBackColor = true;
		    btnClose.Click += btnClose_Click;
		    // 
		    // SmsNotification
		    // 
		    AutoScaleDimensions = new SizeF(6F, 13F);
		    AutoScaleMode = AutoScaleMode.Font;
		    BackColor = Color.FromArgb(((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(192)))));
		    BackgroundImage = ((Image)(resources.GetObject("$this.BackgroundImage")));
		    BackgroundImageLayout = ImageLayout.Stretch;
		    ClientSize = new Size(330, 104);
		    Controls.Add(btnClose);
		    Controls.Add(btnDelete);
		    Controls.Add(btnReply);
		    Controls.Add(lblDate);
		    Controls.Add(lblSmsText);
		    Controls.Add(lblCaption);
		    FormBorderStyle = FormBorderStyle.None;
		    Name = "SmsNotification";
		    ShowInTaskbar = false;
		    TopMost = true;
		    ResumeLayout(false);
		    PerformLayout();
		}
		#endregion

		/// <summary>
		/// The handler is copied to a local so an unsubscribe between the null check and the call
		/// cannot cause a null invoke.
		/// </summary>
		private void lblSmsText_Click(object sender, EventArgs e)
		{
		    var handler = OnShowClicked;
		    if (handler != null)
		    {
		        handler.Invoke(this, EventArgs.Empty);
		    }
		}

        private void btnDelete_Click(object sender, EventArgs e)
        {
            //Delcare notification should be deleted
            var handler = OnDeleteClicked;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

		private void btnReply_Click(object sender, EventArgs e)
		{
		    var handler = OnReplyClicked;
		    if (handler != null)
		    {
		        handler.Invoke(this, EventArgs.Empty);
		    }
		}

		/// <summary>
		/// Closing a form shown with Show also disposes it, which runs the Dispose override and its
		/// counter decrement.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			try
			{
				Close();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Runs when the pointer enters the form or the text label: pauses the countdown and
		/// underlines the text.
		/// </summary>
		private void ResetTimeout()
		{
			if (!isDipsosing)
			{
				if (useTimer)
				{
                    timeoutTimer.Enabled = false;
				}
				lblSmsText.Font = new Font(fontname, fontsize, FontStyle.Underline);
			}
		}

		/// <summary>
		/// Runs when the pointer leaves: restarts the countdown at half the current interval, never
		/// below 2000 ms, and restores the original style. From 7000 ms, successive leaves give
		/// 3500, then 2000 (1750 is raised to the floor), then 2000 again.
		/// </summary>
		private void SetNewTimeout()
		{
			if (!isDipsosing)
			{
				if (useTimer)
				{
					timerIntervall = timeoutTimer.Interval / 2;
					if (timerIntervall < 2000)
					{
						timerIntervall = 2000;
					}

                    timeoutTimer.Interval = timerIntervall;
                    timeoutTimer.Enabled = true;
				}
				lblSmsText.Font = new Font(fontname, fontsize, fontStyle);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			ResetTimeout();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			SetNewTimeout();
		}

		private void lblSmsText_MouseEnter(object sender, EventArgs e)
		{
			ResetTimeout();
		}

		private void lblSmsText_MouseLeave(object sender, EventArgs e)
		{
			SetNewTimeout();
		}

		/// <summary>
		/// Timeout reached: close the popup the same way as the close button.
		/// </summary>
		private void TimerTicked(object sender, EventArgs e)
		{
			try
			{
				Close();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

        /// <summary>
        /// Leaves only the text and the close button visible.
        /// </summary>
        public void HideButtons()
        {
            btnReply.Visible = false;
            btnDelete.Visible = false;
        }
		#endregion

		#region Variables

        private System.Windows.Forms.Timer timeoutTimer;

	    /// <summary>
	    /// Holds seconds after CreateNotificationWindow but milliseconds after SetNewTimeout; only
	    /// timeoutTimer.Interval drives the timer.
	    /// </summary>
	    private int timerIntervall = 7000;
		private bool useTimer;
		
		/// <summary>
		/// True in every path shown, so the single-notification branches in the constructor and
		/// NotificationLoading are the ones taken.
		/// </summary>
		private bool onlyOne = true;

		/// <summary>
		/// Shared by all instances: incremented per construction, decremented per Dispose.
		/// </summary>
		private static int numberOfNotifications;
		/// <summary>
		/// Latest constructed instance, disposed by the next constructor when onlyOne is true.
		/// </summary>
		private static SmsNotification lastNotification;

	    private FontStyle fontStyle;
	    private string fontname;
	    private float fontsize;

	    private Label lblCaption;
		private Label lblSmsText;
		private Label lblDate;
		private Button btnReply;
        private Button btnDelete;
		private Button btnClose;
	    private Guid id;
	    private System.ComponentModel.Container components;
	    private bool isDipsosing;
		private int screenWidth;
		private int screenHeight;

	    private readonly Logger logger;

		#endregion
	}
}
