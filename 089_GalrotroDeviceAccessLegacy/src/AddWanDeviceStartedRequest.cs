/*
 * Carries the connectivity type and device type chosen for a new WAN device, and on execution
 * passes them to the single-thread actor's AddWanDeviceSelected. Errors in construction or
 * execution are written through the tracer and then rethrown.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.LegacyWrapper;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
	[Serializable]
	internal sealed class AddWanDeviceStartedRequest : Request
	{
		private readonly ConnectivityType ct;

		private readonly DeviceType dt;
		
		/// <summary>
		/// Leaves both selections at their default values.
		/// </summary>
		public AddWanDeviceStartedRequest()
		{}

		/// <summary>
		/// The state and client go to the base Request; only the two selections are stored here.
		/// </summary>
		internal AddWanDeviceStartedRequest(ConnectivityType ct, DeviceType dt, AsyncCallbackEx client, Object state) : base(state, client)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					this.ct = ct;
					this.dt = dt;
				}
				catch (Exception exception)
				{
					tracer.WriteErrorLine(exception.ToString(), new object[0]);
					throw;
				}
			}
		}

		internal override void Execute(Object state)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					SingleThreadActor.MIII.AddWanDeviceSelected(this.ct, this.dt);
				}
				catch (Exception exception)
				{
					tracer.WriteErrorLine(exception.ToString(), new object[0]);
					throw;
				}
			}
		}
	}
}
