using System.Drawing;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The branding images and the own number shown in the interface.
    /// </summary>
    public interface IBranding
    {
        /// <summary>
        /// Gets the Logo of the software manufacturer.
        /// </summary>
        Image PartnerLogo { get; }

        /// <summary>
        /// Gets the Logo of the software manufacturer.
        /// </summary>
        Image PartnerLogoForQuickStart { get; }

        /// <summary>
        /// Gets the second Logo of the software manufacturer
        /// </summary>
        Image DualBrandingLogo { get; }

        /// <summary>
        /// Gets the second Logo of the software manufacturer
        /// </summary>
        Image DualBrandingLogoForQuickStart { get; }

        /// <summary>
        /// Gets the OwnNumber.
        /// </summary>
        string OwnNumber { get; }

        /// <summary>
        /// Determines whether an own number is in use
        /// </summary>
        bool HasOwnNumber { get; }

        // Named as in 078's IBranding, which BrandingView (036) reads.
        Image GalrotroLogo { get; }

        string OpCoName { get; }

        Image SimLogo { get; }
    }
}
