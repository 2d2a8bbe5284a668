/*
 * Hands out one shared provider, created lazily under a lock. Each of its methods builds a new
 * SynchronizedUpdater around the given timer callback and an optional state object. The private
 * constructor makes GetObject the only way to obtain the provider.
 */
using System.Threading;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.SynchronizedUpdater
{
    internal class SynchronizedUpdaterProvider : IL0SynchronizedUpdaterProvider
    {
        private static SynchronizedUpdaterProvider singleton = null;
        private static readonly object singletonLock = new object();

        internal static SynchronizedUpdaterProvider GetObject()
        {
            // The lock stops two threads that call GetObject at once from each creating an
            // instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SynchronizedUpdaterProvider();
                }

                return singleton;
            }
        }

        public IL0SynchronizedUpdater GetSynchronizedUpdater(TimerCallback callback)
        {
            return new SynchronizedUpdater(callback);
        }

        public IL0SynchronizedUpdater GetSynchronizedUpdater(TimerCallback callback, object callbackState)
        {
            return new SynchronizedUpdater(callback, callbackState);
        }

        private SynchronizedUpdaterProvider()
        {
        }
    }
}
