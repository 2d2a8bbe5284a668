using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.NetcfgxDll
{
    /// <summary>
    /// Process-wide single instance behind the contract interface. It can only be obtained through
    /// GetObject.
    /// </summary>
    class NetcfgxDll : IWin32NetcfgxDll
    {
        /*
         * Singleton machinery posing as a class constructor.
         */
        private static readonly object singletonLock = new object();
        private static NetcfgxDll singleton = null;

        public static NetcfgxDll GetObject()
        {
            // The lock covers the check and the creation together, so two threads can never each
            // build an instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new NetcfgxDll();
                }

                return singleton;
            }
        }

        private NetcfgxDll()
        {
        }

        /*
         * Wrapping
         */

        /// <summary>
        /// Reads whether the IPv6 binding to the adapter is enabled; false with enabled false when
        /// the adapter has no such binding or the query fails.
        /// </summary>
        public virtual bool IsIpSixEnabled(System.Guid interfaceId, out bool enabled)
        {
            enabled = false;
            try
            {
                INetCfg netCfg = NetCfgImports.Open(false, null);
                try
                {
                    INetCfgComponentBindings bindings;
                    INetCfgBindingPath path = NetCfgImports.FindBindingPath(netCfg, NetCfgImports.MsTcpip6, interfaceId, out bindings);
                    if (path == null)
                    {
                        LogError("IsIpSixEnabled: no IPv6 binding for " + interfaceId);
                        return false;
                    }

                    int hr = path.IsEnabled();
                    if (hr != NetCfgImports.S_OK && hr != NetCfgImports.S_FALSE)
                    {
                        LogFunctionAndError("IsIpSixEnabled", "INetCfgBindingPath.IsEnabled", (uint)hr);
                        return false;
                    }

                    enabled = hr == NetCfgImports.S_OK;
                    return true;
                }
                finally
                {
                    NetCfgImports.Release(netCfg, false);
                }
            }
            catch (System.Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Enables or disables the IPv6 binding to the adapter and applies the change, under the
        /// system's write lock.
        /// </summary>
        public virtual bool ConfigureIpSix(System.Guid interfaceId, bool enable)
        {
            try
            {
                INetCfg netCfg = NetCfgImports.Open(true, "Galrotro.Base");
                try
                {
                    INetCfgComponentBindings bindings;
                    INetCfgBindingPath path = NetCfgImports.FindBindingPath(netCfg, NetCfgImports.MsTcpip6, interfaceId, out bindings);
                    if (path == null)
                    {
                        LogError("ConfigureIpSix: no IPv6 binding for " + interfaceId);
                        return false;
                    }

                    int hr = path.Enable(enable ? 1 : 0);
                    if (hr != NetCfgImports.S_OK)
                    {
                        LogFunctionAndError("ConfigureIpSix", "INetCfgBindingPath.Enable", (uint)hr);
                        netCfg.Cancel();
                        return false;
                    }

                    hr = netCfg.Apply();
                    if (hr < 0)
                    {
                        LogFunctionAndError("ConfigureIpSix", "INetCfg.Apply", (uint)hr);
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
                LogError(e.ToString());
                return false;
            }
        }

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }
    }
}
