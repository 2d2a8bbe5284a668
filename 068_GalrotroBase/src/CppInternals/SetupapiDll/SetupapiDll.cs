/*
 * Lists the instance ids of the devices that a setup class query selects, through one shared
 * instance. CliSetupDiGetClassDevs converts the contract flags to DIGCF_ bits with ToNative and
 * opens a device information set. It then walks the set by index until the end-of-items error,
 * copies each member's instance id into the caller's list, and destroys the set on every exit.
 * Failures are logged through Win32Common and reported as false, and the raw setupapi.dll entry
 * points live in the shared Imports class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.SetupapiDll
{
    /// <summary>
    /// Single instance wrapping the setup API call that lists device instances. It is reachable
    /// only through GetObject.
    /// </summary>
    class SetupapiDll : IWin32SetupapiDll
    {
        /*
         * Singleton machinery posing as a class constructor.
         */
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Stays null until the first GetObject call and is never reset after that, so the instance
        /// lives for the rest of the process.
        /// </summary>
        private static SetupapiDll singleton = null;

        public static SetupapiDll GetObject()
        {
            // Check and creation happen under one lock, so every caller gets the same instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SetupapiDll();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Being private, this constructor ensures that the instance in singleton is the only one.
        /// </summary>
        private SetupapiDll()
        {
        }

        /*
         * Wrapping
         */

        private const uint DIGCF_DEFAULT = 0x00000001;
        private const uint DIGCF_PRESENT = 0x00000002;
        private const uint DIGCF_ALLCLASSES = 0x00000004;
        private const uint DIGCF_PROFILE = 0x00000008;
        private const uint DIGCF_DEVICEINTERFACE = 0x00000010;
        private const int ERROR_NO_MORE_ITEMS = 259;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Fills the list with the instance ids of the devices of the class (or of all classes)
        /// that the flags select, optionally only those of one enumerator such as "USB".
        /// </summary>
        public virtual bool CliSetupDiGetClassDevs(Guid classGuid, string enumerator, Win32Digcf digcf, IList<string> deviceInstanceIds)
        {
            if (deviceInstanceIds == null)
            {
                throw new ArgumentNullException("deviceInstanceIds");
            }
            // The list is cleared before any native call. On failure it can still hold the ids
            // that were read before the error.
            deviceInstanceIds.Clear();
            try
            {
                unsafe
                {
                    void* deviceInfoSet;
                    // When the string is null, fixed yields a null pointer, so no enumerator
                    // filter is passed.
                    fixed (char* pEnumerator = enumerator)
                    {
                        // With DIGCF_ALLCLASSES the class guid is ignored, so none is passed.
                        Guid* pClassGuid = ((digcf & Win32Digcf.AllClasses) != 0) ? null : &classGuid;
                        deviceInfoSet = Imports.SetupDiGetClassDevsW(pClassGuid, pEnumerator, null, ToNative(digcf));
                    }
                    // Both null and the all-ones handle value count as a failed open. The last
                    // error is still set from the call just above.
                    if (deviceInfoSet == null || deviceInfoSet == (void*)(-1))
                    {
                        LogFunctionAndLastError("CliSetupDiGetClassDevs", "SetupDiGetClassDevs");
                        return false;
                    }
                    try
                    {
                        SP_DEVINFO_DATA deviceInfoData;
                        // The buffer is allocated once, outside the loop, and reused for every
                        // device. It holds 201 chars: the maximum id length plus the terminating
                        // null.
                        char* buffer = stackalloc char[Imports.MAX_DEVICE_ID_LEN + 1];
                        for (uint index = 0; ; index++)
                        {
                            // The size must be set before every enumeration call, because the
                            // native side checks it against the layout it expects.
                            deviceInfoData.cbSize = (uint)sizeof(SP_DEVINFO_DATA);
                            if (Imports.SetupDiEnumDeviceInfo(deviceInfoSet, index, &deviceInfoData) == 0)
                            {
                                int error = Marshal.GetLastWin32Error();
                                // This error marks the normal end of the set and is the only path
                                // that returns true. An empty set returns true with an empty list.
                                if (error == ERROR_NO_MORE_ITEMS)
                                {
                                    return true;
                                }
                                LogFunctionAndError("CliSetupDiGetClassDevs", "SetupDiEnumDeviceInfo", (uint)error);
                                return false;
                            }
                            uint requiredSize;
                            if (Imports.SetupDiGetDeviceInstanceIdW(deviceInfoSet, &deviceInfoData, buffer, Imports.MAX_DEVICE_ID_LEN + 1, &requiredSize) == 0)
                            {
                                LogFunctionAndLastError("CliSetupDiGetClassDevs", "SetupDiGetDeviceInstanceId");
                                // A device whose id cannot be read is logged and skipped, and
                                // enumeration continues with the next index.
                                continue;
                            }
                            // The string is read from the buffer up to the first null char.
                            deviceInstanceIds.Add(new string(buffer));
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the loop, including both returns and any
                        // exception, so the set is always destroyed.
                        Imports.SetupDiDestroyDeviceInfoList(deviceInfoSet);
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The contract's flags are numbered differently from the DIGCF_ values.
        /// </summary>
        private static uint ToNative(Win32Digcf digcf)
        {
            uint flags = 0;
            if ((digcf & Win32Digcf.Default) != 0) flags |= DIGCF_DEFAULT;
            if ((digcf & Win32Digcf.Present) != 0) flags |= DIGCF_PRESENT;
            if ((digcf & Win32Digcf.AllClasses) != 0) flags |= DIGCF_ALLCLASSES;
            if ((digcf & Win32Digcf.Profile) != 0) flags |= DIGCF_PROFILE;
            if ((digcf & Win32Digcf.DeviceInterface) != 0) flags |= DIGCF_DEVICEINTERFACE;
            return flags;
        }

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        private static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
        }

        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }
    }

    /// <summary>
    /// The sequential layout must match the native structure. Its size is 4+16+4+4 = 28 bytes on
    /// 32-bit and 32 bytes on 64-bit, because the pointer-sized Reserved field is aligned to 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SP_DEVINFO_DATA
    {
        public uint cbSize;
        public Guid ClassGuid;
        public uint DevInst;
        public UIntPtr Reserved;
    }
}

namespace Galrotro.Base.CppInternals
{
    using Galrotro.Base.CppInternals.SetupapiDll;

    internal static unsafe partial class Imports
    {
        public const int MAX_DEVICE_ID_LEN = 200;

        /// <summary>
        /// SetLastError = true keeps the native error code available to Marshal.GetLastWin32Error
        /// and to the last-error logging after a failed call.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern void* SetupDiGetClassDevsW(Guid* ClassGuid, char* Enumerator, void* hwndParent, uint Flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiEnumDeviceInfo(void* DeviceInfoSet, uint MemberIndex, SP_DEVINFO_DATA* DeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int SetupDiGetDeviceInstanceIdW(void* DeviceInfoSet, SP_DEVINFO_DATA* DeviceInfoData, char* DeviceInstanceId, uint DeviceInstanceIdSize, uint* RequiredSize);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int SetupDiDestroyDeviceInfoList(void* DeviceInfoSet);
    }
}
