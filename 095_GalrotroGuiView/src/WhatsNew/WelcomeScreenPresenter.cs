/*
 * Shows a dialog over the main form that holds two pages, a what's-new page and a registration
 * page, and switches between them. ShowWelcomeScreen fetches the welcome, registration and GUI
 * models from ObjectFactory. It returns early when neither page is needed or no main form exists;
 * otherwise it sets up both pages and shows the dialog near the main form. Next on the what's-new
 * page leads to registration, Back on registration returns to it, and Close on either page saves
 * the show-at-startup choice and closes the dialog.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using QUALALIA.InstanceProvider.Impl;

namespace Galrotro.Gui.View.WhatsNew
{
    internal sealed class WelcomeScreenPresenter : IWelcomeScreenPresenter
    {
        /// <summary>
        /// These four fields come from the constructor; the welcome, registration and GUI models
        /// are fetched again on every ShowWelcomeScreen call.
        /// </summary>
        private IAbcModel abcModel;
        private IWelcomeScreenView view;
        private IWelcomeScreenModel welcomeScreenModel;
        private IRegistrationModel registrationModel;
        private IGuiModel guiModel;
        private INewFeaturesView newFeaturesView;
        private IRegistrationScreenView registrationView;
        /// <summary>
        /// Set once the page event handlers are attached, so later calls don't attach them a second
        /// time.
        /// </summary>
        private bool registrationHandlersAdded;
        private bool whatsNewHandlersAdded;

        public void ShowWelcomeScreen()
        {
            welcomeScreenModel =
                ObjectFactory.GetObject<IWelcomeScreenModel>();
            registrationModel =
                ObjectFactory.GetObject<IRegistrationModel>();

            // Enabled false with RegistrationRequired false means no page would be shown; if
            // either is true the dialog continues.
            if (!welcomeScreenModel.Enabled &&
                !registrationModel.RegistrationRequired)
            {
                return;
            }

            guiModel = ObjectFactory.GetObject<IGuiModel>();

            // The main form is both the owner of the dialog and the base for its position.
            if (guiModel.MainForm == null)
            {
                return;
            }
            
            InitializePresenter();
            // DesktopLocation returns a Point value, so Offset moves only this copy; a main form
            // at (100,200) gives (150,250), which is then passed with the view name to
            // GetLocationForScreen.
            var location = guiModel.MainForm.DesktopLocation;
            location.Offset(50,50);
            view.WindowsLocation = this.guiModel.GetLocationForScreen(view.Name,location);
            view.ShowView(guiModel.MainForm);
        }

        private void InitializePresenter()
        {
            view.AddUserControl(newFeaturesView);
            view.AddUserControl(registrationView);

            // Registration setup runs second and hides its page, showing it only when what's-new
            // is disabled, so with both enabled the what's-new page ends up visible.
            InitializeWelcomeScreen();
            InitializeRegistrationScreen();

            // Removing before adding keeps a single handler however often the dialog is shown.
            this.abcModel.AbcModeChanged -= OnAbcModeChanged;
            this.abcModel.AbcModeChanged += OnAbcModeChanged;
        }

        private void OnAbcModeChanged()
        {
            newFeaturesView.EnableAbcAssistant(abcModel.HasAbc);
        }

        private void InitializeWelcomeScreen()
        {
            newFeaturesView.UserControl.Visible = welcomeScreenModel.Enabled;
            if (welcomeScreenModel.Enabled == false) return;

            if (!whatsNewHandlersAdded)
            {
                whatsNewHandlersAdded = true;
                newFeaturesView.MoveNext +=
                    (sender, e) => ShowRegistrationScreen();
                newFeaturesView.Close +=
                    (sender, e) => CloseWelcomeScreen();
            }
            // Next is offered only when a registration page exists to move to.
            newFeaturesView.AllowMoveNext = registrationModel.RegistrationRequired;
            newFeaturesView.ShowAtStartup = welcomeScreenModel.ShowAtStartup;
            newFeaturesView.EnableAbcAssistant(abcModel.HasAbc);
            
            ShowWhatsNewScreen();
        }

        private void InitializeRegistrationScreen()
        {
            registrationView.UserControl.Visible = false;

            if (registrationModel.RegistrationRequired == false)
                return;

            // Back is offered only when a what's-new page exists to return to.
            registrationView.AllowMoveBack = welcomeScreenModel.Enabled;
            if (!registrationHandlersAdded)
            {
                registrationHandlersAdded = true;
                registrationView.MoveBack +=
                    (sender, e) => ShowWhatsNewScreen();
                registrationView.RegisterApplication +=
                    (sender, e) => registrationModel.BeginRegistration();
                registrationView.Close +=
                    (sender, e) => CloseWelcomeScreen();
            }

            if (!welcomeScreenModel.Enabled)
            {
                ShowRegistrationScreen();
            }
        }

        private void CloseWelcomeScreen()
        {
            // Saves the page's show-at-startup setting before closing.
            welcomeScreenModel.ShowAtStartup = newFeaturesView.ShowAtStartup;
            view.CloseView();
        }

        private void ShowWhatsNewScreen()
        {
            // Loads the page before changing visibility, so only one page is ever left visible.
            newFeaturesView.BrowsePage(welcomeScreenModel.WhatsNewUrl);
            registrationView.UserControl.Visible = false;
            newFeaturesView.UserControl.Visible = true;
        }

        private void ShowRegistrationScreen()
        {
            registrationView.BrowsePage(registrationModel.RegistrationPage);
            newFeaturesView.UserControl.Visible = false;
            registrationView.UserControl.Visible = true;
        }

        public WelcomeScreenPresenter(IAbcModel abcModel, INewFeaturesView newFeaturesView, IRegistrationScreenView registrationScreenView, IWelcomeScreenView welcomeScreenView)
        {
            this.abcModel = abcModel;
            this.newFeaturesView = newFeaturesView;
            this.registrationView = registrationScreenView;
            this.view = welcomeScreenView;
        }
    }
}
