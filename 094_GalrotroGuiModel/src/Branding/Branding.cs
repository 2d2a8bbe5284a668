/*
 * Holds the partner, quick-start and dual-branding logos and the device's own number, and reports
 * whether a refresh changed any of them. The constructor stores every value once. After that,
 * UpdateBranding runs one helper per field. Each helper compares the stored value with the new
 * one, replaces it only if they differ, and returns whether it did. The results are OR-combined,
 * so a single changed field makes the whole update report true.
 */
namespace Galrotro.Gui.Model.Branding
{
    using System.Diagnostics;
    using System.Drawing;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.LogEngine;

    internal sealed class Branding : IBranding
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiModel);

        private string ownNumber;

        public Image PartnerLogo { get; private set; }
        public Image PartnerLogoForQuickStart { get; private set; }
        public Image DualBrandingLogo { get; private set; }
        public Image DualBrandingLogoForQuickStart { get; private set; }

        public string OwnNumber
        {
            get
            {
                // When the stored number is null or empty, the getter returns the OwnNumberTitle
                // resource string instead of the number. Use HasOwnNumber to tell a real number
                // from that fallback.
                return this.HasOwnNumber ? this.ownNumber : Galrotro.Resources.Strings.OwnNumberTitle;
            }

            private set
            {
                this.ownNumber = value;
            }
        }

        public Image GalrotroLogo => Galrotro.Resources.Images.GalrotroBrandImage;

        public string OpCoName => Galrotro.DataAccessor.OpcoSettings.Profile.OpcoData.FullPartnerName;

        public Image SimLogo => Galrotro.Resources.Images.GalrotroSimImage32;

        public bool HasOwnNumber
        {
            get
            {
                return !string.IsNullOrEmpty(this.ownNumber);
            }
        }

        internal Branding(Image partnerLogo, Image partnerLogoForQuickStart, Image dualBrandingLogo, Image dualBrandingLogoForQuickStart, string ownNumber)
        {
            this.PartnerLogo = partnerLogo;
            this.PartnerLogoForQuickStart = partnerLogoForQuickStart;
            this.DualBrandingLogo = dualBrandingLogo;
            this.DualBrandingLogoForQuickStart = dualBrandingLogoForQuickStart;
            this.OwnNumber = ownNumber;
        }

        internal bool UpdateBranding(Image partnerLogo, Image partnerLogoForQuickStart, Image dualBrandingLogo, Image dualBrandingLogoForQuickStart, string newOwnNumber)
        {
            // The non-short-circuit |= runs every helper even after one has returned true. For
            // example, if both the partner logo and the number differ, both are stored and the
            // method returns true once.
            var update = this.UpdatePartnerLogo(partnerLogo);
            update |= this.UpdatePartnerLogoForQuickStart(partnerLogoForQuickStart);
            update |= this.UpdateDualBrandingLogo(dualBrandingLogo);
            update |= this.UpdateDualBrandingLogoForQuickStart(dualBrandingLogoForQuickStart);
            update |= this.UpdateOwnNumber(newOwnNumber);
            return update;
        }

        private bool UpdatePartnerLogo(Image partnerLogo)
        {
            // Image comparison here is by reference, so a distinct but identical-looking Image
            // still counts as a change.
            if (this.PartnerLogo == partnerLogo) return false;
            this.PartnerLogo = partnerLogo;
            return true;
        }

        private bool UpdatePartnerLogoForQuickStart(Image partnerLogoForQuickStart)
        {
            if (this.PartnerLogoForQuickStart == partnerLogoForQuickStart) return false;
            this.PartnerLogoForQuickStart = partnerLogoForQuickStart;
            return true;
        }

        private bool UpdateDualBrandingLogo(Image dualBrandingLogo)
        {
            if (this.DualBrandingLogo == dualBrandingLogo) return false;
            this.DualBrandingLogo = dualBrandingLogo;
            return true;
        }

        private bool UpdateDualBrandingLogoForQuickStart(Image dualBrandingLogoForQuickStart)
        {
            if (this.DualBrandingLogoForQuickStart == dualBrandingLogoForQuickStart) return false;
            this.DualBrandingLogoForQuickStart = dualBrandingLogoForQuickStart;
            return true;
        }

        private bool UpdateOwnNumber(string newOwnNumber)
        {
            // String == compares by value, but null and "" differ. Going from null to "" therefore
            // logs and reports a change, although OwnNumber shows the title text both times.
            if (this.ownNumber == newOwnNumber) return false;
            logger.Log(TraceLevel.Info, "UpdateOwnNumber: \"{0}\"", newOwnNumber);
            this.OwnNumber = newOwnNumber;
            return true;
        }
    }
}
