using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.NetCfgBinding
{
    /// <summary>
    /// Process-wide single instance. It is reachable only through GetObject because the constructor
    /// is private.
    /// </summary>
    class Win32NetCfgBinding : IWin32NetCfgBinding
    {
        /*
         * Singleton machinery posing as a class constructor.
         */
        private static readonly object singletonLock = new object();
        private static Win32NetCfgBinding singleton = null;

        public static Win32NetCfgBinding GetObject()
        {
            // The lock lets concurrent first calls share one instance, and every caller gets the
            // same object.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new Win32NetCfgBinding();
                }

                return singleton;
            }
        }

        private Win32NetCfgBinding()
        {
        }
    }
}
