/*
 * Request that stores a prohibit flag and, when executed, passes it to
 * SingleThreadActor.MIII.ProhibitConnect. Both the constructor and Execute run inside a Tracer
 * scope. Any exception is written to the tracer as text and then rethrown unchanged, so callers
 * still receive it.
 */
using System;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
   [Serializable]
   internal sealed class ProhibitConnectRequest : Request
   {
      private readonly bool prohibit;

      public ProhibitConnectRequest()
      {
      }

      internal ProhibitConnectRequest(bool prohibit, AsyncCallbackEx client, object state)
         : base(state, client)
      {
         using (Tracer tracer = new Tracer())
         {
            try
            {
               this.prohibit = prohibit;
            }
            catch (Exception e)
            {
               tracer.WriteErrorLine(e.ToString());
               throw;
            }
         }
      }

      internal override void Execute(object state)
      {
         using (Tracer tracer = new Tracer())
         {
            try
            {
               SingleThreadActor.MIII.ProhibitConnect(prohibit);
            }
            catch (Exception e)
            {
               tracer.WriteErrorLine(e.ToString());
               throw;
            }
         }
      }
   }
}
