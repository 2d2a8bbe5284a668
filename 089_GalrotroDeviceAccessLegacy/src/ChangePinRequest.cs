/*
 * Carries an old and a new PIN plus a PIN2 flag as a serializable request, whose Execute passes
 * all three unchanged to SingleThreadActor.MIII.ChangePin.
 */
using System;

namespace Galrotro.DeviceAccess.Legacy
{
  [Serializable]
  internal sealed class ChangePinRequest : Request
  {
    private readonly String oldValue;
    private readonly String newValue;
    private readonly bool isPin2;

    /// <summary>
    /// Leaves the fields at their defaults and skips the base wait event and context capture.
    /// </summary>
    public ChangePinRequest() { }

    internal ChangePinRequest(String oldValue, String newValue, bool isPin2,
      AsyncCallbackEx client, Object state)
      : base(state, client)
    {
      this.oldValue = oldValue;
      this.newValue = newValue;
      this.isPin2 = isPin2;
    }

    internal override void Execute(Object state)
    {
      SingleThreadActor.MIII.ChangePin(oldValue, newValue, isPin2);
    }
  }
}
