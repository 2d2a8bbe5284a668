/*
 * Implements a bounded message channel between processes, built on three named kernel semaphores
 * and a named message queue in the classic producer–consumer scheme. One process calls
 * CreateChannel to make the objects under a shared base name, and others call OpenChannel with the
 * same name to attach to them. Send waits on the free-slot count, then on the exclusive lock,
 * writes into the queue and signals the filled-slot count. Receive does the mirror image. Any
 * failure inside the locked section undoes the reservation and returns both counts, so the
 * semaphores stay in step with the queue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.NtServiceMessaging
{
    public sealed class Channel : IDisposable
    {
        /// <summary>
        /// Revision handed to InitializeSecurityDescriptor when unlimited access is requested.
        /// </summary>
        private const uint securityDescriptorRevision = 1u;

        /// <summary>
        /// Counts free slots: it starts at maxCount, Send takes it and Receive gives it back.
        /// </summary>
        private Semaphore empty;
        /// <summary>
        /// Counts filled slots: it starts at zero, Send gives it and Receive takes it, so Receive
        /// blocks while the channel is empty.
        /// </summary>
        private Semaphore full;
        /// <summary>
        /// Binary semaphore (count 1, max 1) that guards the queue; as a named kernel object it
        /// also excludes threads in other processes.
        /// </summary>
        private Semaphore mutex;
        private MessageQueue queue;

        /// <summary>
        /// Instances come only from the two factories, which fill all four fields.
        /// </summary>
        private Channel() 
        { 
        }

        /// <summary>
        /// maxCount bounds the number of pending messages, and maxBytesPerEntry is passed to the
        /// queue for each slot. With unlimitedAccess the objects get a security descriptor with a
        /// present but null DACL, which Windows treats as granting access to everyone, so processes
        /// under other accounts can open the channel. Otherwise the attributes pointer stays zero
        /// and default security applies.
        /// </summary>
        public static Channel CreateChannel(int maxCount, int maxBytesPerEntry, string name, bool unlimitedAccess)
        {
            var createdChannel = new Channel();

            var securityAttributes = IntPtr.Zero;
            var semaphoreAttributes = IntPtr.Zero;
            if (unlimitedAccess) 
            {
                PlatformInvoke.SecurityDescriptor securityDescriptor;
                if (!PlatformInvoke.InitializeSecurityDescriptor(out securityDescriptor, securityDescriptorRevision)) 
                {
                    var lastError = Marshal.GetLastWin32Error().ToString();
                    throw new ChannelException("Initializing security descriptor has failed: last error = " + lastError);
                }

                if (!PlatformInvoke.SetSecurityDescriptorDacl(ref securityDescriptor, true, IntPtr.Zero, false)) 
                {
                    var lastError = Marshal.GetLastWin32Error().ToString();
                    throw new ChannelException("Setting security descriptor DACL has failed: last error = " + lastError);
                }

                // The descriptor, then the SECURITY_ATTRIBUTES structure pointing at that copy,
                // are placed in unmanaged memory because the native create calls take raw
                // pointers; both blocks must live until all four objects exist.
                securityAttributes = Marshal.AllocHGlobal(Marshal.SizeOf(securityDescriptor));
                Marshal.StructureToPtr(securityDescriptor, securityAttributes, false);

                var securityAttributesObject = new PlatformInvoke.SecurityAttributes
                {
                    bInheritHandle = true,
                    lpSecurityDescriptor = securityAttributes,
                    nLength = Marshal.SizeOf(typeof(PlatformInvoke.SecurityAttributes))
                };

                semaphoreAttributes = Marshal.AllocHGlobal(securityAttributesObject.nLength);
                Marshal.StructureToPtr(securityAttributesObject, semaphoreAttributes, false);
            }

            // One kernel32 wrapper serves all four objects; Semaphore uses it only to close its
            // handle.
            var kernel32Api = Galrotro.Base.Win32.Kernel32Dll.GetObject();

            // Empty starts at maxCount and Full at zero: with maxCount 4, four Sends proceed
            // before a fifth waits for a Receive.
            createdChannel.empty = Semaphore.CreateSemaphore(kernel32Api, semaphoreAttributes, maxCount, maxCount, name + ".Empty");
            createdChannel.full = Semaphore.CreateSemaphore(kernel32Api, semaphoreAttributes, 0, maxCount, name + ".Full");
            createdChannel.mutex = Semaphore.CreateSemaphore(kernel32Api, semaphoreAttributes, 1, 1, name + ".Mutex");
            createdChannel.queue = MessageQueue.CreateMessageQueue(kernel32Api, semaphoreAttributes, maxCount, maxBytesPerEntry, name + ".Queue");

            // Freed only after the last create call; FreeHGlobal accepts the zero pointers left
            // when unlimitedAccess is false.
            Marshal.FreeHGlobal(securityAttributes);
            Marshal.FreeHGlobal(semaphoreAttributes);

            return createdChannel;
        }

        /// <summary>
        /// Attaches to objects another process created with CreateChannel under the same name; no
        /// capacity is passed because it lives in the existing objects, and a missing semaphore
        /// makes it throw ChannelException.
        /// </summary>
        public static Channel OpenChannel(string name)
        {
            var createdChannel = new Channel();

            var kernel32Api = Galrotro.Base.Win32.Kernel32Dll.GetObject();

            createdChannel.empty = Semaphore.OpenSemaphore(kernel32Api, name + ".Empty");
            createdChannel.full = Semaphore.OpenSemaphore(kernel32Api, name + ".Full");
            createdChannel.mutex = Semaphore.OpenSemaphore(kernel32Api, name + ".Mutex");
            createdChannel.queue = MessageQueue.OpenMessageQueue(kernel32Api, name + ".Queue");

            return createdChannel;
        }

        /// <summary>
        /// A slot is taken before the lock. Holding the lock while waiting for a slot would stop
        /// every Receive from freeing one and deadlock. If the thread is interrupted while waiting
        /// for the lock, the slot already taken is released before rethrowing.
        /// </summary>
        public void Send(object message)
        {
            try
            {
                this.empty.Acquire();
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }

            try
            {
                this.mutex.Acquire();
            }
            catch (ThreadInterruptedException)
            {
                this.empty.Release();
                throw;
            }

            // The slot is reserved before the message is stored. If storing throws, the
            // reservation is undone and mutex and empty are released, leaving the channel as it
            // was.
            this.queue.ReserveNextInput();
            try
            {
                this.queue.SaveNextInput(message);
            }
            catch (Exception)
            {
                this.queue.UnreserveNextInput();
                this.mutex.Release();
                this.empty.Release();
                throw;
            }

            // Full is signalled only after the lock is dropped, waking one waiting receiver.
            this.mutex.Release();
            this.full.Release();
        }

        /// <summary>
        /// Only the wait for a free slot is bounded. On timeout, Semaphore.Acquire throws
        /// ChannelException before any count is taken; the lock is still waited for without limit.
        /// </summary>
        public void Send(object message, uint timeoutInterval)
        {
            try
            {
                this.empty.Acquire(timeoutInterval);
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }

            try
            {
                this.mutex.Acquire();
            }
            catch (ThreadInterruptedException)
            {
                this.empty.Release();
                throw;
            }

            this.queue.ReserveNextInput();
            try
            {
                this.queue.SaveNextInput(message);
            }
            catch (Exception)
            {
                this.queue.UnreserveNextInput();
                this.mutex.Release();
                this.empty.Release();
                throw;
            }

            this.mutex.Release();
            this.full.Release();
        }

        /// <summary>
        /// Waits for a filled slot, then for the lock, reads the next message and frees one slot.
        /// If loading throws, the output reservation is undone and Full is released again, so the
        /// message stays available.
        /// </summary>
        public object Receive()
        {
            this.full.Acquire();
            this.mutex.Acquire();
            this.queue.ReserveNextOutput();
            object output;
            try
            {
                output = this.queue.LoadNextOutput();
            }
            catch (Exception)
            {
                this.queue.UnreserveNextOutput();
                this.mutex.Release();
                this.full.Release();
                throw;
            }
            
            this.mutex.Release();
            this.empty.Release();

            return output;
        }

        /// <summary>
        /// Only the wait for a filled slot is bounded by timeoutInterval; a timeout throws
        /// ChannelException before anything is taken.
        /// </summary>
        public object Receive(uint timeoutInterval)
        {
            this.full.Acquire(timeoutInterval);
            this.mutex.Acquire();
            this.queue.ReserveNextOutput();
            object output;
            try
            {
                output = this.queue.LoadNextOutput();
            }
            catch (Exception)
            {
                this.queue.UnreserveNextOutput();
                this.mutex.Release();
                this.full.Release();
                throw;
            }

            this.mutex.Release();
            this.empty.Release();

            return output;
        }

        /// <summary>
        /// Closes this process's handles; the named objects remain for other processes that still
        /// hold handles to them.
        /// </summary>
        public void Dispose()
        {
            this.empty.Dispose();
            this.full.Dispose();
            this.mutex.Dispose();
            this.queue.Dispose();
        }
    }
}
