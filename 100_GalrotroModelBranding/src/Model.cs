/*
 * Builds a Branding from operator settings, GUI resources and, when SIM details are shown, the
 * current SIM's formatted own number. It then notifies listeners through UpdateItems, posted to
 * SyncContext, when anything changed. The constructor subscribes to SIM property changes and
 * builds the first branding. Later rebuilds come from SetBrandingElements or from a SIM change to
 * the own number or verification state. Because ShowSimDetails returns false, the SIM handler
 * returns at once and the own number passed on stays empty.
 */
namespace Galrotro.Model.Branding
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.Contracts.Adapter;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Resources;

    public class Model : IBrandingModel, IBrandingAdapter
    {
        /// <summary>
        /// Required; the constructor rejects null. ShowOwnNumberHelp uses it to show the HTML help
        /// and to supply the owner form.
        /// </summary>
        private readonly IUserDialogsAdapter userDialogsAdapter;

        public IBranding Branding { get; private set; }

        public event EventHandler UpdateItems;

        /// <summary>
        /// Must be assigned before a rebuild happens while UpdateItems has subscribers. Otherwise
        /// the Post call throws, and SetBranding's catch only traces the error.
        /// </summary>
        public SynchronizationContext SyncContext { private get; set; }

        public bool ShowSimDetails
        {
            get
            {
                return false;
            }
        }

        public Model(IUserDialogsAdapter userDialogsAdapter)
        {
            if (userDialogsAdapter == null)
            {
                throw new ArgumentNullException("userDialogsAdapter");
            }

            this.userDialogsAdapter = userDialogsAdapter;

            MisaliaSettings.Profile.Sims.PropertyChanged += this.Sims_PropertyChanged;

            // No UpdateItems subscriber can exist yet, so this first build posts nothing.
            this.SetBranding();
        }

        public void SetBrandingElements()
        {
            this.SetBranding();
        }

        public void ShowOwnNumberHelp()
        {
            var helpFile = GuiElements.OwnNumberHelpFileName;

            // A configured HTML help file takes precedence; otherwise the own-number topic of the
            // compiled help file is opened.
            if (!String.IsNullOrEmpty(helpFile))
            {
                this.userDialogsAdapter.ShowHtmlFile(helpFile, Strings.OwnNumberTitle, false);
            }
            else
            {
                DisplayMessages.ShowOwnNumberHelp(
                  this.userDialogsAdapter.MainForm,
                  EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                  HelpNavigator.Topic,
                  QualaliaHelpTopics.OwnNumber);
            }
        }

        private void Sims_PropertyChanged(object notUsed, PropertyChangedEventArgs e)
        {
            try
            {
                // Exceptions are swallowed below so that a failed rebuild never propagates into
                // whatever raised the property change.
                if ((this.ShowSimDetails == false) || (e == null) || String.IsNullOrEmpty(e.PropertyName))
                {
                    return;
                }

                // Only these two properties feed GetOwnNumber, so other SIM changes cannot alter
                // the branding.
                if ((e.PropertyName != "OwnNumber") && (e.PropertyName != "CurrentIsVerified"))
                {
                    return;
                }

                this.SetBranding();
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        private void SetBranding()
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    // Stays empty unless SIM details are shown; Branding then reports no number
                    // and returns the title text.
                    string ownNumber = string.Empty;
                    OpcoEntry opcoData = OpcoSettings.Profile.OpcoData;
                    string opCoName = opcoData.FullPartnerName;

                    if (this.ShowSimDetails)
                    {
                        ownNumber = this.GetOwnNumber(myTracer, opcoData);
                        myTracer.WriteTraceLine("ownNumber: " + ownNumber);
                    }

                    // Starts true so that the first construction counts as a change and is
                    // announced.
                    bool updated = true;

                    System.Drawing.Image partnerLogo = GuiElements.BrandingBanner;
                    System.Drawing.Image partnerLogoForQuickStart = GuiElements.BrandingBannerForQuickStart;
                    System.Drawing.Image dualBrandingLogo = GuiElements.DualBrandingBanner;
                    System.Drawing.Image dualBrandingLogoForQuickStart = GuiElements.DualBrandingBannerForQuickStart;

                    if (this.Branding == null)
                    {
                        this.Branding = new Branding(
                          partnerLogo,
                          partnerLogoForQuickStart,
                          Images.GalrotroBrandImage,
                          dualBrandingLogo,
                          dualBrandingLogoForQuickStart,
                          Images.GalrotroSimImage32,
                          ownNumber,
                          opCoName);
                    }
                    else
                    {
                        // The cast holds because Branding has a private setter and is only
                        // assigned by the constructor call above.
                        updated = ((Branding)this.Branding).UpdateBranding(
                          partnerLogo,
                          partnerLogoForQuickStart,
                          Images.GalrotroBrandImage,
                          dualBrandingLogo,
                          dualBrandingLogoForQuickStart,
                          Images.GalrotroSimImage32,
                          ownNumber,
                          opCoName);
                    }

                    // Take copy of the UpdateItems, so it is really referenced by the current thread
                    // and then verify it not to be null before invoking it.
                    var updateItems = this.UpdateItems;
                    if (updated && (updateItems != null))
                    {
                        // Post queues the handler asynchronously on the context's thread, with
                        // this model as the sender. The copied delegate is used, so later
                        // unsubscribes do not affect this call.
                        this.SyncContext.Post(sopc => updateItems(this, EventArgs.Empty), null);
                    }
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                }
            }
        }

        private string GetOwnNumber(Tracer myTracer, OpcoEntry opcoData)
        {
            string ownNumber = string.Empty;
            
            SimCard simCard = MisaliaSettings.Profile.Sims.Current;

            // Only a SIM whose home operator matches the configured PLMN supplies a number;
            // otherwise the result stays empty.
            if ((simCard != null) && (simCard.HomeOpId == opcoData.PLMN))
            {
                if (String.IsNullOrEmpty(simCard.OwnNumber))
                {
                    // Blocks the calling thread for one second when the number is still missing;
                    // OwnNumber is read again afterwards, so a value filled in meanwhile is picked
                    // up.
                    System.Threading.Thread.Sleep(1000);
                }

                myTracer.WriteTraceLine("OwnNumber SIM: " + simCard.OwnNumber);
                // The number is shown only for a verified SIM. DisplayLocalNumber chooses national
                // or international formatting, each derived with the operator's SMSC phone and
                // trunk prefixes.
                if (MisaliaSettings.Profile.Sims.CurrentIsVerified && !String.IsNullOrEmpty(simCard.OwnNumber))
                {
                    ownNumber = opcoData.DisplayLocalNumber ? 
                        Tools.GetNationalPhoneNumber(simCard.OwnNumber, opcoData.SmscPhonePrefix, opcoData.SmscTrunkPrefix) 
                        : Tools.GetInternationalPhoneNumber(simCard.OwnNumber, opcoData.SmscPhonePrefix, opcoData.SmscTrunkPrefix);
                }
            }

            return ownNumber;
        }
    }
}
