/*
 * Request with no data of its own whose Execute calls SingleThreadActor.MIII.SetAutomatic; it
 * carries only the callback and state kept by Request.
 */
using System;

namespace Galrotro.DeviceAccess.Legacy
{
  [Serializable]
  internal sealed class SetAutomaticRequest : Request
  {
    public SetAutomaticRequest() { }

    internal SetAutomaticRequest(AsyncCallbackEx client, Object state) : base(state, client) { }

    internal override void Execute(Object state)
    {
      SingleThreadActor.MIII.SetAutomatic();
    }
  }
}
