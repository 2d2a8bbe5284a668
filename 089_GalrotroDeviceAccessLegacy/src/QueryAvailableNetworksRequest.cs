/*
 * Serializable request that stores a network query type and, on Execute, forwards it to
 * SingleThreadActor.MIII.QueryAvailableNetworks, wrapping both construction and execution in a
 * Tracer.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
  [Serializable]
  internal sealed class QueryAvailableNetworksRequest : Request
  {
    private readonly L1NetworkQueryType type;

    public QueryAvailableNetworksRequest() { }

    internal QueryAvailableNetworksRequest(L1NetworkQueryType type, AsyncCallbackEx client, Object state) : base(state, client)
    {
      Tracer tracer = new Tracer();
      try
      {
        this.type = type;
      }
      catch (Exception e) { tracer.WriteErrorLine(e.ToString()); throw; }
      finally             { tracer.Dispose(); }
    }

    internal override void Execute(Object state)
    {
      Tracer tracer = new Tracer();
      // Any exception is written to the tracer and rethrown unchanged, so the caller still sees
      // it; finally disposes the tracer on both paths.
      try
      {
        SingleThreadActor.MIII.QueryAvailableNetworks(type);
      }
      catch (Exception e) { tracer.WriteErrorLine(e.ToString()); throw; }
      finally             { tracer.Dispose(); }
    }
  }
}
