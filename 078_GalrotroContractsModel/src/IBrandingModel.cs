using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Branding details for views; UpdateItems tells them to re-read Branding.
  /// </summary>
  public interface IBrandingModel
  {
    /// <summary>
    /// Details reguarding branding.
    /// </summary>
    IBranding Branding { get; }

    /// <summary>
    /// Whether SIM details should be shown.
    /// </summary>
    bool ShowSimDetails { get; }


    /// <summary>
    /// Raised when some branding detail is changed.
    /// </summary>
    event MisaliaAction UpdateItems;

    void ShowOwnNumberHelp();
  }
}
