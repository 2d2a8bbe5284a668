/*
 * Converts native window messages about device changes into managed DeviceChange events. A native
 * window procedure calls WindowProc, which copies each device-change message into an
 * OperatingSystemMessage and queues it, then signals eventQueueEvent under the queue's lock. A
 * second thread runs ExtraFunction, which waits on that event and calls ProcessEventQueue.
 * ProcessEventQueue parses the raw parameter bytes into a DeviceChangeEvent and raises it to
 * subscribers, and it logs and drops any message that fails a check. Stop shuts down both threads,
 * closes their handles and releases the queue. The singleton, the running flags and the event
 * handles are shared by all these threads.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QuickstartsdkWin32Helper
{
    class OperatingSystemMessage
    {
        /// <summary>
        /// Local time taken in WindowProc, not the time field of the native message.
        /// </summary>
        private DateTime time;
        private Int32 message;
        /// <summary>
        /// wParam stored as UTF-8 decimal text; ProcessEventQueue parses it back into an Int32.
        /// </summary>
        private Byte[] wordParam;
        /// <summary>
        /// Raw copy of the buffer that lParam points to, or null when lParam was 0.
        /// </summary>
        private Byte[] longParam;

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public Int32 Message
        {
            get { return message; }
            set { message = value; }
        }

        public Byte[] WordParam
        {
            get { return wordParam; }
            set { wordParam = value; }
        }

        public Byte[] LongParam
        {
            get { return longParam; }
            set { longParam = value; }
        }
    }

    partial class OperatingSystemMessagePump
    {
        private static readonly Object singletonLock = new Object();
        /// <summary>
        /// Created lazily by GetObject under singletonLock.
        /// </summary>
        internal static OperatingSystemMessagePump singleton = null;

        /// <summary>
        /// Subscribers are kept as one multicast delegate, changed through the DeviceChange
        /// accessors.
        /// </summary>
        private Action<DeviceChangeEvent> deviceChange = null;

        private unsafe void* mainThread;
        private unsafe void* extraThread;
        /// <summary>
        /// Signalled when the main thread finishes; Stop waits on it for at most 1000 ms.
        /// </summary>
        private unsafe void* mainThreadEvent;
        /// <summary>
        /// Set by ExtraFunction as its last step; Stop waits on it with no timeout.
        /// </summary>
        private unsafe void* extraThreadEvent;
        private Boolean isMainThreadRunning;
        /// <summary>
        /// ExtraFunction loops while this is true; Stop clears it to end that loop.
        /// </summary>
        private Boolean isExtraThreadRunning;
        private unsafe HINSTANCE__* moduleHandle;
        /// <summary>
        /// Filled by WindowProc and drained by ProcessEventQueue. Every access locks SyncRoot,
        /// because these run on different threads.
        /// </summary>
        private System.Collections.Queue eventQueue;
        /// <summary>
        /// Signalled by each enqueue and reset once the queue is found empty, so ExtraFunction
        /// wakes only when there may be work.
        /// </summary>
        private unsafe void* eventQueueEvent;
        private unsafe HWND__* windowHandle;
        private unsafe void* deviceHandle;

        /// <summary>
        /// A second call returns the same instance. The lock keeps two threads from each creating
        /// one.
        /// </summary>
        public static OperatingSystemMessagePump GetObject()
        {
            lock(singletonLock)
            {
                if(singleton == null)
                {
                    singleton = new OperatingSystemMessagePump();
                }

                return singleton;
            }
        }

        private unsafe OperatingSystemMessagePump()
        {
            mainThread = null;
            extraThread = null;
            mainThreadEvent = null;
            extraThreadEvent = null;

            isMainThreadRunning = false;
            isExtraThreadRunning = false;

            // With a null name, GetModuleHandleW returns the handle of the process's executable
            // module; Stop later uses it to unregister the window class.
            moduleHandle = Module1.GetModuleHandleW(null);

            eventQueue = null;
            eventQueueEvent = null;
            windowHandle = null;
            deviceHandle = null;
            String str = "created";
            // Win32HelperLogger.Log throws InvalidOperationException while no logger is set, so
            // the first GetObject fails unless SetLogger has been called.
            Win32HelperLogger.Log(TraceLevel.Info, "OSMP " + str);
        }

        public virtual event Action<DeviceChangeEvent> DeviceChange
        {
            // Delegate.Combine and Remove build a new delegate, so a copy already taken by
            // SendDeviceChangeEvent is not changed by a later add or remove.
            add { deviceChange = (Action<DeviceChangeEvent>)Delegate.Combine(deviceChange, value); }
            remove { deviceChange = (Action<DeviceChangeEvent>)Delegate.Remove(deviceChange, value); }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe Boolean Stop()
        {
            // Each block is guarded by its handle and nulls that handle afterwards, so a second
            // Stop skips the thread shutdown already done.
            if(mainThread != null)
            {
                // Posts message 2, the message that WindowProc answers by clearing
                // isMainThreadRunning.
                Module1.PostMessageW(windowHandle, 2u, 0u, 0);
                // Waits at most 1000 ms for mainThreadEvent; if the wait returns 258, the thread
                // is stopped with TerminateThread and exit code 0.
                if(Module1.WaitForSingleObject(mainThreadEvent, 1000u) == 258)
                {
                    Module1.TerminateThread(mainThread, 0u);
                }
                Module1.CloseHandle(mainThread);
                mainThread = null;
                Module1.CloseHandle(mainThreadEvent);
                mainThreadEvent = null;
            }
            if(extraThread != null)
            {
                // ExtraFunction checks this flag after each wait of at most 1000 ms, so its loop
                // ends within about one wait period.
                isExtraThreadRunning = false;
                // uint.MaxValue makes this an unbounded wait for the signal that ExtraFunction
                // sets when it returns.
                Module1.WaitForSingleObject(extraThreadEvent, uint.MaxValue);
                Module1.CloseHandle(extraThread);
                extraThread = null;
                Module1.CloseHandle(extraThreadEvent);
                extraThreadEvent = null;
            }
            // Released only after the extra thread has been waited on, so ProcessEventQueue is no
            // longer draining the queue at this point.
            eventQueue = null;
            Module1.CloseHandle(eventQueueEvent);
            eventQueueEvent = null;
            Module1.UnregisterClassW(Module1.i, moduleHandle);
            String str = "stopped";
            Win32HelperLogger.Log(TraceLevel.Info, "OSMP " + str);
            // Returns true on every path; the results of the native calls above are not checked.
            return true;
        }

        internal unsafe void WindowProc(HWND__* hwnd, uint uMsg, uint wParam, Int32 lParam)
        {
            OperatingSystemMessage message = new OperatingSystemMessage();
            message.Time = DateTime.Now;
            message.Message = (Int32)uMsg;

            switch(uMsg)
            {
                // Only message 537 with a nonzero wParam is queued. Message 537 with wParam 0, and
                // any other message except 2, produces nothing.
                case 537:
                    if(wParam != 0)
                    {
                        Int32 size;

                        // wParam is stored as its decimal text, for example 32768 becomes the
                        // UTF-8 bytes of "32768".
                        message.WordParam = Encoding.UTF8.GetBytes(((Int32)wParam).ToString());

                        message.LongParam = null;

                        if(lParam != 0)
                        {
                            // The first Int32 at lParam is taken as the total byte count, and that
                            // many bytes are copied. LongParam therefore keeps the size in bytes 0
                            // to 3 and the device type at byte 4.
                            size = Marshal.ReadInt32((IntPtr)lParam);
                            message.LongParam = new Byte[size];
                            Marshal.Copy((IntPtr)lParam, message.LongParam, 0, size);
                        }

                        // Enqueue and SetEvent happen under the same lock as ProcessEventQueue's
                        // empty check and ResetEvent, so a reset can never clear the signal for an
                        // item that is still queued.
                        lock(eventQueue.SyncRoot)
                        {
                            eventQueue.Enqueue(message);

                            Module1.SetEvent(eventQueueEvent);
                        }
                    }
                    break;
                case 2:
                    // Answers the message that Stop posts.
                    isMainThreadRunning = false;
                    break;
            }
        }

        internal unsafe void ExtraFunction()
        {
            // The flag is checked before the first wait, so if it is already false the thread
            // signals completion at once.
            if(isExtraThreadRunning)
            {
                do
                {
                    // The 1000 ms timeout lets the loop recheck isExtraThreadRunning even when no
                    // event is signalled. The queue is drained after every wake or timeout.
                    Module1.WaitForSingleObject(eventQueueEvent, 1000u);
                    ProcessEventQueue();
                }
                while(isExtraThreadRunning);
            }

            // Stop's unbounded wait returns only when this signal is set.
            Module1.SetEvent(extraThreadEvent);
        }

        private unsafe void ProcessEventQueue()
        {
            // Dequeues one message at a time until the queue is empty. Parsing and raising events
            // happen outside the lock, so WindowProc can keep queueing meanwhile. Every rejected
            // message is logged and skipped with continue.
            while(true)
            {
                String logMessageString;
                OperatingSystemMessage message = null;

                lock(eventQueue.SyncRoot)
                {
                    if(eventQueue.Count < 1)
                    {
                        // The event is reset while the lock is held, so an enqueue that happens
                        // right after still leaves it signalled.
                        Module1.ResetEvent(eventQueueEvent);
                        break;
                    }

                    message = (OperatingSystemMessage)eventQueue.Dequeue();
                }

                // Only message 537 is parsed; anything else that was queued is dropped without a
                // log entry.
                if(message.Message != 537)
                    continue;

                DateTime messageTime = message.Time;

                logMessageString = messageTime.ToString("HH.mm.ss.fff");

                logMessageString = logMessageString + "   ->   ";

                int wordParamInt;

                String wordParamString = Encoding.UTF8.GetString(message.WordParam);

                bool isWordParamParsed = Int32.TryParse(wordParamString, out wordParamInt);

                if(!isWordParamParsed)
                {
                    logMessageString = logMessageString + "WPARAM is invalid (" + wordParamString + ")";
                    Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                    continue;
                }

                Boolean shouldLongParamExist;
                DbtType eventType;

                // Maps the wParam code to an event type and records whether that type must come
                // with a payload: 7 has none, while 32768 and 32772 need one.
                switch(wordParamInt)
                {
                    case 7:
                        shouldLongParamExist = false;
                        eventType = DbtType.DeviceNodesChanged;
                        break;

                    case 32768:
                        shouldLongParamExist = true;
                        eventType = DbtType.DeviceArrival;
                        break;

                    case 32772:
                        shouldLongParamExist = true;
                        eventType = DbtType.DeviceRemoveComplete;
                        break;

                    default:
                        logMessageString = logMessageString + "WPARAM is invalid (" + wordParamString + ")";
                        Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                        continue;
                }

                Boolean doesLongParamExist = (message.LongParam != null);

                // A payload that is present when not expected is logged as "LPARAM should not
                // exist"; a missing one that is expected is logged as "LPARAM does not exist".
                if(shouldLongParamExist != doesLongParamExist)
                {
                    logMessageString = logMessageString + "LPARAM ";

                    if(doesLongParamExist)
                    {
                        logMessageString = logMessageString + "should";
                    }
                    else
                    {
                        logMessageString = logMessageString + "does";
                    }

                    logMessageString = logMessageString + " not exist (" + eventType + ")";
                    Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                    continue;
                }

                if(!doesLongParamExist)
                {
                    // DeviceNodesChanged is raised with null data.
                    SendDeviceChangeEvent(eventType, null);
                    continue;
                }

                int longParamLength = message.LongParam.Length;

                // 12 bytes is the shortest accepted payload: the 4-byte size, the device type read
                // at byte 4, and the header up to offset 12, where the type-specific data starts.
                if(longParamLength < 12)
                {
                    logMessageString = logMessageString + "LPARAM size (" + longParamLength + ") is invalid (" + eventType + ")";
                    Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                    continue;
                }

                // Only the low byte of the device-type field is read.
                Byte deviceType = message.LongParam[4];

                switch(deviceType)
                {
                    case 2:
                        {
                            String logicalUnits;

                            // A volume payload needs 20 bytes: the unit mask in bytes 12 to 15 and
                            // the flags in bytes 16 and 17.
                            if(longParamLength < 20)
                            {
                                logMessageString = logMessageString + "LPARAM (VOLUME) size (" + longParamLength + ") is invalid (" + eventType + ", DBT_DEVTYP_VOLUME)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            // Assembles the mask little-endian from byte 15 down to byte 12; bytes
                            // 12 to 15 of 05 00 00 00 give units = 5.
                            int units = message.LongParam[15];

                            units <<= 8;
                            units = message.LongParam[14] | units;
                            units <<= 8;
                            units = message.LongParam[13] | units;
                            units <<= 8;
                            units = message.LongParam[12] | units;

                            // Flags are read little-endian from bytes 16 and 17.
                            Int16 flags = (Int16)(message.LongParam[17] << 8);
                            flags = (Int16)(message.LongParam[16] | flags);

                            logicalUnits = String.Empty;

                            // Checks bits 0 to 25 in turn and appends 'A' to 'Z' for each set bit.
                            // For units = 5, bits 0 and 2 give "AC"; a mask of 0 gives an empty
                            // string.
                            if(units != 0)
                            {
                                int unitIndex = 1;

                                Char logicalUnitChar = 'A';

                                UInt32 logicalUnitCount = 26u;

                                do
                                {

                                    if((unitIndex & units) != 0)
                                    {
                                        logicalUnits = logicalUnits + logicalUnitChar;
                                    }

                                    unitIndex = unitIndex * 2;

                                    logicalUnitChar = (Char)(logicalUnitChar + 1);

                                    --logicalUnitCount;
                                }
                                while(logicalUnitCount > 0u);
                            }

                            Boolean affectsMedia = false;
                            Boolean isNetworkVolume = false;

                            // Only the exact flag values 1 and 2 set a property; any other value,
                            // 3 included, leaves both false.
                            if(flags != 0)
                            {
                                switch(flags)
                                {
                                    case 1:
                                        affectsMedia = true;
                                        break;

                                    case 2:
                                        isNetworkVolume = true;
                                        break;
                                }
                            }

                            DevBroadcastVolume data = new DevBroadcastVolume();
                            data.AffectsMedia = affectsMedia;
                            data.IsNetworkVolume = isNetworkVolume;
                            data.LogicalUnits = logicalUnits;
                            SendDeviceChangeEvent(eventType, data);
                        }
                        break;

                    case 3:
                        {
                            String name;

                            // A port payload needs at least 16 bytes, so at least two UTF-16
                            // characters follow the header.
                            if(longParamLength < 16)
                            {
                                logMessageString = logMessageString + "LPARAM (PORT) size (" + longParamLength + ") is invalid (" + eventType + ", DBT_DEVTYP_PORT)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            // The name runs as UTF-16 from byte 12 to the end of the payload, and
                            // trailing NUL characters are then removed.
                            name = Encoding.Unicode.GetString(message.LongParam, 12, longParamLength - 12);

                            name = name.TrimEnd(new Char[] { '\0' });

                            DevBroadcastPort data = new DevBroadcastPort();
                            data.Name = name;
                            SendDeviceChangeEvent(eventType, data);
                        }
                        break;

                    case 5:
                        {
                            // 32 bytes covers the 12-byte header, the 16-byte class GUID in bytes
                            // 12 to 27, and at least two UTF-16 characters of name.
                            if(longParamLength < 32)
                            {
                                logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) size (" + longParamLength + ") is invalid (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            Byte[] classGuidBytes = new Byte[16];
                            int index = 0;

                            do
                            {
                                // Copies bytes 12 to 27, which become the class GUID through the
                                // Guid(byte[]) constructor.
                                classGuidBytes[index] = message.LongParam[index + 12];
                                ++index;
                            }
                            while(index < 16);

                            String nameString;

                            // The interface name starts at byte 28 and is decoded as UTF-16.
                            nameString = Encoding.Unicode.GetString(message.LongParam, 28, longParamLength - 28);

                            nameString = nameString.TrimEnd(new Char[] { '\0' });

                            if(!nameString.StartsWith(@"\\?\", StringComparison.Ordinal))
                            {
                                logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has invalid start (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            // The instance ID lies between the 4-character \\?\ prefix and the
                            // last "#{". A result below 4, including -1 when "#{" is absent, is
                            // rejected.
                            int instanceIdEndIndex = nameString.LastIndexOf("#{");

                            if(instanceIdEndIndex < 4)
                            {
                                logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has no instance ID end (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            // For the name \\?\USB#VID_1234&PID_5678#ABC#{...}, this gives
                            // "USB#VID_1234&PID_5678#ABC", with the first hash at 3, the second at
                            // 21 and the last index at 24.
                            String instanceId = nameString.Substring(4, instanceIdEndIndex - 4);

                            int firstHashIndex = instanceId.IndexOf('#');

                            // The first '#' must have at least one character before it.
                            if(firstHashIndex < 1)
                            {
                                logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has wrong first hash (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            int secondHashIndex = instanceId.IndexOf('#', firstHashIndex + 1);
                            int lastIndex = instanceId.Length - 1;

                            // At least one character must lie between the two hashes, and the
                            // second hash cannot be the last character. A missing second hash
                            // gives -1 and also fails here.
                            if((secondHashIndex < firstHashIndex + 2) || secondHashIndex == lastIndex)
                            {
                                logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has wrong second hash (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                continue;
                            }

                            // Each '#' is replaced one for one by a backslash, so the saved
                            // indices stay valid; the example becomes "USB\VID_1234&PID_5678\ABC".
                            instanceId = instanceId.Remove(firstHashIndex, 1);
                            instanceId = instanceId.Insert(firstHashIndex, @"\");

                            instanceId = instanceId.Remove(secondHashIndex, 1);
                            instanceId = instanceId.Insert(secondHashIndex, @"\");

                            instanceId = instanceId.ToUpperInvariant();

                            Guid networkAdapterUniqueIdGuid = Guid.Empty;

                            // An optional network adapter GUID follows "}\{" after the class GUID.
                            // When that sequence is absent, IndexOf returns -1 and the identifier
                            // stays Guid.Empty.
                            int networkAdapterGuidStartIndex = nameString.IndexOf(@"}\{", instanceIdEndIndex + 2);

                            if(networkAdapterGuidStartIndex > (instanceIdEndIndex + 1))
                            {
                                // Moves the start past "}\" onto the opening "{", so the substring
                                // below includes both braces.
                                networkAdapterGuidStartIndex += 2;
                                Int32 networkAdapterGuidEndIndex = nameString.IndexOf('}', networkAdapterGuidStartIndex + 1);

                                if(networkAdapterGuidEndIndex <= networkAdapterGuidStartIndex)
                                {
                                    logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has no network adapter GUID end (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                    Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                    continue;
                                }

                                String networkAdapterGuidString = nameString.Substring(networkAdapterGuidStartIndex, networkAdapterGuidEndIndex - networkAdapterGuidStartIndex + 1);

                                try
                                {
                                    // The Guid constructor throws on text in a bad format; that
                                    // failure is logged and the message skipped.
                                    Guid newNetworkAdapterUniqueIdGuid = new Guid(networkAdapterGuidString);
                                    networkAdapterUniqueIdGuid = newNetworkAdapterUniqueIdGuid;
                                }
                                catch(Exception)
                                {
                                    logMessageString = logMessageString + "LPARAM (DEVICE INTERFACE) name (" + nameString + ") has wrong network adapter GUID (" + eventType + ", DBT_DEVTYP_DEVICEINTERFACE)";
                                    Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                                    continue;
                                }
                            }

                            DevBroadcastDeviceInterface data = new DevBroadcastDeviceInterface();
                            Guid newClassGuid = new Guid(classGuidBytes);
                            data.ClassGuid = newClassGuid;
                            data.InstanceId = instanceId;
                            data.NetworkAdapterUniqueId = networkAdapterUniqueIdGuid;

                            SendDeviceChangeEvent(eventType, data);
                        }
                        break;

                    default:
                        logMessageString = logMessageString + "LPARAM device type (" + deviceType + ") is invalid (" + eventType + ", " + longParamLength + ")";
                        Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + logMessageString);
                        continue;
                }
            }
        }

        private void SendDeviceChangeEvent(DbtType eventType, DevBroadcastHdr eventData)
        {
            DeviceChangeEvent e = new DeviceChangeEvent();
            e.Type = eventType;
            e.Data = eventData;

            // The local copy keeps a concurrent remove from nulling the delegate between the check
            // and the call. Subscribers run on the extra thread.
            Action<DeviceChangeEvent> localdeviceChange = deviceChange;

            if(localdeviceChange != null)
            {
                localdeviceChange(e);
            }
        }

        private static void LogInfo(String info)
        {
            Win32HelperLogger.Log(TraceLevel.Info, "OSMP " + info);
        }

        private static void LogError(String error)
        {
            Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + error);
        }
        /// <summary>
        /// Reads GetLastError first, before other calls can change it. Error 5 is logged as "5
        /// (0x00000005)".
        /// </summary>
        private static void LogFunctionAndLastError(String cliFunctionName, String win32FunctionName)
        {
            var lastError = Module1.GetLastError();
            String lastErrorDec = lastError.ToString();
            String lastErrorStr = lastErrorDec + " (0x" + lastError.ToString("X8") + ")";
            String error = cliFunctionName + ": " + win32FunctionName + " fails - error " + lastErrorStr;
            Win32HelperLogger.Log(TraceLevel.Error, "OSMP " + error);
        }
    }
}
