namespace Galrotro.Base.CppInternals.RasdlgDll
{
    /// <summary>
    /// Singleton wrapper for the dial-dialog library; its instance members are private, so only
    /// GetObject and the shared logging are reachable here.
    /// </summary>
    class RasdlgDll : Galrotro.Base.Contracts.IWin32RasdlgDll
    {
        private static readonly object singletonLock = new object();
        private static RasdlgDll singleton = null;

        /// <summary>
        /// Takes the lock on every call, which makes creation happen once at most across threads.
        /// </summary>
        public static RasdlgDll GetObject()
        {
            System.Threading.Monitor.Enter(singletonLock);
            try
            {
                if (singleton == null)
                {
                    singleton = new RasdlgDll();
                } 
                return singleton;
            }
            finally
            {
                System.Threading.Monitor.Exit(singletonLock);
            }
        }


        private RasdlgDll() 
        {
        }

        private static void LogError(string error)
        {
            Galrotro.Base.Win32.Win32Common.LogError(error);
        }
    }

    /// <summary>
    /// Options and entry name for showing a dial-entry dialog.
    /// </summary>
    internal class Win32Rasentrydlg : Galrotro.Base.Contracts.IWin32Rasentrydlg
    {
        private Galrotro.Base.Contracts.Win32Rasedflag options;
        private string entry;

        public virtual Galrotro.Base.Contracts.Win32Rasedflag Options
        {
            get { return options; }
            set { options = value; }
        }
        public virtual string Entry
        {
            get { return entry; }
            set { entry = value; }
        }
    };
}
