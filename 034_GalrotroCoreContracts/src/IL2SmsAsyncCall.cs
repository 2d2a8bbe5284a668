/*
 * Asynchronous SMS operations; the SIM space check reports its result through a callback.
 */
using System;

namespace Galrotro.Core.Contracts
{
	public interface IL2SmsAsyncCall
	{
		void AsyncRemoveSmsMessages();
		void AsyncCheckNoSpaceOnSim(Action<bool> callback);
	}
}
