/*
 * Serializable request that stores one PIN and a PIN2 flag, then hands both to
 * SingleThreadActor.MIII.EnterPin when Execute runs.
 */
using System;

namespace Galrotro.DeviceAccess.Legacy
{
  [Serializable]
  internal sealed class EnterPinRequest : Request
  {
    private readonly String pin;
    private readonly Boolean isPin2;

    public EnterPinRequest() { }

    internal EnterPinRequest(String pin, Boolean isPin2,
      AsyncCallbackEx client, Object state)
      : base(state, client)
    {
      this.pin = pin;
      this.isPin2 = isPin2;
    }

    internal override void Execute(Object state)
    {
      SingleThreadActor.MIII.EnterPin(pin, isPin2);
    }
  }
}
