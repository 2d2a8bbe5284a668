using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.RasdlgDll
{
    /// <summary>
    /// Plain holder for entry-dialog input: option flags plus the entry name, both stored as given.
    /// </summary>
    internal class Win32Rasentrydlg : IWin32Rasentrydlg
    {
        #region Members

        private Win32Rasedflag options;
        private string entry;

        #endregion

        #region Interface - IWin32Rasentrydlg

        public virtual Win32Rasedflag Options
        {
            get { return options; }
            set { options = value; }
        }

        public virtual string Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        #endregion
    }
}
