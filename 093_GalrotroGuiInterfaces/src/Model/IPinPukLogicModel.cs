/*
 * Declares PIN and PUK actions: changing or toggling the PIN per device, entering either code, and
 * an update event.
 */
using System;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IPinPukLogicModel
  {
    event Action PinOptionsShouldBeUpdated;

    void ChangePin(Guid deviceId);

    void TogglePinRequest(Guid deviceId, bool pinShouldBeEnabled);

    void EnterPin();

    void EnterPuk();

    void EnterPinOrPuk(bool pinIsRequired);
  }
}
