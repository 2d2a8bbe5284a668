using System.Drawing;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Model interface for quickstart view.
  /// </summary>
  public interface IQuickstartWindowViewModel
  {
    /// <summary>
    /// Child models the quickstart window binds to.
    /// </summary>
    IToolbarViewModel ToolbarViewModel { get; }
    IServiceStateViewModel ServiceStateViewModel { get; }
    IMoreApplicationsViewModel MoreApplicationsViewModel { get; }
    IMessagingModel MessagingModel { get; }
    IButtonViewModel HelpButtonViewModel { get; }
    /// <summary>
    /// Gets the text of the title bar.
    /// </summary>
    string Title { get; }

    /// <summary>
    /// Get the text to display on desktop.
    /// </summary>
    string ApplicationName { get; }

    /// <summary>
    /// Gets the logo of the application for the quickstart window.
    /// </summary>
    Image ApplicationLogo { get; }

    /// <summary>
    /// Gets the logo of the partner for the quickstart window.
    /// </summary>
    Image PartnerLogo { get; }

    /// <summary>
    /// Icon for the quickstart window.
    /// </summary>
    Icon  ApplicationIcon { get; }

    /// <summary>
    /// Gets the model for the close button.
    /// </summary>
    IButtonViewModel CloseButtonViewModel { get; }

    /// <summary>
    /// Gets the model for the minimize button.
    /// </summary>
    IButtonViewModel MinimizeButtonViewModel { get; }

  }
}
