using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The plug-in Galrotro.Jalnetia.Quickstartsdk uses the pump, its messages and the logger interface.
[assembly: InternalsVisibleTo("Galrotro.Jalnetia.Quickstartsdk")]

namespace QuickstartsdkWin32Helper
{
    /// <summary>
    /// Native window handle; only pointers to it are used.
    /// </summary>
    struct HWND__
    {
    }

    /// <summary>
    /// Native module instance handle; only pointers to it are used.
    /// </summary>
    struct HINSTANCE__
    {
    }

    /// <summary>
    /// Message of a thread's message queue, as GetMessageW fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct MSG
    {
        internal System.IntPtr hwnd;
        internal uint message;
        internal System.UIntPtr wParam;
        internal System.IntPtr lParam;
        internal uint time;
        internal int ptX;
        internal int ptY;
    }

    /// <summary>
    /// The native functions that the helper calls.
    /// </summary>
    static unsafe class Module1
    {
        /// <summary>
        /// Thread function of CreateThread.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        internal delegate uint ThreadStartRoutine(void* parameter);

        /// <summary>
        /// Window class name of the native half of the helper; its text is
        /// hidden and not decoded, so it stays null here.
        /// </summary>
        internal static char* i;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern HINSTANCE__* GetModuleHandleW(char* moduleName);

        [DllImport("kernel32.dll")]
        internal static extern uint GetLastError();

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern void* CreateEventW(void* eventAttributes, int manualReset, int initialState, char* name);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int SetEvent(void* eventHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int ResetEvent(void* eventHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint WaitForSingleObject(void* handle, uint milliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int CloseHandle(void* handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern void* CreateThread(void* threadAttributes, uint stackSize, ThreadStartRoutine startAddress, void* parameter, uint creationFlags, uint* threadId);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int TerminateThread(void* thread, uint exitCode);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int PostMessageW(HWND__* window, uint message, uint wordParam, int longParam);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetMessageW(MSG* message, HWND__* window, uint messageFilterMin, uint messageFilterMax);

        [DllImport("user32.dll")]
        internal static extern int TranslateMessage(MSG* message);

        [DllImport("user32.dll")]
        internal static extern System.IntPtr DispatchMessageW(MSG* message);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int UnregisterClassW(char* className, HINSTANCE__* instance);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern void* RegisterDeviceNotificationW(HWND__* recipient, void* notificationFilter, uint flags);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern int UnregisterDeviceNotification(void* handle);
    }
}

namespace CrtImplementationDetails
{
}
