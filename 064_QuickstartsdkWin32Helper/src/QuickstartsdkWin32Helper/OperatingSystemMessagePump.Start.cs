using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuickstartsdkWin32Helper
{
    /// <summary>
    /// Start of the pump and its two threads, which Stop ends: the main thread owns the hidden window
    /// and its message loop, the extra thread runs ExtraFunction.
    /// </summary>
    partial class OperatingSystemMessagePump
    {
        /// <summary>
        /// The thread functions handed to CreateThread; kept here so that they live as long as the
        /// threads.
        /// </summary>
        private Module1.ThreadStartRoutine mainThreadRoutine;
        private Module1.ThreadStartRoutine extraThreadRoutine;

        private DeviceChangeWindow window;

        /// <summary>
        /// Starts the pump: the main thread receives the device change messages in a hidden window,
        /// registered for the interfaces of all device classes, and queues them (WindowProc); the extra
        /// thread takes them from the queue and calls the subscribers (ExtraFunction). Returns true
        /// when both threads run, also when they ran already; a failure is logged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe Boolean Start()
        {
            if(mainThread != null)
            {
                return true;
            }

            try
            {
                eventQueue = new System.Collections.Queue();

                // Manual reset: ProcessEventQueue resets it when it finds the queue empty.
                eventQueueEvent = Module1.CreateEventW(null, 1, 0, null);
                mainThreadEvent = Module1.CreateEventW(null, 1, 0, null);
                extraThreadEvent = Module1.CreateEventW(null, 1, 0, null);

                if(eventQueueEvent == null || mainThreadEvent == null || extraThreadEvent == null)
                {
                    LogFunctionAndLastError("Start", "CreateEventW");
                    return false;
                }

                isExtraThreadRunning = true;
                extraThreadRoutine = new Module1.ThreadStartRoutine(ExtraThreadFunction);
                extraThread = Module1.CreateThread(null, 0u, extraThreadRoutine, null, 0u, null);

                if(extraThread == null)
                {
                    isExtraThreadRunning = false;
                    LogFunctionAndLastError("Start", "CreateThread");
                    return false;
                }

                isMainThreadRunning = true;
                mainThreadRoutine = new Module1.ThreadStartRoutine(MainThreadFunction);
                mainThread = Module1.CreateThread(null, 0u, mainThreadRoutine, null, 0u, null);

                if(mainThread == null)
                {
                    isMainThreadRunning = false;
                    LogFunctionAndLastError("Start", "CreateThread");
                    return false;
                }

                LogInfo("started");
                return true;
            }
            catch(Exception exception)
            {
                LogError(exception.ToString());
                return false;
            }
        }

        private unsafe uint ExtraThreadFunction(void* parameter)
        {
            ExtraFunction();
            return 0u;
        }

        /// <summary>
        /// Creates the hidden window and runs its message loop until WindowProc sees message 2, which
        /// Stop posts; then signals mainThreadEvent.
        /// </summary>
        private unsafe uint MainThreadFunction(void* parameter)
        {
            try
            {
                window = new DeviceChangeWindow(this);
                window.CreateHandle(new CreateParams());
                windowHandle = (HWND__*)window.Handle.ToPointer();
                deviceHandle = RegisterForDeviceInterfaces(windowHandle);

                if(deviceHandle == null)
                {
                    LogFunctionAndLastError("MainThreadFunction", "RegisterDeviceNotificationW");
                }
                else
                {
                    MSG message;

                    while(isMainThreadRunning && Module1.GetMessageW(&message, null, 0u, 0u) > 0)
                    {
                        Module1.TranslateMessage(&message);
                        Module1.DispatchMessageW(&message);
                    }

                    Module1.UnregisterDeviceNotification(deviceHandle);
                    deviceHandle = null;
                }

                window.DestroyHandle();
            }
            catch(Exception exception)
            {
                LogError(exception.ToString());
            }

            window = null;
            windowHandle = null;
            isMainThreadRunning = false;
            Module1.SetEvent(mainThreadEvent);
            return 0u;
        }

        /// <summary>
        /// Registers the window for the arrival and removal of the interfaces of all device classes.
        /// </summary>
        private static unsafe void* RegisterForDeviceInterfaces(HWND__* recipient)
        {
            // DEV_BROADCAST_DEVICEINTERFACE without a name: size, device type 5 (device interface),
            // reserved word and class GUID, the last ignored for all interface classes.
            Byte* filter = stackalloc Byte[32];

            for(int index = 0; index < 32; ++index)
            {
                filter[index] = 0;
            }

            *(Int32*)filter = 32;
            *(Int32*)(filter + 4) = 5;

            // 0 (notifications to a window handle) | 4 (all interface classes).
            return Module1.RegisterDeviceNotificationW(recipient, filter, 4u);
        }

        /// <summary>
        /// The hidden window: every message goes to WindowProc, then to the default window procedure.
        /// </summary>
        private class DeviceChangeWindow : NativeWindow
        {
            private readonly OperatingSystemMessagePump pump;

            internal DeviceChangeWindow(OperatingSystemMessagePump pump)
            {
                this.pump = pump;
            }

            protected override unsafe void WndProc(ref Message m)
            {
                pump.WindowProc((HWND__*)m.HWnd.ToPointer(), (uint)m.Msg, (uint)m.WParam.ToInt64(), (Int32)m.LParam.ToInt64());
                base.WndProc(ref m);
            }
        }
    }
}
