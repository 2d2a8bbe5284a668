/*
 * Runs a two-page welcome dialog: a what's-new page and a registration page, both hosted as user
 * controls in one welcome window. ShowWelcomeScreen fetches the welcome, registration and GUI
 * models from the object factory on every call. It stops when there is nothing to show or no main
 * form; otherwise it wires both pages and opens the window next to the main form. Next, Back and
 * Close clicks come back as lambdas that switch which page is visible. Either Close path saves the
 * show-at-startup choice to the welcome model before closing.
 */
namespace Galrotro.View.WhatsNew
{
    using System;
    using System.Drawing;
    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.Presenter;
    using Galrotro.Contracts.View;
    using QUALALIA.InstanceProvider.Impl;

    internal sealed class Presenter : IWelcomeScreenPresenter
    {
        private IAbcModel abcModel;
        private IWelcomeScreenView view;
        private IWelcomeScreenModel welcomeScreenModel;
        private IRegistrationModel registrationModel;
        private IGuiModel guiModel;
        private INewFeaturesView newFeaturesView;
        private IRegistrationScreenView registrationView;
        /// <summary>
        /// Set once the view's lambdas are attached. Anonymous handlers cannot be removed later, so
        /// these flags stop repeated ShowWelcomeScreen calls from adding a second set, which would
        /// run each click action twice.
        /// </summary>
        private bool whatsNewHandlersAdded;
        private bool registrationHandlersAdded;

        public Presenter(
            IAbcModel abcModel,
            INewFeaturesView newFeaturesView,
            IRegistrationScreenView registrationScreenView,
            IWelcomeScreenView welcomeScreenView)
        {
            this.abcModel = abcModel;
            this.newFeaturesView = newFeaturesView;
            this.registrationView = registrationScreenView;
            this.view = welcomeScreenView;
        }

        public void ShowWelcomeScreen()
        {
            this.welcomeScreenModel = ObjectFactory.GetObject<IWelcomeScreenModel>();
            this.registrationModel = ObjectFactory.GetObject<IRegistrationModel>();

            // The dialog opens if either page has work to do: what's new is enabled, registration
            // is required, or both.
            if (!this.welcomeScreenModel.Enabled && !this.registrationModel.RegistrationRequired)
            {
                return;
            }

            this.guiModel = ObjectFactory.GetObject<IGuiModel>();
            if (guiModel.MainForm == null)
            {
                return;
            }

            this.InitializePresenter();

            // The candidate position is the main form's desktop location moved 50 pixels right and
            // 50 down; for example, a form at (100, 200) gives (150, 250). It is passed with the
            // view name to GetLocationForScreen, and that result is used.
            Point centerLocation = guiModel.MainForm.DesktopLocation;
            centerLocation.Offset(50, 50);

            this.view.WindowsLocation = this.guiModel.GetLocationForScreen(this.view.Name, centerLocation);
            this.view.ShowView(this.guiModel.MainForm);
        }

        private void InitializePresenter()
        {
            this.view.AddUserControl(this.newFeaturesView);
            this.view.AddUserControl(this.registrationView);

            this.InitializeWelcomeScreen();
            this.InitializeRegistrationScreen();

            // Removing before adding keeps exactly one subscription, however many times the dialog
            // is opened.
            this.abcModel.AbcModeChanged -= this.OnAbcModeChanged;
            this.abcModel.AbcModeChanged += this.OnAbcModeChanged;
        }

        private void OnAbcModeChanged(object sender, EventArgs e)
        {
            this.newFeaturesView.EnableAbcAssistant(this.abcModel.HasAbc);
        }

        private void InitializeWelcomeScreen()
        {
            // The page's visibility follows the enabled flag before anything else, so a disabled
            // what's-new page stays hidden and unconfigured.
            this.newFeaturesView.UserControl.Visible = this.welcomeScreenModel.Enabled;
            if (!this.welcomeScreenModel.Enabled)
            {
                return;
            }

            if (!this.whatsNewHandlersAdded)
            {
                this.whatsNewHandlersAdded = true;
                this.newFeaturesView.MoveNext += (sender, e) => this.ShowRegistrationScreen();
                this.newFeaturesView.Close += (sender, e) => this.CloseWelcomeScreen();
            }
            this.newFeaturesView.AllowMoveNext = this.registrationModel.RegistrationRequired; // Do not show the Next button unless registration is required.
            this.newFeaturesView.ShowAtStartup = this.welcomeScreenModel.ShowAtStartup;
            this.newFeaturesView.EnableAbcAssistant(this.abcModel.HasAbc);

            this.ShowWhatsNewScreen();
        }

        private void InitializeRegistrationScreen()
        {
            this.registrationView.UserControl.Visible = false; // Do not show the Registration screen yet.
            if (!this.registrationModel.RegistrationRequired)
            {
                return;
            }

            this.registrationView.AllowMoveBack = this.welcomeScreenModel.Enabled; // Do not show the Back button unless required
            if (!this.registrationHandlersAdded)
            {
                this.registrationHandlersAdded = true;
                this.registrationView.MoveBack += (sender, e) => this.ShowWhatsNewScreen();
                this.registrationView.RegisterApplication += (sender, e) => this.registrationModel.BeginRegistration();
                this.registrationView.Close += (sender, e) => this.CloseWelcomeScreen();
            }
            // When the what's-new page is disabled, registration is the only page, so it is shown
            // at once and has no Back button; otherwise it waits until Next is clicked.
            if (!this.welcomeScreenModel.Enabled)
            {
                this.ShowRegistrationScreen();
            }
        }

        private void CloseWelcomeScreen()
        {
            this.welcomeScreenModel.ShowAtStartup = this.newFeaturesView.ShowAtStartup;
            this.view.CloseView();
        }

        private void ShowWhatsNewScreen()
        {
            this.newFeaturesView.BrowsePage(this.welcomeScreenModel.WhatsNewUrl);
            this.registrationView.UserControl.Visible = false;
            this.newFeaturesView.UserControl.Visible = true;
        }

        private void ShowRegistrationScreen()
        {
            this.registrationView.BrowsePage(this.registrationModel.RegistrationPage);
            this.newFeaturesView.UserControl.Visible = false;
            this.registrationView.UserControl.Visible = true;
        }
    }
}
