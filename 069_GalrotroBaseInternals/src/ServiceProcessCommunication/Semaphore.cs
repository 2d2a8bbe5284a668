/*
 * Wraps a named Win32 semaphore so that separate processes can coordinate with it. CreateSemaphore
 * makes the object with the given initial and maximum counts, and OpenSemaphore attaches to an
 * existing one by name. The handle stored by either factory is used by every wait and release, and
 * Dispose closes it. The blocking Acquire waits in short slices so that thread interrupts can get
 * through.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    sealed class Semaphore : IDisposable
    {
        #region Private fields.

        readonly IWin32Kernel32Dll kernel32Api;
        IntPtr handle;
        readonly uint timeout;

        #endregion

        #region Constructors / Destructors.

        private Semaphore(IWin32Kernel32Dll kernel32Api)
        {
            this.kernel32Api = kernel32Api;
            // Length in milliseconds of each wait slice in the blocking Acquire, which waits again
            // after every timed-out slice.
            timeout = 500;
        }

        #endregion

        #region Interface.

        public static Semaphore CreateSemaphore(IWin32Kernel32Dll kernel32Api, IntPtr semaphoreAttributes, int initialCount, int maximumCount, string name)
        {
            Semaphore semaphore = new Semaphore(kernel32Api);
            
            semaphore.handle = PlatformInvoke.CreateSemaphore(semaphoreAttributes, initialCount, maximumCount, name);
            if (semaphore.handle == IntPtr.Zero)
            {
                throw new Exception(LastError("CreateSemaphore"));
            }
            
            return semaphore;
        }

        public static Semaphore OpenSemaphore(IWin32Kernel32Dll kernel32Api, string name)
        {
            Semaphore semaphore = new Semaphore(kernel32Api);

            // SYNCHRONIZE allows waiting on the handle and SEMAPHORE_MODIFY_STATE allows releasing
            // it; the true argument makes the handle inheritable.
            uint SYNCHRONIZE = 0x00100000;
            uint SEMAPHORE_MODIFY_STATE = 0x00000002;

            uint flags = SYNCHRONIZE | SEMAPHORE_MODIFY_STATE;

            semaphore.handle = Win32.Kernel32Dll.CliOpenSemaphoreW(flags, true, name);
            if (semaphore.handle == IntPtr.Zero)
            {
                throw new Exception("OpenSemaphore");
            }

            return semaphore;
        }

        public void Acquire()
        {
            uint retVal;
            //retry if 0x00000102 is returned
            do
            {
                // A result of 0 is WAIT_OBJECT_0, meaning the count was taken; 0x102 is
                // WAIT_TIMEOUT, which repeats the loop.
                retVal = Win32.Kernel32Dll.CliWaitForSingleObject(handle, timeout);
                try
                {
                    // Sleep(0) after each wait gives Thread.Interrupt a point to raise
                    // ThreadInterruptedException, even if the semaphore is never signaled.
                    Thread.Sleep(0);
                }
                catch(ThreadInterruptedException)
                {
                    if (retVal == 0x00000000)
                    {
                        //following ReaderWriterLock.AcquireWriterLock() pattern, if the thread 
                        //is interrupted after we have acquired the semaphore we should release 
                        //it before re-throwing the exception
                        int previousReleaseCount;
                        Win32.Kernel32Dll.CliReleaseSemaphore(handle, 1, out previousReleaseCount);
                    }
                    throw;
                }
                if (retVal == 0x00000000)
                {
                    return;
                }
                
            } while (retVal == 0x00000102);

            // Any other wait result, such as a failed or abandoned wait, ends the loop with an
            // exception.
            throw new Exception("Acquire");
        }

        public bool Acquire(uint timeoutInterval)
        {
            // Makes one wait with the caller's timeout; any result other than a successful wait,
            // including a failure, returns false.
            uint retVal = Win32.Kernel32Dll.CliWaitForSingleObject(handle, timeoutInterval);
            if(retVal == 0x00000000)
            {
                return true;
            }
            return false;
        }

        public void Release()
        {
            int previousReleaseCount;
            // Raises the count by one. Windows refuses if that would go past the maximum count,
            // and that refusal surfaces here as an exception.
            if (!Win32.Kernel32Dll.CliReleaseSemaphore(handle, 1, out previousReleaseCount))
            {
                throw new Exception("Release");
            }
        }

        public void Dispose()
        {
            // The handle is zeroed only after it closes successfully, so a later Dispose does not
            // close it again.
            if (handle != IntPtr.Zero)
            {
                if (kernel32Api.CliCloseHandle(handle))
                {
                    handle = IntPtr.Zero;
                }
            }
        }

        #endregion

        #region Private methods.

        private static string LastError(string function)
        {
            return string.Format("{0}() has failed: last error = {1}.", function, Marshal.GetLastWin32Error().ToString());
        }

        #endregion
    }
}
