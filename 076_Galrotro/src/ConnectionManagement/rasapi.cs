/*
 * Wraps the Windows Remote Access Service (RAS) for a single phonebook file. It lists, creates,
 * edits and deletes phonebook entries, dials and hangs up connections, and reads connection
 * statistics. It also stores per-entry flags (Default, AutoVpn, Locked, OPCO, Prefix) as
 * name=value pairs joined by '|' inside each entry's Comment line. Native work goes through
 * IWin32Rasapi32Dll and IWin32RasdlgDll instances obtained from BaseFactory, while the flag
 * helpers read and rewrite the phonebook text directly with UTF-8. The constructor binds the
 * phonebook path, can seed it from a template or an OPCO phonebook, and settles a default entry
 * through GetEntryProfiles. DialVpnEntry starts a shared background thread that counts RAS connect
 * and disconnect notifications, which GetVpnConnectionStatus consumes to recount VPN connections,
 * and Dispose hangs up the connection this instance dialed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Diagnostics;

using Galrotro.ConnectionManagement;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;

namespace Galrotro.ConnectionManagement
{
    /// <summary>
    /// Static fields (the notification thread, its flags and the counters) are shared by every
    /// instance in the process, while phonebook path, entry name and handle are per instance. Call
    /// Dispose or Deinitialize to hang up the VPN connection recorded by DialVpnEntry.
    /// </summary>
    public class Rasapi : IDisposable
    {
        #region members

        /// <summary>
        /// Marks cConnectionHandle as holding no connection. The RasConnection helpers use
        /// IntPtr.Zero for the same purpose, so two different "no handle" values coexist in this
        /// class.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;

        /// <summary>
        /// Raised by SetDefaultEntry when an entry is made default. Because the event is private,
        /// only handlers attached inside this class can receive it.
        /// </summary>
        private event EventHandler DefaultChanged;
        /// <summary>
        /// Raised by both Connect overloads. It fires when a dial or dialog is about to start, and
        /// also on a missing entry and on exceptions, so it does not by itself mean a connection
        /// attempt is under way.
        /// </summary>
        public event EventHandler ConnectionChangingToConnect;
        /// <summary>
        /// Raised by Disconnect(string) on every path, including when the entry was not connected
        /// and nothing was hung up.
        /// </summary>
        public event EventHandler ConnectionChangingToDisconnect;
        /// <summary>
        /// Raised in the finally blocks of both Connect overloads and of Disconnect(string).
        /// Connect(string) that falls through to the credential overload, and Disconnect(string) on
        /// a not-connected entry, each raise it twice per call.
        /// </summary>
        public event EventHandler ConnectionFinished;

        /// <summary>
        /// Set by DialVpnEntry and cleared to null by the thread itself when it leaves its loop.
        /// DialVpnEntry starts a new thread only while this is null, so at most one notification
        /// thread is started through it at a time.
        /// </summary>
        private static Thread cThread;                              // RAS notification thread
        /// <summary>
        /// Handshake between DialVpnEntry and the new thread. It is set once the RAS notification
        /// is registered, and dropped to null after a successful wait.
        /// </summary>
        private static AutoResetEvent cThreadSync = null;           // Thread synchronization
        /// <summary>
        /// Pending notification count. The thread adds one per signalled event; each read of
        /// GetVpnConnectionStatus that sees a positive value removes one and recounts connections.
        /// </summary>
        private static Int32 cRasEvents;                            // nr of received ras (dis)connections
        /// <summary>
        /// Number of VPN-type connections found at the last recount. Because it is static, one
        /// instance's recount is seen by all.
        /// </summary>
        private static Int32 cActiveConnections;                    // nr of active VPN connections
        /// <summary>
        /// Set by Dispose and cleared by DialVpnEntry. The thread tests it only after its event
        /// fires, so it exits on the next RAS notification after disposal, not immediately.
        /// </summary>
        private static Boolean cEndThread;                          // true if thread is disposed
        /// <summary>
        /// Guards both the start of the thread in DialVpnEntry and the thread's own exit check, so
        /// a dial and a thread exit cannot interleave on cThread.
        /// </summary>
        private static Object cThreadLock = new Object();

        /// <summary>
        /// Set at the end of Dispose(bool) on both the explicit and the finalizer paths, so a later
        /// Dispose call does no work.
        /// </summary>
        private Boolean cIsDisposed = false;
        /// <summary>
        /// Number of connections this instance must hang up on Dispose. DialVpnEntry sets it to 1,
        /// a recount in GetVpnConnectionStatus sets it to 0 or 1, and HangUpVpnConnection
        /// decrements it.
        /// </summary>
        private Int32 cNrConnections = 0;                            // nr of app VPN connections
        /// <summary>
        /// Handle passed to CliRasHangUp by HangUpVpnConnection. It is reset to
        /// INVALID_HANDLE_VALUE whenever the count drops to zero or a recount finds no matching
        /// connection.
        /// </summary>
        private IntPtr cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE; // app ras connection handle

        /// <summary>
        /// May be null or empty. The comment-flag helpers then skip the file and fall back to their
        /// default results, while the native calls still receive the value as given.
        /// </summary>
        private string cPhonebookPath;                              // name of phonebook file
        /// <summary>
        /// Holds the default entry, and is also overwritten by IsConnectedEntry, DialVpnEntry and
        /// Disconnect with the entry they last saw connected. Read it through GetDefaultEntry for a
        /// fresh scan, or through GetEntryName for the value as last set.
        /// </summary>
        private string cEntryName;                                  // name of default phonebook entry

        /// <summary>
        /// Resolved once in the constructor. The static helpers cannot reach it, so they resolve
        /// their own instance from BaseFactory on each call.
        /// </summary>
        private readonly IWin32Rasapi32Dll rasapi32Dll;
        private readonly IWin32RasdlgDll rasdlgDll;

        /// <summary>
        /// upLink, downLink and durationTime hold the byte counts and duration from the previous
        /// GetConnectionData sample. Speeds are computed against this baseline, and
        /// InitConnectionData resets it to zero.
        /// </summary>
        private int upLink;
        private int downLink;
        private int durationTime;
        #endregion

        #region Helper functions
        /// <summary>
        /// Lists all active ras connections.
        /// </summary>
        /// <returns>
        /// On success, returns list of the active connections
        /// </returns>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private static List<RasConnection> EnumConnections()
        {
            // Filters GetConnections down to connections with a non-zero handle. An exception is
            // traced and the list built so far is returned, so callers get an empty or partial
            // list instead of an exception.
            List<RasConnection> connections = new List<RasConnection>();
            IEnumerable<RasConnection> rasConnections;
            try
            {
                rasConnections = GetConnections();

                foreach (RasConnection rasConnection in rasConnections)
                {
                    // Zero-handle entries are dropped so that every handle returned here can be
                    // passed straight to CliRasHangUp or to the statistics call.
                    if (rasConnection.Handle != IntPtr.Zero)
                    {
                        connections.Add(rasConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                // log it!
                Tracer tracer = new Tracer();
                tracer.WriteTraceLine("RasApi.EnumConnections " + ex.Message);
                tracer.Dispose();
            }
            return connections;
        }

        /// <summary>
        /// Wraps each native IWin32Rasconn from CliRasEnumConnections in a RasConnection. When the
        /// call reports failure or throws, the result is an empty list.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private static IEnumerable<RasConnection> GetConnections()
        {
            List<RasConnection> connections = new List<RasConnection>();
            try
            {
                // Resolved per call because the method is static and cannot reach the instance's
                // rasapi32Dll field.
                IWin32Rasapi32Dll rasapiDll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
                List<IWin32Rasconn> rasConnections = new List<IWin32Rasconn>();
                bool success = rasapiDll.CliRasEnumConnections(rasConnections);
                if (success)
                {
                    foreach (IWin32Rasconn rasConnection in rasConnections)
                    {
                        connections.Add(new RasConnection(rasConnection));
                    }
                }
            }
            catch (Exception ex)
            {
                // log it!
                Tracer tracer = new Tracer();
                tracer.WriteTraceLine("RasApi.GetConnections " + ex.Message);
                tracer.Dispose();
            }
            return connections;
        }

        /// <summary>
        /// Returns the first connection whose EntryName equals rasEntryName with an exact,
        /// case-sensitive comparison. When nothing matches, the returned object has Handle
        /// IntPtr.Zero, which callers test to mean "not connected".
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private static RasConnection GetConnection(string rasEntryName)
        {
            RasConnection connection = new RasConnection();
            // Starting from a zero handle makes the no-match result and the exception result look
            // the same to callers.
            connection.Handle = IntPtr.Zero;
            try
            {
                IEnumerable<RasConnection> rasConnections = GetConnections();
                foreach (RasConnection rasConnection in rasConnections)
                {
                    if (rasConnection.EntryName == rasEntryName)
                    {
                        connection = rasConnection;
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
        #endregion





        #region public members

        /// <summary>
        /// Converts the native country list into RasCountry objects, with numeric id and code
        /// turned into strings. CreateEntry and EditEntry later compare these ids with their string
        /// countryId argument. The list is empty on failure.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private static List<RasCountry> GetCountriesInfo()
        {
            List<RasCountry> rasCountries = new List<RasCountry>();

            try
            {
                // collect the rascountries
                List<IWin32Rasctryinfo> cResult = new List<IWin32Rasctryinfo>();
                IWin32Rasapi32Dll rasapiDll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
                // The result is filled into cResult by the wrapper. A false return leaves the list
                // empty rather than throwing.
                bool success = rasapiDll.CliRasGetCountryInfo(cResult);

                if(!success)
                    return rasCountries;

                // update internal data
                foreach (IWin32Rasctryinfo countryInfo in cResult)
                {
                    // Id and code are kept as decimal strings. For example, a country with id 31
                    // and code 31 yields ("31", "31", name), and callers turn the code back to an
                    // int with Convert.ToInt32.
                    RasCountry country = new RasCountry(
                        countryInfo.CountryId.ToString(),
                        countryInfo.CountryCode.ToString(),
                        countryInfo.CountryName);
                    rasCountries.Add(country);
                }
            }
            catch (Exception ex)
            {
                // log it!
                Tracer tracer = new Tracer();
                tracer.WriteTraceLine("RasApi.GetCountriesInfo " + ex.Message);
                tracer.Dispose();
            }
            return rasCountries;
        }

        /// <summary>
        /// Get property settings of the specified phonebook entry.
        /// </summary>
        /// <param name="entryName">Name of the phonebook entry to query.</param>
        /// <returns>
        /// RasEntry instance
        /// </returns>
        private static RasEntry GetEntryProperty(string phonebookPath, string entryName, ref bool isCorrect)
        {
            // isCorrect tells the caller whether the native read succeeded. On failure or
            // exception the return value is a freshly constructed RasEntry, not null, so callers
            // must check isCorrect to tell real data from defaults.
            RasEntry rasEntry = new RasEntry();
            try
            {
                IWin32Rasapi32Dll rasapiDll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
                IWin32Rasentry entry = null;
                // The out parameter is used only when the call reports success. Otherwise the
                // default RasEntry created above is returned.
                isCorrect = rasapiDll.CliRasGetEntryProperties(phonebookPath, entryName, out entry);

                if (!isCorrect)
                {
                    return rasEntry;
                }

                rasEntry = new RasEntry(entry);

                // CreateEntry and EditEntry store "0" when no phone number is given, and this
                // turns that placeholder back into an empty string for callers.
                if (rasEntry.LocalPhoneNumber == "0")
                {
                    rasEntry.LocalPhoneNumber = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // log it!
                isCorrect = false;
                Tracer tracer = new Tracer();
                tracer.WriteTraceLine("RASAPI.GetEntryProperty: " + ex.Message);
                tracer.Dispose();
            }
            return rasEntry;
        }

        /// <summary>
        /// Gets the list of all vpn (Remote Workplace) connections in the phonebook
        /// </summary>
        public ReadOnlyCollection<string> PhonebookVpnEntries
        {
            // Enumerates every entry name and keeps those IsVpnEntry accepts. Each check reads the
            // entry's properties natively, so cost grows with the number of entries. A failed
            // enumeration throws QualaliaException rather than returning an empty list, and
            // DialVpnEntry relies on this list to reject non-VPN entries.
            [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
            get
            {
                Tracer lTracer = new Tracer();
                try
                {
                    List<string> entries = new List<string>();
                    // Uses the instance phonebook path. A null or empty path is passed through
                    // unchanged to the native wrapper.
                    bool success = rasapi32Dll.CliRasEnumEntries(cPhonebookPath, entries);
                    if (!success)
                    {
                        string message = "PhonebookVpnEtries: RAS error";
                        throw new QualaliaException(message, MessageID.E_CONNECTIONMANAGEMENT_GENERIC);
                    }

                    List<string> vpnEntries = new List<string>();

                    foreach (string entry in entries)
                    {
                        if (IsVpnEntry(entry))
                        {
                            vpnEntries.Add(entry);
                            lTracer.WriteTraceLine("PhonebookVpnEntry: " + entry);
                        }
                    }
                    // The read-only wrapper keeps callers from changing the list between this
                    // check and a later dial.
                    ReadOnlyCollection<string> entriesReadOnly = new ReadOnlyCollection<string>(vpnEntries);

                    return entriesReadOnly;
                }
                finally
                {
                    lTracer.Dispose();
                }
            }
        }

        /// <summary>
        /// Wait for notification from RAS (dis)connect.
        /// The thread runs until the instance is disposed. It is started from
        /// DialVpnEntry and runs in a separate thread.
        /// </summary>
        private static void WaitForRasNotificationThread()
        {
            // The tracer is disposed in finally on every exit, including the early return when
            // registration fails.
            Tracer lTracer = new Tracer();
            try
            {
                // Create Win32 event object for notification (dis)connect
                IWin32Kernel32Dll kernel32dll = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();
                IWin32Rasapi32Dll rasapi32dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();

                IntPtr hEvent;
                // Auto-reset and initially unsignalled, so each wait below consumes one signal and
                // one notification wakes the loop once.
                kernel32dll.CliCreateEvent(false, false, null, out hEvent);

                // Start notification which calls above created event
                bool success = rasapi32dll.CliRasConnectionNotification(hEvent,
                                     Win32Rascn.CONNECTION | Win32Rascn.DISCONNECTION);
                // If registration fails, the thread returns without setting cThreadSync.
                // DialVpnEntry then times out after 2000 ms, aborts the thread and throws.
                if (!success)
                {
                    return;
                }

                // trigger the constructor
                cThreadSync.Set();

                // Loop until the connection pipe is closed, or until abort
                while (true)
                {
                    // Blocks with no timeout until RAS signals a connect or disconnect. This is
                    // why a disposed instance's thread lingers until the next RAS event.
                    kernel32dll.CliWaitForSingleObject(hEvent);

                    // Unlocked first test avoids taking the lock on every notification; the test
                    // is repeated under cThreadLock below.
                    if (cEndThread)
                    {
                        lock (cThreadLock)
                        {
                            // DialVpnEntry clears cEndThread under the same lock before it tests
                            // cThread. This re-check therefore ensures the thread either keeps
                            // running for a new dial or clears cThread so that the dial starts a
                            // fresh thread.
                            if (cEndThread)
                            {
                                // Clearing cThread inside the lock lets the next DialVpnEntry
                                // start a new notification thread.
                                cThread = null;
                                lTracer.WriteTraceLine("is disposing");
                                break;
                            }
                        }
                    }
                    // Interlocked because GetVpnConnectionStatus decrements the same counter from
                    // another thread.
                    Interlocked.Increment(ref cRasEvents);
                    lTracer.WriteTraceLine("(dis)connect (" + cRasEvents.ToString() + ")");
                }
            }
            finally
            {
                lTracer.Dispose();
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Check if any vpn connections are alive
        /// </summary>
        public bool GetVpnConnectionStatus
        {
            // Recounts only while notifications are pending and consumes one per read; otherwise
            // it returns the cached static count. For example, three pending events take three
            // reads to drain, each doing a full enumeration plus one property read per connection.
            [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
            get
            {
                // synchronize ras notification thread
                if (cRasEvents > 0)
                {
                    // Only one event is consumed per read, even though a single recount already
                    // reflects every change so far.
                    Interlocked.Decrement(ref cRasEvents);
                    // count no. of (vpn) entries
                    List<RasConnection> connections = EnumConnections();
                    // The counters and handle are reset before the loop, so connections that have
                    // gone away are forgotten. cNrConnections returns to 1 only if a VPN
                    // connection for cEntryName is still active.
                    cActiveConnections = 0;
                    cNrConnections = 0;
                    cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                    foreach (RasConnection rasConnection in connections)
                    {
                        if (IsVpnEntry(rasConnection.EntryName))
                        {
                            cActiveConnections++;
                            // A match on cEntryName gives Dispose a handle to hang up; other VPN
                            // connections are counted but not owned.
                            if (rasConnection.EntryName == cEntryName)
                            {
                                cConnectionHandle = rasConnection.Handle;
                                cNrConnections = 1;
                            }
                        }
                    }
                }
                // True when at least one VPN-type connection was seen at the last recount,
                // whichever instance performed it.
                return !(cActiveConnections == 0);
            }
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Shows the dial dialog for the entry
        /// </summary>
        /// <param name="rasEntryName">Entry name</param>
        private bool RasDlg(string rasEntryName)
        {
            // Shows the system dial dialog for the entry with no owner window. It returns true
            // only for Success; cancel, failure and exceptions all give false.
            bool retVal = false;
            Tracer tracer = new Tracer();
            try
            {
                if (cPhonebookPath == null)
                {
                    tracer.WriteTraceLine("RasDialDlg(null, " + rasEntryName + ")");
                }
                else
                {
                    tracer.WriteTraceLine("RasDialDlg(" + cPhonebookPath + ", " + rasEntryName + ")");
                }
                // The dialog blocks the calling thread until the user closes it.
                Win32RasDialogResult res = rasdlgDll.CliRasDialDlg(cPhonebookPath, rasEntryName, IntPtr.Zero);

                if (res == Win32RasDialogResult.Success)
                {
                    retVal = true;
                    tracer.WriteTraceLine("RASAPI.RasDlg entry " + rasEntryName + " successfully connected.");
                }
            }
            catch (Exception ex)
            {
                tracer.WriteTraceLine("RASAPI.RasDlg: " + ex.Message);
            }
            finally
            {
                tracer.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Set extented property in comment string of the specified phonebook entry
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set property.</param>
        /// <param name="property">Name of the property to set.</param>
        /// <param name="value">Value of the property to set.</param>
        private bool SetExtentedEntryProperty(string rasEntryName, string property, string value)
        {
            // Replaces or adds one name=value pair in the '|' separated Comment value of the
            // entry's section, then writes the whole file back as UTF-8. It returns true whenever
            // the path is set and no exception occurs, and false for an empty path or any error.
            bool retVal = false;
            UTF8Encoding lUtf8 = new UTF8Encoding();
            try
            {
                // With no phonebook file, the flags cannot be stored and the method returns false
                // without touching disk.
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    // Every call rereads the whole file, so a loop of calls such as
                    // SetDefaultEntry's costs one full read and write per entry.
                    string pbkContent = File.ReadAllText(cPhonebookPath, lUtf8);
                    string comment = string.Empty;
                    string newComment = string.Empty;

                    // The header is found by plain text search for "[name]", so the first
                    // occurrence anywhere in the file is used.
                    int sectionStart = pbkContent.IndexOf("[" + rasEntryName + "]");
                    // The value starts just past the first "Comment=" found within the entry's
                    // section; 8 is the length of "Comment=". For example, a header at 100
                    // and "Comment=" 20 characters into the remainder give commentStart = 100 + 20
                    // + 8 = 128. A section without a Comment line gets an empty one after its header.
                    int sectionEnd = pbkContent.IndexOf("\r\n[", sectionStart + 1);
                    // With no later section header, the section is taken to run to the end of the
                    // file.
                    if (sectionEnd < 0) sectionEnd = pbkContent.Length;
                    int commentStart = pbkContent.IndexOf("Comment=", sectionStart, sectionEnd - sectionStart) + 8;
                    // IndexOf gives -1 when no Comment= lies inside the section, and -1 + 8 = 7,
                    // hence the test for less than 8.
                    if (commentStart < 8)
                    {
                        // headerEnd is just past "[" + name + "]", the name plus two brackets. The
                        // inserted text is 10 characters, so commentStart lands right after the
                        // new "Comment=". For example, "[Work]" at 100 gives headerEnd 106 and
                        // commentStart 116.
                        int headerEnd = sectionStart + rasEntryName.Length + 2;
                        pbkContent = pbkContent.Insert(headerEnd, "\r\nComment=");
                        commentStart = headerEnd + 10;
                    }
                    // The value ends at the next CRLF, so the file must use CRLF line endings. If
                    // no CRLF follows, commentEnd becomes commentStart - 1, the Substring below
                    // throws, and the catch returns false.
                    int commentEnd = pbkContent.Substring(commentStart).IndexOf("\r\n") + commentStart;

                    // An empty value here means either a fresh Comment line or an existing line
                    // with nothing after "=".
                    comment = pbkContent.Substring(commentStart, commentEnd - commentStart);
                    string newProperyValue = property + "=" + value;

                    // An empty comment simply becomes the single pair, for example "AutoVpn=1".
                    if (string.IsNullOrEmpty(comment))
                    {
                        newComment = newProperyValue;
                    }
                    else
                    {
                        // Property absent: it is appended with a '|' separator. For example,
                        // comment "Default=1" with AutoVpn set to 1 becomes "Default=1|AutoVpn=1".
                        if (comment.IndexOf(property + "=") < 0)
                        {
                            newComment = comment + "|" + newProperyValue;
                        }
                        else
                        {
                            // Property present: the comment is split on '|' and rebuilt in order,
                            // with each part that starts with the property name replaced. If the
                            // name appears twice, both copies get the new value. For example,
                            // "Default=0|Locked=1" with Default set to 1 becomes
                            // "Default=1|Locked=1".
                            string[] proportyValues = comment.Split('|');
                            for (int ii = 0; ii < proportyValues.Length; ii++)
                            {
                                if (proportyValues[ii].StartsWith(property + "="))
                                {
                                    newComment = newComment + "|" + newProperyValue;
                                }
                                else
                                {
                                    newComment = newComment + "|" + proportyValues[ii];
                                }
                                // Every part is added with a leading '|', so the first one is
                                // trimmed once to avoid a separator at the start.
                                if (ii == 0)
                                {
                                    newComment = newComment.Substring(1);
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(newComment))
                    {
                        // Only the text between commentStart and commentEnd is replaced. Apart from
                        // a Comment line added to a section that had none, the rest of the
                        // phonebook file, including other sections, is kept byte for byte.
                        pbkContent = pbkContent.Substring(0, commentStart) + newComment + pbkContent.Substring(commentEnd);
                        // WriteAllText replaces the file in one call, encoded with the same
                        // UTF8Encoding used for reading.
                        File.WriteAllText(cPhonebookPath, pbkContent, lUtf8);
                    }
                    // True even when the value written equals the one already stored.
                    retVal = true;
                }
            }
            catch (Exception ex)
            {
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.SetExtendedEntryProperty: " + ex.Message);
                trace.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Gets the value of extented property in comment string of the specified phonebook entry
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to get property.</param>
        /// <param name="property">Name of the property to get.</param>
        private string GetExtentedEntryPropertyValue(string rasEntryName, string property)
        {
            // Reads the value of property from the entry's Comment line. It returns empty when the
            // path is unset, the comment is empty, the name is absent, or on any error, which is
            // logged as an error line rather than a trace line.
            UTF8Encoding lUtf8 = new UTF8Encoding();
            string retVal = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    string pbkContent = File.ReadAllText(cPhonebookPath, lUtf8);
                    string comment = string.Empty;
                    string newComment = string.Empty;

                    // No -1 check follows. A missing section makes Substring throw, and the catch
                    // turns that into an empty result.
                    int sectionStart = pbkContent.IndexOf("[" + rasEntryName + "]");
                    // The value start is the header position, plus the offset of "Comment=" after
                    // it, plus 8, which is the length of "Comment=".
                    int commentStart = pbkContent.Substring(sectionStart).IndexOf("Comment=") + sectionStart + 8;
                    // Ends at the next CRLF, as in SetExtentedEntryProperty.
                    int commentEnd = pbkContent.Substring(commentStart).IndexOf("\r\n") + commentStart;

                    comment = pbkContent.Substring(commentStart, commentEnd - commentStart);
                    string searchPropertyValue = property + "=";

                    // The IndexOf test is only a quick filter. The exact match below requires the
                    // part to start with the name followed by "=".
                    if (string.IsNullOrEmpty(comment))
                    {
                        return string.Empty;
                    }
                    else if (comment.IndexOf(searchPropertyValue) < 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // The first matching part wins, and its value is everything after its
                        // first "=". For example, "AutoVpn=1|Prefix=+31" asked for Prefix returns
                        // "+31".
                        string[] proportyValues = comment.Split('|');
                        for (int ii = 0; ii < proportyValues.Length; ii++)
                        {
                            if (proportyValues[ii].StartsWith(property + "="))
                            {
                                return proportyValues[ii].Substring(proportyValues[ii].IndexOf("=") + 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer trace = new Tracer();
                trace.WriteErrorLine("RASAPI.GetExtentedEntryPropertyValue: " + ex.Message);
                trace.Dispose();
            }
            // Reached for an unset path, an error, or a name found by IndexOf that starts no part,
            // in each case returning empty.
            return retVal;
        }

        /// <summary>
        /// Removes the devices that are already configured as WANs in the profile
        /// </summary>
        private List<WAN> VerifyFixedLineDevices(List<WAN> rasdevices)
        {
            // Returns the RAS devices whose Name matches no WAN in the profile's Wans, using exact
            // string comparison. The result is a new list, so callers may change it freely.
            MobileConnectProfile profile = MisaliaSettings.Profile;
            List<WAN> fixedDevices = new List<WAN>();

            // Keep only devices not known in the profile
            foreach (WAN rasDevice in rasdevices)
            {
                bool isFixedDevice = false;
                // Nested scan, so cost is the number of RAS devices times the number of profile
                // WANs.
                foreach (WAN device in profile.Wans)
                {
                    if (rasDevice.Name == device.Name)
                    {
                        isFixedDevice = true;
                        break;
                    }
                }
                if (!isFixedDevice)
                {
                    fixedDevices.Add(rasDevice);
                }
            }
            // The returned list is a separate copy of the filtered list.
            List<WAN> deviceNames = new List<WAN>(fixedDevices);
            return deviceNames;
        }

        /// <summary>
        /// Returns the entry's current Comment value, or empty when the path is unset, the section
        /// is missing, or an error occurs. SetEntryProperties calls it before the native write and
        /// hands the result to RestoreComment afterwards.
        /// </summary>
        private string SaveComment(string rasEntryName)
        {
            UTF8Encoding lUtf8 = new UTF8Encoding();
            string comment = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    string pbkContent = File.ReadAllText(cPhonebookPath, lUtf8);
                    string newComment = string.Empty;

                    // A missing section returns empty without further parsing.
                    int sectionStart = pbkContent.IndexOf("[" + rasEntryName + "]");
                    if (sectionStart >= 0)
                    {
                        // Same offset arithmetic as GetExtentedEntryPropertyValue: header position
                        // plus offset of "Comment=" plus 8.
                        int commentStart = pbkContent.Substring(sectionStart).IndexOf("Comment=") + sectionStart + 8;
                        if (commentStart > 0)
                        {
                            // A value without a following CRLF makes Substring throw, and the
                            // catch yields empty.
                            int commentEnd = pbkContent.Substring(commentStart).IndexOf("\r\n") + commentStart;
                            comment = pbkContent.Substring(commentStart, commentEnd - commentStart);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.SaveComment: " + ex.Message);
                trace.Dispose();
            }
            return comment;
        }

        /// <summary>
        /// Puts oldComment back as the entry's Comment value and rewrites the whole file as UTF-8.
        /// Errors are traced and swallowed, so a failed restore is not reported to
        /// SetEntryProperties.
        /// </summary>
        private void RestoreComment(string rasEntryName, string oldComment)
        {
            UTF8Encoding lUtf8 = new UTF8Encoding();
            try
            {
                if (!string.IsNullOrEmpty(cPhonebookPath))
                {
                    string pbkContent = File.ReadAllText(cPhonebookPath, lUtf8);
                    string comment = string.Empty;
                    string newComment = string.Empty;

                    // A missing section leaves the file untouched.
                    int sectionStart = pbkContent.IndexOf("[" + rasEntryName + "]");
                    if (sectionStart >= 0)
                    {
                        int commentStart = pbkContent.Substring(sectionStart).IndexOf("Comment=") + sectionStart + 8;
                        if (commentStart > 0)
                        {
                            int commentEnd = pbkContent.Substring(commentStart).IndexOf("\r\n") + commentStart;
                            comment = pbkContent.Substring(commentStart, commentEnd - commentStart);
                            // Only the value between "Comment=" and the line end is replaced, so
                            // the rest of the file keeps whatever the native write produced.
                            pbkContent = pbkContent.Substring(0, commentStart) + oldComment + pbkContent.Substring(commentEnd);

                            // Written even when oldComment equals the current value.
                            File.WriteAllText(cPhonebookPath, pbkContent, lUtf8);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.RestoreComment: " + ex.Message);
                trace.Dispose();
            }
        }

        #endregion

        #region Constructors/ Destructors / dispose

        /// <summary>
        /// Both native wrappers must be resolved before SetPhoneBook runs, because it already calls
        /// instance methods such as GetEntryProfiles that use them.
        /// </summary>
        public Rasapi(string phonebook)
        {
            rasapi32Dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
            rasdlgDll = BaseFactory.GetInstanceOf<IWin32RasdlgDll>();
            // All phonebook setup, including creating or seeding the file and choosing a default
            // entry, happens here, so construction can read and write disk.
            SetPhoneBook(phonebook);
        }

        /// <summary>
        /// The default phonebook path is the one SetPhoneBook treats specially: only that path is
        /// created from a template and seeded from the OPCO phonebook.
        /// </summary>
        public Rasapi()
            : this(EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename)
        {
        }

        /// <summary>
        /// Standard dispose pattern: the managed cleanup runs once, and the finalizer is suppressed
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call with disposing true does work. It flags the shared thread to end and
        /// hangs up until cNrConnections reaches zero. A failed hang-up still decrements, so the
        /// loop runs at most cNrConnections times.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing && !cIsDisposed)
            {
                Tracer lTracer = new Tracer(disposing + 
                    ", VPN connections=" + cNrConnections);
                try
                {
                    // cEndThread is static, so disposing one instance flags the thread for every
                    // instance until another DialVpnEntry clears it.
                    cEndThread = true;

                    while (cNrConnections > 0)
                    {
                        bool disconnected = HangUpVpnConnection();

                        // Without this decrement, a hang-up that keeps failing would keep the loop
                        // spinning forever.
                        if (!disconnected)
                        {
                            // On hang up failed, decrement ourself
                            --cNrConnections; 
                        }
                    }
                }
                finally
                {
                    lTracer.Dispose();
                }
            }
            // Set on the finalizer path too, so a later explicit Dispose does nothing.
            cIsDisposed = true;
        }

        /// <summary>
        /// Passes false, so the finalizer thread only marks the object disposed and performs no
        /// hang-up.
        /// </summary>
        ~Rasapi()
        {
            Dispose(false);
        }

        #endregion

        #region VPN

        /// <summary>
        /// Sets the entry name or phone number to dial, the user name, and password to use when authenticating the client at the server.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to use to create the connection.</param>
        /// <param name="userName">Pointer to a null-terminated string that specifies the user name associated with the credentials.</param>
        /// <param name="password">Pointer to a null-terminated string that specifies the password associated with the credentials.</param>
        /// <param name="domain">Pointer to a null-terminated string that specifies the domain name associated with the credentials.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void SetCredentials(string rasEntryName, string userName, string password, string domain)
        {
            // Stores credentials for the entry in the instance phonebook. Errors are traced and
            // not rethrown, so the caller learns nothing of failure.
            Tracer tracer = new Tracer();
            try
            {
                RasCredentials data = new RasCredentials();
                data.UserName = userName;
                // Append the OPCO DefaultLoginSuffix from the Settings..
                if (IsOpcoEntry(rasEntryName))
                {
                    if (!string.IsNullOrEmpty(userName))
                    {
                        // For OPCO entries, the profile's DefaultLoginSuffix is appended once; it
                        // is skipped when the name already ends with it. For example, "user1" with
                        // suffix "@x" is stored as "user1@x".
                        if (!userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
                        {
                            data.UserName += OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
                        }
                    }
                }

                data.Password = password;
                data.Domain = domain;
                // The mask covers all three fields, so domain is stored as given even when it is
                // null or empty.
                data.Mask = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;

                bool deletedata = false;
                // A null or empty user name sets the delete flag passed to CliRasSetCredentials,
                // while the same data object is still supplied.
                if (string.IsNullOrEmpty(userName))
                {
                    deletedata = true;
                }
                rasapi32Dll.CliRasSetCredentials(cPhonebookPath, rasEntryName, data, deletedata);
            }
            catch (Exception ex)
            {
                // log it!
                tracer.WriteTraceLine("RasApi.SetCredentials " + ex.Message);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Gets the user name and password from specified phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to use to create the connection.</param>
        /// <param name="userName">Pointer to a user name.</param>
        /// <param name="domain">Pointer to a domain name.</param>
        /// <param name="pwd">Pointer to a pwd.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void GetCredentials(string rasEntryName, out string userName, out string pwd, out string domain)
        {
            // The outputs start empty and stay empty unless every condition below holds, so
            // callers cannot tell "no credentials" from "read failed".
            userName = string.Empty;
            pwd = string.Empty;
            domain = string.Empty;

            try
            {
                Win32Rascm rasm = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;
                IWin32Rascredentials cred = null;

                //Get Login
                string login = string.Empty;
                // Looks up this entry's dial-up settings by name. A null item or an empty Login
                // leaves login empty, and then no credentials are returned.
                DialUpConnection item = OpcoSettings.Profile.DialUpSettings.DialUpConns[rasEntryName];
                if (item != null && !string.IsNullOrEmpty(item.Login))
                {
                    // Placeholders in the configured Login are expanded against the profile before
                    // the comparison below.
                    login = Utilities.ReplaceSpecialVars(item.Login, MisaliaSettings.Profile);
                }
                

                // Retrieve the user name and password.
                bool success = rasapi32Dll.CliRasGetCredentials(cPhonebookPath, rasEntryName, rasm, out cred);


                // Credentials are returned only when the native read succeeds and a configured
                // login exists.
                if (success && (!string.IsNullOrEmpty(login)))
                {
                    if (!string.IsNullOrEmpty(cred.UserName))
                    {
                        // A stored user name ending with the configured login is withheld, and all
                        // three outputs stay empty.
                        if (!cred.UserName.EndsWith(login))
                        {
                            userName = cred.UserName;
                            // Remove the OPCO DefaultLoginSuffix
                            if (IsOpcoEntry(rasEntryName) && userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
                            {
                                // Strips the OPCO suffix, reversing what SetCredentials appended.
                                // For example, "user1@x" with suffix "@x" returns "user1". IndexOf
                                // cuts at the suffix's first occurrence.
                                userName = userName.Substring(0, userName.IndexOf(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix));
                            }
                            pwd = cred.Password;
                            domain = cred.Domain;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.GetCredentials: " + ex.Message);
                trace.Dispose();
                userName = string.Empty;
                pwd = string.Empty;
                domain = string.Empty;
            }
        }

        /// <summary>
        /// Checks if an phonebook entry is a VPN entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to check type</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private bool IsVpnEntry(string rasEntryName)
        {
            // Reads the entry's properties and compares its Type with Win32Raset.VPN. Empty names
            // return false without a native call, and exceptions return false.
            bool success;
            try
            {
                // if entry is empty then return false
                if (string.IsNullOrEmpty(rasEntryName))
                {
                    return false;
                }
                success = true;
                // The success flag is passed because the helper needs it, but only the returned
                // entry's Type is inspected.
                IWin32Rasentry rasentry = GetEntryProperty(cPhonebookPath, rasEntryName, ref success);

                return (rasentry.Type == Win32Raset.VPN);
            }
            catch (Exception ex)
            {
                // log it!
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.IsVpnEntry: " + ex.Message);
                trace.Dispose();
                return false;
            }
        }

        /// <summary>
        /// Checks if a phonebook entry is deleted when desconnected.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to check.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool IsAutoVpnEntry(string rasEntryName)
        {
            // Only the exact stored value "1" counts as true; "0", other text or a missing pair
            // all give false.
            bool autoVpn = false;

            if (!string.IsNullOrEmpty(rasEntryName))
            {
                string autoVpnKey = GetExtentedEntryPropertyValue(rasEntryName, "AutoVpn");

                if (!string.IsNullOrEmpty(autoVpnKey))
                {
                    if (autoVpnKey == "1")
                    {
                        autoVpn = true;
                    }
                }
            }

            return autoVpn;
        }

        /// <summary>
        /// Sets a phonebook entry to be deleted when desconnected.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void SetAutoVpnEntry(string rasEntryName, bool isAutoVpnEntry)
        {
            // Writes "1" or "0" and never removes the pair, so an entry once flagged keeps an
            // AutoVpn key in its comment.
            string propName = "AutoVpn";
            if (isAutoVpnEntry)
            {
                SetExtentedEntryProperty(rasEntryName, propName, "1");
            }
            else
            {
                SetExtentedEntryProperty(rasEntryName, propName, "0");
            }
        }

        /// <summary>
        /// Checks if a phonebook entry is default.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private bool IsDefaultEntry(string rasEntryName)
        {
            // True only for a stored "1". GetEntryProfiles uses this to pick the entry shown first
            // and kept in cEntryName.
            bool defaultEntry = false;

            if (!string.IsNullOrEmpty(rasEntryName))
            {
                string defaultKey = GetExtentedEntryPropertyValue(rasEntryName, "Default");

                if (!string.IsNullOrEmpty(defaultKey))
                {
                    if (defaultKey == "1")
                    {
                        defaultEntry = true;
                    }
                }
            }
            return defaultEntry;
        }

        /// <summary>
        /// Gets the default phonebook entry.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public string GetDefaultEntry()
        {
            // Runs the full GetEntryProfiles scan for its side effect on cEntryName. If no entry
            // has Default=1, the scan makes the first entry by name default and rewrites the
            // phonebook. With no entries, cEntryName is left as it was.
            GetEntryProfiles(cPhonebookPath);
            return cEntryName;
        }

        /// <summary>
        /// Sets a phonebook entry to be default.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void SetDefaultEntry(string rasEntryName, bool isDefaultEntry)
        {
            // Passing true clears Default on every entry before setting this one, so at most one
            // entry holds Default=1 afterwards. Passing false only clears this entry and leaves
            // cEntryName unchanged.
            String propName = "Default";
            if (isDefaultEntry)
            {
                // Includes all entry names, not just VPN entries, so non-VPN entries also lose
                // their Default flag.
                List<string> phonebookEntries = GetEntryNames(cPhonebookPath);
                foreach (string entryName in phonebookEntries)
                {
                    SetExtentedEntryProperty(entryName, propName, "0");
                }
                SetExtentedEntryProperty(rasEntryName, propName, "1");
                // Updated without rescanning, so GetEntryName returns the new default immediately.
                cEntryName = rasEntryName;

                // Raised only when an entry is made default, not when the flag is cleared.
                if (DefaultChanged != null) DefaultChanged(this, new EventArgs());
            }
            else
            {
                // Clearing the current default leaves no default entry until the next
                // GetEntryProfiles call picks one.
                SetExtentedEntryProperty(rasEntryName, propName, "0");
            }
        }

        /// <summary>
        /// Check a phonebook entry is locked.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private bool IsLockedEntry(string rasEntryName)
        {
            // True only for a stored "1" under the Locked key.
            bool lockedEntry = false;

            if (!string.IsNullOrEmpty(rasEntryName))
            {
                string defaultKey = GetExtentedEntryPropertyValue(rasEntryName, "Locked");

                if (!string.IsNullOrEmpty(defaultKey))
                {
                    if (defaultKey == "1")
                    {
                        lockedEntry = true;
                    }
                }
            }
            return lockedEntry;
        }

        /// <summary>
        /// Sets a phonebook entry to be account lock.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public void SetLockedEntry(string rasEntryName, bool isLockedEntry)
        {
            String propName = "Locked";
            if (isLockedEntry)
            {
                SetExtentedEntryProperty(rasEntryName, propName, "1");
            }
            else
            {
                SetExtentedEntryProperty(rasEntryName, propName, "0");
            }
        }

        /// <summary>
        /// Gets the phone prefix entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to get.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public string GetPrefix(string rasEntryName)
        {
            // Returns empty for an empty name without reading the file. Connect prepends the
            // result to the entry's phone number.
            String prefixEntry = string.Empty;
            if (!string.IsNullOrEmpty(rasEntryName))
            {
                prefixEntry = GetExtentedEntryPropertyValue(rasEntryName, "Prefix");
            }
            return prefixEntry;
        }

        /// <summary>
        /// Sets a phone prefix to phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private void SetPrefix(string rasEntryName, string prefix)
        {
            // A null or empty prefix is stored as "Prefix=" with no value, which GetPrefix reads
            // back as empty.
            SetExtentedEntryProperty(rasEntryName, "Prefix", prefix);
        }


        /// <summary>
        /// Checks if an phonebook entry is a OPCO entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool IsOpcoEntry(string rasEntryName)
        {
            // True only for a stored "1". SetCredentials, GetCredentials and Connect use this flag
            // to add or strip DefaultLoginSuffix.
            bool isOpco = false;

            if (!string.IsNullOrEmpty(rasEntryName))
            {
                string opcoKey = GetExtentedEntryPropertyValue(rasEntryName, "OPCO");
                if (!string.IsNullOrEmpty(opcoKey))
                {
                    if (opcoKey == "1")
                    {
                        isOpco = true;
                    }
                }
            }
            return isOpco;
        }

        /// <summary>
        /// Sets a phonebook OPCO entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to set.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        private void SetOpcoEntry(string rasEntryName, bool isOpcoEntry)
        {
            // SetPhoneBook calls this with true for entries whose section header also appears in
            // the OPCO phonebook.
            String propName = "OPCO";
            if (isOpcoEntry)
            {
                SetExtentedEntryProperty(rasEntryName, propName, "1");
            }
            else
            {
                SetExtentedEntryProperty(rasEntryName, propName, "0");
            }
        }

        /// <summary>
        /// Returns cEntryName as last set, without the rescan that GetDefaultEntry performs.
        /// </summary>
        public string GetEntryName
        {
            get
            {
                return cEntryName;
            }
        }
        #endregion

        #region Phone Book Entry processing

        /// <summary>
        /// Create a new phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to edit.</param>
        /// <param name="countryId">Id of the country to edit.</param>
        /// <param name="phoneNumber">The phone number to edit.</param>
        /// <param name="phoneAreaCode">The phone area code to edit.</param>
        /// <param name="device">A device name to add</param>
        /// <param name="showDlg">Specifies whether the dialog box should be shown.</param>
        public bool CreateEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool showDlg)
        {
            // Creates a phone-type entry. The name must validate as Success; any other result,
            // including ErrorAlreadyExists, returns false before anything is written.
            bool success = true;
            Tracer lTracer = new Tracer();

            // check if the phonebook entry name is valid and not yet used
            Win32ApiResult result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);

            // No entry exists yet on this path, so nothing needs undoing.
            if (result != Win32ApiResult.Success)
            {
                success = false;
            }
            else
            {
                try
                {
                    // fill the entry properties
                    RasEntry rasEntry = new RasEntry();
                    // A null countryId converts to 0, and non-numeric text throws. The catch below
                    // then returns false.
                    rasEntry.CountryId = System.Convert.ToInt32(countryId);

                    // RasCountries queries the native country list on every access. An id with no
                    // match leaves CountryCode at its default.
                    foreach (RasCountry country in RasCountries)
                    {
                        if (country.Id == countryId)
                        {
                            rasEntry.CountryCode = System.Convert.ToInt32(country.Code);
                            break;
                        }
                    }

                    rasEntry.LocalPhoneNumber = phoneNumber;
                    if (string.IsNullOrEmpty(rasEntry.LocalPhoneNumber))
                    {
                        // An empty number is stored as "0". GetEntryProperty and GetDialupEntry
                        // turn "0" back into an empty string.
                        rasEntry.LocalPhoneNumber = "0";
                    }

                    rasEntry.AreaCode = phoneAreaCode;

                    // RasDevices omits devices already configured as WANs in the profile, so such
                    // a device name finds no match here and DeviceType keeps its default.
                    List<WAN> rasdevices = RasDevices();
                    foreach (WAN device_tmp in rasdevices)
                    {
                        if (device_tmp.Name == device)
                        {
                            // Modem devices are reported as USB by RasDevices, so USB maps back to
                            // a modem device type, VPN to VPN, and anything else to Other.
                            switch (device_tmp.Type)
                            {
                                case Galrotro.Data.DeviceType.USB:
                                    rasEntry.DeviceType = Win32Rasdt.Modem;
                                    break;
                                case Galrotro.Data.DeviceType.VPN:
                                    rasEntry.DeviceType = Win32Rasdt.Vpn;
                                    break;
                                default:
                                    rasEntry.DeviceType = Win32Rasdt.Other;
                                    break;
                            }
                            break;
                        }
                    }

                    // The device name is stored even when no RAS device matched it.
                    rasEntry.DeviceName = device;
                    // Fixed settings for every new entry: PPP framing over IP, phone type, remote
                    // default gateway, modem lights and dialing progress shown.
                    rasEntry.Options = Win32Raseo.ModemLights | Win32Raseo.RemoteDefaultGateway | Win32Raseo.ShowDialingProgress;
                    rasEntry.FramingProtocol = Win32Rasfp.Ppp;
                    rasEntry.NetProtocols = Win32Rasnp.Ip;
                    rasEntry.Type = Win32Raset.Phone;

                    // set the entry properties
                    success = SetEntryProperties(rasEntryName, rasEntry);

                    // set the entry prefix
                    SetPrefix(rasEntryName, phonePrefix);

                    // The entry dialog opens only after the write succeeded. The prefix is written
                    // regardless of whether the properties write succeeded.
                    if (success && showDlg)
                    {
                        RasEntryDlg rasEntryDialog = new RasEntryDlg();
                        rasEntryDialog.Flags = Win32Rasedflag.NoUser;
                        // Start functionality now allows for an extra plap dialog
                        Win32RasDialogResult dialogResult = rasdlgDll.CliRasEntryDlg(PhonebookPath, rasEntryName, rasEntryDialog);

                        // The result of the dialog becomes the method's result, so dismissing the
                        // dialog returns false even though the entry already exists on disk.
                        success = dialogResult == 0;
                    }
                }
                catch (Exception ex)
                {
                    // log it!
                    lTracer.WriteTraceLine("RasApi.CreateEntry " + ex.Message);
                    success = false;
                }
                finally
                {
                    lTracer.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Validate a phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to validate.</param>
        public Win32ApiResult ValidateEntryName(string rasEntryName)
        {
            // Passes the native result through, so callers see codes such as ErrorAlreadyExists
            // directly.
            return rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
        }

        /// <summary>
        /// Deletes a phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the existing entry to delete.</param>
        public bool DeleteEntry(string rasEntryName)
        {
            // Deletes only when validation reports ErrorAlreadyExists, meaning the entry exists.
            // Otherwise it returns false.
            bool success = true;
            // check if the phonebook entry already exists
            Win32ApiResult result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);

            if (result == Win32ApiResult.ErrorAlreadyExists)
            {
                bool success_temp = rasapi32Dll.CliRasDeleteEntry(cPhonebookPath, rasEntryName);
                if (!success_temp)
                {
                    success = false;
                }
                else if (rasEntryName == cEntryName)
                {
                    // Deleting the current default picks a new one via GetDefaultEntry, which can
                    // promote the first remaining entry by name and rewrite the file.
                    cEntryName = GetDefaultEntry();
                }
            }
            else
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Gets the entry properties for phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to edit.</param>
        public IWin32Rasentry GetEntryEx(string rasEntryName)
        {
            // Exposes the internal RasEntry through its interface. A missing entry yields a
            // default-constructed entry, not null.
            return GetEntry(rasEntryName);
        }

        private RasEntry GetEntry(string rasEntryName)
        {
            // Returns a default-constructed RasEntry when the entry is missing or on error, so
            // callers test a field such as DeviceName rather than null.
            RasEntry rasEntry = new RasEntry();
            try
            {
                // check if the phonebook entry already exists
                Win32ApiResult result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);

                // Properties are read only for an existing entry, which skips a native read that
                // would fail.
                if (result == Win32ApiResult.ErrorAlreadyExists)
                {
                    bool success = true;
                    // get the entry properties
                    rasEntry = GetEntryProperty(cPhonebookPath, rasEntryName, ref success);
                }
            }
            catch (Exception ex)
            {
                // log it!
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.GetEntry: " + ex.Message);
                trace.Dispose();
            }
            return rasEntry;
        }

        /// <summary>
        /// Gets the entry properties for dialup wan.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to edit.</param>
        public void GetDialupEntry(string rasEntryName)
        {
            // Publishes name, prefix and entry data through DialupEntry. Errors are traced and
            // leave DialupEntry partly filled.
            try
            {
                // check if the phonebook entry already exists
                RasEntry rasEntry = GetEntry(rasEntryName);

                // The name is set before the entry is read back, so it is published even when the
                // entry does not exist.
                DialupEntry.EntryName = rasEntryName;

                if (rasEntry.LocalPhoneNumber == "0")
                {
                    rasEntry.LocalPhoneNumber = string.Empty;
                }
                DialupEntry.Prefix = GetPrefix(rasEntryName);
                DialupEntry.RasEntry = rasEntry;

            }
            catch (Exception ex)
            {
                // log it!
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RASAPI.GetDialupEntry: " + ex.Message);
                trace.Dispose();
            }
        }

        /// <summary>
        /// Create the new device for dialup.
        /// </summary>
        public bool AddDeviceForDialUp(string deviceName)
        {
            // Opens the system modem dialog through AddOrEditRasDevices and blocks until it
            // closes. The result is true whenever that call returns, since it catches its own
            // errors.
            bool success = true;
            Tracer lTracer = new Tracer();

            // Show the modem installation dialog
            try
            {
                AddOrEditRasDevices();
            }
            finally
            {
                lTracer.Dispose();
            }
            return success;
        }

        /// <summary>
        /// Edit an existing phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to edit.</param>
        /// <param name="countryId">Id of the country to edit.</param>
        /// <param name="phoneNumber">The phone number to edit.</param>
        /// <param name="phoneAreaCode">The phone area code to edit.</param>
        /// <param name="device">A device name to edit</param>
        /// <param name="openDlg">Specifies whether the dialog box should be shown.</param>
        public bool EditEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool openDlg)
        {
            // Changes country, number, area code, device name and prefix of an existing entry and
            // keeps all its other properties. The result reflects only validation and exceptions,
            // not the native write or the dialog.
            bool success = true;
            bool success_temp = true;
            Tracer lTracer = new Tracer();

            // check if the phonebook entry already exists
            Win32ApiResult result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);

            // Requires ErrorAlreadyExists, the result meaning the entry exists, and is the
            // opposite of the check in CreateEntry.
            if (result != Win32ApiResult.ErrorAlreadyExists)
            {
                success = false;
            }
            else
            {
                try
                {
                    // get the entry properties
                    RasEntry rasEntry = GetEntryProperty(cPhonebookPath, rasEntryName, ref success_temp);
                    // As in CreateEntry, a non-numeric countryId throws and the catch returns
                    // false.
                    rasEntry.CountryId = System.Convert.ToInt32(countryId);

                    foreach (RasCountry country in RasCountries)
                    {
                        if (country.Id == countryId)
                        {
                            rasEntry.CountryCode = System.Convert.ToInt32(country.Code);
                            break;
                        }
                    }

                    rasEntry.LocalPhoneNumber = phoneNumber;
                    if (string.IsNullOrEmpty(rasEntry.LocalPhoneNumber))
                    {
                        rasEntry.LocalPhoneNumber = "0";
                    }

                    rasEntry.AreaCode = phoneAreaCode;
                    // Unlike CreateEntry, DeviceType is not recalculated, so switching between
                    // modem and VPN devices keeps the old type.
                    rasEntry.DeviceName = device;

                    // set the entry properties
                    SetEntryProperties(rasEntryName, rasEntry);

                    // set the entry prefix
                    SetPrefix(rasEntryName, phonePrefix);

                    // The edit dialog opens on the saved entry, and its result is not used.
                    if (openDlg)
                    {
                        RasEntryDlg rasEntryDialog = new RasEntryDlg();
                        rasEntryDialog.Entry = rasEntryName;
                        rasEntryDialog.Flags = Win32Rasedflag.NoUser;
                        // Start functionality now allows for an extra plap dialog
                        lTracer.WriteTraceLine("RasApi.RasEntryDlg started.");
                        rasdlgDll.CliRasEntryDlg(PhonebookPath, rasEntryName, rasEntryDialog);
                    }
                }
                catch (Exception ex)
                {
                    // log it!
                    lTracer.WriteTraceLine("RasApi.EditEntry " + ex.Message);
                    success = false;
                }
                finally
                {
                    lTracer.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Set the entry properties for a phonebook entry.
        /// </summary>
        /// <param name="rasEntryName">Name of the entry to edit.</param>
        /// <param name="rasEntry">The structure that contains the entry to Set.</param>
        private bool SetEntryProperties(string rasEntryName, IWin32Rasentry rasEntry)
        {
            // Writes the entry's properties natively between a save and a restore of its Comment
            // line, so the name=value flags stored there are put back after the write.
            bool success = true;
            Tracer lTracer = new Tracer();
            try
            {
                // Read before the native write. An empty result is restored as an empty comment.
                string comment = SaveComment(rasEntryName);
                success = rasapi32Dll.CliRasSetEntryProperties(PhonebookPath, rasEntryName, rasEntry);
                // Runs even when the native write reported failure, putting back the comment value
                // read before it.
                RestoreComment(rasEntryName, comment);
            }
            catch (Exception ex)
            {
                // log it!
                lTracer.WriteTraceLine("RasApi.SetEntryProperties " + ex.Message);
            }
            finally
            {
                lTracer.Dispose();
            }
            return success;
        }

        /// <summary>
        /// Lists all existing phonebook entries.
        /// </summary>
        /// <param name="phonebookPath">Phonebook file.</param>
        /// <returns>
        /// On success, returns list of entry names
        /// </returns>
        public List<string> GetEntryNames(string phonebookPath)
        {
            // Empty on failure. The wrapper's success flag is ignored, so a failed enumeration
            // looks like an empty phonebook.
            List<string> entries = new List<string>();
            try
            {
                // Names are added to the list passed in.
                rasapi32Dll.CliRasEnumEntries(phonebookPath, entries);
            }
            catch(Exception ex)
            {
                Tracer lTracer = new Tracer();
                lTracer.WriteTraceLine("RasApi.GetEntryNames " + ex.Message);
                lTracer.Dispose();
            }
            return entries;
        }

        /// <summary>
        /// Lists all existing phonebook entries.
        /// </summary>
        /// <param name="phonebookPath">Phonebook file.</param>
        public List<RasEntryProfile> GetEntryProfiles(string phonebookPath)
        {
            // Builds one profile per readable entry, sorted by name with the Default=1 entry moved
            // to the front, and sets cEntryName to that default. When several entries are flagged,
            // the last one scanned wins. When none is, the first by name is made default, which
            // rewrites the file.
            bool success = true;
            List<RasEntryProfile> rasEntryProfiles = new List<RasEntryProfile>();
            RasEntryProfile defaultEntryProfile = new RasEntryProfile();
            // Scans the path given, which need not be cPhonebookPath, while the flag helpers below
            // always read cPhonebookPath.
            List<string> entries = GetEntryNames(phonebookPath);
            foreach (string entryName in entries)
            {
                // Entries whose properties cannot be read are left out of the result.
                RasEntry rasEntry = GetEntryProperty(phonebookPath, entryName, ref success);
                if (success)
                {
                    // Read before the profile is built so the default can be held aside instead of
                    // being sorted with the rest.
                    bool isDefaultEntry = IsDefaultEntry(entryName);
                    RasEntryProfile rasEntryProfile = new RasEntryProfile();
                    rasEntryProfile.EntryName = entryName;

                    string rasDeviceName = string.Empty;
                    foreach (string deviceName in RasDeviceNames)
                    {
                        if (deviceName == rasEntry.DeviceName)
                        {
                            rasDeviceName = deviceName;
                            break;
                        }
                    }

                    // An entry whose DeviceName matches no current RAS device is pointed at the
                    // first modem (USB) device and saved back. If no such device exists, the
                    // profile's DeviceName stays empty.
                    if (string.IsNullOrEmpty(rasDeviceName))
                    {
                        if (RasDeviceNames.Count > 0)
                        {
                            // RasDevices enumerates devices natively on each call, so this loop
                            // re-enumerates several times per entry.
                            for (int ii = 0; ii < RasDevices().Count; ii++)
                            {
                                if (RasDevices()[ii].Type == DeviceType.USB)
                                {
                                    rasDeviceName = RasDevices()[ii].Name;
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

                    // The default is kept out of the list until after sorting, so it can be put in
                    // front.
                    if (isDefaultEntry)
                    {
                        defaultEntryProfile = rasEntryProfile;
                        cEntryName = entryName;
                    }
                    else
                    {
                        rasEntryProfiles.Add(rasEntryProfile);
                    }
                }
            }
            // String.CompareTo compares using the current culture, so order can differ between
            // locales.
            rasEntryProfiles.Sort(delegate(RasEntryProfile ep1, RasEntryProfile ep2)
            {
                return ep1.EntryName.CompareTo(ep2.EntryName);
            });
            // Puts the default entry first. Without a default, the first entry by name is
            // promoted, which raises DefaultChanged.
            if (!string.IsNullOrEmpty(defaultEntryProfile.EntryName))
            {
                rasEntryProfiles.Insert(0, defaultEntryProfile);
            }
            else if (rasEntryProfiles.Count > 0)
            {
                RasEntryProfile profile = rasEntryProfiles[0];
                SetDefaultEntry(profile.EntryName, true);
            }
            return rasEntryProfiles;
        }

        /// <summary>
        /// Check if the entry is connected.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to check.</param>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool IsConnectedEntry(string rasEntryName)
        {
            // An empty name delegates to the overload that checks any connection. A match on the
            // exact name also makes it cEntryName.
            List<RasConnection> connections = new List<RasConnection>();
            bool retVal = false;
            if (string.IsNullOrEmpty(rasEntryName))
            {
                return IsConnectedEntry();
            }
            try
            {
                // if entry is empty then get status from any connected entry.
                connections = EnumConnections();
                foreach (RasConnection rasConnection in connections)
                {
                    // Case-sensitive comparison, so an entry name differing only in case is
                    // reported as not connected.
                    if (rasConnection.EntryName == rasEntryName)
                    {
                        retVal = true;
                        cEntryName = rasEntryName;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }


        /// <summary>
        /// Check if the entry is connected.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool IsConnectedEntry()
        {
            // Looks only at the first active connection. It returns true when that entry exists in
            // this phonebook with a non-empty DeviceName, and then cEntryName follows it.
            List<RasConnection> connections = new List<RasConnection>();
            bool retVal = false;
            try
            {
                connections = EnumConnections();
                if (connections.Count > 0)
                {
                    // GetEntry gives a default entry for names missing from this phonebook, so
                    // connections from other phonebooks normally return false here.
                    IWin32Rasentry rasentry = GetEntry(connections[0].EntryName);
                    if (!(string.IsNullOrEmpty(rasentry.DeviceName)))
                    {
                        cEntryName = connections[0].EntryName;
                        retVal = true;
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        #endregion

        #region Device Functions

        /// <summary>
        /// Gets or sets the phonebook path
        /// </summary>
        private String PhonebookPath
        {
            // Plain access to cPhonebookPath. SetEntryProperties and the entry dialogs use it,
            // while other methods read the field directly.
            get
            { return cPhonebookPath; }
            set
            { cPhonebookPath = value; }

        }


        /// <summary>
        /// Gets the device names for "Add device for dial-up connectivity".
        /// </summary>
        public ReadOnlyCollection<string> RasDeviceNames
        {
            // Names of the devices RasDevices returns, in the same order. The property returns
            // null, not an empty collection, when an exception occurs.
            [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
            get
            {
                ReadOnlyCollection<string> deviceNames = null;

                // Get the device names
                try
                {
                    List<WAN> rasDevices = RasDevices();
                    List<string> names = new List<string>();
                    foreach (WAN rasDevice in rasDevices)
                    {
                        names.Add(rasDevice.Name);
                    }
                    deviceNames = new ReadOnlyCollection<string>(names);
                }
                catch (Exception ex)
                {
                    // log it!
                    Tracer trace = new Tracer();
                    trace.WriteTraceLine("RasApi.RasDeviceNames " + ex.Message);
                    trace.Dispose();
                }
                return deviceNames;
            }
        }

        /// <summary>
        /// Gets the list of all devices as WAN.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public List<WAN> RasDevices()
        {
            // Keeps only VPN and modem devices, mapping modem to USB, then drops devices already
            // configured as WANs in the profile. On failure the result is empty.
            List<WAN> rasdevices = new List<WAN>();
            List<WAN> wanDevices = new List<WAN>();

            try
            {
                List<IWin32Rasdevinfo> cRasDevices = new List<IWin32Rasdevinfo>();
                bool success = rasapi32Dll.CliRasEnumDevices(cRasDevices);

                if(!success)
                    return wanDevices;

                foreach (IWin32Rasdevinfo rasDeviceInfo in cRasDevices)
                {
                    DeviceType deviceType;
                    // Devices of any other type are skipped by continue and never become WAN
                    // objects.
                    switch (rasDeviceInfo.DeviceType)
                    {
                        case Win32Rasdt.Vpn:
                            deviceType = DeviceType.VPN;
                            break;
                        case Win32Rasdt.Modem:
                            deviceType = DeviceType.USB;
                            break;
                        default:
                            continue;
                    }
                    WAN device = new WAN();
                    device.Name = rasDeviceInfo.DeviceName;
                    // A new Guid is created on every call, so ids differ between calls for the
                    // same device; compare devices by Name.
                    device.Id = Guid.NewGuid();
                    device.Type = deviceType;
                    rasdevices.Add(device);
                }
                // Profile WANs are filtered out here, so callers such as CreateEntry and
                // GetEntryProfiles never see them.
                wanDevices = VerifyFixedLineDevices(rasdevices);
            }
            catch (Exception ex)
            {
                // log it!
                Tracer trace = new Tracer();
                trace.WriteTraceLine("RasApi.RasDevices " + ex.Message);
                trace.Dispose();
            }
            return wanDevices;
        }

        #endregion

        #region Country Functions (Maps to IPhoneCountry object)

        /// <summary>
        /// Gets the list of supported countries.
        /// </summary>
        public ReadOnlyCollection<RasCountry> RasCountries
        {
            // Queries and sorts the native country list on every access. The property returns null
            // when an exception occurs.
            [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
            get
            {
                ReadOnlyCollection<RasCountry> readOnly = null;

                try
                {
                    List<RasCountry> countries = GetCountriesInfo();
                    // Sorted by name with the culture-sensitive String.CompareTo.
                    countries.Sort(delegate(RasCountry rc1, RasCountry rc2)
                    {
                        return rc1.Name.CompareTo(rc2.Name);
                    });
                    readOnly = new ReadOnlyCollection<RasCountry>(countries);
                }
                catch (Exception ex)
                {
                    // log it!
                    Tracer trace = new Tracer();
                    trace.WriteTraceLine("RasApi.RasCountries " + ex.Message);
                    trace.Dispose();
                }
                return readOnly;
            }
        }

        #endregion

        #region Open VPN connection

        /// <summary>
        /// Dials a VPN entry from the phonebook.
        /// </summary>
        /// <param name="phonebookEntry">Name of the phonebook entry. This entry will be use the name of the connection.</param>
        /// <param name="hwndOwner">Owner window of the dial dialog.</param>
        /// <returns>
        /// On success, returns true
        /// </returns>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public bool DialVpnEntry(string phonebookEntry, IntPtr hwndOwner)
        {
            // Dials a VPN entry through the system dialog. It rejects a second dial on the same
            // instance, requires a VPN entry, makes sure the notification thread is running, shows
            // the dialog owned by hwndOwner, then records the new connection's handle. Failures
            // throw QualaliaException; a cancelled dialog returns false.
            Tracer lTracer = new Tracer(phonebookEntry);
            try
            {
                // check if already connected
                if (cNrConnections > 0)
                {
                    throw new QualaliaException("Already connected",
                        MessageID.E_CONNECTIONMANAGEMENT_GENERIC);
                }

                // check if entry is a vpn entry
                ReadOnlyCollection<string> entries = PhonebookVpnEntries;
                // PhonebookVpnEntries throws on a failed enumeration, so that error reaches the
                // caller too.
                if (!entries.Contains(phonebookEntry))
                {
                    throw new QualaliaException("No VPN entry",
                        MessageID.E_CONNECTIONMANAGEMENT_GENERIC);
                }

                // start the RAS notification thread
                lock (cThreadLock)
                {
                    //
                    // Start ras notification thread
                    // (if RAS on server is down, the thread will not run)
                    //
                    cEndThread = false;
                    // cEndThread is cleared before the null check, so a thread that is still alive
                    // but was flagged by a Dispose keeps running and is reused.
                    if (cThread == null)
                    {
                        // init objects
                        cThreadSync = new AutoResetEvent(false);
                        // The thread is registered and waited for under cThreadLock, so two
                        // concurrent dials cannot both start one.
                        cEndThread = false;

                        // start thread
                        cThread = new Thread(new ThreadStart(WaitForRasNotificationThread));
                        cThread.Name = "RasN";
                        // A background thread does not keep the process alive at exit while it
                        // blocks on the RAS event.
                        cThread.IsBackground = true;
                        // Raised priority lets notifications be counted promptly while other
                        // threads read GetVpnConnectionStatus.
                        cThread.Priority = ThreadPriority.AboveNormal;
                        cThread.Start();
                        // The wait that follows allows 2000 ms for the thread to register for
                        // notifications. On timeout, the thread is aborted and the dial fails.
                        lTracer.WriteTraceLine("DialVpnEntry: Thread " +
                            cThread.ManagedThreadId.ToString() + " started");

                        // wait a while for thread to '.Set' trigger
                        if (!cThreadSync.WaitOne(2000, false))
                        {
                            // on no trigger, abort thread
                            cThread.Abort();
                            lTracer.WriteTraceLine("Aborted");
                            throw new QualaliaException("Aborted",
                                MessageID.E_CONNECTIONMANAGEMENT_GENERIC);
                        }
                        // The handshake is finished, and the thread sets the event only once,
                        // before entering its loop.
                        cThreadSync = null;
                    }
                }

                // connect VPN entry
                if (cPhonebookPath == null)
                {
                    lTracer.WriteTraceLine("RasDialDlg(null, " + phonebookEntry + ")");
                }
                else
                {
                    lTracer.WriteTraceLine("RasDialDlg(" + cPhonebookPath + ", " + phonebookEntry + ")");
                }
                // Blocks until the user completes or cancels the dialog.
                Win32RasDialogResult connectResult = rasdlgDll.CliRasDialDlg(cPhonebookPath, phonebookEntry, hwndOwner);

                // Failed throws, Cancel returns false, and any other result is treated as
                // connected.
                switch (connectResult)
                {
                    case Win32RasDialogResult.Failed:
                        string message = "DialVpnEntry: RAS error";
                        throw new QualaliaException(message, MessageID.E_CONNECTIONMANAGEMENT_GENERIC);

                    // A cancelled dialog leaves cNrConnections at 0, so Dispose hangs nothing up.
                    case Win32RasDialogResult.Cancel:
                        return false;

                    default:
                        // The count is set before the lookup. If the connection is not found, the
                        // handle is reset to invalid and an exception is thrown.
                        cNrConnections = 1;

                        // check if started connection is here
                        IEnumerable<RasConnection> rasConnections = EnumConnections();
                        foreach (RasConnection rasConnection in rasConnections)
                        {
                            if (rasConnection.EntryName == phonebookEntry)
                            {
                                cConnectionHandle = rasConnection.Handle;
                                cEntryName = phonebookEntry;
                                return true;
                            }
                        }

                        // The dialog reported a connection that enumeration could not find under
                        // this entry name.
                        cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                        throw new QualaliaException("Connection not found",
                            MessageID.E_CONNECTIONMANAGEMENT_GENERIC);
                }
            }
            finally
            {
                lTracer.Dispose();
            }
        }

        /// <summary>
        /// Hang up a VPN connection.
        /// </summary>
        private Boolean HangUpVpnConnection()
        {
            // Hangs up the connection recorded by DialVpnEntry. With nothing to hang up it returns
            // true. Success or Pending counts as hung up and decrements the count, and any other
            // result or an exception returns false with the count unchanged.
            Tracer lTracer = new Tracer();
            try
            {
                if (cNrConnections > 0)
                {
                    // ret.result: SUCCESS-disconnected, PENDING-connecting
                    Win32ApiResult rasResult = rasapi32Dll.CliRasHangUp(cConnectionHandle);
                    // Pending is accepted as well as Success, so a hang-up still in progress
                    // counts as done.
                    if (rasResult != Win32ApiResult.Success &&
                        rasResult != Win32ApiResult.Pending)
                    {
                        return false;
                    }
                    // The count goes down only after an accepted hang-up result. Dispose
                    // decrements it itself when this method returns false.
                    --cNrConnections;
                    if (cNrConnections == 0)
                    {
                        cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                lTracer.Dispose();
            }
        }
        #endregion

        #region Dial (Connect)-Disconnect

        /// <summary>
        /// Connect to the phonebook entry
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to use to create the connection.</param>
        public bool Connect(string rasEntryName)
        {
            // Connects an entry by name. If it is already connected, the method returns true
            // without dialing. With stored user name and password it dials directly, falling back
            // to the dialog; otherwise it shows the system dial dialog.
            string userName = string.Empty;
            string pwd = string.Empty;
            string domain = string.Empty;
            bool success = false;
            Tracer lTracer = new Tracer();
            try
            {
                // Connect the selected entry
                if (IsConnectedEntry(rasEntryName))
                {
                    return true;
                }

                // Check if the specified entry is a valid entry.
                Win32ApiResult result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);

                // A missing entry raises ConnectionChangingToConnect and returns false without
                // dialing.
                if (result != Win32ApiResult.ErrorAlreadyExists)
                {
                    if (ConnectionChangingToConnect != null) ConnectionChangingToConnect(this, new EventArgs());
                    success = false;
                }
                else
                {
                    // Returns empty values unless an OPCO login is configured for the entry, so
                    // entries without one always go through the dialog.
                    GetCredentials(rasEntryName, out userName, out pwd, out domain);

                    // Check if the user name and password is ok
                    if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(pwd))
                    {
                        // The inner overload raises its own ConnectionFinished, and this method's
                        // finally raises it again.
                        success = Connect(rasEntryName, userName, pwd, domain, true);
                    }
                    else
                    {
                        if (ConnectionChangingToConnect != null) ConnectionChangingToConnect(this, new EventArgs());
                        // The event is raised before the dialog opens, since RasDlg blocks until
                        // the user closes it.
                        success = RasDlg(rasEntryName);
                    }
                }
            }
            catch (Exception ex)
            {
                // log it!
                lTracer.WriteTraceLine("RasApi.Connect 2 " + ex.Message);
                if (ConnectionChangingToConnect != null) ConnectionChangingToConnect(this, new EventArgs());
            }
            finally
            {
                if (ConnectionFinished != null) ConnectionFinished(this, new EventArgs());
                lTracer.Dispose();
            }
            return success;
        }

        /// <summary>
        /// Dials the phonebook entry with the given credentials.
        /// </summary>
        /// <param name="rasEntryName">Name of the phonebook entry to use to create the connection.</param>
        /// <param name="userName">Pointer to a null-terminated string that specifies the user name associated with the credentials.</param>
        /// <param name="pwd">Pointer to a null-terminated string that specifies the password associated with the credentials.</param>
        /// <param name="domain">Pointer to a null-terminated string that specifies the domain name associated with the credentials.</param>
        public bool Connect(string rasEntryName, string userName, string pwd, string domain, bool openDlg)
        {
            // Dials an existing entry with the given credentials. A missing entry returns false
            // without raising any event. A failed dial hangs up the partial connection and, when
            // openDlg is true, falls back to the system dialog.
            bool success = false;
            bool success_temp = true;
            Win32ApiResult result;
            result = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
            // Checked before the tracer is created, so this early return needs no cleanup.
            if (result != Win32ApiResult.ErrorAlreadyExists)
            {
                return success;
            }
            Tracer lTracer = new Tracer();

            try
            {
                RasDialParams dialParams = new RasDialParams();
                dialParams.EntryName = rasEntryName;

                // A failed read leaves a default entry, so the dial then uses only the prefix as
                // the number.
                RasEntry rasEntry = GetEntryProperty(cPhonebookPath, rasEntryName, ref success_temp);
                // The stored prefix is put in front of the entry's number, and '+' becomes "00".
                // For example, prefix "+31" and number "201234567" dial as "0031201234567".
                dialParams.PhoneNumber = GetPrefix(rasEntryName) + rasEntry.LocalPhoneNumber;
                dialParams.PhoneNumber = dialParams.PhoneNumber.Replace("+", "00");

                dialParams.UserName = userName;
                // Append the OPCO DefaultLoginSuffix from the Settings..
                if (IsOpcoEntry(rasEntryName))
                {
                    if (!string.IsNullOrEmpty(userName) &&
                        !userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
                    {
                        // The OPCO suffix is added only when openDlg is true, so callers passing
                        // false must supply the full user name themselves.
                        if (openDlg)
                        {
                            dialParams.UserName += OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
                        }
                    }
                }

                dialParams.Password = pwd;
                dialParams.Domain = domain;
                IntPtr lpRasConn = new IntPtr(0);

                if (lTracer != null)
                {
                    lTracer.WriteTraceLine("RasApi.Connect entry: " + rasEntryName + " user: " + userName);
                }

                // lpRasConn receives the handle even on failure, so the partial connection can be
                // released below.
                bool connres = rasapi32Dll.CliRasDial(cPhonebookPath, dialParams, out lpRasConn);
                // Raised after the dial call has returned, whatever its outcome.
                if (ConnectionChangingToConnect != null) ConnectionChangingToConnect(this, new EventArgs());

                if (!connres)
                {
                    // Releases the half-open connection. The hang-up result is overwritten by the
                    // dialog outcome or by false.
                    success = Disconnect(lpRasConn);
                    if (openDlg)
                    {
                        success = RasDlg(rasEntryName);
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = true;
                }

                if (success)
                {
                    if (lTracer != null)
                    {
                        lTracer.WriteTraceLine("RasApi.Connect entry " + rasEntryName + " successfully connected.");
                    }
                }
                else
                {
                    if (lTracer != null)
                    {
                        lTracer.WriteTraceLine("RasApi.Connect entry " + rasEntryName + " failed to connect.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Raised on errors too, so subscribers see the connect notice even when nothing
                // was dialed.
                if (ConnectionChangingToConnect != null) ConnectionChangingToConnect(this, new EventArgs());
                lTracer.WriteTraceLine("RasApi.Connect " + ex.Message);
            }
            finally
            {
                // Raised on every path after validation, including failures.
                if (ConnectionFinished != null) ConnectionFinished(this, new EventArgs());
                lTracer.Dispose();
            }
            return success;
        }

        /// <summary>
        /// Hangs up one entry by name, or every connection when the name is empty. An entry that is
        /// not connected counts as success. After a hang-up is accepted, cEntryName is set back to
        /// the default entry.
        /// </summary>
        public bool Disconnect(string rasEntryName)
        {
            bool success = false;
            Tracer lTracer = new Tracer();
            try
            {
                if (!string.IsNullOrEmpty(rasEntryName))
                {
                    // IsConnectedEntry also sets cEntryName to this entry when it is connected.
                    if (!(IsConnectedEntry(rasEntryName)))
                    {
                        if (ConnectionChangingToDisconnect != null) ConnectionChangingToDisconnect(this, new EventArgs());
                        if (ConnectionFinished != null) ConnectionFinished(this, new EventArgs());
                        return true;
                    }

                    // Looks the connection up again to get its handle. A zero handle means it
                    // vanished in between, and the result stays false.
                    RasConnection rasConnection = GetConnection(rasEntryName);

                    if (rasConnection.Handle != IntPtr.Zero)
                    {
                        // ConnectionChangingToDisconnect is raised after the hang-up call whatever
                        // its result.
                        Win32ApiResult rasResult = rasapi32Dll.CliRasHangUp(rasConnection.Handle);
                        if (ConnectionChangingToDisconnect != null) ConnectionChangingToDisconnect(this, new EventArgs());
                        // ret.result: SUCCESS-disconnected, PENDING-connecting
                        if (rasResult == Win32ApiResult.Success || rasResult == Win32ApiResult.Pending)
                        {
                            success = true;
                            // GetDefaultEntry rescans the phonebook, which can write to it if no
                            // default is flagged.
                            cEntryName = GetDefaultEntry();
                            lTracer.WriteTraceLine("RasApi.Disconnect entry " + rasEntryName + " successfully disconnected.");
                        }
                    }
                }
                else
                {
                    // Disconnects every RAS connection found, not only those of this phonebook.
                    success = Disconnect();
                    if (ConnectionChangingToDisconnect != null) ConnectionChangingToDisconnect(this, new EventArgs());
                }
            }
            catch
            {
                success = false;
                if (ConnectionChangingToDisconnect != null) ConnectionChangingToDisconnect(this, new EventArgs());
                lTracer.WriteTraceLine("RasApi.Disconnect entry " + rasEntryName + " failed to disconnect.");
            }
            finally
            {
                lTracer.Dispose();
                if (ConnectionFinished != null) ConnectionFinished(this, new EventArgs());    
            }
            return success;
        }

        /// <summary>
        /// Disconnect specified phonebook.
        /// </summary>
        /// <param name="hrasconn">HRASCONN which identifies the connection.</param>
        private bool Disconnect(IntPtr hrasconn)
        {
            // Hangs up a raw connection handle. A zero handle returns false without a native call,
            // and Success or Pending counts as disconnected.
            bool success = false;
            Tracer lTracer = new Tracer();
            try
            {
                // Zero is the "no handle" value that a failed CliRasDial can leave in lpRasConn.
                if (hrasconn != IntPtr.Zero)
                {
                    Win32ApiResult rasResult = rasapi32Dll.CliRasHangUp(hrasconn);
                    // ret.result: SUCCESS-disconnected, PENDING-connecting
                    if (rasResult == Win32ApiResult.Success || rasResult == Win32ApiResult.Pending)
                    {
                        success = true;
                        lTracer.WriteTraceLine("RasApi.Disconnect successfully disconnected.");
                    }
                }
            }
            catch
            {
                success = false;
                lTracer.WriteTraceLine("RasApi.Disconnect failed to disconnect.");
            }
            finally
            {
                lTracer.Dispose();
            }
            return success;
        }


        /// <summary>
        /// Disconnect from all connected phonebook entries
        /// </summary>
        public bool Disconnect()
        {
            // Hangs up every enumerated connection in turn. The result and the logged name reflect
            // only the last one, and no connections gives false.
            List<RasConnection> connections = new List<RasConnection>();
            bool success = false;
            string name = string.Empty;
            Tracer lTracer = new Tracer();
            try
            {
                // Only connections with a non-zero handle are listed, so each handle passed on is
                // usable.
                connections = EnumConnections();
                foreach (RasConnection rasConnection in connections)
                {
                    name = rasConnection.EntryName;
                    // Each result overwrites the previous one, so an earlier failure is hidden by
                    // a later success.
                    success = Disconnect(rasConnection.Handle);
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                // The trace names only the last connection handled, or is empty when there were
                // none.
                if (success == true)
                {
                    lTracer.WriteTraceLine("RasApi.Disconnect 2 entry " + name + " successfully disconnected.");
                }
                else
                {
                    lTracer.WriteTraceLine("RasApi.Disconnect 2 entry " + name + " failed to disconnect.");
                }
                lTracer.Dispose();
            }
            return success;
        }

        /// <summary>
        /// Retrieves the byte counts for the RAS entry specified in the first parameter.
        /// </summary>
        /// <param name="rasEntryName">The name of the RAS entry for which for which to retrieve connection statistics.</param>
        /// <returns>
        /// If successful, returns the Rasstats structure associated with the specified entry. 
        /// Otherwise, it returns null.
        /// </returns>
        private IWin32RasStats GetConnectionStatistics(string rasEntryName)
        {
            // Returns native statistics for one connection, or null when none is found. An empty
            // name picks the first enumerated connection that IsConnectedEntry confirms, which
            // also updates cEntryName.
            IWin32RasStats rasStats = null;
            RasConnection rasConnection = new RasConnection();
            try
            {
                // Only the empty string selects the "any connection" path.
                if (rasEntryName == string.Empty)
                {
                    IEnumerable<RasConnection> connections = GetConnections();
                    foreach (RasConnection cConnection in connections)
                    {
                        // Checks the named connection against this phonebook's entries through
                        // IsConnectedEntry, which calls EnumConnections again for every candidate.
                        if (IsConnectedEntry(cConnection.EntryName))
                        {
                            rasConnection = cConnection;
                            break;
                        }
                    }
                }
                else if (IsConnectedEntry(rasEntryName))
                {
                    rasConnection = GetConnection(rasEntryName);
                }

                // The default RasConnection created above is expected to carry a zero handle, and
                // a zero handle skips the native call and returns null.
                if (rasConnection.Handle != IntPtr.Zero)
                {
                    // Statistics are filled into rasStats by reference. If the call fails,
                    // rasStats may stay null.
                    rasapi32Dll.CliRasGetConnectionStatistics(rasConnection.Handle, ref rasStats);
                }
            }
            catch (Exception)
            {
                rasConnection.Handle = IntPtr.Zero;
            }
            return rasStats;
        }

        /// <summary>
        /// Starts rundll32 from the system directory with the modem control-panel argument and
        /// blocks until that process exits. If the executable is missing, nothing happens, and
        /// errors are logged as error lines.
        /// </summary>
        public void AddOrEditRasDevices()
        {
            // Add or edit device to call windows dial-up devices
            string winSysFolder = Environment.SystemDirectory;
            // Built from Environment.SystemDirectory.
            string rasLib = winSysFolder + "\\rundll32.exe";
            string rasParam = "shell32.dll,Control_RunDLL modem.cpl";
            Tracer lTracer = new Tracer();
            try
            {
                FileInfo fileInfo = new FileInfo(rasLib);
                // Checked first so a missing executable is skipped silently instead of throwing
                // from Start.
                if (fileInfo.Exists)
                {
                    Process rasProcess = new Process();
                    rasProcess.EnableRaisingEvents = true;
                    rasProcess.StartInfo.FileName = rasLib;
                    rasProcess.StartInfo.Arguments = rasParam;

                    if (rasProcess.Start())
                    {
                        // Blocks the caller until the launched process exits.
                        rasProcess.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                lTracer.WriteErrorLine(rasLib + "Param=" + rasParam +
                    Environment.NewLine + ex.ToString());
            }
            finally
            {
                lTracer.Dispose();
            }
        }

        /// <summary>
        /// Backup the current file to temporary directory
        /// </summary>
        public bool BackupPhonebook()
        {
            // Copies the phonebook into the folder obtained by replacing the first "\UserData\"
            // segment with "\Temp\". It returns false when the file is missing, the path is null,
            // or the copy throws.
            bool retVal = true;
            try
            {
                // Replace is ordinal and case-sensitive. A path without that exact segment gives a
                // target equal to the source.
                string tmpPhonebookFilePath = cPhonebookPath.Replace(@"\UserData\", @"\Temp\");

                // A missing phonebook is reported as false without attempting a copy.
                if (File.Exists(cPhonebookPath))
                {
                    File.Copy(cPhonebookPath, tmpPhonebookFilePath, true);
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Resets the baseline so the next GetConnectionData measures speed from zero bytes and
        /// zero duration.
        /// </summary>
        public void InitConnectionData()
        {
            upLink = 0;
            downLink = 0;
            durationTime = 0;
        }

        public RasConnectionData GetConnectionData
        {
            get 
            {
                // Samples the first connected entry's statistics and reports upload and download
                // speed in bits per second since the previous sample, plus total bytes.
                // ConnectDuration is treated as milliseconds. Each read moves the baseline, so two
                // quick reads give the second a near-zero speed.
                RasConnectionData connectionData = new RasConnectionData();
                // With no connection, the statistics are null and every value below is computed
                // from zeros.
                IWin32RasStats rasStats = GetConnectionStatistics(string.Empty);

                int bytesDownload = 0;
                int bytesUpload = 0;
                int connectDuration = 0;

                if (rasStats != null)
                {
                    bytesDownload = rasStats.BytesRcved;
                    bytesUpload = rasStats.BytesXmited;
                    connectDuration = rasStats.ConnectDuration;
                }

                // Elapsed whole seconds since the last sample. Anything under one second, or
                // negative after a new connection, is clamped to 1 to avoid dividing by zero.
                int timeInterval = (connectDuration - durationTime) / 1000;
                if (timeInterval <= 0)
                {
                    timeInterval = 1;
                }

                connectionData.Duration = connectDuration / 1000;
                // Example: the previous sample had 10,000 ms and 50,000 bytes sent, and now 15,000
                // ms and 675,000 bytes. The interval is 5 s, so upload is 625,000 × 8 / 5 =
                // 1,000,000 bits per second.
                connectionData.UploadSpeed = (bytesUpload - upLink) * 8 / timeInterval;
                connectionData.DownloadSpeed = (bytesDownload - downLink) * 8 / timeInterval;
                // Total of both directions in bytes since the connection started, not since the
                // last sample.
                connectionData.DataTransfer = bytesUpload + bytesDownload;

                // Stores the current sample as the next baseline. With no connection, the baseline
                // returns to zero.
                upLink = bytesUpload;
                downLink = bytesDownload;
                durationTime = connectDuration;

                return connectionData;
            }
        }

        #endregion

        /// <summary>
        /// Binds the phonebook path and prepares the file. The default path is created from a
        /// template or as an empty file when missing. A default entry is chosen, and an empty
        /// phonebook is seeded from the OPCO phonebook, whose entries get OPCO=1. Errors are traced
        /// and construction continues.
        /// </summary>
        private void SetPhoneBook(string phonebook)
        {
            // A null path is traced as the text "null" so it stays visible in the log.
            Tracer lTracer = new Tracer(phonebook == null ? "null" : phonebook);
            try
            {
                // init members
                cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
                // Set before any file work, because GetEntryProfiles and the flag helpers read
                // cPhonebookPath.
                cPhonebookPath = phonebook;

                // update the phonebook
                String phonebookPath = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;

                // A null or empty path skips all setup, including InitConnectionData, leaving the
                // statistics baseline at its initial zeros.
                if (!String.IsNullOrEmpty(cPhonebookPath))
                {
                    //Create new phonebook if does not exist
                    if (!File.Exists(cPhonebookPath))
                    {
                        // Only the default phonebook path is created automatically. A missing file
                        // at any other path is left missing.
                        if (cPhonebookPath == phonebookPath)
                        {
                            // The template is a file with the same name as the phonebook inside
                            // TemplatesDirectory.
                            String source = EnvironmentData.GetInstance().FileSystem.TemplatesDirectory;
                            if (!source.EndsWith(@"\")) source += @"\";
                            // Takes the file name after the last backslash. For example, a
                            // phonebook at "...\UserData\mb.pbk" looks for "<templates>\mb.pbk".
                            source += phonebookPath.Substring(phonebookPath.LastIndexOf(@"\") + 1);

                            if (File.Exists(source))
                            {
                                File.Copy(source, phonebookPath);
                            }
                            else
                            {
                                // File.Create returns an open stream, and disposing it at once
                                // releases the file for the RAS calls that follow.
                                File.Create(cPhonebookPath).Dispose();
                            }
                        }
                    }

                    // get Default phonebook entry name
                    GetEntryProfiles(cPhonebookPath);

                    // Copy entries from Opco phonebook file
                    if (GetEntryProfiles(cPhonebookPath).Count == 0)
                    {
                        // check for OPCO entries
                        String opcoPath = EnvironmentData.GetInstance().FileSystem.SetupDirectory;
                        // The OPCO phonebook path is <setup>\Opco\<PLMN> <Country>\<PLMN>.pbk. For
                        // example, PLMN P and country C give "<setup>\Opco\P C\P.pbk".
                        if (!opcoPath.EndsWith(@"\")) opcoPath += @"\";
                        opcoPath = opcoPath + @"Opco\" + OpcoSettings.Profile.OpcoData.PLMN;
                        opcoPath = opcoPath + " " + OpcoSettings.Profile.OpcoData.Country + @"\";
                        opcoPath = opcoPath + OpcoSettings.Profile.OpcoData.PLMN + ".pbk";

                        // Checks the default phonebook path, not cPhonebookPath, so a custom
                        // phonebook with no entries still leads to the default file being seeded.
                        List<string> entries = GetEntryNames(phonebookPath);
                        if (entries.Count == 0)
                        {
                            if (File.Exists(opcoPath))
                            {
                                // Overwrites the empty default phonebook with the OPCO file and
                                // switches this instance to the default path.
                                File.Copy(opcoPath, phonebookPath, true);
                                // From here on, the flag writes below go to the default phonebook.
                                cPhonebookPath = phonebookPath;
                            }
                        }

                        // Re-enumerated so that entries just copied in are marked too.
                        entries = GetEntryNames(phonebookPath);
                        if (File.Exists(opcoPath) && entries.Count > 0)
                        {
                            UTF8Encoding lUtf8 = new UTF8Encoding();
                            string fileContent = File.ReadAllText(opcoPath, lUtf8);
                            string newProperty;
                            foreach (string entryName in entries)
                            {
                                newProperty = "[" + entryName + "]";
                                // An entry counts as OPCO when its bracketed header text appears
                                // anywhere in the OPCO file.
                                if (fileContent.IndexOf(newProperty) >= 0)
                                {
                                    SetOpcoEntry(entryName, true);
                                }
                            }
                        }

                        // refesh
                        GetEntryProfiles(phonebookPath);
                    }

                    // Init variables for the connection data..
                    InitConnectionData();
                }
            }
            catch (Exception ex)
            {
                // log it!
                lTracer.WriteTraceLine("RasApi.SetPhoneBook " + ex.Message);
            }
            finally
            {
                lTracer.Dispose();
            }
        }

        #region API members

        /// <summary>
        /// Performes the Deinitialize operation of the API.Used to release resources acquired.
        /// </summary>
        public void Deinitialize()
        {
            // Hangs up every RAS connection on the system, not only this instance's, and then
            // disposes, which also flags the notification thread to end.
            Disconnect();
            Dispose();
        }

        #endregion
    }
}
