/*
 * A Windows Forms page that shows SIM PIN options and UltraCard options as rows of a label and a
 * menu button, in two group boxes. The owner pushes state in through UpdateGuiElements,
 * UpdatePinOptions or UpdateUltraCardOptions. Each stateful menu button shows the current choice
 * as its Text and holds one alternative as its only menu item, which SubstituteText arranges.
 * Picking a PIN item raises one of the three events. A save-PIN subscriber answers through the
 * argument's Result, which is read back at once to redraw the store button. UltraCard picks only
 * swap texts locally, and callers read the outcome from RegisterUltraCardSim and
 * WarnUsingUltraCardSim.
 */
namespace Galrotro.View.SecondaryWindows
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    /// <summary>
    /// This class encapsulates widget functionality for displaying/editing all SIM-related
    /// connection options.
    /// </summary>
    internal class DeviceSettingsSimOptionsPage : UserControl
    {
        /// <summary>
        /// Used as the width of all five menu buttons, and also as the height of
        /// SimIntegrationPanel's design size.
        /// </summary>
        private const int MyWidth = 150;
        /// <summary>
        /// Handed to every MenuButton constructor in InitializeComponent.
        /// </summary>
        private readonly Galrotro.Gui.Interfaces.Model.IManagedToolTipLogicModel managedToolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Raised with no arguments when the change-PIN menu item is picked.
        /// </summary>
        internal event Action PinShouldBeChanged;

        /// <summary>
        /// Raised with true when the picked request item equals StrRequestPIN, otherwise with
        /// false.
        /// </summary>
        internal event Action<bool> PinRequestShouldBeToggled;

        /// <summary>
        /// Subscribers are expected to store the updated options in the argument's
        /// Result.PinOptions, which OnStorePinItemChanged reads right after the call returns.
        /// </summary>
        internal event Action<ISetSavePinOptionArguments> SavePinOptionShouldBeSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettingsSimOptionsPage"/> class.
        /// </summary>
        internal DeviceSettingsSimOptionsPage(Galrotro.Gui.Interfaces.Model.IManagedToolTipLogicModel managedToolTip)
        {
            // Must be assigned before InitializeComponent, because the menu buttons are built with
            // it there.
            this.managedToolTip = managedToolTip;
            this.InitializeComponent(); 
            // Runs after InitializeComponent because it overwrites the designer texts and adds
            // menu items, so the controls must already exist.
            this.InitResources();
        }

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SimIntegrationPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblchangePin = new System.Windows.Forms.Label();
            this.lblRequestPin = new System.Windows.Forms.Label();
            this.mnuStorePin = new Galrotro.View.Shared.MenuButton(managedToolTip);
            this.mnuRequestPin = new Galrotro.View.Shared.MenuButton(managedToolTip);
            this.mnuChangePin = new Galrotro.View.Shared.MenuButton(managedToolTip);
            this.mnuWarnUC = new Galrotro.View.Shared.MenuButton(managedToolTip);
            this.mnuRegister = new Galrotro.View.Shared.MenuButton(managedToolTip);
            this.lblStorePin = new System.Windows.Forms.Label();
            this.UcIntegrationPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblRegister = new System.Windows.Forms.Label();
            this.lblWarnUC = new System.Windows.Forms.Label();
            this.grpPin = new System.Windows.Forms.GroupBox();
            this.grpUltraCard = new System.Windows.Forms.GroupBox();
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
            this.SimIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 67F));
            this.SimIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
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
            this.SimIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.SimIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.SimIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.SimIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.SimIntegrationPanel.Size = new System.Drawing.Size(508, MyWidth);
            this.SimIntegrationPanel.TabIndex = 0;
            // 
            // UcIntegrationPanel
            // 
            this.UcIntegrationPanel.AutoSize = true;
            this.UcIntegrationPanel.ColumnCount = 2;
            this.UcIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 67F));
            this.UcIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33F));
            this.UcIntegrationPanel.Controls.Add(this.mnuWarnUC, 1, 2);
            this.UcIntegrationPanel.Controls.Add(this.lblRegister, 0, 1);
            this.UcIntegrationPanel.Controls.Add(this.lblWarnUC, 0, 2);
            this.UcIntegrationPanel.Controls.Add(this.mnuRegister, 1, 1);
            this.UcIntegrationPanel.Dock = DockStyle.Top;
            this.UcIntegrationPanel.Location = new System.Drawing.Point(3, 18);
            this.UcIntegrationPanel.Name = "UcIntegrationPanel";
            this.UcIntegrationPanel.RowCount = 3;
            this.UcIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 5F));
            this.UcIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.UcIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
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

        private System.Windows.Forms.Label lblchangePin;
        private System.Windows.Forms.Label lblStorePin;
        private System.Windows.Forms.Label lblRequestPin;
        private System.Windows.Forms.Label lblWarnUC;
        private System.Windows.Forms.Label lblRegister;
        /// <summary>
        /// Two columns, 67% for labels and 33% for buttons; row 0 is a 5-pixel spacer and rows 1 to
        /// 3 hold the request, store and change rows.
        /// </summary>
        protected System.Windows.Forms.TableLayoutPanel SimIntegrationPanel;
        /// <summary>
        /// Same column split as SimIntegrationPanel; after the 5-pixel spacer row, row 1 holds
        /// register and row 2 holds warn.
        /// </summary>
        protected System.Windows.Forms.TableLayoutPanel UcIntegrationPanel;
        private System.Windows.Forms.GroupBox grpPin;
        private System.Windows.Forms.GroupBox grpUltraCard;

        /// <summary/>
        protected Galrotro.View.Shared.MenuButton mnuStorePin;

        /// <summary/>
        protected Galrotro.View.Shared.MenuButton mnuRequestPin;

        /// <summary/>
        protected Galrotro.View.Shared.MenuButton mnuChangePin;

        /// <summary/>
        protected Galrotro.View.Shared.MenuButton mnuWarnUC;

        /// <summary/>
        protected Galrotro.View.Shared.MenuButton mnuRegister;

        /// <summary>
        /// Gets a value indicating whether the register menu button currently shows the register action.
        /// </summary>
        /// <value>registered as UltraCard</value>
        internal bool RegisterUltraCardSim
        {
            get
            {
                // UpdateUltraCardOptions sets the Text to the registered or not-registered label
                // and offers DeviceRegisterUsingUltraCard only as the menu item, so this becomes
                // true only after the user picks that item and the swap moves it into the Text.
                return this.mnuRegister.Text == Strings.DeviceRegisterUsingUltraCard;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the warn menu button currently shows the warn selection.
        /// </summary>
        /// <value>warning about usage of UltraCard</value>
        internal bool WarnUsingUltraCardSim
        {
            get
            {
                // The Text starts as the warn or do-not-warn label from UpdateUltraCardOptions and
                // flips each time the user picks the other item.
                return this.mnuWarnUC.Text == Strings.DeviceWarnUsingUltraCard; 
            }
        }

        #region Resources provider region

        /// <summary>
        /// Initializes the resources.
        /// </summary>
        private void InitLabelResources()
        {
            // Replaces the placeholder texts set in InitializeComponent with resource strings.
            this.lblRequestPin.Text = Strings.DeviceRequestPin;
            this.lblchangePin.Text = Strings.DeviceChangePin;
            this.lblStorePin.Text = Strings.DeviceStorePin;
            this.lblRegister.Text = Strings.StrRegisterUltraCard;
            this.lblWarnUC.Text = Strings.StrWarnUltraCard;
        }

        // Initializes the resources for the buttons
        private void InitMenuResources()
        {
            // The request and store items added here are cleared and replaced the first time
            // SetRequestPinFeature and SetStorePinFeature run. The change-PIN item stays, because
            // nothing here clears that menu. Register and warn get only images; their texts and
            // items come from UpdateUltraCardOptions.
            mnuRequestPin.Image = Images.RequestPIN_16x16;
            mnuRequestPin.AddItem(Strings.StrRequestPIN);

            mnuStorePin.Image = Images.SavePIN_16x16;
            mnuStorePin.AddItem(Strings.StrSavePIN);

            mnuChangePin.Image = Images.ChangeCode_16x16;
            mnuChangePin.AddItem(Strings.StrChangePIN1);
            mnuChangePin.Text = Strings.StrChangePIN;

            mnuRegister.Image = Images.ImgUltraCard;
            mnuWarnUC.Image = Images.ImgUltraCard;
         }

        // Registers the handlers of the PIN menu buttons
        private void RegisterPinMenuEvents()
        {
            // Each handler is removed before it is added, so the repeated calls from
            // UpdateGuiElements do not stack duplicate subscriptions.
            this.mnuRequestPin.SelectedItemClicked -= this.OnRequestPinItemChanged;
            this.mnuStorePin.SelectedItemClicked -= this.OnStorePinItemChanged;
            this.mnuChangePin.SelectedItemClicked -= this.OnChangePinItemChanged;
            this.mnuRequestPin.SelectedItemClicked += this.OnRequestPinItemChanged;
            this.mnuStorePin.SelectedItemClicked += this.OnStorePinItemChanged;
            this.mnuChangePin.SelectedItemClicked += this.OnChangePinItemChanged;
        }

        private void RegisterUcMenuEvents()
        {
            // Both UltraCard buttons share one handler that only swaps the button's text with the
            // picked item; no event leaves the page.
            this.mnuRegister.SelectedItemClicked -= this.OnSelectedItemChanged;
            this.mnuWarnUC.SelectedItemClicked -= this.OnSelectedItemChanged;
            this.mnuRegister.SelectedItemClicked += this.OnSelectedItemChanged;
            this.mnuWarnUC.SelectedItemClicked += this.OnSelectedItemChanged;
        }

        private void InitResources()
        {
            // Init labels
            this.InitLabelResources();

            // Init buttons
            this.InitMenuResources();
    }
        #endregion Resources provider region

        #region UI setters

        /// <summary>
        /// Updates the register selection, as well as the register menu button, to conform a change in
        /// the registration flag.
        /// </summary>
        private string RegisterSelection
        {
            set
            {
                // Writes only the Text; the menu item is set separately by SubstituteText.
                this.mnuRegister.Text = value;
            }
        }

        /// <summary>
        /// Substitutes the warn selection with the given new selection.
        /// </summary>
        private string WarnSelection
        {
            set
            {
                this.mnuWarnUC.Text = value;
            }
        }

        /// <summary>Determines whether current register button is enabled. </summary>
        private bool RegisterEnabled
        {
            set
            {
                mnuRegister.Enabled = value;
            }
        }

        /// <summary>Sets current button for selecting warn method</summary>
        private bool WarnEnabled
        {
            set
            {
                mnuWarnUC.Enabled = value;
            }
        }

        // Sets up the PIN options section
        private void SetPinFeatures(IL2MobileSimPinOptions pinOptions)
        {
            // Each feature setter copes with null by itself; afterwards the whole group is also
            // disabled when there are no options.
            this.SetRequestPinFeature(pinOptions);
            this.SetChangePinFeature(pinOptions);
            this.SetStorePinFeature(pinOptions);

            this.grpPin.Enabled = pinOptions != null;
            // Handlers are attached only after the texts and menus are set. This is the only place
            // the PIN handlers are attached, so PIN picks have no effect before the first
            // UpdateGuiElements.
            this.RegisterPinMenuEvents();
        }

        // Sets up the request pin feature of the PIN options section
        private void SetRequestPinFeature(IL2MobileSimPinOptions pinOptions)
        {
            // With null options both stay false, so the button is disabled and shows
            // StrDoNotRequestPIN.
            bool togglingPinIsAllowed = false;
            bool pinIsEnabled = false;

            if (pinOptions != null)
            {
                togglingPinIsAllowed = pinOptions.TogglingPinIsAllowed;
                pinIsEnabled = pinOptions.PinIsEnabled;
            }

            this.mnuRequestPin.Enabled = togglingPinIsAllowed;

            string t1 = Strings.StrRequestPIN;
            string t2 = Strings.StrDoNotRequestPIN;
            // Example: with pinIsEnabled true, the Text is StrRequestPIN and the only menu item is
            // StrDoNotRequestPIN; picking that item gives a value unequal to StrRequestPIN, so the
            // toggle event gets false.
            string choice = pinIsEnabled ? t1 : t2;
            string substitute = pinIsEnabled ? t2 : t1;

            this.mnuRequestPin.Text = choice;
            // Leaves the opposite option as the only menu item and sets the Text to the current
            // choice again.
            this.SubstituteText(this.mnuRequestPin, substitute, choice);
        }

        // Sets up the change pin feature of the PIN options section
        private void SetChangePinFeature(IL2MobileSimPinOptions pinOptions)
        {
            // Null options count as not allowed, which disables the button.
            bool changingPinIsAllowed = pinOptions != null ? pinOptions.ChangingPinIsAllowed : false;

            // Only Enabled changes; the change button's text and menu keep what InitMenuResources
            // gave them.
            this.mnuChangePin.Enabled = changingPinIsAllowed;
        }

        // Sets up the store pin feature of the PIN options section
        private void SetStorePinFeature(IL2MobileSimPinOptions pinOptions)
        {
            bool savingPinIsAllowed = false;
            bool pinIsSaved = false;

            if (pinOptions != null)
            {
                savingPinIsAllowed = pinOptions.SavingPinIsAllowed;
                pinIsSaved = pinOptions.PinIsSaved;
            }

            this.mnuStorePin.Enabled = savingPinIsAllowed;

            string t1 = Strings.StrSavePIN;
            string t2 = Strings.StrDoNotSavePIN;
            // Example: with pinIsSaved true, the Text is StrSavePIN and the menu offers
            // StrDoNotSavePIN; with null options, the Text is StrDoNotSavePIN and the button is
            // disabled.
            string choice = pinIsSaved ? t1 : t2;
            string substitute = pinIsSaved ? t2 : t1;

            this.mnuStorePin.Text = choice;
            this.SubstituteText(this.mnuStorePin, substitute, choice);
        }

        /// <summary>
        /// Updates the ultra card options by enabling/disabling gui input for registered card and/or notify flag.
        /// </summary>
        internal void UpdateUltraCardOptions(bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
                // If an exception is thrown part way, the earlier assignments stay and
                // RegisterUcMenuEvents is skipped for this call.
                try
                {
                    this.grpUltraCard.Visible = ultraCardToolIsVisible;

                    // The Text shows the current state.
                    this.RegisterSelection = configuredAsSmsUltraCard ? Strings.DeviceRegisteredAsUltraCard : Strings.DeviceNotRegisteredAsUltraCard;
                    this.WarnSelection = ultraCardNotificationIsNeeded ? Strings.DeviceWarnUsingUltraCard : Strings.DeviceDoNotWarnUsingUltraCard;

                    if (configuredAsSmsUltraCard)
                    {
                        // Both branches offer DeviceRegisterUsingUltraCard as the only menu item,
                        // and the third argument repeats the Text set above.
                        this.SubstituteText(this.mnuRegister, Strings.DeviceRegisterUsingUltraCard, Strings.DeviceRegisteredAsUltraCard);
                    }
                    else
                    {
                        this.SubstituteText(this.mnuRegister, Strings.DeviceRegisterUsingUltraCard, Strings.DeviceNotRegisteredAsUltraCard);
                    }

                    // The warn menu always offers the opposite of the current warn state.
                    if (ultraCardNotificationIsNeeded)
                    {
                        this.SubstituteText(this.mnuWarnUC, Strings.DeviceDoNotWarnUsingUltraCard, Strings.DeviceWarnUsingUltraCard);
                    }
                    else
                    {
                        this.SubstituteText(this.mnuWarnUC, Strings.DeviceWarnUsingUltraCard, Strings.DeviceDoNotWarnUsingUltraCard);
                    }

                    // Example: with simIsCurrent false and ultraCardIsPresent true, the group is
                    // still disabled; it is enabled only when both are true.
                    this.grpUltraCard.Enabled = simIsCurrent ? ultraCardIsPresent : false;
                    // Once the card is configured as the SMS UltraCard, only the warn button stays
                    // usable, provided the card is present.
                    this.RegisterEnabled      = ultraCardIsPresent && (!configuredAsSmsUltraCard);
                    this.WarnEnabled          = ultraCardIsPresent;

                    this.RegisterUcMenuEvents();
                }
                catch (Exception)
                {
                    // Failures during these gui updates are ignored silently.
                }
        }
        
        // Substitutes the given mnu button text with a substitute
        private void SubstituteText(MenuButton mnuButton, string substitute)
        {
            // Swaps the texts: the current Text becomes the only menu item and the picked value
            // becomes the Text. Example: Text warn with menu do-not-warn; picking do-not-warn
            // leaves Text do-not-warn with menu warn.
            mnuButton.ClearMenu();
            mnuButton.AddItem(mnuButton.Text);
            mnuButton.Text = substitute;
        }

        // Substitutes the given mnu text (current) with a substitute
        private void SubstituteText(MenuButton mnuButton, string current, string substitute)
        {
            // Unlike the two-argument form, the menu item is given explicitly rather than taken
            // from the current Text.
            mnuButton.ClearMenu();
            mnuButton.AddItem(current);
            mnuButton.Text = substitute;
        }

        /// <summary>
        /// Updates the contents of all GUI widgets on this page.
        /// </summary>
        internal void UpdateGuiElements(IL2MobileSimPinOptions pinOptions, bool ultraCardToolIsVisible, bool configuredAsSmsUltraCard, bool ultraCardNotificationIsNeeded, bool ultraCardIsPresent, bool simIsCurrent)
        {
            // The PIN section is set first, then the UltraCard section; this is the only path that
            // attaches the PIN handlers.
            this.SetPinFeatures(pinOptions);
            UpdateUltraCardOptions(ultraCardToolIsVisible, configuredAsSmsUltraCard, ultraCardNotificationIsNeeded, ultraCardIsPresent, simIsCurrent);
        }

        /// <summary>
        /// PIN options will be updated to the new options, so the GUI appearance of the PIN Options group also is updated
        /// </summary>
        internal void UpdatePinOptions(IL2MobileSimPinOptions pinOptions)
        {
            // Leaves the store button, grpPin.Enabled and the handler subscriptions untouched.
            this.SetRequestPinFeature(pinOptions);
            this.SetChangePinFeature(pinOptions);
        }

        // Swaps the selected value of the given menu button with its current text
        private void OnSelectedItemChanged(MenuButton button, string value)
        {
            // A null button ends the call with nothing changed.
            if (button == null)
            {
                return;
            }

            this.SubstituteText(button, value);
        }

        // Activate the PIN change dialog when click
        private void OnChangePinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }

            // Detach the handler while processing, because the tap triggers this method
            this.mnuChangePin.SelectedItemClicked -= this.OnChangePinItemChanged;
            // Copying to a local before the null check is the usual pattern, so the delegate that
            // is checked is the one that is invoked.
            Action handler = this.PinShouldBeChanged;
            if (handler != null)
            {
                handler();
            }

            this.mnuChangePin.SelectedItemClicked += this.OnChangePinItemChanged;
        }

        // Activate the PIN save action detecting if it is the save action and setting its corresponding value as updated value
        private void OnStorePinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }

            // Detach the handler while processing, because the tap triggers this method
            this.mnuStorePin.SelectedItemClicked -= this.OnStorePinItemChanged;
            // True only when the picked value equals StrSavePIN exactly; any other value asks not
            // to save.
            bool pinShouldBeSaved = value == Strings.StrSavePIN;

            // The arguments create their own empty Result, so a subscriber only has to fill in
            // PinOptions.
            SetSavePinOptionArguments args = new SetSavePinOptionArguments(pinShouldBeSaved);
            Action<ISetSavePinOptionArguments> handler = this.SavePinOptionShouldBeSet;
            if (handler != null)
            {
                handler(args);
            }

            // Without a subscriber, or one that leaves PinOptions unset, this is null, so the
            // store button is disabled and shows StrDoNotSavePIN.
            IL2MobileSimPinOptions pinOptions = args.Result.PinOptions;

            // Only the store button is redrawn from the result; the request and change buttons
            // keep their state.
            this.SetStorePinFeature(pinOptions);
            this.mnuStorePin.SelectedItemClicked += this.OnStorePinItemChanged;
        }

        // Activate the PIN request toggle detecting if it is the request action and passing it on as updated value
        private void OnRequestPinItemChanged(MenuButton button, string value)
        {
            if (button == null)
            {
                return;
            }

            // Detach the handler while processing, because the tap triggers this method
            this.mnuRequestPin.SelectedItemClicked -= this.OnRequestPinItemChanged;
            // Example: picking StrRequestPIN gives true, and picking StrDoNotRequestPIN gives
            // false.
            bool pinShouldBeRequired = value == Strings.StrRequestPIN;
            Action<bool> handler = this.PinRequestShouldBeToggled;
            if (handler != null)
            {
                handler(pinShouldBeRequired);
            }

            this.mnuRequestPin.SelectedItemClicked += this.OnRequestPinItemChanged;
        }
        #endregion UI setters
    }
}
