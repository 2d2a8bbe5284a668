/*
 * Loads a native library behind one shared instance: GetObject creates it lazily under a static
 * lock, and Load and Unload set the loaded flag under a per-instance lock. FreeNortelapiDll
 * releases the module handle and clears the stored function pointers. Dispose(true) marks the
 * instance disposed, so later Load calls throw, while Unload still runs. Failures are logged with
 * the last Win32 error and returned as false rather than thrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.NortelapiDll
{
    internal partial class NortelapiDll : IWin32NortelapiDll, IDisposable
    {
        /// <summary>
        /// Static lock held only while GetObject checks and creates the shared instance.
        /// </summary>
        private static readonly object singletonLock = new object();

        private static NortelapiDll singleton = null;

        /// <summary>
        /// Per-instance lock that serializes Load, Unload and reads of Loaded, so callers never see
        /// the flag while another thread is partway through changing the module.
        /// </summary>
        private readonly object threadingLock;

        private bool loaded;

        private bool disposed;

        public virtual bool Loaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result;
                lock (threadingLock)
                {
                    result = loaded;
                }
                return result;
            }
        }

        public static NortelapiDll GetObject()
        {
            NortelapiDll result;
            // The lock stops two first callers from each creating an instance; every later call
            // returns the same object.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new NortelapiDll();
                }
                result = singleton;
            }
            return result;
        }

        private unsafe NortelapiDll()
        {
            threadingLock = new object();
            nortelapiDllModule = null;
            nortelapiDllFunc_CloseSession = null;
            nortelapiDllFunc_IsAlarml = null;
            nortelapiDllFunc_OpenSession = null;
            loaded = false;
            disposed = false;
        }

        /// <summary>
        /// Runs its body at most once, because disposed short-circuits repeat calls, and frees the
        /// module only if a Load had succeeded.
        /// </summary>
        private void ReleaseAll()
        {
            if (!disposed)
            {
                if (loaded)
                {
                    FreeNortelapiDll();
                    loaded = false;
                }
                disposed = true;
            }
        }

        private void ReleaseNative()
        {
            if (loaded)
            {
                FreeNortelapiDll();
            }
        }

        private unsafe void ResetNortelapiDll()
        {
            nortelapiDllModule = null;
            nortelapiDllFunc_CloseSession = null;
            nortelapiDllFunc_IsAlarml = null;
            nortelapiDllFunc_OpenSession = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Load(string file)
        {
            bool result;
            lock (threadingLock)
            {
                // The disposed check comes first, so a disposed instance throws even when it is
                // still marked loaded.
                if (disposed)
                {
                    throw new ObjectDisposedException("NortelapiDll");
                }
                // A second Load returns true without reloading, even if a different file is
                // passed.
                if (loaded)
                {
                    result = true;
                }
                else if (!LoadNortelapiDll(file))
                {
                    // A failed load leaves loaded false, so a later call can retry.
                    result = false;
                }
                else
                {
                    loaded = true;
                    result = true;
                }
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Unload()
        {
            bool result;
            lock (threadingLock)
            {
                if (!loaded)
                {
                    result = true;
                }
                else
                {
                    // loaded is cleared even when freeing reports failure, so a false result
                    // cannot be retried through Unload.
                    bool bl = FreeNortelapiDll();
                    loaded = false;
                    result = bl;
                }
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool FreeNortelapiDll()
        {
            try
            {
                bool result = true;
                // A null module handle counts as success; FreeLibrary returning zero means
                // failure.
                if (nortelapiDllModule != null && Imports.FreeLibrary(nortelapiDllModule) == 0)
                {
                    LogFunctionAndError("FreeLibrary");
                    result = false;
                }
                // The handle and function pointers are cleared even after a failed FreeLibrary, so
                // stale pointers into the module are not kept.
                nortelapiDllModule = null;
                nortelapiDllFunc_CloseSession = null;
                nortelapiDllFunc_IsAlarml = null;
                nortelapiDllFunc_OpenSession = null;
                return result;
            }
            catch (Exception error)
            {
                // Any exception is logged and turned into a false result; in that case the fields
                // above may not have been cleared.
                LogError(error.ToString());
            }
            return false;
        }

        private static void LogError(string error)
        {
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Error, error);
        }

        private static void LogFunctionAndError(string functionName)
        {
            // For example, the text reads "FreeLibrary fails - error 6" when the last error code
            // is 6.
            string error = $"{functionName} fails - error {Marshal.GetLastWin32Error()}";
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Error, error);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseAll();
                return;
            }
            // When disposing is false, the module is freed without taking the lock or setting
            // disposed.
            if (!loaded)
            {
                return;
            }
            FreeNortelapiDll();
        }

        public void Dispose()
        {
            Dispose(true);
            // Skips any finalizer, since the native module has already been released.
            GC.SuppressFinalize(this);
        }
    }
}
