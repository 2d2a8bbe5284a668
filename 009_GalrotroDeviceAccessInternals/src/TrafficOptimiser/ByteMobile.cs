/*
 * Drives a native traffic-optimisation library, bmapi.dll, through P/Invoke: it checks that the
 * library can be loaded, initialises it, and pushes beacon and optimisation settings built from
 * the user profile. The static IsInstalled check gates the constructor, which initialises the
 * library and reads its current beacon and optimisation parameters into cached struct fields.
 * Start writes those cached structs back with profile values and starts optimisation, Update
 * compares the profile against the cache and restarts only on a difference, and Stop halts
 * optimisation. IsActive polls the native status, and Dispose or Finalize(bool) shuts the library
 * down once. Every native result is treated as a failure when it is at or above BM_ERROR.
 */
using System;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Net;
using System.Globalization;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Internals.TrafficOptimiser
{
  internal class ByteMobile : IDisposable, ITrafficOptimiser, IUpdateTrafficOptimiser
  {

    #region native methods
    /// <summary>
    /// Each entry point returns a bmerror code as UInt32; string arguments are marshalled as ANSI,
    /// and the Byte parameters take BM_TRUE or BM_FALSE.
    /// </summary>
    internal static class UnsafeNativeMethods
    {
      [DllImport("bmapi.dll", EntryPoint = "BMInitialize", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMInitialize(String pInstallName, [MarshalAs(UnmanagedType.U1)] Boolean repair);
      [DllImport("bmapi.dll", EntryPoint = "BMFinalize", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMFinalize(Byte bWindowsSessionEnding);
      [DllImport("bmapi.dll", EntryPoint = "BMGetBeaconParams", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMGetBeaconParams(ref BM_BEACON_PARAMS beaconParams);
      [DllImport("bmapi.dll", EntryPoint = "BMSetBeaconParams", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMSetBeaconParams(ref BM_BEACON_PARAMS beaconParams);
      [DllImport("bmapi.dll", EntryPoint = "BMGetOptimizationParams", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMGetOptimizationParams(ref BM_OPTIMIZATION_PARAMS pOptParams);
      [DllImport("bmapi.dll", EntryPoint = "BMSetOptimizationParams", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMSetOptimizationParams(ref BM_OPTIMIZATION_PARAMS pOptParams);
      [DllImport("bmapi.dll", EntryPoint = "BMGetOptimizationStatus", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMGetOptimizationStatus(ref BM_OPTIMIZATION_STATUS pStatus);
      [DllImport("bmapi.dll", EntryPoint = "BMEnableNotificationUI", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMEnableNotificationUI(Byte enable);
      [DllImport("bmapi.dll", EntryPoint = "BMStartOptimization", CharSet = CharSet.Ansi)]
      internal static extern UInt32 BMStartOptimization(Byte bStart);
    }
    #endregion

    #region native types

    internal enum BMdefines
    {
      BM_MAX_IP_FILTERS = 31,
      BM_MAX_PORT_FILTERS = 31,
      BM_FALSE = 0,
      BM_TRUE = 1,
      BM_MIN_IMAGE_QUALITY = 0,
      BM_MAX_IMAGE_QUALITY = 100,
      BM_ANY_SIZE = 1,
      BM_MAX_MEDIA_QUALITY = 120,
      BM_MAX_STR = 255,
    };

    /// <summary>
    /// Success codes run from 0 to 8 and every error code has the high bit 0x80000000 set, so the
    /// test status &gt;= BM_ERROR used throughout the class separates failures from all successes.
    /// </summary>
    internal enum bmerror : uint
    {
      BM_SUCCESS = 0x00000000,
      BM_SUCCESS_ALREADY_INITIALIZED = 0x00000001,
      BM_SUCCESS_WINSOCK_CATALOG_CHANGED = 0x00000002,
      BM_SUCCESS_2_0_INSTALLATION_EXISTS = 0x00000003,
      BM_SUCCESS_TDI_CATALOG_CHANGED = 0x00000004,
      BM_SUCCESS_DRIVER_INSTALLATION_EXISTS = 0x00000005,
      BM_SUCCESS_COPY_CHAINS_INSTALLATION_EXISTS = 0x00000006,
      BM_SUCCESS_REBOOT_OPTIONAL = 0x00000007,
      BM_SUCCESS_FULLY_INSTALLED = 0x00000008,

      BM_ERROR = 0x80000000,
      BM_ERROR_INSUFFICIENT_MEMORY = 0x80000001,
      BM_ERROR_NOT_INITIALIZED = 0x80000002,
      BM_ERROR_INVALID_PARAM = 0x80000003,
      BM_ERROR_NOT_IMPLEMENTED = 0x80000004,
      BM_ERROR_INSUFFICIENT_BUFFER = 0x80000005,
      BM_ERROR_UNAVAILABLE = 0x80000006,
      BM_ERROR_SESSION_IN_PROGRESS = 0x80000007,
      BM_ERROR_BYTE_COUNT_UNAVAILABLE = 0x80000008,
      BM_ERROR_REORDER_FAILED = 0x80000009,
      BM_ERROR_UNSUPPORTED_OS = 0x8000000A,
      BM_ERROR_ADMIN_PRIVILEGES_REQUIRED = 0x8000000B,
      BM_ERROR_CLIENT_INSTALLATION_EXISTS = 0x8000000C,
      BM_ERROR_OEM_INSTALLATION_EXISTS = 0x8000000D,
      BM_ERROR_INSUFFICIENT_IE_VERSION = 0x8000000E,
      BM_ERROR_UNKNOWN_PORT = 0x8000000F,
      BM_ERROR_TDI_REORDER_FAILED = 0x80000010,
      BM_ERROR_UNSUPPORTED = 0x80000011,
      BM_ERROR_CONFLICT_SOFTWARE = 0x80000012,
      BM_ERROR_NO_ADMIN_VISTA = 0x80000013,

      BM_ERROR_SCRIPT_INVALID = 0x80000201,
      BM_ERROR_SOURCE_INVALID = 0x80000202,
      BM_ERROR_FILE_ACCESS = 0x80000203,

    }

    /// <summary>
    /// IsActive compares the native status mask only against BM_STATUS_INIT (0); any other value,
    /// including these named codes, counts as inactive.
    /// </summary>
    internal enum bmstatus
    {
      BM_STATUS_INIT = 0,
      BM_STATUS_PERSONALIZATION_UNAVAILABLE = 1,
      BM_STATUS_AUTHORIZATION_FAILED = 2,
      BM_STATUS_CAPACITY_EXCEEDED = 3,
    };

    internal enum BM_OPTIMIZATION_MODE : uint
    {
      BM_OPT_MODE_INLINE = 0,
      BM_OPT_MODE_NON_INLINE = 1
    };

    /// <summary>
    /// Only BM_BEACON_STATUS_ON counts as active in IsActive; COORD takes the value 1 and ON the
    /// value 2 by implicit numbering.
    /// </summary>
    internal enum BM_BEACON_STATUS : uint
    {
      BM_BEACON_STATUS_OFF = 0,
      BM_BEACON_STATUS_COORD,
      BM_BEACON_STATUS_ON
    };

    /// <summary>
    /// The members are numbered 0 to 13 and index aOpts; BM_OPT_COUNT (14) is the array length, not
    /// an option.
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
      BM_OPT_AUTOUPDATE_THROTTLING,
      BM_OPT_COUNT
    };

    internal enum BM_NOTIFICATION
    {
      BM_NOTIFICATION_OPT_STATUS,
      BM_NOTIFICATION_POPUP_BLOCKED
    };

    /// <summary>
    /// The four bytes are laid out in the order sb1 to sb4, so sb1 holds the first byte of the
    /// address in memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct in_addr
    {
      internal byte sb1;  // byte
      internal byte sb2;  // byte
      internal byte sb3;  // byte
      internal byte sb4;  // byte
    }

    /// <summary>
    /// Marshalled with the default sequential layout; each string below becomes an inline buffer of
    /// BM_MAX_STR + 1 = 256 characters, so longer values are truncated when the struct is passed to
    /// native code.
    /// </summary>
    internal struct BM_BEACON_PARAMS
    {
      internal UInt32 nSize;                                    // size of this structure in bytes
      internal in_addr ipRemoteAddr;                            // IP address to use for BTOE (acceleration) connections
      internal UInt16 nPort;                                    // port to use for BTOE (acceleration) connections
      internal UInt16 n1_0IntervalSec;                          // heartbeat interval
      internal BM_OPTIMIZATION_MODE nOptMode;                   // BM_OPT_MODE_INLINE or BM_OPT_MODE_NON_INLINE
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)BMdefines.BM_MAX_STR + 1)]
      internal String szAddr;                                   // destination server address (accleration server)
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)BMdefines.BM_MAX_STR + 1)]
      internal String szDomain;                                 // Windows domain for authentication
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)BMdefines.BM_MAX_STR + 1)]
      internal String szUsername;                               // username for authentication
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)BMdefines.BM_MAX_STR + 1)]
      internal String szPassword;                               // password for authentication
    }

    // structure to get optimizatioin parameters
    internal struct BM_OPTIMIZATION_PARAMS
    {
      internal UInt32 nSize;                                   // size of this structure in bytes
      internal UInt16 nCompLevel;                               // allow overriding google default (do not use)
      internal UInt16 nWindowBits;                              // allow overriding google default (do not use)
      internal UInt16 nMemLevel;                                // allow overriding google default (do not use)
      internal byte nGIFQuality;                               // GIF image quality (0 - 100)
      internal byte nJPEGQuality;                              // JPEG image quality (not used)
      internal byte nMediaQuality;                             // Media image quality, 0-100 (not used)
      /// <summary>
      /// The native Get call fills this 14-byte array, and the class then writes single flags into
      /// it by BM_OPTIMIZATION index before sending it back.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)BM_OPTIMIZATION.BM_OPT_COUNT)]
      internal Byte[] aOpts;                                      // array of BM_OPT_* constants
    }

    // structure to get optimization status
    internal struct BM_OPTIMIZATION_STATUS
    {
      internal UInt32 nSize;                                   // size of this structure in bytes
      internal BM_BEACON_STATUS nBeaconStatus;                  // one of BM_BEACON_STATUS_*
      internal in_addr ipInterfaceAddr;                         // IP address of the interface
      internal Int32 nStatusMask;                               // combination of BM_STATUS_... status bits
    }

    #endregion

    #region class member data
    /// <summary>
    /// Filled by BMGetBeaconParams in the constructor; Start overwrites the address, port, mode and
    /// server string and sends it back.
    /// </summary>
    private BM_BEACON_PARAMS cBeaconParams;
    /// <summary>
    /// Cached copy of the last parameters read or sent; Update compares the profile against it to
    /// decide whether to restart.
    /// </summary>
    private BM_OPTIMIZATION_PARAMS cOptimizationParams;
    /// <summary>
    /// Static, so the last polled beacon status is shared by all instances; only the IsActive
    /// getter writes it.
    /// </summary>
    private static BM_BEACON_STATUS cBeaconStatus = BM_BEACON_STATUS.BM_BEACON_STATUS_OFF; 
    /// <summary>
    /// Static like cBeaconStatus and also written only by IsActive; it holds the raw status mask
    /// from the last poll.
    /// </summary>
    private static Int32 cStatusMask;
    private Boolean cIsDisposed;
    private Boolean cIsInitialized;
    /// <summary>
    /// Set only after Start completes every native call; Stop always clears it, and Update does
    /// nothing while it is false.
    /// </summary>
    private Boolean cSessionActive;
    /// <summary>
    /// Non-null only after a successful initialisation; Finalize(bool) clears it first, so a second
    /// shutdown call skips the native BMFinalize.
    /// </summary>
    private String cInstallName;
    #endregion

    /// <summary>
    /// Turns a native result into a trace line by naming the function and the error. For example,
    /// ("BMInitialize", 0x80000003) gives "BMInitialize returns BM_ERROR_INVALID_PARAM".
    /// </summary>
    private static String GetBytemobileErrorText(String function, UInt32 errorCode)
    {
      String retval = "";
      switch ((bmerror)errorCode)
      {
        case bmerror.BM_ERROR:
          retval = "BM_ERROR";
          break;
        case bmerror.BM_ERROR_INSUFFICIENT_MEMORY:
          retval = "BM_ERROR_INSUFFICIENT_MEMORY";
          break;
        case bmerror.BM_ERROR_NOT_INITIALIZED:
          retval = "BM_ERROR_NOT_INITIALIZED";
          break;
        case bmerror.BM_ERROR_INVALID_PARAM:
          retval = "BM_ERROR_INVALID_PARAM";
          break;
        case bmerror.BM_ERROR_NOT_IMPLEMENTED:
          retval = "BM_ERROR_NOT_IMPLEMENTED";
          break;
        case bmerror.BM_ERROR_INSUFFICIENT_BUFFER:
          retval = "BM_ERROR_INSUFFICIENT_BUFFER";
          break;
        case bmerror.BM_ERROR_UNAVAILABLE:
          retval = "BM_ERROR_UNAVAILABLE";
          break;
        case bmerror.BM_ERROR_SESSION_IN_PROGRESS:
          retval = "BM_ERROR_SESSION_IN_PROGRESS";
          break;
        case bmerror.BM_ERROR_BYTE_COUNT_UNAVAILABLE:
          retval = "BM_ERROR_BYTE_COUNT_UNAVAILABLE";
          break;
        case bmerror.BM_ERROR_REORDER_FAILED:
          retval = "BM_ERROR_REORDER_FAILED";
          break;
        case bmerror.BM_ERROR_UNSUPPORTED_OS:
          retval = "BM_ERROR_UNSUPPORTED_OS";
          break;
        case bmerror.BM_ERROR_ADMIN_PRIVILEGES_REQUIRED:
          retval = "BM_ERROR_ADMIN_PRIVILEGES_REQUIRED";
          break;
        case bmerror.BM_ERROR_CLIENT_INSTALLATION_EXISTS:
          retval = "BM_ERROR_CLIENT_INSTALLATION_EXISTS";
          break;
        case bmerror.BM_ERROR_OEM_INSTALLATION_EXISTS:
          retval = "BM_ERROR_OEM_INSTALLATION_EXISTS";
          break;
        case bmerror.BM_ERROR_INSUFFICIENT_IE_VERSION:
          retval = "BM_ERROR_INSUFFICIENT_IE_VERSION";
          break;
        case bmerror.BM_ERROR_UNKNOWN_PORT:
          retval = "BM_ERROR_UNKNOWN_PORT";
          break;
        case bmerror.BM_ERROR_TDI_REORDER_FAILED:
          retval = "BM_ERROR_TDI_REORDER_FAILED";
          break;
        case bmerror.BM_ERROR_UNSUPPORTED:
          retval = "BM_ERROR_UNSUPPORTED";
          break;
        case bmerror.BM_ERROR_CONFLICT_SOFTWARE:
          retval = "BM_ERROR_CONFLICT_SOFTWARE";
          break;
        case bmerror.BM_ERROR_NO_ADMIN_VISTA:
          retval = "BM_ERROR_NO_ADMIN_VISTA";
          break;
        case bmerror.BM_ERROR_SCRIPT_INVALID:
          retval = "BM_ERROR_SCRIPT_INVALID";
          break;
        case bmerror.BM_ERROR_SOURCE_INVALID:
          retval = "BM_ERROR_SOURCE_INVALID";
          break;
        case bmerror.BM_ERROR_FILE_ACCESS:
          retval = "BM_ERROR_FILE_ACCESS";
          break;
        // Codes without a named case, including all success codes, are printed in hex without
        // leading zeros; for example, 0x80000099 gives "... returns error code 80000099".
        default:
          return function + " returns error code " + errorCode.ToString("X", CultureInfo.CurrentCulture);
      }
      return function + " returns " + retval;
    }

    #region coexistence
    /// <summary>
    /// Once true, IsInstalled stops re-checking and answers only from whether bmapiDll holds a
    /// handle.
    /// </summary>
    private static Boolean bmapiDllMapped = false;
    private static IntPtr bmapiDll = IntPtr.Zero;

    /// <summary>
    /// Returns whether the library may be used and loads it on the first call. Later calls reuse
    /// that result.
    /// </summary>
    internal static Boolean IsInstalled(IWin32Kernel32Dll kernel32Api)
    {
      using (Tracer t = new Tracer())
      {
        try
        {
          // This exception is caught below and the method returns false. Because the throw happens
          // before bmapiDllMapped is set, a later call with a valid argument still runs the full
          // check.
          if (kernel32Api == null)
          {
            throw new ArgumentNullException("kernel32Api");
          }

          if (bmapiDllMapped == true)
          {
            return bmapiDll != IntPtr.Zero;
          }
          // The flag is set before any check, so a false result on the first call (coexistence
          // refusal, registry disabled, load failure or an exception) stays false for every later
          // call in the process.
          bmapiDllMapped = true;

          IEnvironmentData environmentData = EnvironmentData.GetInstance();
          IOperatingSystemData operatingSystemData = environmentData.OperatingSystem;

          // Coexistence with FlashNettGain
          if (operatingSystemData.IsFlashNettGainInstalled)
          {
            t.WriteTraceLine("No coexistence! FlashNettGain already installed!");
            return false;
          }

          IProductData productData = environmentData.Product;

          String productCode = productData.ProductCode;
          // The library is only loaded when the operating-system data reports it enabled;
          // otherwise the handle stays zero and all later calls also return false.
          if (!operatingSystemData.IsByteMobileInstalled)
          {
            t.WriteTraceLine("ByteMobile not enabled by registry entry");
            return false;
          }
          if (bmapiDll == IntPtr.Zero)
          {
            IFileSystemData fileSystemData = environmentData.FileSystem;
            String dir = fileSystemData.SetupDirectory + @"Optimization Client\bmapi.dll";
            t.WriteTraceLine(dir);
            // The path is built by plain concatenation onto SetupDirectory, so the result depends
            // on that value ending with a separator. The handle comes back through the ref
            // argument and stays zero if the load fails.
            kernel32Api.CliLoadLibrary(dir, ref bmapiDll);
          }
          if (bmapiDll == IntPtr.Zero)
          {
            t.WriteErrorLine("Bytemobile bmapi.dll not found");
            return false;
          }
          return true;
        }
        catch (Exception ex)
        {
          t.WriteErrorLine(ex);
          return false;
        }
      }
    }
    #endregion
    /**
     * argument parameter: 
     * installName: - any string is valid, as long as the same name is used
     *                with all method calls
     */
    [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
    internal ByteMobile(String installName, IWin32Kernel32Dll kernel32Api)
    {
      // Starts as a failure code so that the finally block treats any exit before a successful
      // native call as a failure.
      UInt32 status = (UInt32)bmerror.BM_ERROR;
      using (Tracer t = new Tracer())
      {
        try
        {
          // This is thrown before IsInstalled runs, so an empty name leaves the static load state
          // untouched.
          if ((installName == null) || (installName.Length == 0))
          {
            t.WriteErrorLine("Invalid argument: installName is NULL or has lenght 0");
            throw new ApplicationException("InvalidArgument");
          }

          // Check for coexistence conflicts
          if (ByteMobile.IsInstalled(kernel32Api) == false)
          {
            // Any refusal from IsInstalled (coexistence, registry setting, missing DLL) ends up as
            // the same initialisation-failure exception.
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          // The notification UI is enabled (1) only when the registry value "ByteMobileIcon"
          // equals "true", ignoring case; a missing, empty or any other value gives 0.
          Byte b = 1;
          string OptimizeMobileConnectStatusIcon = RegistryData.ReadVfMISALIA("ByteMobileIcon");
          if (String.IsNullOrEmpty(OptimizeMobileConnectStatusIcon) || String.Compare(OptimizeMobileConnectStatusIcon, "true", true) != 0)
            b = 0;
          status = ByteMobile.UnsafeNativeMethods.BMEnableNotificationUI(b);        
          // A failure here is only traced; construction continues and initialisation still decides
          // whether it succeeds.
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMEnableNotificationUI", status));
          }

          t.WriteTraceLine("BMInitialize");
          status = ByteMobile.UnsafeNativeMethods.BMInitialize(installName, false);
          // When this code comes back, the call is retried once with repair set to true, and the
          // retry's result replaces status for all checks below.
          if (status == (UInt32)bmerror.BM_ERROR_NO_ADMIN_VISTA) // see documentation on this error code
          {
            t.WriteTraceLine("BMInitialize with repair");
            status = ByteMobile.UnsafeNativeMethods.BMInitialize(installName, true);
          }
          // These are success codes, yet they are treated as fatal and raise a reboot message.
          // cIsInitialized is still false at this point, so the finally block will not call
          // BMFinalize.
          if ((status == (UInt32)bmerror.BM_SUCCESS_WINSOCK_CATALOG_CHANGED) ||
              (status == (UInt32)bmerror.BM_SUCCESS_TDI_CATALOG_CHANGED))
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMInitialize", status));
            throw new ApplicationException("BM needs system reboot");
          }
          // A second initialisation, whether from this process or another instance, is rejected
          // rather than shared.
          if (status == (UInt32)bmerror.BM_SUCCESS_ALREADY_INITIALIZED)
          {
            t.WriteErrorLine("2nd initialisation or another instance already using ByteMobile.");
            throw new ApplicationException("Already initialized");
          }
          // Only error codes reach this check; success codes 3 and 5 to 8 fall through and count
          // as a successful initialisation.
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMInitialize", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          // From here on a failing Get call leaves status at an error code with cIsInitialized
          // true, which makes the finally block undo the initialisation.
          cInstallName = installName;
          cIsInitialized = true;

          // Get and trace beacon parameters
          cBeaconParams = new BM_BEACON_PARAMS();
          // The size field must be set before the call so that the native side knows the managed
          // struct's size.
          cBeaconParams.nSize = (UInt32)Marshal.SizeOf(cBeaconParams);
          status = ByteMobile.UnsafeNativeMethods.BMGetBeaconParams(ref cBeaconParams);
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMGetBeaconParams", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          // Get and trace optimization parameters
          cOptimizationParams = new BM_OPTIMIZATION_PARAMS();
          cOptimizationParams.nSize = (UInt32)Marshal.SizeOf(cOptimizationParams);
          status = ByteMobile.UnsafeNativeMethods.BMGetOptimizationParams(ref cOptimizationParams);
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMGetOptimizationParams", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          // enables image retrieval and compression for Javascript, CSS and HTML
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_IMAGE_RETRIEVAL] = (byte)BMdefines.BM_TRUE;
          // These flags are only changed in the cached struct; they reach the library when Start
          // calls BMSetOptimizationParams.
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_HTML_WEB] = (byte)BMdefines.BM_TRUE;
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_JAVASCRIPT_WEB] = (byte)BMdefines.BM_TRUE;
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_CSS_WEB] = (byte)BMdefines.BM_TRUE;
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_HTML_EMAIL] = (byte)BMdefines.BM_TRUE;
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_JAVASCRIPT_EMAIL] = (byte)BMdefines.BM_TRUE;
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_CSS_EMAIL] = (byte)BMdefines.BM_TRUE;

        }
        finally
        {
          // Undoes the native initialisation when a step after BMInitialize failed. An exception
          // from BMFinalize is swallowed so that the original exception keeps propagating.
          if ((cIsInitialized == true) && (status >= (UInt32)bmerror.BM_ERROR))
          {
            try
            {
              t.WriteTraceLine("BMFinalize");
              cIsInitialized = false;
              ByteMobile.UnsafeNativeMethods.BMFinalize(0);
            }
            catch (Exception)
            { } // if anything goes wrong we do not care any more
          }
        }
      }
    }

    // Public implementation of Dispose pattern callable by consumers.
    public void Dispose()
    {
      // Suppressing finalisation is fine here because Dispose(true) has already run the native
      // shutdown.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    // Protected implementation of Dispose pattern.
    protected virtual void Dispose(bool disposing)
    {
      // Only the disposing path calls Finalize(false); the finalizer thread reaches this with
      // disposing false and makes no native call.
      if (cIsDisposed == false)
      {
        if (disposing == true)
        {
          // Free managed resources.
          Finalize(false);
        }
      }
      cIsDisposed = true;
    }

    /// <summary>
    /// Runs Dispose(false), which only sets cIsDisposed and does not shut down the native library.
    /// </summary>
    ~ByteMobile()
    {
      Dispose(false);
    }


    // must be public
    public void Finalize(Boolean windowsSessionEnding)
    {
      using (Tracer t = new Tracer())
      {
        try
        {
          if (cInstallName != null)
          {
            // The name and the initialised flag are cleared before BMFinalize is called, so a
            // failing or repeated shutdown is never retried.
            cInstallName = null;
            if (cIsInitialized == true)
            {
              cIsInitialized = false;
              UInt32 status;

              t.WriteTraceLine("BMFinalize");
              // The argument tells the library whether the Windows session is ending: 1 when
              // windowsSessionEnding is true, otherwise 0.
              status = ByteMobile.UnsafeNativeMethods.BMFinalize((byte)(windowsSessionEnding ? 1 : 0));
              if (status >= (UInt32)bmerror.BM_ERROR)
              {
                t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMFinalize", status));
                throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
              }
            }
          }
          // This line is reached only when BMFinalize did not fail; after the exception above, the
          // session flag keeps its value.
          cSessionActive = false;
        }
        finally
        {
        }
      }
    }

    // must be public
    public void PreConnect()
    { 
    }

    /// <summary>
    /// Pushes beacon and optimisation settings and starts optimisation. When a session is already
    /// active, it hands over to Update instead, which restarts only if a setting changed.
    /// </summary>
    public void Start()
    {
      using (Tracer t = new Tracer())
      {
        try
        {
          if (cSessionActive == true)
          {
            Update();
            return;
          }
          UInt32 status;
          cBeaconParams.ipRemoteAddr.sb1 = 255;
          cBeaconParams.ipRemoteAddr.sb2 = 255;
          cBeaconParams.ipRemoteAddr.sb3 = 255;
          cBeaconParams.ipRemoteAddr.sb4 = 255;
          // The port is converted to network byte order; on a little-endian host, for example,
          // 8080 (0x1F90) is stored as 0x901F.
          cBeaconParams.nPort = (UInt16)IPAddress.HostToNetworkOrder((Int16)OpcoSettings.Profile.OptimisationClient.Port);
          cBeaconParams.nOptMode = BM_OPTIMIZATION_MODE.BM_OPT_MODE_INLINE;
          // The server string is copied into a 256-character inline buffer when the struct is
          // marshalled.
          cBeaconParams.szAddr = OpcoSettings.Profile.OptimisationClient.IP;
          status = ByteMobile.UnsafeNativeMethods.BMSetBeaconParams(ref cBeaconParams);
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMSetBeaconParams", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          // the user selected quality in percent
          if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality > 100)
          {
            // The clamped value is written back into the profile, so the stored setting itself is
            // kept within 0 to 100.
            MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 100;
          }
          if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality < 0)
          {
            MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 0;
          }

          // for byte mobile the ranges are 
          //    Standard:    0-10  
          //    Reduced:     11-20
          //    Maximum:     21-30  
          // Therefore the final quality is split between 0-90 and scale up to 0-100 when calling BMSetOptimizationParams
          Int32 quality = (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality * 9 + 100) / 10;

          // The formula maps 0..100 to 10..100 with integer division: 0 gives 10, 50 gives
          // (450+100)/10 = 55, and 100 gives 100. The media quality line below rounds to a
          // multiple of 20: 55 gives (65/20)*20 = 60, 10 gives 20, and 100 gives 100.
          cOptimizationParams.nGIFQuality = (Byte)quality;

          // JPG.  Not used in Byte Mobile, but set it the same
          cOptimizationParams.nJPEGQuality = cOptimizationParams.nGIFQuality;

          //  Media Quality - 0..10 for Standard,  11..20 for reduced, 21..30 for Maximum
          cOptimizationParams.nMediaQuality = (byte)(((cOptimizationParams.nGIFQuality + 10) / 20) * 20);

          // Set device level compression options
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION] = (Byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Animation ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE));
          // Each profile switch becomes BM_TRUE (1) or BM_FALSE (0) in its BLOCK slot; Update
          // compares these same five slots to detect changes.
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS] = (Byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Applets ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE));
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO] = (Byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Audio ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE));
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES] = (Byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Images ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE));
          cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO] = (Byte)(MisaliaSettings.Profile.OptimizeMobileConnect.Video ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE));

          t.WriteTraceLine("Quality=" + cOptimizationParams.nGIFQuality + ", Animation=" + cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION] + ", Applets=" + cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS] + ", Audio=" + cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO] + ", Images=" + cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES] + ", Video=" + cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO]);

          // The image-retrieval, HTML, JavaScript and CSS flags set in the constructor are sent
          // together with the values above.
          status = ByteMobile.UnsafeNativeMethods.BMSetOptimizationParams(ref cOptimizationParams);
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMSetOptimizationParams", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }

          t.WriteTraceLine("BMStartOptimization(BM_TRUE)");
          // If this fails after the parameters were accepted, cSessionActive stays false, so the
          // next Start repeats the full setup.
          status = ByteMobile.UnsafeNativeMethods.BMStartOptimization((byte)BMdefines.BM_TRUE);
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMStartOptimization-start", status));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }
          // The flag is set only after all three native calls succeed.
          cSessionActive = true;
        }
        finally
        {
        }
      }
    }

    /// <summary>
    /// Halts optimisation and always leaves cSessionActive false, because the finally block clears
    /// it even when the call throws.
    /// </summary>
    public void Stop()
    {
      using (Tracer t = new Tracer())
      {
        try
        {
          t.WriteTraceLine("BMStartOptimization(BM_FALSE), started=" + cSessionActive);
          UInt32 status = ByteMobile.UnsafeNativeMethods.BMStartOptimization((Byte)BMdefines.BM_FALSE);
          // A failure is always traced, but it throws only when a session was marked active;
          // stopping without a session is treated as harmless.
          if (status >= (UInt32)bmerror.BM_ERROR)
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMStartOptimization-stop", status));
            // without session nothing to stop
            if (cSessionActive == true)
            {
              throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
            }
          }
        }
        finally
        {
          cSessionActive = false;
        }
      }
    }

    // if active and quality changes then restart. Otherwise, do not interrupt connections
    public void Update()
    {
      // Restarts the session only when the profile differs from what was last sent, so unchanged
      // settings do not interrupt open connections.
      using (Tracer t = new Tracer())
      {
        // When no session is active nothing is checked; the new profile values take effect on the
        // next Start.
        if (cSessionActive == true)
        {
          //Resize image quality
          if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality > 100)
          {
            MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 100;
          }
          if (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality < 0)
          {
            MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality = 0;
          }

          // Same 10..100 mapping as in Start, so an unchanged profile gives exactly the
          // nGIFQuality value that was last sent.
          Int32 quality = (MisaliaSettings.Profile.OptimizeMobileConnect.OptImageQuality * 9 + 100) / 10;

          //Check for any changes:
          if(cOptimizationParams.nGIFQuality != quality ||
            cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_ANIMATION] != ((MisaliaSettings.Profile.OptimizeMobileConnect.Animation ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE)))
            || cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_APPLETS] != ((MisaliaSettings.Profile.OptimizeMobileConnect.Applets ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE)))
            || cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_AUDIO] != ((MisaliaSettings.Profile.OptimizeMobileConnect.Audio ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE)))
            || cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_IMAGES] != ((MisaliaSettings.Profile.OptimizeMobileConnect.Images ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE)))
            || cOptimizationParams.aOpts[(int)BM_OPTIMIZATION.BM_OPT_BLOCK_VIDEO] != ((MisaliaSettings.Profile.OptimizeMobileConnect.Video ? ((Byte)BMdefines.BM_TRUE) : ((Byte)BMdefines.BM_FALSE)))
            )
          {
            // Stop clears cSessionActive, so Start then runs its full path instead of calling
            // Update again; if Start throws, the session stays stopped.
            Stop();
            Start();
          }
        }
      }
    }

    /// <summary>
    /// Asks the native library on every read rather than using cSessionActive, so it reports the
    /// library's own view.
    /// </summary>
    public Boolean IsActive
    {
      [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
      get
      {
        // A fresh struct with its size set is passed each time; the returned status also updates
        // the shared static fields.
        BM_OPTIMIZATION_STATUS status = new BM_OPTIMIZATION_STATUS();
        status.nSize = (UInt32)Marshal.SizeOf(status);
        // A failed query throws the initialisation-failure exception instead of returning false.
        UInt32 result = ByteMobile.UnsafeNativeMethods.BMGetOptimizationStatus(ref status);
        if (result >= (UInt32)bmerror.BM_ERROR)
        {
          using (Tracer t = new Tracer())
          {
            t.WriteErrorLine(ByteMobile.GetBytemobileErrorText("BMGetOptimizationStatus", result));
            throw new QualaliaException(MessageID.M300ByteMobileInitialisationFailed);
          }
        }
        cBeaconStatus = status.nBeaconStatus;
        cStatusMask = (Int32)status.nStatusMask;

        // True only when the beacon reports ON and the status mask is exactly 0; for example, ON
        // with mask 2 returns false.
        return ((cBeaconStatus == BM_BEACON_STATUS.BM_BEACON_STATUS_ON) &&
            (cStatusMask == (Int32)bmstatus.BM_STATUS_INIT));
      }
      /* number of statuses found:
        BM_STATUS_INIT				(Beacon init status reports normal - active status)
        BM_STATUS_PERSONALIZATION_UNAVAILABLE	(Beacon init status reports PERSONALIZATION_UNAVAILABLE)
        BM_STATUS_AUTHORIZATION_FAILED		(Beacon initial status reports authorization fail)
        BM_STATUS_CAPACITY_EXCEEDED		(Beacon initial status reports capacity exceeded)
      */
    }
  } // class
} // namespace
