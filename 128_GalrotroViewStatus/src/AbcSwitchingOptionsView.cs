/*
 * Dialog that edits four switching policies (Data, Roaming, VPN, WebSessions) and a delay. Each
 * policy is a group of three radio buttons that the paired Get/Set helpers turn into a
 * SwitchingOptions value and back. The delay is a checkbox that enables a combo box filled through
 * SetDelayOptions. When the combo's PreventWhenNewChanged fires, CreateDelayOptionsDelegate
 * rebuilds that option list. After construction the form height follows the flow panel: its Resize
 * event runs AdjustHeight, which moves the OK/Cancel buttons under the panel and resizes the
 * client area to fit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    public partial class AbcSwitchingOptionsView : DialogFormBase, IAbcSwitchingOptionsView
    {
        private const int ButtonMargin = 10;

        public SwitchingOptions Data
        {
            // Reads and writes go through the shared helpers, so every policy group follows the
            // same mapping rules.
            get { return GetSwitchingOption(radioButtonDataAllow, radioButtonDataPrompt, radioButtonDataDontAllow); }
            set { SetRadioGroup(value, radioButtonDataAllow, radioButtonDataPrompt, radioButtonDataDontAllow); }
        }

        public SwitchingOptions Roaming
        {
            get
            {
                return GetSwitchingOption(radioButtonRoamingAllow, radioButtonRoamingPrompt,
                                          radioButtonRoamingDontAllow);
            }
            set
            {
                SetRadioGroup(value, radioButtonRoamingAllow, radioButtonRoamingPrompt,
                              radioButtonRoamingDontAllow);
            }
        }

        public SwitchingOptions Vpn
        {
            get { return GetSwitchingOption(radioButtonVPNAllow, radioButtonVPNPrompt, radioButtonVPNDontAllow); }
            set { SetRadioGroup(value, radioButtonVPNAllow, radioButtonVPNPrompt, radioButtonVPNDontAllow); }
        }

        public SwitchingOptions WebSessions
        {
            get
            {
                return GetSwitchingOption(radioButtonWebSessionsAllow, radioButtonWebSessionsPrompt,
                                          radioButtonWebSessionsDontAllow);
            }
            set
            {
                SetRadioGroup(value, radioButtonWebSessionsAllow, radioButtonWebSessionsPrompt,
                              radioButtonWebSessionsDontAllow);
            }
        }
        /// <summary>
        /// Hiding the group removes it from the top-down flow, so the auto-sized panel shrinks and
        /// its Resize handler moves the buttons up.
        /// </summary>
        public bool IsWebSessionsEnabled
        {
            set { groupBoxWebSessions.Visible = value; }
            get { return groupBoxWebSessions.Visible; }
        }
        public int Delay
        {
            get
            {
                // Returns 0 whenever the checkbox is clear. Otherwise the selected combo option
                // must be an Option<int>, because its TypedValue is read through that cast.
                return checkBoxDelay.Checked ? ((Option<int>)comboDelay.SelectedOption).TypedValue : 0;
            }
        }

        public CreateDelayOptionsDelegate CreateDelayOptionsDelegate { get; set; }

        public AbcSwitchingOptionsView()
        {
            InitializeComponent();

            var dialogButtonList = new List<Button> { btnCancel, btnOK };
            ConfigureButtons(dialogButtonList);
            InitializeFromResource();
            // Keeps the combo usable only while the delay checkbox is ticked.
            checkBoxDelay.CheckedChanged += (sender, e) => comboDelay.Enabled = checkBoxDelay.Checked;
            // CreateDelayOptionsDelegate is called without a null check, so it must be assigned
            // before this event can fire.
            comboDelay.PreventWhenNewChanged += (sender, e) =>
                                                     SetDelayOptions(e.Value, CreateDelayOptionsDelegate(e.Value));
            // Runs last because it sizes the form from the laid-out controls and the current
            // screen.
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
            return (ShowDialog() == DialogResult.OK);
        }

        public void SetDelayOptions(int preventWhenNew, IEnumerable<IOption> delayOptions)
        {
            comboDelay.SetDelayOptions(preventWhenNew, delayOptions);

            // A positive preventWhenNew ticks the box and enables the combo; zero or a negative
            // value clears both. Enabled is also set directly, because CheckedChanged does not
            // fire when Checked already has the target value.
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
            // Only the panel is disabled, so its child groups can no longer be edited while OK and
            // Cancel, which sit outside it, stay usable.
            flowLayoutPanel.Enabled = false;
        }

        private void InitializeSizes()
        {
            var screen = Screen.FromControl(this);
            // Caps the form at the screen's working-area height minus 10.
            int maxHeight = screen.WorkingArea.Height - ButtonMargin;
            MaximumSize = Size = new System.Drawing.Size(Width, maxHeight);
            // Fits the panel in the client area above the buttons: with a client height of 600 and
            // a 23-pixel button, 600 - 20 - 23 = 557.
            flowLayoutPanel.MaximumSize = flowLayoutPanel.Size = new System.Drawing.Size(flowLayoutPanel.Width,  ClientSize.Height - ButtonMargin*2 - btnOK.Height);
            // Top/Left anchoring stops the buttons from following the bottom edge, so AdjustHeight
            // alone positions them.
            btnOK.Anchor = btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // The handler is attached before AutoSize is turned on, so the resize caused by that
            // change already runs AdjustHeight.
            flowLayoutPanel.Resize += flowLayoutPanel_Resize;
            flowLayoutPanel.AutoSize = true;
        }

        private SwitchingOptions GetSwitchingOption(RadioButton allow, RadioButton prompt, RadioButton dontAllow)
        {
            // Checks run in the order Allow, Prompt; when no button is checked, the result is
            // DoNotAllow.
            if (allow.Checked) return SwitchingOptions.Allow;
            if (prompt.Checked) return SwitchingOptions.Prompt;
            return SwitchingOptions.DoNotAllow;
        }

        private void SetRadioGroup(SwitchingOptions option, RadioButton allow, RadioButton prompt, RadioButton dontAllow)
        {
            // A value outside the three cases leaves the group's current selection unchanged.
            switch (option)
            {
                case SwitchingOptions.Allow:
                    allow.Checked = true;
                    break;
                case SwitchingOptions.Prompt:
                    prompt.Checked = true;
                    break;
                case SwitchingOptions.DoNotAllow:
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
            // With a panel height of 500 and a 23-pixel button, the buttons go to top 510 and the
            // client height becomes 533 + 10 = 543.
            btnOK.Top = btnCancel.Top = flowLayoutPanel.Height + ButtonMargin;
            ClientSize = new System.Drawing.Size(ClientSize.Width, btnOK.Bottom + ButtonMargin);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // ShowView returns true only when this result is OK.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
