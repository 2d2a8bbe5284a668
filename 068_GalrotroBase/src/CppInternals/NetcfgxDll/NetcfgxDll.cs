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
