/*
 * A dialog that lists device names as radio items and reports which one the user picked. The
 * caller passes the names, then calls FillDeviceListBox to load them and preselect the first.
 * After that it reads DialogResult and SelectedDevice: OK gives the name at the selected index,
 * Cancel gives null with Abort. Both buttons hide the form rather than close it. At construction
 * the layout is recomputed from the Back button height, so the designer positions are replaced by
 * evenly spaced rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows {
    
    internal class frmMultipleDevices : DialogFormBase
    {
        internal string SelectedDevice { get; set; }

        /// <summary>
        /// Spacing unit is the Back button height plus one. At the designer's 23-pixel height it is
        /// 24, which makes distanceHalf 12.
        /// </summary>
        private readonly int distance;
        private readonly int distanceHalf;
        /// <summary>
        /// Extra height the window frame adds beyond the client area. It is added back when the
        /// final form height is set.
        /// </summary>
        private readonly int myBorder;
        /// <summary>
        /// Makes sure OK receives focus on the first paint only.
        /// </summary>
        private bool onlyOnce = true;


        /// <summary>
        /// List indices match the list box items, and OnButtonOKClick relies on this to map the
        /// selection back to a name.
        /// </summary>
        private readonly List<string> presentDeviceNames;

        private System.ComponentModel.IContainer components;
        private Label lblInfo1;
        private Button btnBack;
        private Button btnHelp;
        private RadioBtnListBox radioBtnListBox1;

        public frmMultipleDevices()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates btnBack and sets the sizes these
            // values come from.
            this.distance = this.btnBack.Size.Height + 1;
            this.distanceHalf = this.distance / 2;
            this.myBorder = this.Size.Height - this.ClientSize.Height;
            this.CommonInitialization();
        }

        internal frmMultipleDevices(IEnumerable<string> presentDeviceNames)
        {
            if (presentDeviceNames == null)
            {
                throw new ArgumentNullException("presentDeviceNames");
            }

            // Copying the names means later changes to the caller's sequence do not affect the
            // dialog.
            this.presentDeviceNames = new List<string>(presentDeviceNames);

            InitializeComponent();

            this.distance = this.btnBack.Size.Height + 1;
            this.distanceHalf = this.distance / 2;
            this.myBorder = this.Size.Height - this.ClientSize.Height;

            CommonInitialization();
        }

        private void CommonInitialization()
        {
            this.Icon = Images.MISALIA_app_icon;
            this.Text = Strings.AddDeviceString;            
            this.btnBack.Text = Strings.ButtonBack;
            this.btnOK.Text = Strings.ButtonOK;
            this.btnHelp.Text = Strings.StringHelp;
            this.btnCancel.Text = Strings.ButtonCancel;
            this.lblInfo1.Text = Strings.MultipleDevicesInfo1;

            // The label and the list span the client width minus one spacing on each side. With a
            // width of 474 and a spacing of 24, that gives 426.
            this.lblInfo1.Size = new Size(this.ClientSize.Width - (2 * this.distance),
                                          this.lblInfo1.Size.Height);
            this.radioBtnListBox1.Size = new Size(this.ClientSize.Width - (2 * this.distance),
                                                  this.radioBtnListBox1.Size.Height);

            this.lblInfo1.Location = new Point(this.distance,
                                               this.distance);
            this.radioBtnListBox1.Location = new Point(this.distance,
                                                       this.lblInfo1.Bottom + this.distanceHalf);

            // The buttons form a right-aligned row one spacing below the list. Each button sits to
            // the left of the one before it with a half-spacing gap, in the order Help, Cancel,
            // OK, then the hidden Back.
            this.btnHelp.Top = this.radioBtnListBox1.Bottom + this.distance;
            this.btnHelp.Left = this.ClientSize.Width - this.distance - this.btnHelp.Size.Width;
            this.btnCancel.Top = this.btnHelp.Top;
            this.btnCancel.Left = this.btnHelp.Left - this.distanceHalf - this.btnCancel.Width;
            this.btnOK.Top = this.btnHelp.Top;
            this.btnOK.Left = this.btnCancel.Left - this.distanceHalf - this.btnOK.Width;
            this.btnBack.Top = this.btnHelp.Top;
            this.btnBack.Left = this.btnOK.Left - this.distanceHalf - this.btnBack.Width;

            // The form height is fitted so one spacing stays below the button row, plus the frame
            // height.
            this.Size = new Size(Size.Width,
                                 this.btnHelp.Bottom + this.distance + this.myBorder);
        }

        internal void FillDeviceListBox()
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    // Clearing first lets this method run again without adding duplicate entries.
                    this.radioBtnListBox1.Items.Clear();
                    if (this.presentDeviceNames.Count > 0)
                    {
                        foreach (string sDevice in this.presentDeviceNames)
                        {
                            tr.WriteTraceLine(sDevice);
                            this.radioBtnListBox1.Items.Add(sDevice);
                        }

                        // Preselecting index 0 means OK has a selection from the start.
                        if (this.radioBtnListBox1.Items.Count > 0)
                        {
                            this.radioBtnListBox1.SelectedIndex = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    tr.WriteErrorLine(e);
                }
            }
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    int nSelectedIdx = this.radioBtnListBox1.SelectedIndex;
                    // This works because FillDeviceListBox added the items in the same order as
                    // presentDeviceNames.
                    this.SelectedDevice = this.presentDeviceNames[nSelectedIdx];
                    // OK reports DialogResult.OK with the chosen name, while Cancel reports Abort
                    // with null, so the caller can tell the two apart by either value.
                    this.DialogResult = DialogResult.OK;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Focus moves to OK on the first paint, when the form is already visible, so keyboard
        /// input starts on that button.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {            
            if (this.onlyOnce)
            {
                this.btnOK.Focus();
                this.onlyOnce = false;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    this.SelectedDevice = null;
                    this.DialogResult = DialogResult.Abort;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    // The Help button and F1 (through HelpRequested) open the same
                    // device-selection help topic.
                    DisplayMessages.ShowHelp(this,
                                             EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                                             HelpNavigator.Topic,
                                             QualaliaHelpTopics.DeviceSelection);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        private void frmMultipleDevices_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            using (Tracer tr = new Tracer())
            {
                try
                {
                    DisplayMessages.ShowHelp(this,
                                             EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                                             HelpNavigator.Topic,
                                             QualaliaHelpTopics.DeviceSelection);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Disposes the designer container before the base form is disposed.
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
        /// Designer setup. The positions and texts set here are replaced by CommonInitialization.
        /// btnOK and btnCancel are not created here, so only their style, placeholder text and
        /// click handlers are assigned.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMultipleDevices));
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.radioBtnListBox1 = new Galrotro.CommonDialogs.Notifications.RadioBtnListBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(27, 323);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.OnButtonOKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(194, 322);
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInfo1
            // 
            this.lblInfo1.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo1.Location = new System.Drawing.Point(24, 24);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(420, 45);
            this.lblInfo1.TabIndex = 2;
            this.lblInfo1.Text = "???";
            // 
            // btnBack
            // 
            this.btnBack.Enabled = false;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnBack.Location = new System.Drawing.Point(116, 293);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(82, 23);
            this.btnBack.TabIndex = 6;
            this.btnBack.Text = "???";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Visible = false;
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(361, 322);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(82, 23);
            this.btnHelp.TabIndex = 7;
            this.btnHelp.Text = "???";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // radioBtnListBox1
            // 
            this.radioBtnListBox1.BackColor = System.Drawing.SystemColors.Window;
            this.radioBtnListBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.radioBtnListBox1.FormattingEnabled = true;
            this.radioBtnListBox1.ItemHeight = 26;
            this.radioBtnListBox1.Location = new System.Drawing.Point(27, 87);
            this.radioBtnListBox1.Name = "radioBtnListBox1";
            this.radioBtnListBox1.Size = new System.Drawing.Size(417, 212);
            this.radioBtnListBox1.TabIndex = 8;
            // 
            // frmMultipleDevices
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 358);
            this.Controls.Add(this.radioBtnListBox1);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.btnBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMultipleDevices";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmMultipleDevices_HelpRequested);
            this.Controls.SetChildIndex(this.btnBack, 0);
            this.Controls.SetChildIndex(this.lblInfo1, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.radioBtnListBox1, 0);
            this.ResumeLayout(false);
        }
    }
}
