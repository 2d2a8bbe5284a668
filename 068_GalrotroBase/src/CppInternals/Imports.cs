/*
 * Holds the platform-invoke layer the wrapper classes share. Each declaration below maps one
 * native export, so its parameter types and their order must match the native signature exactly.
 * Otherwise the call receives wrong arguments or corrupts the stack. The class is partial, and the
 * rasdlg dialog entry points and their structs are declared next to the RasdlgDll wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Base.CppInternals
{
    /// <summary>
    /// Declarations of the native entry points the wrappers call, with the flag and error values
    /// they pass or compare against; all take raw pointers, so callers must be in an
    /// unsafe context.
    /// </summary>
    internal static unsafe partial class Imports
    {
        /// <summary>
        /// RAS notification kinds. CliRasConnectionNotification assigns the first and ORs in the
        /// second, so asking for both gives 0x3.
        /// </summary>
        public const uint RASCN_Connection = 0x00000001;
        public const uint RASCN_Disconnection = 0x00000002;
        /// <summary>
        /// RasHangUpW returns this when the handle no longer names a live connection; CliRasHangUp
        /// turns it into NoConnection instead of a logged error.
        /// </summary>
        public const uint ERROR_NO_CONNECTION = 668;
        /// <summary>
        /// Access rights for OpenFileMappingW and MapViewOfFile. The wrappers pass at most one of
        /// them, never the two ORed together.
        /// </summary>
        public const uint FILE_MAP_WRITE = 0x0002;
        public const uint FILE_MAP_READ = 0x0004;
        /// <summary>
        /// Page protections passed to CreateFileMappingW as flProtect.
        /// </summary>
        public const uint PAGE_READONLY = 0x02;
        public const uint PAGE_READWRITE = 0x04;
        /// <summary>
        /// WaitForSingleObject's result when the wait itself fails.
        /// </summary>
        public const uint WAIT_FAILED = 0xFFFFFFFF;

        /// <summary>
        /// RAS functions return their error code directly, with 0 meaning success, so these
        /// declarations do not set SetLastError.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasConnectionNotificationW(IntPtr hrasconn, void* hEvent, uint dwFlags);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasHangUpW(void* hrasconn);

        /// <summary>
        /// Kernel32 and user32 functions report failure through a null or zero result, so these
        /// declarations set SetLastError and the runtime keeps the error code for the wrappers'
        /// logging. BOOL results come back as int, and nonzero means success.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int CloseHandle(void* hObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* MapViewOfFile(void* hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int SetProcessWorkingSetSize(void* hProcess, UIntPtr dwMinimumWorkingSetSize, UIntPtr dwMaximumWorkingSetSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int UnmapViewOfFile(void* lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint WaitForSingleObject(void* hHandle, uint dwMilliseconds);

        /// <summary>
        /// GetCurrentThreadId cannot fail, so its declaration keeps no last error.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* CreateEventW(void* lpEventAttributes, int bManualReset, int bInitialState, char* lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* CreateFileMappingW(void* hFile, void* lpFileMappingAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, char* lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* OpenFileMappingW(uint dwDesiredAccess, int bInheritHandle, char* lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* GetModuleHandleW(char* lpModuleName);

        /// <summary>
        /// Called with a null buffer and size 0, it returns the buffer size needed including the
        /// terminating null. Called with a large enough buffer, it returns the length without the
        /// null.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetShortPathNameW(char* lpszLongPath, char* lpszShortPath, uint cchBuffer);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern void* OpenSemaphoreW(uint dwDesiredAccess, int bInheritHandle, char* lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ReleaseSemaphore(void* hSemaphore, int lReleaseCount, int* lpPreviousCount);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint RegisterWindowMessageW(char* lpString);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SendMessageW(void* hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int BroadcastSystemMessageW(uint flags, uint* lpInfo, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int IsIconic(void* hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int OpenIcon(void* hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetForegroundWindow(void* hWnd);
    }
}
