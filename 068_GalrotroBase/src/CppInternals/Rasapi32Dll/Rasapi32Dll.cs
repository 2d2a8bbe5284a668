/*
 * Exposes the remote-access functions of rasapi32.dll as virtual methods that take and give
 * managed contract types. Each method builds a native record, sets its dwSize, pins strings with
 * fixed and calls the matching import in Imports. Reads that can need more room retry once when
 * the system answers ERROR_BUFFER_TOO_SMALL, using the size the system reported. Native codes,
 * flags and strings are translated by the To/From helpers, and CopyString fills the fixed
 * character fields. Native error numbers go to LogFunctionAndRasError and exceptions to
 * Win32Common.LogError; either path gives false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// The phonebook, dial and status calls of the remote-access wrapper. Each is the plain call of
    /// the function it names; a failure is logged with the system's error text and returns false.
    /// </summary>
    partial class Rasapi32Dll
    {
        /// <summary>
        /// The enumeration and entry reads watch for this code; after it they retry once with the
        /// size the system wrote back.
        /// </summary>
        private const uint ERROR_BUFFER_TOO_SMALL = 603;
        /// <summary>
        /// RasValidateEntryNameW gives this for a name already in the phonebook;
        /// CliRasValidateEntryName turns it into AlreadyExists.
        /// </summary>
        private const uint ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// The only two connection states CliRasGetConnectStatus tells apart; any other state value
        /// becomes Other.
        /// </summary>
        private const uint RASCS_Connected = 0x2000;
        private const uint RASCS_Disconnected = 0x2001;
        /// <summary>
        /// ToRasdt matches these strings without regard to case, and FromRasdt writes them in this
        /// lower-case form.
        /// </summary>
        private const string RASDT_Modem = "modem";
        private const string RASDT_Isdn = "isdn";
        /// <summary>
        /// Values of RASENTRYW.dwType. The contract has no Phone value, so RASET_Phone reads as
        /// Other and is written back for Other.
        /// </summary>
        private const uint RASET_Phone = 1;
        private const uint RASET_Vpn = 2;
        private const uint RASET_Internet = 4;
        /// <summary>
        /// RASFP_Ppp is the only framing, and RASNP_Ip the only protocol bit, that crosses between
        /// the record and the contract.
        /// </summary>
        private const uint RASFP_Ppp = 0x00000001;
        private const uint RASNP_Ip = 0x00000004;
        /// <summary>
        /// Option bits of dwfOptions. ToRaseo and FromRaseo carry only these seven; any other bit
        /// is dropped in either direction.
        /// </summary>
        private const uint RASEO_RemoteDefaultGateway = 0x00000010;
        private const uint RASEO_ModemLights = 0x00000100;
        private const uint RASEO_RequirePAP = 0x00040000;
        private const uint RASEO_PreviewPhoneNumber = 0x00200000;
        private const uint RASEO_PreviewUserPw = 0x01000000;
        private const uint RASEO_ShowDialingProgress = 0x04000000;
        private const uint RASEO_UseCountryAndAreaCodes = 0x00000001;

        /// <summary>
        /// Removes the named entry from the phonebook; the result is true only when the system
        /// returns 0.
        /// </summary>
        public virtual bool CliRasDeleteEntry(string phonebook, string entry)
        {
            try
            {
                unsafe
                {
                    // fixed on a null string gives a null pointer, so a null phonebook reaches the
                    // system as null, which it takes as its default phonebook. The pins last only
                    // inside this block.
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // Any nonzero result is an error number. It is cast to int for logging,
                        // and the entry is removed only when the result is 0.
                        uint dwWinError = Imports.RasDeleteEntryW(lpszPhonebook, lpszEntry);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasDeleteEntry", "RasDeleteEntryW", (int)dwWinError);
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Dials synchronously. A failed dial can still give a handle; it comes back through
        /// connectionHandle so the caller can hang it up.
        /// </summary>
        public virtual bool CliRasDial(string phonebook, Contracts.IWin32Rasdialparams rasDialParams, out IntPtr connectionHandle)
        {
            // Set first so every return, the exception path included, leaves the out value
            // assigned. IntPtr.Zero means no handle was given.
            connectionHandle = IntPtr.Zero;
            try
            {
                unsafe
                {
                    RASDIALPARAMSW dialParams = new RASDIALPARAMSW();
                    // The system reads dwSize to tell which layout of RASDIALPARAMSW it was given,
                    // so it must be set before the call.
                    dialParams.dwSize = (uint)sizeof(RASDIALPARAMSW);
                    // Each capacity matches the declared length of its fixed field, so a long
                    // value is cut short with room left for its ending zero. A null value leaves
                    // its field empty. szCallbackNumber, dwSubEntry and dwCallbackId stay zero
                    // from the new struct.
                    CopyString(rasDialParams.EntryName, dialParams.szEntryName, 257);
                    CopyString(rasDialParams.PhoneNumber, dialParams.szPhoneNumber, 129);
                    CopyString(rasDialParams.UserName, dialParams.szUserName, 257);
                    CopyString(rasDialParams.Password, dialParams.szPassword, 257);
                    CopyString(rasDialParams.Domain, dialParams.szDomain, 16);

                    // The system expects the handle variable to be null for a new connection.
                    void* hRasConn = null;
                    fixed (char* lpszPhonebook = phonebook)
                    {
                        // No extensions, notifier type 0 and no notifier: with no notifier the
                        // call returns only when the dial has ended.
                        uint dwWinError = Imports.RasDialW(null, lpszPhonebook, &dialParams, 0, null, &hRasConn);
                        // The handle is taken before the error test. Moving it below return false
                        // would leave the caller with IntPtr.Zero after a failed dial.
                        connectionHandle = new IntPtr(hRasConn);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasDial", "RasDialW", (int)dwWinError);
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Lists the active connections into the caller's list, one Win32Rasconn per connection
        /// holding its handle and entry name.
        /// </summary>
        public virtual bool CliRasEnumConnections(IList<Contracts.IWin32Rasconn> connections)
        {
            try
            {
                unsafe
                {
                    // The first call offers room for one record. With one connection or none it
                    // succeeds at once and no second call is made.
                    uint dwCb = (uint)sizeof(RASCONNW);
                    uint dwConnections = 0;
                    RASCONNW[] rasConns = new RASCONNW[1];
                    // Only the first element's dwSize is set; the system reads the record size for
                    // the whole array from it.
                    rasConns[0].dwSize = (uint)sizeof(RASCONNW);
                    uint dwWinError;
                    fixed (RASCONNW* lpRasConn = rasConns)
                    {
                        dwWinError = Imports.RasEnumConnectionsW(lpRasConn, &dwCb, &dwConnections);
                    }
                    // dwCb is rounded up to whole records. Example: if a record took 100 bytes and
                    // dwCb came back as 250, the array gets (250 + 99) / 100 = 3 elements.
                    if (dwWinError == ERROR_BUFFER_TOO_SMALL)
                    {
                        // The needed size comes back in dwCb; each element carries its own size.
                        rasConns = new RASCONNW[(dwCb + sizeof(RASCONNW) - 1) / sizeof(RASCONNW)];
                        // The new array is zeroed, so its first dwSize has to be set again before
                        // the retry.
                        rasConns[0].dwSize = (uint)sizeof(RASCONNW);
                        fixed (RASCONNW* lpRasConn = rasConns)
                        {
                            dwWinError = Imports.RasEnumConnectionsW(lpRasConn, &dwCb, &dwConnections);
                        }
                    }
                    // Reached after a failed retry, or after a first failure that was not a short
                    // buffer. Either way the caller's list is left untouched.
                    if (dwWinError != 0)
                    {
                        LogFunctionAndRasError("CliRasEnumConnections", "RasEnumConnectionsW", (int)dwWinError);
                        return false;
                    }

                    // The list is filled afresh, so a list used again holds only this call's items.
                    connections.Clear();
                    // dwConnections is the count the system filled, which can be less than the
                    // array length. With no connections the list ends up empty and the result is
                    // still true.
                    for (int i = 0; i < dwConnections; i++)
                    {
                        Win32Rasconn connection = new Win32Rasconn();
                        // CliRasGetConnectStatus and CliRasGetConnectionStatistics take this
                        // handle back.
                        connection.Handle = new IntPtr(rasConns[i].hrasconn);
                        fixed (RASCONNW* lpRasConn = &rasConns[i])
                        {
                            // The element is pinned to get a char pointer to its fixed name; new
                            // string reads up to the first zero.
                            connection.EntryName = new string(lpRasConn->szEntryName);
                        }
                        connections.Add(connection);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Lists the remote-access devices into the caller's list as a device type and a device
        /// name per device.
        /// </summary>
        public virtual bool CliRasEnumDevices(IList<Contracts.IWin32Rasdevinfo> devices)
        {
            try
            {
                unsafe
                {
                    // A first call with zero bytes and a null buffer returns the needed byte count
                    // in dwCb and the device count in dwDevices. The code accepts either 0 or
                    // ERROR_BUFFER_TOO_SMALL as the answer.
                    uint dwCb = 0;
                    uint dwDevices = 0;
                    // The first call with no buffer asks for the size the list needs.
                    uint dwWinError = Imports.RasEnumDevicesW(null, &dwCb, &dwDevices);
                    if (dwWinError != 0 && dwWinError != ERROR_BUFFER_TOO_SMALL)
                    {
                        LogFunctionAndRasError("CliRasEnumDevices", "RasEnumDevicesW", (int)dwWinError);
                        return false;
                    }
                    // Cleared once the size query passes. If the second call then fails, the
                    // caller is left with an empty list.
                    devices.Clear();
                    // No devices means no buffer is needed, so the second call is skipped.
                    if (dwDevices == 0)
                    {
                        return true;
                    }

                    // Rounded up to whole records as in CliRasEnumConnections. The array is zeroed
                    // and only its first dwSize is set.
                    RASDEVINFOW[] rasDevInfos = new RASDEVINFOW[(dwCb + sizeof(RASDEVINFOW) - 1) / sizeof(RASDEVINFOW)];
                    rasDevInfos[0].dwSize = (uint)sizeof(RASDEVINFOW);
                    fixed (RASDEVINFOW* lpRasDevInfo = rasDevInfos)
                    {
                        dwWinError = Imports.RasEnumDevicesW(lpRasDevInfo, &dwCb, &dwDevices);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasEnumDevices", "RasEnumDevicesW", (int)dwWinError);
                            return false;
                        }

                        // lpRasDevInfo indexes the pinned array directly. The count used is the
                        // one the second call wrote.
                        for (int i = 0; i < dwDevices; i++)
                        {
                            Win32Rasdevinfo device = new Win32Rasdevinfo();
                            // Any device type other than modem or isdn, in any case, comes back as
                            // Other.
                            device.DeviceType = ToRasdt(new string(lpRasDevInfo[i].szDeviceType));
                            device.DeviceName = new string(lpRasDevInfo[i].szDeviceName);
                            devices.Add(device);
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Fills entryNames with the names of the entries in the phonebook.
        /// </summary>
        public virtual bool CliRasEnumEntries(string phonebook, IList<string> entryNames)
        {
            try
            {
                unsafe
                {
                    // Starts with room for one name. The phonebook string stays pinned across both
                    // calls because both pass lpszPhonebook.
                    uint dwCb = (uint)sizeof(RASENTRYNAMEW);
                    uint dwEntries = 0;
                    RASENTRYNAMEW[] rasEntryNames = new RASENTRYNAMEW[1];
                    rasEntryNames[0].dwSize = (uint)sizeof(RASENTRYNAMEW);
                    uint dwWinError;
                    fixed (char* lpszPhonebook = phonebook)
                    {
                        fixed (RASENTRYNAMEW* lpRasEntryName = rasEntryNames)
                        {
                            // The first argument is reserved and passed as null.
                            dwWinError = Imports.RasEnumEntriesW(null, lpszPhonebook, lpRasEntryName, &dwCb, &dwEntries);
                        }
                        if (dwWinError == ERROR_BUFFER_TOO_SMALL)
                        {
                            // The byte count is rounded up to whole records, and the first dwSize
                            // is set again on the fresh array.
                            rasEntryNames = new RASENTRYNAMEW[(dwCb + sizeof(RASENTRYNAMEW) - 1) / sizeof(RASENTRYNAMEW)];
                            rasEntryNames[0].dwSize = (uint)sizeof(RASENTRYNAMEW);
                            fixed (RASENTRYNAMEW* lpRasEntryName = rasEntryNames)
                            {
                                dwWinError = Imports.RasEnumEntriesW(null, lpszPhonebook, lpRasEntryName, &dwCb, &dwEntries);
                            }
                        }
                    }
                    if (dwWinError != 0)
                    {
                        LogFunctionAndRasError("CliRasEnumEntries", "RasEnumEntriesW", (int)dwWinError);
                        return false;
                    }

                    // Cleared only after both calls succeed, so on failure the caller's list keeps
                    // its old items.
                    entryNames.Clear();
                    fixed (RASENTRYNAMEW* lpRasEntryName = rasEntryNames)
                    {
                        for (int i = 0; i < dwEntries; i++)
                        {
                            entryNames.Add(new string(lpRasEntryName[i].szEntryName));
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the traffic counters of a live connection by its handle.
        /// </summary>
        public virtual bool CliRasGetConnectionStatistics(IntPtr connectionHandle, out Contracts.IWin32RasStats statistics)
        {
            statistics = null;
            try
            {
                unsafe
                {
                    RAS_STATS rasStats = new RAS_STATS();
                    rasStats.dwSize = (uint)sizeof(RAS_STATS);
                    // connectionHandle is the value given by CliRasDial or CliRasEnumConnections,
                    // passed back to the system as a raw pointer.
                    uint dwWinError = Imports.RasGetConnectionStatistics(connectionHandle.ToPointer(), &rasStats);
                    if (dwWinError != 0)
                    {
                        LogFunctionAndRasError("CliRasGetConnectionStatistics", "RasGetConnectionStatistics", (int)dwWinError);
                        return false;
                    }

                    Win32RasStats stats = new Win32RasStats();
                    // Only bytes sent, bytes received and connect duration are copied, each cast
                    // from uint to int. The frame, error, compression and speed counters are not
                    // kept.
                    stats.BytesXmited = (int)rasStats.dwBytesXmited;
                    stats.BytesRcved = (int)rasStats.dwBytesRcved;
                    stats.ConnectDuration = (int)rasStats.dwConnectDuration;
                    statistics = stats;
                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Connected and Disconnected are told apart; every other state of the link gives Other.
        /// </summary>
        public virtual bool CliRasGetConnectStatus(IntPtr connectionHandle, out Contracts.Win32Rasconnstate connectionState)
        {
            // Other is the starting value, so a failed call also leaves Other in the out value.
            connectionState = Contracts.Win32Rasconnstate.Other;
            try
            {
                unsafe
                {
                    RASCONNSTATUSW rasConnStatus = new RASCONNSTATUSW();
                    rasConnStatus.dwSize = (uint)sizeof(RASCONNSTATUSW);
                    uint dwWinError = Imports.RasGetConnectStatusW(connectionHandle.ToPointer(), &rasConnStatus);
                    if (dwWinError != 0)
                    {
                        LogFunctionAndRasError("CliRasGetConnectStatus", "RasGetConnectStatusW", (int)dwWinError);
                        return false;
                    }

                    // Only rasconnstate is read; the status record's dwError and device fields are
                    // ignored.
                    if (rasConnStatus.rasconnstate == RASCS_Connected)
                    {
                        connectionState = Contracts.Win32Rasconnstate.Connected;
                    }
                    else if (rasConnStatus.rasconnstate == RASCS_Disconnected)
                    {
                        connectionState = Contracts.Win32Rasconnstate.Disconnected;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Walks the country list from id 1, following each record's next id until it is 0.
        /// </summary>
        public virtual bool CliRasGetCountryInfo(IList<Contracts.IWin32Rasctryinfo> countries)
        {
            // Fills the list with the country records the system knows, one system call per
            // country.
            try
            {
                unsafe
                {
                    // The record is followed by its country name, so the buffer leaves room for it.
                    byte[] buffer = new byte[sizeof(RASCTRYINFO) + 512];
                    // Id 1 starts the walk. Example: if record 1 names 7 as next and record 7
                    // names 0, the list gets two countries and the loop ends.
                    uint dwCountryId = 1;
                    countries.Clear();
                    fixed (byte* pBuffer = buffer)
                    {
                        // The record sits at the start of the byte buffer, so offsets the system
                        // gives are measured from pBuffer.
                        RASCTRYINFO* lpRasCtryInfo = (RASCTRYINFO*)pBuffer;
                        while (dwCountryId != 0)
                        {
                            // Each call overwrites the record, so dwSize and the wanted id are
                            // written again before every call.
                            lpRasCtryInfo->dwSize = (uint)sizeof(RASCTRYINFO);
                            lpRasCtryInfo->dwCountryID = dwCountryId;
                            // Reset to the full buffer length on each pass, since the call writes
                            // a size back into it.
                            uint dwSize = (uint)buffer.Length;
                            uint dwWinError = Imports.RasGetCountryInfoW(lpRasCtryInfo, &dwSize);
                            if (dwWinError != 0)
                            {
                                LogFunctionAndRasError("CliRasGetCountryInfo", "RasGetCountryInfoW", (int)dwWinError);
                                return false;
                            }

                            Win32Rasctryinfo country = new Win32Rasctryinfo();
                            // The list is cleared before the walk, so a failure part way through
                            // leaves the countries read so far in it.
                            country.CountryId = (int)lpRasCtryInfo->dwCountryID;
                            country.CountryCode = (int)lpRasCtryInfo->dwCountryCode;
                            // dwCountryNameOffset counts bytes from the record start; the name is
                            // read from there as zero-ended UTF-16.
                            country.CountryName = new string((char*)(pBuffer + lpRasCtryInfo->dwCountryNameOffset));
                            countries.Add(country);
                            // The next id is copied out before the following call overwrites the
                            // record.
                            dwCountryId = lpRasCtryInfo->dwNextCountryID;
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The mask that comes back says which of the fields the system filled.
        /// </summary>
        public virtual bool CliRasGetCredentials(string phonebook, string entry, Contracts.Win32Rascm options, out Contracts.IWin32Rascredentials credentials)
        {
            // Null unless the call succeeds.
            credentials = null;
            try
            {
                unsafe
                {
                    RASCREDENTIALSW rasCredentials = new RASCREDENTIALSW();
                    rasCredentials.dwSize = (uint)sizeof(RASCREDENTIALSW);
                    // The managed flags carry the system's own RASCM values.
                    rasCredentials.dwMask = (uint)options;
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // On success the system writes the mask and the three strings back into
                        // the same record.
                        uint dwWinError = Imports.RasGetCredentialsW(lpszPhonebook, lpszEntry, &rasCredentials);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasGetCredentials", "RasGetCredentialsW", (int)dwWinError);
                            return false;
                        }
                    }

                    Win32Rascredentials result = new Win32Rascredentials();
                    // Mask is read back from the record after the call, not taken from options. A
                    // string the system left untouched reads as empty, because the record started
                    // zeroed.
                    result.Mask = (Contracts.Win32Rascm)rasCredentials.dwMask;
                    result.UserName = new string(rasCredentials.szUserName);
                    result.Password = new string(rasCredentials.szPassword);
                    result.Domain = new string(rasCredentials.szDomain);
                    credentials = result;
                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads one entry's properties into a new Win32Rasentry, offering one record's worth of
        /// bytes first.
        /// </summary>
        public virtual bool CliRasGetEntryProperties(string phonebook, string entry, out Contracts.IWin32Rasentry rasEntry)
        {
            rasEntry = null;
            try
            {
                unsafe
                {
                    // dwEntryInfoSize goes to GetEntryProperties by ref, so after a short-buffer
                    // answer it holds the size the system asked for.
                    uint dwEntryInfoSize = (uint)sizeof(RASENTRYW);
                    byte[] buffer = new byte[dwEntryInfoSize];
                    uint dwWinError;
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // Phonebook and entry stay pinned across the first call and the retry.
                        dwWinError = GetEntryProperties(lpszPhonebook, lpszEntry, buffer, ref dwEntryInfoSize);
                        if (dwWinError == ERROR_BUFFER_TOO_SMALL)
                        {
                            // Alternate phone numbers follow the record, so the entry needs more room.
                            buffer = new byte[dwEntryInfoSize];
                            dwWinError = GetEntryProperties(lpszPhonebook, lpszEntry, buffer, ref dwEntryInfoSize);
                        }
                    }
                    if (dwWinError != 0)
                    {
                        LogFunctionAndRasError("CliRasGetEntryProperties", "RasGetEntryPropertiesW", (int)dwWinError);
                        return false;
                    }

                    // The buffer is pinned again to read the record. Data past the record is not
                    // read.
                    fixed (byte* pBuffer = buffer)
                    {
                        RASENTRYW* lpRasEntry = (RASENTRYW*)pBuffer;
                        Win32Rasentry result = new Win32Rasentry();
                        // Only the seven option bits known to ToRaseo are carried over.
                        result.Options = ToRaseo(lpRasEntry->dwfOptions);
                        result.CountryId = (int)lpRasEntry->dwCountryID;
                        result.CountryCode = (int)lpRasEntry->dwCountryCode;
                        result.AreaCode = new string(lpRasEntry->szAreaCode);
                        result.LocalPhoneNumber = new string(lpRasEntry->szLocalPhoneNumber);
                        // Only the IP bit is kept; any other protocol bits read as 0.
                        result.NetProtocols = (lpRasEntry->dwfNetProtocols & RASNP_Ip) != 0 ? Contracts.Win32Rasnp.Ip : 0;
                        // Any framing other than PPP reads as Other. CliRasSetEntryProperties
                        // writes Other back as 0.
                        result.FramingProtocol = lpRasEntry->dwFramingProtocol == RASFP_Ppp ? Contracts.Win32Rasfp.Ppp : Contracts.Win32Rasfp.Other;
                        result.DeviceType = ToRasdt(new string(lpRasEntry->szDeviceType));
                        result.DeviceName = new string(lpRasEntry->szDeviceName);
                        // Example: a dwType of RASET_Phone reads as Other, and writing Other gives
                        // RASET_Phone again. A phone entry therefore keeps its type through a read
                        // and a write.
                        result.Type = lpRasEntry->dwType == RASET_Vpn ? Contracts.Win32Raset.Vpn : lpRasEntry->dwType == RASET_Internet ? Contracts.Win32Raset.Internet : Contracts.Win32Raset.Other;
                        rasEntry = result;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Turns a RAS error number into its text for callers. LogFunctionAndRasError does the same
        /// lookup for logging.
        /// </summary>
        public virtual bool CliRasGetErrorString(int errorValue, out string errorString)
        {
            errorString = null;
            try
            {
                unsafe
                {
                    // 512 characters on the stack, and that count is passed as the buffer size.
                    // The memory lasts only for this call, so the text is copied into a string
                    // before returning.
                    char* szErrorString = stackalloc char[512];
                    uint dwWinError = Imports.RasGetErrorStringW((uint)errorValue, szErrorString, 512);
                    if (dwWinError != 0)
                    {
                        // LogFunctionAndRasError is not used here, because it would call
                        // RasGetErrorStringW again for the same value. The error is passed as the
                        // uint it came back as.
                        LogFunctionAndError("CliRasGetErrorString", "RasGetErrorStringW", dwWinError);
                        return false;
                    }

                    errorString = new string(szErrorString);
                    return true;
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// With clearCredentials set, the fields named by the mask are removed from the entry.
        /// </summary>
        public virtual bool CliRasSetCredentials(string phonebook, string entry, Contracts.IWin32Rascredentials credentials, bool clearCredentials)
        {
            // Writes user name, password and domain for an entry, or clears them, as the mask
            // says.
            try
            {
                unsafe
                {
                    RASCREDENTIALSW rasCredentials = new RASCREDENTIALSW();
                    rasCredentials.dwSize = (uint)sizeof(RASCREDENTIALSW);
                    // Cast straight from the contract flags, as CliRasGetCredentials does with
                    // options. The three strings are copied whatever the mask says; the mask
                    // decides which of them the system uses.
                    rasCredentials.dwMask = (uint)credentials.Mask;
                    CopyString(credentials.UserName, rasCredentials.szUserName, 257);
                    CopyString(credentials.Password, rasCredentials.szPassword, 257);
                    // 16 matches szDomain, and 257 matches the name and password fields. A null
                    // value leaves its field empty.
                    CopyString(credentials.Domain, rasCredentials.szDomain, 16);
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // The bool becomes the int flag the import declares: 1 to clear, 0 to set.
                        uint dwWinError = Imports.RasSetCredentialsW(lpszPhonebook, lpszEntry, &rasCredentials, clearCredentials ? 1 : 0);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasSetCredentials", "RasSetCredentialsW", (int)dwWinError);
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes the entry from the given values; every field the contract does not carry is set
        /// to zero.
        /// </summary>
        public virtual bool CliRasSetEntryProperties(string phonebook, string entry, Contracts.IWin32Rasentry rasEntry)
        {
            try
            {
                unsafe
                {
                    RASENTRYW entryInfo = new RASENTRYW();
                    // The full RASENTRYW size, the same size CliRasGetEntryProperties first
                    // offers. It is passed again as dwEntryInfoSize.
                    entryInfo.dwSize = (uint)sizeof(RASENTRYW);
                    entryInfo.dwfOptions = FromRaseo(rasEntry.Options);
                    entryInfo.dwCountryID = (uint)rasEntry.CountryId;
                    entryInfo.dwCountryCode = (uint)rasEntry.CountryCode;
                    CopyString(rasEntry.AreaCode, entryInfo.szAreaCode, 11);
                    CopyString(rasEntry.LocalPhoneNumber, entryInfo.szLocalPhoneNumber, 129);
                    // Only the IP bit is passed through; without it the entry is written with no
                    // protocol bits at all.
                    entryInfo.dwfNetProtocols = (rasEntry.NetProtocols & Contracts.Win32Rasnp.Ip) != 0 ? RASNP_Ip : 0;
                    entryInfo.dwFramingProtocol = rasEntry.FramingProtocol == Contracts.Win32Rasfp.Ppp ? RASFP_Ppp : 0;
                    // FromRasdt gives an empty string for Other, which leaves szDeviceType empty.
                    CopyString(FromRasdt(rasEntry.DeviceType), entryInfo.szDeviceType, 17);
                    CopyString(rasEntry.DeviceName, entryInfo.szDeviceName, 129);
                    // Every type other than Vpn and Internet, Other included, is written as
                    // RASET_Phone.
                    entryInfo.dwType = rasEntry.Type == Contracts.Win32Raset.Vpn ? RASET_Vpn : rasEntry.Type == Contracts.Win32Raset.Internet ? RASET_Internet : RASET_Phone;
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // No device-specific data is passed: null with a size of 0.
                        uint dwWinError = Imports.RasSetEntryPropertiesW(lpszPhonebook, lpszEntry, &entryInfo, entryInfo.dwSize, null, 0);
                        if (dwWinError != 0)
                        {
                            LogFunctionAndRasError("CliRasSetEntryProperties", "RasSetEntryPropertiesW", (int)dwWinError);
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Galrotro.Base.Win32.Win32Common.LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// A name already in the phonebook gives AlreadyExists and is not logged; any other
        /// failure is logged and gives Other.
        /// </summary>
        public virtual Contracts.Win32ApiResult CliRasValidateEntryName(string phonebook, string entry)
        {
            try
            {
                unsafe
                {
                    fixed (char* lpszPhonebook = phonebook)
                    fixed (char* lpszEntry = entry)
                    {
                        // 0 means the system accepts the name for that phonebook.
                        uint dwWinError = Imports.RasValidateEntryNameW(lpszPhonebook, lpszEntry);
                        if (dwWinError == 0)
                        {
                            return Contracts.Win32ApiResult.Success;
                        }
                        if (dwWinError == ERROR_ALREADY_EXISTS)
                        {
                            return Contracts.Win32ApiResult.AlreadyExists;
                        }

                        // Every other nonzero value is logged and folded into Other.
                        LogFunctionAndRasError("CliRasValidateEntryName", "RasValidateEntryNameW", (int)dwWinError);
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
        /// Makes one RasGetEntryPropertiesW call into buffer. The caller passes the buffer's size
        /// in dwEntryInfoSize and gets back the size the system reported, which after
        /// ERROR_BUFFER_TOO_SMALL is the size to retry with. The buffer must hold at least one
        /// RASENTRYW, since dwSize is written at its start before each call.
        /// </summary>
        private static unsafe uint GetEntryProperties(char* lpszPhonebook, char* lpszEntry, byte[] buffer, ref uint dwEntryInfoSize)
        {
            fixed (byte* pBuffer = buffer)
            {
                ((RASENTRYW*)pBuffer)->dwSize = (uint)sizeof(RASENTRYW);
                // Passed through a local and copied back even on failure, so the caller always
                // sees the size the system reported.
                uint dwSize = dwEntryInfoSize;
                uint dwWinError = Imports.RasGetEntryPropertiesW(lpszPhonebook, lpszEntry, (RASENTRYW*)pBuffer, &dwSize, null, null);
                dwEntryInfoSize = dwSize;
                return dwWinError;
            }
        }

        /// <summary>
        /// Case is ignored, so "MODEM" and "modem" both give Modem. Any other string, the empty one
        /// included, gives Other.
        /// </summary>
        private static Contracts.Win32Rasdt ToRasdt(string deviceType)
        {
            if (string.Equals(deviceType, RASDT_Modem, StringComparison.OrdinalIgnoreCase))
            {
                return Contracts.Win32Rasdt.Modem;
            }
            if (string.Equals(deviceType, RASDT_Isdn, StringComparison.OrdinalIgnoreCase))
            {
                return Contracts.Win32Rasdt.Isdn;
            }
            return Contracts.Win32Rasdt.Other;
        }

        /// <summary>
        /// Other has no device type string of its own and gives an empty one.
        /// </summary>
        private static string FromRasdt(Contracts.Win32Rasdt deviceType)
        {
            // Gives the same strings ToRasdt accepts, so Modem and Isdn come back unchanged after
            // a write and a read.
            switch (deviceType)
            {
                case Contracts.Win32Rasdt.Modem:
                    return RASDT_Modem;
                case Contracts.Win32Rasdt.Isdn:
                    return RASDT_Isdn;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Tests each system bit on its own and sets its contract flag. Example:
        /// RASEO_RemoteDefaultGateway | RASEO_UseCountryAndAreaCodes gives RemoteDefaultGateway |
        /// UseCountryAndAreaCodes. Bits outside the seven are dropped.
        /// </summary>
        private static Contracts.Win32Raseo ToRaseo(uint dwfOptions)
        {
            Contracts.Win32Raseo options = 0;
            if ((dwfOptions & RASEO_RemoteDefaultGateway) != 0) options |= Contracts.Win32Raseo.RemoteDefaultGateway;
            if ((dwfOptions & RASEO_ModemLights) != 0) options |= Contracts.Win32Raseo.ModemLights;
            if ((dwfOptions & RASEO_ShowDialingProgress) != 0) options |= Contracts.Win32Raseo.ShowDialingProgress;
            if ((dwfOptions & RASEO_RequirePAP) != 0) options |= Contracts.Win32Raseo.RequirePap;
            if ((dwfOptions & RASEO_PreviewPhoneNumber) != 0) options |= Contracts.Win32Raseo.PreviewPhoneNumber;
            if ((dwfOptions & RASEO_PreviewUserPw) != 0) options |= Contracts.Win32Raseo.PreviewUserPw;
            if ((dwfOptions & RASEO_UseCountryAndAreaCodes) != 0) options |= Contracts.Win32Raseo.UseCountryAndAreaCodes;
            return options;
        }

        /// <summary>
        /// The reverse of ToRaseo over the same seven flags. Contract flags outside them add
        /// nothing, and an empty set gives 0.
        /// </summary>
        private static uint FromRaseo(Contracts.Win32Raseo options)
        {
            uint dwfOptions = 0;
            if ((options & Contracts.Win32Raseo.RemoteDefaultGateway) != 0) dwfOptions |= RASEO_RemoteDefaultGateway;
            if ((options & Contracts.Win32Raseo.ModemLights) != 0) dwfOptions |= RASEO_ModemLights;
            if ((options & Contracts.Win32Raseo.ShowDialingProgress) != 0) dwfOptions |= RASEO_ShowDialingProgress;
            if ((options & Contracts.Win32Raseo.RequirePap) != 0) dwfOptions |= RASEO_RequirePAP;
            if ((options & Contracts.Win32Raseo.PreviewPhoneNumber) != 0) dwfOptions |= RASEO_PreviewPhoneNumber;
            if ((options & Contracts.Win32Raseo.PreviewUserPw) != 0) dwfOptions |= RASEO_PreviewUserPw;
            if ((options & Contracts.Win32Raseo.UseCountryAndAreaCodes) != 0) dwfOptions |= RASEO_UseCountryAndAreaCodes;
            return dwfOptions;
        }

        /// <summary>
        /// Copies at most capacity - 1 characters and ends them with a zero; null copies nothing.
        /// </summary>
        private static unsafe void CopyString(string source, char* destination, int capacity)
        {
            // A null source leaves the field as it was, which is all zeros in the new records
            // built here.
            if (source == null)
            {
                return;
            }
            // Example: "abcdef" with capacity 4 copies "abc" and writes the zero at index 3. An
            // empty string writes only the zero at index 0.
            int length = Math.Min(source.Length, capacity - 1);
            for (int i = 0; i < length; i++)
            {
                destination[i] = source[i];
            }
            // The zero is always written, so a cut value still ends inside the field.
            destination[length] = '\0';
        }

        /// <summary>
        /// Logs the failure with the system's text for the error where it has one.
        /// </summary>
        private static void LogFunctionAndRasError(string cliFunctionName, string win32FunctionName, int errorValue)
        {
            // Stays null unless the lookup below succeeds.
            string errorText = null;
            try
            {
                unsafe
                {
                    char* szErrorString = stackalloc char[512];
                    // Only a 0 result means the buffer holds text; otherwise it is not read.
                    if (Imports.RasGetErrorStringW((uint)errorValue, szErrorString, 512) == 0)
                    {
                        errorText = new string(szErrorString);
                    }
                }
            }
            catch (Exception)
            {
                // The error number alone is logged when its text cannot be had.
            }
            // A null errorText formats as nothing. Example: CliRasDial failing with 42 and no text
            // logs "CliRasDial: RasDialW fails - error 42 ()".
            string tmpString = string.Format("{0}: {1} fails - error {2} ({3})", cliFunctionName, win32FunctionName, errorValue, errorText);
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Error, tmpString);
        }
    }

    /*
     * The remote-access records in their Unicode form, packed on 4 bytes as the system declares
     * them.
     */

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASCONNW
    {
        /// <summary>
        /// Field order and sizes have to match the system's layout exactly, because the system
        /// fills these records in place.
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// A pointer-sized handle, so the record's size, and with it every sizeof used in
        /// CliRasEnumConnections, differs between 32-bit and 64-bit processes.
        /// </summary>
        public void* hrasconn;
        public fixed char szEntryName[257];
        public fixed char szDeviceType[17];
        public fixed char szDeviceName[129];
        public fixed char szPhonebook[260];
        public uint dwSubEntry;
        public Guid guidEntry;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASCONNSTATUSW
    {
        public uint dwSize;
        /// <summary>
        /// Compared against RASCS_Connected and RASCS_Disconnected.
        /// </summary>
        public uint rasconnstate;
        public uint dwError;
        public fixed char szDeviceType[17];
        public fixed char szDeviceName[129];
        public fixed char szPhoneNumber[129];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASDIALPARAMSW
    {
        public uint dwSize;
        public fixed char szEntryName[257];
        public fixed char szPhoneNumber[129];
        public fixed char szCallbackNumber[129];
        public fixed char szUserName[257];
        public fixed char szPassword[257];
        public fixed char szDomain[16];
        public uint dwSubEntry;
        /// <summary>
        /// UIntPtr, so this record's size also depends on the process's pointer width.
        /// </summary>
        public UIntPtr dwCallbackId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASDEVINFOW
    {
        /// <summary>
        /// An array of these is what RasEnumDevicesW fills; only the first element's dwSize is set
        /// by the caller.
        /// </summary>
        public uint dwSize;
        public fixed char szDeviceType[17];
        public fixed char szDeviceName[129];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASENTRYNAMEW
    {
        /// <summary>
        /// The system fills dwFlags and szPhonebookPath, but CliRasEnumEntries reads only the name.
        /// </summary>
        public uint dwSize;
        public fixed char szEntryName[257];
        public uint dwFlags;
        public fixed char szPhonebookPath[261];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct RASCTRYINFO
    {
        public uint dwSize;
        public uint dwCountryID;
        public uint dwNextCountryID;
        public uint dwCountryCode;
        /// <summary>
        /// Byte offset from the record start to the zero-ended name that follows the record in the
        /// caller's buffer.
        /// </summary>
        public uint dwCountryNameOffset;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASCREDENTIALSW
    {
        public uint dwSize;
        public uint dwMask;
        public fixed char szUserName[257];
        public fixed char szPassword[257];
        public fixed char szDomain[16];
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct RAS_STATS
    {
        public uint dwSize;
        /// <summary>
        /// CliRasGetConnectionStatistics reads only this field, dwBytesRcved and dwConnectDuration.
        /// </summary>
        public uint dwBytesXmited;
        public uint dwBytesRcved;
        public uint dwFramesXmited;
        public uint dwFramesRcved;
        public uint dwCrcErr;
        public uint dwTimeoutErr;
        public uint dwAlignmentErr;
        public uint dwHardwareOverrunErr;
        public uint dwFramingErr;
        public uint dwBufferOverrunErr;
        public uint dwCompressionRatioIn;
        public uint dwCompressionRatioOut;
        public uint dwBps;
        public uint dwConnectDuration;
    }

    /// <summary>
    /// The entry record as the system has had it since Windows 2000; later systems take this size
    /// too.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal unsafe struct RASENTRYW
    {
        public uint dwSize;
        public uint dwfOptions;
        public uint dwCountryID;
        public uint dwCountryCode;
        public fixed char szAreaCode[11];
        public fixed char szLocalPhoneNumber[129];
        /// <summary>
        /// Byte offset of the alternate phone numbers past the record. Reads make room for them but
        /// do not read them, and writes leave this 0.
        /// </summary>
        public uint dwAlternateOffset;
        public uint ipaddr;
        public uint ipaddrDns;
        public uint ipaddrDnsAlt;
        public uint ipaddrWins;
        public uint ipaddrWinsAlt;
        public uint dwFrameSize;
        public uint dwfNetProtocols;
        public uint dwFramingProtocol;
        public fixed char szScript[260];
        public fixed char szAutodialDll[260];
        public fixed char szAutodialFunc[260];
        public fixed char szDeviceType[17];
        public fixed char szDeviceName[129];
        public fixed char szX25PadType[33];
        public fixed char szX25Address[201];
        public fixed char szX25Facilities[201];
        public fixed char szX25UserData[201];
        public uint dwChannels;
        public uint dwReserved1;
        public uint dwReserved2;
        public uint dwSubEntries;
        public uint dwDialMode;
        public uint dwDialExtraPercent;
        public uint dwDialExtraSampleSeconds;
        public uint dwHangUpExtraPercent;
        public uint dwHangUpExtraSampleSeconds;
        public uint dwIdleDisconnectSeconds;
        /// <summary>
        /// Read through RASET_Vpn and RASET_Internet; any other value reads as Other.
        /// </summary>
        public uint dwType;
        public uint dwEncryptionType;
        public uint dwCustomAuthKey;
        public Guid guidId;
        public fixed char szCustomDialDll[260];
        public uint dwVpnStrategy;
    }
}

namespace Galrotro.Base.CppInternals
{
    using Galrotro.Base.CppInternals.Rasapi32Dll;

    internal static unsafe partial class Imports
    {
        /// <summary>
        /// Every import returns 0 on success or an error number. Strings and records are passed as
        /// raw pointers, so callers pin them and keep them pinned for the call.
        /// </summary>
        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasDeleteEntryW(char* lpszPhonebook, char* lpszEntry);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasDialW(void* lpRasDialExtensions, char* lpszPhonebook, RASDIALPARAMSW* lpRasDialParams, uint dwNotifierType, void* lpvNotifier, void** lphRasConn);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasEnumConnectionsW(RASCONNW* lprasconn, uint* lpcb, uint* lpcConnections);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasEnumDevicesW(RASDEVINFOW* lpRasDevInfo, uint* lpcb, uint* lpcDevices);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasEnumEntriesW(char* reserved, char* lpszPhonebook, RASENTRYNAMEW* lprasentryname, uint* lpcb, uint* lpcEntries);

        /// <summary>
        /// The only import with no CharSet; it takes no strings.
        /// </summary>
        [DllImport("rasapi32.dll")]
        public static extern uint RasGetConnectionStatistics(void* hRasConn, RAS_STATS* lpStatistics);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetConnectStatusW(void* hrasconn, RASCONNSTATUSW* lprasconnstatus);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetCountryInfoW(RASCTRYINFO* lpRasCtryInfo, uint* lpdwSize);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetCredentialsW(char* lpszPhonebook, char* lpszEntry, RASCREDENTIALSW* lpCredentials);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetEntryPropertiesW(char* lpszPhonebook, char* lpszEntry, RASENTRYW* lpRasEntry, uint* lpdwEntryInfoSize, byte* lpbDeviceInfo, uint* lpdwDeviceInfoSize);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasGetErrorStringW(uint uErrorValue, char* lpszErrorString, uint cBufSize);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasSetCredentialsW(char* lpszPhonebook, char* lpszEntry, RASCREDENTIALSW* lpCredentials, int fClearCredentials);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasSetEntryPropertiesW(char* lpszPhonebook, char* lpszEntry, RASENTRYW* lpRasEntry, uint dwEntryInfoSize, byte* lpbDeviceInfo, uint dwDeviceInfoSize);

        [DllImport("rasapi32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RasValidateEntryNameW(char* lpszPhonebook, char* lpszEntry);
    }
}
