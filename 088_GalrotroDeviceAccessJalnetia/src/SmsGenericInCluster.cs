/*
 * Declares interfaces for an SMS's text, SMSC number and status, extended with Ems index, count,
 * cluster id and a setter taking the cluster's messages.
 */
namespace Galrotro.DeviceAccess.Jalnetia
{
	interface ISmsGeneric
	{
		string MessageText { get; }
		string SmscNumber { get; }
		SmsGenericStatus Status { get; }
	}
	
	interface ISmsGenericInCluster : ISmsGenericIn, ISmsGeneric
	{
		int EmsIndex { get; }
		int EmsCount { get; }
		string EmsClusterId { get; }
		void SetEmsCluster(ISmsGenericIn[] emsCluster);
	}
}
