namespace Galrotro.Base.Win32
{
    public class User32Dll
    {
        /// <summary>
        /// Returns the message number registered for the string, the same in every process; 0 on
        /// failure.
        /// </summary>
        public static uint CliRegisterWindowMessageW(string message)
        {
            unsafe
            {
                try
                {
                    fixed (char* lpString = message)
                    {
                        uint msg = Galrotro.Base.CppInternals.Imports.RegisterWindowMessageW(lpString);
                        if (msg == 0)
                        {
                            LogFunctionAndLastError("CliRegisterWindowMessageW", "RegisterWindowMessageW");
                        }

                        return msg;
                    }
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return 0;
                }
            }
        }

        /// <summary>
        /// Sends the message and waits until the window has handled it; returns the window's
        /// result, IntPtr.Zero if the call throws.
        /// </summary>
        public static System.IntPtr CliSendMessageW(System.IntPtr windowHandle, uint msg, System.IntPtr wParam, System.IntPtr lParam)
        {
            unsafe
            {
                try
                {
                    return Galrotro.Base.CppInternals.Imports.SendMessageW(windowHandle.ToPointer(), msg, wParam, lParam);
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return System.IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Returns the system's result: positive on success, -1 on failure (logged); 0 if the call
        /// throws. recipients may be updated in place.
        /// </summary>
        public static int CliBroadcastSystemMessageW(uint flags, ref uint recipients, uint msg, System.IntPtr wParam, System.IntPtr lParam)
        {
            unsafe
            {
                try
                {
                    fixed (uint* lpInfo = &recipients)
                    {
                        int result = Galrotro.Base.CppInternals.Imports.BroadcastSystemMessageW(flags, lpInfo, msg, wParam, lParam);
                        if (result < 0)
                        {
                            LogFunctionAndLastError("CliBroadcastSystemMessageW", "BroadcastSystemMessageW");
                        }

                        return result;
                    }
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return 0;
                }
            }
        }

        public static bool CliIsIconic(System.IntPtr windowHandle)
        {
            unsafe
            {
                try
                {
                    return Galrotro.Base.CppInternals.Imports.IsIconic(windowHandle.ToPointer()) != 0;
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Restores a minimized window; false (logged) if it could not.
        /// </summary>
        public static bool CliOpenIcon(System.IntPtr windowHandle)
        {
            unsafe
            {
                try
                {
                    if (Galrotro.Base.CppInternals.Imports.OpenIcon(windowHandle.ToPointer()) == 0)
                    {
                        LogFunctionAndLastError("CliOpenIcon", "OpenIcon");
                        return false;
                    }

                    return true;
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// False if the system did not bring the window to the foreground; that sets no last error,
        /// so it is not logged.
        /// </summary>
        public static bool CliSetForegroundWindow(System.IntPtr windowHandle)
        {
            unsafe
            {
                try
                {
                    return Galrotro.Base.CppInternals.Imports.SetForegroundWindow(windowHandle.ToPointer()) != 0;
                }
                catch (System.Exception e)
                {
                    LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Brings the window to the foreground through SetForegroundWindow.
        /// </summary>
        public static bool CliBringWindowToForeground(System.IntPtr windowHandle)
        {
            return CliSetForegroundWindow(windowHandle);
        }

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        /// <summary>
        /// Formats the calling thread's last Win32 error. Call it straight after the failing native
        /// call, before anything else can overwrite that error.
        /// </summary>
        private static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
        }
    }
}
