/*
 * Runs a modal wizard step that waits for a new phone, data card or built-in device and then
 * passes it on to a confirmation or selection dialog. The constructor picks the title and
 * instructions from the device type and connectivity, hides the progress controls and hands the
 * form to explicitAddDevice. Pressing OK starts a one-second timer. Its first tick starts the
 * install loop and shows the progress bar, and later ticks animate the bar until a timeout cancels
 * the step. CardDetected and SelectDevice stop the timer and open frmConfSelection or
 * frmMultipleDevices. The form then hides itself with a DialogResult of Yes, Cancel or Abort, and
 * the chosen entry, if any, is left in Device.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Contracts.Model;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;
using Galrotro.Resources;
using Galrotro.Model.Connection;
using TraceLevel = System.Diagnostics.TraceLevel;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Location = Galrotro.Base.Contracts.Location;

namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
    /// <summary>
    /// Builds on DialogFormBase, which supplies btnOK, btnCancel and the shared logger used below;
    /// the designer code here only styles those two buttons and wires their Click events.
    /// </summary>
    internal class frmAddDevice : DialogFormBase
    {
        /// <summary>
        /// Counted in timer ticks, not seconds; with the one-second interval set in the constructor
        /// this is roughly five minutes.
        /// </summary>
        private const int TimeoutValue = 300;
        private readonly IL1MobileAsyncCall mobileAsyncCall;
        private readonly ConnectivityType connectivityType;
        private readonly DeviceType deviceType;
        private readonly Timer myTimer;
        private readonly ServiceManager serviceManager;
        private readonly ExplicitAddDevice explicitAddDevice;
        private readonly bool showInTaskbar;
        private readonly bool uiTest;
        /// <summary>
        /// Result of the dialog: set when a device is confirmed or selected, and reset to null by
        /// Back, Cancel, timeout and a cancelled confirmation.
        /// </summary>
        private DeviceEntry device;
        /// <summary>
        /// Scratch value reused by every position read and save; it does not hold the form's
        /// position between calls.
        /// </summary>
        private Location location;
        /// <summary>
        /// Cleared by the first OnPaint so that focus is moved to btnOK only once.
        /// </summary>
        private bool onlyOnce = true;
        /// <summary>
        /// Cleared by the first timer tick so that the install loop is started only once.
        /// </summary>
        private bool onlyOneCall = true;
        /// <summary>
        /// Ticks counted since the first Start, compared against TimeoutValue; nothing resets it.
        /// </summary>
        private int timerTickCounts;
        private IContainer components;
        private Label lblAddDevice;
        private Button btnBack;
        private Button btnHelp;
        private VfProgressBar vfProgressBar;
        private Label lblProgress;

        public frmAddDevice()
            : this(false, null, null, ConnectivityType.Off, DeviceType.DataCard, false)
        {
            // Runs only after the chained constructor has finished, so the !uiTest check inside
            // that constructor still sees false; later handlers such as OnButtonOKClick see true
            // and do not start the timer.
            uiTest = true;
        }

        internal frmAddDevice(bool USBChecked, ServiceManager serviceManager, ExplicitAddDevice explicitAddDevice,
                              ConnectivityType connectivity, DeviceType newDeviceType, bool showInTaskbar)
        {
            IL1AsyncCallProvider asyncProvider =
                DeviceAccessFactory.GetInstanceOf<IL1AsyncCallProvider>();
            // This runs outside the Tracer try block; the parameterless constructor passes a null
            // serviceManager, so no async call is created on that path.
            mobileAsyncCall = serviceManager != null
                ? asyncProvider.GetalvoZoAsyncCall(serviceManager.Module3Interface)
                : null;

            using (Tracer e = new Tracer("Con=" + connectivity + ";Dev=" + newDeviceType + ";Taskbar=" + showInTaskbar))
            {
                try
                {
                    InitializeComponent();
                    // Must follow InitializeComponent, because it reads the label positions and
                    // ClientSize that the designer code sets.
                    SetSize();
                    ShowInTaskbar = showInTaskbar;
                    this.showInTaskbar = showInTaskbar;
                    deviceType = newDeviceType;
                    connectivityType = connectivity;
                                        
                    device = null;
                    this.serviceManager = serviceManager;
                    this.explicitAddDevice = explicitAddDevice;

                    KeyPreview = true;
                    KeyDown += frmAddDevice_KeyDown;

                    btnBack.Text = Strings.ButtonBack;
                    
                    btnOK.Text = Strings.ButtonNext;

                    btnCancel.Text = Strings.ButtonCancel;
                    
                    btnHelp.Text = Strings.StringHelp;

                    // Default title, which the switch below overrides for every known device type;
                    // for the default case it stays the data card title.
                    Text = Strings.DevAddDcTitle;

                    switch (deviceType)
                    {
                        case DeviceType.Phone:
                            Text = Strings.DevAddPhoneTitle;
                            
                            // Any connectivity other than the four cable or radio kinds, for
                            // example ConnectivityType.Off, gets the preset connection wording;
                            // each of the four kinds picks its own wording for the same
                            // AddPhoneText format.
                            if (connectivityType != ConnectivityType.BlueTooth && connectivityType != ConnectivityType.Irda &&
                                connectivityType != ConnectivityType.USBConnected && connectivityType != ConnectivityType.SerialCable)
                            {
                                string connMode = Strings.PhConnPreset;
                                lblAddDevice.Text = string.Format(Strings.AddPhoneText, connMode);
                            }
                            else
                            {
                                if (connectivityType == ConnectivityType.BlueTooth)
                                {
                                    string connMode = Strings.PhConnBlueth;
                                    lblAddDevice.Text = string.Format(Strings.AddPhoneText, connMode);
                                }
                                if (connectivityType == ConnectivityType.Irda)
                                {
                                    string connMode = Strings.PhConnIrda;
                                    lblAddDevice.Text = string.Format(Strings.AddPhoneText, connMode);
                                }
                                if (connectivityType == ConnectivityType.USBConnected)
                                {
                                    string connMode = Strings.PhConnUsb;
                                    lblAddDevice.Text = string.Format(Strings.AddPhoneText, connMode);
                                }
                                if (connectivityType == ConnectivityType.SerialCable)
                                {
                                    string connMode = Strings.PhConnSerial;
                                    lblAddDevice.Text = string.Format(Strings.AddPhoneText, connMode);
                                }
                            }
                            lblProgress.Text = Strings.AddPhoneProgressBar;
                            break;

                        case DeviceType.DataCard:
                            // USBChecked only matters for data cards, where it switches title and
                            // text between USB stick and data card wording.
                            Text = USBChecked ? Strings.DevAddUsbTitle : Strings.DevAddDcTitle;
                            lblAddDevice.Text = USBChecked ? Strings.UsbStickText : Strings.DataCardText;
                            lblProgress.Text = Strings.DataCardProgressBar;

                            break;

                        case DeviceType.BuiltIn:
                            Text = Strings.DevAddBuiltInTitle;
                            lblAddDevice.Text = Strings.BuiltInText;
                            // Built-in devices reuse the data card progress text.
                            lblProgress.Text = Strings.DataCardProgressBar;

                            break;

                        default:
                            lblAddDevice.Text = string.Empty;
                            break;
                    }

                    // The progress label and bar stay out of the form until the first timer tick
                    // adds them back, so the user does not see them before pressing OK.
                    Controls.Remove(vfProgressBar);
                    Controls.Remove(lblProgress);

                    myTimer = new Timer();
                    myTimer.Tick += OnTimerTick;
                    // One tick per second drives both the bar animation and the timeout count.
                    myTimer.Interval = 1000;

                    Cursor.Current = Cursors.Default;
                    // Starts the bar at 1 rather than the designer's 0; the wrap in OnTimerTick
                    // also never goes back to 0.
                    vfProgressBar.Position = 1;

                    // Gives explicitAddDevice a reference to this form through its AddDevice
                    // property; skipped when uiTest is set.
                    if (!uiTest)
                    {
                        // register this frmAddDevice instance with ExplicitAddDevice
                        this.explicitAddDevice.AddDevice = this;
                    }
                }
                catch (Exception excpt)
                {
                    e.WriteErrorLine(excpt);
                }
            }
        }

        /// <summary>
        /// Exposes the chosen entry to the caller once the dialog has been hidden; null means
        /// nothing was added.
        /// </summary>
        internal DeviceEntry Device
        {
            get { return device; }
            set { device = value; }
        }

        private void SetSize()
        {
            // Stretches each label to the right edge of the client area, using btnCancel's height
            // as the right margin. For example, with the 484-pixel client width, a label at X = 23
            // and a 23-pixel-high button, the width is 484 − 23 − 23 = 438.
            lblAddDevice.Width = ClientSize.Width - lblAddDevice.Location.X - btnCancel.Height;
            lblProgress.Width = ClientSize.Width - lblProgress.Location.X - btnCancel.Height;
        }

        /// <summary>
        /// KeyPreview lets the form see F1 before the focused control does; this path opens the
        /// DeviceSelection topic, while OnHelpRequested and btnHelp open AddDataCard.
        /// </summary>
        private void frmAddDevice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                using (Tracer t = new Tracer())
                {
                    try
                    {
                        DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                                                 HelpNavigator.Topic, QualaliaHelpTopics.DeviceSelection);
                    }
                    catch (Exception ex)
                    {
                        t.WriteErrorLine(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Drives the waiting phase: it starts the install loop on the first tick, then animates
        /// the bar and enforces the timeout on every tick. Exceptions are logged and the timer
        /// keeps running.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                DialogFormBase.logger.Log(TraceLevel.Info, "AddDevice install timer tick: " + timerTickCounts.ToString());

                if (onlyOneCall)
                {
                    onlyOneCall = false;
                    // The loop starts on the first tick, one second after OK, not in the click
                    // handler; the progress controls removed in the constructor are added back at
                    // the same time.
                    explicitAddDevice.StartInstallDeviceLoop(connectivityType, deviceType);
                    Controls.Add(lblProgress);
                    Controls.Add(vfProgressBar);
                    myTimer.Interval = 1000;
                }

                int position = vfProgressBar.Position;
                position++;

                // Wraps the bar instead of stopping at the end. With MaxPosition 100, position 101
                // becomes 1, so the bar cycles 2 to 100 and then 1 again; the loop also copes with
                // values more than one lap past the end.
                while (position > vfProgressBar.MaxPosition)
                {
                    position = position - vfProgressBar.MaxPosition;
                }
                vfProgressBar.Position = position;
                Refresh();


                // Postfix increment compares the old count, so the condition first holds on the
                // 302nd tick, when the old count is 301, about 302 seconds after OK.
                if (timerTickCounts++ > frmAddDevice.TimeoutValue)
                {
                    DialogFormBase.logger.Log(TraceLevel.Info, "timeout in add device loop");
                    // Cancelling hides the form before the error message box is shown.
                    CancelAddDevice();
                    DisplayMessages.DisplayErrorMessage(Strings.NoCardMessage, false);
                    return;
                }
            }
            catch (Exception ex)
            {
                DialogFormBase.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handles a detected card. When the profile reports no new devices, it hides with Yes and
        /// leaves device as it was. Otherwise it wraps wanDevice in a DeviceEntry, stops the
        /// install loop and continues in ConfirmDetectedCard; a null wanDevice hides with Cancel.
        /// </summary>
        internal void CardDetected(WanDevice wanDevice)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    // Stopping the timer first keeps the timeout from firing while a follow-up
                    // dialog is open.
                    myTimer.Stop();

                    if (MisaliaSettings.Profile.Wans.GetNumberOfNewDevices == 0)
                    {
                        DialogResult = DialogResult.Yes;
                        Hide();
                    }
                    else
                    {
                        device = new DeviceEntry(wanDevice, mobileAsyncCall);
                        
                        if (wanDevice == null)
                        {
                            DialogResult = DialogResult.Cancel;
                            Hide();
                            return;
                        }
    
                        btnOK.Enabled = true;
                        explicitAddDevice.StopInstallDeviceLoop();
                        ConfirmDetectedCard();
                    }
                }
                catch (Exception e)
                {
                    t.WriteErrorLine(e);
                }
                finally
                {
                    // Restores the cursor that OnButtonOKClick switched to a wait cursor,
                    // whichever branch ran.
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Handles the case where the user must choose from the profile's devices. M3 polling is
        /// suspended around the selection dialog. Unlike CardDetected, the install loop is stopped
        /// only after SelectCard's modal dialog has returned.
        /// </summary>
        internal void SelectDevice()
        {
            using (Tracer t = new Tracer(device))
            {
                try
                {
                    serviceManager.SuspendM3Poll();

                    myTimer.Stop();
                    btnOK.Enabled = true;
                    SelectCard();
                    explicitAddDevice.StopInstallDeviceLoop();
                    serviceManager.ResumeM3Poll();
                }
            catch (Exception e)
            {
                    t.WriteErrorLine(e);
                }
                finally
                {
                Cursor.Current = Cursors.Default;
                }

            }       
        }

        /// <summary>
        /// On the first paint only, focus goes to btnOK; onlyOnce makes every later paint return at
        /// once.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!onlyOnce)
            {
                return;
            }
            btnOK.Focus();
            onlyOnce = false;
        }

        /// <summary>
        /// Starts the waiting phase: OK and Back are disabled until a handler re-enables them, and
        /// the timer starts; its first tick, not this click, starts the install loop.
        /// </summary>
        private void OnButtonOKClick(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    btnOK.Enabled = false;
                    btnBack.Enabled = false;
                    
                    if (!uiTest)
                    {
                        myTimer.Start();
                    }
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Goes back a step. It stops the timer and install loop, clears device and hides with
        /// Abort, which tells the caller apart from Cancel; OK is re-enabled for the next time the
        /// form is shown.
        /// </summary>
        private void OnButtonBackClick(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    myTimer.Stop();
                    explicitAddDevice.StopInstallDeviceLoop();

                    if (device != null)
                    {
                        device = null;
                    }

                    DialogResult = DialogResult.Abort;

                    btnOK.Enabled = true;
                                      
                    Hide();
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Saves this form's position under its Name before hiding it, then shows frmConfSelection
        /// modally for the detected device. Yes runs the device's pending actions, Cancel clears
        /// device, and Abort keeps it. For these three results this form moves to the position read
        /// under the frmConfSelection key and hides with the same result. Any other result leaves
        /// the form hidden with its DialogResult unchanged.
        /// </summary>
        private void ConfirmDetectedCard()
        {
            using (Tracer t = new Tracer())
            {
                // Sits outside the try, so an error while saving the position reaches
                // CardDetected's catch instead of this one.
                location = new Location(Name, DesktopLocation.X, DesktopLocation.Y);
                MisaliaSettings.SaveLocation(location);

                try
                {
                    btnOK.Enabled = false;
                    frmConfSelection wnd = new frmConfSelection(device, showInTaskbar);
                    Visible = false;
                    
                    DialogResult result = wnd.ShowDialog(serviceManager.ShowDialogOwner);
                   
                    if (result == DialogResult.Yes)
                    {
                        location = new Location("frmConfSelection", DesktopLocation.X, DesktopLocation.Y);
                        // The Location is built with the current coordinates before ReadLocation,
                        // which returns the coordinates the form is then moved to.
                        location = MisaliaSettings.ReadLocation(location);
                        SetDesktopLocation(location.X, location.Y);

                        DialogResult = DialogResult.Yes;

                        if (device.HasAction)
                        {
                            device.DoActions();
                        }

                        Hide();
                    }
                   
                    if (result == DialogResult.Cancel)
                    {
                        location = new Location("frmConfSelection", DesktopLocation.X, DesktopLocation.Y);
                        location = MisaliaSettings.ReadLocation(location);
                        SetDesktopLocation(location.X, location.Y);
                        
                        device = null;
                        DialogResult = DialogResult.Cancel;
                        Hide();
                    }
                    if (result == DialogResult.Abort)
                    {
                        location = new Location("frmConfSelection", DesktopLocation.X, DesktopLocation.Y);
                        location = MisaliaSettings.ReadLocation(location);
                        SetDesktopLocation(location.X, location.Y);
                        DialogResult = DialogResult.Abort;
                        Hide();
                    }
                    // The device reference is cleared from the confirmation window before it is
                    // disposed.
                    wnd.ConfDevice = null;
                    
                    wnd.Dispose();
                }
                catch (Exception e)
                {
                    t.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Shows frmMultipleDevices filled from the profile's WAN devices. Its OK maps to Yes here,
        /// with device taken from the window's SelectedDevice and its pending actions run. Cancel
        /// clears device and Abort keeps it. Unlike ConfirmDetectedCard, no window positions are
        /// read or saved.
        /// </summary>
        private void SelectCard()
        {
            using (Tracer t = new Tracer())
            {
                // Read outside the try, so a failure here reaches SelectDevice's catch.
                WanDevices wanDevices = MisaliaSettings.Profile.Wans.ReadCloned();
                try
                {
                    btnOK.Enabled = false;
                    frmMultipleDevices wnd = new frmMultipleDevices(mobileAsyncCall) {DeviceList = wanDevices};
                    // The list box is filled before ShowDialog, so the window opens with the
                    // devices already listed.
                    wnd.FillDeviceListBox();
                    Visible = false;
                    
                    DialogResult result = wnd.ShowDialog(serviceManager.ShowDialogOwner);

                    if (result == DialogResult.OK)
                    {
                        DialogResult = DialogResult.Yes;
                        device = wnd.SelectedDevice;
                        if (device.HasAction)
                        {
                            device.DoActions();
                        }
                        Hide();
                    }

                    if (result == DialogResult.Cancel)
                    {
                        device = null;
                        DialogResult = DialogResult.Cancel;
                        Hide();
                    }

                    if (result == DialogResult.Abort)
                    {
                        DialogResult = DialogResult.Abort;
                        Hide();
                    }
                    wnd.Dispose();

                }
                catch (Exception e)
                {
                    t.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Marks the request handled after opening the AddDataCard topic.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.AddDataCard);
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
       
        /// <summary>
        /// Shared by the Cancel button and the timeout in OnTimerTick. It stops the timer and
        /// install loop, clears device and hides with Cancel, re-enabling OK for a later showing.
        /// </summary>
        private void CancelAddDevice()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    myTimer.Stop();
                    btnOK.Enabled = true;
                    explicitAddDevice.StopInstallDeviceLoop();
                    device = null;
                    DialogResult = DialogResult.Cancel;
                    Hide();
                }
                catch (Exception excpt)
                {
                    t.WriteErrorLine(excpt);
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    CancelAddDevice();
                }
                catch (Exception excpt)
                {
                    t.WriteErrorLine(excpt);
                }
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                                                 HelpNavigator.Topic, QualaliaHelpTopics.AddDataCard);
                }
                catch (Exception ex)
                {
                    t.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Opens at the position stored for the page that comes before it: the frmPhoneConn key for
        /// phones and the frmDeviceSelection key for all other types. It then stores that position
        /// under this form's own Name, frmAddDevice.
        /// </summary>
        private void frmAddDevice_Load(object sender, EventArgs e)
        {
            if (deviceType == DeviceType.Phone)
            {
                location = new Location("frmPhoneConn", DesktopLocation.X, DesktopLocation.Y);
                location = MisaliaSettings.ReadLocation(location);
            }
            else
            {
                location = new Location("frmDeviceSelection", DesktopLocation.X, DesktopLocation.Y);
                location = MisaliaSettings.ReadLocation(location);
            }
             SetDesktopLocation(location.X, location.Y);
             location = new Location(Name, DesktopLocation.X, DesktopLocation.Y);
             MisaliaSettings.SaveLocation(location);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container only when disposing managed resources and only if it was
        /// created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the labels, Back, Help and the progress bar and positions them, including the
        /// inherited OK and Cancel buttons; every "???" text is replaced in the constructor. Each
        /// SetChildIndex call moves a control to the front, so btnBack, set last, ends up on top.
        /// </summary>
        private void InitializeComponent()
        {
			this.lblAddDevice = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.vfProgressBar = new Galrotro.CommonDialogs.Notifications.VfProgressBar();
			this.lblProgress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.btnOK.Location = new System.Drawing.Point(158, 210);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "???";
			this.btnOK.Click += new System.EventHandler(this.OnButtonOKClick);
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.btnCancel.Location = new System.Drawing.Point(250, 210);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "???";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblAddDevice
			// 
			this.lblAddDevice.BackColor = System.Drawing.Color.Transparent;
			this.lblAddDevice.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.lblAddDevice.Location = new System.Drawing.Point(23, 23);
			this.lblAddDevice.Name = "lblAddDevice";
			this.lblAddDevice.Size = new System.Drawing.Size(440, 96);
			this.lblAddDevice.TabIndex = 4;
			this.lblAddDevice.Text = "???";
			// 
			// btnBack
			// 
			this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBack.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.btnBack.Location = new System.Drawing.Point(66, 210);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(82, 23);
			this.btnBack.TabIndex = 0;
			this.btnBack.Text = "???";
			this.btnBack.UseVisualStyleBackColor = true;
			this.btnBack.Click += new System.EventHandler(this.OnButtonBackClick);
			// 
			// btnHelp
			// 
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.btnHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnHelp.Location = new System.Drawing.Point(342, 210);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(82, 23);
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "???";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// vfProgressBar
			// 
			this.vfProgressBar.BarBorderColor = System.Drawing.Color.DodgerBlue;
			this.vfProgressBar.BarCenterColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
			this.vfProgressBar.ColorBackGround = System.Drawing.Color.White;
			this.vfProgressBar.Location = new System.Drawing.Point(23, 150);
			this.vfProgressBar.MaxPosition = 100;
			this.vfProgressBar.MinPosition = 0;
			this.vfProgressBar.Name = "vfProgressBar";
			this.vfProgressBar.Position = 0;
			this.vfProgressBar.Size = new System.Drawing.Size(438, 20);
			this.vfProgressBar.TabIndex = 6;
			this.vfProgressBar.Text = "?";
			this.vfProgressBar.TextColor = System.Drawing.Color.Black;
			// 
			// lblProgress
			// 
			this.lblProgress.AutoSize = true;
			this.lblProgress.BackColor = System.Drawing.Color.Transparent;
			this.lblProgress.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.lblProgress.Location = new System.Drawing.Point(23, 130);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(25, 13);
			this.lblProgress.TabIndex = 5;
			this.lblProgress.Text = "???";
			// 
			// frmAddDevice
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(484, 252);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.lblAddDevice);
			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.vfProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddDevice";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.frmAddDevice_Load);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.vfProgressBar, 0);
			this.Controls.SetChildIndex(this.lblProgress, 0);
			this.Controls.SetChildIndex(this.lblAddDevice, 0);
			this.Controls.SetChildIndex(this.btnHelp, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.btnBack, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
    }
}
