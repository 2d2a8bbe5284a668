/*
 * Keeps a cached list of IP Helper interface index and name pairs and turns it into adapter
 * records of index and GUID. One instance is shared through GetObject. LinkToObjects must supply
 * the IP Helper wrapper once before the start, stop, force or read methods, which otherwise throw.
 * The updater drives AdapterIndexNamesUpdate, which under the writer lock fetches a fresh list
 * into UpdatedList, compares it with AdapterIndexNames and, on any difference, replaces the cache
 * and raises Changed. GetAdapterInfoList and GetAdapterInfo read the cache under the reader lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using System.Net.NetworkInformation;
using Galrotro.DeviceAccess;

namespace Galrotro.DeviceAccess.Internals
{
  internal class NetworkAdapterAwareness : INetworkAdapterAwareness, ILinkableModule
  {
    #region event

    /// <summary>
    /// Private backing delegate for Changed; it is invoked only when an update finds the adapter
    /// list different, with the current time.
    /// </summary>
    event EventHandler<TimestampEventArgs> adapterInfoListChanged;
    public event EventHandler<TimestampEventArgs> Changed
    {
      add { this.adapterInfoListChanged += value; }
      remove { this.adapterInfoListChanged -= value; }
    }

    #endregion

    /// <summary>
    /// A new instance is unlinked, has no IP Helper and an empty cache; the updater is bound to
    /// AdapterIndexNamesUpdate.
    /// </summary>
    protected NetworkAdapterAwareness()
    {
      this.AdapterIndexNamesUpdater = new SynchronizedUpdater(this.AdapterIndexNamesUpdate);
      this.AdapterIndexNamesLock = new ReaderWriterLock();
      this.AdapterIndexNames = new List<IWin32IpAdapterIndexMap>();
      this.UpdatedList = new List<IpAdapterIndexMap>();
      this.IpHelperApi = null;
      this.linkedLock = new object();
      this.linked = false;
      this.LogMessage(TraceLevel.Info, "NAA: created");
    }

    #region singleton
    static readonly object singletonLock = new object();

    public static NetworkAdapterAwareness GetObject()
    {
      // Locking makes the lazy creation yield a single instance even when threads call GetObject
      // at once.
      lock (singletonLock)
      {
        if (NetworkAdapterAwareness.singleton == null)
          NetworkAdapterAwareness.singleton = new NetworkAdapterAwareness();

        return NetworkAdapterAwareness.singleton;
      }
    }

    static NetworkAdapterAwareness singleton = null;

    #endregion

    #region linking
    readonly object linkedLock;
    bool linked;
    public bool Linked
    {
      // Read under linkedLock so it sees the flag written inside the lock in LinkToObjects.
      get { lock (this.linkedLock) return this.linked; }
      protected set { this.linked = value; }
    }

    public void LinkToObjects(IWin32IphlpapiDll ipHelperApi)
    {
      // deny access before lock
      lock (this.linkedLock)
      {
        // Linking is one-time: a second call throws even with a different helper, and because this
        // check comes first, passing null to a linked instance also reports already linked.
        if (this.linked || this.IpHelperApi != null)
          throw new InvalidOperationException("already linked");

        if (ipHelperApi == null)
          throw new ArgumentNullException("ipHelperApi");

        this.IpHelperApi = ipHelperApi;

        this.linked = true;
      }

      this.LogMessage(TraceLevel.Info, "NAA: linked");
    }
    #endregion

    #region AdapterIndexNames

    protected SynchronizedUpdater AdapterIndexNamesUpdater { get; private set; }
    protected ReaderWriterLock AdapterIndexNamesLock { get; private set; }
    protected List<IWin32IpAdapterIndexMap> AdapterIndexNames { get; private set; }
    protected List<IpAdapterIndexMap> UpdatedList { get; private set; }
    protected IWin32IphlpapiDll IpHelperApi { get; set; }

    /// <summary>
    /// The parameter is ignored. A writer lock with timeout -1 waits indefinitely, and the finally
    /// block releases it also when fetching fails.
    /// </summary>
    protected virtual void AdapterIndexNamesUpdate(object notUsed)
    {
      // safety area (don't be slowed down in the case an exception occurs)
      this.AdapterIndexNamesLock.AcquireWriterLock(-1);
      try
      {
        // try to get new list of adapter index names
        this.GetAdapterIndexNameList();

        // compare updated list with current list (if there are changes)
        bool changesFound = false;
        // check number first
        if (this.UpdatedList.Count != this.AdapterIndexNames.Count)
        {
          changesFound = true;
          // check same item alignment and equality
        }
        else
        {
          // With equal counts, each new item must match some cached item by index and name, so
          // order is ignored: cached (3,A),(5,B) against new (5,B),(3,A) finds no change.
          foreach (IpAdapterIndexMap index in this.UpdatedList)
          {
            bool foundItem = false;
            foreach (IWin32IpAdapterIndexMap listIndex in this.AdapterIndexNames)
              if (listIndex.Index == index.Index && listIndex.Name.Equals(index.Name))
              {
                foundItem = true;
                break;
              }

            // current updated item wasn't found in original list ==> must have been changed
            if (!foundItem)
            {
              changesFound = true;
              break;
            }
          }
        }


        // there are changes in the adapter index names so let's see what we got
        if (changesFound)
        {
          // replace previous list with updated ones
          this.AdapterIndexNames.Clear();
          // The cache list is refilled in place rather than replaced, so the same list object
          // stays behind the reader lock.
          foreach (IpAdapterIndexMap index in this.UpdatedList)
            this.AdapterIndexNames.Add(index);

          // report event
          TimestampEventArgs evArgs = new TimestampEventArgs(DateTime.Now);
          DelegateHandler.AsyncInvoke<TimestampEventArgs>(this.adapterInfoListChanged, this, evArgs);

          // log change message
          this.LogMessage(TraceLevel.Info, "NAA: adapter index names are updated");
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed; if fetching fails before the replace step, the
        // previous cache stays, though UpdatedList may hold a partial list.
        this.LogException(ex);
      }
      finally
      {
        this.AdapterIndexNamesLock.ReleaseWriterLock();
      }
    }

    protected virtual void GetAdapterIndexNameList()
    {
      // UpdatedList is reused across updates and must be cleared first, or old entries would mix
      // with new ones.
      this.UpdatedList.Clear();

      List<IWin32IpAdapterIndexMap> enumeratedList = new List<IWin32IpAdapterIndexMap>();
      this.IpHelperApi.CliGetInterfaceInfo(enumeratedList);

      foreach (IWin32IpAdapterIndexMap map in enumeratedList)
      {
        // Null entries and null names are skipped; names are stored in upper case, which
        // GetAdapterInfo relies on when it searches for upper-case GUID text.
        if (map != null && map.Name != null)
        {
          IpAdapterIndexMap index = new IpAdapterIndexMap(map.Index, map.Name.ToUpper());
          this.UpdatedList.Add(index);
          
        }
      }
    }

    #endregion

    #region synchronization
    public void StartUpdatingAdapterInfoList(int millisecondsTimeout)
    {
      // All three control methods throw InvalidOperationException until LinkToObjects has
      // succeeded.
      this.CheckLinked();
      this.LogMessage(TraceLevel.Info, "NAA-StartUpdatingAdapterInfoList");
      this.AdapterIndexNamesUpdater.StartUpdating(millisecondsTimeout);
    }

    public void StopUpdatingAdapterInfoList()
    {
      this.CheckLinked();
      this.LogMessage(TraceLevel.Info, "NAA-StopUpdatingAdapterInfoList");
      this.AdapterIndexNamesUpdater.StopUpdating();
    }

    public void ForceAdapterInfoListUpdate()
    {
      this.CheckLinked();
      this.LogMessage(TraceLevel.Info, "NAA-ForceAdapterInfoListUpdate");
      this.AdapterIndexNamesUpdater.ForceUpdate();
    }
    #endregion

    #region adapter list access
    public void GetAdapterInfoList(IList<INetworkAdapterInfo> adapterInfoList)
    {
      if (adapterInfoList == null)
        throw new ArgumentNullException("adapterInfoList");

      this.CheckLinked();

      this.AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
      try
      {
        // The caller's list is cleared even when the cache is empty, so the result reflects only
        // the current cache.
        adapterInfoList.Clear();
        foreach (IWin32IpAdapterIndexMap index in this.AdapterIndexNames)
        {
          bool nameOK = false;

          // The GUID is the text from the first '{' to the next '}', braces included; a name X{G}Y
          // yields {G}. Text the Guid constructor rejects is swallowed, and that entry is logged
          // as wrong and left out.
          int posBegin = index.Name.IndexOf('{');
          if (posBegin >= 0)
          {
            int posEnd = index.Name.IndexOf('}', posBegin);
            if (posEnd >= 0)
            {
              try
              {
                // Note: official alias starts with "{" for adapters enumerated in the registry key
                // \HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}.
                NetworkAdapterInfo adapterInfo = new NetworkAdapterInfo(index.Index, new Guid(index.Name.Substring(posBegin, posEnd - posBegin + 1)));
                adapterInfoList.Add(adapterInfo);
                nameOK = true;
              }
              catch
              {
              }
            }
          }
          if (!nameOK)
            this.LogMessage(TraceLevel.Warning, "NAA: adapter name ({0}) is wrong", index.Name);
        }
      }
      finally
      {
        this.AdapterIndexNamesLock.ReleaseReaderLock();
      }
    }

    public INetworkAdapterInfo GetAdapterInfo(Guid adapterUniqueId)
    {
      this.CheckLinked();

      this.AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
      try
      {
        // Braced, upper-case GUID text, matched by substring against the upper-case cached names;
        // the first match wins, and null means the adapter is not in the current cache.
        string text = adapterUniqueId.ToString("B").ToUpper();
        foreach (IWin32IpAdapterIndexMap index in this.AdapterIndexNames)
        {
          // Note: official alias starts with "{" for adapters enumerated in the registry key
          // \HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}.
          bool match = index.Name.Contains(text);
          if (match)
          {
            NetworkAdapterInfo adapterInfo = new NetworkAdapterInfo(index.Index, adapterUniqueId);
            return adapterInfo;
          }
        }
        return null;
      }
      finally
      {
        this.AdapterIndexNamesLock.ReleaseReaderLock();
      }
    }
    #endregion

    #region protected helpers

    /// <summary>
    /// Throws InvalidOperationException while unlinked; it is virtual, so a subclass can change
    /// this rule.
    /// </summary>
    protected virtual void CheckLinked()
    {
      if (this.Linked)
        return;

      throw new InvalidOperationException("not linked yet");
    }

    void LogMessage(TraceLevel level, string message)
    {
      DeviceAccessLogger.LogMessage(level, message);
    }

    void LogMessage(TraceLevel level, string format, params object[] args)
    {
      DeviceAccessLogger.LogMessage(level, format, args);
    }

    void LogException(Exception ex)
    {
      DeviceAccessLogger.LogException(ex);
    }

    #endregion
  }
}
