/*
 * Holds a branding and a request to display one, with an event announcing that branding should be
 * shown.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IBrandingModel
  {
    event Action BrandingShouldBeDisplayed;

    IBranding Branding { get; }

    void DisplayBranding(IBranding branding);
  }
}
