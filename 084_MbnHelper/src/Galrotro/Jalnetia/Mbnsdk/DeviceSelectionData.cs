/*
 * Keeps the list of known devices and tracks which one is selected by its device ID string,
 * raising UpdateSelectedDev when that ID changes. The selected device is looked up again in the
 * list on each read, so a selection whose device has been removed reads as null. SelectDevice
 * finds a device by Description.DeviceInstanceId, prepares it and then sets Selected. The stored
 * request result and its not-yet-sent flag change only through UpdateStoredSelectedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;
using MbnHelper;

namespace Galrotro.Jalnetia.Mbnsdk
{
    public class DeviceSelectionData
    {
        internal JalnetiaDevice Selected
        {
            get { return GetSelectedDevice(selectedDevice); }
            set
            {
                // Clearing the selection resets the stored result and flag but keeps the last
                // selected ID, and raises no event.
                if (value == null)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Set selected dev to null, Clear stored device");
                    UpdateStoredSelectedData(null, lastSelectedDeviceId, false);
                    selectedDevice = null;
                    return;
                }

                string temp = value.GetDeviceId();
                // Setting a device whose ID matches the current one does nothing, so listeners
                // hear only real changes; the device need not be in the list, but the getter
                // returns null until it is.
                if (selectedDevice != temp)
                {
                    selectedDevice = value.GetDeviceId();
                    JalnetiaLogger.Log(TraceLevel.Info, @"DeviceSelection.Selected,new={0}", selectedDevice);

                    // Inform listeners when a device is selected
                    var handler = UpdateSelectedDev;

                    // The handler was copied to a local first, so an unsubscribe between the null
                    // check and the call cannot lead to a call on null.
                    if (handler != null)
                    {
                        handler(this, selectedDevice);
                    }

                }
            }
        }
        /// <summary>
        /// Plain storage, separate from the ID held for Selected; nothing in this class reads or
        /// sets it.
        /// </summary>
        internal string SelectedDeviceId { get { return selectedDeviceId; } set { selectedDeviceId = value; } }
        internal string LastSelectedDeviceId { get { return lastSelectedDeviceId; } set { lastSelectedDeviceId = value; } }
        internal bool NotYetSent2Misalia
        {
            get
            {
                return selectedDeviceNotYetSent2Misalia;
            }
        }

        internal JalnetiaRequestResult StoredRequestResult
        {
            get
            {
                return storedRequestResult;
            }
        }


        /// <summary>
        /// if Device is selected, and the SIM is accessible, this is true, 
        /// if Device is not selected or SIM is not accessible, this is false.
        /// </summary>
        internal bool DevSelectedAndSimAccessible
        {
            get
            {
                JalnetiaDevice dev = GetSelectedDevice(selectedDevice);
                // A selected ID whose device is no longer in the list gives false, as does a
                // device with no InternalSim.
                return (selectedDevice != null) && ((dev != null) && (dev.InternalSim != null)
                    && (dev.InternalSim.Status == JalnetiaSimStatus.Accessible));
            }
        }

        /// <summary>
        /// Devices added here are owned by this list: ClearDevices disposes each of them.
        /// </summary>
        private List<JalnetiaDevice> m_listJalnetiaDevices = new List<JalnetiaDevice>();

        private String selectedDeviceId = String.Empty;
        private String lastSelectedDeviceId = String.Empty;

        private JalnetiaRequestResult storedRequestResult;
        private string selectedDevice = null;
        private bool selectedDeviceNotYetSent2Misalia = false;


        // Event for the selected device
        public event UpdateSelectedDevHandler UpdateSelectedDev;
        public delegate void UpdateSelectedDevHandler(Object sender, String deviceId);

        internal void AddDevice(JalnetiaDevice dev)
        {
            // Null devices are ignored; duplicates are not checked.
            if (dev != null)
            {
                m_listJalnetiaDevices.Add(dev);
            }
        }

        /// <summary>
        /// Drops the selection without raising UpdateSelectedDev and without touching the stored
        /// result data.
        /// </summary>
        internal void ClearDevices()
        {
            selectedDevice = null;
            foreach (JalnetiaDevice d in m_listJalnetiaDevices)
            {
                d.Dispose();
            }
            m_listJalnetiaDevices.Clear();
        }

        private JalnetiaDevice GetSelectedDevice(string devId)
        {
            return m_listJalnetiaDevices.FirstOrDefault(d => d.GetDeviceId() == devId);
        }

        internal JalnetiaDevice SelectDevice(string devId, MbbDevServicesManager mbbDevServicesManager)
        {
            JalnetiaLogger.Log(TraceLevel.Info, @"DeviceSelectionData.SelectDevice");
            foreach (JalnetiaDevice jalnetiaDevice in m_listJalnetiaDevices)
            {

                JalnetiaLogger.Log(TraceLevel.Info, "jalnetiaDevice.Description.DeviceInstanceId=" + jalnetiaDevice.Description.DeviceInstanceId + "; deviceInstanceId=" + devId);
                // Matches on Description.DeviceInstanceId, whereas Selected and GetSelectedDevice
                // compare GetDeviceId.
                if (jalnetiaDevice.Description.DeviceInstanceId == devId)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Found selected device in m_listJalnetiaDevices");
                    // The device is readied, given its behaviour and has its services started
                    // before Selected is set, so listeners of UpdateSelectedDev receive a device
                    // whose services have already been started.
                    jalnetiaDevice.UpdateReadyState();
                    JalnetiaLogger.Log(TraceLevel.Info, "Passed UpdateReadyState******************");
                    jalnetiaDevice.AssignDeviceBehaviour();
                    jalnetiaDevice.StartDeviceServices(mbbDevServicesManager);
                    JalnetiaLogger.Log(TraceLevel.Info, "Passed StartDeviceservices*****************");

                    Selected = jalnetiaDevice;
                    JalnetiaLogger.Log(TraceLevel.Info, "MbnWrapper.selectedDevice=****************" + jalnetiaDevice.Description);
                    // Selected is read back through a lookup by GetDeviceId, and EnterPuk and
                    // Connect are then listed as needing elevated rights.
                    Selected.DriverInfoList = new List<IJalnetiaDriverInfo>();
                    List<IJalnetiaFunctionDescription> functionList = new List<IJalnetiaFunctionDescription>();
                    functionList.Add(new JalnetiaFunctionDescription(typeof(IJalnetiaSim), @"EnterPuk"));
                    functionList.Add(new JalnetiaFunctionDescription(typeof(IJalnetiaDevice), @"Connect"));
                    Selected.ElevatedRightsRequired = functionList;
                    return jalnetiaDevice;
                }
            }
            JalnetiaLogger.Log(TraceLevel.Info, @"DeviceSelectionData.SelectDevice returns null");
            // No match leaves the current selection unchanged.
            return null;
        }

        internal void DetachDevices()
        {
            // Applies to every listed device, not only the selected one.
            foreach (JalnetiaDevice jalnetiaDevice in m_listJalnetiaDevices)
            {
                jalnetiaDevice.DetachFromMbnWrapper();
                JalnetiaLogger.Log(TraceLevel.Info, @"Detached " + jalnetiaDevice.GetDeviceId() + @" from MbnWrapper");
            }
        }

        internal void AttachDevices(MbnWrapper wrapper)
        {
            JalnetiaLogger.Log(TraceLevel.Info, @"DeviceSelectionData:AttachDevices:" + m_listJalnetiaDevices.Count + " devices");

            foreach (JalnetiaDevice jalnetiaDevice in m_listJalnetiaDevices)
            {
                jalnetiaDevice.AttachToMbnWrapper(wrapper);
                JalnetiaLogger.Log(TraceLevel.Info, jalnetiaDevice.ToString());
                JalnetiaLogger.Log(TraceLevel.Info, @"Attached " + jalnetiaDevice.GetDeviceId() + @" to MbnWrapper");
            }
        }

        /// <summary>
        /// Sets the result, the flag and the last selected ID together.
        /// </summary>
        internal void UpdateStoredSelectedData(JalnetiaRequestResult result, string id, bool notYetSent)
        {
            this.storedRequestResult = result;
            this.selectedDeviceNotYetSent2Misalia = notYetSent;
            this.lastSelectedDeviceId = id;
        }
    }
}
