/*
 * Hands out one shared notifier instance and lets callers subscribe to or unsubscribe from its
 * ChangedABC event. GetObject creates the instance on its first call under a static lock, so
 * concurrent first calls still share one object, and the event accessors keep their handler list
 * in the ao field.
 */
namespace Galrotro.DeviceAccess.Internals.JalnetiaDeviceAccess
{
   using System;
   using System.Runtime.CompilerServices;
   using Galrotro.DeviceAccess.Contracts;

    internal partial class AbcNotifierOnJalnetia : IAbcNotifier
    {
        private static readonly object locker;
        private static AbcNotifierOnJalnetia singleton;
        private EventHandler<AbcNotifierEventArgs> ao;

        public static AbcNotifierOnJalnetia GetObject()
        {
            AbcNotifierOnJalnetia instance;
            lock (locker)
            {
                if (singleton == null)
                {
                    singleton = new AbcNotifierOnJalnetia();
                }

                instance = singleton;
            }

            return instance;
        }

        static AbcNotifierOnJalnetia()
        {
            locker = new object();
            singleton = null;
        }

        private AbcNotifierOnJalnetia()
        {
        }

        public event EventHandler<AbcNotifierEventArgs> ChangedABC
        {
            // MethodImplOptions.Synchronized on an instance accessor locks the object itself, so
            // concurrent add and remove calls cannot lose each other's handler changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.ao += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.ao -= value;
            }
        }
    }
}
