/*
 * Turns WM_DEVICECHANGE messages into subscriber calls using two threads. Start launches a
 * background STA thread that creates a hidden window, registers it for device-interface
 * notifications of every class and runs a message loop; its window procedure copies arrivals,
 * removals and device node changes into eventQueue. A second thread waits on eventQueueEvent,
 * dequeues messages in order, parses their bytes into Win32DeviceChangeEvent objects and passes
 * each one to the subscribers through the delegate handler. Stop ends the loop on the window
 * thread, joins both threads and drops anything still queued. GetObject hands out one shared
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.OperatingSystemMessagePump
{
    /// <summary>
    /// Receives the device change messages of the system in a hidden window on a thread of its own
    /// (the main thread), registered for the interfaces of all device classes. The window procedure
    /// only copies each message into the queue; a second thread (the extra thread) takes the
    /// messages apart and calls the subscribers, in the order the messages came.
    /// </summary>
    class OperatingSystemMessagePump : IWin32OperatingSystemMessagePump
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// Device type codes as found in the second field of every broadcast header, at offset 4.
        /// </summary>
        private const int DBT_DEVTYP_VOLUME = 0x00000002;
        private const int DBT_DEVTYP_PORT = 0x00000003;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        private const uint DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        private const uint DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004;

        private static readonly object singletonLock = new object();
        private static OperatingSystemMessagePump singleton = null;

        private readonly IL0DelegateHandler delegateHandler;
        /// <summary>
        /// Guards the subscriber delegate, Start and Stop. eventQueue has its own lock, so the
        /// window procedure never needs this one.
        /// </summary>
        private readonly object threadingLock;
        /// <summary>
        /// Filled by the window thread and emptied by the extra thread, always under
        /// lock(eventQueue).
        /// </summary>
        private readonly Queue<OperatingSystemMessage> eventQueue;
        /// <summary>
        /// Auto-reset: one wake lets the extra thread drain everything queued, so several Sets
        /// before it wakes lose no messages.
        /// </summary>
        private readonly AutoResetEvent eventQueueEvent;
        private Action<IWin32DeviceChangeEvent> deviceChangeEvent = null;

        private Thread mainThread;
        private Thread extraThread;
        private ManualResetEvent mainThreadStarted;
        /// <summary>
        /// Written by the main thread before it sets mainThreadStarted, and read by Start after the
        /// wait.
        /// </summary>
        private bool isMainThreadRunning;
        /// <summary>
        /// volatile because Stop writes it on one thread while the extra thread's loops read it on
        /// another.
        /// </summary>
        private volatile bool isExtraThreadRunning;
        private DeviceChangeWindow window;
        /// <summary>
        /// Synchronization context of the window thread. Stop posts to it so Application.ExitThread
        /// runs on that thread.
        /// </summary>
        private SynchronizationContext windowContext;
        /// <summary>
        /// Handle returned by RegisterDeviceNotificationW. IntPtr.Zero means nothing is registered.
        /// </summary>
        private IntPtr deviceHandle;

        /// <summary>
        /// The single instance is created by the first call, with the delegate handler of that
        /// call.
        /// </summary>
        public static OperatingSystemMessagePump GetObject(IL0DelegateHandler delegateHandler)
        {
            // Later calls return the same instance and ignore their delegateHandler argument.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new OperatingSystemMessagePump(delegateHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Sets up only the queue, the event and the locks. No thread or window exists until Start.
        /// </summary>
        private OperatingSystemMessagePump(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
            threadingLock = new object();
            eventQueue = new Queue<OperatingSystemMessage>();
            eventQueueEvent = new AutoResetEvent(false);
            mainThread = null;
            extraThread = null;
            isMainThreadRunning = false;
            isExtraThreadRunning = false;
            window = null;
            windowContext = null;
            deviceHandle = IntPtr.Zero;
            Win32Common.Log(TraceLevel.Info, "OSMP created");
        }

        public virtual event Action<IWin32DeviceChangeEvent> DeviceChangeEvent
        {
            // Combine and Remove build new delegates, so a copy read under the lock does not
            // change while it is being invoked.
            add { lock (threadingLock) { deviceChangeEvent = (Action<IWin32DeviceChangeEvent>)Delegate.Combine(deviceChangeEvent, value); } }
            remove { lock (threadingLock) { deviceChangeEvent = (Action<IWin32DeviceChangeEvent>)Delegate.Remove(deviceChangeEvent, value); } }
        }

        /// <summary>
        /// Starts both threads; true if the pump runs, also when it was running already. False if
        /// the window or the registration could not be made.
        /// </summary>
        public bool Start()
        {
            lock (threadingLock)
            {
                // A non-null mainThread means an earlier Start succeeded and Stop has not run
                // since.
                if (mainThread != null)
                {
                    return true;
                }

                mainThreadStarted = new ManualResetEvent(false);
                isMainThreadRunning = false;
                mainThread = new Thread(MainFunction);
                mainThread.IsBackground = true;
                mainThread.Name = "OSMP";
                // STA, because this thread owns a window and runs a Windows Forms message loop.
                mainThread.SetApartmentState(ApartmentState.STA);
                mainThread.Start();
                // Blocks until MainFunction either reaches its loop or fails. Its finally block
                // sets the event in both cases, so this wait always returns.
                mainThreadStarted.WaitOne();
                // Once the event is closed, the Set in MainFunction's finally block throws
                // ObjectDisposedException, and that block catches it.
                mainThreadStarted.Close();
                if (!isMainThreadRunning)
                {
                    // The failed thread is already leaving, so a short join is enough. Clearing
                    // mainThread lets a later Start try again.
                    mainThread.Join(1000);
                    mainThread = null;
                    Win32Common.LogError("OSMP not started");
                    return false;
                }

                // Set before the thread starts so that ExtraFunction's loop does not exit
                // immediately.
                isExtraThreadRunning = true;
                extraThread = new Thread(ExtraFunction);
                extraThread.IsBackground = true;
                extraThread.Name = "OSMP extra";
                extraThread.Start();
                Win32Common.Log(TraceLevel.Info, "OSMP started");
                return true;
            }
        }

        /// <summary>
        /// Ends the message loop, waits up to one second for the main thread, then stops the extra
        /// thread; messages still queued are dropped.
        /// </summary>
        public bool Stop()
        {
            lock (threadingLock)
            {
                if (mainThread != null)
                {
                    // ExitThread must run on the window thread, so it is posted there. That ends
                    // Application.Run, and MainFunction's finally block then unregisters the
                    // notification and destroys the window.
                    windowContext.Post(state => Application.ExitThread(), null);
                    if (!mainThread.Join(1000))
                    {
                        Win32Common.LogError("OSMP: main thread did not end");
                    }
                    mainThread = null;
                }
                if (extraThread != null)
                {
                    // Clearing the flag and then setting the event wakes the extra thread at once
                    // instead of after its one-second timeout.
                    isExtraThreadRunning = false;
                    eventQueueEvent.Set();
                    extraThread.Join();
                    extraThread = null;
                }
                // Messages queued after the extra thread stopped are dropped, so a later Start
                // begins with an empty queue.
                lock (eventQueue)
                {
                    eventQueue.Clear();
                }
                Win32Common.Log(TraceLevel.Info, "OSMP stopped");
                return true;
            }
        }

        private void MainFunction()
        {
            try
            {
                // The window is created on this thread, so its messages arrive through this
                // thread's loop.
                window = new DeviceChangeWindow(this);
                // Empty CreateParams: no parent and no visible style, so the window exists only to
                // receive messages.
                window.CreateHandle(new CreateParams());
                // Created on the window thread, so work posted to it runs on this thread.
                windowContext = new WindowsFormsSynchronizationContext();
                deviceHandle = RegisterForAllInterfaces(window.Handle);
                // Returning here leaves isMainThreadRunning false. The finally block still sets
                // mainThreadStarted, so Start sees the failure.
                if (deviceHandle == IntPtr.Zero)
                {
                    Win32Common.LogFunctionAndLastError("OSMP", "RegisterDeviceNotification");
                    return;
                }
                // Set before the event so that Start reads true as soon as it wakes.
                isMainThreadRunning = true;
                mainThreadStarted.Set();
                Application.Run();
            }
            catch (Exception e)
            {
                Win32Common.LogError(e.ToString());
            }
            finally
            {
                // The registration is removed before the window it points to is destroyed.
                if (deviceHandle != IntPtr.Zero)
                {
                    Imports.UnregisterDeviceNotification(deviceHandle);
                    deviceHandle = IntPtr.Zero;
                }
                if (window != null)
                {
                    window.DestroyHandle();
                    window = null;
                }
                // Cleared on every exit path, so Start treats an early failure and a normal end
                // the same way.
                isMainThreadRunning = false;
                // Releases Start when the thread ends before it got running.
                try
                {
                    mainThreadStarted.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private static IntPtr RegisterForAllInterfaces(IntPtr windowHandle)
        {
            // DEV_BROADCAST_DEVICEINTERFACE_W without a name: size, type, reserved, class guid.
            int size = 12 + 16 + 2;
            IntPtr filter = Marshal.AllocHGlobal(size);
            try
            {
                // Size, type and reserved take 4 bytes each, so the class guid starts at 12 and
                // one UTF-16 name character at 28, giving 30 bytes in all, every one zeroed here.
                // The class guid field is not consulted because all interface classes are
                // requested.
                for (int offset = 0; offset < size; offset++)
                {
                    Marshal.WriteByte(filter, offset, 0);
                }
                Marshal.WriteInt32(filter, 0, size);
                Marshal.WriteInt32(filter, 4, DBT_DEVTYP_DEVICEINTERFACE);
                return Imports.RegisterDeviceNotificationW(windowHandle, filter, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            }
            finally
            {
                Marshal.FreeHGlobal(filter);
            }
        }

        /// <summary>
        /// Runs on the main thread: copies arrivals, removals and device node changes into the
        /// queue, because the broadcast data is valid only during the call.
        /// </summary>
        private void OnWindowMessage(ref Message m)
        {
            // For WM_DEVICECHANGE the event code is in WParam. ToInt64 reads it the same way with
            // 32-bit and 64-bit pointers.
            int eventType = (int)m.WParam.ToInt64();
            // Only these three codes are passed on. All others return before anything is queued.
            if (eventType != DBT_DEVNODES_CHANGED && eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE)
            {
                return;
            }
            var message = new OperatingSystemMessage();
            message.Time = DateTime.Now;
            message.Message = m.Msg;
            // Only the event code is stored, as four bytes, for ParseMessage to read back.
            message.WordParam = BitConverter.GetBytes(eventType);
            message.LongParam = null;
            if (m.LParam != IntPtr.Zero)
            {
                // Every broadcast structure starts with its own total size, so exactly that many
                // bytes are copied. A device node change carries no LParam, so LongParam stays
                // null.
                int size = Marshal.ReadInt32(m.LParam);
                message.LongParam = new byte[size];
                Marshal.Copy(m.LParam, message.LongParam, 0, size);
            }
            lock (eventQueue)
            {
                eventQueue.Enqueue(message);
            }
            // Set after the queue lock is released. The extra thread drains every queued message
            // on each wake.
            eventQueueEvent.Set();
        }

        private void ExtraFunction()
        {
            while (isExtraThreadRunning)
            {
                // With the 1000 ms timeout, the loop rechecks isExtraThreadRunning at least once a
                // second even when no messages arrive.
                eventQueueEvent.WaitOne(1000);
                // Drains the queue but stops as soon as Stop clears the flag, even if messages
                // remain.
                while (isExtraThreadRunning)
                {
                    OperatingSystemMessage message;
                    lock (eventQueue)
                    {
                        if (eventQueue.Count == 0)
                        {
                            // Queue empty: go back to waiting.
                            break;
                        }
                        // The message is taken under the lock but parsed and delivered outside it,
                        // so the window thread can keep queueing in the meantime.
                        message = eventQueue.Dequeue();
                    }
                    try
                    {
                        Win32DeviceChangeEvent changeEvent = ParseMessage(message);
                        Action<IWin32DeviceChangeEvent> handler;
                        lock (threadingLock)
                        {
                            handler = deviceChangeEvent;
                        }
                        delegateHandler.SyncInvoke(handler, changeEvent);
                    }
                    catch (Exception e)
                    {
                        // A failing message or subscriber is logged, and the loop continues with
                        // the next message.
                        Win32Common.LogError(e.ToString());
                    }
                }
            }
        }

        private static Win32DeviceChangeEvent ParseMessage(OperatingSystemMessage message)
        {
            Win32Dbt type;
            // The stored event code maps to Win32Dbt. Only three codes are ever queued, so Other
            // does not occur for queued messages.
            switch (BitConverter.ToInt32(message.WordParam, 0))
            {
                case DBT_DEVICEARRIVAL:
                    type = Win32Dbt.DeviceArrival;
                    break;
                case DBT_DEVICEREMOVECOMPLETE:
                    type = Win32Dbt.DeviceRemoveComplete;
                    break;
                case DBT_DEVNODES_CHANGED:
                    type = Win32Dbt.DeviceNodesChanged;
                    break;
                default:
                    type = Win32Dbt.Other;
                    break;
            }
            byte[] data = message.LongParam;
            // 12 bytes cover the size, type and reserved header fields. Shorter data or no data,
            // as for a device node change, yields an event without broadcast details.
            if (data == null || data.Length < 12)
            {
                return new Win32DeviceChangeEvent(type, null);
            }
            // The device type at offset 4 decides how the bytes from offset 12 onward are read.
            switch (BitConverter.ToInt32(data, 4))
            {
                case DBT_DEVTYP_DEVICEINTERFACE:
                    // Interface layout: class guid in bytes 12 to 27, name from byte 28.
                    var classGuidBytes = new byte[16];
                    Array.Copy(data, 12, classGuidBytes, 0, 16);
                    return new Win32DeviceChangeEvent(type, new Win32DevBroadcastDeviceInterface(new Guid(classGuidBytes), GetString(data, 28)));
                case DBT_DEVTYP_PORT:
                    // Port layout: the name starts directly after the 12-byte header.
                    return new Win32DeviceChangeEvent(type, new Win32DevBroadcastPort(GetString(data, 12)));
                case DBT_DEVTYP_VOLUME:
                    // Volume layout: a 4-byte unit mask at offset 12, then 2 bytes of flags at
                    // offset 16.
                    return new Win32DeviceChangeEvent(type, new Win32DevBroadcastVolume(BitConverter.ToUInt32(data, 12), BitConverter.ToUInt16(data, 16)));
                default:
                    // Any other type gets only a bare header object.
                    return new Win32DeviceChangeEvent(type, new Win32DevBroadcastHdr());
            }
        }

        /// <summary>
        /// Reads a zero-terminated UTF-16 string that starts at offset.
        /// </summary>
        private static string GetString(byte[] data, int offset)
        {
            // An offset at or past the end, for example a name field with no bytes, gives an empty
            // string.
            if (offset >= data.Length)
            {
                return string.Empty;
            }
            // Decodes up to the end of the data and cuts at the first NUL. The bytes of "COM3"
            // followed by 00 00 and padding give "COM3".
            string text = Encoding.Unicode.GetString(data, offset, data.Length - offset);
            int end = text.IndexOf('\0');
            // With no NUL in the data, the whole decoded text is returned.
            return end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// The hidden window; it passes device changes to the pump and everything to the default
        /// window procedure.
        /// </summary>
        private class DeviceChangeWindow : NativeWindow
        {
            private readonly OperatingSystemMessagePump pump;

            internal DeviceChangeWindow(OperatingSystemMessagePump pump)
            {
                this.pump = pump;
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    pump.OnWindowMessage(ref m);
                }
                base.WndProc(ref m);
            }
        }
    }
}

namespace Galrotro.Base.CppInternals
{
    internal static unsafe partial class Imports
    {
        /// <summary>
        /// Returns the notification handle, or IntPtr.Zero on failure with the last error set.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotificationW(IntPtr hRecipient, IntPtr NotificationFilter, uint Flags);

        /// <summary>
        /// Takes the handle that RegisterDeviceNotificationW returned.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int UnregisterDeviceNotification(IntPtr Handle);
    }
}
