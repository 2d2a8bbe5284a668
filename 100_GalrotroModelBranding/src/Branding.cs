/*
 * Holds the images, own phone number and operator name that make up the branding, exposed as
 * properties that only this class can set. The constructor fills every value, and UpdateBranding
 * later replaces them through one private helper per value. UpdateBranding reports whether any
 * value actually differed, so a caller can skip refreshing when nothing changed. Images are
 * compared by reference and strings by value.
 */
namespace Galrotro.Model.Branding
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using Galrotro.LogEngine;
    using Galrotro.Contracts.Model;
    using Galrotro.Resources;

    using static Galrotro.LogEngine.KnownLoggerType;

    internal sealed class Branding : IBranding
    {
        /// <summary>
        /// Shared by all instances; in this class only UpdateOwnNumber writes to it.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(ModelBranding);

        /// <summary>
        /// Raw stored number, possibly null or empty. HasOwnNumber and UpdateOwnNumber read this
        /// field rather than the property, because the property substitutes a title when no number
        /// is stored.
        /// </summary>
        private string ownNumber;

        public Image PartnerLogo { get; private set; }

        public Image PartnerLogoForQuickStart { get; private set; }

        public Image GalrotroLogo { get; private set; }

        public Image DualBrandingLogo { get; private set; }

        public Image DualBrandingLogoForQuickStart { get; private set; }

        public Image SimLogo { get; private set; }

        public string OwnNumber
        {
            get
            {
                // With no number stored, the getter returns the localized title text instead, so a
                // non-empty result does not mean a number exists; check HasOwnNumber for that.
                if (this.HasOwnNumber == false)
                {
                    return Strings.OwnNumberTitle;
                }

                return this.ownNumber;
            }

            private set
            {
                this.ownNumber = value;
            }
        }

        public string OpCoName { get; private set; }

        public bool HasOwnNumber
        {
            // True only for a non-null, non-empty stored number.
            get { return String.IsNullOrEmpty(this.ownNumber) == false; }
        }

        public Branding(
          Image partnerLogo,
          Image partnerLogoForQuickStart,
          Image galrotroLogo,
          Image dualBrandingLogo,
          Image dualBrandingLogoForQuickStart,
          Image simLogo,
          string ownNumber,
          string opCoName)
        {
            this.PartnerLogo = partnerLogo;
            this.PartnerLogoForQuickStart = partnerLogoForQuickStart;
            this.GalrotroLogo = galrotroLogo;
            this.DualBrandingLogo = dualBrandingLogo;
            this.DualBrandingLogoForQuickStart = dualBrandingLogoForQuickStart;
            this.SimLogo = simLogo;
            this.OwnNumber = ownNumber;
            this.OpCoName = opCoName;
        }

        public bool UpdateBranding(
          Image partnerLogo,
          Image partnerLogoForQuickStart,
          Image galrotroLogo,
          Image dualBrandingLogo,
          Image dualBrandingLogoForQuickStart,
          Image simLogo,
          string newOwnNumber,
          string opCoName)
        {
            // The non-short-circuiting |= runs every helper even after one has returned true. For
            // example, if both the partner logo and the operator name differ, both are assigned
            // and the result is true; switching to || would leave the later values unassigned.
            var result = this.UpdatePartnerLogo(partnerLogo);
            result |= this.UpdatePartnerLogoForQuickStart(partnerLogoForQuickStart);
            result |= this.UpdateGalrotroLogo(galrotroLogo);
            result |= this.UpdateDualBrandingLogo(dualBrandingLogo);
            result |= this.UpdateDualBrandingLogoForQuickStart(dualBrandingLogoForQuickStart);
            result |= this.UpdateSimLogo(simLogo);
            result |= this.UpdateOwnNumber(newOwnNumber);
            result |= this.UpdateOpCoName(opCoName);
            return result;
        }

        private bool UpdatePartnerLogo(Image partnerLogo)
        {
            // Image does not overload ==, so this is a reference check: a different Image object
            // with identical pixels still counts as a change.
            if (this.PartnerLogo == partnerLogo)
            {
                return false;
            }

            this.PartnerLogo = partnerLogo;
            return true;
        }

        private bool UpdatePartnerLogoForQuickStart(Image partnerLogoForQuickStart)
        {
            if (this.PartnerLogoForQuickStart == partnerLogoForQuickStart)
            {
                return false;
            }

            this.PartnerLogoForQuickStart = partnerLogoForQuickStart;
            return true;
        }

        private bool UpdateGalrotroLogo(Image galrotroLogo)
        {
            if (this.GalrotroLogo == galrotroLogo)
            {
                return false;
            }

            this.GalrotroLogo = galrotroLogo;
            return true;
        }

        private bool UpdateDualBrandingLogo(Image dualBrandingLogo)
        {
            if (this.DualBrandingLogo == dualBrandingLogo)
            {
                return false;
            }

            this.DualBrandingLogo = dualBrandingLogo;
            return true;
        }

        private bool UpdateDualBrandingLogoForQuickStart(Image dualBrandingLogoForQuickStart)
        {
            if (this.DualBrandingLogoForQuickStart == dualBrandingLogoForQuickStart)
            {
                return false;
            }

            this.DualBrandingLogoForQuickStart = dualBrandingLogoForQuickStart;
            return true;
        }

        private bool UpdateSimLogo(Image simLogo)
        {
            if (this.SimLogo == simLogo)
            {
                return false;
            }

            this.SimLogo = simLogo;
            return true;
        }

        private bool UpdateOwnNumber(string newOwnNumber)
        {
            // Compares the raw field, so going from null to an empty string counts as a change and
            // is logged, even though HasOwnNumber stays false in both cases.
            if (this.ownNumber == newOwnNumber)
            {
                return false;
            }

            // Logged before assignment, and only when the value really changes.
            logger.Log(TraceLevel.Info, "UpdateOwnNumber: \"{0}\"", newOwnNumber);
            this.OwnNumber = newOwnNumber;
            return true;
        }

        private bool UpdateOpCoName(string opCoName)
        {
            // String equality by value, so an equal name held in a different string instance is
            // not a change.
            if (this.OpCoName == opCoName)
            {
                return false;
            }

            this.OpCoName = opCoName;
            return true;
        }
    }
}
