/*
 * Wraps kernel32 calls for handles, events, paging-file mappings and their views, module handles,
 * short path names, working-set trimming, waits, semaphores and the current thread id. Each
 * wrapper converts managed arguments to raw pointers and native flag values. Instance methods are
 * reached through the lazily created single instance and report success as bool, with out
 * parameters reset to zero or null before the native call. The static members need no instance,
 * and three of them return a thread id, handle or wait code instead of a bool. A failed native
 * call is logged with the wrapper's and the API's names, and managed exceptions become failure
 * results, except in CliGetCurrentThreadId, which throws. Views from CliMapViewOfFile are released
 * with CliUnmapViewOfFile, and handles from the create and open methods with CliCloseHandle.
 */
using System;
using System.IO.Pipes;
using System.ServiceProcess;
using System.Threading;
using System.Security.Cryptography;
using System.Security.Principal;
using Galrotro.Base.CppInternals;


namespace Galrotro.Base.Win32
{
    public class Kernel32Dll : Galrotro.Base.Contracts.IWin32Kernel32Dll
    {
        // singleton stuff
        private static readonly object singletonLock = new object();
        private static Kernel32Dll singleton = null;

        /// <summary>
        /// The lock makes first-time creation happen once even with concurrent callers, and the
        /// finally releases it if the constructor throws.
        /// </summary>
        public static Kernel32Dll GetObject()
        { 
            System.Threading.Monitor.Enter(singletonLock);
            try
            {
                if (singleton == null)
                {
                    singleton = new Kernel32Dll();
                } 
                return singleton;
            }
            finally
            {
                System.Threading.Monitor.Exit(singletonLock);
            }
        }

        private Kernel32Dll()
        {
        }


        /// <summary>
        /// Closes a kernel handle such as those returned by the create and open methods here. A
        /// nonzero result means success; zero is logged and gives false.
        /// </summary>
        public virtual unsafe bool CliCloseHandle(IntPtr objectHandle)
        {
            try
            {
                int bOK = Imports.CloseHandle(objectHandle.ToPointer());
                if (bOK == 0)
                {
                    LogFunctionAndLastError("CliCloseHandle", "CloseHandle");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates an unnamed or named event with default security; eventHandle is IntPtr.Zero on
        /// failure.
        /// </summary>
        public virtual bool CliCreateEvent(bool manualReset, bool initialState, string name, out IntPtr eventHandle)
        {
            unsafe
            {
                eventHandle = IntPtr.Zero;
                try
                {
                    // Pinning a null name yields a null pointer, which creates an unnamed event.
                    // With a name, CreateEventW returns the existing event of that name if there
                    // is one, and that also counts as success.
                    fixed (char* lpName = name)
                    {
                        // The booleans become the 1 or 0 that the native BOOL parameters expect.
                        void* hEvent = Imports.CreateEventW(null, manualReset ? 1 : 0, initialState ? 1 : 0, lpName);
                        if (hEvent == null)
                        {
                            LogFunctionAndLastError("CliCreateEvent", "CreateEventW");
                            return false;
                        }

                        eventHandle = new IntPtr(hEvent);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates a named mapping backed by the paging file; the 64-bit size is split into halves
        /// as in CliMapViewOfFile.
        /// </summary>
        public virtual bool CliCreateFileMapping(Galrotro.Base.Contracts.Win32Page pageProtection, Int64 maximumSize, string name, out IntPtr fileMappingHandle)
        {
            unsafe
            {
                fileMappingHandle = IntPtr.Zero;
                try
                {
                    // ReadOnly and ReadWrite map to their system flags; every other value becomes 0.
                    uint flProtect = pageProtection == Galrotro.Base.Contracts.Win32Page.ReadOnly ? Imports.PAGE_READONLY : pageProtection == Galrotro.Base.Contracts.Win32Page.ReadWrite ? Imports.PAGE_READWRITE : 0;
                    // For example, maximumSize 0x1_0000_0010 (4 GiB + 16 bytes) gives highSize 1
                    // and lowSize 0x10.
                    uint highSize = (uint)(maximumSize >> 32);
                    uint lowSize = (uint)(maximumSize);
                    // INVALID_HANDLE_VALUE as the file handle asks for a mapping in the paging file.
                    void* hFile = new IntPtr(-1).ToPointer();
                    fixed (char* lpName = name)
                    {
                        void* hFileMapping = Imports.CreateFileMappingW(hFile, null, flProtect, highSize, lowSize, lpName);
                        // CreateFileMappingW signals failure with null rather than
                        // INVALID_HANDLE_VALUE, so only null is checked. An existing mapping with
                        // the same name is returned and counts as success.
                        if (hFileMapping == null)
                        {
                            LogFunctionAndLastError("CliCreateFileMapping", "CreateFileMappingW");
                            return false;
                        }

                        fileMappingHandle = new IntPtr(hFileMapping);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// A null moduleName gives the handle of the process's own executable.
        /// </summary>
        public virtual bool CliGetModuleHandle(string moduleName, out IntPtr moduleHandle)
        {
            unsafe
            {
                moduleHandle = IntPtr.Zero;
                try
                {
                    // The handle GetModuleHandleW returns is not reference-counted, so it must not
                    // be passed to CliCloseHandle.
                    fixed (char* lpModuleName = moduleName)
                    {
                        void* hModule = Imports.GetModuleHandleW(lpModuleName);
                        if (hModule == null)
                        {
                            LogFunctionAndLastError("CliGetModuleHandle", "GetModuleHandleW");
                            return false;
                        }

                        moduleHandle = new IntPtr(hModule);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Asks first for the length the short path needs, then fetches it; shortPath is null on
        /// failure.
        /// </summary>
        public virtual bool CliGetShortPathName(string longPath, out string shortPath)
        {
            unsafe
            {
                shortPath = null;
                try
                {
                    fixed (char* lpszLongPath = longPath)
                    {
                        // The first pass, with no buffer, returns the size needed including the
                        // terminating null, or 0 if the path cannot be resolved.
                        uint cchBuffer = Imports.GetShortPathNameW(lpszLongPath, null, 0);
                        if (cchBuffer == 0)
                        {
                            LogFunctionAndLastError("CliGetShortPathName", "GetShortPathNameW");
                            return false;
                        }

                        // For example, for a short path of 11 characters the first call returns
                        // 12, so the buffer holds 12 chars and the second call returns 11.
                        char[] buffer = new char[cchBuffer];
                        fixed (char* lpszShortPath = buffer)
                        {
                            uint length = Imports.GetShortPathNameW(lpszLongPath, lpszShortPath, cchBuffer);
                            // A second result of cchBuffer or more means the buffer was too small,
                            // as when the path changes between the two calls. That case is treated
                            // as failure and not retried.
                            if (length == 0 || length >= cchBuffer)
                            {
                                LogFunctionAndLastError("CliGetShortPathName", "GetShortPathNameW");
                                return false;
                            }

                            // The length excludes the null, so the string is built from exactly
                            // the returned characters.
                            shortPath = new string(lpszShortPath, 0, (int)length);
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Opens a named mapping; desiredAccess maps as in CliMapViewOfFile.
        /// </summary>
        public virtual bool CliOpenFileMapping(Galrotro.Base.Contracts.Win32FileMap desiredAccess, bool inheritHandle, string name, out IntPtr fileMappingHandle)
        {
            unsafe
            {
                fileMappingHandle = IntPtr.Zero;
                try
                {
                    // Read and Write become the read or write access right, and any other value
                    // becomes 0.
                    uint dwDesiredAccess = desiredAccess == Galrotro.Base.Contracts.Win32FileMap.Read ? Imports.FILE_MAP_READ : desiredAccess == Galrotro.Base.Contracts.Win32FileMap.Write ? Imports.FILE_MAP_WRITE : 0;
                    fixed (char* lpName = name)
                    {
                        // Returns null, which is logged, if no mapping of that name exists.
                        // inheritHandle becomes the native 1 or 0.
                        void* hFileMapping = Imports.OpenFileMappingW(dwDesiredAccess, inheritHandle ? 1 : 0, lpName);
                        if (hFileMapping == null)
                        {
                            LogFunctionAndLastError("CliOpenFileMapping", "OpenFileMappingW");
                            return false;
                        }

                        fileMappingHandle = new IntPtr(hFileMapping);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Maps a view of the mapping into the process and passes out its start address. The offset
        /// must be a multiple of the system allocation granularity, or MapViewOfFile fails and the
        /// failure is logged.
        /// </summary>
        public virtual bool CliMapViewOfFile(IntPtr fileMappingHandle, Galrotro.Base.Contracts.Win32FileMap desiredAccess, Int64 fileOffset, Int64 numberOfBytesToMap, out IntPtr baseAddress)
        {
            unsafe
            {
                baseAddress = IntPtr.Zero;
                try
                {
                    void* hFileMappingObject = fileMappingHandle.ToPointer();
                    uint dwDesiredAccess = desiredAccess == Galrotro.Base.Contracts.Win32FileMap.Read ? Imports.FILE_MAP_READ : desiredAccess == Galrotro.Base.Contracts.Win32FileMap.Write ? Imports.FILE_MAP_WRITE : 0;

                    // The offset is split the same way as the mapping size: fileOffset
                    // 0x2_0001_0000 gives highOffset 2 and lowOffset 0x10000.
                    uint highOffset = (uint)(fileOffset >> 32);
                    uint lowOffset = (uint)(fileOffset);
                    // Only the low 32 bits of numberOfBytesToMap reach the call. A count of 0 maps
                    // from the offset to the end of the mapping.
                    uint dwWindowsSize = (uint)(numberOfBytesToMap);
                    void* pBaseAddress = Imports.MapViewOfFile(hFileMappingObject, dwDesiredAccess, highOffset,  lowOffset, new UIntPtr(dwWindowsSize));
                    if (pBaseAddress == null)
                    {
                        LogFunctionAndLastError("CliMapViewOfFile", "MapViewOfFile");
                        return false;
                    }

                    baseAddress = new IntPtr(pBaseAddress);
                    return true;
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Trims the working set of the given process. The handle needs PROCESS_SET_QUOTA access,
        /// or the call fails, is logged and gives false.
        /// </summary>
        public virtual bool CliSetProcessWorkingSetSize(IntPtr process)
        {
            try
            {
                unsafe
                {
                    void* hProcess = process.ToPointer();
                    // Passing the all-bits-set pointer-sized value for both the minimum and the
                    // maximum asks the system to trim as much of the process's working set as it
                    // can.
                    UIntPtr hScalingFactor = UIntPtr.Size == 8 ? new UIntPtr(ulong.MaxValue) : new UIntPtr(uint.MaxValue);
                    int bOK = Imports.SetProcessWorkingSetSize(hProcess, hScalingFactor, hScalingFactor);
                    if (bOK == 0)
                    {
                        LogFunctionAndLastError("CliSetProcessWorkingSetSize", "SetProcessWorkingSetSize");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Takes the exact base address that CliMapViewOfFile passed out. Any other address fails
        /// and is logged.
        /// </summary>
        public virtual bool CliUnmapViewOfFile(IntPtr baseAddress)
        {
            try
            {
                unsafe
                {
                    int bOK = Imports.UnmapViewOfFile(baseAddress.ToPointer());
                    if (bOK != 0)
                    {
                        return true;
                    }
                    LogFunctionAndLastError("CliUnmapViewOfFile", "UnmapViewOfFile");
                    return false;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Waits with no timeout: uint.MaxValue is INFINITE, so the call returns only once the
        /// object is signaled or the wait ends some other way.
        /// </summary>
        public virtual bool CliWaitForSingleObject(IntPtr objectHandle)
        {
            try
            {
                unsafe
                {
                    void* hObjectHandle = objectHandle.ToPointer();
                    uint dwMilliseconds = uint.MaxValue;
                    uint dwWinError = Imports.WaitForSingleObject(hObjectHandle, dwMilliseconds);
                    // Any result other than 0 (WAIT_OBJECT_0), such as an abandoned mutex or
                    // WAIT_FAILED, is logged and gives false. The logged value is the wait result,
                    // not a last-error code.
                    if (dwWinError != 0)
                    {
                        LogFunctionAndError("CliWaitForSingleObject", "WaitForSingleObject", dwWinError);
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// If the call throws, the exception is logged and replaced by a new one carrying only the
        /// method name, so callers never receive the original exception.
        /// </summary>
        public static uint CliGetCurrentThreadId()
        {
            try
            {
                uint dwThreadId = Imports.GetCurrentThreadId();
                return dwThreadId;
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                throw new Exception("CliGetCurrentThreadId");
            }
        }

        /// <summary>
        /// Opens a named semaphore; returns IntPtr.Zero on failure, with the reason logged.
        /// </summary>
        public static IntPtr CliOpenSemaphoreW(uint desiredAccess, bool inheritHandle, string name)
        {
            unsafe
            {
                try
                {
                    // desiredAccess is passed through as raw native access bits. A missing
                    // semaphore gives null, which is logged and returned as IntPtr.Zero.
                    fixed (char* lpName = name)
                    {
                        void* hSemaphore = Imports.OpenSemaphoreW(desiredAccess, inheritHandle ? 1 : 0, lpName);
                        if (hSemaphore == null)
                        {
                            LogFunctionAndLastError("CliOpenSemaphoreW", "OpenSemaphoreW");
                            return IntPtr.Zero;
                        }

                        return new IntPtr(hSemaphore);
                    }
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Waits up to the given time and returns the system's result as is (0 signaled, 258 timed
        /// out); an exception is logged and gives WAIT_FAILED.
        /// </summary>
        public static uint CliWaitForSingleObject(IntPtr objectHandle, uint milliseconds)
        {
            unsafe
            {
                try
                {
                    // Nothing is logged on a native failure here, so callers must check the
                    // returned code. WAIT_FAILED from the system and WAIT_FAILED from the catch
                    // look the same.
                    return Imports.WaitForSingleObject(objectHandle.ToPointer(), milliseconds);
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return Imports.WAIT_FAILED;
                }
            }
        }

        /// <summary>
        /// Returns false if the count could not be raised; previousCount is 0 then.
        /// </summary>
        public static bool CliReleaseSemaphore(IntPtr semaphoreHandle, int releaseCount, out int previousCount)
        {
            unsafe
            {
                previousCount = 0;
                try
                {
                    int lPreviousCount = 0;
                    // The previous count goes into a local and is copied out only on success.
                    // ReleaseSemaphore fails if the release would push the count past the
                    // semaphore's maximum.
                    int bOK = Imports.ReleaseSemaphore(semaphoreHandle.ToPointer(), releaseCount, &lPreviousCount);
                    if (bOK == 0)
                    {
                        LogFunctionAndLastError("CliReleaseSemaphore", "ReleaseSemaphore");
                        return false;
                    }

                    previousCount = lPreviousCount;
                    return true;
                }
                catch (Exception e)
                {
                    Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                    return false;
                }
            }
        }

        private static void LogError(string error)
        {
            Galrotro.Base.Win32.Win32Common.LogError(error);
        }

        /// <summary>
        /// Each failure path calls this directly after the failed import, with no other import in
        /// between.
        /// </summary>
        private static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            Galrotro.Base.Win32.Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
        }

        /// <summary>
        /// Used for results that are not last-error codes, such as the wait result, so the value is
        /// passed in explicitly.
        /// </summary>
        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Galrotro.Base.Win32.Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }

    }
}
