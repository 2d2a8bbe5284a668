using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using KnownLoggerType = Galrotro.LogEngine.KnownLoggerType;

namespace Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness
{
  /// <summary>
  /// Class providing network adapter awareness.
  /// </summary>
  internal class NetworkAdapterAwareness : IL1NetworkAdapterAwareness
  {
    /// <summary>
    /// Used for logging.
    /// </summary>
    private const string ModuleName = "Network adapter awareness";

    /// <summary>
    /// The logger.
    /// </summary>
    private readonly Logger logger;

    /// <summary>
    /// Flag for storing if linking procedure of this object was completed.
    /// </summary>
    private bool linked;

    /// <summary>
    /// The linked lock.
    /// </summary>
    private readonly object linkedLock;

    /// <summary>
    /// Adapter names, which were already logged as wrong.
    /// </summary>
    private readonly List<String> alreadyLoggedWrongAdapterNames;

    /// <summary>
    /// Gets or sets a value indicating whether this object is linked.
    /// </summary>
    /// <value><c>true</c> if this object is linked; otherwise, <c>false</c>.</value>
    internal bool Linked
    {
      get
      {
        bool retVal = false;
        bool tmp;
        try
        {
          // The ref-bool overload records whether the lock was really taken, so the finally block
          // only releases a lock that is held.
          Monitor.Enter(linkedLock, ref retVal);
          tmp = linked;
        }
        finally
        {
          if (retVal)
          {
            Monitor.Exit(linkedLock);
          }
        }

        return tmp;
      }

      set
      {
        linked = value;
      }
    }

    /// <summary>
    /// Gets or sets the adapter index and name lock.
    /// </summary>
    /// <value>The adapter index and name lock.</value>
    protected ReaderWriterLock AdapterIndexNamesLock { get; private set; }

    /// <summary>
    /// Gets the adapter index and name map.
    /// </summary>
    /// <value>The adapter index and name map.</value>
    protected List<IWin32IpAdapterIndexMap> AdapterIndexNames { get; private set; }

    /// <summary>
    /// Gets or sets the updated list.
    /// </summary>
    /// <value>The updated list.</value>
    protected List<IpAdapterIndexMap> UpdatedList { get; private set; }

    /// <summary>
    /// Gets or sets the adapter index and name updater.
    /// </summary>
    /// <value>The adapter index and name updater.</value>
    protected IL0SynchronizedUpdater AdapterIndexNamesUpdater { get; set; }

    /// <summary>
    /// Gets or sets the delegate handler used for data updating.
    /// </summary>
    /// <value>The delegate handler.</value>
    protected IL0DelegateHandler DelegateHandler { get; set; }

    /// <summary>
    /// Gets or sets the IP heper object.
    /// </summary>
    /// <value>The IP heper object.</value>
    protected IWin32IphlpapiDll IpHelperApi { get; set; }

    /// <summary>
    /// Occurs when network adapter has been added/removed/changed.
    /// </summary>
    public event Action Changed;

    /// <summary>
    /// Links to objects.
    /// </summary>
    /// <param name="synchronizedUpdaterProvider">The synchronized updater provider.</param>
    /// <param name="delegateHandler">The delegate handler.</param>
    /// <param name="ipHelperApi">The IP helper API.</param>
    internal void LinkToObjects(IL0SynchronizedUpdaterProvider synchronizedUpdaterProvider, IL0DelegateHandler delegateHandler, IWin32IphlpapiDll ipHelperApi)
    {
      bool retVal = false;
      try
      {
        // enter critical section
        Monitor.Enter(linkedLock, ref retVal);

        // test if an object is already linked
        if (linked || (AdapterIndexNamesUpdater != null) || (DelegateHandler != null) || (IpHelperApi != null))
        {
          // Linking is allowed once. Any object that is already stored counts as linked, so a
          // second call throws.
          throw new InvalidOperationException(String.Format("{0} is already linked!", ModuleName));
        }

        // validate input arguments
        if (synchronizedUpdaterProvider == null)
        {
          throw new ArgumentNullException("synchronizedUpdaterProvider");
        }
        if (delegateHandler == null)
        {
          throw new ArgumentNullException("delegateHandler");
        }
        if (ipHelperApi == null)
        {
          throw new ArgumentNullException("ipHelperApi");
        }

        // update index map updater
        IL0SynchronizedUpdater synchronizedUpdater = synchronizedUpdaterProvider.GetSynchronizedUpdater(AdapterIndexNamesUpdate);
        // The updater is what calls AdapterIndexNamesUpdate. If none is returned, linking fails
        // before any field is stored, so the call can be retried.
        if (synchronizedUpdater == null)
        {
          throw new InvalidOperationException("synchronizedUpdater is null");
        }
        // Fields are assigned only after every check has passed, and linked is set last, so a
        // failed call leaves nothing half linked.
        AdapterIndexNamesUpdater = synchronizedUpdater;

        // store other objects
        DelegateHandler = delegateHandler;
        IpHelperApi = ipHelperApi;

        // everything is fine
        linked = true;
      }
      finally 
      {
        // leave critical section
        if (retVal) 
        {
          Monitor.Exit(linkedLock);
        }
      }

      // log message
      LogMessage(TraceLevel.Info, "{0} is linked.", ModuleName);
    }  // LinkToObjects

    /// <summary>
    /// Starts updating adapter information list
    /// </summary>
    /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
    internal bool StartUpdatingAdapterInfoList(int millisecondsTimeout)
    {
      // check error conditions
      if (!CheckLinked("StartUpdatingAdapterInfoList"))
      {
        // Before linking, every operation logs an error and returns false (or null) instead of
        // throwing.
        return false;
      }

      // log message
      LogMessage(TraceLevel.Verbose, "{0} update is being started.", ModuleName);

      // start updating
      AdapterIndexNamesUpdater.StartUpdating(millisecondsTimeout);
      return true;
    }  // StartUpdatingAdapterInfoList

    /// <summary>
    /// Stops updating adapter information list
    /// </summary>
    internal bool StopUpdatingAdapterInfoList()
    {
      // check error conditions
      if (!CheckLinked("StopUpdatingAdapterInfoList"))
      {
        return false;
      }

      // log message
      LogMessage(TraceLevel.Verbose, "{0} update is being stopped.", ModuleName);

      // stop updating
      AdapterIndexNamesUpdater.StopUpdating();
      return true;
    }  // StopUpdatingAdapterInfoList

    /// <summary>
    /// Forces updating adapter information list
    /// </summary>
    internal bool ForceAdapterInfoListUpdate()
    {
      // check error conditions
      if (!CheckLinked("ForceAdapterInfoListUpdate"))
      {
        return false;
      }

      // log message
      LogMessage(TraceLevel.Info, "{0} update is forced.", ModuleName);

      // force updating
      AdapterIndexNamesUpdater.ForceUpdate();
      return true;
    }  // ForceAdapterInfoListUpdate

    /// <summary>
    /// Gets the adapter information list.
    /// </summary>
    /// <param name="adapterInfoList">The adapter information list.</param>
    /// <returns><c>true</c> if module is properly linked and value was read properly, <c>false</c> otherwise</returns>
    public bool GetAdapterInfoList(IList<IL1NetworkAdapterInfo> adapterInfoList)
    {
      // check error conditions
      if (!CheckLinked("GetAdapterInfoList"))
      {
        return false;
      }
      if (adapterInfoList == null)
      {
        throw new ArgumentNullException("adapterInfoList");
      }

      // calculate adapter index list
      AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
      try
      {
        // The caller's list is emptied first, so on return it holds only the current entries. It
        // is left untouched when not linked.
        adapterInfoList.Clear();
        foreach (IWin32IpAdapterIndexMap adapterIndexName in AdapterIndexNames)
        {
          string name = adapterIndexName.Name;
          bool found = false;
          // The adapter GUID is taken from the first '{' up to the next '}'. For example, with '{'
          // at position 14 and '}' at 51, the substring length is 51 - 14 + 1 = 38, a braced GUID.
          int guidIndex = name.IndexOf('{');
          if (guidIndex >= 0)
          {
            int lastIndex = name.IndexOf('}', guidIndex);
            if (lastIndex >= 0) 
            {
              // Text that is not a valid GUID makes the Guid constructor throw; the exception is
              // swallowed so one bad name does not stop the rest of the list.
              try
              {
                NetworkAdapterInfo networkAdapterInfo = new NetworkAdapterInfo(adapterIndexName.Index, new Guid(name.Substring(guidIndex, lastIndex - guidIndex + 1)));
                adapterInfoList.Add(networkAdapterInfo);
                found = true;
              }
              catch {}
            }
          }
          // Each distinct bad name is warned about only once for the lifetime of this object,
          // which stops a repeated warning on every call.
          if (!found && !alreadyLoggedWrongAdapterNames.Contains(name))
          {
            LogMessage(TraceLevel.Warning, "{0} has found wrong adapter name ({1}).", ModuleName, name);
            alreadyLoggedWrongAdapterNames.Add(name);
          }
        }
      }
      finally
      {
        AdapterIndexNamesLock.ReleaseReaderLock();
      }

      // everyhing was fine
      return true;
    }  // GetAdapterInfoList

    /// <summary>
    /// Returns the first map entry whose name contains the adapter's braced GUID, or null when not
    /// linked or not found.
    /// </summary>
    public IL1NetworkAdapterInfo GetAdapterInfo(Guid adapterUniqueId)
    {
      if (!CheckLinked("GetAdapterInfo"))
      {
        return null;
      }

      // calculate adapter index list
      AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
      try
      {
        // find wanted adapter info
        string guid = adapterUniqueId.ToString("B").ToUpperInvariant();
        foreach (IWin32IpAdapterIndexMap adapterIndexName in AdapterIndexNames)
        {
          bool found = adapterIndexName.Name.Contains(guid);
          if (found)
          {
            // Returning inside the try block still releases the reader lock through the finally
            // block.
            return new NetworkAdapterInfo(adapterIndexName.Index, adapterUniqueId);
          }
        }
      }
      finally
      {
        AdapterIndexNamesLock.ReleaseReaderLock();
      }

      // none found -> return null
      return null;
    }  // GetAdapterInfo

    /// <summary>
    /// Updates adapter index and name map.
    /// </summary>
    /// <param name="notUsed">not used (timer state object)</param>
    protected virtual void AdapterIndexNamesUpdate(object notUsed)
    {
      // The writer lock is held across the whole refresh, including the IP helper call, so readers
      // never see a half-rebuilt map.
      AdapterIndexNamesLock.AcquireWriterLock(Timeout.Infinite);
      try
      {
        // get name and index list
        GetAdapterIndexNameList();

        // compare structures
        bool updateNeeded = false;
        // A different count always means a change; the item-by-item comparison runs only when the
        // counts are equal.
        if (UpdatedList.Count != AdapterIndexNames.Count)
        {
          updateNeeded = true;
        }
        else
        {
          // Each new entry must match an old one on both index and name. A change in order alone
          // does not count as an update.
          foreach (IpAdapterIndexMap aim1 in UpdatedList)
          {
            bool itemFound = false;
            foreach (IWin32IpAdapterIndexMap aim2 in AdapterIndexNames)
            {
              if ((aim1.Index == aim2.Index) && (aim1.Name == aim2.Name))
              {
                itemFound = true;
                break;
              }
            }
            if (!itemFound)
            {
              updateNeeded = true;
              break;
            }
          }
        }

        // if updated store them back to base structures
        if (updateNeeded)
        {
          // store updated structures
          AdapterIndexNames.Clear();
          // The existing list is refilled rather than replaced. Changed is raised only when
          // something differed, and is queued to the delegate handler while the writer lock is
          // still held.
          foreach (IpAdapterIndexMap aim in UpdatedList)
          {
            AdapterIndexNames.Add(aim);
          }

          // call event in delegates thread
          DelegateHandler.AsyncInvoke(Changed);

          // log message
          LogMessage(TraceLevel.Verbose, "{0} has updated adapter index names.", ModuleName);
        }
      }
      catch (Exception exc)
      {
        // Errors are logged and swallowed so the updater keeps running. AdapterIndexNames is only
        // cleared after the new list is complete, so a failed fetch leaves the previous map in
        // place.
        LogException(exc);
      }
      finally
      {
        AdapterIndexNamesLock.ReleaseWriterLock();
      }
    }  // AdapterIndexNamesUpdate

    /// <summary>
    /// Gets the adapter index name list.
    /// </summary>
    protected virtual void GetAdapterIndexNameList()
    {
      // UpdatedList is reused between runs and must be cleared first. It is not locked on its own,
      // so callers must hold the writer lock.
      UpdatedList.Clear();

      // call IP helper API
      List<IWin32IpAdapterIndexMap> ipAdapterIndexMap = new List<IWin32IpAdapterIndexMap>();
      IpHelperApi.CliGetInterfaceInfo(ipAdapterIndexMap);

      // convert it to UPPERCASE and copy it to output list
      foreach (IWin32IpAdapterIndexMap item in ipAdapterIndexMap)
      {
        // Null entries and null names are dropped, so later comparisons and name parsing never
        // meet a null name.
        if ((item != null) && (item.Name != null))
        {
          // Upper-casing here is what lets GetAdapterInfo match names against an upper-case GUID.
          IpAdapterIndexMap itemNew = new IpAdapterIndexMap(item.Index, item.Name.ToUpperInvariant());
          UpdatedList.Add(itemNew);
        }
      }
    }  // GetAdapterIndexNameList

    /// <summary>
    /// Checks if object is linked, logs error if not.
    /// </summary>
    /// <param name="functionName">Name of the function.</param>
    /// <returns><c>true</c> if object is linked, <c>false</c> otherwise</returns>
    protected virtual bool CheckLinked(string functionName)
    {
      // This goes through the locked Linked getter, so it sees the flag only after LinkToObjects
      // has stored all its objects.
      if (!Linked)
      {
        // log error
        LogMessage(TraceLevel.Error, "{0} is not linked yet (function {1})!", ModuleName, functionName);

        // return not linked status
        return false;
      }

      // everything is fine
      return true;
    }  // CheckLinked

    /// <summary>
    /// Logs the message.
    /// </summary>
    /// <param name="level">The level.</param>
    /// <param name="lyric">The message.</param>
    /// <param name="args">The arguments.</param>
    private void LogMessage(TraceLevel level, string lyric, params object[] args)
    {
      logger.Log(level, lyric, args);
    }

    /// <summary>
    /// Logs the exception.
    /// </summary>
    /// <param name="ex">The exception.</param>
    private void LogException(Exception ex)
    {
      logger.Log(TraceLevel.Error, ex);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkAdapterAwareness"/> class.
    /// </summary>
    internal NetworkAdapterAwareness()
    {
      // logger
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Acquisition);

      // store mandatory data
      AdapterIndexNamesLock = new ReaderWriterLock();
      // The lock and both lists are created here, so they exist before linking; the other objects
      // stay null until LinkToObjects.
      AdapterIndexNames = new List<IWin32IpAdapterIndexMap>();
      UpdatedList = new List<IpAdapterIndexMap>();

      // clear unknown data
      AdapterIndexNamesUpdater = null;
      DelegateHandler = null;
      IpHelperApi = null;

      // clear flags
      linked = false;
      linkedLock = new object();

      // create list of already logged wrong adapter names
      alreadyLoggedWrongAdapterNames = new List<string>();

      // log message
      LogMessage(TraceLevel.Info, "{0} is created.", ModuleName);
    }  // constructor
  }  // class NetworkAdapterAwareness
}  // namespace Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness
