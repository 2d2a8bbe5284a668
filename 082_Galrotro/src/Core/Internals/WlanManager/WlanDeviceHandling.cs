using Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.WlanManager
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;

  /// <summary>
  /// Handling of WLAN devices.
  /// </summary>
  internal class WlanDeviceHandling
  {
  #region Fields

    /// <summary>
    /// The parent object.
    /// </summary>
    private readonly WlanManager parent;

    /// <summary>
    /// The list of all WLAN interfaces which are visible to the Mobile Broadband API.
    /// </summary>
    private readonly List<WlanInterface> wlanInterfaces;

    /// <summary>
    /// The list of all WLAN adapters which are visible to the Windows API.
    /// </summary>
    private readonly List<IL1NetworkAdapter> wifiNetworkAdapters;

    /// <summary>
    /// The unique ID of the interface which is reported as default interface by the system.
    /// </summary>
    private Guid defaultInterfaceId;

  #endregion Fields

  #region Properties

    /// <summary>
    /// The actual selected interface.
    /// </summary>
    internal WlanInterfaceInfo CurrentWlanInterface { get; set; }
    
  #endregion Properties
  #region Methods

    /// <summary>
    /// Clean up all internal stuff.
    /// </summary>
    internal void CleanInternalInformation()
    {
      // Each interface is invalidated before the list is cleared so that holders of a reference
      // can tell it is gone.
      foreach (WlanInterface wlanInterface in wlanInterfaces)
      {
        WlanManager.LogMessage(TraceLevel.Info, "WLAN interface (name={0}) is removed from {1}.",
          wlanInterface.Name, "WLAN core");
        wlanInterface.InvalidateObject();
      }
      wlanInterfaces.Clear();

      // no WLAN interface available
      this.CurrentWlanInterface.Value = null;
      // Speed and connection state are reset with the value so a later comparison against a new
      // backup interface reports a change.
      this.CurrentWlanInterface.Speed = 0;
      this.CurrentWlanInterface.Connected = false;
    }
    
    /// <summary>
    /// Check whether any WLAN interface exists.
    /// </summary>
    /// <returns>True if any WLAN interface exist.</returns>
    internal bool InterfaceExists()
    {
      return wlanInterfaces.Count > 0;
    }

    /// <summary>
    /// Handle notification of changes and updates.
    /// </summary>
    /// <param name="defaultInterfaceChanged">Returns with true if the default interface has changed.</param>
    /// <returns>Changes discovered.</returns>
    internal L2WlanManagerChange HandleChanges(out bool defaultInterfaceChanged)
    {
      // get all WLAN interfaces form Windows
      parent.wlanDeviceAccess.GetAdapters(wifiNetworkAdapters);

      // handle changes
      return this.WlanInterfaceUpdate(out defaultInterfaceChanged);
    }
    
    /// <summary>
    /// Handling the WLAN interface changes.
    /// </summary>
    /// <param name="defaultInterfaceChanged">Returns with true if the current default interface has changed.</param>
    /// <returns>Changes discovered.</returns>
    private L2WlanManagerChange WlanInterfaceUpdate(out bool defaultInterfaceChanged)
    {
      // assume no WLAN interface
      WlanInterfaceInfo detectedInterface = new WlanInterfaceInfo();

      // assume no current WLAN interface
      WlanInterfaceInfo backupInterface = new WlanInterfaceInfo();

      // assume no WLAN interface which has reported by Windows as default interface
      WlanInterfaceInfo defaultInterface = new WlanInterfaceInfo();

      // save internal used references
      WlanInterface wlanInterface = null;
      // When the current interface already is the system default, the ID is cleared so the default
      // branch below is skipped and the current interface is only replaced if its speed or
      // connection state changed.
      Guid defaultInterfaceUniqueId = this.defaultInterfaceId;
      if (this.CurrentWlanInterface.Exists)
      {
        wlanInterface = this.CurrentWlanInterface.Value;
        if (wlanInterface.UniqueId.Equals(defaultInterfaceUniqueId))
        {
          // default WLAN interface is internally used
          defaultInterfaceUniqueId = Guid.Empty;
        }
      }

      // init of flags to distinguish discovered changes
      L2WlanManagerChange change = 0;

      // run through all WLAN adapters which has been retrieved from the Windows API
      int affectedCount = this.wlanInterfaces.Count;

      foreach (IL1NetworkAdapter wifiNetworkAdapter in this.wifiNetworkAdapters)
      {
        // save all simple IDs from adapter, to increase processing speed
        string name = wifiNetworkAdapter.Description;
        Guid uniqueId = wifiNetworkAdapter.UniqueId;

        // search WLAN interface
        WlanInterface newWlanInterface = null;
        // Only the first affectedCount entries are the previous pass's interfaces; matched ones
        // are removed and each newly handled one is appended at the end, so the loop never reaches
        // entries already handled in this pass.
        for (int i = 0; i < affectedCount; i++)
        {
          WlanInterface wl = this.wlanInterfaces[i];
          // An adapter matches only when both the description and the unique ID are equal; a
          // renamed adapter with the same ID is treated as removed and added again.
          if (name != wl.Name || !uniqueId.Equals(wl.UniqueId))
          {
            continue;
          }
          newWlanInterface = wl;

          // Taking the match out of the old range keeps it from matching a second adapter, and the
          // Add below moves it behind the unprocessed part of the list.
          this.wlanInterfaces.RemoveAt(i);
          --affectedCount;

          break;
        }
        if (newWlanInterface == null)
        {
          // adapter is unknown yet
          newWlanInterface = this.CreateWlanInterface(name, uniqueId, wifiNetworkAdapter.Index);
          // A null result skips the adapter entirely, so it is neither stored nor reported as
          // added.
          if (newWlanInterface == null)
          {
            // interface could not be created
            continue;
          }

          // remember change
          change |= L2WlanManagerChange.WlanInterfaceArrival;

          WlanManager.LogMessage(TraceLevel.Info, "interface (name={0}) is added", name);
        }

        // store this adapter
        this.wlanInterfaces.Add(newWlanInterface);

        // save WLAN parameters
        long speed = wifiNetworkAdapter.Speed;
        // Only the operational state counts as connected; any other status is reported as not
        // connected.
        bool isConnected = wifiNetworkAdapter.Status == Win32IfOperStatus.IF_OPER_STATUS_OPERATIONAL;

        // get first WLAN interface from detected interfaces to take it as reference
        if (!detectedInterface.Exists)
        {
          detectedInterface.Value = newWlanInterface;
          detectedInterface.Speed = speed;
          detectedInterface.Connected = isConnected;
        }

        // get current WLAN interface to take it as reference
        if (wlanInterface != null && (!backupInterface.Exists && wlanInterface == newWlanInterface))
        {
          backupInterface.Value = newWlanInterface;
          backupInterface.Speed = speed;
          backupInterface.Connected = isConnected;
        }

        // get interface which is reported by Windows as default to have the best reference
        if (!defaultInterfaceUniqueId.Equals(Guid.Empty) && !defaultInterface.Exists && defaultInterfaceUniqueId.Equals(uniqueId))
        {
          defaultInterface.Value = newWlanInterface;
          defaultInterface.Speed = speed;
          defaultInterface.Connected = isConnected;
        }
      }
      // Whatever is left at the front of the list was not reported by Windows this time; matched
      // and new interfaces sit behind it, so removing at index 0 affectedCount times drops exactly
      // the vanished ones.
      for (; affectedCount > 0; --affectedCount)
      {
        // adapter is not longer available
        WlanManager.LogMessage(TraceLevel.Info, "interface (name={0}) is removed", this.wlanInterfaces[0].Name);

        this.wlanInterfaces[0].InvalidateObject();
        this.wlanInterfaces.RemoveAt(0);

        // remember change
        change |= L2WlanManagerChange.WlanInterfaceRemoval;
      }

      // assume defaultInterfaceChanged to false first
      defaultInterfaceChanged = false;

      // Priority is the system default first, then the current interface, then the first detected
      // one; only the last branch clears the current interface, and only when one was selected
      // before.
      if (defaultInterface.Exists)
      {
        // apply interface which has been reported by Windows as default
        this.CurrentWlanInterface = defaultInterface;

        // default has been set
        defaultInterfaceChanged = true;
      }
      else if (backupInterface.Exists)
      {
        // apply current interface
        if (this.CurrentWlanInterface.Speed != backupInterface.Speed || this.CurrentWlanInterface.Connected != backupInterface.Connected)
        {
          this.CurrentWlanInterface = backupInterface;

          // default has been set
          defaultInterfaceChanged = true;
        }
      }
      else if (detectedInterface.Exists)
      {
        // apply valid WLAN interface
        this.CurrentWlanInterface = detectedInterface;

        // default has been set
        defaultInterfaceChanged = true;
      }
      else if (wlanInterface != null)
      {
        // inform about no WLAN interface
        this.CurrentWlanInterface.Value = null;
        this.CurrentWlanInterface.Speed = 0;
        this.CurrentWlanInterface.Connected = false;

        // default has been set
        defaultInterfaceChanged = true;
      }
      return change;
    }

    /// <summary>
    /// Create a WLAN interface and send notification about a new interface.
    /// </summary>
    /// <param name="name">The name of the WLAN interface.</param>
    /// <param name="uniqueId">The unique ID of the WLAN interface.</param>
    /// <param name="index">The static index of the WLAN interface.</param>
    /// <returns>The created WLAN interface.</returns>
    private WlanInterface CreateWlanInterface(string name, Guid uniqueId, long index)
    {
      // A failure to register the device in the user settings is only logged, so the interface is
      // still created and tracked.
      try
      {
        this.parent.userSettingsForWlan.AddDevice(uniqueId, name);
      }
      catch (Exception e)
      {
        // Alias name could not be set
        WlanManager.LogException(e);
      }

      WlanInterface wlanInterface = new WlanInterface(name, uniqueId, index);

      WlanManager.LogMessage(TraceLevel.Info,
        "created interface = {0}", wlanInterface.ToString());

      return wlanInterface;
    }
    
    /// <summary>
    /// Fill known devices into a list which is given by the caller and
    /// calculates the index of the current handled WLAN interface, if there is one.
    /// </summary>
    /// <param name="devices">The list of known WLAN devices.</param>
    /// <param name="currentDeviceIndex">The index of the WLAN interface which is referenced by CurrentWlanInterface.</param>
    internal void GetKnownDevices(IList<string> devices, out int currentDeviceIndex)
    {
      if (devices == null)
      {
        throw new ArgumentNullException("devices");
      }

      // Stays -1 when no interface is current or the current one is not in the list.
      currentDeviceIndex = -1;
      devices.Clear();

      WlanInterface curWl = null;
      // The null check guards the info object itself; its Value may still be null, which leaves
      // the index at -1.
      if (this.CurrentWlanInterface != null)
      {
        curWl = this.CurrentWlanInterface.Value;
      }
      bool hasWLanInterface = curWl != null;

      // run through all available WLAN interfaces
      int count = 0;
      foreach (WlanInterface wlanInterface in this.wlanInterfaces)
      {
        // add its name
        devices.Add(wlanInterface.Name);

        // check whether the index of can be set
        if (hasWLanInterface && wlanInterface == curWl)
        {
          // set the index and not try this again
          currentDeviceIndex = count;
          // Clearing the flag stops the index from being overwritten if the same object appeared
          // again.
          hasWLanInterface = false;
        }

        ++count;
      }
    }
  
  #endregion Methods
  #region Constructor

    /// <summary>
    /// WLAN devices object constructor.
    /// </summary>
    /// <param name="parent">The parent object.</param>
    internal WlanDeviceHandling(WlanManager parent)
    {
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }
      this.parent = parent;

      // create list of WLAN interfaces visible in Mobile Broadband API
      this.wlanInterfaces = new List<WlanInterface>();

      // create list of WLAN adapters retrieved by Windows API
      this.wifiNetworkAdapters = new List<IL1NetworkAdapter>();

      // initialize all others
      this.defaultInterfaceId = Guid.Empty;
      // Starts with an empty info object so CurrentWlanInterface is never null after construction
      // and Exists is false.
      this.CurrentWlanInterface = new WlanInterfaceInfo();
    }

  #endregion Constructor
  }

  /// <summary>
  /// Implementation of the WLAN interface.
  /// </summary>
  internal class WlanInterface : Galrotro.Core.Interfaces.IWlanInterface
  {
  #region IInterface implementation

    /// <summary>
    /// Returns the Name of the network adapter.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Returns the valid state of this instance.
    /// </summary>
    public bool IsValidObject { get; private set; }

  #endregion IInterface implementation
  #region IWlanInterface implementation

    /// <summary>
    /// Gets the unique Id of the network adapter that represents the WLAN device. This value is assigned by Windows
    /// </summary>
    public Guid UniqueId { get; private set; }

    /// <summary>
    /// Gets the static index of the network adapter that represents the WLAN device.
    /// </summary>
    public long Index { get; private set; }

  #endregion IWlanInterface implementation
  #region Methods

    /// <summary>
    /// Mark this instance as not valid.
    /// </summary>
    internal void InvalidateObject()
    {
      // Only the flag changes; name, ID and index stay readable after invalidation.
      IsValidObject = false;
    }

  #endregion Methods
  #region Constructor

    internal WlanInterface(string name, Guid uniqueId, long index)
    {
      // set all parameters
      Name = name;
      IsValidObject = true;
      UniqueId = uniqueId;
      Index = index;
    }

  #endregion Constructor
  #region System.Object override

    /// <summary>
    /// Gets a human-readable string.
    /// </summary>
    /// <returns>Parsable string.</returns>
    public override string ToString()
    {
      string str = string.Format("[Name={0};UniqueId={1};Index={2}]", Name, UniqueId.ToString(), Index.ToString());
      return str;
    }

  #endregion
  }


  /// <summary>
  /// Class for the WLAN interface information.
  /// </summary>
  internal class WlanInterfaceInfo
  {
    /// <summary>
    /// Access the WLAN interface.
    /// </summary>
    internal WlanInterface Value { get; set; }

    /// <summary>
    /// Get or set the WLAN interface speed.
    /// </summary>
    internal long Speed { get; set; }

    /// <summary>
    /// Get or set the WLAN interface connected.
    /// </summary>
    internal bool Connected { get; set; }

    /// <summary>
    /// Indicate whether a valid WLAN interface exist.
    /// </summary>
    internal bool Exists { get { return this.Value != null; } }

    /// <summary>
    /// Returns the unique ID of the WLAN interface.
    /// </summary>
    internal Guid UniqueId { get { return this.Value.UniqueId; } }

    /// <summary>
    /// Returns the static index of the WLAN interface.
    /// </summary>
    internal long Index { get { return this.Value.Index; } }

    /// <summary>
    /// Default constructor.
    /// </summary>
    internal WlanInterfaceInfo()
    {
      // An info object with a null Value means no interface, as Exists only tests Value.
      this.Value = null;
      this.Speed = 0;
      this.Connected = false;
    }
  }
}
