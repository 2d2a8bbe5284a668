using System;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.Cfgmgr32Dll
{
    /// <summary>
    /// Single instance wrapping the configuration manager calls that walk the device tree. It is
    /// reachable only through GetObject.
    /// </summary>
    class Cfgmgr32Dll : IWin32Cfgmgr32Dll
    {
        /*
         * Singleton machinery posing as a class constructor.
         */
        private static readonly object singletonLock = new object();
        private static Cfgmgr32Dll singleton = null;

        public static Cfgmgr32Dll GetObject()
        {
            // Check and creation happen under one lock, so every caller gets the same instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new Cfgmgr32Dll();
                }

                return singleton;
            }
        }

        private Cfgmgr32Dll()
        {
        }

        /*
         * Wrapping
         */

        private const uint CR_SUCCESS = 0;
        private const uint CM_LOCATE_DEVNODE_NORMAL = 0;
        private const int MAX_DEVICE_ID_LEN = Imports.MAX_DEVICE_ID_LEN;

        /// <summary>
        /// Gives the instance id of a devnode; null when the call fails.
        /// </summary>
        public virtual bool CliCmGetDeviceId(int deviceInstanceHandle, out string deviceInstanceId)
        {
            deviceInstanceId = null;
            try
            {
                unsafe
                {
                    // One more character than the longest id, for the terminating zero.
                    char* buffer = stackalloc char[MAX_DEVICE_ID_LEN + 1];
                    uint result = Imports.CM_Get_Device_IDW((uint)deviceInstanceHandle, buffer, MAX_DEVICE_ID_LEN + 1, 0);
                    if (result != CR_SUCCESS)
                    {
                        LogFunctionAndError("CliCmGetDeviceId", "CM_Get_Device_ID", result);
                        return false;
                    }
                    deviceInstanceId = new string(buffer);
                    return true;
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gives the devnode of the parent device; zero when the call fails.
        /// </summary>
        public virtual bool CliCmGetParent(int deviceInstanceHandle, out int parentHandle)
        {
            parentHandle = 0;
            try
            {
                unsafe
                {
                    uint parent;
                    uint result = Imports.CM_Get_Parent(&parent, (uint)deviceInstanceHandle, 0);
                    if (result != CR_SUCCESS)
                    {
                        LogFunctionAndError("CliCmGetParent", "CM_Get_Parent", result);
                        return false;
                    }
                    parentHandle = (int)parent;
                    return true;
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gives the devnode of a device that is present; zero when there is none.
        /// </summary>
        public virtual bool CliCmLocateDevNode(string deviceInstanceId, out int deviceInstanceHandle)
        {
            deviceInstanceHandle = 0;
            try
            {
                unsafe
                {
                    uint devNode;
                    uint result;
                    fixed (char* pDeviceId = deviceInstanceId)
                    {
                        result = Imports.CM_Locate_DevNodeW(&devNode, pDeviceId, CM_LOCATE_DEVNODE_NORMAL);
                    }
                    if (result != CR_SUCCESS)
                    {
                        LogFunctionAndError("CliCmLocateDevNode", "CM_Locate_DevNode", result);
                        return false;
                    }
                    deviceInstanceHandle = (int)devNode;
                    return true;
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }
    }
}

namespace Galrotro.Base.CppInternals
{
    internal static unsafe partial class Imports
    {
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        public static extern uint CM_Locate_DevNodeW(uint* pdnDevInst, char* pDeviceID, uint ulFlags);

        [DllImport("cfgmgr32.dll")]
        public static extern uint CM_Get_Parent(uint* pdnDevInst, uint dnDevInst, uint ulFlags);

        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        public static extern uint CM_Get_Device_IDW(uint dnDevInst, char* Buffer, uint BufferLen, uint ulFlags);
    }
}
