/*
 * Prompt options dialog holding a PromptOptions value and three flags that show the landing-page,
 * roaming and home-zone options; ShowView returns a bool.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IPromptOptionsView
  {
    PromptOptions Options { get; set; }
    bool ShowLandingPagePromptOption { get; set; }
    bool ShowRoamingPromptOption { get; set; }
    bool ShowHomeZonePromptOption { get; set; }
    bool ShowView();
  }
}
