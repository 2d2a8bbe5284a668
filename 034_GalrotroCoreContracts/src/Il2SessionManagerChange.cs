using System;

namespace Galrotro.Core.Contracts
{
	[Flags]
	public enum Il2SessionManagerChange
	{
		/// <summary>
		/// Either we hadn't a physical connection or had an error while reading profiles.
		/// </summary>
		WisprRetryTimerInvoked = 1,

		/// <summary>
		/// Session change of Qos Session Manager
		/// </summary>
		QosWlanConnectionChange = 2,

        RoutingTableChange = 4,

		QosTimerInvoked = 8,

		SimChangeProcessed = 16,

		GotIdle = 32,

		WisprWLanConnectAllowed = 64,

		LoggedInProcess = 128,

		/// <summary>
		/// 352 is 256 + 64 + 32, so it also carries the WisprWLanConnectAllowed and GotIdle bits;
		/// flag tests for those also match this value.
		/// </summary>
		LoggedInError = 352, 

        /// <summary>
        /// 800 is 512 + 256 + 32, so it shares the 256 bit with LoggedInError and also sets
        /// GotIdle.
        /// </summary>
        Success = 800,
	}
}
