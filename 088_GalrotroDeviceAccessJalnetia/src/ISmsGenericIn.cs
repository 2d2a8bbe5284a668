/*
 * Extends the received-SMS contract with the message status, its raw PDU string, a settable
 * delivered flag and the index on the device.
 */
using DAL = Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
	//********************************************************************
	internal interface ISmsGenericIn : DAL.IL1ReceivedSmsInfo
	{
		SmsGenericStatus Status { get; }
		string PduData { get; }
		bool Delivered { get; set; }
		int DeviceIndex { get; }
	}
}
