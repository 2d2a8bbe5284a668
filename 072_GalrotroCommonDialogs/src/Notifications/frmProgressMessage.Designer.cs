namespace Galrotro.CommonDialogs.Notifications
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    public class frmProgressMessage : Form
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Framework);
        private System.Windows.Forms.Label lblMessageHeader;
        private ProgressClosingReason closingReason;
        internal event Action<ProgressClosingReason> ProgressBarClosing;
        
        internal bool IsCanceled
        {
            get;
            private set;
        }

        internal bool DisableCancel
        {
            get;
            set;
        }

        public DateTime ExitTime
        {
            get;
            set;
        }

        public bool UseTimer
        {
            get
            {
                return this.timer1.Enabled;
            }
            set
            {
                this.timer1.Enabled = value;
            }
        }

        public frmProgressMessage(ProgressBarCreationParams creationParams)
        {
            InitializeComponent();
            InitializeSynchronizationContext();
            this.RightToLeft = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;
            this.closingReason = ProgressClosingReason.Application;
            this.IsCanceled = false;
            this.Text = creationParams.Title;
            this.lblInfo.Text = creationParams.Description;
            this.lblAdditionalText.Text = creationParams.ProgressText;
            this.vfProgressBar1.MinPosition = creationParams.MinimumValue;
            this.vfProgressBar1.MaxPosition = creationParams.MaximumValue;
            this.DisableCancel = creationParams.DisableCancel;
            this.btnCancel.Visible = !this.DisableCancel;
            this.btnCancel.Text = DisableCancel ? DisplayMessages.ButtonClose : DisplayMessages.ButtonCancel;
            
            if (creationParams.TimeToTimeout > 0)
            {
                ExitTime = Utilities.AddSeconds(DateTime.Now, creationParams.TimeToTimeout);
                UseTimer = true;
            }

            this.AutoSize = true;
        }

        private void InitializeSynchronizationContext()
        {
            SyncContext = System.Threading.SynchronizationContext.Current;
            if (SyncContext == null)
            {
                SyncContext = new System.Threading.SynchronizationContext();
            }
        }

        public System.Threading.SynchronizationContext SyncContext
        {
            get;
            private set;
        }

        private void frmProgressMessage_Load(object sender, EventArgs e)
        {
            if (ExitTime == DateTime.MinValue)
            {
                ExitTime = DateTime.MaxValue;
            }
            this.timer1.Enabled = true;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel(ProgressClosingReason.UserCancel);
        }

        protected void Cancel(ProgressClosingReason closingReason)
        {
            try
            {
                this.closingReason = closingReason;
                this.timer1.Enabled = false;
                this.IsCanceled = true;
                System.Threading.SendOrPostCallback delCallback = (p) =>
                      {
                          try
                          {
                              this.Close();
                          }
                          catch (Exception ex)
                          {
                              logger.Log(System.Diagnostics.TraceLevel.Error, ex, "frmProgressMessage:Cancel->Close");
                          }
                      };

                SyncContext.Post(delCallback, null);
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex, "frmProgressMessage:Cancel");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.DesignMode == true) return;

            bool useLargerFont = false;
            // Size of font can't be changed on runtime, so we must increase size of parent and each child.
            try
            {
                useLargerFont = EnvironmentData.GetInstance().Languages.UseLargerFont;
                if (useLargerFont)
                {
                    this.Font = new System.Drawing.Font("Tahoma", 10f);
                }
            }
            catch (Exception)
            {
            }
            if (useLargerFont)
            {
                //
                // Loop over all Child Controls in the Form:
                //

                Control[] childControls = Diagnostic.GetChildControls(this);
                foreach (Control childControl in childControls)
                {
                    try
                    {
                        childControl.Font = this.Font;
                    }
                    catch (Exception ex)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, ex, "UseLargerFont");
                    }
                }
            }
            
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            try
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    this.timer1.Enabled = false;
                    if (this.ProgressBarClosing != null)
                    {
                        ProgressBarClosing(this.closingReason);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        internal event EventHandler SetValues;

        internal int CurrentValue
        {
            get;
            private set;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (DateTime.Now > ExitTime)
                {
                    Cancel(ProgressClosingReason.AutoCancel);
                    return;
                }
                int pos = this.vfProgressBar1.Position;
                pos++;
                while (pos > this.vfProgressBar1.MaxPosition)
                {
                    pos = this.vfProgressBar1.MaxPosition > 0 ? pos - this.vfProgressBar1.MaxPosition : this.vfProgressBar1.MaxPosition;
                }
                this.vfProgressBar1.Position = pos;

                if (this.SetValues != null)
                {
                    this.CurrentValue = pos;
                    this.SetValues(this, null);
                }

                this.Refresh();
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        internal void ReInitPanel()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmsNotification));
            this.lblMessageHeader = new System.Windows.Forms.Label();
            System.Threading.SendOrPostCallback delCallback = (p) =>
                           {
                               try
                               {
                                   this.SuspendLayout();

                                   this.lblMessageHeader.AutoEllipsis = true;
                                   this.lblMessageHeader.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
                                   resources.ApplyResources(this.lblMessageHeader, "lblMessageText");
                                   this.lblMessageHeader.Name = "Header";
                                   this.lblMessageHeader.UseWaitCursor = true;
                                   resources.ApplyResources(this.lblMessageHeader, "lblMessageText");
                                   this.lblMessageHeader.Name = "Header";
                                   this.lblMessageHeader.UseWaitCursor = true;
                                   this.lblMessageHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                                   this.lblMessageHeader.AutoSize = true;
                                   // 
                                   // lblMessageText
                                   // 
                                   this.tableLayoutPanel1.SetColumnSpan(this.lblMessageHeader, 2);
                                   this.lblAdditionalText.AutoEllipsis = true;
                                   this.lblAdditionalText.AutoSize = true;
                                   this.lblAdditionalText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
                                   // 
                                   // lblAdditionalText
                                   // 
                                   this.tableLayoutPanel1.SetColumnSpan(this.lblAdditionalText, 2);
                                   this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
                                   int height = this.Height + this.lblMessageHeader.Height + this.lblAdditionalText.Height;
                                   this.Height = height;
                                   // 
                                   // tableLayoutPanel1
                                   // 
                                   this.tableLayoutPanel1.Controls.Clear();
                                   this.tableLayoutPanel1.RowStyles.Clear();
                                   this.tableLayoutPanel1.RowCount = 4;
                                   this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                                   this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                                   this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                                   this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                                   this.tableLayoutPanel1.Controls.Add(this.lblAdditionalText, 0, 3);
                                   this.tableLayoutPanel1.Controls.Add(this.lblInfo, 0, 1);
                                   this.tableLayoutPanel1.Controls.Add(this.lblMessageHeader, 0, 0);
                                   this.tableLayoutPanel1.Controls.Add(this.vfProgressBar1, 0, 2);
                                   this.tableLayoutPanel1.Controls.Add(this.btnCancel, 1, 3);
                                   if (this.btnCancel.Location.Y + this.btnCancel.Height >= this.ClientSize.Height)
                                   {
                                       Height = Height + this.btnCancel.Height;
                                   }

                                   this.ResumeLayout(true);
                                   this.PerformLayout();
                               }
                               catch (Exception)
                               {
                                   
                               }
                           };
            SyncContext.Post(delCallback, null);
        }

        internal void SetMessageHeader(string v)
        {
            System.Threading.SendOrPostCallback delCallback = (p) =>
            {
                try
                {
                    this.lblMessageHeader.Text = v;
                }
                catch (Exception)
                {
                    
                }
            };
            SyncContext.Post(delCallback, null);
        }

        internal void SetDescription(string v)
        {
            System.Threading.SendOrPostCallback delCallback = (p) =>
            {
                try
                {
                    this.lblInfo.Text = v;
                }
                catch (Exception)
                {

                }
            };
            SyncContext.Post(delCallback, null);
        }

        internal void SetAdditionalText(string v)
        {
            System.Threading.SendOrPostCallback delCallback = (p) =>
            {
                try
                {
                    this.lblAdditionalText.Text = v;
                }
                catch (Exception)
                {

                }
            };
            SyncContext.Post(delCallback, null);
        }

        internal void SetCurrentValue(int v)
        {
            System.Threading.SendOrPostCallback delCallback = (p) =>
            {
                try
                {
                    this.vfProgressBar1.Position = v;
                }
                catch (Exception)
                {

                }
            };
            SyncContext.Post(delCallback, null);
        }

        public void SetDisableCancel(bool v)
        {
            System.Threading.SendOrPostCallback delCallback = (p) =>
                      {
                          try
                          {
                              DisableCancel = v;
                              this.btnCancel.Visible = !this.DisableCancel;
                              this.btnCancel.Text = DisableCancel ? DisplayMessages.ButtonClose : DisplayMessages.ButtonCancel;
                          }
                          catch (Exception)
                          {

                          }
                      };
            SyncContext.Post(delCallback, null);
        }

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProgressMessage));
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lblAdditionalText = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.vfProgressBar1 = new VfProgressBar();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.UseWaitCursor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoEllipsis = true;
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.tableLayoutPanel1.SetColumnSpan(this.lblInfo, 2);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.UseWaitCursor = true;
            // 
            // timer1
            // 
            this.timer1.Interval = 600;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lblAdditionalText
            // 
            resources.ApplyResources(this.lblAdditionalText, "lblAdditionalText");
            this.lblAdditionalText.Name = "lblAdditionalText";
            this.lblAdditionalText.UseWaitCursor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblInfo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblAdditionalText, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.vfProgressBar1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.UseWaitCursor = true;
            // 
            // vfProgressBar1
            // 
            this.vfProgressBar1.BarBorderColor = System.Drawing.Color.DodgerBlue;
            this.vfProgressBar1.BarCenterColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.vfProgressBar1.ColorBackGround = System.Drawing.Color.White;
            this.tableLayoutPanel1.SetColumnSpan(this.vfProgressBar1, 2);
            resources.ApplyResources(this.vfProgressBar1, "vfProgressBar1");
            this.vfProgressBar1.GradientStyle = Galrotro.CommonDialogs.Notifications.GradientMode.Horizontal;
            this.vfProgressBar1.MaxPosition = 100;
            this.vfProgressBar1.MinPosition = 0;
            this.vfProgressBar1.Name = "vfProgressBar1";
            this.vfProgressBar1.Position = 0;
            this.vfProgressBar1.SteepDistance = 1;
            this.vfProgressBar1.SteepWidth = 3;
            this.vfProgressBar1.TextColor = System.Drawing.Color.Red;
            this.vfProgressBar1.UseWaitCursor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProgressMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.frmProgressMessage_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblInfo;
        private VfProgressBar vfProgressBar1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblAdditionalText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
