/*
 * Lets a progress display ask how long remains until timeout and report when the timeout is
 * reached.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IProgressObserver
    {
        int TimeToTimeout { get; }
        void TimeoutReached();
    }
}
