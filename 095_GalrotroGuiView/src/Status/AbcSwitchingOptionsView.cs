/*
 * A modal dialog for editing four three-way switching settings (Data, Roaming, VPN, Web sessions)
 * and an optional delay. Each property maps a SwitchingOptions value to and from one
 * Allow/Prompt/DontAllow radio trio through GetSwitchingOption and SetRadioGroup. The constructor
 * builds the controls, loads the texts, wires the delay events and only then sizes the form. That
 * sizing keeps the form within the screen's working height and, through the panel's Resize event,
 * keeps the buttons just below the flow panel. CreateDelayOptionsDelegate must be assigned before
 * comboDelay raises PreventWhenNewChanged, because the handler calls it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

using Galrotro.CommonDialogs;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Galrotro.View.Commands;
namespace Galrotro.Gui.View.Status
{
    public class AbcSwitchingOptionsView : DialogFormBase, IAbcSwitchingOptionsView
    {
        /// <summary>
        /// Pixel gap that AdjustHeight puts above and below the buttons; InitializeSizes also
        /// subtracts it from the screen height.
        /// </summary>
        private const int ButtonMargin = 10;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.RadioButton radioButtonDataAllow;
        private System.Windows.Forms.RadioButton radioButtonDataPrompt;
        private System.Windows.Forms.RadioButton radioButtonDataDontAllow;
        private System.Windows.Forms.GroupBox groupBoxData;
        private System.Windows.Forms.RadioButton radioButtonRoamingAllow;
        private System.Windows.Forms.RadioButton radioButtonRoamingPrompt;
        private System.Windows.Forms.RadioButton radioButtonRoamingDontAllow;
        private System.Windows.Forms.GroupBox groupBoxRoaming;
        private System.Windows.Forms.RadioButton radioButtonVPNAllow;
        private System.Windows.Forms.RadioButton radioButtonVPNPrompt;
        private System.Windows.Forms.RadioButton radioButtonVPNDontAllow;
        private System.Windows.Forms.GroupBox groupBoxVPN;
        private System.Windows.Forms.RadioButton radioButtonWebSessionsAllow;
        private System.Windows.Forms.RadioButton radioButtonWebSessionsPrompt;
        private System.Windows.Forms.RadioButton radioButtonWebSessionsDontAllow;
        private System.Windows.Forms.GroupBox groupBoxWebSessions;
        private System.Windows.Forms.CheckBox checkBoxDelay;
        private DelayComboBox comboDelay;
        private System.Windows.Forms.GroupBox groupBoxDelay;
    
        public SwitchingOptions Data
        {
            // Allow is checked first, then Prompt; if neither is checked, including when no radio
            // in the trio is checked, the result is DontAllow.
            get { return GetSwitchingOption(radioButtonDataAllow, radioButtonDataPrompt, radioButtonDataDontAllow); }
            set { SetRadioGroup(value, radioButtonDataAllow, radioButtonDataPrompt, radioButtonDataDontAllow); }
        }

        public SwitchingOptions Roaming
        {
            get { return GetSwitchingOption(radioButtonRoamingAllow, radioButtonRoamingPrompt, radioButtonRoamingDontAllow); }
            set { SetRadioGroup(value, radioButtonRoamingAllow, radioButtonRoamingPrompt, radioButtonRoamingDontAllow); }
        }

        public SwitchingOptions Vpn
        {
            get { return GetSwitchingOption(radioButtonVPNAllow, radioButtonVPNPrompt, radioButtonVPNDontAllow); }
            set { SetRadioGroup(value, radioButtonVPNAllow, radioButtonVPNPrompt, radioButtonVPNDontAllow); }
        }

        public SwitchingOptions WebSessions
        {
            get { return GetSwitchingOption(radioButtonWebSessionsAllow, radioButtonWebSessionsPrompt, radioButtonWebSessionsDontAllow); }
            set { SetRadioGroup(value, radioButtonWebSessionsAllow, radioButtonWebSessionsPrompt, radioButtonWebSessionsDontAllow); }
        }

        public bool IsWebSessionsEnabled
        {
            // The flow panel skips hidden controls, so hiding this group lets the auto-sized panel
            // shrink and its Resize handler move the buttons up.
            get { return groupBoxWebSessions.Visible; }
            set { groupBoxWebSessions.Visible = value; }
        }

        public int Delay
        {
            // Returns 0 whenever the checkbox is cleared; otherwise the combo's selection must be
            // an Option<int>, or the cast throws.
            get { return checkBoxDelay.Checked ? ((Option<int>)comboDelay.SelectedOption).TypedValue : 0; }
        }

        /// <summary>
        /// The PreventWhenNewChanged handler calls this with the new value to build the option list
        /// it passes to SetDelayOptions.
        /// </summary>
        public CreateDelayOrTimeoutOptionsDelegate CreateDelayOptionsDelegate
        { get; set; }

        public AbcSwitchingOptionsView()
        {
            // Must run first, because every later step uses the controls it creates.
            InitializeComponent();

            var buttons = new List<System.Windows.Forms.Button>
                              {
                                  btnCancel,
                                  btnOK
                              };
            ConfigureButtons(buttons);

            InitializeFromResource();

            // Keeps the combo usable only while the delay checkbox is ticked.
            checkBoxDelay.CheckedChanged += (sender, e) => comboDelay.Enabled = checkBoxDelay.Checked;
            comboDelay.PreventWhenNewChanged += preventWhenNew => SetDelayOptions(preventWhenNew, CreateDelayOptionsDelegate(preventWhenNew));

            // Sizing runs last so that the hooked Resize handler works on the final controls and
            // texts.
            InitializeSizes(); 
        }

        private void InitializeFromResource()
        {
            Text = StringsResolverProxy.GetString(Strings.ABCSettingsDialog);
            Icon = Images.MISALIA_app_icon; 

            radioButtonDataAllow.Text = Strings.StrAllowDataSwitching;
            radioButtonDataPrompt.Text = Strings.StrPromptDataSwitching;
            radioButtonDataDontAllow.Text = Strings.StrNotAllowDataSwitching;

            radioButtonRoamingAllow.Text = Strings.StrAllowRoamingSwitching;
            radioButtonRoamingPrompt.Text = Strings.StrPromptRoamingSwitching;
            radioButtonRoamingDontAllow.Text = Strings.StrNotAllowRoamingSwitching;

            radioButtonVPNAllow.Text = Strings.StrAllowVPNSwitching;
            radioButtonVPNPrompt.Text = Strings.StrPromptVPNSwitching;
            radioButtonVPNDontAllow.Text = Strings.StrNotAllowVPNSwitching;

            radioButtonWebSessionsAllow.Text = StringsResolverProxy.GetString(Strings.StrAllowWebSessionsSwitching);
            radioButtonWebSessionsPrompt.Text = StringsResolverProxy.GetString(Strings.StrPromptWebSessionsSwitching);
            radioButtonWebSessionsDontAllow.Text = StringsResolverProxy.GetString(Strings.StrNotAllowWebSessionsSwitching);
    
            groupBoxData.Text = Strings.AbcSettingsDataGroupName;
            groupBoxRoaming.Text = Strings.AbcSettingsRoamingGroupName;
            groupBoxVPN.Text = Strings.AbcSettingsVPNGroupName;
            groupBoxWebSessions.Text = StringsResolverProxy.GetString(Strings.AbcSettingsWebSessionsGroupName);
            groupBoxDelay.Text = Strings.AbcSettingsDelayGroupName;
            checkBoxDelay.Text = Strings.SwitchingDelay;
        }

        public bool ShowView()
        {
            // Returns true only when OK set the result; Cancel or closing the window yields false.
            return ShowDialog() == DialogResult.OK;
        }

        public void SetDelayOptions(int preventWhenNew, IEnumerable<IOption> delayOptions)
        {
            // After reloading the list, the checkbox follows the value: for example 5 ticks it and
            // enables the combo, while 0 or a negative value clears both, so Delay then reports 0.
            comboDelay.SetDelayOptions(preventWhenNew, delayOptions);
            if (preventWhenNew > 0)
            {
                checkBoxDelay.Checked = true;
                comboDelay.Enabled = true;
            }
            else
            {
                checkBoxDelay.Checked = false;
                comboDelay.Enabled = false;
            }
        }

        public void LockSettings()
        {
            // Disables every group and the delay controls together; OK and Cancel sit outside the
            // panel and stay usable.
            flowLayoutPanel.Enabled = false;
        }

        private void InitializeSizes()
        {
            // Example: a working area 1040 high gives a form 1030 high; with a client height of
            // 1000 and a 23-pixel button, the panel gets 1000 - 20 - 23 = 957.
            Screen s = Screen.FromControl(this);
            int maxHeight = s.WorkingArea.Height - ButtonMargin;
            MaximumSize = Size = new Size(Width, maxHeight);
            flowLayoutPanel.MaximumSize = flowLayoutPanel.Size = new Size(flowLayoutPanel.Width, ClientSize.Height - 2 * ButtonMargin - btnOK.Height);
            btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Subscribing before AutoSize is turned on means the size change caused by auto-sizing
            // already reaches AdjustHeight; MaximumSize caps the growth, and AutoScroll covers
            // taller content.
            flowLayoutPanel.Resize += flowLayoutPanel_Resize;
            flowLayoutPanel.AutoSize = true;
        }

        private SwitchingOptions GetSwitchingOption(RadioButton allow, RadioButton prompt, RadioButton dontAllow)
        {
            return allow.Checked ? SwitchingOptions.Allow : prompt.Checked ? SwitchingOptions.Prompt : SwitchingOptions.DontAllow;
        }

        private void SetRadioGroup(SwitchingOptions option, RadioButton allow, RadioButton prompt, RadioButton dontAllow)
        {
            // A value outside the three cases leaves the trio unchanged.
            switch (option)
            {
                case SwitchingOptions.Allow:
                    allow.Checked = true;
                    break;
                case SwitchingOptions.Prompt:
                    prompt.Checked = true;
                    break;
                case SwitchingOptions.DontAllow:
                    dontAllow.Checked = true;
                    break;
            }
        }

        private void flowLayoutPanel_Resize(object sender, EventArgs e)
        {
            AdjustHeight();
        }

        private void AdjustHeight()
        {
            // Example: panel height 500 and button height 23 put both buttons at top 510, with
            // bottom 533, giving a client height of 543.
            btnOK.Top = btnCancel.Top = flowLayoutPanel.Height + ButtonMargin;
            ClientSize = new Size(ClientSize.Width, btnOK.Bottom + ButtonMargin);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Setting the result explicitly is what lets ShowView report OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not from finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// One MinMaxValidator bounded to 0..1440 is passed as both validators of the delay combo.
        /// The Location values set on the groups are overridden by the flow panel's top-down
        /// layout. btnOK and btnCancel are inherited from the base form.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonDataAllow = new System.Windows.Forms.RadioButton();
            this.radioButtonDataPrompt = new System.Windows.Forms.RadioButton();
            this.radioButtonDataDontAllow = new System.Windows.Forms.RadioButton();
            this.groupBoxData = new System.Windows.Forms.GroupBox();
            this.radioButtonRoamingAllow = new System.Windows.Forms.RadioButton();
            this.radioButtonRoamingPrompt = new System.Windows.Forms.RadioButton();
            this.radioButtonRoamingDontAllow = new System.Windows.Forms.RadioButton();
            this.groupBoxRoaming = new System.Windows.Forms.GroupBox();
            this.radioButtonVPNAllow = new System.Windows.Forms.RadioButton();
            this.radioButtonVPNPrompt = new System.Windows.Forms.RadioButton();
            this.radioButtonVPNDontAllow = new System.Windows.Forms.RadioButton();
            this.groupBoxVPN = new System.Windows.Forms.GroupBox();
            this.radioButtonWebSessionsAllow = new System.Windows.Forms.RadioButton();
            this.radioButtonWebSessionsPrompt = new System.Windows.Forms.RadioButton();
            this.radioButtonWebSessionsDontAllow = new System.Windows.Forms.RadioButton();
            this.groupBoxWebSessions = new System.Windows.Forms.GroupBox();
            this.checkBoxDelay = new System.Windows.Forms.CheckBox();
            var validator = new MinMaxValidator(0, 1440);
            this.comboDelay = new Galrotro.View.Shared.DelayComboBox(validator, validator);
            this.groupBoxDelay = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Controls.Add(this.groupBoxData);
            this.flowLayoutPanel.Controls.Add(this.groupBoxRoaming);
            this.flowLayoutPanel.Controls.Add(this.groupBoxVPN);
            this.flowLayoutPanel.Controls.Add(this.groupBoxWebSessions);
            this.flowLayoutPanel.Controls.Add(this.groupBoxDelay);
            this.flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(442, 318);
            this.flowLayoutPanel.TabIndex = 0;
            this.flowLayoutPanel.WrapContents = false;
            this.flowLayoutPanel.AutoScroll = true;
            this.flowLayoutPanel.Dock = DockStyle.Top;
            this.flowLayoutPanel.BackColor = Color.Transparent;
            // 
            // groupBoxData
            // 
            this.groupBoxData.BackColor = Color.Transparent;
            this.groupBoxData.Controls.Add(this.radioButtonDataDontAllow);
            this.groupBoxData.Controls.Add(this.radioButtonDataPrompt);
            this.groupBoxData.Controls.Add(this.radioButtonDataAllow);
            this.groupBoxData.Location = new System.Drawing.Point(16, 15);
            this.groupBoxData.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxData.Size = new System.Drawing.Size(605, 111);
            this.groupBoxData.TabIndex = 0;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "Data";
            // 
            // radioButtonDataAllow
            // 
            this.radioButtonDataAllow.AutoSize = true;
            this.radioButtonDataAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonDataAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonDataAllow.Name = "radioButtonDataAllow";
            this.radioButtonDataAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataAllow.TabIndex = 1;
            this.radioButtonDataAllow.TabStop = true;
            this.radioButtonDataAllow.Text = "radioButton1";
            this.radioButtonDataAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonDataPrompt
            // 
            this.radioButtonDataPrompt.AutoSize = true;
            this.radioButtonDataPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonDataPrompt.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonDataPrompt.Name = "radioButtonDataPrompt";
            this.radioButtonDataPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataPrompt.TabIndex = 2;
            this.radioButtonDataPrompt.TabStop = true;
            this.radioButtonDataPrompt.Text = "radioButton2";
            this.radioButtonDataPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonDataDontAllow
            // 
            this.radioButtonDataDontAllow.AutoSize = true;
            this.radioButtonDataDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonDataDontAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonDataDontAllow.Name = "radioButtonDataDontAllow";
            this.radioButtonDataDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataDontAllow.TabIndex = 3;
            this.radioButtonDataDontAllow.TabStop = true;
            this.radioButtonDataDontAllow.Text = "radioButton3";
            this.radioButtonDataDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxRoaming
            // 
            this.groupBoxRoaming.BackColor = Color.Transparent;
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingDontAllow);
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingPrompt);
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingAllow);
            this.groupBoxRoaming.Location = new System.Drawing.Point(16, 133);
            this.groupBoxRoaming.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxRoaming.Name = "groupBoxRoaming";
            this.groupBoxRoaming.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxRoaming.Size = new System.Drawing.Size(605, 111);
            this.groupBoxRoaming.TabIndex = 4;
            this.groupBoxRoaming.TabStop = false;
            this.groupBoxRoaming.Text = "Roaming";
            // 
            // radioButtonRoamingAllow
            // 
            this.radioButtonRoamingAllow.AutoSize = true;
            this.radioButtonRoamingAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonRoamingAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonRoamingAllow.Name = "radioButtonRoamingAllow";
            this.radioButtonRoamingAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingAllow.TabIndex = 5;
            this.radioButtonRoamingAllow.TabStop = true;
            this.radioButtonRoamingAllow.Text = "radioButton1";
            this.radioButtonRoamingAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonRoamingPrompt
            // 
            this.radioButtonRoamingPrompt.AutoSize = true;
            this.radioButtonRoamingPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonRoamingPrompt.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonRoamingPrompt.Name = "radioButtonRoamingPrompt";
            this.radioButtonRoamingPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingPrompt.TabIndex = 6;
            this.radioButtonRoamingPrompt.TabStop = true;
            this.radioButtonRoamingPrompt.Text = "radioButton2";
            this.radioButtonRoamingPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonRoamingDontAllow
            // 
            this.radioButtonRoamingDontAllow.AutoSize = true;
            this.radioButtonRoamingDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonRoamingDontAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonRoamingDontAllow.Name = "radioButtonRoamingDontAllow";
            this.radioButtonRoamingDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingDontAllow.TabIndex = 7;
            this.radioButtonRoamingDontAllow.TabStop = true;
            this.radioButtonRoamingDontAllow.Text = "radioButton4";
            this.radioButtonRoamingDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxVPN
            // 
            this.groupBoxVPN.BackColor = Color.Transparent;
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNDontAllow);
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNPrompt);
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNAllow);
            this.groupBoxVPN.Location = new System.Drawing.Point(16, 251);
            this.groupBoxVPN.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxVPN.Name = "groupBoxVPN";
            this.groupBoxVPN.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxVPN.Size = new System.Drawing.Size(605, 111);
            this.groupBoxVPN.TabIndex = 8;
            this.groupBoxVPN.TabStop = false;
            this.groupBoxVPN.Text = "VPN";
            // 
            // radioButtonVPNAllow
            // 
            this.radioButtonVPNAllow.AutoSize = true;
            this.radioButtonVPNAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonVPNAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonVPNAllow.Name = "radioButtonVPNAllow";
            this.radioButtonVPNAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNAllow.TabIndex = 9;
            this.radioButtonVPNAllow.TabStop = true;
            this.radioButtonVPNAllow.Text = "radioButton1";
            this.radioButtonVPNAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonVPNPrompt
            // 
            this.radioButtonVPNPrompt.AutoSize = true;
            this.radioButtonVPNPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonVPNPrompt.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonVPNPrompt.Name = "radioButtonVPNPrompt";
            this.radioButtonVPNPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNPrompt.TabIndex = 10;
            this.radioButtonVPNPrompt.TabStop = true;
            this.radioButtonVPNPrompt.Text = "radioButton2";
            this.radioButtonVPNPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonVPNDontAllow
            // 
            this.radioButtonVPNDontAllow.AutoSize = true;
            this.radioButtonVPNDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonVPNDontAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonVPNDontAllow.Name = "radioButtonVPNDontAllow";
            this.radioButtonVPNDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNDontAllow.TabIndex = 11;
            this.radioButtonVPNDontAllow.TabStop = true;
            this.radioButtonVPNDontAllow.Text = "radioButton7";
            this.radioButtonVPNDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxWebSessions
            // 
            this.groupBoxWebSessions.BackColor = Color.Transparent;
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsDontAllow);
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsPrompt);
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsAllow);
            this.groupBoxWebSessions.Location = new System.Drawing.Point(16, 369);
            this.groupBoxWebSessions.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxWebSessions.Name = "groupBoxWebSessions";
            this.groupBoxWebSessions.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxWebSessions.Size = new System.Drawing.Size(605, 111);
            this.groupBoxWebSessions.TabIndex = 12;
            this.groupBoxWebSessions.TabStop = false;
            this.groupBoxWebSessions.Text = "WebSessions";
            // 
            // radioButtonWebSessionsAllow
            // 
            this.radioButtonWebSessionsAllow.AutoSize = true;
            this.radioButtonWebSessionsAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonWebSessionsAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonWebSessionsAllow.Name = "radioButtonWebSessionsAllow";
            this.radioButtonWebSessionsAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonWebSessionsAllow.TabIndex = 13;
            this.radioButtonWebSessionsAllow.TabStop = true;
            this.radioButtonWebSessionsAllow.Text = "radioButton1";
            this.radioButtonWebSessionsAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonWebSessionsPrompt
            // 
            this.radioButtonWebSessionsPrompt.AutoSize = true;
            this.radioButtonWebSessionsPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonWebSessionsPrompt.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonWebSessionsPrompt.Name = "radioButtonWebSessionsPrompt";
            this.radioButtonWebSessionsPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonWebSessionsPrompt.TabIndex = 14;
            this.radioButtonWebSessionsPrompt.TabStop = true;
            this.radioButtonWebSessionsPrompt.Text = "radioButton2";
            this.radioButtonWebSessionsPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonWebSessionsDontAllow
            // 
            this.radioButtonWebSessionsDontAllow.AutoSize = true;
            this.radioButtonWebSessionsDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonWebSessionsDontAllow.Margin = new System.Windows.Forms.Padding(4);
            this.radioButtonWebSessionsDontAllow.Name = "radioButtonWebSessionsDontAllow";
            this.radioButtonWebSessionsDontAllow.Size = new System.Drawing.Size(118, 21);
            this.radioButtonWebSessionsDontAllow.TabIndex = 15;
            this.radioButtonWebSessionsDontAllow.TabStop = true;
            this.radioButtonWebSessionsDontAllow.Text = "radioButton10";
            this.radioButtonWebSessionsDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxDelay
            // 
            this.groupBoxDelay.BackColor = Color.Transparent;
            this.groupBoxDelay.Controls.Add(this.comboDelay);
            this.groupBoxDelay.Controls.Add(this.checkBoxDelay);
            this.groupBoxDelay.Location = new System.Drawing.Point(16, 487);
            this.groupBoxDelay.Margin = new System.Windows.Forms.Padding(4);
            this.groupBoxDelay.Name = "groupBoxDelay";
            this.groupBoxDelay.Padding = new System.Windows.Forms.Padding(4);
            this.groupBoxDelay.Size = new System.Drawing.Size(605, 92);
            this.groupBoxDelay.TabIndex = 16;
            this.groupBoxDelay.TabStop = false;
            this.groupBoxDelay.Text = "Delay";
            // 
            // checkBoxDelay
            // 
            this.checkBoxDelay.AutoSize = true;
            this.checkBoxDelay.Location = new System.Drawing.Point(9, 25);
            this.checkBoxDelay.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxDelay.Name = "checkBoxDelay";
            this.checkBoxDelay.Size = new System.Drawing.Size(98, 21);
            this.checkBoxDelay.TabIndex = 17;
            this.checkBoxDelay.Text = "checkBox1";
            this.checkBoxDelay.UseVisualStyleBackColor = true;
            // 
            // comboDelay
            // 
            this.comboDelay.Location = new System.Drawing.Point(9, 53);
            this.comboDelay.Margin = new System.Windows.Forms.Padding(4);
            this.comboDelay.Name = "comboDelay";
            this.comboDelay.Size = new System.Drawing.Size(60, 24);
            this.comboDelay.TabIndex = 18;
            this.comboDelay.Text = "comboDelay";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(546, 586);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 19;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click +=new EventHandler(buttonOk_Click);
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(455, 586);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 20;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click +=new EventHandler(buttonCancel_Click);
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            // 
            // AbcSwitchingOptionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(637, 631);
            this.Controls.Add(this.flowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AbcSwitchingOptionsView";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AbcSwitchingOptionsView";
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
