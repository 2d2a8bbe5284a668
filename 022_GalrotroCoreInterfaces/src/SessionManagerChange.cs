/*
 * Change flags that can be combined; for example, SessionActivityChange|ConnectivityChange is 18.
 */
namespace Galrotro.Core.Interfaces
{
	using System;


	[Flags]
	internal enum SessionManagerChange
	{
		QosWlanConnectionChange = 1,
		SessionActivityChange = 2,
		WISPrWLanConnectAllowed = 4,
		WISPrLoggedIn = 8,
		ConnectivityChange = 16,
	}
}
