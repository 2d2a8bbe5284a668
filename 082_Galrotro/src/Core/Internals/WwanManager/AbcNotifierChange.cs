/*
 * Single-bit flags from 0x0001 to 0x0400, so several notifier changes combine in one value; no
 * member is zero.
 */
using System;

namespace Galrotro.Core.Internals.WwanManager
{
	[Flags]
	internal enum AbcNotifierChange
	{
		NetworkAvailability = 0x0001,
		Roaming = 0x0002,
		NetworkStatus = 0x0004,
		NetworkActivity = 0x0008,
		Disestablishing = 0x0010,
		Disestablished = 0x0020,
		Establishing = 0x0040,
		Established = 0x0080,
		ThroughputSample = 0x0100,
		ErrorOnConnect = 0x0200,
		ErrorOnDisconnect = 0x0400,
	}
}
