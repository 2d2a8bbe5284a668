/*
 * Shows the system's RAS dial and entry dialogs through rasdlg.dll and maps their outcome to a
 * Win32RasDialogResult, using a lazily created single instance like the other wrappers. Each
 * method fills a native info struct, pins the phonebook and entry strings and calls the dialog. It
 * then reads the struct's dwError to tell a closed dialog from a failure. The structs are declared
 * with sequential layout so that their fields line up with the native ones the dialogs read and
 * write.
 */
namespace Galrotro.Base.CppInternals.RasdlgDll
{
    class RasdlgDll : Galrotro.Base.Contracts.IWin32RasdlgDll
    {
        private static readonly object singletonLock = new object();
        private static RasdlgDll singleton = null;

        /// <summary>
        /// Uses the same lazy, locked creation as the other wrappers: the first call builds the
        /// instance, and every call returns that one.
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

        /// <summary>
        /// Native flag bit that CliRasEntryDlg sets in dwFlags when the contract's NoRename option
        /// is present.
        /// </summary>
        private const uint RASEDFLAG_NoRename = 0x00000008;

        /// <summary>
        /// Shows the system's dial dialog for the entry. Closing it without connecting gives
        /// Termination; a failure is logged and gives Failure.
        /// </summary>
        public virtual Galrotro.Base.Contracts.Win32RasDialogResult CliRasDialDlg(string phonebook, string entry, System.IntPtr owner)
        {
            try
            {
                unsafe
                {
                    RASDIALDLG info = new RASDIALDLG();
                    // dwSize must hold the struct's own size for the dialog to accept the layout.
                    // The remaining fields start at zero, so the flags, position and sub-entry are
                    // left at their defaults.
                    info.dwSize = (uint)sizeof(RASDIALDLG);
                    info.hwndOwner = owner.ToPointer();
                    // A null phonebook or entry string pins to a null pointer, which the dialog
                    // accepts as the default phonebook or no entry. dwError is read after the pins
                    // end, which works because it lives in the local struct.
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // A nonzero return means the dialog connected. On zero, the dialog leaves
                        // its error in info.dwError, which is checked below.
                        if (Imports.RasDialDlgW(lpszPhonebook, lpszEntry, null, &info) != 0)
                        {
                            return Galrotro.Base.Contracts.Win32RasDialogResult.Success;
                        }
                    }
                    if (info.dwError == 0)
                    {
                        return Galrotro.Base.Contracts.Win32RasDialogResult.Termination;
                    }

                    Galrotro.Base.Win32.Win32Common.LogFunctionAndError("CliRasDialDlg", "RasDialDlgW", info.dwError);
                    return Galrotro.Base.Contracts.Win32RasDialogResult.Failure;
                }
            }
            catch (System.Exception e)
            {
                LogError(e.ToString());
                return Galrotro.Base.Contracts.Win32RasDialogResult.Failure;
            }
        }

        /// <summary>
        /// Shows the system's entry dialog for the entry, with the options the info carries.
        /// </summary>
        public virtual Galrotro.Base.Contracts.Win32RasDialogResult CliRasEntryDlg(string phonebook, string entry, Galrotro.Base.Contracts.IWin32Rasentrydlg info)
        {
            try
            {
                unsafe
                {
                    RASENTRYDLGW entryDlg = new RASENTRYDLGW();
                    entryDlg.dwSize = (uint)sizeof(RASENTRYDLGW);
                    // Only the NoRename bit is carried over, so other Win32Rasedflag bits in
                    // info.Options have no effect and hwndOwner stays zero. A null info throws
                    // here, is caught and gives Failure.
                    if ((info.Options & Galrotro.Base.Contracts.Win32Rasedflag.NoRename) != 0)
                    {
                        entryDlg.dwFlags |= RASEDFLAG_NoRename;
                    }
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        if (Imports.RasEntryDlgW(lpszPhonebook, lpszEntry, &entryDlg) != 0)
                        {
                            return Galrotro.Base.Contracts.Win32RasDialogResult.Success;
                        }
                    }
                    if (entryDlg.dwError == 0)
                    {
                        return Galrotro.Base.Contracts.Win32RasDialogResult.Termination;
                    }

                    Galrotro.Base.Win32.Win32Common.LogFunctionAndError("CliRasEntryDlg", "RasEntryDlgW", entryDlg.dwError);
                    return Galrotro.Base.Contracts.Win32RasDialogResult.Failure;
                }
            }
            catch (System.Exception e)
            {
                LogError(e.ToString());
                return Galrotro.Base.Contracts.Win32RasDialogResult.Failure;
            }
        }

        private static void LogError(string error)
        {
            Galrotro.Base.Win32.Win32Common.LogError(error);
        }
    }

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

    /// <summary>
    /// Pack = 4 aligns fields on 4 bytes, so hwndOwner sits at offset 4 even in a 64-bit process.
    /// Because the pointer-sized fields grow, the struct's size, and with it dwSize, differs
    /// between 32-bit and 64-bit processes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASDIALDLG
    {
        public uint dwSize;
        public void* hwndOwner;
        public uint dwFlags;
        public int xDlg;
        public int yDlg;
        public uint dwSubEntry;
        public uint dwError;
        public System.UIntPtr reserved;
        public System.UIntPtr reserved2;
    }

    /// <summary>
    /// Same packing as RASDIALDLG. szEntry is an inline fixed char buffer, so dwError comes after
    /// it and the field order must not change.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASENTRYDLGW
    {
        public uint dwSize;
        public void* hwndOwner;
        public uint dwFlags;
        public int xDlg;
        public int yDlg;
        public fixed char szEntry[257];
        public uint dwError;
        public System.UIntPtr reserved;
        public System.UIntPtr reserved2;
    }
}

namespace Galrotro.Base.CppInternals
{
    using Galrotro.Base.CppInternals.RasdlgDll;

    internal static unsafe partial class Imports
    {
        /// <summary>
        /// Adds the rasdlg entry points to the shared Imports class. Both return nonzero on success
        /// and report errors in the info struct's dwError rather than in the last error, so
        /// SetLastError is not set.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("rasdlg.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int RasDialDlgW(char* lpszPhonebook, char* lpszEntry, char* lpszPhoneNumber, RASDIALDLG* lpInfo);

        [System.Runtime.InteropServices.DllImport("rasdlg.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int RasEntryDlgW(char* lpszPhonebook, char* lpszEntry, RASENTRYDLGW* lpInfo);
    }
}
