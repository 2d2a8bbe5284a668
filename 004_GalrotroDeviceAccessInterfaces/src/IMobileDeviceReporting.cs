/*
 * Declares a reporting source with a Start method and events for connecting, signal strength
 * changes, internal errors and SIM errors.
 */
using System;

namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IMobileDeviceReporting
   {
      void Start();

      event EventHandler ConnectingReported;
      event EventHandler<ReportSignalStrengthChangeEventArgs> SignalStrengthChangeReported;
      event EventHandler InternalErrorReported;
      event EventHandler SimErrorReported;
   }
}
