/*
 * Request that captures an operation code and a tick count at construction and passes them to
 * SingleThreadActor.MIII.Signal when executed. The parameterless constructor leaves both at their
 * default values.
 */
using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Legacy
{
   [Serializable]
   internal sealed class SignalRequest : Request
   {
      private readonly OpCode operation;
      private readonly long tickCount;

      public SignalRequest()
      {
      }

      internal SignalRequest(OpCode operation, long tickCount,  AsyncCallbackEx client, object state)
         : base(state, client)
      {
         this.operation = operation;
         this.tickCount = tickCount;
      }

      internal override void Execute(object state)
      {
         SingleThreadActor.MIII.Signal(operation, tickCount);
      }
   }
}
