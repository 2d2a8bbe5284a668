/*
 * A provider builds updaters around a TimerCallback, with an optional state object. Each updater
 * is started with a period and stopped, and ForceUpdate triggers it outside the period.
 */
using System.Threading;

namespace Galrotro.Base.Contracts
{
    public interface IL0SynchronizedUpdater
    {
        void StartUpdating(int period);
        void StopUpdating();
        void ForceUpdate();
    }

    public interface IL0SynchronizedUpdaterProvider
    {
        IL0SynchronizedUpdater GetSynchronizedUpdater(TimerCallback callback);
        IL0SynchronizedUpdater GetSynchronizedUpdater(TimerCallback callback, object callbackState);
    }
}
