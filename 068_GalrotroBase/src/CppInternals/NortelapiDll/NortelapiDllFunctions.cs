/*
 * Calls a native VPN library that is loaded at run time. LoadNortelapiDll loads the library and
 * stores raw pointers to three exported functions. Each public call turns one of those pointers
 * into a delegate and invokes it. Every call holds threadingLock, so calls made through these
 * methods never run at the same time. A call returns -1 when the library is not loaded or the call
 * throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Base.CppInternals.NortelapiDll
{
    /// <summary>
    /// The loaded VPN library and its three session functions, found by the names the fields
    /// carry. Each call goes to the library only while it is loaded; otherwise it is logged and
    /// gives -1.
    /// </summary>
    internal unsafe partial class NortelapiDll
    {
        /// <summary>
        /// Module handle returned by LoadLibraryW. It is null when loading failed.
        /// </summary>
        private void* nortelapiDllModule;
        /// <summary>
        /// Raw export addresses set by LoadNortelapiDll from GetProcAddress. Each call checks its
        /// own pointer for null.
        /// </summary>
        private void* nortelapiDllFunc_OpenSession;
        private void* nortelapiDllFunc_IsAlarml;
        private void* nortelapiDllFunc_CloseSession;

        /// <summary>
        /// StdCall with Ansi marshalling: cliArgs reaches the library as a narrow, zero-terminated
        /// string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private delegate int OpenSessionFunction(string cliArgs);

        /// <summary>
        /// One shared signature for the two exports that take no arguments, used by both the status
        /// call and the disconnect call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int SessionFunction();

        /// <summary>
        /// Opens a session with the given command-line arguments.
        /// </summary>
        public virtual int CliNortelVpnConnect(string cliArgs)
        {
            lock (threadingLock)
            {
                try
                {
                    // Both the loaded flag and the pointer must be set before the call goes ahead.
                    if (!loaded || nortelapiDllFunc_OpenSession == null)
                    {
                        LogError("CliNortelVpnConnect: nortelapi not loaded");
                        return -1;
                    }
                    // The delegate is rebuilt from the stored address on every call and used at
                    // once, inside the lock.
                    OpenSessionFunction openSession = (OpenSessionFunction)Marshal.GetDelegateForFunctionPointer(new IntPtr(nortelapiDllFunc_OpenSession), typeof(OpenSessionFunction));
                    return openSession(cliArgs);
                }
                catch (Exception error)
                {
                    // The same -1 stands for "not loaded" and for an exception, and a library call
                    // that itself returns -1 looks identical. Only the log tells these cases
                    // apart.
                    LogError(error.ToString());
                    return -1;
                }
            }
        }

        /// <summary>
        /// Gives the library's state code for the session.
        /// </summary>
        public virtual int CliNortelVpnStatus()
        {
            return CallSessionFunction("CliNortelVpnStatus", nortelapiDllFunc_IsAlarml);
        }

        public virtual int CliNortelVpnDisconnect()
        {
            return CallSessionFunction("CliNortelVpnDisconnect", nortelapiDllFunc_CloseSession);
        }

        /// <summary>
        /// Shared body of the status and disconnect calls. cliFunctionName appears only in log
        /// lines.
        /// </summary>
        private int CallSessionFunction(string cliFunctionName, void* function)
        {
            lock (threadingLock)
            {
                try
                {
                    if (!loaded || function == null)
                    {
                        LogError(cliFunctionName + ": nortelapi not loaded");
                        return -1;
                    }
                    SessionFunction sessionFunction = (SessionFunction)Marshal.GetDelegateForFunctionPointer(new IntPtr(function), typeof(SessionFunction));
                    return sessionFunction();
                }
                catch (Exception error)
                {
                    LogError(error.ToString());
                    return -1;
                }
            }
        }

        /// <summary>
        /// Loads the library from file and looks up its three functions; if one is missing the
        /// library is freed again and nothing stays loaded.
        /// </summary>
        private bool LoadNortelapiDll(string file)
        {
            try
            {
                // fixed pins the string so the pointer to its zero-terminated UTF-16 characters
                // stays valid during LoadLibraryW.
                fixed (char* lpFileName = file)
                {
                    nortelapiDllModule = Imports.LoadLibraryW(lpFileName);
                }
                // The failed call is logged and false is returned. No function lookup is tried.
                if (nortelapiDllModule == null)
                {
                    LogFunctionAndError("LoadLibrary");
                    return false;
                }

                // Export names are matched exactly as written, including IsAlarml.
                nortelapiDllFunc_OpenSession = Imports.GetProcAddress(nortelapiDllModule, "OpenSession");
                nortelapiDllFunc_IsAlarml = Imports.GetProcAddress(nortelapiDllModule, "IsAlarml");
                nortelapiDllFunc_CloseSession = Imports.GetProcAddress(nortelapiDllModule, "CloseSession");
                if (nortelapiDllFunc_OpenSession == null || nortelapiDllFunc_IsAlarml == null || nortelapiDllFunc_CloseSession == null)
                {
                    LogFunctionAndError("GetProcAddress");
                    FreeNortelapiDll();
                    return false;
                }

                // true means all three pointers are set. The loaded flag is not changed here.
                return true;
            }
            catch (Exception error)
            {
                LogError(error.ToString());
                return false;
            }
        }
    }
}

namespace Galrotro.Base.CppInternals
{
    internal static unsafe partial class Imports
    {
        /// <summary>
        /// lpLibFileName must point to a zero-terminated UTF-16 path.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* LoadLibraryW(char* lpLibFileName);

        /// <summary>
        /// GetProcAddress takes an ANSI name, hence CharSet.Ansi. BestFitMapping is off so
        /// characters are not silently replaced by look-alikes.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false)]
        public static extern void* GetProcAddress(void* hModule, string lpProcName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int FreeLibrary(void* hLibModule);
    }
}
