/*
 * Wraps a native traffic-optimisation client library, bmapi.dll, behind the optimiser interfaces,
 * and drives it through a fixed lifecycle. The static IsInstalled check loads the library once per
 * process; the constructor requires that check and then initialises the native client, reads its
 * default beacon and optimisation structures, and switches on the basic content optimisations.
 * Start pushes the beacon target and the user's quality and blocking settings to the library and
 * enables optimisation; Update restarts it only when settings changed; Stop disables it. Dispose,
 * or an explicit Finalize call, releases the native client once, and IsActive polls the live
 * status.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Globalization;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Base.Factory;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;


namespace Galrotro.DeviceAccess.Internals.TrafficOptimiser
{
   /// <summary>
   /// Implementation of the 'ITrafficOptimiser' and 'IUpdateTrafficOptimiser' interface for ByteMobile.
   /// </summary>
   internal class ByteMobile :
      IDisposable,
      ITrafficOptimiser,
      IUpdateTrafficOptimiser
   {
      /// <summary>
      /// Checks if ByteMobile can be initialized:
      /// -FlashNettGain not installed
      /// -ByteMobile installed by setup and enabled by registry entry
      /// -bmapi.dll can be loaded
      /// </summary>
      public static bool IsInstalled
      {
         // The first call decides and caches the answer for the process: it sets bmapiDllMapped
         // before any check, so every later call just reports whether the library handle is
         // non-zero. A first call that fails any check leaves the handle at zero, and later calls
         // therefore also return false.
         get
         {
            // Every exit path below, including the catch, reaches the finally that disposes this
            // tracer.
            Tracer vTracer = new Tracer();
            try
            {
               // Beware of endless recursion
               if (bmapiDllMapped)
               {
                  return bmapiDll != IntPtr.Zero;
               }
               // Set before the environment and setup calls below, so a call that re-enters this
               // getter takes the cached branch above and cannot recurse.
               bmapiDllMapped = true;

               // The conflicting-product check comes first, so the setup and registry checks are
               // skipped when it fails.
               if (EnvironmentData.GetInstance().OperatingSystem.IsFlashNettGainInstalled)
               {
                  vTracer.WriteTraceLine("No coexistence! FlashNettGain already installed!");
                  return false;
               }

               EnvironmentData vEnvironment = ((EnvironmentData) EnvironmentData.GetInstance());
               ProductData vProduct = ((ProductData) vEnvironment.Product);
               String vFeatureName = vProduct.ProductCode;
               // Uses the product code as the feature argument; a false result stops the check
               // before the registry flag or the library file are looked at.
               if (!MsiInstall.InstallAdvertisedFeature(vFeatureName, "ByteMobile"))
               {
                  vTracer.WriteTraceLine("ByteMobile not installed by setup");
                  return false;
               }

               if (!EnvironmentData.GetInstance().OperatingSystem.IsByteMobileInstalled)
               {
                  vTracer.WriteTraceLine("ByteMobile not enabled by registry entry");
                  return false;
               }

               // Only loads when no handle exists yet; the loaded module stays mapped for the
               // process and is never freed in this class.
               if (bmapiDll == IntPtr.Zero)
               {
                  // Load for NativeMethods and to query if Bytemobile is installed
                  string vPath = EnvironmentData.GetInstance().FileSystem.SetupDirectory + @"Optimization Client\bmapi.dll";
                  vTracer.WriteTraceLine(vPath);
                  IWin32Kernel32Dll vWin32Dll = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();
                  // The handle is written through the out argument into the static field; a failed
                  // load leaves it at IntPtr.Zero, which the next test reports.
                  vWin32Dll.CliLoadLibrary(vPath, out bmapiDll);
               }
               if (bmapiDll == IntPtr.Zero)
               {
                  vTracer.WriteErrorLine("Bytemobile bmapi.dll not found");
                  return false;
               }
			   
               return true;
            }
            catch (Exception exc)
            {
               // Any exception from the environment, setup or loader calls is logged and turned
               // into false instead of propagating.
               vTracer.WriteErrorLine(exc);
               return false;
            }
            finally
            {
               vTracer.Dispose();
            }
         }
      }

      //____________________________________________________________________
      //
      #region inner  constructor, destructor.
      //

      /// <summary>
      /// Virtual Mobile Client ByteMobile, initialixation
      /// </summary>
      /// <param name="installName">'BM_FRIENDLY_NAME' to be used on initialization of Bytemobile.</param>
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted=true)]
      internal ByteMobile(string installName)
      {
         // Starts as a failure code so the finally block can tell, from checkResult alone, whether
         // the last native step failed after initialisation.
         uint checkResult = (uint)bmerror.BM_ERROR;
         Tracer vTracer = new Tracer();
         try
         {
            // Rejects null and empty names before touching the native library, which is why the
            // library is never initialised for an invalid argument.
            if (installName == null  ||  installName.Length==0)
            {
               vTracer.WriteErrorLine("Invalid argument: installName is NULL or has lenght 0");
                throw new ApplicationException("InvalidArgument");
            }

            // Runs the static check here, which also guarantees bmapi.dll is loaded before the
            // first native call below.
            if (!IsInstalled)
            {
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            // The notification icon stays enabled only when this registry value equals "true",
            // compared case-insensitively; a missing, empty or other value turns it off.
            string  managedB = RegistryData.ReadVfMISALIA("ByteMobileIcon");
            if (string.IsNullOrEmpty(managedB)  ||  string.Compare(managedB, "true", true)!=0)
            {
               // Disable bytemobile icon
               checkResult = UnsafeNativeMethods.BMEnableNotificationUI(0);   //No icon
               // Status codes at or above 0x80000000 are errors and anything below is a success
               // variant; for example 0x80000013 fails this test while 0x00000001 passes it.
               if (checkResult >= (uint)bmerror.BM_ERROR)
               {
                  vTracer.WriteErrorLine(GetBytemobileErrorText("BMEnableNotificationUI", checkResult));
                  throw new QualaliaException(MessageID.ByteMobileFailed);
               }
            }

            vTracer.WriteTraceLine("BMInitialize");
            // A first attempt without repair; only the BM_ERROR_NO_ADMIN_VISTA result triggers one
            // retry with repair set, and any other result goes straight to the checks below.
            checkResult = UnsafeNativeMethods.BMInitialize(installName, false);
            if (checkResult == (uint)bmerror.BM_ERROR_NO_ADMIN_VISTA)
            {
               vTracer.WriteTraceLine("BMInitialize with repair");
               checkResult = UnsafeNativeMethods.BMInitialize(installName, true);
            }

            // These two codes are numerically successes (2 and 4) but are treated as fatal here
            // because the client demands a reboot; the finally block does not finalise in this
            // case because cIsInitialized is still false.
            if (checkResult == (uint)bmerror.BM_SUCCESS_WINSOCK_CATALOG_CHANGED  ||  checkResult == (uint)bmerror.BM_SUCCESS_TDI_CATALOG_CHANGED)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMInitialize", checkResult));
               throw new ApplicationException("BM needs system reboot");
            }
            // A success value of 1 means the native client was already initialised, so this
            // instance refuses to share it.
            if (checkResult == (uint)bmerror.BM_SUCCESS_ALREADY_INITIALIZED)
            {
               vTracer.WriteErrorLine("2nd initialisation or another instance already using ByteMobile.");
               throw new ApplicationException("Already initialized");
            }
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMInitialize", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            // Only reached when initialisation succeeded; from here a failing native call leaves
            // checkResult at an error code and the finally block will finalise the client.
            cInstallName = installName;
            cIsInitialized = true;

            // Init structures
            cBeaconParams.nSize = (uint)Marshal.SizeOf(typeof(BM_BEACON_PARAMS));
            // nSize must be set before the call so the library knows the structure size; the
            // library then fills the remaining fields, including the string buffers.
            checkResult = UnsafeNativeMethods.BMGetBeaconParams(ref cBeaconParams);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMGetBeaconParams", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            // The call also fills aOpts; a default struct holds a null array, so the indexing
            // below depends on this call having succeeded.
            cOptimizationParams.nSize = (uint)Marshal.SizeOf(typeof(BM_OPTIMIZATION_PARAMS));
            checkResult = UnsafeNativeMethods.BMGetOptimizationParams(ref cOptimizationParams);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMGetOptimizationParams", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            // Prepare basic optimizations
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_CSS_EMAIL] = (byte)BMdefines.BM_TRUE;
            // Each option is indexed by its BM_OPTIMIZATION position in aOpts, and BM_TRUE (1)
            // switches it on; the blocking options are left for Start to set from the user
            // profile.
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_CSS_WEB] = (byte)BMdefines.BM_TRUE;
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_HTML_EMAIL] = (byte)BMdefines.BM_TRUE;
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_HTML_WEB] = (byte)BMdefines.BM_TRUE;
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_IMAGE_RETRIEVAL] = (byte)BMdefines.BM_TRUE;
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_JAVASCRIPT_EMAIL] = (byte)BMdefines.BM_TRUE;
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_JAVASCRIPT_WEB] = (byte)BMdefines.BM_TRUE;
         }
         finally
         {
            // Be careful with an exception in ctor
            // => destructor/Dispose() will not be called
            if (cIsInitialized  &&  checkResult >= (uint)bmerror.BM_ERROR)
            {
               // Releases the native client when initialisation succeeded but a later native step
               // failed, because an exception from a constructor means no instance exists for
               // Dispose to be called on; any error from this cleanup is swallowed so the original
               // exception still propagates.
               try
               {
                  vTracer.WriteTraceLine("BMFinalize");
                  cIsInitialized = false;
                  // Passes BM_FALSE because this cleanup is not part of a session ending.
                  UnsafeNativeMethods.BMFinalize((byte)BMdefines.BM_FALSE);
               }
               catch (Exception)
               {
               }
            }
            vTracer.Dispose();
         }
      }

      /// <summary>
      /// Releases the ByteMobile client.
      /// </summary>
      public void Dispose()
      {
         // Passes true so the native client is released through Finalize(false); the finalizer is
         // then suppressed so Dispose(false) never runs afterwards.
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Called from 'Dispose()' and 'Finalize()'
      /// </summary>
      /// <param name="disposing">TRUE: called from 'Dispose()'
      /// FALSE: called from 'Finalize()'
      /// </param>
      protected virtual void Dispose(bool disposing)
      {
         // Only the explicit Dispose path releases the native client; the finalizer path does
         // nothing native and just marks the instance disposed.
         if (!cIsDisposed)
         {
            if (disposing)
            {
               // Dispose managed objects/clear references to null.
               // Finalize only called by garbage collector.
               Finalize(false);
            }
         }
         // Set on both paths, so a second Dispose or a later garbage collection does nothing.
         cIsDisposed = true;
      }

      /// <summary>
      /// Called by the garbage collector.
      /// </summary>
      ~ByteMobile()
      {
         // Runs only if Dispose was never called; it does not call into the native library.
         Dispose(false);
      }

      /// <summary>
      /// It should not be possible to use an instance-reference after it is finalized
      /// </summary>
      /// <param name="windowsSessionEnding">Are you shutting down?</param>
      public void Finalize(bool windowsSessionEnding)
      {
         // Be sure to ONLY call this function once. Windows 98 will raise a GPF
         // if finalize is called more than once.
         uint checkResult;
         // This is an ordinary public method, not the destructor, and callers such as a
         // session-end handler may call it directly with true.
         Tracer vTracer = new Tracer();
         try
         {
            // cInstallName is non-null only after a successful constructor, and it is cleared
            // before the native call, so a second call, from Dispose or directly, skips
            // BMFinalize.
            if (cInstallName != null)
            {
               cInstallName = null;
               if (cIsInitialized)
               {
                  cIsInitialized = false;
                  vTracer.WriteTraceLine("BMFinalize");
                  // The flag tells the library whether Windows is shutting down, mapped to BM_TRUE
                  // (1) or BM_FALSE (0).
                  checkResult = UnsafeNativeMethods.BMFinalize((byte)(windowsSessionEnding ? BMdefines.BM_TRUE : BMdefines.BM_FALSE));
                  // State is already cleared before this throw, so a failed finalise is not
                  // retried by later calls.
                  if (checkResult >= (uint)bmerror.BM_ERROR)
                  {
                     vTracer.WriteErrorLine(GetBytemobileErrorText("BMFinalize", checkResult));
                     throw new QualaliaException(MessageID.ByteMobileFailed);
                  }
               }
            }           
            // Cleared even when the native client was never finalised here, so a later Update does
            // nothing.
            cSessionActive = false;
         }
         finally
         {
            vTracer.Dispose();
         }
      }

      #endregion


      //____________________________________________________________________
      //
      #region inner  properties and methods.
      //

      /// <summary>
      /// Synchronous pre-connect activities (like getting IP forwarding info) should be done here
      /// </summary>
      public void PreConnect()
      {
         // Nothing here
      }

      /// <summary>
      /// Server starts, connections are forwarded for optimalisation
      /// </summary>
      public void Start()
      {
         uint checkResult;
         Tracer vTracer = new Tracer();
         try
         {
            // A second Start while a session is active does not reconfigure from scratch; it
            // defers to Update, which restarts only if settings changed.
            if (cSessionActive)
            {
               Update();
               return;
            }

            // All four address bytes are set to 255 before the beacon parameters are sent, while
            // the address text comes from szAddr below.
            cBeaconParams.ipRemoteAddr.sb1 = (byte)255;
            cBeaconParams.ipRemoteAddr.sb2 = (byte)255;
            cBeaconParams.ipRemoteAddr.sb3 = (byte)255;
            cBeaconParams.ipRemoteAddr.sb4 = (byte)255;
            // The port is converted to network byte order; for example 8080 (0x1F90) becomes
            // 0x901F on a little-endian host, and casting through short and back to ushort keeps
            // the 16 bits intact even for ports above 32767.
            cBeaconParams.nPort = (ushort) IPAddress.HostToNetworkOrder((short) OpcoSettings.Profile.OptimisationClient.Port);
            cBeaconParams.nOptMode = BM_OPTIMIZATION_MODE.BM_OPT_MODE_INLINE;
            cBeaconParams.szAddr = OpcoSettings.Profile.OptimisationClient.IP;
            // Sends the whole structure, including the values the constructor read with
            // BMGetBeaconParams, with only the fields above changed.
            checkResult = UnsafeNativeMethods.BMSetBeaconParams(ref cBeaconParams);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMSetBeaconParams", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            // Clamps the stored profile value in place into 0 to 100, so the byte cast below
            // cannot wrap; for example 150 becomes 100 and -5 becomes 0.
            if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality > 100)
               MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 100;
            if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality < 0)
               MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 0;
            cOptimizationParams.nGIFQuality  = (byte) MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality;
            // GIF and JPEG always share the same quality, so Update compares only nGIFQuality to
            // detect a change.
            cOptimizationParams.nJPEGQuality = cOptimizationParams.nGIFQuality;
            // Each profile flag maps to BM_TRUE (1) or BM_FALSE (0) in the matching blocking slot;
            // Update compares against exactly these byte values.
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION]   = (byte) (MisaliaSettings.Profile.OptimizeMobileConnect.Animation ? BMdefines.BM_TRUE : BMdefines.BM_FALSE);
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS]     = (byte) (MisaliaSettings.Profile.OptimizeMobileConnect.Applets ? BMdefines.BM_TRUE : BMdefines.BM_FALSE);
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO]       = (byte) (MisaliaSettings.Profile.OptimizeMobileConnect.Audio ? BMdefines.BM_TRUE : BMdefines.BM_FALSE);
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES]      = (byte) (MisaliaSettings.Profile.OptimizeMobileConnect.Images ? BMdefines.BM_TRUE : BMdefines.BM_FALSE);
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO]       = (byte) (MisaliaSettings.Profile.OptimizeMobileConnect.Video ? BMdefines.BM_TRUE : BMdefines.BM_FALSE);
            vTracer.WriteTraceLine("Quality="+ cOptimizationParams.nGIFQuality +
                      ", Animation="+            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION] +
                      ", Applets="+              cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS] +
                      ", Audio="+                cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO] +
                      ", Images="+               cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES] +
                      ", Video="+                cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO]);
            // Sends the basic optimisations set in the constructor together with the quality and
            // blocking values set above.
            checkResult = UnsafeNativeMethods.BMSetOptimizationParams(ref cOptimizationParams);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMSetOptimizationParams", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            vTracer.WriteTraceLine("BMStartOptimization(BM_TRUE)");
            // cSessionActive becomes true only after this succeeds, so an exception at any earlier
            // step leaves the instance inactive and a later Start will retry the whole setup.
            checkResult = UnsafeNativeMethods.BMStartOptimization((byte)BMdefines.BM_TRUE);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMStartOptimization-start", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }

            cSessionActive = true;
         }
         finally
         {
            vTracer.Dispose();
         }
      }

      /// <summary>
      /// Server stops
      /// Connections are no longer forwarded for optimalisation
      /// </summary>
      public void Stop()
      {
         uint checkResult;
         Tracer vTracer = new Tracer();
         try
         {
            vTracer.WriteTraceLine("BMStartOptimization(BM_FALSE)");
            // Called unconditionally, even when no session is active.
            checkResult = UnsafeNativeMethods.BMStartOptimization((byte)BMdefines.BM_FALSE);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               vTracer.WriteErrorLine(GetBytemobileErrorText("BMStartOptimization-stop", checkResult));
               throw new QualaliaException(MessageID.ByteMobileFailed);
            }
         }
         finally
         {
            // Cleared in finally so the instance counts as inactive even when the native stop
            // fails, which lets the next Start redo the full setup.
            cSessionActive = false;
            vTracer.Dispose();
         }
      }

      /// <summary>
      /// Update activities
      /// </summary>
      public void Update()
      {
         Tracer vTracer = new Tracer();
         try
         {
            // Does nothing when no session is active; the profile changes are then applied by the
            // next Start.
            if (cSessionActive)
            {
               // Clamped in the same way as in Start, so the byte comparison below matches what
               // Start would send; for example a stored 120 is compared as 100.
               if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality > 100)
                  MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 100;
               if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality < 0)
                  MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 0;

               // Restarts only on a real change: for example, if quality is still 60 and only the
               // Video flag flipped, the BM_OPT_BLOCK_VIDEO slot differs from the new 0 or 1 and
               // the session is restarted.
               if (cOptimizationParams.nGIFQuality != (byte)MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality ||
                   cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION] != (byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Animation ? BMdefines.BM_TRUE : BMdefines.BM_FALSE) ||
                   cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS]   != (byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Applets ? BMdefines.BM_TRUE : BMdefines.BM_FALSE) ||
                   cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO]     != (byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Audio ? BMdefines.BM_TRUE : BMdefines.BM_FALSE) ||
                   cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES]    != (byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Images ? BMdefines.BM_TRUE : BMdefines.BM_FALSE) ||
                   cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO]     != (byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Video ? BMdefines.BM_TRUE : BMdefines.BM_FALSE))
               {
                  // Stop clears cSessionActive first, so the following Start performs a full
                  // reconfiguration instead of calling back into Update.
                  Stop();
                  Start();
               }
            }
         }
         finally
         {
            vTracer.Dispose();
         }
      }

      /// <summary>
      /// Retrieve status
      /// </summary>
      public bool IsActive
      {
         // Queries the library on every read rather than using cSessionActive, so it reflects the
         // native client's own state.
         [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted=true)]
         get
         {
            BM_OPTIMIZATION_STATUS cStatus = new BM_OPTIMIZATION_STATUS();
            // nSize must be set before the call, as with the other native structures.
            cStatus.nSize = (uint)Marshal.SizeOf(typeof(BM_OPTIMIZATION_STATUS));
            uint checkResult = UnsafeNativeMethods.BMGetOptimizationStatus(ref cStatus);
            if (checkResult >= (uint)bmerror.BM_ERROR)
            {
               using (Tracer vTracer = new Tracer())
               {
                  vTracer.WriteErrorLine(GetBytemobileErrorText("BMGetOptimizationStatus", checkResult));
                  throw new QualaliaException(MessageID.ByteMobileFailed);
               }
            }
            // These are static fields, so the last status read by any instance overwrites the
            // values seen by all instances.
            cBeaconStatus = cStatus.nBeaconStatus;
            cStatusMask = cStatus.nStatusMask;
            // Active only when the beacon reports BM_BEACON_STATUS_ON and the status mask is
            // exactly BM_STATUS_INIT (0); a mask of 2, for example, gives false even with the
            // beacon on.
            return (cBeaconStatus == BM_BEACON_STATUS.BM_BEACON_STATUS_ON  &&  cStatusMask == (int)bmstatus.BM_STATUS_INIT);
         }
      }

      #endregion


      //____________________________________________________________________
      //
      #region Selfdefined methods.
      //

      private static string GetBytemobileErrorText(string function, uint errorCode)
      {
         string text;
         // Maps a native status code to its symbolic name for trace output; it only formats text
         // and never throws on unknown codes.
         switch ((bmerror)errorCode)
         {
            case bmerror.BM_ERROR:
               text = "BM_ERROR";
               break;

            case bmerror.BM_ERROR_INSUFFICIENT_MEMORY:
               text = "BM_ERROR_INSUFFICIENT_MEMORY";
               break;

            case bmerror.BM_ERROR_NOT_INITIALIZED:
               text = "BM_ERROR_NOT_INITIALIZED";
               break;

            case bmerror.BM_ERROR_INVALID_PARAM:
               text = "BM_ERROR_INVALID_PARAM";
               break;

            case bmerror.BM_ERROR_NOT_IMPLEMENTED:
               text = "BM_ERROR_NOT_IMPLEMENTED";
               break;

            case bmerror.BM_ERROR_INSUFFICIENT_BUFFER:
               text = "BM_ERROR_INSUFFICIENT_BUFFER";
               break;

            case bmerror.BM_ERROR_UNAVAILABLE:
               text = "BM_ERROR_UNAVAILABLE";
               break;

            case bmerror.BM_ERROR_SESSION_IN_PROGRESS:
               text = "BM_ERROR_SESSION_IN_PROGRESS";
               break;

            case bmerror.BM_ERROR_BYTE_COUNT_UNAVAILABLE:
               text = "BM_ERROR_BYTE_COUNT_UNAVAILABLE";
               break;

            case bmerror.BM_ERROR_REORDER_FAILED:
               text = "BM_ERROR_REORDER_FAILED";
               break;

            case bmerror.BM_ERROR_UNSUPPORTED_OS:
               text = "BM_ERROR_UNSUPPORTED_OS";
               break;

            case bmerror.BM_ERROR_ADMIN_PRIVILEGES_REQUIRED:
               text = "BM_ERROR_ADMIN_PRIVILEGES_REQUIRED";
               break;

            case bmerror.BM_ERROR_CLIENT_INSTALLATION_EXISTS:
               text = "BM_ERROR_CLIENT_INSTALLATION_EXISTS";
               break;

            case bmerror.BM_ERROR_OEM_INSTALLATION_EXISTS:
               text = "BM_ERROR_OEM_INSTALLATION_EXISTS";
               break;

            case bmerror.BM_ERROR_INSUFFICIENT_IE_VERSION:
               text = "BM_ERROR_INSUFFICIENT_IE_VERSION";
               break;

            case bmerror.BM_ERROR_UNKNOWN_PORT:
               text = "BM_ERROR_UNKNOWN_PORT";
               break;

            case bmerror.BM_ERROR_TDI_REORDER_FAILED:
               text = "BM_ERROR_TDI_REORDER_FAILED";
               break;

            case bmerror.BM_ERROR_UNSUPPORTED:
               text = "BM_ERROR_UNSUPPORTED";
               break;

            case bmerror.BM_ERROR_CONFLICT_SOFTWARE:
               text = "BM_ERROR_CONFLICT_SOFTWARE";
               break;

            case bmerror.BM_ERROR_NO_ADMIN_VISTA:
               text = "BM_ERROR_NO_ADMIN_VISTA";
               break;

            case bmerror.BM_ERROR_SCRIPT_INVALID:
               text = "BM_ERROR_SCRIPT_INVALID";
               break;

            case bmerror.BM_ERROR_SOURCE_INVALID:
               text = "BM_ERROR_SOURCE_INVALID";
               break;

            case bmerror.BM_ERROR_FILE_ACCESS:
               text = "BM_ERROR_FILE_ACCESS";
               break;

            default:
               // Codes without a case fall through to hex; for example BMInitialize returning 0x2
               // gives "BMInitialize returns error code 2", which is how the reboot-required
               // success codes are logged by the constructor.
               return function + @" returns error code " + errorCode.ToString(@"X", CultureInfo.CurrentCulture);
         }
         // Produces text such as "BMStartOptimization-stop returns BM_ERROR_UNAVAILABLE", using
         // the caller-supplied function label.
         return function + @" returns " + text;
      }

      #endregion

      //____________________________________________________________________
      //
      #region Private members
      //

      private bool cIsDisposed     = false;
      /// <summary>
      /// True only between a successful BMInitialize and the first finalise, and it guards every
      /// BMFinalize call.
      /// </summary>
      private bool cIsInitialized  = false;
      /// <summary>
      /// Tracks whether Start completed; Start, Stop, Update and Finalize read or clear it, but
      /// nothing here checks it against the native state.
      /// </summary>
      private bool cSessionActive  = false;
      /// <summary>
      /// Non-null only after a successful constructor; Finalize uses it as its run-once guard.
      /// </summary>
      private string  cInstallName = null;
      /// <summary>
      /// Shared by all instances and written only by IsActive.
      /// </summary>
      private static BM_BEACON_STATUS cBeaconStatus = BM_BEACON_STATUS.BM_BEACON_STATUS_OFF;
      private static int cStatusMask = 0;

      /// <summary>
      /// Filled by BMGetBeaconParams in the constructor and then partly overwritten and sent back
      /// by Start.
      /// </summary>
      private BM_BEACON_PARAMS cBeaconParams;
      /// <summary>
      /// Holds the last values sent to or read from the library; Update compares against it to
      /// decide whether to restart.
      /// </summary>
      private BM_OPTIMIZATION_PARAMS cOptimizationParams;


      /// <summary>
      /// Sequential layout keeps field order identical to the native structure so it can be passed
      /// by reference to the library.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      internal struct BM_BEACON_PARAMS
      {
         internal uint nSize;
         internal in_addr ipRemoteAddr;
         internal ushort nPort;
         internal ushort n1_0IntervalSec;
         internal BM_OPTIMIZATION_MODE nOptMode;
         /// <summary>
         /// Each string is marshalled as a fixed inline ANSI buffer of BM_MAX_STR + 1 characters
         /// (256), so a longer string is truncated by the marshaller.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=(int) BMdefines.BM_MAX_STR + 1)]
         internal string szAddr;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=(int) BMdefines.BM_MAX_STR + 1)]
         internal string szDomain;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=(int) BMdefines.BM_MAX_STR + 1)]
         internal string szUsername;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst=(int) BMdefines.BM_MAX_STR + 1)]
         internal string szPassword;
      }

      /// <summary>
      /// Backed by uint so the field has the same 32-bit size in the marshalled status structure.
      /// </summary>
      internal enum BM_BEACON_STATUS : uint
      {
         BM_BEACON_STATUS_OFF = 0,
         BM_BEACON_STATUS_COORD,
         BM_BEACON_STATUS_ON
      }

      internal enum BM_NOTIFICATION
      {
         BM_NOTIFICATION_OPT_STATUS = 0,
         BM_NOTIFICATION_POPUP_BLOCKED
      }

      /// <summary>
      /// Values double as indexes into aOpts, and BM_OPT_COUNT (13) is both the option count and
      /// the array length.
      /// </summary>
      internal enum BM_OPTIMIZATION : uint
      {
         BM_OPT_GIF_ANIMATION = 0,
         BM_OPT_HTML_WEB,
         BM_OPT_HTML_EMAIL,
         BM_OPT_JAVASCRIPT_WEB,
         BM_OPT_JAVASCRIPT_EMAIL,
         BM_OPT_CSS_WEB,
         BM_OPT_CSS_EMAIL,
         BM_OPT_IMAGE_RETRIEVAL,
         BM_OPT_BLOCK_AUDIO,
         BM_OPT_BLOCK_VIDEO,
         BM_OPT_BLOCK_IMAGES,
         BM_OPT_BLOCK_APPLETS,
         BM_OPT_BLOCK_ANIMATION,
         BM_OPT_COUNT
      }

      internal enum BM_OPTIMIZATION_MODE : uint
      {
         BM_OPT_MODE_INLINE = 0,
         BM_OPT_MODE_NON_INLINE
      }


      [StructLayout(LayoutKind.Sequential)]
      internal struct BM_OPTIMIZATION_PARAMS
      {
         internal uint nSize;
         internal ushort nCompLevel;
         internal ushort nWindowBits;
         internal ushort nMemLevel;
         internal byte nGIFQuality;
         internal byte nJPEGQuality;
         /// <summary>
         /// Marshalled as an inline array of exactly BM_OPT_COUNT bytes, one per BM_OPTIMIZATION
         /// entry.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValArray, SizeConst=(int) BM_OPTIMIZATION.BM_OPT_COUNT)]
         internal byte[] aOpts;
      }

      /// <summary>
      /// Filled by BMGetOptimizationStatus; only the beacon status and status mask are read in this
      /// class.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      internal struct BM_OPTIMIZATION_STATUS
      {
         internal uint nSize;
         internal BM_BEACON_STATUS nBeaconStatus; //uint32_t
         internal in_addr ipInterfaceAddr;
         internal Int32 nStatusMask;
      }

      /// <summary>
      /// BM_TRUE and BM_FALSE are the byte values used for every native flag here, and BM_MAX_STR
      /// sizes the string buffers.
      /// </summary>
      internal enum BMdefines
      {
         BM_MAX_IP_FILTERS   =   31,
         BM_MAX_PORT_FILTERS =   31,
         BM_FALSE            =    0,
         BM_TRUE             =    1,
         BM_MIN_QUALITY      =    0,
         BM_MAX_QUALITY      =  100,
         BM_ANY_SIZE         =    1,
         BM_MAX_STR          =  255
      }

      /// <summary>
      /// Codes below 0x80000000 are success variants and codes from 0x80000000 upward are errors,
      /// which is what every "checkResult &gt;= BM_ERROR" test relies on.
      /// </summary>
      internal enum bmerror : uint
      {
         BM_SUCCESS                       = 0x00000000,
         BM_SUCCESS_ALREADY_INITIALIZED   = 0x00000001,
         BM_SUCCESS_WINSOCK_CATALOG_CHANGED = 0x00000002,
         BM_SUCCESS_2_0_INSTALLATION_EXISTS = 0x00000003,
         BM_SUCCESS_TDI_CATALOG_CHANGED   = 0x00000004,
         BM_SUCCESS_DRIVER_INSTALLATION_EXISTS = 0x00000005,
         BM_SUCCESS_COPY_CHAINS_INSTALLATION_EXISTS = 0x00000006,
         BM_SUCCESS_REBOOT_OPTIONAL       = 0x00000007,
         BM_SUCCESS_FULLY_INSTALLED       = 0x00000008,

         BM_ERROR                         = 0x80000000,
         BM_ERROR_INSUFFICIENT_MEMORY     = 0x80000001,
         BM_ERROR_NOT_INITIALIZED         = 0x80000002,
         BM_ERROR_INVALID_PARAM           = 0x80000003,
         BM_ERROR_NOT_IMPLEMENTED         = 0x80000004,
         BM_ERROR_INSUFFICIENT_BUFFER     = 0x80000005,
         BM_ERROR_UNAVAILABLE             = 0x80000006,
         BM_ERROR_SESSION_IN_PROGRESS     = 0x80000007,
         BM_ERROR_BYTE_COUNT_UNAVAILABLE  = 0x80000008,
         BM_ERROR_REORDER_FAILED          = 0x80000009,
         BM_ERROR_UNSUPPORTED_OS          = 0x8000000A,
         BM_ERROR_ADMIN_PRIVILEGES_REQUIRED = 0x8000000B,
         BM_ERROR_CLIENT_INSTALLATION_EXISTS = 0x8000000C,
         BM_ERROR_OEM_INSTALLATION_EXISTS = 0x8000000D,
         BM_ERROR_INSUFFICIENT_IE_VERSION = 0x8000000E,
         BM_ERROR_UNKNOWN_PORT            = 0x8000000F,
         BM_ERROR_TDI_REORDER_FAILED      = 0x80000010,
         BM_ERROR_UNSUPPORTED             = 0x80000011,
         BM_ERROR_CONFLICT_SOFTWARE       = 0x80000012,
         BM_ERROR_NO_ADMIN_VISTA          = 0x80000013,
         BM_ERROR_SCRIPT_INVALID          = 0x80001001,
         BM_ERROR_SOURCE_INVALID          = 0x80001002,
         BM_ERROR_FILE_ACCESS             = 0x80001003
      }

      /// <summary>
      /// Only BM_STATUS_INIT is tested, by IsActive, against the raw status mask.
      /// </summary>
      internal enum bmstatus
      {
         BM_STATUS_INIT                  = 0,
         BM_STATUS_PERSONALIZATION_UNAVAILABLE = 1,
         BM_STATUS_AUTHORIZATION_FAILED  = 2,
         BM_STATUS_CAPACITY_EXCEEDED     = 3
      }

      /// <summary>
      /// Four single bytes in order, used for the address fields of the native structures.
      /// </summary>
      internal struct in_addr
      {
         internal byte sb1;
         internal byte sb2;
         internal byte sb3;
         internal byte sb4;
      }

      /// <summary>
      /// Process-wide flag that makes IsInstalled do its checks only once.
      /// </summary>
      private static bool   bmapiDllMapped = false;
      /// <summary>
      /// Handle of the module loaded by IsInstalled; zero means the library is not usable.
      /// </summary>
      private static IntPtr bmapiDll       = IntPtr.Zero;


      /// <summary>
      /// The imports name only bmapi.dll with no path; the constructor calls IsInstalled first,
      /// which loads it from the setup directory before any import here is used, and each call
      /// returns a bmerror status code.
      /// </summary>
      internal static class UnsafeNativeMethods
      {
         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMInitialize(string pInstallName, [MarshalAs(UnmanagedType.U1)]bool repair);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMFinalize(byte bWindowsSessionEnding);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMGetBeaconParams(ref BM_BEACON_PARAMS beaconParams);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMSetBeaconParams(ref BM_BEACON_PARAMS beaconParams);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMGetOptimizationParams(ref BM_OPTIMIZATION_PARAMS pOptParams);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMSetOptimizationParams(ref BM_OPTIMIZATION_PARAMS pOptParams);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMGetOptimizationStatus(ref BM_OPTIMIZATION_STATUS pStatus);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMEnableNotificationUI(byte enable);

         [DllImport("bmapi.dll", CharSet=CharSet.Ansi)]
         internal static extern uint BMStartOptimization(byte bStart);
      }

      #endregion
   }

}
