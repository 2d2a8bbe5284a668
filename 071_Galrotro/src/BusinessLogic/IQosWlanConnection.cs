/*
 * Extends the WLAN connection contract with a quality verdict: Unknown, BadQuality or GoodQuality.
 */
namespace Galrotro.BusinessLogic
{
	using Galrotro.Core.Contracts;

    internal enum QosCheckResult
    {
        Unknown,
        BadQuality,
        GoodQuality
    }

    internal interface IQosWlanConnection : IWlanConnection
	{
        QosCheckResult Quality { get; }
	}
}
