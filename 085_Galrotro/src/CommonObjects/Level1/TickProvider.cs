/*
 * Holds one process-wide tick source that can be set once, and forwards GetTickCount reads to it
 * under a lock; a read before it is set throws.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
    internal static class TickProvider
    {
        internal static void SetTickProvider(IJalnetiaTickProvider tickProvider)
        {
            if(tickProvider == null) throw new ArgumentNullException("tickProvider");
            lock(tickProviderLock)
            {
                // Set-once rule: a second call throws, even with the same provider instance.
                if(TickProvider.tickProvider != null) throw new InvalidOperationException("tick provider is already set");
                TickProvider.tickProvider = tickProvider;
            }
        }

        internal static long GetTickCount()
        {
            lock(tickProviderLock)
            {
                if(tickProvider == null) throw new InvalidOperationException("tick provider is not set");
                // The provider is called while the lock is held, so concurrent reads are
                // serialized.
                return tickProvider.GetTickCount();
            }
        }

        private static IJalnetiaTickProvider tickProvider = null;
        private static readonly object tickProviderLock = new object();
    }
}
