/*
 * Request that carries a sender and sync-request event arguments and, when executed, calls Execute
 * on those arguments with the stored sender. The arguments field is marked NonSerialized and is
 * therefore left out when the request is serialized.
 */
using System;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
   [Serializable]
   internal sealed class M3SyncRequest : Request
   {
      private readonly object sender;
      [NonSerialized]
      private readonly ObraTo.ISyncRequestEventArgs syncRequestEventArgs;

      internal M3SyncRequest()
      {
      }

      internal M3SyncRequest(object sender, ObraTo.ISyncRequestEventArgs syncRequestEventArgs,
                             AsyncCallbackEx client, object state)
         : base(state, client)
      {
         this.sender = sender;
         this.syncRequestEventArgs = syncRequestEventArgs;
      }

      internal override void Execute(object state)
      {
         syncRequestEventArgs.Execute(sender);
      }
   }
}
