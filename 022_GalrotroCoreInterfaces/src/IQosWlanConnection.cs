/*
 * A WLAN connection with a settable quality; Success and Valid equal GoodQuality, and Failure and
 * Invalid equal BadQuality.
 */
namespace Galrotro.Core.Interfaces
{
	internal enum QosCheckResult
	{
		Unknown,
		BadQuality,
		GoodQuality,

		// Names the core uses
		Success = GoodQuality,
		Valid = GoodQuality,
		Failure = BadQuality,
		Invalid = BadQuality,
	}


	internal interface IQosWlanConnection : IWlanConnection
	{
		QosCheckResult Quality { get; set; }
	}
}
