/*
 * Exposes the active roaming situation and an event raised when it changes.
 */
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
  public interface IConnectionPriorisationModel
  {
    RoamingSituation ActiveRoamingSituation { get; }

    event MisaliaAction RoamingChanged;
  }
}
