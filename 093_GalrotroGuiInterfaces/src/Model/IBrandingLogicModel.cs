/*
 * Exposes the branding, an event for updating items, and a request to show own-number help.
 */
using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IBrandingLogicModel
  {
    event Action UpdateItems;

    IBranding Branding { get; }

    void DisplayOwnNumberHelp();
  }
}
