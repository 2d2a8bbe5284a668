/*
 * Composes the quickstart window from sub-models for the toolbar, service state, more
 * applications, messaging and help. It adds the title, application name, logos, icon, and close
 * and minimize buttons.
 */
using System.Drawing;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IQuickstartWindowViewModel
  {
    // sub models
    IToolbarViewModel ToolbarViewModel { get; }
    IServiceStateViewModel ServiceStateViewModel { get; }
    IMoreApplicationsViewModel MoreApplicationsViewModel { get; }
    IMessagingModel MessagingModel { get; }
    IButtonViewModel HelpButtonViewModel { get; }

    // form props
    string Title { get; }

    // assets
    string ApplicationName { get; }
    Image ApplicationLogo { get; }
    Image PartnerLogo { get; }
    Icon ApplicationIcon { get; }

    // buttons
    IButtonViewModel CloseButtonViewModel { get; }
    IButtonViewModel MinimizeButtonViewModel { get; }
  }
}
