/*
 * Exposes traffic optimiser settings (an integer image quality and blocking flags per content
 * kind), an update call and an availability flag.
 */
namespace Galrotro.Core.Contracts
{
	public interface IOptionTrafficOptimiser
	{
		void UpdateTrafficOptimiser();

		int ImageQuality { get; set; }
		bool BlockVideo { get; set; }
		bool BlockImages { get; set; }
		bool BlockAudio { get; set; }
		bool BlockApplets { get; set; }
		bool BlockAnimation { get; set; }

		bool IsAvailable { get; }
	}
}
