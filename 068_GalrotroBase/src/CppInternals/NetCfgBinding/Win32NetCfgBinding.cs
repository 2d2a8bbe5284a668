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

        /// <summary>
        /// Moves the IPv4 binding to the given (RNDIS) adapter after all other IPv4 bindings, so it
        /// comes last in the binding order, and applies the change under the system's write lock.
        /// </summary>
        public virtual bool RndisMoveAfter(System.Guid interfaceId)
        {
            try
            {
                INetCfg netCfg = NetCfgImports.Open(true, "Galrotro.Base");
                try
                {
                    INetCfgComponentBindings bindings;
                    INetCfgBindingPath path = NetCfgImports.FindBindingPath(netCfg, NetCfgImports.MsTcpip, interfaceId, out bindings);
                    if (path == null)
                    {
                        Galrotro.Base.Win32.Win32Common.LogError("RndisMoveAfter: no IPv4 binding for " + interfaceId);
                        return false;
                    }

                    // With no destination the path moves to the end of the list.
                    int hr = bindings.MoveAfter(path, null);
                    if (hr != NetCfgImports.S_OK)
                    {
                        Galrotro.Base.Win32.Win32Common.LogFunctionAndError("RndisMoveAfter", "INetCfgComponentBindings.MoveAfter", (uint)hr);
                        netCfg.Cancel();
                        return false;
                    }

                    hr = netCfg.Apply();
                    if (hr < 0)
                    {
                        Galrotro.Base.Win32.Win32Common.LogFunctionAndError("RndisMoveAfter", "INetCfg.Apply", (uint)hr);
                        return false;
                    }

                    return true;
                }
                finally
                {
                    NetCfgImports.Release(netCfg, true);
                }
            }
            catch (System.Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }
    }
}
