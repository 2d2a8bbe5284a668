#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Platform;
using DeviceType = Galrotro.Data.DeviceType;
using IGalrotroRasDial = Galrotro.DeviceAccess.Contracts.IL1DialUpHandler;
using IGalrotroRasVpn = Galrotro.DeviceAccess.Contracts.IL1MicrosoftVpnHandler;
using UTF8Encoding = System.Text.UTF8Encoding;

#endregion

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class Rasapi : IGalrotroRasDial, IGalrotroRasVpn, IDisposable
    {
        /// <summary>
        /// Marker stored in cConnectionHandle when no VPN connection is tracked; it is -1, which
        /// keeps it apart from IntPtr.Zero, the value the connection lookups use for "not found".
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        /// <summary>
        /// Guards creation of the static notification thread in DialVpnEntry, so concurrent dials
        /// on any instances start at most one thread.
        /// </summary>
        private static readonly object cThreadLock = new object();
        /// <summary>
        /// Backing delegate for DefaultChanged; SetDefaultEntry invokes it after it marks a new
        /// default entry.
        /// </summary>
        private Action defaultChanged;
        /// <summary>
        /// An event that is raised when the connection is set as the default one
        /// </summary>
        private event Action DefaultChanged
        {
            add { defaultChanged += value; }
            remove { defaultChanged -= value; }
        }
        /// <summary>
        /// The three native wrappers are required; the constructor throws ArgumentNullException
        /// when any of them is null.
        /// </summary>
        private readonly IWin32Rasapi32Dll rasapi32Dll;
        private readonly IWin32RasdlgDll rasdlgDll;
        private readonly IWin32Kernel32Dll kernel32Dll;

        /// <summary>
        /// Static and shared by all instances: the thread running WaitForRasNotificationThread,
        /// recreated by DialVpnEntry when it is null or no longer alive.
        /// </summary>
        private static Thread cThread;
        /// <summary>
        /// Signalled by the notification thread once it has registered for RAS notifications;
        /// DialVpnEntry waits on it and then sets it to null.
        /// </summary>
        private static AutoResetEvent cThreadSync;
        /// <summary>
        /// Number of RAS notifications not yet consumed; the notification thread increments it with
        /// Interlocked and each read of GetVpnConnectionStatus takes one off.
        /// </summary>
        private static int cRasEvents;
        /// <summary>
        /// Count of connected entries that IsVpnEntry accepts, as last computed by
        /// GetActiveVpnConnections.
        /// </summary>
        private static int cActiveConnections;
        /// <summary>
        /// upLink, downLink and durationTime hold the previous sample of sent bytes, received bytes
        /// and connect duration in milliseconds; GetConnectionData subtracts them to get
        /// per-interval speeds, and InitConnectionData zeroes them.
        /// </summary>
        private int upLink;
        private int downLink;
        private int durationTime;
        /// <summary>
        /// Set by Dispose to stop the notification thread; the thread looks at it only after its
        /// event is next signalled, and DialVpnEntry clears it again.
        /// </summary>
        private static bool cEndThread;

        /// <summary>
        /// True while CliRasDial runs in Connect; if GetConnectionData is read meanwhile and sees a
        /// positive connect duration, it clears the flag and raises ConnectionChangingToConnect.
        /// </summary>
        private bool closeProgressbarOnConnect;
        /// <summary>
        /// True while a hang-up call runs; if GetConnectionData sees a zero duration during that
        /// time it clears the flag and raises ConnectionChangingToDisconnect.
        /// </summary>
        private bool closeProgressbarOnDisconnect;
        private Action connectionChangingToConnect;
        public event Action ConnectionChangingToConnect
        {
            add { connectionChangingToConnect += value; }
            remove { connectionChangingToConnect -= value; }
        }
        private Action connectionChangingToDisconnect;
        public event Action ConnectionChangingToDisconnect
        {
            add { connectionChangingToDisconnect += value; }
            remove { connectionChangingToDisconnect -= value; }
        }
        private Action connectionFinished;
        // An event that is raised when the look for a connection is finished
        public event Action ConnectionFinished
        {
            add { connectionFinished += value; }
            remove { connectionFinished -= value; }
        }

        /// <summary>
        /// Makes the managed part of Dispose run at most once.
        /// </summary>
        private bool cIsDisposed;
        /// <summary>
        /// Either 0 or 1 in practice: the VPN connection this instance tracks through
        /// cConnectionHandle. DialVpnEntry and GetActiveVpnConnections set it to 1;
        /// HangUpVpnConnection and Dispose decrement it.
        /// </summary>
        private int cNrConnections;
        /// <summary>
        /// Handle of the tracked VPN connection, or INVALID_HANDLE_VALUE when none is tracked.
        /// </summary>
        private IntPtr cConnectionHandle;
        /// <summary>
        /// Phonebook file path; it is null for the VPN handler, and then every Comment-based
        /// property reads as empty and every write is skipped.
        /// </summary>
        private string cPhonebookPath;
        /// <summary>
        /// Name of the current entry: the Default=1 entry after GetEntryProfiles, or the entry last
        /// found connected or dialed.
        /// </summary>
        private string  cEntryName;

        /// <summary>
        /// Returns only connections with a non-zero handle; an exception is traced and the list
        /// built so far, possibly empty, is returned instead of null.
        /// </summary>
        [SecurityCritical]
        private List<RasConnection> EnumConnections()
        {
            var connections = new List<RasConnection>();

            try
            {
                var rasconns = GetConnections();
                foreach (var rasconn in rasconns)
                {
                    if (rasconn.Handle != IntPtr.Zero)
                        connections.Add(rasconn);
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RasApi.EnumConnections " + ex.Message);
                t.Dispose();
            }

            return connections;
        }

        /// <summary>
        /// Wraps each native connection record in a RasConnection; a failed enumeration yields an
        /// empty list rather than an error.
        /// </summary>
        [SecurityCritical]
        private IEnumerable<RasConnection> GetConnections()
        {
            var connections = new List<RasConnection>();
            try
            {
                var rasconnRas = new List<IWin32Rasconn>();
                var success = rasapi32Dll.CliRasEnumConnections(rasconnRas);
                if (success)
                {
                    foreach (var rasconn in rasconnRas)
                        connections.Add(new RasConnection(rasconn));
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RasApi.GetConnections " + ex.Message);
                t.Dispose();
            }

            return connections;
        }

        /// <summary>
        /// Picks the first connection whose entry name is exactly equal; when none matches, the
        /// returned object has Handle IntPtr.Zero, which callers test instead of null.
        /// </summary>
        [SecurityCritical]
        private RasConnection GetConnection(string rasEntryName)
        {
            var connection = new RasConnection();
            connection.Handle = IntPtr.Zero;

            try
            {
                var connections = GetConnections();
                foreach (var conn in connections)
                {
                    if (conn.EntryName == rasEntryName)
                    {
                        connection = conn;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                connection.Handle = IntPtr.Zero;
            }
            return connection;
        }

        /// <summary>
        /// Turns the RAS country records into RasCountry objects with id and code as strings;
        /// RasCountries sorts them, and CreateEntry and EditEntry look codes up by id.
        /// </summary>
        [SecurityCritical]
        private List<IL1RasCountry> GetCountriesInfo()
        {
            var countries = new List<IL1RasCountry>();
            try
            {
                var countriesRas = new List<IWin32Rasctryinfo>();
                var success = rasapi32Dll.CliRasGetCountryInfo(countriesRas);
                if (!success)
                    return countries;

                foreach (var countryRas in countriesRas)
                {
                    var rasCountry = new RasCountry(countryRas.CountryId.ToString(),
                                                    countryRas.CountryCode.ToString(),
                                                    countryRas.CountryName);
                    countries.Add(rasCountry);
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RasApi.GetCountriesInfo " + ex.Message);
                t.Dispose();
            }

            return countries;
        }

        /// <summary>
        /// isCorrect reports whether RAS returned the entry; on failure or exception the result is
        /// an empty RasEntry, so callers check isCorrect before trusting its fields.
        /// </summary>
        private RasEntry GetEntryProperty(string phonebookPath, string entryName, ref bool isCorrect)
        {
            var entry = new RasEntry();
            try
            {
                IWin32Rasentry rasentry = null;
                isCorrect = rasapi32Dll.CliRasGetEntryProperties(phonebookPath, entryName, out rasentry);
                if (!isCorrect)
                    return entry;

                entry = new RasEntry(rasentry);
                // CreateEntry and EditEntry store "0" for an empty phone number, so the
                // placeholder is mapped back here and every entry read through this method shows
                // it as empty.
                if (entry.LocalPhoneNumber == "0") entry.LocalPhoneNumber = string.Empty;
            }
            catch (Exception ex)
            {
                isCorrect = false;
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.GetEntryProperty: " + ex.Message);
                t.Dispose();
            }

            return entry;
        }

        /// <summary>
        /// Names of the entries in this instance's phonebook that IsVpnEntry accepts; a failed
        /// enumeration throws with MessageID.RasError instead of returning an empty list.
        /// DialVpnEntry uses it to refuse entries that are not VPN entries.
        /// </summary>
        public ReadOnlyCollection<string> PhonebookVpnEntries
        {
            [SecurityCritical]
            get
            {
                using (var trace = new LogEngine.Tracer())
                {
                    var vpnEntries = new List<string>();
                    var success = rasapi32Dll.CliRasEnumEntries(cPhonebookPath, vpnEntries);
                    if (!success)
                        throw new QualaliaException(@"PhonebookVpnEtries: RAS error", MessageID.RasError);

                    var results = new List<string>();
                    foreach (var ras in vpnEntries)
                    {
                        if (IsVpnEntry(ras))
                        {
                            results.Add(ras);
                            trace.WriteTraceLine(@"PhonebookVpnEntry: " + ras);
                        }
                    }

                    var phonebookVpnEntries = new ReadOnlyCollection<string>(results);
                    return phonebookVpnEntries;
                }
            }
        }


        /// <summary>
        /// Thread body started by DialVpnEntry; the event is created auto-reset and non-signalled,
        /// so each wait consumes one notification.
        /// </summary>
        private void WaitForRasNotificationThread()
        {
            using (var trace = new LogEngine.Tracer())
            {
                IntPtr pEvent;
                kernel32Dll.CliCreateEvent(false, false, null, out pEvent);

                var success = rasapi32Dll.CliRasConnectionNotification(pEvent, Win32Rascn.Disconnection);
                // When registration fails the thread ends without setting cThreadSync, and
                // DialVpnEntry's two-second wait then fails.
                if (!success)
                    return;

                cThreadSync.Set();

                while (true)
                {
                    // Blocks until RAS signals a disconnection; the exit flag is only checked
                    // after a wake-up, so setting cEndThread does not end a thread that receives
                    // no further event.
                    kernel32Dll.CliWaitForSingleObject(pEvent);
                    if (cEndThread)
                    {
                        trace.WriteTraceLine("is disposing");
                        break;
                    }
                    // Each wake-up adds one pending event for GetVpnConnectionStatus to consume.
                    Interlocked.Increment(ref cRasEvents);
                    trace.WriteTraceLine(@"(dis)connect (" + cRasEvents + ")");
                }
            }
        }


        /// <summary>
        /// Opens the RAS dial dialog for an entry after temporarily rewriting it, then restores the
        /// saved state in finally, which also runs after the early return for an unreadable entry.
        /// The dialed number becomes prefix plus stored number with '+' replaced by "00": prefix
        /// "9" and "+441234" give "900441234". PreviewUserPw is added so the dialog prompts for
        /// user name and password, and OPCO entries get AuthRestrictions "264" during the call.
        /// Returns true only when the dialog reports Success.
        /// </summary>
        private bool RasDlg(string rasEntryName)
        {
            var success = false;
            var retCode = false;
            var comment = string.Empty;
            var phoneNumber = string.Empty;
            var entryInfo = new RasEntry();
            // Starts with the options CreateEntry writes.
            var options = Win32Raseo.UseCountryAndAreaCodes | Win32Raseo.RemoteDefaultGateway;
            var authRestrictionsValue = string.Empty;

            var trace = new LogEngine.Tracer();
            try
            {
                if (cPhonebookPath == null)
                    trace.WriteTraceLine(@"RasDialDlg(null, " + rasEntryName + ")");
                else
                    trace.WriteTraceLine(@"RasDialDlg(" + cPhonebookPath + @", " + rasEntryName + ")");

                if (IsOpcoEntry(rasEntryName))
                {
                    authRestrictionsValue = GetAuthRestrictions(rasEntryName);
                    SetAuthRestrictions(rasEntryName, "264");
                }

                entryInfo = GetEntryProperty(cPhonebookPath, rasEntryName, ref retCode);
                if (!retCode)
                    return success;
                phoneNumber = entryInfo.LocalPhoneNumber;
                entryInfo.LocalPhoneNumber = GetPrefix(rasEntryName) + phoneNumber;
                entryInfo.LocalPhoneNumber = entryInfo.LocalPhoneNumber.Replace("+", "00");
                comment = GetComment(rasEntryName);

                // The original options are saved before PreviewUserPw is added so that finally
                // writes them back unchanged.
                options = entryInfo.Options;
                entryInfo.Options |= Win32Raseo.PreviewUserPw;
                SetEntryProperties(rasEntryName, entryInfo);
                var result = rasdlgDll.CliRasDialDlg(cPhonebookPath, rasEntryName, IntPtr.Zero);
                if (result == Win32RasDialogResult.Success)
                {
                    success = true;
                    trace.WriteTraceLine(@"RASAPI.RasDlg entry " + rasEntryName + @" successfully connected.");
                }
            }
            catch (Exception ex)
            {
                trace.WriteTraceLine("RASAPI.RasDlg: " + ex.Message);
            }
            finally
            {
                // The entry is written back only when it was read (retCode), so a failed read
                // causes no write; the comment and AuthRestrictions are restored only when a value
                // was saved.
                entryInfo.LocalPhoneNumber = phoneNumber;
                entryInfo.Options = options;
                if (!string.IsNullOrEmpty(comment))
                    SetComment(rasEntryName, comment);
                if (retCode)
                    SetEntryProperties(rasEntryName, entryInfo);

                if (!string.IsNullOrEmpty(authRestrictionsValue))
                    SetAuthRestrictions(rasEntryName, authRestrictionsValue);
                trace.Dispose();
            }

            return success;
        }

        /// <summary>
        /// Sets one key in the entry's '|'-separated "key=value" Comment. An empty comment becomes
        /// "key=value", a comment without "key=" gets "|key=value" appended, and otherwise each
        /// element starting with "key=" is replaced in place. For example, "AutoVpn=0|Default=1"
        /// with Default set to "0" becomes "AutoVpn=0|Default=0". Returns true whenever a phonebook
        /// path is set and nothing throws, even when SetItemValue finds no Comment line to update.
        /// </summary>
        private bool SetExtentedEntryProperty(string rasEntryName, string property, string value)
        {
            var success = false;
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    var oldComment = string.Empty;
                    var newComment = string.Empty;
                    oldComment = GetComment(rasEntryName);
                    var keyValue = property + @"=" + value;
                    if (string.IsNullOrEmpty(oldComment))
                    {
                        newComment = keyValue;
                    }
                    else
                    {
                        if (oldComment.IndexOf(property + "=", StringComparison.Ordinal) < 0)
                        {
                            newComment = oldComment + @"|" + keyValue;
                        }
                        else
                        {
                            var element = oldComment.Split('|');
                            for (var i = 0; i < element.Length; i++)
                            {
                                if (element[i].StartsWith(property + @"=", StringComparison.Ordinal))
                                    newComment = newComment + @"|" + keyValue;
                                else
                                    newComment = newComment + @"|" + element[i];
                                // Every element is added with a leading '|', so after the first
                                // one the separator is cut off: "|AutoVpn=0" becomes "AutoVpn=0".
                                if (i == 0)
                                    newComment = newComment.Substring(1);
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(newComment))
                        SetComment(rasEntryName, newComment);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.SetExtendedEntryProperty: " + ex.Message);
                t.Dispose();
            }

            return success;
        }

        /// <summary>
        /// Returns the text after the first '=' of the first '|'-separated element that starts with
        /// "property="; for "OPCO=1|Prefix=9" and property "Prefix" the result is "9". The result
        /// is empty when there is no phonebook path, no comment, no such key, or an exception.
        /// </summary>
        private string GetExtentedEntryPropertyValue(string rasEntryName, string property)
        {
            var result = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    var comment = GetComment(rasEntryName);
                    var keyName = property + @"=";
                    if (string.IsNullOrEmpty(comment))
                        return string.Empty;
                    if (comment.IndexOf(keyName, StringComparison.Ordinal) < 0)
                        return string.Empty;

                    var elementOld = comment.Split('|');
                    for (var j = 0; j < elementOld.Length; j++)
                    {
                        if (elementOld[j].StartsWith(property + @"=", StringComparison.Ordinal))
                            return elementOld[j].Substring(elementOld[j].IndexOf('=') + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteErrorLine("RASAPI.GetExtentedEntryPropertyValue: " + ex.Message);
                t.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Drops every RAS device whose name equals a WAN device name in the profile and keeps the
        /// others in their order; the profile's device list is fetched again for each RAS device.
        /// </summary>
        private List<WanDevice> VerifyFixedLineDevices(List<WanDevice> rasdevices)
        {
            // verify first if the RAS device is not included in the list of Bband Profile WAN Devices
            var blconn = MisaliaSettings.Profile;
            var rasDeviceNotIncludedInBbandProfile = new List<WanDevice>();
            foreach (var rasdevice in rasdevices)
            {
                var rasFoundInBbandProfile = false;
                var wanDevices = new List<WanDevice>();
                blconn.Wans.GetDevices(false, wanDevices);
                foreach (var wanDevice in wanDevices)
                {
                    if (rasdevice.Name == wanDevice.Name)
                    {
                        rasFoundInBbandProfile = true;
                        break;
                    }
                }
                if (!rasFoundInBbandProfile)
                    rasDeviceNotIncludedInBbandProfile.Add(rasdevice);
            }

            return new List<WanDevice>(rasDeviceNotIncludedInBbandProfile);
        }

        /// <summary>
        /// Reads a "key=value" value from the entry's "[name]" section by scanning the whole
        /// phonebook file as text. The key is searched from the section header onward, and a match
        /// counts only when its line ends at or before the start of the next section. Example:
        /// "[A]\r\nComment=x\r\n[B]" gives index 0, nextStart 16, start 13, end 14, and the result
        /// "x". A key found only in a later section ends past nextStart and yields empty.
        /// </summary>
        private string GetItemValue(string rasEntryName, string key)
        {
            var encoding = new UTF8Encoding();
            var result = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    var sText = File.ReadAllText(cPhonebookPath, encoding);
                    var index = sText.IndexOf(@"[" + rasEntryName + @"]", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        // locate the start of the next section
                        var nextStart = sText.IndexOf('[', index + 1);
                        // With no later '[', the section is taken to end at the last CRLF of the
                        // file, counted from just after the header.
                        if (nextStart <= 0)
                            nextStart = sText.Substring(index + 1).LastIndexOf("\r\n", StringComparison.Ordinal) + index + 1;

                        var indexLink = sText.Substring(index).IndexOf(key + @"=", StringComparison.Ordinal);
                        if (indexLink > 0)
                        {
                            var start = index + indexLink + key.Length + 1;
                            // The value runs from just after "key=" up to the next CRLF, which is
                            // excluded.
                            var end = sText.Substring(start).IndexOf("\r\n", StringComparison.Ordinal) + start;
                            if (end <= nextStart)
                                result = sText.Substring(start, (end - start));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.GetItemValue: Key=" + key + "Exception=" + ex.Message);
                t.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Replaces the value of an existing "key=" line in the entry's section, using the same
        /// bounds as GetItemValue, and writes the whole file back as UTF-8. A key missing from the
        /// section, or found only in a later section, leaves the file untouched; no new line is
        /// inserted.
        /// </summary>
        private void SetItemValue(string rasEntryName, string key, string value)
        {
            var encoding = new UTF8Encoding();
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    var text = File.ReadAllText(cPhonebookPath, encoding);
                    var index = text.IndexOf(@"[" + rasEntryName + @"]", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        var indexLink = text.Substring(index).IndexOf(key + @"=", StringComparison.Ordinal);
                        // locate the start of the next section
                        var nextStart = text.IndexOf('[', index + 1);
                        if (nextStart <= 0)
                            nextStart = text.Substring(index + 1).LastIndexOf("\r\n", StringComparison.Ordinal) + index + 1;

                        if (indexLink > 0)
                        {
                            var start = index + indexLink + key.Length + 1;
                            var end = text.Substring(start).IndexOf("\r\n", StringComparison.Ordinal) + start;
                            if (end <= nextStart)
                            {
                                // Keeps everything before the value and everything from the CRLF
                                // onward, so only the value text changes.
                                text = text.Substring(0, start) + value + text.Substring(end);
                                File.WriteAllText(cPhonebookPath, text, encoding);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.SetItemValue: Key=" + key + "Exception=" + ex.Message);
                t.Dispose();
            }
        }

        /// <summary>
        /// Comment carries all extended properties; SetComment and GetComment are the only path
        /// between those properties and the file.
        /// </summary>
        private void SetComment(string rasEntryName, string comment)
        {
            SetItemValue(rasEntryName, "Comment", comment);
        }

        private string GetComment(string rasEntryName)
        {
            return GetItemValue(rasEntryName, "Comment");
        }

        /// <summary>
        /// AuthRestrictions is rewritten around dialing OPCO entries, and the dial methods restore
        /// the saved value afterwards.
        /// </summary>
        private void SetAuthRestrictions(string rasEntryName, string authRestrictions)
        {
            SetItemValue(rasEntryName, "AuthRestrictions", authRestrictions);
        }

        private string GetAuthRestrictions(string rasEntryName)
        {
            return GetItemValue(rasEntryName, "AuthRestrictions");
        }

        /// <summary>
        /// Checks the three wrappers before storing them, then lets SetPhoneBook prepare the
        /// phonebook file and read its entries, which can create, copy or rewrite files.
        /// </summary>
        private Rasapi(IWin32Kernel32Dll kernel32Dll, IWin32Rasapi32Dll rasapi32Dll, IWin32RasdlgDll rasdlgDll, string phonebook)
        {
            if (kernel32Dll == null) throw new ArgumentNullException("kernel32Dll");
            if (rasapi32Dll == null) throw new ArgumentNullException("rasapi32Dll");
            if (rasdlgDll == null) throw new ArgumentNullException("rasdlgDll");

            this.rasapi32Dll = rasapi32Dll;
            this.rasdlgDll = rasdlgDll;
            this.kernel32Dll = kernel32Dll;
            SetPhoneBook(phonebook);
        }

        /// <summary>
        /// The dial-up variant binds to the mobile-broadband phonebook file named by
        /// EnvironmentData.
        /// </summary>
        private Rasapi(IWin32Kernel32Dll kernel32Dll, IWin32Rasapi32Dll rasapi32Dll, IWin32RasdlgDll rasdlgDll)
            : this(kernel32Dll, rasapi32Dll, rasdlgDll, EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename)
        {
        }

        internal static Rasapi GetDialUpHandler(IWin32Kernel32Dll kernel32Dll, IWin32Rasapi32Dll rasapi32Dll, IWin32RasdlgDll rasdlgDll)
        {
            return new Rasapi(kernel32Dll, rasapi32Dll, rasdlgDll);
        }

        /// <summary>
        /// The VPN variant passes a null phonebook, so SetPhoneBook skips all file setup and the
        /// Comment-based properties stay empty.
        /// </summary>
        internal static Rasapi GetMicrosoftVpnHandler(IWin32Kernel32Dll kernel32Dll, IWin32Rasapi32Dll rasapi32Dll, IWin32RasdlgDll rasdlgDll)
        {
            return new Rasapi(kernel32Dll, rasapi32Dll, rasdlgDll, null);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a managed dispose does work, and only once: it flags the notification thread to
        /// stop and hangs up this instance's tracked VPN connection. A failed hang-up still
        /// decrements cNrConnections, so the loop ends. cIsDisposed is set on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !cIsDisposed)
            {
                using (new LogEngine.Tracer(disposing + @", VPN connections=" + cNrConnections))
                {
                    cEndThread = true;
                    while (cNrConnections > 0)
                    {
                        var success = HangUpVpnConnection();
                        if (!success)
                            cNrConnections--;
                    }
                }
            }
            cIsDisposed = true;
        }

        /// <summary>
        /// Dispose(false) only marks the object disposed; no native calls are made from the
        /// finalizer.
        /// </summary>
        ~Rasapi()
        {
            Dispose(false);
        }

        /// <summary>
        /// Recounts the connected entries that IsVpnEntry accepts and tracks a handle only for the
        /// one named cEntryName. Any other VPN connection is counted but leaves the handle at
        /// INVALID_HANDLE_VALUE and cNrConnections at 0; for example, two VPN connections with
        /// neither named cEntryName return 2 with nothing tracked.
        /// </summary>
        public int GetActiveVpnConnections()
        {
            var vpnConnections = EnumConnections();
            cActiveConnections = 0;
            cNrConnections = 0;
            cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
            foreach (var conn in vpnConnections)
            {
                if (IsVpnEntry(conn.EntryName))
                {
                    cActiveConnections++;
                    if (conn.EntryName == cEntryName)
                    {
                        cConnectionHandle = conn.Handle;
                        cNrConnections = 1;
                    }
                }
            }

            return cActiveConnections;
        }

        /// <summary>
        /// Each read consumes at most one pending notification and then recounts; with no pending
        /// events it returns the last count. Three pending events take three reads to drain.
        /// </summary>
        public bool GetVpnConnectionStatus
        {
            [SecurityCritical]
            get
            {
                if (cRasEvents > 0)
                {
                    Interlocked.Decrement(ref cRasEvents);
                    cActiveConnections = GetActiveVpnConnections();
                }

                return (cActiveConnections != 0);
            }
        }

        /// <summary>
        /// For OPCO entries a non-empty user name gets the profile's default login suffix unless it
        /// already ends with it. An empty user name is passed with unPersisted true. Errors are
        /// traced, not thrown.
        /// </summary>
        [SecurityCritical]
        public void SetCredentials(string rasEntryName, string userName, string password, string domain)
        {
            var trace = new LogEngine.Tracer();
            try
            {
                var credentials = new RasCredentials();
                credentials.UserName = userName;
                if (IsOpcoEntry(rasEntryName) && !string.IsNullOrEmpty(userName) && !userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix, StringComparison.Ordinal))
                {
                    credentials.UserName += OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
                }

                credentials.Password = password;
                credentials.Domain = domain;
                credentials.Mask = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;
                var unPersisted = false;
                if (string.IsNullOrEmpty(userName))
                    unPersisted = true;
                rasapi32Dll.CliRasSetCredentials(cPhonebookPath, rasEntryName, credentials, unPersisted);
            }
            catch (Exception ex)
            {
                trace.WriteTraceLine("RasApi.SetCredentials " + ex.Message);
            }
            finally
            {
                trace.Dispose();
            }
        }

        [SecurityCritical]
        public void GetCredentials(string rasEntryName, out string userName, out string pwd, out string domain)
        {
            userName = string.Empty;
            pwd = string.Empty;
            domain = string.Empty;
            try
            {
                var rascm = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;
                IWin32Rascredentials credentials = null;
                var loginMask = string.Empty;
                var dialUpSetting = OpcoSettings.Profile.DialUpSettings.DialUpConns[rasEntryName];
                if (dialUpSetting != null && !string.IsNullOrEmpty(dialUpSetting.Login))
                {
                    loginMask = Utilities.ReplaceSpecialVars(dialUpSetting.Login, MisaliaSettings.Profile);
                }
                var success = rasapi32Dll.CliRasGetCredentials(cPhonebookPath, rasEntryName, rascm, out credentials);
                if (success)
                {
                    // Because && binds tighter than ||, this reads: no mask, or (mask and
                    // non-empty name and name not ending with the mask).
                    if (string.IsNullOrEmpty(loginMask) || !string.IsNullOrEmpty(loginMask) && !string.IsNullOrEmpty(credentials.UserName) && !credentials.UserName.EndsWith(loginMask, StringComparison.Ordinal))
                    {
                        userName = credentials.UserName;
                        if (IsOpcoEntry(rasEntryName) && userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix, StringComparison.Ordinal))
                        {
                            userName = userName.Substring(0, userName.IndexOf(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix, StringComparison.Ordinal));
                        }

                        pwd = credentials.Password;
                        domain = credentials.Domain;
                    }
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.GetCredentials: " + ex.Message);
                t.Dispose();

                userName = string.Empty;
                pwd = string.Empty;
                domain = string.Empty;
            }
        }

        [SecurityCritical]
        private bool IsVpnEntry(string rasEntryName)
        {
            using (var trace = new LogEngine.Tracer())
            {
                try
                {
                    if (string.IsNullOrEmpty(rasEntryName))
                    {
                        return false;
                    }

                    var retCode = true;
                    var rasEntry = GetEntryProperty(cPhonebookPath, rasEntryName, ref retCode);
                    trace.WriteTraceLine("rasEntryName=" + rasEntryName + ";Type=" + rasEntry.Type + ";DeviceName=" + rasEntry.DeviceName + ";DeviceType=" + rasEntry.DeviceType);
                    // An entry counts as VPN when RAS types it as VPN, or when its type is Other and
                    // its name contains "vpn" in any case.
                    return ((rasEntry.Type == Win32Raset.Vpn) || ((rasEntry.Type == Win32Raset.Other) && (rasEntryName.IndexOf("vpn", StringComparison.OrdinalIgnoreCase) != -1)));
                }
                catch (Exception ex)
                {
                    trace.WriteTraceLine("RASAPI.IsVpnEntry: " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Only the exact value "1" counts; "0", a missing key or any other text gives false.
        /// IsDefaultEntry, IsLockedEntry and IsOpcoEntry follow the same convention.
        /// </summary>
        [SecurityCritical]
        public bool IsAutoVpnEntry(string rasEntryName)
        {
            var isAutoVpnEntry = false;
            if (!string.IsNullOrEmpty(rasEntryName))
            {
                var autoVpn = GetExtentedEntryPropertyValue(rasEntryName, @"AutoVpn");
                if (!string.IsNullOrEmpty(autoVpn) && autoVpn == @"1")
                    isAutoVpnEntry = true;
            }

            return isAutoVpnEntry;
        }

        /// <summary>
        /// Writes "1" or "0" through SetExtentedEntryProperty, which changes nothing if the entry's
        /// section has no Comment line.
        /// </summary>
        [SecurityCritical]
        public void SetAutoVpnEntry(string rasEntryName, bool isAutoVpnEntry)
        {
            const string AutoVpn = "AutoVpn";
            if (isAutoVpnEntry)
                SetExtentedEntryProperty(rasEntryName, AutoVpn, "1");
            else
                SetExtentedEntryProperty(rasEntryName, AutoVpn, "0");
        }

        [SecurityCritical]
        private bool IsDefaultEntry(string rasEntryName)
        {
            var isDefaultEntry = false;
            if (!string.IsNullOrEmpty(rasEntryName))
            {
                var defaut = GetExtentedEntryPropertyValue(rasEntryName, @"Default");
                if (!string.IsNullOrEmpty(defaut) && defaut == @"1")
                    isDefaultEntry = true;
            }

            return isDefaultEntry;
        }

        /// <summary>
        /// Rereads all profiles so that cEntryName is the entry marked Default=1; if none is
        /// marked, GetEntryProfiles marks the first entry in sort order, and that becomes the
        /// result. With no entries, cEntryName keeps its previous value.
        /// </summary>
        [SecurityCritical]
        public string GetDefaultEntry()
        {
            GetEntryProfiles(cPhonebookPath);
            return cEntryName;
        }

        /// <summary>
        /// Setting true first writes Default=0 to every entry in the phonebook and then Default=1
        /// to this one, updates cEntryName and raises DefaultChanged. Setting false only clears
        /// this entry and leaves cEntryName unchanged.
        /// </summary>
        [SecurityCritical]
        public void SetDefaultEntry(string rasEntryName, bool isDefaultEntry)
        {
            const string Default = "Default";
            if (isDefaultEntry)
            {
                var entryNames = GetEntryNames(cPhonebookPath);
                foreach (var entryName in entryNames)
                    SetExtentedEntryProperty(entryName, Default, "0");

                SetExtentedEntryProperty(rasEntryName, Default, "1");
                cEntryName = rasEntryName;
                if (defaultChanged != null)
                    defaultChanged();
            }
            else
                SetExtentedEntryProperty(rasEntryName, Default, "0");
        }

        [SecurityCritical]
        private bool IsLockedEntry(string rasEntryName)
        {
            var isLockedEntry = false;
            if (!string.IsNullOrEmpty(rasEntryName))
            {
                var isLocked = GetExtentedEntryPropertyValue(rasEntryName, @"Locked");
                if (!string.IsNullOrEmpty(isLocked) && isLocked == @"1")
                    isLockedEntry = true;
            }

            return isLockedEntry;
        }

        [SecurityCritical]
        public void SetLockedEntry(string rasEntryName, bool isLockedEntry)
        {
            const string Locked = "Locked";
            if (isLockedEntry)
                SetExtentedEntryProperty(rasEntryName, Locked, "1");
            else
                SetExtentedEntryProperty(rasEntryName, Locked, "0");
        }

        /// <summary>
        /// The dial prefix stored under "Prefix" in the Comment; RasDlg and Connect put it in front
        /// of the stored number.
        /// </summary>
        [SecurityCritical]
        public string GetPrefix(string rasEntryName)
        {
            var prefix = string.Empty;
            if (!string.IsNullOrEmpty(rasEntryName))
                prefix = GetExtentedEntryPropertyValue(rasEntryName, "Prefix");

            return prefix;
        }

        [SecurityCritical]
        private void SetPrefix(string rasEntryName, string prefix)
        {
            SetExtentedEntryProperty(rasEntryName, "Prefix", prefix);
        }

        /// <summary>
        /// SetPhoneBook marks as OPCO the entries it finds in the operator phonebook; during
        /// dialing these entries get the default login suffix and a temporary AuthRestrictions
        /// value.
        /// </summary>
        [SecurityCritical]
        public bool IsOpcoEntry(string rasEntryName)
        {
            var isOpcoEntry = false;
            if (!string.IsNullOrEmpty(rasEntryName))
            {
                var opco = GetExtentedEntryPropertyValue(rasEntryName, "OPCO");
                if (!string.IsNullOrEmpty(opco) && opco == @"1")
                    isOpcoEntry = true;
            }

            return isOpcoEntry;
        }

        [SecurityCritical]
        private void SetOpcoEntry(string rasEntryName, bool isOpcoEntry)
        {
            const string OPCO = "OPCO";
            if (isOpcoEntry)
                SetExtentedEntryProperty(rasEntryName, OPCO, "1");
            else
                SetExtentedEntryProperty(rasEntryName, OPCO, "0");
        }

        /// <summary>
        /// Returns the current entry name without rereading the phonebook; GetDefaultEntry
        /// refreshes it.
        /// </summary>
        public string GetEntryName
        {
            get { return cEntryName; }
        }

        /// <summary>
        /// Requires CliRasValidateEntryName to return Success for the new name, then builds a PPP,
        /// IP entry of type Other; IsVpnEntry counts an Other entry as VPN only when its name
        /// contains "vpn". A non-numeric countryId throws in Convert.ToInt32 and is reported as
        /// false. When showDlg is set, the entry dialog's result decides the return value.
        /// </summary>
        public bool CreateEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool showDlg)
        {
            var success = true;
            var trace = new LogEngine.Tracer();

            var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
            if (result != Win32ApiResult.Success)
            {
                success = false;
            }
            else
            {
                try
                {
                    var rasEntry = new RasEntry();
                    rasEntry.CountryId = Convert.ToInt32(countryId);
                    // CountryCode keeps its default when no country has this id.
                    foreach (var rasCountry in RasCountries)
                    {
                        if (rasCountry.Id == countryId)
                        {
                            rasEntry.CountryCode = Convert.ToInt32(rasCountry.Code);
                            break;
                        }
                    }

                    rasEntry.LocalPhoneNumber = phoneNumber;
                    // An empty number is stored as "0", and GetEntryProperty maps it back to
                    // empty.
                    if (string.IsNullOrEmpty(rasEntry.LocalPhoneNumber))
                        rasEntry.LocalPhoneNumber = @"0";

                    rasEntry.AreaCode = phoneAreaCode;
                    var devicesDefined = RasDevices();
                    foreach (var device1 in devicesDefined)
                    {
                        // The RAS device type comes from the first listed device with exactly this
                        // name; an unknown device leaves DeviceType at its default while
                        // DeviceName is still set.
                        if (device1.Name != device) continue;
                        switch (device1.Type)
                        {
                            case DeviceType.Modem:
                                rasEntry.DeviceType = Win32Rasdt.Modem;
                                break;
                            case DeviceType.ISDN:
                                rasEntry.DeviceType = Win32Rasdt.Isdn;
                                break;
                            default:
                                rasEntry.DeviceType = Win32Rasdt.Other;
                                break;
                        }
                        break;
                    }

                    // set the device always, only the user selection for the phonebook is not predefined now
                    rasEntry.DeviceName = device;
                    rasEntry.Options = Win32Raseo.UseCountryAndAreaCodes | Win32Raseo.RemoteDefaultGateway;
                    rasEntry.FramingProtocol = Win32Rasfp.Ppp;
                    rasEntry.NetProtocols = Win32Rasnp.Ip;
                    rasEntry.Type = Win32Raset.Other;
                    success = SetEntryProperties(rasEntryName, rasEntry);

                    // The prefix is written after the entry properties, which keep the Comment
                    // line, and it is written whether or not those properties were stored.
                    SetPrefix(rasEntryName, phonePrefix);

                    if (success && showDlg)
                    {
                        var rasEntryInfo = new RasEntryDlg();
                        rasEntryInfo.Options = Win32Rasedflag.NoRename;
                        var rasResult = rasdlgDll.CliRasEntryDlg(PhonebookPath, rasEntryName, rasEntryInfo);
                        success = (rasResult == Win32RasDialogResult.Success);
                    }
                }
                catch (Exception ex)
                {
                    trace.WriteTraceLine("RasApi.CreateEntry " + ex.Message);
                    success = false;
                }
                finally
                {
                    trace.Dispose();
                }
            }

            return (success);
        }

        public Win32ApiResult ValidateEntryName(string rasEntryName)
        {
            return rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
        }

        /// <summary>
        /// Deletes only an entry that RAS reports as AlreadyExists; any other validation result or
        /// a failed delete gives false. Deleting the current entry derives cEntryName again, which
        /// can mark another entry as default.
        /// </summary>
        public bool DeleteEntry(string rasEntryName)
        {
            var success = true;
            var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
            if (result == Win32ApiResult.AlreadyExists)
            {
                var retCode = rasapi32Dll.CliRasDeleteEntry(cPhonebookPath, rasEntryName);
                if (!retCode)
                {
                    success = false;
                }
                else
                {
                    if (rasEntryName == cEntryName)
                    {
                        // the default one has been deleted, reported it
                        cEntryName = GetDefaultEntry();
                    }
                }
            }
            else
                success = false;

            return (success);
        }

        public IWin32Rasentry GetEntryEx(string rasEntryName)
        {
            return GetEntry(rasEntryName);
        }

        /// <summary>
        /// Returns an empty RasEntry when the name does not exist in the phonebook or cannot be
        /// read, with no other signal to the caller.
        /// </summary>
        private RasEntry GetEntry(string rasEntryName)
        {
            var entry = new RasEntry();
            try
            {
                var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
                if (result == Win32ApiResult.AlreadyExists)
                {
                    var retCode = true;
                    entry = GetEntryProperty(cPhonebookPath, rasEntryName, ref retCode);
                }
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.GetEntry: " + ex.Message);
                t.Dispose();
            }

            return (entry);
        }

        /// <summary>
        /// Stores name, prefix and entry in DialupEntry; the RasEntry property then returns that
        /// entry.
        /// </summary>
        public void GetDialupEntry(string rasEntryName)
        {
            try
            {
                var entry = GetEntry(rasEntryName);
                DialupEntry.EntryName = rasEntryName;
                if (entry.LocalPhoneNumber == "0")
                    entry.LocalPhoneNumber = string.Empty;

                DialupEntry.Prefix = GetPrefix(rasEntryName);
                DialupEntry.RasEntry = entry;
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RASAPI.GetDialupEntry: " + ex.Message);
                t.Dispose();
            }
        }

        /// <summary>
        /// deviceName is not used: the method opens the modem control panel, waits for it to close
        /// and returns true.
        /// </summary>
        public bool AddDeviceForDialUp(string deviceName)
        {
            const bool success = true;
            var trace = new LogEngine.Tracer();

            try
            {
                AddOrEditRasDevices();
            }
            finally
            {
                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// Requires the entry to exist, then overwrites country, number, area code and device and
        /// sets the prefix. The results of the property write and of the entry dialog are not
        /// checked, so true means only that no exception occurred. An unreadable entry returns
        /// false from inside try, and finally still disposes the tracer.
        /// </summary>
        public bool EditEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool openDlg)
        {
            var success = true;
            var retCode = true;
            var trace = new LogEngine.Tracer();

            var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
            if (result != Win32ApiResult.AlreadyExists)
            {
                success = false;
            }
            else
            {
                try
                {
                    var entryInfo = GetEntryProperty(cPhonebookPath, rasEntryName, ref retCode);
                    if (!retCode)
                        return false;
                    entryInfo.CountryId = Convert.ToInt32(countryId);
                    foreach (var rasCountry in RasCountries)
                    {
                        if (rasCountry.Id == countryId)
                        {
                            entryInfo.CountryCode = Convert.ToInt32(rasCountry.Code);
                            break;
                        }
                    }
                    entryInfo.LocalPhoneNumber = phoneNumber;
                    if (string.IsNullOrEmpty(entryInfo.LocalPhoneNumber))
                        entryInfo.LocalPhoneNumber = @"0";

                    entryInfo.AreaCode = phoneAreaCode;
                    entryInfo.DeviceName = device;
                    SetEntryProperties(rasEntryName, entryInfo);
                    SetPrefix(rasEntryName, phonePrefix);

                    if (openDlg)
                    {
                        var rasEntrydlg = new RasEntryDlg();
                        rasEntrydlg.Entry = rasEntryName;
                        rasEntrydlg.Options = Win32Rasedflag.NoRename;
                        trace.WriteTraceLine("RasApi.RasEntryDlg started.");
                        rasdlgDll.CliRasEntryDlg(PhonebookPath, rasEntryName, rasEntrydlg);
                    }
                }
                catch (Exception ex)
                {
                    trace.WriteTraceLine("RasApi.EditEntry " + ex.Message);
                    success = false;
                }
                finally
                {
                    trace.Dispose();
                }
            }

            return (success);
        }

        /// <summary>
        /// Saves the Comment text before the RAS write and writes it back afterwards, so the
        /// extended key=value pairs remain after RAS stores the entry.
        /// </summary>
        private bool SetEntryProperties(string rasEntryName, IWin32Rasentry rasEntry)
        {
            var success = true;
            var trace = new LogEngine.Tracer();

            try
            {
                var oldComment = GetComment(rasEntryName);
                success = rasapi32Dll.CliRasSetEntryProperties(PhonebookPath, rasEntryName, rasEntry);
                SetComment(rasEntryName, oldComment);
            }
            catch (Exception ex)
            {
                trace.WriteTraceLine("RasApi.SetEntryProperties " + ex.Message);
            }
            finally
            {
                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// Enumeration errors are traced, and the names added so far, possibly none, are returned.
        /// </summary>
        public IList<string> GetEntryNames(string phonebookPath)
        {
            var rasEntries = new List<string>();
            try
            {
                rasapi32Dll.CliRasEnumEntries(phonebookPath, rasEntries);
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RasApi.GetEntryNames " + ex.Message);
                t.Dispose();
            }

            return (rasEntries);
        }

        /// <summary>
        /// Builds one profile per readable entry and returns them sorted by name with the Default=1
        /// entry at index 0. When no entry is marked, the first sorted entry is marked through
        /// SetDefaultEntry, but its returned profile still has DefaultEntry false. Side effects:
        /// cEntryName is set to the default entry, and an entry whose device is not a known RAS
        /// device is rewritten to use the first modem device.
        /// </summary>
        public IList<IL1RasEntryProfile> GetEntryProfiles(string phonebookPath)
        {
            var success = true;
            var entryProfiles = new List<IL1RasEntryProfile>();
            var defaultEntryProfile = new RasEntryProfile();

            var entryNames = GetEntryNames(phonebookPath);
            foreach (var entryName in entryNames)
            {
                // success is reused for every entry; an unreadable entry is skipped.
                var rasEntry = GetEntryProperty(phonebookPath, entryName, ref success);
                if (!success) continue;
                var isDefaultEntry = IsDefaultEntry(entryName);
                var rasEntryProfile = new RasEntryProfile { EntryName = entryName };
                var rasDeviceName = string.Empty;
                foreach (var deviceName in RasDeviceNames)
                {
                    if (deviceName == rasEntry.DeviceName)
                    {
                        rasDeviceName = deviceName;
                        break;
                    }
                }

                // With no modem device the profile's device name stays empty and the entry is left
                // unchanged.
                if (string.IsNullOrEmpty(rasDeviceName))
                {
                    // try to match with modem pool device if such is defined
                    if (RasDeviceNames.Count > 0)
                    {
                        // Each RasDevices() call in this loop enumerates the devices again.
                        for (var j = 0; j < RasDevices().Count; j++)
                        {
                            if (RasDevices()[j].Type == DeviceType.Modem)
                            {
                                rasDeviceName = RasDevices()[j].Name;
                                rasEntry.DeviceName = rasDeviceName;
                                SetEntryProperties(entryName, rasEntry);
                                break;
                            }
                        }
                    }
                }

                rasEntryProfile.DeviceName = rasDeviceName;
                rasEntryProfile.AutoVpn = IsAutoVpnEntry(entryName);
                rasEntryProfile.DefaultEntry = isDefaultEntry;
                rasEntryProfile.LockedEntry = IsLockedEntry(entryName);
                rasEntryProfile.EntryPrefix = GetPrefix(entryName);
                if (isDefaultEntry)
                {
                    defaultEntryProfile = rasEntryProfile;
                    cEntryName = entryName;
                }
                else
                    entryProfiles.Add(rasEntryProfile);
            }

            // string.CompareTo compares with the current culture, not ordinally.
            entryProfiles.Sort(
                delegate(IL1RasEntryProfile ep1, IL1RasEntryProfile ep2)
                { return (ep1.EntryName.CompareTo(ep2.EntryName)); }
            );

            if (!string.IsNullOrEmpty(defaultEntryProfile.EntryName))
            {
                entryProfiles.Insert(0, defaultEntryProfile);
            }
            else
            {
                // set a default first entry if none specified
                if (entryProfiles.Count > 0)
                {
                    var entryProfile = entryProfiles[0];
                    SetDefaultEntry(entryProfile.EntryName, true);
                }
            }

            return (entryProfiles);
        }

        /// <summary>
        /// An empty name delegates to the parameterless overload. A match sets cEntryName, so
        /// checking the connection state also changes the current entry.
        /// </summary>
        [SecurityCritical]
        public bool IsConnectedEntry(string rasEntryName)
        {
            var connectionsRasv = new List<RasConnection>();
            var isConnected = false;

            if (string.IsNullOrEmpty(rasEntryName))
            {
                return IsConnectedEntry();
            }

            try
            {
                connectionsRasv = EnumConnections();
                foreach (var conn in connectionsRasv)
                {
                    if (conn.EntryName == rasEntryName)
                    {
                        isConnected = true;
                        cEntryName = rasEntryName;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                isConnected = false;
            }

            return (isConnected);
        }

        /// <summary>
        /// Looks only at the first RAS connection and counts it only when GetEntry returns a
        /// non-empty device name for its entry; on a match cEntryName is set to that entry.
        /// </summary>
        [SecurityCritical]
        public bool IsConnectedEntry()
        {
            var connectionsRasv = new List<RasConnection>();
            var isConnected = false;

            try
            {
                connectionsRasv = EnumConnections();
                if (connectionsRasv.Count > 0)
                {
                    var rasEntr = GetEntry(connectionsRasv[0].EntryName);
                    if (!string.IsNullOrEmpty(rasEntr.DeviceName))
                    {
                        cEntryName = connectionsRasv[0].EntryName;
                        isConnected = true;
                    }
                }
            }
            catch (Exception)
            {
                isConnected = false;
            }

            return (isConnected);
        }

        /// <summary>
        /// Phonebook Full Path including FileName
        /// </summary>
        private string PhonebookPath
        {
            get { return cPhonebookPath; }
            set { cPhonebookPath = value; }
        }

        /// <summary>
        /// Dial Up Devices available
        /// </summary>
        public ReadOnlyCollection<string> RasDeviceNames
        {
            [SecurityCritical]
            get
            {
                // null is returned when enumeration throws, not an empty collection.
                ReadOnlyCollection<string> deviceNames = null;
                try
                {
                    var devices = RasDevices();

                    var deviceNamesCol = new List<string>();
                    foreach (var device in devices)
                    {
                        deviceNamesCol.Add(device.Name);
                    }

                    deviceNames = new ReadOnlyCollection<string>(deviceNamesCol);
                }
                catch (Exception ex)
                {
                    var t = new LogEngine.Tracer();
                    t.WriteTraceLine("RasApi.RasDeviceNames " + ex.Message);
                    t.Dispose();
                }

                return (deviceNames);
            }
        }

        /// <summary>
        /// Returns the actual file id RAS entry description
        /// </summary>
        public IWin32Rasentry RasEntry
        {
            // Returns only what GetDialupEntry last stored.
            get { return DialupEntry.RasEntry; }
        }

        /// <summary>
        /// Dial Up Devices available
        /// </summary>
        [SecurityCritical]
        internal IList<WanDevice> RasDevices()
        {
            // Keeps only ISDN and modem devices and skips every other RAS device type. Each call
            // assigns new random Ids, so devices from different calls can only be matched by name.
            // Devices that the profile lists as WAN devices are then removed.
            var blGwan = new List<WanDevice>();
            var rasDevices = new List<WanDevice>();
            try
            {
                var rasdevs = new List<IWin32Rasdevinfo>();
                var success = rasapi32Dll.CliRasEnumDevices(rasdevs);
                if (!success)
                    return rasDevices;

                foreach (var rasdev in rasdevs)
                {
                    ConnectivityType connectivity;
                    DeviceType type;
                    switch (rasdev.DeviceType)
                    {
                        case Win32Rasdt.Isdn:
                            connectivity = ConnectivityType.Unknown;
                            type = DeviceType.ISDN;
                            break;
                        case Win32Rasdt.Modem:
                            connectivity = ConnectivityType.Serial;
                            type = DeviceType.Modem;
                            break;
                        default:
                            continue;
                    }
                    var wan = new WanDevice();
                    wan.Name = rasdev.DeviceName;
                    wan.Id = Guid.NewGuid();
                    wan.Connectivity = connectivity;
                    wan.Type = type;

                    blGwan.Add(wan);
                }

                rasDevices = VerifyFixedLineDevices(blGwan);
            }
            catch (Exception ex)
            {
                var t = new LogEngine.Tracer();
                t.WriteTraceLine("RasApi.RasDevices " + ex.Message);
                t.Dispose();
            }

            return (rasDevices);
        }

        public ReadOnlyCollection<IL1RasCountry> RasCountries
        {
            [SecurityCritical]
            get
            {
                // null when anything throws; otherwise the countries are sorted by name with a
                // culture comparison.
                ReadOnlyCollection<IL1RasCountry> countries = null;
                try
                {
                    var countriesList = GetCountriesInfo();
                    countriesList.Sort(
                        delegate(IL1RasCountry rc1, IL1RasCountry rc2)
                        { return (rc1.Name.CompareTo(rc2.Name)); }
                    );

                    countries = new ReadOnlyCollection<IL1RasCountry>(countriesList);
                }
                catch (Exception ex)
                {
                    var t = new LogEngine.Tracer();
                    t.WriteTraceLine("RasApi.RasCountries " + ex.Message);
                    t.Dispose();
                }

                return (countries);
            }
        }

        /// <summary>
        /// Connect to a pre-defined VPN entry in the phone book.
        /// </summary>
        [SecurityCritical]
        public bool DialVpnEntry(string phonebookEntry, IntPtr hwndOwner)
        {
            // Dials a VPN entry through the RAS dial dialog owned by hwndOwner. It throws when
            // this instance already tracks a connection or when the entry is not a VPN entry.
            // Termination returns false, Failure throws, and any other result counts as connected:
            // the handle is looked up by entry name, and if no connection is found the handle is
            // reset and an exception is thrown while cNrConnections stays 1.
            using (var trace = new LogEngine.Tracer(phonebookEntry))
            {
                if (cNrConnections > 0)
                    throw new QualaliaException("Already connected", MessageID.RasError);

                var phonebookVpnEntries = PhonebookVpnEntries;
                if (!phonebookVpnEntries.Contains(phonebookEntry))
                    throw new QualaliaException("No VPN entry", MessageID.RasError);

                lock (cThreadLock)
                {
                    // The thread is created under the lock, again when an earlier one has ended. It
                    // signals cThreadSync only after it has registered for disconnection events, so
                    // a two-second timeout means registration did not happen, and the dial is
                    // refused.
                    cEndThread = false;
                    // cEndThread is cleared in every case, so a thread that is still alive keeps
                    // running and is reused.
                    if (cThread == null || !cThread.IsAlive)
                    {
                        cThreadSync = new AutoResetEvent(false);
                        cEndThread = false;
                        cThread = new Thread(WaitForRasNotificationThread);
                        cThread.Name = "RasN";
                        cThread.IsBackground = true;
                        cThread.Priority = ThreadPriority.AboveNormal;
                        cThread.Start();

                        trace.WriteTraceLine("DialVpnEntry: Thread " + cThread.ManagedThreadId + " started");

                        // Wait for WaitForRasNotificationThread
                        if (!cThreadSync.WaitOne(2000, false))
                        {
                            cThread.Abort();
                            cThread = null;
                            trace.WriteTraceLine("Aborted");
                            throw new QualaliaException("Aborted", MessageID.RasError);
                        }
                        // The sync event is only needed for this start-up handshake; a later
                        // thread gets a new one.
                        cThreadSync = null;
                    }
                }

                if (cPhonebookPath == null)
                    trace.WriteTraceLine(@"RasDialDlg(null, " + phonebookEntry + ")");
                else
                    trace.WriteTraceLine(@"RasDialDlg(" + cPhonebookPath + @", " + phonebookEntry + ")");
                var result = rasdlgDll.CliRasDialDlg(cPhonebookPath, phonebookEntry, hwndOwner);
                switch (result)
                {
                    case Win32RasDialogResult.Failure:
                        var msg = @"DialVpnEntry: RAS error";
                        throw new QualaliaException(msg, MessageID.RasError);
                    case Win32RasDialogResult.Termination:
                        return false;
                    default:
                        cNrConnections = 1;
                        // Fetch the handle to the RAS connection
                        var rasConnections = EnumConnections();
                        foreach (var conn in rasConnections)
                        {
                            if (conn.EntryName == phonebookEntry)
                            {
                                cConnectionHandle = conn.Handle;
                                cEntryName = phonebookEntry;
                                return true;
                            }
                        }
                        cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                        throw new QualaliaException("Connection not found", MessageID.RasError);
                }
            }
        }

        /// <summary>
        /// Success and NoConnection both count as hung up; any other result or an exception returns
        /// false without changing the count. With nothing tracked it returns true.
        /// </summary>
        private bool HangUpVpnConnection()
        {
            using (new LogEngine.Tracer())
            {
                try
                {
                    if (cNrConnections > 0)
                    {
                        switch (rasapi32Dll.CliRasHangUp(cConnectionHandle))
                        {
                            case Win32ApiResult.Success:
                            case Win32ApiResult.NoConnection:
                                cNrConnections--;
                                if (cNrConnections == 0)
                                    cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;

                                break;
                            default:
                                return false;
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// An entry that is already connected returns true without dialing, although
        /// ConnectionFinished still fires from finally. With a stored user name and password it
        /// dials directly with the dialog as fallback; otherwise it opens the dialog at once. OPCO
        /// entries get AuthRestrictions "264" and the saved value is restored in finally, after any
        /// nested RasDlg has restored its own "264". An unknown entry raises
        /// ConnectionChangingToConnect and returns false.
        /// </summary>
        public bool Connect(string rasEntryName)
        {
            var userName = string.Empty;
            var password = string.Empty;
            var domain = string.Empty;
            var success = false;
            var authRestrictionsValue = string.Empty;
            var trace = new LogEngine.Tracer();
            try
            {
                if (IsConnectedEntry(rasEntryName))
                    return true;// already connected returning success

                var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
                if (result != Win32ApiResult.AlreadyExists)
                {
                    if (connectionChangingToConnect != null)
                        connectionChangingToConnect();
                    success = false;
                }
                else
                {
                    GetCredentials(rasEntryName, out userName, out password, out domain);
                    if (IsOpcoEntry(rasEntryName))
                    {
                        authRestrictionsValue = GetAuthRestrictions(rasEntryName);
                        SetAuthRestrictions(rasEntryName, "264");

                        // ADD user suffix IF not already there
                        if (!string.IsNullOrEmpty(userName) && !userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix, StringComparison.Ordinal))
                        {
                            userName += OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
                        }
                    }

                    // Both user name and password must be non-empty; the domain may be empty.
                    if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                    {
                        // The overload raises ConnectionFinished itself, and this method's finally
                        // raises it again.
                        success = Connect(rasEntryName, userName, password, domain, true);
                    }
                    else
                    {
                        if (connectionChangingToConnect != null)
                            connectionChangingToConnect();
                        success = RasDlg(rasEntryName);
                    }
                }
            }
            catch (Exception ex)
            {
                trace.WriteTraceLine("RasApi.Connect 2 " + ex.Message);
                if (connectionChangingToConnect != null)
                    connectionChangingToConnect();
            }
            finally
            {
                if (!string.IsNullOrEmpty(authRestrictionsValue))
                    SetAuthRestrictions(rasEntryName, authRestrictionsValue);
                if (connectionFinished != null)
                    connectionFinished();
                
                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// Dials with RasDial, using the prefix plus the stored number with '+' written as "00".
        /// OPCO entries dialed without dialog fallback get AuthRestrictions "552" during the dial.
        /// With fallback, a failed dial hangs up the returned handle, sets "264" for OPCO entries
        /// and opens RasDlg. A name that does not exist returns false without raising any event.
        /// </summary>
        public bool Connect(string rasEntryName, string userName, string pwd, string domain, bool openDlg)
        {
            var success = false;
            var retCode = true;
            var authRestrictionsValue = string.Empty;

            var result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
            if (result != Win32ApiResult.AlreadyExists)
                return success;
            var trace = new LogEngine.Tracer();
            try
            {
                var entryDial = new RasDialParams();
                entryDial.EntryName = rasEntryName;
                var entryInfo = GetEntryProperty(cPhonebookPath, rasEntryName, ref retCode);
                entryDial.PhoneNumber = GetPrefix(rasEntryName) + entryInfo.LocalPhoneNumber;
                entryDial.PhoneNumber = entryDial.PhoneNumber.Replace("+", "00");
                entryDial.UserName = userName;
                entryDial.Password = pwd;
                entryDial.Domain = domain;
                var handle = IntPtr.Zero;
                closeProgressbarOnConnect = true;
                if (IsOpcoEntry(rasEntryName) && !openDlg)
                {
                    authRestrictionsValue = GetAuthRestrictions(rasEntryName);
                    SetAuthRestrictions(rasEntryName, "552");
                }
                
                trace.WriteTraceLine("RasApi.Connect entry: " + rasEntryName + " user: " + userName);
                var dialed = rasapi32Dll.CliRasDial(PhonebookPath, entryDial, out handle);
                closeProgressbarOnConnect = false;
                if (connectionChangingToConnect != null)
                    connectionChangingToConnect();
                if (!dialed)
                {
                    // A failed RasDial can still leave a handle, which is hung up before any retry
                    // through the dialog.
                    success = Disconnect(handle);
                    if (openDlg)
                    {
                        if (IsOpcoEntry(rasEntryName))
                        {
                            // With openDlg true the "552" branch did not run, so the value read
                            // here is the only one saved, and finally restores it.
                            authRestrictionsValue = GetAuthRestrictions(rasEntryName);
                            SetAuthRestrictions(rasEntryName, "264");
                        }
                        success = RasDlg(rasEntryName);
                    }
                    else
                        success = false;
                }
                else success = true;

                if (success)
                    trace.WriteTraceLine(@"RasApi.Connect entry " + rasEntryName + @" successfully connected.");
                else
                    trace.WriteTraceLine(@"RasApi.Connect entry " + rasEntryName + @" failed to connect.");
            }
            catch (Exception ex)
            {
                if (connectionChangingToConnect != null)
                    connectionChangingToConnect();
                trace.WriteTraceLine("RasApi.Connect " + ex.Message);
            }
            finally
            {
                if (!string.IsNullOrEmpty(authRestrictionsValue))
                    SetAuthRestrictions(rasEntryName, authRestrictionsValue);
                closeProgressbarOnConnect = false;
                if (connectionFinished != null)
                    connectionFinished();

                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// An entry that is not connected counts as success and raises
        /// ConnectionChangingToDisconnect and ConnectionFinished, and finally raises
        /// ConnectionFinished again. An empty name hangs up every connection. After a successful
        /// hang-up cEntryName is reset to the default entry.
        /// </summary>
        public bool Disconnect(string rasEntryName)
        {
            var success = false;
            var trace = new LogEngine.Tracer();
            try
            {
                if (!string.IsNullOrEmpty(rasEntryName))
                {
                    if (!IsConnectedEntry(rasEntryName))
                    {
                        if (connectionChangingToDisconnect != null)
                            connectionChangingToDisconnect();
                        if (connectionFinished != null)
                            connectionFinished();
                        return true;
                    }

                    var conn = GetConnection(rasEntryName);
                    if (conn.Handle != IntPtr.Zero)
                    {
                        closeProgressbarOnDisconnect = true;
                        var result = rasapi32Dll.CliRasHangUp(conn.Handle);
                        closeProgressbarOnDisconnect = false;
                        if (connectionChangingToDisconnect != null)
                            connectionChangingToDisconnect();
                        if (result == Win32ApiResult.Success || result == Win32ApiResult.NoConnection)
                        {
                            success = true;
                            cEntryName = GetDefaultEntry();
                            trace.WriteTraceLine(@"RasApi.Disconnect entry " + rasEntryName + @" successfully disconnected.");
                        }
                    }
                }
                else
                {
                    success = Disconnect();
                    if (connectionChangingToDisconnect != null)
                        connectionChangingToDisconnect();
                }
            }
            catch
            {
                success = false;
                if (connectionChangingToDisconnect != null)
                    connectionChangingToDisconnect();
                trace.WriteTraceLine(@"RasApi.Disconnect entry " + rasEntryName + @" failed to disconnect.");
            }
            finally
            {
                closeProgressbarOnDisconnect = false;
                trace.Dispose();
                if (connectionFinished != null)
                    connectionFinished();
            }

            return (success);
        }

        /// <summary>
        /// A zero handle gives false without any RAS call, but finally still raises
        /// ConnectionChangingToDisconnect.
        /// </summary>
        private bool Disconnect(IntPtr hrasconn)
        {
            var success = false;
            var trace = new LogEngine.Tracer();
            try
            {
                if (hrasconn != IntPtr.Zero)
                {
                    closeProgressbarOnDisconnect = true;
                    var result = rasapi32Dll.CliRasHangUp(hrasconn);
                    closeProgressbarOnDisconnect = false;
                    if (result == Win32ApiResult.Success || result == Win32ApiResult.NoConnection)
                    {
                        success = true;
                        trace.WriteTraceLine(@"RasApi.Disconnect successfully disconnected.");
                    }
                }
            }
            catch
            {
                success = false;
                trace.WriteTraceLine(@"RasApi.Disconnect failed to disconnect.");
            }
            finally
            {
                if (connectionChangingToDisconnect != null)
                    connectionChangingToDisconnect();
                closeProgressbarOnDisconnect = false;
                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// Hangs up every RAS connection, not only this phonebook's. The result is that of the last
        /// hang-up only, and false when there is no connection: for three connections where only
        /// the last hang-up succeeds, the result is true.
        /// </summary>
        public bool Disconnect()
        {
            var connectionsRasv = new List<RasConnection>();
            var success = false;
            var connectedEntryName = string.Empty;
            var trace = new LogEngine.Tracer();

            try
            {
                connectionsRasv = EnumConnections();
                foreach (var conn in connectionsRasv)
                {
                    connectedEntryName = conn.EntryName;
                    success = Disconnect(conn.Handle);
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                if (success)
                    trace.WriteTraceLine(@"RasApi.Disconnect 2 entry " + connectedEntryName + @" successfully disconnected.");
                else
                    trace.WriteTraceLine(@"RasApi.Disconnect 2 entry " + connectedEntryName + @" failed to disconnect.");

                trace.Dispose();
            }

            return (success);
        }

        /// <summary>
        /// With an empty name, the first enumerated connection that passes IsConnectedEntry is
        /// used, which also sets cEntryName. Returns null when no connection is found or the call
        /// throws.
        /// </summary>
        private IWin32RasStats GetConnectionStatistics(string rasEntryName)
        {
            IWin32RasStats stats = null;
            var conn = new RasConnection();

            try
            {
                if (rasEntryName == string.Empty)
                {
                    var connections = GetConnections();
                    foreach (var connection in connections)
                    {
                        if (IsConnectedEntry(connection.EntryName))
                        {
                            conn = connection;
                            break;
                        }
                    }
                }
                else
                {
                    if (IsConnectedEntry(rasEntryName))
                        conn = GetConnection(rasEntryName);
                }

                if (conn.Handle != IntPtr.Zero)
                {
                    rasapi32Dll.CliRasGetConnectionStatistics(conn.Handle, out stats);
                }
            }
            catch (Exception)
            {
                conn.Handle = IntPtr.Zero;
            }

            return stats;
        }

        /// <summary>
        /// Runs rundll32 from the system directory with the modem control panel and blocks until it
        /// exits; nothing starts if rundll32 is missing.
        /// </summary>
        public void AddOrEditRasDevices()
        {
            var windir = Environment.SystemDirectory;
            var pathModem = windir + @"\rundll32.exe";
            var trace = new LogEngine.Tracer();

            try
            {
                var fiModem = new FileInfo(pathModem);
                if (fiModem.Exists)
                {
                    var p = new System.Diagnostics.Process();
                    p.EnableRaisingEvents = true;
                    p.StartInfo.FileName = pathModem;
                    p.StartInfo.Arguments = @"shell32.dll,Control_RunDLL modem.cpl";
                    if (p.Start())
                        p.WaitForExit();

                    p.Dispose();
                }
            }
            catch (Exception ex)
            {
                trace.WriteErrorLine(pathModem + "Param=shell32.dll,Control_RunDLL modem.cpl" + Environment.NewLine + ex);
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Copies the phonebook to the path with "\UserData\" replaced by "\Temp\". Returns false
        /// when the file is missing or copying throws, including when no phonebook path is set.
        /// The folders are matched with the system's separator (Mono's paths have '/', and Mono's
        /// copy of the file onto itself empties it).
        /// </summary>
        public bool BackupPhonebook()
        {
            // For example "...\UserData\a.pbk" is copied to "...\Temp\a.pbk"; a missing Temp
            // folder makes File.Copy throw, which gives false.
            var retCode = true;
            try
            {
                var backupPath = cPhonebookPath.Replace(Path.DirectorySeparatorChar + "UserData" + Path.DirectorySeparatorChar, Path.DirectorySeparatorChar + "Temp" + Path.DirectorySeparatorChar);

                // always overwrite the backup so that it is up to date
                if (File.Exists(cPhonebookPath))
                {
                    File.Copy(cPhonebookPath, backupPath, true);
                }
                else
                    retCode = false;
            }
            catch (Exception)
            {
                retCode = false;
            }

            return (retCode);
        }

        /// <summary>
        /// Zeroes the previous sample so the next GetConnectionData measures from the start of the
        /// connection.
        /// </summary>
        public void InitConnectionData()
        {
            upLink = 0;
            downLink = 0;
            durationTime = 0;
        }

        /// <summary>
        /// Samples the statistics of the first connected entry and reports totals plus speeds in
        /// bits per second over the time since the last read. Example: a previous sample of 10000
        /// ms and 100000 sent bytes and a new one of 15000 ms and 600000 give dur 5 and an upload
        /// speed of 500000 * 8 / 5 = 800000. With no connection every value is 0.
        /// </summary>
        public IL1RasConnectionData GetConnectionData
        {
            get
            {
                var data = new RasConnectionData();
                var stats = GetConnectionStatistics(string.Empty);
                var rcvBytes = 0;
                var xmitBytes = 0;
                var duration = 0;

                if (stats != null)
                {
                    if (closeProgressbarOnConnect && stats.ConnectDuration > 0)
                    {
                        closeProgressbarOnConnect = false;
                        if (connectionChangingToConnect != null)
                            connectionChangingToConnect();
                    }

                    rcvBytes = stats.BytesRcved;
                    xmitBytes = stats.BytesXmited;
                    duration = stats.ConnectDuration;
                }

                // calculate the time period since the last cycle
                var dur = (duration - durationTime) / 1000;
                // An interval under one second, or a negative one after the duration restarts, is
                // treated as one second so the division stays defined.
                if (dur <= 0) dur = 1;

                data.Duration = duration / 1000;
                data.UploadSpeed = (xmitBytes - upLink) * 8 / dur;
                data.DownloadSpeed = (rcvBytes - downLink) * 8 / dur;
                data.DataDownload = rcvBytes;
                data.DataUpload = xmitBytes;

                // Stored so that the next read computes its speeds from this sample.
                upLink = xmitBytes;
                downLink = rcvBytes;
                durationTime = duration;

                // duration is also 0 when no statistics were returned, so a finished hang-up with
                // no remaining connection raises the disconnect event once.
                if (closeProgressbarOnDisconnect && duration <= 0)
                {
                    closeProgressbarOnDisconnect = false;
                    if (connectionChangingToDisconnect != null)
                        connectionChangingToDisconnect();
                }

                return data;
            }
        }

        /// <summary>
        /// For the dial-up phonebook, a missing file is copied from the templates folder or created
        /// empty. If the phonebook then has no entries, the operator phonebook
        /// SetupDirectory\Opco\&lt;PLMN&gt; &lt;Country&gt;\&lt;PLMN&gt;.pbk is copied in, but only
        /// when the mobile-broadband file has no entries, and every entry whose "[name]" appears in
        /// that file is marked OPCO=1. Exceptions are traced and the instance stays usable.
        /// </summary>
        private void SetPhoneBook(string phonebook)
        {
            var trace = new LogEngine.Tracer(phonebook ?? @"null");
            try
            {
                cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                cPhonebookPath = phonebook;

                var rasphoneFilename = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    // check the phonebook in %appdata% exists, if it doesn't try to initialize it with the template
                    if (!File.Exists(cPhonebookPath) && (cPhonebookPath == rasphoneFilename))
                    {
                        var templPrefsDir = EnvironmentData.GetInstance().FileSystem.TemplatesDirectory;
                        if (!templPrefsDir.EndsWith(@"\", StringComparison.Ordinal))
                            templPrefsDir += @"\";
                        // The template has the same file name as the phonebook, taken from the
                        // text after its last backslash.
                        templPrefsDir += rasphoneFilename.Substring(rasphoneFilename.LastIndexOf('\\') + 1);
                        if (File.Exists(templPrefsDir))
                        {
                            // copy the rasphone.pbk template    
                            File.Copy(templPrefsDir, rasphoneFilename);
                        }
                        else
                        {
                            // if the template doesn't exists create a new one
                            File.Create(cPhonebookPath).Dispose();
                        }
                    }

                    GetEntryProfiles(cPhonebookPath);
                    // Besides counting entries, GetEntryProfiles marks a default entry when none
                    // is set and updates cEntryName.
                    if (GetEntryProfiles(cPhonebookPath).Count == 0)
                    {
                        // OPCO phonebook isn't created, copy here
                        var pbk = EnvironmentData.GetInstance().FileSystem.SetupDirectory;
                        if (!pbk.EndsWith(@"\", StringComparison.Ordinal))
                            pbk += @"\";
                        pbk += @"Opco\" + OpcoSettings.Profile.OpcoData.PLMN;
                        pbk += @" " + OpcoSettings.Profile.OpcoData.Country + @"\";
                        pbk += OpcoSettings.Profile.OpcoData.PLMN + @".pbk";

                        // force first copy
                        var entryNames = GetEntryNames(rasphoneFilename);
                        if (entryNames.Count == 0 && File.Exists(pbk))
                        {
                            File.Copy(pbk, rasphoneFilename, true);
                            // After the copy the instance points at the mobile-broadband file.
                            cPhonebookPath = rasphoneFilename;
                        }
                        // mark entries as opco
                        entryNames = GetEntryNames(rasphoneFilename);
                        if (File.Exists(pbk) && entryNames.Count > 0)
                        {
                            var encoding = new UTF8Encoding();
                            var sText = File.ReadAllText(pbk, encoding);
                            foreach (var entryName in entryNames)
                            {
                                var entry = @"[" + entryName + @"]";
                                if (sText.IndexOf(entry, StringComparison.Ordinal) >= 0)
                                    SetOpcoEntry(entryName, true);
                            }
                        }

                        GetEntryProfiles(rasphoneFilename);
                    }
                    // The traffic sample is reset only when a phonebook path is set.
                    InitConnectionData();
                }
            }
            catch (Exception ex)
            {
                trace.WriteTraceLine("RasApi.SetPhoneBook " + ex.Message);
            }
            finally
            {
                trace.Dispose();
            }
        }

        /// <summary>
        /// Hangs up every RAS connection, not only VPN ones or those from this phonebook, and then
        /// disposes the instance.
        /// </summary>
        internal void Deinitialize()
        {
            Disconnect();
            Dispose();
        }
    }
}
