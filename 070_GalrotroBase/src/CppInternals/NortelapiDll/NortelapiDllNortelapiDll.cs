using System;
using System.Diagnostics;
using Galrotro.Base.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.NortelapiDll
{
    internal partial class NortelapiDll : IWin32NortelapiDll, IDisposable 
    {
        #region Members

        private readonly object threadingLock;

        private bool loaded;
        
        private bool disposed;

        #endregion

        #region Singleton

        private static readonly object singletonLock = new object();
        private static NortelapiDll singleton = null;

        public static NortelapiDll GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new NortelapiDll();
                }
                return singleton;
            }
        }
        /// <summary>
        /// Every pointer starts null so FreeNortelapiDll can tell whether anything was loaded.
        /// </summary>
        private unsafe NortelapiDll()
        {
            threadingLock = new object();
            libraryHandle = null;
            firstFunction = null;
            secondFunction = null;
            thirdFunction = null;
            loaded = false;
            disposed = false;
        }
        /// <summary>
        /// Runs at most once; after it, Load throws ObjectDisposedException.
        /// </summary>
        private void ReleaseResources()
        {
            if ((!disposed))
            {
                if (loaded)
                {
                    FreeNortelapiDll();
                    loaded = false;
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Finalizer path: frees the library if still loaded, but does not mark the object
        /// disposed.
        /// </summary>
        private void Destructor()
        {
            if (loaded)
            {
                FreeNortelapiDll();
            }
        }

        private unsafe void ResetNortelapiDll()
        {
            libraryHandle = null;
            firstFunction = null;
            secondFunction = null;
            thirdFunction = null;
        }
        #endregion

        #region Interface - IWin32NortelapiDll

        /// <summary>
        /// Read under the lock so it matches Load and Unload running on other threads.
        /// </summary>
        public virtual bool Loaded
        {
            get
            {
                lock (threadingLock)
                return loaded;
            }
        }

        /// <summary>
        /// Returns true without reloading when already loaded, so repeated calls are harmless.
        /// </summary>
        public virtual bool Load(string file)
        {
            lock (threadingLock)
            {
                if (disposed)
                {
                    throw new ObjectDisposedException("NortelapiDll");
                }
                if (loaded)
                {
                    return true;
                }
                if ((!LoadNortelapiDll(file)))
                {
                    return false;
                }
                loaded = true;
                return true;
            }
        }

        /// <summary>
        /// Loaded is cleared even when freeing fails, so a later Load tries a fresh load instead of
        /// reusing a half-released handle.
        /// </summary>
        public virtual bool Unload()
        {
            lock (threadingLock)
            {
                if ((!loaded))
                {
                    return true;
                }
                bool result = FreeNortelapiDll();
                loaded = false;
                if ((!result))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Function pointers are cleared together with the handle, since they point into the
        /// library and become invalid once it is freed. FreeLibrary is skipped when the handle is
        /// null.
        /// </summary>
        private unsafe bool FreeNortelapiDll()
        {
            try
            {
                bool result = true;
                if (((((void*)libraryHandle) != null)
                            && (0 == FreeLibrary(libraryHandle))))
                {
                    LogFunctionAndError("FreeLibrary");
                    result = false;
                }
                libraryHandle = null;
                firstFunction = null;
                secondFunction = null;
                thirdFunction = null;
                return result;
            }
            catch (Exception Ex)
            {
                string errString = Ex.ToString();
                Win32Common.Log(TraceLevel.Error, errString);
                return false;
            }
        }
        
        #endregion

        private static void LogError(string error)
        {
            Win32Common.Log(TraceLevel.Error, error);
        }

        private static void LogFunctionAndError(string functionName)
        {
            string message = string.Format("{0} fails - error {1}", functionName, GetLastError());
            
            Win32Common.Log(TraceLevel.Error, message);
        }

        /// <summary>
        /// disposing is true when called from Dispose, and false from the finalizer path, which
        /// only frees the library.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
		{
            if (disposing)
            {
                ReleaseResources();
            }
            else
            {
                Destructor();
            }
		}

        public void Dispose() 
		{
            Dispose(true);
			GC.SuppressFinalize(this);
		}	

    }
}
