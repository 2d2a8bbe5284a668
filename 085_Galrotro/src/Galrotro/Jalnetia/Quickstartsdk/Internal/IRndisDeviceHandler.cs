/*
 * Declares the device-level calls a QuickStart handler supplies: device info, network mode and
 * band, device operations, profiles, event polling, USSD send and read, and a security token.
 */
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	internal interface IRndisDeviceHandler
	{
		string Token{ get; set; }
		QuickStartDeviceData GetRndisDeviceInfo();
		bool SetNetwork(string network, string band);
		bool ExecuteDeviceOperation(DeviceOperation operation);
		List<QsProfile> QueryProfiles();
		bool SelectProfile(string apn, IJalnetiaProfile jalnetiaProfile);
		List<QsNewsEvent> QueryNewEvent();
		bool SendUssd(string ussdCommand);
		void ReleaseUssdSession();
		string GetUssdResponse();
		string GetSecurityToken();
		void WaitingForResultExecutingOperation(DeviceOperation op);
	}
}
