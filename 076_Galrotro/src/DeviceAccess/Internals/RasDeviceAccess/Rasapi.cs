/*
 * Wraps the Windows RAS phonebook, dialing and dialog APIs, which it reaches through
 * factory-supplied interfaces, for dial-up and VPN entries. Construction runs SetPhoneBook, which
 * may create or copy the phonebook file, pick a default entry and mark entries found in the
 * operator phonebook. Extra per-entry flags (Default, AutoVpn, Locked, Prefix, OPCO) are kept as
 * pipe-separated key=value pairs in the entry's Comment line; they are edited as raw text in the
 * phonebook file rather than through RAS. A static background thread counts RAS connection
 * notifications, and GetVpnConnectionStatus consumes that count to recount VPN connections. The
 * connect and disconnect methods set progress flags that GetConnectionData polling clears, raising
 * the changing events once statistics show the link up or down.
 */
namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Runtime.CompilerServices;
  using System.Security.Permissions;
  using System.Threading;

  using Galrotro.Base.Contracts;
  using Galrotro.Base.Factory;
  using Galrotro.Data;
  using Galrotro.Data.OPCO;
  using Galrotro.DataAccessor;
  using Galrotro.DeviceAccess.Contracts;

  using Galrotro.LogEngine;
  using System.IO;
  using System.Text;
  using System.Diagnostics;

  /// <summary>
  /// Provides all methods needed to establish connections with Ras API for MISALIA.
  /// </summary>
  internal partial class Rasapi : IL1DialUpHandler, IL1MicrosoftVpnHandler, IDisposable
  {
    #region Constants
    /// <summary>
    /// RasApi invalid handle value
    /// </summary>
    private const int INVALID_HANDLE_VALUE = -1;
    #endregion
    #region Events
    /// <summary>
    /// Raised when connection is changing to connect
    /// </summary>
    private EventHandler cConnectionChangingToConnectEvent;

    /// <summary>
    /// Raised when connection is changing to disconnect
    /// </summary>
    private EventHandler cConnectionChangingToDisconnectEvent;

    /// <summary>
    /// Raised when connection was connected/disconnected
    /// </summary>
    private EventHandler cConnectionFinishedEvent;

    /// <summary>
    /// Event raised when the default connection changes.
    /// </summary>
    private EventHandler cDefaultChangedEvent;
    #endregion
    #region Events
    /// <summary>
    /// Event that is raised when the default connection changes.
    /// </summary>
    private event EventHandler DefaultChanged
    {
      // Synchronized on an instance accessor locks this object, so subscribe and unsubscribe calls
      // on one instance are serialized; the code that raises the events reads the backing fields
      // without taking that lock.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { cDefaultChangedEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { cDefaultChangedEvent -= value; }
    }
    /// <summary>
    /// Raised when connection is changing to connect
    /// </summary>
    public event EventHandler ConnectionChangingToConnect
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { cConnectionChangingToConnectEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { cConnectionChangingToConnectEvent -= value; }
    }

    /// <summary>
    /// Raised when connection is changing to disconnect
    /// </summary>
    public event EventHandler ConnectionChangingToDisconnect
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { cConnectionChangingToDisconnectEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { cConnectionChangingToDisconnectEvent -= value; }
    }

    /// <summary>
    /// Raised when connection was connected/disconnected
    /// </summary>
    public event EventHandler ConnectionFinished
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { cConnectionFinishedEvent += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { cConnectionFinishedEvent -= value; }
    }
    #endregion

    #region Singleton implementation

    /// <summary>
    /// Hide default constructor
    /// </summary>
    private Rasapi(string phonebook)
    {
      //
      // Get RAS Interfaces
      //
      this.rasapi32Dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
      // Both RAS interfaces are fetched before SetPhoneBook runs, because SetPhoneBook already
      // enumerates entries and reads their properties through rasapi32Dll and may open nothing
      // else.
      this.rasdlgDll = BaseFactory.GetInstanceOf<IWin32RasdlgDll>();

      //
      // Verify that phonebook exists, if doesn't create a new phonebook
      //
      this.SetPhoneBook(phonebook);
    }

    /// <summary>
    /// Hide default constructor
    /// </summary>
    private Rasapi()
      : this(EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename)
    {
    }
    #endregion

    /// <summary>
    /// Creates an instance.
    /// </summary>
    internal static IL1DialUpHandler GetDialUpHandler()
    {
      // The parameterless constructor binds the instance to the mobile broadband phonebook file,
      // so this handler goes through the full file setup in SetPhoneBook.
      return new Rasapi();
    }

    /// <summary>
    /// Creates an instance.
    /// </summary>
    internal static IL1MicrosoftVpnHandler GetMicrosoftVpnHandler()
    {
      // Passing null leaves cPhonebookPath null. SetPhoneBook then skips all file setup, every RAS
      // call and dialog gets a null path, and the Comment-based helpers do nothing and return
      // empty values.
      return new Rasapi(null);
    }

    /// <summary>
    /// The connection thread used for listening RasEvents.
    /// </summary>
    private static Thread cThread;

    /// <summary>
    /// The synchroniser for thread creation
    /// </summary>
    private static AutoResetEvent cThreadSync;

    /// <summary>
    /// Number of RAS events.
    /// </summary>
    private static int cRasEvents;

    /// <summary>
    /// Number of active VPN connections.
    /// </summary>
    private static int cActiveConnections;

    /// <summary>
    /// Ask the read thread to exit
    /// </summary>
    private static bool cEndThread;

    /// <summary>
    /// Flag that show if progress bar will be closed at the end of the connection.
    /// </summary>
    private bool closeProgressbarOnConnect;

    /// <summary>
    /// Flag that show if progress bar will be closed at the end of the connection.
    /// </summary>
    private bool closeProgressbarOnDisconnect;

    /// <summary>
    /// Member is disposed
    /// </summary>
    private bool cIsDisposed;

    /// <summary>
    /// Number of connections.
    /// </summary>
    private int cNrConnections;

    /// <summary>
    /// Connection Handle
    /// </summary>
    private IntPtr cConnectionHandle;

    /// <summary>
    /// Phonebook path (now with the new default if user VERSION is not valid)
    /// </summary>
    private string cPhonebookPath;

    /// <summary>
    /// RAS entry name.
    /// </summary>
    private string cEntryName;

    /// <summary>
    /// Object for lock operations.
    /// </summary>
    private static object cThreadLock = new object();

    /// <summary>
    /// Interface in charge of all ras calls.
    /// </summary>
    private readonly IWin32Rasapi32Dll rasapi32Dll;

    /// <summary>
    /// Interface in charge of all ras dialog calls.
    /// </summary>
    private readonly IWin32RasdlgDll rasdlgDll;

    /// <summary>
    /// Total uploaded Bytes
    /// </summary>
    private int upLink = 0;

    /// <summary>
    /// Total downloaded Bytes
    /// </summary>
    private int downLink = 0;

    /// <summary>
    /// Connection Duration
    /// </summary>
    private int durationTime = 0;
    
    /// <summary>
    /// Enumerates all active RAS connections
    /// </summary>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private static List<RasConnection> EnumConnections()
    {
      // Builds a new list on each call and drops connections whose handle is IntPtr.Zero. An
      // exception is traced and the entries collected before it are returned, so callers never see
      // an exception from here.
      List<RasConnection> list = new List<RasConnection>();
      try
      {
        IEnumerable<RasConnection> connections = GetConnections();
        foreach (RasConnection conn in connections)
        {
          if (conn.Handle != IntPtr.Zero)
          {
            list.Add(conn);
          }
        }
      }
      catch (Exception e)
      {
        Tracer dd = new Tracer();
        dd.WriteTraceLine("RasApi.EnumConnections " + e.Message);
        dd.Dispose();
      }
      return list;
    }

    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private static IEnumerable<RasConnection> GetConnections()
    {
      // Being static, the method takes its own rasapi32Dll from the factory instead of the
      // instance field. A failed enumeration gives an empty list; an exception is traced and the
      // list built so far is returned.
      List<RasConnection> list = new List<RasConnection>();
      try
      {
        IWin32Rasapi32Dll rasapi32Dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();

        List<IWin32Rasconn> cons = new List<IWin32Rasconn>();
        bool result = rasapi32Dll.CliRasEnumConnections(cons);
        if (result)
        {
          foreach (IWin32Rasconn con in cons)
          {
            list.Add(new RasConnection(con));
          }
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RasApi.GetConnections " + ex.Message);
        trace.Dispose();
      }
      return list;
    }

    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private static RasConnection GetConnection(string rasEntryName)
    {
      // The fallback result has a zero handle, which callers test to mean "not connected". The
      // first connection whose EntryName equals rasEntryName exactly (case-sensitive) is returned.
      RasConnection con = new RasConnection();
      con.Handle = IntPtr.Zero;
      try
      {
        IEnumerable<RasConnection> cons = GetConnections();
        foreach (RasConnection conn in cons)
        {
          if (conn.EntryName == rasEntryName)
          {
            con = conn;
            break;
          }
        }
      }
      catch (Exception)
      {
        con.Handle = IntPtr.Zero;
      }
      return con;
    }

    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private static List<IL1RasCountry> GetCountriesInfo()
    {
      // Each RAS country record becomes a RasCountry whose id and code are the numbers' ToString
      // text. CreateEntry and EditEntry compare that id text with their countryId argument and
      // parse Code back with Convert.ToInt32.
      List<IL1RasCountry> list = new List<IL1RasCountry>();
      try
      {
        List<IWin32Rasctryinfo> ctries = new List<IWin32Rasctryinfo>();
        IWin32Rasapi32Dll rasapi = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
        bool result = rasapi.CliRasGetCountryInfo(ctries);
        if (result == false)
        {
          return list;
        }

        foreach (IWin32Rasctryinfo ctry in ctries)
        {
          RasCountry c = new RasCountry(ctry.CountryId.ToString(), ctry.CountryCode.ToString(), ctry.CountryName);
          list.Add(c);
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RasApi.GetCountriesInfo " + ex.Message);
        trace.Dispose();
      }
      return list;
    }

    private static RasEntry GetEntryProperty(string phonebookPath, string entryName, ref bool isCorrect)
    {
      // On failure isCorrect is false and an empty RasEntry is returned, so callers must test
      // isCorrect rather than the entry. A stored number of "0" comes back as empty, which undoes
      // the "0" that CreateEntry and EditEntry write when no number is given.
      RasEntry entry = new RasEntry();
      try
      {
        IWin32Rasapi32Dll rasapi32Dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();
        IWin32Rasentry win32Entry = null;
        isCorrect = rasapi32Dll.CliRasGetEntryProperties(phonebookPath, entryName, out win32Entry);
        if (isCorrect == false)
        {
          return entry;
        }
        entry = new RasEntry(win32Entry);
        if (entry.LocalPhoneNumber == "0")
        {
          entry.LocalPhoneNumber = string.Empty;
        }
      }
      catch (Exception ex)
      {
        isCorrect = false;
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.GetEntryProperty: " + ex.Message);
        trace.Dispose();
      }
      return entry;
    }

    /// <summary>
    /// Gets all VPN entries in the Ras phonebook.
    /// </summary>
    public ReadOnlyCollection<string> PhonebookVpnEntries
    {
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      get
      {
        // Lists every entry in cPhonebookPath and keeps those IsVpnEntry accepts, tracing each
        // kept name. Unlike GetEntryNames, a failed enumeration throws instead of returning an
        // empty collection, and DialVpnEntry lets that exception propagate.
        Tracer trace = new Tracer();
        try
        {
          List<string> list = new List<string>();
          bool result = rasapi32Dll.CliRasEnumEntries(cPhonebookPath, list);
          if (result == false)
          {
            string message = "PhonebookVpnEtries: RAS error";
            throw new QualaliaException(message, MessageID.ERROR_RAS_ERROR);
          }
          List<string> listVpn = new List<string>();
          foreach (string s in list)
          {
            if (IsVpnEntry(s))
            {
              listVpn.Add(s);
              trace.WriteTraceLine("PhonebookVpnEntry: " + s);
            }
          }
          ReadOnlyCollection<string> collection = new ReadOnlyCollection<string>(listVpn);
          return collection;
        }
        finally
        {
          trace.Dispose();
        }
      }
    }

    /// <summary>
    /// Waits for Ras notification and registers active connections.
    /// </summary>
    private static void WaitForRasNotificationThread()
    {
      // Runs on the single static thread that DialVpnEntry starts. It creates a kernel event,
      // registers it for notifications on all RAS connections, signals cThreadSync so the starter
      // stops waiting, and then counts each wake-up in cRasEvents. If registration fails it
      // returns without signalling, so DialVpnEntry's two-second wait times out.
      Tracer trace = new Tracer();
      try
      {
        IWin32Kernel32Dll kernel32Dll = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();
        IWin32Rasapi32Dll rasapi32Dll = BaseFactory.GetInstanceOf<IWin32Rasapi32Dll>();

        IntPtr handle;
        kernel32Dll.CliCreateEvent(false, false, null, out handle);

        // The handle comes from the CliCreateEvent out parameter; the same handle is both
        // registered here and waited on in the loop.
        bool result = rasapi32Dll.CliRasConnectionNotification(handle, Win32Rascn.CONNECT_ALL);
        if (result == false)
        {
          return;
        }
        cThreadSync.Set();
        while (true)
        {
          // Wait for event
          kernel32Dll.CliWaitForSingleObject(handle);
          // cEndThread is checked only after a wake-up, so after Dispose sets it the thread leaves
          // on the next RAS notification. Because it is a background thread, it does not keep the
          // process alive meanwhile.
          if (cEndThread)
          {
            trace.WriteTraceLine("is disposing");
            break;
          }
          // assuming that the order activeConnections is incremented first
          // and numRasEvents 2nd is not really important once EnumConnections
          // will later really check for number of connections.
          Interlocked.Increment(ref cRasEvents);
          trace.WriteTraceLine("(dis)connect (" + cRasEvents.ToString() + ")");
        }
      }
      finally
      {
        trace.Dispose();
      }
    }
    #region phone book

    /// <summary>
    /// Dial a phonebookentry using the RAS API / DIALOG BOX
    /// </summary>
    /// <param name="rasEntryName">The phonebook entry</param>
    /// <returns>true if dial box was created</returns>
    private bool RasDlg(string rasEntryName)
    {
      // Every value the finally block restores is initialised before the try, so an early failure
      // restores only what was changed. isCorrect gates the property restore, so an unreadable
      // entry is never overwritten with an empty RasEntry; oldAuth and comment each gate their own
      // restore.
      bool res = false;
      bool isCorrect = false;
      string oldPhoneNumber = string.Empty;
      string comment = string.Empty;
      RasEntry entry = new RasEntry();
      Win32Raseo oldOptions = Win32Raseo.FromAreaCode | Win32Raseo.FromCountryCode | Win32Raseo.FromPhoneNumber;
      string oldAuth = string.Empty;
      // Value written into the entry's AuthRestrictions line for OPCO entries while the dial
      // dialog is open; the earlier value is written back in finally.
      string intAuth = "264";
      Tracer trace = new Tracer();
      try
      {
        try
        {
          if (this.cPhonebookPath == null)
          {
            trace.WriteTraceLine("RasDialDlg(null, " + rasEntryName + ")");
          }
          else
          {
            trace.WriteTraceLine("RasDialDlg(" + this.cPhonebookPath + ", " + rasEntryName + ")");
          }
          if (this.IsOpcoEntry(rasEntryName))
          {
            // GetAuthRestrictions returns empty when the section has no AuthRestrictions line; in
            // that case SetItemValue changes nothing and finally skips the restore.
            oldAuth = this.GetAuthRestrictions(rasEntryName);
            this.SetAuthRestrictions(rasEntryName, intAuth);
          }
          entry = GetEntryProperty(this.cPhonebookPath, rasEntryName, ref isCorrect);
          if (isCorrect == false)
          {
            trace.WriteTraceLine("RASAPI.RasDlg entry " + rasEntryName + " could not be read.");
            return res;
          }
          oldPhoneNumber = entry.LocalPhoneNumber;
          // The stored prefix is prepended only for this dial. For example, prefix "0" and stored
          // number "+4930" give "0+4930", and the next line turns it into "0004930".
          entry.LocalPhoneNumber = this.GetPrefix(rasEntryName) + oldPhoneNumber;
          entry.LocalPhoneNumber = entry.LocalPhoneNumber.Replace("+", "00");
          // The Comment line holding the extended properties is captured so finally can write it
          // back after the entry is restored.
          comment = this.GetComment(rasEntryName);
          oldOptions = entry.Options;
          // UseCountryAndAreaCodes is OR-ed in only for the dial; oldOptions keeps the stored
          // flags for the restore.
          entry.Options |= Win32Raseo.UseCountryAndAreaCodes;
          this.SetEntryProperties(rasEntryName, entry);
          // Blocks until the user closes the dial dialog, which reads the rewritten entry just
          // saved. Only NoError counts as success; any other result leaves res false.
          Win32RasDialogResult err = this.rasdlgDll.CliRasDialDlg(this.cPhonebookPath, rasEntryName, IntPtr.Zero);
          if (err == Win32RasDialogResult.NoError)
          {
            res = true;
            trace.WriteTraceLine("RASAPI.RasDlg entry " + rasEntryName + " successfully connected.");
          }
        }
        catch (Exception ex)
        {
          trace.WriteTraceLine("RASAPI.RasDlg: " + ex.Message);
        }
      }
      finally
      {
        // Puts back the stored phone number and options that were captured before the rewrite.
        // They reach the phonebook only when the entry was read successfully.
        entry.LocalPhoneNumber = oldPhoneNumber;
        entry.Options = oldOptions;
        if (!string.IsNullOrEmpty(comment))
        {
          this.SetComment(rasEntryName, comment);
        }
        if (isCorrect)
        {
          this.SetEntryProperties(rasEntryName, entry);
        }
        if (!string.IsNullOrEmpty(oldAuth))
        {
          this.SetAuthRestrictions(rasEntryName, oldAuth);
        }
        trace.Dispose();
      }

      return res;
    }

    /// <summary>
    /// Sets Extended entry property
    /// </summary>
    /// <param name="rasEntryName">Ras entry name.</param>
    /// <param name="property">Name of the property</param> 
    /// <param name="value">Value to set</param> 
    /// <returns>True if setting succeded</returns>
    private bool SetExtentedEntryProperty(string rasEntryName, string property, string value)
    {
      // Rewrites one key in the entry's Comment, which holds pipe-separated key=value pairs. An
      // empty comment becomes "Default=1". A comment without the key gets "|key=value" appended,
      // for example "Prefix=0" becomes "Prefix=0|AutoVpn=1". A comment with the key has that
      // segment replaced. Nothing happens when no phonebook path is set.
      bool res = false;
      UTF8Encoding enc = new UTF8Encoding();
      try
      {
        if (!string.IsNullOrEmpty(cPhonebookPath))
        {
          string sComment = string.Empty;
          string newComment = string.Empty;
          sComment = this.GetComment(rasEntryName);
          string set = property + "=" + value;
          if (string.IsNullOrEmpty(sComment))
          {
            newComment = set;
          }
          else
          {
            // This test searches the whole comment text for "property=", while the replacement
            // loop below matches only at the start of a segment.
            if (sComment.IndexOf(property + "=") < 0)
            {
              newComment = sComment + "|" + set;
            }
            else
            {
              // Rebuilds the comment segment by segment. For example, "Prefix=0|Default=1" with
              // Default=0 gives "|Prefix=0" at i=0, which the leading-character cut turns into
              // "Prefix=0", and then "Prefix=0|Default=0".
              string[] values = sComment.Split('|');
              for (int i = 0; i < values.Length; i++)
              {
                if (values[i].StartsWith(property + "="))
                {
                  newComment = newComment + "|" + set;
                }
                else
                {
                  newComment = newComment + "|" + values[i];
                }
                //
                // Remove first character
                //
                if (i == 0)
                {
                  newComment = newComment.Substring(1);
                }
              }
            }
          }

          if (!string.IsNullOrEmpty(newComment))
          {
            this.SetComment(rasEntryName, newComment);
          }
          // res is true whenever a phonebook path is set and nothing threw, even if SetItemValue
          // found no Comment line and left the file unchanged.
          res = true;
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.SetExtendedEntryProperty: " + ex.Message);
        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Sets Extended entry property
    /// </summary>
    /// <param name="rasEntryName">Ras entry name.</param>
    /// <param name="property">Name of the property</param> 
    /// <returns>Property value</returns>
    private string GetExtentedEntryPropertyValue(string rasEntryName, string property)
    {
      // Returns the text after the first "=" of the first segment that starts with "property=".
      // For example, "Prefix=0|Default=1" with Default gives "1". The result is empty when no path
      // is set, the comment is empty, or the key is absent; exceptions are logged as errors.
      string propValue = string.Empty;
      try
      {
        if (!string.IsNullOrEmpty(this.cPhonebookPath))
        {
          string sComment = this.GetComment(rasEntryName);
          string sProp = property + "=";
          if (string.IsNullOrEmpty(sComment))
          {
            return string.Empty;
          }
          else
          {
            if (sComment.IndexOf(sProp) < 0)
            {
              return string.Empty;
            }
            else
            {
              string[] values = sComment.Split('|');
              for (int i = 0; i < values.Length; i++)
              {
                if (values[i].StartsWith(property + "="))
                {
                  return values[i].Substring(values[i].IndexOf("=") + 1);
                }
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
      return propValue;
    }

    /// <summary>
    /// Removes every RAS device whose Name equals the Name of a device in the profile's Wans list
    /// (exact, case-sensitive) and keeps the order of the rest. RasDevices therefore never returns
    /// a device that the profile already lists.
    /// </summary>
    private List<WanDevice> VerifyFixedLineDevices(List<WanDevice> rasdevices)
    {
      MobileConnectProfile profile = MisaliaSettings.Profile;
      List<WanDevice> res = new List<WanDevice>();
      foreach (WanDevice device in rasdevices)
      {
        bool found = false;
        foreach (WanDevice fixedlineDevice in profile.Wans)
        {
          if (device.Name == fixedlineDevice.Name)
          {
            found = true;
            break;
          }
        }
        if (found == false)
        {
          res.Add(device);
        }
      }
      List<WanDevice> rest = new List<WanDevice>(res);
      return rest;
    }

    /// <summary>
    /// Reads one key from an entry's section by scanning the phonebook text. For example, with
    /// "[A]\r\nComment=x\r\n[B]" the section starts at 0, the next "[" gives a boundary of 16,
    /// "Comment=" is found at 5, and the value runs from 13 to the CRLF at 14, giving "x".
    /// </summary>
    private string GetItemValue(string rasEntryName, string key)
    {
      UTF8Encoding enc = new UTF8Encoding();
      string result = string.Empty;
      try
      {
        if (!string.IsNullOrEmpty(this.cPhonebookPath))
        {
          string sPhoneBook = File.ReadAllText(this.cPhonebookPath, enc);
          int iResStart = sPhoneBook.IndexOf("[" + rasEntryName + "]");
          if (iResStart >= 0)
          {
            // calculate first \r\n
            int iEndStampBlanck = sPhoneBook.Substring(iResStart + 1).IndexOf("[");
            // When no later "[" follows, the boundary falls back to the last CRLF in the rest of
            // the file, so the last section ends at that line break.
            if (iEndStampBlanck <= 0)
            {
              iEndStampBlanck = sPhoneBook.Substring(iResStart + 1).LastIndexOf("\r\n") + iResStart + 1;
            }
            else
            {
              iEndStampBlanck += iResStart + 1;
            }

            int posKey = sPhoneBook.Substring(iResStart).IndexOf(key + "=");
            // posKey is measured from the section start and is not limited to this section. The
            // boundary test below rejects a match whose line ends beyond the next section header.
            if (posKey > 0)
            {
              int iEntryStart2 = iResStart + posKey + key.Length + 1;
              int iEntryEnd2 = sPhoneBook.Substring(iEntryStart2).IndexOf("\r\n") + iEntryStart2;
              if (iEntryEnd2 <= iEndStampBlanck)
              {
                result = sPhoneBook.Substring(iEntryStart2, iEntryEnd2 - iEntryStart2);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.GetItemValue: " + "Key=" + key + "Exception=" + ex.Message);
        trace.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Splices a new value into an existing key line, keeping everything from the line's CRLF
    /// onwards, and rewrites the whole file as UTF-8. It only replaces the value of a key line that
    /// already exists and never adds one, so a section without "key=" is left unchanged.
    /// </summary>
    private void SetItemValue(string rasEntryName, string key, string value)
    {
      UTF8Encoding enc = new UTF8Encoding();
      try
      {
        if (!string.IsNullOrEmpty(this.cPhonebookPath))
        {
          string sPhoneBook = File.ReadAllText(this.cPhonebookPath, enc);
          int iResStart = sPhoneBook.IndexOf("[" + rasEntryName + "]");
          if (iResStart >= 0)
          {
            int posKey = sPhoneBook.Substring(iResStart).IndexOf(key + "=");
            // calculate first \r\n
            int iEndStampBlanck = sPhoneBook.Substring(iResStart + 1).IndexOf("[");
            if (iEndStampBlanck <= 0)
            {
              iEndStampBlanck = sPhoneBook.Substring(iResStart + 1).LastIndexOf("\r\n") + iResStart + 1;
            }
            else
            {
              iEndStampBlanck += iResStart + 1;
            }

            if (posKey > 0)
            {
              int iEntryStart2 = iResStart + posKey + key.Length + 1;
              int iEntryEnd2 = sPhoneBook.Substring(iEntryStart2).IndexOf("\r\n") + iEntryStart2;
              if (iEntryEnd2 <= iEndStampBlanck)
              {
                // The text between "key=" and the line's CRLF is replaced by value, and the full
                // file is written back. new UTF8Encoding() writes no byte-order mark.
                sPhoneBook = sPhoneBook.Substring(0, iEntryStart2) + value + sPhoneBook.Substring(iEntryEnd2);
                File.WriteAllText(this.cPhonebookPath, sPhoneBook, enc);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.SetItemValue: " + "Key=" + key + "Exception=" + ex.Message);
        trace.Dispose();
      }
    }

    private void SetComment(string rasEntryName, string comment)
    {
      // The Comment line is the store for all extended properties; SetEntryProperties preserves it
      // across RAS writes.
      this.SetItemValue(rasEntryName, "Comment", comment);
    }

    private string GetComment(string rasEntryName)
    {
      return this.GetItemValue(rasEntryName, "Comment");
    }

    private void SetAuthRestrictions(string rasEntryName, string authRestrictions)
    {
      // AuthRestrictions is edited as raw text in the phonebook file and does not go through the
      // RAS entry API.
      this.SetItemValue(rasEntryName, "AuthRestrictions", authRestrictions);
    }

    private string GetAuthRestrictions(string rasEntryName)
    {
      return this.GetItemValue(rasEntryName, "AuthRestrictions");
    }
    #endregion
    #region private Methods

    /// <summary>
    /// Creates an entry.
    /// </summary>
    public bool CreateEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool showDlg)
    {
      // The entry is created only when validation returns ERROR_SUCCESS, and the method returns
      // false otherwise without tracing. A non-numeric countryId makes Convert.ToInt32 throw; the
      // catch turns that into false.
      bool res = true;
      Tracer trace = new Tracer();
      Win32ApiResult ret = rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
      if (ret != Win32ApiResult.ERROR_SUCCESS)
      {
        res = false;
        return res;
      }
      try
      {
        RasEntry entry = new RasEntry();
        entry.CountryId = Convert.ToInt32(countryId);
        // CountryCode is filled from the RAS country list by matching id text; without a match it
        // keeps the RasEntry default.
        foreach (IL1RasCountry country in this.RasCountries)
        {
          if (country.Id == countryId)
          {
            entry.CountryCode = Convert.ToInt32(country.Code);
            break;
          }
        }
        entry.LocalPhoneNumber = phoneNumber;
        if (string.IsNullOrEmpty(entry.LocalPhoneNumber))
        {
          // An empty number is stored as "0", and GetEntryProperty and GetDialupEntry map it back
          // to empty on read.
          entry.LocalPhoneNumber = "0";
        }
        entry.AreaCode = phoneAreaCode;
        // The RAS device type comes from the current device list: GSM devices become Modem,
        // BroadbandNetwork devices become Wan, and any other type becomes Unknown. A name not in
        // the list leaves DeviceType at its default, but DeviceName is still set.
        IList<WanDevice> devices = this.RasDevices();
        Win32Rasdt devicetype;
        foreach (WanDevice wandevice in devices)
        {
          if (wandevice.Name == device)
          {
            switch (wandevice.Type)
            {
              case DeviceType.GSM:
                devicetype = Win32Rasdt.Modem;
                break;
              case DeviceType.BroadbandNetwork:
                devicetype = Win32Rasdt.Wan;
                break;
              default:
                devicetype = Win32Rasdt.Unknown;
                break;
            }
            entry.DeviceType = devicetype;
            break;
          }
        }
        entry.DeviceName = device;
        entry.Options = Win32Raseo.FromAreaCode | Win32Raseo.FromCountryCode | Win32Raseo.FromPhoneNumber;
        entry.FramingProtocol = Win32Rasfp.Ppp;
        entry.NetProtocols = Win32Rasnp.Ip;
        entry.Type = Win32Raset.Phone;
        // The entry must exist before SetPrefix, because the prefix is stored in the new entry's
        // Comment line through SetItemValue.
        res = this.SetEntryProperties(rasEntryName, entry);
        if (res == false)
        {
          return res;
        }
        this.SetPrefix(rasEntryName, phonePrefix);
        // With the dialog shown, its result replaces res, so a cancelled dialog reports false even
        // though the entry was already written.
        if (showDlg)
        {
          RasEntryDlg dialogEntry = new RasEntryDlg();
          dialogEntry.Flags = Win32Rasedflag.User;
          Win32RasDialogResult dialogResult = this.rasdlgDll.CliRasEntryDlg(this.PhonebookPath, rasEntryName, dialogEntry);
          res = dialogResult == Win32RasDialogResult.NoError;
        }
      }
      catch (Exception ex)
      {
        res = false;
        trace.WriteTraceLine("RasApi.CreateEntry " + ex.Message);
      }
      finally
      {
        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Gets phonebook Entry.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    public IWin32Rasentry GetEntryEx(string rasEntryName)
    {
      return this.GetEntry(rasEntryName);
    }

    /// <summary>
    /// Gets phonebook Entry.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    private RasEntry GetEntry(string rasEntryName)
    {
      // Reads the entry only when validation returns RASERRORBUFFERINVALID, which this class
      // treats everywhere as "an entry with this name exists" (EditEntry, DeleteEntry and both
      // Connect overloads use the same test). Otherwise, or on failure, an empty RasEntry is
      // returned.
      RasEntry entry = new RasEntry();
      try
      {
        Win32ApiResult ret = this.rasapi32Dll.CliRasValidateEntryName(this.cPhonebookPath, rasEntryName);
        if (ret == Win32ApiResult.RASERRORBUFFERINVALID)
        {
          bool isCorrect = true;
          entry = GetEntryProperty(this.cPhonebookPath, rasEntryName, ref isCorrect);
        }
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.GetEntry: " + ex.Message);
        trace.Dispose();
      }
      return entry;
    }

    /// <summary>
    /// Gets the dial-up entry info.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    public void GetDialupEntry(string rasEntryName)
    {
      try
      {
        // A missing entry yields an empty RasEntry rather than an exception, so DialupEntry still
        // gets the entry name and whatever prefix the Comment holds.
        RasEntry entry = this.GetEntry(rasEntryName);
        this.DialupEntry.EntryName = rasEntryName;
        if (entry.LocalPhoneNumber == "0")
        {
          entry.LocalPhoneNumber = string.Empty;
        }
        this.DialupEntry.Prefix = this.GetPrefix(rasEntryName);
        this.DialupEntry.RasEntry = entry;
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RASAPI.GetDialupEntry: " + ex.Message);
        trace.Dispose();
      }
    }

    /// <summary>
    /// Adds a device fot dial-up network from control panel.
    /// </summary>
    /// <param name="deviceName">Device name.</param>
    public bool AddDeviceForDialUp(string deviceName)
    {
      // Opens the modem control panel and blocks until it closes. deviceName is not passed on, and
      // the result is true whatever the panel did.
      bool res = true;
      Tracer trace = new Tracer();
      try
      {
        AddOrEditRasDevices();
      }
      finally
      {
        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Edits a phonebook entry.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    public bool EditEntry(string rasEntryName, string countryId, string phoneNumber, string phoneAreaCode, string phonePrefix, string device, bool openDlg)
    {
      // The entry must already exist, and that check returns false. Once the entry has been read,
      // res stays true: neither the SetEntryProperties result, a caught exception, nor the dialog
      // result changes it.
      bool res = true;
      bool isCorrect = true;
      Tracer trace = new Tracer();
      Win32ApiResult ret = this.rasapi32Dll.CliRasValidateEntryName(cPhonebookPath, rasEntryName);
      if (ret != Win32ApiResult.RASERRORBUFFERINVALID)
      {
        res = false;
        return res;
      }
      try
      {
        RasEntry entry = GetEntryProperty(cPhonebookPath, rasEntryName, ref isCorrect);
        if (isCorrect == false)
        {
          res = false;
          return res;
        }
        entry.CountryId = Convert.ToInt32(countryId);
        foreach (IL1RasCountry country in this.RasCountries)
        {
          if (country.Id == countryId)
          {
            entry.CountryCode = Convert.ToInt32(country.Code);
            break;
          }
        }
        entry.LocalPhoneNumber = phoneNumber;
        if (string.IsNullOrEmpty(entry.LocalPhoneNumber))
        {
          entry.LocalPhoneNumber = "0";
        }
        entry.AreaCode = phoneAreaCode;
        entry.DeviceName = device;
        this.SetEntryProperties(rasEntryName, entry);
        this.SetPrefix(rasEntryName, phonePrefix);
        if (openDlg)
        {
          RasEntryDlg dialogEntry = new RasEntryDlg();
          dialogEntry.Entry = rasEntryName;
          dialogEntry.Flags = Win32Rasedflag.User;
          trace.WriteTraceLine("RasApi.RasEntryDlg started.");
          this.rasdlgDll.CliRasEntryDlg(this.PhonebookPath, rasEntryName, dialogEntry);
        }
      }
      catch (Exception ex)
      {
        trace.WriteTraceLine("RasApi.EditEntry " + ex.Message);
      }
      finally
      {
        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Sets properties.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    /// <param name="rasEntry">Entry properties.</param>
    private bool SetEntryProperties(string rasEntryName, IWin32Rasentry rasEntry)
    {
      // The Comment value is read before and written again after the RAS write, so the Comment
      // line in the file afterwards holds the extended properties as they were before the call.
      bool res = true;
      Tracer trace = new Tracer();
      try
      {
        //Restoring internal set parameters
        string comment = this.GetComment(rasEntryName);
        res = this.rasapi32Dll.CliRasSetEntryProperties(this.PhonebookPath, rasEntryName, rasEntry);
        this.SetComment(rasEntryName, comment);
      }
      catch (Exception ex)
      {
        trace.WriteTraceLine("RasApi.SetEntryProperties " + ex.Message);
      }
      finally
      {
        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Gets names of entries in phonebook path.
    /// </summary>
    /// <param name="phonebookPath">Phone book path.</param>
    public IList<string> GetEntryNames(string phonebookPath)
    {
      // Failures are traced and give an empty or partial list rather than an exception; callers
      // such as SetPhoneBook use Count == 0 to detect an empty phonebook.
      List<string> list = new List<string>();
      try
      {
        this.rasapi32Dll.CliRasEnumEntries(phonebookPath, list);
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RasApi.GetEntryNames " + ex.Message);
        trace.Dispose();
      }
      return list;
    }

    /// <summary>
    /// Gets Profiles of phonebook entries.
    /// </summary>
    /// <param name="phonebookPath">Phone book path.</param>
    public IList<IL1RasEntryProfile> GetEntryProfiles(string phonebookPath)
    {
      // Builds one profile per readable entry in the given phonebook. The entry marked Default is
      // returned first and the others follow sorted by name. As side effects, an entry whose
      // device is missing from the current device list is rebound to the first GSM device,
      // cEntryName becomes the default entry, and when no entry is marked Default the first sorted
      // one is marked.
      bool isCorrect = true;
      List<IL1RasEntryProfile> rasProfiles = new List<IL1RasEntryProfile>();
      IL1RasEntryProfile defaultEntryProfile = new RasEntryProfile();
      IList<string> names = this.GetEntryNames(phonebookPath);
      foreach (string s in names)
      {
        // isCorrect is shared across iterations but reassigned by each GetEntryProperty call, so
        // an unreadable entry is skipped on its own.
        RasEntry entry = GetEntryProperty(phonebookPath, s, ref isCorrect);
        if (isCorrect)
        {
          bool isDefault = this.IsDefaultEntry(s);
          RasEntryProfile profile = new RasEntryProfile();
          profile.EntryName = s;
          string deviceName = string.Empty;
          foreach (string device in this.RasDeviceNames)
          {
            if (device == entry.DeviceName)
            {
              deviceName = device;
              break;
            }
          }
          //BroadBandFix
          if (string.IsNullOrEmpty(deviceName) && this.RasDeviceNames.Count > 0)
          {
            //Force All Entries to set one first D: Modem
            for (int count = 0; count < this.RasDevices().Count; count++)
            {
              // When the entry's device is no longer present and at least one device exists, the
              // first GSM device is written into the entry; if no GSM device exists, DeviceName
              // stays empty and the entry is left unchanged.
              if (this.RasDevices()[count].Type == DeviceType.GSM)
              {
                deviceName = this.RasDevices()[count].Name;
                entry.DeviceName = deviceName;
                this.SetEntryProperties(s, entry);
                break;
              }
            }
          }

          profile.DeviceName = deviceName;

          profile.AutoVpn = this.IsAutoVpnEntry(s);
          profile.DefaultEntry = isDefault;
          profile.LockedEntry = this.IsLockedEntry(s);
          profile.EntryPrefix = this.GetPrefix(s);
          // Only one entry is treated as the default; if several carry Default=1, the last one
          // read wins and the earlier ones are dropped from the returned list.
          if (isDefault)
          {
            defaultEntryProfile = profile;
            this.cEntryName = s;
          }
          else
          {
            rasProfiles.Add(profile);
          }
        }
      }


      // String.CompareTo uses culture-sensitive comparison of the current culture, so the order
      // can differ from a plain ordinal sort.
      rasProfiles.Sort(delegate(IL1RasEntryProfile ep1, IL1RasEntryProfile ep2)
      {
        return ep1.EntryName.CompareTo(ep2.EntryName);
      }
      );

      if (!string.IsNullOrEmpty(defaultEntryProfile.EntryName))
      {
        rasProfiles.Insert(0, defaultEntryProfile);
      }
      else
      {
        // When no entry is default, the first entry in sorted order is marked default, which also
        // sets cEntryName and raises DefaultChanged; the list returned this time is not reordered.
        if (rasProfiles.Count > 0)
        {
          IL1RasEntryProfile profile = rasProfiles[0];
          this.SetDefaultEntry(profile.EntryName, true);
        }
      }
      return rasProfiles;
    }

    /// <summary>
    /// Checks if the entry is connected with the specific phoneNumber.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>True if entry is connected.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public bool IsConnectedEntry(string rasEntryName)
    {
      // An empty or null name checks the first active connection instead. A match on the exact
      // entry name also records that name in cEntryName.
      List<RasConnection> connList = new List<RasConnection>();
      bool connected = false;
      if (string.IsNullOrEmpty(rasEntryName))
      {
        return IsConnectedEntry();
      }

      try
      {
        connList = EnumConnections();
        foreach (RasConnection con in connList)
        {
          if (con.EntryName == rasEntryName)
          {
            connected = true;
            this.cEntryName = rasEntryName;
            break;
          }
        }
      }
      catch (Exception)
      {
        connected = false;
      }
      return connected;
    }

    /// <summary>
    /// Checks if the first active connection uses an entry with a device.
    /// </summary>
    /// <returns>True if an entry is connected.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public bool IsConnectedEntry()
    {
      // Looks only at the first connection in enumeration order. It counts as connected only when
      // that entry can be read from this instance's phonebook with a non-empty DeviceName; a
      // connection from another phonebook gives an empty entry and false.
      List<RasConnection> connList = new List<RasConnection>();
      bool connected = false;
      try
      {
        connList = EnumConnections();
        if (connList.Count > 0)
        {
          IWin32Rasentry entry = this.GetEntry(connList[0].EntryName);
          if (!string.IsNullOrEmpty(entry.DeviceName))
          {
            this.cEntryName = connList[0].EntryName;
            connected = true;
          }
        }
      }
      catch (Exception)
      {
        connected = false;
      }
      return connected;
    }
    #endregion
    #region Public properties

    /// <summary>
    /// Gets Phonebook path.
    /// </summary>
    private string PhonebookPath
    {
      get
      {
        return this.cPhonebookPath;
      }
      set
      {
        this.cPhonebookPath = value;
      }
    }

    /// <summary>
    /// Gets the names of the RAS devices.
    /// </summary>
    public ReadOnlyCollection<string> RasDeviceNames
    {
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      get
      {
        // Returns null, not an empty collection, when the device lookup throws; GetEntryProfiles
        // reads Count on this result.
        ReadOnlyCollection<string> collection = null;
        try
        {
          IList<WanDevice> devices = this.RasDevices();
          List<string> names = new List<string>();
          foreach (WanDevice device in devices)
          {
            names.Add(device.Name);
          }
          collection = new ReadOnlyCollection<string>(names);
        }
        catch (Exception ex)
        {
          Tracer trace = new Tracer();
          trace.WriteTraceLine("RasApi.RasDeviceNames " + ex.Message);
          trace.Dispose();
        }
        return collection;
      }
    }

    /// <summary>
    /// Gets the RAS entry of the current dial-up entry.
    /// </summary>
    public IWin32Rasentry RasEntry
    {
      get
      {
        // Returns whatever GetDialupEntry last stored for the current dial-up entry.
        return this.DialupEntry.RasEntry;
      }
    }

    /// <summary>
    /// Gets the modem and WAN devices usable by RAS, without the fixed line devices.
    /// </summary>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    internal IList<WanDevice> RasDevices()
    {
      // Maps Wan devices to BroadbandNetwork and Modem devices to GSM, skips every other RAS
      // device type, and then removes the profile's fixed-line devices. Each call assigns fresh
      // Guid ids, so ids from two calls never match; compare devices by Name.
      List<WanDevice> allDevices = new List<WanDevice>();
      List<WanDevice> devices = new List<WanDevice>();
      try
      {
        List<IWin32Rasdevinfo> devInfos = new List<IWin32Rasdevinfo>();
        bool result = this.rasapi32Dll.CliRasEnumDevices(devInfos);
        if (result == false)
        {
          return devices;
        }
        foreach (IWin32Rasdevinfo devInfo in devInfos)
        {
          DeviceType type;
          switch (devInfo.DeviceType)
          {
            case Win32Rasdt.Wan:
              type = DeviceType.BroadbandNetwork;
              break;
            case Win32Rasdt.Modem:
              type = DeviceType.GSM;
              break;
            default:
              continue;
          }
          WanDevice device = new WanDevice();
          device.Name = devInfo.DeviceName;
          device.Id = Guid.NewGuid();
          device.Type = type;
          allDevices.Add(device);
        }
        devices = this.VerifyFixedLineDevices(allDevices);
      }
      catch (Exception ex)
      {
        Tracer trace = new Tracer();
        trace.WriteTraceLine("RasApi.RasDevices " + ex.Message);
        trace.Dispose();
      }
      return devices;
    }

    /// <summary>
    /// Gets the RAS countries sorted by name.
    /// </summary>
    public ReadOnlyCollection<IL1RasCountry> RasCountries
    {
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      get
      {
        // Sorted by Name with culture-sensitive CompareTo. The property returns null rather than
        // an empty collection if reading the countries throws.
        ReadOnlyCollection<IL1RasCountry> collection = null;
        try
        {
          List<IL1RasCountry> countries = GetCountriesInfo();
          countries.Sort(delegate(IL1RasCountry rc1, IL1RasCountry rc2)
          {
            return rc1.Name.CompareTo(rc2.Name);
          }
          );
          collection = new ReadOnlyCollection<IL1RasCountry>(countries);
        }
        catch (Exception ex)
        {
          Tracer trace = new Tracer();
          trace.WriteTraceLine("RasApi.RasCountries " + ex.Message);
          trace.Dispose();
        }
        return collection;
      }
    }

    /// <summary>
    /// Gets/Sets if the current entry has vpn status active
    /// </summary>
    public bool GetVpnConnectionStatus
    {
      // Reads cRasEvents, which the notification thread increments. Each read that finds a pending
      // event consumes exactly one and recounts the connections; otherwise it returns the last
      // count unchanged. cActiveConnections is static and shared by all instances, while
      // cNrConnections and cConnectionHandle belong to this instance.
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      get
      {
        //
        // Need to update the active connections?        
        if (cRasEvents > 0)
        {
          //
          // The order is strictly important, to assure that we never have
          // numRasEvents=0 and activeConnections having a different value
          // that is not 0 because of this bug we could end up in the situation 
          // that we would never make vpn connectins again
          //
          Interlocked.Decrement(ref cRasEvents);
          // The recount resets the counters before adding up VPN connections. For example, two VPN
          // connections, one of them named cEntryName, give cActiveConnections 2, cNrConnections
          // 1, and that connection's handle.
          List<RasConnection> conns = EnumConnections();
          cActiveConnections = 0;
          cNrConnections = 0;
          cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
          foreach (RasConnection conn in conns)
          {
            if (this.IsVpnEntry(conn.EntryName))
            {
              cActiveConnections++;
              if (conn.EntryName == cEntryName)
              {
                cConnectionHandle = conn.Handle;
                cNrConnections = 1;
              }
            }
          }
        }
        return cActiveConnections != 0;
      }
    }
    #endregion
    #region Credentials and Advanced Properties

    /// <summary>
    /// Sets the credentials of the entry.
    /// </summary>
    /// <param name="rasEntryName">Entry Name.</param>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="domain">Domain.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public void SetCredentials(string rasEntryName, string userName, string password, string domain)
    {
      // For OPCO entries a non-empty user name gets the operator login suffix appended unless it
      // already ends with it; for example, "user" with suffix "@op" becomes "user@op". Exceptions
      // are traced and not rethrown.
      Tracer trace = new Tracer();
      try
      {
        RasCredentials ras = new RasCredentials();
        ras.UserName = userName;

        if (IsOpcoEntry(rasEntryName) && !string.IsNullOrEmpty(userName) && !userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
        {
          ras.UserName = ras.UserName + OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
        }
        ras.Password = password;
        ras.Domain = domain;

        ras.Mask = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;

        // The flag passed as the last argument is true only when userName is null or empty, so
        // storing an empty user name takes the other path in the credentials wrapper.
        bool set = false;
        //
        // For Vista
        //
        if (string.IsNullOrEmpty(userName))
        {
          set = true;
        }
        rasapi32Dll.CliRasSetCredentials(this.cPhonebookPath, rasEntryName, ras, set);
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

    /// <summary>
    /// Gets the credentials of the entry.
    /// </summary>
    /// <param name="rasEntryName">Entry Name.</param>
    /// <param name="userName">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="domain">Domain.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public void GetCredentials(string rasEntryName, out string userName, out string pwd, out string domain)
    {
      // Outputs start empty and are set back to empty on any exception, so callers always receive
      // strings. Stored credentials are returned only when there is no configured default login
      // for the entry, or when the stored user name is non-empty and does not end with that
      // default login.
      userName = string.Empty;
      pwd = string.Empty;
      domain = string.Empty;
      try
      {
        Win32Rascm flags = Win32Rascm.UserName | Win32Rascm.Password | Win32Rascm.Domain;
        IWin32Rascredentials cre = null;
        string defaultLogin = string.Empty;
        // The configured login for this entry, if any, has its special variables replaced from the
        // profile before the comparison below.
        DialUpConnection defaultConnection = OpcoSettings.Profile.DialUpSettings.DialUpConns[rasEntryName];
        if ((defaultConnection != null) && (!string.IsNullOrEmpty(defaultConnection.Login)))
        {
          defaultLogin = Utilities.ReplaceSpecialVars(defaultConnection.Login, MisaliaSettings.Profile);
        }

        bool result = rasapi32Dll.CliRasGetCredentials(this.cPhonebookPath, rasEntryName, flags, out cre);
        if (result)
        {
          if (string.IsNullOrEmpty(defaultLogin) || (!string.IsNullOrEmpty(defaultLogin) && !string.IsNullOrEmpty(cre.UserName) && !cre.UserName.EndsWith(defaultLogin)))
          {
            userName = cre.UserName;
            if (IsOpcoEntry(rasEntryName) && userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
            {
              // Strips the operator suffix that SetCredentials and Connect add. It cuts at the
              // first occurrence, so "user@op" with suffix "@op" gives "user".
              userName = userName.Substring(0, userName.IndexOf(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix));
            }
            pwd = cre.Password;
            domain = cre.Domain;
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
    /// Check if the entry is an VPN entry
    /// </summary>
    /// <returns>true is the method could determine that this entry is a VPN one</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private bool IsVpnEntry(string rasEntryName)
    {
      // An entry counts as VPN when its type is Vpn, or when it is DirectLink and its name
      // contains "vpn" in any letter case (for example "Office-VPN"). An unreadable entry is
      // checked against an empty RasEntry, and an exception gives false.
      Tracer trace = new Tracer();
      try
      {
        if (string.IsNullOrEmpty(rasEntryName))
        {
          return false;
        }

        bool isCorrect = true;
        IWin32Rasentry entry = GetEntryProperty(this.cPhonebookPath, rasEntryName, ref isCorrect);

        trace.WriteTraceLine("Raspi.IsVpnEntry");
        trace.WriteTraceLine("rasEntryName=" + rasEntryName);
        trace.WriteTraceLine("Type=" + entry.Type);
        trace.WriteTraceLine("DeviceName=" + entry.DeviceName);
        trace.WriteTraceLine("DeviceType=" + entry.DeviceType);

        return entry.Type == Win32Raset.Vpn ||
          (entry.Type == Win32Raset.DirectLink &&
          (rasEntryName.ToLower().Contains("vpn")));
      }
      catch (Exception ex)
      {
        trace.WriteTraceLine("RASAPI.IsVpnEntry: " + ex.Message);
        trace.Dispose();
        return false;
      }
    }

    /// <summary>
    /// Checks if the entry is the auto-vpn entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>True if the entry has auto-vpn property activated.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public bool IsAutoVpnEntry(string rasEntryName)
    {
      // Only the exact value "1" counts; "0", any other text or a missing key all give false.
      // IsDefaultEntry, IsLockedEntry and IsOpcoEntry follow the same rule with their own keys.
      bool res = false;
      if (!string.IsNullOrEmpty(rasEntryName))
      {
        string propValue = this.GetExtentedEntryPropertyValue(rasEntryName, "AutoVpn");
        if (!string.IsNullOrEmpty(propValue))
        {
          if (propValue == "1")
          {
            res = true;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Sets the entry as auto-vpn entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <param name="isAutoVpnEntry">True if the entry has auto-vpn property activated; false otherwise.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public void SetAutoVpnEntry(string rasEntryName, bool isAutoVpnEntry)
    {
      // Writes "1" or "0" into the AutoVpn key of the entry's Comment; the change persists only if
      // the entry already has a Comment line.
      string property = "AutoVpn";
      if (isAutoVpnEntry)
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "1");
      }
      else
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "0");
      }
    }

    /// <summary>
    /// Checks if the entry is the default RAS entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>True if the entry has default property.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private bool IsDefaultEntry(string rasEntryName)
    {
      bool res = false;
      if (!string.IsNullOrEmpty(rasEntryName))
      {
        string propValue = this.GetExtentedEntryPropertyValue(rasEntryName, "Default");
        if (!string.IsNullOrEmpty(propValue))
        {
          if (propValue == "1")
          {
            res = true;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Get default entry
    /// </summary>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public string GetDefaultEntry()
    {
      // Runs the whole GetEntryProfiles pass over the phonebook only for its side effect on
      // cEntryName. With no entries, cEntryName keeps its previous value.
      this.GetEntryProfiles(this.cPhonebookPath);
      return cEntryName;
    }

    /// <summary>
    /// Sets the entry as the default one.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <param name="isDefaultEntry">True if the entry has default property activated; false otherwise.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public void SetDefaultEntry(string rasEntryName, bool isDefaultEntry)
    {
      // Setting the default writes Default=0 into every entry of the phonebook before writing
      // Default=1 into the chosen one, so at most one entry ends up marked. Clearing touches only
      // the given entry and raises no event.
      string property = "Default";
      if (isDefaultEntry)
      {
        //Make all entries non default in current phonebook
        IList<string> entries = GetEntryNames(cPhonebookPath);
        // This loop also visits rasEntryName itself, which the next call sets back to "1".
        foreach (string entry in entries)
        {
          this.SetExtentedEntryProperty(entry, property, "0");
        }
        this.SetExtentedEntryProperty(rasEntryName, property, "1");
        this.cEntryName = rasEntryName;
        if (this.cDefaultChangedEvent != null)
        {
          this.cDefaultChangedEvent(this, new EventArgs());
        }
      }
      else
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "0");
      }
    }

    /// <summary>
    /// Checks if the entry is blocked.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>True if the entry has blocked property activated.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private bool IsLockedEntry(string rasEntryName)
    {
      bool res = false;
      if (!string.IsNullOrEmpty(rasEntryName))
      {
        string propValue = this.GetExtentedEntryPropertyValue(rasEntryName, "Locked");
        if (!string.IsNullOrEmpty(propValue))
        {
          if (propValue == "1")
          {
            res = true;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Sets the entry as blocked.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <param name="isLockedEntry">True if the entry has blockedproperty activated; false otherwise.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public void SetLockedEntry(string rasEntryName, bool isLockedEntry)
    {
      string property = "Locked";
      if (isLockedEntry)
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "1");
      }
      else
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "0");
      }
    }

    /// <summary>
    /// Gets the prefix of the entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>The prefix.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public string GetPrefix(string rasEntryName)
    {
      // The prefix is the raw Prefix value from the Comment line. Connect and RasDlg prepend it to
      // the stored number before turning "+" into "00".
      string prefix = string.Empty;
      if (!string.IsNullOrEmpty(rasEntryName))
      {
        prefix = this.GetExtentedEntryPropertyValue(rasEntryName, "Prefix");
      }
      return prefix;
    }

    /// <summary>
    /// Sets the prefix of the entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <param name="prefix">Prefix</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private void SetPrefix(string rasEntryName, string prefix)
    {
      this.SetExtentedEntryProperty(rasEntryName, "Prefix", prefix);
    }

    /// <summary>
    /// Checks if the entry belongs to an OPCO.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <returns>True if the entry belongs to an OPCO.</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public bool IsOpcoEntry(string rasEntryName)
    {
      bool res = false;
      if (!string.IsNullOrEmpty(rasEntryName))
      {
        // The OPCO flag is set by SetPhoneBook for entries that also appear in the operator
        // phonebook; it switches on the AuthRestrictions override and the login suffix handling.
        string propValue = this.GetExtentedEntryPropertyValue(rasEntryName, "OPCO");
        if (!string.IsNullOrEmpty(propValue))
        {
          if (propValue == "1")
          {
            res = true;
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Sets entry as Opco entry.
    /// </summary>
    /// <param name="rasEntryName">Ras Entry Name.</param>
    /// <param name="isOpcoEntry">True if entry belongs to an OPCO.</param>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    private void SetOpcoEntry(string rasEntryName, bool isOpcoEntry)
    {
      string property = "OPCO";
      if (isOpcoEntry)
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "1");
      }
      else
      {
        this.SetExtentedEntryProperty(rasEntryName, property, "0");
      }
    }
    #endregion
    #region Public TP methods (add/edit/delete)

    /// <summary>
    /// Gets the active entry.
    /// </summary>
    public string GetEntryName
    {
      get
      {
        return this.cEntryName;
      }
    }

    /// <summary>
    /// Validate an entry name.
    /// </summary>
    /// <param name="rasEntryName">Name of the entry.</param>
    /// <returns>The result of the validation of the entry name.</returns>
    public Win32ApiResult ValidateEntryName(string rasEntryName)
    {
      // Returns the raw RAS result; the rest of this class reads RASERRORBUFFERINVALID as "the
      // name already exists" and ERROR_SUCCESS as "the name is free".
      return this.rasapi32Dll.CliRasValidateEntryName(this.cPhonebookPath, rasEntryName);
    }

    /// <summary>
    /// Deletes an entry.
    /// </summary>
    public bool DeleteEntry(string rasEntryName)
    {
      // The entry is deleted only when it exists. If it was the current entry, cEntryName is
      // recomputed through GetDefaultEntry, which may mark another entry as default.
      bool res = true;
      Win32ApiResult ret = this.rasapi32Dll.CliRasValidateEntryName(this.cPhonebookPath, rasEntryName);

      if (ret == Win32ApiResult.RASERRORBUFFERINVALID)
      {
        bool result = this.rasapi32Dll.CliRasDeleteEntry(this.cPhonebookPath, rasEntryName);
        if (result == false)
        {
          res = false;
        }
        else
        {
          if (rasEntryName == this.cEntryName)
          {
            this.cEntryName = this.GetDefaultEntry();
          }
        }
      }
      else
      {
        res = false;
      }
      return res;
    }
    #endregion
    #region Public Methods for conection/disconnection

    /// <summary>
    /// Dial a VPN entry
    /// </summary>
    /// <param name="phonebookEntry">The entry to establish</param>
    /// <param name="hwndOwner">Current window handle</param>
    /// <returns>false if the connection is already running or the system is already connected. Otherwise true</returns>
    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public bool DialVpnEntry(string phonebookEntry, IntPtr hwndOwner)
    {
      // Throws when this instance already tracks a connection or the entry is not a VPN entry. It
      // then makes sure the shared notification thread is running, shows the dial dialog, and
      // looks up the new connection's handle. A cancelled dialog returns false, a dialog error
      // throws, and any other result goes on to the handle lookup.
      Tracer trace = new Tracer(phonebookEntry);
      try
      {
        //
        // Already connected ?
        //
        if (this.cNrConnections > 0)
        {
          string message = "Already connected";
          throw new QualaliaException(message, MessageID.ERROR_RAS_ERROR);
        }

        //
        // Yes not connected therefore make sure the entry exists
        //
        ReadOnlyCollection<string> entries = PhonebookVpnEntries;
        if (entries.Contains(phonebookEntry) == false)
        {
          string message = "No VPN entry";
          throw new QualaliaException(message, MessageID.ERROR_RAS_ERROR);
        }

        //
        // Otherwise create thread and wait until connection is established
        //
        lock (cThreadLock)
        {
          //
          // Create a connection event thread to track when vpn is connected / disconnected
          //
          cEndThread = false;
          // The thread is shared by every instance and started only once while it is alive.
          // cEndThread is cleared under the lock, so a Dispose that set it is overridden by the
          // next dial.
          if (cThread == null || !cThread.IsAlive)
          {
            // The thread is created under cThreadLock; later calls skip this block while the
            // thread is still running.
            cThreadSync = new AutoResetEvent(false);
            // The new thread sets cThreadSync once it is registered for notifications. If that
            // does not happen within 2000 ms, the thread is aborted and the dial is refused with
            // an exception.
            cEndThread = false;
            cThread = new Thread(WaitForRasNotificationThread);
            cThread.Name = "RasN";
            cThread.IsBackground = true;
            cThread.Priority = ThreadPriority.AboveNormal;
            cThread.Start();
            trace.WriteTraceLine("DialVpnEntry: Thread " + cThread.ManagedThreadId + " started");
            if (cThreadSync.WaitOne(2000, false) == false)
            {
              cThread.Abort();
              cThread = null;
              trace.WriteTraceLine("Aborted");
              string message = "Aborted";
              throw new QualaliaException(message, MessageID.ERROR_RAS_ERROR);
            }
            // cThreadSync is dropped after the handshake; it is only recreated together with a new
            // thread.
            cThreadSync = null;
          }
        }
        // Dial entry
        if (this.cPhonebookPath == null)
        {
          trace.WriteTraceLine("RasDialDlg(null, " + phonebookEntry + ")");
        }
        else
        {
          trace.WriteTraceLine("RasDialDlg(" + this.cPhonebookPath + ", " + phonebookEntry + ")");
        }
        // The owner window handle is passed to the dialog. Results other than Error and Canceled,
        // including NoError, fall through to the connection lookup.
        Win32RasDialogResult err = this.rasdlgDll.CliRasDialDlg(this.cPhonebookPath, phonebookEntry, hwndOwner);
        switch (err)
        {
          case (Win32RasDialogResult.Error):
            string message = "DialVpnEntry: RAS error";
            throw new QualaliaException(message, MessageID.ERROR_RAS_ERROR);
          case (Win32RasDialogResult.Canceled):
            return false;
        }

        // cNrConnections is set before the lookup; on success the matching connection's handle and
        // entry name become the instance's current connection.
        this.cNrConnections = 1;
        List<RasConnection> conns = EnumConnections();
        foreach (RasConnection conn in conns)
        {
          if (conn.EntryName == phonebookEntry)
          {
            this.cConnectionHandle = conn.Handle;
            this.cEntryName = phonebookEntry;
            return true;
          }
        }
        this.cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
        string message2 = "Connection not found";
        throw new QualaliaException(message2, MessageID.ERROR_RAS_ERROR);
      }
      finally
      {
        trace.Dispose();
      }
    }

    /// <summary>
    /// Hang up the VPN connection
    /// </summary>
    /// <returns>true if the VPN connection could be hung up</returns>
    private bool HangUpVpnConnection()
    {
      // Hangs up the tracked handle only when cNrConnections is positive. ERROR_INVALID_HANDLE is
      // treated as success because the connection is already gone; any other result returns false
      // and leaves the count unchanged, so Dispose decrements it itself.
      Tracer trace = new Tracer();
      try
      {
        if (this.cNrConnections > 0)
        {
          switch (this.rasapi32Dll.CliRasHangUp(this.cConnectionHandle))
          {
            case Win32ApiResult.ERROR_SUCCESS:
            case Win32ApiResult.ERROR_INVALID_HANDLE:
              // No probs! someone else did it (or we did it in another thread)
              break;
            default:
              return false;
          }
          this.cNrConnections--;
          if (this.cNrConnections == 0)
          {
            this.cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;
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
        trace.Dispose();
      }
    }

    /// <summary>
    /// Connects an entry.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    public bool Connect(string rasEntryName)
    {
      // Returns true at once when the entry is already connected. A missing entry raises
      // ConnectionChangingToConnect and returns false. Stored credentials lead to a silent dial,
      // which falls back to the dialog on failure; without them the dial dialog opens directly.
      // ConnectionFinished is raised in finally on every path, including the early return.
      String userName = String.Empty;
      String pwd = String.Empty;
      String domain = String.Empty;
      bool result = false;
      string oldAuth = string.Empty;
      string intAuth = "264";
      Tracer trace = new Tracer();
      try
      {
        if (this.IsConnectedEntry(rasEntryName))
        {
          return true;
        }

        Win32ApiResult validationResult = this.rasapi32Dll.CliRasValidateEntryName(this.cPhonebookPath, rasEntryName);
        if (validationResult != Win32ApiResult.RASERRORBUFFERINVALID)
        {
          if (cConnectionChangingToConnectEvent != null)
          {
            this.cConnectionChangingToConnectEvent(this, new EventArgs());
          }
          result = false;
        }
        else
        {
          this.GetCredentials(rasEntryName, out userName, out pwd, out domain);

          // For OPCO entries AuthRestrictions is switched to intAuth for the dial and restored in
          // finally. The login suffix is added here because GetCredentials strips it.
          if (this.IsOpcoEntry(rasEntryName))
          {
            oldAuth = this.GetAuthRestrictions(rasEntryName);
            this.SetAuthRestrictions(rasEntryName, intAuth);

            if (!string.IsNullOrEmpty(userName) && !userName.EndsWith(OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix))
            {
              userName += OpcoSettings.Profile.DialUpSettings.DefaultLoginSuffix;
            }
          }

          // Both user name and password must be non-empty for the silent dial; openDlg true lets
          // that overload fall back to RasDlg if the dial fails.
          if (!string.IsNullOrEmpty(userName) && (!string.IsNullOrEmpty(pwd)))
          {
            bool openDlg = true;
            result = this.Connect(rasEntryName, userName, pwd, domain, openDlg);
          }
          else
          {
            if (this.cConnectionChangingToConnectEvent != null)
            {
              this.cConnectionChangingToConnectEvent(this, new EventArgs());
            }
            result = this.RasDlg(rasEntryName);
          }
        }
      }
      catch (Exception ex)
      {
        trace.WriteTraceLine("RasApi.Connect 2 " + ex.Message);
        if (cConnectionChangingToConnectEvent != null)
        {
          this.cConnectionChangingToConnectEvent(this, new EventArgs());
        }
      }
      finally
      {
        if (!string.IsNullOrEmpty(oldAuth))
        {
          this.SetAuthRestrictions(rasEntryName, oldAuth);
        }
        if (this.cConnectionFinishedEvent != null)
        {
          this.cConnectionFinishedEvent(this, new EventArgs());
        }
        trace.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Connects em entry.
    /// </summary>
    /// <param name="rasEntryName">Entry name.</param>
    /// <param name="userName">User Name.</param>
    /// <param name="pwd">Password.</param>
    /// <param name="domain">Domain.</param>
    /// <param name="openDlg">If true opens the dialogs for auth (user/pswd/ data of the connection).</param>
    public bool Connect(string rasEntryName, string userName, string pwd, string domain, bool openDlg)
    {
      // Dials the entry silently with the given credentials. If the dial fails, it hangs up any
      // handle it got and, when openDlg is true, retries through the dial dialog. A missing entry
      // returns false before any event is raised. In all later cases finally restores
      // AuthRestrictions and raises ConnectionFinished.
      bool result = false;
      bool isCorrect = true;
      string oldAuth = string.Empty;
      string intAuth = "264";
      string sndAuth = "552";

      // Check if the entry exits.
      Win32ApiResult validationResult = this.rasapi32Dll.CliRasValidateEntryName(this.cPhonebookPath, rasEntryName);
      if (validationResult != Win32ApiResult.RASERRORBUFFERINVALID)
      {
        return result;
      }

      Tracer trace = new Tracer();
      try
      {
        RasDialParams dialParams = new RasDialParams();
        dialParams.EntryName = rasEntryName;
        // Try to connect first
        RasEntry rasEntry = GetEntryProperty(this.cPhonebookPath, rasEntryName, ref isCorrect);

        // Example: prefix "9" and stored number "+34911" give "9+34911", which the next line turns
        // into "90034911". The stored entry itself is not changed.
        dialParams.PhoneNumber = this.GetPrefix(rasEntryName) + rasEntry.LocalPhoneNumber;
        dialParams.PhoneNumber = dialParams.PhoneNumber.Replace("+", "00");
        dialParams.UserName = userName;
        dialParams.Password = pwd;
        dialParams.Domain = domain;

        IntPtr out_RasHandle = IntPtr.Zero;

        // Raised only for the duration of CliRasDial; only a GetConnectionData poll made from
        // another thread while the dial runs can see it true and raise ConnectionChangingToConnect
        // early.
        this.closeProgressbarOnConnect = true;

        // Without a dialog, OPCO entries dial with sndAuth in AuthRestrictions; the earlier value
        // is kept in oldAuth and restored in finally.
        if (this.IsOpcoEntry(rasEntryName) && !(openDlg))
        {
          oldAuth = this.GetAuthRestrictions(rasEntryName);
          this.SetAuthRestrictions(rasEntryName, sndAuth);
        }

        trace.WriteTraceLine("RasApi.Connect entry: " + rasEntryName + " user: " + userName);
        bool ret = this.rasapi32Dll.CliRasDial(this.cPhonebookPath, dialParams, out out_RasHandle);
        this.closeProgressbarOnConnect = false;
        if (this.cConnectionChangingToConnectEvent != null)
        {
          this.cConnectionChangingToConnectEvent(this, new EventArgs());
        }
        if (ret == false)
        {
          // A failed dial may still return a handle, so it is hung up first; Disconnect(IntPtr)
          // ignores a zero handle. When the dialog fallback runs, its result replaces the hang-up
          // result.
          result = this.Disconnect(out_RasHandle);
          if (openDlg == true)
          {
            if (this.IsOpcoEntry(rasEntryName))
            {
              oldAuth = this.GetAuthRestrictions(rasEntryName);
              this.SetAuthRestrictions(rasEntryName, intAuth);
            }
            result = this.RasDlg(rasEntryName);
          }
          else
          {
            result = false;
          }
        }
        else
        {
          result = true;
        }

        if (result)
        {
          trace.WriteTraceLine("RasApi.Connect entry " + rasEntryName + " successfully connected.");
        }
        else
        {
          trace.WriteTraceLine("RasApi.Connect entry " + rasEntryName + " failed to connect.");
        }
      }
      catch (Exception ex)
      {
        if (cConnectionChangingToConnectEvent != null)
        {
          this.cConnectionChangingToConnectEvent(this, new EventArgs());
        }
        trace.WriteTraceLine("RasApi.Connect " + ex.Message);
      }
      finally
      {
        if (!string.IsNullOrEmpty(oldAuth))
        {
          this.SetAuthRestrictions(rasEntryName, oldAuth);
        }
        this.closeProgressbarOnConnect = false;
        if (this.cConnectionFinishedEvent != null)
        {
          this.cConnectionFinishedEvent(this, new EventArgs());
        }
        trace.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Disconnects an entry.
    /// </summary>
    /// <param name="rasEntryName">Ras entry name.</param>
    public bool Disconnect(string rasEntryName)
    {
      // With a name, the method hangs up that entry's connection and then resets cEntryName to the
      // default entry. A name that is not connected counts as success. With an empty or null name,
      // every RAS connection is hung up through Disconnect(). ConnectionFinished is raised in
      // finally, so the early-return path raises it once inside the try and once more there.
      bool resResult = false;
      Tracer trace = new Tracer();
      try
      {
        if (!string.IsNullOrEmpty(rasEntryName))
        {
          if (!this.IsConnectedEntry(rasEntryName))
          {
            if (cConnectionChangingToDisconnectEvent != null)
            {
              this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
            }
            if (this.cConnectionFinishedEvent != null)
            {
              this.cConnectionFinishedEvent(this, new EventArgs());
            }
            return true;
          }

          RasConnection conn = GetConnection(rasEntryName);
          if (conn.Handle != IntPtr.Zero)
          {
            closeProgressbarOnDisconnect = true;
            Win32ApiResult ret = this.rasapi32Dll.CliRasHangUp(conn.Handle);
            closeProgressbarOnDisconnect = false;
            if (cConnectionChangingToDisconnectEvent != null)
            {
              this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
            }
            // ERROR_INVALID_HANDLE counts as success because the connection no longer exists.
            if (ret == Win32ApiResult.ERROR_SUCCESS || ret == Win32ApiResult.ERROR_INVALID_HANDLE)
            {
              resResult = true;
              this.cEntryName = this.GetDefaultEntry();
              trace.WriteTraceLine("RasApi.Disconnect entry " + rasEntryName + " successfully disconnected.");
            }
          }
        }
        else
        {
          resResult = this.Disconnect();
          if (cConnectionChangingToDisconnectEvent != null)
          {
            this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
          }
        }
      }
      catch
      {
        resResult = false;
        if (cConnectionChangingToDisconnectEvent != null)
        {
          this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
        }
        trace.WriteTraceLine("RasApi.Disconnect entry " + rasEntryName + " failed to disconnect.");
      }
      finally
      {
        closeProgressbarOnDisconnect = false;
        trace.Dispose();
        if (cConnectionFinishedEvent != null)
        {
          this.cConnectionFinishedEvent(this, new EventArgs());
        }
      }
      return resResult;
    }

    /// <summary>
    /// Disconnects an entry by begin given a non-null handle value.
    /// </summary>
    /// <param name="hrasconn">handle pointing to ras connection.</param>
    private bool Disconnect(IntPtr hrasconn)
    {
      // A zero handle gives false without any RAS call. ConnectionChangingToDisconnect is raised
      // in finally on every path, including that one.
      bool resResult = false;
      Tracer trace = new Tracer();
      try
      {
        if (hrasconn != IntPtr.Zero)
        {
          closeProgressbarOnDisconnect = true;
          Win32ApiResult ret = this.rasapi32Dll.CliRasHangUp(hrasconn);
          closeProgressbarOnDisconnect = false;
          if (ret == Win32ApiResult.ERROR_SUCCESS || ret == Win32ApiResult.ERROR_INVALID_HANDLE)
          {
            resResult = true;
            trace.WriteTraceLine("RasApi.Disconnect successfully disconnected.");
          }
        }
      }
      catch
      {
        resResult = false;
        trace.WriteTraceLine("RasApi.Disconnect failed to disconnect.");
      }
      finally
      {
        if (cConnectionChangingToDisconnectEvent != null)
        {
          this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
        }
        closeProgressbarOnDisconnect = false;
        trace.Dispose();
      }
      return resResult;
    }

    /// <summary>
    /// Disconnects em entry.
    /// </summary>
    public bool Disconnect()
    {
      // Hangs up every connection RAS reports, including ones from other phonebooks or
      // applications. res reflects only the last connection handled; with no connections it is
      // false and the trace line names no entry.
      List<RasConnection> conns = new List<RasConnection>();
      bool res = false;
      string entryName = string.Empty;
      Tracer trace = new Tracer();
      try
      {
        conns = EnumConnections();
        foreach (RasConnection conn in conns)
        {
          entryName = conn.EntryName;
          res = this.Disconnect(conn.Handle);
        }
      }
      catch (Exception)
      {
        res = false;
      }
      finally
      {
        if (res)
        {
          trace.WriteTraceLine("RasApi.Disconnect 2 entry " + entryName + " successfully disconnected.");
        }
        else
        {
          trace.WriteTraceLine("RasApi.Disconnect 2 entry " + entryName + " failed to disconnect.");
        }

        trace.Dispose();
      }
      return res;
    }

    /// <summary>
    /// Gets connection statistics.
    /// </summary>
    private IWin32RasStats GetConnectionStatistics(string rasEntryName)
    {
      // With an empty name, it takes the first connection whose entry IsConnectedEntry confirms,
      // which also records that name in cEntryName. Otherwise it uses the named entry's
      // connection. stats stays null when nothing is connected or the lookup throws.
      IWin32RasStats stats = null;
      RasConnection conn = new RasConnection();
      try
      {
        if (rasEntryName == string.Empty)
        {
          IEnumerable<RasConnection> cons = GetConnections();
          foreach (RasConnection connTmp in cons)
          {
            if (IsConnectedEntry(connTmp.EntryName))
            {
              conn = connTmp;
              break;
            }
          }
        }
        else
        {
          if (IsConnectedEntry(rasEntryName))
          {
            conn = GetConnection(rasEntryName);
          }
        }
        if (conn.Handle != IntPtr.Zero)
        {
          this.rasapi32Dll.CliRasGetConnectionStatistics(conn.Handle, out stats);
        }
      }
      catch (Exception)
      {
        conn.Handle = IntPtr.Zero;
      }
      return stats;
    }
    #endregion
    #region Public Methods for device management and configuration

    /// <summary>
    /// Executes RundLL32 for Fixedline configuration
    /// </summary>
    public void AddOrEditRasDevices()
    {
      // Starts rundll32 from the system directory with the modem control panel and blocks the
      // calling thread until that window closes. A missing executable is skipped silently, and
      // start failures are logged as errors.
      string systemPath = Environment.SystemDirectory;
      string executable = systemPath + "\\rundll32.exe";
      string param = "shell32.dll,Control_RunDLL modem.cpl";
      Tracer trace = new Tracer();

      try
      {
        FileInfo exeFile = new FileInfo(executable);

        if (exeFile.Exists)
        {
          Process proc = new Process();
          proc.EnableRaisingEvents = true;
          proc.StartInfo.FileName = executable;
          proc.StartInfo.Arguments = param;
          if (proc.Start())
          {
            proc.WaitForExit();
          }
        }
      }
      catch (Exception e)
      {
        trace.WriteErrorLine(string.Format("{0}Param={1}{2}{3}", executable, param, Environment.NewLine, e.ToString()));
      }
      finally
      {
        trace.Dispose();
      }
    }
    #endregion

    #region Public IL1WanAccessHandler methods

    /// <summary>
    /// Backup phonebook before destroying.
    /// </summary>
    public bool BackupPhonebook()
    {
      // The backup path is the phonebook path with "\UserData\" replaced by "\Temp\", and an
      // existing backup is overwritten. A missing phonebook, a null path or any copy error gives
      // false.
      bool res = true;
      try
      {
        string newPathFile = cPhonebookPath.Replace("\\UserData\\", "\\Temp\\");
        if (File.Exists(cPhonebookPath))
        {
          File.Copy(cPhonebookPath, newPathFile, true);
        }
        else
        {
          res = false;
        }
      }
      catch (Exception)
      {
        res = false;
      }

      return res;
    }

    /// <summary>
    /// Init Connection Data
    /// </summary>
    public void InitConnectionData()
    {
      // Resets the baseline that GetConnectionData subtracts from, so the next poll measures rates
      // from zero.
      upLink = 0;
      downLink = 0;
      durationTime = 0;
    }

    /// <summary>
    /// The connection statistics.
    /// </summary>
    public IL1RasConnectionData GetConnectionData
    {
      get
      {
        // Each read is a polling step. It computes rates since the previous read and stores the
        // new totals as the next baseline. It also raises ConnectionChangingToConnect once the
        // connect duration becomes positive, or ConnectionChangingToDisconnect once the duration
        // is zero, when the matching progress flag is set.
        RasConnectionData data = new RasConnectionData();
        // No active connection leaves stats null, so every value is zero and the baseline is reset
        // to zero as well.
        IWin32RasStats stats = this.GetConnectionStatistics(string.Empty); // will return the connection data of one active connection (not really important which one)
        int down = 0;
        int up = 0;
        int duration = 0;
        if ((stats != null))
        {
          //Detects connection start to stop progress dialog when is connected...
          if (this.closeProgressbarOnConnect && stats.ConnectDuration > 0)
          {
            this.closeProgressbarOnConnect = false;
            if (this.cConnectionChangingToConnectEvent != null)
            {
              this.cConnectionChangingToConnectEvent(this, new EventArgs());
            }
          }

          down = stats.BytesRcved;
          up = stats.BytesXmited;
          duration = stats.ConnectDuration;
        }

        // ConnectDuration is in milliseconds, so the interval is in whole seconds, with a minimum
        // of 1. Example: baseline up 1000, down 5000, 10000 ms; new up 3000, down 15000, 12000 ms
        // gives an interval of 2, UploadSpeed (2000*8)/2 = 8000, DownloadSpeed 40000 and Duration
        // 12.
        int timeRefresh = (duration - durationTime) / 1000;
        if (timeRefresh <= 0) timeRefresh = 1;

        data.Duration = duration / 1000;
        data.UploadSpeed = ((up - upLink) * 8) / timeRefresh;
        data.DownloadSpeed = ((down - downLink) * 8) / timeRefresh;
        data.DataTransfer = up + down;

        upLink = up;
        downLink = down;
        durationTime = duration;

        if (this.closeProgressbarOnDisconnect && duration <= 0)
        {
          this.closeProgressbarOnDisconnect = false;
          if (this.cConnectionChangingToDisconnectEvent != null)
          {
            this.cConnectionChangingToDisconnectEvent(this, new EventArgs());
          }
        }
        return data;
      }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Initializes phone book.
    /// </summary>
    /// <param name="phonebook">Phone book path.</param>
    private void SetPhoneBook(string phonebook)
    {
      // Resets the connection handle and stores the path; nothing more happens for a null or empty
      // path. A missing default phonebook is copied from the templates directory, or created empty
      // if there is no template. A phonebook with no entries is filled from the operator
      // phonebook; entries also found there are marked OPCO, and a default entry is chosen.
      Tracer trace = new Tracer(phonebook == null ? "null" : phonebook);
      try
      {
        cConnectionHandle = (IntPtr)INVALID_HANDLE_VALUE;

        this.cPhonebookPath = phonebook;

        string newDefaultPhonebook = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;

        if (!string.IsNullOrEmpty(this.cPhonebookPath))
        {
          if (!File.Exists(this.cPhonebookPath))
          {
            if (this.cPhonebookPath == newDefaultPhonebook)
            {
              //There is no phonebook; have to initialize from factory by default
              string source = EnvironmentData.GetInstance().FileSystem.TemplatesDirectory;
              if (!source.EndsWith("\\"))
              {
                source += "\\";
              }
              // Example: templates directory "T" and a default phonebook file named "x.pbk" give
              // the source "T\x.pbk".
              source += newDefaultPhonebook.Substring(newDefaultPhonebook.LastIndexOf("\\") + 1);
              if (File.Exists(source))
              {
                File.Copy(source, newDefaultPhonebook);
              }
              else
              {
                File.Create(this.cPhonebookPath).Dispose();
              }
            }
          }

          //Check if there are have no entries in pbk
          this.GetEntryProfiles(cPhonebookPath);
          // The count is taken from a fresh GetEntryProfiles call; the call before it only has
          // side effects such as choosing a default entry.
          if (this.GetEntryProfiles(cPhonebookPath).Count == 0)
          {
            //Check if there is an OPCO with this security filter pbk
            string pbkPath = EnvironmentData.GetInstance().FileSystem.SetupDirectory;
            if (!pbkPath.EndsWith("\\"))
            {
              pbkPath += "\\";
            }
            // Builds "<SetupDirectory>\Opco\<PLMN> <Country>\<PLMN>.pbk" from the operator data in
            // the settings profile.
            pbkPath = pbkPath + "Opco\\" + OpcoSettings.Profile.OpcoData.PLMN;
            pbkPath = pbkPath + " " + OpcoSettings.Profile.OpcoData.Country + "\\";
            pbkPath = pbkPath + OpcoSettings.Profile.OpcoData.PLMN + ".pbk";
            IList<string> phoneEntries = this.GetEntryNames(newDefaultPhonebook);
            // The operator phonebook overwrites the default phonebook only when that default is
            // also empty, and the instance is then switched to the default path.
            if (phoneEntries.Count == 0 && File.Exists(pbkPath))
            {
              //Copy file...
              File.Copy(pbkPath, newDefaultPhonebook, true);
              this.cPhonebookPath = newDefaultPhonebook;
            }
            //Check old OPCO entries with security filter files
            phoneEntries = this.GetEntryNames(newDefaultPhonebook);
            // An entry is marked OPCO when "[name]" appears anywhere in the operator phonebook
            // text; this is a plain substring test on the file content.
            if (File.Exists(pbkPath) && phoneEntries.Count > 0)
            {
              UTF8Encoding enc = new UTF8Encoding();
              string sPhonebookOpco = File.ReadAllText(pbkPath, enc);
              string opcoEntryName;
              //Mark the entries that also exist in the OPCO phonebook as OPCO entries
              foreach (string entry in phoneEntries)
              {
                opcoEntryName = "[" + entry + "]";
                if (sPhonebookOpco.IndexOf(opcoEntryName) >= 0)
                {
                  this.SetOpcoEntry(entry, true);
                }
              }
            }
            // A new profile pass over the default phonebook picks a default entry among the copied
            // entries.
            this.GetEntryProfiles(newDefaultPhonebook);
          }
          //Init state for connected data handler.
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
    #endregion

    #region Internal implementation of IDisposable:

    /// <summary>
    /// Hangs up every RAS connection on the system through Disconnect() before disposing, not only
    /// the VPN connection this instance tracks.
    /// </summary>
    public void Deinitialize()
    {
      // Disconnect vpn connection
      this.Disconnect();

      // Dispose interface
      this.Dispose();
    }

    /// <summary>
    /// Implementation of IDisposable
    /// </summary>
    public void Dispose()
    {
      // We can't assure that someone has called Deinitialize so Dispose is called alternatively      
      this.Dispose(true);
      // No finalizer work remains after an explicit Dispose; the finalizer would only set
      // cIsDisposed anyway.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Implementation of IDispose, called indirectly from Deinitialize and from class destructor
    /// </summary>
    /// <param name="disposing">true if called from Deinitalize; false otherwise</param>
    protected virtual void Dispose(bool disposing)
    {
      // The real work runs once and only from an explicit Dispose. It raises the static
      // cEndThread, which stops the shared notification thread for all instances on its next
      // wake-up, and hangs up the tracked VPN connection. The loop always ends because a failed
      // hang-up decrements the count itself.
      if (disposing && cIsDisposed == false)
      {
        Tracer trace = new Tracer(disposing.ToString() + ", VPN connections=" + cNrConnections);
        try
        {
          // RasVpn connect thread is ending
          cEndThread = true;
          while (cNrConnections > 0)
          {
            bool b = this.HangUpVpnConnection();
            if (b == false)
            {
              cNrConnections--;
            }
          }
        }
        finally
        {
          trace.Dispose();
        }
      }
      // Set on both paths, so after a finalizer run or an explicit Dispose a second call does
      // nothing.
      cIsDisposed = true;
    }

    /// <summary>
    /// Finalizer
    /// </summary>
    ~Rasapi()
    {
      // Passes false, so the finalizer touches no RAS handles and only marks the instance
      // disposed.
      this.Dispose(false);
    }
    #endregion
  }
}
