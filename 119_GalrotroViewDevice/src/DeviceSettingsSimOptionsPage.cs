/*
 * A settings page that shows a device's SIM PIN options and UltraCard options as pairs of labels
 * and menu buttons. Each menu button shows the current choice as its text and offers the opposite
 * choice as its only menu item. SetInformation must supply the models, device id and device entry
 * before UpdateGuiElements reads them to fill both groups and attach the click handlers. PIN
 * clicks go straight to the PIN model. UltraCard clicks only swap the button text, and the
 * UltraCardOptions property later reads the choice back from that text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Device
{
    internal class DeviceSettingsSimOptionsPage : UserControl
    {
        #region Member variables

        /// <summary>
        /// Width of every menu button, and also the height given to SimIntegrationPanel.
        /// </summary>
        private const int MyWidth = 150;

        private IContainer components;
        /// <summary>
        /// Set only by SetInformation. UpdateGuiElements and OnPinOptionsChanged dereference it, so
        /// SetInformation must run first.
        /// </summary>
        private IPinOptionsModel pinOptionsModel;
        private IUltraCardModel ultraCardModel;
        /// <summary>
        /// Passed to every PIN model call, so all reads and writes target this one device.
        /// </summary>
        private Guid deviceId;
        /// <summary>
        /// Read only by SetUcFeatures, where a null entry or one that is not current disables the
        /// whole UltraCard group.
        /// </summary>
        private IDeviceEntry toBeRemovedDeviceEntry;

        protected TableLayoutPanel SimIntegrationPanel;
        protected TableLayoutPanel UcIntegrationPanel;

        private GroupBox grpPin;
        private Label lblStorePin;
        private Label lblRequestPin;
        private GroupBox grpUltraCard;
        private Label lblchangePin;
        private Label lblRegister;
        private Label lblWarnUC;

        protected MenuButton mnuStorePin;
        protected MenuButton mnuRequestPin;
        protected MenuButton mnuChangePin;
        protected MenuButton mnuWarnUC;
        protected MenuButton mnuRegister;
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SimIntegrationPanel = new TableLayoutPanel();
            this.lblchangePin = new Label();
            this.lblRequestPin = new Label();
            this.mnuStorePin = new MenuButton();
            this.mnuRequestPin = new MenuButton();
            this.mnuChangePin = new MenuButton();

            this.mnuWarnUC = new MenuButton();

            this.mnuRegister = new MenuButton();

            
            this.lblStorePin = new Label();
            this.UcIntegrationPanel = new TableLayoutPanel();
            this.lblRegister = new Label();
            this.lblWarnUC = new Label();
            this.grpPin = new GroupBox();
            this.grpUltraCard = new GroupBox();
            
            this.SimIntegrationPanel.SuspendLayout();
            this.UcIntegrationPanel.SuspendLayout();
            this.grpPin.SuspendLayout();
            this.grpUltraCard.SuspendLayout();
            this.SuspendLayout();

            // 
            // mnuChangePin
            // 
            this.mnuChangePin.Location = new System.Drawing.Point(360, 108);
            this.mnuChangePin.AutoSize = false;
            this.mnuChangePin.Name = "mnuChangePin";
            this.mnuChangePin.Size = new System.Drawing.Size(MyWidth, 24);
            this.mnuChangePin.TabIndex = 4;
            this.mnuChangePin.Dock = DockStyle.Top;
            this.mnuChangePin.Anchor = AnchorStyles.Left;
            // 
            // mnuRequestPin
            // 
            this.mnuRequestPin.Location = new System.Drawing.Point(360, 18);
            this.mnuRequestPin.AutoSize = false;
            this.mnuRequestPin.Name = "mnuRequestPin";
            this.mnuRequestPin.Size = new System.Drawing.Size(MyWidth, 24);
            this.mnuRequestPin.TabIndex = 1;
            this.mnuRequestPin.Anchor = AnchorStyles.Left;
            this.mnuRequestPin.Dock = DockStyle.Top;
            // 
            // mnuStorePin
            // 
            this.mnuStorePin.Location = new System.Drawing.Point(360, 63);
            this.mnuStorePin.Name = "mnuStorePin";
            this.mnuStorePin.Size = new System.Drawing.Size(MyWidth, 24);
            this.mnuStorePin.TabIndex = 3;
            this.mnuStorePin.Anchor = AnchorStyles.Left;
            this.mnuStorePin.Dock = DockStyle.Top;

            // 
            // mnuWarnUC
            //

            this.mnuWarnUC.Location = new System.Drawing.Point(360, 63);
            this.mnuWarnUC.AutoSize = false;
            this.mnuWarnUC.Name = "mnuWarnUC";
            this.mnuWarnUC.Size = new System.Drawing.Size(MyWidth, 24);
            this.mnuWarnUC.TabIndex = 7;
            this.mnuWarnUC.Anchor = AnchorStyles.Left;
            // 
            // mnuRegister
            // 
            this.mnuRegister.Location = new System.Drawing.Point(360, 18);
            this.mnuRegister.AutoSize = false;
            this.mnuRegister.Name = "mnuRegister";
            this.mnuRegister.Size = new System.Drawing.Size(MyWidth, 24);
            this.mnuRegister.TabIndex = 5;
            this.mnuRegister.Anchor = AnchorStyles.Left;
            // 
            // SimIntegrationPanel
            // 
            this.SimIntegrationPanel.AutoSize = true;
            this.SimIntegrationPanel.ColumnCount = 2;
            this.SimIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
            this.SimIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            this.SimIntegrationPanel.Controls.Add(this.mnuChangePin, 1, 3);
            this.SimIntegrationPanel.Controls.Add(this.lblchangePin, 0, 3);
            this.SimIntegrationPanel.Controls.Add(this.lblRequestPin, 0, 1);
            this.SimIntegrationPanel.Controls.Add(this.mnuRequestPin, 1, 1);
            this.SimIntegrationPanel.Controls.Add(this.lblStorePin, 0, 2);
            this.SimIntegrationPanel.Controls.Add(this.mnuStorePin, 1, 2);
            this.SimIntegrationPanel.Dock = DockStyle.Top;
            this.SimIntegrationPanel.Location = new System.Drawing.Point(3, 18);
            this.SimIntegrationPanel.Name = "SimIntegrationPanel";
            this.SimIntegrationPanel.RowCount = 4;
            this.SimIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.SimIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            this.SimIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            this.SimIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.SimIntegrationPanel.Size = new System.Drawing.Size(508, MyWidth);
            this.SimIntegrationPanel.TabIndex = 0;
            
            // 
            // UcIntegrationPanel
            // 
            this.UcIntegrationPanel.AutoSize = true;
            this.UcIntegrationPanel.ColumnCount = 2;
            this.UcIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 67F));
            this.UcIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33F));
            this.UcIntegrationPanel.Controls.Add(this.mnuWarnUC, 1, 2);
            this.UcIntegrationPanel.Controls.Add(this.lblRegister, 0, 1);
            this.UcIntegrationPanel.Controls.Add(this.lblWarnUC, 0, 2);
            this.UcIntegrationPanel.Controls.Add(this.mnuRegister, 1, 1);
            this.UcIntegrationPanel.Dock = DockStyle.Top;
            this.UcIntegrationPanel.Location = new System.Drawing.Point(3, 18);
            this.UcIntegrationPanel.Name = "UcIntegrationPanel";
            this.UcIntegrationPanel.RowCount = 3;
            this.UcIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.UcIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 52F));
            this.UcIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.UcIntegrationPanel.Size = new System.Drawing.Size(508, 105);
            this.UcIntegrationPanel.TabIndex = 0;

            // 
            // lblchangePin
            // 
            this.lblchangePin.AutoSize = true;
            this.lblchangePin.Location = new System.Drawing.Point(3, 105);
            this.lblchangePin.Name = "lblchangePin";
            this.lblchangePin.Size = new System.Drawing.Size(340, 35);
            this.lblchangePin.TabIndex = 4;
            this.lblchangePin.Text = "Change your PIN codes:";
            this.lblchangePin.Dock = DockStyle.Top;
            this.lblchangePin.Anchor = AnchorStyles.Left;
            //
            // lblRequestPin
            // 
            this.lblRequestPin.AutoSize = true;
            this.lblRequestPin.Location = new System.Drawing.Point(3, 15);
            this.lblRequestPin.Name = "lblRequestPin";
            this.lblRequestPin.Size = new System.Drawing.Size(340, 35);
            this.lblRequestPin.TabIndex = 0;
            this.lblRequestPin.Text = "Set the current SIM";
            this.lblRequestPin.Dock = DockStyle.Top;
            this.lblRequestPin.Anchor = AnchorStyles.Left;
            // 
            // lblStorePin
            //
            this.lblStorePin.AutoSize = true;
            this.lblStorePin.Location = new System.Drawing.Point(3, 60);
            this.lblStorePin.Name = "lblStorePin";
            this.lblStorePin.Size = new System.Drawing.Size(340, 45);
            this.lblStorePin.TabIndex = 2;
            this.lblStorePin.Text = "Set if the PIN";
            this.lblStorePin.Dock = DockStyle.Top;
            this.lblStorePin.Anchor = AnchorStyles.Left;
            // 
            // lblRegister
            //
            this.lblRegister.AutoSize = true;
            this.lblRegister.Location = new System.Drawing.Point(3, 15);
            this.lblRegister.Name = "lblRegister";
            this.lblRegister.Size = new System.Drawing.Size(340, 45);
            this.lblRegister.TabIndex = 4;
            this.lblRegister.Text = "Register UltraCard SIM as current SIM for SMS:";
            this.lblRegister.Dock = DockStyle.Top;
            this.lblRegister.Anchor = AnchorStyles.Left;
            // 
            // lblWarnUC
            //
            this.lblWarnUC.AutoSize = true;
            this.lblWarnUC.Location = new System.Drawing.Point(3, 60);
            this.lblWarnUC.Name = "lblWarnUC";
            this.lblWarnUC.Size = new System.Drawing.Size(340, 45);
            this.lblWarnUC.TabIndex = 6;
            this.lblWarnUC.Text = "Warn when using an UC:";
            this.lblWarnUC.Dock = DockStyle.Top;
            this.lblWarnUC.Anchor = AnchorStyles.Left;
            // 
            // grpPin
            //
            this.grpPin.Controls.Add(this.SimIntegrationPanel);
            this.grpPin.Location = new System.Drawing.Point(10, 5);
            this.grpPin.Name = "grpPin";
            this.grpPin.Size = new System.Drawing.Size(510, 191);
            this.grpPin.TabIndex = 0;
            this.grpPin.TabStop = false;
            this.grpPin.Text = "PIN";
            // 
            // grpUltraCard
            // 
            this.grpUltraCard.Controls.Add(this.UcIntegrationPanel);
            this.grpUltraCard.Location = new System.Drawing.Point(12, 202);
            this.grpUltraCard.Name = "grpUltraCard";
            this.grpUltraCard.Size = new System.Drawing.Size(510, 127);
            this.grpUltraCard.TabIndex = 1;
            this.grpUltraCard.TabStop = false;
            this.grpUltraCard.Text = "UltraCard";
            // 
            // DeviceSettingsSimOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);                    
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.grpUltraCard);
            this.Controls.Add(this.grpPin);
            this.Name = "DeviceSettingsSimOptionsPage";
            this.Size = new System.Drawing.Size(523, 335);
            this.SimIntegrationPanel.ResumeLayout(false);
            this.UcIntegrationPanel.ResumeLayout(false);
            this.grpPin.ResumeLayout(false);
            this.grpPin.PerformLayout();
            this.grpUltraCard.ResumeLayout(false);
            this.grpUltraCard.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Combines the two UltraCard choices shown on screen into flags. For example, if
        /// mnuRegister shows DeviceRegisterUsingUltraCard and mnuWarnUC shows the do-not-warn text,
        /// the result is RegisterUltraCardSim only.
        /// </summary>
        internal UltraCardOptions UltraCardOptions
        {
            get
            {
                var result = UltraCardOptions.None;
                if (RegisterUltraCardSim == UltraCardOptions.RegisterUltraCardSim)
                {
                    result |= UltraCardOptions.RegisterUltraCardSim;
                }
                if (WarnUsingUltraCardSim == UltraCardOptions.WarnUsingUltraCardSim)
                {
                    result |= UltraCardOptions.WarnUsingUltraCardSim;
                }
                return result;
            }
        }

        private UltraCardOptions RegisterUltraCardSim
        {
            get 
            { 
                // The button text is the only record of the register choice, so any other text,
                // such as the registered or not-registered wording, counts as None.
                return mnuRegister.Text == Strings.DeviceRegisterUsingUltraCard ? UltraCardOptions.RegisterUltraCardSim : UltraCardOptions.None; 
            }
        }

        private UltraCardOptions WarnUsingUltraCardSim
        {
            get
            {
                return mnuWarnUC.Text == Strings.DeviceWarnUsingUltraCard ? UltraCardOptions.WarnUsingUltraCardSim : UltraCardOptions.None;
            }
        }

		/// <summary>
		/// InitializeComponent has to run first because InitResources writes to the controls it
		/// creates. No click handlers are attached until UpdateGuiElements runs.
		/// </summary>
		internal DeviceSettingsSimOptionsPage()
		{
			InitializeComponent();
		    InitResources();
		}

        /// <summary>
        /// Replaces the placeholder label texts from the designer with resource strings.
        /// </summary>
        private void InitLabelResources()
        {
            lblRequestPin.Text = Strings.DeviceRequestPin;
            lblchangePin.Text = Strings.DeviceChangePin;
            lblStorePin.Text = Strings.DeviceStorePin;
            lblRegister.Text = Strings.StrRegisterUltraCard;
            lblWarnUC.Text = Strings.StrWarnUltraCard;
        }

	    /// <summary>
	    /// The menu items added here for the request and store buttons are cleared and rebuilt by
	    /// SubstituteText once the PIN features are set. The change-PIN item stays, because
	    /// SetChangePinFeature never touches its menu.
	    /// </summary>
	    private void InitMenuResources()
	    {
	        mnuRequestPin.Image = Resources.Images.RequestPIN_16x16;
            mnuRequestPin.AddItem(Strings.StrRequestPIN);
	        mnuStorePin.Image = Resources.Images.SavePIN_16x16;
            mnuStorePin.AddItem(Strings.StrSavePIN);
	        mnuChangePin.Image = Resources.Images.ChangeCode_16x16;
            mnuChangePin.AddItem(Strings.StrChangePIN1);
            mnuChangePin.Text = Strings.StrChangePIN;
            mnuRegister.Image = Resources.Images.ImgUltraCard;
            mnuWarnUC.Image = Resources.Images.ImgUltraCard;
	    }

        /// <summary>
        /// Removing each handler before adding it keeps repeated UpdateGuiElements calls from
        /// attaching the same handler twice, which would call the model twice per click.
        /// </summary>
        private void RegisterPinMenuEvents()
        {
            mnuRequestPin.SelectedItemClicked -= OnRequestPinItemChanged;
            mnuStorePin.SelectedItemClicked -= OnStorePinItemChanged;
            mnuChangePin.SelectedItemClicked -= OnChangePinItemChanged;
            mnuRequestPin.SelectedItemClicked += OnRequestPinItemChanged;
            mnuStorePin.SelectedItemClicked += OnStorePinItemChanged;
            mnuChangePin.SelectedItemClicked += OnChangePinItemChanged;
        }

        /// <summary>
        /// Both UltraCard buttons share one handler. The same remove-then-add pattern prevents
        /// duplicate subscriptions.
        /// </summary>
        private void RegisterUcMenuEvents()
        {
            mnuRegister.SelectedItemClicked -= OnSelectedItemChanged;
            mnuWarnUC.SelectedItemClicked -= OnSelectedItemChanged;
            mnuRegister.SelectedItemClicked += OnSelectedItemChanged;
            mnuWarnUC.SelectedItemClicked += OnSelectedItemChanged;
        }

	    private void InitResources()
        {
            InitLabelResources();
		    InitMenuResources();
		}

        private string RegisterSelection
        {
            set
            {
                mnuRegister.Text = value;
            }

        }

        private string WarnSelection
        {
            set
            {
                mnuWarnUC.Text = value;
            }

        }

        private bool RegisterEnabled
        {
            set
            {
                mnuRegister.Enabled = value;
            }
        }

        private bool WarnEnabled
        {
            set
            {
                mnuWarnUC.Enabled = value;
            }
        }

	    /// <summary>
	    /// Only stores the arguments and does not refresh the controls, so UpdateGuiElements has to
	    /// be called afterwards.
	    /// </summary>
	    internal void SetInformation(IPinOptionsModel pinOptionsModel, IUltraCardModel ultraCardModel, Guid deviceId, IDeviceEntry toBeRemovedDeviceEntry)
        {
            this.pinOptionsModel = pinOptionsModel;
            this.ultraCardModel = ultraCardModel;
            this.deviceId = deviceId;
            this.toBeRemovedDeviceEntry = toBeRemovedDeviceEntry;
        }

        private void SetPinFeatures()
        {
            var pinOptions = pinOptionsModel.GetPinOptions(deviceId);
            SetRequestPinFeature(pinOptions);
            SetChangePinFeature(pinOptions);
            SetStorePinFeature(pinOptions);
            // When the device has no PIN options, the whole PIN group is disabled. The three
            // feature setters have already shown their "off" states in that case.
            var enablePinGroupBox = pinOptions != null;
            grpPin.Enabled = enablePinGroupBox;
            RegisterPinMenuEvents();
        }

        /// <summary>
        /// With null options the button is disabled and shows StrDoNotRequestPIN, with
        /// StrRequestPIN as its menu item. With PinIsEnabled true, those two strings swap places.
        /// </summary>
        private void SetRequestPinFeature(IL2MobileSimPinOptions pinOptions)
        {
            bool enablePinOptions = false;
            bool pinIsEnabled = false;
            if (pinOptions != null)
            {
                enablePinOptions = pinOptions.TogglingPinIsAllowed;
                pinIsEnabled = pinOptions.PinIsEnabled;
            }
            mnuRequestPin.Enabled = enablePinOptions;
            string requestPin = Strings.StrRequestPIN;
            string doNotRequestPin = Strings.StrDoNotRequestPIN;
            string currentSelection = pinIsEnabled ? requestPin : doNotRequestPin;
            string substitue = pinIsEnabled ? doNotRequestPin : requestPin;
            mnuRequestPin.Text = currentSelection;
            SubstituteText(mnuRequestPin, substitue, currentSelection);
        }

        private void SetChangePinFeature(IL2MobileSimPinOptions pinOptions)
        {
            // A null options object counts as not allowed.
            bool enablePinOptions = pinOptions != null ? pinOptions.ChangingPinIsAllowed : false;
            mnuChangePin.Enabled = enablePinOptions;
        }

        /// <summary>
        /// Mirrors SetRequestPinFeature using SavingPinIsAllowed and PinIsSaved. It is also called
        /// after a store click, so the text reflects the model rather than the click.
        /// </summary>
        private void SetStorePinFeature(IL2MobileSimPinOptions pinOptions)
        {
            bool enablePinOptions = false;
            bool pinIsSaved = false;
            if (pinOptions != null)
            {
                enablePinOptions = pinOptions.SavingPinIsAllowed;
                pinIsSaved = pinOptions.PinIsSaved;
            }
            mnuStorePin.Enabled = enablePinOptions;
            string savePin = Strings.StrSavePIN;
            string doNotSavePin = Strings.StrDoNotSavePIN;
            string currentSelection = pinIsSaved ? savePin : doNotSavePin;
            string substitue = pinIsSaved ? doNotSavePin : savePin;
            mnuStorePin.Text = currentSelection;
            SubstituteText(mnuStorePin, substitue, currentSelection);
        }

        /// <summary>
        /// Any exception thrown in this block is swallowed. The controls stay as far as they were
        /// set, and if the exception comes early the handlers are not attached.
        /// </summary>
        internal void SetUcFeatures()
        {
            try
            {
                grpUltraCard.Visible = ultraCardModel.UltraCardToolVisible;
                bool ultraCard = ultraCardModel.ConfiguredAsSmsUltraCard;
                bool notificationShown = ultraCardModel.ShowUltraCardNotification;
                RegisterSelection = ultraCard ? Strings.DeviceRegisteredAsUltraCard : Strings.DeviceNotRegisteredAsUltraCard;
                WarnSelection = notificationShown ? Strings.DeviceWarnUsingUltraCard : Strings.DeviceDoNotWarnUsingUltraCard;
                if (ultraCard)
                {
                    SubstituteText(mnuRegister, Strings.DeviceRegisterUsingUltraCard, Strings.DeviceRegisteredAsUltraCard);
                }
                else
                {
                    SubstituteText(mnuRegister, Strings.DeviceRegisterUsingUltraCard, Strings.DeviceNotRegisteredAsUltraCard);
                }

                if (notificationShown)
                {
                    SubstituteText(mnuWarnUC, Strings.DeviceDoNotWarnUsingUltraCard, Strings.DeviceWarnUsingUltraCard);
                }
                else
                {
                    SubstituteText(mnuWarnUC, Strings.DeviceWarnUsingUltraCard, Strings.DeviceDoNotWarnUsingUltraCard);
                }

                var allowOperationsOnUltraCard = ultraCardModel.IsUltraCardPresent;

                var readdOldDeviceIfRemoved = pinOptionsModel.SelectedMobileDeviceIsCurrentAndActive && pinOptionsModel.CurrentSimHasSecurity && toBeRemovedDeviceEntry != null && toBeRemovedDeviceEntry.IsCurrent;

                grpUltraCard.Enabled = readdOldDeviceIfRemoved ? allowOperationsOnUltraCard : false;

                // Registering is offered only while an UltraCard is present and not yet
                // registered. Warning only requires presence.
                RegisterEnabled = allowOperationsOnUltraCard && !ultraCard;
                WarnEnabled = allowOperationsOnUltraCard;

                RegisterUcMenuEvents();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Moves the current text into the menu and shows the clicked value, so the menu always
        /// holds the other choice. For example, with text "warn" and item "do not warn", clicking
        /// the item leaves text "do not warn" and item "warn".
        /// </summary>
        private void SubstituteText(MenuButton mnuButton, string substitute)
        {
            mnuButton.ClearMenu();
            mnuButton.AddItem(mnuButton.Text);
            mnuButton.Text = substitute;
        }

        /// <summary>
        /// The first string becomes the only menu item and the second becomes the button text.
        /// </summary>
        private void SubstituteText(MenuButton mnuButton, string current, string substitute)
        {
            mnuButton.ClearMenu();
            mnuButton.AddItem(current);
            mnuButton.Text = substitute;
        }

        /// <summary>
        /// Refreshes the PIN group first and the UltraCard group second. Each step reads the models
        /// again and re-attaches its handlers.
        /// </summary>
        internal void UpdateGuiElements()
        {
            SetPinFeatures();
            SetUcFeatures();
        } 

        /// <summary>
        /// May be called from a non-UI thread, so it re-enters itself through Invoke. It refreshes
        /// only the request and change buttons, not the store button or the group's enabled state.
        /// </summary>
        internal void OnPinOptionsChanged()
        {
            if (InvokeRequired)
            {
                Invoke((MethodInvoker) (() => OnPinOptionsChanged()));
                return;
            }
            var pinOptions = pinOptionsModel.GetPinOptions(deviceId);
            SetRequestPinFeature(pinOptions);
            SetChangePinFeature(pinOptions);
        }

        /// <summary>
        /// Nothing is sent to a model here. The new choice only lives in the button text until
        /// UltraCardOptions is read.
        /// </summary>
        private void OnSelectedItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }
            SubstituteText(button, value);
        }

        private void OnChangePinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }
            // The handler is detached during the model call so that a click arriving in the
            // meantime does not start a second change.
            this.mnuChangePin.SelectedItemClicked -= OnChangePinItemChanged;
            this.pinOptionsModel.ChangePinCode(deviceId);
            this.mnuChangePin.SelectedItemClicked += OnChangePinItemChanged;
        }

        private void OnStorePinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }
            this.mnuStorePin.SelectedItemClicked -= OnStorePinItemChanged;
            // Any value other than StrSavePIN, that is the do-not-save text, turns saving off.
            var itemSelected = value == Strings.StrSavePIN;
            this.pinOptionsModel.SetSavePinOption(deviceId, itemSelected);
            IL2MobileSimPinOptions pinOptions = pinOptionsModel.GetPinOptions(deviceId);
            this.SetStorePinFeature(pinOptions);
            this.mnuStorePin.SelectedItemClicked += OnStorePinItemChanged;
        }

        private void OnRequestPinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }
            // Unlike the store handler, this does not refresh the button from the model.
            // OnPinOptionsChanged rebuilds it when it is called.
            this.mnuRequestPin.SelectedItemClicked -= OnRequestPinItemChanged;
            var itemSelected = value == Strings.StrRequestPIN;
            this.pinOptionsModel.RequestPin(deviceId, itemSelected);
            this.mnuRequestPin.SelectedItemClicked += OnRequestPinItemChanged;
        }
    }
}
