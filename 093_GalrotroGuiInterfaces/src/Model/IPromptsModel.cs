/*
 * Holds prompt option flags, flags for showing each prompt option, and an event when overall
 * prompt visibility changes.
 */
using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IPromptsModel
  {
    PromptOptions Options { get; set; }

    bool ShowRoamingPromptOption { get; }

    bool ShowHomeZonePromptOption { get; }

    bool ShowLandingPagePromptOption { get; }
    bool ShouldPromptOptionsBeDisplayed { get; }
    event Action ShouldPromptOptionsBeDisplayedChanged;
  }
}
