/*
 * Edits a VPN shortcut. The user picks a client from a list of None, the model's clients and an
 * own-client entry. The choice decides what is shown: own client shows the program fields, None
 * needs nothing further and uses a fixed label, and a listed client shows a profile list filled
 * from the settings model. After every selection or content change, EnableAccept recomputes the OK
 * state from only the controls that are visible. The change handlers are detached while the form
 * updates itself and reattached afterwards. On OK, the chosen client, profile and enabled state
 * are stored in VpnClient, VpnProfile and VpnOption for the caller.
 */
using System;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;
using Galrotro.View.Shared;
using DialogResult = System.Windows.Forms.DialogResult;
using HelpEventArgs = System.Windows.Forms.HelpEventArgs;
using HelpNavigator = System.Windows.Forms.HelpNavigator;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Galrotro.Gui.View.Shortcut
{
    internal class ShortcutSettingsVpn : ShortcutSettingsBase
    {
        /// <summary>
        /// Kept so that later selections can ask the model for each client's profiles.
        /// </summary>
        private IVpnSettingsModel shortcutModel;
        /// <summary>
        /// The same model object cast to IVpnModel. It is null when the model does not implement
        /// that interface.
        /// </summary>
        private IVpnModel vpnModel;

        private bool EnableAcceptButton
        {
            set { btnOK.Enabled = value; }
        }

        /// <summary>
        /// The auto-connect checkbox's visibility serves as the flag for whether the corporate
        /// scenario can be offered.
        /// </summary>
        private bool InCorporateScenarioAvailable
        {
            get { return chkStart.Visible; }
            set { chkStart.Visible = value; }
        }

        internal Galrotro.Gui.Interfaces.Common.IOption VpnOption { get; private set; }
        internal string VpnClient { get; set; }
        internal string VpnProfile { get; set; }

        internal IntegrationOptions Options
        {
            // Only AutoStart can be produced, and only while the auto-connect box is checked.
            get { return GetChecked(chkStart.Checked, IntegrationOptions.AutoStart); }
        }

        internal bool InCorporateScenario
        {
            get { return chkStart.Checked; }
            private set { chkStart.Checked = value; }
        }

        private SelectionBox vpnClientBox;
        private SelectionBox profileBox;
        private CheckBox chkStart;

        /// <summary>
        /// program must be non-null, because its members are read for the base constructor before
        /// this body runs.
        /// </summary>
        internal ShortcutSettingsVpn(IL2CoreGuiSeparation coreGuiSeparation, IProgram program, IVpnSettingsModel model)
            : base(coreGuiSeparation, program.Path, program.Name, program.Tooltip, program.Arguments)
        {
            InitializeResources(model, program);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Prefers the client selector, and falls back to the path field when the selector is
            // hidden.
            if (vpnClientBox.Visible)
            {
                vpnClientBox.SetFocus();
                return;
            }
            if (ShortcutLocation.Visible)
            {
                ShortcutLocation.SetFocus();
            }
        }

        #region Set Options
        private void SetOptions(IVpnSettingsModel model)
        {
            try
            {
                // The client selector is shown only when a model exists.
                vpnClientBox.Visible = model != null;
                if (model == null)
                { return; }

                // None is the default. A client flagged UseClient replaces it, and when several
                // are flagged the last one wins.
                VpnClient = Strings.StringNone;
                vpnClientBox.Add(Strings.StringNone);
                vpnModel = model as IVpnModel;
                if (vpnModel != null)
                {
                    foreach (IVpnClient client in vpnModel.VpnClientList)
                    {
                        vpnClientBox.Add(client.ClientName);
                        if (client.UseClient )
                        {
                            VpnClient = client.ClientName;
                            // Writes to the shared model: choosing a listed client clears its
                            // own-client flag.
                            vpnModel.UseOtherVpn = false;
                        }
                    }
                    // Own client is chosen only if no listed client cleared the flag above.
                    if(vpnModel.UseOtherVpn)
                    {
                        VpnClient = Strings.VpnOwnClient;
                    }
                }
                // Own client is always the last entry, after None and any listed clients.
                vpnClientBox.Add(Strings.VpnOwnClient);

                // The handler is attached before the initial text is assigned.
                vpnClientBox.SelectionChanged += OnSelectionChanged;
                vpnClientBox.Text = VpnClient;
                vpnClientBox.Select();

            }
            catch (Exception) { }
        }
        #endregion

        #region Initialize resources
        /// <summary>
        /// Any exception during setup is caught and ends setup early, leaving whatever was built so
        /// far.
        /// </summary>
        private void InitializeResources(IVpnSettingsModel model, IProgram program)
        {
            try
            {
                EnableAcceptButton = false;
                shortcutModel = model;
                
                // init changed content inside form
                Text = Strings.VpnShortcutSettingsHeader;
                vpnClientBox = new SelectionBox
                {
                    Label    = Strings.VpnShortcutOptions,
                    Visible = true
                };
                // The client and profile selectors go into the panel before RebuildRows runs, so
                // they sit above the four base fields.
                IntegrateObject(vpnClientBox);

                profileBox = new SelectionBox
                {
                    Label    = Strings.VpnProfiles,
                    Visible = false
                };
                IntegrateObject(profileBox);

                chkStart = new CheckBox
                {
                    Dock    = DockStyle.Bottom,
                    Text    = Strings.VpnShortcutAutoConnect,
                    AutoSize = true,
                    Checked = model != null && model.IncorporateScenario,
                    Visible = false
                };

                InitContainer();
                MakeProgramsAccessable(false);

                if (model != null)
                    SetOptions(model);

                // update the text with the correct strings
                if(program != null)
                {
                    ProgramLabel = program.Name;
                    ProgramTooltip = program.Tooltip;
                }

                // The client selector's handler is attached in SetOptions, so it exists only when
                // a model was given.
                ShortcutLocation.Contentchanged += OnContentChanged;
                ShortcutLabel.Contentchanged += OnContentChanged;
                profileBox.SelectionChanged += OnContentChanged;

                HelpRequested += OnHelpRequest;
            }
            catch (Exception) { }
        }

        #endregion
       
        private void InitContainer()
        {
            RebuildRows();
            // The auto-connect checkbox is placed last, below the base fields.
            IntegrateObject(chkStart);
        }

        private void MakeProgramsAccessable(bool visible)
        {
            ShortcutLocation.Visible = visible;
            ShortcutLabel.Visible = visible;
            ShortcutTooltip.Visible = visible;
            ShortcutParameters.Visible = visible;

            // The checkbox is offered only when the program fields are shown and both profile
            // flags are true. It is checked only when offered and the user profile is in the
            // corporate scenario.
            InCorporateScenarioAvailable = visible && coreGuiSeparation.OpcoProfileFeaturesAbc
                                           && coreGuiSeparation.UserProfileAbcHasCorporateAnchorPoint;
            InCorporateScenario = InCorporateScenarioAvailable && coreGuiSeparation.UserProfileAbcInCorporateScenario;
        }

        /// <summary>
        /// A listed client uses the label, tooltip and profile list, but not a path or parameters.
        /// </summary>
        private void ShowForSupportedClient()
        {
            ShortcutLocation.Visible = false;
            ShortcutParameters.Visible = false;
            profileBox.Visible = true;
            ShortcutLabel.Visible = true;
            ShortcutTooltip.Visible = true;

            // Unlike MakeProgramsAccessable, availability here depends only on the two profile
            // flags.
            InCorporateScenarioAvailable = coreGuiSeparation.OpcoProfileFeaturesAbc && coreGuiSeparation.UserProfileAbcHasCorporateAnchorPoint;
            InCorporateScenario = InCorporateScenarioAvailable && coreGuiSeparation.UserProfileAbcInCorporateScenario;
        }

        #region handle event triggers
        private void ActOnSelectionChanged()
        {
            //vpnclientbox
            VpnClient = !string.IsNullOrEmpty(vpnClientBox.Text) ? vpnClientBox.Text : string.Empty;
            VpnProfile = string.Empty;

            // Own client: the profile list is dropped, and OK depends on the path and name, as in
            // the program dialog.
            if (VpnClient == Strings.VpnOwnClient)
            {
                profileBox.Clear();
                profileBox.Visible = false;
                MakeProgramsAccessable(true);
                EnableAcceptButton = EnableAccept();
                return;
            }
            // Both None and a listed client clear any path entered for own client.
            ProgramLocation = string.Empty;
            if (VpnClient == Strings.StringNone)
            {
                profileBox.Clear();
                profileBox.Visible = false;
                MakeProgramsAccessable(false);
                // None needs no further input, so OK is enabled without calling EnableAccept.
                EnableAcceptButton = true;
                ProgramLabel = Strings.BtnTextVPN;
                ProgramTooltip = Strings.BtnToolTipVPN;
                return;
            }
            EnableAcceptButton = false;
            ShowForSupportedClient();
            if (shortcutModel == null) return;
            // The None and own-client cases returned earlier, so only an empty client name reaches
            // this check, and it leaves OK disabled.
            if (string.IsNullOrEmpty(VpnClient) || VpnClient == Strings.StringNone ||
                VpnClient == Strings.VpnOwnClient)
            {
                profileBox.Visible = false;
                return;
            }
            profileBox.Clear();
            EnableAcceptButton = EnableAccept();
            // The model works out the profiles for the selected client and exposes them through
            // SettingsList and SelectedVpn.
            shortcutModel.DetermineVpnSettings(vpnClientBox.Text);
            if (shortcutModel.SettingsList != null)
            {
                profileBox.AddList(shortcutModel.SettingsList);
                profileBox.Visible = true;
                // The model's selected profile is preselected and stored as VpnProfile.
                if (!string.IsNullOrEmpty(shortcutModel.SelectedVpn))
                {
                    profileBox.Text = shortcutModel.SelectedVpn;
                    VpnProfile = profileBox.Text;
                }
            }
            EnableAcceptButton = EnableAccept();

            // A listed client always uses the fixed VPN label and tooltip, replacing any user
            // text.
            ProgramLabel = Strings.BtnTextVPN;
            ProgramTooltip = Strings.BtnToolTipVPN;
        }

        #endregion

        /// <summary>
        /// Each flag starts true and is tested only while its control is visible, so hidden
        /// controls never block OK. For example, with a listed client chosen and an empty profile
        /// box, foundProfile is false and OK stays off. If an exception occurs, the flags computed
        /// so far are used.
        /// </summary>
        private bool EnableAccept()
        {
            var foundProfile = true;
            var foundInstance = true;
            var foundPath = true;
            var foundName = true;
            try
            {
                if (vpnClientBox.Visible)
                {
                    // None accepts at once, whatever the other controls hold.
                    if (!string.IsNullOrEmpty(vpnClientBox.Text) && vpnClientBox.Text == Strings.StringNone)
                    {
                        return true;
                    }
                    foundInstance = ((!string.IsNullOrEmpty(vpnClientBox.Text)) && (vpnClientBox.Text != Strings.StringNone));
                }
                if (profileBox.Visible)
                {
                    foundProfile = (!string.IsNullOrEmpty(profileBox.Text));
                }
                if (ShortcutLocation.Visible)
                {
                    foundPath = !string.IsNullOrEmpty(ShortcutLocation.Content);
                }
                if (ShortcutLabel.Visible)
                {
                    foundName = !string.IsNullOrEmpty(ShortcutLabel.Content);
                }
            }
            catch (Exception)
            {
            }
            // the client, profile and custom fields need to be filled out
            return (((foundInstance) && (foundProfile)) && (foundPath) && (foundName));
        }

        #region events

        /// <summary>
        /// Unlike the base handler, this sets only the path and leaves the label and tooltip
        /// unchanged.
        /// </summary>
        protected override void OnBrowseClick(object sender, EventArgs e)
        {
            var openFile = new OpenFileDialog();

            if ((openFile.ShowDialog() == DialogResult.OK) && openFile.CheckFileExists)
            {
                // shortcuts is empty by default, no need to check as the new field is empty
                if (ProgramLocation == openFile.FileName)
                {
                    // ignore
                    return;
                }
                ProgramLocation = openFile.FileName;
            }
        }

        private void OnHelpRequest(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                DisplayMessages.ShowHelp(this,coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect,HelpNavigator.Topic,QualaliaHelpTopics.ConfigureVpn);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnOkClick(object sender, EventArgs e)
        {
            VpnClient = !string.IsNullOrEmpty(vpnClientBox.Text) ? vpnClientBox.Text : string.Empty;
            // An empty client name disables OK and keeps the dialog open.
            if (string.IsNullOrEmpty(VpnClient))
            {
                btnOK.Enabled = false;
                return;
            }
            // None produces a disabled option with no profile and clears the corporate flag.
            bool enabled = VpnClient != Strings.StringNone;
            if (!enabled)
            {
                InCorporateScenario = false;
                VpnProfile = string.Empty;
            }
            else
            {
                // A profile is used only if its list is visible and has a selection.
                VpnProfile = ((!string.IsNullOrEmpty(profileBox.Text)) && profileBox.Visible) ? profileBox.Text : string.Empty;
            }
            VpnOption = new Option<int>(VpnProfile, 0, enabled);
            // The base handler sets Result to OK and closes the form.
            base.OnOkClick(sender, e);
        }

        /// <summary>
        /// Adds one subscription per handler. Calls must pair with DeregisterChangeEvents so that
        /// each handler stays attached exactly once.
        /// </summary>
        private void RegisterChangeEvents()
        {
            ShortcutLocation.Contentchanged += OnContentChanged;
            ShortcutLabel.Contentchanged += OnContentChanged;
            profileBox.SelectionChanged += OnContentChanged;
            vpnClientBox.SelectionChanged += OnSelectionChanged;
        }

        private void DeregisterChangeEvents()
        {
            vpnClientBox.SelectionChanged -= OnSelectionChanged;
            ShortcutLocation.Contentchanged -= OnContentChanged;
            ShortcutLabel.Contentchanged -= OnContentChanged;
            profileBox.SelectionChanged -= OnContentChanged;
        }

        /// <summary>
        /// The handlers are detached while ActOnSelectionChanged clears and refills controls, so
        /// the changes it makes do not re-enter these handlers.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (sender == null) return;
            DeregisterChangeEvents();
            ActOnSelectionChanged();
            RegisterChangeEvents();
        }

        /// <summary>
        /// Detaches the handlers while the OK state is set, then attaches them again.
        /// </summary>
        private void OnContentChanged(object sender, EventArgs e)
        {
            DeregisterChangeEvents();
            EnableAcceptButton = EnableAccept();
            RegisterChangeEvents();
        }
        #endregion

    }
}
