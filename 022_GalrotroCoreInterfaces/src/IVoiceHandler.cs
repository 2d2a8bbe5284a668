/*
 * Declares a start/stop contract for voice handling; neither call takes arguments nor returns
 * results.
 */
namespace Galrotro.Core.Interfaces
{
    internal interface IVoiceHandler
    {
        void Start();
        void Stop();
    }
}
