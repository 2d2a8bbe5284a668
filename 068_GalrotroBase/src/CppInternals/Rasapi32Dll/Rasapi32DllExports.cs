/*
 * Wraps two RAS calls, registering an event for connection notifications and hanging up a
 * connection, behind a lazily created single instance. It also defines plain property classes that
 * carry connection, credential, country, device, entry, statistics and dial data through the
 * contract interfaces. Each wrapper turns the native error code into a bool or a Win32ApiResult
 * and logs the failure. Each also catches any managed exception, so callers see a result and never
 * a throw. The data classes keep no rules of their own: every property is a virtual get/set over a
 * field with no validation.
 */
using System;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    partial class Rasapi32Dll : Contracts.IWin32Rasapi32Dll
    {
        /// <summary>
        /// Guards creation of the single instance. GetObject is the only way to obtain one, because
        /// the constructor is private.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static Rasapi32Dll singleton = null;

        /// <summary>
        /// Creates the instance lazily under the lock, so concurrent first callers still share one
        /// instance, and every later call returns it. The Enter/finally Exit pair releases the lock
        /// even if the constructor throws.
        /// </summary>
        public static Rasapi32Dll GetObject()
        { 
            System.Threading.Monitor.Enter(singletonLock);
            try
            {
                if (singleton == null)
                {
                    singleton = new Rasapi32Dll();
                } 
                return singleton;
            }
            finally
            {
                System.Threading.Monitor.Exit(singletonLock);
            }

        }

        private Rasapi32Dll()
        { 
        }

        /// <summary>
        /// Registers eventHandle to be signaled on RAS connection events and returns whether
        /// registration succeeded. Flags with neither bit set pass 0 as the notification type.
        /// </summary>
        public virtual bool CliRasConnectionNotification(IntPtr eventHandle, Contracts.Win32Rascn flags)
        {
            try
            {
                unsafe
                {
                    void* hEvent = eventHandle.ToPointer();
                    uint rasNotificationType = 0;
                    // Connection is assigned and Disconnection is ORed in, so both flags give 0x1
                    // | 0x2 = 0x3.
                    if ((flags & Contracts.Win32Rascn.Connection) != 0)
                    {
                        rasNotificationType = Imports.RASCN_Connection;
                    }
                    if ((flags & Contracts.Win32Rascn.Disconnection) != 0)
                    {
                        rasNotificationType |= Imports.RASCN_Disconnection;
                    }

                    // An hrasconn of -1 (INVALID_HANDLE_VALUE) asks for notifications about any
                    // RAS connection, not about one handle already open.
                    uint dwWinError = Imports.RasConnectionNotificationW(new IntPtr(-1), hEvent, rasNotificationType);
                    if (dwWinError != 0)
                    {
                        // The code is logged as a RAS error taken from the return value, because
                        // RAS functions return it directly rather than through the last error.
                        LogFunctionAndRasError("CliRasConnectionNotification", "RasConnectionNotificationW", (int)dwWinError);
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                // Any managed exception raised above is logged with its stack trace through
                // ToString and turned into false.
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sorts the RasHangUpW result into three outcomes. 0 gives Success, 668 gives
        /// NoConnection, and any other code is logged as an error and gives Other, as does an
        /// exception.
        /// </summary>
        public virtual Galrotro.Base.Contracts.Win32ApiResult CliRasHangUp(IntPtr connectionHandle)
        {
            try
            {
                unsafe
                {
                    uint dwWinError = Imports.RasHangUpW(connectionHandle.ToPointer());
                    if (dwWinError == 0)
                    {
                        return Contracts.Win32ApiResult.Success;
                    }
                    else if (dwWinError == Imports.ERROR_NO_CONNECTION)
                    {
                        // this happens frequently so reduced to warning and all
                        // call sites should also not log a warning pls!
                        LogWarning("CliRasHangUp: RasHangUpW fails - ERROR_NO_CONNECTION");
                        return Contracts.Win32ApiResult.NoConnection;
                    }
                    else
                    {
                        LogFunctionAndRasError("CliRasHangUp", "RasHangUpW", (int)dwWinError);
                        return Contracts.Win32ApiResult.Other;
                    }
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return Contracts.Win32ApiResult.Other;
            }
        }

        /// <summary>
        /// Writes at Warning level, which the expected no-connection case uses so that it is not
        /// recorded as an error.
        /// </summary>
        private static void LogWarning(string warning)
        {
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Warning, warning);
        }

        private static void LogError(string error)
        {
            Galrotro.Base.Win32.Win32Common.LogError(error);
        }

        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Galrotro.Base.Win32.Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }


    }

    /// <summary>
    /// Carries a connection handle together with its entry name as plain fields, with no check on
    /// either.
    /// </summary>
    internal class Win32Rasconn : Contracts.IWin32Rasconn
    {
        private IntPtr handle;
        private string entryName;

        public virtual IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public virtual string EntryName
        {
            get { return entryName; }
            set { entryName = value; }
        }
    };

    /// <summary>
    /// Carries credential strings with a Win32Rascm mask. The mask is stored as given, and nothing
    /// here ties it to which strings are set.
    /// </summary>
    internal class Win32Rascredentials : Contracts.IWin32Rascredentials
    {
        private Contracts.Win32Rascm mask;
        private string userName;
        private string password;
        private string domain;

        public virtual Contracts.Win32Rascm Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        public virtual string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }
        public virtual string Domain
        {
            get { return domain; }
            set { domain = value; }
        }
    };

    internal class Win32Rasctryinfo : Contracts.IWin32Rasctryinfo
    {
        private int countryId;
        private int countryCode;
        private string countryName;

        public virtual int CountryId
        {
            get { return countryId; }
            set { countryId = value; }
        }
        public virtual int CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }
        public virtual string CountryName
        {
            get { return countryName; }
            set { countryName = value; }
        }
    };

    internal class Win32Rasdevinfo : Contracts.IWin32Rasdevinfo
    {
        private Contracts.Win32Rasdt deviceType;
        private string deviceName;

        public virtual Contracts.Win32Rasdt DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }
        public virtual string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
    };

    internal class Win32Rasentry : Contracts.IWin32Rasentry
    {
        private Contracts.Win32Raseo options;
        private int countryId;
        private int countryCode;
        private string areaCode;
        private string localPhoneNumber;
        private Contracts.Win32Rasnp netProtocols;
        private Contracts.Win32Rasfp framingProtocol;
        private Contracts.Win32Rasdt deviceType;
        private string deviceName;
        private Contracts.Win32Raset type;
    
        public virtual Contracts.Win32Raseo Options
        {
            get { return options; }
            set { options = value; }
        }
        public virtual int CountryId
        {
            get { return countryId; }
            set { countryId = value; }
        }
        public virtual int CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }
        public virtual string AreaCode
        {
            get { return areaCode; }
            set { areaCode = value; }
        }
        public virtual string LocalPhoneNumber
        {
            get { return localPhoneNumber; }
            set { localPhoneNumber = value; }
        }
        public virtual Contracts.Win32Rasnp NetProtocols
        {
            get { return netProtocols; }
            set { netProtocols = value; }
        }
        public virtual Contracts.Win32Rasfp FramingProtocol
        {
            get { return framingProtocol; }
            set { framingProtocol = value; }
        }
        public virtual Contracts.Win32Rasdt DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }
        public virtual string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
        public virtual Contracts.Win32Raset Type
        {
            get { return type; }
            set { type = value; }
        }
    };

    /// <summary>
    /// The byte counters and connect duration are int fields, so they can hold at most
    /// int.MaxValue. The class does no conversion or range check.
    /// </summary>
    internal class Win32RasStats : Contracts.IWin32RasStats
    {
        private int bytesXmited;
        private int bytesRcved;
        private int connectDuration;

        public virtual int BytesXmited
        {
            get { return bytesXmited; }
            set { bytesXmited = value; }
        }
        public virtual int BytesRcved
        {
            get { return bytesRcved; }
            set { bytesRcved = value; }
        }
        public virtual int ConnectDuration
        {
            get { return connectDuration; }
            set { connectDuration = value; }
        }
    };

    /// <summary>
    /// Carries dial parameters as strings. Nulls stay null, with no trimming or length check.
    /// </summary>
    internal class Win32Rasdialparams : Contracts.IWin32Rasdialparams
    {
        private string entryName;
        private string phoneNumber;
        private string userName;
        private string password;
        private string domain;

        public virtual string EntryName
        {
            get { return entryName; }
            set { entryName = value; }
        }
        public virtual string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }
        public virtual string UserName
        {
            get { return userName; }
            set { userName = value; }
        }
        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }
        public virtual string Domain
        {
            get { return domain; }
            set { domain = value; }
        }
    };
}
