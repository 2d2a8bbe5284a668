namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
	/// <summary>
	/// Event codes 1001 to 1003 cover SMS and storage, 2001 to 2003 cover USSD.
	/// </summary>
	public enum GalvorioEventType
	{
		NewSmsArrived			= 1001, //	New SMS arrived   
		SimCardFulled			= 1002, //	SIM card full     
		LocalStorageFulled		= 1003, //	Local storage full  
		UssdResponseArrived		= 2001, //	USSD response arrived 
		Reserved				= 2002,
		UssdCommandTimeout		= 2003, //	USSD command is time out
	}
}
