using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Win32
{
    public partial class Kernel32Dll : IWin32Kernel32Dll
    {
        #region Singleton

        private static readonly object singletonLock = new object();
        private static Kernel32Dll singleton = null;

        /// <summary>
        /// Lazily creates the single instance under a lock so concurrent first calls share one
        /// object.
        /// </summary>
        public static Kernel32Dll GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new Kernel32Dll();
                }
                return singleton;
            }
        }
        private Kernel32Dll()
        {
        }
        #endregion

        #region Interface - IWin32Kernel32Dll

        /// <summary>
        /// Returns false and logs the last error when the handle cannot be closed; exceptions are
        /// logged and turned into false rather than thrown.
        /// </summary>
        public virtual bool CliCloseHandle(IntPtr objectHandle)
        {
            unsafe
            {
                try
                {
                    if ((CloseHandle(objectHandle.ToPointer()) == 0))
                    {
                        LogFunctionAndLastError("CliCloseHandle", "CloseHandle");
                        return false;
                    }
                    return true;
                }
                catch (Exception Ex)
                {
                    Win32Common.LogError(Ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// The 64-bit offset is split into high and low 32-bit halves for the native call, e.g.
        /// 0x1_0000_2000 gives high 1 and low 0x2000. The byte count is truncated to 32 bits, so
        /// only values below 4 GiB map as asked. baseAddress is always IntPtr.Zero on failure.
        /// </summary>
        public virtual bool CliMapViewOfFile(IntPtr fileMappingHandle,
                                             Win32FileMap desiredAccess,
                                             long fileOffset,
                                             long numberOfBytesToMap,
                                             out IntPtr baseAddress)
        {
            unsafe
            {
                try
                {
                    // Set first so the out parameter is defined even if a later step throws.
                    baseAddress = IntPtr.Zero;
                    void* afileMappingHandle = fileMappingHandle.ToPointer();
                    uint adesiredAccess = Win32FileMapToUint(desiredAccess);
                    uint afileOffsetHigh = (uint)(fileOffset >> 32);
                    uint afileOffsetLow = (uint)(fileOffset);
                    uint anumberOfBytesToMap = (uint)(numberOfBytesToMap);
                    void* pResult = MapViewOfFile(afileMappingHandle,
                                                   adesiredAccess,
                                                   afileOffsetHigh,
                                                   afileOffsetLow,
                                                   anumberOfBytesToMap);
                    if (pResult == null)
                    {
                        LogFunctionAndLastError("CliMapViewOfFile", "MapViewOfFile");
                        return false;
                    }
                    IntPtr lpBaseAddress = new IntPtr(pResult);
                    baseAddress = lpBaseAddress;
                    return true;
                }
                catch (Exception Ex)
                {
                    baseAddress = IntPtr.Zero;
                    Win32Common.LogError(Ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Passing -1 for both minimum and maximum asks the system to trim the process working set
        /// as far as possible; it does not set a size.
        /// </summary>
        public virtual bool CliSetProcessWorkingSetSize(IntPtr process)
        {
            unsafe
            {
                try
                {
                    void* aprocess = process.ToPointer();
                    uint adwMinimumWorkingSetSize = unchecked((uint)(-1));
                    uint adwMaximumWorkingSetSize = unchecked((uint)(-1));
                    if ((SetProcessWorkingSetSize(aprocess, adwMinimumWorkingSetSize, adwMaximumWorkingSetSize) == 0))
                    {
                        LogFunctionAndLastError("CliSetProcessWorkingSetSize", "SetProcessWorkingSetSize");
                        return false;
                    }
                    return true;
                }
                catch (Exception Ex)
                {
                    Win32Common.LogError(Ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Logs the last error and returns false when the view cannot be unmapped.
        /// </summary>
        public virtual bool CliUnmapViewOfFile(IntPtr baseAddress)
        {
            unsafe
            {
                try
                {
                    if ((UnmapViewOfFile(baseAddress.ToPointer()) != 0))
                    {
                        return true;
                    }

                    LogFunctionAndLastError("CliUnmapViewOfFile", "UnmapViewOfFile");
                    return false;
                }
                catch (Exception Ex)
                {
                    Win32Common.LogError(Ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Waits with an infinite timeout (-1 as unsigned), so the call blocks until the object is
        /// signalled. Any result other than 0, the signalled code, is logged with its numeric value
        /// and reported as false.
        /// </summary>
        public virtual bool CliWaitForSingleObject(IntPtr objectHandle)
        {
            unsafe
            {
                try
                {
                    void* aobjectHandle = objectHandle.ToPointer();
                    uint adwMilliseconds = unchecked((uint)(-1));
                    uint result = WaitForSingleObject(aobjectHandle, adwMilliseconds);
                    if (result != 0)
                    {
                        LogFunctionAndError("CliWaitForSingleObject", "WaitForSingleObject", result);
                        return false;
                    }
                    return true;
                }
                catch (Exception Ex)
                {
                    Win32Common.LogError(Ex.ToString());
                    return false;
                }
            }        
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Unlike the instance methods, this rethrows a plain Exception after logging instead of
        /// returning a failure value, because no sentinel thread id is available.
        /// </summary>
        public static uint CliGetCurrentThreadId()
        {
            unsafe
            {
                uint result;
                try
                {
                    result = GetCurrentThreadId();
                }
                catch (Exception Ex)
                {
                    Win32Common.LogError(Ex.ToString());
                    throw new Exception("CliGetCurrentThreadId");
                }

                return result;
            }
        }

        #endregion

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
}
