/*
 * Keeps the list of WLAN interfaces in step with the Wi-Fi adapters reported by the parent
 * manager's device access, and tracks which interface is current. HandleChanges refreshes the
 * adapter list and reconciles it. Known interfaces are kept, new adapters get interfaces
 * registered in the user settings, vanished ones are invalidated and dropped, and the current
 * interface is chosen again. GetKnownDevices exposes the names and the current index, and
 * CleanInternalInformation drops everything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using  Galrotro.LogEngine;

namespace Galrotro.Core.Internals.WlanManager
{
    internal class WlanDeviceHandling
    {
        private readonly global::Galrotro.Core.Internals.WlanManager.WlanManager parent;   // Provides access to the corresponding WlanManager class instance, and so - to important threads,
                                                                                          //   synchronization entities, etc.

        private readonly List<WlanInterface> wlanInterfaces;
        /// <summary>
        /// A buffer refilled by GetAdapters on each HandleChanges call and read by
        /// WlanInterfaceUpdate.
        /// </summary>
        private readonly List<IL1NetworkAdapter> wifiNetworkAdapters;

        /// <summary>
        /// The preferred interface id; while it is Guid.Empty, no adapter is treated as the
        /// default.
        /// </summary>
        private Guid defaultInterfaceId;

        /// <summary>
        /// Its members are written through this property, so WlanInterfaceInfo is a reference type.
        /// The constructor sets a fresh instance, and WlanInterfaceUpdate may replace it.
        /// </summary>
        internal WlanInterfaceInfo CurrentWlanInterface { get; set; }

        /// <summary>
        /// Invalidates and forgets all interfaces and clears the current one in place, leaving the
        /// adapter buffer untouched.
        /// </summary>
        internal void CleanInternalInformation()
        {
            foreach(WlanInterface iterWlanIface in wlanInterfaces)
            {
                WlanManager.LogMessage(TraceLevel.Info, "WLAN interface (name={0}) is removed from {1}.", iterWlanIface.Name, "WLAN core");
                iterWlanIface.InvalidateObject();
            }
            wlanInterfaces.Clear();

            this.CurrentWlanInterface.Value = null;
            this.CurrentWlanInterface.Speed = 0;
            this.CurrentWlanInterface.Connected = false;
        }

        internal bool InterfaceExists()
        {
            return (wlanInterfaces.Count > 0);
        }

        internal L2WlanManagerChange HandleChanges(out bool defaultInterfaceChanged)
        {
            parent.wlanDeviceAccess.GetAdapters(wifiNetworkAdapters);

            return this.WlanInterfaceUpdate(out defaultInterfaceChanged);
        }

        /// <summary>
        /// Lists names in list order and finds the current interface by reference; the index stays
        /// -1 if there is no current interface or it is not in the list. Throws on a null list.
        /// </summary>
        internal void GetKnownDevices(IList<string> devices, out int currentDeviceIndex)
        {
            if(devices == null) throw new ArgumentNullException("devices");

            currentDeviceIndex = -1;

            devices.Clear();

            WlanInterface wlanIface = null;
            if(CurrentWlanInterface != null)
                wlanIface = CurrentWlanInterface.Value;
            
            bool findCurrent = (wlanIface != null);

            int index = 0;
            foreach(WlanInterface iterWlanIface in wlanInterfaces)
            {
                devices.Add(iterWlanIface.Name);
                if(findCurrent && iterWlanIface == wlanIface)
                {
                    currentDeviceIndex = index;
                    findCurrent = false;
                }
                ++index;
            }
        }

        /// <summary>
        /// Reconciles in place: matched interfaces are cut from the front part of the list and
        /// appended, so after the loop the first num entries are exactly the unmatched ones.
        /// Example: with list [A,B,C] and adapters [B,D], B is found and the list becomes [A,C,B];
        /// D is created and appended, giving [A,C,B,D] and Added; num is 2, so A and C are removed
        /// with Removed, leaving [B,D].
        /// </summary>
        private L2WlanManagerChange WlanInterfaceUpdate(out bool defaultInterfaceChanged)
        {
            WlanInterfaceInfo oldCurrentWlanInterface = new WlanInterfaceInfo();
            WlanInterfaceInfo currentWlanInterface = new WlanInterfaceInfo();
            WlanInterfaceInfo defaultWlanInterface = new WlanInterfaceInfo();

            // If the current interface already has the default id, the default is cleared so it is
            // not picked again as a change.
            Guid defaultId = this.defaultInterfaceId;
            WlanInterface wlanIfaceBeforeCalling;
            if(CurrentWlanInterface.Exists)
            {
                wlanIfaceBeforeCalling = this.CurrentWlanInterface.Value;
                if(wlanIfaceBeforeCalling.UniqueId.Equals(defaultId))
                    defaultId = Guid.Empty;
            }
            else wlanIfaceBeforeCalling = null;

            L2WlanManagerChange changes = 0;
            int num = wlanInterfaces.Count;
            foreach (IL1NetworkAdapter iterWifiNetAdapter in this.wifiNetworkAdapters)
            {
                string iterWifiNetAdapterDescription = iterWifiNetAdapter.Description;
                Guid iterWifiNetAdapterUniqueId = iterWifiNetAdapter.UniqueId;

                WlanInterface iterWlanIface = null;

                // Only the first num entries are searched, so interfaces appended in this loop are
                // never matched a second time.
                for(int j = 0; j < num; ++j)
                {
                    WlanInterface wlanIface = wlanInterfaces[j];
                    // A match needs both the same description and the same unique id; an adapter
                    // whose description changes gets a new interface, and the old one is removed.
                    if(iterWifiNetAdapterDescription != wlanIface.Name || !iterWifiNetAdapterUniqueId.Equals(wlanIface.UniqueId)) continue;

                    iterWlanIface = wlanIface;
                    wlanInterfaces.RemoveAt(j);
                    --num;
                    break;
                }

                if(iterWlanIface == null)
                {
                    iterWlanIface = this.CreateWlanInterface(iterWifiNetAdapterDescription, iterWifiNetAdapterUniqueId, iterWifiNetAdapter.Index);
                    if(iterWlanIface == null) continue;

                    changes |= L2WlanManagerChange.Added;

                    WlanManager.LogMessage(TraceLevel.Info, "interface (name={0}) is added", iterWifiNetAdapterDescription);
                }

                // This point both for old existing and just created WlanInterfaces.

                wlanInterfaces.Add(iterWlanIface);

                long speed = iterWifiNetAdapter.Speed;
                bool connected = iterWifiNetAdapter.Status == Win32IfOperStatus.Up;
                // The first adapter in enumeration order is kept as a fallback choice.
                if( ! oldCurrentWlanInterface.Exists)
                {
                    oldCurrentWlanInterface.Value = iterWlanIface;
                    oldCurrentWlanInterface.Speed = speed;
                    oldCurrentWlanInterface.Connected = connected;
                }
                // The previous current interface is kept if its adapter is still reported.
                if(wlanIfaceBeforeCalling != null && !currentWlanInterface.Exists && wlanIfaceBeforeCalling == iterWlanIface)
                {
                    currentWlanInterface.Value = iterWlanIface;
                    currentWlanInterface.Speed = speed;
                    currentWlanInterface.Connected = connected;
                }
                if(! defaultId.Equals(Guid.Empty) && !defaultWlanInterface.Exists && defaultId.Equals(iterWifiNetAdapterUniqueId))
                {
                    defaultWlanInterface.Value = iterWlanIface;
                    defaultWlanInterface.Speed = speed;
                    defaultWlanInterface.Connected = connected;
                }
            }

            for( ; num > 0; --num)
            {
                WlanManager.LogMessage(TraceLevel.Info, "interface (name={0}) is removed", wlanInterfaces[0].Name);
                wlanInterfaces[0].InvalidateObject();
                wlanInterfaces.RemoveAt(0);

                changes |= L2WlanManagerChange.Removed;
            }

            // Choice order: the default interface; else the previous current one, replaced only
            // when its speed or connection changed; else the first adapter; else, if there was a
            // current interface, clear it. The flag is true only when CurrentWlanInterface was
            // replaced or cleared, so an unchanged current interface yields false even when
            // interfaces were added.
            defaultInterfaceChanged = false;

            if(defaultWlanInterface.Exists)
            {
                this.CurrentWlanInterface = defaultWlanInterface;
                defaultInterfaceChanged = true;
            }
            else if(currentWlanInterface.Exists)
            {
                if(CurrentWlanInterface.Speed != currentWlanInterface.Speed || CurrentWlanInterface.Connected != currentWlanInterface.Connected)
                {
                    this.CurrentWlanInterface = currentWlanInterface;
                    defaultInterfaceChanged = true;
                }
            }
            else if(oldCurrentWlanInterface.Exists)
            {
                this.CurrentWlanInterface = oldCurrentWlanInterface;
                defaultInterfaceChanged = true;
            }
            else if(wlanIfaceBeforeCalling != null)
            {
                this.CurrentWlanInterface.Value = null;
                this.CurrentWlanInterface.Speed = 0;
                this.CurrentWlanInterface.Connected = false;
                defaultInterfaceChanged = true;
            }

            return changes;
        }

        /// <summary>
        /// Registers an unknown adapter in the user settings; a failure there is logged and the
        /// interface is created anyway.
        /// </summary>
        private WlanInterface CreateWlanInterface(string name, Guid uniqueId, long index)
        {
            try
            {
                bool deviceExist = this.parent.userSettingsForWlan.DeviceExists(uniqueId);
                if(! deviceExist)
                    this.parent.userSettingsForWlan.AddDevice(uniqueId, name);
            }
            catch(Exception ex)
            {
                WlanManager.LogException(ex);
            }

            WlanManager.LogMessage(TraceLevel.Info, "WI: created (name={0};id={1})", name, uniqueId);
            return new WlanInterface(name, uniqueId, index);
        }

        /// <summary>
        /// Throws on a null parent, and starts with empty lists, no default id and an empty current
        /// interface.
        /// </summary>
        internal WlanDeviceHandling(global::Galrotro.Core.Internals.WlanManager.WlanManager parent)
        {
            if(parent == null) throw new ArgumentNullException("parent");

            this.parent = parent;
            this.wlanInterfaces = new List<WlanInterface>();
            this.wifiNetworkAdapters = new List<IL1NetworkAdapter>();
            this.defaultInterfaceId = Guid.Empty;

            this.CurrentWlanInterface = new WlanInterfaceInfo();
        }
    }
}
