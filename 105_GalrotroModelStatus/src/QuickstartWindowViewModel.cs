/*
 * Gathers what the quickstart window shows. This includes the child view models and messaging
 * model passed in by the caller, a toolbar view model built here, control-box buttons, and
 * branding text and images. The name and title come live from the core GUI separation object, and
 * the images come from branding or built-in resources. The button, name and image getters build or
 * fetch their value on every read rather than caching it.
 */
namespace Galrotro.Model.Status
{
    using System.Diagnostics;

    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using QUALALIA.InstanceProvider.Impl;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    class QuickstartWindowViewModel : IQuickstartWindowViewModel
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IBrandingLogicModel brandingLogicModel;
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// These four are set once in the constructor and kept for the object's lifetime.
        /// </summary>
        public IToolbarViewModel ToolbarViewModel { get; private set; }

        public IServiceStateViewModel ServiceStateViewModel { get; private set; }

        public IMoreApplicationsViewModel MoreApplicationsViewModel { get; private set; }

        public IMessagingModel MessagingModel { get; private set; }

        public IButtonViewModel HelpButtonViewModel
        {
            get
            {
                // The command is looked up by name in ObjectFactory on each read, and a new
                // ButtonViewModel is created each time, so two reads never return the same
                // instance.
                var viewHelpCommand = ObjectFactory.GetObject<ICommand>("ViewHelpCommand");
                var openHelpPage = new ButtonViewModel(string.Empty, Strings.ControlBoxHelpTooltip, viewHelpCommand);
                return openHelpPage;
            }
        }

        public IButtonViewModel CloseButtonViewModel
        {
            get
            {
                // Follows the help button's pattern, with the close command resolved by name.
                var closeCommand = ObjectFactory.GetObject<ICommand>("CloseCommand");
                var closeApplication = new ButtonViewModel(string.Empty, Strings.ControlBoxCloseTooltip, closeCommand);
                return closeApplication;
            }
        }

        public IButtonViewModel MinimizeButtonViewModel
        {
            get
            {
                // Unlike the help and close buttons, this one is created with a null command.
                var minimizeWindow = new ButtonViewModel(string.Empty, Strings.ControlBoxMinimizeTooltip, null);
                return minimizeWindow;
            }
        }

        public string Title
        {
            get
            {
                var applicationName = this.ApplicationName;
                // Same prefix rule as the browser window: a leading "Galrotro " (9 characters, any
                // case) is removed, so "GALROTRO Mobile" becomes "Mobile". The result is
                // recomputed from the current name on every read.
                if (applicationName.StartsWith("Galrotro ", System.StringComparison.OrdinalIgnoreCase))
                {
                    applicationName = applicationName.Remove(0, 9);
                }

                return applicationName;
            }
        }

        public string ApplicationName
        {
            get
            {
                // This is read from the core on every access, so Title follows any change to it.
                return this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            }
        }

        public System.Drawing.Icon ApplicationIcon
        {
            get
            {
                // This icon comes from built-in resources and does not depend on branding.
                return QuickstartImages.Quickstart;
            }
        }

        public System.Drawing.Image ApplicationLogo
        {
            get
            {
                // Falls back to the built-in logo when branding supplies no quickstart partner
                // logo.
                return this.brandingLogicModel.Branding.PartnerLogoForQuickStart ?? QuickstartImages.VF_logo;
            }
        }

        public System.Drawing.Image PartnerLogo
        {
            get
            {
                // There is no fallback here, so this returns whatever branding holds, including
                // null.
                return this.brandingLogicModel.Branding.DualBrandingLogoForQuickStart;
            }
        }

        internal QuickstartWindowViewModel(
            ICoreInstanceProvider coreInstanceProvider,
            IServiceStateViewModel serviceStateViewModel,
            IMoreApplicationsViewModel moreApplicationsViewModel,
            IMessagingModel messagingModel,
            IBrandingLogicModel brandingLogicModel,
            ISynchronizationLogicModel synchronization)
        {
            UserInterfaceLog.GetLogger().Log(TraceLevel.Info, "QuickstartWindowViewModel created");
            this.coreInstanceProvider = coreInstanceProvider;
            // This is resolved once here, and ApplicationName and Title read through it on each
            // access.
            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.ServiceStateViewModel = serviceStateViewModel;
            this.MoreApplicationsViewModel = moreApplicationsViewModel;
            this.MessagingModel = messagingModel;
            this.brandingLogicModel = brandingLogicModel;
            this.synchronization = synchronization;

            // This is built last, from the synchronization model and the provider stored just
            // above.
            this.ToolbarViewModel = new ToolbarViewModel(this.synchronization, this.coreInstanceProvider);
        }
    }
}
