/*
 * Contract with a single query reporting whether voice is enabled.
 */
namespace Galrotro.Core.Contracts
{
	public interface IL2VoiceHandler
	{
		bool IsVoiceEnabled();
	}
}
