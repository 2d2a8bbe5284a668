using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents an object which contains information about an existing channel. 
    /// </summary>
    internal class ChannelInfo
    {
        /// <summary>
        /// The logger and the Win32 wrapper are fixed at construction; every Close method depends
        /// on win32Api for native handle work.
        /// </summary>
        private readonly Logger logger;
        private readonly IWin32Kernel32Dll win32Api;

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this channel is a writer. 
        /// </summary>
        internal bool IsWriter { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the current process owns this channel-related objects. 
        /// </summary>
        internal bool IsObjectOwner { get; private set; }

        /// <summary>
        /// The  mutex object to control the processes.
        /// </summary>
        internal Mutex MainMutex
        {
            get;
            set;
        }

        /// <summary>
        /// Mono: named mutexes are shared only within one process; there the lock between the
        /// processes is this named semaphore of kernel32 (one count, under the mutex's name).
        /// </summary>
        internal Semaphore MainSemaphore
        {
            get;
            set;
        }

        /// <summary>
        /// The  wait object to synchronize the threads.
        /// </summary>
        internal EventWaitHandle SynchronizationHandle
        {
            get;
            set;
        }

        /// <summary>
        /// A file mapping object used to map the name of the shared memory and to access and/or store connected progs information. 
        /// </summary>
        internal IntPtr FileMapping
        {
            get;
            set;
        }

        /// <summary>
        /// A pointer pointing to the first address of the shared memory.
        /// </summary>
        internal IntPtr MainView
        {
            get;
            set;
        }

        /// <summary>
        /// The channel capacity.
        /// </summary>
        internal int SlotCount
        {
            get;
            set;
        }

        /// <summary>
        /// The channel slot length.
        /// </summary>
        internal int SlotContentLength
        {
            get;
            set;
        }

        /// <summary>
        /// The channel slot length for conflict information.
        /// </summary>
        internal int ConflictInformationLength
        {
            get;
            set;
        }

        /// <summary>
        /// The channel slot length for device information.
        /// </summary>
        internal int DeviceInformationLength
        {
            get;
            set;
        }

        /// <summary>
        /// The channel message slot area.
        /// </summary>
        internal ChannelSlotArea SlotArea
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The mutex is disposed only when this process owns the channel objects, but the reference
        /// is cleared either way, so a second call logs and returns early.
        /// </summary>
        internal void CloseMainMutex()
        {
            if (MainMutex == null)
            {
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is null", "CloseMainMutex");
                return;
            }

            if (IsObjectOwner)
            {
                logger.Log(TraceLevel.Verbose, "{0}: IsObjectOwner", "CloseMainMutex");
                MainMutex.Close();
            }

            if (MainSemaphore != null)
            {
                MainSemaphore.Dispose();
                MainSemaphore = null;
            }

            MainMutex = null;

            logger.Log(TraceLevel.Verbose, "{0}: closed", "CloseMainMutex");
        }

        /// <summary>
        /// Same ownership rule as the mutex: the wait handle is closed only by the owning process,
        /// and the reference is always dropped.
        /// </summary>
        internal void CloseSynchronizationHandle()
        {
            if (SynchronizationHandle == null)
            {
                logger.Log(TraceLevel.Verbose, "{0}: SynchronizationHandle is null", "CloseSynchronizationHandle");
                return;
            }

            if (IsObjectOwner)
            {
                logger.Log(TraceLevel.Verbose, "{0}: IsObjectOwner", "CloseSynchronizationHandle");
                SynchronizationHandle.Close();
            }

            SynchronizationHandle = null;

            logger.Log(TraceLevel.Verbose, "{0}: closed", "CloseSynchronizationHandle");
        }

        /// <summary>
        /// The mapping handle is passed to CliCloseHandle only by the owner; a non-owner just
        /// forgets it, and IntPtr.Zero marks it as already closed.
        /// </summary>
        internal void CloseFileMapping()
        {
            if (FileMapping == IntPtr.Zero)
            {
                logger.Log(TraceLevel.Verbose, "{0}: FileMapping is Zero", "CloseFileMapping");
                return;
            }

            if (IsObjectOwner)
            {
                logger.Log(TraceLevel.Verbose, "{0}: IsObjectOwner", "CloseFileMapping");
                win32Api.CliCloseHandle(FileMapping);
            }

            FileMapping = IntPtr.Zero;

            logger.Log(TraceLevel.Verbose, "{0}: closed", "CloseFileMapping");
        }

        /// <summary>
        /// Unlike the other Close methods, the view is unmapped whether or not this process owns
        /// the channel objects. Call this before CloseFileMapping when tearing down.
        /// </summary>
        internal void CloseMainView()
        {
            if (MainView == IntPtr.Zero)
            {
                logger.Log(TraceLevel.Verbose, "{0}: MainView is Zero", "CloseMainView");
                return;
            }

            win32Api.CliUnmapViewOfFile(MainView);

            MainView = IntPtr.Zero;

            logger.Log(TraceLevel.Verbose, "{0}: closed", "CloseMainView");
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Galrotro.Base.Internals.ServiceProcessCommunication.ChannelInfo"/> class. 
        /// </summary>
        /// <param name="win32Api">The win32Api object to use.</param>
        /// <param name="isWriter">True, if the channel writer is being created; false, if the channel reader should be created.</param>
        /// <param name="isObjectOwner">True, if the current process owns the channel related objects; false, if it's another process which created the channel.</param>
        internal ChannelInfo(IWin32Kernel32Dll win32Api, bool isWriter, bool isObjectOwner)
        {
            // Starts with no handles, no view, zero sizes and no slot area; callers fill these in
            // after creating or opening the native objects.
            const string basicCategory = "COMMUNICATION";
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Galrotro, basicCategory);

            this.win32Api = win32Api;
            IsWriter = isWriter;
            IsObjectOwner = isObjectOwner;

            MainMutex = null;
            SynchronizationHandle = null;
            FileMapping = IntPtr.Zero;
            MainView = IntPtr.Zero;

            SlotCount = 0;
            SlotContentLength = 0;
            ConflictInformationLength = 0;
            DeviceInformationLength = 0;

            SlotArea = null;
        }

        #endregion
    }
}
