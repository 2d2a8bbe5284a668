/*
 * Holds prompt options, which roaming, home zone and landing page prompts show, and a change event
 * for their overall display.
 */
using System;

using Galrotro.Platform;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IPromptsModel
  {
    PromptOptions Options{get;set;}
    bool ShowRoamingPromptOption{get;}
    bool ShowHomeZonePromptOption{get;}
    bool ShowLandingPagePromptOption{get;}
    bool ShouldPromptOptionsBeDisplayed{get;}
    event EventHandler ShouldPromptOptionsBeDisplayedChanged;
  }
}
