/*
 * Opens a shortcut settings dialog and copies the values the user confirmed into its own
 * properties, where the caller reads them. When adding a program, ShowDialogAddProgram opens a
 * fresh program dialog. When editing, ShowDialog chooses the VPN dialog or the program dialog from
 * the program's type. Both edit paths end in SetSettingsValues and leave the properties unchanged
 * when the user cancels.
 */
namespace Galrotro.Gui.View.Shortcut
{
    using System.Diagnostics.CodeAnalysis;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// 	Presenter for program settings dialog (add program)
    /// </summary>
    internal class SettingsDialogPresenter
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Stays null when the one-argument constructor is used, so ShowDialog and its helpers need
        /// the two-argument constructor.
        /// </summary>
        private readonly IProgram program;

        /// <summary>
        /// Chains to the other constructor so coreGuiSeparation is set before program.
        /// </summary>
        internal SettingsDialogPresenter(IL2CoreGuiSeparation coreGuiSeparation, IProgram program) : this(coreGuiSeparation)
        {
            this.program = program;
        }

        internal SettingsDialogPresenter(IL2CoreGuiSeparation coreGuiSeparation)
        {
            this.coreGuiSeparation = coreGuiSeparation;
        }

        #region General properties

        internal string ProgramPath { get; set; }

        internal IntegrationOptions Options { get; set; }

        internal string Parameters { get; set; }

        internal string Label { get; set; }

        internal string Tooltip { get; set; }

        #endregion

        #region Add a program to Favorites

        /// <summary>
        /// Prepares fresh data for adding a program shortcut and opens the add program shortcut dialog.
        /// </summary>
        /// <returns>True if user clicked ok, false otherwise.</returns>
        internal bool ShowDialogAddProgram()
        {
            // Clears values from an earlier call; ProgramPath is not reset, so after a cancel it
            // keeps its previous value.
            this.Options = IntegrationOptions.None;
            Parameters = string.Empty;
            Label = string.Empty;
            Tooltip = string.Empty;
            bool retVal;

            using (var view = new ShortcutSettingsProgram(coreGuiSeparation))
            {
                retVal = view.ShowView();

                // Values are copied only when the user confirms; on cancel the cleared defaults
                // remain.
                if (retVal)
                {
                    ProgramPath = view.ProgramLocation;
                    Label = view.ProgramLabel;
                    this.Options = view.Options;
                    Parameters = view.ProgramParameters;
                    Tooltip = view.ProgramTooltip;
                }
            }

            return retVal;
        }

        #endregion

        #region Shortcut Settings for Programs

        /// <summary>Opens the configuration dialog for the selected favourite item.</summary>
        internal bool ShowDialog(IVpnSettingsModel model)
        {
            // Any type other than these two returns false without opening a dialog.
            switch (program.ProgramType)
            {
                case L0ApplicationType.ExternalVpnProgram:
                    return this.ShowVpnSettings(model);
                case L0ApplicationType.FavProgram:
                    return this.ShowUserSettings();
                default:
                    return false;
            }
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:DisposeObjectsBeforeLosingScope", 
            Justification = "Scope security concept. Removed temporary: Method still can request some literals to create a new instances of objects")]
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Instance provider is not the owner of these instances; its the 'using'")] 
        private bool ShowVpnSettings(IVpnSettingsModel model)
        {
            bool retVal = false;
            // Captures the model's client before the dialog opens; an empty result becomes
            // StringNone below so it can be compared with the client the view returns.
            string vpnClient = model.DetermineCurrentVpnClient(Resources.Strings.VpnOwnClient);

            using (var view = new ShortcutSettingsVpn(this.coreGuiSeparation, this.program, model))
            {
                vpnClient = string.IsNullOrEmpty(vpnClient) ? Resources.Strings.StringNone : vpnClient;

                // A null profile becomes empty so that an unchanged empty profile in the view does
                // not count as a change.
                string vpnProfile = string.IsNullOrEmpty(model.SelectedVpn) ? string.Empty : model.SelectedVpn;

                // The view starts with the program's name as its client, while the change check
                // below compares against the model's client captured above.
                view.VpnClient = this.program.Name;

                retVal = view.ShowView();

                if (retVal)
                {
                    // True if either the client or the profile differs from its captured value;
                    // for example, model profile null and view profile empty gives no profile
                    // change.
                    bool vpnSettingsChanged = (vpnClient != view.VpnClient) || (vpnProfile != view.VpnProfile);

                    this.SetSettingsValues(view, view.Options);
                    // Renames the program to the label just copied from the view.
                    this.program.Name = this.Label;

                    model.IncorporateScenario = view.InCorporateScenario;

                    var telephoneCell = model as IProgramModel;

                    // The VPN choice is forwarded only when the model also implements
                    // IProgramModel; otherwise the settings and scenario flag are still applied.
                    if (telephoneCell != null)
                    {
                        telephoneCell.SetVpnOption(view.VpnClient, this.program, view.VpnOption, view.VpnProfile, vpnSettingsChanged);
                    }
                }
            }

            return retVal;
        }

        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:DisposeObjectsBeforeLosingScope", 
            Justification = "Scope security concept. Removed temporary: Method still can request some literals to create a new instances of objects")]
        private bool ShowUserSettings()
        {
            var retVal = false;

            using (var view = new ShortcutSettingsProgram(coreGuiSeparation, program))
            {
                retVal = view.ShowView();

                if (retVal)
                {
                    this.SetSettingsValues(view, view.Options);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Both callers pass view.Options; the label, path, parameters and tooltip come from the
        /// view itself.
        /// </summary>
        private void SetSettingsValues(ShortcutSettingsBase view, IntegrationOptions options)
        {
            this.ProgramPath = view.ProgramLocation;
            this.Parameters = view.ProgramParameters;
            this.Label = view.ProgramLabel;
            this.Tooltip = view.ProgramTooltip;
            this.Options = options;
        }

        #endregion
    }
}
