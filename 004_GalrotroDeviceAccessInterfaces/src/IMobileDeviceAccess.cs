/*
 * Declares the entry point for mobile devices. It lists the devices, picks the current one
 * directly or by IMEI, and takes PIN or PUK codes, where a PUK comes with a new PIN. It also
 * raises events when the device or SIM is gone, a network first becomes available or the SIM is
 * updated.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IMobileDeviceAccess
   {
      event Action<EventArgs> DeviceOrSimGone;
      event Action<EventArgs> FirstNetworkAvailable;
      event EventHandler SimUpdated;

      IDeviceCollection Devices { get; }
      IMobileDevice CurrentDevice { get; set; }


      void SetPin(string pin);
      void SetPuk(string puk, string newPin);
      void CheckDevices();
      void SetCurrentFromImei(string imei);

      IMobileDevice GetDeviceFromImei(string imei);
      void Start();
      void SetUp();
      IList<IMobileDevice> GetDevicesList();
   }
}
