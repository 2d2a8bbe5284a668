/*
 * Wraps a Win32 semaphore handle for Channel; the handle is named so that several processes can
 * share it. Factories create or open the handle and throw ChannelException on failure. Acquire
 * waits on it and Release gives one count back. Only Dispose goes through the injected kernel32Api
 * object; the other calls use static native wrappers.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Galrotro.Base.Contracts;

namespace Galrotro.NtServiceMessaging
{
    internal sealed class Semaphore : IDisposable
    {
        //************
        // Fields
        //************
        private const uint WAIT_OBJECT_0 = 0;
        /// <summary>
        /// Result WaitForSingleObject returns when the interval ends without the object being
        /// signalled.
        /// </summary>
        private const uint WAIT_TIMEOUT = 258;
        private readonly IWin32Kernel32Dll kernel32Api;
        private IntPtr handle;
        /// <summary>
        /// Length in milliseconds of each wait slice in the untimed Acquire; always 500.
        /// </summary>
        private readonly uint timeout;
        //********************
        // Constructor
        //********************
        private Semaphore(IWin32Kernel32Dll kernel32Api)
        {
            this.kernel32Api = kernel32Api;
            timeout = 500;
        }
        //*******************
        // Static Operations
        //*******************
        public static Semaphore CreateSemaphore(IWin32Kernel32Dll kernel32Api, IntPtr semaphoreAttributes, int initialCount, int maximumCount, string name)
        {
            var createdSemaphore = new Semaphore(kernel32Api);

            createdSemaphore.handle = Galrotro.Common.PlatformInvoke.CreateSemaphore(semaphoreAttributes, initialCount, maximumCount, name);
            if (createdSemaphore.handle == IntPtr.Zero) 
            {
                throw new ChannelException(LastError("CreateSemaphore"));
            }
            
            return createdSemaphore;
        }

        public static Semaphore OpenSemaphore(IWin32Kernel32Dll kernel32Api, string name)
        {
            var openedSemaphore = new Semaphore(kernel32Api);

            // SYNCHRONIZE | SEMAPHORE_MODIFY_STATE
            uint SEMAPHORE_ALL_ACCESS = 0x00100002u;

            // Requests handle inheritance; a name with no existing semaphore gives a zero handle
            // and a ChannelException.
            openedSemaphore.handle = Galrotro.Base.Win32.Kernel32Dll.CliOpenSemaphoreW(SEMAPHORE_ALL_ACCESS, true, name);
            
            if (openedSemaphore.handle == IntPtr.Zero) 
            {
                throw new ChannelException("OpenSemaphore");
            }

            return openedSemaphore;
        }

        //*************
        // Operations
        //*************
        public void Acquire()
        {
            // Waits without limit, in 500 ms slices, so an interrupt is noticed between slices:
            // Thread.Sleep(0) throws ThreadInterruptedException if the thread was interrupted. If
            // the interrupt follows a successful wait, the count just taken is released before
            // rethrowing so it is not lost.
            uint returnValue;
            do
            {
                returnValue = Galrotro.Base.Win32.Kernel32Dll.CliWaitForSingleObject(this.handle, this.timeout);
                try
                {
                    Thread.Sleep(0);
                }
                catch (ThreadInterruptedException)
                {
                    if (returnValue == WAIT_OBJECT_0)
                    {
                        int prev;
                        Galrotro.Base.Win32.Kernel32Dll.CliReleaseSemaphore(this.handle, 1, out prev);
                    }

                    throw;
                }

                // A signalled wait returns and a timeout loops for another slice. Any other
                // result, such as an abandoned or failed wait, ends the loop and throws.
                if (returnValue == WAIT_OBJECT_0)
                {
                    return;
                }
            }
            while (returnValue == WAIT_TIMEOUT);
            
            throw new ChannelException("Acquire");
        }

        public void Acquire(uint timeoutInterval)
        {
            // A single wait of timeoutInterval milliseconds. A timeout throws ChannelException
            // just as a failed wait does, and no interrupt check is made.
            uint returnValue = Galrotro.Base.Win32.Kernel32Dll.CliWaitForSingleObject(this.handle, timeoutInterval);
            if (returnValue != WAIT_OBJECT_0)
            {
                throw new ChannelException("Acquire");
            }
        }

        /// <summary>
        /// Gives back one count; ChannelException follows if the handle is bad or the count would
        /// pass its maximum, e.g. releasing the mutex semaphore while it is already at 1.
        /// </summary>
        public void Release()
        {
            int prev;
            if (!Galrotro.Base.Win32.Kernel32Dll.CliReleaseSemaphore(this.handle, 1, out prev))
            {
                throw new ChannelException("Release");
            }
        }

        //***************************
        // IDisposable Implementation
        //***************************
        public void Dispose()
        {
            // The handle is zeroed only when CloseHandle succeeds, so a repeat Dispose after
            // success does nothing, and one after a failed close tries again.
            if (this.handle != IntPtr.Zero && kernel32Api.CliCloseHandle(handle))
            {
                this.handle = IntPtr.Zero;
            }
        }

        //********************
        // Auxiliary Routines
        //********************

        private static string LastError(string function)
        {
            // Builds a message like "CreateSemaphore() has failed: last error = N." from the
            // thread's last Win32 error code.
            var lastError = Marshal.GetLastWin32Error().ToString();
            return String.Format("{0}() has failed: last error = {1}.", function, lastError);
        }
    }
}
