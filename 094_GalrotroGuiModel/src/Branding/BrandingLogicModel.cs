namespace Galrotro.Gui.Model.Branding
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.LogEngine;
    using Galrotro.Resources;

    /// <summary>
    /// Keeps a Branding object in step with core branding data and the own number, and forwards
    /// changes to the branding model on the synchronization context.
    /// </summary>
    internal class BrandingLogicModel : IBrandingLogicModel
    {
        /// <summary>
        /// The Logger
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// The branding model.
        /// </summary>
        private readonly IBrandingModel brandingModel;

        /// <summary>
        /// The secondary windows.
        /// </summary>
        private readonly ISecondaryWindowsModel secondaryWindows;

        /// <summary>
        /// The common dialogs.
        /// </summary>
        private readonly ICommonDialogsModel commonDialogs;

        /// <summary>
        /// The user dialogs.
        /// </summary>
        private readonly IUserDialogsModel userDialogs;

        /// <summary>
        /// The synchronization.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// The core GUI separation.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// The mobile core.
        /// </summary>
        private readonly IL2MobileCore mobileCore;

        /// <summary>
        /// The branding.
        /// </summary>
        private Branding branding;

        /// <summary>
        /// Occurs when conditions to display branding are met.
        /// </summary>
        public event Action UpdateItems;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BrandingLogicModel"/> class. 
        /// </summary>
        /// <param name="brandingModel">
        /// The branding model.
        /// </param>
        /// <param name="secondaryWindows">
        /// The secondary Windows.
        /// </param>
        /// <param name="commonDialogs">
        /// The common Dialogs.
        /// </param>
        /// <param name="userDialogs">
        /// The user Dialogs.
        /// </param>
        /// <param name="synchronization">
        /// The synchronization.
        /// </param>
        /// <param name="coreInstanceProvider">
        /// The core instance provider.
        /// </param>
        internal BrandingLogicModel(IBrandingModel brandingModel, ISecondaryWindowsModel secondaryWindows, ICommonDialogsModel commonDialogs, IUserDialogsModel userDialogs, ISynchronizationLogicModel synchronization, ICoreInstanceProvider coreInstanceProvider)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiModel);
            this.brandingModel = brandingModel;
            this.secondaryWindows = secondaryWindows;
            this.commonDialogs = commonDialogs;
            this.userDialogs = userDialogs;
            this.synchronization = synchronization;
            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.coreGuiSeparation.DevicesAreUpdatedInServiceManager += this.OnDevicesAreUpdatedInServiceManager;

            this.mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            this.mobileCore.UserProfileSimsPropertyChanged += this.Sims_PropertyChanged;

            // Runs last because SetBranding uses coreGuiSeparation and mobileCore; it creates the
            // first Branding and always posts one display.
            this.SetBranding();
        }
        #endregion

        /// <summary>
        /// Gets the branding.
        /// </summary>
        public IBranding Branding
        {
            get
            {
                return this.branding;
            }
        }

        /// <summary>
        /// Displays the own number help.
        /// </summary>
        public void DisplayOwnNumberHelp()
        {
            // Help is offered only while no own number is known.
            if (this.branding.HasOwnNumber)
                return;

            // The owner form is captured now, on the calling thread, so the posted delegate uses
            // the same form.
            Form owner = this.userDialogs.MainForm;
            var appropriateFilename = this.coreGuiSeparation.GuiElementsOwnNumberHelpFileName;
            // A configured help file takes priority; otherwise the standard own-number help topic
            // is shown.
            if (!string.IsNullOrEmpty(appropriateFilename))
            {
                this.synchronization.Post(
                    _ =>
                    {
                        try
                        {
                            this.secondaryWindows.DisplayHelpSupport(owner, false, appropriateFilename,
                                Strings.OwnNumberTitle, false);
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(TraceLevel.Error, ex);
                        }
                    });
            }
            else
            {
                this.synchronization.Post(
                    _ =>
                    {
                        try
                        {
                            this.commonDialogs.DisplayOwnNumberHelp(owner,
                                this.coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect,
                                QualaliaHelpTopics.OwnNumber);
                        }
                        catch (Exception ex)
                        {
                            this.logger.Log(TraceLevel.Error, ex);
                        }
                    });
            }
        }

        /// <summary>
        /// Called when devices are updated in service manager.
        /// </summary>
        private void OnDevicesAreUpdatedInServiceManager()
        {
            try
            {
                this.SetBranding();
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Listens to the PropertyChanged event of the UserProfile.Sims object
        /// we monitor: the Current.IsVerified property, we need to investigate if any change is needed and to modify the ownNumber string.
        /// </summary>
        /// <param name="notUsed">
        /// not used
        /// </param>
        /// <param name="args">
        /// The argument.
        /// </param>
        private void Sims_PropertyChanged(object notUsed, PropertyChangedEventArgs args)
        {
            try
            {
                if (string.IsNullOrEmpty(args?.PropertyName))
                {
                    return;
                }

                // Only these two profile properties can change the own number, so any other
                // property is ignored.
                if (args.PropertyName != "OwnNumber" && args.PropertyName != "CurrentIsVerified")
                {
                    return;
                }

                this.SetBranding();
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Client branding to be determined
        ///     - Partner logo
        ///     - Partner logo for quickstart
        ///     - Dual branding logo
        ///     - Own number
        /// </summary>
        private void SetBranding()
        {
            try
            {
                Image partnerLogo, partnerLogoForQuickStart, dualBrandingLogo, dualBrandingLogoForQuickStart;
                this.coreGuiSeparation.GetBrandingInfo(out partnerLogo, out partnerLogoForQuickStart, out dualBrandingLogo, out dualBrandingLogoForQuickStart);

                var ownNumber = this.mobileCore.GetOwnNumber();
                this.logger.Log(TraceLevel.Verbose, "OwnNumber: {0}", ownNumber);

                // Stays true on first creation, so the initial branding is always pushed to the
                // model.
                var updated = true;

                // Without a dual-branding logo the product brand image is used, which means
                // DualBrandingLogo is never null.
                if (dualBrandingLogo == null)
                {
                    dualBrandingLogo = Images.GalrotroBrandImage;
                }

                if (this.branding == null)
                {
                    this.branding = new Branding(partnerLogo, partnerLogoForQuickStart, dualBrandingLogo, dualBrandingLogoForQuickStart, ownNumber);
                }
                else
                {
                    updated = this.branding.UpdateBranding(partnerLogo, partnerLogoForQuickStart, dualBrandingLogo, dualBrandingLogoForQuickStart, ownNumber);
                }

                if (updated)
                {
                    this.UpdateBrandingModelAndSendEvent();
                }
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Updates the branding model and sends event.
        /// </summary>
        private void UpdateBrandingModelAndSendEvent()
        {
            // The trailing false is passed to this overload of Post; the update itself runs later
            // on the synchronization context.
            this.synchronization.Post(
                _ =>
                    {
                        try
                        {
                            this.UpdateBrandingModelAndSendEventInGuiThread();
                        }
                        catch (Exception e)
                        {
                            this.logger.Log(TraceLevel.Error, e);
                        }
                    },
                false);
        }

        /// <summary>
        /// Updates the branding model and sends event in the GUI thread.
        /// </summary>
        private void UpdateBrandingModelAndSendEventInGuiThread()
        {
            // The model is updated first, so handlers of UpdateItems read the new branding.
            this.brandingModel.DisplayBranding(this.branding);
            var handler = this.UpdateItems;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
