using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.ManagedToolTip;
using Resources = Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
  /// <summary>
  /// Dialog for selecting the type of device to add
  /// </summary>
  internal class frmDeviceSelection : DialogFormBase
  {
// Member variables

    IContainer components;
    Button btnBack;
    Button btnHelp;
    Label lblInstructional;
    PictureBox pBoxSelDC;
    PictureBox pBoxSelPhone;
    RadioButton radioButtonDataCard;
    RadioButton radioButtonMobilePhone;
    Label lblUserInstruction;
    PictureBox pBoxSelBuiltIn;
    RadioButton radioButtonBuiltIn;
    PictureBox pBoxSelUsb;
    RadioButton radioButtonUsb;
    RadioButton radioButtonDialUp;
    PictureBox pBoxSelDialUp;
    Label labelHeading;

    readonly ServiceManager serviceManager;
    readonly IConnectionServices remotingServer;
    readonly IL1MobileAsyncCall mobileAsyncCall;
    readonly ExplicitAddDevice explicitAddDevice;
    DeviceType deviceType;
    frmAddDevice dialogAddDC;
    frmPhoneConn dialogPhConn;
    Location location;
    readonly bool showInTaskbar;
    readonly int distance;
    Form saveDialogOwner;
    bool uiTest;

    /// <summary>Dial-up entry name passed to the RAS API</summary>
    string dialUpEntryName { get; set; }

    /// <summary>To be returned to calling win form</summary>
    public DeviceEntry NewDevice { get; set; }  

    /// <summary>Used to set the initial focus once on first paint</summary>
    bool onlyOnce = true;


    /// <summary>Initializes a new instance of the <see cref="frmDeviceSelection"/> class.</summary>
    public frmDeviceSelection()    
    {
      // Marks an instance built without a ServiceManager. btnOK_Click and Dispose check this flag
      // before they touch serviceManager, which is null on this path.
      uiTest = true;

      // Any failure while building the layout is swallowed here, so a partly built form can still
      // be returned.
      try
      {
        InitializeComponent();
        // The Back button height (23) is used as the standard margin when CommonInitialization
        // sizes the labels.
        distance = btnBack.Size.Height;
        CommonInitialization();
      }
      catch (Exception)
      { }
    }


    /// <summary>Initializes a new instance of the <see cref="frmDeviceSelection"/> class.</summary>
    public frmDeviceSelection( // CLC2.0 required due to addition of Dialup 
      ServiceManager serviceManager, IConnectionServices remotingServer) :
      this(true, serviceManager, null, remotingServer)
    { }


    /// <summary>Initializes a new instance of the <see cref="frmDeviceSelection"/> class.</summary>
    public frmDeviceSelection(bool showInTaskbar, ServiceManager serviceManager, ExplicitAddDevice explicitAddDevice, IConnectionServices remotingServer)  
    {
      // Only serviceManager is checked. remotingServer may be null here, and the cast on the next
      // line is applied to it regardless.
      if (serviceManager == null) throw new ArgumentNullException("serviceManager");

      this.serviceManager = serviceManager;
      this.remotingServer = remotingServer;
      // The cast throws if remotingServer is not an IMobileConnectionServices. It runs outside the
      // try, so that exception reaches the caller.
      this.mobileAsyncCall = DeviceAccessFactory.GetInstanceOf<IL1AsyncCallProvider>().GetalvoZoAsyncCall((IMobileConnectionServices)remotingServer);
      this.explicitAddDevice = explicitAddDevice;
      this.showInTaskbar = showInTaskbar;

      using (Tracer tr = new Tracer(showInTaskbar))
      {
        try
        {
          // InitializeComponent must run before distance is read and before CommonInitialization,
          // because both use the controls it creates.
          InitializeComponent();
          distance = btnBack.Size.Height;
          ShowInTaskbar = showInTaskbar;

          CommonInitialization();

          // The previous owner is saved before this form takes its place. Dispose puts it back, so
          // the two steps must stay in this order.
          saveDialogOwner = serviceManager.ShowDialogOwner;
          serviceManager.ShowDialogOwner = this;
        }
        catch (Exception ex)
        {
          // Exceptions are only traced, so the caller may receive a form whose initialization
          // stopped partway.
          tr.WriteErrorLine((object)ex);
        }
      }
    }


    /// <summary>Designer layout of the form</summary>
    void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(frmDeviceSelection));
      this.btnBack = new Button();
      this.btnHelp = new Button();
      this.lblInstructional = new Label();
      this.pBoxSelDC = new PictureBox();
      this.pBoxSelPhone = new PictureBox();
      this.radioButtonDataCard = new RadioButton();
      this.radioButtonMobilePhone = new RadioButton();
      this.lblUserInstruction = new Label();
      this.pBoxSelBuiltIn = new PictureBox();
      this.radioButtonBuiltIn = new RadioButton();
      this.pBoxSelUsb = new PictureBox();
      this.radioButtonUsb = new RadioButton();
      this.radioButtonDialUp = new RadioButton();
      this.pBoxSelDialUp = new PictureBox();
      this.labelHeading = new Label();
      ((ISupportInitialize)(this.pBoxSelDC)).BeginInit();
      ((ISupportInitialize)(this.pBoxSelPhone)).BeginInit();
      ((ISupportInitialize)(this.pBoxSelBuiltIn)).BeginInit();
      ((ISupportInitialize)(this.pBoxSelUsb)).BeginInit();
      ((ISupportInitialize)(this.pBoxSelDialUp)).BeginInit();
      this.SuspendLayout();
      // 
      // btnOK
      // 
      this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.btnOK.FlatStyle = FlatStyle.System;
      this.btnOK.Location = new Point(106, 310);
      this.btnOK.TabIndex = 1;
      this.btnOK.Text = "???";
      this.btnOK.Click += new EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.btnCancel.FlatStyle = FlatStyle.System;
      this.btnCancel.Location = new Point(200, 310);
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "???";
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      // 
      // btnBack
      // 
      this.btnBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.btnBack.FlatStyle = FlatStyle.System;
      this.btnBack.Location = new Point(13, 310);
      this.btnBack.Name = "btnBack";
      this.btnBack.Size = new Size(82, 23);
      this.btnBack.TabIndex = 0;
      this.btnBack.Text = "???";
      this.btnBack.UseVisualStyleBackColor = true;
      this.btnBack.Click += new EventHandler(this.btnBack_Click);
      // 
      // btnHelp
      // 
      this.btnHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.btnHelp.FlatStyle = FlatStyle.System;
      this.btnHelp.Location = new Point(293, 310);
      this.btnHelp.Name = "btnHelp";
      this.btnHelp.Size = new Size(82, 23);
      this.btnHelp.TabIndex = 3;
      this.btnHelp.Text = "???";
      this.btnHelp.UseVisualStyleBackColor = true;
      this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
      // 
      // lblInstructional
      // 
      this.lblInstructional.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.lblInstructional.BackColor = Color.Transparent;
      this.lblInstructional.Location = new Point(23, 83);
      this.lblInstructional.Name = "lblInstructional";
      this.lblInstructional.Size = new Size(435, 26);
      this.lblInstructional.TabIndex = 4;
      this.lblInstructional.Text = "???";
      // 
      // pBoxSelDC
      // 
      this.pBoxSelDC.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pBoxSelDC.BackColor = Color.Transparent;
      this.pBoxSelDC.Location = new Point(55, 130);
      this.pBoxSelDC.Name = "pBoxSelDC";
      this.pBoxSelDC.Size = new Size(45, 45);
      this.pBoxSelDC.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pBoxSelDC.TabIndex = 5;
      this.pBoxSelDC.TabStop = false;
      // 
      // pBoxSelPhone
      // 
      this.pBoxSelPhone.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pBoxSelPhone.BackColor = Color.Transparent;
      this.pBoxSelPhone.Location = new Point(355, 130);
      this.pBoxSelPhone.Name = "pBoxSelPhone";
      this.pBoxSelPhone.Size = new Size(45, 45);
      this.pBoxSelPhone.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pBoxSelPhone.TabIndex = 6;
      this.pBoxSelPhone.TabStop = false;
      // 
      // radioButtonDataCard
      // 
      this.radioButtonDataCard.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.radioButtonDataCard.BackColor = Color.Transparent;
      this.radioButtonDataCard.CheckAlign = ContentAlignment.TopLeft;
      this.radioButtonDataCard.Location = new Point(25, 180);
      this.radioButtonDataCard.Name = "radioButtonDataCard";
      this.radioButtonDataCard.Size = new Size(140, 60);
      this.radioButtonDataCard.TabIndex = 5;
      this.radioButtonDataCard.TabStop = true;
      this.radioButtonDataCard.Text = "???";
      this.radioButtonDataCard.TextAlign = ContentAlignment.TopLeft;
      this.radioButtonDataCard.UseVisualStyleBackColor = false;
      this.radioButtonDataCard.CheckedChanged += new EventHandler(this.radioButtonDataCard_CheckedChanged);
      // 
      // radioButtonMobilePhone
      // 
      this.radioButtonMobilePhone.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.radioButtonMobilePhone.BackColor = Color.Transparent;
      this.radioButtonMobilePhone.CheckAlign = ContentAlignment.TopLeft;
      this.radioButtonMobilePhone.Location = new Point(325, 180);
      this.radioButtonMobilePhone.Name = "radioButtonMobilePhone";
      this.radioButtonMobilePhone.Size = new Size(140, 60);
      this.radioButtonMobilePhone.TabIndex = 7;
      this.radioButtonMobilePhone.TabStop = true;
      this.radioButtonMobilePhone.Text = "???";
      this.radioButtonMobilePhone.TextAlign = ContentAlignment.TopLeft;
      this.radioButtonMobilePhone.UseVisualStyleBackColor = false;
      this.radioButtonMobilePhone.CheckedChanged += new EventHandler(this.radioButtonMobilePhone_CheckedChanged);
      // 
      // lblUserInstruction
      // 
      this.lblUserInstruction.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.lblUserInstruction.BackColor = Color.Transparent;
      this.lblUserInstruction.Location = new Point(23, 250);
      this.lblUserInstruction.Name = "lblUserInstruction";
      this.lblUserInstruction.Size = new Size(447, 60);
      this.lblUserInstruction.TabIndex = 8;
      this.lblUserInstruction.Text = "???";
      // 
      // pBoxSelBuiltIn
      // 
      this.pBoxSelBuiltIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pBoxSelBuiltIn.BackColor = Color.Transparent;
      this.pBoxSelBuiltIn.Enabled = false;
      this.pBoxSelBuiltIn.Location = new Point(205, 130);
      this.pBoxSelBuiltIn.Name = "pBoxSelBuiltIn";
      this.pBoxSelBuiltIn.Size = new Size(45, 45);
      this.pBoxSelBuiltIn.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pBoxSelBuiltIn.TabIndex = 9;
      this.pBoxSelBuiltIn.TabStop = false;
      // 
      // radioButtonBuiltIn
      // 
      this.radioButtonBuiltIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.radioButtonBuiltIn.BackColor = Color.Transparent;
      this.radioButtonBuiltIn.CheckAlign = ContentAlignment.TopLeft;
      this.radioButtonBuiltIn.Location = new Point(175, 180);
      this.radioButtonBuiltIn.Name = "radioButtonBuiltIn";
      this.radioButtonBuiltIn.Size = new Size(140, 60);
      this.radioButtonBuiltIn.TabIndex = 6;
      this.radioButtonBuiltIn.TabStop = true;
      this.radioButtonBuiltIn.Text = "???";
      this.radioButtonBuiltIn.TextAlign = ContentAlignment.TopLeft;
      this.radioButtonBuiltIn.UseVisualStyleBackColor = false;
      this.radioButtonBuiltIn.CheckedChanged += new EventHandler(this.radioButtonBuiltIn_CheckedChanged);
      // 
      // pBoxSelUsb
      // 
      this.pBoxSelUsb.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pBoxSelUsb.BackColor = Color.Transparent;
      this.pBoxSelUsb.Location = new Point(505, 130);
      this.pBoxSelUsb.Name = "pBoxSelUsb";
      this.pBoxSelUsb.Size = new Size(45, 45);
      this.pBoxSelUsb.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pBoxSelUsb.TabIndex = 10;
      this.pBoxSelUsb.TabStop = false;
      // 
      // radioButtonUsb
      // 
      this.radioButtonUsb.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.radioButtonUsb.BackColor = Color.Transparent;
      this.radioButtonUsb.CheckAlign = ContentAlignment.TopLeft;
      this.radioButtonUsb.Location = new Point(475, 180);
      this.radioButtonUsb.Name = "radioButtonUsb";
      this.radioButtonUsb.Size = new Size(140, 60);
      this.radioButtonUsb.TabIndex = 11;
      this.radioButtonUsb.TabStop = true;
      this.radioButtonUsb.Text = "???";
      this.radioButtonUsb.TextAlign = ContentAlignment.TopLeft;
      this.radioButtonUsb.UseVisualStyleBackColor = false;
      this.radioButtonUsb.CheckedChanged += new EventHandler(this.radioButtonUsb_CheckedChanged);
      // 
      // radioButtonDialUp
      // 
      this.radioButtonDialUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.radioButtonDialUp.BackColor = Color.Transparent;
      this.radioButtonDialUp.CheckAlign = ContentAlignment.TopLeft;
      this.radioButtonDialUp.Location = new Point(628, 180);
      this.radioButtonDialUp.Name = "radioButtonDialUp";
      this.radioButtonDialUp.Size = new Size(140, 60);
      this.radioButtonDialUp.TabIndex = 13;
      this.radioButtonDialUp.TabStop = true;
      this.radioButtonDialUp.Text = "???";
      this.radioButtonDialUp.TextAlign = ContentAlignment.TopLeft;
      this.radioButtonDialUp.UseVisualStyleBackColor = false;
      this.radioButtonDialUp.CheckedChanged += new EventHandler(this.radioButtonDialUp_CheckedChanged);
      // 
      // pBoxSelDialUp
      // 
      this.pBoxSelDialUp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.pBoxSelDialUp.BackColor = Color.Transparent;
      this.pBoxSelDialUp.Location = new Point(658, 130);
      this.pBoxSelDialUp.Name = "pBoxSelDialUp";
      this.pBoxSelDialUp.Size = new Size(45, 45);
      this.pBoxSelDialUp.SizeMode = PictureBoxSizeMode.StretchImage;
      this.pBoxSelDialUp.TabIndex = 12;
      this.pBoxSelDialUp.TabStop = false;
      // 
      // labelHeading
      // 
      this.labelHeading.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      this.labelHeading.BackColor = Color.Transparent;
      this.labelHeading.Font = new Font("Verdana", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.labelHeading.Location = new Point(22, 23);
      this.labelHeading.Name = "labelHeading";
      this.labelHeading.Size = new Size(435, 26);
      this.labelHeading.TabIndex = 12;
      this.labelHeading.Text = "???";
      // 
      // frmDeviceSelection
      // 
      this.AutoScaleDimensions = new SizeF(7F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(634, 353);
      this.Controls.Add(this.labelHeading);
      this.Controls.Add(this.radioButtonUsb);
      this.Controls.Add(this.pBoxSelUsb);
      this.Controls.Add(this.radioButtonDataCard);
      this.Controls.Add(this.radioButtonMobilePhone);
      this.Controls.Add(this.lblUserInstruction);
      this.Controls.Add(this.pBoxSelDC);
      this.Controls.Add(this.pBoxSelBuiltIn);
      this.Controls.Add(this.pBoxSelPhone);
      this.Controls.Add(this.radioButtonBuiltIn);
      this.Controls.Add(this.lblInstructional);
      this.Controls.Add(this.btnBack);
      this.Controls.Add(this.btnHelp);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmDeviceSelection";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Controls.SetChildIndex(this.btnHelp, 0);
      this.Controls.SetChildIndex(this.btnBack, 0);
      this.Controls.SetChildIndex(this.lblInstructional, 0);
      this.Controls.SetChildIndex(this.radioButtonBuiltIn, 0);
      this.Controls.SetChildIndex(this.pBoxSelPhone, 0);
      this.Controls.SetChildIndex(this.pBoxSelBuiltIn, 0);
      this.Controls.SetChildIndex(this.pBoxSelDC, 0);
      this.Controls.SetChildIndex(this.lblUserInstruction, 0);
      this.Controls.SetChildIndex(this.radioButtonMobilePhone, 0);
      this.Controls.SetChildIndex(this.radioButtonDataCard, 0);
      this.Controls.SetChildIndex(this.btnCancel, 0);
      this.Controls.SetChildIndex(this.btnOK, 0);
      this.Controls.SetChildIndex(this.pBoxSelUsb, 0);
      this.Controls.SetChildIndex(this.radioButtonUsb, 0);
      this.Controls.SetChildIndex(this.labelHeading, 0);
      ((ISupportInitialize)(this.pBoxSelDC)).EndInit();
      ((ISupportInitialize)(this.pBoxSelPhone)).EndInit();
      ((ISupportInitialize)(this.pBoxSelBuiltIn)).EndInit();
      ((ISupportInitialize)(this.pBoxSelUsb)).EndInit();
      ((ISupportInitialize)(this.pBoxSelDialUp)).EndInit();
      this.ResumeLayout(false);
    }


    /// <summary>Common Initialization, regardless of constructor used</summary>
    void CommonInitialization()
    {
      // This runs in both constructors, so nothing here may depend on serviceManager.
      Icon = Resources.Images.MISALIA_app_icon;// CLC2.0 changed to Resource file

      // this need to be initialised here, to make the size the right length for the window position
      // while different phones and datacards have been created.  Having created 4 types, there should 
      // be no controls that need to adjust size any more.

      // set ClientSize initially
      // for OpCo's with no dial up, buttons are unique to meet GUI requirements
      if (OpcoSettings.Profile.Features.DialUp)
      {
        // CLC2.0 required due to addition of Dialup 
        Controls.Add(radioButtonDialUp);
        // The dial-up controls are added only when the profile enables dial-up. Otherwise they are
        // created but never shown.
        Controls.Add(pBoxSelDialUp);
        // The wider client area makes room for the fifth choice at x=628..768. It must be set
        // before the label sizes below, which depend on ClientSize.Width.
        ClientSize = new Size(792, 353);
        // Child index 0 puts each control at the front of the z-order, matching the designer's
        // SetChildIndex calls.
        Controls.SetChildIndex(pBoxSelDialUp, 0);
        Controls.SetChildIndex(radioButtonDialUp, 0);
      }
      // set the heading text
      labelHeading.Text = Resources.Strings.DevNewSelectTitle;// CLC2.0

      // change picture boxes over to new 45x45 improved images
      pBoxSelDC.Image = Resources.Images.ExpressCard_45x45;
      pBoxSelPhone.Image = Resources.Images.Phone_45x45;
      pBoxSelBuiltIn.Image = Resources.Images.BuiltIn_45x45;
      pBoxSelDialUp.Image = Resources.Images.Fixed_Line_Dialup_45x45;
      pBoxSelUsb.Image = Resources.Images.USB_Stick_45x45;

      // Help dynamically wired up
      HelpRequested += new System.Windows.Forms.HelpEventHandler(frmDeviceSelection_HelpRequested);

      // Both wizard references stay null until OK opens a wizard. CardDetected depends on this to
      // ignore detections outside a wizard.
      dialogAddDC = null;
      dialogPhConn = null;

      // set sizes of some controls, so that they dynamically resize with form.
      // tricks to match form size with gui as observed
      lblInstructional.Size = new Size(ClientSize.Width - 2 * distance, pBoxSelDC.Top - distance);
      // Example without dial-up: width 634 - 2*23 = 588 and height 130 - 23 = 107 for
      // lblInstructional. lblUserInstruction gets the same width and a height of 310 - 250 = 60.
      // With dial-up the width becomes 792 - 46 = 746.
      lblUserInstruction.Size = new Size(ClientSize.Width - 2 * distance, btnHelp.Top - lblUserInstruction.Top);

      // all static drawings done now, regardless of opco profile
      // all strings loaded below, regardless of opco profile
      // full dynamic button mapping for all opco profiles
      List<Button> OKbutton = new List<Button>();

      // All four buttons are passed to ConfigureButtons together.
      OKbutton.Add(btnHelp);
      OKbutton.Add(btnCancel);
      OKbutton.Add(btnOK);
      OKbutton.Add(btnBack);
      ConfigureButtons(OKbutton);

      radioButtonDialUp.Text = StringsResolverProxy.GetString(Resources.Strings.DialUpDevice);// CLC2.0 required due to addition of Dialup 
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(radioButtonDialUp, StringsResolverProxy.GetString(Resources.Strings.UseDialUp)); // CLC2.0 required due to addition of Dialup 
      radioButtonDataCard.Text = Strings.StringMcDatacard;
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(radioButtonDataCard, StringsResolverProxy.GetString(Resources.Strings.UseMobileConnectDataCard));
      radioButtonBuiltIn.Text = Strings.StringBuiltInDC;
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(radioButtonBuiltIn, StringsResolverProxy.GetString(Resources.Strings.UseBuiltInDataCard));
      radioButtonMobilePhone.Text = Strings.StringMobilePhone;
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(radioButtonMobilePhone, StringsResolverProxy.GetString(Resources.Strings.UseMobilePhone));
      radioButtonUsb.Text = Strings.StringUsbDevice;
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(radioButtonUsb, StringsResolverProxy.GetString(Resources.Strings.UseUsbDevice));

      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(pBoxSelDC, StringsResolverProxy.GetString(Resources.Strings.UseMobileConnectDataCard));
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(pBoxSelBuiltIn, StringsResolverProxy.GetString(Resources.Strings.UseBuiltInDataCard));
      ManagedToolTipHandler.Instance.ToolTip.SetToolTip(pBoxSelPhone, StringsResolverProxy.GetString(Resources.Strings.UseMobilePhone));

      Text = OpcoSettings.Profile.DisplayNames.ApplicationName;// CLC2.0

      // configure Caption for Back button for this page, Next instead of 'OK', etc.
      btnBack.Text = Strings.ButtonBack;
      // On this page OK acts as Next, because it opens the next wizard step.
      btnOK.Text = Strings.ButtonNext;
      btnCancel.Text = Strings.ButtonCancel;
      btnHelp.Text = Strings.StringHelp;
      // Back starts disabled because this is the first page.
      btnBack.Enabled = false;

      // set default state and instructional message
      // label strings now to be got from language table, depending on profile
      lblInstructional.Text = Strings.MobileConnectType;
      // Setting Checked raises radioButtonDataCard_CheckedChanged, which also sets the instruction
      // text. The next line sets it directly as well.
      radioButtonDataCard.Checked = true;
      lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrMobileDataCard);
    }


    /// <summary>Tidy up windows aware controls</summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // The ShowDialogOwner restore only runs on the full constructor path, where serviceManager
      // is set.
      if (!uiTest)
      {
        // Restores the owner saved in the constructor, so dialogs opened later are not parented to
        // this disposed form.
        serviceManager.ShowDialogOwner = saveDialogOwner;

        if (disposing && components != null)
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }
    }


    /// <summary>Common cancel code for unused inserted Wan device</summary>
    void AddWanDeviceCancelled()
    {
      // The wait cursor covers the synchronous Signal call. It is reset afterwards only if Signal
      // returns normally.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      ((IMobileConnectionServices)remotingServer).Signal(OpCode.Op_Mc_WanDeviceRemoved, 0);
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }


    /// <summary>Called on CardDetectionPipe message, when doing card detection</summary>
    public void CardDetected()
    {
      using (Tracer tr = new Tracer())
      {
        try
        {
          // Stays null when no new device is pending. Null is still passed on to the open wizard.
          WanDevice newDevice = null;

          // GTM-5120: fix for bug where wrong device arriving after a recent device removal caused a false OK for Launch UMA
          if (MisaliaSettings.Profile.Wans.GetNumberOfNewDevices > 0)
          {
            // With exactly one pending device, NewDev is preferred and Current is the fallback.
            if (MisaliaSettings.Profile.Wans.GetNumberOfNewDevices < 2)
            {
              if (MisaliaSettings.Profile.Wans.NewDev != null)
                newDevice = MisaliaSettings.Profile.Wans.NewDev;
              else if (MisaliaSettings.Profile.Wans.Current != null)
                newDevice = MisaliaSettings.Profile.Wans.Current;

            }
            else
            {
              // more than one device pending, use an alternative method of device selection.
              dialogAddDC.SelectDevice();
              // With two or more pending devices, dialogAddDC makes the choice itself, so no
              // device is forwarded below.
              return;
            }
          }

          // Placeholder text used only for the log line.
          string determinedDevice = "*null*";
          if (newDevice != null)
            determinedDevice = newDevice.Name;

          logger.Log(TraceLevel.Info, "  >> New device detected: " + determinedDevice);
          if (newDevice != null)
            logger.Log(TraceLevel.Verbose, newDevice);


          // Detections are forwarded only to the wizard matching the type chosen in btnOK_Click.
          // USB uses PcCard, so it goes to dialogAddDC. Detections for any other type are dropped.
          switch (deviceType)
          {
            case DeviceType.MobilePhone:
              if (dialogPhConn != null) dialogPhConn.CardDetected(newDevice);
              break;

            case DeviceType.PcCard:
            case DeviceType.VendorBuiltIn:
              if (dialogAddDC != null) dialogAddDC.CardDetected(newDevice);
              break;
          }
        }
        catch (Exception ex)
        {
          tr.WriteErrorLine((object)ex);
        }
      }
    }


    /// <summary>Handler for system paint events for wind forms</summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      // for some reason, this has to be done in OnPaint
      if (onlyOnce)
      {
        // move the initial focus to 'OK'
        btnOK.Focus();
        // Cleared after the first paint, so later repaints do not take focus back from whatever
        // the user selected.
        onlyOnce = false;
      }
    }


    /// <summary>Event handler for the OK Button.</summary>
    void btnOK_Click(object sender, EventArgs e)  //CLC2.0
    {

      // Without a ServiceManager none of the branches below can run.
      if (uiTest) return;

      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

      // save the latest location of the window
      location = new Location(this.Name, DesktopLocation.X, DesktopLocation.Y);
      // The position is saved under this form's Name before any wizard opens, so the wizard can
      // read it.
      MisaliaSettings.SaveLocation(location);
      // Each option is tested in its own if, not an else chain. Radio buttons allow only one
      // checked, so only one branch runs.
      if (radioButtonDialUp.Checked) // CLC2.0 required due to addition of Dialup 
      {
        using (var trace = new Tracer("Dial-Up device"))
        {
          try
          {
            btnOK.Enabled = false;
            Cursor.Current = Cursors.Default;

            // Adds the dial-up entry through RAS. No wizard is shown for this option.
            serviceManager.RasApi.AddDeviceForDialUp(dialUpEntryName);

            Visible = false;
            // Setting DialogResult on a modal form closes it, so the caller sees OK rather than
            // "no device".
            this.DialogResult = DialogResult.OK; // Prevent 'No device' action
            btnOK.Enabled = true;
          }
          catch (Exception ex)
          {
            trace.WriteErrorLine((object)ex);
          }
        }
      }

      // Data card and USB share one wizard and the PcCard type. The first frmAddDevice argument
      // tells the two apart.
      if (radioButtonDataCard.Checked || radioButtonUsb.Checked)
      {
        using (var trace = new Tracer("Data Card / USB device"))
        {
          try
          {
            // remember the type of device being added
            deviceType = DeviceType.PcCard;

            //  make sure user cannot generate more Adds before this one has finished
            btnOK.Enabled = false;
            // Default cursor while the modal wizard is open. Otherwise the wait cursor from the
            // top of the method would stay.
            Cursor.Current = Cursors.Default;

            ((IMobileConnectionServices)serviceManager.Module3Interface).AddWanDeviceSelected(ConnectivityType.DeviceWired, DeviceType.PcCard);

            dialogAddDC = new frmAddDevice(radioButtonUsb.Checked, serviceManager, explicitAddDevice, ConnectivityType.DeviceWired, DeviceType.PcCard, showInTaskbar);

            // The wizard becomes the owner, so dialogs opened from inside it are parented to it,
            // not to this hidden form. The owner is set back to this form at 681.
            serviceManager.ShowDialogOwner = dialogAddDC;
            Visible = false;
            DialogResult dlgResult = dialogAddDC.ShowDialog(serviceManager.ShowDialogOwner);

            // The device is taken before the result is checked. The Cancel branch clears it again.
            NewDevice = dialogAddDC.Device;

            location = new Location("frmAddDevice", DesktopLocation.X, DesktopLocation.Y);
            location = MisaliaSettings.ReadLocation(location);
            // This form reappears at the position the wizard last saved, so the user does not see
            // the window jump.
            SetDesktopLocation(location.X, location.Y);

            // Yes means the wizard finished with a usable device. The server is notified
            // asynchronously, and this dialog closes with OK.
            if (dlgResult == DialogResult.Yes)
            {
              // let the WIN32 server know we just did an AddWanDevice
              this.mobileAsyncCall.AsyncSignal(OpCode.Op_Mc_StartalvoZoConnect);

              this.DialogResult = DialogResult.OK; // Prevent 'No device' action

              Hide();
            }

            if (dlgResult == DialogResult.Cancel)
            {
              // if user doesn't want to use device for some reason,
              // revert back to no-device module1, but record its new status
              // As this device is not yet usable, any OS care script notifications to be ignored
              // Action to be picked up on exit of card slot insert

              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

              // No device is returned on Cancel. The server is told the inserted device was
              // removed.
              NewDevice = null;
              this.DialogResult = DialogResult.Cancel;

              // let the WIN32 server know the device was not used
              AddWanDeviceCancelled();
              btnOK.Enabled = true;

              // En-route back to tool
              Hide();
            }
            // Abort means Back was pressed in the wizard. This form is shown again so the user can
            // pick another type.
            if (dlgResult == DialogResult.Abort)
            {
              // Return from ShowDialog for frmAddDevice.
              Visible = true;
              this.Refresh();
              btnOK.Enabled = true;
            }

            serviceManager.ShowDialogOwner = this;
            // Device is cleared on the wizard before it is disposed. NewDevice already holds the
            // value read at 638.
            dialogAddDC.Device = null;
            dialogAddDC.Dispose();
            // Cleared so CardDetected ignores detections once the wizard has closed.
            dialogAddDC = null;

            // Re-enabled on every result, including one not handled above.
            btnOK.Enabled = true;

          }
          catch (Exception ex)
          {
            trace.WriteErrorLine((object)ex);
            serviceManager.ShowDialogOwner = this;
            if (this.DialogResult == DialogResult.None)
              Visible = true;
            btnOK.Enabled = true;
          }
        }
      }

      if (radioButtonBuiltIn.Checked)
      {
        using (var trace = new Tracer("Built-In"))
        {
          try
          {
            // remember the type of device being added
            deviceType = DeviceType.VendorBuiltIn;

            //  make sure user cannot generate more Adds before this one has finished
            btnOK.Enabled = false;
            Cursor.Current = Cursors.Default;

            ((IMobileConnectionServices)serviceManager.Module3Interface).AddWanDeviceSelected(ConnectivityType.DeviceBuiltIn, DeviceType.VendorBuiltIn);

            // A built-in module is never a USB stick, so the first argument is always false.
            dialogAddDC = new frmAddDevice(false, serviceManager, explicitAddDevice, ConnectivityType.DeviceBuiltIn, DeviceType.VendorBuiltIn, showInTaskbar);

            serviceManager.ShowDialogOwner = dialogAddDC;
            Visible = false;
            DialogResult dlgResult = dialogAddDC.ShowDialog(serviceManager.ShowDialogOwner);

            NewDevice = dialogAddDC.Device;

            location = new Location("frmAddDevice", DesktopLocation.X, DesktopLocation.Y);
            location = MisaliaSettings.ReadLocation(location);
            SetDesktopLocation(location.X, location.Y);

            if (dlgResult == DialogResult.Yes)
            {
              // let the WIN32 server know we just did an AddWanDevice
              this.mobileAsyncCall.AsyncSignal(OpCode.Op_Mc_StartalvoZoConnect);

              this.DialogResult = DialogResult.OK; // Prevent 'No device' action

              Hide();
            }

            if (dlgResult == DialogResult.Cancel)
            {
              // if user doesn't want to use device for some reason,
              // revert back to no-device module1, but record its new status
              // As this device is not yet usable, any OS care script notifications to be ignored
              // Action to be picked up on exit of card slot insert

              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

              NewDevice = null;
              this.DialogResult = DialogResult.Cancel;

              // let the WIN32 server know the device was not used
              AddWanDeviceCancelled();
              btnOK.Enabled = true;

              // En-route back to tool
              Hide();
            }
            if (dlgResult == DialogResult.Abort)
            {
              // Return from ShowDialog for frmAddDevice.
              Visible = true;
              this.Refresh();
              btnOK.Enabled = true;
            }

            serviceManager.ShowDialogOwner = this;
            dialogAddDC.Device = null;
            dialogAddDC.Dispose();
            dialogAddDC = null;

            btnOK.Enabled = true;
          }
          catch (Exception ex)
          {
            trace.WriteErrorLine((object)ex);
          }
        }
      }

      if (radioButtonMobilePhone.Checked)
      {
        using (var trace = new Tracer("Mobile Phone connection"))
        {
          try
          {
            // The phone wizard accepts both OK and Yes as success.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            deviceType = DeviceType.MobilePhone;
            // The phone path passes remotingServer through and does not call AddWanDeviceSelected
            // before opening the wizard.
            dialogPhConn = new frmPhoneConn(showInTaskbar, serviceManager, explicitAddDevice, remotingServer);

            serviceManager.ShowDialogOwner = dialogPhConn;
            Visible = false;
            DialogResult dlgResult = dialogPhConn.ShowDialog(serviceManager.ShowDialogOwner);

            if (dlgResult == DialogResult.Yes || dlgResult == DialogResult.OK)
            {
              // let the WIN32 server know we just did an AddWanDevice
              this.mobileAsyncCall.AsyncSignal(OpCode.Op_Mc_StartalvoZoConnect);

              location = new Location("frmPhoneConn", DesktopLocation.X, DesktopLocation.Y);
              location = MisaliaSettings.ReadLocation(location);
              SetDesktopLocation(location.X, location.Y);
              // The device is read only on success. On Cancel it is set to null, and on Abort it
              // keeps its earlier value.
              NewDevice = dialogPhConn.ConnDevice;

              this.DialogResult = DialogResult.OK; // Prevent 'No device' action

              Hide();
            }

            if (dlgResult == DialogResult.Cancel)
            {
              location = new Location("frmPhoneConn", DesktopLocation.X, DesktopLocation.Y);
              location = MisaliaSettings.ReadLocation(location);
              SetDesktopLocation(location.X, location.Y);

              // tell caller to abort this phone connect
              this.DialogResult = DialogResult.Cancel;
              NewDevice = null;
              Hide();
            }

            if (dlgResult == DialogResult.Abort)
            {
              location = new Location("frmPhoneConn", DesktopLocation.X, DesktopLocation.Y);
              location = MisaliaSettings.ReadLocation(location);
              SetDesktopLocation(location.X, location.Y);

              // Shows this form again so the user can make another selection.
              Visible = true; // Makes form reappear if phone selection cancelled
            }

            dialogPhConn.Dispose();
            // Cleared so CardDetected stops forwarding to a disposed dialog.
            dialogPhConn = null;
          }
          catch (Exception ex)
          {
            trace.WriteErrorLine((object)ex);
          }
        }
      }

    }

    /// <summary>Event Handler for the Cancel button.</summary>
    void btnCancel_Click(object sender, EventArgs e)  //CLC2.0
    {
      // Cancel closes with Abort, not Cancel, so the caller returns to its previous state instead
      // of treating this as a cancelled add.
      using (Tracer tr = new Tracer())
      {
        try
        {
          // indicate to main app which kind of exit this was

          // new requirement to just go back to old stuff
          // So don't use Dialog cancel to quit here
          this.DialogResult = DialogResult.Abort;

          // for all other cancellations, the device is simply removed
          // however, if this remove fails, the tool should remain in a consistent
          // state, even though the device may still be listed as a 'VF' one
          AddWanDeviceCancelled();
          // The server is signalled that the device was removed before this form hides. If the
          // signal throws, the exception is traced and the form stays open.
          Hide();
        }
        catch (Exception ex)
        {
          tr.WriteErrorLine((object) ex);
        }
      }
    }

    /// <summary>Event Handler for the Back button.</summary>
    void btnBack_Click(object sender, EventArgs e)  //CLC2.0
    {
      using (Tracer tr = new Tracer())
      {
        try
        {
          // Back also reports Abort, the same result Cancel sends, but it does not signal device
          // removal.
          this.DialogResult = DialogResult.Abort;

          // A device with an empty name is not returned to the caller.
          if (NewDevice.Name == "")
          {
            NewDevice = null;
          }
          Hide();
        }
        catch (Exception ex)
        {
          tr.WriteErrorLine((object)ex);
        }
      }
    }

    /// <summary>Handler for 'F1' context sensitive help</summary>
    void frmDeviceSelection_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      using (Tracer tr = new Tracer())
      {
        try
        {
          // F1 and the Help button open the same help topic.
          DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.DeviceSelection);
        }
        catch (Exception ex)
        {
          tr.WriteErrorLine((object)ex);
        }
      }
    }


    /// <summary>Event Handler for the Help button.</summary>
    void btnHelp_Click(object sender, EventArgs e)
    {
      using (Tracer tr = new Tracer())
      {
        try
        {
          DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.DeviceSelection);
        }
        catch (Exception ex)
        {
          tr.WriteErrorLine((object)ex);
        }
      }
    }

    /// <summary>Event Handler for the DataCard radio Button when changed.</summary>
    void radioButtonDataCard_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButtonDataCard.Checked)
      {
        lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrMobileDataCard);
      }
    }


    /// <summary>Event Handler for the MobilePhone radio Button when changed.</summary>
    void radioButtonMobilePhone_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButtonMobilePhone.Checked)
      {
        lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrMobilePhone);
      }
    }


    /// <summary>Event Handler for the BuiltIn radio Button when changed.</summary>
    void radioButtonBuiltIn_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButtonBuiltIn.Checked)
      {
        lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrBuitlIn);
      }
    }


    /// <summary>Event Handler for the Usb radio Button when changed.</summary>
    void radioButtonUsb_CheckedChanged(object sender, EventArgs e)
    {
      if (radioButtonUsb.Checked)
      {
        lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrUsbDevice);
      }
    }


    /// <summary>
    /// Updates the instruction text only for the button that became checked. The handler for the
    /// button being unchecked does nothing.
    /// </summary>
    void radioButtonDialUp_CheckedChanged(object sender, EventArgs e) // CLC2.0 required due to addition of Dialup 
    {
      if (radioButtonDialUp.Checked)
      {
        lblUserInstruction.Text = StringsResolverProxy.GetString(Resources.Strings.InstrDialUpDevice);
      }
    }
  }
}
