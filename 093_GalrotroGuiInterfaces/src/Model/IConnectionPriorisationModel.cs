using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  /// <summary>
  /// The roaming situation that applies now; RoamingChanged is raised when it changes.
  /// </summary>
  public interface IConnectionPriorisationModel
  {
    /// <summary>
    /// Relevant for being in the country of all modules defined for that category.
    /// Do change it to 'Abroad' when roaming is active.
    /// </summary>
    RoamingSituation ActiveRoamingSituation { get; }

    event Action RoamingChanged;
  }
}
