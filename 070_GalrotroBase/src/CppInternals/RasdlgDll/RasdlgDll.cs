using Galrotro.Base.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.RasdlgDll
{
    /// <summary>
    /// Process-wide singleton; it holds no state of its own.
    /// </summary>
    internal class RasdlgDll : IWin32RasdlgDll
    {
        #region Singleton

        private static readonly object singletonLock = new object();
        private static RasdlgDll singleton = null;

        /// <summary>
        /// Lazily creates the single instance under a lock so concurrent first calls all get the
        /// same object.
        /// </summary>
        public static RasdlgDll GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new RasdlgDll();
                }
                return singleton;
            }
        }
        private RasdlgDll()
        {
        }
        #endregion

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }
    }
}
