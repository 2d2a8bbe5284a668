using System.Drawing;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Logos and operator details shown by the main and quick start views.
  /// </summary>
  public interface IBranding
  {
    /// <summary>
    /// Partner logo to be displayed in main GUI.
    /// </summary>
    Image PartnerLogo { get; }

    /// <summary>
    /// Partner logo to be displayed in quick start GUI.
    /// </summary>
    Image PartnerLogoForQuickStart { get; }


    /// <summary>
    /// Application logo, kept separate from the partner logos.
    /// </summary>
    Image GalrotroLogo { get; }


    /// <summary>
    /// Dual branding logo to be displayed in main GUI.
    /// </summary>
    Image DualBrandingLogo { get; }

    /// <summary>
    /// Dual branding logo to be displayed in quick start GUI.
    /// </summary>
    Image DualBrandingLogoForQuickStart { get; }

    /// <summary>
    /// 'Own number' is the main number of the customer. First time users want to
    /// check this number often, rather than own phone numbers.
    /// </summary>
    string OwnNumber { get; }

    /// <summary>
    /// Operator name shown in branding.
    /// </summary>
    string OpCoName { get; }

    /// <summary>
    /// Small logo to be displayed in title bar of dialogs, but optionally also
    /// used in other places where little space is available.
    /// </summary>
    Image SimLogo { get; }

    /// <summary>
    /// Lets views check whether OwnNumber is worth showing.
    /// </summary>
    bool HasOwnNumber { get; }
  }
}
