/*
 * Manages the lifetime of the dynamically loaded WLAN API: Load loads the DLL into static
 * NativeMethods fields and opens a client handle, and Unload closes the handle and frees the DLL.
 * A single lock, threadingLock, serialises Load, Unload, the Loaded getter and the reaction to a
 * stopped WLAN service, which unloads automatically. Load and Unload pass each state change to
 * delegateHandler.AsyncInvoke with the LoadedChanged subscribers. Dispose or the finalizer
 * releases anything still loaded, and after Dispose, Load throws.
 */
using System;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.LogEngine;
using System.ServiceProcess;
using System.Diagnostics;

namespace Galrotro.Base.CppInternals.WlanapiDll
{
	internal partial class WlanapiDll : IWin32WlanapiDll, System.IDisposable
	{
		private readonly IL0DelegateHandler delegateHandler;
		private readonly IL0PrerequisiteTracking prerequisiteTracking;
		private readonly object threadingLock;

		private Action loadedChanged = null;
		private ValueType clientHandle;
		private bool loaded;
		private bool disposed;


		#region IWin32WlanapiDll properties
		public virtual bool Loaded
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				lock (threadingLock)
				{
					return this.loaded;
				}
			}
		}
		#endregion

		#region IWin32WlanapiDll events
		public virtual event Action LoadedChanged
		{
			// Delegates are immutable, so Load and Unload hand over the subscriber list as it is
			// at that moment; a handler added later is not part of a notification already passed
			// on.
			add { this.loadedChanged = (Action)System.Delegate.Combine(this.loadedChanged, value); }
			remove { this.loadedChanged = (Action)Delegate.Remove(this.loadedChanged, value); }
		}
		#endregion

		#region internal events
		internal void OnWlanServiceStatusChanged()
		{
			// Only Stopped matters; a service that starts again does not reload the API.
			if (this.prerequisiteTracking.WlanServiceStatus == ServiceControllerStatus.Stopped)
			{
				try
				{
					// Unload takes this same lock again inside ServiceNotActive; Monitor locks are
					// re-entrant on the same thread, so the nested lock does not block.
					lock (this.threadingLock)
					{
						if (this.loaded)
						{
							ServiceNotActive();
						}
					}
				}
				catch (Exception e)
				{
					LogError(e.ToString());
				}
			}
		}
		#endregion

		#region internal constructor
		internal WlanapiDll(IL0DelegateHandler delegateHandler, IL0PrerequisiteTracking prerequisiteTracking)
		{
			if (delegateHandler == null)
			{
				throw new ArgumentNullException("delegateHandler");
			}
			if (prerequisiteTracking == null)
			{
				throw new ArgumentNullException("prerequisiteTracking");
			}

			this.delegateHandler = delegateHandler;
			this.prerequisiteTracking = prerequisiteTracking;
			this.threadingLock = new object();

			// Starts from a known state with the static module and all entry-point fields set to
			// null.
			ResetWlanapiDll();
			this.clientHandle = IntPtr.Zero;

			this.loaded = false;
			this.disposed = false;
		}
		#endregion

		#region destructor
		~WlanapiDll()
		{
			Dispose(false);
		}

		/// <summary>
		/// With disposing true the work runs once, guarded by disposed, and clears loaded; from the
		/// finalizer it only releases a still-loaded handle and DLL and leaves the flags alone.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (!this.disposed)
				{
					if (this.loaded)
					{
						CloseHandle();
						FreeWlanapiDll();
						this.loaded = false;
					}
					this.disposed = true;
				}
			}
			else
			{
				if (this.loaded)
				{
					CloseHandle();
					FreeWlanapiDll();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		#region unsafe: Win32 C++ code wrappers
		/// <summary>
		/// Forgets the module handle and all sixteen entry points without calling FreeLibrary;
		/// FreeWlanapiDll frees the module first and then calls this.
		/// </summary>
		private unsafe void ResetWlanapiDll()
		{
			NativeMethods.WlanapiModule = null;
			NativeMethods.WlanapiEntry1 = null;
			NativeMethods.WlanapiEntry2 = null;
			NativeMethods.WlanapiEntry3 = null;
			NativeMethods.WlanapiEntry4 = null;
			NativeMethods.WlanapiEntry5 = null;
			NativeMethods.WlanapiEntry6 = null;
			NativeMethods.WlanapiEntry7 = null;
			NativeMethods.WlanapiEntry8 = null;
			NativeMethods.WlanapiEntry9 = null;
			NativeMethods.WlanapiEntry10 = null;
			NativeMethods.WlanapiEntry11 = null;
			NativeMethods.WlanapiEntry12 = null;
			NativeMethods.WlanapiEntry13 = null;
			NativeMethods.WlanapiEntry14 = null;
			NativeMethods.WlanapiEntry15 = null;
			NativeMethods.WlanapiEntry16 = null;
		}
		#endregion

		#region WlanapiDll public Win32 wrapper methods
		public Win32WlanApiLoadingResult Load()
		{
			Win32WlanApiLoadingResult result;

			lock (this.threadingLock)
			{
				// Unload has no such check, but after Dispose loaded is false, so it returns
				// AlreadyUnloaded.
				if (this.disposed)
				{
					throw new ObjectDisposedException("WlanapiDll");
				}

				if (this.loaded)
				{
					result = Win32WlanApiLoadingResult.AlreadyLoaded;
				}
				else
				{
					bool dll_loaded = LoadWlanapiDll();
					if (!dll_loaded)
					{
						result = Win32WlanApiLoadingResult.DllNotLoaded;
					}
					else
					{
						// If the handle cannot be opened, the DLL is freed again so a failed Load
						// leaves nothing loaded, and OpenHandle's result is returned unchanged.
						Win32WlanApiLoadingResult result_open_handle = OpenHandle();
						if (result_open_handle != Win32WlanApiLoadingResult.Success)
						{
							FreeWlanapiDll();
							result = result_open_handle;
						}
						else
						{
							// loaded is set before notifying, so a handler that reads Loaded sees
							// true once it gets the lock.
							this.loaded = true;
							delegateHandler.AsyncInvoke(this.loadedChanged);

							result = Win32WlanApiLoadingResult.Success;
						}
					}
				}
			}

			return result;
		}

		public Win32WlanApiUnloadingResult Unload()
		{
			Win32WlanApiUnloadingResult result;

			lock (this.threadingLock)
			{
				if (this.loaded == false)
				{
					result = Win32WlanApiUnloadingResult.AlreadyUnloaded;
				}
				else
				{
					// Both steps always run and loaded becomes false even if one fails; when both
					// fail, the close-handle error is returned rather than DllNotFreed.
					Win32WlanApiUnloadingResult result_close_handle = CloseHandle();
					bool unloaded = FreeWlanapiDll();
					this.loaded = false;
					delegateHandler.AsyncInvoke(this.loadedChanged);

					if (result_close_handle != Win32WlanApiUnloadingResult.Success)
					{
						result = result_close_handle;
					}
					else if (!unloaded)
					{
						result = Win32WlanApiUnloadingResult.DllNotFreed;
					}
					else
					{
						result = Win32WlanApiUnloadingResult.Success;
					}
				}
			}

			return result;
		}
		#endregion

		

		#region WlanapiDll helper methods
        [return: MarshalAs(UnmanagedType.U1)]
		private unsafe bool FreeWlanapiDll()
		{
			try
			{
				bool result = true;

				// FreeLibrary returns zero on failure; a null module is skipped and counts as
				// success.
				if ((NativeMethods.WlanapiModule != null) && (NativeMethods.FreeLibrary(NativeMethods.WlanapiModule) == 0))
				{
					LogFunctionAndLastError("FreeWlanapiDll", "FreeLibrary");
					result = false;
				}

				// Runs even after a failed FreeLibrary, so the pointers are cleared either way.
				ResetWlanapiDll();

				return result;
			}
			catch (Exception e)
			{
				Win32Common.LogError(e.ToString());
				return false;
			}
		}

        private void ServiceNotActive()
		{
			Win32Common.Log(TraceLevel.Info, "WLAN service is not active anymore - unloading WLAN API");
			Unload();
		}

		private static void LogInfo(string info)
		{
			Win32Common.Log(TraceLevel.Info, info);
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
        #endregion
    }
}
